/*
 * Two concrete descriptors, one for the order-pricing view and one for the order-finished view.
 * Each fixes its own caption and takes only the button layout and labels from the caller. Neither
 * is tied to a terminal state: both pass TerminalState.Unknown and a null sub-state list.
 */
using System.Collections.Generic;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;
using Max.Communications;

namespace Max.ViewRepresentersForStates
{
    public class ComplitedOrderViewDescriptor : CustomizingViewDescriptor
    {
        public ComplitedOrderViewDescriptor(List<TerminalCommandCodes> leftButtons,
                                            List<TerminalCommandCodes> rightButtons,
                                            Dictionary<TerminalCommandCodes, string> buttonText)
            : base("Ценообразование по заказу", leftButtons, rightButtons, buttonText, TerminalState.Unknown, null)
        {
        }
    }

    public class CompliteOrderInfoViewDescriptor : CustomizingViewDescriptor
    {
        public CompliteOrderInfoViewDescriptor(List<TerminalCommandCodes> leftButtons,
                                               List<TerminalCommandCodes> rightButtons,
                                               Dictionary<TerminalCommandCodes, string> buttonText)
            : base("Заказ завершен", leftButtons, rightButtons, buttonText, TerminalState.Unknown, null)
        {
        }
    }
}

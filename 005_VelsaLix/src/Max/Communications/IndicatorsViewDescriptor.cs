/*
 * Extends the base view descriptor with a list of indicator items that the indicators view reads
 * through Indicators.
 */
using System.Collections.Generic;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;
using Max.ViewRepresentersForStates;

namespace Max.Communications
{
    public class IndicatorsViewDescriptor : CustomizingViewDescriptor
    {
        /// <summary>
        /// The base always receives TerminalState.Unknown and null as its last two arguments, and
        /// the caller's indicator list is kept by reference, not copied.
        /// </summary>
        public IndicatorsViewDescriptor(string caption, 
            List<TerminalCounterItemInfo> indicators,
            List<TerminalCommandCodes> leftButtons, List<TerminalCommandCodes> rightButtons, Dictionary<TerminalCommandCodes, string> buttonText)
            : base(caption, leftButtons, rightButtons, buttonText, VelsaLix.Terminals.TerminalState.Unknown, null)
        {
            this.Indicators = indicators;
        }

        public List<TerminalCounterItemInfo> Indicators { get; private set; }
    }
}

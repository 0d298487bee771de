/*
 * Descriptors that carry everything a customizable terminal view needs in order to be built: a
 * fixed caption, the commands placed on the left and right button rows, and a per-command button
 * label. The abstract base holds only these view contents. The derived class adds the terminal
 * state and the byte sub-states the view belongs to. Both sets of values are fixed at
 * construction, except the button collections and the disconnect flag, which stay settable.
 */
using System.Collections.Generic;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;

namespace Max.Communications
{
    public abstract class BaseCustomizingViewDescriptor
    {
        /// <summary>
        /// Stores the given list and dictionary references as they are, so later changes the caller
        /// makes to them show through these properties.
        /// </summary>
        public BaseCustomizingViewDescriptor(string caption, 
                                             List<TerminalCommandCodes> leftButtons, 
                                             List<TerminalCommandCodes> rightButtons, 
                                             Dictionary<TerminalCommandCodes, string> buttonText)
        {
            Caption = caption;
            LeftButtons = leftButtons;
            RightButtons = rightButtons;
            ButtonText = buttonText;
        }

        public string Caption { get; private set; }
        /// <summary>
        /// Not set by any constructor, so it stays false unless a caller sets it after
        /// construction.
        /// </summary>
        public bool SignalOnDisconnect { get; set; }

        public List<TerminalCommandCodes> LeftButtons { get; set; }
        public List<TerminalCommandCodes> RightButtons { get; set; }
        public Dictionary<TerminalCommandCodes, string> ButtonText { get; set; }
    }

    /// <summary>
    /// Adds where the view applies: one terminal state plus a list of sub-state bytes, which may be
    /// null.
    /// </summary>
    public abstract class CustomizingViewDescriptor : BaseCustomizingViewDescriptor
    {
        public CustomizingViewDescriptor(string caption, 
                                         List<TerminalCommandCodes> leftButtons, 
                                         List<TerminalCommandCodes> rightButtons,
                                         Dictionary<TerminalCommandCodes, string> buttonText,
                                         TerminalState showInState,
                                         List<byte> showInSubStates)
            : base(caption, leftButtons, rightButtons, buttonText)
        {
            ShowInState = showInState;
            ShowInSubStates = showInSubStates;
        }

        public TerminalState ShowInState { get; private set; }
        public List<byte> ShowInSubStates { get; private set; }
    }
}

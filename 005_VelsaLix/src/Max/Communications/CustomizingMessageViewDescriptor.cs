/*
 * Adds a message text to the customizing view description. Every other parameter goes unchanged to
 * the base constructor, and the optional lists, button texts and state filters default to null or
 * TerminalState.Unknown when omitted.
 */
using System.Collections.Generic;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;

namespace Max.Communications
{
	public class CustomizingMessageViewDescriptor : CustomizingViewDescriptor
	{
		public CustomizingMessageViewDescriptor(	string caption, 
													string message, 
													List<TerminalCommandCodes> leftButtons = null, 
													List<TerminalCommandCodes> rightButtons = null, 
													Dictionary<TerminalCommandCodes, string> buttonText = null, 
													TerminalState showInState = TerminalState.Unknown, 
													List<byte> showInSubStates = null)
			: base(caption, leftButtons, rightButtons, buttonText, showInState, showInSubStates)
		{
			Message = message;
		}

		public string Message
		{
			get;
			private set;
		}
	}
}

/*
 * Describes a taxometer screen. It passes the tariff name, the button lists and the button texts
 * to the base descriptor, with an unknown terminal state and a null last argument, and keeps the
 * taxometer options for later reads.
 */
using System.Collections.Generic;

using VelsaLix.Terminals;
using TaxiGlobalTypes.Terminals;

using Max.Client;

namespace Max.Communications
{
	public class TaxometerViewDescriptor : CustomizingViewDescriptor
	{
		#region Constructors

		public TaxometerViewDescriptor(TaxometerOptionsOnTerminal taxometerOptions, List<TerminalCommandCodes> leftButtons, List<TerminalCommandCodes> rightButtons,
			Dictionary<TerminalCommandCodes, string> buttonText)
			: base(taxometerOptions.TariffName, leftButtons,
			rightButtons, buttonText, TerminalState.Unknown, null)
		{
			TaxometerOptions = taxometerOptions;
		}
		#endregion

		#region Properties

		public TaxometerOptionsOnTerminal TaxometerOptions
		{
			get;
			private set;
		}
		#endregion
	}
}

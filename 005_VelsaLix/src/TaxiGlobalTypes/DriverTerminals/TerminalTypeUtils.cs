/*
 * Maps a terminal type to its short name: Unknown is reported as Java, WinMobile as Win, and any
 * unlisted value as an empty string.
 */
namespace TaxiGlobalTypes.DriverTerminals
{
	public static class TerminalTypeUtils
	{
		public static string TerminalTypeToString(TerminalType terminal_type)
		{
			switch (terminal_type)
			{
				case TerminalType.Unknown:
				case TerminalType.Java:
					return TerminalType.Java.ToString();
				case TerminalType.WinMobile:
					return "Win";
				case TerminalType.Android:
					return TerminalType.Android.ToString();
				default:
					return string.Empty;
			}
		}
	}
}

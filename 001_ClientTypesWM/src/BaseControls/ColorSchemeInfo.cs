/*
 * Groups the background, foreground and border colors of one scheme; the constructor sets all
 * three, and each stays settable afterwards.
 */
using System.Drawing;

namespace ClientTypesWM.BaseControls
{
	public class ColorSchemeInfo
	{
		public ColorSchemeInfo(Color background, Color foreground, Color border)
		{
			Background = background;
			Foreground = foreground;
			Border = border;
		}

		public Color Background { get; set; }
		public Color Foreground { get; set; }
		public Color Border { get; set; }
	}
}

/*
 * Draws a window title strip: a solid or gradient background, info icons laid out from the right
 * edge, and the caption centered in the space left of them. When the caption is wider than that
 * space, each render shows a slice of tripleText starting one character further on, and a 300 ms
 * timer keeps invalidating the bar so the caption scrolls. The same timer polls the optional text
 * delegate and takes over a changed title. Caption rectangle, icon height and scroll position are
 * cached and cleared together on resize.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Microsoft.Drawing;
using GlobalTypesWM;
using GlobalTypes;

namespace ClientTypesWM.BaseControls
{
	public class TitleBar : UIElement
	{
		private LinearGradient fillBrush = null;
		private Font font;
		public List<ImageDescriptor> bitmapInfoImagesRight = new List<ImageDescriptor>();
		private GetTitleTextDelegate getTitleText;
		private string text;
		private string tripleText;

		private int totalCaptionLength;
		private Rectangle textRect = Rectangle.Empty;
		/// <summary>
		/// A Windows Forms timer, so its ticks run on the UI thread that also renders the bar.
		/// </summary>
		private System.Windows.Forms.Timer tmRepaintText;

		public TitleBar()
			: base()
		{
			Left = 0;
			Top = 0;
			font = new Font("Tahoma", 8f, FontStyle.Bold);

			if (tmRepaintText == null)
				StartRepaintTextTimer();
		}

		public delegate string GetTitleTextDelegate();

		public TitleBar(GetTitleTextDelegate getTextMethod)
			: this()
		{
			TestParams.ArgNotNull(getTextMethod);

			getTitleText = getTextMethod;
			Text = getTextMethod.Invoke();
		}

		public LinearGradient Fill
		{
			get
			{
				return fillBrush;
			}
			set
			{
				if (fillBrush != value)
				{
					fillBrush = value;
					OnInvalidate();
				}
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				if (text != value)
				{
					text = value;
					// tripleText holds the text three times, giving the scroll window characters
					// to slide over; a new text restarts scrolling from its start.
					tripleText = String.Format("{0} {0} {0}", text);
					lastUsedTextOffset = 0;
				}
			}
		}

		public List<ImageDescriptor> InfoImagesRight
		{
			get
			{
				return bitmapInfoImagesRight;
			}
		}

		public Font Font
		{
			get
			{
				return font;
			}
			set
			{
				if (font != value)
				{
					font = value;
				}
			}
		}

		public void CheckTitleHeigth(Graphics graphics)
		{
			var size = PlatformAPIs.TextHeightForWidth(graphics, "Q", Rectangle, Font);
			// Target height is 1.5 times the height of a "Q", so a 14-pixel glyph gives 21; it
			// never falls below the shared standard title height, and the result is written back
			// into that shared value, which therefore only grows.
			if (Convert.ToInt32(size.Height * 1.5) != Height)
			{
				var newH = Math.Max(Constants.Sizes.StandartTitleHeight, Convert.ToInt32(size.Height * 1.5));
				Height = newH;
				Constants.Sizes.StandartTitleHeight = Height;
			}
		}

		protected override void OnRender(Graphics graphics)
		{
			if (Visible)
			{
				Rectangle rectangle = new Rectangle(Left, Top, Width, Height);
				DrawBackground(graphics, rectangle);
				DrawInfoImages(graphics);
				// Icons are drawn before the caption because DrawInfoImages sets leftImagesOffset,
				// which GetTextRect uses to bound the caption.
				DrawCaption(graphics);
				base.OnRender(graphics);
			}
		}

		private Rectangle GetTextRect(Graphics graphics)
		{
			if (string.IsNullOrEmpty(Text))
				return Rectangle.Empty;

			if (textRect.IsEmpty)
			{
				CheckTitleHeigth(graphics);
				var sz = graphics.MeasureString(Text, Font);
				totalCaptionLength = Convert.ToInt32(sz.Width);
				// Centers the text between Left and leftImagesOffset: Left 0, icons starting at
				// 200 and a 100-pixel caption give x 50; the width is the whole span left of the
				// icons, and a zero width empties the rectangle so nothing is drawn.
				textRect = new Rectangle(Math.Max(Left, ((Left + (Left + Width) - (Left + Width - leftImagesOffset) - (int)sz.Width) / 2)), Math.Max(Top, (Height - (int)sz.Height) / 2),
					Math.Max(0, Width - (Left + Width - leftImagesOffset)), Math.Min(Height, (int)sz.Height));
				if (textRect.Width == 0)
					textRect = Rectangle.Empty;
			}

			return textRect;
		}

		private void StopRepaintTextTimer()
		{
			if (tmRepaintText != null)
			{
				tmRepaintText.Enabled = false;
				tmRepaintText.Dispose();
				tmRepaintText = null;
			}
		}

		private void StartRepaintTextTimer()
		{
			if (!Visible)
				return;

			StopRepaintTextTimer();
			if (tmRepaintText == null)
			{
				tmRepaintText = new System.Windows.Forms.Timer();
				tmRepaintText.Interval = 300;
				tmRepaintText.Tick += tmRepaintText_Tick;
				tmRepaintText.Enabled = true;
			}
		}

		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				if (base.Visible != value)
				{
					StopRepaintTextTimer();
					base.Visible = value;
					if (Visible)
					{
						StartRepaintTextTimer();
					}
				}
			}
		}

		void tmRepaintText_Tick(object sender, EventArgs e)
		{
			try
			{
				// The timer is paused during the tick and re-enabled in finally, which restarts
				// the 300 ms interval after the work even if the delegate throws.
				tmRepaintText.Enabled = false;
				try
				{
					// The comparison ignores case, so a title changing only in letter case is not
					// taken over; a new title clears the cached rectangle so it is measured again,
					// and otherwise a repaint is requested only while the caption is wider than
					// its rectangle.
					if (getTitleText != null && !Text.Equals(getTitleText.Invoke(), StringComparison.CurrentCultureIgnoreCase))
					{
						Text = getTitleText.Invoke();

						textRect = Rectangle.Empty;
						OnInvalidate(this);
					}
					else if (!textRect.IsEmpty && totalCaptionLength > textRect.Width)
						OnInvalidate(this);
				}
				finally
				{
					tmRepaintText.Enabled = true;
				}
			}
			catch (Exception ex)
			{
				GlobalTypesWM.ExceptionUtils.Process("Ошибка при отрисовке заголовка из таймера", ex);
            }
		}

		private int lastUsedTextOffset = 0;
		private int lastUsedTextLength = 0;

		private string GetOutText(Graphics graphics, Rectangle rectOutput)
		{
			if (string.IsNullOrEmpty(Text))
				return Text;

			var sz = graphics.MeasureString(Text, Font);
			if (sz.Width <= rectOutput.Width)
				return Text;

			int length = 0;

			// Grows the slice one character at a time while it still fits, then steps back one
			// character.
			while (length < Text.Length && graphics.MeasureString(tripleText.Substring(lastUsedTextOffset, length), Font).Width < rectOutput.Width)
			{
				length++;
			}
			length--;

			lastUsedTextLength = length;

			// The offset advances once per render and wraps to 0 on reaching Text.Length, so a
			// 3-character text gives slices starting at 0, 1, 2, 0.
			string res = tripleText.Substring(lastUsedTextOffset++, length);
			if (lastUsedTextOffset == Text.Length)
				lastUsedTextOffset = 0;

			return res;
		}

		public override Color Foreground
		{
			get
			{
				return base.Foreground;
			}
			set
			{
				if (base.Foreground != value)
				{
					// Dropping the cached brush makes FontBrush build a new one in the new color.
					fontBrush = null;
					base.Foreground = value;
				}
			}
		}

		Brush fontBrush;

		public Brush FontBrush
		{
			get
			{
				if (fontBrush == null)
				{
					fontBrush = new SolidBrush(Foreground);
				}
				return fontBrush;
			}
		}

		private void DrawCaption(Graphics graphics)
		{
			if (string.IsNullOrEmpty(Text))
				return;

			var rectText = GetTextRect(graphics);
			if (!rectText.IsEmpty)
			{
				string output = GetOutText(graphics, rectText);
				if (!String.IsNullOrEmpty(output))
				{
					graphics.DrawString(output, Font, FontBrush, (RectangleF)rectText);
				}
			}
		}

		private void ResetLayout()
		{
			lastUsedTextOffset = 0;
			infoImageHeight = 0;
			textRect = Rectangle.Empty;
		}

		protected override void OnResize()
		{
			StopRepaintTextTimer();
			ResetLayout();
			base.OnResize();
			StartRepaintTextTimer();
		}

		int leftImagesOffset;

		private int infoImageHeight;

		private int GetInfoImageHeight(Graphics graphics)
		{
			if (infoImageHeight == 0)
			{
				foreach (var item in InfoImagesRight)
				{
					infoImageHeight = Math.Max(item.Image.Height, infoImageHeight);
				}
				// Tallest icon, at least one text line high and at most the bar height; it is
				// computed once and kept until ResetLayout, and with no icons it is just the text
				// height.
				infoImageHeight = Math.Min(Height, Math.Max(infoImageHeight, PlatformAPIs.TextHeightForWidth(graphics, "Q", Rectangle, Font).Height));
			}
			return infoImageHeight;
		}

		public int IdealWidth
		{
			get
			{
				// Caption width plus, per icon, its height and a gap, plus one trailing gap; the
				// gap is a quarter of the icon height in landscape, otherwise 3, so two 16-pixel
				// icons in landscape beside a 120-pixel caption give 164.
				return totalCaptionLength + (infoImageHeight + (TerminalInfo.Display.Width > TerminalInfo.Display.Height ? infoImageHeight/4 : 3)) * InfoImagesRight.Count + (TerminalInfo.Display.Width > TerminalInfo.Display.Height ? infoImageHeight/4 : 3);
			}
		}

		public void DrawInfoImages(Graphics graphics)
		{
			int imageHeight = GetInfoImageHeight(graphics);
			leftImagesOffset = Left + Width;
			foreach (var item in InfoImagesRight)
			{
				leftImagesOffset -= imageHeight + (TerminalInfo.Display.Width > TerminalInfo.Display.Height ? infoImageHeight/4 : 3);
				graphics.DrawImageTransparent(item.Image, new Rectangle(leftImagesOffset, Math.Max(Top, (Top + Height - imageHeight) / 2), imageHeight, imageHeight));

				// Placement stops once an icon crosses the middle of the bar, leaving at least
				// half the width to the caption; the trailing gap is then not subtracted.
				if (leftImagesOffset < Left + Width / 2)
				{
					return;
				}
			}

			if (InfoImagesRight != null && InfoImagesRight.Count > 0)
				leftImagesOffset -= (TerminalInfo.Display.Width > TerminalInfo.Display.Height ? infoImageHeight/4 : 3);
		}

		Brush backgroundBrush;

		public override Color Background
		{
			get
			{
				return base.Background;
			}
			set
			{
				if (base.Background != value)
				{
					if (backgroundBrush != null)
						backgroundBrush.Dispose();
					backgroundBrush = null;
					base.Background = value;
				}
			}
		}

		private Brush BackgroundBrush
		{
			get
			{
				if (backgroundBrush == null)
				{
					backgroundBrush = new SolidBrush(Background);
				}
				return backgroundBrush;
			}
		}

		private void DrawBackground(Graphics graphics, Rectangle rc)
		{
			if (Opacity == byte.MaxValue)
			{
				if (fillBrush != null)
					graphics.FillGradientRectangle(rc, fillBrush.LinearColors[0], fillBrush.LinearColors[1], fillBrush.GradientMode);
				else
					using (Brush brush = new SolidBrush(Background))
					{
						graphics.FillRectangle(brush, rc);
					}
			}
			else
			{
				graphics.DrawRectandleAlpha(Foreground, Background, rc, Opacity);
			}
		}

		public override void Dispose()
		{
			StopRepaintTextTimer();
			base.Dispose();
		}
	}
}

/*
 * Renders a list row as a bold caption line followed by regular text. InitMetrics sizes the row as
 * the sum of both text heights and records the caption height, which Draw uses to push the regular
 * text below the caption. A per-item Font overrides the list font wherever set, and the bold font
 * used for drawing is created on the first Draw and released in Dispose.
 */
using System.Drawing;
using Microsoft.Drawing;

namespace ClientTypesWM.BaseControls
{
	public class OwnerDrawListItem_NamedValue : OwnerDrawListItem
	{
		public OwnerDrawListItem_NamedValue(string id, string caption, string text)
			: base(id, text)
		{
			Caption = caption;
			// Color.Empty means the item has no own color, so Draw keeps the background passed in
			// by the list.
			Background = Color.Empty;
		}

		public string Caption { get; set; }

		public override void InitMetrics(Graphics graphics, Font font, Rectangle outerRect, Rectangle outerTextRect)
		{
			Height = PlatformAPIs.TextHeightForWidth(graphics, Text, outerRect, Font ?? font).Height;
		    using (Font boldFont = new Font((Font ?? font).Name, (Font ?? font).Size, (Font??font).Style | FontStyle.Bold))
			{
				Height += PlatformAPIs.TextHeightForWidth(graphics, Caption, outerRect, boldFont).Height;
				// Measured against the text rectangle, not the outer one, because this offset
				// positions the second string inside outRectText during Draw.
				regularTextOffset = PlatformAPIs.TextHeightForWidth(graphics, Caption, outerTextRect, boldFont).Height;
			}
			Rect = new Rectangle(outerRect.Left, outerRect.Top, outerRect.Width, Height);

		}

		private int regularTextOffset;
		private Font fontBold;

		public override void ResetMetrics()
		{
			regularTextOffset = 0;
			base.ResetMetrics();
		}

		public Color Background { get; set; }

		public override void Draw(Graphics graphics, Font font, Brush textBrush, Pen borderPen, Color background, Rectangle outRect, Rectangle outRectText)
		{
			background = (Background == Color.Empty ? background : Background);
			if (!HideBorder)
			{
				graphics.DrawRoundedRect(borderPen, background, outRect, new Size(4, 4));
			}

			if (fontBold == null)
			{
				fontBold = new Font((Font ?? font).Name, (Font ?? font).Size, (Font ?? font).Style | FontStyle.Bold);
			}

			graphics.DrawString(Caption, fontBold, textBrush, (RectangleF)outRectText);
			Rectangle rectangle = new Rectangle(outRectText.X, outRectText.Y + regularTextOffset, outRectText.Width, (outRectText.Height - regularTextOffset));
			graphics.DrawString(Text, (Font ?? font), textBrush, (RectangleF)rectangle);
		}

		public override void Dispose()
		{
			if (fontBold != null)
			{
				fontBold.Dispose();
				fontBold = null;
			}

			base.Dispose();
		}
	}
}

/*
 * List item that shows a counter value, with a layout that differs from its base only in the
 * font-fitting loop. That loop also stops once shrinking would take the font below one point.
 * Heights add up the same way: pre-text, then the height of two digits in the fitted font, then
 * post-text. Hidden items keep a height of zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VelsaLix.Terminals;
using Microsoft.Drawing;

namespace ClientTypesWM.BaseControls
{
    public class OwnerDrawListItem_IndicatorEx : OwnerDrawListItem_Indicator
    {
        public OwnerDrawListItem_IndicatorEx(string id, TerminalCounterItemInfo indicatorInfo, List<OwnerDrawListItem> listIndicators)
            : base(id, indicatorInfo, listIndicators)
        {

        }

        public override void InitMetrics(Graphics graphics, Font font, Rectangle outerRect, Rectangle outerTextRect)
        {
            Rectangle metricsRect = new Rectangle(outerRect.X, outerRect.Y, outerRect.Width, outerRect.Height);

            base.Height = 0;

            if (!IsVisible)
                return;

            Rectangle preTextRect = new Rectangle(outerRect.X, outerRect.Y, outerRect.Width / 2, outerRect.Height);

            if (!string.IsNullOrEmpty(base.Text))
            {
                preTextHeight = PlatformAPIs.TextHeightForWidth(graphics, base.Text, outerTextRect, base.Font ?? font).Height;

                base.Height += preTextHeight;
            }

            IndicatorFont = new Font((base.Font ?? font).Name, Convert.ToSingle(DefaultIndicatorHeight * graphics.ClipBounds.Height), (base.Font ?? font).Style);

            // The font shrinks by 10% on each pass, so for example 80 becomes 72 and then 64.8,
            // until the sample text fits or the next size would drop below one point.
            while (true)
            {
                Rectangle rect = PlatformAPIs.TextHeightForWidth(graphics, "88:88", metricsRect, IndicatorFont);
                // The size floor makes the loop end even when the sample can never fit the outer
                // width.
                if (rect.Width <= outerRect.Width || IndicatorFont.Size * 0.9 < 1)
                    break;

                IndicatorFont = new Font(IndicatorFont.Name, Convert.ToSingle(IndicatorFont.Size * 0.9), IndicatorFont.Style);
            }

            // These stored heights feed the inherited Draw, which places the value and the
            // post-text from them.
            base.Height += PlatformAPIs.TextHeightForWidth(graphics, "88", metricsRect, IndicatorFont).Height;

            if (!string.IsNullOrEmpty(postText))
            {
                postTextHeight = PlatformAPIs.TextHeightForWidth(graphics, postText, outerTextRect, base.Font ?? font).Height;
                base.Height += postTextHeight;
            }

            base.Rect = new Rectangle(outerRect.Left, outerRect.Top, outerRect.Width, base.Height);
        }

    }
}

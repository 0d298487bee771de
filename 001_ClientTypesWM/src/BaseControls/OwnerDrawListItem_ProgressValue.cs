/*
 * Renders a list row that edits an integer between MinValue and MaxValue: a text line, then a
 * decrement button on the left, an increment button on the right and a bar between them filled in
 * proportion to Value. Draw stores the three rectangles, and both Click overloads hit-test against
 * those stored rectangles, so clicks do nothing until the item has been drawn once. Buttons step
 * Value by Delta, while a press and release inside the bar set Value from the horizontal position.
 */
using System;
using System.Drawing;
using Microsoft.Drawing;

namespace ClientTypesWM.BaseControls
{
    public class OwnerDrawListItem_ProgressValue : OwnerDrawListItem, IOwnerDrawListItemClickable, IOwnerDrawListItemUpDownClickable
    {
        public OwnerDrawListItem_ProgressValue(string id, string text, int minValue, int maxValue)
            : base(id, text)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public int MinValue { get; set; }

        private int maxValue = 0;

        public int MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                if (maxValue != value)
                {
                    maxValue = value;
                }
            }
        }

        public override bool AllowSelectState
        {
            get
            {
                return false;
            }
        }

        public override void InitMetrics(Graphics graphics, Font font, Rectangle outerRect, Rectangle outerTextRect)
        {
            // Button side is the larger side of either button image, never below the standard
            // height; Draw repeats this so layout and drawing agree.
            int wh = Math.Max(Math.Max(Math.Max(Resources.Inc.Width, Resources.Inc.Height), Math.Max(Resources.Dec.Width, Resources.Dec.Height)), Constants.Sizes.StandartHeight);

            // The row holds the text, one button row and 4 pixels of spacing: text 14 and buttons
            // 24 give 42, unless the standard height is larger.
            Height = Math.Max(Microsoft.Drawing.PlatformAPIs.TextHeightForWidth(graphics, Text, outerRect, Font ?? font).Height + wh + 4, Constants.Sizes.StandartHeight);

            Rect = new Rectangle(outerRect.Left, outerRect.Top, outerRect.Width, Height);
        }


        Rectangle rectCheckImageInc;
        Rectangle rectCheckImageDec;
        Rectangle rectCheckValue;

        public override void Draw(Graphics graphics, Font font, Brush textBrush, Pen borderPen, Color background, Rectangle outRect, Rectangle outRectText)
        {
            if (!HideBorder)
            {
                graphics.DrawRoundedRect(borderPen, background, outRect, new Size(4, 4));
            }

            Rectangle textRect = new Rectangle(outRectText.X, outRectText.Y, outRectText.Width, outRectText.Height);
            graphics.DrawString(Text, Font ?? font, textBrush, textRect);
            int textH = Microsoft.Drawing.PlatformAPIs.TextHeightForWidth(graphics, Text, textRect, Font ?? font).Height;

            int imgSizeWH = Math.Max(Math.Max(Math.Max(Resources.Inc.Width, Resources.Inc.Height), Math.Max(Resources.Dec.Width, Resources.Dec.Height)), Constants.Sizes.StandartHeight);

            rectCheckImageInc = new Rectangle(outRect.Right - (imgSizeWH + 4), outRect.Top + textH + 2, imgSizeWH, imgSizeWH);
            rectCheckImageDec = new Rectangle(outRect.Left + 2, rectCheckImageInc.Top, imgSizeWH, imgSizeWH);

            if (!(Height + outRect.Top > outRect.Bottom && outRect.Top >= outRect.Bottom))
            {

                graphics.DrawImageTransparent(Resources.Inc, rectCheckImageInc);

                graphics.DrawImageTransparent(Resources.Dec, rectCheckImageDec);

                // The bar fills the gap between the buttons with 2 pixels on each side and is kept
                // in rectCheckValue for the press-and-release hit test.
                Rectangle rectValueBar = rectCheckValue = new Rectangle(rectCheckImageDec.Right + 2, rectCheckImageDec.Top, rectCheckImageInc.Left - (2 + rectCheckImageDec.Right + 2), imgSizeWH);

                DrawCurrentValueBar(graphics, borderPen, textBrush, rectValueBar);
            }
        }

        private void DrawCurrentValueBar(Graphics graphics, Pen borderPen, Brush textBrush, Rectangle rectValueBar)
        {
            // Value is clamped into range before scaling, and the multiply happens before the
            // integer division: width 100, range 0 to 10 and Value 3 give a 30-pixel fill.
            graphics.FillRectangle(textBrush, rectValueBar.X, rectValueBar.Y, rectValueBar.Width * (Math.Max(Math.Min(Value, MaxValue), MinValue) - MinValue) / (MaxValue - MinValue), rectValueBar.Height);
            graphics.DrawRectangle(borderPen, rectValueBar);
        }

        public int value = 0;

        public int Value
        {
            get
            {
                return value;
            }
            set
            {
                // Out-of-range or unchanged values are dropped without an event.
                if (this.value != value && value >= MinValue && value <= MaxValue)
                {
					this.value = value;
                    RaiseChangedEvent();
                }
            }
        }

        private int delta = 1;

        public int Delta
        {
            get
            {
                return delta;
            }
            set
            {
                if (delta != value)
                {
                    delta = value;
                }
            }
        }

        public void Click(int x, int y)
        {
            if (!rectCheckImageDec.IsEmpty && rectCheckImageDec.Contains(x, y))
            {
                // Stepping stops at the bounds: with MinValue 0, Delta 5 and Value 3 the result is
                // clamped to 0 instead of -2.
                Value = Math.Max(MinValue, Value - (Value > MinValue ? Delta : 0));
            }
            else
                if (!rectCheckImageInc.IsEmpty && rectCheckImageInc.Contains(x, y))
                {
                    Value = Math.Min(MaxValue, Value + (Value < MaxValue ? Delta : 0));
                }
        }

        bool isDownClickInProgeressBar;

        public void Click(int x, int y, bool up)
        {
            // A press inside the bar only arms the flag; the value changes on the matching
            // release.
            if (!up && !rectCheckValue.IsEmpty && rectCheckValue.Contains(x, y))
            {
                isDownClickInProgeressBar = true;
                return;
            }

            if (isDownClickInProgeressBar)
            {
                if (up && !rectCheckValue.IsEmpty && rectCheckValue.Contains(x, y))
                {
                    // The position maps linearly onto the range and is truncated: bar left 10,
                    // width 100, range 0 to 10 and a release at x 65 give 5.
                    Value = Math.Min(MaxValue, MinValue + (int)((MaxValue - MinValue) * ((x - rectCheckValue.Left) / ((double)rectCheckValue.Width))));
                }
            }

            // Any other press or release disarms the flag, so a release only counts after a press
            // that began in the bar.
            isDownClickInProgeressBar = false;
        }
    }
}

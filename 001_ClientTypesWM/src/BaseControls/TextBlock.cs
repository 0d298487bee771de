/*
 * Draws a string inside the element's rectangle in a sans-serif regular font, aligned left, centre
 * or right. Each property setter raises Invalidate only when the value actually changes. OnRender
 * builds and disposes its font, brush and format on every draw rather than keeping them.
 */
using System.Drawing;

namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Текст в прямоугольнике элемента: строки разделяются переводами строки и переносятся по словам
    /// </summary>
    public class TextBlock : UIElement
    {
        private string text;
        private TextAlignment textAlignment;
        private int fontSize = Constants.Sizes.DefaultListFontSize;

        public TextBlock(string text)
        {
            this.text = text;
        }

        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    OnInvalidate();
                }
            }
        }

        public TextAlignment TextAlignment
        {
            get { return textAlignment; }
            set
            {
                if (textAlignment != value)
                {
                    textAlignment = value;
                    OnInvalidate();
                }
            }
        }

        /// <summary>
        /// Размер шрифта; 0 (размер не задан) - стандартный размер шрифта списков
        /// </summary>
        public int FontSize
        {
            get { return fontSize; }
            set
            {
                if (fontSize != value)
                {
                    fontSize = value;
                    OnInvalidate();
                }
            }
        }

        protected override void OnRender(Graphics graphics)
        {
            // Nothing is drawn, and base.OnRender is skipped too, for null or empty text or a
            // rectangle without area.
            if (string.IsNullOrEmpty(text) || Width <= 0 || Height <= 0)
                return;
            // A size of 0 or below falls back to the standard list size, so FontSize = 0 draws the
            // same as the default.
            using (Font font = new Font(FontFamily.GenericSansSerif, fontSize > 0 ? fontSize : Constants.Sizes.DefaultListFontSize, FontStyle.Regular))
            using (Brush brush = new SolidBrush(Foreground))
            using (StringFormat format = new StringFormat())
            {
                // Only horizontal alignment is set; any value other than Center or Right, Left
                // included, maps to Near.
                format.Alignment = textAlignment == TextAlignment.Center ? StringAlignment.Center
                    : textAlignment == TextAlignment.Right ? StringAlignment.Far : StringAlignment.Near;
                graphics.DrawString(text, font, brush, new RectangleF(Left, Top, Width, Height), format);
            }
            base.OnRender(graphics);
        }
    }
}

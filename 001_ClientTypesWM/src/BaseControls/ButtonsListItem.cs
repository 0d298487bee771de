/*
 * Draws one rounded, button-like item of a list onto a supplied Graphics and holds its geometry,
 * colours and extra user data. Geometry and font setters clear the cached text measurement, so the
 * next DrawItem call re-measures. DrawItem clips the item against maxY, paints the background
 * (fainter when pressed) and border, then fits Text into the inner area and truncates it with an
 * ellipsis when needed. It caches both the measured size and the final string between calls. Pens
 * and brushes are built lazily from the colours on first use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GlobalTypes;
using Microsoft.Drawing;

namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Geometry lives in this class, while Text and Id come from CommandItem.
    /// </summary>
    public class ButtonsListItem : CommandItem, IViewListElement
    {
        /// <summary>
        /// Raw pressed flag; the IsPressed getter also requires AllowSelect.
        /// </summary>
        private bool isPressed;
        /// <summary>
        /// Разрешает выбор элемента
        /// </summary>
        /// <value>Если false, элемент не переходит в нажатое состояние</value>
        public bool AllowSelect { get; set; }

        /// <summary>
        /// Содержит флаг о нажатом состоянии элемента
        /// </summary>
        /// <value>устанавливается в true, если пользователь не просто дотронулся, но нажал</value>
        public bool IsPressed 
        {
            // Both flags must be true, so with AllowSelect false the item never draws as pressed,
            // even after IsPressed was set to true.
            get { return isPressed == true && AllowSelect == true; }
            set 
            {
                if (isPressed != value)
                {
                    isPressed = value;
                }
            }
        }

        /// <summary>
        /// сообщает об умной перерисовке - в случае false - перерисовывается только кружок
        /// </summary>
        public bool SmartSizing { get; set; }
        
        private Font font;
        /// <summary>
        /// Свойство для получения/задания текущего шрифта элемента меню
        /// </summary>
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
                    // A font change invalidates the cached text size, because the same text
                    // measures differently in another font.
                    ResetMetrics();
                }
            }
        }

        /// <summary>
        /// Событие, вызываемое при нажатии на элемент меню
        /// </summary>
        private OnMenuItemClickDelegate onMenuItemClick;

        /// <summary>
        /// Событие, вызываемое при нажатии на элемент меню
        /// </summary>
        public event OnMenuItemClickDelegate MenuItemClick
        {
            add { onMenuItemClick += value; }
            remove { onMenuItemClick -= value; }
        }

        /// <summary>
        /// Raises MenuItemClick with this item as sender and does nothing when no handler is
        /// attached.
        /// </summary>
        private void OnMenuItemClick()
        {
            if (onMenuItemClick != null)
                onMenuItemClick(this);
        }

        /// <summary>
        /// The highlight text colour is read from system colours once, when the item is created,
        /// and has no setter, so the brush and pen built from it never need rebuilding.
        /// </summary>
        private Color textHighlightedColor = SystemColors.HighlightText;
        
        private Color TextHighlightedColor { get { return textHighlightedColor; } }

        private Brush textHighlightBrush;

        private Brush TextHighlightBrush
        {
            get
            {
                // The brush is created once, on first use, and reused for every later pressed
                // draw.
                if (textHighlightBrush == null)
                    textHighlightBrush = new SolidBrush(TextHighlightedColor);
                return textHighlightBrush;
            }
        }

        private Pen borderPen;


        /// <summary>
        /// Свойство, содержащее текущее перо бордюра элемента меню
        /// </summary>
        public Pen BorderPen
        {
            get
            {
                // The default pen is built from Foreground on first read and then cached, so a
                // later change to Foreground does not change the border unless BorderPen is set
                // again.
                if (borderPen == null)
                    borderPen = new Pen(Foreground);
                return borderPen;
            }
            set
            {
                if (borderPen != value)
                    borderPen = value;
           }
        }

        private Pen borderHighlightedPen;

        /// <summary>
        /// Перо выделения элемент
        /// </summary>
        public Pen BorderHighlightedPen { 
            get 
            {
                if (borderHighlightedPen == null)
                    borderHighlightedPen = new Pen(TextHighlightedColor);
                return borderHighlightedPen; 
            }
        }

        private Color backgroundHighlighted = SystemColors.Highlight;
        private Color BackgroundHighlighted { get { return backgroundHighlighted; } }

        private Brush textBrush;

        /// <summary>
        /// Свойство, содержащее текущую кисть отрисовки текста кнопки
        /// </summary>
        public Brush TextBrush
        {
            get
            {
                // Lazily built and cached like BorderPen, so a later change to Foreground does not
                // affect it.
                if (textBrush == null)
                    textBrush = new SolidBrush(Foreground);
                return textBrush;
            }
            set
            {
                if (textBrush != value)
                    textBrush = value;
            }
        }

        /// <summary>
        /// Cached measured size of outputText; Rectangle.Empty means the text must be measured
        /// again on the next draw.
        /// </summary>
        private Rectangle textMetrics = Rectangle.Empty;
        /// <summary>
        /// The string actually drawn, which is Text possibly truncated with "..." and with
        /// Description appended when SmartSizing is on.
        /// </summary>
        private string outputText;

        public ButtonsListItem(string id, string text)
            : base(id, text)
        {
            AllowSelect = true;
        }

        /// <summary>
        /// Рисует элемент меню по готовому графическому внутреннему интерфейсу
        /// </summary>
        /// <param name="graphics">Графический объект, по которому осуществляется рисование поля ввода</param>
        public void DrawItem(Graphics graphics, int totalTopOffset, int maxY)
        {
            //если текст пустой - возвращаемся
            if (String.IsNullOrEmpty(Text))
                return;

            // The height is clipped to maxY, measured without the scroll offset, while the top is
            // shifted by it: Top=100, Height=40, maxY=120 gives height 20; with maxY=200 the full
            // 40 is used.
            Rectangle outRect = new Rectangle(Left, Top - totalTopOffset, Width, maxY > Top + Height ? Height : maxY - Top);

            //если высота маленькая - лучше не рисовать
            if (outRect.Height < 6)
                return;

            // When pressed, the background is drawn at opacity 140 and the previous value is
            // restored afterwards, so later unpressed draws keep their own opacity.
            if (IsPressed)
            {
                byte prev = Opacity;
                Opacity = 140;
                DrawBackground(graphics, outRect);
                Opacity = prev;
            }
            else
            {
                DrawBackground(graphics, outRect);
            }

            // When pressed, the border and fill switch to the system highlight colours; the 6x6
            // corner matches DrawBackground.
            graphics.DrawRoundedRectangle(IsPressed ? TextHighlightedColor : Foreground, IsPressed ? BackgroundHighlighted : Background, outRect, new Size(6, 6));

            if (!String.IsNullOrEmpty(Text))
            {
                // A 5-pixel inset on each side: a 100x40 outRect gives a 90x30 text area at
                // (Left+5, Top+5).
                Rectangle outRectText = new Rectangle(
                    outRect.Left + 5, outRect.Top + 5, 
                    outRect.Width - 10, outRect.Height - 10);

                bool reCalcTextMetrics = false;

                // The text is measured again when the cache was cleared, when Text changed since
                // the last layout, or on every draw while SmartSizing is on.
                if (textMetrics.IsEmpty || outputText != Text || SmartSizing)
                {
                    // When Text is exactly "&", the string "#" is measured in its place.
                    textMetrics = graphics.TextHeightForWidth(Text.Equals("&") ? "#" : Text, outRectText, font);
                    reCalcTextMetrics = true;
                }

                if (reCalcTextMetrics && !String.IsNullOrEmpty(Text))
                {
                    outputText = Text;
                    
                    // The full string is tested first; with SmartSizing on, Description follows
                    // after a space.
                    Rectangle outRectTextTest = graphics.TextHeightForWidth(String.Format("{0}{1}", outputText, SmartSizing ? " " + Description : String.Empty), outRectText, Font);
                    if (outRectTextTest.Width > outRectText.Width || outRectTextTest.Height > outRectText.Height)
                    {
                        // One character is cut per pass and the string is measured again with
                        // "..." (plus Description) attached, until it fits or one character is
                        // left. For example, "Settings" might end as "Sett...".
                        while (((outRectTextTest.Width > outRectText.Width || outRectTextTest.Height > outRectText.Height)) && (!String.IsNullOrEmpty(outputText) && outputText.Length > 1))
                        {
                            outputText = outputText.Remove(outputText.Length - 1, 1);
                            outRectTextTest = graphics.TextHeightForWidth(String.Format("{0}...{1}", outputText, SmartSizing ? Description : String.Empty), outRectText, Font);
                        }

                        // The ellipsis is added only if trimming actually shortened the text. The
                        // comparison ignores case, so a single-character Text that could not be
                        // trimmed stays without "...".
                        if (!String.Equals(Text, outputText, StringComparison.CurrentCultureIgnoreCase))
                            outputText = String.Format("{0}...{1}", outputText, SmartSizing ? Description : String.Empty);
                    }
                    else
                    {
                        // When everything fits, the text is kept whole, with " " plus Description
                        // appended when SmartSizing is on.
                        outputText = String.Format("{0}{1}", outputText, SmartSizing ? " " + Description : String.Empty);
                    }

                    reCalcTextMetrics = false;
                    // The final string is measured again so that the centring below uses the size
                    // of what is really drawn.
                    textMetrics = graphics.TextHeightForWidth(outputText.Equals("&") ? "#" : outputText, outRectText, font);
                }


                // The text height grows to the measured height but never exceeds the item's
                // Height.
                outRectText.Height = Math.Min(Height, Math.Max(outRectText.Height, textMetrics.Height));

                // The text is centred horizontally but never placed left of the inset: Left=0,
                // Width=100 and a text width of 60 give x = max(5, 20) = 20. It is centred
                // vertically inside Height, minus the scroll offset.
                outRectText = new Rectangle(
                    Math.Max(outRectText.Left, Left + (Width - textMetrics.Width) / 2),
                    Top + (Height - Math.Min(textMetrics.Height, outRectText.Height)) / 2 - totalTopOffset,
                    Math.Min(outRectText.Width, outRect.Width),
                    Math.Min(Math.Max(outRectText.Height, outRect.Height), maxY - (Top + (Height - outRectText.Height) / 2 - totalTopOffset)));

                // Any part below maxY is cut off, so the text does not draw past the visible
                // limit.
                if (totalTopOffset + outRectText.Bottom > maxY) 
                {
                    outRectText.Height = outRectText.Height - (totalTopOffset + outRectText.Bottom - maxY);
                }

                // The text is skipped entirely when its top lies below maxY.
                if (totalTopOffset + outRectText.Top <= maxY)
                    graphics.DrawString(outputText, Font, IsPressed ? TextHighlightBrush : TextBrush, outRectText);

            }
        }

        private void DrawBackground(Graphics graphics, Rectangle rc)
        {
            // At full opacity a rounded rectangle is filled; any other value uses the
            // alpha-blended rectangle with that opacity.
            if (Opacity == 255)
            {
                graphics.DrawRoundedRectangle(Background, Background, rc, new Size(6, 6));
            }
            else
            {
                graphics.DrawRectandleAlpha(Background, Background, rc, Opacity);
            }
        }

        private Color foreground = Color.Black;

        /// <summary>
        /// Свойство, содержащее текущий цвет отрисовки текста и бордюра элемента
        /// </summary>
        public Color Foreground 
        {
            get { return foreground; }
            set 
            {
                if (foreground != value)
                {
                    foreground = value;
                }
            }
        }

        private Color background = Color.White;

        /// <summary>
        /// Свойство, содержащее текущий цвет заливки фона элемента
        /// </summary>
        public Color Background
        {
            get 
            {
                // Extra_ColorId 1 and 2 return fixed RGB colours; 0 and any other value return the
                // stored field. The setter always writes the field, so a set colour stays hidden
                // while the id is 1 or 2.
                switch (Extra_ColorId)
                {
                    case 0: return background;
                    case 1: return Color.FromArgb(231, 0, 51);
                    case 2: return Color.FromArgb(61, 155, 53);
                }

                return background;
            }
            set { background = value; }
        }

        #region Вспомогалки
        /// <summary>
        /// Clears the cached measurement; the Font, Top, Left, Width and Height setters call this,
        /// but only when their value actually changes.
        /// </summary>
        public void ResetMetrics()
        {
            textMetrics = Rectangle.Empty;
        }

        private int top;
        /// <summary>
        /// Получает или задает отступ по высоте элемента для его первой координаты
        /// </summary>
        /// <value>Количество пикселей, указывающих величину смещения</value>
        public int Top 
        {
            get { return top; }
            set 
            {
                if (top != value)
                {
                    top = value;
                    ResetMetrics();
                }
            }
        }


        private int left;
        /// <summary>
        /// Получает или задает отступ по ширине элемента для его первой координаты
        /// </summary>
        /// <value>Количество пикселей, указывающих величину смещения</value>
        public int Left
        {
            get { return left; }
            set
            {
                if (left != value)
                {
                    left = value;
                    ResetMetrics();
                }
            }
        }


        private int width;
        /// <summary>
        /// Свойство, содержащее ширину результирующего элемента 
        /// </summary>
        /// <value>Количество пикселей ширины результирующего элемента</value>
        public int Width { 
            get { return width; }
            set 
            {
                if (width != value)
                {
                    width = value;
                    ResetMetrics();
                }
            }
        }


        private int height;
        /// <summary>
        /// Свойство, содержащее высоту результирующего элемента
        /// </summary>
        /// <value>Количество пикселей высоты результирующего элемента</value>
        public int Height { 
            get { return height; }
            set 
            {
                if (height != value)
                {
                    height = value;
                    ResetMetrics();
                }
            }
        }

        /// <summary>
        /// Свойство, содержащее регион элемента интерфейса
        /// </summary>
        public Rectangle Rectangle { get { return new Rectangle(Left, Top, Width, Height); } }

        /// <summary>
        /// Defaults to fully opaque (255). DrawItem lowers it temporarily while the item is
        /// pressed.
        /// </summary>
        private byte opacity = 255;
        public byte Opacity
        {
            get { return opacity; }
            set
            {
                if (opacity != value)
                {
                    opacity = value;
                }
            }
        }
#endregion
        #region Дополнительная информация (наразвитие системы)
        private int tag;
        /// <summary>
        /// Вспомогательное поле для пользовательской информации
        /// </summary>
        public int Tag 
        { 
            get { return tag; }
            set 
            {
                if (tag != value)
                {
                    tag = value;
                }
            }
        }

        private int tag2;
        /// <summary>
        /// Вспомогательное поле для пользовательской информации
        /// </summary>
        public int Tag2 
        { 
            get { return tag2; }
            set 
            {
                if (tag2 != value)
                {
                    tag2 = value;
                }
            }
        }

        /// <summary>
        /// Used in the text layout only when SmartSizing is on. Its setter does not reset the
        /// metrics, but SmartSizing forces re-measuring on every draw anyway.
        /// </summary>
        private string description;
        /// <summary>
        /// Вспомогательное поле для пользовательской информации
        /// </summary>
        public string Description 
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                }
            }
        }

        private int extra_ColorId;
        public int Extra_ColorId
        {
            get { return extra_ColorId; }
            set
            {
                if (extra_ColorId != value)
                {
                    extra_ColorId = value;
                }
            }
        }

        private GeoPoint extra_Point;
        public GeoPoint Extra_Point
        {
            get { return extra_Point; }
            set
            {
                if (extra_Point != value)
                {
                    extra_Point = value;
                }
            }
        }
        #endregion
    }
}

/*
 * List items that measure and draw themselves: InitMetrics works out Height and Rect from the
 * text, an optional time line and an optional icon, and Draw paints the border, icon, text and
 * time into the rectangles it receives. Icons come lazily from one static factory shared by every
 * item. Changes to the text reset Height and raise OnChanged. The checkbox subclass reserves a
 * square icon at the right edge and flips IsChecked when a click point falls inside the Rect
 * stored by InitMetrics.
 */
using System;
using System.Drawing;

using Microsoft.Drawing;

namespace ClientTypesWM.BaseControls
{
    public class OwnerDrawListItem : IDisposable, IViewListElement
    {
        /// <summary>
        /// Инициализация экземпляра класса 
        /// </summary>
        /// <param name="text">Текст, ассоциированный с элементом списка</param>
        public OwnerDrawListItem(string text)
            : this(String.Empty, text)
        {
        }

        /// <summary>
        /// Инициализация экземпляра класса
        /// </summary>
        /// <param name="id"></param>
        /// <param name="text">Текст, ассоциированный с элементом списка</param>
        public OwnerDrawListItem(string id, string text)
        {
            this.Text = text;
            this.Id = id;
        }

        /// <summary>
        /// Static, so one factory serves all items; it must be set before an item's ImageItem is
        /// first read.
        /// </summary>
        private static IImageFactory externalImageFactory;
        /// <summary>
        /// Получает или задает внешнюю фабрику, возвращающую иконки по id иконки
        /// </summary>
        public static IImageFactory ExternalImageFactory
        {
            get { return externalImageFactory; }
            set
            {
                if (externalImageFactory != value)
                    externalImageFactory = value;
            }
        }

        private int idImage;
        /// <summary>
        /// Получает или задает id изображения элемента списка
        /// </summary>
        public int IdImage
        {
            get { return idImage; }
            set
            {
                if (idImage != value)
                    idImage = value;
            }
        }

        private ImageElement imageItem;
        /// <summary>
        /// Получает класс, описывающий иконку
        /// </summary>
        public ImageElement ImageItem
        {
            get
            {
                // The icon is built once and then cached, so a later change to IdImage or to the
                // factory does not replace it.
                if (idImage > 0 && imageItem == null && externalImageFactory != null)
                    imageItem = new ImageElement(ExternalImageFactory.GetImageById(IdImage));
                return imageItem;
            }
        }

        protected bool isVisible = true;
        public virtual bool IsVisible { get { return isVisible; } set { if (isVisible != value) isVisible = value; } }

        private string text;
        /// <summary>
        /// Получает или задает текст, ассоциированный с элементом списка
        /// </summary>
        public String Text
        {
            get { return text; }
            set
            {
                // Only a real change resets Height to 0 and notifies OnChanged subscribers.
                if (text != value)
                {
                    text = value;
                    ResetMetrics();
                    RaiseChangedEvent();
                }
            }
        }
/// <summary>
/// Id Элемента списка
/// </summary>
        public String Id { get; set; }
        /// <summary>
        /// Высота элемента списка
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// Состояние элемента списка
        /// </summary>
        public DrawItemState itemState;
        public DrawItemState ItemState
        {
            get { return itemState; }
            set
            {
                if (itemState != value)
                {
                    itemState = value;
                }
            }
        }
/// <summary>
/// Вспомогательное поле элемента
/// </summary>
        public Int32 Tag { get; set; }
        public Int32 Tag2 { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Отображать ли значение в Tag в виде времени HH:MM
        /// </summary>
        public bool ShowTagAsTime { get; set; }

        public Rectangle Rect { get; set; }
        public virtual bool AllowSelectState { get { return true; } }

        private OwnerDrawList ownerList;
        public virtual OwnerDrawList OwnerList
        {
            get { return ownerList; }
            set
            {
                if (ownerList != value)
                    ownerList = value;
            }
        }

        /// <summary>
        /// вызывается для того, чтобы OwnerDrawList пересчитал размер этого элемента
        /// </summary>
        public virtual void ResetMetrics()
        {
            // A Height of 0 is the state after a reset, until InitMetrics measures again.
            Height = 0;
        }

        /// <summary>
        /// Шрифт, которым нужно отображать текст этого элемента
        /// </summary>
        public Font Font { get; set; }
        /// <summary>
        /// Шрифт, которым нужно отображать время в Tag (в виде HH:MM)
        /// </summary>
        public Font TagAsTimeFont { get; set; }

        private int tagAsTimeStrHeight;
        private int tagAsTimeStrWidth;

        /// <summary>
        /// вызывается для того, чтобы OwnerDrawList определил размер этого элемента
        /// </summary>
        public virtual void InitMetrics(Graphics graphics, Font font, Rectangle outerRect, Rectangle outerTextRect)
        {
            // The item's own Font takes precedence over the font passed in by the caller.
            Font dfont = Font ?? font;
            if (ImageItem != null)
                outerRect.Width = outerRect.Width - ImageItem.Width;
            Height = graphics.TextHeightForWidth(Text, outerRect, dfont).Height;
            if (ShowTagAsTime)
            {
                if(TagAsTimeFont == null)
                    TagAsTimeFont = new Font(dfont.Name, dfont.Size, dfont.Style | FontStyle.Bold);
                // The fixed sample "-00:00" sets the width and height reserved for the time; its
                // height is added below the text.
                Rectangle strMetr = graphics.TextHeightForWidth("-00:00", outerRect, TagAsTimeFont);
                tagAsTimeStrHeight = strMetr.Height;
                tagAsTimeStrWidth = strMetr.Width;
                Height += tagAsTimeStrHeight;
            }
            // The icon sets a minimum height of its own height plus 2: a 40-pixel icon beside 30
            // pixels of text gives Height 42.
            if (ImageItem != null && ImageItem.Height + 2 > Height)
                Height = ImageItem.Height + 2;
            // The icon width is added back, so Rect covers the full outer width again (168 + 32 =
            // 200 in the example above).
            Rect = new Rectangle(outerRect.Left, outerRect.Top, outerRect.Width + (ImageItem != null ? ImageItem.Width : 0), Height);
        }

        /// <summary>
        /// вызывается OwnerDrawList для того, чтобы отрисовать этот элемент списка
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="font"></param>
        /// <param name="textBrush"></param>
        public virtual void Draw(Graphics graphics, Font font, Brush textBrush, Pen borderPen, Color background, Rectangle outRect, Rectangle outRectText)
        {
            if (!HideBorder)
            {
                graphics.DrawRoundedRect(borderPen, background, outRect, new Size(4, 4));
            }
            if (ImageItem != null)
            {
                // The icon is centred vertically in the text area and clamped at 0 so it never
                // starts above the top.
                ImageItem.Top = Math.Max(0, outRectText.Top + (outRectText.Height - ImageItem.Height) / 2);
                ImageItem.Left = outRectText.X;
                ImageItem.TransparentBackground = true;
                // The text area is shifted right past the icon and a 2-pixel gap.
                outRectText.X = outRectText.X + ImageItem.Width + 2;
                outRectText.Width = outRectText.Width - (ImageItem.Width + 2);
                if (outRectText.Height < ImageItem.Height + 2)
                    outRectText.Height = ImageItem.Height + 2;
                ImageItem.Render(graphics);
            }
            graphics.DrawString(Text, Font ?? font, textBrush, outRectText);
            if (ShowTagAsTime && TagAsTimeFont != null)
            {
                String timeStr = TimeToString(Tag);
                // The time is drawn at the bottom-right corner, using the sizes stored by
                // InitMetrics; they stay 0 if InitMetrics never ran with ShowTagAsTime.
                graphics.DrawString(timeStr, TagAsTimeFont, textBrush, outRectText.Right - tagAsTimeStrWidth, outRectText.Bottom - tagAsTimeStrHeight);
            }
        }

        private string TimeToString(double timeInMinutes)
        {
            // Converts minutes to h:mm: -75 gives "-1:15" and 5 gives "0:05". The hours are not
            // padded.
            bool isNegative = timeInMinutes < 0.0;
            timeInMinutes = Math.Abs(timeInMinutes);
            int hh = Convert.ToInt32(Convert.ToInt32(timeInMinutes) / 60);
            int mm = (int)(timeInMinutes - hh * 60);
            return string.Format("{2}{0}:{1}", hh, mm < 10 ? string.Format("0{0}", mm) : mm.ToString(), isNegative ? "-" : "");
        }

        /// <summary>
        /// не рисовать рамку вокруг элемента
        /// </summary>
        public bool HideBorder { get; set; }

        //реализация событий класса
        public event EventHandler OnChanged;

        //метод, вызывающий событие
        protected void RaiseChangedEvent()
        {
            // Raised by the Text and IsChecked setters with empty event arguments.
            if (OnChanged != null) OnChanged(this, EventArgs.Empty);
        }

        public virtual void Dispose()
        {
            // Dropping all subscribers means a disposed item no longer notifies its listeners.
            OnChanged = null;
        }
    }

    /// <summary>
    /// элемент OwnerDrawList с чекбоксом
    /// </summary>
    public class OwnerDrawListItem_CheckedValue : OwnerDrawListItem, IOwnerDrawListItemClickable, IOwnerDrawListItemUpClickable
    {
        public OwnerDrawListItem_CheckedValue(string id, string text, bool isChecked)
            : base(id, text)
        {
            this.IsChecked = isChecked;
        }

        private bool isChecked;
        public bool IsChecked { get { return isChecked; } set { if (isChecked != value) { isChecked = value; RaiseChangedEvent(); } } }

        /// <summary>
        /// Checkbox items report that they do not take the selected state.
        /// </summary>
        public override bool AllowSelectState
        {
            get
            {
                return false;
            }
        }

        public override void InitMetrics(Graphics graphics, Font font, Rectangle outerRect, Rectangle outerTextRect)
        {
            //иконка чекбокса - квадратная, картинки обе одинаковые
            int checkedIconWH = Math.Max(Math.Max(Math.Max(Resources.Checked.Width, Resources.Checked.Height), Math.Max(Resources.UnChecked.Width, Resources.UnChecked.Height)),
                graphics.TextHeightForWidth("Q", outerRect, Font ?? font).Height);

            // The text is measured in the width that remains after the square icon and a 4-pixel
            // gap.
            Rectangle outRectText = new Rectangle(outerRect.X, outerRect.Y, outerRect.Width - (checkedIconWH + 4), outerRect.Height);

            // The height is the largest of the text height, the icon size and
            // Constants.Sizes.StandartHeight.
            Height = Math.Max(Math.Max(graphics.TextHeightForWidth(this.Text, outRectText, Font ?? font).Height, checkedIconWH), Constants.Sizes.StandartHeight);

            // Rect is stored here and is what Click tests against.
            Rect = new Rectangle(outerRect.Left, outerRect.Top, outerRect.Width, Height);
        }

        public override void Draw(Graphics graphics, Font font, Brush textBrush, Pen borderPen, Color background, Rectangle outRect, Rectangle outRectText)
        {
            // The icon reflects the current state each time the item is drawn.
            Bitmap checkedIcon = IsChecked ? Resources.Checked : Resources.UnChecked;
            if (!HideBorder)
            {
                graphics.DrawRoundedRect(borderPen, background, outRect, new Size(4, 4));
            }

            //иконка чекбокса - квадратная, картинки обе одинаковые
            int checkedIconWH = Math.Max(Math.Max(Math.Max(Resources.Checked.Width, Resources.Checked.Height), Math.Max(Resources.UnChecked.Width, Resources.UnChecked.Height)),
                graphics.TextHeightForWidth("Q", outRect, Font ?? font).Height);

            // The text is kept out of the icon's square on the right.
            Rectangle outRectTextExceptIcon = new Rectangle(outRectText.X, outRectText.Y, outRectText.Width - (checkedIconWH + 4), outRectText.Height);

            graphics.DrawString(this.Text, Font ?? font, textBrush, outRectTextExceptIcon);

            // The square icon sits 2 pixels in from the right and top edges of outRect.
            Rectangle outRectIcon = new Rectangle(outRect.Right - (checkedIconWH + 2), outRect.Top + 2, checkedIconWH, checkedIconWH);

            graphics.DrawImageTransparent(checkedIcon, outRectIcon);
        }



        public void Click(int x, int y)
        {
            // An empty Rect, meaning InitMetrics has not run, ignores every click; a hit toggles
            // IsChecked and so raises OnChanged.
            if (!Rect.IsEmpty && Rect.Contains(x, y))
            {
                IsChecked = !IsChecked;
            }
        }
    }
}

/*
 * Holds the active colour scheme as a replaceable singleton and pushes its colours and font sizes
 * onto UIElements and Windows Forms controls. StyleProvider_Night overrides only colour
 * properties, and the Apply methods read through those virtual properties. Switching Instance
 * therefore changes the result of every later styling call. Font sizes are static and shared by
 * all providers; menu and button sizes fall back to constants while unset at 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ClientTypesWM.UI.ColorSchemes
{
    public class StyleProvider
    {
        private static StyleProvider instance;
        public static StyleProvider Instance
        {
            get
            {
                // Created on first read, so the getter never returns null. Assigning null just
                // makes the next read create a new default provider.
                if (instance == null)
                    instance = new StyleProvider();
                return instance;
            }
            set
            {
                if (instance != value)
                {
                    instance = value;
                }
            }
        }
        protected Style currentStyle;
        public Style CurrentStyle { get { return currentStyle; } }

        private static List<Style> avalibleStyles;
        public static List<Style> AvalibleStyles { get { return avalibleStyles; } }

        /// <summary>
        /// The list holds Style values, not provider objects.
        /// </summary>
        static StyleProvider()
        {
            avalibleStyles = new List<Style>();
            avalibleStyles.Add(Style.Default);
            avalibleStyles.Add(Style.Night);
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public StyleProvider()
        {
            // The base constructor always runs first, so a subclass such as StyleProvider_Night
            // replaces this value in its own constructor.
            currentStyle = Style.Default;
        }

        public virtual string Name
        {
            get { return "По-умолчанию"; }
        }
        
        public virtual Color Background
        {
            get { return SystemColors.Control; }
        }

        public virtual Color BackgroundAlertConfirm
        {
            get { return Color.LightYellow; }
        }

        /// <summary>
        /// StyleProvider_Night does not override BackgroundAlert, so both schemes use this colour.
        /// </summary>
        private Color alert = Color.FromArgb(255, 128, 128);
        public virtual Color BackgroundAlert
        {
            get { return alert; }
        }

        public virtual Color Foreground
        {
            get { return SystemColors.ControlText; }
        }
        public virtual Color MenuForeground
        {
            get { return Color.White; }
        }
        public virtual Color MenuBackground
        {
            get { return Color.Black; }
        }
        /// <summary>
        /// Применяет стиль это к UI элементу
        /// </summary>
        /// <param name="uiElement"></param>
        public void ApplyStyle(BaseControls.UIElement uiElement)
        {
            // These setters act only on a change. A new foreground makes the element call Reset
            // and raise Invalidate. Only the first matching type branch below runs.
            uiElement.Background = Background;
            uiElement.Foreground = Foreground;
            //  в MenuBar выводяться дробные пиксели. Это роняет приложение
            if (uiElement is BaseControls.MenuBar)
                ApplyMenuBarStyle((BaseControls.MenuBar)uiElement);
            else if (uiElement is BaseControls.OwnerDrawList)
                ApplyOwnerDrawListStyle((BaseControls.OwnerDrawList)uiElement);
            else if (uiElement is BaseControls.TitleBar)
                ApplyTitleBarStyle((BaseControls.TitleBar)uiElement);
         }
        /// <summary>
        /// Применяет стиль к панели меню: высота, прозрачность, цвета и шрифт
        /// </summary>
        /// <param name="menuBar"></param>
        protected void ApplyMenuBarStyle(BaseControls.MenuBar menuBar)
        {
            // A hidden menu with height 0 stays at 0; any other height, say 40, becomes
            // StandartMenuHeight.
            menuBar.Height = menuBar.Height != 0 ? Constants.Sizes.StandartMenuHeight : 0;
            // 200 out of 255 leaves the menu bar partly see-through.
            menuBar.Opacity = 200;
            menuBar.Background = MenuBackground;
            menuBar.Foreground = MenuForeground;
            // The size comes from MenuFontSize, which falls back to DefaultMenuFontSize while
            // unset.
            menuBar.Font = new Font("Tahoma", MenuFontSize, FontStyle.Bold);
            menuBar.MinimumMenuItemsOnScreen = 2;
        }
        /// <summary>
        /// Цвет полосы прокрутки
        /// </summary>
        public virtual Color ScrollColor 
        {
            get { return SystemColors.ScrollBar; }
        }
        /// <summary>
        /// Сохранить размер фонта для заголовка
        /// </summary>
        public static int TitleFontSize { 
            get { return titleFontSize; } 
            set {
                if (titleFontSize != value)
                    titleFontSize = value;
            } 
        }
        private static int titleFontSize;
        /// <summary>
        /// Сохранить размер фонта для списка
        /// </summary>
        public static int ListFontSize
        {
            get { return listFontSize; }
            set
            {
                if (listFontSize != value)
                    listFontSize = value;
            }
        }
        private static int listFontSize;
        /// <summary>
        /// Сохранить размер фонта для меню
        /// </summary>
        private static int menuFontSize;
        public static int MenuFontSize
        {
            get
            {
                // 0 means no size has been set, so the constant default is returned.
                if (menuFontSize != 0)
                    return menuFontSize;
                else
                    return Constants.Sizes.DefaultMenuFontSize;
            }
            set
            {
                if (menuFontSize != value)
                    menuFontSize = value;
            }
        }

        /// <summary>
        /// Применяет стиль к Windows.Forms контролу
        /// </summary>
        /// <param name="control"></param>
        public virtual void ApplyStyle(Control control)
        {
            // Only colours are set; fonts of Windows Forms controls are left unchanged.
            control.BackColor = Background;
            control.ForeColor = Foreground;
        }
        /// <summary>
        /// Сохранить размер фонта для кнопок
        /// </summary>
        private static int buttonsFontSize;
        public static int ButtonsFontSize 
        {
            get 
            {
                if (buttonsFontSize != 0)
                    return buttonsFontSize;
                else
                    return Constants.Sizes.DefaultButtonFontSize;
            }
            set
            {
                if (buttonsFontSize != value)
                    buttonsFontSize = value;
            }
        }
        private void ApplyTitleBarStyle(BaseControls.TitleBar titleBar)
        {
            // The bar's existing font style is kept, or Regular if it has no font; only the size
            // comes from TitleFontSize, which has no fallback.
            titleBar.Font = new Font("Tahoma", TitleFontSize, titleBar.Font != null ? titleBar.Font.Style : FontStyle.Regular);
        }
        private void ApplyOwnerDrawListStyle(BaseControls.OwnerDrawList list)
        {
            // Replaced only when the list already has a font and its rounded size differs.
            // Convert.ToInt32 rounds halves to even, so 9.5 becomes 10 and a 9.5pt font is kept
            // when ListFontSize is 10.
            if (list.ListFont != null && Convert.ToInt32(list.ListFont.Size) != ListFontSize)
                list.ListFont = new Font(list.ListFont.Name, ListFontSize, list.ListFont.Style);
            // ScrollBarColor is set on every call, even when the font is kept.
            list.ScrollBarColor = ScrollColor;
        }
    }

    internal class StyleProvider_Night : StyleProvider
    {
        /// <summary>
        /// Runs after the base constructor set Style.Default and replaces it with Style.Night.
        /// </summary>
        public StyleProvider_Night()
        { 
            currentStyle = Style.Night;
        }
        public override string Name
        {
            get { return "Ночь"; }
        }
        public override Color Background
        {
            get { return Color.Black; }
        }
        /// <summary>
        /// A single static colour shared by Foreground and MenuForeground in the night scheme.
        /// </summary>
        private static Color nightWhite = Color.LightGray;
        public override Color Foreground
        {
            get { return nightWhite; }
        }
        public override Color ScrollColor
        {
            get { return Color.Black; }
        }
        public override Color MenuForeground
        {
            get { return nightWhite; }
        }
        public override Color BackgroundAlertConfirm
        {
            get { return Color.DarkGray; }
        }
    }
}

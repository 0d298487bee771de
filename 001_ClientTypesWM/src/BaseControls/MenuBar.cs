/*
 * Draws a row of soft-key buttons in the element's rectangle and turns taps and the F1 and F2 keys
 * into MenuBarItemSelected events. Only the first MenuItemsOnScreen items are laid out, drawn or
 * hit-tested. LayoutItems recomputes their rectangles from the bar's rectangle before every draw
 * and every hit test, so the items need no separate resize handling. A tap selects an item only
 * when press and release land on the same pressed item, and the bar's colours, opacity and font
 * are pushed into each item just before it draws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ClientTypesWM.UI.ColorSchemes;
using Microsoft.Drawing;

namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Панель софт-клавиш внизу формы. На экране MenuItemsOnScreen пунктов: Items[0] - левая
    /// софт-клавиша (F1), Items[MenuItemsOnScreen - 1] - правая (F2). Высота 0 - панель скрыта
    /// </summary>
    public class MenuBar : UIElement
    {
        /// <summary>
        /// Three items exist from the start, so indexes 0 to 2 are valid before anyone adds more.
        /// </summary>
        private List<MenuBarItem> items = new List<MenuBarItem> { new MenuBarItem(), new MenuBarItem(), new MenuBarItem() };
        private int menuItemsOnScreen = 2;
        private Font font;

        public event MenuBarItemSelectedDelegate MenuBarItemSelected;

        public List<MenuBarItem> Items
        {
            get { return items; }
        }

        /// <summary>
        /// Число пунктов на экране, не меньше MinimumMenuItemsOnScreen
        /// </summary>
        public int MenuItemsOnScreen
        {
            // Clamped to the item count: with three items, a setting of 2 and a minimum of 0 gives
            // 2, while a minimum of 5 gives 3.
            get { return Math.Min(items.Count, Math.Max(menuItemsOnScreen, MinimumMenuItemsOnScreen)); }
            set
            {
                if (menuItemsOnScreen != value)
                {
                    menuItemsOnScreen = value;
                    OnInvalidate();
                }
            }
        }

        public int MinimumMenuItemsOnScreen { get; set; }

        public Font Font
        {
            get { return font; }
            set
            {
                if (font != value)
                {
                    font = value;
                    OnInvalidate();
                }
            }
        }

        /// <summary>
        /// Размер шрифта не меняется при применении стиля (общего размера шрифта меню)
        /// </summary>
        public bool DisableGlobalSizeChange { get; set; }

        public override void AppyColorScheme(StyleProvider styleProvider)
        {
            // The font from before the style is kept so that, with DisableGlobalSizeChange, only
            // its size is put back onto the new style's face and weight.
            Font oldFont = font;
            base.AppyColorScheme(styleProvider);
            if (DisableGlobalSizeChange && oldFont != null)
                Font = new Font(font.Name, oldFont.Size, font.Style);
        }

        /// <summary>
        /// Раскладывает пункты по целым пикселям: последний пункт забирает остаток ширины
        /// </summary>
        private void LayoutItems()
        {
            int count = MenuItemsOnScreen;
            // Integer division drops the remainder, which the last item absorbs: Width 241 with 3
            // items gives widths 80, 80 and 81.
            int itemWidth = Width / count;
            for (int i = 0; i < count; i++)
            {
                items[i].Left = Left + i * itemWidth;
                items[i].Top = Top;
                items[i].Width = i == count - 1 ? Width - i * itemWidth : itemWidth;
                items[i].Height = Height;
            }
        }

        private MenuBarItem GetItemAt(Point point)
        {
            LayoutItems();
            for (int i = 0; i < MenuItemsOnScreen; i++)
            {
                if (items[i].Visible && items[i].Rectangle.Contains(point))
                    return items[i];
            }
            return null;
        }

        protected override void OnRender(Graphics graphics)
        {
            if (Height == 0 || Width == 0)
                return;
            graphics.DrawRectandleAlpha(Background, Background, Rectangle, Opacity);
            LayoutItems();
            for (int i = 0; i < MenuItemsOnScreen; i++)
            {
                MenuBarItem item = items[i];
                if (!item.Visible)
                    continue;
                // Cached drawing objects are cleared only when the colour really changes, so
                // unchanged items keep theirs between draws.
                if (item.Foreground != Foreground)
                {
                    // кисть и перо пункта создаются по цвету при первом рисовании
                    item.Foreground = Foreground;
                    item.TextBrush = null;
                    item.BorderPen = null;
                }
                item.Background = Background;
                item.Opacity = Opacity;
                item.Font = font;
                item.DrawItem(graphics, 0, Top + Height);
            }
            base.OnRender(graphics);
        }

        public MenuBar()
        {
            MouseDown += new MouseEventHandler(MenuBar_MouseDown);
            MouseUp += new MouseEventHandler(MenuBar_MouseUp);
            KeyDown += new KeyEventHandler(MenuBar_KeyDown);
        }

        void MenuBar_MouseDown(object sender, MouseEventArgs e)
        {
            MenuBarItem item = GetItemAt(new Point(e.X, e.Y));
            if (item != null)
            {
                item.IsPressed = true;
                OnInvalidate();
            }
        }

        /// <summary>
        /// Пункт выбирается, если отпускание пришлось на нажатый пункт
        /// </summary>
        void MenuBar_MouseUp(object sender, MouseEventArgs e)
        {
            MenuBarItem item = GetItemAt(new Point(e.X, e.Y));
            bool selected = item != null && item.IsPressed;
            // Every pressed flag is cleared before the event is raised, so no item stays drawn
            // pressed whatever the handler does.
            foreach (MenuBarItem menuBarItem in items)
                menuBarItem.IsPressed = false;
            OnInvalidate();
            if (selected)
                OnMenuBarItemSelected(item);
        }

        void MenuBar_KeyDown(object sender, KeyEventArgs e)
        {
            if (Height == 0)
                return;
            // F2 maps to the rightmost item on screen, not to items[1]: with three items on screen
            // it is items[2]. Other keys are left unhandled for later elements.
            MenuBarItem item = e.KeyCode == Keys.F1 ? items[0] : e.KeyCode == Keys.F2 ? items[MenuItemsOnScreen - 1] : null;
            if (item != null && item.Visible)
            {
                e.Handled = true;
                OnMenuBarItemSelected(item);
            }
        }

        private void OnMenuBarItemSelected(MenuBarItem item)
        {
            if (MenuBarItemSelected != null)
                MenuBarItemSelected(item);
        }

        public override void Dispose()
        {
            // Dropping the subscribers keeps a disposed bar from calling back into its form.
            MenuBarItemSelected = null;
            base.Dispose();
        }
    }
}

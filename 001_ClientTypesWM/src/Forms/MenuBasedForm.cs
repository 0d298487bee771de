namespace ClientTypesWM.Forms
{
    using System;
    using ClientTypesWM.BaseControls;

    /// <summary>
    /// Форма с панелью меню внизу: левый пункт Items[0], правый Items[1]
    /// </summary>
    public class MenuBasedForm : TerminalBaseForm
    {
        private MenuBar menu;

        public MenuBasedForm(string leftCaption, string rightCaption)
        {
            menu = new MenuBar();
            menu.Height = Constants.Sizes.StandartMenuHeight;
            menu.MenuItemsOnScreen = 2;
            menu.Items[0].Text = leftCaption;
            menu.Items[1].Text = rightCaption;
            menu.MenuBarItemSelected += new MenuBarItemSelectedDelegate(MenuBarItemSelected);
            Canvas.Children.Add(menu);
        }

        /// <summary>
        /// Панель меню формы
        /// </summary>
        public new MenuBar Menu
        {
            get { return menu; }
        }

        protected virtual void MenuBarItemSelected(MenuBarItem barItem)
        {
        }

        /// <summary>
        /// Панель прижата к низу формы
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            menu.Top = ClientSize.Height - menu.Height;
            menu.Left = 0;
            menu.Width = ClientSize.Width;
            base.OnResize(e);
        }
    }
}

namespace ClientTypesWM.Forms
{
    using System;
    using System.Collections.Generic;
    using ClientTypesWM.BaseControls;
    using GlobalTypes;
    using GlobalTypesWM.Options;

    /// <summary>
    /// Форма с меню из кнопок (с любым количеством строк).
    /// </summary>
    /// <remarks>
    /// По умолчанию, себя закрывает с кодом DialogResult = Cancel. После успешного выбора элемента в
    /// в кнопочном меню присваивает DialogResult = OK и закрывается автоматически.
    /// 
    /// Доступ к выбранному элементу меню: MenuItemClick. 
    /// </remarks>        
    public class ButtonsMenuForm : MenuBasedForm
    {
        ButtonsList blButtons;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="idButtonsList">Идентификатор отображаемого на форме набора кнопок</param>
        /// <param name="terminalOptions"></param>
        /// <param name="menuItems">Элементы мею</param>
        /// <see cref="ButtonsList"/>
        public ButtonsMenuForm(int idButtonsList, TerminalOptions terminalOptions, List<ButtonsListItem> menuItems) : this(idButtonsList, terminalOptions, menuItems, false)
        {
        }

        /// <summary>
        /// The base menu gets the Close caption but is hidden below, so the list's own close button
        /// is the visible way to cancel. allowForceClosing is passed to the list unchanged.
        /// </summary>
        public ButtonsMenuForm(int idButtonsList, TerminalOptions terminalOptions, List<ButtonsListItem> menuItems, bool allowForceClosing) :base("", Constants.Strings.Close)
        {
            TestParams.ArgNotNull(menuItems);

            Menu.Visible = false;

            blButtons = new ButtonsList(idButtonsList, terminalOptions);
            blButtons.CloseButtonVisible = true;
            blButtons.AllowForceClosing = allowForceClosing;
            // A list with a stored layout keeps its own rows and columns, both here and on resize.
            // Otherwise it gets six rows in one column.
            if (!blButtons.IsStoreLayout())
            {
                //Setting the size of the menu
                blButtons.Rows = 6;
                blButtons.Columns = 1;
            }

            // Empty means no command was chosen, and it stays empty unless an item is clicked.
            SelectedCommandId = String.Empty;

            blButtons.OnCloseClick += new EventHandler(blButtons_OnCloseClick);
            foreach (ButtonsListItem menuItem in menuItems)
            {
                // Each item is checked separately, so a null in the list fails construction at
                // that item.
                TestParams.ArgNotNull(menuItem);
                blButtons.AddMenuItem(menuItem);
            }

            blButtons.MenuItemClick += MenuItemClick;
            Canvas.Children.Add(blButtons);
        }

        void blButtons_OnCloseClick(object sender, EventArgs e)
        {
            CloseWithCancelResult();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ButtonsMenuForm(int idButtonsList, TerminalOptions terminalOptions) : this(idButtonsList, terminalOptions, new List<ButtonsListItem>())
        {
        }

        /// <summary>
        /// Добавить пункт меню
        /// </summary>
        /// <param name="bliCommand">команда</param>
        public void AddCommand(ButtonsListItem bliCommand)
        {
            TestParams.ArgNotNull(bliCommand);
            blButtons.AddMenuItem(bliCommand);
        }

        public string SelectedCommandId { get; set; }

        /// <summary>
        /// Описание клика по элементу меню
        /// </summary>
        /// <param name="menuItem"></param>
        protected void MenuItemClick(ButtonsListItem menuItem)
        {
            TestParams.ArgNotNull(menuItem);
            //Закрываем форму с успешным результатом, для того чтобы вылетели на уровень выше
            SelectedCommandId = menuItem.Id;
            DialogResult = System.Windows.Forms.DialogResult.OK;
            CloseInternal();
        }

        /// <summary>
        /// Закрыть с результатом Cancel.
        /// </summary>
        private void CloseWithCancelResult()
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            CloseInternal();
        }

        /// <summary>
        /// Описание клика по элементу меню
        /// </summary>
        /// <param name="barItem"></param>
        protected override void MenuBarItemSelected(MenuBarItem barItem)
        {
            // Only the Close item is expected here, since the menu is hidden.
            TestParams.ArgTrue(barItem == Menu.Items[1]);

            if (barItem == Menu.Items[1])
            {
                CloseWithCancelResult();
            }
        }

        //Override
        protected override void OnResize(System.EventArgs e)
        {
            if (!blButtons.IsStoreLayout())
            {
                // Both layouts give six slots: three rows by two columns in landscape, six rows by
                // one column in portrait.
                if (Width > Height)
                {
                    blButtons.Rows = 3;
                    blButtons.Columns = 2;
                }
                else
                {
                    blButtons.Rows = 6;
                    blButtons.Columns = 1;
                }
            }

            blButtons.Top = ClientRectangle.Top;
            blButtons.Width = ClientRectangle.Width;
            blButtons.Left = ClientRectangle.Left;
            blButtons.Height = ClientRectangle.Height - Menu.Height;

            base.OnResize(e);
        }

        /// <summary>
        /// Показать модальный диалог
        /// </summary>
        public static string ShowDlg(System.Windows.Forms.Form owner, 
                                    int idButtonsList, 
                                     TerminalOptions terminalOptions, 
                                   List<ButtonsListItem> menuItems)
        {
            TestParams.ArgNotNull(owner);

            // The static path always allows force closing. Any result other than OK returns an
            // empty string, so a command whose Id is empty cannot be told apart from cancel.
            ButtonsMenuForm form = new ButtonsMenuForm(idButtonsList, terminalOptions, menuItems, true);

            //Modal result
            form.Owner = owner;
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return form.SelectedCommandId;
            }
            else
            {
                return System.String.Empty;
            }
        }
    }
}

/*
 * A modal message box shows a text block above a two-item menu bar whose labels depend on the
 * TextFormButtons mode. The constructor fixes the mode and the labels, and
 * menu_MenuBarItemSelected maps the pressed item to a DialogResult by that same mode before
 * closing the form. ShowDlg creates the form, sets its owner and returns what ShowDialog returns.
 */
namespace ClientTypesWM.Forms
{
    using GlobalTypes;
    using ClientTypesWM.BaseControls;
    using ClientTypesWM.UI.ColorSchemes;
    using System;
    using System.Security;
    using System.Windows.Forms;

    /// <summary>
    /// Окно с сообщением
    /// </summary>
    public class TextForm : TerminalBaseForm
    {
        /// <summary>
        /// Hides the inherited Text, and the text block is redrawn only when the value actually
        /// changes.
        /// </summary>
        protected string Text
        {
            get { return tbText.Text; }
            set
            {
                if (tbText.Text != value)
                {
                    tbText.Text = value;
                    Canvas.InvalidateChild(tbText);
                }
            }
        }

        TextBlock tbText;
        MenuBar menu;
        TextFormButtons formButtomsMode;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="text">сообщение</param>
        /// <param name="buttons">кнопки, которые отображаются в меню</param>
        public TextForm(string text, TextFormButtons buttons)
        {
            // None is rejected before any control is built.
            TestParams.ArgTrue(buttons != TextFormButtons.None);

            //Creating 
            tbText = new TextBlock(text);
            tbText.TextAlignment = TextAlignment.Left;           

            StyleProvider.Instance.ApplyStyle(tbText);

            menu = new MenuBar();
            menu.Height = Constants.Sizes.StandartMenuHeight;
            menu.MenuItemsOnScreen = 2;

            //Customizing menu depending on controls supported for the form
            switch (buttons)
            {
                // Single-button modes use only the right-hand item; Items[0] keeps its default
                // text.
                case TextFormButtons.Yes:
                    menu.Items[1].Text = "Да";
                    break;
                case TextFormButtons.OK:
                    menu.Items[1].Text = "ОК";
                    break;
                case TextFormButtons.YesNo:
                    menu.Items[0].Text = "Да";
                    menu.Items[1].Text = "Нет";
                    break;

                // Any other value, combined flags included, throws.
                default:
                    throw new Exception("Неподдерживаемая комбинация команд в меню: " + buttons);
            }
            menu.MenuBarItemSelected += menu_MenuBarItemSelected;

            //Adding controls
            Canvas.Children.Add(tbText);
            Canvas.Children.Add(menu);

            // Stored so the click handler reads the pressed item by the same mode.
            formButtomsMode = buttons;
        }

        /// <summary>
        /// In the Yes and OK modes only Items[1] sets a result; a press on Items[0] still reaches
        /// CloseInternal with DialogResult as it was. In YesNo any item other than Items[0] means
        /// No. The method is virtual, so a subclass can replace this mapping.
        /// </summary>
        protected virtual void menu_MenuBarItemSelected(MenuBarItem barItem)
        {
            switch (formButtomsMode)
            {
                case TextFormButtons.Yes:

                    if (barItem == menu.Items[1])
                    {
                        DialogResult = System.Windows.Forms.DialogResult.Yes;
                    }
                    break;

                case TextFormButtons.OK:

                    if (barItem == menu.Items[1])
                    {
                        DialogResult = System.Windows.Forms.DialogResult.OK;
                    }
                    break;

                case TextFormButtons.YesNo:

                    if (barItem == menu.Items[0])
                    {
                        DialogResult = System.Windows.Forms.DialogResult.Yes;
                    }
                    else
                    {
                        DialogResult = System.Windows.Forms.DialogResult.No;
                    }
                    break;

                default:
                    throw new Exception("Неподдерживаемая комбинация команд в меню: " + formButtomsMode);
            }
            CloseInternal();
        }

        //Override
        protected override void OnResize(System.EventArgs e)
        {
            // The menu is anchored to the bottom of the client area, and the text block fills the
            // height above it.
            menu.Top = ClientSize.Height - menu.Height;
            menu.Left = Left;
            menu.Width = ClientSize.Width;

            tbText.Top = ClientRectangle.Top;
            tbText.Left = ClientRectangle.Left;
            tbText.Width = ClientRectangle.Width;
            tbText.Height = ClientRectangle.Height - menu.Height;
            base.OnResize(e);
        }


        #region Overrides for ColorScheme processing

        public override void AppyColorScheme(StyleProvider styleProvider)
        {
            base.AppyColorScheme(styleProvider);
            // Set after the base call, so this list font size is applied last.
            tbText.FontSize = StyleProvider.ListFontSize;
        }

        #endregion

        #region Static methods for showing the dialog

        /// <summary>
        /// Статическая функция для работы с TextForm - вся работа с созданием и закрытием формы TextForm, её меню производится здесь.
        /// </summary>
        /// <param name="message">Сообщение для формы</param>
        /// <param name="buttons">Кнопки, доступные в форме</param>
        /// <returns>Диалоговый результат формы.</returns>
        public static System.Windows.Forms.DialogResult ShowDlg(Form owner, string message, TextFormButtons buttons)
        {
            TextForm form = new TextForm(message, buttons);

            //Modal
            form.Owner = owner;
            // Returns Yes, No or OK according to the pressed item and the mode.
            return form.ShowDialog();            
        }

        #endregion 

    }
}

using System;

using System.Windows.Forms;

using ClientTypesWM;
using ClientTypesWM.BaseControls;
using ClientTypesWM.Forms;
using ClientTypesWM.UI.ColorSchemes;
using GlobalTypes;

namespace Max.ViewRepresentersForStates.Views {
    /// <summary>
    /// Представление состояния соединения
    /// </summary>
    public class ViewConnecting : MenuBasedForm, IViewConnecting {
        /// <summary>
        /// Элемент для вывода информации о соединении с сервером
        /// </summary>
        private TextBlock textBlock;
        /// <summary>
        /// Счетчик попыток соединения.
        /// </summary>
        private int connectAttemptCounter = 1;


        /// <summary>
        /// MenuBarItemSelected treats Menu.Items[0] as the cancel command, so the cancel caption
        /// passed here must stay on the first menu item.
        /// </summary>
        public ViewConnecting() : base(Resources.ResourceStorage.GetString(TaxiGlobalTypes.DriverTerminals.TerminalResourceItemIds.TX_ID_STR_COMMAND_CANCEL), "") { }

        #region Mutators for MenuItemsClick

        /// <summary>
        /// Событие отмены подключения
        /// </summary>
        public event EventHandler OnCancelConnection;

        #endregion

        #region Mutators for MenuItems

        /// <summary>
        /// Обработчик события выбора пункта меню. Выбор первого пункта отменяет подключение к серверу.
        /// </summary>
        /// <param name="barItem">Пункт меню, который был выбран.</param>
        protected override void MenuBarItemSelected(MenuBarItem barItem) {
            // Only the first menu item cancels. Other items are ignored, and with no subscriber
            // the cancel click does nothing.
            if (barItem == Menu.Items[0] && OnCancelConnection != null) {
                OnCancelConnection(this, EventArgs.Empty);
            }
        }
        #endregion

        protected override void AddChilds() {
            // The counter starts at 1, so the first text shown reads attempt 1 before any retry.
            textBlock = new TextBlock(GetConnectDescription());
            Canvas.Children.Add(textBlock);
            base.AddChilds();
        }

        /// <summary>
        /// Обработчик события редимензионирования формы.
        /// </summary>
        /// <param name="e">Параметры события.</param>
        protected override void OnResize(EventArgs e) {
            // The text block is created in AddChilds, so a resize arriving before AddChilds fails
            // this check.
            TestParams.ArgNotNull(textBlock);

            textBlock.Left = Left;
            textBlock.Top = Top;
            textBlock.Width = Width;
            textBlock.Height = Height;

            // The menu is pinned to the bottom of the client area at the standard height and spans
            // its full width.
            Menu.Top = ClientRectangle.Bottom - Constants.Sizes.StandartMenuHeight;
            Menu.Left = ClientRectangle.Left;
            Menu.Height = Constants.Sizes.StandartMenuHeight;
            Menu.Width = ClientRectangle.Width;

            base.OnResize(e);
        }

        /// <summary>
        /// Метод, используемый для переключения и отображения визуального представления при смене состояний.
        /// </summary>
        public override void ShowView() {
            base.ShowView();
            Refresh();
        }

        /// <summary>
        /// Увеличение счетчика попыток, что служит сигналом о старте новой попытки.
        /// </summary>
        public void NextConnectAttempt() {
            // The counter is incremented before the text is rebuilt, so after two calls the text
            // shows attempt 3. Nothing in this class resets it.
            connectAttemptCounter++;

            // The text block must already exist, so this call is only valid after AddChilds.
            textBlock.Text = GetConnectDescription();
            Refresh();
        }

        /// <summary>
        /// Формирование строки описания соединения после очередного запуска потока.
        /// </summary>
        private string GetConnectDescription() {
            // The translated template must keep both placeholders: {0} becomes the line break and
            // {1} the attempt number.
            return string.Format(
                Localizer.Instance.Translate("Подключение к серверу{0}Попытка: {1}"),
                Environment.NewLine,
                connectAttemptCounter);
        }

        public override void AppyColorScheme(StyleProvider styleProvider) {
            // The text block must exist before a scheme is applied, because the font size is set
            // on it here.
            textBlock.FontSize = StyleProvider.ListFontSize;

            base.AppyColorScheme(styleProvider);
        }
    }
}

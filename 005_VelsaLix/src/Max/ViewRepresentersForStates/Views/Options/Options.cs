/*
 * Shows the options menu as a grid of buttons, one for each settings page, and turns each button
 * press into a matching event for whoever subscribed. The constructor adds eight items whose keys
 * are the numeric OptionsPageType values as strings. It keeps a reference to each item so that
 * MenuItemClick can identify the pressed button by reference equality. The grid is 2×4 or 4×2
 * depending on orientation, unless the menu reports a stored layout. CloseView detaches every
 * subscriber before the base form closes.
 */
using System;
using System.Collections.Generic;

using ClientTypesWM;
using ClientTypesWM.BaseControls;
using ClientTypesWM.Forms;

namespace Max.ViewRepresentersForStates.Views.Options {

    /// <summary>
    /// Представление для формы окна с выбором настроек.
    /// </summary>
    public class Options : ButtonsBasedForm, IOptionsClientView {
        /// <summary>
        /// Each field holds the exact item instance added in the constructor, and MenuItemClick
        /// compares against these references rather than against text or keys.
        /// </summary>
        private ButtonsListItem
            bliNetwork,
            bliNewOrder,
            bliGPS,
            bliColorScheme,
            bliInterface,
            bliOthers,
            bliResetOptions,
            bliBack;

        /// <summary>
        /// The base form receives an empty item list, and the eight items are then added one by one
        /// below.
        /// </summary>
        public Options() : base(1, Program.taxiClientController.Options, new List<ButtonsListItem>()) {
            menuList.AddMenuItem(bliNetwork = new ButtonsListItem(((int)OptionsPageType.Connection).ToString(), "Сеть"));
            menuList.AddMenuItem(bliNewOrder = new ButtonsListItem(((int)OptionsPageType.NewOrder).ToString(), "Сигналы"));
            menuList.AddMenuItem(bliGPS = new ButtonsListItem(((int)OptionsPageType.Navig).ToString(), "GPS"));
            menuList.AddMenuItem(bliColorScheme = new ButtonsListItem(((int)OptionsPageType.StyleProvider).ToString(), "Тема"));
            menuList.AddMenuItem(bliInterface = new ButtonsListItem(((int)OptionsPageType.Interface).ToString(), "Интерфейс"));
            menuList.AddMenuItem(bliResetOptions = new ButtonsListItem(((int)OptionsPageType.Reset).ToString(), "Сбросить настройки"));
            menuList.AddMenuItem(bliBack = new ButtonsListItem(((int)OptionsPageType.Back).ToString(), "Назад"));
            // This item has an empty caption, and MenuItemClick returns on it without raising any
            // event.
            menuList.AddMenuItem(bliOthers = new ButtonsListItem(((int)OptionsPageType.Others).ToString(), "")); // никогда не отработает, пока нет других страниец в настройках

            // Without a stored layout, the default is 2 columns by 4 rows, which gives exactly
            // eight cells for the eight items above.
            if (!menuList.IsStoreLayout()) {
                menuList.Columns = 2;
                menuList.Rows = 4;
            }
        }

        #region Mutators

        /// <summary>
        /// Событие запроса настроек GPS/GPRS
        /// </summary>
        public event EventHandler OnOptionsNetwork;

        /// <summary>
        /// Событие запроса настроек УЗ
        /// </summary>
        public event EventHandler OnOptionsNewOrder;

        /// <summary>
        /// Событие запроса настроек GPS
        /// </summary>
        public event EventHandler OnOptionsGPS;

        //Событие запроса настроек интерфейса - для выбора колороовой схемы
        public event EventHandler OnOptionsColorScheme;

        /// <summary>
        /// Событие запроса настроек интерфейса
        /// </summary>
        public event EventHandler OnOptionsInterface;

        /// <summary>
        /// Событие запроса сброса настроек
        /// </summary>
        public event EventHandler OnOptionsResetOptions;

        /// <summary>
        /// Событие возврата к предыдущей форме.
        /// </summary>
        public event EventHandler OnOptionsBack;

        #endregion

        /// <summary>
        /// Each branch raises its event only when it has subscribers and then returns. An item that
        /// matches no field throws, but that exception is caught by the handler below, so no
        /// exception leaves this method.
        /// </summary>
        protected override void MenuItemClick(ButtonsListItem menuItem) {
            try {
                if (menuItem == bliBack) {
                    if (OnOptionsBack != null) {
                        OnOptionsBack(this, EventArgs.Empty);
                    }
                    return;
                }

                if (menuItem == bliResetOptions) {
                    if (OnOptionsResetOptions != null) {
                        OnOptionsResetOptions(this, EventArgs.Empty);
                    }
                    return;
                }

                if (menuItem == bliNetwork) {
                    if (OnOptionsNetwork != null) {
                        OnOptionsNetwork(this, EventArgs.Empty);
                    }
                    return;
                }

                if (menuItem == bliNewOrder) {
                    if (OnOptionsNewOrder != null) {
                        OnOptionsNewOrder(this, EventArgs.Empty);
                    }
                    return;
                }

                if (menuItem == bliGPS) {
                    if (OnOptionsGPS != null) {
                        OnOptionsGPS(this, EventArgs.Empty);
                    }
                    return;
                }

                if (menuItem == bliColorScheme) {
                    if (OnOptionsColorScheme != null) {
                        OnOptionsColorScheme(this, EventArgs.Empty);
                    }
                    return;
                }

                // Pressing the captionless item does nothing.
                if (menuItem == bliOthers) {
                    return;
                }

                if (menuItem == bliInterface) {
                    if (OnOptionsInterface != null) {
                        OnOptionsInterface(this, EventArgs.Empty);
                    }
                    return;
                }

                // This line is reached for any item that is not one of the eight fields, including
                // a null menuItem, since none of the fields is null.
                throw new NotImplementedException();
            } catch (Exception e) {
                // For an item with text "GPS" the message becomes "Ошибка при нажатии на кнопку
                // (GPS)". For a null item the suffix is empty, so the message has no parentheses.
                ClientExceptionUtils.Process(string.Format("Ошибка при нажатии на кнопку{0}",
                    menuItem != null ? string.Format(" ({0})", menuItem.Text) : ""), e);
            }
        }

        #region Mutators

        /// <summary>
        /// Landscape (Width &gt; Height) uses 4 columns by 2 rows, and any other shape, including a
        /// square, uses 2 by 4. Both grids hold all eight items. The grid is set before
        /// base.OnResize runs.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            if (!menuList.IsStoreLayout()) {
                if (Width > Height) {
                    menuList.Columns = 4;
                    menuList.Rows = 2;
                } else {
                    menuList.Columns = 2;
                    menuList.Rows = 4;
                }
            }

            base.OnResize(e);
        }

        #endregion

        /// <summary>
        /// Обработчик события закрытия формы.
        /// </summary>
        public override void CloseView() {
            // Clearing all seven events means this form no longer calls its former subscribers or
            // keeps them reachable through itself. This happens before base.CloseView is called.
            OnOptionsNetwork = null;
            OnOptionsNewOrder = null;
            OnOptionsGPS = null;
            OnOptionsColorScheme = null;
            OnOptionsInterface = null;
            OnOptionsResetOptions = null;
            OnOptionsBack = null;

            base.CloseView();
        }
    }
}

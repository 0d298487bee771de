/*
 * A terminal screen that stacks four elements on its canvas: a title bar, a right-hand info bar
 * with a clock and the connection and GPS icons, a content element, and a bottom menu bar. The
 * constructor lays them out, OnResize and OnPaint recompute the bar widths, and CheckContainerSize
 * fits the content between the bars. When the static IsDisconnectedState changes and
 * IsAllowChangeIsDisabledFlag is set, OnPaint swaps the content for a one-item no-connection list,
 * inverts the style and starts a timer that inverts it again on each tick. Content that implements
 * IMaximizible can hide the bars and take the full height. CloseView detaches subscribers and
 * disposes the bars and the content.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using GlobalTypes;
using GlobalTypesWM;
using ClientTypesWM.UI;
using ClientTypesWM.BaseControls;
using ClientTypesWM;
using System.Drawing;
using static ClientTypesWM.Constants;
using ClientTypesWM.Forms;
using ClientTypesWM.UI.ColorSchemes;
using TaxiGlobalTypes;
using Max.Resources;
using TaxiGlobalTypes.DriverTerminals;
using TaxiGlobalTypes.Terminals;
using Max.ViewRepresentersForStates;
using Max.Client;
using GlobalTypesWM.Options;
using Microsoft.Drawing;

namespace Max.Controls
{
    /// <summary>
    /// Форма контейнера для компонент терминала
    /// </summary>
    public class TerminalContainerForm : TerminalContainerFormBase,
        IDriverTerminalClientView
    {

        /// <summary>
        /// Static, so every form adds the same descriptor to its info bar. OnPaint also uses its
        /// image width when it sizes that bar.
        /// </summary>
        private static ImageDescriptor connectionImage = new ImageDescriptor(global::Max.Properties.Resources.NoConnection);
        /// <summary>
        /// Картинка состояния связи с сервером
        /// </summary>
        public static ImageDescriptor ConnectionImage
        {
            get { return connectionImage; }
        }

        /// <summary>
        /// Shared by all forms. Only OnPaint reads it, comparing it with the per-instance
        /// lastDisconnectedState, so a change has no visible effect until the next paint.
        /// </summary>
        private static bool isDisconnectedState;
        /// <summary>
        /// Флаг активации блокировки оболочки
        /// </summary>
        public static bool IsDisconnectedState
        {
            get { return isDisconnectedState; }
            set
            {
                if (isDisconnectedState != value)
                {
                    isDisconnectedState = value;
                }
            }
        }

        #region Поля

        private bool containerMaximized = false;

        private DateTime lastPaintTimestamp = DateTime.MinValue;
        private int titleBarHeight;
        private int menuBarHeight;
        private UIElement containerElement;

        /// <summary>
        /// Панелька с доп.инфой
        /// </summary>
        private TitleBar titleBarExtraInfo;
        /// <summary>
        /// Панелька с заголовком
        /// </summary>
        private TitleBar titleBar;
        /// <summary>
        /// Панелька с меню
        /// </summary>
        private MenuBar menuBar;

        private Style currentStyle = StyleProvider.Instance.CurrentStyle;
        /// <summary>
        /// The last disconnected state this form acted on. It starts false, so the first paint
        /// after the shared flag turns true performs the swap.
        /// </summary>
        private bool lastDisconnectedState;
        /// <summary>
        /// Holds the real content while the no-connection list stands in for it, and is put back
        /// when the connection returns.
        /// </summary>
        private UIElement internalUIElement;
        private bool isAllowChangeIsDisabledFlag;
        private System.Windows.Forms.Timer tmRestoreCurrentStyle;
        /// <summary>
        /// Ticks left before the restore timer stops. It is reset from BlinkCounter each time a new
        /// timer is created.
        /// </summary>
        private int blinckingCounter = 0;
        #endregion

        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        public TerminalContainerForm(UIElement containerElement)
        {
            // A null argument falls back to the virtual GetContainerElement. That method returns
            // null here, so ArgNotNull rejects it unless a subclass overrides it. The override
            // runs before the subclass constructor body, so it must not rely on that subclass's
            // fields.
            if (ReferenceEquals(containerElement, null))
                containerElement = GetContainerElement();
            TestParams.ArgNotNull(containerElement);

            titleBarHeight = Sizes.StandartTitleHeight;
            menuBarHeight = Sizes.StandartMenuHeight;

            // Lets the content switch the form between full-screen content and the normal layout
            // with bars.
            if (containerElement is IMaximizible)
            {
                ((IMaximizible)containerElement).MaximizeMinimizeEvent += MaximizeContainer;
            }

            // Keeps the Caption getter from returning null before any caption is set.
            caption = string.Empty;
            {
                // The info bar takes GetInfoText as its text source, which is how the clock
                // appears in it.
                titleBarExtraInfo =
                    new TitleBar(GetInfoText);
                titleBarExtraInfo.Visible = false;
            }
            {
                titleBarExtraInfo.Height = titleBarHeight;
                titleBarExtraInfo.Top = 0;
                // Starting at zero width puts the bar at the right edge. OnPaint gives it its real
                // width once the text can be measured.
                titleBarExtraInfo.Width = 0;
                titleBarExtraInfo.Left = ClientSize.Width - titleBarExtraInfo.Width;

                titleBarExtraInfo.Text = "";
                titleBarExtraInfo.Background = Color.LightGray;
                titleBarExtraInfo.Foreground = Color.Black;
                titleBarExtraInfo.InfoImagesRight.Add(ConnectionImage);
                titleBarExtraInfo.InfoImagesRight.Add(GPSImage);

                titleBarExtraInfo.Visible = true;
            }

            {
                titleBar = new TitleBar();
                titleBar.Visible = false;
            }
            {
                titleBar.Height = titleBarHeight;
                titleBar.Top = 0;
                titleBar.Left = 0;
                // With the info bar still at zero width, the title bar spans the whole client
                // width.
                titleBar.Width = ClientSize.Width - titleBarExtraInfo.Width;

                titleBar.Text = "";
                titleBar.Background = Color.LightGray;
                titleBar.Foreground = Color.Black;

                titleBar.Visible = true;
            }

            menuBar = new MenuBar();
            {
                menuBar.Height = menuBarHeight;
                // Pins the menu bar to the bottom edge. OnResize repeats this for every new size.
                menuBar.Top = ClientSize.Height - menuBarHeight;
                menuBar.Left = 0;
                menuBar.Width = ClientSize.Width;

                // Assumes the menu bar already has at least two items.
                menuBar.Items[0].Text = "";
                menuBar.Items[1].Text = "";
            }
            menuBar.MenuBarItemSelected += menuBar_MenuBarItemSelected;

            this.containerElement = containerElement;
            {
                // The content starts 2 pixels below the title bar, and its height is the client
                // height minus both bar heights.
                containerElement.Top = titleBar.Top + titleBar.Height + 2;
                containerElement.Left = 0;
                containerElement.Width = ClientSize.Width;
                containerElement.Height = ClientSize.Height - (menuBarHeight + titleBarHeight);
                if (containerElement is INeedOwnerForm)
                    ((INeedOwnerForm)containerElement).Owner = this;
            }

            Canvas.Children.Add(containerElement);
            Canvas.Children.Add(menuBar);
            Canvas.Children.Add(titleBar);
            Canvas.Children.Add(titleBarExtraInfo);
        }

        /// <summary>
        /// Hour without padding and minute padded to two digits, so 9:05 shows as "9:05" and 14:30
        /// as "14:30".
        /// </summary>
        private string GetInfoText()
        {
            DateTime time = TerminalTimeUtils.GetCurrentTime();
            return string.Format("{0}:{1:00}", time.Hour, time.Minute);
        }

        /// <summary>
        /// Конструктор без параметров
        /// </summary>
        public TerminalContainerForm()
            : this(null)
        {
        }
        #endregion

        /// <summary>
        /// Subclass hook that supplies the content when the constructor gets null.
        /// </summary>
        protected virtual UIElement GetContainerElement()
        {
            return null;
        }

        /// <summary>
        /// Empty hook for subclasses that handle menu selections.
        /// </summary>
        protected virtual void menuBar_MenuBarItemSelected(MenuBarItem barItem)
        {
        }

        /// <summary>
        /// Maximizing hides all three bars and gives the content the whole client height. Restoring
        /// runs CheckContainerSize while the bars are still hidden, which puts the content at top 0
        /// with full height. The invalidate then leads to a paint whose CheckContainerSize sees the
        /// visible title bar again and moves the content below it.
        /// </summary>
        private void MaximizeContainer(bool maximize)
        {
            containerMaximized = maximize;
            if (containerMaximized)
            {
                titleBar.Visible = false;
                titleBarExtraInfo.Visible = false;
                menuBar.Visible = false;
                containerElement.Top = 0;
                containerElement.Height = ClientSize.Height;
            }
            else
            {
                CheckContainerSize();
                titleBar.Visible = true;
                titleBarExtraInfo.Visible = true;
                menuBar.Visible = true;
            }
            Canvas.OnInvalidate();
        }

        /// <summary>
        /// [Контрол представляющий элемент НСИ]
        /// </summary>
        public UIElement ContainerElement
        {
            get { return containerElement; }
        }

        /// <summary>
        /// Панелька с доп.инфой
        /// </summary>
        public TitleBar TitleBarExtraInfo
        {
            get { return titleBarExtraInfo; }
            set
            {
                if (!ReferenceEquals(titleBarExtraInfo, value))
                    titleBarExtraInfo = value;
            }
        }

        /// <summary>
        /// Панелька с заголовком
        /// </summary>
        public TitleBar TitleBar
        {
            get { return titleBar; }
            set
            {
                if (!ReferenceEquals(titleBar, value))
                    titleBar = value;
            }
        }

        /// <summary>
        /// Панелька с меню
        /// </summary>
        public MenuBar MenuBar
        {
            get { return menuBar; }
        }

        /// <summary>
        /// Called from OnResize so the content recomputes its own layout for the new size. Null is
        /// ignored.
        /// </summary>
        protected virtual void ProcessContainerElementResize(UIElement containerElement)
        {
            if (!ReferenceEquals(containerElement, null))
            {
                containerElement.Reset();
                containerElement.OnInvalidate();
            }
        }

        #region Размеры

        private void CheckContainerSize()
        {
            // The info bar only ever grows here, toward IdealWidth and capped at the client width,
            // and the title bar gets what is left. Example: client 240 and ideal 90 give the info
            // bar width 90 at left 150 and the title bar width 150. An ideal of 300 gives the info
            // bar 240, and the title bar gets 0 and is hidden.
            if(TitleBarExtraInfo.Visible)
            {
                if (TitleBarExtraInfo.Width < TitleBarExtraInfo.IdealWidth)
                {
                    if (TitleBarExtraInfo.Width != ClientRectangle.Width)
                    {
                        //Внимание порядок следования размеров важен, т.к. происходит split Canvas. Первым отдаем тот который сможет занять свою полную ширину
                        TitleBarExtraInfo.Width = Math.Min(ClientRectangle.Width, TitleBarExtraInfo.IdealWidth); ;
                        TitleBarExtraInfo.Left = ClientRectangle.Right - TitleBarExtraInfo.Width;

                        TitleBar.Width = Math.Max(0, ClientRectangle.Width - TitleBarExtraInfo.Width);
                        if (TitleBar.Width == 0)
                            TitleBar.Visible = false;
                    }
                }
            }
            // When the title row overlaps the content, the content moves to the title bar's
            // bottom, or to 0 if both top bars are hidden. Its height becomes the client height
            // minus that top and minus the menu height, if the menu is visible and nonzero.
            if (TitleBar.Rectangle.Bottom > ContainerElement.Top)
            {
                containerElement.Top = IsTitleBarVisible() ? TitleBar.Rectangle.Bottom : 0;
                containerElement.Height = (ClientSize.Height) - ((menuBar.Visible && menuBar.Height != 0 ? menuBarHeight : 0) + (IsTitleBarVisible() ? TitleBar.Rectangle.Bottom : 0));
            }
            // Resizes the content when it runs into a visible menu bar or is shorter than the free
            // space. Example: client 300, title bottom 20 and a visible 30-pixel menu give a
            // height of 250.
            if (ContainerElement.Rectangle.Bottom > MenuBar.Top && MenuBar.Visible
                || containerElement.Height < (ClientSize.Height) - ((menuBar.Visible && menuBar.Height != 0 ? menuBarHeight : 0) + (IsTitleBarVisible() ? TitleBar.Rectangle.Bottom : 0)))
            {
                containerElement.Height = ClientSize.Height - ((menuBar.Visible && menuBar.Height != 0 ? menuBarHeight : 0) + (IsTitleBarVisible() ? TitleBar.Rectangle.Bottom : 0));
                containerElement.Width = ClientSize.Width;
            }
            // Whatever happened above, the content always ends at the full client width.
            if (ContainerElement.Width != ClientSize.Width)
                ContainerElement.Width = ClientSize.Width;
        }
        /// <summary>
        /// The two top bars share one row, so the row counts as visible if either bar is.
        /// </summary>
        private bool IsTitleBarVisible()
        {
            return TitleBar.Visible || TitleBarExtraInfo.Visible;
        }
        #endregion /Размеры

        /// <summary>
        /// False by default, so OnPaint ignores the disconnected flag until this is set.
        /// </summary>
        public bool IsAllowChangeIsDisabledFlag
        {
            get { return isAllowChangeIsDisabledFlag; }
            set
            {
                if (isAllowChangeIsDisabledFlag != value)
                {
                    isAllowChangeIsDisabledFlag = value;
                }
            }
        }

          #region Методы

        protected override void OnPaint(PaintEventArgs e)
        {
            lastPaintTimestamp = DateTime.UtcNow;
            // Runs only while the info bar is narrower than both icons plus 6 pixels, which in
            // practice means after OnResize has set its width to 0. Example: 16-pixel icons and
            // 30-pixel text give 30+16+16+6 = 68, so on a 240-wide client the title bar gets 172.
            if (TitleBarExtraInfo.Width < ConnectionImage.Image.Width + GPSImage.Image.Width + (2 * 3))
            {
                TitleBarExtraInfo.Width = (int)Microsoft.Drawing.PlatformAPIs.TextHeightForWidth(e.Graphics,TitleBarExtraInfo.Text, ClientRectangle, TitleBarExtraInfo.Font).Width
                    + ConnectionImage.Image.Width + GPSImage.Image.Width + (2 * 3);
                TitleBar.Width = ClientSize.Width - TitleBarExtraInfo.Width;

                TitleBarExtraInfo.Top = 0;
                titleBar.Top = 0;
                TitleBarExtraInfo.Left = ClientRectangle.Width - TitleBarExtraInfo.Width;
                TitleBar.Left = 0;
            }
            //Индикатор выхода из сети:
            if (lastDisconnectedState != IsDisconnectedState
                && IsAllowChangeIsDisabledFlag
                )
            {
                // Recording the state first means the swap below happens once per change, not on
                // every paint.
                lastDisconnectedState = IsDisconnectedState;
                // The current content leaves the canvas before the swap and is re-added after it,
                // whichever branch runs.
                Canvas.Children.Remove(containerElement);
                if (!IsDisconnectedState)
                {
                    // Reconnected: the saved content comes back and the blinking stops. The style
                    // is rebuilt from currentStyle, which was captured when this form was created.
                    containerElement = internalUIElement;
                    StopRestoreCurrentStyleTimer();
                    StyleProvider.Instance = TerminalColorSchemes.GetStyleProvider(currentStyle);
                    ApplyStyle(StyleProvider.Instance);
                }
                else
                {
                    // Disconnected: the real content is kept aside and replaced by a one-row,
                    // one-column list whose single item shows the no-connection text and cannot be
                    // selected.
                    internalUIElement = containerElement;
                    containerElement =
                        new ButtonsList(-1, (TerminalOptions)null, new List<ButtonsListItem>
                                                                                {
                                                                                    new ButtonsListItem(string.Empty, ResourceStorage.GetString(
                                          TerminalResourceItemIds.TX_ID_STR_NO_CONNECT))
                                                                                       {
                                                                                           AllowSelect = false
                                                                                       }
                                                                                });
                    ((ButtonsList)containerElement).Rows = 1;
                    ((ButtonsList)containerElement).Columns = 1;
                    ((ButtonsList)containerElement).AllowTuningList = false;
                    // Applies the inverse of the current style, then starts the timer that inverts
                    // it again on each tick.
                    StyleProvider.Instance = TerminalColorSchemes.GetInversedStyleProvider(StyleProvider.Instance.CurrentStyle);
                    ApplyStyle(StyleProvider.Instance);
                    FireRestoreCurrentStyleTimer();
                }
                Canvas.Children.Add(containerElement);
            }
            // Every paint sets both top bars' backgrounds from the controller's alerting state.
            // Any other state leaves them as they are.
            switch (Program.taxiClientController.TerminalAlertingState)
            {
                case DriverTerminalClientController.TerminalAlertingStateEnum.Normal:
                    {
                        titleBarExtraInfo.Background = titleBar.Background = StyleProvider.Instance.Background;
                    }
                    break;
                case DriverTerminalClientController.TerminalAlertingStateEnum.WaitConfirm:
                    {
                        titleBarExtraInfo.Background = titleBar.Background = StyleProvider.Instance.BackgroundAlertConfirm;
                    }
                    break;
                case DriverTerminalClientController.TerminalAlertingStateEnum.Signal:
                    {
                        titleBarExtraInfo.Background = titleBar.Background = StyleProvider.Instance.BackgroundAlert;
                    }
                    break;
            }
            // Runs after the width and content changes above, so the content fits the final bar
            // layout before the base paint.
            CheckContainerSize();
            base.OnPaint(e);
        }

        /// <summary>
        /// Disables, disposes, unsubscribes and clears the timer, so FireRestoreCurrentStyleTimer
        /// can later create a new one.
        /// </summary>
        private void StopRestoreCurrentStyleTimer()
        {
            if (tmRestoreCurrentStyle != null)
            {
                tmRestoreCurrentStyle.Enabled = false;
                tmRestoreCurrentStyle.Dispose();
                tmRestoreCurrentStyle.Tick -= tmRestoreCurrentStyle_Tick;
                tmRestoreCurrentStyle = null;
            }
        }

        /// <summary>
        /// Shared tick count for the restore timer. It is read only when a new timer is created.
        /// </summary>
        private static int blinkCounter = 5;
        public static int BlinkCounter
        {
            get { return blinkCounter; }
            set
            {
                if (blinkCounter != value)
                {
                    blinkCounter = value;
                }
            }
        }

        /// <summary>
        /// Creates a timer only if none is running, so a second disconnect during the blinking does
        /// not reset the counter. With a count of 5 and a 2000 ms interval, the ticks come at 2, 4,
        /// 6, 8 and 10 seconds. The Windows Forms timer raises Tick on the UI thread.
        /// </summary>
        private void FireRestoreCurrentStyleTimer()
        {
            if (tmRestoreCurrentStyle == null)
            {
                blinckingCounter = BlinkCounter;
                tmRestoreCurrentStyle = new System.Windows.Forms.Timer();
                tmRestoreCurrentStyle.Interval = 2000;
                tmRestoreCurrentStyle.Tick += tmRestoreCurrentStyle_Tick;
                tmRestoreCurrentStyle.Enabled = true;
            }
        }

        void tmRestoreCurrentStyle_Tick(object sender, EventArgs e)
        {
            try
            {
                blinckingCounter--;
                // At zero the timer is stopped and discarded, but the inversion below still runs
                // for this final tick.
                if (blinckingCounter <= 0)
                {
                    tmRestoreCurrentStyle.Enabled = false;
                    tmRestoreCurrentStyle.Dispose();
                    tmRestoreCurrentStyle.Tick -= tmRestoreCurrentStyle_Tick;
                    tmRestoreCurrentStyle = null;
                }
                StyleProvider.Instance = TerminalColorSchemes.GetInversedStyleProvider(StyleProvider.Instance.CurrentStyle);
                ApplyStyle(StyleProvider.Instance);
            }
            catch (Exception ex)
            {
                // Style errors are reported here instead of leaving the Tick handler.
                ClientExceptionUtils.Process("Ошибка при применении темы", ex);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            try
            {
                // Setting the width to zero makes the size check in the next OnPaint measure the
                // info bar again. The title bar gets the client width minus the smaller of the
                // client width and IdealWidth, for example 240 - 90 = 150.
                TitleBarExtraInfo.Width = 0;
                titleBar.Width = ClientSize.Width - Math.Min(ClientSize.Width, Math.Max(TitleBarExtraInfo.Width, TitleBarExtraInfo.IdealWidth));
                menuBar.Width = ClientSize.Width;

                TitleBarExtraInfo.Top = 0;
                titleBar.Top = 0;
                menuBar.Top = ClientSize.Height - menuBar.Height;
                TitleBar.Left = 0;

                if (Width > Height)
                {
                    menuBar.MinimumMenuItemsOnScreen = 2;
                }
                else
                {
                    menuBar.MinimumMenuItemsOnScreen = 2;
                }

                // Order: fix the content layout, let the content reset itself, run the base
                // handler, then repaint. Errors are reported instead of propagating.
                CheckContainerSize();
                ProcessContainerElementResize(containerElement);
                base.OnResize(e);
                Canvas.OnInvalidate();
            }
            catch (Exception exc)
            {
                ExceptionUtils.Process("Ошибка при изменении размера формы", exc);
            }
        }

        /// <summary>
        /// Показать фарму
        /// </summary>
        /// <param name="owner">Окно-владелец</param>
        /// <param name="conteinerElement"></param>
        /// <returns></returns>
        public static DialogResult ShowDlg(Form owner, UIElement conteinerElement)
        {
            // Shows the form modally under owner. A null element follows the same fallback as the
            // constructor.
            TerminalContainerForm frm = new TerminalContainerForm(conteinerElement) { Owner = owner };
            return frm.ShowDialog();
        }

        

        #endregion /Методы

        #region события
        public event ExecuteCommandDelegate OnExecuteCommand;
        /// <summary>
        /// Only the no-server-connection exception is caught, reported in full and as a short
        /// message. Any other exception from a handler propagates to the caller.
        /// </summary>
        protected void RaiseExecuteCommandEvent(int idOperation, TerminalCommandCodes command)
        {
            try
            {
                if (OnExecuteCommand != null)
                    OnExecuteCommand(idOperation, command);
            }
            catch (CommunicationsWM.WMException_NoServerConnection exc)
            {
                ExceptionUtils.Process("Ошибка при обработке команды", exc);
                ClientExceptionUtils.ProcessShort(exc.Message);
            }
        }

        /// <summary>
        /// Clears both events so no handler is called after closing, then disposes the two top
        /// bars, the current content and the menu bar before the base close.
        /// </summary>
        public override void CloseView()
        {
            OnExecuteCommand = null;
            OnSignal = null;
            TitleBar.Dispose();
            TitleBarExtraInfo.Dispose();
            ContainerElement.Dispose();
            MenuBar.Dispose();
            base.CloseView();
        }

        public event RaiseSignalDelegate OnSignal;
        /// <summary>
        /// Unlike RaiseExecuteCommandEvent, exceptions from the handlers are not caught here.
        /// </summary>
        protected void RaiseSignal(SignalForTerminal signal)
        {
            if (OnSignal != null)
                OnSignal(signal);
        }
        #endregion

        /// <summary>
        /// Текст заголовка
        /// </summary>
        public string Caption
        {
            // A non-empty GlobalCaption takes precedence. With global "Shift" and caption "Orders"
            // the title shows "Shift"; clearing the global caption shows "Orders" again.
            get
            {
                if (!string.IsNullOrEmpty(GlobalCaption))
                    return GlobalCaption;
                else
                    return caption;
            }
            set
            {
                caption = value;
                TitleBar.Text = string.IsNullOrEmpty(GlobalCaption) ? caption : GlobalCaption;
            }
        }
        private string caption;

        /// <summary>
        /// Текст глобального заголовка
        /// </summary>
        public string GlobalCaption
        {
            get { return globalCaption; }
            // Updates the title bar text by the same rule as the Caption setter, so setting either
            // property shows the correct text.
            set
            {
                globalCaption = value;
                TitleBar.Text = string.IsNullOrEmpty(GlobalCaption) ? caption : GlobalCaption;
            }
        }
        private string globalCaption;


        /// <summary>
        /// Static and shared like ConnectionImage. Its width counts in OnPaint's minimum width for
        /// the info bar.
        /// </summary>
        private static ImageDescriptor gpsImage = new ImageDescriptor(global::Max.Properties.Resources.NoSattelites);
        public static ImageDescriptor GPSImage
        {
            get { return gpsImage; }
        }

    }
}

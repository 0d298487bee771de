/*
 * Base presenter for terminal screens. It keeps one "waiting for server" indicator view, guarded
 * by a lock. It also keeps a static list of open message views, shared by every instance, so the
 * latest message can be re-shown on top whenever another view is shown. Message display is posted
 * onto HostForm's UI thread when called from another thread. A close-app event from the controller
 * shuts the host form and the application. Subclasses supply the main form, custom list, grid and
 * info display.
 */
using System;
using System.Collections.Generic;
using ClientTypesWM;
using VelsaLix.Terminals;
using Max.Communications;
using Max.ViewRepresentersForStates;
using System.Windows.Forms;
using TaxiGlobalTypes.Terminals;
using GlobalTypesWM;
using TaxiGlobalTypes;
using System.Windows.Forms;

namespace Max.ViewRepresentersForStates
{
    public abstract class RepresenterForTerminalState : ViewPresenter
    {
        private delegate void ShowMessageDelegate(string caption, string message, int showingTime);

        public abstract void ShowMainForm();
        public abstract void ShowCustomList(CustomizingListViewDescriptor customListDescriptor);
        public abstract void ShowCustomGrid(CustomizingListViewDescriptor customListDescriptor);
        public abstract void UpdateCurrentInfo(string info, List<byte> subStates);



        /// <summary>
        /// Message views that are currently open, newest last. Each view is added when shown and
        /// removed by mv_OnCloseView.
        /// </summary>
        static List<ITerminalClientView> messages = new List<ITerminalClientView>();

        /// <summary>
        /// The handler is detached again in Dispose.
        /// </summary>
        public RepresenterForTerminalState(ClientController clientController)
            : base(clientController)
        {
            clientController.OnCloseApp += new EventHandler(clientController_OnCloseApp);
        }

        void clientController_OnCloseApp(object sender, EventArgs e)
        {
            HostForm.CloseInternal();
            System.Windows.Forms.Application.Exit();
        }

        protected override void ShowMessageFromClientController(string caption, string message)
        {
            ShowMessage(caption, message);
        }

        /// <summary>
        /// syncLongOperation guards viewLongOperationInProcess. The indicator is null whenever no
        /// long operation is being shown.
        /// </summary>
        private object syncLongOperation = new object();
        private volatile ICustomMessageClientView viewLongOperationInProcess;

        /// <summary>
        /// Monitor locks are reentrant, so this can be called from code that already holds
        /// syncLongOperation. Errors while closing are reported instead of propagated.
        /// </summary>
        private void CloseViewLongOperationInProcess()
        {
            try
            {
                lock (syncLongOperation)
                {
                    if (viewLongOperationInProcess != null)
                    {
                        CloseView(viewLongOperationInProcess);
                        viewLongOperationInProcess = null;
                    }
                }
            }
            catch (Exception exc)
            {
                ClientExceptionUtils.Process("Ошибка при завершении индикации длительной операции", exc);
            }
        }

        /// <summary>
        /// Shows at most one indicator. A second start while one is open returns without creating
        /// another.
        /// </summary>
        protected override void ProcessStartLongOperation()
        {
            try
            {
                lock (syncLongOperation)
                {
                    if (viewLongOperationInProcess != null)
                        return;

                    CloseViewLongOperationInProcess();


                    viewLongOperationInProcess = DriverTerminalViewsFactory.GetClientView(ViewType.CustomizingMessage) as ICustomMessageClientView;
                    viewLongOperationInProcess.SetCustomMessageParams(
                        new CustomizingMessageViewDescriptor("Ожидание ответа сервера...",
                        string.Format("Команда отправлена на сервер.{0}Ожидайте...", Environment.NewLine)));
                    // ShowView sees that this view is the current indicator, so it does not close
                    // it again.
                    ShowView(viewLongOperationInProcess);
                }
            }
            catch (Exception exc)
            {
                ClientExceptionUtils.Process("Ошибка при инициализации длительной операции", exc);
            }
        }

        protected override void ProcessStopLongOperation()
        {
            try
            {
                lock (syncLongOperation)
                {
                    CloseViewLongOperationInProcess();
                }
            }
            catch (Exception exc)
            {
                ClientExceptionUtils.Process("Ошибка при завершении длительной операции", exc);
            }
        }

        /// <summary>
        /// The indicator is closed before the warning appears, so the warning is not shown
        /// alongside a stale "waiting" view.
        /// </summary>
        protected override void ProcessLongOperationNotComplited()
        {
            CloseViewLongOperationInProcess();
            ShowWarning(string.Format("Сервер не отвечает.{0}Попробуйте повторить операцию позже.", Environment.NewLine));
        }



        /// <summary>
        /// Shared by all presenters. Every view and message shown here is attached to it, and
        /// ShowMessage uses it for thread checks.
        /// </summary>
        public static ClientTypesWM.BaseControls.UIForm HostForm { get; set; }

        /// <summary>
        /// Showing any view other than the indicator ends the indicator first. DoEvents before and
        /// after lets pending window messages run around the switch.
        /// </summary>
        protected override void ShowView(IClientView clientView)
        {
            lock (syncObj)
            {
                Application.DoEvents();

                if (viewLongOperationInProcess != null && clientView != viewLongOperationInProcess)
                {
                    CloseViewLongOperationInProcess();
                }

                if (clientView != null && clientView is ITerminalClientView)
                {
                    ((ITerminalClientView)clientView).HostForm = HostForm;
                }
                base.ShowView(clientView);

                // After a regular view is shown, the newest open message is shown again. Example:
                // with two messages open, showing a main view re-shows the second one.
                if (!(clientView is IMessageView) &&
                    messages != null && messages.Count > 0)
                {
                    base.ShowView(messages[messages.Count - 1]);
                }

                Application.DoEvents();
            }
        }

        /// <summary>
        /// Показать ошибку
        /// </summary>
        /// <param name="ex">Исключение с текстом ошибки</param>
        public void ShowError(Exception ex)
        {
            ShowError(ex.Message);
        }

        public void ShowWarning(string message)
        {
            ShowMessage(ClientTypesWM.Constants.Strings.Warning, message);
        }

        /// <summary>
        /// Показать ошибку
        /// </summary>
        /// <param name="message">Текст для ошибки</param>
        public void ShowError(string message)
        {
            // Unlike ShowMessage, this does not check the calling thread and has no try/catch.
            IMessageView messageView = DriverTerminalViewsFactory.GetMessageView(MessageViewType.MessageYellow);
            messageView.Message = message;
            messageView.HostForm = HostForm;
            messageView.ShowView();
            messageView.OnCloseView += new EventHandler(mv_OnCloseView);

            messages.Add(messageView);
        }

        public void ShowMessage(string caption, string message)
        {
            ShowMessage(caption, message, 0);
        }

        /// <summary>
        /// A showingTime of 0 or less leaves the view's timeout unset. The two-argument overload
        /// always passes 0.
        /// </summary>
        public void ShowMessage(string caption, string message, int showingTime)
        {
            try
            {
                // Off the UI thread, the same overload is posted with BeginInvoke and this call
                // returns at once, so a caller cannot rely on the view existing afterwards.
                if (HostForm.InvokeRequired)
                {
                    HostForm.BeginInvoke(
                        new ShowMessageDelegate(this.ShowMessage),
                        caption,
                        message,
                        showingTime);

                    return;
                }

                ICustomMessageClientView view =
                    DriverTerminalViewsFactory.GetClientView(ViewType.CustomizingMessage) as ICustomMessageClientView;

                if (view == null)
                    throw new Exception("Не удалось создать представление");

                // The descriptor offers only the close command.
                view.SetCustomMessageParams(
                    new CustomizingMessageViewDescriptor(caption, message,
                        new List<TerminalCommandCodes>() { TerminalCommandCodes.SPECIAL_COMMAND_CLOSE }));

                view.HostForm = HostForm;
                view.ShowView();
                view.OnCloseView += new EventHandler(mv_OnCloseView);

                messages.Add(view);

                if (showingTime > 0)
                {
                    view.ShowingTimeout = showingTime;
                }
            }
            catch (Exception ex)
            {
                // Failures, including a view that could not be created, are passed to
                // ExceptionUtils rather than thrown to the caller.
                ExceptionUtils.Process(ex);
            }
        }

        /// <summary>
        /// Shared close handler for both error and message views. It checks that the sender was
        /// registered, then drops it from the list and closes it.
        /// </summary>
        void mv_OnCloseView(object sender, EventArgs e)
        {
            if (sender != null && sender is ITerminalClientView)
            {
                GlobalTypes.TestParams.ArgTrue(messages.Contains(sender as ITerminalClientView));
                messages.Remove(sender as ITerminalClientView);
                this.CloseView(sender as ITerminalClientView);
            }
        }

        /// <summary>
        /// The following virtual members default to null or to doing nothing. Subclasses override
        /// them as needed.
        /// </summary>
        public virtual BaseCustomizingViewDescriptor GetCurrentViewDescriptor()
        {
            return null;
        }

        public virtual void SendError(Exception ex)
        {
            
        }

        public virtual void ReciveError(Exception ex)
        {

        }

        public override void Dispose()
        {
            ClientController clientController = ClientController as ClientController;
            if (clientController != null)
            {
                // Removing a freshly created delegate works because delegate equality compares
                // target and method, so this matches the handler added in the constructor.
                clientController.OnCloseApp -= new EventHandler(clientController_OnCloseApp);
            }
            base.Dispose();
        }

        public virtual IClientView GetCurrentMainView()
        {
            return null;
        }
    }
}

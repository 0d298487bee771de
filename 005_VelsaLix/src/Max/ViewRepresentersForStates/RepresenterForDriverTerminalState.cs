/*
 * Presents the screens of a driver terminal for one terminal state. Controller events open an
 * input dialog, custom list and grid views, message views and a GPS area search, and the user's
 * answers and commands go back to the controller. Views come from the driver terminal view factory
 * and get their handlers when shown; the ShowView and CloseView overrides attach and detach the
 * command and signal handlers of driver terminal views. List and grid views ask TablesStorage for
 * table data with this representer as the listener. Requests that have no answer yet are kept in
 * waiting collections, and a timer requests them again until every table and row has arrived.
 * Dispose removes the controller subscriptions made in the constructor and disposes the tracked
 * list and grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ClientTypesWM;
using VelsaLix.Terminals;
using Max.Client;
using TaxiGlobalTypes.DriverTerminals;
using GlobalTypesWM;
using Max.Communications;
using TaxiGlobalTypes.Terminals;
using System.Windows.Forms;
using VelsaLix;
using Max.Resources;
using GlobalTypes;

namespace Max.ViewRepresentersForStates
{
    /// <summary>
    /// Abstract base for driver terminal state representers. It implements ITableInfoListener
    /// through RecivedTable and RecivedTableRow, and it passes itself to TablesStorage as the
    /// listener for table and row requests.
    /// </summary>
    public abstract class RepresenterForDriverTerminalState : RepresenterForTerminalState, Max.Resources.ITableInfoListener
    {
        public RepresenterForDriverTerminalState(ClientTypesWM.ClientController clientController)
            : base(clientController)
        {
            // Four controller events are subscribed here and removed again in Dispose, so a new
            // subscription added here needs a matching removal there.
            DriverTerminalClientController.OnChangeStateReason += new Max.Client.OnChangeStateReasonDelegate(DriverTerminalClientController_OnChangeStateReason);
            DriverTerminalClientController.OnRecivedStandartMessages += new EventHandler(DriverTerminalClientController_OnRecivedStandartMessages);
            DriverTerminalClientController.OnCustomListUpdate += new CustomListUpdateDelegate(DriverTerminalClientController_OnCustomListUpdate);
            DriverTerminalClientController.OnShowInputQueryWindow += new InputValuesRequestDeleagte(DriverTerminalClientController_OnShowInputQueryWindow);
        }

        #region View`s

        /// <summary>
        /// The input dialog that is open now. A new request replaces this reference, and
        /// inputView_OnCloseView acts only for the sender held here, so a dialog that was replaced
        /// does nothing when it closes.
        /// </summary>
        private IInputView inputView = null;

        /// <summary>
        /// Builds an input dialog from a controller request and shows it. The operation id and the
        /// NeedAnswer flag are kept on the view so they can be sent back with the values when the
        /// dialog closes.
        /// </summary>
        void DriverTerminalClientController_OnShowInputQueryWindow(int operationId, string caption, bool showCancelButton, string textOk, string textCancel, bool needAnswer, List<InputValueInfo> inputValuesInfo)
        {
            inputView = DriverTerminalViewsFactory.GetClientView(ViewType.InputView) as IInputView;
            if (inputView == null)
            {
                // The factory result must implement IInputView, otherwise no dialog can be built.
                throw new Exception("Не удалось создать представление InputView");
            }

            inputView.Caption = caption;
            inputView.OperationId = operationId;
            inputView.ShowCancelButton = showCancelButton;

            // An empty button text leaves the view's own default text in place.
            if (!string.IsNullOrEmpty(textOk))
                inputView.TextOk = textOk;
            if (!string.IsNullOrEmpty(textCancel))
                inputView.TextCancel = textCancel;

            inputView.NeedAnswer = needAnswer;
            inputView.InputValueInfos = inputValuesInfo;

            // Two close handlers end up on this view: this one and cv_OnCloseView, added by
            // ShowViewInternal. The second one also reports the current view descriptor to the
            // controller.
            inputView.OnCloseView += new EventHandler(inputView_OnCloseView);

            // ShowViewInternal attaches cv_OnCloseView, and ShowView then adds the command and
            // signal handlers before the view is displayed.
            ShowViewInternal(inputView);

            ShowView(inputView);
        }

        /// <summary>
        /// On Cancel the dialog is dropped without sending anything. Otherwise every value is
        /// checked and converted, and then all of them are sent. A failed check or any exception
        /// returns before inputView is cleared and before CloseView runs, so the dialog stays open.
        /// </summary>
        private void inputView_OnCloseView(object sender, EventArgs e)
        {
            try
            {
                // Reacts only when the sender is the dialog held in inputView.
                if (sender is IInputView && inputView == (IInputView)sender)
                {
                    // The view is read as a Windows Forms Form so that its DialogResult tells
                    // Cancel apart from confirmation.
                    if (((IInputView)inputView as System.Windows.Forms.Form).DialogResult == System.Windows.Forms.DialogResult.Cancel)
                    {
                        inputView = null;
                        CloseView(sender as ClientTypesWM.IClientView);
                    }
                    else
                    {
                        List<InputValueInfo> inputValueInfosForSend = inputView.GetInputValueInfosForSend();
                        foreach (InputValueInfo ivInfo in inputValueInfosForSend)
                        {
                            // A non-boolean value whose caption ends with "*" counts as required.
                            // For example, caption "Sum*" with DefaultValue "" shows the warning
                            // and returns, so nothing is sent and the dialog stays open.
                            if (!string.IsNullOrEmpty(ivInfo.ValueCaption)
                                && ivInfo.InputValueType != InputValueType.Boolean
                                && ivInfo.ValueCaption.EndsWith("*"))
                            {
                                if (ivInfo.DefaultValue == null || string.IsNullOrEmpty(ivInfo.DefaultValue.ToString()))
                                {
                                    // The format {0}:{2}{1} builds the resource text, a colon, a
                                    // line break and then the field caption.
                                    ShowWarning(string.Format("{0}:{2}{1}", ResourceStorage.GetString(TaxiGlobalTypes.DriverTerminals.TerminalResourceItemIds.TX_ID_STR_EMPTY_ELEMENT), ivInfo.ValueCaption, Environment.NewLine));
                                    return;
                                }
                            }
                            // Decimal values that arrive as strings become double. An empty string
                            // becomes 0d, and values that are not strings are left unchanged.
                            if (ivInfo.InputValueType == InputValueType.Decimal || ivInfo.InputValueType == InputValueType.DecimalAsString)
                                if (ivInfo.DefaultValue is string)
                                {
                                    try
                                    {
                                        if (ivInfo.DefaultValue == null || string.IsNullOrEmpty(ivInfo.DefaultValue.ToString()))
                                        {
                                            ivInfo.DefaultValue = 0d;
                                        }
                                        else
                                            try
                                            {
                                                // The first parse tries a dot as the separator. If
                                                // it throws, the catch tries again with a comma, so
                                                // a value typed as 12,5 or 12.5 gets a second
                                                // attempt with the other separator.
                                                ivInfo.DefaultValue = double.Parse(ivInfo.DefaultValue.ToString().Replace(",", "."));
                                            }
                                            catch
                                            {
                                                ivInfo.DefaultValue = double.Parse(ivInfo.DefaultValue.ToString().Replace(".", ","));
                                            }
                                    }
                                    catch (FormatException fe)
                                    {
                                        // A FormatException from the comma attempt is rethrown
                                        // with the raw value in the message. The outer catch then
                                        // shows it through ShowError.
                                        throw new Exception("Неверный формат: " + ivInfo.DefaultValue);
                                    }


                                }
                            // Numeric values are converted to int: null or empty becomes 0, and
                            // anything else goes through ToString and int.Parse. A value such as
                            // "3.5" fails and is rethrown with its value.
                            if (ivInfo.InputValueType == InputValueType.Numeric)
                            {
                                try
                                {
                                    if (ivInfo.DefaultValue == null || string.IsNullOrEmpty(ivInfo.DefaultValue.ToString()))
                                            ivInfo.DefaultValue = 0;
                                    else
                                        ivInfo.DefaultValue = int.Parse(ivInfo.DefaultValue.ToString());
                                }
                                catch (FormatException fe)
                                {
                                    throw new Exception("Неверный формат: " + ivInfo.DefaultValue);
                                }

                            }
                        }

                        // Sends the values only after every value has passed the checks. inputView
                        // is cleared before CloseView so the handler cannot act on this dialog
                        // again.
                        DriverTerminalClientController.SendInputValues(inputView.NeedAnswer, inputView.OperationId, inputValueInfosForSend);
                        inputView = null;
                        CloseView(sender as ClientTypesWM.IClientView);
                    }
                }
            }
            catch (Exception he)
            {
                ShowError(he);
            }
        }

        /// <summary>
        /// Sends new list content to whichever tracked view has the matching list id. The list is
        /// checked before the grid, and an id that matches neither view is ignored.
        /// </summary>
        void DriverTerminalClientController_OnCustomListUpdate(short listId, string defultItem, GlobalTypes.IdStringUniqueCollection listItems)
        {
            if (customList != null && customList.IdList == listId)
            {
                customList.UpdateContent(defultItem, listItems);
                return;
            }
            if (customGrid != null && customGrid.IdList == listId)
            {
                customGrid.UpdateContent(defultItem, listItems);
                return;
            }
        }


        /// <summary>
        /// Standard messages have arrived. They are passed on only when the send-message view is
        /// open; if it is not, viewSendMessage_OnGetStandartMessages reads them from the controller
        /// later.
        /// </summary>
        void DriverTerminalClientController_OnRecivedStandartMessages(object sender, EventArgs e)
        {
            if (viewSendMessage != null)
            {
                viewSendMessage.SetStandartMessages(DriverTerminalClientController.StandartMessages);
            }
        }

        /// <summary>
        /// Shows the controller's reason for a state change as a message that closes after the
        /// specified timeout.
        /// </summary>
        void DriverTerminalClientController_OnChangeStateReason(string reason)
        {
            this.ShowMessage("Смена состояния", reason, MessageViewTimeout.ShowMessageViewSpecifiedTimeout);
        }

        #endregion

        #region Main view access

        /// <summary>
        /// Is null when the base ClientController is not a DriverTerminalClientController, and most
        /// members here use it without a null check.
        /// </summary>
        protected DriverTerminalClientController DriverTerminalClientController
        {
            get
            {
                return ClientController as DriverTerminalClientController;
            }
        }

        #endregion

        #region Custom list and grid

        /// <summary>
        /// The one list view and the one grid view tracked at a time. They route content updates
        /// and received rows, and cv_OnCloseView and Dispose clear them.
        /// </summary>
        private ICustomizingListView customList = null;
        private ICustomizingGridView customGrid = null;

        /// <summary>
        /// Intercepts views shown through the base class. Grid is tested before list, so a view
        /// that implements both is handled as a grid. Handlers are wired and the optional prepare
        /// callback runs before the view is shown; any other view goes to the base class.
        /// </summary>
        protected override void clientView_OnShowView(IClientView view, PrepareForShowViewDelegate prepareForShowViewMethod)
        {
            if (view is ICustomizingGridView)
            {
                customGrid = (ICustomizingGridView)view;
                this.ShowCustomListViewInternal(customGrid);

                if (prepareForShowViewMethod != null)
                {
                    prepareForShowViewMethod(customGrid);
                }

                ShowView(customGrid);
            }
            else
                if (view is ICustomizingListView)
                {
                    customList = (ICustomizingListView)view;
                    this.ShowCustomListViewInternal(customList);

                    if (prepareForShowViewMethod != null)
                    {
                        prepareForShowViewMethod(customList);
                    }

                    ShowView(customList);
                }
                else
                    base.clientView_OnShowView(view, prepareForShowViewMethod);
        }

        /// <summary>
        /// Attaches cv_OnCloseView, which reports closed list and grid views to the controller.
        /// </summary>
        private void ShowViewInternal(ITerminalClientView view)
        {
            view.OnCloseView += new EventHandler(cv_OnCloseView);
        }

        /// <summary>
        /// Routes item selection, table and row requests, waiting registrations and waiting
        /// notifications from a list or grid view to this representer. This connects the view to
        /// TablesStorage and to the waiting state below.
        /// </summary>
        private void ShowCustomListViewInternal(IBaseCustomizingListView view)
        {
            this.ShowViewInternal(view);

            view.OnListItemSelected += new CustomizingListItemSelectedDelegate(customList_OnListItemSelected);
            view.OnGetTable += new RequetTableInfoDelegate(this.CustomSelectView_OnGetTable);
            view.OnGetTableRow += new RequetTableRowInfoDelegate(this.CustomSelectView_OnGetTableRow);
            view.OnAddWaitTableInfo += new AddWaitTableInfoDelegate(this.CustomSelectView_OnAddWaitTableInfo);
            view.OnAddWaitTableRowInfo += new AddWaitTableRowInfoDelegate(this.CustomSelectView_OnAddWaitTableRowInfo);
            view.OnCheckIsWaiting += new EventHandler(this.CustomSelectView_OnCheckIsWaiting);
            view.OnWaiting += new WaitingDelegate(CustomSelectView_OnWaiting);
        }



        /// <summary>
        /// Вывод списка
        /// </summary>
        public override void ShowCustomList(CustomizingListViewDescriptor customListDescriptor)
        {
            // Reuses a list view that is already shown, has the same list id and is not a disposed
            // form: its content is updated and it is brought to front. When lastShownClientViews
            // is null, the customList field is checked in the same way instead.
            if (lastShownClientViews != null)
            {
                foreach (IClientView clientView in lastShownClientViews)
                {
                    if (clientView is ICustomizingListView)
                        if (((IBaseCustomizingListView)clientView).IdList == customListDescriptor.ListId)
                            if (clientView is ClientTypesWM.BaseControls.UIForm)
                                if (!((ClientTypesWM.BaseControls.UIForm)clientView).IsDisposed)
                                {
                                    ((IBaseCustomizingListView)clientView).UpdateContent(customListDescriptor);
                                    ((ICustomizingListView)clientView).BringToFront();
                                    // Leaves without creating a new view.
                                    return;
                                }
                }
            }
            else if (this.customList != null)
                if (this.customList.IdList == customListDescriptor.ListId)
                    if (this.customList is ClientTypesWM.BaseControls.UIForm)
                        if (!((ClientTypesWM.BaseControls.UIForm)this.customList).IsDisposed)
                        {
                            ((IBaseCustomizingListView)this.customList).UpdateContent(customListDescriptor);
                            this.customList.BringToFront();
                            return;
                        }

            // No reusable view was found, so a new list view is created and becomes the tracked
            // customList. It gets ShowMessage so it can show messages through this representer.
            this.customList = DriverTerminalViewsFactory.GetClientView(ViewType.CustomizingList) as ICustomizingListView;
            this.customList.SetShowMessageDelegate(ShowMessage);
            GlobalTypes.TestParams.ArgNotNull(this.customList);
            this.ShowCustomListViewInternal(this.customList);

            // The descriptor is applied before the view is shown so the view opens with its list
            // parameters.
            if (customListDescriptor != null)
            {
                ((IBaseCustomizingListView)this.customList).SetCustomListParams(customListDescriptor);
            }

            this.ShowView(this.customList);
        }

        /// <summary>
        /// Shows a two-button question. The callback is stored so askView_OnCloseView can report
        /// the answer, and the message view is reused while askView is not null. A second call
        /// before the view closes replaces the stored callback.
        /// </summary>
        public void ShowMessage(string caption, string text, string yesButtonText, string noButtonText, ClientTypesWM.ShowMessageResultDelegate showMessageResultDelegate)
        {
            this.askViewResultDelegate = showMessageResultDelegate;
            if (this.askView == null)
            {
                this.askView = DriverTerminalViewsFactory.GetMessageView(MessageViewType.TwoButtonsMessageViewType);
            }
            this.askView.Message = text;

            this.askView.OnCloseView += new EventHandler(askView_OnCloseView);
            ShowView(this.askView);
        }

        /// <summary>
        /// askView is the open question view and is null once it closes. askViewResultDelegate is
        /// the callback for its answer.
        /// </summary>
        private IMessageView askView = null;
        private ClientTypesWM.ShowMessageResultDelegate askViewResultDelegate = null;

        /// <summary>
        /// Maps MessageResult.Yes to DialogResult.Yes and every other result to DialogResult.No. It
        /// then closes the view and clears askView so the next question gets a new view.
        /// </summary>
        void askView_OnCloseView(object sender, EventArgs e)
        {
            if (sender != null)
                if (sender == this.askView)
                {
                    if (this.askViewResultDelegate != null)
                        this.askViewResultDelegate(this.askView.MessageResult == MessageResult.Yes ? DialogResult.Yes : DialogResult.No);

                    this.CloseView(this.askView);
                    this.askView = null;
                }
        }
        /// <summary>
        /// Возвращает описатель активного элемента интерфейса.
        /// </summary>
        public override Max.Communications.BaseCustomizingViewDescriptor GetCurrentViewDescriptor()
        {
            // When the most recently shown view is a list or grid, its own list parameters
            // describe the current view. An empty or null view list falls back to the base
            // description.
            if (this.lastShownClientViews != null && this.lastShownClientViews.Count > 0)
            {
                if (this.lastShownClientViews.Last() is IBaseCustomizingListView)
                    return ((IBaseCustomizingListView)this.lastShownClientViews.Last()).GetCustomListParams();
                else
                    return base.GetCurrentViewDescriptor();
            }
            else
                return base.GetCurrentViewDescriptor();
        }




        /// <summary>
        /// Вывод таблицы
        /// </summary>
        public override void ShowCustomGrid(CustomizingListViewDescriptor customListDescriptor)
        {
            // Reuses a grid view that is already shown and has the same list id by updating it and
            // bringing it to front. Unlike ShowCustomList, this check does not test whether the
            // form is disposed. When lastShownClientViews is null, the customGrid field is checked
            // instead.
            if (lastShownClientViews != null)
            {
                foreach (IClientView clientView in lastShownClientViews)
                {
                    if (clientView is ICustomizingGridView)
                        if (((IBaseCustomizingListView)clientView).IdList == customListDescriptor.ListId)
                        {
                            ((IBaseCustomizingListView)clientView).UpdateContent(customListDescriptor);
                            ((ICustomizingGridView)clientView).BringToFront();
                            return;
                        }
                }
            }
            else if (customGrid != null)
                if (this.customGrid.IdList == customListDescriptor.ListId)
                {
                    ((IBaseCustomizingListView)this.customGrid).UpdateContent(customListDescriptor);
                    this.customGrid.BringToFront();
                    return;
                }
            // Otherwise creates a new grid view, which replaces the tracked customGrid.
            this.customGrid = DriverTerminalViewsFactory.GetClientView(ViewType.CustomizingGrid) as ICustomizingGridView;

            if (this.customGrid == null)
            {
                throw new Exception("Представление в виде таблицы сформировать не удалось");
            }
            this.ShowCustomListViewInternal(this.customGrid);

            if (customListDescriptor != null)
            {
                ((IBaseCustomizingListView)this.customGrid).SetCustomListParams(customListDescriptor);
            }

            this.ShowView(this.customGrid);
        }



        /// <summary>
        /// Passes the list id, the selected item ids and the chosen command to the controller.
        /// </summary>
        private void customList_OnListItemSelected(short idList, List<string> idListItems, TerminalCommandCodes selectedCommandCode)
        {
            if (DriverTerminalClientController != null)
            {
                DriverTerminalClientController.ListItemSelected(idList, idListItems, selectedCommandCode);
            }
        }

        #endregion

        #region Command view`s

        /// <summary>
        /// Attached to OnExecuteCommand of every driver terminal view in ShowView. Four special
        /// commands open local views, each created once and reused until it closes. Connect and
        /// alert get their own handling, and every other command goes to the controller.
        /// </summary>
        protected virtual void ProcessExecuteCommand(int idOperation, TerminalCommandCodes commandCode)
        {
            if (commandCode == TerminalCommandCodes.SPECIAL_COMMAND_SEND_MSG)
            {
                // The view is created and wired only when none is open, and it is shown again on
                // every command.
                if (viewSendMessage == null)
                {
                    viewSendMessage = DriverTerminalViewsFactory.GetClientView(ViewType.SendStandartMessage) as ISendStandartMessageView;
                    GlobalTypes.TestParams.ArgNotNull(viewSendMessage);
                    viewSendMessage.OnCloseView += new EventHandler(viewSendMessage_OnCloseView);
                    viewSendMessage.OnGetStandartMessages += new EventHandler(viewSendMessage_OnGetStandartMessages);
                    viewSendMessage.OnSendMessage += new SendMessageDelegate(viewSendMessage_OnSendMessage);
                }

                ShowView(viewSendMessage);
                return;
            }

            if (commandCode == TerminalCommandCodes.SPECIAL_COMMAND_SEND_ERROR_MSG)
            {
                if (viewSendErrMessage == null)
                {
                    // Error messages and offer messages use the same view type; only their fields
                    // and send handlers differ.
                    viewSendErrMessage = DriverTerminalViewsFactory.GetClientView(ViewType.SendTextMessage) as ISendTextMessageView;
                    GlobalTypes.TestParams.ArgNotNull(viewSendErrMessage);
                    viewSendErrMessage.OnCloseView += new EventHandler(viewSendErrMessage_OnCloseView);
                    viewSendErrMessage.OnSendMessage += new SendMessageDelegate(viewSendErrMessage_OnSendMessage);
                }

                ShowView(viewSendErrMessage);
                return;
            }

            if (commandCode == TerminalCommandCodes.SPECIAL_COMMAND_SEND_OFFER_MSG)
            {
                if (viewSendOfferMessage == null)
                {
                    viewSendOfferMessage = DriverTerminalViewsFactory.GetClientView(ViewType.SendTextMessage) as ISendTextMessageView;
                    GlobalTypes.TestParams.ArgNotNull(viewSendOfferMessage);
                    viewSendOfferMessage.OnCloseView += new EventHandler(viewSendOfferMessage_OnCloseView);
                    viewSendOfferMessage.OnSendMessage += new SendMessageDelegate(viewSendOfferMessage_OnSendMessage);
                }

                ShowView(viewSendOfferMessage);
                return;
            }

            if (commandCode == TerminalCommandCodes.SPECIAL_COMMAND_SearchAreaByGPS)
            {
                if (viewSearchAreaByGPS == null)
                {
                    viewSearchAreaByGPS = DriverTerminalViewsFactory.GetClientView(ViewType.SearchAreaByGPS) as ISearchAreaByGPS;
                    GlobalTypes.TestParams.ArgNotNull(viewSearchAreaByGPS);
                    // The three search events are subscribed only while a search view exists, and
                    // the search starts once when the view is created.
                    // viewSearchAreaByGPS_OnCloseView cancels the search and removes these
                    // subscriptions.
                    DriverTerminalClientController.OnNextStepSearchAreaByGps += new DriverTerminalClientController.MessageHandler(DriverTerminalClientController_OnNextStepSearchAreaByGps);
                    DriverTerminalClientController.OnUpdateWaitingGpsSearchAreaByGps += new DriverTerminalClientController.MessageHandler(DriverTerminalClientController_OnUpdateWaitingGpsSearchAreaByGps);
                    DriverTerminalClientController.OnBreakSearchAreaByGps += new EventHandler(DriverTerminalClientController_OnBreakSearchAreaByGps);
                    viewSearchAreaByGPS.OnCloseView += new EventHandler(viewSearchAreaByGPS_OnCloseView);
                    DriverTerminalClientController.BeginSearchAreaByGPS();
                }

                ShowView(viewSearchAreaByGPS);
                return;
            }

            // Connect while not Disconnected: with a live server link the command is executed with
            // operation id 0; otherwise the terminal drops to the Disconnected state. In the
            // Disconnected state the command instead falls through to the general ExecuteCommand
            // with the given idOperation.
            if (commandCode == TerminalCommandCodes.CMD_Connected &&
                DriverTerminalClientController.CurrentTerminalState != VelsaLix.Terminals.TerminalState.Disconnected)
            {
                if (DriverTerminalClientController.IsConnectedToServer)
                {
                    DriverTerminalClientController.ExecuteCommand(0, commandCode);
                }
                else
                {
                    DriverTerminalClientController.SetInitialState(VelsaLix.Terminals.TerminalState.Disconnected);
                }

                return;
            }

            // A successful alert returns right away. If RaiseAlert throws, the error is processed
            // and control falls through, so CMD_Alert is still passed to ExecuteCommand below.
            if (commandCode == TerminalCommandCodes.CMD_Alert)
            {
                try
                {
                    Program.taxiClientController.RaiseAlert();
                    return;
                }
                catch (Exception e)
                {
                    ExceptionUtils.Process("Ошибка при отправке сигнала \"Тревога\"", e);
                }
            }

            // The Disconnected state is set after a disconnect command whether ExecuteCommand
            // succeeds or throws. Exceptions from any other command propagate to the caller.
            try
            {
                DriverTerminalClientController.ExecuteCommand(idOperation, commandCode);

                if (commandCode == TerminalCommandCodes.CMD_Disconnected)
                {
                    DriverTerminalClientController.SetInitialState(VelsaLix.Terminals.TerminalState.Disconnected);
                }
            }
            catch (Exception e)
            {
                if (commandCode == TerminalCommandCodes.CMD_Disconnected)
                {
                    DriverTerminalClientController.SetInitialState(VelsaLix.Terminals.TerminalState.Disconnected);
                }
                else
                    throw e;
            }
        }

        /// <summary>
        /// The controller ended the search, so the view is closed if it is still open.
        /// </summary>
        void DriverTerminalClientController_OnBreakSearchAreaByGps(object sender, EventArgs e)
        {
            if (viewSearchAreaByGPS != null)
            {
                viewSearchAreaByGPS.CloseView();
            }
        }

        /// <summary>
        /// Replaces the view's last status line while it waits for GPS, and does nothing once the
        /// view is gone.
        /// </summary>
        void DriverTerminalClientController_OnUpdateWaitingGpsSearchAreaByGps(string message)
        {
            if (viewSearchAreaByGPS != null)
            {
                viewSearchAreaByGPS.UpdateLastMessage(message);
            }
        }

        /// <summary>
        /// Appends a message for the next search step to the view, and does nothing once the view
        /// is gone.
        /// </summary>
        void DriverTerminalClientController_OnNextStepSearchAreaByGps(string message)
        {
            if (viewSearchAreaByGPS != null)
            {
                viewSearchAreaByGPS.AddMessage(message);
            }
        }

        #region View`s
        /// <summary>
        /// Each view field is non-null only while its view is open. Its close handler resets it to
        /// null, so the next command creates a new view.
        /// </summary>
        private ISendStandartMessageView viewSendMessage = null;
        private ISendTextMessageView viewSendErrMessage = null;
        private ISendTextMessageView viewSendOfferMessage = null;
        private ISearchAreaByGPS viewSearchAreaByGPS = null;

        /// <summary>
        /// Closes the view first, then cancels the search and removes the three controller
        /// subscriptions. The null check means a repeated close does not cancel twice.
        /// </summary>
        void viewSearchAreaByGPS_OnCloseView(object sender, EventArgs e)
        {
            if (sender is ISearchAreaByGPS)
            {
                CloseView(sender as IClientView);
                if (viewSearchAreaByGPS != null)
                {
                    DriverTerminalClientController.CancelSearchAreaByGPS();

                    DriverTerminalClientController.OnNextStepSearchAreaByGps -= new DriverTerminalClientController.MessageHandler(DriverTerminalClientController_OnNextStepSearchAreaByGps);
                    DriverTerminalClientController.OnUpdateWaitingGpsSearchAreaByGps -= new DriverTerminalClientController.MessageHandler(DriverTerminalClientController_OnUpdateWaitingGpsSearchAreaByGps);
                    DriverTerminalClientController.OnBreakSearchAreaByGps -= new EventHandler(DriverTerminalClientController_OnBreakSearchAreaByGps);
                    viewSearchAreaByGPS = null;
                }
            }
        }

        /// <summary>
        /// Sends the text typed in the offer view to the controller.
        /// </summary>
        void viewSendOfferMessage_OnSendMessage(string message)
        {
            DriverTerminalClientController.SendOfferMessage(message);
        }

        /// <summary>
        /// Closes the offer view, removes both handlers and clears the field so the next offer
        /// command builds a new view.
        /// </summary>
        void viewSendOfferMessage_OnCloseView(object sender, EventArgs e)
        {
            if (sender is ISendTextMessageView)
            {
                CloseView(sender as IClientView);
                if (viewSendOfferMessage != null)
                {
                    viewSendOfferMessage.OnCloseView -= new EventHandler(viewSendOfferMessage_OnCloseView);
                    viewSendOfferMessage.OnSendMessage -= new SendMessageDelegate(viewSendOfferMessage_OnSendMessage);
                    viewSendOfferMessage = null;
                }
            }
        }

        /// <summary>
        /// Sends the text typed in the error view to the controller.
        /// </summary>
        void viewSendErrMessage_OnSendMessage(string message)
        {
            DriverTerminalClientController.SendErrorMessage(message);
        }

        /// <summary>
        /// Closes the error view, removes its handlers and clears the field.
        /// </summary>
        void viewSendErrMessage_OnCloseView(object sender, EventArgs e)
        {
            if (sender is ISendTextMessageView)
            {
                CloseView(sender as IClientView);
                if (viewSendErrMessage != null)
                {
                    viewSendErrMessage.OnCloseView -= new EventHandler(viewSendErrMessage_OnCloseView);
                    viewSendErrMessage.OnSendMessage -= new SendMessageDelegate(viewSendErrMessage_OnSendMessage);
                    viewSendErrMessage = null;
                }
            }
        }

        /// <summary>
        /// If the controller already holds the standard messages, they are handed to the view at
        /// once. Otherwise a query is sent, and the answer reaches the view through
        /// DriverTerminalClientController_OnRecivedStandartMessages.
        /// </summary>
        void viewSendMessage_OnGetStandartMessages(object sender, EventArgs e)
        {
            if (DriverTerminalClientController.RecivedStandartMessages)
            {
                viewSendMessage.SetStandartMessages(DriverTerminalClientController.StandartMessages);
            }
            else
            {
                DriverTerminalClientController.QueryStandartMessages();
            }
        }

        /// <summary>
        /// Sends the chosen or typed standard message to the controller.
        /// </summary>
        void viewSendMessage_OnSendMessage(string message)
        {
            DriverTerminalClientController.SendMessage(message);
        }

        /// <summary>
        /// Closes the standard message view, removes its three handlers and clears the field.
        /// </summary>
        void viewSendMessage_OnCloseView(object sender, EventArgs e)
        {
            if (sender is ISendStandartMessageView)
            {
                CloseView(sender as IClientView);
                if (viewSendMessage != null)
                {
                    viewSendMessage.OnCloseView -= new EventHandler(viewSendMessage_OnCloseView);
                    viewSendMessage.OnGetStandartMessages -= new EventHandler(viewSendMessage_OnGetStandartMessages);
                    viewSendMessage.OnSendMessage -= new SendMessageDelegate(viewSendMessage_OnSendMessage);
                    viewSendMessage = null;
                }
            }
        }
        #endregion
        #endregion

        #region cv_On***

        /// <summary>
        /// For a grid or list view, tells the controller which list closed, clears the tracked
        /// field and closes the view, with grid tested first. For any sender it then reports the
        /// current view descriptor to the controller.
        /// </summary>
        private void cv_OnCloseView(object sender, EventArgs e)
        {
            if (sender is ICustomizingGridView)
            {
                DriverTerminalClientController.CustomSelectClosed(((IBaseCustomizingListView)(ICustomizingGridView)sender).IdList);
                customGrid = null;
                CloseView(sender as IClientView);
            }
            else
                if (sender is ICustomizingListView)
                {
                    DriverTerminalClientController.CustomSelectClosed(((IBaseCustomizingListView)(ICustomizingListView)sender).IdList);
                    customList = null;
                    CloseView(sender as IClientView);
                }

            DriverTerminalClientController.CheckCurrentView(GetCurrentViewDescriptor());
        }

        /// <summary>
        /// Runs the command through the controller with operation id 0.
        /// </summary>
        private void cv_OnExecuteCommand(TerminalCommandCodes commandCode)
        {
            DriverTerminalClientController.ExecuteCommand(0, commandCode);
        }

        #endregion

        /// <summary>
        /// Removes the four controller subscriptions from the constructor, using a local copy of
        /// the controller so a null controller skips that step. It then disposes the tracked list
        /// and grid before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            Max.Client.DriverTerminalClientController driverTerminalClientController = this.DriverTerminalClientController;
            if (driverTerminalClientController != null)
            {
                driverTerminalClientController.OnChangeStateReason -= new Max.Client.OnChangeStateReasonDelegate(DriverTerminalClientController_OnChangeStateReason);
                driverTerminalClientController.OnRecivedStandartMessages -= new EventHandler(DriverTerminalClientController_OnRecivedStandartMessages);
                driverTerminalClientController.OnCustomListUpdate -= new Max.Communications.CustomListUpdateDelegate(DriverTerminalClientController_OnCustomListUpdate);
                driverTerminalClientController.OnShowInputQueryWindow -= new Max.Communications.InputValuesRequestDeleagte(DriverTerminalClientController_OnShowInputQueryWindow);
            }

            if (this.customList != null)
            {
                this.customList.DisposeView();
                this.customList = null;
            }

            if (this.customGrid != null)
            {
                this.customGrid.DisposeView();
                this.customGrid = null;
            }
            base.Dispose();
        }


        /// <summary>
        /// Driver terminal views get ProcessExecuteCommand and the signal handler when shown, and
        /// CloseView removes both again.
        /// </summary>
        protected override void ShowView(IClientView clientView)
        {
            if (clientView is IDriverTerminalClientView)
            {
                ((IDriverTerminalClientView)clientView).OnExecuteCommand += ProcessExecuteCommand;
                ((IDriverTerminalClientView)clientView).OnSignal += new RaiseSignalDelegate(RepresenterForDriverTerminalState_OnSignal);
            }
            base.ShowView(clientView);
        }

        /// <summary>
        /// Passes a signal raised by a view on to the controller.
        /// </summary>
        void RepresenterForDriverTerminalState_OnSignal(SignalForTerminal signal)
        {
            DriverTerminalClientController.RaiseSignal(signal);
        }

        /// <summary>
        /// The current main view is never closed here, so it keeps its command and signal handlers.
        /// </summary>
        protected override void CloseView(IClientView clientView)
        {
            if (clientView == GetCurrentMainView())
            {
                return;
            }

            if (clientView is IDriverTerminalClientView)
            {
                ((IDriverTerminalClientView)clientView).OnExecuteCommand -= ProcessExecuteCommand;
                ((IDriverTerminalClientView)clientView).OnSignal -= new RaiseSignalDelegate(RepresenterForDriverTerminalState_OnSignal);
            }
            base.CloseView(clientView);
        }

        #region Waiting state

        /// <summary>
        /// Waiting state: while list or grid data is requested and not yet received, a wait cursor
        /// is shown and a timer re-requests the missing data.
        /// </summary>
        private System.Windows.Forms.Timer timer_CheckIsWaitingTables = null;
        private bool isWaiting = false;
        /// <summary>
        /// Table id of the most recently registered row. All waiting rows are re-requested under
        /// this single id.
        /// </summary>
        private short idTableForWaitingRows = 0;
        /// <summary>
        /// Row ids still waiting for an answer; CustomSelectView_OnAddWaitTableRowInfo adds none
        /// twice.
        /// </summary>
        private List<string> waitingRows = new List<string>();
        /// <summary>
        /// Maps each waiting table id to the listeners to notify. The value is null when the table
        /// was registered without a listener.
        /// </summary>
        private Dictionary<short, List<ITableInfoListener>> waitingTables = new Dictionary<short, List<ITableInfoListener>>();
        /// <summary>
        /// Time of the last registration or re-request. MinValue means no request has been
        /// registered yet, which turns off the retry check.
        /// </summary>
        private DateTime waitingStartTimestamp = DateTime.MinValue;

        protected void CustomSelectView_OnWaiting(bool isWaiting)
        {
            this.IsWaiting = isWaiting;
        }

        /// <summary>
        /// Requests again only when waiting is on, a start time exists, more than 30 s have passed
        /// and something is still pending. With a registration at t=0 and ticks every 15 s, the
        /// ticks at 15 and 30 do nothing, and the tick at 45 re-requests and resets the start time.
        /// </summary>
        protected void CustomSelectView_OnCheckIsWaiting(object sender, EventArgs e)
        {
            if (this.IsWaiting && waitingStartTimestamp > DateTime.MinValue)
                if (NoServerAnswerForDataRequest())
                    if ((this.waitingRows != null && this.waitingRows.Count > 0) || (this.waitingTables != null && this.waitingTables.Count > 0))
                    {
                        TryRequestTablesDataAgain();
                    }
        }

        private bool NoServerAnswerForDataRequest()
        {
            // Math.Abs counts a clock moved backwards the same as elapsed time.
            return Math.Abs((this.waitingStartTimestamp - TerminalTimeUtils.GetCurrentTime()).TotalSeconds) > 30;
        }

        /// <summary>
        /// Acts only when the value changes. Turning waiting on creates a new 15 s Windows Forms
        /// timer and shows the wait cursor; turning it off restores the default cursor, hides it
        /// and drops the timer.
        /// </summary>
        public bool IsWaiting
        {
            get
            {
                return this.isWaiting;
            }
            set //режим ожидания
            {
                if (this.isWaiting != value)
                {
                    this.isWaiting = value;

                    if (this.isWaiting)
                    {
                        // Any earlier timer is disposed before it is replaced, so at most one
                        // timer is ticking.
                        if (this.timer_CheckIsWaitingTables != null)
                            this.timer_CheckIsWaitingTables.Dispose();
                        this.timer_CheckIsWaitingTables = new System.Windows.Forms.Timer();
                        this.timer_CheckIsWaitingTables.Interval = 15000; //каждые 15 сек.
                        this.timer_CheckIsWaitingTables.Tick += new System.EventHandler(this.timer_CheckIsWaitingTables_Tick);
                        this.timer_CheckIsWaitingTables.Enabled = true;
                        
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        System.Windows.Forms.Cursor.Show();
                       
                    }
                    else
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                        System.Windows.Forms.Cursor.Hide();

                        if (this.timer_CheckIsWaitingTables != null)
                        {
                            this.timer_CheckIsWaitingTables.Dispose();
                            this.timer_CheckIsWaitingTables.Tick -= new System.EventHandler(this.timer_CheckIsWaitingTables_Tick);
                            this.timer_CheckIsWaitingTables = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Windows Forms timer ticks on the UI thread and runs the same check a view can
        /// trigger through OnCheckIsWaiting.
        /// </summary>
        private void timer_CheckIsWaitingTables_Tick(object sender, EventArgs e)
        {
            CustomSelectView_OnCheckIsWaiting(this, EventArgs.Empty);
        }


        /// <summary>
        /// Runs only while connected to the server. Every waiting table and row is requested again
        /// with hash 0, no listener and no hash check. The listeners kept in waitingTables stay in
        /// place for RecivedTable, and the start time is reset for the next 30 s window.
        /// </summary>
        private void TryRequestTablesDataAgain()
        {
            if (this.DriverTerminalClientController != null)
                if (this.DriverTerminalClientController.IsConnectedToServer)
                {
                    if (this.waitingTables != null)
                        if (this.waitingTables.Count > 0)
                        {
                            foreach (short idTable in this.waitingTables.Keys)
                            {
                                TablesStorage.GetTable(idTable, 0, null, false);
                            }
                        }

                    if (this.waitingRows != null)
                        if (this.waitingRows.Count > 0)
                        {
                            foreach (string idRow in this.waitingRows)
                            {
                                TablesStorage.GetTableRow(this.idTableForWaitingRows, idRow, 0, null, false);
                            }
                        }

                    this.waitingStartTimestamp = TerminalTimeUtils.GetCurrentTime();
                }
        }

        /// <summary>
        /// True while a table id is in waitingTables.
        /// </summary>
        protected bool IsWaitingTable(short idTable)
        {
            return this.waitingTables.ContainsKey(idTable);
        }

        /// <summary>
        /// True while a row id is in waitingRows.
        /// </summary>
        protected bool IsWaitingRow(string idRow)
        {
            return this.waitingRows.Contains(idRow);
        }

        /// <summary>
        /// Tables that are not being waited for are ignored. For a waiting table each stored
        /// listener gets the data, and then the entry is removed; removing it last means a listener
        /// list that was never filled is simply skipped.
        /// </summary>
        public void RecivedTable(short idTable, TerminalTableDataInfo_Table table)
        {
            if (IsWaitingTable(idTable))
            {
                this.GetCurrentMainView();
                List<ITableInfoListener> listeners = this.waitingTables[idTable];
                if (listeners != null)
                    foreach (ITableInfoListener tableInfoListener in listeners)
                    {
                        tableInfoListener.RecivedTable(idTable, table);
                    }

                this.waitingTables.Remove(idTable);

                CheckWaitingState();
            }
        }

        /// <summary>
        /// Matches by row id alone and gives the row to the list view if one exists, otherwise to
        /// the grid view.
        /// </summary>
        public void RecivedTableRow(short idTable, TerminalTableDataInfo_Row row)
        {
            if (IsWaitingRow(row.IdRow))
            {
                if (customList != null)
                    customList.RecivedTableRow(row);
                else if (customGrid != null)
                        customGrid.RecivedTableRow(row);

                this.waitingRows.Remove(row.IdRow);

                CheckWaitingState();
            }
        }

        /// <summary>
        /// Waiting ends only when no rows and no tables are pending, which stops the timer and
        /// resets the cursor.
        /// </summary>
        private void CheckWaitingState()
        {
            if ((this.waitingRows == null || this.waitingRows.Count == 0) &&
                (this.waitingTables == null || this.waitingTables.Count == 0))
                this.IsWaiting = false;
        }



        #region Waiting row

        /// <summary>
        /// Even a duplicate row id refreshes the table id and the start time, which puts off the
        /// next retry.
        /// </summary>
        protected void CustomSelectView_OnAddWaitTableRowInfo(short idTable, string idRow)
        {
            idTableForWaitingRows = idTable;
            waitingStartTimestamp = TerminalTimeUtils.GetCurrentTime();
            if (this.waitingRows != null)
            {
                if (this.waitingRows.Contains(idRow))
                    return;
            }
            this.waitingRows.Add(idRow);
        }
        #endregion

        #region Waiting table
        /// <summary>
        /// Refreshes the start time. For a known table the listener is appended unless it is null
        /// or already present. A new table without a listener is stored with a null list, and a
        /// later call with a listener replaces that null with a new list.
        /// </summary>
        protected void CustomSelectView_OnAddWaitTableInfo(short idTable, ITableInfoListener listener)
        {
            waitingStartTimestamp = TerminalTimeUtils.GetCurrentTime();
            if (this.waitingTables != null)
                if (this.waitingTables.ContainsKey(idTable))
                {
                    if (this.waitingTables[idTable] == null)
                        this.waitingTables[idTable] = new List<ITableInfoListener>();
                    if (listener != null && !this.waitingTables[idTable].Contains(listener))
                        this.waitingTables[idTable].Add(listener);

                    return;
                }
            this.waitingTables.Add(idTable, listener == null ? null : new List<ITableInfoListener>(new ITableInfoListener[] { listener }));
        }

        #endregion

        #endregion

        #region (+)CustomSelectView_OnGet***

        /// <summary>
        /// Asks TablesStorage for one row and passes this representer as the listener argument.
        /// </summary>
        protected TerminalTableDataInfo_Row CustomSelectView_OnGetTableRow(short idTable, string idRow, byte rowHash, bool checkHash)
        {
            return TablesStorage.GetTableRow(idTable, idRow, rowHash, this, checkHash);
        }

        /// <summary>
        /// Asks TablesStorage for a whole table and passes this representer as the listener
        /// argument.
        /// </summary>
        protected TerminalTableDataInfo_Table CustomSelectView_OnGetTable(short idTable, int tableHash, bool checkHash)
        {
            return TablesStorage.GetTable(idTable, tableHash, this, checkHash);
        }

        #endregion
    }

}

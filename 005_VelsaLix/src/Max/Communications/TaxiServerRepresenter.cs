/*
 * Adapts a socket server connection to the taxi terminal protocol in both directions. Received
 * bytes become packets in the server-event handler and go to TerminalHost, and
 * ProcessRecivedPacket then either ignores a packet by its type or turns it into one of the many
 * events declared here. Outgoing commands pass through ExecCommand, which stamps the current order
 * on taxi packets and turns a connect command into a logon packet. Overridden failure, disconnect
 * and long-operation hooks forward to TerminalHost when it is set, while the public methods ending
 * in FromMainThread do the local handling for those cases. Every event keeps a private delegate
 * field that is changed under lock(this).
 */
using System;
using System.Collections.Generic;
using GlobalTypes;
using GlobalTypesWM;
using TaxiExchangeTypes.Terminals;
using TaxiGlobalTypes.DriverTerminals;
using VelsaLix.Java.Packets;
using VelsaLix.Terminals;
using CommunicationsWM;
using CommunicationsWM.Sockets;
using Communications.Sockets.Packets;

using Max.Communications.TaxiCommands;

namespace Max.Communications
{
    public class TaxiServerRepresenter : ServerRepresenterForSocket
    {
        /// <summary>
        /// Signature of OnShowWaitingClient handlers; they receive the sender and the terminal time
        /// carried by the notifying packet.
        /// </summary>
        public delegate void EventHandlerClientNotifiedToExit(object sender, DateTime timeOfNotification);
        #region Declarations
        /// <summary>
        /// Builds the connection and subscribes its own handler to the base OnServerEvent, so every
        /// server event from the base passes through TaxiServerRepresenter_OnServerEvent.
        /// </summary>
        public TaxiServerRepresenter(): base() {
            // If subscribing fails, the exception is handed to ExceptionUtils.Process with a
            // message and then rethrown, so the constructor fails and no half-built instance is
            // returned.
            try { this.OnServerEvent += new ServerEventHandler(TaxiServerRepresenter_OnServerEvent); } catch (Exception ex) { ExceptionUtils.Process(@"Ошибка при создании ServerRepresenterForSocket", ex); throw ex; }
        }
        /// <summary>
        /// Receives parsed packets and failure notices from this class. Most callers check it for
        /// null, but the long-operation overrides below do not.
        /// </summary>
        public ITerminalHost TerminalHost { get; set; }

        /// <summary>
        /// TerminalHost must already be set before a long operation starts, because this call has
        /// no null check; the base method is passed as a delegate instead of being called here.
        /// </summary>
        protected override void RaiseStartLongOperation() {
            TerminalHost.ProcessMethodFromMainThread(new EmptyParamsDelegate(base.RaiseStartLongOperation));
        }
        /// <summary>
        /// Same hand-off as the start hook: the base stop method runs only when TerminalHost
        /// invokes the delegate it is given.
        /// </summary>
        protected override void RaiseStopLongOperation() {
            TerminalHost.ProcessMethodFromMainThread(new EmptyParamsDelegate(base.RaiseStopLongOperation));
        }
        /// <summary>
        /// Handles the base server events. Received raw data is parsed into a packet and passed to
        /// TerminalHost rather than straight to ProcessRecivedPacket. A successful connection
        /// clears the connection-failed subscribers.
        /// </summary>
        private void TaxiServerRepresenter_OnServerEvent(CommandFromServer commandFromServer)
        {
            if (commandFromServer is CommandFromServerSocket_OnRecivedData)
            {
                // JavaPacketFactory.GetPacket turns the received bytes into a typed packet; a null
                // result means the data gave no packet, and it is dropped on the next line.
                global::Communications.Sockets.Packets.Packet packet = JavaPacketFactory.GetPacket(((CommandFromServerSocket_OnRecivedData)commandFromServer).RecivedData);
                if (packet == null) return;
                if (TerminalHost != null) TerminalHost.ProcessPacketFromServer(packet);
            }
            else
                if (commandFromServer is CommandFromServerSocket_ConnectionSuccess)
                {
                    // Setting the field to null removes every OnConnectionFailed subscriber at
                    // once, so ConnectionFailedFromMainThread raises nothing after a successful
                    // connect until handlers are added again.
                    fonConnectionFailed = null;  //не падаем при неудаче после коннекта
                }
        }
        /// <summary>
        /// Opens the socket and, only if base.DoConnect returns true, sends a background logon that
        /// carries the session id, current on-order sub-state, order id and order cost CRC; on a
        /// failed connect nothing is sent and no error is raised here.
        /// </summary>
        public void DoConnectForce(string server, int port, string login, string password, int sessionId, OnOrderSubState currentOnOrderSubState, string idCurrentOrder, int orderCostCRC) {
            if (base.DoConnect(server, port)) {
                var packet = new VelsaLix.Java.Packets.PacketLogonBackground(login, password, sessionId, currentOnOrderSubState, idCurrentOrder, orderCostCRC);
                // The terminal version comes from VE.ProductVersion, the same source the normal
                // logon in ExecCommand uses.
                packet.TerminalVersion = VE.ProductVersion;

                base.Send(packet.GetBytes());
            }
        }
        #endregion

        #region events
        /// <summary>
        /// Holds the OnConnectionFailed subscribers; the successful-connect branch above clears it.
        /// </summary>
        EventHandler fonConnectionFailed;
        public event EventHandler OnConnectionFailed {
            add { lock(this) { fonConnectionFailed += value; } }
            remove { lock(this) { fonConnectionFailed -= value; } }
        }
        /// <summary>
        /// Raises OnConnectionFailed with a null sender and empty args; the exception argument is
        /// not forwarded to the handlers.
        /// </summary>
        public void ConnectionFailedFromMainThread(Exception ex) {
            if (null != fonConnectionFailed) 
                fonConnectionFailed(null, EventArgs.Empty);
        }
        /// <summary>
        /// Only forwards the failure to TerminalHost when it is set; the event itself is raised
        /// later through ConnectionFailedFromMainThread.
        /// </summary>
        protected override void ConnectionFailed(Exception ex) {
            if (TerminalHost != null) TerminalHost.ConnectionFailed(ex);
        }


        /// <summary>
        /// Every outgoing command passes through here, including the ones this class sends itself
        /// through ConfirmOperation, CantMoveToOnOrderSubState and SendOrderJournalPart. Taxi
        /// packets are stamped with the current order first. A TaxiConnect command is then replaced
        /// by a silent logon send, and anything else goes to the base unchanged.
        /// </summary>
        public override void ExecCommand(CommandForServer commandForServer) {

            // Добавляем номер текущего заказа ко всем пакетам
            if (commandForServer is CommandForServerSocket_SendData 
                && ((CommandForServerSocket_SendData)commandForServer).Packet is VelsaLix.Java.Packets.TaxiPacket) {

                // The stamping below changes the packet object inside the command, so the caller's
                // packet instance is modified before it is sent.
                var cmd = (CommandForServerSocket_SendData)commandForServer;

                    // The order ident is set only while the terminal is in the OnOrder state, the
                    // client controller and its on-order info exist, and the ident is not empty;
                    // in every other case the packet keeps whatever CurrentOrderIdent it already
                    // had.
                    if (Program.statesController != null 
                        && Program.statesController.CurrentState == VelsaLix.Terminals.TerminalState.OnOrder) {
                            var ctrl = Program.statesController.ClientController;
                            if (ctrl != null && ctrl.OnOrderStateInfo != null && !string.IsNullOrEmpty(ctrl.OnOrderStateInfo.OrderIdent))
                                ((VelsaLix.Java.Packets.TaxiPacket)cmd.Packet).CurrentOrderIdent = ctrl.OnOrderStateInfo.OrderIdent;
                    }
            }

            // The logon packet goes to the base as a silent send in place of the connect command
            // itself, which the base does not know. The session id is always -1 here.
            if (commandForServer is CommandForServer_TaxiConnect) {
                //внутренняя обработка
                CommandForServer_TaxiConnect commandForServer_TaxiConnect = (CommandForServer_TaxiConnect)commandForServer;

                // The GPS-port flag is true only when the option "gps_comm_port" holds a non-empty
                // string; a missing option reads as empty, so the flag is then false. The second
                // flag takes GPSEnvironment.IsActiveGPS as it stands.
                PacketLogon packetLogon = new PacketLogon(commandForServer_TaxiConnect.Login, commandForServer_TaxiConnect.Password, -1, VE.ProductVersion, DateTime.Now, commandForServer_TaxiConnect.OrderJournalParts
                                                          , !String.IsNullOrEmpty((string)Program.taxiClientController.Options.GetValue("gps_comm_port", string.Empty))
                                                          , GPSWM.GPSEnvironment.IsActiveGPS);

                
                // Sends the hash of the text resources already stored, with 0 when the storage has
                // no value, so the server can compare it with its own copy.
                packetLogon.LastTxtResourcesHash = Max.Resources.ResourceStorage.TryGetIntValue(TaxiGlobalTypes.DriverTerminals.TerminalResourceItemIds.TX_ID_SYSSTR_LOADED_STRINGS_HASH, 0);

                // The return right after this keeps the connect command away from
                // base.ExecCommand; only the silent send of the logon packet reaches the base.
                base.ExecCommand(new CommandForServerSocket_SendDataSilent(packetLogon));
                return;
            }
            base.ExecCommand(commandForServer);
        }
        /// <summary>
        /// Holds the OnChangeState subscribers; ProcessSetStatePacket is the only code shown that
        /// raises it.
        /// </summary>
        OnChangeStateDelegate fonChangeState;
        public event OnChangeStateDelegate OnChangeState {
            add { lock(this) { fonChangeState += value; } }
            remove { lock(this) { fonChangeState -= value; } }
        }

        /// <summary>
        /// Invokes the change-state handlers synchronously when any are subscribed; with no
        /// subscribers the state change is dropped.
        /// </summary>
        private void RaiseOnChangeStateEvent(TerminalChangeStateInfo changeStateInfo)
        {
            if (fonChangeState != null) fonChangeState(changeStateInfo);
        }
        /// <summary>
        /// Maps a server set-state packet to a change-info object for OnChangeState. For each
        /// subtype state the packet is cast to the matching packet class, so a packet whose class
        /// does not match its State throws InvalidCastException. A state with no case here throws
        /// NotSupportedException.
        /// </summary>
        public void ProcessSetStatePacket(PacketSetState packetSetState)
        {
            switch (packetSetState.State)
            {
                // Disconnected and Connected both carry only the common fields: state, operation
                // id, reason and signal.
                case TerminalState.Disconnected:
                    RaiseOnChangeStateEvent(new TerminalChangeStateInfo(packetSetState.State, packetSetState.OperationId, packetSetState.Reason, packetSetState.Signal));
                    break;
                case TerminalState.Connected:
                    RaiseOnChangeStateEvent(new TerminalChangeStateInfo(packetSetState.State, packetSetState.OperationId, packetSetState.Reason, packetSetState.Signal));
                    break;
                case TerminalState.CustomMessage:
                    PacketSetState_CustomMessage packetSetStateCustomMessage = (PacketSetState_CustomMessage)packetSetState;
                    // The message view descriptor is built with TerminalState.Unknown and a null
                    // last argument, unlike the select case, which passes the packet's own state.
                    RaiseOnChangeStateEvent(new TerminalChangeStateInfo_CustomMessage(packetSetState.State, packetSetState.OperationId, packetSetState.Reason, packetSetState.Signal,
                                                  new CustomizingMessageViewDescriptor(packetSetStateCustomMessage.Caption, packetSetStateCustomMessage.Message,
                                                        packetSetStateCustomMessage.LeftButtons, packetSetStateCustomMessage.RightButtons, packetSetStateCustomMessage.ButtonText, TerminalState.Unknown, null)));
                    break;
                case TerminalState.Indicators:
                    PacketSetState_Indicators packetSetStateIndicators = (PacketSetState_Indicators)packetSetState;
                    // Indicators reuse the caption and button fields of the packet, with the
                    // indicator list in place of a message text.
                    RaiseOnChangeStateEvent(new TerminalChangeStateInfo_Indicators(packetSetState.State, packetSetState.OperationId, packetSetState.Reason, packetSetState.Signal,
                                                  new IndicatorsViewDescriptor(packetSetStateIndicators.Caption, packetSetStateIndicators.Indicators,
                                                        packetSetStateIndicators.LeftButtons, packetSetStateIndicators.RightButtons, packetSetStateIndicators.ButtonText)));
                    break;
                case TerminalState.CustomSelect:
                    PacketSetState_CustomSelect packetSetStateCustomSelect = (PacketSetState_CustomSelect)packetSetState;

                    // The descriptor allows selection in the list as the negation of
                    // DisableSelectionInList. Its tags flag is true only when TagsMode is 1 and
                    // HideAutodistribTime returns false: TagsMode 1 with the time not hidden gives
                    // true, while TagsMode 2, or the time hidden, gives false.
                    RaiseOnChangeStateEvent(new TerminalChangeStateInfo_CustomSelect(packetSetState.State, packetSetState.OperationId, packetSetState.Reason, packetSetState.Signal,
                        new CustomizingListViewDescriptor(packetSetStateCustomSelect.IdList, packetSetStateCustomSelect.SelectCaption, packetSetStateCustomSelect.Objects, packetSetStateCustomSelect.Indicators,
                                                          packetSetStateCustomSelect.DefaultObject, packetSetStateCustomSelect.LeftButtons, packetSetStateCustomSelect.MiddleButton, packetSetStateCustomSelect.RightButtons,
                                                          packetSetStateCustomSelect.ButtonText, !packetSetStateCustomSelect.DisableSelectionInList, packetSetState.State, null, packetSetStateCustomSelect.RefreshQueryIntervalInSeconds,
                                                          packetSetStateCustomSelect.IdLeftButtonsTable, packetSetStateCustomSelect.LeftButtonsTableHash, packetSetStateCustomSelect.IdRightButtonsTable,
                                                          packetSetStateCustomSelect.RightButtonsTableHash, packetSetStateCustomSelect.IsDinamicLeftButtonsList, packetSetStateCustomSelect.IsDinamicMiddleButtonsList,
                                                          packetSetStateCustomSelect.TagsMode == 1 && !Max.Client.SessionParams.HideAutodistribTime(), 
                                                          packetSetStateCustomSelect.IsSignalOnDisconnect)));
                                                    
                    break;
                case TerminalState.OnOrder:
                    // The on-order case passes the OnOrderInfo object from the packet straight
                    // through, without copying its fields into a new descriptor.
                    PacketSetState_OnOrder PacketSetState_OnOrder = (PacketSetState_OnOrder)packetSetState;
                    RaiseOnChangeStateEvent(new TerminalChangeStateInfo_OnOrder(packetSetState.State, packetSetState.OperationId, packetSetState.Reason, packetSetState.Signal, PacketSetState_OnOrder.OnOrderInfo));
                    break;
                default:
                    // The exception message includes the unsupported state value.
                    throw new NotSupportedException(string.Format("Не поддерживается перевод терминала в состояние {0}", packetSetState.State));
            }
        }

        /// <summary>
        /// OnShowCustomList and OnShowCustomGrid share one delegate type but keep separate fields,
        /// so list packets and grid packets reach different subscribers.
        /// </summary>
        OnShowCustomListDelegate fonCustomListEvent;
        public event OnShowCustomListDelegate OnShowCustomList {
            add { lock(this) { fonCustomListEvent += value; } }
            remove { lock(this) { fonCustomListEvent -= value; } }
        }

        OnShowCustomListDelegate fonCustomGridEvent;
        public event OnShowCustomListDelegate OnShowCustomGrid {
            add { lock(this) { fonCustomGridEvent += value; } }
            remove { lock(this) { fonCustomGridEvent -= value; } }
        }
        /// <summary>
        /// Holds the OnUpdateCurrentInfo subscribers that ProcessSetCurrentInfo calls.
        /// </summary>
        OnUpdateCurrentInfoDelegate fonUpdateCurrentInfo;
        public event OnUpdateCurrentInfoDelegate OnUpdateCurrentInfo {
            add { lock(this) { fonUpdateCurrentInfo += value; } }
            remove { lock(this) { fonUpdateCurrentInfo -= value; } }
        }

        /// <summary>
        /// Checks both the handler list and the descriptor with TestParams, then invokes the list
        /// handlers only when any exist.
        /// </summary>
        private void RaiseOnShowCustomListEvent(CustomizingListViewDescriptor customListDescriptor)
        {
            TestParams.ArgNotNull(fonCustomListEvent);
            TestParams.ArgNotNull(customListDescriptor);

            if (fonCustomListEvent != null) fonCustomListEvent(customListDescriptor);
        }

        /// <summary>
        /// Same checks as the list raiser, but it invokes the grid subscribers.
        /// </summary>
        private void RaiseOnShowCustomGridEvent(CustomizingListViewDescriptor customListDescriptor)
        {
            TestParams.ArgNotNull(fonCustomGridEvent);
            TestParams.ArgNotNull(customListDescriptor);

            if (fonCustomGridEvent != null) fonCustomGridEvent(customListDescriptor);
        }

        /// <summary>
        /// Holds the OnOrderJournalPartRecived subscribers.
        /// </summary>
        OnOrderJournalPartRecivedDelegate fonOnOrderJournalPartRecived;
        public event OnOrderJournalPartRecivedDelegate OnOrderJournalPartRecived
        {
            add { lock (this) { fonOnOrderJournalPartRecived += value; } }
            remove { lock (this) { fonOnOrderJournalPartRecived -= value; } }
        }
        /// <summary>
        /// Passes the order id and journal part from the packet to the subscribers; with none
        /// subscribed the part is dropped.
        /// </summary>
        private void ProcessOrderJournalPartRecived(PacketOrderJournalPartRecived packet)
        {
            if (fonOnOrderJournalPartRecived != null)
                fonOnOrderJournalPartRecived(packet.IdOrder, packet.OrderJournalPart);
        }
        /// <summary>
        /// Builds the same descriptor as ProcessCustomListPacket, with null indicators and the last
        /// flag false. The only difference is that the result goes to OnShowCustomGrid instead of
        /// OnShowCustomList. The tags flag follows the same TagsMode 1 rule as the custom-select
        /// state.
        /// </summary>
        private void ProcessCustomizingGridPacket(PacketCustomizingGridView packet)
        {
            CustomizingListViewDescriptor customGridViewDescriptor =
                new CustomizingListViewDescriptor(packet.ListId, packet.Caption, packet.ListItems, null, packet.DefultItem, packet.LeftButtons, packet.MiddleButton, packet.RightButtons,
                                                      packet.ButtonText, packet.ShowCursor, packet.ShowInState, packet.ShowInSubStates, packet.RefreshQueryInterval,
                                                      packet.IdLeftButtonsTable, packet.LeftButtonsTableHash, packet.IdRightButtonsTable, packet.RightButtonsTableHash,
                                                      packet.IsDinamicLeftButtonsList, packet.IsDinamicMiddleButtonsList,
                                        packet.TagsMode == 1 && !Max.Client.SessionParams.HideAutodistribTime(), false);

            // DoNotCloseOnSelect is not a constructor argument, so it must be copied after
            // construction and before the event is raised.
            customGridViewDescriptor.DoNotCloseOnSelect = packet.DoNotCloseOnSelect;
            RaiseOnShowCustomGridEvent(customGridViewDescriptor);
        }


        /// <summary>
        /// Turns a custom-list packet into a descriptor and raises OnShowCustomList with it.
        /// </summary>
        private void ProcessCustomListPacket(VelsaLix.Java.Packets.PacketCustomList packet)
        {
            CustomizingListViewDescriptor customListViewDescriptor
                = new CustomizingListViewDescriptor(packet.ListId, packet.Caption, packet.ListItems, null, packet.DefultItem, packet.LeftButtons, packet.MiddleButton, packet.RightButtons,
                                                    packet.ButtonText, packet.ShowCursor, packet.ShowInState, packet.ShowInSubStates, packet.RefreshQueryInterval, 
                                                    packet.IdLeftButtonsTable, packet.LeftButtonsTableHash, packet.IdRightButtonsTable, packet.RightButtonsTableHash,
                                                    packet.IsDinamicLeftButtonsList, packet.IsDinamicMiddleButtonsList,
                                        packet.TagsMode == 1 && !Max.Client.SessionParams.HideAutodistribTime(), false);

            // As in the grid case, this flag is set before raising the event so handlers see the
            // packet's value.
            customListViewDescriptor.DoNotCloseOnSelect = packet.DoNotCloseOnSelect;
            RaiseOnShowCustomListEvent(customListViewDescriptor);
        }
        /// <summary>
        /// Forwards the state, the info and the OnlyInSubStates restriction from the packet to the
        /// OnUpdateCurrentInfo handlers.
        /// </summary>
        void ProcessSetCurrentInfo(PacketSetCurrentInfo packet) {
            TestParams.ArgNotNull(fonUpdateCurrentInfo);

            if (fonUpdateCurrentInfo != null) fonUpdateCurrentInfo(packet.State, packet.Info, packet.OnlyInSubStates);
        }
        /// <summary>
        /// Holds the OnMessageFromServer subscribers.
        /// </summary>
        OnMessageFromServerDelegate fonMessageFromServer;
        public event OnMessageFromServerDelegate OnMessageFromServer
        {
            add { lock(this) { fonMessageFromServer += value; } }
            remove { lock(this) { fonMessageFromServer -= value; } }
        }
        /// <summary>
        /// Passes caption, text, confirm code, read code and show interval from the packet to the
        /// message handlers, checked first by TestParams.
        /// </summary>
        private void ProcessMessage(PacketMessage packet)
        {
            TestParams.ArgNotNull(fonMessageFromServer);
            if (fonMessageFromServer != null) fonMessageFromServer(packet.Caption, packet.Message, packet.ConfirmCode, packet.ReadCode, packet.ShowInterval);
        }



        /// <summary>
        /// Holds the subscribers for updates to an open custom-select list.
        /// </summary>
        OnUpdateCustomSelectListDelegate fonUpdateCustomSelectList;
        public event OnUpdateCustomSelectListDelegate OnUpdateCustomSelectList {
            add { lock(this) { fonUpdateCustomSelectList += value; } }
            remove { lock(this) { fonUpdateCustomSelectList -= value; } }
        }
        /// <summary>
        /// Sends the signal type and the changed items to the handlers; the list being updated is
        /// not identified here.
        /// </summary>
        private void ProcessCustomSelectUpdate(PacketCustomSelectUpdate packet)
        {
            if (fonUpdateCustomSelectList != null)
                fonUpdateCustomSelectList(packet.SignalType, packet.UpdateItems);
        }
        /// <summary>
        /// Holds the OnStandartMessagesRecived subscribers.
        /// </summary>
        StandartMessagesRecivedDelegate fonStandartMessagesRecived;
        public event StandartMessagesRecivedDelegate OnStandartMessagesRecived {
            add { lock(this) { fonStandartMessagesRecived += value; } }
            remove { lock(this) { fonStandartMessagesRecived -= value; } }
        }
        /// <summary>
        /// Hands the list of standard messages from the packet to the subscribers.
        /// </summary>
        void ProcessStandartMessagesRecived(PacketStandartMessagesList packet) {
            if (fonStandartMessagesRecived != null) fonStandartMessagesRecived(packet.StandartMessages);
        }
        #endregion
        
         #region Обработка резиденты
        /// <summary>
        /// Announces a file update by name and number of parts; the parts arrive later as separate
        /// packets, and this class does not assemble them.
        /// </summary>
        void ProcessUpdateFileData(PacketToClient_UpdateFileData packet) {
            if (fonUpdateFileDataRecived!= null) fonUpdateFileDataRecived(packet.FileName, packet.FileCountParts);
        }
        /// <summary>
        /// Holds the OnUpdateFileDataRecived subscribers.
        /// </summary>
        UpdateFileDataRecivedDelegate fonUpdateFileDataRecived;
        public event UpdateFileDataRecivedDelegate OnUpdateFileDataRecived {
            add { lock(this) { fonUpdateFileDataRecived += value; } }
            remove { lock(this) { fonUpdateFileDataRecived -= value; } }
        }


        /// <summary>
        /// Forwards one part with its number, the total number of parts and its data, so a
        /// subscriber can put the file together.
        /// </summary>
        void ProcessUpdateFileDataPart(PacketToClient_UpdateFileDataPart packet) {
            if (fonUpdateFileDataPartRecived != null) 
                fonUpdateFileDataPartRecived(packet.PartNo, packet.PartsCount, packet.PartData);
        }
        /// <summary>
        /// Holds the subscribers for file-update parts.
        /// </summary>
        UpdateFileDataPartRecivedDelegate fonUpdateFileDataPartRecived;
        public event UpdateFileDataPartRecivedDelegate OnUpdateFileDataPartRecived {
            add { lock(this) { fonUpdateFileDataPartRecived += value; } }
            remove { lock(this) { fonUpdateFileDataPartRecived -= value; } }
        }
        #region Обработка изменения текущего ордера
        /// <summary>
        /// Holds the subscribers for pricing changes on the current order.
        /// </summary>
        CurrentOrderPricingChangedDelegate fonCurrentOrderPricingChanged;

        public event CurrentOrderPricingChangedDelegate OnCurrentOrderPricingChanged {
            add { lock(this) { fonCurrentOrderPricingChanged += value; } }
            remove { lock(this) { fonCurrentOrderPricingChanged -= value; } }
        }
        /// <summary>
        /// Passes the packet's signal and its new on-order info to the subscribers.
        /// </summary>
        private void RaiseCurrentOrderPricingChanged(PacketOrderPricingChanged packet) {
            if (fonCurrentOrderPricingChanged != null) 
                fonCurrentOrderPricingChanged(packet.Signal, packet.OnOrderInfo);
        }
    
        #endregion

        /// <summary>
        /// Holds the OnNeedUpdate subscribers.
        /// </summary>
        EventHandler fonNeedUpdate;

        public event EventHandler OnNeedUpdate
        {
            add { lock (this) { fonNeedUpdate += value; } }
            remove { lock (this) { fonNeedUpdate -= value; } }
        }
        /// <summary>
        /// Public, so code outside the packet switch can raise OnNeedUpdate too; handlers get this
        /// object as the sender.
        /// </summary>
        public void RaiseNeedUpdateEvent()
        {
            if (fonNeedUpdate != null) fonNeedUpdate(this, EventArgs.Empty);
        }

        #region Обработка доп. состояний в состоянии "На заявке"
        /// <summary>
        /// Holds the OnChangeOnOrderSubState subscribers.
        /// </summary>
        ChangeOnOrderSubStateDelegate fonChangeOnOrderSubState;
        public event ChangeOnOrderSubStateDelegate OnChangeOnOrderSubState {
            add { lock(this) { fonChangeOnOrderSubState += value; } }
            remove { lock(this) { fonChangeOnOrderSubState -= value; } }
        }
        /// <summary>
        /// Forwards the order id and the sub-state the server wants next.
        /// </summary>
        private void RaiseOnChangeOnOrderSubStateEvent(string idOrder, OnOrderSubState nextOnOrderSubState)
        {
            if (fonChangeOnOrderSubState != null) fonChangeOnOrderSubState(idOrder, nextOnOrderSubState);
        }
        #endregion

        #region Update custom list handling
        /// <summary>
        /// Holds the OnCustomListUpdate subscribers.
        /// </summary>
        CustomListUpdateDelegate fonCustomListUpdate;
        public event CustomListUpdateDelegate OnCustomListUpdate {
            add { lock(this) { fonCustomListUpdate += value; } }
            remove { lock(this) { fonCustomListUpdate -= value; } }
        }
        /// <summary>
        /// Passes a list id, its default item and the new items to the subscribers.
        /// </summary>
        private void ProcessCustomListUpdate(short listId, string defultItem, IdStringUniqueCollection listItems) {
            if (fonCustomListUpdate!=null) fonCustomListUpdate(listId, defultItem, listItems);
        }
        #endregion

        /// <summary>
        /// Holds the OnAlertConfirm subscribers.
        /// </summary>
        EventHandler fonAlertConfirm;
        public event EventHandler OnAlertConfirm {
            add { lock(this) { fonAlertConfirm += value; } }
            remove { lock(this) { fonAlertConfirm -= value; } }
        }
        /// <summary>
        /// The alert flag travels as the sender argument, boxed as a bool, so handlers must read
        /// the sender to learn whether alerting is on or off.
        /// </summary>
        private void RaiseAlertConfirm(bool isAlerting) {
             if (fonAlertConfirm!=null) fonAlertConfirm(isAlerting, EventArgs.Empty);
        }

        /// <summary>
        /// Holds the OnSignal subscribers.
        /// </summary>
        RaiseSignalDeleagte fonRaiseSignal;
        public event RaiseSignalDeleagte OnSignal
        {
            add { lock (this) { fonRaiseSignal += value; } }
            remove { lock (this) { fonRaiseSignal -= value; } }
        }

        /// <summary>
        /// Raises OnSignal with the packet's signal; ProcessRecivedPacket calls it before the type
        /// dispatch.
        /// </summary>
        private void RaiseSignalEvent(SignalForTerminal signal)
        {
            if (fonRaiseSignal != null) fonRaiseSignal(signal);
        }


        #endregion
        #region Общая обработка пришедших пакетов
        /// <summary>
        ///  /!| ВНИМАНИЕ. Поскольку данная функция может быть вызвана из бэкграудного коннекта собственная обработка input-values и т.д. будеи дуоплицироваться
        /// </summary>
        /// <param name="packet">пришедший пакет</param>
        public void ProcessRecivedPacket(Packet packet)
        {
            // TestParams checks the packet before any field of it is read.
            TestParams.ArgNotNull(packet);

            // Every taxi packet whose signal is not WinTrip raises OnSignal first, including
            // packets whose type is then ignored by the switch.
            if (packet is VelsaLix.Java.Packets.TaxiPacket && 
                ((VelsaLix.Java.Packets.TaxiPacket)packet).Signal != SignalForTerminal.WinTrip)
                RaiseSignalEvent(((VelsaLix.Java.Packets.TaxiPacket)packet).Signal);

            // Each listed type leaves without any action. Types with no case at all also do
            // nothing, because the switch has no default branch.
            switch ((JavaPacketType)packet.Type)
            {
                case JavaPacketType.cClientOptions:
                case JavaPacketType.cLogon:
                case JavaPacketType.cConfirmConnect:
                case JavaPacketType.cSearchAreaByGps:
                case JavaPacketType.cGetBalance:
                case JavaPacketType.cTaxometerCalculateData:
                case JavaPacketType.cLogonID:
                case JavaPacketType.cOnLine:
                case JavaPacketType.cGetResource:
                case JavaPacketType.cGetTableData:
                case JavaPacketType.cConfirmOperation:
                case JavaPacketType.sInputAddress:
                case JavaPacketType.cAddress:
                case JavaPacketType.cStreetRequestByShortName:
                case JavaPacketType.sStreetsList:
                case JavaPacketType.cRawData:
                case JavaPacketType.cMMS:
                case JavaPacketType.sPhotoInspection:
                case JavaPacketType.cPhotoInspection:
                case JavaPacketType.sPhotoInspectionResult:
                case JavaPacketType.sYourBalance:
                case JavaPacketType.cQueryStandartMessages:
                case JavaPacketType.cMessageFromTerminal:
                case JavaPacketType.Unknown:
                case JavaPacketType.cClientSelectListItem:
                case JavaPacketType.cErrorMsg:
                case JavaPacketType.cOfferMsg:
                case JavaPacketType.cSetOnOrderSubStateError:
                case JavaPacketType.sTaxometerReciveDataConfirm:
                case JavaPacketType.sUpdateFileURL:
                case JavaPacketType.cManualRequestUpdate:
                    return;
                case JavaPacketType.sLogonResultSuccess:
                    // Raises OnConnect with the driver id, session id and server options before
                    // the reply below is sent, so subscribers see the connection first.
                    PacketLogonResultSuccess packetLogonResultSuccess = (PacketLogonResultSuccess)packet;
                    RaiseOnConnect(new CommandFromServerTaxi_ConnectSuccess(packetLogonResultSuccess.IdDriver, packetLogonResultSuccess.IdSession, packetLogonResultSuccess.OptionsFromServer));
                    //Отвечаем подтверждением установки соединения - для инициализации времени пинга
                    VelsaLix.Java.Packets.TaxiPacket taxiPacket = new VelsaLix.Java.Packets.TaxiPacket();
                    // The reply is a bare TaxiPacket whose only field set is its type.
                    taxiPacket.Type = 5;
                    Send(taxiPacket.GetBytes());
                    break;
                case JavaPacketType.sLogonResultDenied:
                    PacketLogonResultDenied packetLogonResultDenied = (PacketLogonResultDenied)packet;
                    // The denied reason is taken from the packet and raised through the same
                    // OnConnect event as a successful logon.
                    RaiseOnConnect(new CommandFromServerTaxi_ConnectDenied(packetLogonResultDenied.GetDeniedReason()));
                    break;
                case JavaPacketType.sPromptConnect:
                    RaisePromptConnect();
                    break;
                case JavaPacketType.sSetState:
                    // These handlers read fields of the packet directly, so a packet whose class
                    // does not match its type reaches them as null.
                    ProcessSetStatePacket(packet as PacketSetState);
                    break;
                case JavaPacketType.sGridView:
                    ProcessCustomizingGridPacket(packet as PacketCustomizingGridView);
                    break;
                case JavaPacketType.sMessage:
                    ProcessMessage(packet as PacketMessage);
                    break;
                case JavaPacketType.sCustomList:
                    ProcessCustomListPacket(packet as VelsaLix.Java.Packets.PacketCustomList);
                    break;
                case JavaPacketType.cClientNotifiedToExit:
                    // Uses the terminal time from the packet as the time of notification.
                    RaiseShowWaitingClient(((TaxiPacket)packet).TerminalTime);
                    break;
                case JavaPacketType.sSetCurrentInfo:
                    ProcessSetCurrentInfo(packet as PacketSetCurrentInfo);
                    break;
                case JavaPacketType.sOrderPricingChanged:
                    RaiseCurrentOrderPricingChanged(packet as VelsaLix.Java.Packets.PacketOrderPricingChanged);
                    break;
                case JavaPacketType.sTimeDelta:
                    // The delta is in milliseconds, so 1500 becomes 1.5 seconds. The same span is
                    // stored in TimeOffset and also passed to SetTimeDeltaForServerForce.
                    TerminalTimeUtils.TimeOffset = TimeSpan.FromMilliseconds(((PacketUpdateTerminalTimeDelta)packet).TimeDelta);
                    TerminalTimeUtils.SetTimeDeltaForServerForce(TimeSpan.FromMilliseconds(((PacketUpdateTerminalTimeDelta)packet).TimeDelta));
                    break;
                case JavaPacketType.sResource:
                    PacketToClient_Resource packetToClient_Resources = (PacketToClient_Resource)packet;
                    // Resources are added to the storage whose hash ExecCommand later sends with
                    // each logon.
                    Max.Resources.ResourceStorage.AddResources(packetToClient_Resources.Resources);
                    break;
                case JavaPacketType.sTableData:
                    PacketToClient_TablesInfo packetToClient_TablesInfo = (PacketToClient_TablesInfo)packet;
                    // Table data goes straight into TablesStorage, and no event is raised for it.
                    Max.Resources.TablesStorage.AddTablesInfo(packetToClient_TablesInfo.TablesData);
                    break;
                case JavaPacketType.sInputValues:
                    PacketInputValues packetInputValues = (PacketInputValues)packet;
                    // Forwards the input request fields one by one, including whether an answer is
                    // needed and the list of value descriptions.
                    RaiseInputValuesRequest(packetInputValues.OperationId, packetInputValues.Caption, packetInputValues.ShowCancelButton, packetInputValues.TextOk,
                        packetInputValues.TextCancel, packetInputValues.NeedAnswer, packetInputValues.InputValueInfos);
                    break;

                #region Обработка резиденты
                case JavaPacketType.sOrderJournalPartRecived:
                    ProcessOrderJournalPartRecived(packet as PacketOrderJournalPartRecived);
                    break;

                case JavaPacketType.sUpdateCustomSelect:
                    ProcessCustomSelectUpdate(packet as PacketCustomSelectUpdate);
                    break;

                case JavaPacketType.sStandartMessagesList:
                    ProcessStandartMessagesRecived(packet as PacketStandartMessagesList);
                    break;
                case JavaPacketType.sUpdateFileData:
                    ProcessUpdateFileData(packet as PacketToClient_UpdateFileData);
                    break;
                case JavaPacketType.sUpdateFileDataPart:
                    ProcessUpdateFileDataPart(packet as PacketToClient_UpdateFileDataPart);
                    break;
                #endregion
                #region Пакеты от RemoteServerTaxi
                case JavaPacketType.sNeedUpdate:
                    RaiseNeedUpdateEvent();
                    break;
                case JavaPacketType.sSetOnOrderSubState:
                    // The packet is cast twice, once for the order id and once for the next
                    // sub-state.
                    RaiseOnChangeOnOrderSubStateEvent(((PacketMoveOnOrderSubState)packet).IdOrder, ((PacketMoveOnOrderSubState)packet).NextOnOrderSubState);
                    break;
                case JavaPacketType.sAlert:
                    // A packet of this type must be PacketFromServer_AlertState, or the cast
                    // throws.
                    RaiseAlertConfirm(((PacketFromServer_AlertState)packet).IsAlerting);
                    break;
                case JavaPacketType.Ping:
                    // The ping is answered at once, before OnPing subscribers run, so a slow
                    // handler does not delay the reply.
                    Send(new PingPacket().GetBytes());
                    RaiseOnPing();
                    break;
                #endregion
            }
        }
        
        /// <summary>
        /// Tells the server that a move to another on-order sub-state failed, sending the error
        /// code, the order id and the sub-state that stays current. It goes through this class's
        /// ExecCommand as a silent send.
        /// </summary>
        public void CantMoveToOnOrderSubState(MoveOnOrderSubStateErrorCode moveOnOrderSubStateErrorCode, string idOrder, OnOrderSubState currentOnOrderSubState)
        {
            ExecCommand(new CommandForServerSocket_SendDataSilent(new PacketMoveOnOrderSubStateError(moveOnOrderSubStateErrorCode, idOrder, currentOnOrderSubState)));
        }

        /// <summary>
        /// Copies all given parts into a new serial packet together with the waiting position, then
        /// sends it as a journal-part command through ExecCommand.
        /// </summary>
        public void SendOrderJournalPart(List<OrderJournalPartInfoSerial> parts, double waitLat, double waitLon)
        {
            var packet = new PacketOrderJournalPartSerial();
            packet.JournalParts.AddRange(parts);
            packet.Lat = waitLat;
            packet.Lon = waitLon;
            ExecCommand(new CommandForServer_SendJournalPartSerial(packet));
        }

        #endregion
        #region Дополнительная обработка входящих пакетов
        /// <summary>
        /// Holds the subscribers of the OnConnect declared here.
        /// </summary>
        ServerEventHandler fonConnect;
#pragma warning disable 67
        /// <summary>
        /// The new keyword hides the base OnConnect, so code holding a reference typed as the base
        /// class subscribes to the base event and does not receive what RaiseOnConnect raises.
        /// </summary>
        new public event ServerEventHandler OnConnect
        {
            add { lock(this) { fonConnect += value; } }
            remove { lock(this) { fonConnect -= value; } }
        }
        /// <summary>
        /// Public, so connect results can also be raised from outside the packet switch; the
        /// command object tells success from denial.
        /// </summary>
        public void RaiseOnConnect(CommandFromServer connectedCommand)
        {
            if (fonConnect != null) fonConnect(connectedCommand);
        }
#pragma warning restore 67

        /// <summary>
        /// Holds the OnShowWaitingClient subscribers.
        /// </summary>
        EventHandlerClientNotifiedToExit fonShowWaitingClientModalForm;
        public event TaxiServerRepresenter.EventHandlerClientNotifiedToExit OnShowWaitingClient {
            add { lock(this) { fonShowWaitingClientModalForm += value; } }
            remove { lock(this) { fonShowWaitingClientModalForm -= value; } }
        }
        /// <summary>
        /// Passes this object and the notification time to the handlers.
        /// </summary>
        public void RaiseShowWaitingClient(DateTime timeOfNotification) {
            if (fonShowWaitingClientModalForm != null)
                fonShowWaitingClientModalForm(this, timeOfNotification);
        }

  
        /// <summary>
        /// Holds the OnInputValuesRequest subscribers.
        /// </summary>
        InputValuesRequestDeleagte fonInputValuesRequest;
        public event InputValuesRequestDeleagte OnInputValuesRequest {
            add { lock(this) { fonInputValuesRequest += value; } }
            remove { lock(this) { fonInputValuesRequest -= value; } }
        }
        protected void RaiseInputValuesRequest(int operationId, string caption, bool showCancelButton, string textOk, string textCancel, 
            bool needAnswer, List<InputValueInfo> inputValuesInfo) {
            // Protected, so a derived class can raise the input request too; with no subscribers
            // the request gets no answer from this class.
            if (fonInputValuesRequest != null) fonInputValuesRequest(operationId, caption, showCancelButton, textOk, textCancel, needAnswer, inputValuesInfo);
        }
        /// <summary>
        /// Holds the OnPromptConnect subscribers.
        /// </summary>
        ServerEventHandler fonPromptConnect;
        public event ServerEventHandler OnPromptConnect {
            add { lock(this) { fonPromptConnect+= value; } }
            remove { lock(this) { fonPromptConnect-= value; } }
        }
        /// <summary>
        /// Handlers receive null in place of a server command.
        /// </summary>
        private void RaisePromptConnect() {
            if (fonPromptConnect != null) fonPromptConnect(null);
        }
        /// <summary>
        /// Данное свойство устанавливается только в случае программного исходящего соединения. Мы не выводим ошибки в случае такого соединения
        /// </summary>
        public bool NeedSilentConnect {get;set;}
        /// <summary>
        /// Holds the OnInitConnectionFail subscribers.
        /// </summary>
        EventHandler fonInitConnectionFail;
        public event EventHandler OnInitConnectionFail {
            add { lock(this) { fonInitConnectionFail += value; } }
            remove { lock(this) { fonInitConnectionFail -= value; } }
        }
        /// <summary>
        /// When NeedSilentConnect is true the failure is swallowed completely and no event is
        /// raised.
        /// </summary>
        protected override void ProcessInitConnectionFail() {
            if (NeedSilentConnect) return;
            if (fonInitConnectionFail != null) fonInitConnectionFail(this, EventArgs.Empty);
        }
        /// <summary>
        /// Sends the confirm code as a silent send through this class's ExecCommand.
        /// </summary>
        public void ConfirmOperation(int confirmCode)
        {
            ExecCommand(new CommandForServerSocket_SendDataSilent(new PacketConfirm(confirmCode)));
        }
        #endregion


        #region Обработка сбоев
        /// <summary>
        /// Holds the OnDisconnectFromServer subscribers of this override; only
        /// NormalDisconnectFromServerFromMainThread raises them.
        /// </summary>
        EventHandler fonOnDisconectFromServer;
        public override event EventHandler OnDisconnectFromServer {
            add { lock(this) { fonOnDisconectFromServer += value; } }
            remove { lock(this) { fonOnDisconectFromServer -= value; } }
        }
        /// <summary>
        /// The base handling runs first, then TerminalHost is told when it is set.
        /// </summary>
        protected override void NormalDisconnectFromServer() {
            base.NormalDisconnectFromServer();
            if (TerminalHost != null) TerminalHost.NormalDisconnectFromServer();
        }
        /// <summary>
        /// Raises the disconnect event with a null sender and empty args.
        /// </summary>
        public void NormalDisconnectFromServerFromMainThread() {
            if (fonOnDisconectFromServer != null) fonOnDisconectFromServer(null, EventArgs.Empty);
        }
        /// <summary>
        /// Runs the base handling of the receive error and then disconnects, in that order.
        /// </summary>
        public void ProcessReciveSocketExceptionFromMainThread(Exception e)
        {
            base.ProcessReciveSocketException(e);
            base.Disconnect();
        }
        /// <summary>
        /// Forwards the receive error to TerminalHost only; without a host it goes nowhere and the
        /// socket stays as it is.
        /// </summary>
        protected override void ProcessReciveSocketException(Exception e)
        {
            if (TerminalHost != null) TerminalHost.ProcessReciveSocketException(e);
        }
        /// <summary>
        /// The send-side match of the receive handler above: base handling first, then a
        /// disconnect.
        /// </summary>
        public void ProcessSendSocketExceptionFromMainThread(Exception e)
        {
            base.ProcessSendSocketException(e);
            base.Disconnect();
        }
        /// <summary>
        /// Forwards the send error to TerminalHost when it is set and does nothing else.
        /// </summary>
        protected override void ProcessSendSocketException(Exception e)
        {
            if (TerminalHost != null) TerminalHost.ProcessSendSocketException(e);
        }

        #endregion

    }
}

/*
 * Keeps one view representer alive for the terminal's current state and routes the client
 * controller's events to it. The constructor subscribes to all controller events. On a state
 * change it disposes the old representer, builds one for the new state, shows its main form and
 * only then records the new state. Info updates, custom lists and grids, and socket errors are
 * forwarded only when a representer exists. A server message with no representer fails its
 * argument check.
 */
using System;
using System.Windows.Forms;

using CommunicationsWM;
using GlobalTypes;
using GlobalTypesWM;
using Max.Communications;
using Max.ViewRepresentersForStates;
using VelsaLix.Terminals;

namespace Max.Client
{
    public class StatesController
    {
        /// <summary>
        /// The controller must not be null; no representer exists until the first state change
        /// arrives.
        /// </summary>
        public StatesController(DriverTerminalClientController clientController)
        {
            TestParams.ArgNotNull(clientController);

            ClientController = clientController;

            ClientController.OnChangeState += new OnChangedStateDelegate(ClientController_OnChangeState);
            ClientController.OnReciveCommandError += new ExceptionEventHandler(ClientController_OnReciveCommandError);
            ClientController.OnSendCommandError += new ExceptionEventHandler(ClientController_OnSendCommandError);
            ClientController.OnShowCustomList += new OnShowCustomListDelegate(ClientController_OnShowCustomList);
            ClientController.OnShowCustomGrid += new OnShowCustomListDelegate(ClientController_OnShowCustomGrid);

            ClientController.OnUpdateCurrentInfo += new OnUpdateCurrentInfoDelegate(ClientController_OnUpdateCurrentInfo);
            ClientController.OnMessageFromServer += new OnMessageFromServerDelegate(ClientController_OnMessageFromServer);

            CurrentRepresenterForTerminalState = null;
        }

        /// <summary>
        /// Only the caption and message are passed on; the confirm code, read code and show
        /// interval are not used here.
        /// </summary>
        void ClientController_OnMessageFromServer(string caption, string message, int confirmCode, int readCode, int showInterval)
        {
            TestParams.ArgNotNull(CurrentRepresenterForTerminalState);

            CurrentRepresenterForTerminalState.ShowMessage(caption, message);
        }

        public RepresenterForTerminalState CurrentRepresenterForTerminalState { get; set; }
        public DriverTerminalClientController ClientController { get; set; }

        public TerminalState CurrentState { get; set; }
        #region обработка событий

        /// <summary>
        /// Updates for a state other than the current one are dropped, except that Unknown is
        /// accepted whatever the current state is.
        /// </summary>
        void ClientController_OnUpdateCurrentInfo(TerminalState state, string info, System.Collections.Generic.List<Byte> subStates)
        {
            if (CurrentRepresenterForTerminalState != null)
                if (CurrentState == state || state == TerminalState.Unknown)
                    CurrentRepresenterForTerminalState.UpdateCurrentInfo(info, subStates);
        }

        void ClientController_OnShowCustomList(CustomizingListViewDescriptor customListDescriptor)
        {
            if (CurrentRepresenterForTerminalState != null)
                CurrentRepresenterForTerminalState.ShowCustomList(customListDescriptor);
        }

        void ClientController_OnShowCustomGrid(CustomizingListViewDescriptor customListDescriptor)
        {
            if (CurrentRepresenterForTerminalState != null)
                CurrentRepresenterForTerminalState.ShowCustomGrid(customListDescriptor);
        }

        /// <summary>
        /// The error is logged first and then passed to the current representer, if there is one.
        /// </summary>
        void ClientController_OnSendCommandError(Exception ex)
        {
            ExceptionUtils.Process("Ошибка при отправке данных в сокет", ex);

            if (CurrentRepresenterForTerminalState != null)
                CurrentRepresenterForTerminalState.SendError(ex);
        }

        void ClientController_OnReciveCommandError(Exception ex)
        {
            ExceptionUtils.Process("Ошибка при чтении данных из сокета", ex);

            if (CurrentRepresenterForTerminalState != null)
                CurrentRepresenterForTerminalState.ReciveError(ex);
        }

        #endregion

        /// <summary>
        /// The old representer is disposed before the new one is built. CurrentState changes only
        /// after ShowMainForm returns.
        /// </summary>
        private void ClientController_OnChangeState(TerminalState oldState, TerminalChangeStateInfo changeStateInfo)
        {
            TestParams.ArgNotNull(changeStateInfo);

            //смена представителя
            if (CurrentRepresenterForTerminalState != null)
                CurrentRepresenterForTerminalState.Dispose();

            CurrentRepresenterForTerminalState = GetRepresenterForState(changeStateInfo);

            CurrentRepresenterForTerminalState.ShowMainForm();

            CurrentState = changeStateInfo.State;
        }

        /// <summary>
        /// Maps each supported state to its representer class. States that carry extra data get the
        /// change info, the others only the controller, and any other state throws
        /// NotSupportedException.
        /// </summary>
        private RepresenterForTerminalState GetRepresenterForState(TerminalChangeStateInfo changeStateInfo)
        {
            switch (changeStateInfo.State)
            {
                case TerminalState.Connected:
                    return new RepresenterForStateСonnected(ClientController);
                case TerminalState.OnOrder:
                    return new RepresenterForStateOnOrder(ClientController, changeStateInfo);
                case TerminalState.CustomSelect:
                    return new RepresenterForStateCustomSelect(ClientController, changeStateInfo);
                case TerminalState.Disconnected:
                    return new RepresenterForStateDisconnected(ClientController);
                case TerminalState.Indicators:
                    return new RepresenterForStateIndicators(ClientController, changeStateInfo);
                case TerminalState.CustomMessage:
                    return new RepresenterForStateCustomMessage(ClientController, changeStateInfo);
                default:
                    throw new NotSupportedException(string.Format("Представитель для данного состояния не поддреживается: {0}", changeStateInfo.State));
            }
        }

    }
}

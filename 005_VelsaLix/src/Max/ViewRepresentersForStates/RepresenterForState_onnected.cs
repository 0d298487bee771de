using System;
using System.Collections.Generic;
using ClientTypesWM;
using static ClientTypesWM.Constants;
using GlobalTypes;
using TaxiGlobalTypes.Terminals;
using TaxiGlobalTypes.DriverTerminals;
using Max.Client;

namespace Max.ViewRepresentersForStates
{
    /// <summary>
    /// Represents the driver terminal's connected state, in which the working-menu view is shown.
    /// It obtains that view from the factory and listens for the view closing. When the view
    /// closes, it disconnects the client and releases the view. The disconnect command is run here
    /// by sending it to the server, dropping the connection and resetting the controller to the
    /// Disconnected state, with each step guarded so that later steps still run. Every other
    /// command falls through to the base representer. Client events are ignored in this state.
    /// </summary>
    class RepresenterForStateСonnected : RepresenterForDriverTerminalState
    {
        public RepresenterForStateСonnected(ClientController clientController)
            : base(clientController)
        {
            // The cast yields null if the factory returns a view that does not implement
            // IConnectedClientView, and the next check rejects that case.
            ConnectedView = DriverTerminalViewsFactory.GetClientView(ViewType.Connected) as IConnectedClientView;

            GlobalTypes.TestParams.ArgNotNull(ConnectedView);
            ConnectedView.OnCloseView += ConnectedView_OnCloseView;
        }

        void ConnectedView_OnCloseView(object sender, EventArgs e)
        {
            // Disconnects before releasing the view, so the connection is dropped even if the user
            // only closed the window.
            DriverTerminalClientController.Disconnect();

            CloseConnectedView();
        }

        /// <summary>
        /// The view's commands come here through ShowView; only Exit is handled here.
        /// </summary>
        protected override void ProcessExecuteCommand(int idOperation, TerminalCommandCodes commandCode)
        {
            if (commandCode != TerminalCommandCodes.CMD_Disconnected)
            {
                base.ProcessExecuteCommand(idOperation, commandCode);
                return;
            }
            try
            {
                // Uses operation id 0, the same id the view raises all its menu commands with.
                DriverTerminalClientController.ExecuteCommand(0, commandCode);
            }
            finally
            {
                if (commandCode == TerminalCommandCodes.CMD_Disconnected)
                {
                    try
                    {
                        // Nested finally blocks make sure the disconnect is attempted even when
                        // sending the command throws. The state is reset to Disconnected even when
                        // disconnecting throws, although the first exception still propagates.
                        DriverTerminalClientController.Disconnect();
                    }
                    finally
                    {
                        DriverTerminalClientController.SetInitialState(VelsaLix.Terminals.TerminalState.Disconnected);
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes before disposing so the disposed view cannot call back into this
        /// representer. Setting the property to null makes repeated calls, from the close event and
        /// from Dispose, do nothing.
        /// </summary>
        void CloseConnectedView()
        {
            if (ConnectedView != null)
            {
                ConnectedView.OnCloseView -= ConnectedView_OnCloseView;
                ConnectedView.DisposeView();

                ConnectedView = null;
            }
        }

        public override void Dispose()
        {
            CloseConnectedView();

            base.Dispose();
        }

        /// <summary>
        /// Left empty on purpose, so controller events produce no reaction while connected.
        /// </summary>
        protected override void ClientController_OnClientEvent(ClientControllerEvent clientControllerEvent)
        {
        }

        public override void ShowMainForm()
        {
            base.ShowView(ConnectedView);
        }

        /// <summary>
        /// Only the caption is updated; the sub-states argument is not used by this view.
        /// </summary>
        public override void UpdateCurrentInfo(string info, List<byte> subStates)
        {
            ConnectedView.GlobalCaption = info;
        }

        IConnectedClientView ConnectedView { get; set; }
    }
}

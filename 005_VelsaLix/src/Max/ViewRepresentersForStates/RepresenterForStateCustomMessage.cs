/*
 * Representer for the custom message state. It obtains a custom message view from the views
 * factory, fills it from the message descriptor in the state change info, and shows it when asked
 * for the main form. When the view closes itself it is closed and dropped, after which Dispose and
 * info updates skip it.
 */
using ClientTypesWM;
using GlobalTypes;
using Max.Communications;

namespace Max.ViewRepresentersForStates
{
    public class RepresenterForStateCustomMessage : RepresenterForDriverTerminalState
    {
        public RepresenterForStateCustomMessage(ClientController clientController, TerminalChangeStateInfo changeStateInfo)
            : base(clientController)
        {
            // Only the custom message subtype of change info is accepted, because the cast below
            // needs it.
            TestParams.ArgTrue(changeStateInfo is TerminalChangeStateInfo_CustomMessage);
            
            CustomizingMessageView = DriverTerminalViewsFactory.GetClientView(ViewType.CustomizingMessage) as ICustomMessageClientView;
            TestParams.ArgNotNull(CustomizingMessageView);

            CustomizingMessageView.OnCloseView += new System.EventHandler(CustomizingMessageView_OnCloseView);

            CustomizingMessageView.SetCustomMessageParams(((TerminalChangeStateInfo_CustomMessage)changeStateInfo).MessageViewDescriptor);
        }



        void CustomizingMessageView_OnCloseView(object sender, System.EventArgs e)
        {
            CloseView(CustomizingMessageView);

            CustomizingMessageView = null;
        }

        public override void ShowMainForm()
        {
            ShowView(CustomizingMessageView);
        }

        public override void Dispose()
        {
            if (CustomizingMessageView != null)
                CustomizingMessageView.DisposeView();            

            base.Dispose();
        }

        /// <summary>
        /// The current info becomes the view's caption; subStates are not used.
        /// </summary>
        public override void UpdateCurrentInfo(string info, System.Collections.Generic.List<byte> subStates)
        {
            if (CustomizingMessageView != null)
                CustomizingMessageView.GlobalCaption = info;
        }

        private ICustomMessageClientView CustomizingMessageView { get; set; }
    }


}

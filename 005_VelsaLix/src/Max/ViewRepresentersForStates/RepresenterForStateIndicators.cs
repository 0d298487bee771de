/*
 * Presents the indicators view for a terminal state. The constructor accepts only indicator-type
 * change info. It gets the view from the factory, hands it the descriptor and listens for the
 * view's close event. When the view closes, it is closed through the base and the reference is
 * cleared. After that, Dispose and UpdateCurrentInfo no longer touch it.
 */
using System;
using System.Collections.Generic;
using ClientTypesWM;
using GlobalTypes;
using Max.Communications;

namespace Max.ViewRepresentersForStates
{
    public class RepresenterForStateIndicators : RepresenterForDriverTerminalState
    {
        public RepresenterForStateIndicators(Max.Client.DriverTerminalClientController clientController, TerminalChangeStateInfo changeStateInfo)
            : base(clientController)
        {
            // The type check comes before the cast two lines below, so wrong change info fails
            // here as an argument error instead of as a cast error.
            TestParams.ArgTrue(changeStateInfo is TerminalChangeStateInfo_Indicators);
            this.IndicatorsView = DriverTerminalViewsFactory.GetClientView(ViewType.Indicators) as IIndicatorsClientView;
            // Fails if the factory returned nothing or a view that does not implement
            // IIndicatorsClientView, since the "as" cast gives null in both cases.
            TestParams.ArgNotNull(this.IndicatorsView);
            this.IndicatorsView.SetIndicatorsParams(((TerminalChangeStateInfo_Indicators)changeStateInfo).IndicatorsViewDescriptor);
            this.IndicatorsView.OnCloseView += new EventHandler(IndicatorsView_OnCloseView);
        }

        void IndicatorsView_OnCloseView(object sender, EventArgs e)
        {
            CloseView(this.IndicatorsView);
            this.IndicatorsView = null;
        }


        private IIndicatorsClientView IndicatorsView { get; set; }

        /// <summary>
        /// DisposeView runs only when the view has not already closed itself through OnCloseView.
        /// </summary>
        public override void Dispose()
        {
            if (this.IndicatorsView != null)
                this.IndicatorsView.DisposeView();
            base.Dispose();
        }

        public override void ShowMainForm()
        {
            ShowView(IndicatorsView);
        }

        /// <summary>
        /// The sub-states argument is ignored, and the info text becomes the view's global caption.
        /// </summary>
        public override void UpdateCurrentInfo(string info, List<byte> subStates)
        {
            if (IndicatorsView != null)
                IndicatorsView.GlobalCaption = info;
        }
    }
}

/*
 * A list view that shows terminal counter indicators described by an IndicatorsViewDescriptor. It
 * fills a non-selectable list with one owner-drawn item per indicator and attaches the
 * descriptor's button labels and commands. It then repaints. Whenever any indicator reports a
 * state change, the view raises the indicator signal toward the terminal.
 */
using System;
using System.Collections.Generic;
using GlobalTypes;
using ClientTypesWM;
using Max.Controls;
using Max.Communications;
using ClientTypesWM.BaseControls;
using static ClientTypesWM.Constants;
using TaxiGlobalTypes.DriverTerminals;
using Max.Resources;

namespace Max.ViewRepresentersForStates.Views
{
    public class ViewIndicators : CustomizingFormList, IIndicatorsClientView, IDriverTerminalClientView
    {
        public ViewIndicators()
            : base(false, -1, string.Empty, null, null, string.Empty)
        {
            List.AllowSelection = false;
        }

        /// <summary>
        /// Existing items are not cleared, so a second call appends another set of indicators.
        /// Items are keyed "0", "1", "2" and so on in descriptor order. A null or empty indicator
        /// list adds no items, but the caption, buttons and commands are still applied.
        /// </summary>
        public void SetIndicatorsParams(IndicatorsViewDescriptor indicatorsViewDescriptor)
        {
            Caption = indicatorsViewDescriptor.Caption;
            
            if (indicatorsViewDescriptor.Indicators != null && indicatorsViewDescriptor.Indicators.Count > 0)
            {
                int i = 0;

                foreach (VelsaLix.Terminals.TerminalCounterItemInfo info in indicatorsViewDescriptor.Indicators)
                {
                    string sI = i.ToString();

                    OwnerDrawListItem_Indicator list_Unit = new OwnerDrawListItem_Indicator(sI, info, List.Items);
                    i++;

                    list_Unit.OnChangeState += new EventHandler(indicator_OnChangeState);

                    List.Items.Add(list_Unit);
                }
            }

            AddButtonTexts(indicatorsViewDescriptor.ButtonText);

            // Left and right button commands are merged into one list before they are registered.
            AddCommands(CombineLeftAndRightCommands(indicatorsViewDescriptor.LeftButtons, indicatorsViewDescriptor.RightButtons));
            
            // Forces a redraw so that new items and buttons appear without waiting for another
            // trigger.
            Canvas.OnInvalidate();
        }

        void indicator_OnChangeState(object sender, EventArgs e)
        {
            RaiseSignal(SignalForTerminal.SET_SIGNAL_INDICATOR);
        }
    }
}

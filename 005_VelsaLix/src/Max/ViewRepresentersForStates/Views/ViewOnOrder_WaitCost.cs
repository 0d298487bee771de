/*
 * Shows a breakdown of what waiting cost on an order as four fixed rows: an indicator with the
 * total cost, total waiting minutes, free minutes and paid minutes, plus a single close command.
 * The properties are write-only. Each setter stores its value and rewrites its own row by index,
 * so the row order built in the constructor must stay in step with indices 0–3 in the setters. The
 * paid-minutes row is built from two values, and either setter redraws it using the stored other
 * one, so they can be set in any order.
 */
using System.Collections.Generic;
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using Max.Controls;

namespace Max.ViewRepresentersForStates.Views
{
    public class ViewOnOrder_WaitCost : CustomizingFormList, IWaitCostClientView
    {
        private int totalWaitCost;
        private int totalWaitMinutes;
        private int freeWaitMinutes;
        /// <summary>
        /// Both paid values are kept in fields because row 3 needs the pair whenever either one
        /// changes.
        /// </summary>
        private int paimentMinutes;
        private int paimentMinuteCost;

        public ViewOnOrder_WaitCost()
        {
            // Row 0 must stay an indicator item and rows 1–3 named-value items. The setters cast
            // with `as`, and a changed type would give null and a NullReferenceException on
            // assignment. The indicator starts at 0 in its inactive state.
            this.List.Items.Add(new OwnerDrawListItem_Indicator("0", new VelsaLix.Terminals.TerminalCounterItemInfo("Всего за ожидание (руб)", 0, string.Empty,
                VelsaLix.Terminals.IndicatorInitialStateType.Inactiv) { Type = VelsaLix.Terminals.TerminalCounterItemInfoType.Indicator }, this.List.Items));
            this.List.Items.Add(new OwnerDrawListItem_NamedValue("1", "Всего минут ожидания", string.Empty));
            this.List.Items.Add(new OwnerDrawListItem_NamedValue("2", "Из них бесплатно", string.Empty));
            this.List.Items.Add(new OwnerDrawListItem_NamedValue("3", "Из них платно", string.Empty));
            // The only command is cancel, and its button is labelled as the close action.
            AddButtonTexts(new Dictionary<TaxiGlobalTypes.Terminals.TerminalCommandCodes, string> { { TaxiGlobalTypes.Terminals.TerminalCommandCodes.CMD_CANCEL, "Закрыть" } });
            AddCommands(CombineLeftAndRightCommands(new List<TaxiGlobalTypes.Terminals.TerminalCommandCodes> { TaxiGlobalTypes.Terminals.TerminalCommandCodes.CMD_CANCEL }, null));
        }

        #region IWaitCostClientView Members
        /// <summary>
        /// Всего за ожидание
        /// </summary>
        public int TotalWaitCost
        {
            set
            {
                // The indicator takes the number itself, while the other rows get text.
                this.totalWaitCost = value;
                (this.List.Items[0] as OwnerDrawListItem_Indicator).Value = this.totalWaitCost;
            }
        }
        /// <summary>
        /// Всего минут ждём
        /// </summary>
        public int TotalWaitMinutes
        {
            set
            {
                this.totalWaitMinutes = value;
                ((this.List.Items[1]) as OwnerDrawListItem_NamedValue).Text = this.totalWaitMinutes.ToString();
            }
        }
        /// <summary>
        /// Из них бесплатно минут
        /// </summary>
        public int FreeWaitMinutes
        {
            set
            {
                this.freeWaitMinutes = value;
                (this.List.Items[2] as OwnerDrawListItem_NamedValue).Text = value.ToString();
            }
        }
        /// <summary>
        /// Из них платно минут
        /// </summary>
        public int PaimentMinutes
        {
            set
            {
                this.paimentMinutes = value;
                (this.List.Items[3] as OwnerDrawListItem_NamedValue).Text = string.Format("{0} ({0}мин * {1}руб)", value, this.paimentMinuteCost);
            }
        }

        public int PaimentMinuteCost
        {
            set
            {
                // Redraws row 3 with the previously stored minute count, which is 0 if
                // PaimentMinutes was never set.
                this.paimentMinuteCost = value;
                (this.List.Items[3] as OwnerDrawListItem_NamedValue).Text = string.Format("{0} ({0}мин * {1}руб)", this.paimentMinutes, value);
            }
        }
        #endregion
    }
}

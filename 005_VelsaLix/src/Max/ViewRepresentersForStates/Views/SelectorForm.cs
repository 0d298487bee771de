/*
 * Shows a modal list of checkable items for an InputValueInfoSelector and turns the checked items
 * into one key string. ShowDlg builds the form and waits for the menu bar to close it with OK or
 * Cancel. On OK it copies GetSelectedItemKeysAsString into the selector's DefaultValue. While the
 * dialog is open, check_OnChanged enforces single selection when the selector does not allow
 * multi-select.
 */
using System;
using System.Windows.Forms;
using ClientTypesWM.BaseControls;
using Max.Controls;
using VelsaLix.Terminals;

namespace Max.ViewRepresentersForStates.Views
{
    public partial class SelectorForm : CustomizingFormList
    {
        /// <summary>
        /// Set while check_OnChanged adjusts items. Any change events raised by its own IsChecked
        /// assignments then return at once instead of recursing.
        /// </summary>
        private bool isChangingCheckItems = false;

        /// <summary>
        /// AllowMultiSelect on this selector decides whether check_OnChanged enforces one checked
        /// item, and ShowDlg writes the result into its DefaultValue.
        /// </summary>
        InputValueInfoSelector Selector { get; set; }

        private void check_OnChanged(object sender, EventArgs e)
        {
            if (this.isChangingCheckItems) return;

            try
            {
                this.isChangingCheckItems = true;

                try
                {
                    // With multi-select allowed, the handler changes nothing. In single-select
                    // mode, checking an item clears every other checked item whose Id differs,
                    // ignoring case. Unchecking an item sets it back to checked, so one item stays
                    // checked once any is.
                    if (!this.Selector.AllowMultiSelect)
                    {

                        if ((sender as OwnerDrawListItem_CheckedValue).IsChecked)
                        {
                            foreach (OwnerDrawListItem item in this.List.Items)
                            {
                                if (item.Id.Equals((sender as OwnerDrawListItem_CheckedValue).Id, StringComparison.OrdinalIgnoreCase) == false)
                                {
                                    if (item is OwnerDrawListItem_CheckedValue && (item as OwnerDrawListItem_CheckedValue).IsChecked)
                                        (item as OwnerDrawListItem_CheckedValue).IsChecked = false;
                                }
                            }
                        }
                        else
                            (sender as OwnerDrawListItem_CheckedValue).IsChecked = true;
                    }
                }
                catch (Exception exc)
                {
                    ClientTypesWM.ClientExceptionUtils.Process("Ошибка в селекторе", exc);
                }
            }
            finally
            {
                // Reset in finally so the guard is cleared even after an exception; a guard left
                // set would silence every later change.
                this.isChangingCheckItems = false;
            }
        }

        public object GetSelectedItemKeysAsString()
        {
            var result = string.Empty;
            // Walks items in list order and skips any that are not checkable. With A checked, B
            // unchecked and C checked the result is "A;C"; with none checked it is an empty
            // string.
            foreach (OwnerDrawListItem item in this.List.Items)
            {
                if ((item as OwnerDrawListItem_CheckedValue) != null)
                {
                    if ((item as OwnerDrawListItem_CheckedValue).IsChecked)
                    {
                        if (string.IsNullOrEmpty(result))
                            result = item.Id;
                        else
                            result += string.Format(";{0}", item.Id);
                    }
                }
            }

            return result;
        }

        public static bool ShowDlg(Form owner, ref InputValueInfoSelector selector)
        {
            var frm = new SelectorForm(selector);
            frm.Owner = owner;

            if (frm.ShowDialog() == DialogResult.OK)
            {
                selector.DefaultValue = (string)frm.GetSelectedItemKeysAsString();
                return true;
            }

            return false;
        }

        protected override void menuBar_MenuBarItemSelected(MenuBarItem barItem)
        {
            
            // The first menu bar item confirms and any other item cancels; ShowDlg tests the
            // DialogResult set here.
            if (barItem == this.MenuBar.Items[0])
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
            }

            this.CloseInternal();
        }
    }
}

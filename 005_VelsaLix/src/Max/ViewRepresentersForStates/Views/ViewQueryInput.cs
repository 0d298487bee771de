/*
 * Modal numeric entry dialog. The constructor labels the two menu items OK and Cancel and limits
 * the on-screen keyboard to digits. GetInputValue shows the dialog prefilled with the caller's
 * value and, on OK, parses the edited text back into it. The menu handler maps the first item to
 * OK and every other item to Cancel before closing, and that result decides whether parsing
 * happens.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using ClientTypesWM.Forms;
using static ClientTypesWM.Constants;
using Max.Controls;
using System.Globalization;

namespace Max.ViewRepresentersForStates.Views
{
    public class ViewQueryInput : TerminalTextEditForm, IQueryInputView
    {
        public ViewQueryInput()
        {
            this.MenuBar.Items[0].Text = Localizer.Instance.Translate(Strings.OK);
            this.MenuBar.Items[1].Text = Localizer.Instance.Translate(Strings.Cancel);

            // Numbers is both the current set and the only one available, so the keyboard cannot
            // switch to letters. UpdateButtonLetters must run after both are set.
            this.currentLettersSet = AvalibleLetters.Numbers;

            this.avalibleKeyboards = new List<AvalibleLetters>() { AvalibleLetters.Numbers };
            this.UpdateButtonLetters();
        }

        protected override void menuBar_MenuBarItemSelected(MenuBarItem barItem)
        {
            // This compares by reference, so only the exact first menu item counts as OK.
            if (barItem == this.MenuBar.Items[0])
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            else
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;

            this.CloseInternal();
        }

        #region IQueryInputView Members

        public string Prompt
        {
            set
            {
                this.Caption = value;
            }
        }

        public bool GetInputValue(ref double inputValue)
        {
            // The owner is set before ShowDialog so the modal dialog belongs to the host form.
            this.Owner = this.HostForm;
            // The prefill uses the current culture's default number format.
            this.EditingText = inputValue.ToString();
            if (this.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Empty input counts as no answer: the method returns false and inputValue
                    // keeps its old value.
                    if (string.IsNullOrEmpty(this.EditingText))
                    {
                        this.Close();
                        return false;
                    }

                    // при вводе чисел с дробной частью иногда разделитель не тот в качестве десятичного разделителя
                    string inputStr = this.EditingText.
                        Replace(',', NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0]).
                        Replace('.', NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0]);

                    // Both ',' and '.' are first replaced with the current culture's decimal
                    // separator. For example, under a culture using ',', "12.5" becomes "12,5" and
                    // parses as 12.5.
                    inputValue = double.Parse(inputStr);
                    this.Close();
                    return true;
                }
                catch(Exception x)
                {
                    // On a parse failure the error is passed to the shared handler, the method
                    // returns false and inputValue is left unchanged.
                    ClientExceptionUtils.Process("Введённое значение не является числом", x);
                    return false;
                }
            }
            else
            {
                // Cancel, or any non-OK result, closes without touching inputValue.
                this.Close();
                return false;
            }
        }
        #endregion
    }
}

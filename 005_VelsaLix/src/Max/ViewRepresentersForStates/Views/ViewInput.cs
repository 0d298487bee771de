/*
 * Shows a list of InputValueInfo entries as editable rows, and the user confirms or cancels from
 * the menu bar. The InputValueInfos setter rebuilds the rows and gives each row the entry's list
 * index as its Id; later handlers parse that Id to find the entry again. Selecting a row opens a
 * selector or a text editor, and progress and checkbox rows write their values back through change
 * events. GetInputValueInfosForSend returns the entries without the Group and Delimiter rows,
 * which are only for display. TextOk, TextCancel and ShowCancelButton use the menu bar positions
 * in OkButtonIndex and CancelButtonIndex, so set those first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using static ClientTypesWM.Constants;
using ClientTypesWM.Forms;
using GlobalTypesWM;
using Max.Controls;
using VelsaLix.Terminals;

namespace Max.ViewRepresentersForStates.Views
{
    public class ViewInput : CustomizingFormList, IInputView
    {
        /// <summary>
        /// Positions in MenuBar.Items, used by TextOk, TextCancel and ShowCancelButton.
        /// </summary>
        int okButtonIndex = 0;
        int cancelButtonIndex = 1;
        /// <summary>
        /// Stays -1 until a caller assigns an operation; this class only stores it.
        /// </summary>
        int operationId = -1;
        bool needAnswer;
        List<InputValueInfo> inputValueInfos;

        // Rows are selectable, so a tap on a value raises OnSelect and opens its editor.
        public ViewInput()
            : base(true, -1, string.Empty, null, null, string.Empty)
        {
        }


        #region Обработка выбора элемента для редактирования значения
        protected override void menuBar_MenuBarItemSelected(MenuBarItem barItem)
        {
            // Only the first menu bar item counts as OK, whatever OkButtonIndex says. Any other
            // item cancels, and the view asks to close in both cases.
            if (barItem == MenuBar.Items[0])
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
            WantCloseView();
        }



        protected override void ProcessSelectedListItem(OwnerDrawListItem selectedItem)
        {
            // Every selected row, including group and delimiter rows, goes to the editor by its
            // Id.
            EditListItem(selectedItem.Id);
        }



        void EditListItem(string idItem)
        {
            try
            {
                // The Id is the decimal list index set in the InputValueInfos setter, so "2"
                // selects the third entry.
                InputValueInfo inputValueInfo = InputValueInfos[int.Parse(idItem)];
                if (inputValueInfo is InputValueInfoSelector)
                {
                    InputValueInfoSelector selector = (InputValueInfoSelector)inputValueInfo;
                    // The row text is refreshed only when the selector dialog returns true;
                    // cancelling leaves it unchanged.
                    if (SelectorForm.ShowDlg(this, ref selector))
                    {
                        foreach (OwnerDrawListItem item in List.Items)
                        {
                            // Row Ids are distinct indexes, so the first match is the edited row
                            // and the loop stops there.
                            if (!string.IsNullOrEmpty(item.Id) && item.Id.Equals(idItem, StringComparison.CurrentCultureIgnoreCase))
                            {
                                item.Text = selector.GetSelectedItemsAsString();
                                item.ResetMetrics();
                                break;
                            }
                        }
                    }
                }
                else
                {
                    string value = inputValueInfo.DefaultValue.ToString();
                    // Digits are always allowed, and String and DecimalAsString entries also
                    // accept upper and lower case English letters. A Number entry, for example,
                    // gets digits only.
                    AvalibleLetters letters = AvalibleLetters.Numeric | ((inputValueInfo.InputValueType == InputValueType.String || inputValueInfo.InputValueType == InputValueType.DecimalAsString) ? AvalibleLetters.EnglishBig : AvalibleLetters.NONE) | ((inputValueInfo.InputValueType == InputValueType.String || inputValueInfo.InputValueType == InputValueType.DecimalAsString) ? AvalibleLetters.EnglishSmall : AvalibleLetters.NONE);
                    // The length limit is MaxSize for String and DecimalAsString entries and 0 for
                    // every other type.
                    if (TextEditForm.ShowDlg(this, letters, AvalibleLetters.Numeric, ref value, false, inputValueInfo.InputValueType == InputValueType.String ? ((InputValueInfoString)inputValueInfo).MaxSize : inputValueInfo.InputValueType == InputValueType.DecimalAsString ? ((InputValueInfoDecimalAsString)inputValueInfo).MaxSize : 0))
                    {
                        // The edited text is stored as a string whatever the entry's type.
                        inputValueInfo.DefaultValue = value;
                        foreach (OwnerDrawListItem item in List.Items)
                        {
                            if (!string.IsNullOrEmpty(item.Id) && item.Id.Equals(idItem, StringComparison.CurrentCultureIgnoreCase))
                            {
                                item.Text = value;
                                item.ResetMetrics();
                                break;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Parse, cast and dialog failures are reported here and do not leave the selection
                // handler.
                ExceptionUtils.Process("Ошибка при показе редактора", ex);
            }
        }
        #endregion Обработка выбора элемента для редактирования значения

        #region Свойства формы
        public int OkButtonIndex
        {
            get { return okButtonIndex; }
            set
            {
                if (okButtonIndex != value)
                {
                    okButtonIndex = value;
                }
            }
        }



        public int CancelButtonIndex
        {
            get { return cancelButtonIndex; }
            set
            {
                if (cancelButtonIndex != value)
                {
                    cancelButtonIndex = value;
                }
            }
        }



        public bool ShowCancelButton
        {
            set
            {
                // Repaints the menu bar only when visibility actually changes.
                if (MenuBar.Items[CancelButtonIndex].Visible != value)
                {
                    MenuBar.Items[CancelButtonIndex].Visible = value;
                    MenuBar.OnInvalidate();
                }
            }
        }



        public int OperationId
        {
            get { return operationId; }
            set
            {
                if (operationId != value)
                {
                    operationId = value;
                }
            }
        }



        public string TextOk
        {
            get { return MenuBar.Items[OkButtonIndex].Text; }
            set
            {
                // Repaints only when the caption changes.
                if (MenuBar.Items[OkButtonIndex].Text != value)
                {
                    MenuBar.Items[OkButtonIndex].Text = value;
                    MenuBar.OnInvalidate();
                }
            }
        }



        public string TextCancel
        {
            get { return MenuBar.Items[CancelButtonIndex].Text; }
            set
            {
                if (MenuBar.Items[CancelButtonIndex].Text != value)
                {
                    MenuBar.Items[CancelButtonIndex].Text = value;
                    MenuBar.OnInvalidate();
                }
            }
        }



        public bool NeedAnswer
        {
            get { return needAnswer; }
            set
            {
                if (needAnswer != value)
                {
                    needAnswer = value;
                }
            }
        }



        public List<InputValueInfo> GetInputValueInfosForSend()
        {
            List<InputValueInfo> infos = new List<InputValueInfo>();
            // Copies into a new list so that removals leave InputValueInfos untouched, though the
            // entry objects are shared.
            infos.AddRange(InputValueInfos.ToArray());
            // Walks backwards so that RemoveAt does not shift the indexes still to be checked.
            for (int i = infos.Count - 1; i >= 0; i--)
            {
                if (infos[i].InputValueType == InputValueType.Delimiter || infos[i].InputValueType == InputValueType.Group)
                {
                    infos.RemoveAt(i);
                }
            }
            return infos;
        }
        #endregion Свойства формы



        public List<InputValueInfo> InputValueInfos
        {
            get { return inputValueInfos; }
            set
            {
                // Assigning the same list again does not rebuild the rows. Changes to the list's
                // contents show only after a different list, or null, is assigned.
                if (inputValueInfos != value)
                {
                    inputValueInfos = value;

                    // Rows are cleared even when the new value is null, which leaves an empty
                    // list.
                    List.Items.Clear();
                    if (inputValueInfos != null)
                    {
                        for (int i = 0; i < inputValueInfos.Count; i++)
                        {
                            if (inputValueInfos[i].InputValueType == InputValueType.Selector)
                            {
                                InputValueInfoSelector isv = (InputValueInfoSelector)inputValueInfos[i];
                                // Selector rows show the current selection as text.
                                List.Items.Add(new OwnerDrawListItem_NamedValue(i.ToString(), isv.ValueCaption, isv.GetSelectedItemsAsString()));
                            }
                            else if (inputValueInfos[i].InputValueType == InputValueType.NumberRange)
                            {
                                InputValueInfoNumberRange inr = (InputValueInfoNumberRange)inputValueInfos[i];
                                OwnerDrawListItem_ProgressValue pv = new OwnerDrawListItem_ProgressValue(i.ToString(), inr.ValueCaption, inr.MinValue, inr.MaxValue);
                                // DefaultValue must hold a boxed int here, or the unboxing cast
                                // throws.
                                pv.Value = (int)inr.DefaultValue;
                                pv.Text = string.Format("{0}: {1}", inr.ValueCaption, (int)inr.DefaultValue);
                                pv.OnChanged += new EventHandler(pv_OnChanged);
                                List.Items.Add(pv);
                            }
                            else if (inputValueInfos[i].InputValueType == InputValueType.Group)
                            {
                                // Group rows are headers with a caption only, on a grey
                                // background.
                                List.Items.Add(new OwnerDrawListItem_NamedValue(i.ToString(), inputValueInfos[i].ValueCaption, string.Empty) { Background = Color.FromArgb(190, 190, 190) });
                            }
                            else if (inputValueInfos[i].InputValueType == InputValueType.Delimiter)
                            {
                                // Delimiter rows are a blank grey strip drawn with a font a
                                // quarter of the default list size.
                                List.Items.Add(new OwnerDrawListItem_NamedValue(i.ToString(), " ", string.Empty) { Font = new Font(FontFamily.GenericSansSerif, ClientTypesWM.Constants.Sizes.DefaultListFontSize / 4, FontStyle.Regular), Background = Color.FromArgb(190, 190, 190) });
                            }
                            else if (inputValueInfos[i].InputValueType == InputValueType.Boolean)
                            {
                                // Boolean entries need a bool DefaultValue for this cast.
                                OwnerDrawListItem_CheckedValue cv = new OwnerDrawListItem_CheckedValue(i.ToString(), inputValueInfos[i].ValueCaption, (bool)inputValueInfos[i].DefaultValue);
                                cv.OnChanged += new EventHandler(chi_OnChanged);
                                List.Items.Add(cv);
                            }
                            else
                            {
                                // All remaining types show their DefaultValue text, which requires
                                // a non-null DefaultValue.
                                List.Items.Add(new OwnerDrawListItem_NamedValue(i.ToString(), inputValueInfos[i].ValueCaption, inputValueInfos[i].DefaultValue.ToString()));
                            }
                        }
                        List.Top = 0;
                    }
                }
            }
        }



        void pv_OnChanged(object sender, EventArgs e)
        {
            if (sender != null && sender is OwnerDrawListItem_ProgressValue)
            {
                OwnerDrawListItem_ProgressValue pv = (OwnerDrawListItem_ProgressValue)sender;
                // The row Id gives the entry index, as in EditListItem.
                InputValueInfo inputValueInfo = InputValueInfos[int.Parse(pv.Id)];
                pv.Text = string.Format("{0}: {1}", inputValueInfo.ValueCaption, pv.Value);
                // Stores an int in DefaultValue so that the (int) cast still works when the rows
                // are rebuilt.
                inputValueInfo.DefaultValue = pv.Value;
            }
        }



        void chi_OnChanged(object sender, EventArgs e)
        {
            if (sender != null && sender is OwnerDrawListItem_CheckedValue)
            {
                OwnerDrawListItem_CheckedValue cv = (OwnerDrawListItem_CheckedValue)sender;
                // Stores the checkbox state as a bool, matching the cast used when the rows are
                // built.
                InputValueInfos[int.Parse(cv.Id)].DefaultValue = cv.IsChecked;
            }
        }
    }
}

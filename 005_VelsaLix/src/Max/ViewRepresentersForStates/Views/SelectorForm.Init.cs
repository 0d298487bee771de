/*
 * Builds the selector's check list. It sets the caption and the two soft-key labels, then adds one
 * check item per selector value and routes every item's change to check_OnChanged.
 */
using System.Collections.Generic;
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using static ClientTypesWM.Constants;
using GlobalTypes;
using VelsaLix.Terminals;

namespace Max.ViewRepresentersForStates.Views
{
    public partial class SelectorForm
    {
        /// <summary>
        /// One check item per selector value; the keys in DefaultValue, separated by ';', start
        /// checked.
        /// </summary>
        public SelectorForm(InputValueInfoSelector selector)
        {
            this.Selector = selector;
            this.Caption = selector.ValueCaption;
            this.MenuBar.Items[0].Text = Localizer.Instance.Translate(Strings.OK);
            this.MenuBar.Items[1].Text = Localizer.Instance.Translate(Strings.Cancel);

            // DefaultValue is cast to string and split on ';'. For example, "2;5" gives the keys
            // "2" and "5". A default without ';' is one key, and an empty default gives one empty
            // key, so only a value whose key is empty starts checked.
            List<string> selectedKeys = new List<string>(((string)selector.DefaultValue).Split(';'));
            foreach (IdString value in selector.ListValues)
            {
                // A value starts checked only when its key exactly equals one of the split keys; a
                // default of "2 ;5" does not check the value keyed "2".
                OwnerDrawListItem_CheckedValue item = new OwnerDrawListItem_CheckedValue(value.KeyValue, value.StringValue, selectedKeys.Contains(value.KeyValue));
                item.OnChanged += check_OnChanged;
                this.List.Items.Add(item);
            }
        }
    }
}

/*
 * Modal list picker: Select fills the list from id/text pairs, shows the form and returns the id
 * of the chosen item. The driver chooses either by tapping an item, which closes the form at once,
 * or by giving the select command on a highlighted item. In both cases the id is stored in
 * SelectedItem and the result is set to OK before closing. Ids are matched case-insensitively in
 * the current culture.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Max.Client;
using GlobalTypes;
using ClientTypesWM.BaseControls;
using Max.Controls;
using ClientTypesWM;

namespace Max.ViewRepresentersForStates.Views
{
	public class ViewSelector : CustomizingForm, ISelector
	{
		public ViewSelector()
		{
			// Select goes on the left and close on the right.
			AddCommands(CombineLeftAndRightCommands(new List<TaxiGlobalTypes.Terminals.TerminalCommandCodes> { TaxiGlobalTypes.Terminals.TerminalCommandCodes.SPECIAL_COMMAND_SELECT },
				new List<TaxiGlobalTypes.Terminals.TerminalCommandCodes> { TaxiGlobalTypes.Terminals.TerminalCommandCodes.SPECIAL_COMMAND_CLOSE }));
			((OwnerDrawList)ContainerElement).OnSelect += ViewSelector_OnSelect;
		}

		protected override void ProcessMenuCommand(int idOperation, CommandItem command)
		{
			// A command whose IdAsInt is 7 sets Cancel without reading the selection, so Select
			// returns false.
			if (command.IdAsInt == 7)
			{
				DialogResult = System.Windows.Forms.DialogResult.Cancel;
				CloseInternal();
				return;
			}

			// With nothing highlighted, any other command does nothing and the form stays open.
			if (((OwnerDrawList)ContainerElement).SelectedItem != null)
			{
				for (int i = 0; i < ((OwnerDrawList)ContainerElement).Items.Count; i++)
				{
					if (((OwnerDrawList)ContainerElement).Items[i].Id.Equals(((OwnerDrawList)ContainerElement).SelectedItem.Id, StringComparison.CurrentCultureIgnoreCase))
					{
						SelectedItem = ((OwnerDrawList)ContainerElement).Items[i].Id;
						DialogResult = System.Windows.Forms.DialogResult.OK;
						CloseInternal();
					}
				}
				DialogResult = System.Windows.Forms.DialogResult.OK;
				CloseInternal();
			}
		}

		private void ViewSelector_OnSelect(OwnerDrawListItem selectedItem, ClientTypesWM.BaseControls.DrawItemState prevState)
		{
			if (selectedItem != null)
			{
				for (int i = 0; i < ((OwnerDrawList)ContainerElement).Items.Count; i++)
				{
					if (((OwnerDrawList)ContainerElement).Items[i].Id.Equals(selectedItem.Id, StringComparison.CurrentCultureIgnoreCase))
					{
						SelectedItem = ((OwnerDrawList)ContainerElement).Items[i].Id;
						DialogResult = System.Windows.Forms.DialogResult.OK;
						CloseInternal();
					}
				}
			}
		}

		private string SelectedItem
		{
			get;
			set;
		}

		#region ISelector Members

		/// <summary>
		/// Setter only. A null list adds nothing but still repaints the list, and new items are
		/// appended rather than replacing the old ones.
		/// </summary>
		public List<IdString> Elements
		{
			set
			{
				if (value != null)
				{
					foreach (IdString element in value)
					{
						((OwnerDrawList)ContainerElement).Items.Add(new OwnerDrawListItem(element.KeyValue, element.StringValue));
					}
				}

				ContainerElement.OnInvalidate();
			}
		}

		/// <summary>
		/// Unlike the Elements setter, elements must not be null. Items are appended to any already
		/// in the list. On any result other than OK, idElement stays the empty string.
		/// </summary>
		public bool Select(Form host, string caption, List<IdString> elements, out string idElement)
		{
			idElement = String.Empty;
			this.Caption = caption;
			this.Owner = host;
			foreach (IdString element in elements)
			{
				((OwnerDrawList)ContainerElement).Items.Add(new OwnerDrawListItem(element.KeyValue, element.StringValue));
			}

			DialogResult res = ShowDialog();
			if (res == DialogResult.OK)
			{
				idElement = SelectedItem;
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion
	}
}

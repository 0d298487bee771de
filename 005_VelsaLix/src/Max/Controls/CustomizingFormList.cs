/*
 * Customizing form shown over a MaximizeList: the constructor makes this form the list's owner,
 * preselects the item whose id matches defaultItem ignoring case, sets whether the selection
 * cursor shows, and forwards each list selection to ProcessSelectedListItem for subclasses to
 * handle.
 */
using System;
using System.Drawing;
using ClientTypesWM.BaseControls.List;
using Max.Controls;
using ClientTypesWM.BaseControls;

namespace Max.Controls
{
	public class CustomizingFormList : CustomizingForm
	{
		public CustomizingFormList(
				bool showCursor, short idList, string caption, System.Collections.Generic.List<CommandItem> commands, System.Collections.Generic.Dictionary<TaxiGlobalTypes.Terminals.TerminalCommandCodes, string> buttonTexts, string defaultItem)
				: base(caption, commands, buttonTexts,
							new MaximizeList(-1 * Program.clientPointConverter.PointToScreen(new Point(0, 0)).Y))
		{
			((MaximizeList)ContainerElement).Owner = this;
			// Only the first match is selected; an empty defaultItem leaves the selection as
			// built.
			if (!string.IsNullOrEmpty(defaultItem))
			{
				foreach (OwnerDrawListItem item in List.Items)
				{
					if (item.Id.Equals(defaultItem, StringComparison.CurrentCultureIgnoreCase))
					{
						item.ItemState = DrawItemState.Selected;
						break;
					}
				}
			}
			List.AllowSelection = showCursor;
			List.OnSelect += new ItemSelectEventHandler(List_OnSelect);
			this.idList = idList;
		}

		public CustomizingFormList()
			: this(false, -1, string.Empty, null, null, string.Empty)
		{
		}

		private short idList = -1;
		
		public short IdList
		{
			get
			{
				return idList;
			}
			set
			{
				if (idList != value)
				{
					idList = value;
				}

			}

		}

		protected virtual void List_OnSelect(OwnerDrawListItem selectedItem, DrawItemState prevState)
		{
			ProcessSelectedListItem(selectedItem);
		}

		/// <summary>
		/// Empty hook; a selection does nothing unless a subclass overrides this.
		/// </summary>
		protected virtual void ProcessSelectedListItem(OwnerDrawListItem selectedItem)
		{
		}

		/// <summary>
		/// Casts ContainerElement on each read, so the container has to stay a MaximizeList.
		/// </summary>
		public OwnerDrawList List
		{
			get
			{
				return ((MaximizeList)ContainerElement).List;
			}
		}
	}
}

/*
 * Shows a customizable list as a grid of buttons on a terminal form and binds up to three menu-bar
 * slots (left, middle, right) to terminal command codes. SetCustomListParams sets it up from a
 * descriptor. In that setup, AddCommands fills the slots and may request button tables, and
 * FillListContent adds items directly or asks for table data through the OnGetTable and
 * OnGetTableRow events, raising OnWaiting when the data is not yet available. Data that arrives
 * later comes back through RecivedTable and RecivedTableRow, which build list items using per-row
 * details that FillListContent recorded in the rowIdTo maps. Item clicks and menu-bar selections
 * go through ProcessMenuCommand. Select commands report the chosen item ids through
 * OnListItemSelected and then close the view unless the descriptor sets DoNotCloseOnSelect.
 * UpdateContent and UpdateCustomSelect change the list after it is shown.
 */
using System;
using System.Collections.Generic;
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using ClientTypesWM.Forms;
using Max.Communications;
using Max.Resources;
using TaxiGlobalTypes.DriverTerminals;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;
using Max.Controls;
using GlobalTypesWM;
using GlobalTypes;

namespace Max.ViewRepresentersForStates.Views
{
	public class ViewGrid : CustomizingForm, ICustomizingGridView, ITableStorageUser, ITableInfoListener
	{
		/// <summary>
		/// Item from the previous click, used by Buttons_MenuItemClick to detect a second click on
		/// the same item when UseDoubleSelect is on.
		/// </summary>
		private ButtonsListItem lastSelectedMenuItem;
		/// <summary>
		/// Starts at -1, but the constructor sets it to 0, and SetCustomListParams later replaces
		/// it with the descriptor's ListId, which is passed back through OnListItemSelected.
		/// </summary>
		private short idList = -1;
		private List<ButtonsListItem> leftExtraCommands = new List<ButtonsListItem>();
		private List<ButtonsListItem> rightExtraCommands = new List<ButtonsListItem>();
		/// <summary>
		/// Start of the current tag-refresh interval in OnPaint; DateTime.MinValue means no
		/// interval has started yet.
		/// </summary>
		private DateTime tagsDelta = DateTime.MinValue;
		/// <summary>
		/// Dynamic left commands as read from the left buttons table, in reverse row order because
		/// RecivedTable inserts each one at index 0.
		/// </summary>
		private List<DinamicMenuItemDescriptor> leftCommandElements = new List<DinamicMenuItemDescriptor>();
		/// <summary>
		/// Command code for the middle slot; middleCmd holds the same code as a CommandItem so it
		/// can be passed to ProcessMenuCommand.
		/// </summary>
		private TerminalCommandCodes middleCommand = TerminalCommandCodes.Unknown;
		private CommandItem middleCmd;
		private CommandItem middleCommandInfo;
		private List<TerminalCommandCodes> leftButtons;
		private List<TerminalCommandCodes> rightButtons;
		/// <summary>
		/// These three maps are filled by FillListContent for table-row items and read by
		/// RecivedTableRow when the row data arrives later, so each row keeps the Tag2, short text,
		/// colour and point given in the descriptor.
		/// </summary>
		private Dictionary<string, int> rowIdToTag2Map = new Dictionary<string, int>();
		private Dictionary<string, string> rowIdToShortStringValueMap = new Dictionary<string, string>();
		private Dictionary<string, CustomListItem> rowIdToCustomListItemMap = new Dictionary<string, CustomListItem>();
        protected Communications.CustomizingListViewDescriptor viewDescriptor;
		/// <summary>
		/// Descriptor for the nested list opened from menuBar_MenuBarItemSelected; kept in a field
		/// because the InitInternalCustomizinigList callback reads it after RaiseShowView.
		/// </summary>
		private CustomizingListViewDescriptor internalCustomizingListParams;
		/// <summary>
		/// OnGetTable and OnGetTableRow supply table data; a null result, also returned when nobody
		/// subscribes, is treated as "not yet available" and triggers OnWaiting(true).
		/// </summary>
		public event RequetTableInfoDelegate OnGetTable;
		public event RequetTableRowInfoDelegate OnGetTableRow;
        public event AddWaitTableInfoDelegate OnAddWaitTableInfo;
        public event AddWaitTableRowInfoDelegate OnAddWaitTableRowInfo;
        public event EventHandler OnCheckIsWaiting;
        public event WaitingDelegate OnWaiting;
        public event CustomizingListItemSelectedDelegate OnListItemSelected;


		/// <summary>
		/// The ButtonsList passed to the base constructor becomes ContainerElement, which the
		/// Buttons property reads back.
		/// </summary>
		public ViewGrid()
			: base(String.Empty, null, null, new ButtonsList(3, Program.taxiClientController.Options))
		{
			Buttons.MenuItemClick += new OnMenuItemClickDelegate(Buttons_MenuItemClick);
			this.UseDoubleSelect = true;
			// Keeps the selection after mouse-up, so Buttons.SelectedItems still holds the item
			// when a select command runs from the menu bar.
			this.Buttons.UnselectOnMouseUp = false;
			IdList = 0;
			ShowCursor = false;
		}

		public bool UseDoubleSelect { get; set; }

		ButtonsList Buttons
		{
			get { return ContainerElement as ButtonsList; }
		}

		private bool ShowCursor { get; set; }
		
		/// <summary>
		/// The setter stores only changed values; it has no other side effects.
		/// </summary>
		public short IdList
		{
			get { return idList; }
			set
			{
				if (idList != value)
					idList = value;
			}
		}
		
		private bool DoNotCloseOnSelect { get; set; }

		/// <summary>
		/// When the value changes to a known code, a matching CommandItem is built from the code's
		/// integer value. Setting Unknown leaves middleCmd as it was, but every use of middleCmd
		/// first checks that MiddleCommand is not Unknown.
		/// </summary>
		public TerminalCommandCodes MiddleCommand
		{
			get { return middleCommand; }
			set
			{
				if (middleCommand != value)
				{
					if (value != TerminalCommandCodes.Unknown)
					{
						middleCmd = new CommandItem(((int)value).ToString());
					}
					middleCommand = value;
				}
			}
		}

		public List<TerminalCommandCodes> LeftButtons
		{
			get { return leftButtons; }
			set
			{
				if (leftButtons != value)
					leftButtons = value;
			}
		}

		public List<TerminalCommandCodes> RightButtons
		{
			get { return rightButtons; }
			set
			{
				if (rightButtons != value)
					rightButtons = value;
			}
		}

		public List<ButtonsListItem> LeftExtraCommands
		{
			get { return leftExtraCommands; }
			set
			{
				if (leftExtraCommands != value)
					leftExtraCommands = value;
			}
		}

		public List<ButtonsListItem> RightExtraCommands
		{
			get { return rightExtraCommands; }
			set
			{
				if (rightExtraCommands != value)
					rightExtraCommands = value;
			}
		}

		/// <summary>
		/// With double select, the first click on an item only recomputes the menu buttons for it,
		/// and a second click on the same item fires the selection. For example, tapping A
		/// recomputes buttons for A, tapping A again fires, and tapping B instead recomputes
		/// buttons for B. Without double select, every click fires at once.
		/// </summary>
		void Buttons_MenuItemClick(ButtonsListItem menuItem)
		{
			if (UseDoubleSelect)
			{
				if (lastSelectedMenuItem == menuItem)
				{
					ProcessSelectedListItem();
					return;
				}
				lastSelectedMenuItem = menuItem;
				ProcessButtonsBySelectedItem(menuItem);
			}
			else
			{
				ProcessSelectedListItem();
			}
		}

		/// <summary>
		/// Detaches the click handler and clears every event list before disposing the grid, so no
		/// handler can run on a closed view.
		/// </summary>
		public override void CloseView()
		{
			Buttons.MenuItemClick -= new OnMenuItemClickDelegate(Buttons_MenuItemClick);
			OnListItemSelected = null;
            OnGetTable = null;
            OnGetTableRow = null;
            OnAddWaitTableInfo = null;
            OnAddWaitTableRowInfo = null;
            OnCheckIsWaiting = null;
			OnWaiting = null;
			Buttons.Dispose();
			base.CloseView();
		}

		/// <summary>
		/// Chooses a command for the fire action, in this order: the middle command if set; the
		/// single left command when there are several right commands; or, with exactly one command
		/// on each side, whichever side alone is a select command. If none of these applies, it
		/// falls back to the base behaviour.
		/// </summary>
		protected override bool ProcessFireEvent()
		{
			if (MiddleCommand != TerminalCommandCodes.Unknown)
			{
				ProcessMenuCommand(viewDescriptor.ListId, middleCmd);
				return true;
			}

			if (LeftExtraCommands.Count == 1 && RightExtraCommands.Count > 1)
			{
				ProcessMenuCommand(viewDescriptor.ListId, LeftExtraCommands[0]);
				return true;
			}

			if (LeftExtraCommands.Count == 1 && RightExtraCommands.Count == 1)
			{
				TerminalCommandCodes codeLeft = (TerminalCommandCodes)LeftExtraCommands[0].IdAsInt;
				TerminalCommandCodes codeRight = (TerminalCommandCodes)RightExtraCommands[0].IdAsInt;

				if (codeLeft.IsSelectCommand() && !codeRight.IsSelectCommand())
				{
					ProcessMenuCommand(viewDescriptor.ListId, LeftExtraCommands[0]);
					return true;
				}

				if (!codeLeft.IsSelectCommand() && codeRight.IsSelectCommand())
				{
					ProcessMenuCommand(viewDescriptor.ListId, RightExtraCommands[0]);
					return true;
				}
			}

			return base.ProcessFireEvent();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
		}

		/// <summary>
		/// Rebuilds the left and middle slots for the selected item. With a dynamic left list, the
		/// left commands are those whose Tag is at or below the item's Tag. For example, with
		/// element tags 1, 3 and 5 and an item Tag of 3, only the elements with tags 1 and 3
		/// qualify. LeftButtons must already be a list here, as it is cleared without a null check.
		/// </summary>
		private void ProcessButtonsBySelectedItem(IViewListElement selectedItem)
		{
			middleCommandInfo = null;
			TerminalCommandCodes middleCommandFromLeftButtons = TerminalCommandCodes.Unknown;

			if (viewDescriptor.IsDinamicLeftButtonsList)
			{
				LeftExtraCommands.Clear();
				LeftButtons.Clear();

				foreach (DinamicMenuItemDescriptor commandElement in leftCommandElements)
				{
					if (commandElement.Tag <= selectedItem.Tag)
					{
						LeftButtons.Add((TerminalCommandCodes)commandElement.Id);
						LeftExtraCommands.Add(new ButtonsListItem(commandElement.Id.ToString(), commandElement.Name));
					}
				}

				// If no element qualifies, the last entry of leftCommandElements is used, which is
				// the first row of the left buttons table because of the reversed insertion.
				if (LeftButtons.Count == 0 && leftCommandElements.Count > 0)
				{
					DinamicMenuItemDescriptor commandElement = leftCommandElements[leftCommandElements.Count - 1];
					LeftButtons.Add((TerminalCommandCodes)commandElement.Id);
					LeftExtraCommands.Add(new ButtonsListItem(commandElement.Id.ToString(), commandElement.Name));
				}

				// A single remaining left command becomes the middle command and the left slot is
				// emptied. With several commands and a dynamic middle, the last one also goes to
				// the middle but stays in the left list.
				if (LeftButtons.Count == 1 && viewDescriptor.IsDinamicMiddleButton)
				{
					middleCommandFromLeftButtons = LeftButtons[0];
					LeftExtraCommands.Clear();
					LeftButtons.Clear();
				}
				else
				{
					if (viewDescriptor.IsDinamicMiddleButton && LeftButtons.Count > 0)
					{
						middleCommandFromLeftButtons = LeftButtons[LeftButtons.Count - 1];
					}
				}

				// Cleared again because AddMenuCommands appends to the list when given a single
				// command rather than replacing it.
				LeftExtraCommands.Clear();
				AddMenuCommands(0, viewDescriptor.IdLeftButtonsTable, LeftButtons, LeftExtraCommands);
			}

			// A nonzero Tag2 naming one of the current left commands takes priority for the middle
			// slot over the command derived above.
			if (selectedItem.Tag2 != 0 && LeftButtons != null && LeftButtons.Contains((TerminalCommandCodes)selectedItem.Tag2))
			{
				MiddleCommand = (TerminalCommandCodes)selectedItem.Tag2;
				AddMenuCommands(1, -1, new List<TerminalCommandCodes> { MiddleCommand }, null);
			}
			else
			{
				if (viewDescriptor.IsDinamicMiddleButton)
				{
					// This may be Unknown when no left command was found, in which case
					// AddMenuCommands blanks the middle slot.
					MiddleCommand = middleCommandFromLeftButtons;
					AddMenuCommands(1, -1, new List<TerminalCommandCodes> { MiddleCommand }, null);
				}
			}
		}

		/// <summary>
		/// Only select commands are handled here; all others go to the base class. With nothing
		/// selected and exactly one item in the list, that item is used as the selection, so a
		/// one-item list works without a tap. With nothing selected and several items, a warning is
		/// shown instead.
		/// </summary>
		protected override void ProcessMenuCommand(int idOperation, CommandItem command)
		{
			if (((TerminalCommandCodes)command.IdAsInt).IsSelectCommand())
			{
				if (Buttons.SelectedItems != null)
				{
					if (Buttons.SelectedItems.Count == 0)
					{
						if ((Buttons.MenuItems != null) && (Buttons.MenuItems.Count == 1))
						{
							List<IViewListElement> _selectedItems = new List<IViewListElement>();
							_selectedItems.Add(Buttons.MenuItems[0]);
							ProcessSelectedListItemForce(_selectedItems, (TerminalCommandCodes)command.IdAsInt);
							return;
						}
						Program.statesController.CurrentRepresenterForTerminalState.ShowWarning("Не выбрано ни одного элемента");
					}
					else
						ProcessSelectedListItemForce(Buttons.SelectedItems, (TerminalCommandCodes)command.IdAsInt);
				}
				else
				{
					if ((Buttons.MenuItems != null) && (Buttons.MenuItems.Count == 1))
					{
						List<IViewListElement> _selectedItems = new List<IViewListElement>();
						_selectedItems.Add(Buttons.MenuItems[0]);
						ProcessSelectedListItemForce(_selectedItems, (TerminalCommandCodes)command.IdAsInt);
						return;
					}
				}
			}
			else
				base.ProcessMenuCommand(idOperation, command);
		}

		/// <summary>
		/// DoNotCloseOnSelect comes from the descriptor in SetCustomListParams.
		/// </summary>
		private void CallWantCloseView()
		{
			if (!DoNotCloseOnSelect)
				WantCloseView();
		}

		/// <summary>
		/// Calls the base ProcessFireEvent directly, so the command routing in this class's
		/// override is not used for a double click.
		/// </summary>
		protected void ProcessSelectedListItem()
		{
			if (base.ProcessFireEvent())
			{
				CallWantCloseView();
			}
		}

		/// <summary>
		/// Sends the ids of the chosen items with IdList and the command code. The view closes
		/// afterwards even when there is no subscriber or the item list is null.
		/// </summary>
		protected void ProcessSelectedListItemForce(List<IViewListElement> selectedItems, TerminalCommandCodes selectedCommandCode)
		{
			if (OnListItemSelected != null)
			{
				List<string> selItems = new List<string>();
				if (selectedItems != null)
				{
					foreach (IViewListElement item in selectedItems)
					{
						selItems.Add(item.Id);
					}
				}
				OnListItemSelected(IdList, selItems, selectedCommandCode);
			}
			CallWantCloseView();
		}

		/// <summary>
		/// viewDescriptor is used without a null check, so SetCustomListParams must have run before
		/// the first paint.
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);
            if (OnCheckIsWaiting != null)
            {
                OnCheckIsWaiting(this, null);
            }

			// When tags are shown as time, the tags are shifted by one once more than 60 seconds
			// have passed since the interval started. For example, if the interval starts at a
			// paint at 0 s, a paint at 61 s calls ChangeTags(-1) and resets the marker, and the
			// next paint starts a new interval.
			if (viewDescriptor.ShowTagAsTime)
			{
				var current = TerminalTimeUtils.GetCurrentTime();
				if (tagsDelta == DateTime.MinValue)
				{
					tagsDelta = current;
					return;
				}
				if (Math.Abs((current - tagsDelta).TotalSeconds) > 60)
				{
					Buttons.ChangeTags(-1);
					tagsDelta = DateTime.MinValue;
				}
			}
		}

		private TerminalTableDataInfo_Table GetTable(short idTable, Int32 dataHash, bool checkHash)
		{
			if (OnGetTable != null)
			{
				return OnGetTable(idTable, dataHash, checkHash);
			}
			return null;
		}

		private TerminalTableDataInfo_Row GetTableRow(short idTable, String idRow, Byte dataHash, bool checkHash)
		{
			if (OnGetTableRow != null)
			{
				return OnGetTableRow(idTable, idRow, dataHash, checkHash);
			}
			return null;
		}

		private void RaiseWaiting(bool isWaiting)
		{
			if (OnWaiting != null)
			{
				OnWaiting(isWaiting);
			}
		}

		/// <summary>
		/// Builds the list item for a row that arrived after FillListContent asked for it. The Tag2
		/// and description values recorded for the row override those in the row itself. The item
		/// starts pressed when its id matches DefultItem, ignoring case.
		/// </summary>
		public void RecivedTableRow(TerminalTableDataInfo_Row row)
		{
			if (rowIdToTag2Map.ContainsKey(row.IdRow))
				row.Tag2 = rowIdToTag2Map[row.IdRow];
			if (rowIdToShortStringValueMap.ContainsKey(row.IdRow))
				row.Description = rowIdToShortStringValueMap[row.IdRow];
			CustomListItem item = null;
			if (rowIdToCustomListItemMap != null && rowIdToCustomListItemMap.ContainsKey(row.IdRow))
				item = rowIdToCustomListItemMap[row.IdRow];

			ButtonsListItem itemListItem = new ButtonsListItem(row.IdRow, row.Data) {IsPressed = !string.IsNullOrEmpty(this.viewDescriptor.DefultItem) && this.viewDescriptor.DefultItem.Equals(row.IdRow, StringComparison.CurrentCultureIgnoreCase), Tag = row.Tag, Tag2 = row.Tag2, Description = row.Description, SmartSizing = true};
			ButtonsListItem smartListItem = itemListItem;
			if (item != null)
			{
				// The colour is copied only when the middle button is not dynamic; the point is
				// copied in either case.
				if (!this.ViewDescriptor.IsDinamicMiddleButton)
					smartListItem.Extra_ColorId = item.Extra_ColorId;
				smartListItem.Extra_Point = item.Extra_Point;
			}
			Buttons.AddMenuItem(smartListItem);
			// Layout runs after every row, so each row is shown as soon as it arrives.
			Buttons.ProcessMenuItemsLayout();
		}

		public void RecivedTableRow(short idTable, TerminalTableDataInfo_Row row)
		{
			RecivedTableRow(row);
		}

		public void RecivedTable(short idTable, TerminalTableDataInfo_Table table)
		{
			RecivedTable(table);
		}

		/// <summary>
		/// Handles three kinds of table: the left buttons table, the right buttons table, and any
		/// other table, which is treated as list content.
		/// </summary>
		public void RecivedTable(TerminalTableDataInfo_Table table)
		{
			if ((short)table.IdTable == viewDescriptor.IdLeftButtonsTable)
			{
				// For rows A, B and C, leftButtons becomes A, B, C while leftCommandElements
				// becomes C, B, A. ProcessButtonsBySelectedItem depends on the reversed order.
				leftButtons = new List<TerminalCommandCodes>();
				leftCommandElements.Clear();
				foreach (IdString row in table.Rows)
				{
					// ButtonTexts and the descriptor's ButtonText keep the first text seen for a
					// code; later rows with the same code do not replace it.
					if (!ButtonTexts.ContainsKey((TerminalCommandCodes)row.KeyValueAsInt))
						ButtonTexts.Add((TerminalCommandCodes)row.KeyValueAsInt, row.StringValue);
					DinamicMenuItemDescriptor descriptor = new DinamicMenuItemDescriptor(row.KeyValueAsInt, row.Tag, row.StringValue);
					leftCommandElements.Insert(0, descriptor);
					if (viewDescriptor.ButtonText != null)
					{
						if (!viewDescriptor.ButtonText.ContainsKey((TerminalCommandCodes)descriptor.Id))
						{
							viewDescriptor.ButtonText.Add((TerminalCommandCodes)descriptor.Id, descriptor.Name);
						}
					}
					leftButtons.Add((TerminalCommandCodes)descriptor.Id);
				}
				ProcessHideCommands(ref leftButtons);
				AddMenuCommands(0, viewDescriptor.IdLeftButtonsTable, leftButtons, leftExtraCommands);
			}
			else
			{
				if ((short)table.IdTable == viewDescriptor.IdRightButtonsTable)
				{
					rightButtons = new List<TerminalCommandCodes>();
					foreach (IdString row in table.Rows)
					{
						if (!ButtonTexts.ContainsKey((TerminalCommandCodes)row.KeyValueAsInt))
							ButtonTexts.Add((TerminalCommandCodes)row.KeyValueAsInt, row.StringValue);
						DinamicMenuItemDescriptor descriptor = new DinamicMenuItemDescriptor(row.KeyValueAsInt, row.Tag, row.StringValue);
						if (viewDescriptor.ButtonText != null)
						{
							if (!viewDescriptor.ButtonText.ContainsKey((TerminalCommandCodes)descriptor.Id))
							{
								viewDescriptor.ButtonText.Add((TerminalCommandCodes)descriptor.Id, descriptor.Name);
							}
						}
						rightButtons.Add((TerminalCommandCodes)row.KeyValueAsInt);
					}
					ProcessHideCommands(ref rightButtons);
					// The right slot is the last one on screen, which is index 2 when AddCommands
					// switched the bar to three items.
					AddMenuCommands(MenuBar.MenuItemsOnScreen - 1, viewDescriptor.IdRightButtonsTable, rightButtons, rightExtraCommands);
				}
				else
				{
					// Content rows are read from TablesStorage rather than from the table
					// argument.
					List<TerminalTableDataInfo_Row> rows = TablesStorage.GetTableRows((short)table.IdTable);
					foreach (TerminalTableDataInfo_Row row in rows)
					{
						Buttons.AddMenuItem(
							new ButtonsListItem(row.IdRow, row.Data)
							{
								IsPressed = !string.IsNullOrEmpty(this.viewDescriptor.DefultItem) && this.viewDescriptor.DefultItem.Equals(row.IdRow, StringComparison.CurrentCultureIgnoreCase),
								Tag = row.Tag,
								Tag2 = row.Tag2,
								Description = row.Description,
								SmartSizing = true
							}
						);
					}
                    Buttons.ProcessMenuItemsLayout();
				}
			}
		}

		/// <summary>
		/// Replaces viewDescriptor and Caption even when the list is empty, but adds items and runs
		/// layout only when it has entries.
		/// </summary>
		private void FillListContent(CustomizingListViewDescriptor customListDescriptor, string idSelectedItem)
		{
            
			Caption = customListDescriptor.Caption;
            viewDescriptor = customListDescriptor;
			IdStringUniqueCollection list = customListDescriptor.ListItems;
			if (list != null && list.Count > 0)
			{
				foreach (IdString itemSource in list)
				{

					// For a table-row item, it registers interest in the row, records the row's
					// overrides in the maps (replacing earlier entries for the same id), and then
					// asks for the row. A null answer switches on waiting, and the item is built
					// later in RecivedTableRow.
					if (itemSource is CustomListItem_TableRow)
					{
						CustomListItem_TableRow customListItemTables = (CustomListItem_TableRow)itemSource;
						RaiseAddWaitTableRowInfo((short)customListItemTables.IdTable, customListItemTables.IdRow);
						if (rowIdToCustomListItemMap.ContainsKey(customListItemTables.IdRow))
							rowIdToCustomListItemMap.Remove(customListItemTables.IdRow);
						rowIdToCustomListItemMap.Add(customListItemTables.IdRow, customListItemTables);
						if (customListItemTables.Tag2 > 0)
						{
							if (rowIdToTag2Map.ContainsKey(customListItemTables.IdRow))
								rowIdToTag2Map.Remove(customListItemTables.IdRow);
							rowIdToTag2Map.Add(customListItemTables.IdRow, customListItemTables.Tag2);
						}
						if (!string.IsNullOrEmpty(customListItemTables.ShortStringValue))
						{
							if (rowIdToShortStringValueMap.ContainsKey(customListItemTables.IdRow))
								rowIdToShortStringValueMap.Remove(customListItemTables.IdRow);
							rowIdToShortStringValueMap.Add(customListItemTables.IdRow, customListItemTables.ShortStringValue);
						}
						TerminalTableDataInfo_Row tableRow = GetTableRow((short)customListItemTables.IdTable, customListItemTables.IdRow, (byte)customListItemTables.DataHash, true);
						if (tableRow == null)
						{
							RaiseWaiting(true);
						}
					}
					else
						if (itemSource is CustomListItem_Table)
						{
							CustomListItem_Table customListItemTable = (CustomListItem_Table)itemSource;
							// The view registers itself as the listener, so the table reaches
							// RecivedTable when it arrives.
							RaiseAddWaitTableInfo((short)customListItemTable.IdTable, this);
							TerminalTableDataInfo_Table table = GetTable((short)customListItemTable.IdTable, customListItemTable.DataHash, true);
							if (table == null)
							{
								RaiseWaiting(true);
							}
						}
						else
						{
							Buttons.AddMenuItem(
								new ButtonsListItem(itemSource.KeyValue, itemSource.StringValue)
								{
									Tag = itemSource.Tag,
									SmartSizing = true,
									Tag2 = itemSource.Tag2,
									Description =  itemSource.ShortStringValue
								}
							);
						}
				}
				// Only the first item matching either the default id or the passed selected id is
				// pressed; the loop stops at that match.
				foreach (ButtonsListItem item in Buttons.MenuItems)
				{
					if ((!String.IsNullOrEmpty(customListDescriptor.DefultItem) &&
						customListDescriptor.DefultItem.Equals(item.Id, StringComparison.CurrentCultureIgnoreCase)) ||
						(!String.IsNullOrEmpty(idSelectedItem) && idSelectedItem.Equals(item.Id, StringComparison.CurrentCultureIgnoreCase)))
					{
						item.IsPressed = true;
						break;
					}
				}
			    Buttons.ResetDrawOffset();
                Buttons.ProcessMenuItemsLayout();
            }
		}

		/// <summary>
		/// Forwards an indicator state change as a terminal signal.
		/// </summary>
		private void indicator_OnChangeState(Object sender, EventArgs e)
		{
			RaiseSignal(SignalForTerminal.SET_SIGNAL_INDICATOR);
		}

		private void RaiseAddWaitTableRowInfo(short idTable, String idRow)
		{
			if (OnAddWaitTableRowInfo != null)
			{
				OnAddWaitTableRowInfo(idTable, idRow);
			}
		}

		private void RaiseAddWaitTableInfo(short idTable, ITableInfoListener listener)
		{
			if (OnAddWaitTableInfo != null)
			{
				OnAddWaitTableInfo(idTable, listener);
			}
		}

		public CustomizingListViewDescriptor ViewDescriptor
		{
			get { return viewDescriptor; }
		}

		/// <summary>
		/// When no button tables are used, there are no left buttons and there are several right
		/// buttons, the first right button moves to the left. For example, right X, Y, Z becomes
		/// left X and right Y, Z. This changes the descriptor passed in. Texts are added before
		/// commands so that the slot captions can find them.
		/// </summary>
		public void SetCustomListParams(CustomizingListViewDescriptor customListDescriptor)
		{
			viewDescriptor = customListDescriptor;
			if ((viewDescriptor.IdLeftButtonsTable <= 0) && (viewDescriptor.IdRightButtonsTable <= 0))
			{
				if ((viewDescriptor.LeftButtons== null) || (viewDescriptor.LeftButtons.Count == 0))
				{
					if ((viewDescriptor.RightButtons!= null) && (viewDescriptor.RightButtons.Count > 1))
					{
						viewDescriptor.LeftButtons= new List<TerminalCommandCodes>(){viewDescriptor.RightButtons[0]};
						viewDescriptor.RightButtons.RemoveAt(0);
					}
				}
			}
			AddButtonTexts(customListDescriptor.ButtonText);
			AddCommands(customListDescriptor.LeftButtons, customListDescriptor.MiddleButton, customListDescriptor.RightButtons, customListDescriptor.IsDinamicMiddleButton, customListDescriptor.IsDinamicLeftButtonsList, customListDescriptor.IdLeftButtonsTable, customListDescriptor.LeftButtonsTableHash, customListDescriptor.IdRightButtonsTable, customListDescriptor.RightButtonsTableHash);
			FillListContent(customListDescriptor,customListDescriptor.DefultItem);

			IdList = customListDescriptor.ListId;
			DoNotCloseOnSelect = customListDescriptor.DoNotCloseOnSelect;
		}

		public override void ShowView()
		{
			base.ShowView();
		}

		public CustomizingListViewDescriptor GetCustomListParams()
		{
			return ViewDescriptor;
		}

		/// <summary>
		/// Left and right slots run their only command directly, or show a pop-up menu of the extra
		/// commands when there are several. Other slots open the item detail view or run the middle
		/// command. Exceptions are reported through ClientExceptionUtils rather than being thrown
		/// to the menu bar.
		/// </summary>
		protected override void menuBar_MenuBarItemSelected(MenuBarItem barItem)
		{
			try
			{
				if (barItem == MenuBar.Items[0])
				{
					if (LeftExtraCommands != null && LeftExtraCommands.Count >= 1)
					{
						if (LeftExtraCommands.Count == 1)
						{
							ProcessMenuCommand(viewDescriptor.ListId, LeftExtraCommands[0]);
						}
						else
						{
							// The pop-up can change the grid's selection, so the selection is
							// saved here and restored in the finally block before the chosen
							// command runs against it.
							List<IViewListElement> selItems = (Buttons != null) ? Buttons.SelectedItems : null;
							string cmd = null;
							try
							{
								cmd = ButtonsMenuForm.ShowDlg(this.HostForm, 2, Program.taxiClientController.Options, LeftExtraCommands);
								Focus();
							}
							finally
							{
								Buttons.SelectedItems = selItems;
							}
							// An empty or null result runs no command; the cancel entry that
							// AddMenuCommands adds has an empty id.
							if (!String.IsNullOrEmpty(cmd))
							{
								foreach (CommandItem extraCommand in LeftExtraCommands)
								{
									if (extraCommand.Id.Equals(cmd, StringComparison.CurrentCultureIgnoreCase))
									{
										ProcessMenuCommand(viewDescriptor.ListId, extraCommand);
										break;
									}
								}
							}
						}
					}

				}
				else if (barItem == MenuBar.Items[MenuBar.MenuItemsOnScreen - 1])
				{
					if (RightExtraCommands != null && RightExtraCommands.Count >= 1)
					{
						if (RightExtraCommands.Count == 1)
						{
							ProcessMenuCommand(viewDescriptor.ListId, RightExtraCommands[0]);
						}
						else
						{
							List<IViewListElement> selItems = (Buttons != null) ? Buttons.SelectedItems : null;
							string cmd = null;
							try
							{
								cmd = ButtonsMenuForm.ShowDlg(this.HostForm, 2, Program.taxiClientController.Options, RightExtraCommands);
								Focus();
							}
							finally
							{
								Buttons.SelectedItems = selItems;
							}
							if (!String.IsNullOrEmpty(cmd))
							{
								foreach (CommandItem extraCommand in RightExtraCommands)
								{
									if (extraCommand.Id.Equals(cmd, StringComparison.CurrentCultureIgnoreCase))
									{
										ProcessMenuCommand(viewDescriptor.ListId, extraCommand);
										break;
									}
								}
							}
						}
					}
				}
				else if (middleCommandInfo != null && barItem.ItemResult == middleCommandInfo.IdAsInt && Buttons.SelectedItems != null && Buttons.SelectedItems.Count == 1)
				{
					ViewCustomizingList viewList = new ViewCustomizingList();
					internalCustomizingListParams = viewDescriptor.Clone();
					internalCustomizingListParams.ListItems = new IdStringUniqueCollection();
					internalCustomizingListParams.IdRightButtonsTable = 0;
					internalCustomizingListParams.InvertRightAndMiddleCommands = true;
					internalCustomizingListParams.RightButtonsTableHash = 0;
					internalCustomizingListParams.DefultItem = Buttons.SelectedItems[0].Id;
					internalCustomizingListParams.RightButtons = new List<TerminalCommandCodes> { TerminalCommandCodes.SPECIAL_COMMAND_CLOSE };
					IViewListElement itemSource = Buttons.SelectedItems[0];
					internalCustomizingListParams.ListItems.Add(new IdString(itemSource.Id, itemSource.Description) { Tag = itemSource.Tag, Tag2 = itemSource.Tag2 });
					base.RaiseShowView(viewList, InitInternalCustomizinigList);
				}
				else
					if (MiddleCommand != TerminalCommandCodes.Unknown && barItem == MenuBar.Items[1])
					{
						ProcessMenuCommand(viewDescriptor.ListId, middleCmd);
					}
					else
					{
						base.menuBar_MenuBarItemSelected(barItem);
					}
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process(string.Format("Ошибка при обработке команды: {0}", ex.Message), ex);
			}
		}

		/// <summary>
		/// Called by RaiseShowView to pass the prepared descriptor into the new view.
		/// </summary>
		private void InitInternalCustomizinigList(IClientView viewList)
		{
			if (viewList is ICustomizingListView)
				((ICustomizingListView)viewList).SetCustomListParams(internalCustomizingListParams);
		}

		/// <summary>
		/// Gives three outcomes. A null or empty list, or one holding only Unknown, blanks the
		/// slot; this includes the placeholder AddCommands adds while a table is pending. A single
		/// command goes straight into the slot and is appended to extraCommands. Several commands
		/// make the slot open a menu (ItemResult -2) built from a cleared extraCommands plus a
		/// cancel entry.
		/// </summary>
		private void AddMenuCommands(int menuBarItemNumber, short idTableForCommands, List<TerminalCommandCodes> commandsList, List<ButtonsListItem> extraCommands)
		{
			if ((commandsList != null) && (commandsList.Count > 0) && ((commandsList.Count != 1) || (commandsList[0] != TerminalCommandCodes.Unknown)))
			{
				if (commandsList.Count == 1)
				{
					MenuBar.Items[menuBarItemNumber].Text = GetCommandText(commandsList[0], commandsList[0].ToStringWM());
					MenuBar.Items[menuBarItemNumber].ItemResult = (int) commandsList[0];
					if (extraCommands != null)
						extraCommands.Add(new ButtonsListItem(((int) commandsList[0]).ToString(), MenuBar.Items[menuBarItemNumber].Text));
				}
				else
				{
					// extraCommands is used without a null check here; callers that pass null pass
					// only single-command lists.
					extraCommands.Clear();
					if (idTableForCommands > 0)
					{
						TerminalTableDataInfo_Table table = TablesStorage.GetTable(idTableForCommands, -1, null, false);
						// The menu title is the table's name if it has one; otherwise a resource
						// string is used, "select" for the left table and "menu" for other cases.
						if ((table != null) && (!String.IsNullOrEmpty(table.Name)))
						{
							MenuBar.Items[menuBarItemNumber].Text = table.Name;
						}
						else
						{
							if (idTableForCommands == viewDescriptor.IdLeftButtonsTable)
								MenuBar.Items[menuBarItemNumber].Text = ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_SELECT);
							else
								MenuBar.Items[menuBarItemNumber].Text = ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_MENU);
						}
					}
					else
					{
						MenuBar.Items[menuBarItemNumber].Text = ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_MENU);
					}
					MenuBar.Items[menuBarItemNumber].ItemResult = -2;
					foreach (TerminalCommandCodes command in commandsList)
					{
						extraCommands.Add(new ButtonsListItem(((int)command).ToString(), GetCommandText(command, command.ToStringWM())));
					}
					extraCommands.Add(new ButtonsListItem(String.Empty, ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_CANCEL)));
				}
			}
			else
			{
				MenuBar.Items[menuBarItemNumber].Text = String.Empty;
				MenuBar.Items[menuBarItemNumber].ItemResult = (int)TerminalCommandCodes.Unknown;
			}
		}

		/// <summary>
		/// Sets up all three slots from the descriptor. A hidden middle command is dropped, and a
		/// middle command, whether fixed or dynamic, switches the bar to three items.
		/// </summary>
		private void AddCommands(List<TerminalCommandCodes> leftButtons, TerminalCommandCodes middleButton, List<TerminalCommandCodes> rightButtons, bool isDinamicMiddleButton, bool isDinamicLeftButtonsList, short idLeftButtonsTable, int leftButtonsTableHash, short idRightButtonsTable, int rightButtonsTableHash)
		{
			MiddleCommand = middleButton;
			if(MiddleCommand != TerminalCommandCodes.Unknown)
			{	
				if(NeedHideCommand(MiddleCommand))
					MiddleCommand = TerminalCommandCodes.Unknown;
			}
			if ((middleCommand != TerminalCommandCodes.Unknown) || isDinamicMiddleButton)
			{
				MenuBar.MenuItemsOnScreen = 3;
			}
			if ((leftButtons == null) || (leftButtons.Count == 0))
			{
				// A button table is requested only when its id is positive and its hash is
				// nonzero. If the table is not yet available, waiting starts and an Unknown
				// placeholder keeps the slot blank until RecivedTable fills it.
				if ((idLeftButtonsTable > 0) && (leftButtonsTableHash != 0))
				{
                    if (leftButtons == null)
                    {
                        leftButtons = new List<TerminalCommandCodes>();
                    }
					RaiseAddWaitTableInfo(idLeftButtonsTable, this);
					TerminalTableDataInfo_Table table = GetTable(idLeftButtonsTable, leftButtonsTableHash, true);
					if (table == null)
					{
						RaiseWaiting(true);
						leftButtons.Add(TerminalCommandCodes.Unknown);
					}
				}
			}
			if ((rightButtons == null) || (rightButtons.Count == 0))
			{
				if ((idRightButtonsTable > 0) && (rightButtonsTableHash != 0))
				{
                    if (rightButtons == null)
                    {
                        rightButtons = new List<TerminalCommandCodes>();
                    }
					RaiseAddWaitTableInfo(idRightButtonsTable, this);
					TerminalTableDataInfo_Table table = GetTable(idRightButtonsTable, rightButtonsTableHash, true);
					if (table == null)
					{
						RaiseWaiting(true);
						rightButtons.Add(TerminalCommandCodes.Unknown);
					}
				}
			}
			// Static lists fill the slot now; table-backed lists are stored and filtered by
			// ProcessHideCommands, and their slot is filled by RecivedTable.
			if (idLeftButtonsTable <= 0 )
			{
				AddMenuCommands(0, -1, leftButtons, LeftExtraCommands);
			}
			else
			{
				LeftButtons = leftButtons;
				ProcessHideCommands(ref this.leftButtons);
			}
			// MenuItemsOnScreen is read after it may have been set to 3 above, so the right
			// commands go to the last slot.
			if (idRightButtonsTable <= 0 )
			{
				AddMenuCommands(MenuBar.MenuItemsOnScreen - 1, -1, rightButtons, RightExtraCommands);
			}
			else
			{
				RightButtons = rightButtons;
				ProcessHideCommands(ref this.rightButtons);
			}
			// A dynamic middle command is set later, per selected item, in
			// ProcessButtonsBySelectedItem.
			if ((middleCommand != TerminalCommandCodes.Unknown) && !isDinamicMiddleButton)
			{
				AddMenuCommands(1, -1, new List<TerminalCommandCodes> { MiddleCommand }, null);
			}
		}

		/// <summary>
		/// Keeps the descriptor's default item, or else the id of the first selected item, so the
		/// same item is pressed again after the list is rebuilt. The rowIdTo maps are not cleared;
		/// FillListContent replaces entries row by row.
		/// </summary>
		public void UpdateContent(CustomizingListViewDescriptor customizingListDescriptor)
		{
			string defultItem = !string.IsNullOrEmpty(customizingListDescriptor.DefultItem) ? customizingListDescriptor.DefultItem : (Buttons.SelectedItems != null && Buttons.SelectedItems.Count > 0 ? Buttons.SelectedItems[0].Id : string.Empty);
			Buttons.MenuItems.Clear();
			FillListContent(customizingListDescriptor, defultItem);
			Canvas.OnInvalidate();
		}

		/// <summary>
		/// Rebuilds the list from plain items only. The descriptor is not changed, and table items
		/// get no special handling.
		/// </summary>
		public void UpdateContent(string defultItem, IdStringUniqueCollection listItems)
		{
			Buttons.MenuItems.Clear();
			if (listItems != null && listItems.Count > 0)
			{
				foreach (IdString itemSource in listItems)
				{
					Buttons.AddMenuItem(
						new ButtonsListItem(itemSource.KeyValue, itemSource.StringValue)
						{
							IsPressed = !string.IsNullOrEmpty(defultItem) && defultItem.Equals(itemSource.KeyValue, StringComparison.CurrentCultureIgnoreCase),
							Tag = itemSource.Tag,
							SmartSizing = true,
							Tag2 = itemSource.Tag2,
							Description = itemSource.ShortStringValue
						}
					);
				}
			}
			Buttons.ProcessMenuItemsLayout();
			Canvas.OnInvalidate();
		}

		/// <summary>
		/// Applies add, remove and update changes, then runs layout and redraws once at the end. An
		/// unsupported update type throws NotSupportedException, which stops the remaining changes
		/// and skips the layout.
		/// </summary>
		public void UpdateCustomSelect(List<CustomListItem> updateItems)
		{
			if (updateItems != null)
			{
				foreach (CustomListItem item in updateItems)
				{
					switch (item.UpdateType)
					{
						// Assumes the items are in ascending order of integer id. For ids 2, 5 and
						// 9: adding 7 inserts it before 9, adding 5 updates the existing item, and
						// adding 12 appends it because no item is at or above 12.
						case CustomListItemUpdateType.Add:
							bool isAdded = false;
							for (int i = 0; i < Buttons.MenuItems.Count; i++)
							{
								if (Buttons.MenuItems[i].IdAsInt >= item.KeyValueAsInt)
								{
									if (Buttons.MenuItems[i].IdAsInt == item.KeyValueAsInt)
									{
										Buttons.MenuItems[i].Text = item.StringValue;
										Buttons.MenuItems[i].Tag = item.Tag;
										Buttons.MenuItems[i].Tag2 = item.Tag2;
										Buttons.MenuItems[i].Description = item.ShortStringValue;
										Buttons.MenuItems[i].SmartSizing = true;
									}
									else
									{
										Buttons.MenuItems.Insert(i,
												new ButtonsListItem(item.KeyValue, item.StringValue)
												{
													Tag = item.Tag,
													Tag2 = item.Tag2,
													SmartSizing = true,
													Description = item.ShortStringValue
												}
											);
									}
									isAdded = true;
									break;
								}
							}
							if (!isAdded)
							{
								Buttons.AddMenuItem(
									new ButtonsListItem(item.KeyValue, item.StringValue)
									{
										Tag = item.Tag,
										SmartSizing = true,
										Tag2 = item.Tag2,
										Description = item.ShortStringValue,
									}
								);
							}
							break;
						// Matches ids ignoring case. After removal, the item that moves into the
						// freed index has its metrics reset.
						case CustomListItemUpdateType.Remove:
							for (int i = 0; i < Buttons.MenuItems.Count; i++)
							{
								if (Buttons.MenuItems[i].Id.Equals(item.KeyValue, StringComparison.CurrentCultureIgnoreCase))
								{
									Buttons.MenuItems.RemoveAt(i);
									if (Buttons.MenuItems.Count > i)
										Buttons.MenuItems[i].ResetMetrics();
									break;
								}
							}
							break;
						// Matches ids with ordinal, case-sensitive string equality, unlike Remove.
						case CustomListItemUpdateType.Update:
							for (int i = 0; i < Buttons.MenuItems.Count; i++)
							{
								if (Buttons.MenuItems[i].Id == item.KeyValue)
								{
									Buttons.MenuItems[i].Text = item.StringValue;
									Buttons.MenuItems[i].Tag = item.Tag;
									Buttons.MenuItems[i].Tag2 = item.Tag2;
									Buttons.MenuItems[i].Description = item.ShortStringValue;
									Buttons.MenuItems[i].SmartSizing = true;
									break;
								}
							}
							break;
						default:
							throw new NotSupportedException(string.Format("Данный тип обновления списка не поддерживается: {0}", item.UpdateType));
					}
				}
				Buttons.ProcessMenuItemsLayout();
				Buttons.OnInvalidate();
			}
		}
	}
}

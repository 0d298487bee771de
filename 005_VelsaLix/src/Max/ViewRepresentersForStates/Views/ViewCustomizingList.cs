/*
 * Shows a selectable list described by a CustomizingListViewDescriptor and maps up to three
 * menu-bar slots (left, middle, right) to terminal command codes. SetCustomListParams stores the
 * descriptor, builds the slots through AddCommands and AddMenuCommands, and fills rows through
 * FillListContent. Rows and button tables that are not ready are requested through the OnGet and
 * OnAddWait events and come in later through RecivedTable and RecivedTableRow. A slot with one
 * command shows that command, and a slot with several shows a group caption and opens a
 * ButtonsMenuForm picker. Centre-key presses and menu-bar picks share the static
 * CustomizingForm.lastProcessCommandTimestamp throttle, and select commands report row ids through
 * OnListItemSelected before asking to close. Each selection change can rebuild the left and middle
 * slots, and a row with a Description turns the middle slot into an info command that opens a
 * nested copy of this view.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GlobalTypes;
using GlobalTypesWM;
using Max.Communications;
using Max.Controls;
using Max.Resources;
using System.Windows.Forms;
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using Max.ViewRepresentersForStates.Views;
using TaxiGlobalTypes;
using TaxiGlobalTypes.DriverTerminals;
using TaxiGlobalTypes.Terminals;
using VelsaLix;
using VelsaLix.Terminals;
using ButtonsMenuForm = ClientTypesWM.Forms.ButtonsMenuForm;
using DrawItemState = ClientTypesWM.BaseControls.DrawItemState;

namespace Max.ViewRepresentersForStates.Views
{
    public class ViewCustomizingList : CustomizingFormList, ICustomizingListView, ITableInfoListener
    {
        /// <summary>
        /// ItemResult put on the middle slot when the selected row has a Description, and matched
        /// in menuBar_MenuBarItemSelected to open the nested info view. It differs from -2, which
        /// AddMenuCommands writes for a slot that holds a group of commands.
        /// </summary>
        private const int INFO_COMMAND_ID = -3;

        /// <summary>
        /// Unknown means there is no middle command; the MiddleCommand setter keeps middleCmd in
        /// step with this field.
        /// </summary>
        private TerminalCommandCodes middleCommand = TerminalCommandCodes.Unknown;

        /// <summary>
        /// Built by the MiddleCommand setter. Setting MiddleCommand back to Unknown leaves the
        /// previous item here, so each caller checks MiddleCommand before using it.
        /// </summary>
        private CommandItem middleCmd = null;

        /// <summary>
        /// Non-null only while the selected row has a non-empty Description.
        /// ProcessButtonsBySelectedItem resets it on every selection change, and while it is set
        /// ProcessFireEvent does not run the middle command.
        /// </summary>
        private CommandItem middleCommandInfo = null;

        /// <summary>
        /// Left-slot command codes, filled from the descriptor in AddCommands or from the
        /// left-buttons table in RecivedTable; with a dynamic left list
        /// ProcessButtonsBySelectedItem clears and refills it on each selection.
        /// </summary>
        private List<TerminalCommandCodes> leftButtons;

        private List<TerminalCommandCodes> rightButtons;

        /// <summary>
        /// Entries shown by the left-slot picker. AddMenuCommands appends one entry for a single
        /// command, or clears it and adds one entry per command plus a cancel entry with an empty
        /// id.
        /// </summary>
        private List<ButtonsListItem> leftExtraCommands = new List<ButtonsListItem>();

        private List<ButtonsListItem> rightExtraCommands = new List<ButtonsListItem>();

        private CustomizingListViewDescriptor viewDescriptor;

        /// <summary>
        /// Settings for the nested info view, kept in a field because InitInternalCustomizinigList
        /// reads them when RaiseShowView calls it back.
        /// </summary>
        private CustomizingListViewDescriptor internalCustomizingListParams;

        /// <summary>
        /// Select command held while the confirmation dialog is open, so BuyCakeConfirmResult can
        /// run it again after a Yes.
        /// </summary>
        private CommandItem commandByCake;

        /// <summary>
        /// True only while BuyCakeConfirmResult replays commandByCake, so ProcessMenuCommand does
        /// not ask for confirmation a second time.
        /// </summary>
        private bool skipConfirmForBuyCake;

        /// <summary>
        /// Start of the current 60-second tag refresh window used by OnPaint; MinValue means the
        /// window has not started.
        /// </summary>
        private DateTime tagsDelta = DateTime.MinValue;

        /// <summary>
        /// Rows of the left-buttons table in reverse table order, because RecivedTable inserts each
        /// row at index 0.
        /// </summary>
        private List<DinamicMenuItemDescriptor> leftCommandElements = new List<DinamicMenuItemDescriptor>();

        /// <summary>
        /// Tag2 values from descriptor table-row items, keyed by row id, held until RecivedTableRow
        /// receives the row and copies them onto it.
        /// </summary>
        private Dictionary<string, int> rowIdToTag2Map = new Dictionary<string, int>();

        /// <summary>
        /// ShortStringValue of descriptor table-row items, keyed by row id; RecivedTableRow writes
        /// it into the arriving row's Description.
        /// </summary>
        private Dictionary<string, string> rowIdToShortStringValueMap = new Dictionary<string, string>();

        /// <summary>
        /// The base is built with empty settings. SetCustomListParams must run before painting,
        /// selection changes or command handling, because all of them dereference viewDescriptor.
        /// </summary>
        public ViewCustomizingList()
            : base(false, -1, string.Empty, null, null, string.Empty)
        {
            this.List.AllowSelection = true;
            // Each selection change recomputes the left and middle slots for the newly selected
            // row.
            this.List.OnSelectionChanged += new ItemEventHandler(List_OnSelectionChanged);
        }

        private void List_OnSelectionChanged(OwnerDrawListItem selectedItem)
        {
            this.ProcessButtonsBySelectedItem(selectedItem);
        }

        #region Properties

        /// <summary>
        /// When true, List_OnSelect acts only on a row that was already selected, so the first tap
        /// selects a row and a second tap fires it.
        /// </summary>
        public bool UseDoubleSelect { get; set; }

        /// <summary>
        /// Copied from the descriptor in SetCustomListParams; while true, CallWantCloseView keeps
        /// the view open after a select command.
        /// </summary>
        protected bool DoNotCloseOnSelect { get; set; }

        /// <summary>
        /// The setter builds a new CommandItem only when the value changes to a code other than
        /// Unknown; setting the same code twice builds one item.
        /// </summary>
        public TerminalCommandCodes MiddleCommand
        {
            get
            {
                return this.middleCommand;
            }
            set
            {
                if (this.middleCommand != value)
                {
                    if (value != TerminalCommandCodes.Unknown)
                    {
                        this.middleCmd = new CommandItem((int)value);
                    }

                    this.middleCommand = value;
                }
            }
        }

        /// <summary>
        /// Plain reference assignment. When the descriptor has IsDinamicLeftButtonsList, this list
        /// must not be null, because ProcessButtonsBySelectedItem clears and refills it in place.
        /// </summary>
        public List<TerminalCommandCodes> LeftButtons
        {
            get
            {
                return this.leftButtons;
            }
            set
            {
                if (this.leftButtons != value)
                {
                    this.leftButtons = value;
                }
            }
        }

        public List<TerminalCommandCodes> RightButtons
        {
            get
            {
                return this.rightButtons;
            }
            set
            {
                if (this.rightButtons != value)
                {
                    this.rightButtons = value;
                }
            }
        }

        public List<ButtonsListItem> LeftExtraCommands
        {
            get
            {
                return this.leftExtraCommands;
            }
            set
            {
                if (this.leftExtraCommands != value)
                {
                    this.leftExtraCommands = value;
                }
            }
        }

        public List<ButtonsListItem> RightExtraCommands
        {
            get
            {
                return this.rightExtraCommands;
            }
            set
            {
                if (this.rightExtraCommands != value)
                {
                    this.rightExtraCommands = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Unsubscribing with a new delegate works because delegates compare equal by target and
        /// method. Every event is cleared so that its subscribers are released before the base
        /// closes the view.
        /// </summary>
        public override void CloseView()
        {
            this.List.OnSelectionChanged -= new ItemEventHandler(this.List_OnSelectionChanged);

            this.OnListItemSelected = null;
            this.OnCustomListItemSelected = null;
            this.OnGetTable = null;
            this.OnGetTableRow = null;
            this.OnAddWaitTableInfo = null;
            this.OnAddWaitTableRowInfo = null;
            this.OnCheckIsWaiting = null;
            this.OnWaiting = null;

            base.CloseView();
        }

        /// <summary>
        /// Passes only the row id to OnCustomListItemSelected and does not close the view; the
        /// two-argument overload below is a separate method.
        /// </summary>
        protected override void ProcessSelectedListItem(OwnerDrawListItem selectedItem)
        {
            if (this.OnCustomListItemSelected != null)
            {
                this.OnCustomListItemSelected(selectedItem.Id);
            }
        }

        /// <summary>
        /// Returns false without acting while fewer than COMMANDS_TIMEOUT_MILLISEC milliseconds
        /// have passed since the last command. A rejected press returns before the try block, so it
        /// does not restart the window; an accepted press restarts it in the finally block,
        /// whatever branch ran.
        /// </summary>
        protected override bool ProcessFireEvent()
        {
            if ((CustomizingForm.lastProcessCommandTimestamp != DateTime.MinValue) &&
                ((TerminalTimeUtils.GetCurrentTime() - CustomizingForm.lastProcessCommandTimestamp).TotalMilliseconds < TerminalTimeUtils.COMMANDS_TIMEOUT_MILLISEC))
            {
                return false;
            }

            try
            {
                // The centre key runs the first match: the middle command unless the middle key
                // shows the info command, then the single left command when there are several
                // right ones, then whichever single left or right command is the only select
                // command. If both single commands are select commands, or neither is, the base
                // class handles it.
                if (this.MiddleCommand != TerminalCommandCodes.Unknown && this.middleCommandInfo == null)
                {
                    this.ProcessMenuCommand(this.viewDescriptor.ListId, this.middleCmd);

                    return true;
                }
                else if (this.LeftExtraCommands.Count == 1 && this.RightExtraCommands.Count > 1)
                {
                    this.ProcessMenuCommand(this.viewDescriptor.ListId, this.LeftExtraCommands[0]);

                    return true;
                }
                else if (this.LeftExtraCommands.Count == 1 && this.RightExtraCommands.Count == 1)
                {
                    // The codes are read back from item ids, which AddMenuCommands and
                    // ProcessButtonsBySelectedItem write as integer strings.
                    TerminalCommandCodes cmd0 = (TerminalCommandCodes)LeftExtraCommands[0].IdAsInt;
                    TerminalCommandCodes cmd1 = (TerminalCommandCodes)RightExtraCommands[0].IdAsInt;
                    if (cmd0.IsSelectCommand() && !cmd1.IsSelectCommand())
                    {
                        this.ProcessMenuCommand(this.viewDescriptor.ListId, this.LeftExtraCommands[0]);

                        return true;
                    }
                    else if (!cmd0.IsSelectCommand() && cmd1.IsSelectCommand())
                    {
                        this.ProcessMenuCommand(this.viewDescriptor.ListId, this.RightExtraCommands[0]);

                        return true;
                    }
                }

                return base.ProcessFireEvent();
            }
            finally
            {
                // The timestamp is a static shared with menuBar_MenuBarItemSelected and with every
                // other CustomizingForm, so one throttle window covers all of them.
                CustomizingForm.lastProcessCommandTimestamp = TerminalTimeUtils.GetCurrentTime();
            }
        }

        /// <summary>
        /// Rebuilds the left slot when the left list is dynamic, then picks the middle slot from
        /// the selected row. A row with a Description always gets the info command in the middle
        /// slot instead.
        /// </summary>
        private void ProcessButtonsBySelectedItem(IViewListElement selectedItem)
        {
            this.middleCommandInfo = null;
            TerminalCommandCodes currDinamicMiddleCommand = TerminalCommandCodes.Unknown;
            if (this.viewDescriptor.IsDinamicLeftButtonsList)
            {
                this.LeftExtraCommands.Clear();
                this.LeftButtons.Clear();
                foreach (var item in this.leftCommandElements)
                {
                    // Keeps each command whose Tag is not above the row's Tag. For example, a row
                    // with Tag 2 and commands tagged 1 and 3 keeps only the command tagged 1.
                    if (item.Tag <= selectedItem.Tag)
                    {
                        this.LeftButtons.Add((TerminalCommandCodes)item.Id);
                        this.LeftExtraCommands.Add(new ButtonsListItem(item.Id.ToString(), item.Name));
                    }
                }

                // If no command qualifies, the last element is used, which is the first row of the
                // table because RecivedTable inserts rows in reverse.
                if (this.LeftButtons.Count == 0 && this.leftCommandElements.Count > 0)
                {
                    var item = this.leftCommandElements[this.leftCommandElements.Count - 1];
                    this.LeftButtons.Add((TerminalCommandCodes)item.Id);
                    this.LeftExtraCommands.Add(new ButtonsListItem(item.Id.ToString(), item.Name));
                }

                // With exactly one left command and a dynamic middle button, that command moves to
                // the middle slot and the left slot is emptied. With several, the last one is
                // copied to the middle slot and also stays on the left.
                if (string.IsNullOrEmpty(selectedItem.Description))
                {
                    if (this.LeftButtons.Count == 1 && this.viewDescriptor.IsDinamicMiddleButton)
                    {
                        currDinamicMiddleCommand = this.LeftButtons[0];

                        this.LeftExtraCommands.Clear();
                        this.LeftButtons.Clear();
                    }
                    else if (this.viewDescriptor.IsDinamicMiddleButton && this.LeftButtons.Count > 0)
                    {
                        currDinamicMiddleCommand = this.LeftButtons[this.LeftButtons.Count - 1];
                    }
                }

                // Cleared again because AddMenuCommands appends to the list; with LeftButtons
                // empty the left slot ends up blank with result Unknown.
                this.LeftExtraCommands.Clear();
                this.AddMenuCommands(0, this.viewDescriptor.IdLeftButtonsTable, this.LeftButtons, this.LeftExtraCommands);
            }

            if (string.IsNullOrEmpty(selectedItem.Description))
            {
                // A non-zero Tag2 names a command, and it becomes the middle command only if it is
                // also one of the left buttons.
                if ((int)selectedItem.Tag2 != 0 && this.LeftButtons != null && this.LeftButtons.Contains((TerminalCommandCodes)selectedItem.Tag2))
                {
                    this.MiddleCommand = (TerminalCommandCodes)selectedItem.Tag2;

                    // A null extra-command list means only the slot text and result are set; an
                    // Unknown command clears the slot.
                    this.AddMenuCommands(this.MiddleMenuIndex, -1, new List<TerminalCommandCodes>() { this.MiddleCommand }, null);
                }
                else if (this.viewDescriptor.IsDinamicMiddleButton)
                {
                    // currDinamicMiddleCommand stays Unknown when the left list is not dynamic or
                    // has no buttons, and then the middle slot is cleared.
                    this.MiddleCommand = currDinamicMiddleCommand;

                    this.AddMenuCommands(this.MiddleMenuIndex, -1, new List<TerminalCommandCodes>() { this.MiddleCommand }, null);
                }
            }
            else
            {
                // MiddleCommand keeps its value, but the slot now shows the info text and carries
                // INFO_COMMAND_ID as its result.
                this.middleCommandInfo = new CommandItem(INFO_COMMAND_ID,
                    ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_INFO_SHORT));

                this.MenuBar.Items[this.MiddleMenuIndex].ItemResult = this.middleCommandInfo.IdAsInt;
                this.MenuBar.Items[this.MiddleMenuIndex].Text = this.middleCommandInfo.Text;
            }
        }

        /// <summary>
        /// Slot 1 normally; when inverted, the last slot on screen. With three slots on screen and
        /// inversion, the middle is at index 2 and the right at index 1.
        /// </summary>
        private int MiddleMenuIndex
        {
            get
            {
                if (this.InvertMiddleAndRightButtons)
                {
                    return (int)this.MenuBar.MenuItemsOnScreen - 1;
                }

                return 1;
            }
        }

        /// <summary>
        /// Mirror of MiddleMenuIndex: the last slot on screen normally, slot 1 when inverted.
        /// </summary>
        private int RightMenuIndex
        {
            get
            {
                if (this.InvertMiddleAndRightButtons)
                {
                    return 1;
                }

                return (int)this.MenuBar.MenuItemsOnScreen - 1;
            }
        }

        /// <summary>
        /// For the list whose IdList is 1, a select command first asks for confirmation and runs
        /// only through BuyCakeConfirmResult. Other select commands are resolved against the list's
        /// rows, and any other command goes to the base.
        /// </summary>
        protected override void ProcessMenuCommand(int idOperation, CommandItem command)
        {
            if (this.IdList == 1 && ((TerminalCommandCodes)command.IdAsInt).IsSelectCommand())
            {
                this.commandByCake = command;
                if (!this.skipConfirmForBuyCake)
                {
                    this.ShowAskMessage(
                        ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_BUY_CAKE),
                        ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_BUY_CAKE_CONFIRM),
                        ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_YES),
                        ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_NO),
                        BuyCakeConfirmResult);

                    // The command is not run now; it runs only if the user answers Yes.
                    return;
                }
            }

            if (((TerminalCommandCodes)command.IdAsInt).IsSelectCommand())
            {
                // Example traces: three rows with none selected show a warning; one row with none
                // selected skips this branch, and the next branch sends that row. If SelectedItems
                // is null and there is not exactly one row, nothing happens.
                if (this.List.SelectedItems != null && (this.List.SelectedItems.Count > 0 || (this.List.Items != null && this.List.Items.Count != 1)))
                {
                    if (this.List.SelectedItems.Count == 0)
                    {
                        Program.statesController.CurrentRepresenterForTerminalState.ShowWarning("Не выбрано ни одного элемента");
                        return;
                    }

                    this.ProcessSelectedListItemForce(this.List.SelectedItems.Count > 0 ? this.List.SelectedItems : null, (TerminalCommandCodes)command.IdAsInt);
                    return;
                }

                if (this.List.Items != null && this.List.Items.Count == 1)
                {
                    List<IViewListElement> selItems = new List<IViewListElement>();
                    selItems.Add(this.List.Items[0]);
                    this.ProcessSelectedListItemForce(selItems, (TerminalCommandCodes)command.IdAsInt);
                    return;
                }
            }
            else
            {
                base.ProcessMenuCommand(idOperation, command);
            }
        }

        /// <summary>
        /// With UseDoubleSelect, only a tap on a row whose state was already Selected fires;
        /// otherwise every tap fires.
        /// </summary>
        protected override void List_OnSelect(OwnerDrawListItem selectedItem, DrawItemState prevState)
        {
            if (this.UseDoubleSelect)
            {
                if (prevState == DrawItemState.Selected)
                {
                    this.ProcessSelectedListItem(selectedItem, false);
                }
            }
            else
            {
                this.ProcessSelectedListItem(selectedItem, false);
            }
        }

        /// <summary>
        /// Runs the same path as the centre key, ProcessFireEvent, with its throttle. The rows
        /// acted on come from the list's current selection.
        /// </summary>
        protected void ProcessSelectedListItem(OwnerDrawListItem selectedItem, bool selectMode2)
        {
            this.ProcessFireEvent();
        }

        /// <summary>
        /// A null selection sends an empty id list. The view asks to close afterwards even when
        /// OnListItemSelected has no subscriber, unless DoNotCloseOnSelect is set.
        /// </summary>
        protected void ProcessSelectedListItemForce(List<IViewListElement> selectedItems, TerminalCommandCodes selectedCommandCode)
        {
            if (this.OnListItemSelected != null)
            {
                List<string> ids = new List<string>();
                if (selectedItems != null)
                {
                    foreach (var item in selectedItems)
                    {
                        ids.Add(item.Id);
                    }
                }

                this.OnListItemSelected(this.IdList, ids, selectedCommandCode);
            }

            this.CallWantCloseView();
        }

        private void CallWantCloseView()
        {
            if (!this.DoNotCloseOnSelect)
            {
                WantCloseView();
            }
        }

        /// <summary>
        /// Every paint raises OnCheckIsWaiting. With ShowTagAsTime, the first paint starts a
        /// window, and a paint more than 60 seconds later calls ChangeTags(-1) and resets the
        /// window. Math.Abs also covers a clock that moves backwards, and the refresh happens only
        /// when the view repaints.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (this.OnCheckIsWaiting != null)
            {
                this.OnCheckIsWaiting(this, null);
            }

            if (this.viewDescriptor.ShowTagAsTime)
            {
                DateTime currTime = TerminalTimeUtils.GetCurrentTime();

                if (this.tagsDelta == DateTime.MinValue)
                {
                    this.tagsDelta = currTime;
                }
                else
                {
                    if (Math.Abs((currTime - this.tagsDelta).TotalSeconds) > 60)
                    {
                        this.List.ChangeTags(-1);
                        this.tagsDelta = DateTime.MinValue;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null both when nobody subscribes and when the subscriber has no data; callers
        /// treat null as not ready and raise OnWaiting(true).
        /// </summary>
        private TerminalTableDataInfo_Table GetTable(short idTable, int dataHash, bool checkHash)
        {
            if (this.OnGetTable != null)
            {
                return this.OnGetTable(idTable, dataHash, checkHash);
            }

            return null;
        }

        private TerminalTableDataInfo_Row GetTableRow(short idTable, string idRow, byte dataHash, bool checkHash)
        {
            if (this.OnGetTableRow != null)
            {
                return this.OnGetTableRow(idTable, idRow, dataHash, checkHash);
            }

            return null;
        }

        private void RaiseWaiting(bool isWaiting)
        {
            if (this.OnWaiting != null)
            {
                this.OnWaiting(isWaiting);
            }
        }

        /// <summary>
        /// Changes the incoming row: stored Tag2 and ShortStringValue overrides replace its values
        /// before it is appended. The row is preselected when its id matches DefultItem, ignoring
        /// case, so rows appear in the order they arrive.
        /// </summary>
        public void RecivedTableRow(TerminalTableDataInfo_Row row)
        {
            if (this.rowIdToTag2Map.ContainsKey(row.IdRow))
            {
                row.Tag2 = this.rowIdToTag2Map[row.IdRow];
            }

            if (this.rowIdToShortStringValueMap.ContainsKey(row.IdRow))
            {
                row.Description = this.rowIdToShortStringValueMap[row.IdRow];
            }

            this.List.Items.Add(new OwnerDrawListItem(row.IdRow, row.Data)
            {
                ItemState = (!string.IsNullOrEmpty(this.viewDescriptor.DefultItem) && this.viewDescriptor.DefultItem.Equals(row.IdRow, StringComparison.CurrentCultureIgnoreCase))
                    ? DrawItemState.Selected
                    : DrawItemState.Active,
                Tag = row.Tag,
                Tag2 = row.Tag2,
                Description = row.Description
            });
        }

        /// <summary>
        /// The table id is ignored; the row goes to the single-argument overload.
        /// </summary>
        public void RecivedTableRow(short idTable, TerminalTableDataInfo_Row row)
        {
            this.RecivedTableRow(row);
        }

        public void RecivedTable(short idTable, TerminalTableDataInfo_Table table)
        {
            this.RecivedTable(table);
        }

        /// <summary>
        /// Dispatches on the table id. The left-buttons table rebuilds the left slot, the
        /// right-buttons table rebuilds the right slot, and any other table appends its rows from
        /// TablesStorage to the list.
        /// </summary>
        public void RecivedTable(TerminalTableDataInfo_Table table)
        {
            if (table.IdTable == this.viewDescriptor.IdLeftButtonsTable)
            {
                this.leftButtons = new List<TerminalCommandCodes>();
                this.leftCommandElements.Clear();

                foreach (var item in table.Rows)
                {
                    // A text is added only when none is registered for the code, so the first text
                    // for a code wins in both ButtonTexts and the descriptor's ButtonText.
                    if (!this.ButtonTexts.ContainsKey((TerminalCommandCodes)item.KeyValueAsInt))
                    {
                        this.ButtonTexts.Add((TerminalCommandCodes)item.KeyValueAsInt, item.StringValue);
                    }

                    var newItem = new DinamicMenuItemDescriptor(item.KeyValueAsInt, item.Tag, item.StringValue);
                    // Inserted at index 0, so leftCommandElements ends up in reverse table order
                    // while leftButtons keeps table order.
                    this.leftCommandElements.Insert(0, newItem);

                    if (this.viewDescriptor.ButtonText != null && !this.viewDescriptor.ButtonText.ContainsKey((TerminalCommandCodes)newItem.Id))
                    {
                        this.viewDescriptor.ButtonText.Add((TerminalCommandCodes)newItem.Id, newItem.Name);
                    }

                    this.leftButtons.Add((TerminalCommandCodes)newItem.Id);
                }

                // Passed by ref, so ProcessHideCommands may replace the list before the slot is
                // built from it.
                this.ProcessHideCommands(ref this.leftButtons);

                this.AddMenuCommands(0, this.viewDescriptor.IdLeftButtonsTable, this.leftButtons, this.leftExtraCommands);

                // The middle command is written again to slot 1, a fixed index here rather than
                // MiddleMenuIndex, unless the middle button is dynamic.
                if (this.MiddleCommand != TerminalCommandCodes.Unknown && !this.viewDescriptor.IsDinamicMiddleButton)
                {
                    this.AddMenuCommands(1, -1, new List<TerminalCommandCodes>() { this.MiddleCommand }, null);
                }
            }
            else if (table.IdTable == this.viewDescriptor.IdRightButtonsTable)
            {
                this.rightButtons = new List<TerminalCommandCodes>();
                foreach (var item in table.Rows)
                {
                    if (!this.ButtonTexts.ContainsKey((TerminalCommandCodes)item.KeyValueAsInt))
                    {
                        this.ButtonTexts.Add((TerminalCommandCodes)item.KeyValueAsInt, item.StringValue);
                    }

                    var newItem = new DinamicMenuItemDescriptor(item.KeyValueAsInt, item.Tag, item.StringValue);

                    if (this.viewDescriptor.ButtonText != null && !this.viewDescriptor.ButtonText.ContainsKey((TerminalCommandCodes)newItem.Id))
                    {
                        this.viewDescriptor.ButtonText.Add((TerminalCommandCodes)newItem.Id, newItem.Name);
                    }

                    this.rightButtons.Add((TerminalCommandCodes)item.KeyValueAsInt);
                    if (this.MiddleCommand != TerminalCommandCodes.Unknown && !this.viewDescriptor.IsDinamicMiddleButton)
                    {
                        this.AddMenuCommands(1, -1, new List<TerminalCommandCodes>() { this.MiddleCommand }, null);
                    }
                }

                this.ProcessHideCommands(ref this.rightButtons);

                // The right slot is the last on-screen index, whatever the inversion setting.
                this.AddMenuCommands(MenuBar.MenuItemsOnScreen - 1, viewDescriptor.IdRightButtonsTable, this.rightButtons, this.rightExtraCommands);
            }
            else
            {
                // Rows come from TablesStorage by id, not from the table argument, and are
                // appended with the same DefultItem preselection as RecivedTableRow.
                List<TerminalTableDataInfo_Row> list = TablesStorage.GetTableRows((short)table.IdTable);
                foreach (TerminalTableDataInfo_Row row in list)
                {
                    this.List.Items.Add(new OwnerDrawListItem(row.IdRow, row.Data)
                    {
                        ItemState = (!string.IsNullOrEmpty(this.viewDescriptor.DefultItem) && this.viewDescriptor.DefultItem.Equals(row.IdRow, StringComparison.CurrentCultureIgnoreCase))
                            ? DrawItemState.Selected
                            : DrawItemState.Active,
                        Tag = row.Tag,
                        Tag2 = row.Tag2,
                        Description = row.Description
                    });
                }
            }
        }

        /// <summary>
        /// Sets the caption, then adds indicator items first and the descriptor's list items after
        /// them. Table and table-row items only register interest and request data; this method
        /// adds nothing for them, and their rows enter the list through RecivedTable and
        /// RecivedTableRow.
        /// </summary>
        private void FillListContent(CustomizingListViewDescriptor customListDescriptor, string idSelectedItem)
        {
            this.Caption = customListDescriptor.Caption;

            if (customListDescriptor.Indicators != null)
            {
                int i = 0;
                foreach (var indicator in customListDescriptor.Indicators)
                {
                    // Indicator ids are their positions as strings: "0", "1" and so on.
                    string id = i.ToString();

                    OwnerDrawListItem_Indicator item = new OwnerDrawListItem_Indicator(id, indicator, this.List.Items);
                    i++;
                    // Any indicator state change raises the SET_SIGNAL_INDICATOR signal.
                    item.OnChangeState += indicator_OnChangeState;
                    this.List.Items.Add(item);
                }
            }

            var items = customListDescriptor.ListItems;

            if (items != null && items.Count > 0)
            {
                foreach (var item in items)
                {
                    if (item is CustomListItem_TableRow)
                    {
                        var itemAsTableRow = (CustomListItem_TableRow)item;

                        this.RaiseAddWaitTableRowInfo((short)itemAsTableRow.IdTable, itemAsTableRow.IdRow);
                        // Only positive Tag2 values are remembered, and an earlier entry for the
                        // same row id is replaced, so the last occurrence wins.
                        if (itemAsTableRow.Tag2 > 0)
                        {
                            if (this.rowIdToTag2Map.ContainsKey(itemAsTableRow.IdRow))
                            {
                                this.rowIdToTag2Map.Remove(itemAsTableRow.IdRow);
                            }

                            this.rowIdToTag2Map.Add(itemAsTableRow.IdRow, itemAsTableRow.Tag2);
                        }

                        if (!string.IsNullOrEmpty(itemAsTableRow.ShortStringValue))
                        {
                            if (this.rowIdToShortStringValueMap.ContainsKey(itemAsTableRow.IdRow))
                            {
                                this.rowIdToShortStringValueMap.Remove(itemAsTableRow.IdRow);
                            }

                            this.rowIdToShortStringValueMap.Add(itemAsTableRow.IdRow, itemAsTableRow.ShortStringValue);
                        }

                        // The byte cast keeps the low 8 bits of DataHash; for example, 300 becomes
                        // 44.
                        var row = GetTableRow((short)itemAsTableRow.IdTable, itemAsTableRow.IdRow, (byte)itemAsTableRow.DataHash, true);
                        if (row == null)
                        {
                            this.RaiseWaiting(true);
                        }
                    }
                    else if (item is CustomListItem_Table)
                    {
                        var itemAsTable = (CustomListItem_Table)item;

                        // This view registers itself as the listener, so the table later reaches
                        // RecivedTable.
                        this.RaiseAddWaitTableInfo((short)itemAsTable.IdTable, this);
                        var table = GetTable((short)itemAsTable.IdTable, itemAsTable.DataHash, true);

                        if (table == null)
                        {
                            this.RaiseWaiting(true);
                        }
                    }
                    else if (item is CustomListItem_CheckBox)
                    {
                        var itemAsCheckBox = (CustomListItem_CheckBox)item;

                        this.List.Items.Add(new OwnerDrawListItem_CheckedValue(item.KeyValue, item.StringValue, itemAsCheckBox.IsChecked));
                    }
                    else
                    {
                        // cliveItem is null for items that are not CustomListItem, and those get
                        // image id 0. The display text is ShortStringValue when present, otherwise
                        // StringValue.
                        var cliveItem = item as CustomListItem;
                        this.List.Items.Add(new OwnerDrawListItem(item.KeyValue, string.IsNullOrEmpty(item.ShortStringValue) ? item.StringValue : item.ShortStringValue)
                        {
                            ItemState = (!string.IsNullOrEmpty(idSelectedItem) && idSelectedItem.Equals(item.KeyValue, StringComparison.CurrentCultureIgnoreCase))
                                ? DrawItemState.Selected
                                : DrawItemState.Active,
                            ShowTagAsTime = this.viewDescriptor.ShowTagAsTime,
                            Tag = item.Tag,
                            Tag2 = item.Tag2,
                            Description = string.IsNullOrEmpty(item.ShortStringValue) ? item.ShortStringValue : item.StringValue,
                            IdImage = cliveItem != null ? this.ConvertItemTypeTpImageId(cliveItem.Type) : 0
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Two item types map to image resource ids, and every other type maps to 0.
        /// </summary>
        private int ConvertItemTypeTpImageId(CustomListItem.CustomListItemType type)
        {
            switch (type)
            {
                case CustomListItem.CustomListItemType.Yandex:
                    return (int)TerminalResourceItemIds.Image_WM_Yandex;
                case CustomListItem.CustomListItemType.Exchange:
                    return (int)TerminalResourceItemIds.Image_WM_Exchange;
                default:
                    return 0;
            }
        }

        void indicator_OnChangeState(object sender, EventArgs e)
        {
            this.RaiseSignal(SignalForTerminal.SET_SIGNAL_INDICATOR);
        }

        private void RaiseAddWaitTableRowInfo(short idTable, string idRow)
        {
            if (this.OnAddWaitTableRowInfo != null)
            {
                this.OnAddWaitTableRowInfo(idTable, idRow);
            }
        }

        private void RaiseAddWaitTableInfo(short idTable, ITableInfoListener listener)
        {
            if (this.OnAddWaitTableInfo != null)
            {
                this.OnAddWaitTableInfo(idTable, listener);
            }
        }

        /// <summary>
        /// Null until SetCustomListParams runs.
        /// </summary>
        public CustomizingListViewDescriptor ViewDescriptor
        {
            get
            {
                return viewDescriptor;
            }
        }

        /// <summary>
        /// The descriptor is stored first because AddCommands, AddMenuCommands and FillListContent
        /// all read viewDescriptor. With no button tables, no left buttons and more than one right
        /// button, the descriptor itself is changed: right [A, B, C] becomes left [A] and right [B,
        /// C].
        /// </summary>
        public void SetCustomListParams(CustomizingListViewDescriptor customListDescriptor)
        {
            this.viewDescriptor = customListDescriptor;

            if (viewDescriptor.IdLeftButtonsTable <= 0 && viewDescriptor.IdRightButtonsTable <= 0)
            {
                if (viewDescriptor.LeftButtons == null || viewDescriptor.LeftButtons.Count == 0)
                {
                    if (viewDescriptor.RightButtons != null && viewDescriptor.RightButtons.Count > 1)
                    {
                        viewDescriptor.LeftButtons = new List<TerminalCommandCodes>() { viewDescriptor.RightButtons[0] };
                        viewDescriptor.RightButtons.RemoveAt(0);
                    }
                }
            }
            this.IsAllowChangeIsDisabledFlag = this.viewDescriptor.SignalOnDisconnect;

            AddButtonTexts(customListDescriptor.ButtonText);

            // Buttons are built before the list is filled; selection-driven slot changes only
            // happen later, when the list raises a selection change.
            AddCommands(customListDescriptor.LeftButtons, customListDescriptor.MiddleButton, customListDescriptor.RightButtons, customListDescriptor.IsDinamicMiddleButton, customListDescriptor.IsDinamicLeftButtonsList, customListDescriptor.IdLeftButtonsTable, customListDescriptor.LeftButtonsTableHash, customListDescriptor.IdRightButtonsTable, customListDescriptor.RightButtonsTableHash, customListDescriptor.InvertRightAndMiddleCommands);
            this.List.AllowSelection = customListDescriptor.ShowCursor;
            this.List.ShowTagAsTime = customListDescriptor.ShowTagAsTime;

            FillListContent(customListDescriptor, customListDescriptor.DefultItem);

            // идентификатор list
            this.IdList = customListDescriptor.ListId;
            this.DoNotCloseOnSelect = customListDescriptor.DoNotCloseOnSelect;
        }

        /// <summary>
        /// On Yes the held command is replayed with the confirmation skipped. The finally block
        /// clears the flag even if the command throws, so the next select asks again; any other
        /// answer drops the command.
        /// </summary>
        private void BuyCakeConfirmResult(DialogResult result)
        {
            if (result == DialogResult.Yes)
            {
                this.skipConfirmForBuyCake = true;
                try
                {
                    ProcessMenuCommand(this.viewDescriptor.ListId, this.commandByCake);
                }
                finally
                {
                    this.skipConfirmForBuyCake = false;
                }
            }
        }

        /// <summary>
        /// Uses the same throttle as ProcessFireEvent. Slots are checked in this order: left slot
        /// 0, the right slot, the info command, the middle slot, and then the base. Any exception
        /// is reported through ClientExceptionUtils instead of escaping, and the timestamp is
        /// updated in every case that passes the throttle.
        /// </summary>
        protected override void menuBar_MenuBarItemSelected(MenuBarItem barItem)
        {
            if ((CustomizingForm.lastProcessCommandTimestamp != DateTime.MinValue) &&
                ((TerminalTimeUtils.GetCurrentTime() - CustomizingForm.lastProcessCommandTimestamp).TotalMilliseconds < TerminalTimeUtils.COMMANDS_TIMEOUT_MILLISEC))
            {
                return;
            }

            try
            {
                // Slots are matched by reference against the menu bar's items.
                if (barItem == this.MenuBar.Items[0])
                {
                    if (this.LeftExtraCommands != null && this.LeftExtraCommands.Count >= 1)
                    {
                        if (this.LeftExtraCommands.Count == 1)
                        {
                            this.ProcessMenuCommand(this.viewDescriptor.ListId, this.LeftExtraCommands[0]);
                        }
                        else
                        {
                            // The picker returns the chosen entry's id, and the cancel entry has
                            // an empty id, so cancelling runs nothing. Focus goes back to this
                            // view after the dialog.
                            var selectedCommand = ButtonsMenuForm.ShowDlg(this.HostForm, 2, Program.taxiClientController.Options, this.LeftExtraCommands);
                            this.Focus();

                            if (!string.IsNullOrEmpty(selectedCommand))
                            {
                                foreach (CommandItem cmd in this.LeftExtraCommands)
                                {
                                    // Ids are compared ignoring case, and only the first match
                                    // runs.
                                    if (cmd.Id.Equals(selectedCommand, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        this.ProcessMenuCommand(this.viewDescriptor.ListId, cmd);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (barItem == this.MenuBar.Items[RightMenuIndex])
                {
                    if (this.RightExtraCommands != null && this.RightExtraCommands.Count >= 1)
                    {
                        if (this.RightExtraCommands.Count == 1)
                        {
                            this.ProcessMenuCommand(this.viewDescriptor.ListId, this.RightExtraCommands[0]);
                            // Only the single-command right path closes the view itself, unless
                            // DoNotCloseOnSelect is set; the picker path does not.
                            if (!this.viewDescriptor.DoNotCloseOnSelect)
                            {
                                this.CloseView();
                            }
                        }
                        else
                        {
                            var selectedCommand = ButtonsMenuForm.ShowDlg(this.HostForm, 2, Program.taxiClientController.Options, this.RightExtraCommands);
                            this.Focus();

                            if (!string.IsNullOrEmpty(selectedCommand))
                            {
                                foreach (CommandItem cmd in this.RightExtraCommands)
                                {
                                    if (cmd.Id.Equals(selectedCommand, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        this.ProcessMenuCommand(this.viewDescriptor.ListId, cmd);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (this.middleCommandInfo != null && barItem.ItemResult == this.middleCommandInfo.IdAsInt && this.List.SelectedItem != null)
                {
                    var view = new ViewCustomizingList();
                    this.internalCustomizingListParams = this.viewDescriptor.Clone();
                    this.internalCustomizingListParams.RefreshQueryInterval = 0;
                    this.internalCustomizingListParams.InvertRightAndMiddleCommands = true;
                    this.internalCustomizingListParams.ListItems = new IdStringUniqueCollection();
                    this.internalCustomizingListParams.IdRightButtonsTable = 0;
                    this.internalCustomizingListParams.RightButtonsTableHash = 0;
                    this.internalCustomizingListParams.DefultItem = this.List.SelectedItem.Id;
                    this.internalCustomizingListParams.RightButtons = new List<TerminalCommandCodes>() { TerminalCommandCodes.SPECIAL_COMMAND_CLOSE };
                    this.internalCustomizingListParams.ListItems.Add(new IdString(this.List.SelectedItem.Id, this.List.SelectedItem.Description) { Tag = this.List.SelectedItem.Tag, Tag2 = this.List.SelectedItem.Tag2 });

                    // The nested view gets internalCustomizingListParams through the
                    // InitInternalCustomizinigList callback.
                    this.RaiseShowView(view, InitInternalCustomizinigList);
                }
                else if (this.MiddleCommand != TerminalCommandCodes.Unknown && barItem == this.MenuBar.Items[this.MiddleMenuIndex])
                {
                    this.ProcessMenuCommand(this.viewDescriptor.ListId, this.middleCmd);
                }
                else
                {
                    base.menuBar_MenuBarItemSelected(barItem);
                }
            }
            catch (Exception err)
            {
                ClientExceptionUtils.Process(string.Format("Ошибка при обработке команды: {0}", err.Message), err);
            }
            finally
            {
                CustomizingForm.lastProcessCommandTimestamp = TerminalTimeUtils.GetCurrentTime();
            }
        }

        /// <summary>
        /// Views that do not implement ICustomizingListView are shown without these settings.
        /// </summary>
        private void InitInternalCustomizinigList(IClientView viewList)
        {
            if (viewList is ICustomizingListView)
            {
                ((ICustomizingListView)viewList).SetCustomListParams(this.internalCustomizingListParams);
            }
        }

        /// <summary>
        /// A null list, an empty list or a sole Unknown clears the slot. One command sets the slot
        /// text and uses its code as ItemResult, appending one entry to extraCommands if that list
        /// is given. Several commands need a non-null extraCommands and produce ItemResult -2: [A,
        /// B] gives entries [A, B, Cancel]. The single-command path appends without clearing, so
        /// callers reusing a list must clear it first.
        /// </summary>
        private void AddMenuCommands(int menuBarItemNumber, short idTableForCommands, List<TerminalCommandCodes> commandsList, List<ButtonsListItem> extraCommands)
        {
            if (commandsList != null && commandsList.Count > 0 && !(commandsList.Count == 1 && commandsList[0] == TerminalCommandCodes.Unknown))
            {
                if (commandsList.Count == 1)
                {
                    // The configured button text is used, with the code's ToStringWM text as the
                    // fallback.
                    this.MenuBar.Items[menuBarItemNumber].Text = GetCommandText(commandsList[0], commandsList[0].ToStringWM());
                    this.MenuBar.Items[menuBarItemNumber].ItemResult = (int)commandsList[0];

                    if (extraCommands != null)
                    {
                        extraCommands.Add(new ButtonsListItem(((int)commandsList[0]).ToString(), this.MenuBar.Items[menuBarItemNumber].Text));
                    }
                }
                else
                {
                    extraCommands.Clear();

                    #region Commands group
                    if (idTableForCommands > 0)
                    {
                        // The group caption is the command table's name when storage has a named
                        // table; otherwise it is the generic select text for the left table and
                        // the menu text for any other table.
                        var commandTable = TablesStorage.GetTable(idTableForCommands, -1, null, false);
                        if (commandTable != null && !string.IsNullOrEmpty(commandTable.Name))
                        {
                            this.MenuBar.Items[menuBarItemNumber].Text = commandTable.Name;
                        }
                        else
                        {
                            if (idTableForCommands == this.viewDescriptor.IdLeftButtonsTable)
                            {
                                this.MenuBar.Items[menuBarItemNumber].Text = ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_SELECT);
                            }
                            else
                            {
                                this.MenuBar.Items[menuBarItemNumber].Text = ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_MENU);
                            }
                        }
                    }
                    else
                    {
                        this.MenuBar.Items[menuBarItemNumber].Text = ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_MENU);
                    }

                    this.MenuBar.Items[menuBarItemNumber].ItemResult = -2;

                    foreach (TerminalCommandCodes command in commandsList)
                    {
                        extraCommands.Add(new ButtonsListItem(((int)command).ToString(), GetCommandText(command, command.ToStringWM())));
                    }

                    // The cancel entry has an empty id, which the picker reports back as an empty
                    // selection.
                    extraCommands.Add(new ButtonsListItem(string.Empty, ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_CANCEL)));
                    #endregion
                }
            }
            else
            {
                this.MenuBar.Items[menuBarItemNumber].Text = string.Empty;
                this.MenuBar.Items[menuBarItemNumber].ItemResult = (int)TerminalCommandCodes.Unknown;
            }
        }

        /// <summary>
        /// Set only in AddCommands; it swaps the indexes returned by MiddleMenuIndex and
        /// RightMenuIndex.
        /// </summary>
        private bool InvertMiddleAndRightButtons
        {
            get;
            set;
        }

        /// <summary>
        /// Decides the slot count, requests button tables that are not ready, and fills each slot
        /// whose commands are already known. Slots fed by a table are filled later in RecivedTable.
        /// </summary>
        private void AddCommands(List<TerminalCommandCodes> leftButtons, TerminalCommandCodes middleButton, List<TerminalCommandCodes> rightButtons, bool isDinamicMiddleButton,
            bool isDinamicLeftButtonsList,
            short idLeftButtonsTable, int leftButtonsTableHash,
            short idRightButtonsTable, int rightButtonsTableHash, bool invertMiddleAndRightButtons)
        {
            this.InvertMiddleAndRightButtons = invertMiddleAndRightButtons;

            // A middle button that ProcessHideCommands' companion NeedHideCommand rejects is
            // treated as absent.
            if (middleButton != TerminalCommandCodes.Unknown && this.NeedHideCommand(middleButton))
            {
                middleButton = TerminalCommandCodes.Unknown;
            }

            if (middleButton != TerminalCommandCodes.Unknown || isDinamicMiddleButton)
            {
                // Three slots are shown only when there is a middle button, fixed or dynamic.
                this.MenuBar.MenuItemsOnScreen = 3;
            }

            if (leftButtons == null || leftButtons.Count == 0)
            {
                // A table with hash 0 is not requested. While the table is not ready, an Unknown
                // placeholder is added, which AddMenuCommands treats as empty, so the slot stays
                // blank.
                if (idLeftButtonsTable > 0 && leftButtonsTableHash != 0)
                {
                    if (leftButtons == null)
                    {
                        leftButtons = new List<TerminalCommandCodes>();
                    }

                    RaiseAddWaitTableInfo(idLeftButtonsTable, this);

                    var tableInfo = GetTable(idLeftButtonsTable, leftButtonsTableHash, true);
                    if (tableInfo == null)
                    {
                        this.RaiseWaiting(true);
                        leftButtons.Add(TerminalCommandCodes.Unknown);
                    }
                }
            }

            if (rightButtons == null || rightButtons.Count == 0)
            {
                if (idRightButtonsTable > 0 && rightButtonsTableHash != 0)
                {
                    if (rightButtons == null)
                    {
                        rightButtons = new List<TerminalCommandCodes>();
                    }

                    RaiseAddWaitTableInfo(idRightButtonsTable, this);

                    var tableInfo = GetTable(idRightButtonsTable, rightButtonsTableHash, true);
                    if (tableInfo == null)
                    {
                        this.RaiseWaiting(true);
                        rightButtons.Add(TerminalCommandCodes.Unknown);
                    }
                }
            }

            if (idLeftButtonsTable <= 0)
            {
                this.AddMenuCommands(0, -1, leftButtons, this.LeftExtraCommands);
            }
            else
            {
                // With a buttons table, the list is only stored here; the slot itself is built
                // when the table arrives in RecivedTable.
                this.LeftButtons = leftButtons;
                this.ProcessHideCommands(ref this.leftButtons);
            }

            if (idRightButtonsTable <= 0)
            {
                if (this.InvertMiddleAndRightButtons)
                {
                    // When inverted without a right table, the last slot gets the middle button,
                    // or is cleared if that button is Unknown.
                    this.AddMenuCommands((int)MenuBar.MenuItemsOnScreen - 1, -1, new List<TerminalCommandCodes>() { middleButton }, null);
                }
                else
                {
                    this.AddMenuCommands((int)MenuBar.MenuItemsOnScreen - 1, -1, rightButtons, this.RightExtraCommands);
                }
            }
            else
            {
                this.RightButtons = rightButtons;
                this.ProcessHideCommands(ref this.rightButtons);
            }

            // A fixed middle button goes to slot 1. When inverted, the right buttons go to slot 1
            // instead, and the first of them becomes MiddleCommand. For example, right [CLOSE]
            // with middle M puts CLOSE on slot 1 and M on the last slot.
            if ((middleButton != TerminalCommandCodes.Unknown && !isDinamicMiddleButton) || (this.InvertMiddleAndRightButtons && rightButtons != null && rightButtons.Count > 0))
            {
                if (this.InvertMiddleAndRightButtons)
                {
                    this.MiddleCommand = rightButtons != null && rightButtons.Count > 0 ? rightButtons[0] : TerminalCommandCodes.Unknown;
                    this.AddMenuCommands(1, -1, rightButtons, this.RightExtraCommands);
                }
                else
                {
                    this.MiddleCommand = middleButton;
                    this.AddMenuCommands(1, -1, new List<TerminalCommandCodes>() { this.MiddleCommand }, null);
                }
            }
        }

        /// <summary>
        /// Keeps the selection: DefultItem if given, otherwise the currently selected row's id.
        /// Buttons and viewDescriptor stay unchanged, so FillListContent still reads ShowTagAsTime
        /// from the stored descriptor.
        /// </summary>
        public void UpdateContent(CustomizingListViewDescriptor customizingListDescriptor)
        {
            string selectedId = !string.IsNullOrEmpty(customizingListDescriptor.DefultItem) ? customizingListDescriptor.DefultItem : (this.List.SelectedItem != null ? this.List.SelectedItem.Id : string.Empty);
            this.List.Items.Clear();
            FillListContent(customizingListDescriptor, selectedId);

            this.Canvas.OnInvalidate();
        }

        /// <summary>
        /// Rebuilds plain rows only: no indicators, images, table requests or ShowTagAsTime. A row
        /// is preselected when its key matches defultItem, ignoring case.
        /// </summary>
        public void UpdateContent(string defultItem, IdStringUniqueCollection listItems)
        {
            this.List.Items.Clear();

            if (listItems != null && listItems.Count > 0)
            {
                foreach (var item in listItems)
                {
                    this.List.Items.Add(new OwnerDrawListItem(item.KeyValue, string.IsNullOrEmpty(item.ShortStringValue) ? item.StringValue : item.ShortStringValue)
                    {
                        ItemState = (!string.IsNullOrEmpty(defultItem) && defultItem.Equals(item.KeyValue, StringComparison.CurrentCultureIgnoreCase))
                            ? DrawItemState.Selected
                            : DrawItemState.Active,
                        Tag = item.Tag,
                        Tag2 = item.Tag2,
                        Description = string.IsNullOrEmpty(item.ShortStringValue) ? item.ShortStringValue : item.StringValue
                    });
                }
            }

            this.Canvas.OnInvalidate();
        }

        /// <summary>
        /// Applies the updates in order. If an unsupported update type throws, earlier updates stay
        /// applied. item holds the row created by the last Add in the batch.
        /// </summary>
        public void UpdateCustomSelect(List<CustomListItem> updateItems)
        {
            if (updateItems != null)
            {
                OwnerDrawListItem item = null;
                foreach (var upd in updateItems)
                {
                    switch (upd.UpdateType)
                    {
                        case CustomListItemUpdateType.Add:
                            for (int i = 0; i < this.List.Items.Count; i++)
                            {
                                if (this.List.Items[i].Id.Equals(upd.KeyValue, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    // An existing row with the same id is removed first, so the
                                    // insert position is taken from the list after that removal.
                                    this.List.Items.RemoveAt(i);
                                    break;
                                }
                            }

                            // OrderView -1, or any value at or past the end, appends; 0 puts the
                            // row first; anything else inserts at that index. With five rows, 7
                            // appends and 2 makes the row third.
                            if (upd.OrderView == -1)
                            {
                                this.List.Items.Add(item = new OwnerDrawListItem(upd.KeyValue, string.IsNullOrEmpty(upd.ShortStringValue) ? upd.StringValue : upd.ShortStringValue) { Tag = upd.Tag, Tag2 = upd.Tag2, Description = string.IsNullOrEmpty(upd.ShortStringValue) ? upd.ShortStringValue : upd.StringValue });
                            }
                            else
                                if (upd.OrderView == 0)
                                {
                                    this.List.Items.Insert(0, item = new OwnerDrawListItem(upd.KeyValue, string.IsNullOrEmpty(upd.ShortStringValue) ? upd.StringValue : upd.ShortStringValue) { Tag = upd.Tag, Tag2 = upd.Tag2, Description = string.IsNullOrEmpty(upd.ShortStringValue) ? upd.ShortStringValue : upd.StringValue });
                                }
                                else
                                    if (upd.OrderView >= this.List.Items.Count)
                                    {
                                        this.List.Items.Add(item = new OwnerDrawListItem(upd.KeyValue, string.IsNullOrEmpty(upd.ShortStringValue) ? upd.StringValue : upd.ShortStringValue) { Tag = upd.Tag, Tag2 = upd.Tag2, Description = string.IsNullOrEmpty(upd.ShortStringValue) ? upd.ShortStringValue : upd.StringValue });
                                    }
                                    else
                                    {
                                        this.List.Items.Insert(upd.OrderView, item = new OwnerDrawListItem(upd.KeyValue, string.IsNullOrEmpty(upd.ShortStringValue) ? upd.StringValue : upd.ShortStringValue) { Tag = upd.Tag, Tag2 = upd.Tag2, Description = string.IsNullOrEmpty(upd.ShortStringValue) ? upd.ShortStringValue : upd.StringValue });
                                    }
                            break;

                        case CustomListItemUpdateType.Remove:
                            for (int i = 0; i < this.List.Items.Count; i++)
                            {
                                if (this.List.Items[i].Id.Equals(upd.KeyValue, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    // A selected row hands its selection to the previous row, or
                                    // to the next row when it is first. For example, removing a
                                    // selected row at index 0 of 3 selects index 1, which then
                                    // shifts to index 0.
                                    if (this.List.Items[i].ItemState == DrawItemState.Selected)
                                    {
                                        if (i > 0)
                                        {
                                            this.List.SelectItem(i - 1);
                                        }
                                        else
                                            if (this.List.Items.Count > 1)
                                            {
                                                this.List.SelectItem(i + 1);
                                            }
                                    }

                                    this.List.Items.RemoveAt(i);
                                    if (this.List.Items.Count > i)
                                    {
                                        // The row that moved into the removed row's index has its
                                        // metrics reset.
                                        this.List.Items[i].ResetMetrics();
                                    }
                                    break;
                                }
                            }
                            break;

                        case CustomListItemUpdateType.Update:
                            for (int i = 0; i < this.List.Items.Count; i++)
                            {
                                if (this.List.Items[i].Id.Equals(upd.KeyValue, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    // Only the text changes; tags, description and state are kept.
                                    this.List.Items[i].Text = upd.StringValue;
                                    break;
                                }
                            }
                            break;

                        default:
                            throw new NotSupportedException(string.Format("Данный тип обновления списка не поддерживается: {0}", upd.UpdateType));
                    }
                }

                // Indicator rows are not counted when deciding whether a single row remains.
                int notIndicatorItemsCount = 0;
                foreach (var x in this.List.Items)
                {
                    if (!(x is OwnerDrawListItem_Indicator))
                    {
                        notIndicatorItemsCount++;
                    }
                }

                // When exactly one ordinary row remains and the batch added a selectable row, that
                // row becomes the only selected one.
                if (notIndicatorItemsCount == 1 && item != null && item.AllowSelectState)
                {
                    this.List.UnSelectAll();
                    item.ItemState = DrawItemState.Selected;
                }

                this.List.OnInvalidate();
            }
        }

        /// <summary>
        /// Called with the table id and hash; a null result means the data is not ready yet.
        /// </summary>
        public event RequetTableInfoDelegate OnGetTable;

        public event RequetTableRowInfoDelegate OnGetTableRow;

        /// <summary>
        /// Registers a listener for a table that is not ready yet, so that it reaches RecivedTable
        /// later.
        /// </summary>
        public event AddWaitTableInfoDelegate OnAddWaitTableInfo;

        public event AddWaitTableRowInfoDelegate OnAddWaitTableRowInfo;

        /// <summary>
        /// Raised on every paint, with this view as the sender.
        /// </summary>
        public event EventHandler OnCheckIsWaiting;

        /// <summary>
        /// Raised with true whenever a table or row request returns null.
        /// </summary>
        public event WaitingDelegate OnWaiting;

        public event CustomListItemSelectedDelegate OnCustomListItemSelected;

        /// <summary>
        /// Receives the list id, the ids of the chosen rows and the command code.
        /// </summary>
        public event CustomizingListItemSelectedDelegate OnListItemSelected;

        /// <summary>
        /// Returns the stored descriptor, including any change made to it by SetCustomListParams or
        /// RecivedTable.
        /// </summary>
        public CustomizingListViewDescriptor GetCustomListParams()
        {
            return this.ViewDescriptor;
        }
    }
}

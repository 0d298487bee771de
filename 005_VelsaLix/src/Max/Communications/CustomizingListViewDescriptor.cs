/*
 * Holds the settings for one list screen on a terminal: the list and its items, indicators,
 * default item, the middle button, cursor display, refresh interval, the ids and hashes of the
 * left and right button tables, and several display flags. Caption, left and right buttons, button
 * text and the states it shows in are passed to the base class. Clone copies a descriptor by
 * passing every constructor argument back in and then setting the two properties the constructor
 * does not take.
 */
using System;
using System.Collections.Generic;
using GlobalTypes;
using VelsaLix.Terminals;
using TaxiGlobalTypes.Terminals;

namespace Max.Communications
{
    public class CustomizingListViewDescriptor : CustomizingViewDescriptor
    {
        /// <summary>
        /// Stores every argument as given, so ListItems and Indicators refer to the same
        /// collections the caller passed. SignalOnDisconnect is assigned here but is not declared
        /// in this class.
        /// </summary>
        public CustomizingListViewDescriptor(short listId, string caption, IdStringUniqueCollection listItems, List<TerminalCounterItemInfo> indicators,
            string defultItem, List<TerminalCommandCodes> leftButtons, TerminalCommandCodes middleButton, List<TerminalCommandCodes> rightButtons,
            Dictionary<TerminalCommandCodes, string> buttonText, bool showCursor, TerminalState showInState, List<Byte> showInSubStates,
            short refreshQueryInterval,
            short idLeftButtonsTable, int leftButtonsTableHash, short idRightButtonsTable, int rightButtonsTableHash, bool isDinamicLeftButtonsList, bool isDinamicMiddleButton, bool showTagAsTime, bool signalOnDisconnect)
            : base(caption, leftButtons, rightButtons, buttonText, showInState, showInSubStates)
        {
            ListId = listId;
            ListItems = listItems;
            Indicators = indicators;
            DefultItem = defultItem;
            ShowCursor = showCursor;
            RefreshQueryInterval = refreshQueryInterval;
            IdLeftButtonsTable = idLeftButtonsTable;
            LeftButtonsTableHash = leftButtonsTableHash;
            IdRightButtonsTable = idRightButtonsTable;
            RightButtonsTableHash = rightButtonsTableHash;
            IsDinamicLeftButtonsList = isDinamicLeftButtonsList;
            IsDinamicMiddleButton = isDinamicMiddleButton;
            ShowTagAsTime = showTagAsTime;
            MiddleButton = middleButton;
            SignalOnDisconnect = signalOnDisconnect;
        }

        public short ListId { get; set; }
        public IdStringUniqueCollection ListItems { get; set; }
        public string DefultItem { get; set; }
        public bool ShowCursor { get; set; }
        public short RefreshQueryInterval { get; set; }
        public List<TerminalCounterItemInfo> Indicators { get; set; }
        public TerminalCommandCodes MiddleButton { get; set; }
        public short IdLeftButtonsTable { get; set; }
        public int LeftButtonsTableHash { get; set; }
        public short IdRightButtonsTable { get; set; }
        public int RightButtonsTableHash { get; set; }
        public bool IsDinamicLeftButtonsList { get; set; }
        public bool IsDinamicMiddleButton { get; set; }
        public bool ShowTagAsTime { get; set; }

        /// <summary>
        /// The constructor does not set these two flags, so they start as false. Clone has to copy
        /// them on its own.
        /// </summary>
        public bool DoNotCloseOnSelect { get; set; }
        public bool InvertRightAndMiddleCommands { get; set; }

        /// <summary>
        /// Builds the copy through the full constructor, so the copy shares ListItems and
        /// Indicators with the original rather than holding new collections.
        /// </summary>
        public CustomizingListViewDescriptor Clone()
        {
            CustomizingListViewDescriptor cloneVD = new CustomizingListViewDescriptor(
                ListId, Caption, ListItems, Indicators, DefultItem, LeftButtons, MiddleButton, RightButtons, ButtonText, ShowCursor, 
                ShowInState, ShowInSubStates, RefreshQueryInterval, IdLeftButtonsTable, LeftButtonsTableHash, IdRightButtonsTable,
                RightButtonsTableHash, IsDinamicLeftButtonsList, IsDinamicMiddleButton, ShowTagAsTime, SignalOnDisconnect);
            // Without these assignments the copy would get false for both flags, whatever the
            // original holds.
            cloneVD.InvertRightAndMiddleCommands = InvertRightAndMiddleCommands;
            cloneVD.DoNotCloseOnSelect = DoNotCloseOnSelect;
            return cloneVD;
        }
    }
}

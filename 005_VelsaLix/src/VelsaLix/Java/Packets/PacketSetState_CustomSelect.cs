/*
 * Builds and parses the wire form of the terminal's custom-select state, adding button, indicator,
 * list and tag settings on top of the select-any packet it extends. When sending, the Bytes getter
 * takes the base class's sub-packet list and appends one sub-packet for each setting that differs
 * from its default, tagged with one of the ids below. When receiving, DoParseSubPacket reads the
 * type word of one sub-packet, fills the matching property, and hands unknown types to the base
 * class. Defaults are never sent, so after parsing an absent setting keeps its default value.
 * ToString, with GetBtnsList, gives a one-line text summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Communications.Sockets.Packets;

using VelsaLix.Terminals;
using TaxiGlobalTypes.Terminals;

namespace VelsaLix.Java.Packets
{
    public class PacketSetState_CustomSelect : PacketSetState_SelectAny
    {
        
        #region subpackets ids
        /// <summary>
        /// Sub-packet type ids. Bytes writes each one as the first word of a sub-packet, and
        /// DoParseSubPacket's switch matches the same value, so both sides must agree and no id may
        /// repeat.
        /// </summary>
        private const int SUB_PACKET_LEFT_BUTTONS = 6;

        private const int SUB_PACKET_RIGHT_BUTTONS = 7;
        private const int SUB_PACKET_BUTTON_TEXT = 8;
        private const int SUB_PACKET_SELECT_BUTTON_TEXT = 9;
        private const int SUB_PACKET_INDICATORS = 10;
        private const int SUB_PACKET_MIDDLE_BUTTON = 11;
        private const int SUB_PACKET_ID_LIST = 12;
        private const int SUB_PACKET_REFRESH_LIST_INTERVAL = 13;

        /// <summary>
        /// This is the table-based alternative to the explicit left button list. It carries an
        /// Int16 table id, followed by the table's Int32 hash under its own id.
        /// </summary>
        private const int SUB_PACKET_LEFT_BUTTONS_TABLE = 17;       
        private const int SUB_PACKET_LEFT_BUTTONS_TABLE_HASH = 18;

        private const int SUB_PACKET_USE_DINAMIC_LEFT_BUTTONS_LIST = 19;       


        private const int SUB_PACKET_USE_DINAMIC_MIDDLE_BUTTON = 20;

        private const int SUB_PACKET_TAGS_MODE = 21;

        private const int SUB_PACKET_RIGHT_BUTTONS_TABLE = 22;       
        private const int SUB_PACKET_RIGHT_BUTTONS_TABLE_HASH = 23;

        private const int SUB_PACKET_DISABLE_SELECTION_IN_LIST = 24;


        #endregion

        #region c-tor
       

       
        /// <summary>
        /// Used when parsing received data; the buffer goes straight to the base constructor.
        /// </summary>
        public PacketSetState_CustomSelect(Byte[] bytes):
            base(bytes)
        {
            
        }

        /// <summary>
        /// Builds an outgoing packet in the CustomSelect state. IdList,
        /// RefreshQueryIntervalInSeconds, TagsMode and DisableSelectionInList are not parameters,
        /// so they stay at their defaults unless set afterwards through their properties.
        /// </summary>
        public PacketSetState_CustomSelect(CustomListItemUniqueCollection objects, String defaultObject,
            int operationId, String reason, String selectCaption,
            List<TerminalCommandCodes> leftButtons, TerminalCommandCodes middleButton, List<TerminalCommandCodes> rightButtons,Dictionary<TerminalCommandCodes,String> buttonText  ,String selectButtonText,
            List<TerminalCounterItemInfo> indicators, Int16 idLeftButtonsTable, Int32 leftButtonsTableHash,
            Int16 idRightButtonsTable, Int32 rightButtonsTableHash,bool isDinamicLeftButtonsList, bool isDinamicMiddleButtonsList):
            base(TerminalState.CustomSelect, objects, defaultObject,  operationId,  reason, selectCaption)
        {
            Indicators = indicators;
            LeftButtons = leftButtons;
            MiddleButton = middleButton;
            RightButtons = rightButtons;
            ButtonText = buttonText;
            SelectButtonText = selectButtonText;
            IdLeftButtonsTable = idLeftButtonsTable;
            LeftButtonsTableHash = leftButtonsTableHash;
            IdRightButtonsTable = idRightButtonsTable;
            RightButtonsTableHash = rightButtonsTableHash;
            IsDinamicLeftButtonsList = isDinamicLeftButtonsList;
            IsDinamicMiddleButtonsList = isDinamicMiddleButtonsList;
        }



        #endregion

        #region Человеческие идентификаторы таблиц/списков

        /// <summary>
        /// Человеческий идентификатор списка, в котором производится выбор
        /// </summary>
        public Int16 IdList { get; set; }

        #endregion

        /// <summary>
        /// Интервал в секундах для опроса сервера на предмет изменения содержимого списка
        /// </summary>
        public Int16 RefreshQueryIntervalInSeconds { get; set; }


        /// <summary>
        /// Необходимо показать клиенту индикаторы
        /// </summary>
        public List<TerminalCounterItemInfo> Indicators { get; private set; }


        public String SelectButtonText { get; set; }
        public List<TerminalCommandCodes> LeftButtons { get; set; }
        public TerminalCommandCodes MiddleButton { get; set; }
        public List<TerminalCommandCodes> RightButtons { get; set; }
        public Dictionary<TerminalCommandCodes, string> ButtonText { get; set; }

        /// <summary>
        /// A table id of 0 or below means no table. The id and its hash are sent only when the
        /// matching explicit button list is null or empty.
        /// </summary>
        public Int16 IdLeftButtonsTable { get; set; }
        public Int32 LeftButtonsTableHash { get; set; }
        
        public Int16 IdRightButtonsTable { get; set; }
        public Int32 RightButtonsTableHash { get; set; }

        /// <summary>
        /// Левая кнопка всегда определяется id таблицы, и он автоматически является динамическим
        /// </summary>
        public Boolean IsDinamicLeftButtonsList { get; set; }

        public Boolean IsDinamicMiddleButtonsList { get; set; }

        /// <summary>
        /// Индикатор варианта работы с тагами
        /// </summary>
        public Byte TagsMode { get; set; }

        public Boolean DisableSelectionInList { get; set; }
        
       

        protected override List<byte[]> Bytes
        {
            get
            {
                // Starts from the base class's list so the common select fields come first. The
                // sub-packets below are appended after them in a fixed order.
                List<byte[]> bytes = base.Bytes;

                // An explicit left button list takes precedence. When it has items, the table id
                // and hash are not sent at all, even if IdLeftButtonsTable is set.
                if (LeftButtons != null && LeftButtons.Count > 0)
                {
                    bytes.Add(PacketUtils.CreateSubPacketBytes(SUB_PACKET_LEFT_BUTTONS, PacketCustomizing.CommandsToArray(LeftButtons)));
                }
                else//в противном случае работаем с таблицей
                {
                    if (LeftButtons == null || LeftButtons.Count <= 0)
                    {
                        // With no explicit list, the table is sent only for a positive id, and the
                        // hash always follows its id. No list and no table means no left-button
                        // sub-packet at all.
                        if (IdLeftButtonsTable > 0)
                        {
                            bytes.Add(PacketUtils.CreateSubPacketInt16(SUB_PACKET_LEFT_BUTTONS_TABLE, IdLeftButtonsTable));
                            bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_LEFT_BUTTONS_TABLE_HASH, LeftButtonsTableHash));
                        }
                    }
                }
                //=================
                if (RightButtons != null && RightButtons.Count > 0)
                {
                    // The right side follows the same rule as the left: explicit right buttons
                    // suppress IdRightButtonsTable and RightButtonsTableHash.
                    bytes.Add(PacketUtils.CreateSubPacketBytes(SUB_PACKET_RIGHT_BUTTONS, PacketCustomizing.CommandsToArray(RightButtons)));
                }
                else//в противном случае работаем с таблицей
                {
                    if (RightButtons == null || RightButtons.Count <= 0)
                    {
                        if (IdRightButtonsTable > 0)
                        {
                            bytes.Add(PacketUtils.CreateSubPacketInt16(SUB_PACKET_RIGHT_BUTTONS_TABLE, IdRightButtonsTable));
                            bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_RIGHT_BUTTONS_TABLE_HASH, RightButtonsTableHash));
                        }
                    }

                }
                //=======================
                if (IsDinamicLeftButtonsList)
                {
                    // The dynamic flags are written only when true. False is signalled by absence,
                    // and the parser keeps its default of false.
                    bytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_USE_DINAMIC_LEFT_BUTTONS_LIST, IsDinamicLeftButtonsList));
                }

                //==========================
                if (IsDinamicMiddleButtonsList)
                {
                    bytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_USE_DINAMIC_MIDDLE_BUTTON, IsDinamicMiddleButtonsList));
                }
                if (!String.IsNullOrEmpty(SelectButtonText))
                {
                    // Null or empty text sends nothing, so a parsed packet leaves SelectButtonText
                    // null.
                    bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_SELECT_BUTTON_TEXT, SelectButtonText));
                }

                if (ButtonText != null)
                {
                    // Sends one sub-packet per dictionary entry, built by GetButtonTextSubPacket;
                    // an empty dictionary sends none.
                    foreach (var pair in ButtonText)
                    {
                        bytes.Add(this.GetButtonTextSubPacket(pair.Key, pair.Value));
                    }
                }
                //==============================
                if (Indicators != null && Indicators.Count > 0)
                {
                    // The helper appends each indicator straight into bytes under the shared id
                    // SUB_PACKET_INDICATORS. The parser adds them back to a list in the order they
                    // arrive.
                    foreach (TerminalCounterItemInfo indicator in Indicators)
                    {
                        //каждый индикатор - отдельный пакет
                        TerminalCounterItemInfoHolder.GetIndicatorSubPacket(indicator, SUB_PACKET_INDICATORS, bytes);
                    }
                }                
                // Unknown is the default and is not sent.
                if (MiddleButton != TerminalCommandCodes.Unknown)
                {
                    // The command code is cast to a single byte here, and DoParseSubPacket casts
                    // that byte back to TerminalCommandCodes.
                    bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_MIDDLE_BUTTON, (byte)MiddleButton));
                }
                // A zero or negative IdList or refresh interval, and a TagsMode of 0, count as
                // unset and are not sent.
                if (IdList > 0)
                {
                    bytes.Add(PacketUtils.CreateSubPacketInt16(SUB_PACKET_ID_LIST, IdList));
                }

                if (RefreshQueryIntervalInSeconds > 0)
                {
                    bytes.Add(PacketUtils.CreateSubPacketInt16(SUB_PACKET_REFRESH_LIST_INTERVAL, RefreshQueryIntervalInSeconds));
                }

                if (TagsMode != 0)
                {
                    bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_TAGS_MODE, TagsMode));
                }
                // Only a true value is sent, written as a literal true.
                if (DisableSelectionInList)
                {
                    bytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_DISABLE_SELECTION_IN_LIST, true));
                }
                return bytes;
            }
        }

        /// <summary>
        /// Builds the button-text sub-packet by hand because it carries two values: a 2-byte type,
        /// a 2-byte content length, a 1-byte command code, then the UTF-8 text. For example, text
        /// "OK" has 2 content bytes, giving an array of 1+2+2+2 = 7 bytes and a length word of 3.
        /// </summary>
        private byte[] GetButtonTextSubPacket(TerminalCommandCodes buttonCode, string textForButton)
        {
            //один маркер команды, дальше строка
            byte[] content = Encoding.UTF8.GetBytes(textForButton);
            byte[] bytes = new byte[1 + 2 + 2 + content.Length];
            PacketUtils.fillWord(bytes, 0, SUB_PACKET_BUTTON_TEXT); //тип субпакета
            // The length counts the command byte plus the text, but not the 4 header bytes. The
            // parser subtracts 1 from it to get the text length.
            PacketUtils.fillWord(bytes, 2, (short)(1 + content.Length)); //длина содержимого сабпакета
            PacketUtils.fillByte(bytes, 4, (byte)buttonCode);
            PacketUtils.fillBytes(bytes, 5, content);
            return bytes;
        }

        #region IJavaInputCommandResult members
        /// <summary>
        /// Receives one sub-packet per call and dispatches on the word at offset 0.
        /// </summary>
        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            switch ((int)PacketUtils.getWord(subPacketData, 0))
            {

               

                case SUB_PACKET_SELECT_BUTTON_TEXT:
                    SelectButtonText = PacketUtils.ExtractString(subPacketData);
                    return;


                case SUB_PACKET_LEFT_BUTTONS:

                    LeftButtons = PacketCustomizing.ArrayToCommands(PacketUtils.ExtractBytes(subPacketData));

                    return;

                case SUB_PACKET_RIGHT_BUTTONS:
                    RightButtons = PacketCustomizing.ArrayToCommands(PacketUtils.ExtractBytes(subPacketData));
                    return;

                case SUB_PACKET_MIDDLE_BUTTON:
                    MiddleButton = (TerminalCommandCodes)PacketUtils.ExtractByte(subPacketData);
                    return;


                case SUB_PACKET_ID_LIST:
                    IdList = PacketUtils.ExtractInt16(subPacketData);
                    return;

                case SUB_PACKET_REFRESH_LIST_INTERVAL:
                    RefreshQueryIntervalInSeconds = PacketUtils.ExtractInt16(subPacketData);
                    return;


                case SUB_PACKET_INDICATORS:

                    // The list is created on the first indicator sub-packet, so a packet with no
                    // indicators leaves Indicators null.
                    if (Indicators == null)
                    {
                        Indicators = new List<TerminalCounterItemInfo>();
                    }


                    Indicators.Add(TerminalCounterItemInfoHolder.GetIndicator(subPacketData));


                    return;

                case SUB_PACKET_BUTTON_TEXT:
                    // The dictionary is created only when the first button-text sub-packet
                    // arrives, so without one ButtonText stays null.
                    if (ButtonText == null)
                    {
                        ButtonText = new Dictionary<TerminalCommandCodes, string>();
                    }
                    // Reverses GetButtonTextSubPacket: it reads the code at offset 4 and the text
                    // from offset 5, with length equal to the length word minus the code byte.
                    // Dictionary.Add throws if the same button code arrives twice.
                    TerminalCommandCodes key = (TerminalCommandCodes)PacketUtils.getByte(subPacketData, 4);
                    string val = PacketUtils.getString(subPacketData, 5, PacketUtils.getWord(subPacketData, 2) - 1);
                    ButtonText.Add(key, val);
                    return;

                case SUB_PACKET_TAGS_MODE:
                    TagsMode = PacketUtils.ExtractByte(subPacketData);
                    return;

                case SUB_PACKET_DISABLE_SELECTION_IN_LIST:
                    DisableSelectionInList = PacketUtils.ExtractBoolean(subPacketData);
                    return;

                case SUB_PACKET_LEFT_BUTTONS_TABLE:
                    // Table ids and hashes are read raw at offset 4, just past the type and length
                    // words.
                    IdLeftButtonsTable = PacketUtils.getWord(subPacketData, 4);
                    return;

                case SUB_PACKET_LEFT_BUTTONS_TABLE_HASH:
                    LeftButtonsTableHash = PacketUtils.getDWord(subPacketData, 4);
                    return;

                case SUB_PACKET_RIGHT_BUTTONS_TABLE:
                    IdRightButtonsTable = PacketUtils.getWord(subPacketData, 4);
                    return;

                case SUB_PACKET_RIGHT_BUTTONS_TABLE_HASH:
                    RightButtonsTableHash = PacketUtils.getDWord(subPacketData, 4);
                    return;

                case SUB_PACKET_USE_DINAMIC_LEFT_BUTTONS_LIST:
                    IsDinamicLeftButtonsList = PacketUtils.ExtractBoolean(subPacketData);
                    return;

                case SUB_PACKET_USE_DINAMIC_MIDDLE_BUTTON:
                    IsDinamicMiddleButtonsList = PacketUtils.ExtractBoolean(subPacketData);
                    return;

                default:
                    // Any type not listed here, including the base class's own ids, goes to the
                    // base parser.
                    base.DoParseSubPacket(subPacketData);
                    return;
            }
        }

        #endregion

        //----------------------

        private string GetBtnsList(List<TerminalCommandCodes> btns)
        {
            // Null and empty both print "empty".
            if (btns == null || btns.Count == 0)
            {
                return "empty";
            }
            string res = btns[0].ToString();
            for (int i = 1; i < btns.Count; ++i)
            {
                // Joins the codes with hyphens; for example, a list of codes A, B, C becomes
                // "A-B-C".
                res = String.Format("{0}-{1}",res, btns[i]);
            }
            return res;
        }
        //-------------------

        public override string ToString()
        {
            // The placeholders are not in argument order: {1} is the left dynamic flag, {2} and
            // {3} are the table ids, and {5} and {6} are the button lists. ButtonText, Indicators,
            // the table hashes and DisableSelectionInList are not printed.
            return string.Format("{0}, LBT({1})/{2}/(btn: {5}), RBT/{3}/(btn: {6}), DinMiddl: {4}, Middle: {7}, List: {8}, RefreshInt: {9}, SelBtnText: {10}, Tags: {11}",
                base.ToString(),
                IsDinamicLeftButtonsList,
                IdLeftButtonsTable,
                IdRightButtonsTable,
                IsDinamicMiddleButtonsList,
                GetBtnsList(LeftButtons),
                GetBtnsList(RightButtons),
                MiddleButton,
                IdList,
                RefreshQueryIntervalInSeconds,
                SelectButtonText,
                TagsMode
                );
        }
    }
}

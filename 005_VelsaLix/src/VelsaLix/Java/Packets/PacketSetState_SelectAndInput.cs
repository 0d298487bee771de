/*
 * Builds and parses screen-request packets for the terminal client. PacketSetState_SelectAny adds
 * a selection list to a state change: a default object id, an optional caption, one sub-packet per
 * list item chosen by the item's type, and an optional disconnect flag. PacketSetState_InputQuery
 * adds a caption, a cancel-button flag and one wrapped input description per requested value.
 * PacketInputValues is a standalone input dialog with an operation id, button texts and an answer
 * flag. In SelectAny and InputValues, Bytes appends to the base list, and DoParseSubPacket handles
 * one sub-packet per call by its two-byte id, passing unknown ids to the base.
 */
using System.Collections.Generic;
using Communications.Sockets.Packets;
using System;
using VelsaLix.Terminals;

namespace VelsaLix.Java.Packets
{
    public class PacketSetState_SelectAny : PacketSetState
    {
        /// <summary>
        /// Backing store of Objects. It starts as an empty collection, so the table, row and
        /// checkbox branches of DoParseSubPacket have a collection to add to.
        /// </summary>
        public CustomListItemUniqueCollection objects = new CustomListItemUniqueCollection();
        /// <summary>
        /// Sub-packet ids are numbered per packet class: 3, 4 and 5 here mean something different
        /// in PacketSetState_InputQuery.
        /// </summary>
        const short SUB_PACKET_DEFAULT_OBJECT_ID = 3;
        const short SUB_PACKET_OBJECT_INFO = 4;
        const short SUB_PACKET_SELECT_CAPTION = 5;

        const short SUB_PACKET_TABLE_ID = 14;
        const short SUB_PACKET_TABLE_ROW = 15;
        const short SUB_PACKET_CHECKBOX = 25;

        const short SUB_PACKET_SIGNAL_ON_DISCONNECT = 26;


        /// <summary>
        /// The fields are filled afterwards by DoParseSubPacket. Objects starts empty from its
        /// initializer.
        /// </summary>
        public PacketSetState_SelectAny(byte[] bytes) : base(bytes)
        {
        }

        /// <summary>
        /// objects is passed to ArgNotNull before use. defaultObject and selectCaption may be null.
        /// </summary>
        public PacketSetState_SelectAny(TerminalState terminalState, CustomListItemUniqueCollection objects, string defaultObject, int operationId, string reason, string selectCaption)
            : base(terminalState, operationId, reason)
        {
            GlobalTypes.TestParams.ArgNotNull(objects);
            this.Objects = objects;
            this.DefaultObject = defaultObject;
            this.SelectCaption = selectCaption;
        }

        public PacketSetState_SelectAny(TerminalState terminalState, CustomListItemUniqueCollection objects, string defaultObject, int operationId, string reason)
            : this(terminalState, objects, defaultObject, operationId, reason, null)
        {
        }

        /// <summary>
        /// Chains with reason and caption set to null, so Bytes writes no caption sub-packet.
        /// </summary>
        public PacketSetState_SelectAny(TerminalState terminalState, CustomListItemUniqueCollection objects, string defaultObject, int operationId)
            : this(terminalState, objects, defaultObject, operationId, null, null)
        {
        }

        public string SelectCaption { get; set; }

        public string DefaultObject { get; set; }

        public CustomListItemUniqueCollection Objects
        {
            get
            {
                return objects;
            }
            set
            {
                if (objects != value)
                    objects = value;
            }
        }

        /// <summary>
        /// Turns one list item into its sub-packet. The type tests run in order and the first match
        /// wins, so an item that matches several types is written by the earliest branch. Items of
        /// none of the three special types go out as generic object info, using the item's own
        /// GetBytes(false).
        /// </summary>
        List<byte[]> AddObjectInfo(CustomListItem listItem)
        {
            List<byte[]> result = new List<byte[]>();
            if (listItem is CustomListItem_TableRow)
            {
                var tableRow = (CustomListItem_TableRow)listItem;
                // Row layout: table id word, length-prefixed row key, one hash byte, Tag2 dword,
                // then length-prefixed short text. DoParseSubPacket reads the fields in this same
                // order. The hash is cast to a byte, so only its lowest eight bits travel; for
                // example, 0x1234 goes out as 0x34.
                result.Add(PacketUtils.CreateSubPacket(SUB_PACKET_TABLE_ROW, new List<byte[]>
				{
					PacketUtils.GetWord((short)tableRow.IdTable),
					PacketUtils.GetStringLV(tableRow.IdRow),
					PacketUtils.GetByte((byte)tableRow.DataHash),
					PacketUtils.GetDWord(tableRow.Tag2),
					PacketUtils.GetStringLV(tableRow.ShortStringValue)
				}));
            }
            else if (listItem is CustomListItem_Table)
            {
                var table = (CustomListItem_Table)listItem;
                // Unlike a row, a table writes its hash as a full four-byte value.
                result.Add(PacketUtils.CreateSubPacket(SUB_PACKET_TABLE_ID, new List<byte[]>
				{
					PacketUtils.GetWord((short)table.IdTable),
					PacketUtils.GetDWord(table.DataHash)
				}));
            }
            else if (listItem is CustomListItem_CheckBox)
            {
                var checkBox = (CustomListItem_CheckBox)listItem;
                // Checkbox layout: length-prefixed key, OrderView dword, IsChecked as 1 or 0, then
                // length-prefixed text.
                result.Add(PacketUtils.CreateSubPacket(SUB_PACKET_CHECKBOX, new List<byte[]>
				{
					PacketUtils.GetStringLV(checkBox.KeyValue),
					PacketUtils.GetDWord(checkBox.OrderView),
					PacketUtils.GetByte(checkBox.IsChecked ? (byte)1 : (byte)0),
					PacketUtils.GetStringLV(checkBox.StringValue)
				}));
            }
            else
            {
                result.Add(PacketUtils.CreateSubPacket(SUB_PACKET_OBJECT_INFO, listItem.GetBytes(false)));
            }
            return result;
        }


        /// <summary>
        /// Written only when true, so a receiver that gets no such sub-packet leaves it false.
        /// </summary>
        public Boolean IsSignalOnDisconnect { get; set; }

        protected override List<byte[]> Bytes
        {
            get
            {
                var result = base.Bytes;
                // The default object id is always written. The caption is written only when
                // non-empty, so a parsed packet has a null caption if none was sent.
                result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_DEFAULT_OBJECT_ID, DefaultObject));
				if (!string.IsNullOrEmpty(SelectCaption))
				{
					result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_SELECT_CAPTION, SelectCaption));
				}
                if (Objects != null)
				{
					// Items go out in collection order, and parsing adds them back in arrival
					// order.
					foreach (CustomListItem obj1 in Objects)
					{
						result.AddRange(AddObjectInfo(obj1));
					}
				}
				if (IsSignalOnDisconnect)
				{
					result.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_SIGNAL_ON_DISCONNECT, IsSignalOnDisconnect));
				}
				return result;
            }
        }

        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            // The hand-decoded item types start their fields at offset 4, after the two-byte id
            // read at offset 0.
            int index = 4;
            switch (PacketUtils.getWord(subPacketData, 0))
            {
                case SUB_PACKET_DEFAULT_OBJECT_ID:
                    DefaultObject = PacketUtils.ExtractString(subPacketData);
                    break;
                case SUB_PACKET_SELECT_CAPTION:
                    SelectCaption = PacketUtils.ExtractString(subPacketData);
                    break;
                case SUB_PACKET_OBJECT_INFO:
                    // Only this branch creates Objects when it is null; the row, table and
                    // checkbox branches add to whatever collection is already there.
                    if (Objects == null)
                        Objects = new CustomListItemUniqueCollection();
                    string idObject;
					int operationId, tag, tag2;
                    string caption;
                    string stringValue;
                    CustomListItem.CustomListItemType type;
                    // ExtractBytes fills the generic item fields from the whole sub-packet, and
                    // they are then copied into a new CustomListItem.
                    CustomListItem.ExtractBytes(subPacketData, out idObject, out operationId, out tag, out tag2, out caption, out stringValue, out type);
                    Objects.Add(new CustomListItem(idObject, caption, operationId)
					{
                        Tag = tag,
                        Tag2 = tag2,
                        ShortStringValue = stringValue,
                        Type = type
					});
                    break;

                case SUB_PACKET_TABLE_ROW:
                    // Fields are read in the order AddObjectInfo writes them, with index advanced
                    // past each one. For a row key of length 5, the key's length word is at 6, the
                    // hash at 13, Tag2 at 14 and the short text's length word at 18.
                    var idTable = PacketUtils.getWord(subPacketData, index);
                    index += 2;

                    string tableRowKey = PacketUtils.ExtractStringLV(subPacketData, index);
                    index += 2 + PacketUtils.getWord(subPacketData, index);

                    var hashCode = PacketUtils.getByte(subPacketData, index);
                    index++;

                    var tableRowTag2 = PacketUtils.getDWord(subPacketData, index);
                    index += 4;

                    // getString receives the text start (index + 2) and the length word stored at
                    // index.
                    var shortString = PacketUtils.getString(subPacketData, index + 2, PacketUtils.getWord(subPacketData, index));
                    index += 2 + PacketUtils.getWord(subPacketData, index);

                    Objects.Add(new CustomListItem_TableRow((TerminalTableId)idTable, tableRowKey, hashCode)
					{
						Tag2 = tableRowTag2,
						ShortStringValue = shortString
					});
                    break;
                case SUB_PACKET_TABLE_ID:
                    // idTable reuses the variable declared in the row branch, because all cases
                    // share one switch scope.
                    idTable = PacketUtils.getWord(subPacketData, index);
                    index += 2;

                    var hashTable = PacketUtils.getDWord(subPacketData, index);

                    Objects.Add(new CustomListItem_Table((TerminalTableId)idTable, hashTable));
                    break;
                case SUB_PACKET_CHECKBOX:
                    // Offsets are recomputed from the key's length word. With a key length of 3,
                    // the order dword is at 9, the checked flag at 13 and the subtitle at 14.
                    var key = PacketUtils.ExtractStringLV(subPacketData, index);
                    var order = PacketUtils.getDWord(subPacketData, index + 2 + PacketUtils.getWord(subPacketData, index));
                    // Only a byte equal to 1 counts as checked; any other value reads as
                    // unchecked.
                    var stringValue1 = PacketUtils.getByte(subPacketData, index + 2 + PacketUtils.getWord(subPacketData, index) + 4) == 1;
                    var chackBoxSubtitle = PacketUtils.ExtractStringLV(subPacketData, index + 2 + PacketUtils.getWord(subPacketData, index) + 4 + 1);

                    Objects.Add(new CustomListItem_CheckBox(key, chackBoxSubtitle, stringValue1));
                    break;

                case SUB_PACKET_SIGNAL_ON_DISCONNECT:
                    IsSignalOnDisconnect = PacketUtils.ExtractBoolean(subPacketData);
                    break;
                default:
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, msg: {1}/{2} (default: {3})", base.ToString(), SelectCaption, GetItemsTexts(), DefaultObject);
        }

        /// <summary>
        /// Each item's ToString is followed by a semicolon, including the last item. A null Objects
        /// gives an empty string.
        /// </summary>
        string GetItemsTexts()
        {
            var sbItemsInfo = new System.Text.StringBuilder();
            if (Objects != null)
				foreach (var obj1 in Objects)
				{
					sbItemsInfo.Append(string.Format("{0};", obj1));
				}
			return sbItemsInfo.ToString();
        }
    }

    /// <summary>
    /// A state change to InputQuery that asks for one or more values. Only Bytes is overridden
    /// here, so the fields of this class are set only by the value constructor.
    /// </summary>
    internal class PacketSetState_InputQuery : PacketSetState
    {
        List<InputValueInfo> inputValueInfos;

        string caption;
        bool showCancelButton;

		short SUB_PACKET_INPUT_ITEM = 3;
		short SUB_PACKET_CAPTION = 4;
		short SUB_PACKET_SHOW_CANCEL = 5;

		/// <summary>
		/// The caption must be non-empty and the list non-null, otherwise an ArgumentException is
		/// thrown. An empty list is allowed, and then no input items are written.
		/// </summary>
		public PacketSetState_InputQuery(Int32 operationId, string caption, bool showCancelButton, List<InputValueInfo> inputValueInfos, string moveReason)
			: base(TerminalState.InputQuery, operationId, moveReason)
		{
			if (String.IsNullOrEmpty(caption))
			{
				throw new ArgumentException("Не указан заголовок окна");
			}
			if (inputValueInfos == null)
			{
				throw new ArgumentException("Не указан список запрашиваемых значений");
			}
			this.inputValueInfos = inputValueInfos;
			this.caption = caption;
			this.showCancelButton = showCancelButton;
		}


		public PacketSetState_InputQuery(byte[] bytes)
			: base(bytes)
		{

		}

		protected override List<byte[]> Bytes
		{
			get
			{
				var bytes = base.Bytes;
				bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_CAPTION, caption));
				bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_SHOW_CANCEL, showCancelButton ? (byte)1 : (byte)0));
                InputValueInfo_WrapperForJava infoWrap;
				// Each description is wrapped by its runtime type, testing NumberRange before
				// Selector and Number; the first match wins. Group, Delimiter and Boolean have no
				// branch here and throw, and that exception surfaces when Bytes is read, not when
				// the packet is constructed.
				foreach (var info in inputValueInfos)
				{
					if (info is InputValueInfoNumberRange)
					{
						infoWrap = new InputValueInfo_WrapperForJava_NumberRange(info as InputValueInfoNumberRange);
					}
					else if (info is InputValueInfoSelector)
					{
						infoWrap = new InputValueInfo_WrapperForJava_Selector(info as InputValueInfoSelector);
					}
					else if (info is InputValueInfoNumber)
					{
						infoWrap = new InputValueInfo_WrapperForJava(info);
					}
					else if (info is InputValueInfoDecimalAsString)
					{
						infoWrap = new InputValueInfo_WrapperForJava_DecimalAsString(info);
					}
					else if (info is InputValueInfoString)
					{
						infoWrap = new InputValueInfo_WrapperForJava_String(info);
					}
					else
					{
						throw new Exception("Не поддерживаемый тип данных");
					}

					bytes.Add(PacketUtils.CreateSubPacketBytes(SUB_PACKET_INPUT_ITEM, infoWrap.GetInputValueInfo()));
				}
				return bytes;
			}
		}
    }

	/// <summary>
	/// A dialog request listing values to enter, with its own operation id and optional button
	/// texts. It is built for sending from values, or rebuilt from bytes through DoParseSubPacket.
	/// </summary>
	public class PacketInputValues : TaxiPacket
	{
		List<InputValueInfo> inputValueInfos;
		string caption;
		bool showCancelButton;
		int operationId;
		string textOk;
		string textCancel;
		bool needAnswer;
		
		const short SUB_PACKET_INPUT_ITEM = 0;
		const short SUB_PACKET_CAPTION = 1;
		const short SUB_PACKET_SHOW_CANCEL = 2;
		const short SUB_PACKET_OK_TEXT = 3;
		const short SUB_PACKET_CANCEL_TEXT = 4;
		const short SUB_PACKET_OPERATION_ID = 5;
		const short SUB_PACKET_NEED_ANSWER = 6;

		/// <summary>
		/// Rejects an empty caption and a null or empty list with ArgumentException, so a packet
		/// built here always carries at least one input item.
		/// </summary>
		public PacketInputValues(Int32 operationId, string caption, bool showCancelButton, List<InputValueInfo> inputValueInfos, string textOk, string textCancel, bool needAnswer)
		{
			if (String.IsNullOrEmpty(caption))
			{
				throw new ArgumentException("Не указан заголовок окна для ввода данных");
			}
			if (inputValueInfos == null || inputValueInfos.Count == 0)
			{
				throw new ArgumentException("Нет описания запрашиваемых данных");
			}
			javaPacketType = JavaPacketType.sInputValues;

			this.inputValueInfos = inputValueInfos;
			this.caption = caption;
			this.showCancelButton = showCancelButton;
			this.operationId = operationId;
			this.textOk = textOk;
			this.textCancel = textCancel;
			this.needAnswer = needAnswer;
		}


		/// <summary>
		/// Fields keep their defaults (null list and texts, false flags, operation id 0) until
		/// their sub-packets are parsed.
		/// </summary>
		public PacketInputValues(byte[] bytes)
			: base(bytes)
		{
			javaPacketType = JavaPacketType.sInputValues;
		}

		public List<InputValueInfo> InputValueInfos
		{
			get
			{
				return inputValueInfos;
			}
		}
		
		public string Caption
		{
			get
			{
				return caption;
			}
		}
		
		public bool ShowCancelButton
		{
			get
			{
				return showCancelButton;
			}
		}
		
		public int OperationId
		{
			get
			{
				return operationId;
			}
		}

		public string TextOk
		{
			get
			{
				return textOk;
			}
		}

		public string TextCancel
		{
			get
			{
				return textCancel;
			}
		}

		public bool NeedAnswer
		{
			get
			{
				return needAnswer;
			}
		}

		protected override List<byte[]> Bytes
		{
			get
			{
				var bytes = base.Bytes;
				// Order on the wire: operation id, caption, cancel flag, one item per description,
				// then the optional OK text, cancel text and answer flag.
				bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_OPERATION_ID, operationId));
				bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_CAPTION, caption));
				bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_SHOW_CANCEL, showCancelButton ? (byte)1 : (byte)0));
                InputValueInfo_WrapperForJava infoWrap;
				// Unlike PacketSetState_InputQuery, Selector is tested before NumberRange, and
				// Group, Delimiter and Boolean are accepted. Number, Group and Delimiter share the
				// plain wrapper.
				foreach (var info in inputValueInfos)
				{
					if (info is InputValueInfoSelector)
					{
						infoWrap = new InputValueInfo_WrapperForJava_Selector(info as InputValueInfoSelector);
					}
					else if (info is InputValueInfoNumberRange)
					{
						infoWrap = new InputValueInfo_WrapperForJava_NumberRange(info as InputValueInfoNumberRange);
					}
                    else if (info is InputValueInfoNumber || 
                        info is InputValueInfoGroup || 
                        info is InputValueInfoDelimeter)
					{
						infoWrap = new InputValueInfo_WrapperForJava(info);
					}
					else if (info is InputValueInfoDecimalAsString)
					{
						infoWrap = new InputValueInfo_WrapperForJava_DecimalAsString(info);
					}
					else if (info is InputValueInfoString)
					{
						infoWrap = new InputValueInfo_WrapperForJava_String(info);
					}
					else if (info is InputValueInfoBoolean)
					{
						infoWrap = new InputValueInfo_WrapperForJava_Boolean(info);
					}
					else
					{
						throw new Exception("Не поддерживаемый тип данных");
					}

					bytes.Add(PacketUtils.CreateSubPacketBytes(SUB_PACKET_INPUT_ITEM, infoWrap.GetInputValueInfo()));
				}

				// Button texts and the answer flag are omitted when empty or false, so after
				// parsing they come back as null and false.
				if (!String.IsNullOrEmpty(textOk))
				{
					bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_OK_TEXT, textOk));
				}
				if (!String.IsNullOrEmpty(textCancel))
				{
					bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_CANCEL_TEXT, textCancel));
				}
				if (needAnswer)
				{
					bytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_NEED_ANSWER, needAnswer));
				}
				return bytes;
			}
		}

		/// <summary>
		/// The value type is the byte at offset 4, right after the sub-packet id. index is passed
		/// by reference still pointing at that byte, so each ExtractItem starts reading at the type
		/// byte.
		/// </summary>
		InputValueInfo ExtractInputValueInfo(byte[] subPacketData)
		{
			int index = 4; 
			var valueType = (InputValueType)PacketUtils.getByte(subPacketData, index);
			
			InputValueInfo result;
			switch (valueType)
			{
				// Numeric, Decimal, Delimiter and Group all decode through the plain wrapper.
				case InputValueType.Numeric:
				case InputValueType.Decimal:
				case InputValueType.Delimiter:
				case InputValueType.Group:
					result = InputValueInfo_WrapperForJava.ExtractItem(subPacketData, ref index);
					break;
				case InputValueType.DecimalAsString:						
						result = InputValueInfo_WrapperForJava_DecimalAsString.ExtractItem(subPacketData, ref index);
						break;
				case InputValueType.String:
						result = InputValueInfo_WrapperForJava_String.ExtractItem(subPacketData, ref index);
						break;
				case InputValueType.Boolean:
						result = InputValueInfo_WrapperForJava_Boolean.ExtractItem(subPacketData, ref index);
						break;
				case InputValueType.NumberRange:
						result = InputValueInfo_WrapperForJava_NumberRange.ExtractItem(subPacketData, ref index);
						break;
				case InputValueType.Selector:
						result = InputValueInfo_WrapperForJava_Selector.ExtractItem(subPacketData, ref index);
						break;
				// An unknown type byte throws ArgumentException, which propagates out of
				// DoParseSubPacket.
				default:
						throw new ArgumentException(String.Format("Данный тип данных не поддерживается: {0}", valueType));
			}

			return result;
		}

		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			short subPacketId = PacketUtils.getWord(subPacketData, 0);
			switch (subPacketId)
			{
				case SUB_PACKET_INPUT_ITEM:					
					// The list is created on the first item. Items are appended in arrival order,
					// which matches the order Bytes wrote them.
					if (inputValueInfos == null)
						inputValueInfos = new List<InputValueInfo>();

                    inputValueInfos.Add(ExtractInputValueInfo(subPacketData));
					break;
				case SUB_PACKET_CAPTION:
					caption = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_SHOW_CANCEL:
					showCancelButton = PacketUtils.ExtractBoolean(subPacketData);
					break;
				case SUB_PACKET_OPERATION_ID:
					operationId = PacketUtils.ExtractInt32(subPacketData);
					break;
				case SUB_PACKET_OK_TEXT:
					textOk = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_CANCEL_TEXT:
					textCancel = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_NEED_ANSWER:
					needAnswer = PacketUtils.ExtractBoolean(subPacketData);
					break;
				default:
					base.DoParseSubPacket(subPacketData);
					break;
			}

		}

		public override string ToString()
		{
			return string.Format("{0}, idOperation: {1}, values: [{2}]", base.ToString(), operationId, GetValuesAsString());
		}

		/// <summary>
		/// Builds the string by prefixing each new entry with everything so far plus "; ", and each
		/// entry ends with a newline. Items A and B give "A (...)", a newline, then "; B (...)" and
		/// a newline. A null list gives "NULL" and an empty list gives an empty string.
		/// </summary>
		string GetValuesAsString()
		{
			if (inputValueInfos == null)
				return "NULL";

			var result = string.Empty;
			foreach (var inputValue in inputValueInfos)
			{
                var delimiter = string.IsNullOrEmpty(result) ? string.Empty : string.Format("{0}; ", result);
				result = delimiter + string.Format("{0} (по умолчанию: {1} / type: {2}, resCode: {3}){4}", inputValue.ValueCaption, inputValue.DefaultValue, inputValue.InputValueType, inputValue.ResultValueCode, Environment.NewLine);
			}
			return result;
		}
	}
}

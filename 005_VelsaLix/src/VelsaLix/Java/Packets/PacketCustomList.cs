/*
 * Builds and reads the binary form of a terminal screen that shows a selectable list. The Bytes
 * property turns the caption, buttons, list items, list ids and display options into typed
 * sub-packets, appended after those of the PacketCustomizing base. DoParseSubPacket rebuilds the
 * same properties from incoming sub-packets and passes unknown types to the base. Each list item
 * becomes one sub-packet chosen by its runtime type, optionally followed by extra-item-info
 * sub-packets that carry a highlight colour or a geo point keyed by the item's id. Parsing works
 * in the order sub-packets arrive, so a true USE_DINAMIC_MIDDLE_BUTTON flag clears colours only on
 * items already read, and an EXTRA_ITEM_INFO sub-packet affects only an item parsed before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;
using GlobalTypes;
using Communications.Sockets.Packets;
using Communications.Sockets;

namespace VelsaLix.Java.Packets
{
	/// <summary>
	/// Кастомный экран с выбором из списка.
	/// </summary>
	class PacketCustomList : PacketCustomizing, IPacketLength_Int32
	{
		/// <summary>
		/// Empty means no default item, and Bytes then skips the DEFAULT_ID sub-packet.
		/// </summary>
		string defultItem = string.Empty;

		// для обратной совместимости
		const short SUB_PACKET_SHOW_CURSOR = 0;
		// для обратной совместимости
		const short SUB_PACKET_CAPTION = 1;
		// для обратной совместимости
		const short SUB_PACKET_LEFT_BUTTONS = 2;
		// для обратной совместимости
		const short SUB_PACKET_RIGHT_BUTTONS = 3;
		// для обратной совместимости
		const short SUB_PACKET_BUTTON_TEXT = 4;
		// для обратной совместимости
		const short SUB_PACKET_OBJECT_INFO = 5;
		/// <summary>
		/// DoParseSubPacket switches on the short type word, and a code matched there is never
		/// passed on to the base parser.
		/// </summary>
		const short SUB_PACKET_LIST_ID = 6;
		const short SUB_PACKET_DEFAULT_ID = 7;
		const short SUB_PACKET_REFRESH_QUERY_INTERVAL = 8;
		const int SUB_PACKET_STATE = 9;
		const int SUB_PACKET_SUB_STATES = 10;
		const int SUB_PACKET_MIDDLE_BUTTON = 11;
		const int SUB_PACKET_TABLE_ID = 12;
		const int SUB_PACKET_TABLE_ROW = 13;
		const int SUB_PACKET_LEFT_BUTTONS_TABLE = 14;
		const int SUB_PACKET_LEFT_BUTTONS_TABLE_HASH = 15;
		const int SUB_PACKET_USE_DINAMIC_LEFT_BUTTONS_LIST = 16;
		const int SUB_PACKET_USE_DINAMIC_MIDDLE_BUTTON = 17;
		const int SUB_PACKET_TAGS_MODE = 18;
		const int SUB_PACKET_RIGHT_BUTTONS_TABLE = 19;
		const int SUB_PACKET_RIGHT_BUTTONS_TABLE_HASH = 20;
		const int SUB_PACKET_CHECKBOX = 21;
		const int SUB_PACKET_DO_NOT_CLOSE_ON_SELECT = 22;
		const int SUB_PACKET_EXTRA_ITEM_INFO = 23;
		const short SUB_PACKET_LIST_ID_EXTRA = 24;
		const short SUB_PACKET_LIST_ITEM_EXTRA = 25;

		// Sub-packet header (type word, length word) and the length word of an LV string.
		const int HEADER_LENGTH = PacketContent.LENGTH_SUB_PACKET_TYPE + PacketContent.LENGTH_LENGTH;
		/// <summary>
		/// The checkbox parser adds this to a string's length word to step past the whole LV
		/// string.
		/// </summary>
		const int SUBPACKET_HEADER_LENGTH = PacketContent.LENGTH_STRING;

		/// <summary>
		/// Kinds of extra item info; the value is written as one byte right after the item key.
		/// </summary>
		enum ExtraListItemInfo
		{
			GeoPoint = 1,
			SetSelectedByColor = 2,
		}

		/// <summary>
		/// Byte copies of the enum values, used as case labels when ProcessExtraItemInfo switches
		/// on a raw byte, since an enum constant does not convert implicitly to byte.
		/// </summary>
		const byte ExtraListItemInfo_GeoPoint = 1;
		const byte ExtraListItemInfo_SetSelectedByColor = 2;

		/// <summary>
		/// Always sent as SUB_PACKET_STATE, so an unset state goes out as the Unknown value.
		/// </summary>
		TerminalState showInState = TerminalState.Unknown;
		/// <summary>
		/// Null by default; the setter stores the caller's list itself, and parsing SUB_STATES
		/// appends to that same list object.
		/// </summary>
		List<byte> showInSubStates;

		public PacketCustomList(byte[] bytes) :
			base(bytes)
		{
			// Only sets the packet type; ExtraListItems stays null on this path, which Bytes
			// tolerates.
			javaPacketType = JavaPacketType.sCustomList;
		}

		/// <summary>
		/// ListId gets listId only when it fits in a short, while ListId_Extra always keeps the
		/// full value: for listId 40000, ListId stays 0 (and is sent as 0) and 40000 goes out in
		/// LIST_ID_EXTRA.
		/// </summary>
		public PacketCustomList(int listId, string caption, IdStringUniqueCollection listItems, List<TerminalCommandCodes> leftButtons,
			TerminalCommandCodes middleButton, List<TerminalCommandCodes> rightButtons, Dictionary<TerminalCommandCodes, string> buttonText,
			string defultItem, short refreshQueryIntervalInSeconds, TerminalState showInState, List<byte> showInSubStates,
			short idLeftButtonsTable, int leftButtonsTableHash, short idRightButtonsTable, int rightButtonsTableHash,
			bool isDinamicLeftButtonsList, bool isDinamicMiddleButtonsList)
			: base(caption, leftButtons, middleButton, rightButtons, buttonText)
		{
			javaPacketType = JavaPacketType.sCustomList;
			ListItems = listItems;
			this.defultItem = defultItem;
			RefreshQueryInterval = refreshQueryIntervalInSeconds;
			this.showInState = showInState;
			this.showInSubStates = showInSubStates;

			if (short.MinValue <= listId && listId <= short.MaxValue)
			{
				ListId = (short)listId;
			}

			ListId_Extra = listId;
			IdLeftButtonsTable = idLeftButtonsTable;
			LeftButtonsTableHash = leftButtonsTableHash;
			IdRightButtonsTable = idRightButtonsTable;
			RightButtonsTableHash = rightButtonsTableHash;
			IsDinamicLeftButtonsList = isDinamicLeftButtonsList;
			IsDinamicMiddleButtonsList = isDinamicMiddleButtonsList;

			// данные для спец. списков, для расширенных списков
			this.ExtraListItems = new List<IExtraListItem>();
		}

		/// <summary>
		/// Items serialized as LIST_ITEM_EXTRA sub-packets; DoParseSubPacket has no case for that
		/// type, so incoming ones fall through to the base parser and this list is not refilled.
		/// </summary>
		public List<IExtraListItem> ExtraListItems { get; private set; }

		public bool IsDinamicLeftButtonsList { get; set; }
		public bool IsDinamicMiddleButtonsList { get; set; }
		// 0 - не важно
		// 1 - отображать признаки
		// 2 - игнорировать все
		public byte TagsMode { get; set; }

		/// <summary>
		/// Sent only when true; a false value is the absence of the sub-packet.
		/// </summary>
		public bool DoNotCloseOnSelect
		{
			get;
			set;
		}

		public TerminalState ShowInState
		{
			get { return showInState; }
			set
			{
				if (showInState != value)
				{
					showInState = value;
				}
			}
		}
		public List<byte> ShowInSubStates
		{
			get { return showInSubStates; }
			set
			{
				if (showInSubStates != value)
				{
					showInSubStates = value;
				}
			}
		}
		/// <summary>
		/// Seconds; written only when greater than zero, so zero or a negative value means no
		/// refresh sub-packet.
		/// </summary>
		public short RefreshQueryInterval { get; private set; }

		public string DefultItem
		{
			get { return defultItem; }
			set
			{
				if (defultItem != value)
				{
					defultItem = value;
				}
			}
		}
		/// <summary>
		/// Always written, even when zero.
		/// </summary>
		public short ListId { get; private set; }
		// Его надо заполнять вместо ListID. В 2014-03-13 пришлось добавить это поле,
		// чтобы он, например, лучше согласован был с параметрами ScreenForm.
		// В идеале - нужно будет все их позаменять.
		public int ListId_Extra { get; private set; }

		/// <summary>
		/// Null until set by the constructor or created on the first parsed sub-packet; the runtime
		/// type of each element decides which sub-packet AddObjectInfo writes for it.
		/// </summary>
		public IdStringUniqueCollection ListItems { get; private set; }
		public bool ShowCursor { get; set; }

		#region IPacket
		/// <summary>
		/// Starts from the base class list and appends this screen's sub-packets, each identified
		/// by its type word. Several optional fields are left out when they hold their default
		/// (zero, false, empty, Unknown), and the parser then keeps its defaults.
		/// </summary>
		protected override List<byte[]> Bytes
		{
			get
			{
				List<byte[]> packets = base.Bytes;

				packets.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_SHOW_CURSOR, ShowCursor ? (byte)1 : (byte)0));

				// Explicit button lists go out only when non-empty; when a list is empty, the
				// button-table id and hash further down can be sent instead.
				if (LeftButtons != null && LeftButtons.Count > 0)
				{
					packets.Add(PacketUtils.CreateSubPacketBytes(SUB_PACKET_LEFT_BUTTONS, CommandsToArray(LeftButtons)));
				}
				if (RightButtons != null && RightButtons.Count > 0)
				{
					packets.Add(PacketUtils.CreateSubPacketBytes(SUB_PACKET_RIGHT_BUTTONS, CommandsToArray(RightButtons)));
				}
				if (!string.IsNullOrEmpty(Caption))
				{
					packets.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_CAPTION, Caption));
				}
				// One item can yield several sub-packets: its own data plus optional extra-info
				// ones.
				if (ListItems != null)
				{
					foreach (IdString listItem in ListItems)
					{
						packets.AddRange(AddObjectInfo(listItem));
					}
				}
				if (ButtonText != null)
				{
					foreach (KeyValuePair<TerminalCommandCodes, string> pair in ButtonText)
					{
						packets.Add(GetButtonTextSubPacket(SUB_PACKET_BUTTON_TEXT, pair.Key, pair.Value));
					}
				}
				packets.Add(PacketUtils.CreateSubPacketInt16(SUB_PACKET_LIST_ID, ListId));
				// Zero counts as not set and is not written.
				if (ListId_Extra != 0)
				{
					packets.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_LIST_ID_EXTRA, ListId_Extra));
				}
				if (ExtraListItems != null && ExtraListItems.Count > 0)
				{
					foreach (IExtraListItem extraItem in ExtraListItems)
					{
						List<byte[]> extraItemBytesList = new List<byte[]>();

						// собираем бинарную информацию об айтеме из множества полей в единую последовательность байт
						extraItemBytesList = extraItem.GetBytes();

						// объединяем подпакеты айтема в единый блок байт
						byte[] extraItemBytes = new byte[] { };
						// Joins the item's pieces, in order, into one payload.
						foreach (byte[] bytes in extraItemBytesList)
						{
							extraItemBytes = extraItemBytes.Concat(bytes).ToArray(); 
						}

						// создаем и заполняем содержимое подпакета
						byte[] extraDataPacket = new byte[2 + 2 + PacketUtils.GetDWord(extraItem.GetItemType()).Length + extraItemBytes.Length];
						// Layout: type word at 0, length word at 2, item-type dword at 4, payload
						// at 8. The length word counts the dword plus the payload but not the
						// 4-byte header, so a 10-byte payload gives an 18-byte array with length
						// 14. The fixed offsets assume the dword takes 4 bytes.
						PacketUtils.fillBytes(extraDataPacket, 0, PacketUtils.GetWord(SUB_PACKET_LIST_ITEM_EXTRA));	// тип подпакета 
						PacketUtils.fillBytes(extraDataPacket, 2, PacketUtils.GetWord((short)(4 + extraItemBytes.Length)));	// длина подпакета
						PacketUtils.fillBytes(extraDataPacket, 4, PacketUtils.GetDWord(extraItem.GetItemType()));	// тип айтема
						PacketUtils.fillBytes(extraDataPacket, 8, extraItemBytes);	// полезные данные подпакета

						packets.Add(extraDataPacket);
					}
				}

				if (!string.IsNullOrEmpty(defultItem))
				{
					packets.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_DEFAULT_ID, defultItem));
				}
				if (RefreshQueryInterval > 0)
				{
					packets.Add(PacketUtils.CreateSubPacketInt16(SUB_PACKET_REFRESH_QUERY_INTERVAL, RefreshQueryInterval));
				}
				// Written even when the state is Unknown.
				packets.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_STATE, (int)showInState));

				if (showInSubStates != null && showInSubStates.Count > 0)
				{
					packets.Add(GetSubStatesSubPacket());
				}

				// Unknown means no middle button, and nothing is sent.
				if (MiddleButton != TerminalCommandCodes.Unknown)
				{
					// The command code is cast to one byte here, and the parser casts that byte
					// back to the code.
					packets.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_MIDDLE_BUTTON, (byte)MiddleButton));
				}

				// A table reference is sent only when there is no explicit list and its id is
				// positive: with two explicit left buttons and IdLeftButtonsTable 3, only the two
				// codes go out. Id and hash always travel together.
				if (LeftButtons == null || LeftButtons.Count == 0)
				{
					if (IdLeftButtonsTable > 0)
					{
						packets.Add(PacketUtils.CreateSubPacketInt16(SUB_PACKET_LEFT_BUTTONS_TABLE, IdLeftButtonsTable));
						packets.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_LEFT_BUTTONS_TABLE_HASH, LeftButtonsTableHash));
					}
				}
				if (RightButtons == null || RightButtons.Count == 0)
				{
					if (IdRightButtonsTable > 0)
					{
						packets.Add(PacketUtils.CreateSubPacketInt16(SUB_PACKET_RIGHT_BUTTONS_TABLE, IdRightButtonsTable));
						packets.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_RIGHT_BUTTONS_TABLE_HASH, RightButtonsTableHash));
					}
				}
				// Flags are written only when true; a missing flag parses as false.
				if (IsDinamicLeftButtonsList)
				{
					packets.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_USE_DINAMIC_LEFT_BUTTONS_LIST, IsDinamicLeftButtonsList));
				}
				if (IsDinamicMiddleButtonsList)
				{
					packets.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_USE_DINAMIC_MIDDLE_BUTTON, IsDinamicMiddleButtonsList));
				}
				// TagsMode 0 is the default and is not sent.
				if (TagsMode != 0)
				{
					packets.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_TAGS_MODE, TagsMode));
				}
				if (DoNotCloseOnSelect)
				{
					packets.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_DO_NOT_CLOSE_ON_SELECT, true));
				}
				return packets;
			}
		}

		/// <summary>
		/// Builds the sub-states sub-packet by hand: a type word, then a length word equal to the
		/// count because each sub-state is one byte, then the bytes themselves. Sub-states [3, 7]
		/// give six bytes: word 10, word 2, byte 3, byte 7. Needs a non-null, non-empty list, which
		/// Bytes checks before calling.
		/// </summary>
		private byte[] GetSubStatesSubPacket()
		{
			TestParams.ArgNotNull(showInSubStates);
			TestParams.ArgPositive(showInSubStates.Count);

			const int headerLength = 4;

			byte[] packet = new byte[headerLength + showInSubStates.Count];

			PacketUtils.fillWord(packet, 0, SUB_PACKET_SUB_STATES);
			PacketUtils.fillWord(packet, 2, (short)showInSubStates.Count);

			for (int i = 0; i < showInSubStates.Count; i++)
			{
				PacketUtils.fillByte(packet, headerLength + i, showInSubStates[i]);
			}
			return packet;
		}

		/// <summary>
		/// Returns the sub-packets for one list item. The first matching type test picks the
		/// sub-packet, so an object that passes several tests gets the earliest branch. Any other
		/// IdString is written as OBJECT_INFO through CustomListItem.GetBytes.
		/// </summary>
		private List<byte[]> AddObjectInfo(IdString listItem)
		{
			List<byte[]> list = new List<byte[]>();
			if (listItem is CustomListItem_TableRow)
			{
				CustomListItem_TableRow item = (CustomListItem_TableRow)listItem;
				// Field order must match the TABLE_ROW case in DoParseSubPacket: table id word,
				// IdRow as LV string, DataHash cut to one byte, Tag2 dword, ShortStringValue as LV
				// string. The parser passes that byte back as the row constructor's third
				// argument.
				list.Add(PacketUtils.CreateSubPacket(SUB_PACKET_TABLE_ROW,
					new List<byte[]> { 
						PacketUtils.GetWord((short)item.IdTable), 
						PacketUtils.GetStringLV(item.IdRow),
						PacketUtils.GetByte((byte)item.DataHash),
						PacketUtils.GetDWord(item.Tag2),
						PacketUtils.GetStringLV(item.ShortStringValue)
					}));
			}
			else if (listItem is CustomListItem_Table)
			{
				CustomListItem_Table item = (CustomListItem_Table)listItem;
				// Table id word then DataHash dword, read back at HEADER_LENGTH and HEADER_LENGTH
				// + 2.
				list.Add(PacketUtils.CreateSubPacket(SUB_PACKET_TABLE_ID,
					new List<byte[]> {PacketUtils.GetWord((short)item.IdTable)
						,PacketUtils.GetDWord(item.DataHash)}));
			}
			else if (listItem is CustomListItem_CheckBox)
			{
				var cbi = (CustomListItem_CheckBox)listItem;
				// Key LV, OrderView dword, checked byte 0 or 1, StringValue LV; the parser walks
				// the same order.
				list.Add(PacketUtils.CreateSubPacket(SUB_PACKET_CHECKBOX,
					new List<byte[]> { PacketUtils.GetStringLV(cbi.KeyValue),
						PacketUtils.GetDWord(cbi.OrderView),
						PacketUtils.GetByte(cbi.IsChecked ? (byte)1 : (byte)0),
						PacketUtils.GetStringLV(cbi.StringValue)
						}));
			}
			else
			{
				list.Add(PacketUtils.CreateSubPacket(SUB_PACKET_OBJECT_INFO, CustomListItem.GetBytes(listItem, false)));
			}

			// Extra-info sub-packets are produced only for CustomListItem instances; a plain
			// IdString gets just its own sub-packet.
			if (listItem is CustomListItem)
			{
				CustomListItem cliListItem = (CustomListItem)listItem;

				// Для CustomListItem_TableRow сохраняю непонятную мне пока логику взятия IdRow для item key,
				// Для всех прочих - beta_item.KeyValue
				string idKey = (cliListItem is CustomListItem_TableRow) ?
					((CustomListItem_TableRow)cliListItem).IdRow.ToString() :
					cliListItem.KeyValue;

				// проверка на то, что отображаемый пункт соответствует выбранному заказу -
				if (listItem.Tag < listItem.Tag2)	// tag2 - чисто по договоренности с разработчиками - айдишник заказа
				{
					// Payload: LV key, info-kind byte, colour byte. Colour 2 marks Tag < Tag2 and
					// takes precedence: with Tag 5 and Tag2 9 the item gets colour 2 even if it is
					// also the default item.
					list.Add(PacketUtils.CreateSubPacket(SUB_PACKET_EXTRA_ITEM_INFO,
						new List<byte[]> { PacketUtils.GetStringLV(idKey),
							PacketUtils.GetByte((byte)ExtraListItemInfo.SetSelectedByColor),
							PacketUtils.GetByte((byte)2)}));
				}

				// проверяем, есть ли значение DefultItem (устанавливается на экране "Выбор машины несколько адресов")
				// сравнивается D? equals DefultItem e.g. "37433" equals "37433"
				else if (!string.IsNullOrEmpty(DefultItem))
				{
					// A table row matches on its IdRow text and anything else on KeyValue, both
					// case-insensitively; a match is marked with colour 1.
					if (
						(listItem is CustomListItem_TableRow && ((CustomListItem_TableRow)listItem).IdRow.ToString().Equals(DefultItem, StringComparison.OrdinalIgnoreCase))
						||
						listItem.KeyValue.Equals(DefultItem, StringComparison.OrdinalIgnoreCase)
						)
					{
						// сообщает клиенту о том, что данный объект является предваряющим
						list.Add(PacketUtils.CreateSubPacket(SUB_PACKET_EXTRA_ITEM_INFO,
							new List<byte[]> { PacketUtils.GetStringLV(idKey),
							PacketUtils.GetByte((byte)ExtraListItemInfo.SetSelectedByColor),
							PacketUtils.GetByte((byte)1)}));
					}
				}

				// Independent of the colour choice, so one item can get both a colour and a
				// geo-point sub-packet. Lat is written before Lon, each as a double, matching the
				// 16 bytes ProcessExtraItemInfo reads.
				if (!GeoPoint.IsEmpty(cliListItem.Point))
				{
					// формирует пакет с координатами
					list.Add(PacketUtils.CreateSubPacket(SUB_PACKET_EXTRA_ITEM_INFO,
								new List<byte[]> { PacketUtils.GetStringLV(idKey),
								PacketUtils.GetByte((byte)ExtraListItemInfo.GeoPoint),
								PacketUtils.GetDouble(cliListItem.Point.Lat), 
								PacketUtils.GetDouble(cliListItem.Point.Lon) }));
				}
			}
			return list;
		}

		/// <summary>
		/// Handles one sub-packet per call, dispatching on the type word at offset 0. Scalar fields
		/// are overwritten by a later sub-packet of the same type, while list items, button texts
		/// and sub-states accumulate. ListItems is created on the first call so the item cases can
		/// add to it directly.
		/// </summary>
		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			if (ListItems == null)
			{
				ListItems = new IdStringUniqueCollection();
			}
			int shortValue, tag1, tag2, tableId, tableHash, orderView;
			CustomListItem.CustomListItemType itemType;
			string strValue, keyValue, shortStringValue, checkBoxKey;

			int offset = 0;

			short subType = PacketUtils.getWord(subPacketData, 0);
			switch (subType)
			{
				case SUB_PACKET_SHOW_CURSOR:
					ShowCursor = PacketUtils.ExtractBoolean(subPacketData);
					break;
				case SUB_PACKET_CAPTION:
					Caption = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_LIST_ID:
					ListId = PacketUtils.ExtractInt16(subPacketData);
					break;
				case SUB_PACKET_LIST_ID_EXTRA:
					ListId_Extra = PacketUtils.ExtractInt32(subPacketData);
					break;
				case SUB_PACKET_DEFAULT_ID:
					DefultItem = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_REFRESH_QUERY_INTERVAL:
					RefreshQueryInterval = PacketUtils.ExtractInt16(subPacketData);
					break;
				case SUB_PACKET_STATE:
					ShowInState = (TerminalState)PacketUtils.ExtractInt32(subPacketData);
					break;
				case SUB_PACKET_LEFT_BUTTONS:
					LeftButtons = ArrayToCommands(PacketUtils.ExtractBytes(subPacketData));
					break;
				case SUB_PACKET_RIGHT_BUTTONS:
					RightButtons = ArrayToCommands(PacketUtils.ExtractBytes(subPacketData));
					break;
				case SUB_PACKET_BUTTON_TEXT:
					if (ButtonText == null)
					{
						ButtonText = new Dictionary<TerminalCommandCodes, string>();
					}
					// The command byte sits right after the header, and the string takes the rest:
					// its length is the sub-packet length word minus one for that byte.
					// Dictionary.Add throws if the same command code arrives twice.
					TerminalCommandCodes cmdCode = (TerminalCommandCodes)PacketUtils.getByte(subPacketData, HEADER_LENGTH + 0);
					string strBtnValue = PacketUtils.getString(subPacketData, HEADER_LENGTH + 1, PacketUtils.getWord(subPacketData,
						2) - 1);
					ButtonText.Add(cmdCode, strBtnValue);
					break;
				case SUB_PACKET_OBJECT_INFO:

					// Decodes the OBJECT_INFO payload that CustomListItem.GetBytes writes on the
					// sending side.
					CustomListItem.ExtractBytes(subPacketData, out keyValue, out shortValue, out tag1, out tag2,
						out strValue, out shortStringValue, out itemType);

					if (ListItems == null)
					{
						ListItems = new IdStringUniqueCollection();
					}

					CustomListItem beta_item = new CustomListItem(keyValue, strValue, shortValue);
					beta_item.Tag = tag1;
					beta_item.Tag2 = tag2;
                    beta_item.ShortStringValue = shortStringValue;
                    beta_item.Type = itemType;
					ListItems.Add(beta_item);
					break;
				case SUB_PACKET_TABLE_ROW:
					// Walks the payload with a running offset in the writer's order. Each LV
					// string advances by its 2-byte length word plus its length, so an IdRow with
					// length word 2 moves the offset by 4.
					offset = HEADER_LENGTH;

					tableId = PacketUtils.getWord(subPacketData, offset);
					offset += 2;
					strValue = PacketUtils.ExtractStringLV(subPacketData, offset);
					offset += 2 + PacketUtils.getWord(subPacketData, offset);
					tag1 = PacketUtils.getByte(subPacketData, offset);
					offset += 1;
					tag2 = PacketUtils.getDWord(subPacketData, offset);
					offset += 4;
					shortStringValue = PacketUtils.getString(subPacketData, offset + 2, PacketUtils.getWord(subPacketData, offset));
					offset += 2 + PacketUtils.getWord(subPacketData, offset);

					ListItems.Add(new CustomListItem_TableRow((TerminalTableId)tableId, strValue, (byte)tag1) { Tag2 = tag2, ShortStringValue = shortStringValue });
					break;
				case SUB_PACKET_TABLE_ID:
					tableId = PacketUtils.getWord(subPacketData, 0 + HEADER_LENGTH);
					tableHash = PacketUtils.getDWord(subPacketData, 2 + HEADER_LENGTH);
					ListItems.Add(new CustomListItem_Table((TerminalTableId)tableId, tableHash));
					break;
				case SUB_PACKET_CHECKBOX:
					// Same walk as TABLE_ROW, using SUBPACKET_HEADER_LENGTH for each LV length
					// word; the final LV string becomes the item's second constructor argument.
					int offset2 = HEADER_LENGTH;
					checkBoxKey = PacketUtils.ExtractStringLV(subPacketData, offset2);
					offset2 += (PacketUtils.getWord(subPacketData, offset2) + SUBPACKET_HEADER_LENGTH);
					orderView = PacketUtils.getDWord(subPacketData, offset2);
					offset2 += 4;
					var isChecked = (PacketUtils.getByte(subPacketData, offset2) == (byte)1);
					offset2 += 1;
					shortStringValue = PacketUtils.ExtractStringLV(subPacketData, offset2);
					offset2 += (PacketUtils.getWord(subPacketData, offset2) + SUBPACKET_HEADER_LENGTH);
					ListItems.Add(new CustomListItem_CheckBox(checkBoxKey, shortStringValue, isChecked));
					break;
				case SUB_PACKET_SUB_STATES:
					// Appends rather than replaces, so several SUB_STATES sub-packets add up, and
					// a list assigned earlier through ShowInSubStates is extended in place.
					var states = PacketUtils.ExtractBytes(subPacketData);
					if (showInSubStates == null)
					{
						showInSubStates = new List<byte>();
					}

					foreach (var state in states)
					{
						showInSubStates.Add(state);
					}
					break;
				case SUB_PACKET_TAGS_MODE:
					TagsMode = PacketUtils.ExtractByte(subPacketData);
					break;
				case SUB_PACKET_MIDDLE_BUTTON:
				{
					MiddleButton = (TerminalCommandCodes)PacketUtils.ExtractByte(subPacketData);
				}
				break;
				case SUB_PACKET_LEFT_BUTTONS_TABLE:
				{
					IdLeftButtonsTable = PacketUtils.ExtractInt16(subPacketData);
				}
				break;
				case SUB_PACKET_LEFT_BUTTONS_TABLE_HASH:
				{
					LeftButtonsTableHash = PacketUtils.ExtractInt32(subPacketData);
				}
				break;
				case SUB_PACKET_USE_DINAMIC_LEFT_BUTTONS_LIST:
				{
					IsDinamicLeftButtonsList = PacketUtils.ExtractBoolean(subPacketData);
				}
				break;
				case SUB_PACKET_USE_DINAMIC_MIDDLE_BUTTON:
				{
					IsDinamicMiddleButtonsList = PacketUtils.ExtractBoolean(subPacketData);
					// Only a true flag clears colours, and only on items already in ListItems;
					// items and EXTRA_ITEM_INFO colours that arrive afterwards are kept.
					if (IsDinamicMiddleButtonsList)
					{
						ExtraInfoModeChanged(IsDinamicMiddleButtonsList);
					}
				}
				break;
				case SUB_PACKET_RIGHT_BUTTONS_TABLE:
				{
					IdRightButtonsTable = PacketUtils.ExtractInt16(subPacketData);
				}
				break;
				case SUB_PACKET_RIGHT_BUTTONS_TABLE_HASH:
				{
					RightButtonsTableHash = PacketUtils.ExtractInt32(subPacketData);
				}
				break;
				case SUB_PACKET_DO_NOT_CLOSE_ON_SELECT:
					{
						DoNotCloseOnSelect = PacketUtils.ExtractBoolean(subPacketData);
					}
					break;
				case SUB_PACKET_EXTRA_ITEM_INFO:
					{
						ProcessExtraItemInfo(subPacketData);
					}
					break;	
				default:
					// Unknown types, LIST_ITEM_EXTRA among them, go to the PacketCustomizing
					// parser.
					base.DoParseSubPacket(subPacketData);
					break;
			}
		}

		#endregion

		/// <summary>
		/// Обрабатывает входной массив байт как содержимое пакета SUB_PACKET_EXTRA_ITEM_INFO
		/// </summary>
		/// <param name="subPacketData"></param>
		private void ProcessExtraItemInfo(byte[] subPacketData)
		{
			// Returns quietly when there is nothing to match or the data cannot hold the key's
			// length word.
			if (subPacketData == null || ListItems == null || subPacketData.Length < HEADER_LENGTH + 2)
			{
				return;
			}
			int idKeyLength = PacketUtils.getWord(subPacketData, HEADER_LENGTH);
			// The info-kind byte follows the LV key: with a key length of 5 it sits at
			// HEADER_LENGTH + 7. That byte must exist, and a negative length read from the signed
			// word is rejected.
			int infoOffset = HEADER_LENGTH + 2 + idKeyLength;
			if (idKeyLength < 0 || infoOffset >= subPacketData.Length)
			{
				return;
			}

			string idKey = PacketUtils.ExtractStringLV(subPacketData, HEADER_LENGTH);

			// тип информации, которую клиент запрашивает в дополнение к ключу
			byte extendedInfo = BinUtils.GetByte(subPacketData, infoOffset);
			int offset = infoOffset + 1;

			// выбор строки с нужным ключом
			for (int i = 0; i < ListItems.Count; i++)
			{
                // Items that are not CustomListItem cannot carry extra info and are skipped.
                CustomListItem listItem = ListItems[i] as CustomListItem;
				if (listItem == null)
				{
					continue;
				}
				// IdRow text is compared case-sensitively and KeyValue case-insensitively. Only
				// the first match is updated, and the method returns after it whether or not the
				// info kind is known.
				if ((listItem is CustomListItem_TableRow && ((CustomListItem_TableRow)listItem).IdRow.ToString().Equals(idKey)) || (listItem.KeyValue != null && listItem.KeyValue.Equals(idKey, StringComparison.OrdinalIgnoreCase)))
				{
                    switch (extendedInfo)
					{

						case ExtraListItemInfo_SetSelectedByColor:
							// A colour needs one byte after the kind byte; a shorter payload
							// leaves the item unchanged.
							if (offset + 1 <= subPacketData.Length)
							{
								// Stored in Extra_ColorId, which ExtraInfoModeChanged resets to 0.
								listItem.Extra_ColorId = BinUtils.GetByte(subPacketData, offset);
							}
							return;

						case ExtraListItemInfo_GeoPoint:
							// A geo point needs two 8-byte doubles, latitude then longitude, in
							// the order AddObjectInfo writes them; the result goes to Extra_Point,
							// not to Point.
							if (offset + 16 <= subPacketData.Length)
							{
								listItem.Extra_Point = new GeoPoint(BinUtils.GetDouble(subPacketData, offset), BinUtils.GetDouble(subPacketData, offset + 8));
							}
							return;
	
					}
					return;
				}
			}						
		}

		/// <summary>
		/// The format indexes are out of argument order: the output reads base, tags mode, the two
		/// dynamic flags, middle button and the do-not-close flag, then caption and item texts
		/// after "msg:".
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}, mode: {3}, {4}, {5}, {6}, {7}, msg: {1}/{2}", 
				base.ToString(), Caption, GetItemsTexts(), TagsMode, IsDinamicLeftButtonsList, 
				IsDinamicMiddleButtonsList, MiddleButton, DoNotCloseOnSelect);
		}

		/// <summary>
		/// One bracketed line per item, its layout chosen by type in the same order as
		/// AddObjectInfo; table rows start with IdTable and end with OrderView. Returns an empty
		/// string when ListItems is null or empty.
		/// </summary>
		private string GetItemsTexts()
		{
			StringBuilder sb = new StringBuilder();

			if (ListItems != null)
			{
				foreach (IdString str in ListItems)
				{
					if (str is CustomListItem_TableRow)
					{
						CustomListItem_TableRow row = (CustomListItem_TableRow)str;
						sb.Append(string.Format("[{5}: {0}, {1}, {2}, {3}, {4}, {6}]\n", row.IdRow, row.ShortStringValue, row.StringValue, row.Tag, row.Tag2, row.IdTable, row.OrderView));
					}
					else if (str is CustomListItem_Table)
					{
						CustomListItem_Table table = (CustomListItem_Table)str;
						sb.Append(string.Format("[[{0}]]\n", table.IdTable));
					}
					else if (str is CustomListItem_CheckBox)
					{
						CustomListItem_CheckBox cb = (CustomListItem_CheckBox)str;
						sb.Append(string.Format("[[x]{0}, {1}, {2}, {3}, {4}, {5}, {6}]\n", cb.KeyValue, cb.ShortStringValue, cb.StringValue, cb.Tag, cb.Tag2, cb.OrderView, cb.IsChecked ? 1 : 0));
					}
					else
					{
						sb.Append(string.Format("[{0}, {1}, {2}, {3}, {4}]\n", str.KeyValue, str.ShortStringValue, str.StringValue, str.Tag, str.Tag2));
					}
				}
			}
			return sb.ToString();
		}

		private bool skipExtraInfo;
		/// <summary>
		/// Records the flag and, when it is true, resets Extra_ColorId to 0 on every CustomListItem
		/// already in ListItems; false changes no item.
		/// </summary>
		private void ExtraInfoModeChanged(bool skipExtraInfo)
		{
			this.skipExtraInfo = skipExtraInfo;

			if (skipExtraInfo && ListItems != null)
			{
				foreach (IdString idStr in ListItems)
				{
					CustomListItem listItem = idStr as CustomListItem;
					if (listItem != null)
					{
						listItem.Extra_ColorId = 0;
					}
				}
			}
		}
	}
}

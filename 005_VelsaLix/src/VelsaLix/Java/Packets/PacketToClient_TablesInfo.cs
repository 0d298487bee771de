/*
 * Builds and parses a packet that carries terminal table data as a series of sub-packets. When
 * sending, Bytes turns each TablesData entry into sub-packets: one row sub-packet for a single
 * row, or, for a whole table, one row sub-packet per row followed by one hash sub-packet. When
 * receiving, DoParseSubPacket reads the same layouts back and appends entries to TablesData. A
 * table therefore comes back as separate row entries plus a table entry that holds only its id,
 * hash and name.
 */
using System;
using System.Text;
using System.Collections.Generic;

using Communications.Sockets.Packets;

using VelsaLix.Terminals;
using System.Linq;
using GlobalTypes;

namespace VelsaLix.Java.Packets
{
	public class PacketToClient_TablesInfo : TaxiPacket
	{
		#region - Constructors -

		/// <summary>
		/// The tablesData field initializer runs before the base constructor, so the list already
		/// exists if parsing adds entries during construction.
		/// </summary>
		public PacketToClient_TablesInfo(byte[] bytes)
			: base(bytes)
		{
			javaPacketType = JavaPacketType.sTableData;
		}//PacketToClient_TablesInfo()

		public PacketToClient_TablesInfo(List<TerminalTableDataInfo> tablesData)
		{
			// The setter still accepts null. Bytes would then fail on iteration, while
			// GetRowsTexts guards against it.
			if (tablesData == null)
			{
				throw new ArgumentNullException("Данные из таблиц(-ы) для терминала не заданы");
			}//if (...)
			javaPacketType = JavaPacketType.sTableData;
			TablesData = tablesData;
		}//PacketToClient_TablesInfo ()

		#endregion

		#region - Constants -

		/// <summary>
		/// The parser switches on these codes, read from the first word of each sub-packet.
		/// </summary>
		private const short SUB_PACKET_TABLE_ROW = 1;
		private const short SUB_PACKET_TABLE_HASH = 2;

		#endregion

		#region - Properties -

		private List<TerminalTableDataInfo> tablesData = new List<TerminalTableDataInfo>();
		public List<TerminalTableDataInfo> TablesData
		{
			get
			{
				return tablesData;
			}
			set
			{
				if (tablesData != value)
				{
					tablesData = value;
				}
			}
		}

		protected override List<byte[]> Bytes
		{
			get
			{
				List<byte[]> bytes = base.Bytes;

				// Any entry type other than the two handled below throws, which aborts the whole
				// serialization.
				foreach (TerminalTableDataInfo data in TablesData)
				{
					if (data is TerminalTableDataInfo_Row)
					{
						TerminalTableDataInfo_Row tableRow = (TerminalTableDataInfo_Row)data;
						// Row layout: word table id, length-prefixed row id, one-byte hash, two
						// dwords, then length-prefixed data and description. IdTable is truncated
						// to short.
						bytes.Add(PacketUtils.CreateSubPacket(SUB_PACKET_TABLE_ROW,
							new List<byte[]>()
							{
								PacketUtils.GetWord((short)data.IdTable),
								PacketUtils.GetStringLV(tableRow.IdRow),
								PacketUtils.GetByte(tableRow.DataHash), // - Хеш по данным, а не по первичному ключу
								PacketUtils.GetDWord(tableRow.Tag),
								PacketUtils.GetDWord(tableRow.Tag2),
								PacketUtils.GetStringLV(tableRow.Data),
								PacketUtils.GetStringLV(tableRow.Description),
							}));
					}
					else if (data is TerminalTableDataInfo_Table)
					{
						TerminalTableDataInfo_Table table = (TerminalTableDataInfo_Table)data;
						foreach (GlobalTypes.IdString row in table.Rows)
						{
							// The row id is IdRow for CustomListItem_TableRow and KeyValue
							// otherwise. The hash is computed here from StringValue, and the
							// description is taken from ShortStringValue.
							bytes.Add(PacketUtils.CreateSubPacket(SUB_PACKET_TABLE_ROW,
								new List<byte[]>()
								{
									PacketUtils.GetWord((short)data.IdTable),
									PacketUtils.GetStringLV(row is CustomListItem_TableRow ? ((CustomListItem_TableRow)row).IdRow : row.KeyValue),
									PacketUtils.GetByte(TerminalTableDataInfo_Row.GetHash(row.StringValue)),
									PacketUtils.GetDWord(row.Tag),
									PacketUtils.GetDWord(row.Tag2),
									PacketUtils.GetStringLV(row.StringValue),
									PacketUtils.GetStringLV(row.ShortStringValue),
								}));
						}//foreach (GlobalTypes.IdString row in ...)

						// Written after all rows of the table: word id, dword hash, then, only
						// when Name is non-empty, a word holding the UTF-8 byte count and the
						// bytes. For example, name "ab" adds 2 and then two bytes. Convert.ToInt16
						// throws on names longer than 32767 bytes.
						bytes.Add(PacketUtils.CreateSubPacket(SUB_PACKET_TABLE_HASH,
							new List<byte[]>()
							{
								PacketUtils.GetWord((short)data.IdTable),
								PacketUtils.GetDWord(table.DataHash),
							}.Concat(string.IsNullOrEmpty(table.Name) ? new List<byte[]>()
							: new List<byte[]>()
							{
								PacketUtils.GetWord(Convert.ToInt16(Encoding.UTF8.GetBytes(table.Name).Length)),
								Encoding.UTF8.GetBytes(table.Name),
							}).ToList()));
					}
					else
					{
						throw new ArgumentException(string.Format("Тип данных не поддерживается: {0}", data.GetType()));
					}//if ... else
				}//foreach (TerminalTableDataInfo data in TablesData)

				return bytes;
			}
		}//Bytes

		#endregion

		#region - Methods -

		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			switch (PacketUtils.getWord(subPacketData, 0))
			{
				case SUB_PACKET_TABLE_HASH:
					// Field data starts at offset 4; offset 0 holds the sub-packet type word.
					int ind = 4;
					{
						short idTable = PacketUtils.getWord(subPacketData, ind);
						ind += 2;

						int tableHash = PacketUtils.getDWord(subPacketData, ind);
						ind += 4;

						string tableName = string.Empty;
						// The name is optional. A sub-packet that ends right after the 6 bytes of
						// id and hash (offset 10) yields an empty name.
						if (ind < subPacketData.Length)
						{
							tableName = PacketUtils.getString(subPacketData, ind + 2, PacketUtils.getWord(subPacketData, ind));
						}//if (...)

						TablesData.Add(new TerminalTableDataInfo_Table(idTable, tableHash) { Name = tableName });
					}//switch case 2
					break;
				case SUB_PACKET_TABLE_ROW:
					ind = 4;

					short idTableRow = PacketUtils.getWord(subPacketData, ind);
					ind += 2;

					string idRow = PacketUtils.ExtractStringLV(subPacketData, ind);
					// The cursor moves past the 2-byte length prefix plus the length it states,
					// e.g. a prefix of 3 moves it by 5.
					ind += (2 + PacketUtils.getWord(subPacketData, ind));

					// Rows carry a one-byte hash, while the table hash sub-packet carries a dword.
					byte hash = PacketUtils.getByte(subPacketData, ind);
					ind++;

					int tag = PacketUtils.getDWord(subPacketData, ind);
					ind += 4;

					int tag2 = PacketUtils.getDWord(subPacketData, ind);
					ind += 4;

					string data = PacketUtils.getString(subPacketData, ind + 2, PacketUtils.getWord(subPacketData, ind));
					ind += (2 + PacketUtils.getWord(subPacketData, ind));

					// Description is the last field, so the cursor is not advanced.
					string description = PacketUtils.getString(subPacketData, ind + 2, PacketUtils.getWord(subPacketData, ind));

					TerminalTableDataInfo_Row row = new TerminalTableDataInfo_Row(idTableRow, idRow);
					row.Data = data;
					row.Description = description;
					row.Tag = tag;
					row.Tag2 = tag2;
					row.DataHash = hash;
					
					TablesData.Add(row);
					break;
				default:
					// Any other code falls through to the base class.
					base.DoParseSubPacket(subPacketData);
					break;
			}//switch (...)
		}//DoParseSubPacket ()

		public override string ToString()
		{
			return string.Format("{0}, data={1}",
				base.ToString(),
				GetRowsTexts());
		}//ToString ()

		private string GetRowsTexts()
		{
			StringBuilder rowsTexts = new StringBuilder();
			
			if (TablesData != null)
			{
				foreach (TerminalTableDataInfo data in TablesData)
				{
					if (data is TerminalTableDataInfo_Row)
					{
						TerminalTableDataInfo_Row tableRow = (TerminalTableDataInfo_Row)data;
						// The table id comes first in the output even though it is argument {5}.
						rowsTexts.Append(string.Format("[{5}: {0}, {1}, {2}, {3}, {4}]\n",
							tableRow.IdRow,
							tableRow.Data,
							tableRow.Description,
							tableRow.Tag,
							tableRow.Tag2,
							tableRow.IdTable));
					}
					else if (data is TerminalTableDataInfo_Table)
					{
						TerminalTableDataInfo_Table table = (TerminalTableDataInfo_Table)data;
						rowsTexts.Append(string.Format("[[{0}]]\n",
							table.IdTable));
					}
				}//foreach (TerminalTableDataInfo data in TablesData)
			}//if (...)

			return rowsTexts.ToString();
		}

		#endregion
	}//PacketToClient_TablesInfo
}//VelsaLix.Java.Packets

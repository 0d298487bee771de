/*
 * Holds a request for table data, made of whole-table entries and single-row entries. When
 * parsing, the first word of each sub-packet picks the entry kind, and unknown kinds go to the
 * base parser. When serializing, the entries are written after the base sub-packets in list order.
 */
using System;
using System.Collections.Generic;
using VelsaLix.Terminals;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
	public class PacketRequestTableData : TaxiPacket
	{
		private const short SUB_PACKET_TABLE = 0;
		private const short SUB_PACKET_TABLE_ROW = 1;

		/// <summary>
		/// Parsing and serializing both go through this same list, so entries added by callers are
		/// written in the order they were added.
		/// </summary>
		private List<TerminalTableDataInfo> tablesData = new List<TerminalTableDataInfo>();

		public PacketRequestTableData(byte[] bytes) : base(bytes)
		{
			javaPacketType = JavaPacketType.cGetTableData;
		}

		public PacketRequestTableData() : base()
		{
			javaPacketType = JavaPacketType.cGetTableData;
		}

		public List<TerminalTableDataInfo> TablesData { get { return tablesData; } }

		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			// The word at offset 0 is the sub-packet kind.
			switch (PacketUtils.getWord(subPacketData, 0))
			{
				case SUB_PACKET_TABLE: TablesData.Add(new TerminalTableDataInfo_Table(PacketUtils.ExtractInt16(subPacketData))); break;
				// A row sub-packet holds the table id as a word at offset 4, then the row id as a
				// length-prefixed string at offset 6.
				case SUB_PACKET_TABLE_ROW: TablesData.Add(new TerminalTableDataInfo_Row(PacketUtils.getWord(subPacketData, 4), PacketUtils.ExtractStringLV(subPacketData, 6))); break;
				default: base.DoParseSubPacket(subPacketData); break;
			}
		}

		protected override List<byte[]> Bytes
		{
			get
			{
				// Table and row sub-packets are appended after whatever the base class produced.
				List<byte[]> bytes = base.Bytes;
				foreach (TerminalTableDataInfo tableData in TablesData)
				{
					if (tableData is TerminalTableDataInfo_Row)
					{
						bytes.Add(PacketUtils.CreateSubPacket(SUB_PACKET_TABLE_ROW,
							new List<byte[]> { 
							PacketUtils.GetWord((short)tableData.IdTable), 
							PacketUtils.GetStringLV(((TerminalTableDataInfo_Row)tableData).IdRow)
						}));
					}
					else if (tableData is TerminalTableDataInfo_Table)
					{
						bytes.Add(PacketUtils.CreateSubPacketInt16(SUB_PACKET_TABLE, (short)tableData.IdTable));
					}
					else
					{
						// Entries of any other subtype stop serialization with this exception.
						throw new ArgumentException(string.Format("Тип данных не поддерживается: {0}",
							tableData.GetType()));
					}
				}
				return bytes;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}, table={1}", base.ToString(), GetTableContent());
		}

		private object GetTableContent()
		{
			// A null or empty list shows as "empty". Otherwise each entry starts on a new line,
			// and rows are shown as "table: row".
			if (TablesData == null || TablesData.Count == 0) return "empty";
			string result = string.Empty;
			foreach (TerminalTableDataInfo tableData in TablesData)
			{
				if (tableData is TerminalTableDataInfo_Row)
					result = string.Format("{0}{1}{2}: {3}", result, Environment.NewLine, 
						tableData.IdTable, ((TerminalTableDataInfo_Row)tableData).IdRow);
				else if (tableData is TerminalTableDataInfo_Table)
					result = string.Format("{0}{1}{2}", result, Environment.NewLine, tableData.IdTable);
			}
			return result;
		}
	}
}

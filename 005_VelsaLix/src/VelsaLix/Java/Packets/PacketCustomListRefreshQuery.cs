/*
 * Packet carrying a custom list id and, optionally, a string of item ids held on the terminal. One
 * constructor builds an outgoing query from a list id. The other passes raw bytes to the base
 * class, and DoParseSubPacket fills the fields from each sub-packet, choosing the field by the
 * sub-packet's leading word.
 */
using System.Collections.Generic;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
	public class PacketCustomListRefreshQuery : TaxiPacket
	{
		private const short SUB_PACKET_LIST_ID = 0;
		private const short SUB_PACKET_LIST_ITEMS_IDS_ON_TERMINAL = 1;

		private short idList;

		public PacketCustomListRefreshQuery(short idList)
		{
			this.javaPacketType = JavaPacketType.cCustomListRefreshQuery;

			this.idList = idList;
		}

		public PacketCustomListRefreshQuery(byte[] bytes)
			: base(bytes)
		{
			this.javaPacketType = JavaPacketType.cCustomListRefreshQuery;
		}

		#region Свойства
		public short IdList
		{
			get { return this.idList; }
		}

		public string ItemsIdsList { get; set; }
		#endregion Свойства

		#region Переопределенные методы
		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			switch (PacketUtils.getWord(subPacketData, 0))
			{
				case SUB_PACKET_LIST_ID:
					this.idList = PacketUtils.getWord(subPacketData, 4);
					break;
				case SUB_PACKET_LIST_ITEMS_IDS_ON_TERMINAL:
					this.ItemsIdsList = PacketUtils.ExtractString(subPacketData);
					break;
				// Unknown sub-packet ids go to the base class, so fields common to all packets
				// still parse.
				default:
					base.DoParseSubPacket(subPacketData);
					break;
			}
		}

		protected override List<byte[]> Bytes
		{
			get
			{
				List<byte[]> l = base.Bytes;
				l.Add(PacketUtils.CreateSubPacketInt16(SUB_PACKET_LIST_ID, this.idList));
				// The list id is always sent, but the items string only when non-empty, so a copy
				// parsed from these bytes keeps ItemsIdsList null.
				if (!string.IsNullOrEmpty(ItemsIdsList))
				{
					l.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_LIST_ITEMS_IDS_ON_TERMINAL, ItemsIdsList));
				}
				return l;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}, ListId={1}, Items={2}", 
				base.ToString(),
				IdList, 
				ItemsIdsList);
		}
		#endregion Переопределенные методы
	}
}

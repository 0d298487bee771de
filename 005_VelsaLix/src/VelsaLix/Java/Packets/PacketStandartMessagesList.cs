/*
 * Packet carrying a list of standard message strings: serializing appends one string sub-packet
 * per message after the base sub-packets, and parsing collects every sub-packet with the
 * SUB_PACKET_STANDART_MESSAGE tag into the list, handing other tags to TaxiPacket.
 */
using System.Collections.Generic;
using GlobalTypes;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
	class PacketStandartMessagesList : TaxiPacket
	{
		List<string> standartMessages;
		short SUB_PACKET_STANDART_MESSAGE;

		public PacketStandartMessagesList(byte[] bytes)
			: base(bytes)
		{
			javaPacketType = JavaPacketType.sStandartMessagesList;
		}

		public PacketStandartMessagesList(List<string> standartMessages)
		{
			object[] objs = { standartMessages };
			TestParams.ArgNotNull(objs);
			
			javaPacketType = JavaPacketType.sStandartMessagesList;
			this.standartMessages = standartMessages;
		}

		public List<string> StandartMessages
		{
			get
			{
				return standartMessages;
			}
		}

		#region byte[]
		protected override List<byte[]> Bytes
		{
			get
			{
				List<byte[]> b = base.Bytes;
					
				// Messages are written in list order, each tagged SUB_PACKET_STANDART_MESSAGE.
				foreach (var item in standartMessages)
					b.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_STANDART_MESSAGE, item));

				return b;
			}
		}
		#endregion

		#region производное разбора данных
		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			if (PacketUtils.getWord(subPacketData, 0) == SUB_PACKET_STANDART_MESSAGE)
			{
				// Created on the first message, so a parsed packet without messages keeps a null
				// list; messages keep their order on the wire.
				if (standartMessages == null)
					standartMessages = new List<string>();

				standartMessages.Add(PacketUtils.ExtractString(subPacketData));
			}
			else
				base.DoParseSubPacket(subPacketData);
		}
		#endregion
	}
}

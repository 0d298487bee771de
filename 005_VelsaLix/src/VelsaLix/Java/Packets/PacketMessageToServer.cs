/*
 * Terminal-to-server text message packet. Both constructors mark it cMessageFromTerminal, the text
 * travels in one string sub-packet of type 0, and other sub-packet types go to the base parser.
 */
using System.Collections.Generic;
using Communications.Sockets.Packets;
using GlobalTypes;

namespace VelsaLix.Java.Packets
{
	/// <summary>
	/// Пакет с текстовым сообщением от терминала серверу
	/// </summary>
	internal class PacketMessageToServer : TaxiPacket
	{
		private const short SUB_PACKET_MESSAGE = 0x0000;

		public PacketMessageToServer(string message)
		{
			javaPacketType = JavaPacketType.cMessageFromTerminal;
			Message = message;
		}

		public PacketMessageToServer(byte[] bytes)
			: base(bytes)
		{
			javaPacketType = JavaPacketType.cMessageFromTerminal;
		}

		public string Message { get; private set; }

		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			// Type word at 0, length word at 2, text from offset 4; a repeated message sub-packet
			// overwrites the earlier text.
			if (PacketUtils.getWord(subPacketData, 0) == SUB_PACKET_MESSAGE)
				Message = PacketUtils.getString(subPacketData, 4, PacketUtils.getWord(subPacketData, 2));
			else
				base.DoParseSubPacket(subPacketData);
		}

		protected override List<byte[]> Bytes
		{
			get
			{
				List<byte[]> result = base.Bytes;

				result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_MESSAGE, Message));

				return result;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}, msg: {1}", base.ToString(), Message);
		}
	}
}

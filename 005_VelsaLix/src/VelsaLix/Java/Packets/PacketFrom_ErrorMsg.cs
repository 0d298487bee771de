/*
 * Carries one text message in a cErrorMsg packet. The string constructor builds a packet to send;
 * the byte constructor lets the base parse, and DoParseSubPacket fills Message from sub-packet 0.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
	class PacketFrom_ErrorMsg : TaxiPacket
	{
		#region Constants

		private const short SUB_PACKET_MESSAGE = 0;

		#endregion

		#region Constructors
		public PacketFrom_ErrorMsg(string message)
		{
            javaPacketType = JavaPacketType.cErrorMsg;
			Message = message;
		}

		public PacketFrom_ErrorMsg(byte[] bytes)
			: base(bytes)
		{
			javaPacketType = JavaPacketType.cErrorMsg;
		}

		#endregion

		#region Properties

		public string Message { get; private set; }

		#endregion

		#region protected Methods

		protected override void DoParseSubPacket(Byte[] subPacketData)
		{
			switch (PacketUtils.getWord(subPacketData, 0))
			{
				case SUB_PACKET_MESSAGE:
					// Layout read here: the word at offset 0 is the sub-packet id, the word at
					// offset 2 is the string length, and the text starts at offset 4.
					Message = PacketUtils.getString(subPacketData, 4, PacketUtils.getWord(subPacketData, 2));
					break;
				default:
					base.DoParseSubPacket(subPacketData);
					break;
			}
		}

		protected override List<byte[]> Bytes
		{
			get
			{
				List<byte[]> result = base.Bytes;
				// The message sub-packet is appended after the base's own sub-packets.
				result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_MESSAGE, Message));
				return result;
			}
		}
		#endregion

		#region Methods

		public override string ToString()
		{
			return string.Format("{0}, msg: {1}", base.ToString(), Message);
		}
		#endregion
	}
}

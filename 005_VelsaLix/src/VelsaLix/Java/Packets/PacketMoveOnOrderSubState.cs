/*
 * Packet of type sSetOnOrderSubState that names an order and the on-order sub-state to enter next.
 * It is built either from those two values or from received bytes. It writes the order id as a
 * string sub-packet of type 0 and the sub-state as a one-byte sub-packet of type 1, and parses
 * them back by the same type words.
 */
using System.Collections.Generic;
using Communications.Sockets.Packets;
using TaxiExchangeTypes.Terminals;
using VelsaLix.Java.Packets;

namespace VelsaLix.Java.Packets
{
	/// <summary>
	/// Пакет перехода на подсостояние в FSMOnOrder (95J29005)
	/// </summary>
	internal class PacketMoveOnOrderSubState : TaxiPacket
	{
		private const short SUB_PACKET_ID_ORDER = 0x0000;
		private const short SUB_PACKET_NEXT_SUBSTATE = 0x0001;

		public PacketMoveOnOrderSubState(byte[] bytes)
			: base(bytes)
		{
			javaPacketType = JavaPacketType.sSetOnOrderSubState;
		}

		public PacketMoveOnOrderSubState(OnOrderSubState nextOnOrderSubState, string idOrder)
		{
			javaPacketType = JavaPacketType.sSetOnOrderSubState;

			NextOnOrderSubState = nextOnOrderSubState;
			IdOrder = idOrder;
		}

		public OnOrderSubState NextOnOrderSubState { get; private set; }
		public string IdOrder { get; private set; }

		#region TaxiPacket members

		protected override List<byte[]> Bytes
		{
			get
			{
				List<byte[]> result = base.Bytes;

				result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_ID_ORDER, IdOrder));
				// The sub-state is sent as a single byte, so its enum values must fit in 0 to 255.
				result.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_NEXT_SUBSTATE, (byte)NextOnOrderSubState));

				return result;
			}
		}

		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			switch (PacketUtils.getWord(subPacketData, 0))
			{
				case SUB_PACKET_ID_ORDER:
					IdOrder = PacketUtils.ExtractString(subPacketData);
					break;

				case SUB_PACKET_NEXT_SUBSTATE:
					NextOnOrderSubState = (OnOrderSubState)PacketUtils.ExtractByte(subPacketData);
					break;

				default:
					base.DoParseSubPacket(subPacketData);
					break;
			}
		}

		#endregion
	}
}

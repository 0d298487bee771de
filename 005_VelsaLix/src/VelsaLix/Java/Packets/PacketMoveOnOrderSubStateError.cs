/*
 * Builds and parses the cSetOnOrderSubStateError packet, which reports a failed on-order sub-state
 * move with an error code, the order id and the current sub-state. The sending constructor takes
 * all three values. The byte constructor lets the base parse, and DoParseSubPacket fills each
 * property from sub-packets 0 to 2, passing other ids to TaxiPacket.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;
using TaxiExchangeTypes.Terminals;
using VelsaLix.Terminals;
namespace VelsaLix.Java.Packets
{
	class PacketMoveOnOrderSubStateError : TaxiPacket
	{
		#region SubPackets

		/// <summary>
		/// new hides an inherited member of the same name, so inside this class id 0 means the move
		/// error code.
		/// </summary>
		private new const short SUB_PACKET_ERROR_CODE = 0;
		private const short SUB_PACKET_CURRENT_ID_ORDER = 1;
		private const short SUB_PACKET_CURRENT_ID_SUBSTATE = 2;

		#endregion

		#region PacketFrom_ReplyCodes

		public PacketMoveOnOrderSubStateError(MoveOnOrderSubStateErrorCode errCode, string idOrder, OnOrderSubState currentOnOrderSubState)
		{
			javaPacketType = JavaPacketType.cSetOnOrderSubStateError;
			MoveError = errCode;
			IdOrder = idOrder;
			CurrentOnOrderSubState = currentOnOrderSubState;
		}

		#endregion

		#region Constructor

		public PacketMoveOnOrderSubStateError(Byte[] bytes)
			: base(bytes)
		{
			javaPacketType = JavaPacketType.cSetOnOrderSubStateError;
		}

		#endregion

		protected override void DoParseSubPacket(Byte[] subPacketData)
		{
			switch (PacketUtils.getWord(subPacketData, 0))
			{
				// Values are read with the Extract helpers: the error code and sub-state as one
				// byte each, the order id as a string.
				case SUB_PACKET_ERROR_CODE:
					MoveError = (MoveOnOrderSubStateErrorCode)PacketUtils.ExtractByte(subPacketData);
					break;
				case SUB_PACKET_CURRENT_ID_ORDER:
					IdOrder = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_CURRENT_ID_SUBSTATE:
					CurrentOnOrderSubState = (OnOrderSubState)PacketUtils.ExtractByte(subPacketData);
					break;
				default:
					base.DoParseSubPacket(subPacketData);
					break;
			}
		}

		#region Properties

		public MoveOnOrderSubStateErrorCode MoveError { get; private set; }
		public OnOrderSubState CurrentOnOrderSubState { get; set; }
		public String IdOrder { get; set; }

		#endregion

		protected override List<byte[]> Bytes
		{
			get
			{
				// Written as order id, then sub-state, then error code. Parsing dispatches on each
				// sub-packet's id word, so this order does not matter when the packet is read
				// back.
				List<byte[]> result = base.Bytes;
				result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_CURRENT_ID_ORDER, IdOrder));
				result.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_CURRENT_ID_SUBSTATE, (Byte)CurrentOnOrderSubState));
				result.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_ERROR_CODE, (Byte)MoveError));
				return result;
			}
		}
	}
}

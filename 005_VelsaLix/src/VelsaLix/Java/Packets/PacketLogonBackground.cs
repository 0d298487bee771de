/*
 * Builds and parses the cLogonBackground packet, a logon that also carries the current order id,
 * its sub-state, terminal version and type, an order cost CRC and a guid. The sending constructor
 * fills the fields and stamps the current local time. The byte constructor lets the base split the
 * data and hands each sub-packet to DoParseSubPacket, which fills the matching property or passes
 * unknown ids to PacketLogonBase. Bytes appends this class's sub-packets after the base ones.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;
using TaxiExchangeTypes.Terminals;
using TaxiGlobalTypes.DriverTerminals;

namespace VelsaLix.Java.Packets
{
	public class PacketLogonBackground : PacketLogonBase
	{
		#region Constants
		private const short SUB_PACKET_ON_ORDER_STATE = 3;
		private const short SUB_PACKET_ID_ORDER = 4;
		private const short SUB_PACKET_TEMINAL_VER = 5;
		private const short SUB_PACKET_TEMINAL_TYPE = 6;
		private const short SUB_PACKET_ORDER_COST_CRC = 7;
		private const short SUB_PACKET_ID_ORDER_EX = 8;
		private const short SUB_PACKET_GUID = 9;
		
		/// <summary>
		/// True after the sending constructor runs or after a CRC sub-packet is parsed; a packet
		/// parsed without that sub-packet leaves it false.
		/// </summary>
		private bool existsOrderCostCRC;

		#endregion
		private string guid;
		#region constructor

		public PacketLogonBackground(string login, string password, Int32 sessionId, OnOrderSubState onOrderSubState, string currentOrderId, Int32 orderCostCRC) : base()
		{
			javaPacketType = JavaPacketType.cLogonBackground;

			Password = password;
			Login = login;
			IdSession = sessionId;
			OrderIdent = currentOrderId;
			CurrentOnOrderSubstate = onOrderSubState;
			TerminalTime = DateTime.Now;
			OrderCostCRC = orderCostCRC;
			existsOrderCostCRC = true;
		}

		public PacketLogonBackground(byte[] bytes) : base(bytes)
		{
			javaPacketType = JavaPacketType.cLogonBackground;
		} 

		#endregion
		#region Properties
		public Boolean ExistsOrderCostCRC
		{
			get { return existsOrderCostCRC; }
			set
			{
				if (existsOrderCostCRC != value)
				{
					existsOrderCostCRC = value;
				}
			}
		}

		public String Guid
		{
			get { return guid; }
			set
			{
				if (guid != value)
				{
					guid = value;
				}
			}
		}

		#endregion


		public Int32 OrderCostCRC { get; set; }

		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			switch (PacketUtils.getWord(subPacketData, 0))
			{
				case SUB_PACKET_ON_ORDER_STATE:
					CurrentOnOrderSubstate = (OnOrderSubState)PacketUtils.getByte(subPacketData, 4);
					break;
				case SUB_PACKET_ID_ORDER:
					// Integer order-id sub-packet; the id gets an o: prefix, so 42 becomes o:42.
					// If both id sub-packets arrive, whichever is parsed last sets OrderIdent.
					OrderIdent = String.Format("o:{0}", PacketUtils.ExtractInt32(subPacketData));
					break;
				case SUB_PACKET_ID_ORDER_EX:
					OrderIdent = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_GUID:
					Guid = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_TEMINAL_VER:
					// Version text: the length word is at offset 2 and the text starts at offset
					// 4.
					TerminalVersion = PacketUtils.getString(subPacketData, 4, PacketUtils.getWord(subPacketData, 2));
					break;
				case SUB_PACKET_TEMINAL_TYPE:
					TerminalType = (TerminalType)PacketUtils.getByte(subPacketData, 4);
					break;
				case SUB_PACKET_ORDER_COST_CRC:
					OrderCostCRC = PacketUtils.ExtractInt32(subPacketData);
					ExistsOrderCostCRC = true;
					break;
				default:
					base.DoParseSubPacket(subPacketData);
					break;
			}
		}

		#region Properties

		public OnOrderSubState CurrentOnOrderSubstate { get; private set; }
		public String OrderIdent { get; private set; }
		public TerminalType TerminalType { get; set; }
		public String TerminalVersion { get; set; }

		#endregion

		#region Methods

		protected override List<byte[]> Bytes
		{
			get
			{
				// The order sub-state is always written. The order id is written only in the
				// string form with id 8, never as the integer form, and Guid is not among the
				// sub-packets written here.
				List<byte[]> result = base.Bytes;
				result.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_ON_ORDER_STATE, (Byte)CurrentOnOrderSubstate));
				if (!string.IsNullOrEmpty(OrderIdent))
				{
					result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_ID_ORDER_EX, OrderIdent));
				}
				// The type is always sent as Unknown, whatever the TerminalType property
				// holds.
				result.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_TEMINAL_TYPE, (Byte)TaxiGlobalTypes.DriverTerminals.TerminalType.Unknown));
				if (!string.IsNullOrEmpty(TerminalVersion))
				{
					result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_TEMINAL_VER, TerminalVersion));
				}
				// A zero CRC is not written, so a receiver parsing this packet sees
				// ExistsOrderCostCRC as false, just as for a packet with no CRC.
				if (OrderCostCRC != 0)
				{
					result.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_ORDER_COST_CRC, OrderCostCRC));
				}
				return result;
			}
		}

		#endregion

		public override string ToString()
		{
			// Placeholder {5} puts the CRC next to the order id, although it is the last argument.
			return string.Format("{0}, idOrder={1} (CRC={5}), subState={2}, type: {3}, ver: {4}", base.ToString(), OrderIdent,
				CurrentOnOrderSubstate, TerminalType, TerminalVersion, OrderCostCRC);
		}
	}
}

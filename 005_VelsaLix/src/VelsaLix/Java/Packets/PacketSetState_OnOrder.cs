/*
 * Turns an order-in-progress state (OnOrderStateInfo) into typed sub-packets for a terminal, and
 * parses such sub-packets back into a new OnOrderStateInfo. The Bytes getter appends to the base
 * state's list a fixed core: initial sub-state, order id, description, arrival time, idle and wait
 * minutes, minimal cost, either a flat cost or the taxometer sub-packets, and two flag bytes.
 * After the core come optional groups that are written only when set: margins, discount rule,
 * driver-set cost, win-trip, client phone, ZCP, cost CRC, route points, state captions and client
 * id. DoParseSubPacket chooses a case by the type word, creates OnOrderInfo on first use, and sets
 * presence flags such as HasWinTripInfo and ExistsDiscountInfo when their sub-packets arrive. ZCP
 * sub-packets are written only after SetZCPParams has been called with true.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;

using GlobalTypes;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;

namespace VelsaLix.Java.Packets
{
	internal class PacketSetState_OnOrder : PacketSetState
	{
		/// <summary>
		/// Type codes written as each sub-packet's leading word. Bytes and the switch in
		/// DoParseSubPacket share these constants.
		/// </summary>
		private const short SUB_PACKET_DESCRIPTION = 3;
		private const short SUB_PACKET_ARRIVE = 4;
		private const short SUB_PACKET_WAIT_CALC_RULE = 5;
		private const short SUB_PACKET_COST = 6;
		private const short SUB_PACKET_MARGINS = 7;
		private const short SUB_PACKET_DISCOUNT_RULE = 8;
		private const short SUB_PACKET_ID_ORDER = 9;
		private const short SUB_PACKET_INITIAL_STATE = 10;
		private const short SUB_PACKET_IDLE_CALC_RULE = 11;
		private const short SUB_PACKET_IDLE_INITIAL = 12;
		private const short SUB_PACKET_WAIT_INITIAL = 13;
		private const short SUB_PACKET_MINIMAL_COST = 14;
		private const short SUB_PACKET_SPECIFIED_TIME = 15;
		private const short SUB_PACKET_USE_FIX_COST = 16;
		private const short SUB_PACKET_DRIVER_CAN_SET_COST = 17;
		private const short SUB_PACKET_MINIMAL_COST_FROM_DRIVER = 18;
		private const short SUB_PACKET_WIN_TRIP = 19;
		private const short SUB_PACKET_WIN_TRIP_DESCRIPTION = 20;
		private const short SUB_PACKET_WIN_TRIP_TYPE = 21;
		private const short SUB_PACKET_WIN_TRIP_APPLY_VALUE = 22;
		private const short SUB_PACKET_WIN_TRIP_APPLY_MODE = 23;
		private const short SUB_PACKET_WIN_TRIP_LEFT = 24;
		private const short SUB_PACKET_CLIENT_PHONE = 25;		
		private const short SUB_PACKET_ZCP_ENABLED = 26;
		private const short SUB_PACKET_ZCP_MODE = 27;
		private const short SUB_PACKET_ZCP_NUMBER = 28;
		private const short SUB_PACKET_ORDER_COST_CRC = 29;
		private const short SUB_PACKET_DISCOUNT_TYPE = 31;
		private const short SUB_PACKET_DISCOUNT_VALUE = 32;
		private const short SUB_PACKET_DISCOUNT_DESCRIPTION = 33;
		private const short SUB_PACKET_MARGINS_EXTRA_INFO = 34;
		private const short SUB_PACKET_POINT__FROM_LAT = 35;
		private const short SUB_PACKET_POINT__FROM_LON = 36;
		private const short SUB_PACKET_POINT__TO_LAT = 37;
		private const short SUB_PACKET_POINT__TO_LON = 38;

		private const short SUB_PACKET__CAPTION_FOR_STATE__HAS_LEFT = 224;
		private const short SUB_PACKET__CAPTION_FOR_STATE__PRE_WAITING = 225;
		private const short SUB_PACKET__CAPTION_FOR_STATE__WAITING = 226;
		private const short SUB_PACKET__ID_CLIENT = 227;

		/// <summary>
		/// Optional, and read only by Bytes to convert ArriveTime before it is written. It is null
		/// for a packet built from bytes, and parsing stores the received time as read.
		/// </summary>
		private IDateTimeConverter dateTimeConverter;
		/// <summary>
		/// OnOrderInfo stays null here until DoParseSubPacket creates it on the first sub-packet.
		/// </summary>
		public PacketSetState_OnOrder(byte[] bytes)
			: base(bytes)
		{
		}
		/// <summary>
		/// Controls whether Bytes writes the ZCP group. Only SetZCPParams sets it, to its
		/// isZCPEnabled argument.
		/// </summary>
		private bool existsVirtualData = false;
		public PacketSetState_OnOrder(TaxiExchangeTypes.Terminals.OnOrderStateInfo onOrderInfo, int operationId, string moveReason, IDateTimeConverter dateTimeConverter)
			: base(VelsaLix.Terminals.TerminalState.OnOrder, operationId, moveReason)
		{
			TestParams.ArgNotNull(onOrderInfo);
			OnOrderInfo = onOrderInfo;
			this.dateTimeConverter = dateTimeConverter;
		}
		bool isZCPEnabled = false;
		string zcpDirectNumber = null;
		int zcpMode = 0;
		public GeoPoint PointFrom { get; set; }
		public GeoPoint PointTo { get; set; }

		/// <summary>
		/// Turns ZCP output on or off and records the settings. Bytes then writes the ZCP values
		/// held in OnOrderInfo, while the three fields set here are read by ToString.
		/// </summary>
		public void SetZCPParams(bool isZCPEnabled, int zcpMode, string directNumber)
		{
			this.existsVirtualData = isZCPEnabled;
			this.isZCPEnabled = isZCPEnabled;
			this.zcpDirectNumber = directNumber;
			this.zcpMode = zcpMode;
		}
		public TaxiExchangeTypes.Terminals.OnOrderStateInfo OnOrderInfo { get; set; }

		/// <summary>
		/// Requires OnOrderInfo to be set, since it is dereferenced without a check. The core
		/// sub-packets are written even when their values are zero or empty. In the optional groups
		/// after them, a false flag, a zero number or an empty string is not written.
		/// </summary>
		protected override List<byte[]> Bytes
		{
			get
			{
				List<byte[]> packetBytes = base.Bytes;
				packetBytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_INITIAL_STATE, ((byte)(this.OnOrderInfo.OnOrderInitialState))));

				packetBytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_ID_ORDER, this.OnOrderInfo.order_ident));

				packetBytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_DESCRIPTION, this.OnOrderInfo.Description));

				// With a converter, the time passes through ToLocalTime before writing; without
				// one, ArriveTime is written unchanged.
				packetBytes.Add(PacketUtils.CreateSubPacketDateTime(SUB_PACKET_ARRIVE, dateTimeConverter != null ? dateTimeConverter.ToLocalTime(this.OnOrderInfo.ArriveTime) : this.OnOrderInfo.ArriveTime));
				
				if (this.OnOrderInfo.WaitAlgorithm != null)
				{
					packetBytes.Add(CreateTimeCalcRuleSubPacket(SUB_PACKET_WAIT_CALC_RULE, this.OnOrderInfo.WaitAlgorithm));
				}

				if (this.OnOrderInfo.IdleAlgorithm != null)
				{
					packetBytes.Add(CreateTimeCalcRuleSubPacket(SUB_PACKET_IDLE_CALC_RULE, this.OnOrderInfo.IdleAlgorithm));
				}
				packetBytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_IDLE_INITIAL, this.OnOrderInfo.IdleInitialMinutes));
				packetBytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_WAIT_INITIAL, this.OnOrderInfo.WaitInitialMinutes));
				packetBytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_MINIMAL_COST, this.OnOrderInfo.MinimalCost));

				// Flat cost and taxometer are alternatives. When TaxometerOptions is present, the
				// holder appends its own sub-packets to the same list and no cost sub-packet is
				// written.
				if (OnOrderInfo.TaxometerOptions == null)
				{
					packetBytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_COST, this.OnOrderInfo.Cost));
				}
				else
				{
					var holder = new TaxometerOptionsHolder(OnOrderInfo.TaxometerOptions);
					holder.GetTaxometerSubPackets(packetBytes);
				}

				packetBytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_SPECIFIED_TIME, (OnOrderInfo.SpecifiedTimeOrder) ? (byte)1 : (byte)0));
				packetBytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_USE_FIX_COST, (OnOrderInfo.UseFixCost) ? (byte)1 : (byte)0));


				if (OnOrderInfo.FixMargins != null && OnOrderInfo.FixMargins.Count > 0)
				{
					packetBytes.Add(CreateMarginsSubPacket());
				}
				if (OnOrderInfo.DiscountInfo != null)
				{
					packetBytes.Add(CreateDiscountInfoSubPacket());
				}
				// Driver-set cost is written only when allowed, and then always together with the
				// minimal cost the driver may set.
				if (OnOrderInfo.CanDriverSetCost)
				{
					packetBytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_DRIVER_CAN_SET_COST, OnOrderInfo.CanDriverSetCost));
					packetBytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_MINIMAL_COST_FROM_DRIVER, OnOrderInfo.MinimalCostFromDriver));
				}
				if (OnOrderInfo.IsWinTrip)
				{
					packetBytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_WIN_TRIP, OnOrderInfo.IsWinTrip));
				}
				// Within the win-trip group the type byte is always written. Apply mode is written
				// only when true, the value only when non-zero, and the remaining-orders count
				// only when non-zero. The parser sets HasWinTripInfo when any of these arrives.
				if (OnOrderInfo.HasWinTripInfo)
				{
					if (OnOrderInfo.WinTripApplyOnSuccessOrder)
					{
						packetBytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_WIN_TRIP_APPLY_MODE, OnOrderInfo.WinTripApplyOnSuccessOrder));
					}
					if (!string.IsNullOrEmpty(OnOrderInfo.WinTripDescription))
					{
						packetBytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_WIN_TRIP_DESCRIPTION, OnOrderInfo.WinTripDescription));
					}
					packetBytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_WIN_TRIP_TYPE, (byte)OnOrderInfo.WinTripActionType));
					if (!MathUtils.IsZero(OnOrderInfo.WinTripActionValue))
					{
						packetBytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_WIN_TRIP_APPLY_VALUE, OnOrderInfo.WinTripActionValue));
					}
					if (OnOrderInfo.WinTripLeftOrders != 0)
					{
						packetBytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_WIN_TRIP_LEFT, OnOrderInfo.WinTripLeftOrders));

					}
				}
				if (!string.IsNullOrEmpty(OnOrderInfo.ClientPhone))
				{				
					packetBytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_CLIENT_PHONE, OnOrderInfo.ClientPhone));
				}
				// Inside this group the enabled flag is always written, the mode only when
				// non-zero, and the number only when non-empty. Convert.ToByte throws
				// OverflowException for a mode outside 0–255.
				if (existsVirtualData)
				{ 
					packetBytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_ZCP_ENABLED, OnOrderInfo.IsZCPEnabled));
					if (OnOrderInfo.ZCPMode != 0)
					{
						packetBytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_ZCP_MODE, Convert.ToByte(OnOrderInfo.ZCPMode)));
					}
					if (!string.IsNullOrEmpty(OnOrderInfo.ZCPDirectNumber))
					{
						packetBytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_ZCP_NUMBER, OnOrderInfo.ZCPDirectNumber));
					}
				}

				// The CRC is written only when flagged. The parser sets ExistsOrderCostCRC when it
				// arrives, so the flag is restored on the receiving side.
				if (OnOrderInfo.ExistsOrderCostCRC)
				{
					packetBytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_ORDER_COST_CRC, OnOrderInfo.OrderCostCRC));
				}

				// The discount type is always written in this group, while value and description
				// are optional. Any of the three sets ExistsDiscountInfo when parsed.
				if (OnOrderInfo.ExistsDiscountInfo)
				{
					packetBytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_DISCOUNT_TYPE, (byte)OnOrderInfo.DiscountType));
					if (!MathUtils.IsZero(OnOrderInfo.DiscountValue))
					{
						packetBytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_DISCOUNT_VALUE, OnOrderInfo.DiscountValue));
					}
					if (!string.IsNullOrEmpty(OnOrderInfo.DiscountDescription))
					{
						packetBytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_DISCOUNT_DESCRIPTION, OnOrderInfo.DiscountDescription));
					}
				}

				// Each point that is not empty goes out as two double sub-packets, latitude first,
				// then longitude.
				if (!GeoPoint.IsEmpty(PointFrom))
				{
					packetBytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_POINT__FROM_LAT, PointFrom.Lat));
					packetBytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_POINT__FROM_LON, PointFrom.Lon));
				}
				if (!GeoPoint.IsEmpty(PointTo))
				{
					packetBytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_POINT__TO_LAT, PointTo.Lat));
					packetBytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_POINT__TO_LON, PointTo.Lon));
				}

				if (!string.IsNullOrEmpty(OnOrderInfo.CaptionForState_HasLeft))
				{
					packetBytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET__CAPTION_FOR_STATE__HAS_LEFT, OnOrderInfo.CaptionForState_HasLeft));
				}
				if (!string.IsNullOrEmpty(OnOrderInfo.CaptionForState_PreWaiting))
				{
					packetBytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET__CAPTION_FOR_STATE__PRE_WAITING, OnOrderInfo.CaptionForState_PreWaiting));
				}
				if (!string.IsNullOrEmpty(OnOrderInfo.CaptionForState_Waiting))
				{
					packetBytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET__CAPTION_FOR_STATE__WAITING, OnOrderInfo.CaptionForState_Waiting));
				}

				// A client id of zero or below is treated as absent.
				if (OnOrderInfo.IdClient > 0)
				{ 
					packetBytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET__ID_CLIENT, OnOrderInfo.IdClient));
				}

				return packetBytes;
			}
		}
		/// <summary>
		/// Returns an empty array for a null rule. Bytes checks for null before calling, so from
		/// there the result is always the PricingAlgorithmTimeParamsHolderUtils encoding under the
		/// given type code.
		/// </summary>
		private byte[] CreateTimeCalcRuleSubPacket(short subPacketType, TaxiExchangeTypes.Terminals.PricingAlgorithmTimeParamsHolder algorithm)
		{
			if (algorithm == null)
			{
				return new byte[0];
			}
			return VelsaLix.Terminals.PricingAlgorithmTimeParamsHolderUtils.GetBytes(algorithm, subPacketType);
		}

		/// <summary>
		/// When true, CreateMarginsSubPacket also writes the extra-info sub-packet that carries
		/// each margin's DisableSumInDiscount flag.
		/// </summary>
		public bool UseExtraMarginsInfo { get; set; }

		/// <summary>
		/// Each margin record is an 8-byte cost, a 2-byte name length and the name bytes. With
		/// extra info, each margin also gets a 2-byte position (0, 1, 2… in list order) and a
		/// 1-byte flag. The two sub-packets are joined into one array, so the margins come before
		/// their extra info, which the parser depends on. A null or empty list yields an empty
		/// array.
		/// </summary>
		private byte[] CreateMarginsSubPacket()
		{
			if (OnOrderInfo.FixMargins != null && OnOrderInfo.FixMargins.Count > 0)
			{
				List<byte[]> rawData = new List<byte[]>();
				List<byte[]> extraRawData = new List<byte[]>();
				short indexes = 0;
				foreach (TaxiExchangeTypes.Terminals.MarginInfo margin in OnOrderInfo.FixMargins)
				{
					rawData.Add(PacketUtils.GetDouble(margin.Cost));
                    byte[] nameData = PacketUtils.GetString(margin.Name);
					rawData.Add(PacketUtils.GetWord((short)nameData.Length));
					rawData.Add(nameData);
					if (UseExtraMarginsInfo)
					{
						extraRawData.Add(PacketUtils.GetWord(indexes++));
						extraRawData.Add(PacketUtils.GetByte((margin.DisableSumInDiscount) ? ((byte)1) : ((byte)0)));
					}
				}
				if (UseExtraMarginsInfo)
				{
					return PacketUtils.concatBytes(PacketUtils.CreateSubPacket(SUB_PACKET_MARGINS, rawData), PacketUtils.CreateSubPacket(SUB_PACKET_MARGINS_EXTRA_INFO, extraRawData));
				}
				return PacketUtils.CreateSubPacket(SUB_PACKET_MARGINS, rawData);
			}
			else
			{
				return new byte[0];
			}
		}

		/// <summary>
		/// After the header, the layout is a 1-byte TypeDelta, an 8-byte delta value, a 2-byte name
		/// length and the name bytes. The SUB_PACKET_DISCOUNT_RULE case reads them in the same
		/// order.
		/// </summary>
		private byte[] CreateDiscountInfoSubPacket()
		{
			if (OnOrderInfo.DiscountInfo == null)
			{
				return new byte[0];
			}

		    byte[] name = PacketUtils.GetString(OnOrderInfo.DiscountInfo.Name);
			int indexDiscountSubPacket = SUB_PACKET_DISCOUNT_RULE;
			List<byte[]> rawData = new List<byte[]>();
			rawData.Add(PacketUtils.GetByte((byte)OnOrderInfo.DiscountInfo.TypeDelta));
			rawData.Add(PacketUtils.GetDouble(OnOrderInfo.DiscountInfo.DeltaValue));
			rawData.Add(PacketUtils.GetWord((short)name.Length));
			rawData.Add(name);

			return PacketUtils.CreateSubPacket((short)indexDiscountSubPacket, rawData);
		}

		/// <summary>
		/// The first sub-packet creates OnOrderInfo, so a packet built from bytes gets a new info
		/// object that each case fills in.
		/// </summary>
		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			if (OnOrderInfo == null)
			{
				OnOrderInfo = new TaxiExchangeTypes.Terminals.OnOrderStateInfo();
			}
			short subPacketIndex = PacketUtils.getWord(subPacketData, 0);
			switch (subPacketIndex)
			{
				case SUB_PACKET_DESCRIPTION:
					OnOrderInfo.Description = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_ARRIVE:
					OnOrderInfo.ArriveTime = PacketUtils.ExtractDateTime(subPacketData);
					break;
				case SUB_PACKET_WAIT_CALC_RULE:
					OnOrderInfo.WaitAlgorithm = PricingAlgorithmTimeParamsHolderUtils.GetTimeParamsHolder(subPacketData);
					break;
				case SUB_PACKET_COST:
					OnOrderInfo.Cost = PacketUtils.ExtractDouble(subPacketData);
					break;
				case SUB_PACKET_ID_ORDER:
					OnOrderInfo.order_ident = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_INITIAL_STATE:
					OnOrderInfo.OnOrderInitialState = (TaxiExchangeTypes.Terminals.OnOrderSubState)PacketUtils.ExtractByte(subPacketData);
					break;
				case SUB_PACKET_IDLE_CALC_RULE:
					OnOrderInfo.IdleAlgorithm = PricingAlgorithmTimeParamsHolderUtils.GetTimeParamsHolder(subPacketData);
					break;
				case SUB_PACKET_IDLE_INITIAL:
					OnOrderInfo.IdleInitialMinutes = PacketUtils.ExtractInt32(subPacketData);
					break;
				case SUB_PACKET_WAIT_INITIAL:
					OnOrderInfo.WaitInitialMinutes = PacketUtils.ExtractInt32(subPacketData);
					break;
				case SUB_PACKET_MINIMAL_COST:
					OnOrderInfo.MinimalCost = PacketUtils.ExtractDouble(subPacketData);
					break;
				case SUB_PACKET_SPECIFIED_TIME:
					OnOrderInfo.SpecifiedTimeOrder = PacketUtils.ExtractBoolean(subPacketData);
					break;
				case SUB_PACKET_USE_FIX_COST:
					OnOrderInfo.UseFixCost = PacketUtils.ExtractBoolean(subPacketData);
					break;
				case SUB_PACKET_DRIVER_CAN_SET_COST:
					OnOrderInfo.CanDriverSetCost = PacketUtils.ExtractBoolean(subPacketData);
					break;
				case SUB_PACKET_MINIMAL_COST_FROM_DRIVER:
					OnOrderInfo.MinimalCostFromDriver = PacketUtils.ExtractDouble(subPacketData);
					break;
				case SUB_PACKET_MARGINS:
					if (OnOrderInfo.FixMargins == null)
					{
						OnOrderInfo.FixMargins = new List<TaxiExchangeTypes.Terminals.MarginInfo>();
					}
					// Records start at offset 4, after the type and length words. Each pass needs
					// 10 bytes for the cost and the length word, and a negative or overrunning
					// name length ends parsing. Example: names of 3 and 5 bytes give records of 13
					// and 15 bytes, read at offsets 4 and 17. At offset 32 of a 32-byte array,
					// fewer than 10 bytes remain and the loop stops.
					int index = 4;
					while (index + 8 + 2 <= subPacketData.Length)
					{
						double cost = PacketUtils.getDouble(subPacketData, index);
						index += 8;
						short nameLength = PacketUtils.getWord(subPacketData, index);

						index += 2;

						if (nameLength < 0 || index + nameLength > subPacketData.Length)
						{
							break;
						}

						string name = PacketUtils.getString(subPacketData, index, nameLength);

						index += nameLength;

						OnOrderInfo.FixMargins.Add(new TaxiExchangeTypes.Terminals.MarginInfo(name, cost, false));
					}
					break;
				case SUB_PACKET_MARGINS_EXTRA_INFO:
					{

						// Extra info refers to margins by position, so it only takes effect after
						// the margins sub-packet has been parsed. With no margins it is ignored.
						if (OnOrderInfo.FixMargins == null || OnOrderInfo.FixMargins.Count == 0)
						{
							return;
						}

						int extraMarginInfoMarginIndex = 4;

						// Each record is a 2-byte margin position and a 1-byte flag. Only a flag
						// byte of 1 marks the margin, positions outside the list are skipped, and
						// a flag is never cleared here.
						while (extraMarginInfoMarginIndex + 2 + 1 <= subPacketData.Length)
						{
							int mIndex = PacketUtils.getWord(subPacketData, extraMarginInfoMarginIndex);

							extraMarginInfoMarginIndex += 2;

							bool mDisableInDiscount = PacketUtils.getByte(subPacketData, extraMarginInfoMarginIndex) == 1;

							extraMarginInfoMarginIndex++;

							if (mDisableInDiscount && mIndex >= 0 && mIndex < OnOrderInfo.FixMargins.Count)
							{
								OnOrderInfo.FixMargins[mIndex].DisableSumInDiscount = true;
							}
						}
						break;
					}
				case SUB_PACKET_DISCOUNT_RULE:
					{
						// The type byte is read at offset 4, the double at 5, the name length at
						// 13 and the name from 15. A negative or overrunning name length leaves
						// DiscountInfo unchanged.
						int index_1 = 4;

						TaxiExchangeTypes.Pricing.TypeDelta currDelta = (TaxiExchangeTypes.Pricing.TypeDelta)PacketUtils.getByte(subPacketData, index_1);

						index_1 += 1;

						double deltaValue = PacketUtils.getDouble(subPacketData, index_1);

						index_1 += 8;

						short nameLength_1 = PacketUtils.getWord(subPacketData, index_1);

						index_1 += 2;

						if (nameLength_1 < 0 || index_1 + nameLength_1 > subPacketData.Length)
						{
							break;
						}

						string name_1 = PacketUtils.getString(subPacketData, index_1, nameLength_1);

						index_1 += nameLength_1;

						OnOrderInfo.DiscountInfo = new TaxiExchangeTypes.Terminals.DiscountInfo(name_1, currDelta, deltaValue);
					}
					break;
				// Each win-trip detail sets HasWinTripInfo, so Bytes would write the group again
				// from this info. SUB_PACKET_WIN_TRIP itself does not set it.
				case SUB_PACKET_WIN_TRIP_APPLY_MODE:
					OnOrderInfo.WinTripApplyOnSuccessOrder = PacketUtils.ExtractBoolean(subPacketData);
					OnOrderInfo.HasWinTripInfo = true;
					break;
				case SUB_PACKET_WIN_TRIP_DESCRIPTION:
					OnOrderInfo.WinTripDescription = PacketUtils.ExtractString(subPacketData);
					OnOrderInfo.HasWinTripInfo = true;
					break;
				case SUB_PACKET_WIN_TRIP_TYPE:
					OnOrderInfo.WinTripActionType = (TaxiExchangeTypes.CampaignForClients.CampaignForClientsActionType)PacketUtils.ExtractByte(subPacketData);
					OnOrderInfo.HasWinTripInfo = true;
					break;
				case SUB_PACKET_WIN_TRIP_APPLY_VALUE:
					OnOrderInfo.WinTripActionValue = PacketUtils.ExtractDouble(subPacketData);
					OnOrderInfo.HasWinTripInfo = true;
					break;
				case SUB_PACKET_WIN_TRIP_LEFT:
					OnOrderInfo.WinTripLeftOrders = PacketUtils.ExtractInt32(subPacketData);
					OnOrderInfo.HasWinTripInfo = true;
					break;
				case SUB_PACKET_WIN_TRIP:
					OnOrderInfo.IsWinTrip = PacketUtils.ExtractBoolean(subPacketData);
					break;
				case SUB_PACKET_CLIENT_PHONE:
					OnOrderInfo.ClientPhone = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_ZCP_ENABLED:
					OnOrderInfo.IsZCPEnabled = PacketUtils.ExtractBoolean(subPacketData);
					break;
				case SUB_PACKET_ZCP_MODE:
					OnOrderInfo.ZCPMode = PacketUtils.ExtractByte(subPacketData);
					break;
				case SUB_PACKET_ZCP_NUMBER:
					OnOrderInfo.ZCPDirectNumber = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_ORDER_COST_CRC:
					OnOrderInfo.ExistsOrderCostCRC = true;
					OnOrderInfo.OrderCostCRC = PacketUtils.ExtractInt32(subPacketData);
					break;
				case SUB_PACKET_DISCOUNT_TYPE:
					OnOrderInfo.DiscountType = (TaxiExchangeTypes.Pricing.TypeDelta)PacketUtils.ExtractByte(subPacketData);
					OnOrderInfo.ExistsDiscountInfo = true;
					break;
				case SUB_PACKET_DISCOUNT_VALUE:
					OnOrderInfo.DiscountValue = PacketUtils.ExtractDouble(subPacketData);
					OnOrderInfo.ExistsDiscountInfo = true;
					break;
				case SUB_PACKET_DISCOUNT_DESCRIPTION:
					OnOrderInfo.DiscountDescription = PacketUtils.ExtractString(subPacketData);
					OnOrderInfo.ExistsDiscountInfo = true;
					break;
				default:
					// Types without a case are first checked as taxometer sub-packets, and
					// TaxometerOptions is created on the first match. Anything else goes to the
					// base parser.
					if (PacketContent.IsTaxometerSubPacket(subPacketData))
					{
						if (OnOrderInfo.TaxometerOptions == null)
						{
							OnOrderInfo.TaxometerOptions = new TaxiExchangeTypes.Pricing.Tariffs.TaxometerOptions();
						}
						TaxometerOptionsHolder.UpdateTaxometerOptionsHolder(OnOrderInfo.TaxometerOptions, subPacketData);						
					}
					else
					{
						base.DoParseSubPacket(subPacketData);
					}
					break;
			}
		}

		/// <summary>
		/// Prints the fields set by SetZCPParams twice: once in the bracketed list and again in the
		/// ExInfo part.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} Data={1} ({2},{3},{4},{5}){6}", base.ToString(), this.OnOrderInfo, this.existsVirtualData, this.isZCPEnabled, this.zcpDirectNumber, this.zcpMode,
				string.Format(", ExInfo: Virtual ({0}/{1}, vMode: {2}, vNum: {3}), ", this.existsVirtualData, this.isZCPEnabled, this.zcpMode, this.zcpDirectNumber));
		}
	}
}

/*
 * Serializes and parses a packet that carries an order's pricing state: description, arrival time,
 * wait and idle time rules, cost or taxometer options, fixed margins, discount, win-trip campaign
 * data, confirmation code, ZCP settings and state captions. When sending, the Bytes getter takes
 * the base packet's sub-packets and appends one tagged sub-packet per field of OnOrderInfo,
 * skipping many fields that are null, empty, zero or false. When receiving, DoParseSubPacket is
 * handed one sub-packet at a time, switches on its leading type word and writes the value back
 * into OnOrderInfo, creating that object if needed. Optional groups are guarded by flags such as
 * HasWinTripInfo and ExistsDiscountInfo, and the reader sets a flag whenever any member of its
 * group arrives, so the group survives a round trip. Margin extra info refers to margins by
 * position, so it only takes effect after the margins sub-packet has been parsed.
 */
namespace VelsaLix.Java.Packets
{
    using System;
    using Communications.Sockets.Packets;
    using System.Collections.Generic;
    using TaxiExchangeTypes.CampaignForClients;
    using TaxiExchangeTypes.Pricing;
    using TaxiExchangeTypes.Pricing.Tariffs;
    using TaxiExchangeTypes.Terminals;

    public class PacketOrderPricingChanged : TaxiPacket
    {
        #region Consts

        /// <summary>
        /// Sub-packet type tags, read as the word at offset 0 of each sub-packet; the writer in
        /// Bytes and the switch in DoParseSubPacket must use the same values.
        /// </summary>
        const short SUB_PACKET_DESCRIPTION = 3;
        const short SUB_PACKET_ARRIVE = 4;
        const short SUB_PACKET_WAIT_CALC_RULE = 5;
        const short SUB_PACKET_COST = 6;
        const short SUB_PACKET_MARGINS = 7;
        const short SUB_PACKET_DISCOUNT_RULE = 8;
        const short SUB_PACKET_ID_ORDER = 9;
        const short SUB_PACKET_INITIAL_STATE = 10;
        const short SUB_PACKET_IDLE_CALC_RULE = 11;
        const short SUB_PACKET_IDLE_INITIAL = 12;
        const short SUB_PACKET_WAIT_INITIAL = 13;
        const short SUB_PACKET_MINIMAL_COST = 14;
        const short SUB_PACKET_SPECIFIED_TIME = 15;
        const short SUB_PACKET_USE_FIX_COST = 16;
        const short SUB_PACKET_DRIVER_CAN_SET_COST = 17;
        const short SUB_PACKET_MINIMAL_COST_FROM_DRIVER = 18;
        const short SUB_PACKET_WIN_TRIP = 19;
        const short SUB_PACKET_WIN_TRIP_DESCRIPTION = 20;
        const short SUB_PACKET_WIN_TRIP_TYPE = 21;
        const short SUB_PACKET_WIN_TRIP_APPLY_VALUE = 22;
        const short SUB_PACKET_WIN_TRIP_APPLY_MODE = 23;
        const short SUB_PACKET_WIN_TRIP_LEFT = 24;
        const short SUB_PACKET_CONFIRM_CODE = 25;
        const short SUB_PACKET_ZCP_ENABLED = 26;
        const short SUB_PACKET_ZCP_MODE = 27;
        const short SUB_PACKET_ZCP_NUMBER = 28;
        const short SUB_PACKET_ORDER_COST_CRC = 29;
        const short SUB_PACKET_DISCOUNT_TYPE = 31;
        const short SUB_PACKET_DISCOUNT_VALUE = 32;
        const short SUB_PACKET_DISCOUNT_DESCRIPTION = 33;
        const short SUB_PACKET_MARGINS_EXTRA_INFO = 34;

        /// <summary>
        /// Caption tags sit in a separate high range; Bytes writes them only when the caption text
        /// is non-empty.
        /// </summary>
        const short SUB_PACKET__CAPTION_FOR_STATE__HAS_LEFT = 224;
        const short SUB_PACKET__CAPTION_FOR_STATE__PRE_WAITING = 225;
        const short SUB_PACKET__CAPTION_FOR_STATE__WAITING = 226;

        #endregion Consts

        /// <summary>
        /// Set only by SetZCPParams; it is the sole switch for the three ZCP sub-packets in Bytes,
        /// and parsing never changes it.
        /// </summary>
        private bool existsVirtualData;
        /// <summary>
        /// Kept from SetZCPParams and only reported by ToString.
        /// </summary>
        private bool isZCPEnabled;

        #region Constructors.

        /// <summary>
        /// Receiving constructor: OnOrderInfo and ConfirmCode stay unset here, so DoParseSubPacket
        /// creates OnOrderInfo on the first sub-packet it handles.
        /// </summary>
        public PacketOrderPricingChanged(byte[] bytes) : base(bytes) 
        { 
            javaPacketType = JavaPacketType.sOrderPricingChanged;
        }

        /// <summary>
        /// Sending constructor: onOrderInfo must not be null because Bytes reads its members
        /// without checks; confirmCode may be null or empty, in which case no confirm-code
        /// sub-packet is written.
        /// </summary>
        public PacketOrderPricingChanged(TaxiExchangeTypes.Terminals.OnOrderStateInfo onOrderInfo, string confirmCode)
        {
            GlobalTypes.TestParams.ArgNotNull(new object[] { onOrderInfo });

            OnOrderInfo = onOrderInfo;
            this.ConfirmCode = confirmCode;
            javaPacketType = JavaPacketType.sOrderPricingChanged;
        }

        /// <summary>
        /// Stored by SetZCPParams and shown by ToString; Bytes writes OnOrderInfo.ZCPDirectNumber
        /// instead.
        /// </summary>
        private string zcpDirectNumber { get; set; }

        private int zcpMode { get; set; }

        /// <summary>
        /// Decides whether ZCP sub-packets are sent, so call it before Bytes is read. The mode and
        /// number written come from OnOrderInfo's own ZCP properties, not from these arguments,
        /// which are kept only for ToString.
        /// </summary>
        public void SetZCPParams(bool isZCPEnabled, int zcpMode, string directNumber)
        {
            this.existsVirtualData = isZCPEnabled;
            this.isZCPEnabled = isZCPEnabled;

            this.zcpDirectNumber = directNumber;
            this.zcpMode = zcpMode;
        }

        public GlobalTypes.GeoPoint PointFrom { get; set; }

        public GlobalTypes.GeoPoint PointTo { get; set; }

        public TaxiExchangeTypes.Terminals.OnOrderStateInfo OnOrderInfo { get; set; }

        public string ConfirmCode { get; set; }

        #endregion Constructors.

        /// <summary>
        /// Builds the outgoing payload on top of the base sub-packets. Initial state, order id,
        /// description, arrival time, idle and wait minutes, minimal cost and the two flag bytes
        /// are always written; every other group depends on a null check, a count, a flag or a
        /// non-empty value.
        /// </summary>
        protected override List<byte[]> Bytes
        {
            get
            {
                var bytes = base.Bytes;

                // The sub-state enum is narrowed to one byte, and the reader casts that byte back,
                // so its values must fit in 0–255.
                bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_INITIAL_STATE, (byte)OnOrderInfo.OnOrderInitialState));
                bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_ID_ORDER, OnOrderInfo.order_ident));

                bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_DESCRIPTION, OnOrderInfo.Description));
                bytes.Add(PacketUtils.CreateSubPacketDateTime(SUB_PACKET_ARRIVE, OnOrderInfo.ArriveTime));

                // Time rules are written only when set, so a receiver leaves WaitAlgorithm and
                // IdleAlgorithm untouched when they are absent.
                if (OnOrderInfo.WaitAlgorithm != null)
                    bytes.Add(CreateTimeCalcRuleSubPacket(SUB_PACKET_WAIT_CALC_RULE, OnOrderInfo.WaitAlgorithm));

                if (OnOrderInfo.IdleAlgorithm != null)
                    bytes.Add(CreateTimeCalcRuleSubPacket(SUB_PACKET_IDLE_CALC_RULE, OnOrderInfo.IdleAlgorithm));

                bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_IDLE_INITIAL, OnOrderInfo.IdleInitialMinutes));
                bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_WAIT_INITIAL, OnOrderInfo.WaitInitialMinutes));
                bytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_MINIMAL_COST, OnOrderInfo.MinimalCost));

                // Either a plain COST sub-packet or the taxometer sub-packets goes out, not both;
                // the holder appends its sub-packets straight into this list.
                if (OnOrderInfo.TaxometerOptions == null)
                {
                    bytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_COST, OnOrderInfo.Cost));
                }
                else
                {
                    var taxometerHolder = new TaxometerOptionsHolder(OnOrderInfo.TaxometerOptions);
                    taxometerHolder.GetTaxometerSubPackets(bytes);
                }

                // Flags travel as byte 1 or 0, and the reader decodes them with ExtractBoolean.
                bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_SPECIFIED_TIME, OnOrderInfo.SpecifiedTimeOrder ? (byte)1 : (byte)0));
                bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_USE_FIX_COST, OnOrderInfo.UseFixCost ? (byte)1 : (byte)0));

                // A null or empty margin list produces nothing. CreateMarginsSubPacket may return
                // two sub-packets concatenated into a single list element.
                if (OnOrderInfo.FixMargins != null && OnOrderInfo.FixMargins.Count > 0)
                {
                    bytes.Add(CreateMarginsSubPacket());
                }
                if (OnOrderInfo.DiscountInfo != null)
                {
                    bytes.Add(CreateDiscountInfoSubPacket());
                }

                // Both driver-cost values are sent only when the flag is true; otherwise a
                // receiver keeps whatever OnOrderInfo already held for them.
                if (OnOrderInfo.CanDriverSetCost)
                {
                    bytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_DRIVER_CAN_SET_COST, OnOrderInfo.CanDriverSetCost));
                    bytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_MINIMAL_COST_FROM_DRIVER, OnOrderInfo.MinimalCostFromDriver));
                }

                // IsWinTrip is sent on its own and does not depend on HasWinTripInfo.
                if (OnOrderInfo.IsWinTrip)
                {
                    bytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_WIN_TRIP, OnOrderInfo.IsWinTrip));
                }

                // Inside the group, the action type is always written, so a receiver sees at least
                // one member and sets HasWinTripInfo. The apply mode is skipped when false, the
                // description when empty, the value when IsZero holds and the remaining-orders
                // count when 0.
                if (OnOrderInfo.HasWinTripInfo)
                {
                    if (OnOrderInfo.WinTripApplyOnSuccessOrder)
                        bytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_WIN_TRIP_APPLY_MODE, OnOrderInfo.WinTripApplyOnSuccessOrder));
                    if (!string.IsNullOrEmpty(OnOrderInfo.WinTripDescription))
                        bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_WIN_TRIP_DESCRIPTION, OnOrderInfo.WinTripDescription));
                    bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_WIN_TRIP_TYPE, (byte)OnOrderInfo.WinTripActionType));
                    if (!GlobalTypes.MathUtils.IsZero(OnOrderInfo.WinTripActionValue))
                        bytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_WIN_TRIP_APPLY_VALUE, OnOrderInfo.WinTripActionValue));
                    if (OnOrderInfo.WinTripLeftOrders != 0)
                        bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_WIN_TRIP_LEFT, OnOrderInfo.WinTripLeftOrders));
                }

                // An empty confirm code is treated like a missing one.
                if (!string.IsNullOrEmpty(ConfirmCode))
                {
                    bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_CONFIRM_CODE, ConfirmCode));
                }

                // Gated by the flag from SetZCPParams, not by OnOrderInfo.IsZCPEnabled, so a
                // disabled value is still sent as false when the gate is on.
                if (existsVirtualData)
                {
                    bytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_ZCP_ENABLED, OnOrderInfo.IsZCPEnabled));
                    // Unlike the (byte) casts used elsewhere, Convert.ToByte throws an
                    // OverflowException for a number outside 0–255 instead of truncating it.
                    if (OnOrderInfo.ZCPMode != 0)
                        bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_ZCP_MODE, Convert.ToByte(OnOrderInfo.ZCPMode)));
                    if (!string.IsNullOrEmpty(OnOrderInfo.ZCPDirectNumber))
                        bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_ZCP_NUMBER, OnOrderInfo.ZCPDirectNumber));
                }

                // The CRC is sent only when flagged, and the reader sets ExistsOrderCostCRC again
                // when it sees the value.
                if (OnOrderInfo.ExistsOrderCostCRC)
                {
                    bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_ORDER_COST_CRC, OnOrderInfo.OrderCostCRC));
                }

                // The discount type is always sent inside this group; the value is skipped when
                // IsZero holds and the description when empty.
                if (OnOrderInfo.ExistsDiscountInfo)
                {
                    bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_DISCOUNT_TYPE, (byte)OnOrderInfo.DiscountType));

                    if (!GlobalTypes.MathUtils.IsZero(OnOrderInfo.DiscountValue))
                        bytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_DISCOUNT_VALUE, OnOrderInfo.DiscountValue));
                    if (!string.IsNullOrEmpty(OnOrderInfo.DiscountDescription))
                        bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_DISCOUNT_DESCRIPTION, OnOrderInfo.DiscountDescription));
                }

                if (!string.IsNullOrEmpty(OnOrderInfo.CaptionForState_HasLeft))
                    bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET__CAPTION_FOR_STATE__HAS_LEFT, OnOrderInfo.CaptionForState_HasLeft));
                if (!string.IsNullOrEmpty(OnOrderInfo.CaptionForState_PreWaiting))
                    bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET__CAPTION_FOR_STATE__PRE_WAITING, OnOrderInfo.CaptionForState_PreWaiting));
                if (!string.IsNullOrEmpty(OnOrderInfo.CaptionForState_Waiting))
                    bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET__CAPTION_FOR_STATE__WAITING, OnOrderInfo.CaptionForState_Waiting));

                return bytes;
            }
        }
        /// <summary>
        /// Returns an empty array for a null rule, although Bytes already skips null rules. The tag
        /// is passed through so one encoder serves both the wait and the idle rule.
        /// </summary>
        byte[] CreateTimeCalcRuleSubPacket(short subPacketType, PricingAlgorithmTimeParamsHolder algorithm)
        {
            if (algorithm == null)
                return new byte[0];
            return VelsaLix.Terminals.PricingAlgorithmTimeParamsHolderUtils.GetBytes(algorithm, subPacketType);
        }

        /// <summary>
        /// Affects only writing: when true, CreateMarginsSubPacket adds the extra-info sub-packet.
        /// Parsing applies extra info whenever it arrives, whatever this is set to.
        /// </summary>
        public bool UseExtraMarginsInfo { get; set; }

        /// <summary>
        /// Each margin is encoded as an 8-byte double cost, a 2-byte name length and the name
        /// bytes. For example, a margin costing 50 whose name encodes to 6 bytes takes 8 + 2 + 6 =
        /// 16 bytes.
        /// </summary>
        byte[] CreateMarginsSubPacket()
        {
            if (OnOrderInfo.FixMargins != null && OnOrderInfo.FixMargins.Count > 0)
            {
                var bytesFixMargins = new List<byte[]>();
                var bytesExtra= new List<byte[]>();
                
                // Position of the margin in FixMargins; the receiver uses it as a list index. It
                // is a short, so it only counts correctly up to 32767 margins.
                short idx = 0;
                foreach (var info in OnOrderInfo.FixMargins)
                {
                    bytesFixMargins.Add(PacketUtils.GetDouble(info.Cost));
                    var nameBytes = PacketUtils.GetString(info.Name);
                    bytesFixMargins.Add(PacketUtils.GetWord((short)nameBytes.Length));
                    bytesFixMargins.Add(nameBytes);

                    // Every margin gets a 3-byte extra entry (index word plus flag byte 1 or 0),
                    // not only those with the flag set.
                    if (UseExtraMarginsInfo)
                    {
                        bytesExtra.Add(PacketUtils.GetWord(idx++));
                        bytesExtra.Add(PacketUtils.GetByte(info.DisableSumInDiscount ? (byte)1 : (byte)0));
                    }
                }

                if (UseExtraMarginsInfo)
                {
                    // Margins come before their extra info in the concatenated result, which the
                    // reader needs because it drops extra info when no margins have been parsed
                    // yet.
                    return PacketUtils.concatBytes(
                        PacketUtils.CreateSubPacket(SUB_PACKET_MARGINS, bytesFixMargins),
                        PacketUtils.CreateSubPacket(SUB_PACKET_MARGINS_EXTRA_INFO, bytesExtra)
                        );
                }
                return PacketUtils.CreateSubPacket(SUB_PACKET_MARGINS, bytesFixMargins);
            }
            return new byte[0];
        }

        /// <summary>
        /// Layout: one TypeDelta byte, an 8-byte double, a 2-byte name length, then the name, so at
        /// least 11 bytes before the name. The reader checks for exactly this minimum.
        /// </summary>
        byte[] CreateDiscountInfoSubPacket()
        {
            if (OnOrderInfo.DiscountInfo == null)
                return new byte[0];

            byte[] nameBytes = PacketUtils.GetString(OnOrderInfo.DiscountInfo.Name);
            var subPacketType = SUB_PACKET_DISCOUNT_RULE;

            var data = new List<byte[]>();
            data.Add(PacketUtils.GetByte((byte)OnOrderInfo.DiscountInfo.TypeDelta));
            data.Add(PacketUtils.GetDouble(OnOrderInfo.DiscountInfo.DeltaValue));
            data.Add(PacketUtils.GetWord((short)nameBytes.Length));
            data.Add(nameBytes);

            return PacketUtils.CreateSubPacket(subPacketType, data);
        }
        /// <summary>
        /// Handles one incoming sub-packet. Unknown tags go to the taxometer handler or to the base
        /// class, so this switch only has to cover this packet's own fields.
        /// </summary>
        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            if (OnOrderInfo == null)
                OnOrderInfo = new OnOrderStateInfo();
            // The type tag is the word at offset 0. The decoders below read the payload that
            // follows it.
            switch (PacketUtils.getWord(subPacketData, 0))
            {
                case SUB_PACKET_DESCRIPTION:
                    OnOrderInfo.Description = PacketUtils.ExtractString(subPacketData);
                    break;
                case SUB_PACKET_ARRIVE:
                    OnOrderInfo.ArriveTime = PacketUtils.ExtractDateTime(subPacketData);
                    break;
                case SUB_PACKET_WAIT_CALC_RULE:
                    OnOrderInfo.WaitAlgorithm = VelsaLix.Terminals.PricingAlgorithmTimeParamsHolderUtils.GetTimeParamsHolder(subPacketData);
                    break;
                case SUB_PACKET_COST:
                    OnOrderInfo.Cost = PacketUtils.ExtractDouble(subPacketData);
                    break;
                case SUB_PACKET_ID_ORDER:
                    OnOrderInfo.order_ident = PacketUtils.ExtractString(subPacketData);
                    break;
                case SUB_PACKET_INITIAL_STATE:
                    OnOrderInfo.OnOrderInitialState = (OnOrderSubState)PacketUtils.ExtractByte(subPacketData);
                    break;
                case SUB_PACKET_IDLE_CALC_RULE:
                    OnOrderInfo.IdleAlgorithm = VelsaLix.Terminals.PricingAlgorithmTimeParamsHolderUtils.GetTimeParamsHolder(subPacketData);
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
                        OnOrderInfo.FixMargins = new List<MarginInfo>();
                    // The margin payload starts at offset 4. Each loop pass needs at least 10
                    // bytes (cost plus length) before reading. With a 20-byte sub-packet holding
                    // the 16-byte example entry, the pass reads the cost at 4, the length at 12
                    // and the name at 14 to 20; the next check, 30 <= 20, ends the loop.
                    int offset = 4;
                    while (offset + 10 <= subPacketData.Length)
                    {
                       var cost = PacketUtils.getDouble(subPacketData, offset);
                        offset += 8;
                        var len = PacketUtils.getWord(subPacketData, offset);
                        offset += 2;
                        // A negative or overrunning name length stops parsing; margins already
                        // added are kept.
                        if (len < 0 || offset + len > subPacketData.Length)
                            break;
                        var name = PacketUtils.getString(subPacketData, offset, len);
                        offset += len;

                        // Margins are appended to any existing list, so repeated margin
                        // sub-packets accumulate. DisableSumInDiscount starts false and can only
                        // be set afterwards by the extra-info sub-packet.
                        OnOrderInfo.FixMargins.Add(new MarginInfo(name, cost, false));
                    }
                    
                    break;

                case SUB_PACKET_MARGINS_EXTRA_INFO:
                    {
                        // Extra info is meaningless without margins to index, so it is ignored
                        // when it arrives before the margins sub-packet.
                        if (OnOrderInfo.FixMargins == null || OnOrderInfo.FixMargins.Count == 0)
                            break;

                        int offsetMarginExtra = 4;
                        // Each entry is 3 bytes: a 2-byte margin index and a 1-byte flag. Only
                        // flag value 1 has an effect, it can only set DisableSumInDiscount to
                        // true, and indexes outside the list are skipped.
                        while (offsetMarginExtra + 3 <= subPacketData.Length)
                        {
                            var idxMargin = PacketUtils.getWord(subPacketData, offsetMarginExtra);
                            offsetMarginExtra += 2;
                            bool noIncludeMarginInDiscount = PacketUtils.getByte(subPacketData, offsetMarginExtra) == (byte)1;
                            offsetMarginExtra++;

                            if (noIncludeMarginInDiscount && idxMargin >= 0 && idxMargin < OnOrderInfo.FixMargins.Count)
                            {
                                OnOrderInfo.FixMargins[idxMargin].DisableSumInDiscount = true;
                            }
                        }

                    }
                    break;

                case SUB_PACKET_DISCOUNT_RULE:
                    {
                        var offsetDiscount = 4;
                        // Needs the 11 fixed bytes after the 4-byte header, so 15 bytes in total;
                        // a shorter sub-packet leaves DiscountInfo unchanged.
                        if (subPacketData.Length < offsetDiscount + 11)
                            break;
                        TypeDelta discountType = (TypeDelta)PacketUtils.getByte(subPacketData, offsetDiscount);
                        offsetDiscount++;
                        double DiscountValue= PacketUtils.getDouble(subPacketData, offsetDiscount);
                        offsetDiscount += 8;
                        var lenDiscount = PacketUtils.getWord(subPacketData, offsetDiscount);
                        offsetDiscount += 2;
                        if (lenDiscount < 0 || offsetDiscount + lenDiscount > subPacketData.Length)
                            break;
                        var discountName = PacketUtils.getString(subPacketData, offsetDiscount, lenDiscount);
                        offsetDiscount += lenDiscount;

                        // DiscountInfo is replaced as a whole only once the name has passed the
                        // length check.
                        OnOrderInfo.DiscountInfo = new DiscountInfo(discountName, discountType, DiscountValue);

                        break;
                    }
                // Each win-trip group member sets HasWinTripInfo, which matches how Bytes uses
                // that flag to gate the group.
                case SUB_PACKET_WIN_TRIP_APPLY_MODE:
                    OnOrderInfo.WinTripApplyOnSuccessOrder = PacketUtils.ExtractBoolean(subPacketData);
                    OnOrderInfo.HasWinTripInfo = true;
                    break;
                case SUB_PACKET_WIN_TRIP_DESCRIPTION:
                    OnOrderInfo.WinTripDescription = PacketUtils.ExtractString(subPacketData);
                    OnOrderInfo.HasWinTripInfo = true;
                    break;
                case SUB_PACKET_WIN_TRIP_TYPE:
                    OnOrderInfo.WinTripActionType = (CampaignForClientsActionType)PacketUtils.ExtractByte(subPacketData);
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
                // IsWinTrip stands alone and does not set HasWinTripInfo.
                case SUB_PACKET_WIN_TRIP:
                    OnOrderInfo.IsWinTrip = PacketUtils.ExtractBoolean(subPacketData);
                    break;
                case SUB_PACKET_CONFIRM_CODE:
                    ConfirmCode = PacketUtils.ExtractString(subPacketData);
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

                // Arrival of the CRC sets its presence flag, so Bytes will send it again.
                case SUB_PACKET_ORDER_COST_CRC:
                    OnOrderInfo.OrderCostCRC = PacketUtils.ExtractInt32(subPacketData);
                    OnOrderInfo.ExistsOrderCostCRC = true;
                    break;

                // Any discount member arriving marks the group present. The type defaults in
                // OnOrderInfo apply if only the value or the description came.
                case SUB_PACKET_DISCOUNT_TYPE:
                    OnOrderInfo.DiscountType =(TypeDelta) PacketUtils.ExtractByte(subPacketData);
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

                // Taxometer sub-packets are merged into TaxometerOptions, which is created on
                // first use, and the method returns so the base class never sees them. Everything
                // else falls to the base parser.
                default:
                    if (PacketContent.IsTaxometerSubPacket(subPacketData))
                    {
                        if (OnOrderInfo.TaxometerOptions == null)
                            OnOrderInfo.TaxometerOptions = new TaxiExchangeTypes.Pricing.Tariffs.TaxometerOptions();
                        TaxometerOptionsHolder.UpdateTaxometerOptionsHolder(OnOrderInfo.TaxometerOptions, subPacketData);
                        return;
                    }
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }

        /// <summary>
        /// Lists the base text, the order state, then the ZCP gate, the stored ZCP enabled flag,
        /// number and mode, and UseExtraMarginsInfo, in that order.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} Data={1} ({2},{3},{4},{5},{6})",
                base.ToString(),
                OnOrderInfo,
                this.existsVirtualData,
                this.isZCPEnabled,
                this.zcpDirectNumber, 
                this.zcpMode,
                this.UseExtraMarginsInfo);
        }
    }
}

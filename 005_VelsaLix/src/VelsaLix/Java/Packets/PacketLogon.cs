/*
 * Reads and writes the terminal logon packet, which adds terminal time, version, type, GPS flags,
 * resource hashes and order journal parts to what PacketLogonBase carries. Each sub-packet starts
 * with a 2-byte type word and a 2-byte length word, and its payload begins at offset 4.
 * DoParseSubPacket picks a sub-packet by its type word and stores the values in properties; the
 * journal cases fill the orderJournalParts dictionary and the packet-wide ManualAddedMarginInfo
 * list. Going out, Bytes appends its own sub-packets after the base list, and FillJournalInfo
 * writes one extended journal sub-packet per dictionary entry. Parsing accepts both the legacy
 * journal form (4) and the extended form (14), but writing only produces the extended form, and
 * the sound and image hashes are only read, never written.
 */
using System;
using System.Collections.Generic;
using TaxiGlobalTypes.DriverTerminals;
using VelsaLix.Terminals;

namespace VelsaLix.Java.Packets
{
    public class PacketLogon : PacketLogonBase
    {
        /// <summary>
        /// Sub-packet type codes, matched against the word at offset 0 of each sub-packet.
        /// </summary>
        const short SUB_PACKET_TERMINAL_TIME = 3;
        const short SUB_PACKET_ORDER_JOURNAL_INFO = 4;
        const short SUB_PACKET_TEMINAL_VER = 5;
        const short SUB_PACKET_TEMINAL_TYPE = 6;
        const short SUB_PACKET_TEMINAL_GPS_STATE_IS_ON = 7;
        const short SUB_PACKET_TEMINAL_GPS_STATE_IS_ACTIVE = 8;
        const short SUB_PACKET_TEMINAL_LAST_TXT_RESOURCES_HASH = 9;
        const short SUB_PACKET_TEMINAL_DEFAULT_SOUND_HASH = 10;
        const short SUB_PACKET_TEMINAL_IMAGE_SCREEN_HASH = 11;
        const short SUB_PACKET_TEMINAL_IMAGE_MENU_HASH = 12;
        const short SUB_PACKET_TEMINAL_IMAGE_CHECK_HASH = 13;

        /// <summary>
        /// Extended journal form: the order id is a length-prefixed string rather than a 4-byte
        /// number, and the two fields after the flags may be absent. FillJournalInfo emits only
        /// this form.
        /// </summary>
        const short SUB_PACKET_ORDER_JOURNAL_INFO_EX = 14;


        /// <summary>
        /// Keyed by journal part, so the packet holds at most one entry per part. The sending
        /// constructor replaces this instance with the caller's own dictionary object, so both
        /// sides see any later changes.
        /// </summary>
        Dictionary<OrderJournalPart, OrderJournalPartInfoBase> orderJournalParts = new Dictionary<OrderJournalPart, OrderJournalPartInfoBase>();

        /// <summary>
        /// Parsing constructor: the base constructor consumes the bytes, and the packet type is set
        /// only after it returns.
        /// </summary>
        public PacketLogon(byte[] bytes)
            : base(bytes)
        {
            javaPacketType = JavaPacketType.cLogon;
        }

        /// <summary>
        /// Sending constructor. TerminalType is fixed to WinMobile, and LastTxtResourcesHash stays
        /// 0, so Bytes writes 0 for it. If orderJournalParts is null, FillJournalInfo writes no
        /// journal sub-packets.
        /// </summary>
        public PacketLogon(string login, string password, int sessionId, String ver, DateTime terminalTime, Dictionary<OrderJournalPart, OrderJournalPartInfoBase> orderJournalParts,bool isGpsOn,bool isGpsActive)
        {
            this.javaPacketType = JavaPacketType.cLogon;
            this.Password = password;
            this.Login = login;
            this.IdSession = sessionId;
            this.TerminalDateTime = terminalTime;
            this.TerminalVersion = ver;
            this.orderJournalParts = orderJournalParts;
            this.TerminalType = TerminalType.WinMobile;
            this.GpsState_IsOn = isGpsOn;
            this.GpsState_IsActive = isGpsActive;
        }

        /// <summary>
        /// Written by Bytes as sub-packet 9 and read back from the same code.
        /// </summary>
        public int LastTxtResourcesHash { get; set; }

        /// <summary>
        /// Filled only by sub-packet 10, which holds a resource id word and a one-byte hash. Bytes
        /// never writes this pair.
        /// </summary>
        public TerminalResourceItemIds SupportedDefaultSignal { get; set; }
        public Byte DefaultSignalHash { get; set; }

        /// <summary>
        /// The three image hashes come only from sub-packets 11 to 13, and Bytes does not send
        /// them.
        /// </summary>
        public Byte ImageScreenHash { get; set; }
        public Byte ImageMenuHash { get; set; }
        public Byte ImageCheckHash { get; set; }

        /// <summary>
        /// Handles one sub-packet per call. Any type code not listed here falls through to
        /// PacketLogonBase, so codes claimed here shadow any base handling of the same number.
        /// </summary>
        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            // The type word sits at offset 0; the length word is at offset 2, and payload reads
            // start at 4.
            int packetType = Communications.Sockets.Packets.PacketUtils.getWord(subPacketData, 0);
            int offset;

            switch (packetType)
            {
                case SUB_PACKET_TERMINAL_TIME:
                    long dTerminalTime = Communications.Sockets.Packets.PacketUtils.getQWord(subPacketData, 4);
                    // The 8-byte value is milliseconds since 1970-01-01. For example, 86,400,000
                    // gives 1970-01-02 00:00. The result has unspecified Kind, and no time-zone
                    // conversion is applied.
                    TerminalDateTime = new DateTime(1970, 1, 1) + TimeSpan.FromMilliseconds(dTerminalTime);
                    break;

                case SUB_PACKET_TEMINAL_TYPE:
                    // The raw byte is cast with no range check, so an unknown value is kept as a
                    // bare number in the enum.
                    TerminalType = (TerminalType)Communications.Sockets.Packets.PacketUtils.getByte(subPacketData, 4);
                    break;

                case SUB_PACKET_TEMINAL_GPS_STATE_IS_ON:
                    GpsState_IsOn = Communications.Sockets.Packets.PacketUtils.ExtractBoolean(subPacketData);
                    break;

                case SUB_PACKET_TEMINAL_GPS_STATE_IS_ACTIVE:
                    GpsState_IsActive = Communications.Sockets.Packets.PacketUtils.ExtractBoolean(subPacketData);
                    break;

                case SUB_PACKET_ORDER_JOURNAL_INFO:
                    // Legacy journal layout: a part byte at 4, a 4-byte numeric order id at 5,
                    // then either the completed-order block or a timestamp, both starting at
                    // offset 9.
                    offset = 4;
                    OrderJournalPart orderJournalPart = (OrderJournalPart)Communications.Sockets.Packets.PacketUtils.getByte(subPacketData, offset); offset++;
                    // The numeric id is turned into a string of the form "o:N"; for example, 1234
                    // becomes "o:1234".
                    int dwIdOrder = Communications.Sockets.Packets.PacketUtils.getDWord(subPacketData, offset); offset += 4;
                    // The completed-order block has a fixed length of 87 bytes in this order: two
                    // doubles, two dwords, a flag byte, five doubles, a dword, two flag bytes and
                    // two doubles. It runs from offset 9 to 96.
                    if (orderJournalPart == OrderJournalPart.OrderComplited)
                    {
                        Double totalCostParam = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        Double waitCost = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        int waitMinutesFree = Communications.Sockets.Packets.PacketUtils.getDWord(subPacketData, offset); offset += 4;
                        int waitMinutes = Communications.Sockets.Packets.PacketUtils.getDWord(subPacketData, offset); offset += 4;

                        // A flag byte is true only when it equals 1; any other value reads as
                        // false.
                        Boolean isTax = (Communications.Sockets.Packets.PacketUtils.getByte(subPacketData, offset) == (byte)1); offset += 1;
                        Double taxCost = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        Double costFromServer = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        Double taxDistance = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        Double taxTime = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        Double taxIdle = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;

                        int paymentWaitTimeMinutes = Communications.Sockets.Packets.PacketUtils.getDWord(subPacketData, offset); offset += 4;

                        Boolean isCompliteInfoActivatedOnLoad = (Communications.Sockets.Packets.PacketUtils.getByte(subPacketData, offset) == (byte)1); offset += 1;
                        Boolean driverSetCostManual = (Communications.Sockets.Packets.PacketUtils.getByte(subPacketData, offset) == (byte)1); offset += 1;
                        Double driverManualCost = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        Double winTripDiscount = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        
                        // Each margin record is 16 bytes: dword margin id, dword count, double
                        // cost. They start at offset 96 and run to the end of the data, so a
                        // 128-byte sub-packet yields records at 96 and 112.
                        for (int i = offset; i < subPacketData.Length; i += 16)
                        {
                            // The list belongs to the packet, not to one part. It stays null when
                            // no margin records arrive, and the completed-part info is given this
                            // same list object.
                            if (ManualAddedMarginInfo == null)
                                ManualAddedMarginInfo = new List<ManualAddedMarginInfo>();
                            ManualAddedMarginInfo.Add(new ManualAddedMarginInfo(
                                Communications.Sockets.Packets.PacketUtils.getDWord(subPacketData, i),
                                Communications.Sockets.Packets.PacketUtils.getDWord(subPacketData, i+4),
                                Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, i+4+4)));
                        }

                        // Dictionary.Add throws ArgumentException if this part is already present,
                        // so two journal sub-packets for the same part, legacy or extended, fail
                        // the parse.
                        this.OrderJournalParts.Add(orderJournalPart,
                            new OrderJournalPartCompliteInfo(orderJournalPart, String.Format("o:{0}", dwIdOrder), ManualAddedMarginInfo, totalCostParam, waitCost, waitMinutesFree, waitMinutes, isTax, taxCost, taxTime, taxDistance, taxIdle, costFromServer, paymentWaitTimeMinutes, isCompliteInfoActivatedOnLoad, driverSetCostManual, driverManualCost, winTripDiscount));
                    }
                    else
                    {
                        // Any part other than a completed order carries only a timestamp, taken by
                        // getDateTime from the next 8 bytes.
                        DateTime jDt = Communications.Sockets.Packets.PacketUtils.getDateTime(subPacketData, offset); offset += 8;
                        this.OrderJournalParts.Add(orderJournalPart, new OrderJournalPartInfo(orderJournalPart, String.Format("o:{0}", dwIdOrder), jDt));
                    }
                    break;

                case SUB_PACKET_ORDER_JOURNAL_INFO_EX:
                    // Extended layout: a part byte at 4, then the order id as a 2-byte length
                    // followed by the string bytes.
                    offset = 4;
                    OrderJournalPart orderJournalPart1 = (OrderJournalPart)Communications.Sockets.Packets.PacketUtils.getByte(subPacketData, offset); offset++;
                    String stringIdOrder = Communications.Sockets.Packets.PacketUtils.ExtractStringLV(subPacketData, offset); 
                    // ExtractStringLV returns only the string, so the offset is moved on by
                    // reading the length word again. A length word of 4 puts the next field at
                    // offset 11.
                    offset += 2 + Communications.Sockets.Packets.PacketUtils.getWord(subPacketData, offset); ;
                    if (orderJournalPart1 == OrderJournalPart.OrderComplited)
                    {
                        Double totalCostParam = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        Double waitCost = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        int waitMinutesFree = Communications.Sockets.Packets.PacketUtils.getDWord(subPacketData, offset); offset += 4;
                        int waitMinutes = Communications.Sockets.Packets.PacketUtils.getDWord(subPacketData, offset); offset += 4;

                        Boolean isTax = (Communications.Sockets.Packets.PacketUtils.getByte(subPacketData, offset) == (byte)1); offset += 1;
                        Double taxCost = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        Double costFromServer = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        Double taxDistance = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        Double taxTime = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                        Double taxIdle = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;

                        int paymentWaitTimeMinutes = Communications.Sockets.Packets.PacketUtils.getDWord(subPacketData, offset); offset += 4;

                        Boolean isCompliteInfoActivatedOnLoad = (Communications.Sockets.Packets.PacketUtils.getByte(subPacketData, offset) == (byte)1); offset += 1;
                        Boolean driverSetCostManual = (Communications.Sockets.Packets.PacketUtils.getByte(subPacketData, offset) == (byte)1); offset += 1;
                        // Both default to 0 so a sub-packet that ends right after the two flag
                        // bytes still parses, with no margins.
                        Double driverManualCost = 0;
                        Double winTripDiscount = 0;

                        // The tail is read only when at least 13 bytes remain. With a 4-byte id
                        // the flags end at offset 82, so a 98-byte sub-packet reads both doubles
                        // and a 82-byte one skips them and all margin records.
                        if (offset + 12 < subPacketData.Length)
                        {
                            driverManualCost = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;
                            winTripDiscount = Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, offset); offset += 8;

                            // Margin records exist only inside this branch and use the same
                            // 16-byte layout as the legacy form.
                            for (int i = offset; i < subPacketData.Length; i += 16)
                            {
                                if (ManualAddedMarginInfo == null)
                                    ManualAddedMarginInfo = new List<ManualAddedMarginInfo>();
                                ManualAddedMarginInfo.Add(new ManualAddedMarginInfo(
                                    Communications.Sockets.Packets.PacketUtils.getDWord(subPacketData, i),
                                    Communications.Sockets.Packets.PacketUtils.getDWord(subPacketData, i + 4),
                                    Communications.Sockets.Packets.PacketUtils.getDouble(subPacketData, i + 4 + 4)));
                            }
                        }

                        // The same duplicate-key rule as in the legacy case applies here, and the
                        // order id is stored exactly as received.
                        this.OrderJournalParts.Add(orderJournalPart1,
                            new OrderJournalPartCompliteInfo(orderJournalPart1, stringIdOrder, ManualAddedMarginInfo, totalCostParam, waitCost, waitMinutesFree, waitMinutes, isTax, taxCost, taxTime, taxDistance, taxIdle, costFromServer, paymentWaitTimeMinutes, isCompliteInfoActivatedOnLoad, driverSetCostManual, driverManualCost, winTripDiscount));
                    }
                    else
                    {
                        DateTime jDt = Communications.Sockets.Packets.PacketUtils.getDateTime(subPacketData, offset); offset += 8;
                        // The non-completed case mirrors the legacy form, except that the string
                        // id is kept without an added prefix.
                        this.OrderJournalParts.Add(orderJournalPart1, new OrderJournalPartInfo(orderJournalPart1, stringIdOrder, jDt));
                    }
                    break;

                case SUB_PACKET_TEMINAL_VER:
                    // The length word at offset 2 serves as the string length, and the text itself
                    // starts at offset 4.
                    TerminalVersion = Communications.Sockets.Packets.PacketUtils.getString(subPacketData, 4, Communications.Sockets.Packets.PacketUtils.getWord(subPacketData, 2));
                    break;

                case SUB_PACKET_TEMINAL_LAST_TXT_RESOURCES_HASH:
                    this.LastTxtResourcesHash = Communications.Sockets.Packets.PacketUtils.ExtractInt32(subPacketData);
                    break;

                case SUB_PACKET_TEMINAL_DEFAULT_SOUND_HASH:
                    // The payload is a 2-byte resource id at offset 4 followed by a 1-byte hash at
                    // offset 6.
                    SupportedDefaultSignal = (TerminalResourceItemIds)Communications.Sockets.Packets.PacketUtils.getWord(subPacketData, 4);
                    DefaultSignalHash = Communications.Sockets.Packets.PacketUtils.getByte(subPacketData, 6);
                    break;
                case SUB_PACKET_TEMINAL_IMAGE_SCREEN_HASH:
                    ImageScreenHash = Communications.Sockets.Packets.PacketUtils.ExtractByte(subPacketData);

                    break;
                case SUB_PACKET_TEMINAL_IMAGE_MENU_HASH:
                    ImageMenuHash = Communications.Sockets.Packets.PacketUtils.ExtractByte(subPacketData);

                    break;
                case SUB_PACKET_TEMINAL_IMAGE_CHECK_HASH:
                    ImageCheckHash = Communications.Sockets.Packets.PacketUtils.ExtractByte(subPacketData);

                    break;
                default:
                    // Codes such as the login fields handled by PacketLogonBase arrive here.
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }

        /// <summary>
        /// Stays at DateTime's default value when neither the sending constructor nor sub-packet 3
        /// sets it, and Bytes sends that default as it is.
        /// </summary>
        public DateTime TerminalDateTime { get; set; }
        public TerminalType TerminalType { get; set; }
        
        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers can change what Bytes will
        /// send. It is null when the sending constructor received null.
        /// </summary>
        internal Dictionary<OrderJournalPart, OrderJournalPartInfoBase> OrderJournalParts {
            get
            {
                return orderJournalParts;
            }
        }
        /// <summary>
        /// Filled only while parsing. FillJournalInfo takes margins from each completed part's own
        /// info, not from this property.
        /// </summary>
        public List<ManualAddedMarginInfo> ManualAddedMarginInfo { get; set; }
        public String TerminalVersion { get; set; }

        public bool GpsState_IsOn { get; set; }
        public bool GpsState_IsActive { get; set; }

        /// <summary>
        /// Writes one extended journal sub-packet per dictionary entry: a type word, a length word,
        /// then the body laid out as the extended parser reads it. That is a part byte, a
        /// length-prefixed id, and either an 8-byte millisecond timestamp or the full completed
        /// block. The two optional doubles are always written, so the parser's 13-byte tail check
        /// passes.
        /// </summary>
        private void FillJournalInfo(List<byte[]> packet)
        {
            // A scratch buffer for one entry's body, emptied after each entry is copied into the
            // packet.
            List<byte[]> sbJournal = new List<byte[]>();
            
            if (OrderJournalParts != null && OrderJournalParts.Count > 0)
            {
                foreach (KeyValuePair<OrderJournalPart, OrderJournalPartInfoBase> oJP in OrderJournalParts)
                {
                    // The part byte comes from the value, while the branch below tests the key.
                    // Entries built by the parser use the same part for both.
                    sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetByte((byte) oJP.Value.OrderJournalPart));
                    sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetStringLV(oJP.Value.IdOrder));
                    // For non-completed parts the timestamp written is the part's own, in
                    // milliseconds since 1970.
                    if (oJP.Key != OrderJournalPart.OrderComplited)
                    {
                        // The value must be an OrderJournalPartInfo, or the cast throws
                        // InvalidCastException. A timestamp of 1970-01-01 00:00:01 is written as
                        // 1000.
                        sbJournal.Add(
                            Communications.Sockets.Packets.PacketUtils.GetQWord(
                                Convert.ToInt64((((OrderJournalPartInfo) oJP.Value).Timestamp - new DateTime(1970, 01, 01)).TotalMilliseconds)));
                    }
                    else
                    {
                        // Completed entries must hold OrderJournalPartCompliteInfo, or the cast
                        // throws.
                        OrderJournalPartCompliteInfo oJI = (OrderJournalPartCompliteInfo) oJP.Value;
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDouble(oJI.TotalCost));
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDouble(oJI.WaitCost));
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDWord(oJI.WaitMinutesFree));
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDWord(oJI.WaitMinutes));
                        // Flags go out as 1 or 0, which matches the parser's "equals 1" test.
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetByte(oJI.IsTaxometer ? (byte)1 : (byte)0));

                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDouble(oJI.TaxometerCost));
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDouble(oJI.CostFromServer));
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDouble(oJI.TaxometerDistance));
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDouble(oJI.TaxometerTime));
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDouble(oJI.TaxometerIdle));

                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDWord(oJI.PaymentWaitMinutes));
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetByte(oJI.IsCompliteInfoActivatedOnLoad ? (byte)1 : (byte)0));
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetByte(oJI.DriverSetCostManual ? (byte)1 : (byte)0));
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDouble(oJI.DriverManualCost));
                        sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDouble(oJI.WinTripDiscount));
                        if (oJI.ManualAddedMarginInfo != null && oJI.ManualAddedMarginInfo.Count > 0)
                        {
                            foreach (ManualAddedMarginInfo mai in oJI.ManualAddedMarginInfo)
                            {
                                sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDWord(mai.IdMargin));
                                // The count goes through Convert.ToInt32 to fit the 4-byte field
                                // of the 16-byte margin record.
                                sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDWord(Convert.ToInt32(mai.Count)));
                                sbJournal.Add(Communications.Sockets.Packets.PacketUtils.GetDouble(mai.Cost));
                            }
                        }
                    }

                    // The length covers only the body chunks and excludes the 4 header bytes.
                    // Chunks of 1, 6 and 8 bytes give a length of 15.
                    int packetLength = 0;
                    foreach (byte[] t in sbJournal)
                    {
                        
                        packetLength += t.Length;
                    }
                    packet.Add(Communications.Sockets.Packets.PacketUtils.GetWord(SUB_PACKET_ORDER_JOURNAL_INFO_EX));
                    // The length is cast to short, so one body must stay within 32767 bytes to fit
                    // the word.
                    packet.Add(Communications.Sockets.Packets.PacketUtils.GetWord((short)packetLength));
                    packet.AddRange(sbJournal);
                    sbJournal.Clear();
                }
            }
        }

        /// <summary>
        /// Appends, after the base sub-packets: terminal time, version, type, both GPS flags, the
        /// text-resource hash, then the journal sub-packets. The order follows the sequence of Add
        /// calls.
        /// </summary>
        protected override List<byte[]> Bytes {
            get {

                List<byte[]> res = base.Bytes;
                res.Add(Communications.Sockets.Packets.PacketUtils.CreateSubPacketDateTime(SUB_PACKET_TERMINAL_TIME, TerminalDateTime));
                res.Add(Communications.Sockets.Packets.PacketUtils.CreateSubPacketStr(SUB_PACKET_TEMINAL_VER, TerminalVersion));
                res.Add(Communications.Sockets.Packets.PacketUtils.CreateSubPacketByte(SUB_PACKET_TEMINAL_TYPE, (byte)TerminalType));
                res.Add(Communications.Sockets.Packets.PacketUtils.CreateSubPacketBoolean(SUB_PACKET_TEMINAL_GPS_STATE_IS_ON, GpsState_IsOn));
                res.Add(Communications.Sockets.Packets.PacketUtils.CreateSubPacketBoolean(SUB_PACKET_TEMINAL_GPS_STATE_IS_ACTIVE, GpsState_IsActive));

                res.Add(Communications.Sockets.Packets.PacketUtils.CreateSubPacketInt32(SUB_PACKET_TEMINAL_LAST_TXT_RESOURCES_HASH, (int)this.LastTxtResourcesHash));
                FillJournalInfo(res);

                return res;
            }
        }

        public override string ToString()
        {
            // Extends the base text with the terminal type and version, for logs.
            return String.Format("{0}, type: {1}, ver: {2}", base.ToString(), this.TerminalType, this.TerminalVersion);
        }
    }
}

/*
 * Reads and writes a packet that carries a list of order journal entries as a stream of typed
 * subpackets. When parsing, DoParseSubPacket takes one subpacket at a time: an id-part subpacket
 * starts a new entry, and each later subpacket fills in the most recent entry, creating its
 * completion record on first use. When building, Bytes emits the base subpackets and then each
 * entry, starting with its id-part so the reader opens the entry before its fields arrive.
 * Completed entries carry cost and taxometer fields instead of a timestamp.
 */
using System;
using System.Collections.Generic;

using Communications.Sockets.Packets;

using TaxiExchangeTypes.Terminals;

using VelsaLix.Terminals;

namespace VelsaLix.Java.Packets {
  class PacketOrderJournalPartSerial : TaxiPacket {
    /// <summary>
    /// Subpacket type codes shared by the parser and the builder. Any type not listed here, such as
    /// 13 to 15, is handed to the base parser.
    /// </summary>
    const short SUB_PACKET_ID_PART = 0;
    const short SUB_PACKET_TIMESTAMP = 1;
    const short SUB_PACKET_ID_ORDER = 2;
    const short SUB_PACKET_MANUAL_ADDED_MARGIN = 3;
    const short SUB_PACKET_TOTAL_COST = 4;
    const short SUB_PACKET_WAIT_COST = 5;
    const short SUB_PACKET_WAIT_FREE_MINUTES = 6;
    const short SUB_PACKET_WAIT_MINUTES = 7;
    const short SUB_PACKET_IS_TAXOMETER = 8;
    const short SUB_PACKET_TAXOMETER_COST = 9;
    const short SUB_PACKET_COST_FROM_SERVER = 16;
    const short SUB_PACKET_TAXOMETER_TIME = 17;
    const short SUB_PACKET_TAXOMETER_DISTANCE = 18;
    const short SUB_PACKET_TAXOMETER_IDLE = 19;
    const short SUB_PACKET_PAYMENT_WAIT_MINUTES = 20;
    const short SUB_PACKET_TIME_MINUTES = 21;
    const short SUB_PACKET_DRIVER_SET_COST_MANUAL = 10;
    const short SUB_PACKET_DRIVER_MANUAL_COST = 11;
    const short SUB_PACKET_WIN_TRIP_DISCOUNT = 12;

    /// <summary>
    /// The entry that non-id subpackets write into. It stays null until the first id-part subpacket
    /// arrives, so a field subpacket that comes earlier makes its assignment throw.
    /// </summary>
    OrderJournalPartInfoSerial currentJournalPart;

    /// <summary>
    /// Created here and only ever added to. JournalParts hands out this same list, so callers see,
    /// and can change, the parsed entries.
    /// </summary>
    List<OrderJournalPartInfoSerial> journalParts = new List<OrderJournalPartInfoSerial>();

    /// <summary>
    /// Empty packet for sending; entries are added through JournalParts.
    /// </summary>
    public PacketOrderJournalPartSerial() {
      javaPacketType = JavaPacketType.cOrderJournalPartSerial;
    }

    /// <summary>
    /// Builds the packet from received bytes. The packet type is assigned after the base
    /// constructor returns.
    /// </summary>
    public PacketOrderJournalPartSerial(byte[] bytes)
        : base(bytes) {
        javaPacketType = JavaPacketType.cOrderJournalPartSerial;
    }

    public List<OrderJournalPartInfoSerial> JournalParts {
      get {
        return journalParts;
      }
    }

    /// <summary>
    /// Gives the current entry an empty completion record if it has none. It expects
    /// currentJournalPart to be set already.
    /// </summary>
    void CheckCurrentJournalPartIsComplited() {
      if (currentJournalPart.Extra == null) {
        currentJournalPart.Extra = new OrderJournalComplitedInfo();
      }
    }

    protected override void DoParseSubPacket(byte[] subPacketData) {
      // Each subpacket starts with a 2-byte type at offset 0. The payload read below begins at
      // offset 4, after the 2-byte size word.
      short subPacketType = PacketUtils.getWord(subPacketData, 0);

      switch (subPacketType) {
        case SUB_PACKET_ID_PART:
          currentJournalPart = new OrderJournalPartInfoSerial();
          JournalParts.Add(currentJournalPart);
          // The entry is added to the list before its fields are read, so later subpackets update
          // it in place.
          currentJournalPart.Part = (OrderJournalPart)PacketUtils.getByte(subPacketData, 4);
          break;
        case SUB_PACKET_TIMESTAMP:
          currentJournalPart.Timestamp = PacketUtils.getDateTimeEx(subPacketData, 4);
          break;
        case SUB_PACKET_ID_ORDER:
          // An 8-byte subpacket is 4 header bytes plus a 4-byte payload, which is read as an
          // integer id and prefixed, so 1234 becomes "o:1234". If that payload starts with 'o' it
          // is read as text instead, so a short text id beginning with 'o' is not taken for a
          // number.
          if (subPacketData != null && subPacketData.Length == 8 && subPacketData[4] != Convert.ToByte('o'))
          {
            currentJournalPart.IdOrder = string.Format("o:{0}", PacketUtils.ExtractInt32(subPacketData));
          }
          else
          {
            currentJournalPart.IdOrder = PacketUtils.ExtractString(subPacketData);
          }

          break;
        // Margins can repeat, and each subpacket appends one. It is read as a 32-bit id at offset
        // 4, a 32-bit base value at offset 8 widened to double, and a double cost at offset 12,
        // the same 16-byte layout Bytes writes.
        case SUB_PACKET_MANUAL_ADDED_MARGIN:
          CheckCurrentJournalPartIsComplited();

          if (((OrderJournalComplitedInfo)currentJournalPart.Extra).ManualAddedMargins == null) {
            ((OrderJournalComplitedInfo)currentJournalPart.Extra).ManualAddedMargins = new List<MarginInfoForManualAddingBase>();
          }

          ((OrderJournalComplitedInfo)currentJournalPart.Extra).ManualAddedMargins.Add(new MarginInfoForManualAddingBase(PacketUtils.getDWord(subPacketData, 4), (double)PacketUtils.getDWord(subPacketData, 8), PacketUtils.getDouble(subPacketData, 12), false));

          break;
        case SUB_PACKET_TOTAL_COST:
          // Any completion field creates the completion record on demand, so these fields may
          // arrive in any order after the id-part.
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).TotalCost = PacketUtils.getDouble(subPacketData, 4);
          break;
        case SUB_PACKET_WAIT_COST:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).WaitCost = PacketUtils.getDouble(subPacketData, 4);
          break;
        case SUB_PACKET_WAIT_FREE_MINUTES:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).WaitFreeMinutes = PacketUtils.getDWord(subPacketData, 4);
          break;
        case SUB_PACKET_WAIT_MINUTES:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).WaitMinutes = PacketUtils.getDWord(subPacketData, 4);
          break;
        case SUB_PACKET_IS_TAXOMETER:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).IsTaxometer = PacketUtils.getByte(subPacketData, 4) == 1;
          break;
        case SUB_PACKET_TAXOMETER_COST:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).TaxometerCost = PacketUtils.getDouble(subPacketData, 4);
          break;
        case SUB_PACKET_COST_FROM_SERVER:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).CostFromServer = PacketUtils.getDouble(subPacketData, 4);
          break;
        case SUB_PACKET_TAXOMETER_DISTANCE:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).TaxometerDistance = PacketUtils.getDouble(subPacketData, 4);
          break;
        case SUB_PACKET_TAXOMETER_TIME:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).TaxometerTime = PacketUtils.getDouble(subPacketData, 4);
          break;
        case SUB_PACKET_TAXOMETER_IDLE:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).TaxometerIdle = PacketUtils.getDouble(subPacketData, 4);
          break;
        case SUB_PACKET_PAYMENT_WAIT_MINUTES:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).PaymentWaitMinutes = PacketUtils.getDWord(subPacketData, 4);
          break;
        case SUB_PACKET_TIME_MINUTES:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).TimeMinutes = PacketUtils.getDWord(subPacketData, 4);
          break;
        case SUB_PACKET_DRIVER_MANUAL_COST:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).DriverManualCost = PacketUtils.ExtractDouble(subPacketData);
          break;
        case SUB_PACKET_DRIVER_SET_COST_MANUAL:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).DriverSetCostManual = PacketUtils.ExtractBoolean(subPacketData);
          break;
        case SUB_PACKET_WIN_TRIP_DISCOUNT:
          CheckComplitedInfo();
          ((OrderJournalComplitedInfo)currentJournalPart.Extra).WinTripDiscount = PacketUtils.ExtractDouble(subPacketData);
          break;
        default:
          base.DoParseSubPacket(subPacketData);
          break;
      }
    }

    /// <summary>
    /// Starts from the base subpackets and appends each entry in list order. The order id is always
    /// written as text, so an id parsed from an integer goes back out as its "o:"-prefixed string.
    /// </summary>
    protected override List<byte[]> Bytes {
      get {
        List<byte[]> result = base.Bytes;

        foreach (OrderJournalPartInfoSerial journalPart in JournalParts) {
          result.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_ID_PART, (Byte)journalPart.Part));
          result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_ID_ORDER, journalPart.IdOrder));
          // Entries that are not completed carry only a timestamp. A completed entry has no
          // timestamp and instead needs a completion record, or the build throws.
          if (journalPart.Part != OrderJournalPart.OrderComplited) {
            result.Add(PacketUtils.CreateSubPacketDateAsInt64(SUB_PACKET_TIMESTAMP, journalPart.Timestamp));
          } else {
            if (!(journalPart.Extra is OrderJournalComplitedInfo)) {
            throw new Exception("Информация журнала не содержит данных о завершении заказа");
            }
            result.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_TOTAL_COST, ((OrderJournalComplitedInfo)journalPart.Extra).TotalCost));
            result.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_WAIT_COST, ((OrderJournalComplitedInfo)journalPart.Extra).WaitCost));
            result.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_TAXOMETER_COST, ((OrderJournalComplitedInfo)journalPart.Extra).TaxometerCost));
            result.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_COST_FROM_SERVER, ((OrderJournalComplitedInfo)journalPart.Extra).CostFromServer));
            result.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_TAXOMETER_TIME, ((OrderJournalComplitedInfo)journalPart.Extra).TaxometerTime));
            result.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_TAXOMETER_IDLE, ((OrderJournalComplitedInfo)journalPart.Extra).TaxometerIdle));
            result.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_TAXOMETER_DISTANCE, ((OrderJournalComplitedInfo)journalPart.Extra).TaxometerDistance));
            result.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_WAIT_FREE_MINUTES, ((OrderJournalComplitedInfo)journalPart.Extra).WaitFreeMinutes));
            result.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_WAIT_MINUTES, ((OrderJournalComplitedInfo)journalPart.Extra).WaitMinutes));
            result.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_PAYMENT_WAIT_MINUTES, ((OrderJournalComplitedInfo)journalPart.Extra).PaymentWaitMinutes));
            result.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_TIME_MINUTES, ((OrderJournalComplitedInfo)journalPart.Extra).TimeMinutes));
            result.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_IS_TAXOMETER, (((OrderJournalComplitedInfo)journalPart.Extra).IsTaxometer == true) ? (byte)1 : (byte)0));
            result.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_DRIVER_SET_COST_MANUAL, ((OrderJournalComplitedInfo)journalPart.Extra).DriverSetCostManual));
            result.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_DRIVER_MANUAL_COST, ((OrderJournalComplitedInfo)journalPart.Extra).DriverManualCost));
            result.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_WIN_TRIP_DISCOUNT, ((OrderJournalComplitedInfo)journalPart.Extra).WinTripDiscount));

            // Margins are written by hand as a type word, a size word of 16, then 4 + 4 + 8
            // payload bytes, matching what the parser reads. A null list writes no margins.
            if (((OrderJournalComplitedInfo)journalPart.Extra).ManualAddedMargins != null) {
              foreach (MarginInfoForManualAddingBase margin in ((OrderJournalComplitedInfo)journalPart.Extra).ManualAddedMargins) {
                result.Add(PacketUtils.GetWord(SUB_PACKET_MANUAL_ADDED_MARGIN));
                result.Add(PacketUtils.GetWord(16/* размер */));
                // The id and base value go through Convert.ToInt32 to fill their double-word
                // slots.
                result.Add(PacketUtils.GetDWord(Convert.ToInt32(margin.Id)));
                result.Add(PacketUtils.GetDWord(Convert.ToInt32(margin.BaseValue)));
                result.Add(PacketUtils.GetDouble(margin.Cost));
              }
            }
          }
        }

        return result;
      }
    }

    /// <summary>
    /// Like CheckCurrentJournalPartIsComplited, but it does nothing when no entry has been started
    /// yet.
    /// </summary>
    void CheckComplitedInfo() {
      if (currentJournalPart != null && currentJournalPart.Extra == null) {
        currentJournalPart.Extra = new OrderJournalComplitedInfo();
      }
    }

    /// <summary>
    /// Appends each entry after a leading bar, each followed by " | ". Two entries A and B give the
    /// base text followed by ", | A | B | ".
    /// </summary>
    public override string ToString() {
      string res = "| ";
      if (JournalParts != null) {
        foreach (OrderJournalPartInfoSerial p in JournalParts) {
          res = string.Format("{0}{1} | ", res, p);
        }
      }
      return string.Format("{0}, {1}", base.ToString(), res);
    }
  }
}

/*
 * Builds and parses a packet that carries an order id and an order journal part, each stored as
 * its own sub-packet. Bytes adds the two sub-packets after the base ones. DoParseSubPacket reads
 * them back by their id and passes any other id to the base class.
 */
using System.Collections.Generic;
using Communications.Sockets.Packets;
using TaxiGlobalTypes;
using VelsaLix.Terminals;

namespace VelsaLix.Java.Packets
{
    class PacketOrderJournalPartRecived : TaxiPacket
    {
        /// <summary>
        /// These sub-packet ids are written by Bytes and matched by DoParseSubPacket, so both sides
        /// must use the same values.
        /// </summary>
        const int SUB_PACKET_ID_PART = 0;
        const int SUB_PACKET_ID_ORDER = 1;

        /// <summary>
        /// The byte-array constructor sets the packet type only after the base constructor has run.
        /// </summary>
        public PacketOrderJournalPartRecived(byte[] bytes) : base(bytes) { javaPacketType = JavaPacketType.sOrderJournalPartRecived; }
        public PacketOrderJournalPartRecived(string idOrder, OrderJournalPart orderJournalPart) { javaPacketType = JavaPacketType.sOrderJournalPartRecived; this.idOrder = idOrder; this.orderJournalPart = orderJournalPart; }

        string idOrder; public string IdOrder { get { return idOrder; } set { if (idOrder != value) { idOrder = value; } } }

        OrderJournalPart orderJournalPart; public OrderJournalPart OrderJournalPart { get { return orderJournalPart; } set { if (orderJournalPart != value) { orderJournalPart = value; } } }

        protected override System.Collections.Generic.List<byte[]> Bytes
        {
            get
            {
                List<byte[]> bytes = base.Bytes;
                // The journal part is sent as a single byte, and DoParseSubPacket casts it back
                // from one byte.
                bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_ID_PART, (byte)orderJournalPart));
                bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_ID_ORDER, idOrder));
                return bytes;
            }
        }

        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            // The first word of each sub-packet is its id.
            switch (PacketUtils.getWord(subPacketData, 0))
            {
                case SUB_PACKET_ID_PART:
                    orderJournalPart = (OrderJournalPart)PacketUtils.ExtractByte(subPacketData);
                    break;
                case SUB_PACKET_ID_ORDER:
                    idOrder = PacketUtils.ExtractString(subPacketData);
                    break;

                default: base.DoParseSubPacket(subPacketData); break;
            }
        }
        public override string ToString()
        {
            return string.Format("{0}, id_order={1}, part={2}", base.ToString(), IdOrder, OrderJournalPart);
         }
    }
}

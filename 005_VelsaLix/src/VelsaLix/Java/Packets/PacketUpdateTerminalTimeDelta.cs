/*
 * Carries the offset between server time and terminal time. The offset is a single 64-bit
 * sub-packet with id 0, added after the base TaxiPacket sub-packets.
 */
using System.Collections.Generic;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
    /// <summary>
    /// Пакет для обновления отклонения серверного времени времени от мобильного терминала 
    /// </summary>
    public class PacketUpdateTerminalTimeDelta : TaxiPacket
    {
        #region Константы
        const int SUB_PACKET_TIME_DELTA = 0;
        #endregion Константы

        #region Конструкторы
        /// <summary>
        /// Both constructors set javaPacketType, so a packet parsed from bytes and a newly built
        /// one report the same packet type.
        /// </summary>
        public PacketUpdateTerminalTimeDelta(byte[] bytes) : base(bytes) { javaPacketType = VelsaLix.Java.Packets.JavaPacketType.sTimeDelta; }

        public PacketUpdateTerminalTimeDelta(long timeDelta)
        {
            javaPacketType = VelsaLix.Java.Packets.JavaPacketType.sTimeDelta;
            TimeDelta = timeDelta;
        }
        #endregion Конструкторы

        #region Методы
        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            switch (PacketUtils.getWord(subPacketData, 0))
            {
                case SUB_PACKET_TIME_DELTA:
                    // Reads the delta as an Int64 and leaves other ids to the base class.
                    TimeDelta = PacketUtils.ExtractInt64(subPacketData);
                    break;
                default:
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }
        #endregion Методы

        #region Свойства
        /// <summary>
        /// Set only by the constructor or by parsing.
        /// </summary>
        public long TimeDelta { get; private set; }
        #endregion Свойства

        #region Перегрузка
        protected override List<byte[]> Bytes
        {
            get
            {
                List<byte[]> bytes = base.Bytes;
                // Written as Int64, the same size that DoParseSubPacket reads back.
                bytes.Add(PacketUtils.CreateSubPacketInt64(SUB_PACKET_TIME_DELTA, TimeDelta));
                return bytes;
            }
        }

        public override string ToString()
        {
            // Adds the delta to the base description.
            return string.Format("{0} delta: {1}", base.ToString(), TimeDelta);
        }
        #endregion Перегрузка
    }
}

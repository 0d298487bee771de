/*
 * Carries one numbered part of a file that has been split into parts. Bytes appends the part
 * number, the part count and the data as sub-packets after the base packet's own. DoParseSubPacket
 * reads each one back by its sub-packet id.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
    /// <summary>
    /// Пакет с запросом на обновление данных в программе
    /// </summary>
    public class PacketToClient_UpdateFileDataPart : Packet
    {
        #region Константы
        /// <summary>
        /// Sub-packet ids. The first word of each sub-packet selects the property it fills.
        /// </summary>
        const short SUB_PACKET_FILE_PART_NO = 1;
        const short SUB_PACKET_FILE_COUNT_PARTS = 2;
        const short SUB_PACKET_FILE_PART_DATA = 3;
        #endregion Константы

        #region Конструкторы
        public PacketToClient_UpdateFileDataPart(byte[] bytes)
            : base(bytes)
        {
        }

        /// <summary>
        /// Builds an outgoing part. Part numbers count from zero, so the last of 3 parts is 2.
        /// </summary>
        public PacketToClient_UpdateFileDataPart(int partNo, int partsCount, byte[] partData)
        {
            PartNo = partNo;
            PartsCount = partsCount;
            PartData = partData;
        }
        #endregion Конструкторы

        #region Перегрузки
        public override short Type
        {
            // Always reports sUpdateFileDataPart; the setter only stores into the base field type.
            get { return (short)JavaPacketType.sUpdateFileDataPart; }
            set { type = value; }
        }

        protected override List<byte[]> Bytes
        {
            get
            {
                // Serializing needs data and a zero-based part number below the count, so 3/3 is
                // rejected.
                GlobalTypes.TestParams.ArgNotNull(PartData);
                GlobalTypes.TestParams.ArgTrue(PartNo < PartsCount);

                List<byte[]> bytes = base.Bytes;
                bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_FILE_PART_NO, PartNo));
                bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_FILE_COUNT_PARTS, PartsCount));
                bytes.Add(PacketUtils.CreateSubPacketBytes(SUB_PACKET_FILE_PART_DATA, PartData));

                return bytes;
            }
        }



        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            switch (PacketUtils.getWord(subPacketData, 0))
            {
                case SUB_PACKET_FILE_PART_NO:
                    PartNo = PacketUtils.ExtractInt32(subPacketData);
                    break;
                case SUB_PACKET_FILE_COUNT_PARTS:
                    PartsCount = PacketUtils.ExtractInt32(subPacketData);
                    break;
                case SUB_PACKET_FILE_PART_DATA:
                    PartData = PacketUtils.ExtractBytes(subPacketData);
                    break;
                default:
                    // Unknown ids go to the base class so that its own sub-packets are still
                    // parsed.
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }

        public override string ToString()
        {
            // Part 1 of 3, for example, prints as sUpdateFileDataPart, 1/3.
            return string.Format("{0}, {1}/{2}", JavaPacketType.sUpdateFileDataPart.ToString(), PartNo, PartsCount);
        }
        #endregion Перегрузки

        #region Свойства
        public int PartNo { get; set; }
        public int PartsCount { get; set; }
        public byte[] PartData { get; set; }
        #endregion Свойства
    }
}

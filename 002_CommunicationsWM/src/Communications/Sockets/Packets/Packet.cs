/*
 * Base for framed packets: a one-byte marker (0x2A for a 2-byte length, 0x2B for a 4-byte length),
 * the total length, a 2-byte type, then sub-packets. The byte constructor reads the type and hands
 * each sub-packet to overridable hooks. GetBytes builds the header from Bytes, lets subclasses
 * append parts, and writes the final length in.
 */
using System;
using System.Collections.Generic;
using GlobalTypes;
using System.Linq;

namespace Communications.Sockets.Packets
{
    public abstract class Packet
    {
        public delegate void ExternalWriteLogDelegate(String message);
        /// <summary>
        /// Static hook shared by all packets; when set, the default DoParseSubPacket writes a line
        /// through it for each sub-packet it doesn't handle.
        /// </summary>
        public static ExternalWriteLogDelegate ExternalWriteLog;

        protected Int16 type = -1;

        public Packet()
        {
        }

        /// <summary>
        /// The marker at byte 0 picks the layout: the type sits after the marker and length, at
        /// offset 3 for 0x2A and at offset 5 for 0x2B.
        /// </summary>
        public Packet(Byte[] bytes)
        {
            //Проверяем соответствующий тип
            Type = BinUtils.GetInt16(bytes, bytes[0] == 0x2B ? 5 : 3);
            DoCheckFullPacket(bytes);
            Int32 subByteIndex = bytes[0] == 0x2B ? 7 : 5;
            // Sub-packets start right after the type, at offset 5 or 7, and each step advances by
            // the sub-packet's length; the loop stops when getSubPacket returns null or the index
            // passes the end.
            for (Byte[] subPacket = PacketUtils.getSubPacket(bytes, subByteIndex); (subPacket != null && subByteIndex < bytes.Length); subByteIndex += subPacket.Length, subPacket = PacketUtils.getSubPacket(bytes, subByteIndex))
            {
                DoParseSubPacket(subPacket);
            }
            ParsingComplited();
        }

        /// <summary>
        /// Тип пакета
        /// </summary>
        public abstract Int16 Type { get; set; }


        /// <summary>
        /// GetBytes writes the length at offset 1, so overrides must keep the marker and length
        /// parts first.
        /// </summary>
        protected virtual List<Byte[]> Bytes
        {
            get
            {
                var lst = new List<Byte[]>
                {
                    (this is IPacketLength_Int32) ? new Byte[] {0x2B} : new Byte[] {0x2A}, // Если пакет длиннее 32Кб то ставим 0x2В, в противном случае 0х2А. 

                    (this is IPacketLength_Int32) ? new Byte[] {0, 0, 0, 0} : new Byte[] {0, 0}, // Длина 
                    null, // Тип
                };

                var data = new Byte[2];
                PacketUtils.fillWord(data, 0, Type);
                lst[2] = data;

                return lst;
            }
        }

        /// <summary>
        /// Можно переопределить в наследниках, чтобы использовать свои расширения к структуре пакета
        /// </summary>
        protected virtual void AppendExtraBytes(ref List<Byte[]> bytes)
        {
        }

        /// <summary>
        /// Writes the total length, header included, at offset 1: a 0x2A packet with no extra parts
        /// is 5 bytes with length 5, and a 0x2B one is 7 bytes with length 7.
        /// </summary>
        public Byte[] GetBytes()
        {
            var lstBytes = Bytes;
            //Может понадобиться добавить кое что в зависимости от конкретного пакета
            AppendExtraBytes(ref lstBytes);
            Byte[] res = lstBytes[0];
            for (Int16 i = 1; i < lstBytes.Count; i++)
            {
                res = res.Concat(lstBytes[i]).ToArray();
            }

            if (this is IPacketLength_Int32)
            {
                PacketUtils.fillDWord(res, 1, res.Length);
            }
            else
            {
                PacketUtils.fillWord(res, 1, (Int16)res.Length);
            }
            return res;
        }

        /// <summary>
        /// Rejects anything shorter than 5 bytes, the size of the smaller header.
        /// </summary>
        protected void DoCheckFullPacket(Byte[] allPacketBytes)
        {
            if (allPacketBytes.Length < 5)
            {
                throw new Exception("Неверная длина пакета.");
            }
        }

        /// <summary>
        /// Обработчик суб пакетов
        /// </summary>
        /// <param name="subPacketData"></param>
        protected virtual void DoParseSubPacket(Byte[] subPacketData)
        {
            if (ExternalWriteLog != null)
                ExternalWriteLog(string.Format("Не поддреживаемый тип подпакета: {0}", BinUtils.GetInt16(subPacketData, 0)));
        }

        /// <summary>
        /// Событие окончеания парсинга
        /// </summary>
        protected virtual void ParsingComplited()
        {
        }
    }
}

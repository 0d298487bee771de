/*
 * Represents a packet of type sAlert that carries one boolean flag in sub-packet 0, written by
 * Bytes and read back by DoParseSubPacket. The boolean constructor is used for sending, and the
 * byte constructor builds a packet from received data.
 */
using System.Collections.Generic;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
    public class PacketFromServer_AlertState : TaxiPacket
    {
        public PacketFromServer_AlertState(byte[] bytes) : base(bytes)
        {
            // The packet type is assigned after the base constructor has run on the received
            // bytes.
            this.javaPacketType = JavaPacketType.sAlert;
        }

        public PacketFromServer_AlertState(bool isAlerting) : base(JavaPacketType.sAlert)
        {
            this.IsAlerting = isAlerting;
        }

        public bool IsAlerting
        {
            get;
            set;
        }

        #region Конструируем исходящий пакет

        protected override List<byte[]> Bytes
        {
            get
            {
                List<byte[]> subPacketBytes = base.Bytes;
                // Appended after the base's sub-packets under code 0, the same code
                // DoParseSubPacket matches.
                subPacketBytes.Add(PacketUtils.CreateSubPacketBoolean((short)0, IsAlerting));
                return subPacketBytes;
            }
        }

        #endregion

        //------------------------------------------------------------------------------

        #region Конструирование и разбор пакета

        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            short subPacketType = PacketUtils.getWord(subPacketData, 0);

            switch (subPacketType)
            {
                case 0:
                    // Any other sub-packet code is handled by the base.
                    IsAlerting = PacketUtils.ExtractBoolean(subPacketData);
                    break;
                default:
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }

        #endregion

        //------------------------------------------------------------------------------

        public override string ToString()
        {
            // Prints "set" for true and "cancel" for false.
            return string.Format("{0}, alert: {1}", base.ToString(), IsAlerting ? "set" : "cancel");
        }
    }
}

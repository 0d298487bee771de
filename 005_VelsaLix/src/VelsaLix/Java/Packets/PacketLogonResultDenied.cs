/*
 * Carries a refused-logon answer as a TaxiPacket. One constructor builds it from a denial code for
 * sending, and the other rebuilds it from received bytes, after which DoParseSubPacket fills in
 * the code. Bytes appends the code as a single one-byte sub-packet after the base sub-packets, and
 * GetDeniedReason turns the code into user-facing text.
 */
using Communications.Sockets.Packets;
using GlobalTypes;

namespace VelsaLix.Java.Packets
{
    class PacketLogonResultDenied : TaxiPacket
    {
        internal PacketLogonResultDenied(PacketLogonResultDeniedType deniedType)
        {
            javaPacketType = JavaPacketType.sLogonResultDenied;
            this.deniedType = deniedType;
        }

        /// <summary>
        /// These numeric values are what travels as the sub-packet byte, so renumbering them
        /// changes what a receiver decodes.
        /// </summary>
        internal enum PacketLogonResultDeniedType
        {
            Unknown = 0,    // Неопознанная
            AlreadyConnected = 1,    // Пользователь уже подключен
            BadLogin = 2,    // Неверный логин 
            BagPassword = 3,    // Неверный пароль
            LimitLicenses = 4    // Достигнуто максимальное количестов подключений            
        }

        /// <summary>
        /// deniedType keeps its default, Unknown (0), until a denial-type sub-packet is parsed, so
        /// a packet without one reports Unknown.
        /// </summary>
        public PacketLogonResultDenied(byte[] data) : base(data)
        {
            javaPacketType = JavaPacketType.sLogonResultDenied;
        }

        private PacketLogonResultDeniedType deniedType;

        const short SUB_PACKET_DENIED_TYPE = 0;

        public PacketLogonResultDeniedType DeniedType
        {
            get { return deniedType; }
        }

        protected override System.Collections.Generic.List<byte[]> Bytes
        {
            get
            {
                var bytes = base.Bytes;
                // The enum is narrowed to one byte here and widened back in DoParseSubPacket.
                bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_DENIED_TYPE, (byte)deniedType));
                return bytes;
            }
        }

        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            int index = 0;
            short subPacketId = PacketUtils.getWord(subPacketData, index);

            switch (subPacketId)
            {
                case SUB_PACKET_DENIED_TYPE:
                    // The code byte is read at offset 4, after the two-byte id at offset 0. The
                    // cast does no range check, so a received byte such as 9 becomes an enum value
                    // with no named member.
                    deniedType = (PacketLogonResultDeniedType)PacketUtils.getByte(subPacketData, 4);
                    break;
                default:
                    base.DoParseSubPacket(subPacketData);
                    break;
            }

        }

        public string GetDeniedReason()
        {
            // Unknown, and any value outside the named members such as an undefined code read from
            // the wire, falls through to the generic error text.
            switch (deniedType)
            {
                case PacketLogonResultDeniedType.AlreadyConnected:
                    return "Пользователь уже подключен";
                case PacketLogonResultDeniedType.BadLogin:
                    return "Неверный логин";
                case PacketLogonResultDeniedType.BagPassword:
                    return "Неверный пароль";
                case PacketLogonResultDeniedType.LimitLicenses:
                    return "Достигнуто максимальное количестов подключений";
                default:
                    return "Ошибка";
            }
        }
    } 
}

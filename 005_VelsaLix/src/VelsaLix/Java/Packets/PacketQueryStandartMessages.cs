/*
 * Packet of type cQueryStandartMessages with no payload of its own, built from received bytes or
 * empty for sending.
 */
namespace VelsaLix.Java.Packets
{
    class PacketQueryStandartMessages : TaxiPacket
    {
        public PacketQueryStandartMessages(byte[] bytes)
            : base(bytes)
        {
            javaPacketType = JavaPacketType.cQueryStandartMessages;
        }

        public PacketQueryStandartMessages()
        {
            javaPacketType = JavaPacketType.cQueryStandartMessages;
        }
    }


}

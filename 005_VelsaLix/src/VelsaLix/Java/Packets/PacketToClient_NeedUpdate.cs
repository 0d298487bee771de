/*
 * Packet with no body whose Type getter always returns 75. The setter writes the inherited type
 * field, which that getter never reads.
 */
namespace VelsaLix.Java.Packets
{
    using Communications.Sockets.Packets;

    // 75	Просьба к клиенту сделать update (тип=packet)
    internal class PacketToClient_NeedUpdate : Packet
    {
        public PacketToClient_NeedUpdate()
        {
        }

        public override short Type
        {
            set { type = value; }
            get { return 75; }
        }
    }
}

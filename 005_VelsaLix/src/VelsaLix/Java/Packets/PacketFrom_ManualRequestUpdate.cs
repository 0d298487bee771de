/*
 * A taxi packet with no fields of its own: both constructors only tag it as cManualRequestUpdate,
 * and the byte-array one also parses through the base.
 */
namespace VelsaLix.Java.Packets {
    public class PacketFrom_ManualRequestUpdate: TaxiPacket {

        public PacketFrom_ManualRequestUpdate(byte[] bytes): base(bytes) {
            this.javaPacketType = JavaPacketType.cManualRequestUpdate;
        }

        public PacketFrom_ManualRequestUpdate() {
            this.javaPacketType = JavaPacketType.cManualRequestUpdate;
        }
    }
}

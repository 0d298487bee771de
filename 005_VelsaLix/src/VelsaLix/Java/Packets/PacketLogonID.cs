/*
 * Reads a logon packet from raw bytes: the word at offset 5 must be 0 or it throws, and the driver
 * id is the double word at offset 9.
 */
using System;

using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets {
  public class PacketLogonID : TaxiPacket {

    const int SUB_PACKET_DRIVER_ID = 0;

    public PacketLogonID(byte[] bytes) : base(bytes) {
      if (PacketUtils.getWord(bytes, 5) != 0) {
        throw new Exception("Отсутствует подпакет с логином");
      }

      javaPacketType = JavaPacketType.cLogonID;
      IDDriver = PacketUtils.getDWord(bytes, 9);
    }

    public int IDDriver { get; private set; }
  }
}

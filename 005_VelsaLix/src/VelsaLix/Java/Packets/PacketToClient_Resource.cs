/*
 * Carries a list of resources as a sResource packet. Each resource becomes one sub-packet with id
 * 0 holding a type byte, a hash byte, a two-byte id and the raw data. Bytes writes that layout
 * after the base packet's bytes. DoParseSubPacket reads it back into the same list and passes any
 * other sub-packet id to the base class.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;
using VelsaLix.Terminals;

namespace VelsaLix.Java.Packets
{
    public class PacketToClient_Resource : TaxiPacket
    {
        private const short SUB_PACKET_RESOURCE = 0;

        /// <summary>
        /// Starts empty so that parsing a received packet can append to it; the list constructor
        /// replaces it with the caller's own list.
        /// </summary>
        List<ResourceItemHandler> resources = new List<ResourceItemHandler>();

        public PacketToClient_Resource(byte[] bytes)
            : base(bytes)
        {
            this.javaPacketType = JavaPacketType.sResource;
        }

        public PacketToClient_Resource(List<ResourceItemHandler> resources)
            : base()
        {
            // Only null is rejected; an empty list yields a packet with no resource sub-packets.
            if (resources == null)
                throw new ArgumentException("Не передан список ресурсов");

            this.javaPacketType = JavaPacketType.sResource;
            this.resources = resources;
        }

        public List<ResourceItemHandler> Resources { get { return this.resources; } }

        protected override List<byte[]> Bytes
        {
            get
            {
                List<byte[]> bytes = base.Bytes;
                
                foreach (ResourceItemHandler item in Resources)
                {
                    // Null entries are skipped rather than written, so the sub-packet count can be
                    // lower than the list count.
                    if (item == null)
                        continue;

                    bytes.Add(PacketUtils.CreateSubPacket(SUB_PACKET_RESOURCE,
                                              new List<byte[]>() {    PacketUtils.GetByte((byte)item.Type),
                                                                      PacketUtils.GetByte(item.DataHash),
                                                                      PacketUtils.GetWord(item.Id),
                                                                      item.RawData
                                               }));
                }

                return bytes;
            }
        }

        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            short subPacketId = PacketUtils.getWord(subPacketData, 0);

            switch (subPacketId)
            {
                case SUB_PACKET_RESOURCE:
                    {
                        // Offsets 0–1 hold the sub-packet id, and 2–3 are not read here. Type,
                        // hash and id take offsets 4 to 7, so 8 bytes is the minimum. Anything
                        // past offset 7 is raw data, which is empty when the length is exactly 8.
                        if (subPacketData.Length < 8)
                            throw new ArgumentException("Некорректный размер подпакета ресурса");

                        byte type = PacketUtils.getByte(subPacketData, 4);
                        byte dataHash= PacketUtils.getByte(subPacketData, 5);
                        short resourceId = PacketUtils.getWord(subPacketData, 6);
                        byte[] rawData = new byte[subPacketData.Length - 8];
                        Array.Copy(subPacketData, 8, rawData, 0, rawData.Length);

                        this.Resources.Add(new ResourceItemHandler(resourceId)
                                                    {
                                                        Type = (ResourceItemType)type,
                                                        DataHash = dataHash,
                                                        RawData = rawData});
                    } break;
                default: base.DoParseSubPacket(subPacketData); break;
            }
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}

/*
 * Represents a packet of type cGetResource that holds a list of resource items. Bytes writes each
 * item as sub-packet 0, containing a type byte followed by a 2-byte id. Parsing reads the same
 * layout and appends items to the same list, skipping ids that are not positive. The public field
 * and the Resources property expose one shared list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VelsaLix.Terminals;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
    public class PacketGetResource : TaxiPacket
    {
        private const short SUB_PACKET_RESOURCE = 0;
        /// <summary>
        /// Initialised at declaration, so Resources is non-null unless the public field is
        /// reassigned, which is what the null checks below guard against.
        /// </summary>
        public List<ResourceItemHandler> resources = new List<ResourceItemHandler>();
        
        public PacketGetResource(byte[] bytes) : base(bytes)
        {
            javaPacketType = JavaPacketType.cGetResource;
        }

        public PacketGetResource()
        {
            javaPacketType = JavaPacketType.cGetResource;
        }

        public List<ResourceItemHandler> Resources
        {
            get { return resources; }
        }
        
        #region Конструирование и разбор пакета

        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            short subPacketType = PacketUtils.getWord(subPacketData, 0);

            switch (subPacketType)
            {
                case SUB_PACKET_RESOURCE:
                    // The type byte is read at offset 4 and the id word at offset 5, the same
                    // byte-then-word order Bytes writes.
                    ResourceItemType itemType = (ResourceItemType)PacketUtils.getByte(subPacketData, 4);
                    short itemId = PacketUtils.getWord(subPacketData, 5);
                    // Ids of 0 or below are dropped, so a packet with only such entries parses to
                    // an empty list.
                    if (itemId > 0)
                        Resources.Add(new ResourceItemHandler(itemId) { Type = itemType });
                    break;
                default:
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }

        protected override List<byte[]> Bytes
        {
            get
            {
                List<byte[]> subPackets = base.Bytes;
                if (Resources != null)
                    foreach (ResourceItemHandler resource in Resources)
                    {
                        // Each resource becomes its own sub-packet, in list order.
                        subPackets.Add(PacketUtils.CreateSubPacket(SUB_PACKET_RESOURCE, new List<byte[]>()
                        {
                            PacketUtils.GetByte((byte)resource.Type),
                            PacketUtils.GetWord(resource.Id),
                        }));
                    }
                return subPackets;
            }
        }

        #endregion

        public override string ToString()
        {
            return string.Format("{0}, request resources: {1}", base.ToString(), GetResourcesString());
        }

        private object GetResourcesString()
        {
            StringBuilder result = new StringBuilder();
            if (Resources != null)
                foreach (ResourceItemHandler resource in Resources)
                {
                    // Uses AppendLine, so every resource ends up on its own line, with DataHash
                    // shown as the crc.
                    result.AppendLine(string.Format("{0}: {1} (crc: {2})", resource.Id, resource.Type, resource.DataHash));
                }
            return result.ToString();
        }
    }
}

/*
 * Base for packets that carry a list of selected item ids, each in its own string sub-packet.
 * Subclasses supply the packet type. When parsing, sub-packets with the selected-item id are
 * appended to SelectedItems and all others go to the base parser. When serializing, one sub-packet
 * per item follows the base sub-packets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Communications;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
    public abstract class PacketSelectAny : TaxiPacket
    {
        protected abstract JavaPacketType GetPacketType();

        private short SUB_PACKET_SELECTED_ITEM_ID;

        protected PacketSelectAny(byte[] bytes)
            : base(bytes)
        {
            javaPacketType = GetPacketType();
        }

        public PacketSelectAny(List<String> selectedItems)
        {
            javaPacketType = GetPacketType();
            this.selectedItems = selectedItems;
        }


        List<String> selectedItems = new List<string>();




        /// <summary>
        /// The first word of a sub-packet identifies its kind.
        /// </summary>
        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            if (PacketUtils.getWord(subPacketData, 0) == SUB_PACKET_SELECTED_ITEM_ID)
            {
                selectedItems.Add(PacketUtils.ExtractString(subPacketData));
            }
            else
            {
                base.DoParseSubPacket(subPacketData);
            }
        }

        public List<string> SelectedItems { get { return selectedItems; } }

        protected override List<byte[]> Bytes
        {
            get
            {
                List<byte[]> result = base.Bytes;

                foreach (string item in SelectedItems)
                {
                    result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_SELECTED_ITEM_ID, item));
                }

                return result;

            }
        }

        /// <summary>
        /// Puts a slash after each item, for example "3/7/", for use in ToString.
        /// </summary>
        string GetStr()
        {
            StringBuilder strBuilder = new StringBuilder();

            if (SelectedItems != null)
            {
                foreach (string item in SelectedItems)
                {
                    strBuilder.Append(string.Format("{0}/", item));
                }
            }

            return strBuilder.ToString();
        }

        public override string ToString()
        {
            return string.Format("{0}, выбран элементы с id={1}", base.ToString(), GetStr());
        }
    }
}

/*
 * Represents a packet of type sUpdateCustomSelect that carries a signal type, an optional list id
 * and a list of custom list item updates. The sending constructor requires a non-empty item list.
 * Bytes appends, after the base's sub-packets, a signal sub-packet, a list id sub-packet only when
 * IdList is nonzero, and one update sub-packet per item. DoParseSubPacket decodes these three
 * sub-packet kinds back into the same properties and hands any other kind to the base. On a
 * received packet, UpdateItems stays null until the first update sub-packet arrives, which is why
 * GetUpdatesTexts checks for null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GlobalTypes;
using TaxiGlobalTypes.Terminals;
using TaxiGlobalTypes.DriverTerminals;
using VelsaLix.Terminals;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
    internal class PacketCustomSelectUpdate : TaxiPacket
    {
        /// <summary>
        /// These codes are written as the sub-packet type when sending and are read back from the
        /// first word of each sub-packet in DoParseSubPacket.
        /// </summary>
        private const short SUB_PACKET_UPDATE_ITEM = 0;
        private const short SUB_PACKET_SIGNAL_TYPE = 1;
        private const short SUB_PACKET_LIST_ID = 2;

        public PacketCustomSelectUpdate(SignalForTerminal signalType, List<CustomListItem> updateItems)
        {
            // The item list must be non-null and hold at least one entry.
            TestParams.ArgNotNull(updateItems);
            TestParams.ArgPositive(updateItems.Count);
            javaPacketType = JavaPacketType.sUpdateCustomSelect;

            this.UpdateItems = updateItems;
            this.SignalType = signalType;
        }

        public PacketCustomSelectUpdate(byte[] bytes)
            : base(bytes)
        {
            javaPacketType = JavaPacketType.sUpdateCustomSelect;
        }

        public List<CustomListItem> UpdateItems { get; private set; }
        public SignalForTerminal SignalType { get; private set; }
        /// <summary>
        /// 0 means no list id: Bytes leaves the list id sub-packet out, so a received packet
        /// without it keeps IdList at 0.
        /// </summary>
        public int IdList { get; set; }
        
        #region Конструируем исходящий пакет

        protected override List<byte[]> Bytes
        {
            get
            {
                // Adds to the list from the base getter, so this packet's sub-packets follow the
                // base's own.
                List<byte[]> subPacketBytes = base.Bytes;

                subPacketBytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_SIGNAL_TYPE, (byte)SignalType));
                if (IdList != 0)
                    subPacketBytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_LIST_ID, IdList));

                foreach (CustomListItem item in UpdateItems)
                {
                    GetUpdateItemSubPacket(item, subPacketBytes);
                }

                return subPacketBytes;
            }
        }

        /// <summary>
        /// The content is one update-type byte followed by the item's bytes from
        /// CustomListItem.GetBytes(item, false), and it is wrapped as a single
        /// SUB_PACKET_UPDATE_ITEM sub-packet.
        /// </summary>
        private void GetUpdateItemSubPacket(CustomListItem updateItem, List<byte[]> packetBytes)
        {
            List<byte[]> subPacketContent = new List<byte[]>();

            subPacketContent.Add(PacketUtils.GetByte((byte)updateItem.UpdateType));
            subPacketContent.AddRange(CustomListItem.GetBytes(updateItem, false));

            packetBytes.AddRange(new List<byte[]>
            {
                PacketUtils.CreateSubPacket(SUB_PACKET_UPDATE_ITEM, subPacketContent)
            });
        }

        #endregion

        //------------------------------------------------------------------------------

        #region Конструирование и разбор пакета

        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            // The type code is the word at offset 0 of each sub-packet.
            short subPacketType = PacketUtils.getWord(subPacketData, 0);

            switch (subPacketType)
            {
                case SUB_PACKET_SIGNAL_TYPE:
                    SignalType = (SignalForTerminal)PacketUtils.ExtractByte(subPacketData);
                    break;
                case SUB_PACKET_LIST_ID:
                    IdList = PacketUtils.ExtractInt32(subPacketData);
                    break;
                case SUB_PACKET_UPDATE_ITEM:
                    // The list is created on the first update sub-packet, and each later one is
                    // appended in arrival order.
                    if (UpdateItems == null) { UpdateItems = new List<CustomListItem>(); }
                    int i = 4;
                    // The update type byte is read at offset 4 and passed to the new item's
                    // constructor. The remaining item fields come from
                    // CustomListItem.ExtractBytes.
                    CustomListItemUpdateType updateType = (CustomListItemUpdateType)PacketUtils.getByte(subPacketData, i);
                    i++;
                    string info;
                    int id;
                    int tag1;
                    int tag2;
                    string stringValue;
                    CustomListItem.CustomListItemType type;
                    string shortStringValue;

                    CustomListItem.ExtractBytes(subPacketData, 1, out info, out id, out tag1, out tag2, out stringValue, out shortStringValue, out type);

                    UpdateItems.Add(new CustomListItem(info, stringValue, id, updateType)
                    {
                        Tag = tag1,
                        Tag2 = tag2,
                        ShortStringValue = shortStringValue,
                        Type = type
                    });
                    break;
                default:
                    // Any other code, including ones the base itself understands, goes to
                    // base.DoParseSubPacket.
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }

        #endregion

        //------------------------------------------------------------------------------

        public override string ToString()
        {
            return string.Format("{0}, {1}", base.ToString(), GetUpdatesTexts());
        }

        /// <summary>
        /// Writes each item as "(updateType)item;" and returns an empty string when UpdateItems is
        /// null.
        /// </summary>
        private string GetUpdatesTexts()
        {
            StringBuilder result = new StringBuilder();
            if (UpdateItems != null)
                foreach (CustomListItem ui in UpdateItems)
                {
                    result.Append(string.Format("({0}){1};", ui.UpdateType, ui.ToString()));
                }
            return result.ToString();
        }
    }
}

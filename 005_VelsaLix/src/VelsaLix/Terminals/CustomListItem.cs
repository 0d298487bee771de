/*
 * Describes a list entry for the terminal: the key and text from IdString, plus a display order,
 * an update type, a kind and a geo point. GetBytes turns any IdString into chunks in a fixed
 * order, and ExtractBytes reads the same order back from a sub-packet, treating the trailing kind
 * as optional. UpdateType, Point and the Extra_ properties never go through these two methods.
 */
namespace VelsaLix.Terminals {
    using System;
    using System.Collections.Generic;
    using Communications.Sockets.Packets;
using GlobalTypes;

    public class CustomListItem : IdString {

        /// <summary>
        /// Sent as a 4-byte value by GetBytes; a missing value on read becomes Unknown.
        /// </summary>
        public enum CustomListItemType
        {
            Unknown = 0,
            Yandex = 1,
            Exchange = 2
        }
        
        CustomListItemUpdateType updateType;
        int orderView = 0;
        CustomListItemType type;
        GeoPoint point;

        /// <summary>
        /// All other constructors chain to this one, and Type and Point are left at their defaults.
        /// </summary>
        public CustomListItem(String keyValue, String stringValue, int orderView, CustomListItemUpdateType updateType)
            : base(keyValue, stringValue) {

            this.orderView = orderView;
            this.updateType = updateType;
        }

        /// <summary>
        /// The numeric key is stored as its decimal string, so 42 becomes "42".
        /// </summary>
        public CustomListItem(int keyValue, String stringValue, int orderView, CustomListItemUpdateType updateType)
            : this(keyValue.ToString(), stringValue, orderView, updateType) {
        }

        /// <summary>
        /// The shorter overloads default the update type to Add, and the last one also sets the
        /// order to 0.
        /// </summary>
        public CustomListItem(String keyValue, String stringValue, int orderView)
            : this(keyValue, stringValue, orderView, CustomListItemUpdateType.Add) { }

        public CustomListItem(String keyValue, String stringValue)
            : this(keyValue, stringValue, 0, CustomListItemUpdateType.Add) {
        }

        /// <summary>
        /// The caption comes from TerminalCommandCodesToStr, and the key is the code's numeric
        /// value as a string.
        /// </summary>
        public CustomListItem(TaxiGlobalTypes.Terminals.TerminalCommandCodes command_code)
            : this(command_code, TaxiGlobalTypes.Terminals.TerminalCommandCodesToStr.ToString(command_code)) { }
        public CustomListItem(TaxiGlobalTypes.Terminals.TerminalCommandCodes command_code, String caption)
            : this(String.Format("{0}", (int)command_code), caption) { }

        /// <summary>
        /// Produces the base text, the update type and the order, joined by "~".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}~{1}~{2}",
                base.ToString(), this.UpdateType, this.OrderView);
        }

        public CustomListItemUpdateType UpdateType {
            get {
                return updateType;
            }
        }

        public int OrderView {
            get {
                return orderView;
            }
        }

        public CustomListItemType Type {
            get {
                return type;
            }

            set {
                if (type != value) {
                    type = value;
                }
            }
        }

        public GeoPoint Point {
            get {
                return point;
            }

            set {
                if (point != value) {
                    point = value;
                }
            }
        }

        public List<byte[]> GetBytes(bool withUpdateType)
        {
            return GetBytes(this, withUpdateType);
        }

        /// <summary>
        /// The write order is: length-prefixed key, order dword, Tag, Tag2, length-prefixed text,
        /// length-prefixed short text, kind dword. An item that is not a CustomListItem sends 0 for
        /// both order and kind.
        /// </summary>
        public static List<byte[]> GetBytes(IdString item, bool withUpdateType) {
            List<byte[]> packet = new List<byte[]>();

            packet.Add(PacketUtils.GetStringLV(item.KeyValue));
            packet.Add(PacketUtils.GetDWord((item is CustomListItem) ? ((CustomListItem)item).OrderView : 0));

            packet.Add(PacketUtils.GetDWord(item.Tag));
            packet.Add(PacketUtils.GetDWord(item.Tag2));

            packet.Add(PacketUtils.GetStringLV(item.StringValue));
            packet.Add(PacketUtils.GetStringLV(item.ShortStringValue));
            packet.Add(PacketUtils.GetDWord((item is CustomListItem) ? (int)((CustomListItem)item).Type : 0));

            return packet;
        }

        /// <summary>
        /// Reads in the same order GetBytes writes. offset points at the sub-packet start, and the
        /// first 4 bytes skipped are its type and length words.
        /// </summary>
        public static void ExtractBytes(byte[] subPacketData, int offset, out string keyValue, out int orderView, out int tag, out int tag2, out string stringValue, out string stringValueShort, out CustomListItemType type) {

            offset += 4;

            // The length is read separately because ExtractStringLV returns only the string. A
            // length of 3 moves the offset by 5.
            int len = PacketUtils.getWord(subPacketData, offset);
            keyValue = Communications.Sockets.Packets.PacketUtils.ExtractStringLV(subPacketData, offset);
            offset += 2 + len;

            orderView = PacketUtils.getDWord(subPacketData, offset);
            offset += 4;

            tag = PacketUtils.getDWord(subPacketData, offset);
            offset += 4;

            tag2 = PacketUtils.getDWord(subPacketData, offset);
            offset += 4;

            len = PacketUtils.getWord(subPacketData, offset);
            stringValue = Communications.Sockets.Packets.PacketUtils.ExtractStringLV(subPacketData, offset);
            offset += 2 + len;

            len = PacketUtils.getWord(subPacketData, offset);
            stringValueShort = Communications.Sockets.Packets.PacketUtils.ExtractStringLV(subPacketData, offset);
            offset += 2 + len;

            // The kind is read only when 4 bytes remain, so data that ends after the short text
            // still parses, with kind Unknown.
            if (offset + 4 <= subPacketData.Length) {
                type = (CustomListItemType)PacketUtils.getDWord(subPacketData, offset);
                offset += 4;
            } else {
                type = CustomListItemType.Unknown;
            }
        }

        public static void ExtractBytes(byte[] subPacketData, out string keyValue, out int orderView, out int tag, out int tag2, out string stringValue, out string stringValueShort, out CustomListItemType type) {
            // Convenience overload for a sub-packet that starts at offset 0.
            ExtractBytes(subPacketData, 0, out keyValue, out orderView, out tag, out tag2, out stringValue, out stringValueShort, out type);
        }

        /// <summary>
        /// These two properties are not part of GetBytes or ExtractBytes and travel only in memory.
        /// </summary>
        public int Extra_ColorId { get; set; } 
        public GeoPoint Extra_Point { get; set; }
    }
}

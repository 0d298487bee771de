/*
 * Describes the terminal's current state and an accompanying info message as a TaxiPacket, built
 * either from values for sending or from received bytes. Bytes writes the info string, then the
 * state as one byte, then one separate sub-packet per allowed sub-state, all sharing id 2.
 * DoParseSubPacket reverses this one sub-packet per call and collects repeated sub-state entries
 * into a list in arrival order. ToString combines these values with the area id for logging.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;
using VelsaLix.Terminals;

namespace VelsaLix.Java.Packets
{
    class PacketSetCurrentInfo : TaxiPacket
    {
        const short SUB_PACKET_INFO = 0;
        const short SUB_PACKET_STATE = 1;
        const short SUB_PACKET_SUB_STATE = 2;

        /// <summary>
        /// The properties keep their defaults until DoParseSubPacket runs for each received
        /// sub-packet. OnlyInSubStates stays null if no sub-state entry arrives.
        /// </summary>
        public PacketSetCurrentInfo(byte[] bytes)
            : base(bytes)
        {
            javaPacketType = JavaPacketType.sSetCurrentInfo;
        }

        public PacketSetCurrentInfo(string info, int idArea, TerminalState state, List<Byte> onlyInSubStates)
        {
            javaPacketType = JavaPacketType.sSetCurrentInfo;
            Info = info;
            State = state;
            OnlyInSubStates = onlyInSubStates;
            IdArea = idArea;
        }

        public string Info { get; private set; }

        public TerminalState State { get; private set; }

        public List<Byte> OnlyInSubStates { get; private set; }

        protected override List<Byte[]> Bytes
        {
            get
            {
                var bytes = base.Bytes;
                bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_INFO, Info));
                // TerminalState is narrowed to one byte here and widened back in DoParseSubPacket,
                // so only values up to 255 survive the round trip.
                bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_STATE, (Byte)State));
                // A null list and an empty list both write no sub-state entries, so on the
                // receiving side both arrive as null.
                if (OnlyInSubStates != null)
                {
                    foreach (var subState in OnlyInSubStates)
                    {
                        bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_SUB_STATE, subState));
                    }
                }
                return bytes;
            }
        }

        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            short subPacketId = PacketUtils.getWord(subPacketData, 0);
            switch (subPacketId)
            {
                case SUB_PACKET_INFO:
                    Info = PacketUtils.ExtractString(subPacketData);
                    break;

                case SUB_PACKET_STATE:
                    State = (TerminalState)PacketUtils.ExtractByte(subPacketData);
                    break;

                case SUB_PACKET_SUB_STATE:
                    // The list is created on the first sub-state entry, so it is non-null only
                    // when at least one entry was received.
                    if (OnlyInSubStates == null)
                        OnlyInSubStates = new List<Byte>();
                    OnlyInSubStates.Add(PacketUtils.ExtractByte(subPacketData));
                    break;

                default:
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }

        string GetSubStatesInfo()
        {
            // Each value is followed by a comma, so sub-states 1 and 3 give "1,3,". A null or
            // empty list gives an empty string.
            if (OnlyInSubStates == null || OnlyInSubStates.Count == 0)
                return string.Empty;

            string result = string.Empty;
            foreach (var subState in OnlyInSubStates)
                result = string.Format("{0}{1},", result, subState);

            return result;
        }

        public override string ToString()
        {
            return string.Format("{0}, msg: {1}/{2} ({3}) район: {4}", base.ToString(), State, Info, GetSubStatesInfo(), IdArea);
        }
    }
}

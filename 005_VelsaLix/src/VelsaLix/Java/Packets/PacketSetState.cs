/*
 * Builds and parses a packet that tells a terminal to switch state. It carries a confirm code and
 * can also carry a reason and a flag to show the screen as a window. The constructors used for
 * sending reject states outside a fixed list. The byte-array constructor fills fields by
 * sub-packet id. GetPacketSetState checks a raw packet and chooses the class to parse it with,
 * based on the state it contains.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;
using TaxiGlobalTypes;
using VelsaLix.Terminals;

namespace VelsaLix.Java.Packets
{
    public class PacketSetState : TaxiPacket
    {
        const int SUB_PACKET_STATE = 0;
        const int SUB_PACKET_CONFIRM_CODE = 1;
        const int SUB_PACKET_REASON = 2;
        /// <summary>
        /// Id of the optional sub-packet that carries the show-as-window flag.
        /// </summary>
        const int SUB_PACKET_TRY_SHOW_AS_WINDOW = 239;

        public PacketSetState(TerminalState state, int operationId, string reason)
        {
            javaPacketType = JavaPacketType.sSetState;
            CheckState(state);
            this.state = state;
            this.operationId = operationId;
            this.reason = reason;
        }

        /// <summary>
        /// Leaves reason null, so Bytes writes no reason sub-packet.
        /// </summary>
        public PacketSetState(TerminalState state, int operationId)
        {
            javaPacketType = JavaPacketType.sSetState;
            CheckState(state);
            this.state = state;
            this.operationId = operationId;
        }

        /// <summary>
        /// Used for incoming packets. CheckState is not applied here, so any state value is
        /// accepted.
        /// </summary>
        public PacketSetState(byte[] bytes) : base(bytes)
        {
            javaPacketType = JavaPacketType.sSetState;
        }
        TerminalState state;
        public TerminalState State { get { return state; } }

        string reason;
        public string Reason { get { return reason; } }

        /// <summary>
        /// Stays -1 when a parsed packet has no confirm code sub-packet.
        /// </summary>
        int operationId = -1;
        public int OperationId { get { return operationId; } }

        bool tryShowAsWindow;
        public bool TryShowAsWindow { get { return tryShowAsWindow; } set { if (tryShowAsWindow != value) { tryShowAsWindow = value; } } }

        /// <summary>
        /// Throws for any state outside the twelve listed. Only the two sending constructors call
        /// it.
        /// </summary>
        void CheckState(TerminalState state)
        {
            if  (state != TerminalState.Disconnected &&
                 state != TerminalState.Connected &&
                 state != TerminalState.OnLine &&
                 state != TerminalState.AssignmentOrder &&
                 state != TerminalState.Notice &&
                 state != TerminalState.CustomSelect &&
                 state != TerminalState.CustomMessage &&
                 state != TerminalState.InputQuery &&
                 state != TerminalState.Taxometer &&
                 state != TerminalState.Indicators &&
                 state != TerminalState.OnOrder &&
                 state != TerminalState.InputAddress)
                throw new Exception(String.Format("Попытка выполнить переход в неподдерживаемое на терминале состояние: {0}", state.ToString()));
        }
        protected override List<byte[]> Bytes
        {
            get
            {
                List<byte[]> bytes = base.Bytes;
                // State and confirm code are always written. Reason is written only when it is
                // non-empty, and the window flag only when it is true, so a missing flag on the
                // receiving side means false.
                bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_STATE, (int)state));
                bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_CONFIRM_CODE, operationId));
                if (!string.IsNullOrEmpty(reason))
                    bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_REASON, reason));
                if (TryShowAsWindow)
                    bytes.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_TRY_SHOW_AS_WINDOW, true));
                return bytes;
            }
        }

        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            switch (PacketUtils.getWord(subPacketData, 0))
            {
                case SUB_PACKET_STATE:
                    state = (TerminalState)PacketUtils.ExtractInt32(subPacketData);
                    break;
                case SUB_PACKET_CONFIRM_CODE:
                    operationId = PacketUtils.ExtractInt32(subPacketData);
                    break;
                case SUB_PACKET_TRY_SHOW_AS_WINDOW:
                    tryShowAsWindow = PacketUtils.ExtractBoolean(subPacketData);
                    break;
                    
                case SUB_PACKET_REASON:
                    reason = PacketUtils.ExtractString(subPacketData);
                    break;
                default:
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }
        /// <summary>
        /// The new modifier hides a base member with the same name. Before choosing a class, it
        /// checks that the packet has at least 5 bytes, that the first byte is 42, and that the
        /// word at offset 1 equals the total length. The state is then read from offset 14.
        /// </summary>
        static new public PacketSetState GetPacketSetState(byte[] packetData)
        {
            if (packetData.Length < 5)
                throw new Exception(String.Format("Неверная длина пакета: {0}", packetData.Length));
            if (packetData[0] != 42)
                throw new Exception("Неверный пакет");

            if (PacketUtils.getWord(packetData, 1) != packetData.Length)
                throw new Exception("Неверная длина пакета");
            TerminalState state = (TerminalState)PacketUtils.getDWord(packetData, 14);
            // Example: a packet whose state is CustomSelect is parsed as
            // PacketSetState_CustomSelect. Taxometer and any state not listed fall through to
            // plain PacketSetState.
            switch (state)
            {
                case TerminalState.CustomMessage:
                    return new PacketSetState_CustomMessage(packetData);
                case TerminalState.Indicators:
                    return new PacketSetState_Indicators(packetData);
                case TerminalState.CustomSelect:
                    return new PacketSetState_CustomSelect(packetData);

                case TerminalState.OnOrder:
                    return new PacketSetState_OnOrder(packetData);

                case TerminalState.Taxometer:
                default:
                    return new PacketSetState(packetData);
            }
        }

        public override string ToString()
        {
            return String.Format("{0} State={1} ConfirmCode={2}", base.ToString(), State, OperationId);
        }
    }
}

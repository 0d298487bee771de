/*
 * Carries the menu command code chosen on the terminal, plus an optional operation id. Incoming
 * sub-packets set CommandCode and OperationId, and ParsingComplited then rejects a packet whose
 * code is still Unknown. Bytes writes the code as a single byte, and writes the operation id only
 * when it is positive.
 */
namespace VelsaLix.Java.Packets {
    using System;
    using System.Collections.Generic;
    using Communications.Sockets.Packets;
    using TaxiGlobalTypes.Terminals;

    public class PacketWithSelectedCommandCode: TaxiPacket {

        const short SUB_PACKET_SELECTED_COMMAND_CODE = 0;
        const short SUB_PACKET_SELECTED_COMMAND_OPERATION = 1;

        public PacketWithSelectedCommandCode(byte[] bytes)
            : base(bytes) {
            this.javaPacketType = JavaPacketType.cSelectedCommandCode;
        }
        /// <summary>
        /// Sending constructor; OperationId stays 0 until set, and Bytes then omits it.
        /// </summary>
        public PacketWithSelectedCommandCode(TerminalCommandCodes commandCode) {
            this.javaPacketType = JavaPacketType.cSelectedCommandCode;
            this.CommandCode = commandCode;
        }

        protected override void DoParseSubPacket(byte[] subPacketData) {

            int packetType = PacketUtils.getWord(subPacketData, 0);
            switch (packetType) {
                case SUB_PACKET_SELECTED_COMMAND_CODE:
                    // The code is read as one byte at offset 4, matching Bytes, which also narrows
                    // it to a byte.
                    this.CommandCode = (TerminalCommandCodes)PacketUtils.getByte(subPacketData, 4);
                    break;
                case SUB_PACKET_SELECTED_COMMAND_OPERATION:
                    this.OperationId = PacketUtils.ExtractInt32(subPacketData);
                    break;
                default:
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }

        /// <summary>
        /// Runs after all sub-packets are read. It throws when the command code is Unknown. The
        /// message says the chosen menu item code did not arrive.
        /// </summary>
        protected override void ParsingComplited() {
            if (this.CommandCode == TerminalCommandCodes.Unknown)
                throw new Exception("В полученном с клиента пакете не пришёл код выбранного пункта меню!");
        }

        /// <summary>
        /// The setter is private, so the code changes only through a constructor or through parsing
        /// sub-packet 0.
        /// </summary>
        public TerminalCommandCodes CommandCode { get; private set; }

        public int OperationId { get; set; }
        

        protected override List<byte[]> Bytes {
            get {
                List<byte[]> res = base.Bytes;
                res.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_SELECTED_COMMAND_CODE, (byte)this.CommandCode));
                // Zero or a negative id is not sent, so a receiver then keeps OperationId at 0.
                if (this.OperationId > 0) {
                    res.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_SELECTED_COMMAND_OPERATION, this.OperationId));
                }
                return res;
            }
        }

        public override string ToString() {
            return String.Format("{0} command: {1} operation: {2}", base.ToString(),
                this.CommandCode, this.OperationId);
        }

    }
}

/*
 * Converts an Indicators-state terminal packet to and from sub-packets that carry a caption, left
 * and right button codes, per-button texts and indicator items. Writing goes through the Bytes
 * property, which appends these sub-packets after the base class's own. Reading handles one
 * sub-packet at a time in DoParseSubPacket, which fills the same properties and passes unknown
 * codes to the base class. Null or empty values are never written, so after parsing, any property
 * whose sub-packet never arrived stays null.
 */
namespace VelsaLix.Java.Packets
{
    using System.Collections.Generic;
    using System.Text;
    using VelsaLix.Terminals;
    using Communications.Sockets.Packets;
    using TaxiGlobalTypes.Terminals;
    using GlobalTypes;


    public class PacketSetState_Indicators : PacketSetState
    {
        /// <summary>
        /// Sub-packet type codes 3 to 7 belong to this packet; any other code read back is passed
        /// to PacketSetState.
        /// </summary>
        private const int SUB_PACKET_CAPTION = 3;
        private const int SUB_PACKET_LEFT_BUTTONS = 4;
        private const int SUB_PACKET_RIGHT_BUTTONS = 5;
        private const int SUB_PACKET_BUTTON_TEXT = 6;
        private const int SUB_PACKET_INDICATORS = 7;

        public PacketSetState_Indicators(byte[] bytes)
            : base(bytes)
        {
        }

        /// <param name="moveReason">Причина перехода. Может быть null, если причина не требуется.</param>
        public PacketSetState_Indicators(int operationId, string caption, List<TerminalCounterItemInfo> indicators, List<TerminalCommandCodes> leftButtons, List<TerminalCommandCodes> rightButtons, Dictionary<TerminalCommandCodes, string> buttonText, string moveReason)
            : base(TerminalState.Indicators, operationId, moveReason)
        {
            Caption = caption;
            Indicators = indicators;
            LeftButtons = leftButtons;
            RightButtons = rightButtons;
            ButtonText = buttonText; 
        }

        public string Caption { get; private set; } 
        public List<TerminalCounterItemInfo> Indicators { get; private set; }
        public List<TerminalCommandCodes> LeftButtons { get; set; }
        public List<TerminalCommandCodes> RightButtons { get; set; }
        public Dictionary<TerminalCommandCodes, string> ButtonText { get; set; }
            
        protected override List<byte[]> Bytes
        {
            get
            {
                // Sub-packets follow the base ones in the order caption, left buttons, right
                // buttons, button texts, indicators. An empty caption or an empty list produces no
                // sub-packet at all.
                List<byte[]> packets = base.Bytes;
                if (!string.IsNullOrEmpty(Caption))
                {
                    packets.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_CAPTION, Caption));
                }
                if (LeftButtons != null && LeftButtons.Count > 0)
                {
                    packets.Add(PacketUtils.CreateSubPacketBytes(SUB_PACKET_LEFT_BUTTONS, PacketCustomizing.CommandsToArray(LeftButtons)));
                }
                if (RightButtons != null && RightButtons.Count > 0)
                {
                    packets.Add(PacketUtils.CreateSubPacketBytes(SUB_PACKET_RIGHT_BUTTONS, PacketCustomizing.CommandsToArray(RightButtons)));
                }
                if (ButtonText != null && ButtonText.Count > 0)
                {
                    // Each dictionary entry becomes its own sub-packet, so three custom texts
                    // yield three sub-packets of type 6.
                    foreach (KeyValuePair<TerminalCommandCodes, string> iterator in ButtonText)
                    {
                        packets.Add(GetButtonTextSubPacket(iterator.Key, iterator.Value));
                    }
                }
                if (Indicators != null && Indicators.Count > 0)
                {
                    foreach (TerminalCounterItemInfo item in Indicators)
                    {
                        TerminalCounterItemInfoHolder.GetIndicatorSubPacket(item, SUB_PACKET_INDICATORS, packets);
                    }
                }
                return packets;
            }
        }

        /// <summary>
        /// Layout: type word at offset 0, length word at 2, button code byte at 4, UTF-8 text from
        /// 5. For the text "OK" the text is 2 bytes, the array is 7 bytes long, and the length word
        /// holds 3, counting the code byte plus the text.
        /// </summary>
        private byte[] GetButtonTextSubPacket(TerminalCommandCodes buttonCode, string textForButton)
        {
            GlobalTypes.TestParams.ArgNotEmpty(textForButton);
            byte[] bytes = Encoding.UTF8.GetBytes(textForButton);
            byte[] subPacketData = new byte[5 + bytes.Length];
            PacketUtils.fillWord(subPacketData, 0, SUB_PACKET_BUTTON_TEXT);
            PacketUtils.fillWord(subPacketData, 2, (short)(sizeof(byte) + bytes.Length));
            // The cast keeps only the low byte of the command code, and parsing reads back a
            // single byte at the same offset.
            PacketUtils.fillByte(subPacketData, 4, (byte)buttonCode);
            PacketUtils.fillBytes(subPacketData, 5, bytes);
            return subPacketData;
        }


        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            // The word at offset 0 is the sub-packet type and picks the case.
            switch (PacketUtils.getWord(subPacketData, 0))
            {
                case SUB_PACKET_CAPTION:
                    Caption = PacketUtils.ExtractString(subPacketData);
                    break;
                case SUB_PACKET_LEFT_BUTTONS:
                    LeftButtons = PacketCustomizing.ArrayToCommands(PacketUtils.ExtractBytes(subPacketData));
                    break;
                case SUB_PACKET_RIGHT_BUTTONS:
                    RightButtons = PacketCustomizing.ArrayToCommands(PacketUtils.ExtractBytes(subPacketData));
                    break;
                case SUB_PACKET_BUTTON_TEXT:
                    // The dictionary is created on the first button-text sub-packet and reused for
                    // the rest. Dictionary.Add throws ArgumentException if the same button code
                    // arrives twice.
                    if (ButtonText == null)
                    {
                        ButtonText = new Dictionary<TerminalCommandCodes, string>();
                    }
                    TerminalCommandCodes buttonCode = (TerminalCommandCodes)PacketUtils.getByte(
                        subPacketData, 4);
                    // The length word also counts the code byte, so one is subtracted: a stored
                    // length of 3 gives 2 text bytes starting at offset 5.
                    string text = PacketUtils.getString(
                        subPacketData, 5, PacketUtils.getWord(subPacketData, 2) - 1);
                    ButtonText.Add(buttonCode, text);
                    break;
                case SUB_PACKET_INDICATORS:
                    // As with ButtonText, the list is created on first use, so several indicator
                    // sub-packets accumulate in arrival order.
                    if (Indicators == null)
                    {
                        Indicators = new List<TerminalCounterItemInfo>();
                    }
                    Indicators.Add(TerminalCounterItemInfoHolder.GetIndicator(subPacketData));
                    break;
                default:
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }
    }
}

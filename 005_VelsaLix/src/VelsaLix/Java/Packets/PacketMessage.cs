/*
 * Carries a text message for the terminal (sMessage) with a caption, confirm and read codes, a
 * show interval and an immediate-show flag. One constructor parses incoming bytes, with
 * DoParseSubPacket storing each field through its property; the other builds a message to send.
 * Bytes always writes the text and the immediate-show flag, and writes the other fields only when
 * they differ from their "not set" values.
 */
namespace VelsaLix.Java.Packets {
    using System;
    using System.Collections.Generic;

    public class PacketMessage : TaxiPacket {
        const short SUB_PACKET_MESSAGE = 0;
        const short SUB_PACKET_CONFIRM_CODE = 1;
        const short SUB_PACKET_READ_CODE = 2;
        const short SUB_PACKET_CAPTION = 3;

        const short SUB_PACKET_SHOW_INTERVAL = 4;
        const short SUB_PACKET_IMMEDIATE_SHOW = 5;

        /// <summary>
        /// A value of -1 means no code. Bytes leaves such codes out, and a parsed packet keeps -1
        /// when the code never arrives.
        /// </summary>
        int confirmCode = -1;
        int readCode = -1;
        String message = "";
        String caption = "";

        /// <summary>
        /// Given in seconds by the sending constructor. Zero or a negative value is not sent.
        /// </summary>
        int showInterval;
        bool immediateShow;


        public PacketMessage(byte[] bytes)
            : base(bytes)
        {
            javaPacketType = JavaPacketType.sMessage;
        }

        /// <summary>
        /// The equality check before assigning changes nothing observable, so this and the other
        /// setters behave as plain assignments.
        /// </summary>
        public int ConfirmCode {
            get
            {
                return confirmCode;
            }
            set
            {
                if (confirmCode != value)
                {
                    confirmCode = value;
                }
            }
        }

        public int ReadCode{
            get
            {
                return readCode;
            }
            set
            {
                if (readCode != value)
                {
                    readCode = value;
                }
            }
        }

        public String Message {
            get
            {
                return message;
            }

            set
            {
                if (message != value)
                {
                    message = value;
                }
            }
        }

        public String Caption {
            get
            {
                return caption;
            }

            set
            {
                if (caption != value)
                {
                    caption = value;
                }
            }
        }

        public int ShowInterval {
            get
            {
                return showInterval;
            }

            set
            {
                if (showInterval != value)                
                {
                    showInterval = value;
                }
            }
        }

        public bool ImmediateShow {
            get
            {
                return immediateShow;
            }

            set
            {
                if (immediateShow != value)                
                {
                    immediateShow = value;
                }
            }
        }


        /// <summary>
        /// A null or empty message becomes "" so a text sub-packet is always sent. The caption is
        /// stored as given, and a null or empty caption is later skipped. reciveCode becomes the
        /// confirm code.
        /// </summary>
        public PacketMessage(String caption, String message, int reciveCode, int readCode, int showIntervalInSeconds, bool immediateShow)
        {
            javaPacketType = JavaPacketType.sMessage;

            this.message = string.IsNullOrEmpty(message) ? "" : message;
            this.caption = caption;
            this.confirmCode = reciveCode;
            this.readCode = readCode;
            this.showInterval = showIntervalInSeconds;
            this.immediateShow = immediateShow;
        }

        protected override List<byte[]> Bytes {
            get {
                List<byte[]> res = base.Bytes;
                // Sent even when empty, so the receiver always gets a message sub-packet.
                res.Add(Communications.Sockets.Packets.PacketUtils.CreateSubPacketStr(SUB_PACKET_MESSAGE, message));
                if (confirmCode != -1)
                {
                    res.Add(Communications.Sockets.Packets.PacketUtils.CreateSubPacketInt32(SUB_PACKET_CONFIRM_CODE, (int)confirmCode));
                }
                if (readCode != -1)
                {
                    res.Add(Communications.Sockets.Packets.PacketUtils.CreateSubPacketInt32(SUB_PACKET_READ_CODE, (int)readCode));
                }
                if (!String.IsNullOrEmpty(caption))
                {
                    res.Add(Communications.Sockets.Packets.PacketUtils.CreateSubPacketStr(SUB_PACKET_CAPTION, caption));
                }

                // A showInterval of 30 sends 30, while 0 sends nothing and leaves the receiver's
                // value at its own default.
                if(showInterval > 0)
                    res.Add(Communications.Sockets.Packets.PacketUtils.CreateSubPacketInt32(SUB_PACKET_SHOW_INTERVAL, (int) showInterval));

                // Always sent as 1 or 0, including when false.
                res.Add(Communications.Sockets.Packets.PacketUtils.CreateSubPacketByte(SUB_PACKET_IMMEDIATE_SHOW, ImmediateShow ? (byte)1 : (byte)0));

                return res;
            }
        }

        /// <summary>
        /// Picks the field by the type word at offset 0 and defers unknown codes to TaxiPacket.
        /// </summary>
        protected override void DoParseSubPacket(byte[] subPacketData) {

            short subPacketType = Communications.Sockets.Packets.PacketUtils.getWord(subPacketData, 0);
            switch (subPacketType)
            {
                case SUB_PACKET_CAPTION:
                    this.Caption = Communications.Sockets.Packets.PacketUtils.ExtractString(subPacketData);
                    break;
                case SUB_PACKET_MESSAGE:
                    this.Message = Communications.Sockets.Packets.PacketUtils.ExtractString(subPacketData);
                    break;
                case SUB_PACKET_CONFIRM_CODE:
                    this.ConfirmCode = Communications.Sockets.Packets.PacketUtils.ExtractInt32(subPacketData);
                    break;
                case SUB_PACKET_READ_CODE:
                    this.ReadCode = Communications.Sockets.Packets.PacketUtils.ExtractInt32(subPacketData);
                    break;

                case SUB_PACKET_SHOW_INTERVAL:
                    this.ShowInterval = Communications.Sockets.Packets.PacketUtils.ExtractInt32(subPacketData);
                    break;

                case SUB_PACKET_IMMEDIATE_SHOW:
                    this.ImmediateShow = Communications.Sockets.Packets.PacketUtils.ExtractBoolean(subPacketData);
                    break;
                default:
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }

        public override String ToString()
        {
            // Appends caption and text after the base description, separated by a slash.
            return String.Format("{0}, msg: {1}/{2}", base.ToString(), this.Caption, this.Message);
        }
    }
}

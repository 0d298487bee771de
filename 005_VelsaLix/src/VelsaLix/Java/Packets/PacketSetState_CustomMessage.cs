/*
 * Builds and reads the state packet that asks a terminal to show a custom message: a caption, a
 * body text, left, middle and right button rows, and labels for individual buttons. When sending,
 * the Bytes property takes the base state's sub-packet list and appends one sub-packet for each
 * field that is filled in. When receiving, DoParseSubPacket handles this class's sub-packet types
 * and passes every other type to the base class. A field that is null or empty is not written, so
 * on the receiving side its property is never assigned.
 */
using System.Collections.Generic;
using System.Text;
using Communications.Sockets.Packets;
using TaxiGlobalTypes.Terminals;
using GlobalTypes;

namespace VelsaLix.Java.Packets
{
	public class PacketSetState_CustomMessage : PacketSetState
	{
		/// <summary>
		/// Type codes written as the leading word of each sub-packet. The switch in
		/// DoParseSubPacket uses the same constants, and any code not listed there goes to the base
		/// class.
		/// </summary>
		private const int SUB_PACKET_LEFT_BUTTONS = 3;
		private const int SUB_PACKET_RIGHT_BUTTONS = 4;
		private const int SUB_PACKET_MESSAGE = 5;
		private const int SUB_PACKET_CAPTION = 6;
		private const int SUB_PACKET_BUTTON_TEXT = 7;
		private const int SUB_PACKET_MIDDLE_BUTTON = 8;

		/// <summary>
		/// Only the caption is checked, through TestParams.ArgNotEmpty. The other arguments are
		/// stored as given and may be null or empty, in which case Bytes leaves them out.
		/// operationId and moveReason go to the base state packet.
		/// </summary>
		public PacketSetState_CustomMessage(string caption, string message, int operationId, List<TerminalCommandCodes> leftButtons, TerminalCommandCodes middleButton, List<TerminalCommandCodes> rightButtons, Dictionary<TerminalCommandCodes, string> buttonText, string moveReason)
			: base(VelsaLix.Terminals.TerminalState.CustomMessage, operationId, moveReason)
		{
			TestParams.ArgNotEmpty(caption);
			Caption = caption;
			Message = message;
			LeftButtons = leftButtons;
			MiddleButton = middleButton;
			RightButtons = rightButtons;
			ButtonText = buttonText;
		}


		public PacketSetState_CustomMessage(byte[] bytes)
			: base(bytes)
		{
		}

		public string Message { get; set;}
		public string Caption { get; set; }
		public List<TerminalCommandCodes> LeftButtons { get; set; }
		public TerminalCommandCodes MiddleButton { get; set; }
		public List<TerminalCommandCodes> RightButtons { get; set; }
		public Dictionary<TerminalCommandCodes, string> ButtonText { get; set;}
		
		/// <summary>
		/// Appends sub-packets in this order: left buttons, right buttons, message, caption, one
		/// button-text sub-packet per dictionary entry, then the middle button. A null or empty
		/// list or string adds nothing.
		/// </summary>
		protected override List<byte[]> Bytes
		{
			get
			{
				List<byte[]> bytes = base.Bytes;

				if (LeftButtons != null && LeftButtons.Count > 0)
				{
					bytes.Add(PacketUtils.CreateSubPacketBytes(SUB_PACKET_LEFT_BUTTONS, PacketCustomizing.CommandsToArray(LeftButtons)));
				}
				if (RightButtons != null && RightButtons.Count > 0)
				{
					bytes.Add(PacketUtils.CreateSubPacketBytes(SUB_PACKET_RIGHT_BUTTONS, PacketCustomizing.CommandsToArray(RightButtons)));
				}
				if (!string.IsNullOrEmpty(Message))
				{
					bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_MESSAGE, Message));
				}
				if (!string.IsNullOrEmpty(Caption))
				{
					bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_CAPTION, Caption));
				}
				if (ButtonText != null)
				{
					foreach (KeyValuePair<TerminalCommandCodes, string> pair in ButtonText)
					{
						bytes.Add(GetButtonTextSubPacket(pair.Key, pair.Value));
					}
				}
				// Unknown means there is no middle button, so nothing is sent.
				if (MiddleButton != TerminalCommandCodes.Unknown)
				{
					bytes.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_MIDDLE_BUTTON, (byte)MiddleButton));
				}
				return bytes;
			}
		}

		/// <summary>
		/// Builds the layout by hand: a 2-byte type, a 2-byte length that covers the code byte plus
		/// the text, 1 byte of button code, then the UTF-8 text. For a 3-byte text the array is
		/// 2+2+1+3 = 8 bytes and the length word is 4. The button code is cast to byte, so only its
		/// low 8 bits are sent.
		/// </summary>
		private byte[] GetButtonTextSubPacket(TerminalCommandCodes buttonCode, string textForButton)
		{
			TestParams.ArgNotEmpty(textForButton);
			byte[] utf8Data = Encoding.UTF8.GetBytes(textForButton);
			byte[] bytes = new byte[sizeof(short) + sizeof(short) + sizeof(byte) + utf8Data.Length];
			PacketUtils.fillWord(bytes, 0, SUB_PACKET_BUTTON_TEXT);
			PacketUtils.fillWord(bytes, sizeof(short), (short)(sizeof(byte) + utf8Data.Length));
			PacketUtils.fillByte(bytes, sizeof(short) + sizeof(short), (byte)buttonCode);
			PacketUtils.fillBytes(bytes, sizeof(short) + sizeof(short) + sizeof(byte), utf8Data);
			return bytes;
		}

		/// <summary>
		/// Chooses the case by the type word at offset 0.
		/// </summary>
		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			int subPacketIndex = PacketUtils.getWord(subPacketData, 0);
			switch (subPacketIndex)
			{
				case SUB_PACKET_CAPTION:
					Caption = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_MESSAGE:
					Message = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_LEFT_BUTTONS:
					LeftButtons = PacketCustomizing.ArrayToCommands(PacketUtils.ExtractBytes(subPacketData));
					break;
				case SUB_PACKET_RIGHT_BUTTONS:
					RightButtons = PacketCustomizing.ArrayToCommands(PacketUtils.ExtractBytes(subPacketData));
					break;
				case SUB_PACKET_MIDDLE_BUTTON:
					MiddleButton = (TerminalCommandCodes)PacketUtils.ExtractByte(subPacketData);
					break;
				case SUB_PACKET_BUTTON_TEXT:
					// The dictionary is created on the first button-text sub-packet, so it stays
					// null if none arrive.
					if (ButtonText == null)
					{
						ButtonText = new Dictionary<TerminalCommandCodes, string>();
					}
					// Reverses GetButtonTextSubPacket. The code is at offset 4, and the text
					// starts at offset 5 with a length equal to the length word minus the code
					// byte: a length word of 4 gives 3 text bytes.
					TerminalCommandCodes buttonCode = (TerminalCommandCodes)PacketUtils.getByte(subPacketData, sizeof(short) + sizeof(short));
					string textForButton = PacketUtils.getString(subPacketData, sizeof(short) + sizeof(short) + sizeof(byte), PacketUtils.getWord(subPacketData, sizeof(short)) - sizeof(byte));
					// Dictionary.Add throws ArgumentException if the same button code arrives
					// twice in one packet.
					ButtonText.Add(buttonCode, textForButton);
					break;
				default:
					base.DoParseSubPacket(subPacketData);
					break;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}, msg: {1}/{2}", base.ToString(), this.Caption, this.Message);
		}
	}
}

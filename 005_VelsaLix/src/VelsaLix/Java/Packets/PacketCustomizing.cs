/*
 * Serves as the shared base for taxi terminal packets that show a caption with left, middle and
 * right command buttons and optional button labels. A packet is built either from raw bytes handed
 * to the base packet or from caption and button values, where the button lists are copied. Its
 * static helpers turn command lists into one-byte-per-code arrays and back, and build
 * labelled-button sub-packets from a type word, a button code and UTF-8 text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TaxiGlobalTypes.Terminals;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
    abstract class PacketCustomizing: TaxiPacket
    {
       
        #region Constructors

        public PacketCustomizing(byte[] bytes)
            : base(bytes)
        {
        }

        public PacketCustomizing(string caption,
                                  List<TerminalCommandCodes> leftButtons,
                                  TerminalCommandCodes middleButton,
                                  List<TerminalCommandCodes> rightButtons,
                                  Dictionary<TerminalCommandCodes, string> buttonText)
        {
            // A null or empty caption is rejected before any property is set.
            if (string.IsNullOrEmpty(caption))
            {
                throw new ArgumentException("Не задан заголовок сообщения");
            }

            Caption = caption;

            // A null list leaves the property null rather than empty; otherwise the items go into
            // a new list, so later changes to the caller's list do not reach this packet.
            if (leftButtons != null)
            {
                LeftButtons = new List<TerminalCommandCodes>();
                foreach (TerminalCommandCodes tsp in leftButtons)
                {
                    LeftButtons.Add(tsp);
                }
            }

            MiddleButton = middleButton;

            if (rightButtons != null)
            {
                RightButtons = new List<TerminalCommandCodes>();
                foreach (TerminalCommandCodes tsp in rightButtons)
                {
                    RightButtons.Add(tsp);
                }
            }

            // The dictionary is kept by reference, not copied like the button lists.
            ButtonText = buttonText;
        }

        #endregion

        #region Public Properties

        public string Caption { get; set; }

        public List<TerminalCommandCodes> LeftButtons { get; set; }

        public TerminalCommandCodes MiddleButton { get; set; }

        public List<TerminalCommandCodes> RightButtons { get; set; }

        public Dictionary<TerminalCommandCodes, string> ButtonText { get; protected set; }

        public short IdLeftButtonsTable { get; set; }

        public int LeftButtonsTableHash { get; set; }

        public short IdRightButtonsTable { get; set; }

        public int RightButtonsTableHash { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Walks from the end so that RemoveAt does not shift entries not yet checked; the caller's
        /// list object itself loses its zero codes.
        /// </summary>
        private static void RemoveEmptyCommands(ref List<TerminalCommandCodes> buttons)
        {
            if (buttons != null)
            {
                for (int i = buttons.Count - 1; i >= 0; i--)
                {
                    if (buttons[i] == 0)
                    {
                        buttons.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Drops zero codes first, then casts each remaining code to one byte, e.g. [3, 0, 7] gives
        /// {3, 7}; a null list gives an empty array.
        /// </summary>
        public static byte[] CommandsToArray(List<TerminalCommandCodes> buttons)
        {
            RemoveEmptyCommands(ref buttons);

            if (buttons == null)
            {
                return new byte[0];
            }

            byte[] bytes = new byte[buttons.Count];

            for (int i = 0; i < buttons.Count; i++)
            {
                bytes[i] = (byte)buttons[i];
            }

            return bytes;
        }

        /// <summary>
        /// Layout is a 2-byte type, a 2-byte length counting the code byte plus the text, the code
        /// byte, then the UTF-8 text; "OK" gives a 7-byte array with length 3.
        /// </summary>
        public static byte[] GetButtonTextSubPacket(short subPacketType, TerminalCommandCodes buttonCode, string textForButton)
        {
            byte[] bytesForButtonText = Encoding.UTF8.GetBytes(textForButton);

            byte[] mediumButtonTextSubPacket = new byte[5 + bytesForButtonText.Length];

            PacketUtils.fillWord(mediumButtonTextSubPacket, 0, subPacketType);
            PacketUtils.fillWord(mediumButtonTextSubPacket, 2, (short)(1 + bytesForButtonText.Length));
            PacketUtils.fillByte(mediumButtonTextSubPacket, 4, (byte)buttonCode);
            PacketUtils.fillBytes(mediumButtonTextSubPacket, 5, bytesForButtonText);

            return mediumButtonTextSubPacket;
        }

        /// <summary>
        /// Null or empty input gives an empty list; zero bytes are kept here, unlike in
        /// CommandsToArray.
        /// </summary>
        public static List<TerminalCommandCodes> ArrayToCommands(byte[] bytes)
        {
            List<TerminalCommandCodes> buttons = new List<TerminalCommandCodes>();

            if ((bytes != null) && (bytes.Length > 0))
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    buttons.Add((TerminalCommandCodes)bytes[i]);
                }
            }

            return buttons;
        }

        #endregion
    }
}

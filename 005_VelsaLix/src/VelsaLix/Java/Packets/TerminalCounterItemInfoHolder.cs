/*
 * Converts a terminal counter indicator to and from the body of a sub-packet.
 * GetIndicatorSubPacket writes a fixed header, two counted groups of zero actions, two
 * length-prefixed UTF-8 texts and an optional height byte. It then appends the sub-packet id, body
 * length and body to the caller's list. GetIndicator reads the same layout from offset 4, after
 * the id and length words, and calls CheckSize before each variable part so a short buffer raises
 * ArgumentException.
 */
using Communications.Sockets.Packets;
using GlobalTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VelsaLix.Java.Packets
{
    public static class TerminalCounterItemInfoHolder
    {
        public static void GetIndicatorSubPacket(VelsaLix.Terminals.TerminalCounterItemInfo indicator, short subPacketId, List<byte[]> bytesForPacket)
        {
            // Only the output list is checked; a null indicator fails on the first property read.
            TestParams.ArgNotNull(bytesForPacket);

            List<byte[]> bytes = new List<byte[]>();

            bytes.Add(PacketUtils.GetByte((byte)indicator.Type));
            bytes.Add(PacketUtils.GetQWord(indicator.Value));

            bytes.Add(PacketUtils.GetByte((byte)indicator.IndicatorInitialState));
            bytes.Add(PacketUtils.GetByte((byte)indicator.IndicatorSignalType));
            bytes.Add(PacketUtils.GetByte((byte)indicator.DeltaType));

            List<byte[]> byteZeroActionsAction = new List<byte[]>();
            List<byte[]> byteZeroActionsActionParam = new List<byte[]>();

            // Actions without a parameter go to one group and actions with one go to another, so
            // their relative order is lost. A, B(5), C is written as A, C then B(5), and
            // GetIndicator rebuilds it as A, C, B(5).
            if (indicator.ZeroActions != null)
            {
                foreach (var item in indicator.ZeroActions)
                {
                    if (!item.Param.HasValue)
                        byteZeroActionsAction.Add(PacketUtils.GetByte((byte)item.Action));
                    else
                    {
                        byteZeroActionsActionParam.Add(PacketUtils.GetByte((byte)item.Action));
                        byteZeroActionsActionParam.Add(PacketUtils.GetDWord(item.Param.Value));
                    }
                }
            }

            bytes.Add(PacketUtils.GetByte((byte)byteZeroActionsAction.Count));
            if (byteZeroActionsAction.Count > 0)
                bytes.AddRange(byteZeroActionsAction);

            // Each parametrised action adds two arrays, an action byte and a four-byte value, so
            // half the list count is the number of actions. The (byte) casts keep only the low 8
            // bits, so a group of 256 actions would be announced as 0.
            bytes.Add(PacketUtils.GetByte((byte)(byteZeroActionsActionParam.Count/2)));
            if (byteZeroActionsActionParam.Count > 0)
                bytes.AddRange(byteZeroActionsActionParam);
            
            {
                if (!string.IsNullOrEmpty(indicator.PreText))
                {
                    byte[] rawPreText = Encoding.UTF8.GetBytes(indicator.PreText);

                    // The two-byte length prefix counts UTF-8 bytes, not characters, and a null or
                    // empty text writes just a zero length.
                    bytes.Add(PacketUtils.GetWord((short)rawPreText.Length));
                    bytes.Add(rawPreText);
                }
                else
                {
                    bytes.Add(PacketUtils.GetWord(0));
                }

                if (!string.IsNullOrEmpty(indicator.PostText))
                {
                    byte[] rawPostText = Encoding.UTF8.GetBytes(indicator.PostText);

                    bytes.Add(PacketUtils.GetWord((short)rawPostText.Length));
                    bytes.Add(rawPostText);
                }
                else
                {
                    bytes.Add(PacketUtils.GetWord(0));
                }

                // byte.MaxValue means no height, and then the byte is left out entirely;
                // GetIndicator treats a body that ends here the same way.
                if (indicator.HeightInPercentsOfScreen != byte.MaxValue)
                {
                    bytes.Add(PacketUtils.GetByte(indicator.HeightInPercentsOfScreen));
                }
            }

            //склеивание
            byte[] resBytes = bytes[0];
            // bytes[0] always exists because the type byte is added first.
            for (int i = 1; i < bytes.Count; i++)
            {
                resBytes = resBytes.Concat(bytes[i]).ToArray();
            }

            bytesForPacket.Add(PacketUtils.GetWord(subPacketId));
            bytesForPacket.Add(PacketUtils.GetWord((short)resBytes.Length));
            bytesForPacket.Add(resBytes);
        }

        private static void CheckSize(byte[] data, int offset, int count)
        {
            // Comparing the remaining length with count avoids computing offset + count. Negative
            // values, such as a text length word with its top bit set, are rejected too.
            if (count < 0 || offset < 0 || data.Length - offset < count)
                throw new ArgumentException("Некорректный размер подпакета индикатора");
        }

        public static VelsaLix.Terminals.TerminalCounterItemInfo GetIndicator(byte[] subPacketData)
        {
            int i = 4;
            // The 13 bytes cover the type, the eight-byte target, the initial state, signal and
            // delta bytes, and the count byte of the parameterless group.
            CheckSize(subPacketData, i, 1 + 8 + 1 + 1 + 1 + 1);
            //выбор типа индикатора
            VelsaLix.Terminals.TerminalCounterItemInfoType indicatorType = (VelsaLix.Terminals.TerminalCounterItemInfoType)(PacketUtils.getByte(subPacketData, i++));
            //целевое значение
            long target = PacketUtils.getQWord(subPacketData, i); i += 8;

            //начальное состояние
            VelsaLix.Terminals.IndicatorInitialStateType initialState = (VelsaLix.Terminals.IndicatorInitialStateType)(PacketUtils.getByte(subPacketData, i++));

            //подача сигнала о достижении 
            VelsaLix.Terminals.IndicatorSignalType signalType = (VelsaLix.Terminals.IndicatorSignalType)(PacketUtils.getByte(subPacketData, i++));

            //тип изменения значений
            VelsaLix.Terminals.IndicatorDeltaType deltaType = (VelsaLix.Terminals.IndicatorDeltaType)(PacketUtils.getByte(subPacketData, i++));

            List<VelsaLix.Terminals.ZeroAction> zeroActions = new List<VelsaLix.Terminals.ZeroAction>();

            int byteZeroActionsActionSize = PacketUtils.getByte(subPacketData, i);
            i++;
            // Each check reaches one field ahead. Here it covers the actions plus the next count
            // byte. Below, it covers five bytes per parametrised action plus the pre-text length
            // word, then the pre-text plus the post-text length word.
            CheckSize(subPacketData, i, byteZeroActionsActionSize + 1);
            for (int j = 0; j < byteZeroActionsActionSize; j++)
            {
                VelsaLix.Terminals.ZeroActionType actionType = (VelsaLix.Terminals.ZeroActionType)PacketUtils.getByte(subPacketData, i);
                i++;

                zeroActions.Add(new VelsaLix.Terminals.ZeroAction(actionType));
            }

            int byteZeroActionsActionParamSize = PacketUtils.getByte(subPacketData, i);
            i++;
            CheckSize(subPacketData, i, byteZeroActionsActionParamSize * 5 + 2);
            for (int j = 0; j < byteZeroActionsActionParamSize; j++)
            {
                VelsaLix.Terminals.ZeroActionType actionType = (VelsaLix.Terminals.ZeroActionType)PacketUtils.getByte(subPacketData, i);
                i++;
                int value = PacketUtils.getDWord(subPacketData, i);
                i += 4;

                zeroActions.Add(new VelsaLix.Terminals.ZeroAction(actionType, value));
            }

            //надпись перед значением
            int textSize = PacketUtils.getWord(subPacketData, i);
            i += 2;
            CheckSize(subPacketData, i, textSize);
            CheckSize(subPacketData, i + textSize, 2);
            string preText = "";
            if (i > 0)
            {
                preText = PacketUtils.getString(subPacketData, i, textSize);
                i += textSize;
            }

            //надпись после значения
            textSize = PacketUtils.getWord(subPacketData, i);
            i += 2;
            CheckSize(subPacketData, i, textSize);
            string postText = "";
            if (i > 0)
            {
                postText = PacketUtils.getString(subPacketData, i, textSize);
                i += textSize;
            }

            byte heightInPercentsOfScreen = byte.MaxValue;
            // The height byte is optional, so a body that ends after the post-text keeps
            // byte.MaxValue, the value the writer uses for no height.
            if (i < subPacketData.Length)
            {
                heightInPercentsOfScreen = PacketUtils.getByte(subPacketData, i); 
                i++;
            }

            VelsaLix.Terminals.TerminalCounterItemInfo t = new VelsaLix.Terminals.TerminalCounterItemInfo(preText, target, postText, initialState);
            t.Type = indicatorType;
            t.DeltaType = deltaType;
            t.HeightInPercentsOfScreen = heightInPercentsOfScreen;
            t.IndicatorSignalType = signalType;
            t.ZeroActions = zeroActions;

            return t;
        }
    }
}

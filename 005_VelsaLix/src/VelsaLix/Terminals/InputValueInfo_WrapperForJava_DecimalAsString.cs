/*
 * Writes and reads a decimal-as-string input value in binary form. After the base fields it adds a
 * 4-byte MaxSize and uses an 8-byte double for the default value. ExtractItem reads back the base
 * values, then MaxSize, then the default.
 */
using System;
using Communications.Sockets.Packets;
using GlobalTypes;

namespace VelsaLix.Terminals
{
    public class InputValueInfo_WrapperForJava_DecimalAsString : InputValueInfo_WrapperForJava
    {
        public InputValueInfo_WrapperForJava_DecimalAsString(InputValueInfo inputValue) : base(inputValue) { }

        /// <summary>
        /// The extra 4 bytes hold the MaxSize written by FillData.
        /// </summary>
        protected override int GetDataLenght()
        {
            return base.GetDataLenght() +
                4;
        }

        /// <summary>
        /// The default value is a double, so it takes 8 bytes.
        /// </summary>
        protected override int GetDefaultValueLenght()
        {
            return 8;
        }

        protected override void FillData(byte[] data, ref int offset)
        {
            base.FillData(data, ref offset);
            // The cast requires inputValue to be an InputValueInfoString; otherwise it throws
            // InvalidCastException.
            PacketUtils.fillDWord(data, offset, ((InputValueInfoString)inputValue).MaxSize); offset += 4;
        }

        protected override void FillDefaultData(byte[] data, ref int offset)
        {
            // DefaultValue must hold a boxed Double; any other type makes this unboxing cast
            // throw.
            PacketUtils.fillQWord(data, offset, BinUtils.DoubleToInt64Bits((Double)inputValue.DefaultValue)); offset += 8;
        }

        /// <summary>
        /// Advances offset past every field it reads, so the caller can go on to the next item in
        /// the same buffer.
        /// </summary>
        static public InputValueInfoDecimalAsString ExtractItem(byte[] data, ref int offset)
        {
            InputValueType valueType;
            Int32 inputValueIndex;
            String prompt;
            GetBaseValues(data, ref offset, out valueType, out inputValueIndex, out prompt);

            Int32 maxSize = PacketUtils.getDWord(data, offset); offset += 4;
            Double defaultValue = PacketUtils.getDouble(data, offset); offset += 8;
            return new InputValueInfoDecimalAsString(inputValueIndex, prompt, maxSize, defaultValue);
        }
    }
}

/*
 * Serializes and parses the selector kind of input value for the Java-side packet format. The
 * default value is written as a 2-byte length plus UTF-8 bytes. After the base data come one byte
 * for whether several items may be chosen, then each list item as a length-prefixed key followed
 * by a length-prefixed text. GetDataLenght and the fill methods must agree on this layout byte for
 * byte.
 */
using System.Collections.Generic;
using System.Text;
using Communications.Sockets.Packets;
using GlobalTypes;

namespace VelsaLix.Terminals
{
    public class InputValueInfo_WrapperForJava_Selector : InputValueInfo_WrapperForJava
    {
        private byte[] defaultValue;

        public InputValueInfo_WrapperForJava_Selector(InputValueInfoSelector inputValue)
            : base(inputValue)
        {
            // The default value is cast to string and encoded once, so its length and its bytes
            // stay consistent between sizing and filling.
            defaultValue = Encoding.UTF8.GetBytes((string)inputValue.DefaultValue);
        }

        protected override int GetDataLenght()
        {
            InputValueInfoSelector inputValueSelector = (InputValueInfoSelector)inputValue;
            // Starts at 1 for the multi-select flag, and each item adds two 2-byte lengths plus
            // the UTF-8 byte counts. For example, key "7" with text "Red" adds 2+1+2+3 = 8, making
            // 9 for a one-item list. Byte counts are used rather than character counts, so
            // non-ASCII text takes more than one byte per character.
            int listValuesLength = 1;
            if (inputValueSelector.ListValues != null)
            {
                foreach (IdString item in inputValueSelector.ListValues)
                {
                    listValuesLength += 2 + Encoding.UTF8.GetBytes(item.KeyValue).Length + 2 + Encoding.UTF8.GetBytes(item.StringValue).Length;
                }
            }
            return base.GetDataLenght() + listValuesLength;
        }

        protected override int GetDefaultValueLenght()
        {
            return 2 + defaultValue.Length;
        }

        protected override void FillDefaultData(byte[] data, ref int offset)
        {
            // Lengths are written as 16-bit words.
            PacketUtils.fillWord(data, offset, (short)defaultValue.Length);
            offset = offset + 2;

            PacketUtils.fillBytes(data, offset, defaultValue);
            offset = offset + defaultValue.Length;
        }

        protected override void FillDataAfterDefaultValue(byte[] result, ref int offset)
        {
            base.FillDataAfterDefaultValue(result, ref offset);
            InputValueInfoSelector inputValueSelector = (InputValueInfoSelector)inputValue;

            PacketUtils.fillByte(result, offset, inputValueSelector.AllowMultiSelect ? (byte)1 : (byte)0);
            offset = offset + 1;

            if (inputValueSelector.ListValues != null)
            {
                foreach (IdString item in inputValueSelector.ListValues)
                {
                    PacketUtils.fillWord(result, offset, (short)Encoding.UTF8.GetBytes(item.KeyValue).Length);
                    offset = offset + 2;
                    PacketUtils.fillBytes(result, offset, Encoding.UTF8.GetBytes(item.KeyValue));
                    offset = offset + Encoding.UTF8.GetBytes(item.KeyValue).Length;

                    PacketUtils.fillWord(result, offset, (short)Encoding.UTF8.GetBytes(item.StringValue).Length);
                    offset = offset + 2;
                    PacketUtils.fillBytes(result, offset, Encoding.UTF8.GetBytes(item.StringValue));
                    offset = offset + Encoding.UTF8.GetBytes(item.StringValue).Length;
                }
            }
        }


        static public InputValueInfoSelector ExtractItem(byte[] data, ref int offset)
        {
            InputValueType inputValueType;
            int valueId;
            string caption;
            GetBaseValues(data, ref offset, out inputValueType, out valueId, out caption);

            string defaultValue = PacketUtils.ExtractStringLV(data, offset);
            offset = offset + 2 + Encoding.UTF8.GetBytes(defaultValue).Length;

            bool allowMultiSelect = PacketUtils.getByte(data, offset) == 1;
            offset = offset + 1;

            List<IdString> listValues = new List<IdString>();
            // Items are read until the end of the buffer, so the list must be the last thing in
            // the data. Each step advances by 2 plus the UTF-8 byte length of the decoded string.
            while (offset < data.Length)
            {
                string keyValue = PacketUtils.ExtractStringLV(data, offset);
                offset = offset + 2 + Encoding.UTF8.GetBytes(keyValue).Length;
                string stringValue = PacketUtils.ExtractStringLV(data, offset);
                offset = offset + 2 + Encoding.UTF8.GetBytes(stringValue).Length;

                listValues.Add(new IdString(keyValue, stringValue));
            }


            return new InputValueInfoSelector(valueId, caption, defaultValue, listValues, allowMultiSelect);
        }
    }
}

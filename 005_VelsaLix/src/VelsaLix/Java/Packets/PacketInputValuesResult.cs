/*
 * Carries the values a user entered for an operation, keyed by result-value code, in both
 * directions. When building from InputValueInfo, each default value is stored under its code. When
 * serializing, each value is written as a typed sub-packet immediately followed by a value-code
 * sub-packet. Parsing reverses this with a two-step state machine: a typed sub-packet caches the
 * value, and the next value-code sub-packet files it under that code. The operation id travels as
 * a separate sub-packet that may appear anywhere.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;
using VelsaLix.Terminals;

namespace VelsaLix.Java.Packets
{
    public class PacketInputValuesResult : TaxiPacket
    {
        /// <summary>
        /// Sub-packet type tags. Each is read as a word at offset 0 of the sub-packet, and the
        /// payload starts at offset 4.
        /// </summary>
        const short SUB_PACKET_NUMERIC_ITEM = 0x0;
        const short SUB_PACKET_DECIMAL_ITEM = 0x1;
        const short SUB_PACKET_STRING_ITEM = 0x2;
        const short SUB_PACKET_DECIMALASSTRING_ITEM = 0x3;
        const short SUB_PACKET_ID_OPERATION = 0x4;
        const short SUB_PACKET_BOOLEAN_ITEM = 0x5;
        const short SUB_PACKET_VALUE_CODE = 0x64;

        /// <summary>
        /// Value read from the last typed sub-packet, kept until its value-code sub-packet arrives.
        /// </summary>
        object value;
        /// <summary>
        /// True between a typed sub-packet and the sub-packet that should carry its code.
        /// </summary>
        bool secondStep;

        Dictionary<int, object> inputResults = new Dictionary<int, object>();

        public PacketInputValuesResult(byte[] bytes)
            : base(bytes)
        {
            javaPacketType = JavaPacketType.cInputValues;
        }

        public PacketInputValuesResult(int idOperation, List<InputValueInfo> inputValuesInfo)
            : base()
        {
            // Duplicate ResultValueCode entries make Dictionary.Add throw, so every code in the
            // list must be unique.
            if (inputValuesInfo == null)
            {
                throw new ArgumentException("Не переданы введёные значения");
            }

            javaPacketType = JavaPacketType.cInputValues;

            IdOperation = idOperation;

            foreach (InputValueInfo info in inputValuesInfo)
            {
                inputResults.Add(info.ResultValueCode, info.DefaultValue);
            }
        }

        public Dictionary<int, object> InputResults
        {
            get
            {
                return inputResults;
            }
        }

        public int IdOperation { get; set; }

        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            // Checked before the state machine and without touching secondStep, so an id arriving
            // between a value and its code does not break the pair.
            if (PacketUtils.getWord(subPacketData, 0) == SUB_PACKET_ID_OPERATION)
            {
                IdOperation = PacketUtils.ExtractInt32(subPacketData);

                return;
            }

            if (secondStep == false)
            {
                switch (PacketUtils.getWord(subPacketData, 0))
                {
                    case SUB_PACKET_NUMERIC_ITEM:
                        {
                            value = PacketUtils.getDWord(subPacketData, 4);
                            secondStep = true;

                            break;
                        }
                    case SUB_PACKET_DECIMAL_ITEM:
                        {
                            value = GlobalTypes.BinUtils.Int64BitsToDouble(PacketUtils.getQWord(subPacketData, 4));
                            secondStep = true;

                            break;
                        }
                    case SUB_PACKET_STRING_ITEM:
                        {
                            // The string length is taken from the word at offset 2.
                            value = PacketUtils.getString(subPacketData, 4, PacketUtils.getWord(subPacketData, 2));
                            secondStep = true;

                            break;
                        }
                    case SUB_PACKET_BOOLEAN_ITEM:
                        {
                            // Only a byte equal to 1 gives true; any other value gives false.
                            value = (PacketUtils.getByte(subPacketData, 4) == 1);
                            secondStep = true;

                            break;
                        }
                    case SUB_PACKET_DECIMALASSTRING_ITEM:
                        {
                            // Decoded exactly like the decimal item, so the stored value is a
                            // double, not a string.
                            value = GlobalTypes.BinUtils.Int64BitsToDouble(PacketUtils.getQWord(subPacketData, 4));
                            secondStep = true;

                            break;
                        }
                    default:
                        {
                            base.DoParseSubPacket(subPacketData);
                            
                            break;
                        }
                }
            }
            else
            {
                // The cached value is filed under the code that follows it. A repeated code throws
                // from Dictionary.Add. Any other sub-packet goes to the base parser, and the
                // cached value is not stored.
                if (PacketUtils.getWord(subPacketData, 0) == SUB_PACKET_VALUE_CODE)
                {
                    int valueCode = PacketUtils.getDWord(subPacketData, 4);

                    inputResults.Add(valueCode, value);
                }
                else
                {
                    base.DoParseSubPacket(subPacketData);
                }

                // Reset in every case, so the next typed sub-packet starts a new pair.
                secondStep = false;
            }
        }

        /// <summary>
        /// Order of the output: the base sub-packets first, then the operation id, then one value
        /// sub-packet and one code sub-packet for each entry. For example, {7: true} becomes
        /// BOOLEAN_ITEM(true) followed by VALUE_CODE(7). Only string, int, double and bool values
        /// are accepted. Null or any other type throws, and the decimal-as-string tag is never
        /// written.
        /// </summary>
        protected override List<byte[]> Bytes
        {
            get
            {
                List<byte[]> result = base.Bytes;

                result.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_ID_OPERATION, IdOperation));
                
                foreach (KeyValuePair<int, object> keyValue in inputResults)
                {
                    if (keyValue.Value is string)
                    {
                        result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_STRING_ITEM, (string)keyValue.Value));
                    }
                    else if (keyValue.Value is int)
                    {
                        result.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_NUMERIC_ITEM, (int)keyValue.Value));
                    }
                    else if (keyValue.Value is double)
                    {
                        result.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_DECIMAL_ITEM, Convert.ToDouble(keyValue.Value)));
                    }
                    else if (keyValue.Value is bool)
                    {
                        result.Add(PacketUtils.CreateSubPacketBoolean(SUB_PACKET_BOOLEAN_ITEM, (bool)keyValue.Value));
                    }
                    else
                    {
                        throw new Exception(string.Format("Неподдерживаемый тип значения: {0}", keyValue.Value == null ? "NULL" : keyValue.Value.GetType().ToString()));
                    }

                    result.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_VALUE_CODE, keyValue.Key));
                }

                return result;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, idOperation: {1}, values: [{2}]", base.ToString(), IdOperation, GetValuesAsString());
        }

        /// <summary>
        /// Joins the entries as "key:value" separated by "; ". For example, {5: 10, 7: "x"} gives
        /// "5:10; 7:x". An empty dictionary gives an empty string.
        /// </summary>
        string GetValuesAsString()
        {
            if(inputResults == null)
            {
                return "NULL";
            }

            string result = string.Empty;

            foreach (KeyValuePair<int, object> keyValue in inputResults)
            {
                result = (string.IsNullOrEmpty(result) ? string.Empty : string.Format("{0}; ", result)) +
                    string.Format("{0}:{1}", keyValue.Key, keyValue.Value);
            }

            return result;
        }
    }
}

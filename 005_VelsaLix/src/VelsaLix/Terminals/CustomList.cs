/*
 * Encodes string-typed input values for the terminal and decodes them back. It also defines a list
 * item that refers to a whole table by its id and a data hash.
 */
namespace VelsaLix.Terminals
{
    using System.Text;
    using TaxiGlobalTypes;
    using GlobalTypes;

    public class InputValueInfo_WrapperForJava_String : InputValueInfo_WrapperForJava
    {
        /// <summary>
        /// The default value as UTF-8 bytes, computed once in the constructor; a DefaultValue that
        /// is not a string yields an empty array.
        /// </summary>
        private byte[] defaultValue;

        public InputValueInfo_WrapperForJava_String(InputValueInfo inputValue)
            : base(inputValue)
        {
            defaultValue = Encoding.UTF8.GetBytes(inputValue.DefaultValue is string ? (string)inputValue.DefaultValue : string.Empty);
        }

        protected override int GetDataLenght()
        {
            // Adds 4 bytes for the MaxSize field that FillData writes after the base data.
            return base.GetDataLenght() + 4;
        }

        protected override void FillData(byte[] data, ref int offset)
        {
            base.FillData(data, ref offset);
            // The cast requires the wrapped value to be an InputValueInfoString. The offset then
            // advances by 4 so that later writes follow this field.
            Communications.Sockets.Packets.PacketUtils.fillDWord(data, offset, ((InputValueInfoString)inputValue).MaxSize);
            offset += 4;
        }

        protected override void FillDefaultData(byte[] data, ref int offset)
        {
            Communications.Sockets.Packets.PacketUtils.fillBytes(data, offset, defaultValue);
            offset += defaultValue.Length;
        }

        protected override int GetDefaultValueLenght()
        {
            return defaultValue.Length;
        }

        public static InputValueInfoString ExtractItem(byte[] data, ref int offset)
        {
            InputValueType iValueType;
            int iValueDataType;
            string iValueCaption;
            GetBaseValues(data, ref offset, out iValueType, out iValueDataType, out iValueCaption);
            int maxSize = Communications.Sockets.Packets.PacketUtils.getDWord(data, offset);
            offset += 4;

            // Everything from the current offset to the end of the array is read as the default
            // string, so this item must be the last thing in the buffer.
            string str = Communications.Sockets.Packets.PacketUtils.getString(data, offset, data.Length - offset);
            return new InputValueInfoString(iValueDataType, iValueCaption, maxSize, str);
        }
    }

    public class CustomListItem_Table : CustomListItem
    {
        /// <summary>
        /// The base fields are fixed at -1, empty text, -1 and Add; only the table id and the hash
        /// vary.
        /// </summary>
        public CustomListItem_Table(TerminalTableId idTable, int dataHash)
            : base(-1, string.Empty, -1, CustomListItemUpdateType.Add)
        {
            IdTable = idTable;
            DataHash = dataHash;
        }
        public TerminalTableId IdTable { get; set; }
        public int DataHash { get; set; }
    }
}

namespace VelsaLix.Java.Packets
{
    using GlobalTypes;
    using System.Collections.Generic;
    using TaxiGlobalTypes.Terminals;
    using Communications.Sockets.Packets;

    
    //48	Сообщение от клиента о том, что пользователь выбрал пункт в списке. В подпакете передаётся id списка, а также то, какую кнопку выбрал пользователь
    //в списке - «Ок» или «Отмена».
    public class PacketClientSelectListItem : PacketSelectAny
    {
        //В подпакете передаётся id списка, а также то, какую кнопку выбрал пользователь в списке - «Ок» или «Отмена».
        private short SUB_PACKET_LIST_ID = 1;
        /// <summary>
        /// These codes are checked before the base class sees the sub-packet, so base sub-packets
        /// using 1 or 2 would be taken as list fields.
        /// </summary>
        private short SUB_PACKET_SELECT_COMMAND_CODE = 2;

        public PacketClientSelectListItem(byte[] bytes)
            : base(bytes)  
        {
        }

        public PacketClientSelectListItem(short idList, List<string> selectedItems, byte selectCommandCode)
            : base(selectedItems)
        {
            ListId = idList;
            SelectCommandCode = selectCommandCode;
        }


        protected override JavaPacketType GetPacketType()
        {
            return JavaPacketType.cClientSelectListItem;
        }

        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            if (PacketUtils.getWord(subPacketData, 0) == SUB_PACKET_LIST_ID)
            {
                // The value starts at offset 4, after the 2-byte type and 2-byte length.
                ListId = PacketUtils.getWord(subPacketData, 4);
            }
            else if (PacketUtils.getWord(subPacketData, 0) == SUB_PACKET_SELECT_COMMAND_CODE)
            {
                SelectCommandCode = PacketUtils.ExtractByte(subPacketData);
            }
            else 
            {
                base.DoParseSubPacket(subPacketData);
            }
        }

        public  short ListId { get; protected set; }
        public byte SelectCommandCode { get; private set; }

        protected override List<byte[]> Bytes
        {
            get
            {
                List<byte[]> packets = base.Bytes;
                // Both fields are always sent, even when left at 0.
                packets.Add(PacketUtils.CreateSubPacketInt16(SUB_PACKET_LIST_ID, ListId));
                packets.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_SELECT_COMMAND_CODE, SelectCommandCode));
                return packets;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, ListId={1}, command={2}", base.ToString(), ListId, SelectCommandCode);
        }
    }
}

/*
 * Serializes a boolean input value for Java terminals as the base fields plus one byte, 1 for true
 * and 0 otherwise. ExtractItem parses that layout back into an InputValueInfoBoolean.
 */
using Communications.Sockets.Packets;

namespace VelsaLix.Terminals
{
	public class InputValueInfo_WrapperForJava_Boolean : InputValueInfo_WrapperForJava
	{
		private byte[] defaultValue;

		public InputValueInfo_WrapperForJava_Boolean(InputValueInfo inputValue)
			: base(inputValue)
		{
			// A default that is null or not a bool becomes 0.
			defaultValue = PacketUtils.GetByte((inputValue.DefaultValue is bool && (bool)inputValue.DefaultValue) ? (byte)1 : (byte)0);
		}

		protected override int GetDataLenght()
		{
			// Adds the one byte that FillData writes after the base fields.
			return base.GetDataLenght() + 1;
		}

		protected override void FillData(byte[] data, ref int offset)
		{
			base.FillData (data, ref offset);
			PacketUtils.fillByte(data, offset, (inputValue.DefaultValue is bool && (bool)inputValue.DefaultValue) ? (byte)1 : (byte)0);
			offset += 1;
		}

		protected override void FillDefaultData(byte[] data, ref int offset)
		{
			PacketUtils.fillBytes(data, offset, defaultValue);
			offset += defaultValue.Length;
		}

		protected override int GetDefaultValueLenght()
		{
			return defaultValue.Length;
		}

		public static InputValueInfoBoolean ExtractItem(byte[] data, ref int offset)
		{
			InputValueType valueType;
			int idInputValue;
			string description;
			GetBaseValues (data, ref offset, out valueType, out idInputValue, out description);
			// Only the exact byte 1 means true; any other value reads as false.
			bool defaultValue = PacketUtils.getByte(data, offset) == 1;
			offset += 1;

			return new InputValueInfoBoolean(idInputValue, description, defaultValue);
		}
	}
}

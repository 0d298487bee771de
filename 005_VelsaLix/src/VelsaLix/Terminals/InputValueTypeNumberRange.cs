/*
 * Writes and reads a number-range input value in a packet. After the common fields come the
 * default, minimum and maximum, each a 4-byte int handled by PacketUtils. ExtractItem reads min
 * and max in the same order FillDataAfterDefaultValue writes them, so the two must change
 * together.
 */
using Communications.Sockets.Packets;
using VelsaLix.Terminals;

namespace VelsaLix.Terminals
{
	public class InputValueInfo_WrapperForJava_NumberRange : InputValueInfo_WrapperForJava
	{
		public InputValueInfo_WrapperForJava_NumberRange(InputValueInfoNumberRange inputValue)
			: base(inputValue)
		{
		}

		//Возвращаемое расстояние этой части, начиная со значения Id
		protected override int GetDataLenght()
		{
			// Adds two ints for MinValue and MaxValue to the base length, which is 8 more bytes.
			return base.GetDataLenght() + sizeof(int) + sizeof(int);
		}

		//-------------------------------------------------------------
		protected override int GetDefaultValueLenght()
		{
			return sizeof(int);
		}

		//-------------------------------------------------------------
		protected override void FillDataAfterDefaultValue(byte[] result, ref int offset)
		{
			base.FillDataAfterDefaultValue(result, ref offset);
			InputValueInfoNumberRange val = (InputValueInfoNumberRange)this.inputValue;
			// The offset is shared with the caller by ref and advanced past each field, so the
			// next writer continues after it.
			PacketUtils.fillDWord(result, offset, val.MinValue);
			offset += sizeof(int);
			PacketUtils.fillDWord(result, offset, val.MaxValue);
			offset += sizeof(int);

		}

		//------------------------------------------------------------------------
		public static InputValueInfoNumberRange ExtractItem(byte[] data, ref int offset)
		{
			InputValueType inputValueType;
			int resultValueCode;
			string valueCaption;
			GetBaseValues(data, ref offset, out inputValueType, out resultValueCode, out valueCaption);

			int defaultValue = PacketUtils.getDWord(data, offset);
			offset += sizeof(int);
			int minValue = PacketUtils.getDWord(data, offset);
			offset += sizeof(int);
			int maxValue = PacketUtils.getDWord(data, offset);
			offset += sizeof(int);
			// On return, offset points 12 bytes past the base fields, at the start of the next
			// item.
			return new InputValueInfoNumberRange(resultValueCode, valueCaption, defaultValue, minValue, maxValue);
		}
	}

	public class InputValueInfoNumberRange : InputValueInfo
	{
		public InputValueInfoNumberRange(int resultValueCode, string valueCaption, int defaultValue, int minValue, int maxValue)
			: base(resultValueCode, InputValueType.NumberRange, valueCaption, defaultValue)
		{
			MinValue = minValue;
			MaxValue = maxValue;
		}
		public int MinValue { get; set; }
		public int MaxValue { get; set; }
	}
}

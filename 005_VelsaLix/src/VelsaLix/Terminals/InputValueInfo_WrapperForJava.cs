/*
 * Serializes an input-value description as a type byte, 4-byte result code, 2-byte caption length,
 * UTF-8 caption, then a default value. GetInputValueInfo sizes the array from GetDataLenght and
 * fills it through three overridable steps, so a subclass that adds data must enlarge the length
 * to match. ExtractItem reads the same layout back into an InputValueInfoNumber.
 */
using System;
using System.Text;
using Communications.Sockets.Packets;
using GlobalTypes;
using VelsaLix.Java.Packets;

namespace VelsaLix.Terminals
{
	public class InputValueInfo_WrapperForJava
	{
		protected InputValueInfo inputValue;

		public InputValueInfo_WrapperForJava(InputValueInfo inputValue)
		{
			this.inputValue = inputValue;
		}

		protected virtual int GetDataLenght()
		{
			// 7 is the type byte plus result code plus caption length word; for example, caption
			// "AB" with a Numeric value gives 7 + 2 + 4 = 13 bytes.
			return 7 + Encoding.UTF8.GetBytes(inputValue.ValueCaption).Length + GetDefaultValueLenght();
		}

		public byte[] GetInputValueInfo()
		{
			byte[] data = new byte[GetDataLenght()];

			int offset = 0;

			FillData(data, ref offset);
			FillDefaultData(data, ref offset);
			FillDataAfterDefaultValue(data, ref offset);

			return data;
		}

		protected virtual void FillData(byte[] data, ref int offset)
		{
			data[offset++] = (byte)inputValue.InputValueType;
			PacketUtils.fillDWord(data, offset, inputValue.ResultValueCode);
			offset += 4;

			byte[] captBytes = Encoding.UTF8.GetBytes(inputValue.ValueCaption);
			PacketUtils.fillWord(data, offset, (short)captBytes.Length);
			offset += 2;
			PacketUtils.fillBytes(data, offset, captBytes);
			offset += captBytes.Length;
		}

		protected virtual void FillDefaultData(byte[] data, ref int offset)
		{
			if (inputValue.InputValueType == InputValueType.Decimal)
			{
				// Decimal defaults must be a boxed double; they go out as the 8-byte pattern from
				// BinUtils.DoubleToInt64Bits.
				PacketUtils.fillQWord(data, offset, BinUtils.DoubleToInt64Bits((double)inputValue.DefaultValue));
				offset += 8;
			}
			else if (inputValue.InputValueType != InputValueType.Delimiter && inputValue.InputValueType != InputValueType.Group)
			{
				// All types except Decimal, Delimiter and Group get 4 bytes: the default if it is
				// an int, otherwise 0.
				PacketUtils.fillDWord(data, offset, (inputValue.DefaultValue is int) ? (int)inputValue.DefaultValue : 0);
				offset += 4;
			}
		}

		protected virtual void FillDataAfterDefaultValue(byte[] result, ref int offset)
		{ }

		protected virtual int GetDefaultValueLenght()
		{
			if (inputValue.InputValueType == InputValueType.Group)
				return 0;
			else if (inputValue.InputValueType == InputValueType.Delimiter)
				return 0;
			else if (inputValue.InputValueType == InputValueType.Decimal)
				return 8;
			else
				return 4;
		}

		protected static void GetBaseValues(byte[] data, ref int offset, out InputValueType inputValueType, out int resultValueCode, out string caption)
		{
			inputValueType = (InputValueType)PacketUtils.getByte(data, offset);
			offset += 1;

			resultValueCode = PacketUtils.getDWord(data, offset);
			offset += 4;

			caption = PacketUtils.ExtractStringLV(data, offset);
			offset += 2 + PacketUtils.getWord(data, offset);
		}

		public static InputValueInfoNumber ExtractItem(byte[] data, ref int offset)
		{
			InputValueType itemType;
			int resultValueCode;
			string caption;

			GetBaseValues(data, ref offset, out itemType, out resultValueCode, out caption);
			object defaultValue = null;

			// Only Decimal and Numeric defaults are read; for other types the offset stays just
			// after the caption.
			if (itemType == InputValueType.Decimal)
			{
				defaultValue = PacketUtils.getDouble(data, offset);
				offset += 8;
			}
			else if (itemType == InputValueType.Numeric)
			{
				defaultValue = PacketUtils.getDWord(data, offset);
				offset += 4;
			}

			return new InputValueInfoNumber(resultValueCode, itemType, caption, defaultValue);
		}
	}
}

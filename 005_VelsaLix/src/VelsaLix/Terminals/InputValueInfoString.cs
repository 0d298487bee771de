/*
 * Input field description for string values with a maximum size; the protected constructor lets
 * subclasses pick another value type, while the public one fixes String.
 */
using GlobalTypes;

namespace VelsaLix.Terminals
{
	public class InputValueInfoString : InputValueInfo
	{
		protected InputValueInfoString(int resultValueCode, InputValueType inputValueType, string valueCaption, int maxSize, object defaultValue)
			: base(resultValueCode, inputValueType, valueCaption, defaultValue)
		{
			TestParams.ArgPositive(maxSize);

			MaxSize = maxSize;
		}

		public InputValueInfoString(int resultValueCode, string valueCaption, int maxSize, object defaultValue)
			: this(resultValueCode, InputValueType.String, valueCaption, maxSize, defaultValue)
		{ }

		public int MaxSize { get; private set; }
	}
}

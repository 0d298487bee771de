/*
 * Describes a yes/no input value by passing InputValueType.Boolean to the base with the given
 * code, caption and default.
 */
using System;

namespace VelsaLix.Terminals
{
	public class InputValueInfoBoolean : InputValueInfo
	{
		public InputValueInfoBoolean(int resultValueCode,
										 string valueCaption,
										 object defaultValue)
			: base(resultValueCode, InputValueType.Boolean, valueCaption, defaultValue)
		{
		}
	}
}

/*
 * Two InputValueInfo subclasses. One is a number input whose constructor accepts only the Decimal,
 * Numeric, Delimiter or Group types; the other is a group entry fixed to the Group type with a
 * null default value.
 */
using System;

using GlobalTypes;

namespace VelsaLix.Terminals
{
    public class InputValueInfoNumber : InputValueInfo
    {
        public InputValueInfoNumber
            (int resultValueCode, InputValueType inputValueType, string valueCaption, object defaultValue)
            : base(resultValueCode, inputValueType, valueCaption, defaultValue)
        {
            // Checked after the base constructor has already run.
            TestParams.ArgTrue(new bool[] { inputValueType == InputValueType.Decimal || inputValueType == InputValueType.Numeric || inputValueType == InputValueType.Delimiter || inputValueType == InputValueType.Group });
        }
    }

    public class InputValueInfoGroup : InputValueInfo
    {
        public InputValueInfoGroup
            (int resultValueCode, string valueCaption)
            : base(resultValueCode, InputValueType.Group, valueCaption, null)
        {
        }
    }
}

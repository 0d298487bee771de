/*
 * An input value of type Delimiter that carries only a result code, with empty text and null as
 * the last base argument.
 */
using System;

namespace VelsaLix.Terminals
{
    /// <summary>
    /// Разделитель полей ввода ExtraHT
    /// </summary>
    public class InputValueInfoDelimeter: InputValueInfo
    {
        public InputValueInfoDelimeter(int resultValueCode)
            : base(resultValueCode, InputValueType.Delimiter, String.Empty, null)
        {
        }
    }
}

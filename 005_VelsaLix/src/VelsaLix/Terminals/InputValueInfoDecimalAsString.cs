/*
 * Defines a string input value tagged DecimalAsString. Its caption, code, maximum size and double
 * default go to the base unchanged.
 */
using Communications.Sockets.Packets;
using VelsaLix.Java.Packets;

namespace VelsaLix.Terminals
{
    public class InputValueInfoDecimalAsString : InputValueInfoString
    {
        public InputValueInfoDecimalAsString(int resultValueCode, string valueCaption, int maxSize, double defaultValue)
            : base(resultValueCode, InputValueType.DecimalAsString, valueCaption, maxSize, defaultValue) { }
    }
}

using System;
using GlobalTypesWM;

namespace GlobalTypes
{
    /// <summary>
    /// Exception whose MessageSer form carries ser_prefix, so a receiver can tell its text apart
    /// from other error text.
    /// </summary>
    public class UserException : Exception
    {
        /// <summary>
        /// серверный префикс, определяющий что строка является строковым представлением USER EXCEPTION
        /// </summary>
        public static readonly string ser_prefix = string.Format("{0}{1}", (char)0x75, (char)0x22B);
        /// <summary>
        /// Must equal ser_prefix.Length, which is 2 because the prefix is built from two chars.
        /// </summary>
        public const int len_ser_prefix = 2;//длина серверного префикса

        /// <summary>
        /// сообщение об ошибке со спец. префиксом
        /// </summary>
        public string MessageSer
        {
            get
            {
                return string.Format("{0}{1}", ser_prefix, Message);
            }
        }

        public UserException() : base() 
        {
        }
        /// <summary>
        /// With args, a bad format or a missing argument throws FormatException here; a single
        /// string picks the string overload, so braces in it are kept as is.
        /// </summary>
        public UserException(string format_message, params object[] args) 
            : this(string.Format(format_message, args)) 
        { 
        }
        public UserException(string message) : base(message) 
        { 
        }
        public UserException(string message, Exception innerException) 
            : base(message, innerException) 
        { 
        }

        /// <summary>
        /// полчить сообщение ошибки без специального префикса USER EXCEPTION
        /// </summary>
        /// <param name="message_str"></param>
        /// <returns></returns>
        public static string GetMessageWithoutPrefix(string message_str)
        {
            // Drops the first len_ser_prefix characters whatever they are; a string shorter than
            // that throws ArgumentOutOfRangeException, and null throws NullReferenceException.
            return message_str.Substring(len_ser_prefix, message_str.Length - len_ser_prefix);
        }
    }
}

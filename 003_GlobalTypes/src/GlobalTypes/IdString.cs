using System;
using System.Collections;
using System.Collections.Generic;

namespace GlobalTypes
{
    /// <summary>
    /// Класс для внутренней реализации ключей и их строковых значений
    /// </summary>
    public class IdString : IComparable
    {
        #region Поля

        public string KeyValue { get; set; }

        /// <summary>
        /// Convert KeyValue to int and return it.
        /// If KeyValue equal null or empty then its return 0.
        /// If KeyValue don't convert to int its return FormatException.
        /// </summary>
        public int KeyValueAsInt
        {
            get
            {
                int key_value = 0;

                // Null or empty key gives 0. Any parse failure, including values outside Int32
                // range, becomes FormatException with the original as inner exception.
                try { key_value = string.IsNullOrEmpty(KeyValue) ? 0 : Int32.Parse(KeyValue); }
                catch (Exception ex)
                {
                    throw new FormatException(string.Format("Не удалось \"{0}\" конвертировать в число", KeyValue), ex);
                }

                return key_value;
            }
        }
        public string StringValue { get; set; }
        public string ShortStringValue { get; set; }

        public int Tag { get; set; }
        public int Tag2 { get; set; }
        #endregion

        #region Конструкторы

        public IdString(string keyValue, string stringValue)
        {
            StringValue = stringValue;
            KeyValue = keyValue;
        }

        #endregion

        public override string ToString()
        {
            // Fields joined by "~", nulls shown as empty: key "5", text "A", rest unset gives
            // "5~A~~0~0".
            return string.Format("{0}~{1}~{2}~{3}~{4}", KeyValue, StringValue, ShortStringValue, Tag, Tag2);
        }

        // Операторы обявлены с учетом true:
        // 1) (IdString)null != null       ->  false
        // 2) null != (IdString)null       ->  false
        // 3) x != null                    ->  true
        public static bool operator ==(IdString a, IdString b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                // Past this point both are non-null, and keys compare ordinally with case, unlike
                // Equals(object).
                return false;
            }

            // Return true if KeyValue match:
            return a.KeyValue == b.KeyValue;
        }

        public static bool operator !=(IdString a, IdString b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // If parameter is null, return false.
            if (System.Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            // If parameter cannot be cast to IdString return false.
            IdString id_string = obj as IdString;
            if (System.Object.ReferenceEquals(id_string, null))
            {
                return false;
            }

            // Ignores case, unlike == and Equals(IdString); throws NullReferenceException when
            // this KeyValue is null.
            return KeyValue.Equals(id_string.KeyValue, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Compares keys ordinally with case. List.Contains does not call this overload.
        /// </summary>
        public bool Equals(IdString p)
        {
            // If parameter is null return false:
            if ((object)p == null)
            {
                return false;
            }

            // Return true if KeyValue match:
            return (KeyValue == p.KeyValue);
        }

        public override int GetHashCode()
        {
            // Throws NullReferenceException when KeyValue is null.
            return KeyValue.GetHashCode();
        }

        #region Члены IComparer

        public virtual int CompareTo(object obj)
        {
            IdString id_string = obj as IdString;

            // Uses the overloaded !=, which is false for null, so a null argument or another type
            // throws ArgumentException.
            if (id_string != null)
            {
                // Culture-sensitive string comparison; a null KeyValue on the other item sorts
                // before any key.
                return KeyValue.CompareTo(id_string.KeyValue);
            }
            else
            {
                throw new ArgumentException("Объект не является типом IdString");
            }
        }
        #endregion
    }
}

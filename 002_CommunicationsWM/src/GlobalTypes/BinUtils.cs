using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace GlobalTypes
{
    /// <summary>
    /// Класс для работы с двоичными данными
    /// </summary>
    public static class BinUtils
    {
        #region Заполнение элемента массива

        /// <summary>
        /// Запись bytes в buf начиная с offset
        /// </summary>
        /// <param name="data">массив байт</param>
        /// <param name="offset">смещение</param>
        /// <param name="value">элемент</param>
        public static void FillBytes(byte[] data, int offset, byte value)
        {
            data[offset] = value;
        }

        /// <summary>
        /// Запись bytes в buf начиная с offset
        /// </summary>
        /// <param name="data">массив байт</param>
        /// <param name="offset">смещение</param>
        /// <param name="value">двоичные данные</param>
        public static void FillBytes(byte[] data, int offset, byte[] value)
        {
            // Bounds are checked before any byte is written, so on failure the target array is
            // left unchanged.
            if (data.Length < offset + value.Length)
            {
                throw new Exception("Несоответствие размерности параметров");
            }
            for (int i = 0; i < value.Length; i++)
            {
                data[offset + i] = value[i];
            }
        }

        /// <summary>
        /// Запись bytes в buf начиная с offset
        /// </summary>
        /// <param name="data">массив в который записываем</param>
        /// <param name="offset">смещение в массиве с которого записываем</param>
        /// <param name="value">значение</param>
        /// <param name="valueOffset">начальная позиция для записи в value</param>
        /// <param name="count">кол-во элементов записи</param>
        public static void FillBytes(byte[] data, int offset, byte[] value, int valueOffset, int count)
        {
            // Both the target range and the source range are checked, so a short source cannot
            // leave a half-copied target.
            if (offset + count > data.Length || valueOffset + count > value.Length)
            {
                throw new Exception("Несоответствие размерности параметров");
            }
            for (int i = 0; i < count; i++)
            {
                data[offset + i] = value[valueOffset + i];
            }
        }

        /// <summary>
        /// Заполнение двумя байтами
        /// </summary>
        /// <param name="data">массив данных</param>
        /// <param name="offset">смещение</param>
        /// <param name="value">двубайтовое значение</param>
        public static void FillBytes(byte[] data, int offset, short value)
        {
            // BitConverter returns bytes in machine order, which is little-endian on the supported
            // devices; reading them backwards gives big-endian, e.g. 0x1234 becomes 12 34.
            byte[] temp = BitConverter.GetBytes(value);
            for (int i = 0; i < temp.Length; i++)
            {
                // This writes without a bounds check, so an offset within two bytes of the end
                // throws IndexOutOfRangeException.
                data[offset + i] = temp[1 - i];
            }
        }

        /// <summary>
        /// Заполнение четырьмя байтами
        /// </summary>
        /// <param name="data">массив данных</param>
        /// <param name="offset">смещение</param>
        /// <param name="value">четырехбайтовое значение</param>
        public static void FillBytes(byte[] data, int offset, int value)
        {
            // Same byte reversal as for short, e.g. 0x01020304 becomes 01 02 03 04.
            byte[] temp = BitConverter.GetBytes(value);
            for (int i = 0; i < temp.Length; i++)
            {
                data[offset + i] = temp[3 - i];
            }
        }

        /// <summary>
        /// Заполнение восемью байтами
        /// </summary>
        /// <param name="data">массив данных</param>
        /// <param name="offset">смещение</param>
        /// <param name="value">длинное значение</param>
        public static void FillBytes(byte[] data, int offset, long value)
        {
            // Same byte reversal for 8 bytes; doubles travel this way too, as their raw IEEE 754
            // bits.
            byte[] temp = BitConverter.GetBytes(value);
            for (int i = 0; i < temp.Length; i++)
            {
                data[offset + i] = temp[7 - i];
            }
        }

        #endregion
        #region Извлечение из массива байт

        /// <summary>
        /// Получить байты из long
        /// </summary>
        /// <param name="value">длинное значение</param>
        /// <returns>массив байт</returns>
        public static byte[] GetBytes(long value)
        {
            byte[] result = new byte[8];
            FillBytes(result, 0, value);

            return result;
        }

        /// <summary>
        /// Переводит Double в Int64
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int64 DoubleToInt64Bits(double value)
        {
            // Reinterprets the double's bits without converting the number, so 1.0 becomes
            // 0x3FF0000000000000 rather than 1.
            return BitConverter.ToInt64(BitConverter.GetBytes(value), 0);
        }

        /// <summary>
        /// Переводит Long в Double
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Double Int64BitsToDouble(long value)
        {
            // Inverse of DoubleToInt64Bits; any bit pattern is accepted, including ones that
            // decode to NaN.
            return BitConverter.ToDouble(BitConverter.GetBytes(value), 0);
        }

        /// <summary>
        /// Получить байты из double
        /// </summary>
        /// <param name="value">длинное значение</param>
        /// <returns>массив байт</returns>
        public static byte[] GetBytes(double value)
        {
            // A double is written as its 64-bit pattern in big-endian order, matching how
            // GetDouble reads it back.
            return GetBytes(DoubleToInt64Bits(value));
        }

        /// <summary>
        /// Получить байты из int
        /// </summary>
        /// <param name="value">целое значение</param>
        /// <returns>массив байт</returns>
        public static byte[] GetBytes(int value)
        {
            byte[] result = new byte[4];
            FillBytes(result, 0, value);

            return result;
        }

        /// <summary>
        /// Получить байты из short
        /// </summary>
        /// <param name="value">целое значение</param>
        /// <returns>массив байт</returns>
        public static byte[] GetBytes(short value)
        {
            byte[] result = new byte[2];
            FillBytes(result, 0, value);

            return result;
        }

        /// <summary>
        /// Получить байты из byte
        /// </summary>
        /// <param name="value">байтовое значение</param>
        /// <returns>массив байт</returns>
        public static byte[] GetBytes(byte value)
        {
            byte[] result = new byte[1];
            result[0] = value;

            return result;
        }

        /// <summary>
        /// Получить байты из массива байт указанной длины начиная с определенного смещения
        /// </summary>
        /// <param name="bytes">массив байт</param>
        /// <param name="offset">смещение данных</param>
        /// <param name="count">длина</param>
        /// <returns>обрезанный массив</returns>
		public static byte[] GetBytes(byte[] bytes, int offset, int count)
        {
            // No bounds check is made here; an out-of-range offset or count throws
            // IndexOutOfRangeException partway through the copy.
            byte[] result = new byte[count];
            for (int i = 0; i < count; i++)
                result[i] = bytes[offset + i];

            return result;
        }

        /// <summary>
        /// Получить строку из массива байт указанной длины начиная с определенного смещения
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <param name="length">длина</param>
        /// <returns>string</returns>
        public static string GetString(byte[] buf, int off, int length)
        {
            // Bytes are decoded as UTF-8, so length counts bytes, not characters.
            return Encoding.UTF8.GetString(buf, off, length);
        }

        /// <summary>
        /// Конкатенация массивов
        /// </summary>
        /// <param name="arr1">первый массив</param>
        /// <param name="arr2">второй массив</param>
        /// <returns>массив из байт</returns>
        public static byte[] ConcatBytes(byte[] arr1, byte[] arr2)
        {
            TestParams.ArgNotNull(arr1, arr2);

            // Always returns a new array; neither input is changed.
            return arr1.Concat(arr2).ToArray();
        }

        /// <summary>
        /// Получить байт из массива байт
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <returns>int значение</returns>
        public static byte GetByte(byte[] buf, int off)
        {
            // An ArgumentOutOfRangeException is thrown before reading, instead of an index error.
            if (buf.Length - off < 1)
            {
                throw new ArgumentOutOfRangeException();
            }
            return buf[off];
        }

        /// <summary>
        /// Получить 2 байта из массива байт
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <returns>int значение</returns>
        public static short GetInt16(byte[] buf, int off)
        {
            // buf.Length - off must be at least the field width; a negative off is not caught
            // here.
            if (buf.Length - off < 2)
            {
                throw new ArgumentOutOfRangeException();
            }
            byte[] b = new byte[2];
            // The two bytes are swapped into machine order so BitConverter reads the big-endian
            // value, e.g. 12 34 gives 0x1234.
            b[0] = buf[off + 1];
            b[1] = buf[off];

            return BitConverter.ToInt16(b, 0);
        }

        /// <summary>
        /// Получить 4 байта из массива байт
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <returns>int значение</returns>
        public static int GetInt32(byte[] buf, int off)
        {
            if (buf.Length - off < 4)
            {
                throw new ArgumentOutOfRangeException();
            }
            // The four bytes are reversed, e.g. 00 00 01 00 gives 256.
            byte[] b = new byte[4];
            b[0] = buf[off + 3];
            b[1] = buf[off + 2];
            b[2] = buf[off + 1];
            b[3] = buf[off];

            return BitConverter.ToInt32(b, 0);
        }

        /// <summary>
        /// Получить 8 байтов из массива байт
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <returns>long значение</returns>
        public static long GetInt64(byte[] buf, int off)
        {
            if (buf.Length - off < 8)
            {
                throw new ArgumentOutOfRangeException();
            }
            // The eight bytes are reversed, mirroring the 8-byte FillBytes.
            byte[] b = new byte[8];
            b[0] = buf[off + 7];
            b[1] = buf[off + 6];
            b[2] = buf[off + 5];
            b[3] = buf[off + 4];
            b[4] = buf[off + 3];
            b[5] = buf[off + 2];
            b[6] = buf[off + 1];
            b[7] = buf[off];

            return BitConverter.ToInt64(b, 0);
        }

        /// <summary>
        /// Получить Double из массива байт
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <returns>long значение</returns>
        public static double GetDouble(byte[] buf, int off)
        {
            // Reads the 64-bit pattern first and then reinterprets it, the inverse of
            // GetBytes(double).
            return Int64BitsToDouble(GetInt64(buf, off));
        }
        #endregion

        /// <summary>
        /// Конвертирует массив байт в hex строку
        /// </summary>
        /// <param name="data">массив байт</param>
        /// <returns>hex строка</returns>
        public static string ConvertBytesToHexString(byte[] data)
        {
            // Both null and empty input give an empty string rather than an exception.
            if (data == null || data.Length == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder(string.Empty);
            string hexAlphabet = "0123456789ABCDEF";

            for (int i = 0; i < data.Length; i++)
            {
                // High nibble first, in uppercase, e.g. 0x3A gives "3A".
                sb.Append(hexAlphabet[(int)(data[i] >> 4) & 0xF]);
                sb.Append(hexAlphabet[(int)data[i] & 0xF]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Конвертирует hex строку в массив байт
        /// </summary>
        /// <param name="str">hex строка</param>
        /// <returns>массив байт</returns>
        public static byte[] ConvertHexStringToBytes(string str)
        {
            // A string of odd length is padded with a trailing '0', so "ABC" is read as "ABC0" and
            // gives 0xAB 0xC0.
            if ((str.Length & 0x1) == 1)
                str += "0";

            int sLen = str.Length;
            byte[] ret = new byte[sLen / 2];
            int result;

            for (int i = 0, j = 0; i < sLen; i += 2, j++)
            {
                // Any character outside 0-9, A-F and a-f throws ArgumentException from GetHexVal.
                byte hi = GetHexVal(str[i]);
                hi <<= 4;

                result = hi | (GetHexVal(str[i + 1]) & 0xF);
                // hi plus a low nibble never exceeds 0xFF, so this conversion cannot overflow.
                ret[j] = Convert.ToByte(result);
            }
            return ret;
        }

        /// <summary>
        /// Accepts hexadecimal digits in either case; anything else throws.
        /// </summary>
        private static byte GetHexVal(char ch)
        {
            byte val = 0x00;

            switch (ch)
            {
                case '0':
                    val = 0;
                    break;
                case '1':
                    val = 1;
                    break;
                case '2':
                    val = 2;
                    break;
                case '3':
                    val = 3;
                    break;
                case '4':
                    val = 4;
                    break;
                case '5':
                    val = 5;
                    break;
                case '6':
                    val = 6;
                    break;
                case '7':
                    val = 7;
                    break;
                case '8':
                    val = 8;
                    break;
                case '9':
                    val = 9;
                    break;

                case 'A':
                    val = 0xA;
                    break;
                case 'B':
                    val = 0xB;
                    break;
                case 'C':
                    val = 0xC;
                    break;
                case 'D':
                    val = 0xD;
                    break;
                case 'E':
                    val = 0xE;
                    break;
                case 'F':
                    val = 0xF;
                    break;

                case 'a':
                    val = 0xA;
                    break;
                case 'b':
                    val = 0xB;
                    break;
                case 'c':
                    val = 0xC;
                    break;
                case 'd':
                    val = 0xD;
                    break;
                case 'e':
                    val = 0xE;
                    break;
                case 'f':
                    val = 0xF;
                    break;
                default:
                    throw new ArgumentException("Недопустимый символ: " + ch);
            }
            return val;
        }

        /// <summary>
        /// Создает хэш для строки
        /// </summary>
        /// <param name="strForHash">Строка</param>
        /// <returns>Хэш</returns>
        public static string GetMD5Hash(string strForHash)
        {
            MD5 md5 = MD5.Create();
            // The string is hashed as UTF-8 bytes, so the same text always gives the same hash.
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(strForHash));

            string resultHash = string.Empty;
            for (int i = 0; i < hash.Length; i++)
            {
                // The format gives lowercase hex, two digits per byte, so the result is 32
                // characters long.
                resultHash += string.Format("{0:x2}", hash[i]);
            }

            return resultHash;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GlobalTypes;


namespace Communications.Sockets.Packets
{
    /// <summary>
    /// Класс fillXXX - заполняет массив(указанный в первом параметре) подпакетом 
    ///     (имеется в виду часть массива, с предворительно выставленным смешением) 
    /// данными - которые указаны в третьем(формат). 
    /// Класс getXXX - получает из массива(указанный в первом параметре) данные - которые указаны в 
    ///     следующих параметрах(Формат) начиная со смещения offset 
    /// </summary>
    public static class PacketUtils
    {
        #region Заполнение подпакета

        /// <summary>
        /// Формирует в массиве подпакет
        /// </summary>
        /// <param name="data">массив в который заносим</param>
        /// <param name="offset">смещение для подпакета</param>
        /// <param name="idType">тип подпакета</param>
        /// <param name="id">значение</param>
        public static void fillSubPacket_id(byte[] data, int offset, short idType, int id)
        {
            // Layout is a 2-byte type, a 2-byte length of 4, then a 4-byte value, all big-endian;
            // the caller must provide 8 bytes from offset.
            fillWord(data, offset, idType);
            // длина = 4
            fillWord(data, offset + 2, 4);
            // значение идентификатора
            fillDWord(data, offset + 4, id);
        }

        /// <summary>
        /// Формирует в массиве подпакет
        /// </summary>
        /// <param name="data">массив в который заносим</param>
        /// <param name="offset">смещение для подпакета</param>
        /// <param name="idType">тип подпакета</param>
        /// <param name="id">значение</param>
        public static void fillSubPacket_int64(byte[] data, int offset, short idType, long id)
        {
            // Same layout with an 8-byte value; 12 bytes are needed from offset.
            fillWord(data, offset, idType);
            // длина = 8
            fillWord(data, offset + 2, 8);
            // значение идентификатора
            fillQWord(data, offset + 4, id);
        }

        /// <summary>
        /// Формирует в массиве подпакет
        /// </summary>
        /// <param name="data">массив в который заносим</param>
        /// <param name="offset">смещение для подпакета</param>
        /// <param name="stringType">тип подпакета</param>
        /// <param name="str">значение</param>
        public static void fillSubPacket_str(byte[] data, int offset, short stringType, string str)
        {
            // The length field counts UTF-8 bytes, not characters, and is cast to short, so over
            // 32767 bytes it wraps to a negative value.
            fillWord(data, offset, stringType);
            // длина
            fillWord(data, offset + 2, (short)Encoding.UTF8.GetBytes(str).Length);
            // значение
            fillBytes(data, offset + 4, Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// Формирует в массиве подпакет
        /// </summary>
        /// <param name="data">массив в который заносим</param>
        /// <param name="offset">смещение для подпакета</param>
        /// <param name="stringType">тип подпакета</param>
        /// <param name="str">значение</param>
        public static void fillSubPacket_bytes(byte[] data, int offset, short stringType, byte[] str)
        {
            // тип
            fillWord(data, offset, stringType);
            // длина
            fillWord(data, offset + 2, (short)str.Length);
            // данные
            for (int i = 0; i < str.Length; i++)
            {
                // The length is not checked against data here; a target that is too short throws
                // IndexOutOfRangeException after the header is written.
                data[offset + 4 + i] = str[i];
            }
        }
        #endregion
        #region Извлечение данных из массива байт

        /// <summary>
        /// Получить строку из массива байт указанной длины начиная с определенного смещения
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <param name="length">длина</param>
        /// <returns>string</returns>
        public static string getString(byte[] buf, int off, int length)
        {
            return BinUtils.GetString(buf, off, length); 
        }
        /// <summary>
        /// сконкатенировать массивы
        /// </summary>
        /// <param name="arr1"></param>
        /// <param name="arr2"></param>
        /// <returns></returns>
        public static byte[] concatBytes(byte[] arr1, byte[] arr2)
        {
            TestParams.ArgNotNull(arr1,arr2);
 
            return arr1.Concat(arr2).ToArray();
        }


        /// <summary>
        /// Получить байт из массива байт
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <returns>int значение</returns>
        public static byte getByte(byte[] buf, int off)
        {
            return BinUtils.GetByte(buf, off);
        }

        /// <summary>
        /// Получить 2 байта из массива байт
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <returns>int значение</returns>
        public static short getWord(byte[] buf, int off)
        {
            return BinUtils.GetInt16(buf, off);
        }

        /// <summary>
        /// Получить 4 байта из массива байт
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <returns>int значение</returns>
        public static int getDWord(byte[] buf, int off)
        {
            return BinUtils.GetInt32(buf, off);
        }

        /// <summary>
        /// Получить 8 байтов из массива байт
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <returns>long значение</returns>
        public static long getQWord(byte[] buf, int off)
        {
            return BinUtils.GetInt64(buf, off);
        }

        /// <summary>
        /// Получить Double из массива байт
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <returns>long значение</returns>
        public static double getDouble(byte[] buf, int off)
        {
            return BinUtils.GetDouble(buf, off);
        }

        /// <summary>
        /// Получить подпакет из массива байт
        /// </summary>
        /// <param name="data">массив байт</param>
        /// <param name="offset">смещение массива</param>
        /// <returns>если не смогли - то null</returns>
        public static byte[] getSubPacket(byte[] data, int offset)
        {
            // A sub-packet needs at least its 4-byte header; if that is not there, null is
            // returned instead of throwing.
            if (offset + 2 + 2 > data.Length)
            { // ошибка в размере массива
                return null;
            }
            // получаем длину подпакета
            int length = (ushort)PacketUtils.getWord(data, offset + 2);
            // If the declared body goes past the end, null is returned; for example, at offset 0
            // with length 10, 14 bytes are required.
            if (offset + 2 + 2 + length > data.Length)
            {// дальше ничего не читаем - нет данных
                return null;
            }

            // The copy includes the type and length, so the result can go straight to the Extract
            // methods.
            byte[] result = new byte[length + PacketContent.LENGTH_SUB_PACKET_TYPE + PacketContent.LENGTH_LENGTH];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = data[offset + i];
            }

            return result;
        }
        #endregion

        #region Заполнение элемента массива

        /// <summary>
        /// Формирует в массиве подпакет
        /// </summary>
        /// <param name="subPacketType">тип подпакета</param>
        /// <param name="subPacketData">значение</param>
        public static void fillSubPacket_byte(byte[] data, int offset, short subPacketType, byte subPacketData)
        {
            fillWord(data, offset, subPacketType);
            // длина = 1
            fillWord(data, offset + 2, 1);
            // значение
            fillByte(data, offset + 4, subPacketData);
        }

        /// <summary>
        /// Запись bytes в buf начиная с offset
        /// </summary>
        /// <param name="data">массив байт, в который нужно записать данные</param>
        /// <param name="offset">смещение в данных</param>
        /// <param name="value">значение</param>
        public static void fillByte(byte[] data, int offset, byte value)
        {
            data[offset] = value;
        }

        /// <summary>
        /// Запись bytes в buf начиная с offset
        /// </summary>
        /// <param name="data">массив байт, в который нужно записать данные</param>
        /// <param name="offset">смещение в данных</param>
        /// <param name="value">значение</param>
        public static void fillBytes(byte[] data, int offset, byte[] value)
        {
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
        /// <param name="valueOffset">значение которое записываем</param>
        /// <param name="count">кол-во элементов записи</param>
        public static void fillBytes(byte[] data, int offset, byte[] value, int valueOffset, int count)
        {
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
        public static void fillWord(byte[] data, int offset, short value)
        {
            byte[] temp = BitConverter.GetBytes(value);
            for (int i = 0; i < temp.Length; i++)
            {
                data[offset + i] = temp[1 - i];
            }
        }

        /// <summary>
        /// Заполнение четырьмя байтами
        /// </summary>
        /// <param name="data">массив данных</param>
        /// <param name="offset">смещение</param>
        /// <param name="value">четырехбайтовое значение</param>
        public static void fillDWord(byte[] data, int offset, int value)
        {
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
        public static void fillQWord(byte[] data, int offset, long value)
        {
            byte[] temp = BitConverter.GetBytes(value);
            for (int i = 0; i < temp.Length; i++)
            {
                data[offset + i] = temp[7 - i];
            }
        }

        #endregion
        #region Извлечение данных из массива

        /// <summary>
        /// Получить байты из long
        /// </summary>
        /// <param name="value">длинное значение</param>
        /// <returns>массив байт</returns>
        public static byte[] GetQWord(long value)
        {
            byte[] result = new byte[8];
            fillQWord(result, 0, value);

            return result;
        }

        /// <summary>
        /// Переводит Double в Int64
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int64 DoubleToInt64Bits(double value)
        {
            return BinUtils.DoubleToInt64Bits(value);
        }

        /// <summary>
        /// Переводит Long в Double
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Double Int64BitsToDouble(long value)
        {
            return BinUtils.Int64BitsToDouble(value);
        }

        /// <summary>
        /// Получить байты из double
        /// </summary>
        /// <param name="value">длинное значение</param>
        /// <returns>массив байт</returns>
        public static byte[] GetDouble(double value)
        {
            return BinUtils.GetBytes(value);
        }

        /// <summary>
        /// Получить байты из int
        /// </summary>
        /// <param name="value">целое значение</param>
        /// <returns>массив байт</returns>
        public static byte[] GetDWord(int value)
        {
            return BinUtils.GetBytes(value);
        }

        /// <summary>
        /// Получить байты из short
        /// </summary>
        /// <param name="value">целое значение</param>
        /// <returns>массив байт</returns>
        public static byte[] GetWord(short value)
        {
            return BinUtils.GetBytes(value);
        }

        /// <summary>
        /// Получить байты из byte
        /// </summary>
        /// <param name="value">байтовое значение</param>
        /// <returns>массив байт</returns>
        public static byte[] GetByte(byte value)
        {
            return BinUtils.GetBytes(value);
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
            return BinUtils.GetBytes(bytes, offset, count);
        }


        /// <summary>
        /// Создает подпакет со строковыми данными.
        /// </summary>
        /// <param name="type">Тип подпакета.</param>
        /// <param name="message">Сообщение.</param>
        /// <returns>Сформированный подпакет с данными.</returns>
        public static byte[] CreateSubPacketStr(short type, string message)
        {
            // Null and empty messages both give a 4-byte sub-packet with length 0.
            byte[] data = string.IsNullOrEmpty(message) ? new byte[0] : Encoding.UTF8.GetBytes(message);
            int length = data.Length;
            byte[] sp00Sub = new byte[4 + length];
            fillWord(sp00Sub, 0, type);
            // The length is cast to short without a check, so a body over 32767 bytes gives a
            // negative length.
            fillWord(sp00Sub, 2, (short)length);
            fillBytes(sp00Sub, 4, data);
            return sp00Sub;
        }

        /// <summary>
        /// Создает подпакет с double данными.
        /// </summary>
        /// <param name="type">Тип подпакета.</param>
        /// <param name="value">Значение.</param>
        /// <returns>Сформированный подпакет с данными.</returns>
        public static byte[] CreateSubPacketDouble(short type, double value)
        {
            // A double is sent as its IEEE 754 bit pattern in an Int64 sub-packet.
            return CreateSubPacketInt64(type, DoubleToInt64Bits(value));
        }

        /// <summary>
        /// Создает подпакет с long данными.
        /// </summary>
        /// <param name="type">Тип подпакета.</param>
        /// <param name="value">Значение.</param>
        /// <returns>Сформированный подпакет с данными.</returns>
        public static byte[] CreateSubPacketInt64(short type, long value)
        {
            byte[] data = new byte[12];
            fillWord(data, 0, type);
            fillWord(data, 2, 8);
            fillQWord(data, 4, value);
            return data;
        }

        /// <summary>
        /// Создает подпакет с long данными.
        /// </summary>
        /// <param name="type">Тип подпакета.</param>
        /// <param name="dateAfter2000">Значение.</param>
        /// <returns>Сформированный подпакет с данными.</returns>
        public static byte[] CreateSubPacketDateAsInt64(short type, DateTime dateAfter2000)
        {
            // The date is packed as six single bytes inside an 8-byte field, not as a number;
            // getDateTimeEx reads it back.
            byte[] data = new byte[12];
            fillWord(data, 0, type);
            fillWord(data, 2, 8);
            fillByte(data, 4, Convert.ToByte(dateAfter2000.Second));
            fillByte(data, 5, Convert.ToByte(dateAfter2000.Minute));
            fillByte(data, 6, Convert.ToByte(dateAfter2000.Hour));
            fillByte(data, 7, Convert.ToByte(dateAfter2000.Day));
            fillByte(data, 8, Convert.ToByte(dateAfter2000.Month));
            // Convert.ToByte throws OverflowException for years before 2000 or after 2255.
            fillByte(data, 9, Convert.ToByte(dateAfter2000.Year - 2000));
            // The last two bytes of the 8-byte field are always zero.
            fillByte(data, 10, 0);
            fillByte(data, 11, 0);
            return data;
        }

        /// <summary>
        /// Создает подпакет с long данными (дельта с 1 января 1970).
        /// </summary>
        /// <param name="type">Тип подпакета.</param>
        /// <param name="value">Значение.</param>
        /// <returns>Сформированный подпакет с данными.</returns>
        public static byte[] CreateSubPacketDateTime(short type, DateTime value)
        {
            // Milliseconds since 1970-01-01; Kind is ignored, so a local time is counted as if it
            // were UTC.
            long millisecs =
                Convert.ToInt64((value - new DateTime(1970, 1, 1)).TotalMilliseconds);
            return CreateSubPacketInt64(type, millisecs);
        }

        /// <summary>
        /// Создает подпакет с int32 данными.
        /// </summary>
        /// <param name="type">Тип подпакета.</param>
        /// <param name="value">Значение.</param>
        /// <returns>Сформированный подпакет с данными.</returns>
        public static byte[] CreateSubPacketInt32(short type, int value)
        {
            byte[] data = new byte[8];
            fillWord(data, 0, type);
            fillWord(data, 2, 4);
            fillDWord(data, 4, value);
            return data;
        }

        /// <summary>
        /// Создает подпакет с int16 данными.
        /// </summary>
        /// <param name="type">Тип подпакета.</param>
        /// <param name="value">Значение.</param>
        /// <returns>Сформированный подпакет с данными.</returns>
        public static byte[] CreateSubPacketInt16(short type, short value)
        {
            byte[] data = new byte[6];
            fillWord(data, 0, type);
            fillWord(data, 2, 2);
            fillWord(data, 4, value);
            return data;
        }

        /// <summary>
        /// Создает подпакет с byte данными.
        /// </summary>
        /// <param name="type">Тип подпакета.</param>
        /// <param name="value">Значение.</param>
        /// <returns>Сформированный подпакет с данными.</returns>
        public static byte[] CreateSubPacketByte(short type, byte value)
        {
            byte[] data = new byte[5];
            fillWord(data, 0, type);
            fillWord(data, 2, 1);
            fillByte(data, 4, value);
            return data;
        }

        /// <summary>
        /// Создает подпакет с boolean данными.
        /// </summary>
        /// <param name="type">Тип подпакета.</param>
        /// <param name="value">Значение.</param>
        /// <returns>Сформированный подпакет с данными.</returns>
        public static byte[] CreateSubPacketBoolean(short type, bool value)
        {
            return CreateSubPacketByte(type, value ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// Создает подпакет из массива байт
        /// </summary>
        /// <param name="type">Тип подпакета.</param>
        /// <param name="value">Значение.</param>
        /// <returns>Сформированный подпакет с данными.</returns>
        public static byte[] CreateSubPacketBytes(short type, byte[] value)
        {
            // Convert.ToInt16 throws OverflowException for arrays over 32767 bytes, unlike the
            // silent short casts elsewhere.
            byte[] data = new byte[4 + value.Length];
            fillWord(data, 0, type);
            fillWord(data, 2, Convert.ToInt16(value.Length));
            fillBytes(data, 4, value);
            return data;
        }

        /// <summary>
        /// Создает подпакет
        /// </summary>
        /// <param name="type">Тип подпакета.</param>
        /// <param name="content">Содержимое подпакета</param>
        /// <returns>Массив байт - подпакет.</returns>
        public static byte[] CreateSubPacket(short type, List<byte[]> content)
        {
            // The first four bytes are kept for the header and filled in after the body is built,
            // once the total length is known.
            byte[] subPacket = new byte[4];

            for (int i = 0; i < content.Count; i++)
            {
                // Each Concat allocates a new array, so the cost grows with the square of the part
                // count.
                subPacket = subPacket.Concat(content[i]).ToArray();
            }

            fillWord(subPacket, 0, type);
            // The length counts only the body, e.g. parts of 5 and 8 bytes give 13.
            fillWord(subPacket, 2, (short)(subPacket.Length - 4));
            return subPacket;
        }        


        /// <summary>
        /// Получить байты из строки
        /// </summary>
        /// <param name="value">строковое значение</param>
        /// <returns>массив байт</returns>
        public static byte[] GetString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return new byte[] { };
            
            return Encoding.UTF8.GetBytes(value);
        }


        /// <summary>
        /// Получить LV параметр
        /// </summary>
        /// <param name="value">строковое значение</param>
        /// <returns>массив байт</returns>
        public static byte[] GetStringLV(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // A null or empty string becomes a length of zero and no body.
                return new byte[] { 0, 0 };
            }
            
            byte[] arr = Encoding.UTF8.GetBytes(value);  
            // Convert.ToInt16 throws OverflowException when the UTF-8 form is over 32767 bytes.
            byte[] lengthB = GetWord(Convert.ToInt16(arr.Length));
            byte[] final = new byte[lengthB.Length + arr.Length];

            Array.Copy(lengthB, final, 2);
            Array.Copy(arr, 0, final, 2, arr.Length);
            return final;
        }

        /// <summary>
        /// Получить дату из массива байт
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <returns>DateTime значение</returns>
        public static DateTime getDateTime(byte[] buf, int off)
        {
            long millisecs = getQWord(buf, off);

            // The inverse of CreateSubPacketDateTime: milliseconds are added to 1970-01-01 with no
            // time-zone adjustment.
            return new DateTime(1970, 01, 01).AddMilliseconds(millisecs);
        }

        /// <summary>
        /// Получить дату из массива байт
        /// </summary>
        /// <param name="buf">массив байт</param>
        /// <param name="off">смещение данных</param>
        /// <returns>DateTime значение</returns>
        public static DateTime getDateTimeEx(byte[] buf, int off)
        {
            // The byte order is second, minute, hour, day, month, year-2000, matching
            // CreateSubPacketDateAsInt64; invalid values make the DateTime constructor throw.
            int year = buf[off + 5];
            int month = buf[off + 4];
            int day = buf[off + 3];
            int hour = buf[off + 2];
            int minute = buf[off + 1];
            int second = buf[off];
            return  new DateTime(year+2000,month,day,hour,minute,second);
        }

        /// <summary>
        /// Получить байты из даты
        /// </summary>
        /// <param name="dateTime">дата</param>
        /// <returns>массив байт</returns>
        public static byte[] GetDateTime(DateTime dateTime)
        {
            return BitConverter.GetBytes(dateTime.ToOADate());
        }

        /// <summary>
        /// Получает дату из массива байт.
        /// </summary>
        /// <param name="subPacketData">Массив байт, содержащий подпакет даты</param>
        /// <returns>Значение даты</returns>
        public static DateTime ExtractDateTime(byte[] subPacketData)
        {
            // The value is read from offset 4, just past the type and length, so a whole
            // sub-packet must be passed.
            return getDateTime(subPacketData, PacketContent.OFFSET_SUBPACKET_DATA);
        }

        /// <summary>
        /// Получает double из массива байт.
        /// </summary>
        /// <param name="subPacketData">Массив байт, содержащий подпакет отметки времени</param>
        /// <returns>Значение double</returns>
        public static double ExtractDouble(byte[] subPacketData)
        {
            return getDouble(subPacketData, PacketContent.OFFSET_SUBPACKET_DATA);
        }

        /// <summary>
        /// Получает строку из массива байт.
        /// </summary>
        /// <param name="subPacketData">Массив байт, содержащий строковый подпакет</param>
        /// <returns>Значение строки</returns>
        public static string ExtractString(byte[] subPacketData)
        {
            // The string length comes from the sub-packet's own length field and is counted in
            // UTF-8 bytes.
            return getString(subPacketData, PacketContent.OFFSET_SUBPACKET_STRINGDATA, (ushort)getWord(subPacketData, PacketContent.OFFSET_SUBPACKET_LENGTH));
        }

        /// <summary>
        /// Получает строку из массива байт.
        /// </summary>
        /// <param name="subPacketData">Массив байт, содержащий строковый подпакет</param>
        /// <returns>Значение строки</returns>
        public static string ExtractStringLV(byte[] subPacketData, int offset)
        {
            // Here offset points at a bare 2-byte length followed by the text, the layout that
            // GetStringLV writes.
            return getString(subPacketData, offset + PacketContent.OFFSET_SUBPACKET_LENGTH , getWord(subPacketData, offset));
        }

        /// <summary>
        /// Получает int из массива байт.
        /// </summary>
        /// <param name="subPacketData">Массив байт, содержащий подпакет int32.</param>
        /// <returns>Значение int32.</returns>
        public static int ExtractInt32(byte[] subPacketData)
        {
            return getDWord(subPacketData, PacketContent.OFFSET_SUBPACKET_DATA);
        }

        /// <summary>
        /// Получает long из массива байт.
        /// </summary>
        /// <param name="subPacketData">Массив байт, содержащий подпакет int64.</param>
        /// <returns>Значение int64.</returns>
        public static long ExtractInt64(byte[] subPacketData)
        {
            return getQWord(subPacketData, PacketContent.OFFSET_SUBPACKET_DATA);
        }

        /// <summary>
        /// Получает short из массива байт.
        /// </summary>
        /// <param name="subPacketData">Массив байт, содержащий подпакет int16.</param>
        /// <returns>Значение int16.</returns>
        public static short ExtractInt16(byte[] subPacketData)
        {
            return getWord(subPacketData, PacketContent.OFFSET_SUBPACKET_DATA);
        }

        /// <summary>
        /// Получает boolean из массива байт.
        /// </summary>
        /// <param name="subPacketData">Массив байт, содержащий подпакет boolean.</param>
        /// <returns>Значение boolean.</returns>
        public static bool ExtractBoolean(byte[] subPacketData)
        {
            // Only a value of exactly 1 counts as true; any other non-zero byte gives false.
            return getByte(subPacketData, PacketContent.OFFSET_SUBPACKET_DATA) == 1;
        }

        /// <summary>
        /// Получает byte из массива байт.
        /// </summary>
        /// <param name="subPacketData">Массив байт, содержащий подпакет byte.</param>
        /// <returns>Значение byte.</returns>
        public static byte ExtractByte(byte[] subPacketData)
        {
            return getByte(subPacketData, PacketContent.OFFSET_SUBPACKET_DATA);
        }

        /// <summary>
        /// Получает byte[] из массива байт.
        /// </summary>
        /// <param name="subPacketData">Массив байт, содержащий подпакет byte.</param>
        /// <returns>Значение byte.</returns>
        public static byte[] ExtractBytes(byte[] subPacketData)
        {
            // The length field is unsigned, so lengths above 32767 are read whole.
            byte[] data = new byte[(ushort)getWord(subPacketData, PacketContent.OFFSET_SUBPACKET_LENGTH)];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = subPacketData[PacketContent.OFFSET_SUBPACKET_DATA + i];
            }

            return data;
        }

        /// <summary>
        /// метод для тестов - т.к. обертка нulti-файла не отображает класс
        /// </summary>
        public static void testClass()
        {
        }
        #endregion

    }
}

namespace Communications.Sockets.Packets
{
    using System;
    using GlobalTypes;

    /// <summary>
    /// Содержимое пакета. Класс описывает внутреннюю структуру пакета.
    /// </summary>
    public static class PacketContent
    {
        #region Длина полей
        /// <summary>
        /// Длина 3-го байта пакета, если пакет формиуется для отправки по сети (длина считая начиная с 6-го
        /// )
        /// </summary>
        public const short LENGTH_JAVA_DRIVER_PACKET = 1;

        /// <summary>
        /// Длина поля - типа пакета
        /// </summary>
        public const short LENGTH_PACKET_TYPE = 2;

        /// <summary>
        /// Длина поля - типа канала, по которому был получен пакет сервером
        /// </summary>
        public const short LENGTH_CHANNEL_TYPE = 1;

        /// <summary>
        /// Длина поля - типа подпакета
        /// </summary>
        public const short LENGTH_SUB_PACKET_TYPE = 2;

        /// <summary>
        /// Длина поля Length
        /// </summary>
        public const short LENGTH_LENGTH = 2;

        /// <summary>
        /// Длина 8 битового числа.
        /// </summary>
        public const short LENGTH_INT8 = 1;

        /// <summary>
        /// Длина 16 битового числа.
        /// </summary>
        public const short LENGTH_INT16 = 2;

        /// <summary>
        /// Длина 32 битового числа.
        /// </summary>
        public const short LENGTH_INT32 = 4;

        /// <summary>
        /// Длина 64 битового числа.
        /// </summary>
        public const short LENGTH_INT64 = 8;

        /// <summary>
        /// Длина строкового типа.
        /// </summary>
        public const short LENGTH_STRING = 2;

        /// <summary>
        /// Длина области контрольной суммы.
        /// </summary>
        public const short LENGTH_SIGN = 4;

        /// <summary>
        /// Длина пакета (без учета Sign, без учета заголовка JavaDriverPacket (или JavaDriverExPacket), 
        /// но с учетом самого пакета). При этом учитывается, что заголовком пакета является Word тип пакета
        /// </summary>
        public const short LENGTH_HEADER = 5;
        /// <summary>
        /// A header whose length field is an Int32 rather than a Word.
        /// </summary>
        public const short LENGTH_HEADER_INT32 = 7;
        /// <summary>
        /// Size of an Int32 sub-packet: 2-byte type, 2-byte length and 4 bytes of value.
        /// </summary>
        public const short LENGTH_PACKET_ID32 = 8;
        /// <summary>
        /// Size of a one-byte sub-packet: 2-byte type, 2-byte length and 1 byte of value.
        /// </summary>
        public const short LENGTH_PACKET_ID8 = 5;
        /// <summary>
        /// Size of an Int64 sub-packet: 2-byte type, 2-byte length and 8 bytes of value.
        /// </summary>
        public const short LENGTH_PACKET_ID64 = 12;

        #endregion

        #region Смещения полей

        /// <summary>
        /// Смещение поля - склейки подпакетов
        /// </summary>
        public const int OFFSET_SUBPACKETS_LENGTH = 1;

        /// <summary>
        /// Смещение поля - типа пакета
        /// </summary>
        public const int OFFSET_PACKET_TYPE = 3;

        /// <summary>
        /// Смещение поля - типа пакета для extended-пакета
        /// </summary>
        public const int OFFSET_PACKET_TYPE_EX = 5;

        /// <summary>
        /// Смещение поля - длины пакета
        /// </summary>
        public const int OFFSET_PACKET_LENGTH = 1;

        /// <summary>
        /// Смешение длины в подпакете
        /// </summary>
        public const int OFFSET_SUBPACKET_LENGTH = LENGTH_SUB_PACKET_TYPE;

        /// <summary>
        /// Смещение отступа для подпакет в строковом типа
        /// </summary>
        public const int OFFSET_SUBPACKET_STRINGDATA = LENGTH_SUB_PACKET_TYPE + LENGTH_LENGTH;

        /// <summary>
        /// Смещение отступа для подпакета в числовом типе
        /// </summary>
        public const int OFFSET_SUBPACKET_DATA = LENGTH_SUB_PACKET_TYPE + LENGTH_LENGTH;

        /// <summary>
        /// Отступ подпакета
        /// </summary>
        public const int OFFSET_SUBPACKET_TYPE = 0;

        #endregion

        #region Типы пакетов

        /// <summary>
        /// Java драйвер
        /// </summary>
        public const byte JAVA_DRIVER_PACKET = 0x2A;

        /// <summary>
        /// Java драйвер с дополнительным байтом длины
        /// </summary>
        public const byte JAVA_DRIVER_PACKET_EX = 0x2B;

        #endregion

        #region Типы подпакетов ORDER

        #region #1 Типы подпакетов

        /// <summary>
        /// "Алгоритм расчета стоимости поездки" (Byte). В зависимости от типа пакета формат значения:
        /// 0 = стандартный; 1 = нестандартный
        /// </summary>
        public const short SUB_PACKET_ORDER_ORDERCALCULATEALGORITHM = 4096;

        /// <summary>
        /// "Цена километра" (Int64). Если представить Int64 в Double, получаем значение цены километра
        /// </summary>
        public const short SUB_PACKET_ORDER_PRICEKM = 4097;
        
        /// <summary>
        /// Поекилометровка " (Byte). В зависимости от типа пакета формат значения:
        /// 0 = "Не тарифицировать"; 1 = "При каждой измерении"; 2 = "По фиксированной стоимости" = тип пакета 4221 
        /// </summary>
        public const short SUB_PACKET_ORDER_FOREACHKM = 4098;

        /// <summary>
        /// "Цена минуты" (Int64). Если представить Int64 в Double, получаем значение цены минуты
        /// </summary>
        public const short SUB_PACKET_ORDER_PRICEMINUTES = 4099;
        
        /// <summary>
        /// Поминутка " (Byte). В зависимости от типа пакета формат значения:
        /// 0 = "Не тарифицировать"; 1 = "При каждой измерении"; 2 = "По фиксированной стоимости" = тип пакета 4221 
        /// </summary>
        public const short SUB_PACKET_ORDER_FOREACHMINUTE = 4100;


        /// <summary>
        /// Средняя скорость(как длительность) не более (Int32)
        /// </summary>
        public const short SUB_PACKET_ORDER_AVGVELOCITYFORTIME = 4101;
        
        /// <summary>
        /// Средняя скорость(как длительность) от (Int32)
        /// </summary>
        public const short SUB_PACKET_ORDER_AVGVELOCITYFORTIMEINTERVAL = 4102;
        
        /// <summary>
        /// Средняя скорость(как длина пройденного пути) не более (Int32)
        /// </summary>
        public const short SUB_PACKET_ORDER_AVGVELOCITYFORKM = 4103;
        
        /// <summary>
        /// Средняя скорость(как длина пройденного пути) от (Int32)
        /// </summary>
        public const short SUB_PACKET_ORDER_AVGVELOCITYFORKMINTERVAL = 4104;

        /// <summary>
        /// "Минимальная стоимость заказа" (Int64, Double)
        /// </summary>
        public const short SUB_PACKET_ORDER_MIN_PRICE = 4105;

        /// <summary>
        /// "Стоимость простоя за час" (Int64, Double)
        /// </summary>
        public const short SUB_PACKET_ORDER_IDLEPRICE = 4106;
        
        /// <summary>
        /// Временной интервал, по простою за который будет начисляться стоимость "ценаПростоя" (Int16)
        /// </summary>
        public const short SUB_PACKET_ORDER_IDLEFOREACHMINUTE = 4107;
        
        /// <summary>
        /// проходится по километражу под такси на Simulator, интервал в километрах (Байт), сколько раз проходится под такси (тест не скоростной)
        /// </summary>
        public const short SUB_PACKET_ORDER_FALLINTERVAL = 4108;

        /// <summary>
        /// Количество минут начала поездке, которые рассчитываются без учета поминутно+поекилометровки + цена за них (Int32, Double) 
        /// </summary>
        public const short SUB_PACKET_ORDER_FREE_FIRST_MINUTES = 4109;

        /// <summary>
        /// Округлить в км/мин/рублях к какому числу (Int32)
        /// </summary>
        public const short SUB_PACKET_ORDER_ROUNDLASTMINUITE = 4110;

        /// <summary>
        /// во что округлять (целое/сотые/десятые) (Int32)
        /// </summary>
        public const short SUB_PACKET_ORDER_ROUNDTYPELASTMINUITE = 4111;

        /// <summary>
        /// Round - округлить в км/мин/рублях к какому числу (Int32)
        /// </summary>
        public const short SUB_PACKET_ORDER_ROUNDLASTKM = 4112;

        /// <summary>
        /// округлить до целых/сотых/десятых (Int32)
        /// </summary>
        public const short SUB_PACKET_ORDER_ROUNDTYPELASTKM = 4113;

        /// <summary>
        /// Round - округлить в рублях к какому числу (Int32)
        /// </summary>
        public const short SUB_PACKET_ORDER_ROUNDPRICE = 4114;

        /// <summary>
        /// округлить до целых/сотых/десятых (Int32)
        /// </summary>
        public const short SUB_PACKET_ORDER_ROUNDTYPEPRICE = 4115;
        
        /// <summary>
        /// Название тарифа (String)
        /// </summary>
        public const short SUB_PACKET_TARIFF_NAME = 4116;

        /// <summary>
        /// Из какой переменной бралась минута/дистанция для рассчета. (Byte) 0-Космос расчетка / 1-сумма времени / 2-смещение от начала посадки в пути
        /// </summary>
        public const short SUB_PACKET_ORDER_CALC_TYPE = 4117;

        /// <summary>
        /// Тарифицировать километраж во время простоя. 1 - тарифицировать/0-не тарифицировать (Byte)
        /// </summary>
        public const short SUB_PACKET_ORDER_INCLUDE_KM = 4118;

        /// <summary>
        /// Тарифицировать минуты простоя. 1 - тарифицировать (byte)
        /// </summary>
        public const short SUB_PACKET_ORDER_INCLUDE_MINUTES = 4119;

        /// <summary>
        /// Режим расчета километров. 0 - как в Иркутске - не считать при перепросе (+ километраж из транзакции), 1 - в любом случае считать полный километраж по gps (Byte)
        /// </summary>
        public const short SUB_PACKET_ORDER_CALCULATE_MODE = 4120;

        /// <summary>
        /// Через сколько секунд после подачи следует начать расчет километража для заказа (Byte)
        /// </summary>
        /** 
        Хотели продолжать считать километраж даже после подачи, т.к. ожидание при пассажире прибавляет к километражу немного, по сравнению с предыдщим алгоритмом. Но алгоритм тахометра мог начать считать километраж с ошибкой, когда для этого в настоящем не было оснований. Если выставить значение = 5, то считать километраж будет так:
        1. После нажатия посадки в поиске, обычный расчет до момента подачи (6-я кнопка)
        2. начиная с момента подачи будет добавлен километраж равный дистанции от первого до 6-го replace после подачи 
        */
        public const short SUB_PACKET_ORDER_START_CALCULATE_DISTANCE_AFTER_TIME_SEC = 4121;

        #endregion
        #region #2 Типы подпакетов

        /// <summary>
        /// Тип взятия транзакции. 0 - не считается, 1 - локальное (с контрольной суммой) и 2 - шлюзовое  (не с КС) (Byte)
        /// </summary>
        public const short SUB_PACKET_TX_LOGTYPE = 8192;

        /// <summary>
        /// Как рассчитана поездка. 1-по времени / 2-по расстоянию (Byte)
        /// </summary>
        public const short SUB_PACKET_TX_CALCTYPE = 8193;

        /// <summary>
        /// Время начала посадки (Int64) (Дата)
        /// </summary>
        public const short SUB_PACKET_TX_START_TIME = 8194;

        /// <summary>
        /// Время окончания посадки (математическое) (Int64) (Дата)
        /// </summary>
        public const short SUB_PACKET_TX_STOP_TIME = 8195;

        /// <summary>
        /// Дистанция, км (double)
        /// </summary>
        public const short SUB_PACKET_TX_DISTANCE = 8196;

        /// <summary>
        /// Стоимость поездки (double)
        /// </summary>
        public const short SUB_PACKET_TX_COST = 8197;

        /// <summary>
        /// Передавалось в транзакцию 0 либо 1, в основном ноль. Похоже, активен ли был "зажигатель", но т.к. не понятно, как работал зажигатель - присылаем факт работы gps-модуля в момент заключения транзакции. Ни на что сей параметр не влияет. 
        /// </summary>
        public const short SUB_PACKET_TX_GPS_IS_ACTIVE = 8198;
        
        /// <summary>
        /// Средняя скорость за один проход с транзакции, дабы построить гистограму скоростей). Для первого прохода 0. Далее вычисляется по формуле (старое реальное * (проход_число - 1) + обычное_среднее)/проход_число.
        /// </summary>
        public const short SUB_PACKET_TX_AVG_VELOCITY = 8199;
        
        /// <summary>
        /// Стоимость поездки 2 раза передается (Double).
        /// </summary>
        public const short SUB_PACKET_TX_RESULT_COST = 8200;

        #endregion


        /// <summary>
        /// Проверка пакета
        /// </summary>
        /// <param name="subPacketData">данные подпакета</param>
        /// <returns>признак - пакет настроек такси</returns>
        public static bool IsTaxometerSubPacket(byte[] subPacketData)
        {
            // The type is read big-endian from the first two bytes; data shorter than 2 bytes
            // throws ArgumentOutOfRangeException.
            short subPacketType = BinUtils.GetInt16(subPacketData, OFFSET_SUBPACKET_TYPE);
            // SUB_PACKET_ORDER_ORDERCALCULATEALGORITHM (4096) is not in this list, so it returns
            // false for that type even though it is in the same range.
            return
                subPacketType == SUB_PACKET_ORDER_PRICEKM ||
                subPacketType == SUB_PACKET_ORDER_FOREACHKM ||
                subPacketType == SUB_PACKET_ORDER_PRICEMINUTES ||
                subPacketType == SUB_PACKET_ORDER_FOREACHMINUTE ||
                subPacketType == SUB_PACKET_ORDER_AVGVELOCITYFORTIME ||
                subPacketType == SUB_PACKET_ORDER_AVGVELOCITYFORTIMEINTERVAL ||
                subPacketType == SUB_PACKET_ORDER_AVGVELOCITYFORKM ||
                subPacketType == SUB_PACKET_ORDER_AVGVELOCITYFORKMINTERVAL ||
                subPacketType == SUB_PACKET_ORDER_MIN_PRICE ||
                subPacketType == SUB_PACKET_ORDER_IDLEPRICE ||
                subPacketType == SUB_PACKET_ORDER_IDLEFOREACHMINUTE ||
                subPacketType == SUB_PACKET_ORDER_FALLINTERVAL ||
                subPacketType == SUB_PACKET_ORDER_FREE_FIRST_MINUTES ||
                subPacketType == SUB_PACKET_ORDER_ROUNDLASTMINUITE ||
                subPacketType == SUB_PACKET_ORDER_ROUNDTYPELASTMINUITE ||
                subPacketType == SUB_PACKET_ORDER_ROUNDLASTKM ||
                subPacketType == SUB_PACKET_ORDER_ROUNDTYPELASTKM ||
                subPacketType == SUB_PACKET_ORDER_ROUNDPRICE ||
                subPacketType == SUB_PACKET_ORDER_ROUNDTYPEPRICE ||
                subPacketType == SUB_PACKET_TARIFF_NAME ||
                subPacketType == SUB_PACKET_ORDER_INCLUDE_KM ||
                subPacketType == SUB_PACKET_ORDER_INCLUDE_MINUTES ||
                subPacketType == SUB_PACKET_ORDER_CALC_TYPE ||
                subPacketType == SUB_PACKET_ORDER_CALCULATE_MODE ||
                subPacketType == SUB_PACKET_ORDER_START_CALCULATE_DISTANCE_AFTER_TIME_SEC;
        }

        #endregion
    }
}

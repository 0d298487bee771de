using System;

namespace GlobalTypes
{
    /// <summary>
    /// Преобразование времени между локальным и универсальным (UTC)
    /// </summary>
    public interface IDateTimeConverter
    {
        /// <summary>
        /// Переводит локальное время в универсальное (UTC)
        /// </summary>
        /// <param name="local_time">Локальное время</param>
        DateTime ConvertToUniversalTime(DateTime local_time);

        /// <summary>
        /// Переводит универсальное время (UTC) в локальное
        /// </summary>
        /// <param name="utc_dateTime">Время UTC</param>
        DateTime ToLocalTime(DateTime utc_dateTime);
    }
}

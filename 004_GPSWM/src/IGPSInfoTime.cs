using System;

namespace GPSWM
{
    #region Interfaces

    /// <summary>
    /// Интерфейс для работы с информацией по дате и времени.
    /// </summary>
    public interface IGPSInfoTime
    {
        /// <summary>
        /// Текущая дата и время
        /// </summary>
        DateTime DateTime { get; set; }
    }

    #endregion Interfaces
}

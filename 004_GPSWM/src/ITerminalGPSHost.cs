namespace GPSWM
{
    #region Interfaces

    /// <summary>
    /// Интерфейс Хост-терминала для работы с GPS-терминалом
    /// </summary>
    public interface ITerminalGPSHost
    {
        /// <summary>
        /// Обработка в обязательном порядке GPS-данных
        /// </summary>
        /// <param name="gpsPacket">GPS-данные</param>
        void ProcessGPSData(GPSPacket gpsPacket);
    }

    #endregion Interfaces
}

namespace GPSWM
{
    #region Interfaces

    /// <summary>
    /// Интерфейс для работы с GPS-координатами.
    /// </summary>
    public interface IGPSInfoLocation
    {
        /// <summary>
        /// Широта
        /// </summary>
        double Lat { get; set; }
        /// <summary>
        /// Долгота
        /// </summary>
        double Lon { get; set; }
        /// <summary>
        /// Местоположение
        /// </summary>
        Location Location { get; }
    }
    #endregion Interfaces
}

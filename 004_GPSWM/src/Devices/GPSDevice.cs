namespace GPSWM.Devices
{
    #region Interface

    /// <summary>
    /// Contract for checking whether a device is a satellite receiver.
    /// </summary>
    public interface IIsGPSDevice
    {
        bool IsGPSDevice();
    }

    #endregion

    /// <summary>
    /// Device states in increasing order of activity. Active includes everything in TurnedOn, plus
    /// registration with the tracking terminal.
    /// </summary>
    public enum GPSDeviceState
    {
        /// <summary>
        /// Статус неизвестен
        /// </summary>
        Unknown,
        /// <summary>
        /// Устройство включено (находится в постоянном ожидании GPS-сигнала):
        /// фактически, это означает, что устройство читает GPS-данные из COM-порта и рассчитывает координаты.
        /// </summary>
        TurnedOn,
        /// <summary>
        /// Устройство активно (активно взаимодействует с GPS-приемником, считывает данные с COM-порта и подключено к Internet):
        /// фактически, это означает, что устройство читает GPS-данные из COM-порта, рассчитывает координаты 
        /// и регистрируется в терминале GPS
        /// </summary>
        Active
    };
}

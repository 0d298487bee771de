namespace GPSWM
{
    #region Delegates
    /// <summary>
    /// Делегат события OnRecivedGPSData.
    /// При наступлении этого события мы получаем GPS-пакет, который должны отправить на сервер.
    /// </summary>
    /// <param name="gpsPacket">GPS-пакет</param>
    public delegate void OnRecivedGPSDataDelegate(GPSPacket gpsPacket);

    /// <summary>
    /// Делегат события, что некое устройство обнаружено и работает.
    /// </summary>
    /// <param name="foundDevice">Найденное устройство</param>
    public delegate void OnDeviceDelegate(Devices.Device foundDevice);

    #endregion Delegates
}

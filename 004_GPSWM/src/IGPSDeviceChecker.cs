using GPSWM.Devices;

namespace GPSWM
{
    /// <summary>
    /// Интерфейс для работы с проверяльщиком GPS-устройств
    /// </summary>
    public interface IGPSDeviceChecker
    {
        /// <summary>
        /// Добавить некое сообщение последнего результата проверки
        /// </summary>
        void AddInfoMessage(string message);
    }
}

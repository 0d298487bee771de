using System;
using System.Text;
using System.Runtime.InteropServices;

namespace GPSWM.Devices
{
    /// <summary>
    /// COM-устройство. Использует внешнюю библиотеку (для чтения байтов из COM-порта).
    /// </summary>
    public class SerialDeviceWithExternalLib : Device
    {
        #region Native methods

        /// <summary>
        /// Инициализация COM-порта
        /// </summary>
        /// <param name="Port">Номер порта</param>
        /// <param name="BaudRate">Скорость передачи</param>
        /// <param name="ByteSize">Размер байта в передаваемых и принимаемых данных</param>
        /// <param name="StopBits">Количество стоп-битов</param>
        /// <param name="Parity">Тип проверки четности</param>
        /// <param name="useComma">Использовать ли символ комма (,) в качестве разделителя блоков NMEA-данных</param>
        /// <returns>1 - в случае успешной инициализации, 0 - ошибка</returns>
        [DllImport("GpsDll.dll", EntryPoint = "InitGpsCom")]
        public static extern int InitGpsCom(int Port, int BaudRate, int ByteSize, int StopBits, int Parity, int useComma, ulong readtimeout);

        /// <summary>
        /// Считать следующий символ из COM-порта
        /// </summary>
        /// <returns>Считанный символ</returns>
        [DllImport("GpsDll.dll", EntryPoint = "ReadNextChar")]
        public static extern char ReadNextChar();

        /// <summary>
        /// Закрыть COM-порт
        /// </summary>
        /// <returns>1 - в случае успешного закрытия, 0 - ошибка</returns>
        [DllImport("GpsDll.dll", EntryPoint = "CloseGpsCom")]
        public static extern int CloseGpsCom();

        #endregion Native methods

        private const int READ_TIMEOUT = 1;
        /// <summary>
        /// Сырые GPS-данные, считанные в настоящий момент
        /// </summary>
        private StringBuilder sbRawDataBuffer = new StringBuilder();
        private string lastRawGPSString = string.Empty;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="portNumber">Номер порта. Например, 3</param>
        /// <param name="baudRate">Скорость подключения. Например, 9600</param>
        public SerialDeviceWithExternalLib(int portNumber, int baudRate)
        {
            Port = portNumber;
            BaudRate = baudRate;
            IsConnected = false;
        }

        /// <summary>
        /// Номер COM-порта, к которому подключено устройство. Например, COM3
        /// </summary>
        int Port { get; set; }
        /// <summary>
        /// Скорость подключения в данный момент
        /// </summary>
        int BaudRate { get; set; }
        /// <summary>
        /// Открыт ли сейчас COM-порт
        /// </summary>
        public override bool IsOpen { get { return IsConnected; } }
        /// <summary>
        /// Подключен ли COM-порт
        /// </summary>
        bool IsConnected { get; set; }

        /// <summary>
        /// Попытка подключения к COM-порту
        /// </summary>
        public override void Connect()
        {
            // The native call is first tried with the comma-separator flag set to 1, and on
            // failure retried with 0. Both attempts use 8 data bits, stop-bit code 0, parity code
            // 0 and the shared read timeout.
            if (InitGpsCom(Port, BaudRate, 8, 0, 0, 1, READ_TIMEOUT) != 0)
            {
                IsConnected = true;
                return;
            }
            if (InitGpsCom(Port, BaudRate, 8, 0, 0, 0, READ_TIMEOUT) != 0)
            {
                IsConnected = true;
                return;
            }
            // This is reached only when both attempts return 0, which leaves IsConnected false.
            throw new Exception(string.Format("Не удалось подключиться к COM-порту \"{0}\", baudrate = {1}", Port, BaudRate));
        }

        /// <summary>
        /// Отключиться от COM-порта, если подключены
        /// </summary>
        public override void Disconnect()
        {
            if (IsConnected)
            {                
                // The flag is cleared before the native close, and the close result is ignored, so
                // the object reports closed even if closing fails.
                IsConnected = false;
                CloseGpsCom();
            }
        }

        /// <summary>
        /// Прочитать GPS-данные.
        /// Если мы пытаемся прочитать данные с утройстова, которое еще не подключено, то мы получим Exception.
        /// Если мы пытаемся прочитать данные с устройства, к-е подключено, но активности на нем нет (клиент его не включил),
        /// то мы получим пустую строку.
        /// </summary>
        /// <returns>GPS-данные</returns>
        public override string ReadGPSRawData()
        {
            if (IsOpen)
            {
                // Each call reads at most 100 characters. This keeps the read bounded on a silent
                // port, where a call returns an empty string instead of blocking.
                int timeout = 0;
                while (timeout++ < 100)
                {
                    char ch = ReadNextChar();
                    // A '$' ends the buffered sentence and starts the next one. The '$' itself is
                    // not stored, so a returned sentence lacks its leading marker, and the first
                    // call after connecting may return a partial fragment.
                    if (ch == '$')
                    {                        
                        string result = sbRawDataBuffer.ToString();
                        // A new buffer starts empty for the next sentence. Characters before the
                        // first '$' on a call that hits the limit stay buffered and carry over to
                        // the next call.
                        sbRawDataBuffer = new StringBuilder();
                        return result;
                    }
                    else if (ch == 13 || ch == 10)
                        continue;
                    else
                        sbRawDataBuffer.Append(ch);
                }
                
                // After 100 characters with no '$', an empty string is returned, and the partial
                // sentence is kept for the next call.
                return string.Empty;
            }

            throw new Exception(
                string.Format("Попытка прочитать данные с устройства \"{0}\", которое отключено", ToString()));
        }

        public override string ToString()
        {
            return string.Format("COM-порт \"{0}\", BaudRate = {1}", Port, BaudRate);
        }
    }

}

using TaxiGlobalTypes.Terminals;

namespace VelsaLix.Terminals
{
    /// <summary>
    /// Подготовленная команда для обработки
    /// </summary>
    public class OrderCommandProcessingInfo
    {
        /// <summary>
        /// All four values are fixed here; the setters are private, so different flags need a new
        /// instance.
        /// </summary>
        public OrderCommandProcessingInfo(TerminalCommandCodes commanCode, bool needConnect, bool sendToServer, ServicePhones servicePhone)
        {
            CommanCode = commanCode;
            NeedConnect = needConnect;
            SendToServer = sendToServer;
            ServicePhone = servicePhone;
        }

        /// <summary>
        /// Код команды
        /// </summary>
        public TerminalCommandCodes CommanCode { get; private set; }
        /// <summary>
        /// Нужно-ли устанавлтивать соединение с сервером
        /// </summary>
        public bool NeedConnect { get; private set; }
        /// <summary>
        /// Отправлять ли команду на сервер
        /// </summary>
        public bool SendToServer { get; private set; }
        /// <summary>
        /// Должен-ли телефон набран для команды
        /// </summary>
        public ServicePhones ServicePhone { get; private set; }
    }
}

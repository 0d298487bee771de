using System.Collections.Generic;
using CommunicationsWM;
using GlobalTypes;
using VelsaLix.Terminals;

namespace Max.Communications
{
    /// <summary>
    /// Результат попытки соединения
    /// </summary>
    public abstract class CommandFromServerTaxi_ConnectResult : CommandFromServer
    {
        /// <summary>
        /// Результат попытки соединения
        /// </summary>
        /// <param name="isConnected">Удалось ли установить связь с сервером</param>
        public CommandFromServerTaxi_ConnectResult(bool isConnected)
        {
            // The subclass fixes this value: the success class always passes true, and the denied
            // class always passes false.
            IsConnected = isConnected;
        }

        /// <summary>
        /// Удалось ли установить связь с сервером
        /// </summary>
        public bool IsConnected { get; private set; }
    }
    /// <summary>
    /// Связь с сервером установлена
    /// </summary>
    public class CommandFromServerTaxi_ConnectSuccess : CommandFromServerTaxi_ConnectResult
    {
        /// <summary>
        /// Связь с сервером установлена
        /// </summary>
        /// <param name="idDriver">Идентификатор водителя в справочнике</param>
        /// <param name="idSession">Идентификатор сессии соединения</param>
        /// <param name="optionsFromServer">Параметры, получаемые от сервера</param>
        public CommandFromServerTaxi_ConnectSuccess(int idDriver, int idSession, Dictionary<TerminalOptionsFromServer, object> optionsFromServer)
            : base(true)
        {
            IdDriver = idDriver;
            IdSession = idSession;
            // The dictionary is kept by reference and not copied, so later changes by the caller
            // show through here.
            OptionsFromServer = optionsFromServer;
        }

        /// <summary>
        /// Идентификатор водителя в справочнике
        /// </summary>
        public int IdDriver { get; set; }
        /// <summary>
        /// Идентификатор сессии соединения
        /// </summary>
        public int IdSession { get; set; }
        /// <summary>
        /// Параметры, получаемые от сервера
        /// </summary>
        public Dictionary<TerminalOptionsFromServer, object> OptionsFromServer { get; set; }
    }
    /// <summary>
    /// Связь с сервером не установлена
    /// </summary>
    public class CommandFromServerTaxi_ConnectDenied : CommandFromServerTaxi_ConnectResult
    {
        /// <summary>
        /// Связь с сервером не установлена
        /// </summary>
        /// <param name="description"></param>
        public CommandFromServerTaxi_ConnectDenied(string description) : base(false)
        {
            // The description is checked through ArgNotEmpty before it is stored, so a denial
            // carries a reason text.
            GlobalTypes.TestParams.ArgNotEmpty(description);
            Description = description;
        }

        /// <summary>
        /// Описание причины невозможности установить связь с сервером
        /// </summary>
        public string Description { get; private set; }
    }
}

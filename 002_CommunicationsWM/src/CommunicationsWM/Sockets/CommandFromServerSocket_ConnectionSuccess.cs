namespace CommunicationsWM.Sockets
{
    /// <summary>
    /// Соединение с сервером
    /// </summary>
    public class CommandFromServerSocket_ConnectionSuccess : CommandFromServer
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public CommandFromServerSocket_ConnectionSuccess()
        {
        }
    }
}

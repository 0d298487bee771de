namespace CommunicationsWM.Sockets
{
    /// <summary>
    /// Команда соединения с сервером
    /// </summary>
    public class CommandForServerSocket_Connect : CommandForServer
    {
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="server">имя сервера</param>
        /// <param name="port">порт</param>
        public CommandForServerSocket_Connect(
            string server,
            int port)
        {
            // Neither value is checked; empty or out-of-range values are stored as given.
            Server = server;
            Port   = port;
        }
        /// <summary>
        /// Имя сервера
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Порт сервера
        /// </summary>
        public int Port { get; set; }
    }
}

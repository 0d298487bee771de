using Communications.Sockets.Packets;

namespace CommunicationsWM.Sockets
{
    /// <summary>
    /// Команда "тихой" отправки пакета на сервер
    /// </summary>
    public class CommandForServerSocket_SendDataSilent : CommandForServerSocket_SendData
    {
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="packet">пакет для отправки</param>
        public CommandForServerSocket_SendDataSilent(Packet packet)
            : base(packet)
        {
        }
    }
}

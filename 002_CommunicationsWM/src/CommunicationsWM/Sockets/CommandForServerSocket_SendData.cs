using Communications.Sockets.Packets;
using GlobalTypes;

namespace CommunicationsWM.Sockets
{
    /// <summary>
    /// Команда отправки пакета на сервер
    /// </summary>
    public class CommandForServerSocket_SendData : CommandForServer
    {
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="packet">пакет для отправки</param>
        public CommandForServerSocket_SendData(Packet packet)
        {
            // Rejecting a null packet here means Data never has to check for one later.
            TestParams.ArgNotNull(packet);
            Packet = packet;
        }

        /// <summary>
        /// Отправляемый пакет
        /// </summary>
        public Packet Packet { get; private set; }

        /// <summary>
        /// Двоичное представление пакета
        /// </summary>
        public byte[] Data
        {
            get
            {
                // The packet is serialized again on every read of Data, so a packet changed after
                // this command was built is sent in its new state.
                return Packet.GetBytes();
            }
        }
    }
}

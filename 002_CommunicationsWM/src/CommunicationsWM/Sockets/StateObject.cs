using System.Net.Sockets;

namespace CommunicationsWM.Sockets
{
    ///<summary>
    ///State object for receiving data from remote device.
    ///</summary>
    internal class StateObject
    {
        // Client socket.
        public Socket workSocket = null;

        // Size of receive buffer.
        public const int BufferSize = 1024;

        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
    }
}

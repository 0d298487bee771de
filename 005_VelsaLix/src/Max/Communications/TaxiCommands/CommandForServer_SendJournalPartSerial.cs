/*
 * Wraps an order-journal-part packet as a server command, passing it to the
 * CommandForServerSocket_SendDataSilent base and adding no behavior of its own.
 */
namespace Max.Communications.TaxiCommands
{
    using global::Communications.Sockets.Packets;
    using GlobalTypes;
    using CommunicationsWM.Sockets;
    using System.IO.IsolatedStorage;
    using VelsaLix.Java.Packets;

    class CommandForServer_SendJournalPartSerial : CommandForServerSocket_SendDataSilent
    {
        public CommandForServer_SendJournalPartSerial(PacketOrderJournalPartSerial packet)
            : base(packet)
        {
        }

    }
}

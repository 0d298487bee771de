namespace Communications.Sockets.Packets
{
    /// <summary>
    /// Фабрика - для создания из байтовой последовательности конкретного пакета
    /// </summary>
    public abstract class PacketFactory
    {
        /// <summary>
        /// Создать объект пакета из массива байт
        /// </summary>
        /// <param name="packetBytes">массив байт</param>
        /// <returns>пакет</returns>
        public abstract Packet GetPacket(byte[] packetBytes);
    }
}

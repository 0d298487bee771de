namespace Communications.Sockets.Packets
{
    /// <summary>
    /// Пакет длиннее 32Кб: начинается с 0x2B, длина записывается в Int32.
    /// </summary>
    public interface IPacketLength_Int32
    {
    }
}

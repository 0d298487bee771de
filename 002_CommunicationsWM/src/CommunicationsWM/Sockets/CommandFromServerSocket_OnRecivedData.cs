namespace CommunicationsWM.Sockets
{
    /// <summary>
    /// Пришли данные с сервера
    /// </summary>
    public class CommandFromServerSocket_OnRecivedData : CommandFromServer
    {
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="recivedData">принятые данные</param>
        public CommandFromServerSocket_OnRecivedData(byte[] recivedData)
        {
            // The array is stored as passed, not copied, so a caller that reuses its receive
            // buffer changes what this command holds.
            RecivedData = recivedData;
        }
        /// <summary>
        /// Полученные данные
        /// </summary>
        public byte[] RecivedData { get; set; }
    }
}

namespace CommunicationsWM
{
    /// <summary>
    /// Команда серверу
    /// </summary>
    public abstract class CommandForServer
    {
        /// <summary>
        /// конструктор
        /// </summary>
        protected CommandForServer()
        { }
    }
}

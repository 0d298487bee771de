using CommunicationsWM.Sockets;

namespace CommunicationsWM
{
    /// <summary>
    /// Комманда с сервера
    /// </summary>
    public abstract class CommandFromServer
    {
        /// <summary>
        /// Строковое представление
        /// </summary>
        public override string ToString()
        {
            // Returns the runtime type's full name, so each derived command is logged under its
            // own class name without overriding this.
            return GetType().FullName;
        }
    }
}

/*
 * Exception type for a missing server connection; its three constructors only forward to
 * Exception's default, message, and message-plus-inner-exception constructors, adding no data of
 * their own.
 */
using System;

namespace CommunicationsWM
{
    /// <summary>
    /// Ошибка "Нет подключения к серверу".
    /// </summary>
    public class WMException_NoServerConnection : Exception
    {
        #region Constructors

        public WMException_NoServerConnection()
            : base()
        {
        }

        public WMException_NoServerConnection(String message)
            : base(message)
        {
        }

        public WMException_NoServerConnection(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion
    }
}

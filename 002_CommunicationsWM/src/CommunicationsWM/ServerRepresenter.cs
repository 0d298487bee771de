/*
 * Abstract base for a server connection. Subclasses take CommandForServer objects through
 * ExecCommand, report state through IsConnected, and pass incoming CommandFromServer objects to
 * listeners through the protected OnServerEvent. Protected raise helpers notify subscribers of
 * long operations, pings, disconnects and send or receive socket errors. The long-operation and
 * socket-error helpers catch exceptions thrown by subscribers and hand them to
 * ExceptionUtils.Process; the ping, server-event and disconnect helpers do not.
 */
using System;
using CommunicationsWM.Sockets;

namespace CommunicationsWM
{
    /// <summary>
    /// Представитель сервера (умеет соединяться с сервером, посылать данные на сервер, прислушиваться к данным с сервера
    /// </summary>
    public abstract class ServerRepresenter:IDisposable
    {
        #region Abstract methods

        /// <summary>
        /// Послать команду серверу
        /// </summary>
        /// <param name="commandForServer">команда</param>
        public abstract void ExecCommand(CommandForServer commandForServer);

        /// <summary>
        /// Abstract with a setter, so each subclass chooses how connection state is stored and
        /// whether outside code may change it.
        /// </summary>
        public abstract bool IsConnected { get; set; }

        #endregion




        #region Events
        #region OnServerEvent

        /// <summary>
        /// Событие сервера
        /// </summary>
        protected event ServerEventHandler OnServerEvent;

        /// <summary>
        /// Empty base hook that subclasses holding a connection can override; nothing in this class
        /// calls it.
        /// </summary>
        public virtual void CloseConnectionInternal()
        {
        }

        /// <summary>
        /// Генерация сообщения о событии сервера
        /// </summary>
        /// <param name="commandFromServer">команда от сервера</param>
        protected void RaiseOnServerEvent(CommandFromServer commandFromServer)
        {
            // The null check skips raising when there are no subscribers, since invoking a null
            // delegate throws NullReferenceException. Exceptions from subscribers are not caught
            // here and reach the caller.
            if (OnServerEvent != null)
            {
                OnServerEvent(commandFromServer);
            }
        }

        #endregion

        #region OnStartLongOperation

        /// <summary>
        /// Событи начала длительной операции
        /// </summary>
        public event EventHandler OnStartLongOperation;

        protected virtual void RaiseStartLongOperation()
        {
            // Catching here keeps a failing subscriber from interrupting the operation that raised
            // the event; the error goes to ExceptionUtils.Process instead.
            try
            {
                if (OnStartLongOperation != null)
                {
                    OnStartLongOperation(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                GlobalTypesWM.ExceptionUtils.Process("Ошибка при генерации сообщения о начале длительной операции", ex);
            }
        }

        #endregion
        #region OnStopLongOperation

        /// <summary>
        /// Событие о завершении длительной операции
        /// </summary>
        public event EventHandler OnStopLongOperation;

        protected virtual void RaiseStopLongOperation()
        {
            try
            {
                if (OnStopLongOperation != null)
                {
                    OnStopLongOperation(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                GlobalTypesWM.ExceptionUtils.Process("Ошибка при генерации сообщения о завершении длительной операции", ex);
            }
        }

        #endregion

        #region OnPing

        /// <summary>
        /// Событие пинг сервера
        /// </summary>
        public virtual event EventHandler OnPing;

        /// <summary>
        /// Unlike the long-operation helpers there is no try/catch, so an exception from a
        /// subscriber propagates to the caller.
        /// </summary>
        protected void RaiseOnPing()
        {
            if (OnPing != null)
            {
                OnPing(this, EventArgs.Empty);
            }
        }


        public virtual event EventHandler OnDisconnectFromServer;

        /// <summary>
        /// Virtual, so an override that does not call base will not notify OnDisconnectFromServer
        /// subscribers.
        /// </summary>
        protected virtual void NormalDisconnectFromServer()
        {
            if (OnDisconnectFromServer != null)
            {
                OnDisconnectFromServer(this, EventArgs.Empty);
            }
        }

		#endregion
		#region OnSocketException

        /// <summary>
        /// Событие ошибки при отправке на сервер
        /// </summary>
        public event ExceptionEventHandler OnSendCommandError;

        /// <summary>
        /// ошибка сокета при получении данных от сервера
        /// </summary>
        public event ExceptionEventHandler OnReciveCommandError;

        #region Обработчики событий

        /// <summary>
        /// If a subscriber throws, that second exception is logged and swallowed. When nobody has
        /// subscribed, the original ex is neither logged nor rethrown.
        /// </summary>
        protected virtual void ProcessSendSocketException(Exception ex)
        {
            try
            {
                if (OnSendCommandError != null)
                    OnSendCommandError(ex);
            }
            catch (Exception evCatch)
            {
                GlobalTypesWM.ExceptionUtils.Process(
                    "Ошибка при обработке исключения при отправке данных на сервер", evCatch);
            }
        }

        /// <summary>
        /// Same pattern as the send helper, for receive errors through OnReciveCommandError.
        /// </summary>
        protected virtual void ProcessReciveSocketException(Exception ex)
        {
            try
            {
                if (OnReciveCommandError != null)
                    OnReciveCommandError(ex);
            }
            catch (Exception evCatch)
            {
                GlobalTypesWM.ExceptionUtils.Process(
                    "Ошибка при обработке исключения при получении данных с сервера", evCatch);
            }
        }

        #endregion
        #endregion

        #endregion
        public virtual void Dispose()
        {
            // Only ping subscribers are cleared; every other event keeps its handlers after
            // Dispose, so those objects stay referenced.
            OnPing = null;
        }
    }
}

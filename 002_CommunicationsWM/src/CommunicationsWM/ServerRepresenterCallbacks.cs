/*
 * Handler signatures for exceptions and server commands, plus a callback through which ExecCommand
 * reports a send command's outcome.
 */
using System;
using Communications.Sockets.Packets;

namespace CommunicationsWM
{
    public delegate void ExceptionEventHandler(Exception ex);
    public delegate void ServerEventHandler(CommandFromServer commandFromServer);

    public interface ICommandResultCallBack
    {
        void ExecuteResult(Boolean result);
    }
}

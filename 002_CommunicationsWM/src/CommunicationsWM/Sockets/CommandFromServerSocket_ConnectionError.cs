/*
 * Socket-specific subtype of the error command; it adds no members and its constructors forward
 * unchanged, so handlers can tell connection failures apart by type.
 */
using System;

namespace CommunicationsWM.Sockets
{
    public class CommandFromServerSocket_ConnectionError : CommandFromServer_Error
    {
        public CommandFromServerSocket_ConnectionError(String errorDescription) : base(errorDescription) { }
        public CommandFromServerSocket_ConnectionError(Exception e) : base(e) { }
        public CommandFromServerSocket_ConnectionError(String errorDescription, Exception e) : base(errorDescription, e) { }
    }
}

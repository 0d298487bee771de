/*
 * Error event command that carries a description, the exception behind it, or both; each
 * one-argument constructor leaves the other property null.
 */
using System;

namespace CommunicationsWM
{
    public class CommandFromServer_Error : CommandFromServer
    {
        public CommandFromServer_Error(String errorDescription) : this(errorDescription, null) { }

        public CommandFromServer_Error(Exception e) : this(null, e) { }

        public CommandFromServer_Error(String errorDescription, Exception e)
        {
            ErrorDescription = errorDescription;
            Exception = e;
        }

        public String ErrorDescription { get; set; }
        public Exception Exception { get; set; }
    }
}

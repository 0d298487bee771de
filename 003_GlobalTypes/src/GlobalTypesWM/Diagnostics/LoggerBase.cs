/*
 * Builds log-message event arguments that merge a heading and a body. Also defines a base log
 * writer whose Write and Close overloads do nothing by default, so a subclass overrides only the
 * ones it needs. Subclasses raise OnLogMessageAdded through the protected helper.
 */
using System;
using GlobalTypesWM;
using GlobalTypes;

namespace GlobalTypesWM.Diagnostics
{
    /// <summary>
    /// Событие добавления сообщения в лог/
    /// </summary>
    public sealed class LogMessageAddedEventArgs : EventArgs
    {
        public LogMessageAddedEventArgs(string head, string msg)
            : base()
        {
            // With no head the text is msg alone. With a head but an empty msg it is the head
            // alone. Otherwise it is the head and msg on separate lines, e.g. "Error" and "Disk
            // full" become "Error", a newline, then "Disk full".
            if (string.IsNullOrEmpty(head))
                msgText = msg;
            else
                msgText = ((string.IsNullOrEmpty(msg)) ? head : string.Concat(head, Environment.NewLine, msg));
        }

        string msgText;

        public string Text { get { return msgText; } }
    }

    /// <summary>
    /// Общее описание писателя лога
    /// </summary>
    public abstract class LoggerBase
    {
        public static LogMessageAddedEventArgs CreateArgs(string head, string msg)
        {
            return new LogMessageAddedEventArgs(head, msg);
        }

        public event EventHandler<LogMessageAddedEventArgs> OnLogMessageAdded;

        public virtual void Write(string logMsg)
        {
        }

        public virtual void Write(LogMessageAddedEventArgs e)
        {
        }

        public virtual void Write(string head, string logMsg)
        {
        }

        public virtual void Close()
        {
        }

        protected void OnLogMessageAddedHandler(LogMessageAddedEventArgs e)
        {
            // The event is raised only when a handler is attached, so calling this with no
            // subscribers does nothing.
            if (OnLogMessageAdded != null)
                OnLogMessageAdded(this, e);
        }
    }
}

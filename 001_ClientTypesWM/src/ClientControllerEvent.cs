using System;

namespace ClientTypesWM
{
    /// <summary>
    /// !Класс является устаревшим! Лучше создавать для каждого события отдельный класс
    /// или использовать существующий в .net Framework.
    /// </summary>
    public abstract class ClientControllerEvent
    {
        /// <summary>
        /// Пустое событие.
        /// </summary>
        public static ClientControllerEvent Empty
        {
            // Empty is null, so handlers that receive it must check for null before using the
            // event.
            get
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Event that carries only a text description; the description is stored as given, including
    /// null.
    /// </summary>
    public class ClientControllerEventWithDescription : ClientControllerEvent
    {
        public ClientControllerEventWithDescription(string description)
        {
            Description = description;
        }

        public String Description { get; private set; }
    }
}

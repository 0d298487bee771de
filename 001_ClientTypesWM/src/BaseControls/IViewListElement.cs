namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Инерфейс для элементов списков
    /// </summary>
    public interface IViewListElement
    {
        /// <summary>
        /// Id элемента
        /// </summary>
        string Id
        {
            // Id is the string identifier, while Tag and Tag2 are separate integers; nothing here
            // keeps them consistent with each other.
            get;
            set;
        }

        /// <summary>
        /// Числовой Id элемента
        /// </summary>
        int Tag
        {
            // Tag and Tag2 are plain integers stored alongside the string Id and have no defined
            // relation to it.
            get;
            set;
        }

        /// <summary>
        /// Числовой Id элемента 2
        /// </summary>
        int Tag2
        {
            get;
            set;
        }

        /// <summary>
        /// Текст элемента
        /// </summary>
        string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Описание элемента
        /// </summary>
        string Description
        {
            get;
            set;
        }
    }
}

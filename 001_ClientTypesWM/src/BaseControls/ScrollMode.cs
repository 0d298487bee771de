namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Направления прокрутки ListViewClient
    /// </summary>
    public enum ScrollMode
    {
        /// <summary>
        /// На первый элемент
        /// </summary>
        Home,

        /// <summary>
        /// На заглавную страницу
        /// </summary>
        PageUp,

        /// <summary>
        /// На одну строку верх
        /// </summary>
        LineUp,

        /// <summary>
        /// На одну страку вниз
        /// </summary>
        LineDown,

        /// <summary>
        /// На одну страницу вниз
        /// </summary>
        PageDown,

        /// <summary>
        /// В конец
        /// </summary>
        End
    }
}

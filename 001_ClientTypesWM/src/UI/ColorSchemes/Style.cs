namespace ClientTypesWM.UI.ColorSchemes
{
    /// <summary>
    /// Режимы отображения окна.
    /// </summary>
    public enum Style
    {
        /// <summary>
        /// Стандартный режим отображения окна
        /// </summary>
        Default,

        /// <summary>
        /// Режим отображения окна для ночного времени
        /// </summary>
        Night
    }
}

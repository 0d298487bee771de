namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Стиль переноса строки
    /// </summary>
    public enum TextWrapping
    {
        /// <summary>
        /// Флаг WrapWrapWithOverflow
        /// </summary>
        WrapWithOverflow,

        /// <summary>
        /// Флаг NoWrap
        /// </summary>
        NoWrap,

        /// <summary>
        /// Флаг Wrap
        /// </summary>
        Wrap
    }
}

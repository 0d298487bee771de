namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Направления выравнивания текста
    /// </summary>
    public enum TextAlignment
    {
        /// <summary>
        /// По левому краю
        /// </summary>
        Left,

        /// <summary>
        /// По правому краю
        /// </summary>
        Right,

        /// <summary>
        /// По центру
        /// </summary>
        Center,

        /// <summary>
        /// Меняющийся от строки к строке
        /// </summary>
        Justify
    }
}

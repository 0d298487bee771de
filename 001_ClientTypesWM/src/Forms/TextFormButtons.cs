namespace ClientTypesWM.Forms
{
    /// <summary>
    /// Кнопки формы запроса ввода
    /// </summary>
    public enum TextFormButtons
    {
        /// <summary>
        /// Кнопок нет
        /// </summary>
        None,

        /// <summary>
        /// Кнопка да
        /// </summary>
        Yes,

        /// <summary>
        /// Кнпока OK
        /// </summary>
        OK,
        Ok = OK,

        /// <summary>
        /// Кнопки Да Нет
        /// </summary>
        YesNo
    }
}

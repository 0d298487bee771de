namespace ClientTypesWM
{
    /// <summary>
    /// Типы окон с сообщениями
    /// </summary>
    public enum MessageViewType
    {
        /// <summary>
        /// Неизвестный тип сообщения
        /// </summary>
        Unknown,

        /// <summary>
        /// Окно с кнопками да, нет
        /// </summary>
        YesNo,

        /// <summary>
        /// Окно с кнопкой ОК
        /// </summary>
        Ok,

        /// <summary>
        /// Соощение без кнопок
        /// </summary>
        None
    }
}

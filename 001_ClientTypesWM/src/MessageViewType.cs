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
        None,

        /// <summary>
        /// Информационное сообщение
        /// </summary>
        Info,

        /// <summary>
        /// Предупреждение
        /// </summary>
        Warning,

        /// <summary>
        /// Сообщение об ошибке
        /// </summary>
        Error,

        /// <summary>
        /// Сообщение о выполнении обновления
        /// </summary>
        Updating,

        /// <summary>
        /// Сообщение с двумя кнопками
        /// </summary>
        TwoButtonsMessageViewType,

        /// <summary>
        /// Сообщение на жёлтом фоне
        /// </summary>
        MessageYellow
    }
}

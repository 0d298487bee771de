namespace GlobalTypes
{
    /// <summary>
    /// Форматы отображаемых сообщений
    /// </summary>
    public enum MessageFormat
    {
        /// <summary>
        /// Неопределен
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Формат диалоговой панели
        /// </summary>
        DialogForm = 1,
        /// <summary>
        /// Формат оповещения (сверху экрана)
        /// </summary>
        Alert = 2,
    }
    /// <summary>
    /// Типы отображаемых сообщений
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Ошибка
        /// </summary>
        Error = 0,
        /// <summary>
        /// Предупреждение
        /// </summary>
        Warning = 1,
        /// <summary>
        /// Информационное сообщение
        /// </summary>
        Information = 2,
    }
}

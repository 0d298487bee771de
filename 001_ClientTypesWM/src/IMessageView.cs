namespace ClientTypesWM
{
    /// <summary>
    /// Результат возвращаемый с формы запроса на выбор
    /// </summary>
    public enum MessageResult
    {
        /// <summary>
        /// Неизвестный результат
        /// </summary>
        Unknown,

        /// <summary>
        /// Нажата кнопка ОК
        /// </summary>
        OK,

        /// <summary>
        /// Нажата кнопка Отмена
        /// </summary>
        Cancel,

        /// <summary>
        /// Нажата кнопка Да
        /// </summary>
        Yes = 6,

        /// <summary>
        /// Нажата кнопка Нет
        /// </summary>
        No = 7
    }

    /// <summary>
    /// Делегат для вывода сообщений.
    /// </summary>
    /// <param name="caption">Заголовок сообщения</param>
    /// <param name="text">Текст сообщения для отображения</param>
    /// <param name="yesButtonText">Текст кнопки да</param>
    /// <param name="noButtonText">Текст кнопки нет</param>
    /// <param name="showMessageResultDelegate">Делегат для возврата результата запроса</param>
    public delegate void ShowMessageDelegate(string caption, string text, string yesButtonText, string noButtonText, ShowMessageResultDelegate showMessageResultDelegate);    

    /// <summary>
    /// Делегат для возвращения результат отображения сообщения
    /// </summary>
    /// <param name="msgResult">Результат</param>
    public delegate void ShowMessageResultDelegate(System.Windows.Forms.DialogResult msgResult);        

    /// <summary>
    /// Интерфейс для информационных и предупреждающих сообщений
    /// </summary>
    public interface IMessageView : ITerminalClientView
    {
        /// <summary>
        /// Код запроса
        /// </summary>
        int MessageCode { get; set; }

        /// <summary>
        /// Результат запроса
        /// </summary>
        MessageResult MessageResult { get; }

        /// <summary>
        /// Сообщение
        /// </summary>
        string Message { get; set; }
    }
}

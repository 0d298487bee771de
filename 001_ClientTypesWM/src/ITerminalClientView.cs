namespace ClientTypesWM
{
    using System.Windows.Forms;

    /// <summary>
    /// Клиентское представление клиентского терминала. Класс обертки для всех
    /// форм и пользовательских элементов, используемых клиентским терминалом
    /// </summary>
    public interface ITerminalClientView : IClientView
    {
        /// <summary>
        /// Хост форма для отображения
        /// </summary>
        Form HostForm
        {
            // Implementations are expected to use this form as the host when showing the view; it
            // may be assigned after the view is created.
            get;
            set;
        }

        /// <summary>
        /// Возникает при закрытии обертки (формы, фрейма и т.п.)
        /// </summary>
        event System.EventHandler OnCloseView;

        /// <summary>
        /// Возникает при необходимости тревожной сигнализации. Индикаторы тревоги могут быть
        /// не только мигающие лампы и сирена, но и быстрый вывод на представление которое ждет завершения операции
        /// </summary>
        event System.EventHandler OnAlert;

        /// <summary>
        /// Содержит метод освобождения ресурсов обертки
        /// </summary>
        void DisposeView();

        /// <summary>
        /// Делегат метода вывода информации в том числе и в журнал
        /// </summary>
        /// <param name="showMessageDelegate">Метод вывода информации</param>
        void SetShowMessageDelegate(ShowMessageDelegate showMessageDelegate);
    }
}

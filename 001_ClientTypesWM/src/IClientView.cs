namespace ClientTypesWM
{
    using ClientTypesWM.UI.ColorSchemes;

    /// <summary>
    /// Интерфейс представления. Представлением является форма, пользовательский элемент или какая-либо
    /// обертка для них.
    /// </summary>
    public interface IClientView
    {
        /// <summary>
        /// Отображает представление
        /// </summary>
        void ShowView();

        /// <summary>
        /// Закрывает представление
        /// </summary>
        void CloseView();

        /// <summary>
        /// Применяет цветовую схему стиля оформления
        /// </summary>
        /// <param name="styleProvider">Поставщик цветов для стиля</param>
        void ApplyStyle(StyleProvider styleProvider);

        /// <summary>
        /// Отображает представление на переднем плане
        /// </summary>
        void BringToFront();

        /// <summary>
        /// Возникает при необходимости отображения представления
        /// </summary>
        event ShowViewDelegate OnShowView;
    }
}

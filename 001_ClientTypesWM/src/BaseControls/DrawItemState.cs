namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Состояние отрисовки элементов
    /// </summary>
    public enum DrawItemState
    {
        /// <summary>
        /// Неизвестное состояние
        /// </summary>
        Unknown,

        /// <summary>
        /// Обычное (невыделенное) состояние элемента
        /// </summary>
        Active = Unknown,

        /// <summary>
        /// Элемент выбран
        /// </summary>
        Selected
    }
}

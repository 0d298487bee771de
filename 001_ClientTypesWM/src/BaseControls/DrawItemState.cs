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
        /// Элемент выбран
        /// </summary>
        Selected
    }
}

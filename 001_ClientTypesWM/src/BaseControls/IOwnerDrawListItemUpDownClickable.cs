namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Интерфейс для элементов OwnerDrawList обрабатывающих события нажатия на них
    /// и возвращающих направление в котором нажато на них. 
    /// </summary>
    /// <remarks>
    /// Подразумеваются элементы типа вниз-вверх
    /// </remarks>
    public interface IOwnerDrawListItemUpDownClickable
    {
        /// <summary>
        /// Обработка нажатия
        /// </summary>
        /// <param name="x">Координата нажатия по X</param>
        /// <param name="y">Координата нажатия по Y</param>
        /// <param name="up">true - нажато на верхний или обычный элемент, false - нажато на нижний элемент</param>
        void Click(int x, int y, bool up);
    }
}

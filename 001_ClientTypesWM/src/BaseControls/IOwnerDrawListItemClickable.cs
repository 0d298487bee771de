namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Интерфейс для элементов OwnerDrawList обрабатывающих события нажатия на них
    /// </summary>
    public interface IOwnerDrawListItemClickable
    {
        /// <summary>
        /// Обработка нажатия
        /// </summary>
        /// <param name="x">Координата нажатия по X</param>
        /// <param name="y">Координата нажатия по Y</param>
        void Click(int x, int y);
    }
}

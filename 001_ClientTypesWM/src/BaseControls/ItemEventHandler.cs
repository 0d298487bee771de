namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Делегат обработчика событий элемента списка
    /// </summary>
    /// <param name="selectedItem">Элемент для которого вызвано событие</param>
    public delegate void ItemEventHandler(OwnerDrawListItem selectedItem);
}

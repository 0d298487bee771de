namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Делегат обработчика выделения элемента списка
    /// </summary>
    /// <param name="selectedItem">Элемент для которого вызвано событие</param>
    /// <param name="prevState">Предыдущий статус элемента</param>
    public delegate void ItemSelectEventHandler(OwnerDrawListItem selectedItem, DrawItemState prevState);
}

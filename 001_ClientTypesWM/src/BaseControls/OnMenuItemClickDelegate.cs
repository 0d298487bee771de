namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Метод обработки события при нажатии на пункт меню
    /// </summary>
    /// <param name="menuItem">Выбранный пункт меню</param>
    public delegate void OnMenuItemClickDelegate(ButtonsListItem menuItem);
}

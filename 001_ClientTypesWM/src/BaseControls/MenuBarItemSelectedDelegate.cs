namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Делегат обработчика события выделения элемента меню
    /// </summary>
    /// <param name="barItem">Выделенный элемент</param>
    public delegate void MenuBarItemSelectedDelegate(MenuBarItem barItem);
}

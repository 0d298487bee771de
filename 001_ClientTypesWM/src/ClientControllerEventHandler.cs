namespace ClientTypesWM
{
    /// <summary>
    /// Делегат обработчика события контроллера
    /// </summary>
    /// <param name="clientControllerEvent">Информация о событии</param>
    public delegate void ClientControllerEventHandler(ClientControllerEvent clientControllerEvent);    

    /// <summary>
    /// Делегат обработчика события контроллера
    /// </summary>
    public delegate void ClientControllerSimpleEventHandler();
}

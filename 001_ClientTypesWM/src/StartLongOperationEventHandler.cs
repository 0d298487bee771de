namespace ClientTypesWM
{
    /// <summary>
    /// Делегат обработчика событий долгих серверных опреаций
    /// </summary>
    /// <param name="operationName">Имя операции</param>
    /// <param name="operationDescription">Подробное описание операции</param>
    public delegate void StartLongOperationEventHandler(string operationName, string operationDescription);
}

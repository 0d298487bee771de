namespace ClientTypesWM
{
    /// <summary>
    /// Делегат отображения информационного или предупреждающего сообщения
    /// </summary>
    /// <param name="caption">Заголовок сообщения</param>
    /// <param name="message">Отображаемое сообщение</param>
    public delegate void OnShowMessageDelegate(string caption, string message);
}

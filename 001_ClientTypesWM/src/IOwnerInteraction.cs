namespace ClientTypesWM
{
    /// <summary>
    /// Интерфейс взаимодействия с клиентским контроллером
    /// </summary>
    public interface IOwnerInteraction
    {
    }
}

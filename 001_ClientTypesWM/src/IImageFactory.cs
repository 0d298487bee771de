namespace ClientTypesWM
{
    using System.Drawing;

    /// <summary>
    /// Интерфейс для класса возвращающего изображение по Id
    /// </summary>
    public interface IImageFactory
    {
        /// <summary>
        /// Возвращает изображение по его Id
        /// </summary>
        /// <param name="idImage">Id изображения</param>
        /// <returns>Отображаемое изображение</returns>
        /// <remarks>При ошибках отдает null</remarks>
        Bitmap GetImageById(int idImage);
    }
}

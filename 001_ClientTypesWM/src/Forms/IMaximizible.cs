namespace ClientTypesWM.Forms
{
    /// <summary>
    /// Делегат обработчика событий Maximize/Minimize
    /// </summary>
    /// <param name="maximize">true - Maximize false - Minimize</param>
    public delegate void MaximizeMinimizeDelegate(bool maximize);

    /// <summary>
    /// Интерфейс убирающий стандартную рамку окна и предоставляющийдля определенные свои возможности
    /// </summary>
    public interface IMaximizible
    {
        /// <summary>
        /// Возникает при необходимости окно Maximize/Minimize.
        /// </summary>
        event MaximizeMinimizeDelegate MaximizeMinimizeEvent;

        /// <summary>
        /// Maximize/Minimize окна
        /// </summary>
        /// <param name="maximize">true - Maximize false - Minimize</param>
        void MaximizeMinimize(bool maximize);
    }
}

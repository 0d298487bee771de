namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Направление градиенции
    /// </summary>
    public enum LinearGradientMode
    {
        /// <summary>
        /// Горизонтальная градиенция
        /// </summary>
        Horizontal,
        
        /// <summary>
        /// Вертикальная градиенция
        /// </summary>
        Vertical
    }
}

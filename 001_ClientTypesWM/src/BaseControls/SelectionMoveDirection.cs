namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Направления перемещения выделения в ButtonsListEx
    /// </summary>
    public enum SelectionMoveDirection
    {
        /// <summary>
        /// Вниз
        /// </summary>
        Down,

        /// <summary>
        /// Вверх
        /// </summary>
        Up
    }
}

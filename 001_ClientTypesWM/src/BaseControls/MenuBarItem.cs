namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Пункт панели меню (кнопка софт-клавиши)
    /// </summary>
    public class MenuBarItem : ButtonsListItem
    {
        public MenuBarItem()
            : base(string.Empty, string.Empty)
        {
            Visible = true;
        }

        /// <summary>
        /// Код команды, связанной с пунктом
        /// </summary>
        public int ItemResult { get; set; }

        public bool Visible { get; set; }
    }
}

namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Признак элемента OwnerDrawList (IOwnerDrawListItemClickable), нажатие на который
    /// обрабатывается при отпускании, а не при нажатии
    /// </summary>
    public interface IOwnerDrawListItemUpClickable
    {
    }
}

namespace ClientTypesWM.BaseControls
{
    using System.Windows.Forms;

    /// <summary>
    /// Интерфейс для классов которым нужна родительская форма(визуальные элементы форм с меню, окна сообщений)
    /// </summary>
    public interface INeedOwnerForm
    {
        /// <summary>
        /// Свойство содержащее форму с которой объект связан
        /// </summary>
        Form Owner
        {
            // This is settable so the owning form can be attached after the object is constructed.
            get;
            set;
        }
    }
}

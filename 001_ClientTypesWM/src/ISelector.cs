namespace ClientTypesWM
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using GlobalTypes;

    /// <summary>
    /// Делегат отображения формы
    /// </summary>
    /// <param name="ioc">Объект интерфейса взаимодействия с клиентским контроллером</param>
    /// <param name="currentId">Текущий выбранный Id</param>
    public delegate void ShowFormDelegate(IOwnerInteraction ioc, string currentId);

    /// <summary>
    /// Интерфейс для классов выполняющих выборку и заполнение объектов
    /// идентификаторами
    /// </summary>
    public interface ISelector :IDisposable
    {
        /// <summary>
        /// Выбор значения в диалоге выбора и автоматическое заполнение
        /// полей
        /// </summary>
        /// <param name="host">Родительская форма</param>
        /// <param name="caption">заголовок формы</param>
        /// <param name="idElement">Выбранный Id</param>
        /// <param name="elements">список элементов</param>
        /// <returns>true - выбрано новое значение, false - выбор не был произведен </returns>
        bool Select(Form host, string caption, List<IdString> elements, out string idElement);
    }
}

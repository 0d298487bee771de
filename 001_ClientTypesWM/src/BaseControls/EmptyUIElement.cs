namespace ClientTypesWM.BaseControls
{
    using System;

    /// <summary>
    /// Пустой UIElement. Может быть создан методом Activator.CreateInstance, используется при
    /// десерилизации екранов
    /// </summary>
    public class EmptyUIElement : UIElement
    {
        /// <summary>
        /// Создает пустой элемент интерфейса
        /// </summary>
        public EmptyUIElement()
        {
        }
    }
}

using System;
using System.Collections.Generic;

namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Определяет технологию поиска визуальных элементов управления по их имени
    /// </summary>
    public sealed class VisualCollection : System.Collections.Generic.List<UIElement>
    {
        private System.Collections.Generic.Dictionary<string, int> nameList;
        private Canvas canvas;

        public VisualCollection()
        {
            nameList = new System.Collections.Generic.Dictionary<string, int>();
        }

        public VisualCollection(Canvas canvas)
        {
            this.canvas = canvas;
            nameList = new System.Collections.Generic.Dictionary<string, int>();
        }

        /// <summary>
        /// Метод, добавляющий элемент визуальной коллекции
        /// </summary>
        /// <typeparam name="T">тип добавляемого элемента визуального интерфейса</typeparam>
        /// <param name="build">Добавляемый элемент визуального интерфейса</param>
        /// <returns>Добавленный элемент визуального интерфейса</returns>
        public T Add<T>(Func<T> build)
        {
            T res = build();
            // If T is not a UIElement, the cast gives null and the Add below throws when it reads
            // Name.
            Add(res as UIElement);
            return res;
        }

        public void Add(UIElement element)
        {
            // The index stored is the position the element is about to take. Names and indexes
            // match only while elements are appended through this method. A duplicate name throws
            // here, before the element is added, so the collection is left unchanged.
            if (element.Name != "")
                nameList.Add(element.Name, this.Count);

            element.Parent = canvas;

            element.Invalidate += new EventHandler(element_Invalidate);

            // The style is applied after Parent is set and before the element joins the list.
            ClientTypesWM.UI.ColorSchemes.StyleProvider.Instance.ApplyStyle(element);

            base.Add(element);
        }

        void element_Invalidate(object sender, EventArgs e)
        {
            canvas.InvalidateChild(sender as UIElement);
        }

        /// <summary>
        /// Возвращает элемент управления, соответствующий индексу в списке (например myList[“nameGood”])
        /// </summary>
        /// <param name="name">Имя искомого элемента управления</param>
        /// <returns>Элемент визуального интерфейса, соответствующий указанному имени в списке</returns>
        public UIElement this[string name]
        {
            // An unknown name throws KeyNotFoundException.
            get { return this[nameList[name]]; }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace GlobalTypes
{
	/// <summary>
	/// Контейнер для хранения объектов типа IdString.
	/// </summary>
	public class IdStringCollection : IEnumerable
	{	
		#region Поля

		/// <summary>
		/// Коллекция объектов.
		/// </summary>
		protected List<IdString> collection;

		#endregion

		#region Конструкторы

		/// <summary>
		/// Конструктор для создания пустой коллекции.
		/// </summary>
		public IdStringCollection() :
			this(null)
		{
		}

		/// <summary>
		/// Конструктор для копирующего создания объектов.
		/// </summary>
		/// <param name="objects">Объекты, добавляемые в коллекцию.</param>
		public IdStringCollection(List<IdString> objects)
		{
			// The list must exist before the loop: Add is virtual, and a subclass override such as
			// the unique collection's runs here, before the subclass constructor body.
			collection = new List<IdString>();
			if (objects != null)
			{
				foreach (IdString source in objects)
				{
					Add(source);
				}
			}
		}

		#endregion

		#region Методы добавления и вставки

		/// <summary>
		/// Добавляет IdString в коллекцию
		/// </summary>
		/// <param name="item">Добавляемый объект</param>
		public virtual void Add(IdString item)
		{
			// Accepts null and duplicate items.
			collection.Add(item);
		}

        /// <summary>
        /// Возвращает первый элемент коллекции
        /// </summary>
        public IdString First()
        {
            // Returns null on an empty collection instead of throwing.
            if (collection == null || collection.Count == 0)
                return null;
            return collection[0];
        }
		
		/// <summary>
		/// Добавляет IdString в коллекцию
		/// </summary>
		/// <param name="keyValue">Значение ключа</param>
		/// <param name="stringValue">Строковое значение</param>
		public virtual void Add(string keyValue, string stringValue)
		{
			this.Add(new IdString(keyValue, stringValue));
		}

		/// <summary>
		/// Добавляет IdString в коллекцию
		/// </summary>
		/// <param name="keyValue">Значение ключа</param>
		/// <param name="stringValue">Строковое значение</param>
		public virtual void Add(int keyValue, string stringValue)
		{
			this.Add(new IdString(keyValue.ToString(), stringValue));
		}

		#endregion

		#region Свойства и другие методы

		/// <summary>
		/// Возвращает количество элементов в коллекции
		/// </summary>
		public int Count
		{
			get
			{
				return collection==null? 0 : collection.Count;
			}
		}

		/// <summary>
		/// Проверяет наличие ключа в коллекции
		/// </summary>
		/// <param name="key"></param>
		/// <returns>True, если в коллекции есть такой ключ</returns>
		public bool ContainsKey(string key)
		{
			// Key comparison ignores case and a null key returns false; a null item or an item
			// with a null KeyValue throws NullReferenceException.
			foreach (IdString id_string in collection)
			{
				if (id_string.KeyValue.Equals(key, StringComparison.InvariantCultureIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Возвращает элемент коллекции по индексу
		/// </summary>
		/// <param name="index">Индекс элемента</param>
		/// <returns>элемент коллекции соответствующий указанному индексу</returns>
		public IdString this[int index]
		{
			get
			{
				// Throws ArgumentOutOfRangeException outside 0..Count-1.
				return collection[index];
			}
		}

		/// <summary>
		/// вставляет элемент с указанным значением индекса.
		/// </summary>
		/// <param name="index">Индекс. Добавляемый объект имеет это значение индекса.</param>
		/// <param name="item">Объект класса IdString который необходимо добавить</param>
		public void Insert(int index, IdString item)
		{
			// Goes straight to the list, not through the virtual Add, so an override's checks do
			// not run here. Index may equal Count to append.
			collection.Insert(index, item);
		}

		#endregion

		#region Члены IEnumerable

		/// <summary>
		/// Реализация метода перечисления по шаблону
		/// </summary>
		/// <returns>Перечислитель</returns>
		public IdStringEnumerator GetEnumerator()
		{
			return new IdStringEnumerator(collection);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}

using System;
using System.Collections.Generic;

namespace GlobalTypes
{
	/// <summary>
	/// Контейнер для хранения неповторяющихся объектов типа IdString.
	/// </summary>
	public class IdStringUniqueCollection : IdStringCollection
	{
		/// <summary>
		/// Конструктор для создания пустой коллекции.
		/// </summary>
		public IdStringUniqueCollection() :
			this(null)
		{
		}

		/// <summary>
		/// Конструктор для копирующего создания объектов.
		/// </summary>
		/// <param name="objects">Объекты, добавляемые в коллекцию.</param>
		public IdStringUniqueCollection(List<IdString> objects) :
			base(objects)
		{
		}

		/// <summary>
		/// Добавляет IdString в коллекцию, если такого элемента в ней еще нет
		/// </summary>
		/// <param name="item">Добавляемый объект</param>
		public override void Add(IdString item)
		{
			// List.Contains falls back to Equals(object) because IdString does not implement
			// IEquatable, so keys differing only in case count as duplicates. Also runs for each
			// item given to the constructor, so a duplicate there throws.
			if (collection.Contains(item))
			{
				throw new ArgumentException("Элемент уже содержится в коллекции");
			}
			base.Add(item);
		}

		/// <summary>
		/// Удаляет элемент с указанным индексом
		/// </summary>
		/// <param name="i">Индекс элемента</param>
		public void RemoveAt(int i)
		{
			// Throws ArgumentOutOfRangeException for an invalid index.
			collection.RemoveAt(i);
		}
	}
}

/*
 * Walks a list of IdString from the first item, checking the list's current Count on every
 * MoveNext.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GlobalTypes
{
	/// <summary>
	/// Перечислитель объектов IdString коллекции IdStringCollection.
	/// </summary>
	public class IdStringEnumerator : IEnumerator
	{
		List<IdString> collection;
		/// <summary>
		/// -1 is before the first item; MoveNext increments before comparing.
		/// </summary>
		int index = -1;

		public IdStringEnumerator(List<IdString> collection)
		{
			this.collection = collection;
		}

		public IdString Current
		{
			get { return collection[index]; }
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		public bool MoveNext()
		{
			return ++index < collection.Count;
		}

		public void Reset()
		{
			index = -1;
		}
	}
}

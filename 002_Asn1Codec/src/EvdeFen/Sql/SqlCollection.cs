using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Ordered list of the parts of a SQL statement (tables, columns, expressions, parameters),
	/// read by position.
	/// </summary>
	public class SqlCollection<T> : IEnumerable<T>
	{
		private readonly List<T> items = new List<T>();

		public void Add(T item)
		{
			items.Add(item);
		}

		public void AddAll(SqlCollection<T> other)
		{
			items.AddRange(other.items);
		}

		public int Size()
		{
			return items.Count;
		}

		public T Get(int index)
		{
			return items[index];
		}

		public void Set(int index, T item)
		{
			items[index] = item;
		}

		public bool Remove(T item)
		{
			return items.Remove(item);
		}

		/// <summary>
		/// A new collection holding the same items; the items themselves are not copied.
		/// </summary>
		public object Clone()
		{
			SqlCollection<T> copy = new SqlCollection<T>();
			copy.items.AddRange(items);
			return copy;
		}

		public IEnumerator<T> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}

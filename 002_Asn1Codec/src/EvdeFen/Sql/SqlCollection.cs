using System;
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Nodes of a statement that can be copied; Clone copies the node and the nodes it holds.
	/// </summary>
	public interface ISqlCloneable
	{
		object Clone();
	}

	/// <summary>
	/// A part of a parsed statement: the statement, a table, a join, a column or another expression.
	/// </summary>
	public interface ISqlElement
	{
	}

	/// <summary>
	/// Walks a statement's parts (SqlQueryStatement.Accept).
	/// </summary>
	public interface ISqlQueryVisitor
	{
		void Visit(SqlStatement statement);

		void Visit(SqlColumn column);

		void Visit(SqlConditionNode node);

		void Visit(SqlTable table);
	}

	/// <summary>
	/// The ordered list the SQL model keeps its columns, tables, expressions and parameters in.
	/// </summary>
	public class SqlCollection<T> : IEnumerable<T>
	{
		private readonly List<T> _items;

		public SqlCollection()
		{
			_items = new List<T>();
		}

		public SqlCollection(IEnumerable<T> items)
		{
			_items = new List<T>(items);
		}

		public void Add(T item)
		{
			_items.Add(item);
		}

		public void AddAll(IEnumerable<T> items)
		{
			if (items != null)
			{
				_items.AddRange(items);
			}
		}

		public int Size()
		{
			return _items.Count;
		}

		public T Get(int index)
		{
			return _items[index];
		}

		public void Set(int index, T item)
		{
			_items[index] = item;
		}

		public bool Remove(T item)
		{
			return _items.Remove(item);
		}

		public void RemoveAt(int index)
		{
			_items.RemoveAt(index);
		}

		public int IndexOf(T item)
		{
			return _items.IndexOf(item);
		}

		public void Clear()
		{
			_items.Clear();
		}

		/// <summary>
		/// Items that are themselves cloneable are cloned; the others are shared with this list.
		/// </summary>
		public SqlCollection<T> Clone()
		{
			SqlCollection<T> copy = new SqlCollection<T>();
			foreach (T item in _items)
			{
				ISqlCloneable cloneable = item as ISqlCloneable;
				copy.Add(cloneable != null ? (T) cloneable.Clone() : item);
			}
			return copy;
		}

		public SqlCollectionEnum<T> GetEnumerator()
		{
			return new SqlCollectionEnum<T>(_items);
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// Walks a SqlCollection in order.
	/// </summary>
	public sealed class SqlCollectionEnum<T> : IEnumerator<T>
	{
		private List<T>.Enumerator _inner;

		internal SqlCollectionEnum(List<T> items)
		{
			_inner = items.GetEnumerator();
		}

		public T Current
		{
			get { return _inner.Current; }
		}

		object IEnumerator.Current
		{
			get { return _inner.Current; }
		}

		public bool MoveNext()
		{
			return _inner.MoveNext();
		}

		void IEnumerator.Reset()
		{
			((IEnumerator) _inner).Reset();
		}

		public void Dispose()
		{
			_inner.Dispose();
		}
	}
}

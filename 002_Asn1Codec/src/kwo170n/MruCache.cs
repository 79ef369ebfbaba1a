/*
 * Bounded key/value store that keeps keys and values in two T lists at matching indexes, with
 * capacity 20 by default. u, L and T call Yd.w on keys before their work and exit that monitor in
 * finally; P does the same only when keys.x() exceeds the new size. L and T first find the key's
 * index with ListIndexOfProxy.w, call k on that index in both lists, and then call K with the key
 * or value and 0.
 */
using System.Collections;
using System.Threading;
using MelmeTro;

namespace kwo170n
{
	internal class MruCache<TKey, TValue>
	{
		private int capacity;

		private T<TKey> keys;

		private T<TValue> values;

		public MruCache()
			: this(20)
		{
		}

		public MruCache(int size)
		{
			capacity = size;
			keys = new T<TKey>(size);
			values = new T<TValue>(size);
		}

		public int T()
		{
			return capacity;
		}

		public void P(int size)
		{
			capacity = size;
			if (keys.x() > size)
			{
				object monitor = keys;
				Yd.w<object>(keys, 422, 401);
				try
				{
					keys.f(size);
					values.f(size);
				}
				finally
				{
					MonitorExitProxy.e<object>(monitor, 1011, '\u00B7');
				}
			}
		}

		public bool u(TKey key)
		{
			object monitor = keys;
			Yd.w<object>(keys, 921, 942);
			bool result;
			try
			{
				result = RXu.K<ArrayList, object>(keys, (object)key, '\u02EC', 730);
			}
			finally
			{
				Monitor.Exit(monitor);
			}
			return result;
		}

		/// <summary>
		/// A negative index from the lookup throws ua instead of returning a default value; u
		/// checks for a key without calling k or K.
		/// </summary>
		public TValue L(TKey key)
		{
			object monitor = keys;
			Yd.w<object>(keys, 693, 642);
			TValue result;
			try
			{
				int num = ListIndexOfProxy.w<object, ArrayList>(keys, (object)key, 709, '\u028B');
				if (num < 0)
				{
					throw new ua("LRUCache", "Invalid key.");
				}
				result = values.x(num);
				keys.k(num);
				values.k(num);
				keys.K(key, 0);
				values.K(result, 0);
			}
			finally
			{
				Monitor.Exit(monitor);
			}
			return result;
		}

		public void T(TKey key, TValue value)
		{
			object monitor = keys;
			Yd.w<object>(keys, 538, 557);
			try
			{
				int num = ListIndexOfProxy.w<object, ArrayList>(keys, (object)key, 128, '\u00CE');
				if (num >= 0)
				{
					keys.k(num);
					values.k(num);
				}
				else if (keys.x() == capacity)
				{
					keys.k(keys.x() - 1);
					values.k(values.x() - 1);
				}
				keys.K(key, 0);
				values.K(value, 0);
			}
			finally
			{
				Monitor.Exit(monitor);
			}
		}
	}
}

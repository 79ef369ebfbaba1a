using System.Collections;
using System.Collections.Generic;

namespace kwo170n
{
	/// <summary>
	/// Hashtable with typed keys and values.
	/// </summary>
	public class nn<TKey, TValue> : Hashtable
	{
		public nn()
		{
		}

		public nn(int capacity) : base(capacity)
		{
		}

		public nn(IDictionary source) : base(source)
		{
		}

		public TValue e(TKey key)
		{
			object value = base[key];
			return value == null ? default(TValue) : (TValue)value;
		}

		/// <summary>
		/// Returns the previous value for the key, or the default if there was none.
		/// </summary>
		public TValue t(TKey key, TValue value)
		{
			TValue previous = e(key);
			base[key] = value;
			return previous;
		}

		public TValue K(TKey key)
		{
			TValue value = e(key);
			base.Remove(key);
			return value;
		}

		public int h()
		{
			return base.Count;
		}

		public int K()
		{
			return base.Count;
		}

		/// <summary>
		/// The keys are copied into a new list, so the cursor stays valid if the table changes.
		/// </summary>
		public a c()
		{
			return new a(new ArrayList(base.Keys));
		}

		public ICollection<TKey> m()
		{
			List<TKey> keys = new List<TKey>();
			foreach (object key in base.Keys)
			{
				keys.Add((TKey)key);
			}
			return keys;
		}

		public ICollection<TValue> u()
		{
			List<TValue> values = new List<TValue>();
			foreach (object value in base.Values)
			{
				values.Add((TValue)value);
			}
			return values;
		}

		public override object Clone()
		{
			return new nn<TKey, TValue>(this);
		}
	}
}

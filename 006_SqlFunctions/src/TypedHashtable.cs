using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary>
	/// Adds typed access over a non-generic Hashtable; a missing key reads as null, so Get and Take
	/// throw when TValue is a value type.
	/// </summary>
	public class TypedHashtable<TKey, TValue> : Hashtable
	{
		public TValue Get (TKey c) {
			TValue e = (TValue) base [c];
			return e;
		}

		/// <summary>
		/// Returns the value the key held before, or default(TValue) when it was absent or stored
		/// as null.
		/// </summary>
		public TValue Replace (TKey c, TValue e) {
			TValue g;
			object i = base [c];
			base [c] = e;
			TValue m;
			if (i != null) {
				m = (TValue) i;
			} else {
				TValue p;
				p = default (TValue);
				m = p;
			}

			g = m;
			return g;
		}

		public TValue Take (TKey c) {
			TValue e = (TValue) base [c];
			base.Remove (c);
			TValue g = e;
			return g;
		}

		public int Size () {
			int c = base.Count;
			return c;
		}

		/// <summary>
		/// Copies the keys first, so the list is not affected by later changes to the table.
		/// </summary>
		public ListEnumerator GetKeyList () {
			ListEnumerator c = new ListEnumerator (new ArrayList (base.Keys));
			ListEnumerator e = c;
			return e;
		}

		public ICollection<TKey> GetKeys () {
			List<TKey> c = new List<TKey> ();
			foreach (object e in base.Keys) {
				c.Add ((TKey) e);
			}

			ICollection<TKey> g = c;
			return g;
		}

		public ICollection<TValue> GetValues () {
			List<TValue> c = new List<TValue> ();
			foreach (object e in base.Values) {
				c.Add ((TValue) e);
			}

			ICollection<TValue> g = c;
			return g;
		}

		/// <summary>
		/// The copy is an ExtraInfoMap holding the same key and value references, not a
		/// TypedHashtable.
		/// </summary>
		public override object Clone () {
			ExtraInfoMap c = new ExtraInfoMap ();
			IDictionaryEnumerator e = this.GetEnumerator ();
			while (e.MoveNext ()) {
				c.Add (e.Key, e.Value);
			}

			object g = c;
			return g;
		}

	}
}

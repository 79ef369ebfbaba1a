/*
 * Wraps the non-generic Hashtable and casts stored objects to TKey or TValue on the way out.
 * Replace returns the previous value, or default when the key was absent or held null. GetKeys and
 * GetValues return new lists, so callers can change them without touching the table.
 */
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
	public class TypedHashtable<TKey, TValue> : Hashtable
	{
		public TValue Get (TKey c) {
			return (TValue) base [c];
		}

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
			return e;
		}

		public int Size () {
			return base.Count;
		}

		public ListEnumerator GetKeyList () {
			return new ListEnumerator (new ArrayList (base.Keys));
		}

		public ICollection<TKey> GetKeys () {
			List<TKey> c = new List<TKey> ();
			foreach (object e in base.Keys) {
				c.Add ((TKey) e);
			}

			return c;
		}

		public ICollection<TValue> GetValues () {
			List<TValue> c = new List<TValue> ();
			foreach (object e in base.Values) {
				c.Add ((TValue) e);
			}

			return c;
		}

		/// <summary>
		/// Copies every entry into a new ExtraInfoMap, so the clone is not a TypedHashtable.
		/// </summary>
		public override object Clone () {
			ExtraInfoMap c = new ExtraInfoMap ();
			IDictionaryEnumerator e = this.GetEnumerator ();
			while (e.MoveNext ()) {
				c.Add (e.Key, e.Value);
			}

			return c;
		}

	}
}

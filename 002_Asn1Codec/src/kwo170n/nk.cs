using System.Collections;

namespace kwo170n
{
	/// <summary>
	/// Hashtable of objects.
	/// </summary>
	public class nk : Hashtable
	{
		public nk()
		{
		}

		public nk(Hashtable source) : base(source)
		{
		}

		public nk(int capacity) : base(capacity)
		{
		}

		public object K(object key)
		{
			return base[key];
		}

		/// <summary>
		/// Returns the previous value for the key, or null if there was none.
		/// </summary>
		public object R(object key, object value)
		{
			object previous = base[key];
			base[key] = value;
			return previous;
		}

		/// <summary>
		/// Returns the removed value, or null if the key was absent.
		/// </summary>
		public object H(object key)
		{
			object value = base[key];
			base.Remove(key);
			return value;
		}

		public int x()
		{
			return base.Count;
		}

		/// <summary>
		/// The keys are copied into a new list, so the cursor stays valid if the table changes.
		/// </summary>
		public a k()
		{
			return new a(new ArrayList(base.Keys));
		}

		public a j()
		{
			return new a(new ArrayList(base.Values));
		}

		public override object Clone()
		{
			return new nk(this);
		}
	}
}

/*
 * Holds a pair of strings that only the constructor and the copying factory set, with read access,
 * a shallow clone and a pairwise equality test; the nested D class only groups two references.
 */
using System;

namespace kwo170n
{
	internal sealed class RSk
	{

		public RSk() : this("", "")
		{

		}

		private Lv.TextPair values = new Lv.TextPair();

		public RSk(string first, string second)
		{
			values.j = (String)first;
			values.t = second;
		}

		public string y()
		{
			return values.j as string;
		}

		public string P()
		{
			return (String)values.t;
		}

		public object a()
		{
			return this.MemberwiseClone();
		}

		// Copies the values of the given object into a new instance.
		public static RSk y(object source)
		{
			if (source == null)
				return null;

			object copy = new RSk();

			if (source is RSk)
			{
				var original = (RSk)source;
				((RSk)copy).values.j = original.values.j;
				((RSk)copy).values.t = ((ICloneable)original.values.t) as string;
			}

			return copy as RSk;
		}

		public static bool y(object first, object second)
		{
			// Null arguments compare as a pair of empty strings; a non-RSk argument makes the cast
			// throw.
			var left = first == null ? new RSk() : (RSk)first;
			var right = second == null ? new RSk() : (RSk)second;
			return
				StringEqualsProxy.Q((String)left.values.j, right.values.j, 552, 530) &&
				StringEqualsProxy.Q((String)left.values.t, right.values.t, 739, 729);
		}

		internal sealed class D
		{
			internal RvC G;
			internal IDnsEvents h;

			internal D()
			{
			}
		}
	}
}

/*
 * Handles "CHARINDEX": kF throws when either of the first two arguments is null, passes the second
 * one's string and an array of the first (plus the third, if given) to a shared ETi's lW, and
 * returns nvi.b.T of that.
 */
using System.Collections.Generic;

namespace kwo170n
{
	public class CharIndexFunction : nvi
	{
		/// <summary>
		/// Static, so one ETi serves every instance and every call.
		/// </summary>
		private static ETi indexFinder = new ETi();

		public CharIndexFunction()
			: base("CHARINDEX", 11, 2, 3)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			if (c[0] == null || c[1] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value."));
			}
			IEnumerable<char> enumerable;
			// With two arguments the array holds only c[0]; a third argument is added after it.
			if (c.Length == 2)
			{
				enumerable = indexFinder.lW(nvi.b.w(c[1], null), new string[]
				{
					nvi.b.w(c[0], null)
				});
			}
			else
			{
				enumerable = indexFinder.lW(nvi.b.w(c[1], null), new string[]
				{
					nvi.b.w(c[0], null),
					nvi.b.w(c[2], null)
				});
			}
			object result = nvi.b.T((string)(object)enumerable, -1);
			return result;
		}
	}
}

/*
 * Returns false for a null first argument and throws a Function error for a null second one.
 * Otherwise both strings go through ResultColumn.F, and Fwa.K decides between returning 1 and 0.
 */
using System;

namespace kwo170n
{
	public class nCw : nvi
	{
		public nCw() : base("STARTSWITH", 11, 2, 2)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			if (args[0] == null)
			{
				return false;
			}
			if (args[1] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value.", new object[0]), new object[0]);
			}
			IComparable<string> text = ResultColumn.F<string>(nvi.b.w(args[0], ""), 259, 'ľ'), prefix = ResultColumn.F<string>(nvi.b.w(args[1], ""), 1019, 'φ');
			return Fwa.K<string, string>(text as string, prefix as string, 'm', 46) ? 1 : 0;
		}
	}
}

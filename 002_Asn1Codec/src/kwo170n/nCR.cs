/*
 * Returns what Ek.M gives for the first argument's text from start max(0, aR.h(text) - count) to
 * the text's Length, or null for a null first argument; a negative count throws a Function error.
 */
using System;

namespace kwo170n
{
	public class nCR : nvi
	{
		public nCR() : base("RIGHT", 16, 2, 2)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			if (args[0] == null)
			{
				return null;
			}
			IComparable<string> text = nvi.b.w(args[0], null);
			int count = -1;
			count = nvi.b.T(args[1], 0);
			if (count < 0)
			{
				throw nXj.f("Function", nXj.S("You must provide a positive number for the characters to count.", new object[0]), new object[0]);
			}
			// Math.Max keeps the start from going below 0: with aR.h giving 3 and count 5, the
			// start is 0 rather than -2.
			return Ek.M(text as string, System.Math.Max(0, aR.h<string>((string)text, '\u009B', 'þ') - count), ((string)text).Length);
		}
	}
}

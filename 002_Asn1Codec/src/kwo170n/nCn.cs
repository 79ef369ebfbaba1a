/*
 * Passes the first argument's text to builder.l once for each unit of the count in the second
 * argument, then returns nXk.Y of the builder. The null-text check runs before the count is read,
 * so a null text gives "" even with a count of 0, while a non-null text with a count below 1 gives
 * null.
 */
using System;

namespace kwo170n
{
	public class nCn : nvi
	{
		public nCn() : base("REPLICATE", 16, 2, 2)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			if (args[0] == null)
			{
				return "";
			}
			int count = 0;
			count = nvi.b.T(args[1], 0);
			if (count < 1)
			{
				return null;
			}
			EF builder = new EF();
			IComparable<string> text = nvi.b.w(args[0], null);
			while (count > 0)
			{
				builder.l(text as string);
				count--;
			}
			string result = nXk.Y<object>(builder, 121, '4');
			return result;
		}

		internal sealed class a
		{
			internal int e;

			internal bool j;
		}
	}
}

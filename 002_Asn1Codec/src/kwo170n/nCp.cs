/*
 * Builds a string by passing ' ' to ConcatProxy.K once per count; a null argument gives "", and a
 * count of zero or below skips the loop and also gives "".
 */
using System;

namespace kwo170n
{
	public class nCp : nvi
	{
		public nCp() : base("SPACE", 16, 1, 1)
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
			count = nvi.b.T(args[0], 0);
			IComparable<string> spaces = "";
			while (count > 0)
			{
				spaces = ConcatProxy.K<object, object>(spaces as string, ' ', '?', '@');
				count--;
			}
			return spaces as string;
		}
	}
}

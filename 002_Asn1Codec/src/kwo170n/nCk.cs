/*
 * Returns null when any of the three arguments is null or when StringTools.jd holds for the source
 * text. When FRC.F holds for the search text and "", the third argument's string is returned
 * unchanged. Otherwise the source, search and replacement strings go to StringTools.Kx and its
 * result is returned.
 */
using System;

namespace kwo170n
{
	public class nCk : nvi
	{
		public nCk() : base("REPLACE", 16, 3, 3)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			if (args[0] == null || args[1] == null || args[2] == null)
			{
				return null;
			}
			IComparable<string> source = nvi.b.w(args[0], null);
			string text = source as string;
			if (StringTools.jd(text))
			{
				return null;
			}
			IComparable<string> search = nvi.b.w(args[1], null);
			string str = (string)search;
			if (FRC.F<string, string>(str, "", 986, 995))
			{
				return nvi.b.w(args[2], null);
			}
			source = StringTools.Kx(text, search as string, nvi.b.w(args[2], null));
			string result = (string)source;
			return result;
		}
	}
}

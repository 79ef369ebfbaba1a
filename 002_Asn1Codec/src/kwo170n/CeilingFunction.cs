namespace kwo170n
{
	public class CeilingFunction : nvi
	{
		internal sealed class Settings
		{
			internal bool IsSet;

			internal bool IsValid;

			internal bool IsNew;

			internal bool IsPending;

			internal bool IsLocked;

			internal string Key;

			internal ERE Entry;

			internal string Label;
		}

		public CeilingFunction()
			: base("CEILING", 11, 1, 255)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			if (c[0] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value."));
			}
			double d = nvi.b.g(c[0], 0.0);
			object result = nvi.b.T((object)nMM.i(d, 889, 798), 0);
			return result;
		}
	}
}

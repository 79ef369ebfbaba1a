
/*
 * Returns StringTools.ut of the argument's string form, with no null check of its own.
 */
namespace kwo170n
{
	public partial class nCg : nvi
	{
		public nCg() : base("RTRIM", 16, 1, 1)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			return StringTools.ut(nvi.b.w(args[0], null));
		}

	}
}

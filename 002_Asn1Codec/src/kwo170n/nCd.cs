/*
 * Converts the argument to an EHa through nvi.b.C, with a new EHa as second argument, and returns
 * its yR().
 */
namespace kwo170n
{
	public class nCd : nvi
	{
		public nCd() : base("SECOND", 12, 1, 1)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			object date = nvi.b.C(args[0], new EHa());
			return ((EHa)date).yR();
		}
	}
}

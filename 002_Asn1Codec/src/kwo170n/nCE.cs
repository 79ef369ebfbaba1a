
/*
 * Returns null for a null first argument; otherwise wraps its string form in an EF builder and
 * returns nXk.Y of builder.r().
 */
namespace kwo170n
{
	public class nCE : nvi
	{
		public nCE() : base("REVERSE", 16, 1, 1)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			if (args[0] == null)
			{
				return null;
			}
			EF builder = new EF(nvi.b.w(args[0], null));
			return nXk.Y<object>(builder.r(), 874, '\u0327');
		}
	}
}

/*
 * Returns the argument's double value times the constant 0.017453292519943295, with no null check
 * of its own.
 */
namespace kwo170n
{
	public partial class nMu : nvi
	{
		public nMu() : base("RADIANS", 8, 1, 1)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			double value = nvi.b.g(args[0], 0.0);
			return value * 0.017453292519943295;
		}


		internal sealed class f
		{
			internal byte[] W;

			internal ushort P;

			internal byte[] k;
		}
	}
}

namespace kwo170n
{
	internal sealed class nTi : nTC
	{
		protected internal nTi(object value)
			: base(value, cD.v)
		{
		}

		private nTi()
		{
		}

		public override nTC Ub()
		{
			nTC copy = new nTi();
			((nTi)copy).L(this);
			return (nTC)((nTi)copy);
		}

		internal sealed class R
		{
			internal Fwg t;
		}
	}
}

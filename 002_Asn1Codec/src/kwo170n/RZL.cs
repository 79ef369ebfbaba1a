namespace kwo170n
{
	internal sealed class RZL
	{
		public FEp y = new FEp();
		public Fpd Q = new Fpd();
		public Fpd irf = new Fpd();
		public Fpd c = new Fpd();
		public Fpd V = new Fpd();

		/// <summary>
		/// Clears every field in place; the holder objects themselves are kept.
		/// </summary>
		public void T()
		{
			this.y.wF();
			this.Q.D();
			this.irf.D();
			this.c.D();
			this.V.D();
		}
	}
}

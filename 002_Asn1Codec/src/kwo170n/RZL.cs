/*
 * Bundles one FEp and four growable byte buffers; T empties all five in place rather than
 * replacing them.
 */
namespace kwo170n
{
	internal sealed class RZL
	{
		public FEp y = new FEp();
		public GrowableByteBuffer Q = new GrowableByteBuffer();
		public GrowableByteBuffer irf = new GrowableByteBuffer();
		public GrowableByteBuffer c = new GrowableByteBuffer();
		public GrowableByteBuffer V = new GrowableByteBuffer();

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

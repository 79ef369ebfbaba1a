namespace kwo170n
{
	/// <summary>
	/// Input stream that computes a CRC of all bytes read and checks it
	/// against the expected value when closed.
	/// </summary>
	internal sealed class FHY : StreamWrapperBase
	{
		
		internal StreamWrapperBase a;
		
		internal RjT r;
		
		internal int C;
		
		public FHY(StreamWrapperBase source, int expectedCrc, bool checkCrc)
		{
			this.a = source;
			
			// With checking off, r stays null and every CRC step is skipped.
			if (checkCrc)
			{
				r = new RjT();
				this.C = expectedCrc;
			}
		}
		
		public override int bh()
		{
			throw new System.IO.IOException("Method not supported");
		}
		public override int bM()
		{
			throw new System.IO.IOException("Method not supported");
		}
		public override long jI(long count)
		{
			long value = this.a.jI(count);
			return value;
		}
		public override int cY(byte[] buffer, int offset, int count)
		{
			int read = this.a.cY(buffer, offset, count);
			if (r != null)
			{
				r.cG(buffer, offset, read);
			}
			return read;
		}
		public override void bF()
		{
			this.a.bF();
			if (r != null)
			{
				// The comparison only holds if all entry bytes passed through cY, because bM is
				// not supported here.
				if (r.Mo() != (uint) C)
				{
					throw new CodedException(127, "The CRC checksum is incorrect.");
				}
			}
		}
	}
}

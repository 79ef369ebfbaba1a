/*
 * Reads a window of a shared file, where V is the next position and U the exclusive end. Each read
 * passes V to y.S first, so several windows can share one FHv.
 */
namespace kwo170n
{
	internal sealed class FHa : StreamWrapperBase
	{
		internal sealed class alm
		{
			internal nSk R;
		}
		internal FHv y;
		
		internal long V;
		
		internal long U;
		public FHa(FHv file, long start, long length)
		{
			y = file;
			V = start;
			U = start + length;
		}
		public FHa(Rja file, long start, long length):this(new FHv(file), start, length)
		{
		}
		public override int bh()
		{
			int value = (int) (U - V);
			return value;
		}
		public override int bM()
		{
			
			if (V == U)
			{
				return - 1;
			}
			
			y.S(V++);
			return y.Q() & 255;
		}
		public override int cY(byte[] buffer, int offset, int count)
		{
			
			// Requests are clipped to what remains: with V=100, U=110 and count 25, only 10 bytes
			// are asked for, and at the end -1 is returned.
			if (count > U - V)
			{
				count = (int) (U - V);
				if (count == 0)
				{
					return - 1;
				}
			}
			
			y.S(V);
			int result = y.a(buffer, offset, count);
			
			if (result > 0)
			{
				// The position advances by the bytes actually read.
				V += result;
			}
			
			return result;
		}
		public override long jI(long count)
		{
			
			if (count < 0)
			{
				return 0;
			}
			
			if (count > U - V)
			{
				count = U - V;
			}
			V += count;
			return count;
		}
	}
}

/*
 * Computes an Adler-32 checksum. W is 1 plus the sum of all bytes, t is the running sum of each W,
 * and both are taken modulo 65521. Calls to cG may be chained over consecutive chunks. Mo packs t
 * into the high 16 bits and W into the low 16 bits, and Mn returns the same value as 4 big-endian
 * bytes.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Management;
using System.Web;

namespace kwo170n
{
	internal sealed class FdC : Rjp
	{
		public FdC()
		{
			this.W = 1;
			this.t = 0;
		}

		public void cG(byte[] buffer, int offset, int count)
		{
			for (int index = offset; index < offset + count; index++)
			{
				this.W = (this.W + (int)(buffer[index] & 255)) % this.Q;
				this.t = (this.t + this.W) % this.Q;
			}
		}

		public long Mo()
		{
			// One byte 'a' (97) gives W = 98 and t = 98, so 0x00620062; Mn returns 00 62 00 62.
			return ((long)this.t << 16) + (long)this.W;
		}

		public byte[] Mn()
		{
			long value = this.Mo();
			byte[] result = new byte[4];
			for (int index = 0; index < 4; index++)
			{
				result[index] = (byte)(value >> 24 - 8 * index & 255L);
			}
			return result;
		}

		internal int W;

		internal int t;

		internal int Q = 65521;

		internal sealed class f
		{
			internal FHS t;

			internal f()
			{
			}
		}

		internal sealed class d
		{
			internal Rdp G;

			internal RHL h;

			internal RHd L;

			internal bool e;

			internal int S;

			internal int X;

			internal int m;

			internal int j;

			internal int R;

			internal int n;

			internal d()
			{
			}
		}
	}
}

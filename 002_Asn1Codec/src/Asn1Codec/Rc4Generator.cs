using System.Security.Cryptography;
using MelmeTro.OdataOps;

namespace Asn1Codec
{
	internal sealed partial class Rc4Generator : RandomNumberGenerator
	{
		private Rc4GeneratorHolders.RcState state;
		
		public Rc4Generator()
		{
			state = new Rc4GeneratorHolders.RcState();
			state.F = new int[256];
			state.q = new int[2];
			state.q[0] = state.q[1] = 0;
		}

		
		/// <summary>
		/// Resets the counters, then runs the RC4 key schedule with the key repeated across 256
		/// slots. A null or empty key leaves the table as it was, so with a fresh instance it stays
		/// all zeros.
		/// </summary>
		public void SetKey(byte[] c)
		{
			state.q[0] = state.q[1] = 0;
			int d,e, f;
			{
				if (c == null || c.Length == 0)
				{ 
				}
				else
				{
					
					for (d = 0; d < 256; ++d)
					{
						state.F[d] = d;
					}
           
					e = 0;
					f = 0;
					for (d = 0; d < 256; ++d)
					{
						e = e + state.F[d] + c[d%c.Length] & 0xff;

						f = state.F[d];
						state.F[d] = state.F[e];
						state.F[e] = f;
					}
				}
			}
		}

		/// <summary>
		/// Returns the live table, not a copy, so writes to it change later output.
		/// </summary>
		public int[] GetState()
		{
			return state.F;
		}

    /// <summary>
    /// Fill an array with random bytes: the keystream GetNonZeroBytes writes (the general fill
    /// helper calls GetBytes, which would come back here).
    /// </summary>

		public override void GetBytes(byte[] data)
		{
			GetNonZeroBytes(data);
		}

		/// <summary>
		/// Writes RC4 keystream bytes, zeros included, and saves i and j so later calls continue
		/// the same stream. A null or empty array is a no-op.
		/// </summary>
		public override void GetNonZeroBytes(byte[] data)
		{
			int x,y,num,z;
			{
				if (data != null && data.Length > 0)
				{
					x = state.q[0];
					y = state.q[1];
					num = 0;

					for (z = 0; z < data.Length; z++)
					{
						x = x + 1 & 0xff;
						y = y + state.F[x] & 0xff;

						num = state.F[x];
						state.F[x] = state.F[y];
						state.F[y] = num;
						data[z] = (byte) (state.F[state.F[x] + state.F[y] & 0xff] & 0xff);
					}

					state.q[0] = x;
					state.q[1] = y;
				}
			}
		}
	}
}

/*
 * Encrypting transform over 8-byte blocks. RRE.u fills its key words w, and its block step dq runs
 * RRE.Q on fur with w and the round count o.
 */
using System.Security.Cryptography;
namespace kwo170n;

internal sealed class RRk : Euv
	{
		internal RRk(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int rounds) : base(iv, 8, 8, mode, padding)
		{
			w = new uint[4];
			// o holds 32 while RRE.u prepares w, then takes the caller's round count.
			o = 32;
			RRE.u(key, w);
			o = rounds;
			fun = true;
			fuo = true;
		}

		protected override void dq()
		{
			RRE.Q(fur, w, o);
		}
	}

/*
 * Produces a 224-bit digest by reusing the REp 256-bit engine with different initial state words.
 * REp.HashFinal emits HashSizeValue/8 = 28 bytes, so the last state word is left out of the
 * output.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class RET : REp
	{
		public RET()
		{
			HashSizeValue = 224;
			try {
				RSn.x<HashAlgorithm>(this, 301, 345);
			} catch (Exception) {
			}
		}

		public override object Clone()
		{
			HashAlgorithm hashAlgorithm = new RET();
			CopyTo(hashAlgorithm as RET);
			RET rET = (RET)hashAlgorithm;
			return rET;
		}

		public override void Initialize()
		{
			// base.Initialize resets the counters and flags; the state words it sets are then
			// replaced here.
			base.Initialize();
			_stateSHA256[0] = 3238371032u;
			_stateSHA256[1] = 914150663u;
			_stateSHA256[2] = 812702999u;
			_stateSHA256[3] = 4144912697u;
			_stateSHA256[4] = 4290775857u;
			_stateSHA256[5] = 1750603025u;
			_stateSHA256[6] = 1694076839u;
			_stateSHA256[7] = 3204075428u;
		}

		internal sealed class Holder
		{
			internal JsonTextBuilder Value;

			internal Holder()
			{
			}
		}
	}
}

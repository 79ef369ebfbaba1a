/*
 * Decrypting transform over 8-byte blocks; it sets up key words and the round count as RRk does,
 * but keeps them in cipherState.
 */
using System.Security.Cryptography;
namespace kwo170n;

internal sealed class RRn : EuH
	{
		private FkT.akf cipherState;

		internal RRn(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int rounds) : base(iv, 8, 8, mode, padding)
		{
			cipherState.e = new uint[4];
			cipherState.K = 32;
			RRE.u(key, cipherState.e);
			cipherState.K = rounds;
			fun = true;
			fuo = true;
		}

		/// <summary>
		/// CFB and OFB decrypt with the forward direction, so those modes make the same RRE.Q call
		/// the encrypting transform uses; other modes call the three-argument RRE.u.
		/// </summary>
		protected override void dG()
		{
			if (fut == CipherMode.CFB || fut == CipherMode.OFB)
			{
				RRE.Q(fur, cipherState.e, cipherState.K);
			}
			else
			{
				RRE.u(fur, cipherState.e, cipherState.K);
			}
		}
	}

using System.Security.Cryptography;
using MelmeTro.OdataOps;

namespace Asn1Codec
{
	internal sealed class RandomMasker : WideKeyCipher
	{
		/// <summary>
		/// XORs c in place with a keystream as long as c. The same call with a generator in the
		/// same state undoes it, and each call moves the generator on.
		/// </summary>
		internal static void MaskWithStream(byte[] c, Rc4Generator e)
		{
			byte[] f = new byte[c.Length];
			GetTables.FillRandomBytes<RandomNumberGenerator>(e, f, 547, 'ɝ');
			int j = 0;
			while (j < c.Length)
			{
				c[j] ^= f[j];
				j++;
			}
		}

		internal static void Mask(byte[] c, Rc4Generator e)
		{
			MaskWithStream(c, e);
		}
	}
}

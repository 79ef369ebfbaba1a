using System;
using Org.BouncyCastle.Math;

namespace Asn1Codec
{
	internal static partial class RsaSigner
	{
		/// <summary>
		/// Raw RSA with PKCS#1 v1.5 padding: the data in a block of type 1 (0xFF padding, a signature)
		/// when sign is set, else of type 2 (random non-zero padding), raised to the exponent modulo
		/// the modulus; the result has the modulus's length.
		/// </summary>
		internal static byte[] M(byte[] data, byte[] modulus, byte[] exponent, bool sign)
		{
			BigInteger n = new BigInteger(1, modulus);
			int length = (n.BitLength + 7) / 8;
			if (data.Length > length - 11)
			{
				throw new OpmlException(220, "Data too long for RSA key.");
			}
			byte[] block = new byte[length];
			block[1] = (byte)(sign ? 1 : 2);
			int padding = length - data.Length - 3;
			if (sign)
			{
				for (int i = 0; i < padding; i++) block[2 + i] = 0xFF;
			}
			else
			{
				System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create();
				byte[] one = new byte[1];
				for (int i = 0; i < padding; i++)
				{
					do { random.GetBytes(one); } while (one[0] == 0);
					block[2 + i] = one[0];
				}
			}
			Buffer.BlockCopy(data, 0, block, length - data.Length, data.Length);
			byte[] value = new BigInteger(1, block).ModPow(new BigInteger(1, exponent), n).ToByteArrayUnsigned();
			byte[] result = new byte[length];
			Buffer.BlockCopy(value, 0, result, length - value.Length, value.Length);
			return result;
		}
	}
}

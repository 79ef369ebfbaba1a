using System;
using Org.BouncyCastle.Math;

namespace Asn1Codec
{
	/// <summary>
	/// Raw RSA with PKCS#1 v1.5 padding (RFC 8017): J raises the block to the exponent modulo the
	/// modulus and returns what the padding (block type 1 or 2) carries.
	/// </summary>
	internal static partial class RsaSigner
	{
		internal static byte[] J(byte[] data, byte[] modulus, byte[] exponent)
		{
			BigInteger n = new BigInteger(1, modulus);
			BigInteger m = new BigInteger(1, data).ModPow(new BigInteger(1, exponent), n);
			int length = (n.BitLength + 7) / 8;
			byte[] block = m.ToByteArrayUnsigned();
			if (block.Length < length - 1 || block.Length >= length)
			{
				return null;
			}
			// The leading zero byte is dropped by the integer form, so block[0] is the block type.
			if (block[0] != 1 && block[0] != 2)
			{
				return null;
			}
			int index = 1;
			while (index < block.Length && block[index] != 0)
			{
				if (block[0] == 1 && block[index] != 0xFF)
				{
					return null;
				}
				index++;
			}
			if (index >= block.Length || index < 9)
			{
				return null;
			}
			byte[] result = new byte[block.Length - index - 1];
			Buffer.BlockCopy(block, index + 1, result, 0, result.Length);
			return result;
		}
	}
}

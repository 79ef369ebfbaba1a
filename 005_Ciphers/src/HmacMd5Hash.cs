/*
 * Keyed hash that gives the name "MD5" and the key to KeyedHashBase and gets its underlying hash
 * through CryptoBridge, casting the transform to HashAlgorithm; the static helper reads a
 * DbParameter's value only when its guard arguments XOR to 104, and returns null otherwise.
 */
using System.Data.Common;
using System.Security.Cryptography;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
	internal sealed class HmacMd5Hash : KeyedHashBase
	{
		public HmacMd5Hash (byte[] key) : base ("MD5", key)
		{
		}

		protected override HashAlgorithm CreateHashAlgorithm (string name)
		{
			ICryptoTransform transform = CryptoBridge.CreateHashAlgorithm (name);
			return (HashAlgorithm)transform;
		}

		internal static object ReadParameterValue<T0> (T0 parameter, short key, char check) where T0 : DbParameter
		{
			if (((check ^ key) - 104) != 0) {
				return null;
			}
			return parameter.Value;
		}
	}
}

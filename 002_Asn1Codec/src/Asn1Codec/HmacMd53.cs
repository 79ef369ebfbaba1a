using System.Security.Cryptography;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// HMAC with MD5 as the inner hash, used for the first half of the split-secret derivation.
	/// </summary>
	internal sealed class HmacMd53 : HmacBase
	{
		public HmacMd53(byte[] key) : base("MD5", key)
		{
		}

		protected override HashAlgorithm CreateHashAlgorithm(string name)
		{
			return CryptoHelper3.CreateHashAlgorithmFromFactory(name);
		}
	}
}

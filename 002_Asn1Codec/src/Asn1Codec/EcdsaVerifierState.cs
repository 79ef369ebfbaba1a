using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// Base of the managed DSA: the domain parameters p, q and g, the public value, the seed and
	/// counter of the FIPS 186 prime search, and the signature format (ASN.1 or IEEE P1363).
	/// </summary>
	internal abstract class EcdsaVerifierState : DSA
	{
		protected BigNumber PrimeP;
		protected BigNumber PrimeQ;
		protected BigNumber Generator;
		protected BigNumber PublicKey;
		protected BigNumber Seed;
		protected int Counter;
		protected int SignatureFormat;
	}
}

using System;

namespace Asn1Codec
{
	/// <summary>
	/// Makes key objects from key specs: the RSA, DSA and EC factories build a public key
	/// (ToPublicKey) or a private key (ToPrivateKey) from the spec of their algorithm.
	/// </summary>
	internal abstract class AsymmetricAlgorithm2
	{
		/// <summary>The provider name the factory was asked for; null for the default one.</summary>
		protected string provider;

		protected AsymmetricAlgorithm2(string provider)
		{
			this.provider = provider;
		}

		public abstract IPublicKey ToPublicKey(IKeyParameters spec);

		public abstract IKeyProvider ToPrivateKey(IKeyParameters spec);

		/// <summary>The factory of the named algorithm with no provider name.</summary>
		public static AsymmetricAlgorithm2 T(string algorithm)
		{
			return v(algorithm, null);
		}

		/// <summary>
		/// Picks the factory by algorithm name, "RSA", "DSA" or "EC"; any other name throws.
		/// </summary>
		public static AsymmetricAlgorithm2 v(string algorithm, string provider)
		{
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithm, "RSA", 14, 115))
			{
				return new RsaKeyFactory(provider);
			}
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithm, "DSA", 27, 102))
			{
				return new DsaKeyFactory(provider);
			}
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithm, "EC", 265, 372))
			{
				return new EcKeyFactory2(provider);
			}
			throw new Exception("Unknown private key algorithm: " + algorithm);
		}
	}
}

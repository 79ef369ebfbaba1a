/*
 * Provides an abstract base for elliptic-curve algorithms on top of AsymmetricAlgorithm. A
 * name-based factory returns a concrete CryptoEngine, and abstract hooks move curve parameters in
 * and out as EccParameters.
 */
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal abstract class EccAlgorithm : AsymmetricAlgorithm
	{
		public static AsymmetricAlgorithm CreateDefault()
		{
			return EccAlgorithm.CreateByName("ECC");
		}

		public static AsymmetricAlgorithm CreateByName(string algorithmName)
		{
			// CreateDefault always passes ECC and so reaches this branch. Any other name that
			// StringsEqual does not match to ECC fails with a CryptographicException naming the
			// rejected algorithm.
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmName, "ECC", 282, 359))
			{
				return new CryptoEngine();
			}
			throw new CryptographicException(MessageFormatter.FormatMessage<string, string, string>("ECC implementation ", algorithmName, " is not supported.", 'Ĕ', 312));
		}

		public abstract EccParameters ExportCurveParameters(bool includePrivateParameters);

		public abstract void ImportCurveParameters(EccParameters parameters);

		protected EccAlgorithm()
		{
		}

		internal byte[] keyBlob;

		internal int keySizeBits;

		internal bool hasPrivateKey;

		internal bool isInitialized;

		internal bool isCurveFixed;

		internal byte[] seedBytes;

		internal byte[] signatureBytes;

		internal int curveFieldSize;

		internal HmacAlgorithmBase curveParameters;

		internal byte[] hashBytes;

		internal byte[] cofactorBytes;

		internal int orderBits;

		internal byte[] generatorBytes;
	}
}

using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

namespace Asn1Codec
{
	/// <summary>The DSA key export forms of DsaKeyData, as RsaKeyContainer's for RSA: XML, PKCS#8 / public key info PEM and the traditional PEM.</summary>
	internal static partial class CertificateKeyExtractor
	{
		/// <summary>The DSAKeyValue XML of the key; the private value only when asked for and present.</summary>
		internal static string P(DSAParameters parameters, bool includePrivate)
		{
			using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider())
			{
				dsa.ImportParameters(parameters);
				return dsa.ToXmlString(includePrivate && IsSet(parameters.X));
			}
		}

		/// <summary>The key as PKCS#8 "PRIVATE KEY" PEM when it has its private value, else as "PUBLIC KEY" PEM.</summary>
		internal static string hv(DSAParameters parameters)
		{
			return ToKeyInfoPem(ToKeyParameters(parameters));
		}

		/// <summary>The key as PEM in its traditional form ("DSA PRIVATE KEY"), or "PUBLIC KEY" without its private value.</summary>
		internal static string hD(DSAParameters parameters)
		{
			StringWriter text = new StringWriter();
			Org.BouncyCastle.OpenSsl.PemWriter writer = new Org.BouncyCastle.OpenSsl.PemWriter(text);
			writer.WriteObject(ToKeyParameters(parameters));
			writer.Writer.Flush();
			return text.ToString();
		}

		private static AsymmetricKeyParameter ToKeyParameters(DSAParameters parameters)
		{
			DsaParameters group = new DsaParameters(new BigInteger(1, parameters.P), new BigInteger(1, parameters.Q), new BigInteger(1, parameters.G));
			if (IsSet(parameters.X))
			{
				return new DsaPrivateKeyParameters(new BigInteger(1, parameters.X), group);
			}
			return new DsaPublicKeyParameters(new BigInteger(1, parameters.Y), group);
		}
	}
}

using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

namespace Asn1Codec
{
	/// <summary>The DSA key export forms of DsaKeyData: XML, PKCS#8 / public key info PEM and the traditional DSA PEM.</summary>
	internal static partial class CertificateKeyExtractor
	{
		/// <summary>The DSAKeyValue XML of the key; X only when asked for and present.</summary>
		internal static string P(DSAParameters parameters, bool includePrivate)
		{
			J(ref parameters);
			StringBuilder text = new StringBuilder("<DSAKeyValue>");
			AppendXmlElement(text, "P", parameters.P);
			AppendXmlElement(text, "Q", parameters.Q);
			AppendXmlElement(text, "G", parameters.G);
			AppendXmlElement(text, "Y", parameters.Y);
			if (includePrivate)
			{
				AppendXmlElement(text, "X", parameters.X);
			}
			return text.Append("</DSAKeyValue>").ToString();
		}

		/// <summary>The key as PKCS#8 "PRIVATE KEY" PEM when it has X, else as "PUBLIC KEY" (SubjectPublicKeyInfo) PEM.</summary>
		internal static string hv(DSAParameters parameters)
		{
			DsaParameters domain = new DsaParameters(new BigInteger(1, parameters.P), new BigInteger(1, parameters.Q), new BigInteger(1, parameters.G));
			if (IsSet(parameters.X))
			{
				return ToPem("PRIVATE KEY", PrivateKeyInfoFactory.CreatePrivateKeyInfo(new DsaPrivateKeyParameters(new BigInteger(1, parameters.X), domain)).GetEncoded());
			}
			return ToPem("PUBLIC KEY", SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(new DsaPublicKeyParameters(new BigInteger(1, parameters.Y), domain)).GetEncoded());
		}

		/// <summary>The key as "DSA PRIVATE KEY" PEM (version, p, q, g, y, x) when it has X, else as "PUBLIC KEY" PEM; the PEM text's bytes.</summary>
		internal static byte[] hD(DSAParameters parameters)
		{
			if (!IsSet(parameters.X))
			{
				return Encoding.ASCII.GetBytes(hv(parameters));
			}
			DerSequence key = new DerSequence(new DerInteger(0), new DerInteger(new BigInteger(1, parameters.P)), new DerInteger(new BigInteger(1, parameters.Q)), new DerInteger(new BigInteger(1, parameters.G)), new DerInteger(new BigInteger(1, parameters.Y)), new DerInteger(new BigInteger(1, parameters.X)));
			return Encoding.ASCII.GetBytes(ToPem("DSA PRIVATE KEY", key.GetEncoded()));
		}
	}
}

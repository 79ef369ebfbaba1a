using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Utilities.IO.Pem;
using Org.BouncyCastle.X509;

namespace Asn1Codec
{
	/// <summary>The RSA key export forms of RsaKeyContainer: XML, PKCS#1 PEM and PKCS#8 / public key info PEM.</summary>
	internal static partial class CertificateKeyExtractor
	{
		/// <summary>The RSAKeyValue XML of the key; the private values only when asked for and present.</summary>
		internal static string Y(RSAParameters parameters, bool includePrivate)
		{
			g(ref parameters);
			StringBuilder text = new StringBuilder("<RSAKeyValue>");
			AppendXmlElement(text, "Modulus", parameters.Modulus);
			AppendXmlElement(text, "Exponent", parameters.Exponent);
			if (includePrivate)
			{
				AppendXmlElement(text, "P", parameters.P);
				AppendXmlElement(text, "Q", parameters.Q);
				AppendXmlElement(text, "DP", parameters.DP);
				AppendXmlElement(text, "DQ", parameters.DQ);
				AppendXmlElement(text, "InverseQ", parameters.InverseQ);
				AppendXmlElement(text, "D", parameters.D);
			}
			return text.Append("</RSAKeyValue>").ToString();
		}

		private static void AppendXmlElement(StringBuilder text, string name, byte[] value)
		{
			if (value != null && value.Length > 0)
			{
				text.Append('<').Append(name).Append('>').Append(Convert.ToBase64String(value)).Append("</").Append(name).Append('>');
			}
		}

		/// <summary>The key as PKCS#1 PEM: "RSA PRIVATE KEY" when it has its private values, else "RSA PUBLIC KEY".</summary>
		internal static string hS(RSAParameters parameters)
		{
			RsaKeyParameters key = ToKeyParameters(parameters);
			RsaPrivateCrtKeyParameters privateKey = key as RsaPrivateCrtKeyParameters;
			if (privateKey != null)
			{
				return ToPem("RSA PRIVATE KEY", new Org.BouncyCastle.Asn1.Pkcs.RsaPrivateKeyStructure(privateKey.Modulus, privateKey.PublicExponent, privateKey.Exponent, privateKey.P, privateKey.Q, privateKey.DP, privateKey.DQ, privateKey.QInv).GetEncoded());
			}
			return ToPem("RSA PUBLIC KEY", new Org.BouncyCastle.Asn1.X509.RsaPublicKeyStructure(key.Modulus, key.Exponent).GetEncoded());
		}

		/// <summary>The key as PKCS#8 "PRIVATE KEY" PEM when it has its private values, else as "PUBLIC KEY" (SubjectPublicKeyInfo) PEM.</summary>
		internal static string hU(RSAParameters parameters)
		{
			return ToKeyInfoPem(ToKeyParameters(parameters));
		}

		/// <summary>A key as PKCS#8 "PRIVATE KEY" PEM when it is private, else as "PUBLIC KEY" (SubjectPublicKeyInfo) PEM.</summary>
		private static string ToKeyInfoPem(Org.BouncyCastle.Crypto.AsymmetricKeyParameter key)
		{
			if (key.IsPrivate)
			{
				return ToPem("PRIVATE KEY", PrivateKeyInfoFactory.CreatePrivateKeyInfo(key).GetEncoded());
			}
			return ToPem("PUBLIC KEY", SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(key).GetEncoded());
		}

		private static RsaKeyParameters ToKeyParameters(RSAParameters parameters)
		{
			BigInteger modulus = new BigInteger(1, parameters.Modulus);
			BigInteger exponent = new BigInteger(1, parameters.Exponent);
			if (IsSet(parameters.D) && IsSet(parameters.P) && IsSet(parameters.Q) && IsSet(parameters.DP) && IsSet(parameters.DQ) && IsSet(parameters.InverseQ))
			{
				return new RsaPrivateCrtKeyParameters(modulus, exponent, new BigInteger(1, parameters.D), new BigInteger(1, parameters.P), new BigInteger(1, parameters.Q), new BigInteger(1, parameters.DP), new BigInteger(1, parameters.DQ), new BigInteger(1, parameters.InverseQ));
			}
			return new RsaKeyParameters(false, modulus, exponent);
		}

		private static bool IsSet(byte[] value)
		{
			return value != null && value.Length > 0;
		}

		private static string ToPem(string type, byte[] encoded)
		{
			StringWriter text = new StringWriter();
			PemWriter writer = new PemWriter(text);
			writer.WriteObject(new PemObject(type, encoded));
			writer.Writer.Flush();
			return text.ToString();
		}
	}
}

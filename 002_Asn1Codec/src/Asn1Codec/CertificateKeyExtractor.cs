using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Asn1Codec
{
	/// <summary>
	/// The keys of a held certificate as the platform's key parameters, certificate thumbprints, and
	/// the name and encoding comparisons the certificate stores make.
	/// </summary>
	internal static partial class CertificateKeyExtractor
	{
		/// <summary>The key format of exported keys (the certificate manager's KeyFormat setting).</summary>
		internal static int UJ;

		/// <summary>The certificate's RSA private key.</summary>
		internal static object S(CertificateHolder certificate)
		{
			return e(certificate, false);
		}

		/// <summary>The certificate's RSA key: the public one when publicOnly is set (to encrypt to it or check a signature), else the private one (to sign).</summary>
		internal static object e(CertificateHolder certificate, bool publicOnly)
		{
			if (certificate == null)
			{
				throw new OpmlException(278, "Have no Certificate to get keys from");
			}
			if (!publicOnly)
			{
				RsaPrivateCrtKeyParameters key = certificate.PrivateKey as RsaPrivateCrtKeyParameters;
				if (key == null)
				{
					throw new OpmlException(278, "Have no Certificate to get private keys from");
				}
				return DotNetUtilities.ToRSAParameters(key);
			}
			RsaKeyParameters publicKey = certificate.PublicKey as RsaKeyParameters;
			if (publicKey == null)
			{
				throw new OpmlException(278, "No RSA Public Key Available");
			}
			return DotNetUtilities.ToRSAParameters(publicKey);
		}

		/// <summary>The certificate's DSA key: the private one when there is one, else the public one.</summary>
		internal static object U(CertificateHolder certificate)
		{
			if (certificate == null)
			{
				throw new OpmlException(278, "Have no Certificate to get keys from");
			}
			DsaPrivateKeyParameters privateKey = certificate.PrivateKey as DsaPrivateKeyParameters;
			DsaPublicKeyParameters publicKey = certificate.PublicKey as DsaPublicKeyParameters;
			DsaParameters group = privateKey != null ? privateKey.Parameters : (publicKey != null ? publicKey.Parameters : null);
			if (group == null)
			{
				throw new OpmlException(278, "No DSA Public Key Available");
			}
			DSAParameters result = default(DSAParameters);
			result.P = group.P.ToByteArrayUnsigned();
			result.Q = group.Q.ToByteArrayUnsigned();
			result.G = group.G.ToByteArrayUnsigned();
			result.Y = (publicKey != null ? publicKey.Y : group.G.ModPow(privateKey.X, group.P)).ToByteArrayUnsigned();
			if (privateKey != null)
			{
				result.X = privateKey.X.ToByteArrayUnsigned();
			}
			return result;
		}

		/// <summary>
		/// The certificate's EC key on a named curve: the curve, the public point with each
		/// coordinate padded to the curve's size, and the private value when there is one.
		/// </summary>
		internal static object v(CertificateHolder certificate)
		{
			if (certificate == null)
			{
				throw new OpmlException(278, "Have no Certificate to get keys from");
			}
			ECPublicKeyParameters publicKey = certificate.PublicKey as ECPublicKeyParameters;
			int curve = publicKey == null || publicKey.PublicKeyParamSet == null ? -1 : CryptoEngine.CurveIdFromOid(publicKey.PublicKeyParamSet.Id);
			if (curve < 0)
			{
				throw new OpmlException(278, "No EC Public Key Available");
			}
			int size = CryptoEngine.CurveByteLength(curve);
			EccParameters result = new EccParameters();
			result.CurveType = curve;
			result.CurveData = CryptoEngine.CurveFromId(curve);
			// As CryptoEngine fills them: PointY holds x, PrivateScalar y, and PointX the private value.
			result.PointY = CryptoEngine.PadToLength(publicKey.Q.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), size);
			result.PrivateScalar = CryptoEngine.PadToLength(publicKey.Q.AffineYCoord.ToBigInteger().ToByteArrayUnsigned(), size);
			ECPrivateKeyParameters privateKey = certificate.PrivateKey as ECPrivateKeyParameters;
			if (privateKey != null)
			{
				result.PointX = CryptoEngine.PadToLength(privateKey.D.ToByteArrayUnsigned(), size);
			}
			return result;
		}

		/// <summary>Pads the RSA values to the lengths the platform's RSA import asks for.</summary>
		internal static void g(ref RSAParameters parameters)
		{
			if (parameters.Modulus == null)
			{
				return;
			}
			int size = parameters.Modulus.Length;
			int half = (size + 1) / 2;
			parameters.D = Pad(parameters.D, size);
			parameters.P = Pad(parameters.P, half);
			parameters.Q = Pad(parameters.Q, half);
			parameters.DP = Pad(parameters.DP, half);
			parameters.DQ = Pad(parameters.DQ, half);
			parameters.InverseQ = Pad(parameters.InverseQ, half);
		}

		/// <summary>Pads the DSA values to the lengths the platform's DSA import asks for.</summary>
		internal static void J(ref DSAParameters parameters)
		{
			if (parameters.P == null || parameters.Q == null)
			{
				return;
			}
			parameters.G = Pad(parameters.G, parameters.P.Length);
			parameters.Y = Pad(parameters.Y, parameters.P.Length);
			parameters.X = Pad(parameters.X, parameters.Q.Length);
		}

		private static byte[] Pad(byte[] value, int length)
		{
			if (value == null || value.Length >= length)
			{
				return value;
			}
			byte[] padded = new byte[length];
			Array.Copy(value, 0, padded, length - value.Length, value.Length);
			return padded;
		}

		/// <summary>The hash (MD5, SHA1 or SHA256) of the data, as hex.</summary>
		internal static string ComputeThumbprint(string algorithm, byte[] data)
		{
			HashAlgorithm hash;
			switch ((algorithm ?? "").ToUpperInvariant())
			{
				case "MD5": hash = MD5.Create(); break;
				case "SHA1": hash = SHA1.Create(); break;
				case "SHA256": hash = SHA256.Create(); break;
				default: throw new OpmlException(202, "Unsupported thumbprint algorithm: " + algorithm);
			}
			StringBuilder text = new StringBuilder();
			foreach (byte b in hash.ComputeHash(data ?? new byte[0]))
			{
				text.Append(b.ToString("x2"));
			}
			return text.ToString();
		}

		internal static string d(string algorithm, byte[] data)
		{
			return ComputeThumbprint(algorithm, data);
		}

		/// <summary>
		/// The OID of the RSA signature with the named hash (MD5, SHA1, SHA224, SHA256, SHA384,
		/// SHA512, also as "SHA-256" or "sha256RSA"); an OID is returned as it is.
		/// </summary>
		internal static string hb(string algorithm)
		{
			string name = (algorithm ?? "").ToUpperInvariant().Replace("-", "");
			if (name.Length > 0 && char.IsDigit(name[0]))
			{
				return algorithm;
			}
			if (name.StartsWith("SHA512", StringComparison.Ordinal)) return "1.2.840.113549.1.1.13";
			if (name.StartsWith("SHA384", StringComparison.Ordinal)) return "1.2.840.113549.1.1.12";
			if (name.StartsWith("SHA256", StringComparison.Ordinal)) return "1.2.840.113549.1.1.11";
			if (name.StartsWith("SHA224", StringComparison.Ordinal)) return "1.2.840.113549.1.1.14";
			if (name.StartsWith("SHA1", StringComparison.Ordinal) || name == "SHA") return "1.2.840.113549.1.1.5";
			if (name.StartsWith("MD5", StringComparison.Ordinal)) return "1.2.840.113549.1.1.4";
			throw new OpmlException(202, "Unsupported signature algorithm: " + algorithm);
		}

		/// <summary>Base64 text (line breaks and spaces allowed) to bytes.</summary>
		internal static byte[] DecodeBase64(byte[] data)
		{
			StringBuilder text = new StringBuilder();
			foreach (byte b in data ?? new byte[0])
			{
				if (!char.IsWhiteSpace((char)b)) text.Append((char)b);
			}
			return Convert.FromBase64String(text.ToString());
		}

		/// <summary>
		/// A distinguished name as the stores compare it: each attribute trimmed, the attribute type in
		/// upper case, the parts joined by ",".
		/// </summary>
		internal static string NormalizeDn(string name)
		{
			if (name == null)
			{
				return null;
			}
			List<string> parts = new List<string>();
			StringBuilder part = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if (c == '"') quoted = !quoted;
				if ((c == ',' || c == ';') && !quoted && (i == 0 || name[i - 1] != '\\'))
				{
					parts.Add(NormalizePart(part.ToString()));
					part.Length = 0;
				}
				else
				{
					part.Append(c);
				}
			}
			parts.Add(NormalizePart(part.ToString()));
			return string.Join(",", parts.ToArray());
		}

		private static string NormalizePart(string part)
		{
			int equals = part.IndexOf('=');
			if (equals < 0)
			{
				return part.Trim();
			}
			return part.Substring(0, equals).Trim().ToUpperInvariant() + "=" + part.Substring(equals + 1).Trim();
		}

		internal static string NormalizeSubject(string name)
		{
			return NormalizeDn(name);
		}

		/// <summary>Whether the subject holds the pattern (ignoring case), as it is or normalized.</summary>
		internal static bool x(string pattern, string subject)
		{
			if (pattern == null || subject == null)
			{
				return false;
			}
			return subject.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0
				|| NormalizeDn(subject).IndexOf(NormalizeDn(pattern), StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>Whether two encodings (DER, or PEM text) hold the same certificate.</summary>
		internal static bool g(byte[] first, byte[] second)
		{
			byte[] a = ToDer(first);
			byte[] b = ToDer(second);
			if (a == null || b == null || a.Length != b.Length)
			{
				return false;
			}
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i]) return false;
			}
			return true;
		}

		private static byte[] ToDer(byte[] data)
		{
			if (data == null)
			{
				return null;
			}
			string text = Encoding.ASCII.GetString(data);
			int begin = text.IndexOf("-----BEGIN", StringComparison.Ordinal);
			if (begin < 0)
			{
				return data;
			}
			int start = text.IndexOf('\n', begin);
			int end = text.IndexOf("-----END", StringComparison.Ordinal);
			if (start < 0 || end < start)
			{
				return data;
			}
			return DecodeBase64(Encoding.ASCII.GetBytes(text.Substring(start, end - start)));
		}
	}
}

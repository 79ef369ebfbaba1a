using System;
using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using BcBigInteger = Org.BouncyCastle.Math.BigInteger;

namespace Asn1Codec
{
	/// <summary>
	/// The certificate and PFX builders of the certificate stores: a certificate for a key
	/// (RSAParameters, DSAParameters or EccParameters), signed by the key itself or by an issuer
	/// certificate's key, and a PKCS#12 file holding a new key and its certificate.
	/// </summary>
	internal static partial class CertificateKeyExtractor
	{
		/// <summary>
		/// An RSA key's values (RSAParameters) from its private and public key objects, either may be
		/// null; the private key's modulus wins, and its exponent and CRT values come when it has them.
		/// </summary>
		internal static object CreateRsaKeyInfo(ILeafNode privateKey, IBranchNode publicKey)
		{
			if (privateKey == null && publicKey == null)
			{
				return null;
			}
			RSAParameters result = default(RSAParameters);
			if (publicKey != null)
			{
				result.Modulus = ToBytes(publicKey.GetRoot());
				result.Exponent = ToBytes(publicKey.GetBranch());
			}
			if (privateKey != null)
			{
				result.Modulus = ToBytes(privateKey.GetRoot());
				result.D = ToBytes(privateKey.GetLeaf());
				IRootedNode crt = privateKey as IRootedNode;
				if (crt != null)
				{
					result.Exponent = ToBytes(crt.GetFirstChild());
					result.P = ToBytes(crt.GetSecondChild());
					result.Q = ToBytes(crt.GetThirdChild());
					result.DP = ToBytes(crt.GetFourthChild());
					result.DQ = ToBytes(crt.GetFifthChild());
					result.InverseQ = ToBytes(crt.GetSixthChild());
				}
			}
			return result;
		}

		/// <summary>
		/// A version 3 certificate for the key: serial number serialNumber, valid from now plus
		/// startDays for validDays days, issued by the issuer certificate (signed with its RSA or DSA
		/// private key) or, with no issuer, by the subject itself. Each extension is an Attachment
		/// (OID, DER value, critical). The hash names the RSA signature ("SHA1", "SHA256", ... or an
		/// OID); DSA signs with SHA-1 and EC with the hash of its curve's size.
		/// </summary>
		internal static SignedDataEncoder CreateSelfSigned(object keyInfo, string subject, int serialNumber, int startDays, int validDays, CertificateHolder issuer, EntryList extensions, string hash)
		{
			AsymmetricKeyParameter publicKey;
			AsymmetricKeyParameter privateKey;
			ToKeyPair(keyInfo, out publicKey, out privateKey);
			X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
			generator.SetSerialNumber(BcBigInteger.ValueOf(serialNumber));
			generator.SetSubjectDN(new X509Name(subject));
			generator.SetIssuerDN(new X509Name(issuer == null ? subject : issuer.Wx()));
			DateTime now = DateTime.UtcNow;
			generator.SetNotBefore(now.AddDays(startDays));
			generator.SetNotAfter(now.AddDays(startDays).AddDays(validDays));
			generator.SetPublicKey(publicKey);
			if (extensions != null)
			{
				foreach (object entry in extensions)
				{
					Attachment extension = (Attachment)entry;
					generator.AddExtension(extension.GetDivFlag(), extension.IsInline(), Asn1Object.FromByteArray(extension.GetContent()));
				}
			}
			AsymmetricKeyParameter signer = privateKey;
			if (issuer != null)
			{
				signer = issuer.PrivateKey;
				if (signer is ECPrivateKeyParameters)
				{
					throw new OpmlException("Issue EC certificate is not supported.");
				}
				if (signer == null)
				{
					throw new OpmlException(278, "Have no Certificate to get private keys from");
				}
			}
			string algorithm;
			if (signer is DsaPrivateKeyParameters)
			{
				algorithm = "SHA1WITHDSA";
			}
			else if (signer is ECPrivateKeyParameters)
			{
				int size = ((ECPrivateKeyParameters)signer).Parameters.Curve.FieldSize;
				algorithm = size <= 256 ? "SHA256WITHECDSA" : (size <= 384 ? "SHA384WITHECDSA" : "SHA512WITHECDSA");
			}
			else
			{
				algorithm = RsaSignatureName(hash);
			}
			X509Certificate certificate;
			try
			{
				certificate = generator.Generate(new Asn1SignatureFactory(algorithm, signer));
			}
			catch (Exception ex)
			{
				if (ex is CryptographicException)
				{
					throw;
				}
				throw new CryptographicException(ex.Message, ex);
			}
			SignedDataEncoder result = new SignedDataEncoder();
			result.ReadComplete(certificate.GetEncoded());
			return result;
		}

		/// <summary>
		/// A PKCS#12 file with a new key pair of keySize bits (DSA when the issuer's key or the key
		/// profile is X957_DSA, else RSA), its certificate (as CreateSelfSigned makes it) and the
		/// issuer's chain, protected by the password; the key's friendly name is 18 random digits.
		/// </summary>
		internal static byte[] BuildPfx(string subject, int serialNumber, string password, int startDays, int validDays, CertificateHolder issuer, TableInfo2 profile, EntryList extensions, int keySize, string hash)
		{
			bool dsa = (issuer != null && issuer.PublicKey is DsaPublicKeyParameters) || (profile != null && profile.GetCatalog() == "X957_DSA");
			object keyInfo;
			if (dsa)
			{
				using (DSACryptoServiceProvider key = new DSACryptoServiceProvider(keySize))
				{
					keyInfo = key.ExportParameters(true);
				}
			}
			else
			{
				using (RSACryptoServiceProvider key = new RSACryptoServiceProvider(keySize))
				{
					keyInfo = key.ExportParameters(true);
				}
			}
			AsymmetricKeyParameter publicKey;
			AsymmetricKeyParameter privateKey;
			ToKeyPair(keyInfo, out publicKey, out privateKey);
			X509CertificateParser parser = new X509CertificateParser();
			System.Collections.Generic.List<X509CertificateEntry> chain = new System.Collections.Generic.List<X509CertificateEntry>();
			chain.Add(new X509CertificateEntry(parser.ReadCertificate(CreateSelfSigned(keyInfo, subject, serialNumber, startDays, validDays, issuer, extensions, hash).ToBytes())));
			if (issuer != null && issuer.GetEncoded() != null)
			{
				chain.Add(new X509CertificateEntry(parser.ReadCertificate(issuer.GetEncoded())));
			}
			string friendlyName = "";
			Random random = new Random();
			for (int i = 0; i < 18; i++)
			{
				friendlyName += random.Next(0, 10).ToString();
			}
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			store.SetKeyEntry(friendlyName, new AsymmetricKeyEntry(privateKey), chain.ToArray());
			MemoryStream output = new MemoryStream();
			store.Save(output, (password ?? "").ToCharArray(), new SecureRandom());
			return output.ToArray();
		}

		/// <summary>
		/// Subject alternative names given as comma separated "type:value" entries (email, dns, uri,
		/// rid, ip) as the GeneralNames a subjectAltName extension holds; dirname, othername and
		/// other types are refused, as is an entry with no type.
		/// </summary>
		internal static ExtensionsSetCodec hJ(string names)
		{
			ExtensionsSetCodec result = new ExtensionsSetCodec();
			foreach (string entry in names.Split(','))
			{
				int colon = entry.IndexOf(':');
				if (colon <= 0 || colon >= entry.Length)
				{
					throw new OpmlException("Bad format in SubjectAltNames");
				}
				string type = entry.Substring(0, colon).ToLowerInvariant();
				int tag;
				switch (type)
				{
					case "email": tag = 1; break;
					case "uri": tag = 6; break;
					case "dns": tag = 2; break;
					case "rid": tag = 8; break;
					case "ip": tag = 7; break;
					default: throw new OpmlException(type + " not supported.");
				}
				SubjectAltNameCodec name = new SubjectAltNameCodec();
				name.Value = entry.Substring(colon + 1);
				name.SetTagNumber(tag | 128);
				result.Add(name);
			}
			return result;
		}

		/// <summary>A certificate's Name (issuer or subject) as distinguished name text ("CN=...,O=...").</summary>
		internal static string FormatName(BerReader name)
		{
			return X509Name.GetInstance(Asn1Object.FromByteArray(name.ToBytes())).ToString();
		}

		/// <summary>A distinguished name ("CN=..., O=...") as the DER Name a certificate or request holds.</summary>
		internal static BerReader h(string name)
		{
			BerReader result = new BerReader();
			result.SetTagNumber(48);
			result.ReadComplete(new X509Name(name).GetDerEncoded());
			return result;
		}

		/// <summary>The RSA signature algorithm of a hash name: MD2, MD5, SHA1, SHA256, SHA384, SHA512, SHA224 (with or without "-"); SHA1 when empty; another text is taken as an OID.</summary>
		private static string RsaSignatureName(string hash)
		{
			if (string.IsNullOrEmpty(hash))
			{
				return "SHA1WITHRSA";
			}
			string name = hash.ToUpperInvariant().Replace("-", "");
			foreach (string known in new string[] { "MD2", "MD5", "SHA1", "SHA256", "SHA384", "SHA512", "SHA224" })
			{
				if (name.IndexOf(known, StringComparison.Ordinal) >= 0)
				{
					return known + "WITHRSA";
				}
			}
			return hash;
		}

		/// <summary>The public and private key of an RSAParameters, DSAParameters or EccParameters key info; the private one is null when the info has none.</summary>
		private static void ToKeyPair(object keyInfo, out AsymmetricKeyParameter publicKey, out AsymmetricKeyParameter privateKey)
		{
			privateKey = null;
			if (keyInfo is RSAParameters)
			{
				RSAParameters rsa = (RSAParameters)keyInfo;
				publicKey = new RsaKeyParameters(false, Positive(rsa.Modulus), Positive(rsa.Exponent));
				if (rsa.P != null && rsa.Q != null)
				{
					privateKey = new RsaPrivateCrtKeyParameters(Positive(rsa.Modulus), Positive(rsa.Exponent), Positive(rsa.D), Positive(rsa.P), Positive(rsa.Q), Positive(rsa.DP), Positive(rsa.DQ), Positive(rsa.InverseQ));
				}
				else if (rsa.D != null)
				{
					privateKey = new RsaKeyParameters(true, Positive(rsa.Modulus), Positive(rsa.D));
				}
			}
			else if (keyInfo is DSAParameters)
			{
				DSAParameters dsa = (DSAParameters)keyInfo;
				Org.BouncyCastle.Crypto.Parameters.DsaParameters group = new Org.BouncyCastle.Crypto.Parameters.DsaParameters(Positive(dsa.P), Positive(dsa.Q), Positive(dsa.G));
				publicKey = new DsaPublicKeyParameters(Positive(dsa.Y), group);
				if (dsa.X != null)
				{
					privateKey = new DsaPrivateKeyParameters(Positive(dsa.X), group);
				}
			}
			else if (keyInfo is EccParameters)
			{
				// As v() fills them: PointY holds x, PrivateScalar y, and PointX the private value.
				EccParameters ec = (EccParameters)keyInfo;
				if (ec.PointY == null || ec.PrivateScalar == null)
				{
					throw new OpmlException("No EC public key.");
				}
				DerObjectIdentifier curve = new DerObjectIdentifier(CryptoEngine.OidForCurve(ec.CurveType));
				Org.BouncyCastle.Asn1.X9.X9ECParameters domain = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetByOid(curve);
				publicKey = new ECPublicKeyParameters("EC", domain.Curve.CreatePoint(Positive(ec.PointY), Positive(ec.PrivateScalar)), curve);
				if (ec.PointX != null)
				{
					privateKey = new ECPrivateKeyParameters("EC", Positive(ec.PointX), curve);
				}
			}
			else
			{
				throw new OpmlException(0, "Failed to parse public key.");
			}
		}

		private static BcBigInteger Positive(byte[] value)
		{
			return new BcBigInteger(1, value);
		}
	}
}

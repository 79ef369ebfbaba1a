using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Asn1Codec
{
	/// <summary>
	/// What the certificate stores read their data with: the PEM, SSH2 and PuTTY key patterns, the
	/// ASN.1 times, store files and base64 text, signature algorithm names.
	/// </summary>
	internal static partial class CertificateKeyExtractor
	{
		// A PEM block: 2 the dashes, 3 the label, 5 the key kind ("RSA", "SSH2", ...), 7 PRIVATE or
		// PUBLIC, 8 the header lines, 9 the base64 body.
		internal static AlgorithmNameRegex PemBlockPattern = new AlgorithmNameRegex("((-{4,5})[ \\t]?BEGIN ((((?:(.+) )?(PRIVATE|PUBLIC)) KEY)|CERTIFICATE)[ \\t]?\\2)(?:[\\r\\n|\\r|\\n]*)((?:.*:(?:[ \\t](?:[^\\\\\\r\\n]*(?:\\\\(?:\\r\\n|\\r|\\n)?)?)*)?(?:\\r\\n|\\r|\\n))*)(?:[\\r\\n|\\r|\\n]*)((?:[a-zA-Z0-9+/]+={0,2}(?:[\\r\\n|\\r|\\n]+))+)(\\2[ \\t]?END \\3[ \\t]?\\2)(?:[\\r\\n|\\r|\\n]*)", 6);

		// A PEM header line ("Name: value", continued by a trailing backslash).
		internal static AlgorithmNameRegex PemHeaderPattern = new AlgorithmNameRegex("([^: \\t\\r\\n]+)[ \\t]*:((?:[^\\\\\\r\\n]*(?:[ \\t]*\\\\(?:\\r\\n|\\r|\\n))*)+)(?:\\r\\n|\\r|\\n)", 6);

		// An OpenSSH public key line: 6 the base64 blob, 7 the comment.
		internal static AlgorithmNameRegex Ssh2KeyPattern = new AlgorithmNameRegex("((ssh-(rsa|dsa|dss))|(ecdsa-sha2-nistp(256|384|521))) ([a-zA-Z0-9+/]+={0,2})(?: (.*))?", 6);

		// A PuTTY key file: 3 the encryption, 4 the comment, 6 the public lines, 8 the private lines, 9 the MAC.
		internal static AlgorithmNameRegex PpkFilePattern = new AlgorithmNameRegex("PuTTY-User-Key-File-(1|2):[ \\t]*ssh-(rsa|dss)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Encryption:[ \\t]*(aes256-cbc|none)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Comment:[ \\t]*(.*)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Public-Lines:[ \\t]*(\\d+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)([a-zA-Z0-9+/\\s]+={0,2})[ \\t]*(?:[\\r\\n|\\r|\\n]*)Private-Lines:[ \\t]*(\\d+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)([a-zA-Z0-9+/\\s]+={0,2})[ \\t]*(?:[\\r\\n|\\r|\\n]*)Private-MAC:[ \\t]*([a-zA-Z0-9]+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)", 6);

		/// <summary>
		/// An ASN.1 time: tag 24 a GeneralizedTime, any other a UTCTime, whose two-digit years below 50
		/// are taken as 20xx.
		/// </summary>
		internal static DateTime ToDateTime(string text, int tag)
		{
			if (tag == 24)
			{
				string[] formats = new string[] { "yyyyMMddHH", "yyyyMMddHHmm", "yyyyMMddHHmmss", "yyyyMMddHHmmss.fff", "yyyyMMddHHZ", "yyyyMMddHHmmZ", "yyyyMMddHHmmssZ", "yyyyMMddHHmmss.ffZ", "yyyyMMddHHmmss.fffZ" };
				return DateValue.ParseDateCore(text, formats, true);
			}
			if (int.Parse(text.Substring(0, 2), CultureInfo.InvariantCulture) < 50)
			{
				text = "20" + text;
			}
			return DateValue.ParseDate(text);
		}

		/// <summary>The ASN.1 time of a date: UTCTime before 2050, GeneralizedTime from then on.</summary>
		internal static string o(DateTime time)
		{
			if (time.Year < 2050)
			{
				return time.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
			}
			return time.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
		}

		/// <summary>A store file's bytes; a file that can't be opened or read through is an error.</summary>
		internal static byte[] LoadData(string path)
		{
			FileStream stream;
			try
			{
				stream = new FileStream(path, FileMode.Open, FileAccess.Read);
			}
			catch (IOException)
			{
				throw new OpmlException(303, "Could not open file (" + path + ").");
			}
			byte[] data = new byte[(int)new FileInfo(path).Length];
			int done = 0;
			int read;
			try
			{
				while (done < data.Length && (read = stream.Read(data, done, data.Length - done)) > 0)
				{
					done += read;
				}
			}
			catch (IOException)
			{
				throw new OpmlException(305, "Could not read file contents (" + path + ").");
			}
			finally
			{
				stream.Close();
			}
			if (done < data.Length)
			{
				throw new OpmlException(305, "Could not read file contents: reached unexpected EOF (" + path + ").");
			}
			return data;
		}

		/// <summary>A file's bytes; a missing file gives none.</summary>
		internal static byte[] ReadFileBytes(string path)
		{
			if (!File.Exists(path))
			{
				return new byte[0];
			}
			try
			{
				return File.ReadAllBytes(path);
			}
			catch (Exception)
			{
				throw new OpmlException(305, "Could not read file (" + path + ").");
			}
		}

		/// <summary>Store data that is all ASCII is base64 text and is decoded; other data is kept as given.</summary>
		internal static byte[] a(byte[] data)
		{
			foreach (byte b in data)
			{
				if (b > 127) return data;
			}
			return DecodeBase64(data);
		}

		/// <summary>Base64 text to bytes.</summary>
		internal static byte[] T(string text)
		{
			return DecodeBase64(Encoding.ASCII.GetBytes(text));
		}

		/// <summary>A signature algorithm OID's name ("sha1RSA", "ECDSA_SHA256", ...).</summary>
		internal static string GetSignatureAlgorithmName(string oid)
		{
			switch (oid)
			{
				case "1.3.14.3.2.29": return "sha1RSA";
				case "1.2.840.113549.1.1.5": return "RSA_SHA1RSA";
				case "1.2.840.10040.4.3": return "DATA_STRUCTURE";
				case "1.2.840.113549.1.1.4": return "RSA_MD5";
				case "1.2.840.10045.4.1": return "ECDSA_SHA1";
				case "1.2.840.10045.4.3.1": return "ECDSA_SHA224";
				case "1.2.840.10045.4.3.2": return "ECDSA_SHA256";
				case "1.2.840.10045.4.3.3": return "ECDSA_SHA384";
				case "1.2.840.10045.4.3.4": return "ECDSA_SHA512";
			}
			return ho(oid);
		}

		internal static string hI(string oid)
		{
			return GetSignatureAlgorithmName(oid);
		}
		/// <summary>A PEM key body decrypted with the password and the DEK-Info cipher; "none" or no cipher leaves it as is.</summary>
		internal static byte[] DecryptPrivateKey(byte[] data, string password, string algorithm, byte[] salt, bool deriveIv)
		{
			return DecryptPbes2(data, password, algorithm, salt, deriveIv, null, 0, null);
		}

		/// <summary>
		/// Decrypts data with 3DES (CBC or CFB) or AES-128-CBC, the key derived from the password and
		/// the salt's first 8 bytes (PBKDF2 when hashName names an HMAC, else the iterated hash). The
		/// IV is the one given, else the derived one when deriveIv is set, else the salt.
		/// </summary>
		internal static byte[] DecryptPbes2(byte[] data, string password, string algorithm, byte[] salt, bool deriveIv, string hashName, int iterations, byte[] iv)
		{
			if (algorithm == null || string.Equals(algorithm, "none", StringComparison.OrdinalIgnoreCase))
			{
				return data;
			}
			string cipherName;
			byte[] key;
			if (algorithm == "DES-EDE3-CBC" || algorithm == "3des-cbc" || algorithm == "DES-EDE3-CFB")
			{
				cipherName = "3des";
				key = new byte[24];
			}
			else if (string.Equals(algorithm, "AES-128-CBC", StringComparison.OrdinalIgnoreCase))
			{
				cipherName = "aes";
				key = new byte[16];
			}
			else
			{
				throw new OpmlException(271, "Cannot open certificate store: unknown algorithm identifer \"" + algorithm + "\".");
			}
			byte[] derivedIv = deriveIv ? new byte[8] : null;
			SymmetricAlgorithm cipher;
			try
			{
				cipher = CryptoHelper.CreateSymmetricAlgorithm(cipherName);
			}
			catch (Exception ex)
			{
				throw new OpmlException(271, OpmlException.GetErrorText(ex));
			}
			CryptoHelper.SetCipherMode(cipher, algorithm.EndsWith("CFB", StringComparison.Ordinal) ? CipherMode.CFB : CipherMode.CBC);
			CryptoHelper.SetPadding(cipher, PaddingMode.None);
			try
			{
				HmacComputer deriver = new HmacComputer();
				if (hashName != null) deriver.SetHashName(hashName);
				deriver.SetPassword(password);
				if (salt != null && salt.Length > 8)
				{
					byte[] head = new byte[8];
					Array.Copy(salt, head, 8);
					deriver.SetSalt(head);
				}
				else
				{
					deriver.SetSalt(salt);
				}
				deriver.ComputeBlock(iterations, key, null, deriveIv);
				byte[] cipherIv = deriveIv ? derivedIv : salt;
				if (iv != null && iv.Length > 0) cipherIv = iv;
				return cipher.CreateDecryptor(key, cipherIv).TransformFinalBlock(data, 0, data.Length);
			}
			catch (Exception ex)
			{
				throw new OpmlException(271, "Cannot open certificate store: could not decrypt data (" + OpmlException.GetErrorText(ex) + ").");
			}
		}

		/// <summary>
		/// A PuTTY private blob decrypted: aes256-cbc under SHA1(00000000 || passphrase) followed by the
		/// first 12 bytes of SHA1(00000001 || passphrase), zero IV; "none" leaves it as is.
		/// </summary>
		internal static byte[] DecryptPpk(byte[] data, string passphrase, string encryption)
		{
			if (encryption == null || string.Equals(encryption, "none", StringComparison.OrdinalIgnoreCase))
			{
				return data;
			}
			if (encryption.ToLowerInvariant() != "aes256-cbc")
			{
				throw new OpmlException(271, "Cannot open certificate store: unknown algorithm identifer \"" + encryption + "\".");
			}
			SymmetricAlgorithm cipher;
			try
			{
				cipher = CryptoHelper.CreateSymmetricAlgorithm("aes");
			}
			catch (Exception ex)
			{
				throw new OpmlException(271, OpmlException.GetErrorText(ex));
			}
			CryptoHelper.SetCipherMode(cipher, CipherMode.CBC);
			CryptoHelper.SetPadding(cipher, PaddingMode.None);
			try
			{
				byte[] secret = ByteConverter.EncodeDefault(passphrase);
				byte[] key = new byte[32];
				HashAlgorithm sha1 = CryptoHelper.CreateHashAlgorithm("SHA1");
				sha1.TransformBlock(new byte[] { 0, 0, 0, 0 }, 0, 4, key, 0);
				sha1.TransformFinalBlock(secret, 0, secret.Length);
				Array.Copy(sha1.Hash, 0, key, 0, 20);
				sha1.Initialize();
				sha1.TransformBlock(new byte[] { 0, 0, 0, 1 }, 0, 4, key, 20);
				sha1.TransformFinalBlock(secret, 0, secret.Length);
				Array.Copy(sha1.Hash, 0, key, 20, 12);
				return cipher.CreateDecryptor(key, new byte[16]).TransformFinalBlock(data, 0, data.Length);
			}
			catch (Exception ex)
			{
				throw new OpmlException(271, "Cannot open certificate store: could not decrypt data (" + OpmlException.GetErrorText(ex) + ").");
			}
		}
		/// <summary>The public key as PEM: "RSA PUBLIC KEY" or "DSA PUBLIC KEY" over the key info; another key's bytes as text.</summary>
		internal static string GetPublicKeyOid(SubjectPublicKeyInfoCodec keyInfo)
		{
			byte[] encoded = keyInfo.ToBytes();
			string oid = Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo.GetInstance(encoded).Algorithm.Algorithm.Id;
			if (oid == "1.2.840.113549.1.1.1") return ToPem("RSA PUBLIC KEY", encoded);
			if (oid == "1.2.840.10040.4.1") return ToPem("DSA PUBLIC KEY", encoded);
			return ByteConverter.DecodeDefault(encoded);
		}

		/// <summary>The key algorithm's name: RSA_RSA, X957_DSA, IdEcPublicKey, or "" for another.</summary>
		internal static string GetPublicKeyAlgorithm(SubjectPublicKeyInfoCodec keyInfo)
		{
			switch (Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo.GetInstance(keyInfo.ToBytes()).Algorithm.Algorithm.Id)
			{
				case "1.2.840.113549.1.1.1": return "RSA_RSA";
				case "1.2.840.10040.4.1": return "X957_DSA";
				case "1.2.840.10045.2.1": return "IdEcPublicKey";
			}
			return "";
		}

		/// <summary>The key's size in bits, rounded up to whole bytes: the RSA modulus, the DSA public value; 0 for another key.</summary>
		internal static int GetPublicKeyLength(SubjectPublicKeyInfoCodec keyInfo)
		{
			Org.BouncyCastle.Asn1.Asn1Object key;
			try
			{
				key = Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo.GetInstance(keyInfo.ToBytes()).ParsePublicKey();
			}
			catch (Exception)
			{
				return 0;
			}
			Org.BouncyCastle.Asn1.Asn1Sequence pair = key as Org.BouncyCastle.Asn1.Asn1Sequence;
			Org.BouncyCastle.Asn1.DerInteger value = pair != null && pair.Count == 2 ? pair[0] as Org.BouncyCastle.Asn1.DerInteger : key as Org.BouncyCastle.Asn1.DerInteger;
			return value == null ? 0 : (value.PositiveValue.BitLength + 7) / 8 * 8;
		}
		/// <summary>The body of the first PEM block of the data, decoded; data with no PEM block is kept as given.</summary>
		internal static byte[] DecodeArmored(byte[] data)
		{
			AsnNode match = PemBlockPattern.Match(Encoding.ASCII.GetString(data));
			if (!match.IsSuccess())
			{
				return data;
			}
			return a(DecodeBase64(Encoding.ASCII.GetBytes(match.Group(9))));
		}
		/// <summary>
		/// A PEM RSA or DSA private key written again in its traditional form ("RSA PRIVATE KEY", "DSA
		/// PRIVATE KEY"), encrypted with DES-EDE3-CBC under the password when one is given.
		/// </summary>
		internal static string sH(string pem, string password)
		{
			Org.BouncyCastle.Crypto.AsymmetricKeyParameter key = ReadPrivatePem(pem);
			StringWriter text = new StringWriter();
			Org.BouncyCastle.OpenSsl.PemWriter writer = new Org.BouncyCastle.OpenSsl.PemWriter(text);
			if (string.IsNullOrEmpty(password))
			{
				writer.WriteObject(key);
			}
			else
			{
				writer.WriteObject(key, "DES-EDE3-CBC", password.ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
			}
			writer.Writer.Flush();
			return text.ToString();
		}

		/// <summary>
		/// A PEM RSA or DSA private key as PKCS#8: "PRIVATE KEY", or with a password an "ENCRYPTED PRIVATE
		/// KEY" (PBES2, PBKDF2 with HMAC-SHA1 over 2048 iterations, DES-EDE3-CBC).
		/// </summary>
		internal static string se(string pem, string password)
		{
			byte[] info = Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(ReadPrivatePem(pem)).GetDerEncoded();
			if (string.IsNullOrEmpty(password))
			{
				return ToPem("PRIVATE KEY", info);
			}
			Org.BouncyCastle.Security.SecureRandom random = new Org.BouncyCastle.Security.SecureRandom();
			byte[] salt = new byte[8];
			byte[] iv = new byte[8];
			random.NextBytes(salt);
			random.NextBytes(iv);
			Org.BouncyCastle.Crypto.Generators.Pkcs5S2ParametersGenerator deriver = new Org.BouncyCastle.Crypto.Generators.Pkcs5S2ParametersGenerator(new Org.BouncyCastle.Crypto.Digests.Sha1Digest());
			deriver.Init(Org.BouncyCastle.Crypto.PbeParametersGenerator.Pkcs5PasswordToUtf8Bytes(password.ToCharArray()), salt, 2048);
			Org.BouncyCastle.Crypto.IBufferedCipher cipher = Org.BouncyCastle.Security.CipherUtilities.GetCipher("DESede/CBC/PKCS7Padding");
			cipher.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(deriver.GenerateDerivedMacParameters(192), iv));
			Org.BouncyCastle.Asn1.Pkcs.PbeS2Parameters scheme = new Org.BouncyCastle.Asn1.Pkcs.PbeS2Parameters(
				new Org.BouncyCastle.Asn1.Pkcs.KeyDerivationFunc(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdPbkdf2, new Org.BouncyCastle.Asn1.Pkcs.Pbkdf2Params(salt, 2048)),
				new Org.BouncyCastle.Asn1.Pkcs.EncryptionScheme(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.DesEde3Cbc, new Org.BouncyCastle.Asn1.DerOctetString(iv)));
			Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier algorithm = new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdPbeS2, scheme);
			return ToPem("ENCRYPTED PRIVATE KEY", new Org.BouncyCastle.Asn1.Pkcs.EncryptedPrivateKeyInfo(algorithm, cipher.DoFinal(info)).GetDerEncoded());
		}

		private static Org.BouncyCastle.Crypto.AsymmetricKeyParameter ReadPrivatePem(string pem)
		{
			object item;
			try
			{
				item = new Org.BouncyCastle.OpenSsl.PemReader(new StringReader(pem)).ReadObject();
			}
			catch (Exception ex)
			{
				throw new OpmlException(270, "Unable to read the PEM data: " + OpmlException.GetErrorText(ex));
			}
			Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair pair = item as Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair;
			Org.BouncyCastle.Crypto.AsymmetricKeyParameter key = pair != null ? pair.Private : item as Org.BouncyCastle.Crypto.AsymmetricKeyParameter;
			if (key == null || !key.IsPrivate)
			{
				throw new OpmlException(278, "No private key available.");
			}
			return key;
		}
		/// <summary>Whether the issuer's key (RSA, DSA or EC) verifies the certificate's signature; another key type never does.</summary>
		internal static bool IsIssuedBy(SignedDataEncoder certificate, CertificateHolder issuer)
		{
			Org.BouncyCastle.Crypto.AsymmetricKeyParameter key = issuer.PublicKey;
			if (!(key is Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters || key is Org.BouncyCastle.Crypto.Parameters.DsaPublicKeyParameters || key is Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters))
			{
				return false;
			}
			return new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(certificate.ToBytes()).IsSignatureValid(key);
		}
		/// <summary>The certificate's extensions: OID, value and whether it is critical (a BOOLEAN present whose first byte is not 0).</summary>
		internal static EntryList GetExtensionList(ExtensionsSequenceCodec extensions)
		{
			EntryList list = new EntryList();
			for (int i = 0; i < extensions.Items.GetCount(); i++)
			{
				ExtensionListCodec extension = (ExtensionListCodec)extensions.Items.PeekItem(i);
				list.Add(new ContentBlock(extension.Header.Value, extension.Body.content, extension.Flags.IsEmptyAllowed() && extension.Flags.content[0] != 0));
			}
			return list;
		}
		/// <summary>The certificate's RSA or DSA public key as the key factories make it; another key type is an error.</summary>
		internal static IBytesSource CreatePublicKey(SubjectPublicKeyInfoCodec keyInfo)
		{
			Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo info = Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo.GetInstance(keyInfo.ToBytes());
			string oid = info.Algorithm.Algorithm.Id;
			if (oid == "1.2.840.113549.1.1.1")
			{
				Org.BouncyCastle.Asn1.X509.RsaPublicKeyStructure rsa;
				try
				{
					rsa = Org.BouncyCastle.Asn1.X509.RsaPublicKeyStructure.GetInstance(info.ParsePublicKey());
				}
				catch (Exception)
				{
					throw new OpmlException(0, "Failed to parse RSA public key.");
				}
				return AsymmetricKeyBase.CreateKey("RSA", "").ToPublicKey(new IRsaPublicKeySpec(new BigNumber(1, rsa.Modulus.ToByteArrayUnsigned()), new BigNumber(1, rsa.PublicExponent.ToByteArrayUnsigned())));
			}
			if (oid == "1.2.840.10040.4.1")
			{
				Org.BouncyCastle.Asn1.X509.DsaParameter group;
				Org.BouncyCastle.Asn1.DerInteger y;
				try
				{
					group = Org.BouncyCastle.Asn1.X509.DsaParameter.GetInstance(info.Algorithm.Parameters);
					y = Org.BouncyCastle.Asn1.DerInteger.GetInstance(info.ParsePublicKey());
				}
				catch (Exception)
				{
					throw new OpmlException(0, "Failed to parse DSA public key.");
				}
				return AsymmetricKeyBase.CreateKey("DSA", "").ToPublicKey(new EncryptionKeySpec(new BigNumber(1, y.PositiveValue.ToByteArrayUnsigned()), new BigNumber(1, group.P.ToByteArrayUnsigned()), new BigNumber(1, group.Q.ToByteArrayUnsigned()), new BigNumber(1, group.G.ToByteArrayUnsigned())));
			}
			throw new OpmlException(0, "Failed to parse public key.");
		}
		/// <summary>
		/// A DSA key's values (DSAParameters) from its private and public key objects, either may be
		/// null: Y from the public key, X from the private one, whose domain parameters then win.
		/// </summary>
		internal static object CreateDsaKeyInfo(IPairedNode privateKey, IBranchPair publicKey)
		{
			if (privateKey == null && publicKey == null)
			{
				return null;
			}
			DSAParameters result = default(DSAParameters);
			INodeTriple group = null;
			if (publicKey != null)
			{
				result.Y = ToBytes(publicKey.GetBranchNode());
				group = publicKey.GetHeldNode();
			}
			if (privateKey != null)
			{
				result.X = ToBytes(privateKey.GetPair());
				group = privateKey.GetHeldNode();
			}
			if (group != null)
			{
				result.P = ToBytes(group.GetLeft());
				result.Q = ToBytes(group.GetMiddle());
				result.G = ToBytes(group.GetRight());
			}
			return result;
		}

		private static byte[] ToBytes(BigNumber value)
		{
			return value == null ? null : value.ToByteArray();
		}
		/// <summary>
		/// An EC key's values (EccParameters, filled as v() fills them) from its private and public key
		/// objects, either may be null; the private key's curve is taken first. Domain parameters of a
		/// curve other than P-256, P-384 or P-521 are an error.
		/// </summary>
		internal static object CreateEcKeyInfo(IDetailNode privateKey, IStructNode publicKey)
		{
			if (privateKey == null && publicKey == null)
			{
				return null;
			}
			EccParameters result = new EccParameters();
			EcDomainParameters domain = null;
			int curve = -1;
			if (privateKey != null)
			{
				domain = privateKey.GetInfo();
				curve = CurveOf(domain);
				result.PointX = CryptoEngine.PadToLength(ToBytes(privateKey.GetDetail()), CryptoEngine.CurveByteLength(curve));
			}
			if (publicKey != null)
			{
				domain = publicKey.GetInfo();
				if (curve == -1) curve = CurveOf(domain);
				result.PointY = CryptoEngine.PadToLength(ToBytes(publicKey.GetStruct().GetX()), CryptoEngine.CurveByteLength(curve));
				result.PrivateScalar = CryptoEngine.PadToLength(ToBytes(publicKey.GetStruct().GetY()), CryptoEngine.CurveByteLength(curve));
			}
			if (domain != null)
			{
				if (curve == -1)
				{
					throw new OpmlException(280, "Error decoding key: unsupported EC curve.");
				}
				result.CurveType = curve;
				result.CurveData = CryptoEngine.CurveFromId(curve);
			}
			return result;
		}

		/// <summary>The curve id (CryptoEngine's) of a NIST prime curve's domain, found by its order; -1 for another.</summary>
		private static int CurveOf(EcDomainParameters domain)
		{
			if (domain == null || domain.GetOrder() == null)
			{
				return -1;
			}
			Org.BouncyCastle.Math.BigInteger order = new Org.BouncyCastle.Math.BigInteger(domain.GetOrder().ToByteArray());
			foreach (string name in new string[] { "P-256", "P-384", "P-521" })
			{
				if (Org.BouncyCastle.Asn1.Nist.NistNamedCurves.GetByName(name).N.Equals(order))
				{
					return CryptoEngine.CurveIdFromOid(Org.BouncyCastle.Asn1.Nist.NistNamedCurves.GetOid(name).Id);
				}
			}
			return -1;
		}
	}
}

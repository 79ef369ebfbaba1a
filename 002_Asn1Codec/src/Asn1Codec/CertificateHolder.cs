using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Utilities;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;
using BcCertificateParser = Org.BouncyCastle.X509.X509CertificateParser;

namespace Asn1Codec
{
	/// <summary>
	/// The certificate the components hold (client and server certificates, signing and recipient
	/// certificates, keys): made from a store (type, store name or bytes, password, subject), from a
	/// certificate's encoded bytes, or from a file. The store types are the ones the wrappers name:
	/// 0 USER, 1 MACHINE, 2 PFXFILE, 3 PFXBLOB, 4 JKSFILE, 5 JKSBLOB, 6 PEMKEY_FILE, 7 PEMKEY_BLOB,
	/// 8 PUBLIC_KEY_FILE, 9 PUBLIC_KEY_BLOB, 10 SSHPUBLIC_KEY_BLOB, 11 P7BFILE, 12 P7BBLOB,
	/// 13 SSHPUBLIC_KEY_FILE, 14 PPKFILE, 15 PPKBLOB, 16 XMLFILE, 17 XMLBLOB. A subject of "*" picks
	/// the first certificate of the store; otherwise the first whose subject or CN matches.
	/// </summary>
	internal partial class CertificateHolder
	{
		private int storeType;
		private byte[] store = new byte[0];
		private string storePassword = "";
		private string subject = "";
		private bool flag;
		private bool editing;
		private string extendedKeyUsage;
		private string publicKeyAlgorithm;
		private string usage;
		private int usageFlags = -1;
		private string subjectAltNames;
		private string keyContainer = "";

		private BcCertificate certificate;
		private AsymmetricKeyParameter privateKey;
		private AsymmetricKeyParameter publicKey;
		private List<BcCertificate> chain = new List<BcCertificate>();
		private X509Certificate2 platformCertificate;

		public CertificateHolder()
		{
		}

		public CertificateHolder(bool flag)
		{
			this.flag = flag;
		}

		/// <summary>A certificate file (PEM or DER), or the PEM text itself.</summary>
		public CertificateHolder(string file) : this(file, false)
		{
		}

		public CertificateHolder(string file, bool flag)
		{
			this.flag = flag;
			if (string.IsNullOrEmpty(file))
			{
				return;
			}
			subject = "*";
			storeType = File.Exists(file) ? 6 : 7;
			store = Encoding.UTF8.GetBytes(file);
			Load();
		}

		/// <summary>A certificate's encoding (DER, or PEM text).</summary>
		public CertificateHolder(byte[] encoded) : this(encoded, false)
		{
		}

		public CertificateHolder(byte[] encoded, bool flag)
		{
			this.flag = flag;
			SetEncoded(encoded);
		}

		public CertificateHolder(int storeType, string store, string storePassword, string subject) : this(storeType, ToBytes(store), storePassword, subject, false)
		{
		}

		public CertificateHolder(int storeType, string store, string storePassword, string subject, bool flag) : this(storeType, ToBytes(store), storePassword, subject, flag)
		{
		}

		/// <summary>The certificate of the given encoding, from the store (for its private key).</summary>
		public CertificateHolder(int storeType, string store, string storePassword, byte[] encoded) : this(storeType, ToBytes(store), storePassword, encoded, false)
		{
		}

		public CertificateHolder(int storeType, string store, string storePassword, byte[] encoded, bool flag) : this(storeType, ToBytes(store), storePassword, encoded, flag)
		{
		}

		public CertificateHolder(int storeType, byte[] store, string storePassword, string subject) : this(storeType, store, storePassword, subject, false)
		{
		}

		public CertificateHolder(int storeType, byte[] store, string storePassword, string subject, bool flag)
		{
			this.storeType = storeType;
			this.store = store ?? new byte[0];
			this.storePassword = storePassword ?? "";
			this.subject = subject ?? "";
			this.flag = flag;
			Load();
		}

		public CertificateHolder(int storeType, byte[] store, string storePassword, byte[] encoded) : this(storeType, store, storePassword, encoded, false)
		{
		}

		public CertificateHolder(int storeType, byte[] store, string storePassword, byte[] encoded, bool flag)
		{
			this.storeType = storeType;
			this.store = store ?? new byte[0];
			this.storePassword = storePassword ?? "";
			this.flag = flag;
			BcCertificate wanted = encoded == null || encoded.Length == 0 ? null : ParseCertificate(encoded);
			if (wanted != null)
			{
				subject = wanted.SubjectDN.ToString();
			}
			Load(wanted);
		}

		private static byte[] ToBytes(string text)
		{
			return text == null ? new byte[0] : Encoding.UTF8.GetBytes(text);
		}

		private static string Hex(byte[] data, string separator)
		{
			if (data == null)
			{
				return "";
			}
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < data.Length; i++)
			{
				if (i > 0) text.Append(separator);
				text.Append(data[i].ToString("x2"));
			}
			return text.ToString();
		}

		#region Loading

		private void Load()
		{
			Load(null, false);
		}

		private void Load(BcCertificate wanted)
		{
			Load(wanted, false);
		}

		/// <summary>Reads the store and picks the certificate (the given one, or the one the subject names).</summary>
		private void Load(BcCertificate wanted, bool clearOnly)
		{
			certificate = null;
			privateKey = null;
			publicKey = null;
			platformCertificate = null;
			chain.Clear();
			if (clearOnly || (store.Length == 0 && storeType != 0 && storeType != 1))
			{
				return;
			}
			List<BcCertificate> found = new List<BcCertificate>();
			Dictionary<BcCertificate, AsymmetricKeyParameter> keys = new Dictionary<BcCertificate, AsymmetricKeyParameter>();
			AsymmetricKeyParameter looseKey = null;
			switch (storeType)
			{
				case 0:
				case 1:
					ReadPlatformStore(found, keys);
					break;
				case 2:
				case 3:
					ReadPkcs12(StoreBytes(storeType == 2), found, keys);
					break;
				case 6:
				case 7:
				case 8:
				case 9:
					looseKey = ReadPem(StoreBytes(storeType == 6 || storeType == 8), found);
					break;
				case 10:
					looseKey = ReadSshKey(store);
					break;
				case 11:
				case 12:
					ReadPkcs7(StoreBytes(storeType == 11), found);
					break;
				case 16:
				case 17:
					looseKey = ReadXmlKey(StoreBytes(storeType == 16));
					break;
				default:
					throw new OpmlException(271, "Certificate store type " + storeType + " is not supported here.");
			}
			// Among the certificates that match, one that comes with its private key is taken first.
			BcCertificate picked = null;
			for (int pass = 0; pass < 2 && picked == null; pass++)
			{
				foreach (BcCertificate candidate in found)
				{
					bool keyed = keys.ContainsKey(candidate) || (looseKey != null && looseKey.IsPrivate && KeyMatches(looseKey, candidate.GetPublicKey()));
					if ((pass == 1 || keyed) && (wanted != null ? candidate.Equals(wanted) : Matches(candidate, subject)))
					{
						picked = candidate;
						break;
					}
				}
			}
			if (picked == null && wanted == null && looseKey != null && found.Count == 0)
			{
				// A key with no certificate: the holder carries the key alone.
				privateKey = looseKey.IsPrivate ? looseKey : null;
				publicKey = PublicOf(looseKey);
				return;
			}
			if (picked == null)
			{
				throw new OpmlException(271, "The certificate was not found in the specified store.");
			}
			certificate = picked;
			publicKey = picked.GetPublicKey();
			if (!keys.TryGetValue(picked, out privateKey))
			{
				privateKey = looseKey != null && looseKey.IsPrivate && KeyMatches(looseKey, publicKey) ? looseKey : null;
			}
			foreach (BcCertificate other in found)
			{
				if (!other.Equals(picked)) chain.Add(other);
			}
		}

		private byte[] StoreBytes(bool isFile)
		{
			if (!isFile)
			{
				return store;
			}
			string path = Encoding.UTF8.GetString(store);
			try
			{
				return File.ReadAllBytes(path);
			}
			catch (Exception ex)
			{
				throw new OpmlException(303, "Can't open certificate file " + path + ": " + ex.Message);
			}
		}

		private static bool Matches(BcCertificate candidate, string subject)
		{
			if (string.IsNullOrEmpty(subject) || subject == "*")
			{
				return true;
			}
			string dn = candidate.SubjectDN.ToString();
			if (string.Equals(dn, subject, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			IList<string> names = candidate.SubjectDN.GetValueList(X509Name.CN);
			foreach (string name in names)
			{
				if (string.Equals(name, subject, StringComparison.OrdinalIgnoreCase)) return true;
			}
			return dn.IndexOf(subject, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		private static string FirstLine(string message)
		{
			int end = message.IndexOfAny(new char[] { '\r', '\n' });
			return end < 0 ? message : message.Substring(0, end);
		}

		private static BcCertificate ParseCertificate(byte[] data)
		{
			BcCertificate parsed;
			try
			{
				parsed = new BcCertificateParser().ReadCertificate(data);
			}
			catch (Exception ex)
			{
				throw new OpmlException(270, "Unable to read the certificate: " + FirstLine(ex.Message));
			}
			if (parsed == null)
			{
				throw new OpmlException(270, "Unable to read the certificate.");
			}
			return parsed;
		}

		private void ReadPlatformStore(List<BcCertificate> found, Dictionary<BcCertificate, AsymmetricKeyParameter> keys)
		{
			string name = store.Length == 0 ? "MY" : Encoding.UTF8.GetString(store);
			X509Store platform = new X509Store(name, storeType == 1 ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
			platform.Open(OpenFlags.ReadOnly);
			try
			{
				foreach (X509Certificate2 item in platform.Certificates)
				{
					BcCertificate parsed = DotNetUtilities.FromX509Certificate(item);
					found.Add(parsed);
					if (item.HasPrivateKey)
					{
						try
						{
							keys[parsed] = DotNetUtilities.GetKeyPair(item.PrivateKey).Private;
						}
						catch (Exception)
						{
							// a key the platform keeps to itself
						}
					}
				}
			}
			finally
			{
				platform.Close();
			}
		}

		private void ReadPkcs12(byte[] data, List<BcCertificate> found, Dictionary<BcCertificate, AsymmetricKeyParameter> keys)
		{
			Pkcs12Store pfx = new Pkcs12StoreBuilder().Build();
			try
			{
				pfx.Load(new MemoryStream(data), storePassword.ToCharArray());
			}
			catch (Exception ex)
			{
				throw new OpmlException(270, "Unable to read the PFX store: " + FirstLine(ex.Message));
			}
			foreach (string alias in pfx.Aliases)
			{
				X509CertificateEntry entry = pfx.GetCertificate(alias);
				if (entry == null) continue;
				found.Add(entry.Certificate);
				if (pfx.IsKeyEntry(alias))
				{
					keys[entry.Certificate] = pfx.GetKey(alias).Key;
					if (keyContainer.Length == 0) keyContainer = alias;
					// The issuers stored with the key's certificate.
					X509CertificateEntry[] issuers = pfx.GetCertificateChain(alias);
					if (issuers != null)
					{
						foreach (X509CertificateEntry issuer in issuers)
						{
							if (!found.Contains(issuer.Certificate)) found.Add(issuer.Certificate);
						}
					}
				}
			}
		}

		private AsymmetricKeyParameter ReadPem(byte[] data, List<BcCertificate> found)
		{
			string text = Encoding.ASCII.GetString(data);
			if (text.IndexOf("-----BEGIN", StringComparison.Ordinal) < 0)
			{
				// DER: a certificate, or else a public key.
				BcCertificate parsed = null;
				try
				{
					parsed = new BcCertificateParser().ReadCertificate(data);
				}
				catch (Exception)
				{
				}
				if (parsed != null)
				{
					found.Add(parsed);
					return null;
				}
				try
				{
					return PublicKeyFactory.CreateKey(data);
				}
				catch (Exception ex)
				{
					throw new OpmlException(270, "Unable to read the certificate: " + FirstLine(ex.Message));
				}
			}
			AsymmetricKeyParameter key = null;
			PemReader reader = new PemReader(new StringReader(text), new PasswordSource(storePassword));
			object item;
			while ((item = ReadPemObject(reader)) != null)
			{
				if (item is BcCertificate)
				{
					found.Add((BcCertificate)item);
				}
				else if (item is AsymmetricCipherKeyPair)
				{
					key = ((AsymmetricCipherKeyPair)item).Private;
				}
				else if (item is AsymmetricKeyParameter && (key == null || !key.IsPrivate))
				{
					key = (AsymmetricKeyParameter)item;
				}
			}
			return key;
		}

		private static object ReadPemObject(PemReader reader)
		{
			try
			{
				return reader.ReadObject();
			}
			catch (Exception ex)
			{
				throw new OpmlException(270, "Unable to read the PEM data: " + FirstLine(ex.Message));
			}
		}

		/// <summary>An SSH public key blob (RFC 4253 6.6, RFC 5656), or its "ssh-rsa AAAA... comment" line.</summary>
		private static AsymmetricKeyParameter ReadSshKey(byte[] data)
		{
			string[] fields = Encoding.ASCII.GetString(data).Trim().Split(' ');
			try
			{
				return OpenSshPublicKeyUtilities.ParsePublicKey(data[0] != 0 && fields.Length > 1 ? Convert.FromBase64String(fields[1]) : data);
			}
			catch (Exception ex)
			{
				throw new OpmlException(271, "Cannot open certificate store: unrecognized SSH public key: " + FirstLine(ex.Message));
			}
		}

		private void ReadPkcs7(byte[] data, List<BcCertificate> found)
		{
			foreach (BcCertificate item in new BcCertificateParser().ReadCertificates(data))
			{
				found.Add(item);
			}
		}

		private AsymmetricKeyParameter ReadXmlKey(byte[] data)
		{
			RSA rsa = RSA.Create();
			rsa.FromXmlString(Encoding.UTF8.GetString(data));
			bool hasPrivate = Encoding.UTF8.GetString(data).IndexOf("<D>", StringComparison.Ordinal) >= 0;
			return hasPrivate ? DotNetUtilities.GetRsaKeyPair(rsa).Private : DotNetUtilities.GetRsaPublicKey(rsa);
		}

		private static AsymmetricKeyParameter PublicOf(AsymmetricKeyParameter key)
		{
			if (!key.IsPrivate) return key;
			RsaPrivateCrtKeyParameters rsa = key as RsaPrivateCrtKeyParameters;
			if (rsa != null) return new RsaKeyParameters(false, rsa.Modulus, rsa.PublicExponent);
			DsaPrivateKeyParameters dsa = key as DsaPrivateKeyParameters;
			if (dsa != null) return new DsaPublicKeyParameters(dsa.Parameters.G.ModPow(dsa.X, dsa.Parameters.P), dsa.Parameters);
			ECPrivateKeyParameters ec = key as ECPrivateKeyParameters;
			if (ec != null) return new ECPublicKeyParameters(ec.AlgorithmName, ec.Parameters.G.Multiply(ec.D).Normalize(), ec.Parameters);
			return null;
		}

		private static bool KeyMatches(AsymmetricKeyParameter key, AsymmetricKeyParameter certificateKey)
		{
			AsymmetricKeyParameter derived = PublicOf(key);
			return derived != null && derived.Equals(certificateKey);
		}

		private sealed class PasswordSource : IPasswordFinder
		{
			private readonly string password;

			public PasswordSource(string password)
			{
				this.password = password;
			}

			public char[] GetPassword()
			{
				return password.ToCharArray();
			}
		}

		#endregion

		#region The certificate's values

		private string DateText(DateTime value)
		{
			return value.ToLocalTime().ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>Whether the holder has a certificate.</summary>
		private bool HasCertificate
		{
			get { return certificate != null; }
		}

		/// <summary>The date the certificate is valid from.</summary>
		public string Wc()
		{
			return HasCertificate ? DateText(certificate.NotBefore) : "";
		}

		/// <summary>The certificate's DER encoding; null when there is none.</summary>
		public byte[] P()
		{
			return HasCertificate ? certificate.GetEncoded() : null;
		}

		/// <summary>Replaces the certificate with the one of this encoding (DER or PEM).</summary>
		public void K(byte[] encoded)
		{
			SetEncoded(encoded);
		}

		/// <summary>
		/// Holds the encoding as given; it is read as a certificate unless it is empty or the pin "*"
		/// (which matches any certificate).
		/// </summary>
		public void SetEncoded(byte[] encoded)
		{
			storeType = 9;
			store = encoded ?? new byte[0];
			storePassword = "";
			subject = "*";
			if (store.Length == 1 && store[0] == (byte)'*')
			{
				Load(null, true);
				return;
			}
			Load();
		}

		/// <summary>The date the certificate expires.</summary>
		public string Wo()
		{
			return HasCertificate ? DateText(certificate.NotAfter) : "";
		}

		/// <summary>The extended key usages (OIDs, comma separated): the ones set, else the certificate's.</summary>
		public string WB()
		{
			if (extendedKeyUsage != null || !HasCertificate) return extendedKeyUsage ?? "";
			IList<DerObjectIdentifier> oids = certificate.GetExtendedKeyUsage();
			List<string> list = new List<string>();
			if (oids != null)
			{
				foreach (DerObjectIdentifier oid in oids) list.Add(oid.Id);
			}
			return string.Join(",", list.ToArray());
		}

		public void l(string value)
		{
			extendedKeyUsage = value;
		}

		/// <summary>The MD5 fingerprint, as colon separated hex.</summary>
		public string Tg()
		{
			return HasCertificate ? Hex(MD5.Create().ComputeHash(certificate.GetEncoded()), ":") : "";
		}

		/// <summary>The issuer's distinguished name.</summary>
		public string WP()
		{
			return HasCertificate ? certificate.IssuerDN.ToString() : "";
		}

		/// <summary>The private key, base64 of its PKCS#8 encoding; empty when it is absent.</summary>
		public string TQ()
		{
			return privateKey == null ? "" : Convert.ToBase64String(PrivateKeyInfoFactory.CreatePrivateKeyInfo(privateKey).GetDerEncoded());
		}

		/// <summary>Whether the private key comes with the certificate.</summary>
		public bool Wz()
		{
			return privateKey != null;
		}

		/// <summary>The name the store keeps the private key under.</summary>
		public string WF()
		{
			return keyContainer;
		}

		/// <summary>The public key, base64 of its SubjectPublicKeyInfo.</summary>
		public string TW()
		{
			return publicKey == null ? "" : Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publicKey).GetDerEncoded());
		}

		/// <summary>The public key algorithm's OID: the one set, else the certificate's.</summary>
		public string TB()
		{
			if (publicKeyAlgorithm != null) return publicKeyAlgorithm;
			return publicKey == null ? "" : SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publicKey).Algorithm.Algorithm.Id;
		}

		public void J(string value)
		{
			publicKeyAlgorithm = value;
		}

		/// <summary>The public key's length in bits.</summary>
		public int Tm()
		{
			RsaKeyParameters rsa = publicKey as RsaKeyParameters;
			if (rsa != null) return rsa.Modulus.BitLength;
			DsaPublicKeyParameters dsa = publicKey as DsaPublicKeyParameters;
			if (dsa != null) return dsa.Parameters.P.BitLength;
			ECPublicKeyParameters ec = publicKey as ECPublicKeyParameters;
			if (ec != null) return ec.Parameters.Curve.FieldSize;
			return 0;
		}

		/// <summary>The serial number, in hex.</summary>
		public string Ta()
		{
			return HasCertificate ? certificate.SerialNumber.ToString(16) : "";
		}

		/// <summary>The signature algorithm's OID.</summary>
		public string Tc()
		{
			return HasCertificate ? certificate.SigAlgOid : "";
		}

		/// <summary>The store: its name, file name or bytes.</summary>
		public byte[] c()
		{
			return store;
		}

		public void c(byte[] value)
		{
			store = value ?? new byte[0];
			Reload();
		}

		/// <summary>The store's content, as HasContent reads it.</summary>
		public byte[] TK()
		{
			return store;
		}

		public string o()
		{
			return storePassword;
		}

		public void F(string value)
		{
			storePassword = value ?? "";
			Reload();
		}

		public int r()
		{
			return storeType;
		}

		public void a(int value)
		{
			storeType = value;
			Reload();
		}

		/// <summary>The subject's distinguished name (the subject asked for while there is no certificate).</summary>
		public string Wx()
		{
			return HasCertificate ? certificate.SubjectDN.ToString() : subject;
		}

		/// <summary>Picks the certificate of this subject from the store.</summary>
		public void Y(string value)
		{
			subject = value ?? "";
			Reload();
		}

		/// <summary>The subject given when the holder was made ("*" = the first of the store).</summary>
		public string Wl()
		{
			return subject;
		}

		/// <summary>Picks the store's certificate of this issuer and serial number (hex).</summary>
		public void a(string issuer, string serialNumber)
		{
			Load(null);
			List<BcCertificate> all = new List<BcCertificate>(chain);
			if (certificate != null) all.Insert(0, certificate);
			foreach (BcCertificate candidate in all)
			{
				if (string.Equals(candidate.IssuerDN.ToString(), issuer, StringComparison.OrdinalIgnoreCase)
					&& candidate.SerialNumber.Equals(new Org.BouncyCastle.Math.BigInteger(serialNumber, 16)))
				{
					subject = candidate.SubjectDN.ToString();
					Load(candidate);
					return;
				}
			}
			throw new OpmlException(271, "The certificate was not found in the specified store.");
		}

		private void Reload()
		{
			if (store.Length > 0 || storeType == 0 || storeType == 1)
			{
				if (subject.Length == 0) subject = "*";
				Load();
			}
		}

		/// <summary>The subject alternative names, comma separated.</summary>
		public string WT()
		{
			if (!HasCertificate) return "";
			List<string> names = new List<string>();
			var alternatives = certificate.GetSubjectAlternativeNames();
			if (alternatives != null)
			{
				foreach (var name in alternatives)
				{
					names.Add(name[1].ToString());
				}
			}
			return string.Join(",", names.ToArray());
		}

		/// <summary>The subject alternative names for a certificate to be made: the ones set, else the certificate's.</summary>
		public string WJ()
		{
			return subjectAltNames ?? WT();
		}

		public void e(string value)
		{
			subjectAltNames = value;
		}

		public string TE()
		{
			return HasCertificate ? Hex(MD5.Create().ComputeHash(certificate.GetEncoded()), "") : "";
		}

		public string TD()
		{
			return HasCertificate ? Hex(SHA1.Create().ComputeHash(certificate.GetEncoded()), "") : "";
		}

		public string To()
		{
			return HasCertificate ? Hex(SHA256.Create().ComputeHash(certificate.GetEncoded()), "") : "";
		}

		private static readonly string[] UsageNames = { "digitalSignature", "nonRepudiation", "keyEncipherment", "dataEncipherment", "keyAgreement", "keyCertSign", "cRLSign", "encipherOnly", "decipherOnly" };

		/// <summary>The key usages by name, comma separated: the ones set, else the certificate's.</summary>
		public string Tr()
		{
			if (usage != null) return usage;
			int flags = TH();
			List<string> names = new List<string>();
			for (int i = 0; i < UsageNames.Length; i++)
			{
				if ((flags & UsageBit(i)) != 0) names.Add(UsageNames[i]);
			}
			return string.Join(", ", names.ToArray());
		}

		public void o(string value)
		{
			usage = value;
		}

		/// <summary>The key usage bits as X.509 numbers them (digitalSignature = 0x80 ... decipherOnly = 0x8000).</summary>
		public int TH()
		{
			if (usageFlags >= 0 || !HasCertificate) return Math.Max(usageFlags, 0);
			bool[] bits = certificate.GetKeyUsage();
			int flags = 0;
			if (bits != null)
			{
				for (int i = 0; i < bits.Length && i < UsageNames.Length; i++)
				{
					if (bits[i]) flags |= UsageBit(i);
				}
			}
			return flags;
		}

		private static int UsageBit(int index)
		{
			return index < 8 ? 0x80 >> index : 0x8000;
		}

		public void P(int value)
		{
			usageFlags = value;
		}

		/// <summary>The certificate's version, e.g. "3".</summary>
		public string Tu()
		{
			return HasCertificate ? certificate.Version.ToString() : "";
		}

		/// <summary>Marks the holder writable, while its usage values are changed (a() reads the mark back).</summary>
		public void S(bool value)
		{
			editing = value;
		}

		public bool a()
		{
			return editing;
		}

		#endregion

		#region The same values under the names the mail, LDAP, proxy and signing wrappers call

		public string GetEffectiveDate() { return Wc(); }
		public byte[] GetEncoded() { return P(); }
		public string GetExpirationDate() { return Wo(); }
		public string GetExtendedKeyUsage() { return WB(); }
		public void SetExtendedKeyUsage(string value) { l(value); }
		public string GetFingerprint() { return Tg(); }

		/// <summary>The SHA-1 fingerprint, as colon separated hex.</summary>
		public string GetFingerprintSha1()
		{
			return HasCertificate ? Hex(SHA1.Create().ComputeHash(certificate.GetEncoded()), ":") : "";
		}

		/// <summary>The SHA-256 fingerprint, as colon separated hex.</summary>
		public string GetFingerprintSha256()
		{
			return HasCertificate ? Hex(SHA256.Create().ComputeHash(certificate.GetEncoded()), ":") : "";
		}

		public string GetIssuer() { return WP(); }
		public string GetPrivateKey() { return TQ(); }
		public bool HasPrivateKey() { return Wz(); }
		public bool GetPrivateKeyAvailable() { return HasPrivateKey(); }
		public string GetPrivateKeyContainer() { return WF(); }
		public string GetPublicKey() { return TW(); }
		public string GetPublicKeyAlgorithm() { return TB(); }
		public void SetPublicKeyAlgorithm(string value) { J(value); }
		public int GetPublicKeyLength() { return Tm(); }
		public string GetSerialNumber() { return Ta(); }
		public string GetSignatureAlgorithm() { return Tc(); }
		public byte[] GetStore() { return c(); }
		public void SetStore(byte[] value) { c(value); }

		/// <summary>The store as text: its name or file name.</summary>
		public string GetStoreName() { return Encoding.UTF8.GetString(c()); }
		public void SetStoreName(string value) { c(ToBytes(value)); }
		public string GetStorePassword() { return o(); }
		public void SetStorePassword(string value) { F(value); }
		public int GetStoreType() { return r(); }
		public void SetStoreType(int value) { a(value); }
		public string GetSubject() { return Wx(); }
		public void SetSubject(string value) { Y(value); }
		public string GetSubjectAltNames() { return WJ(); }
		public void SetSubjectAltNames(string value) { e(value); }
		public string GetThumbprintMd5() { return TE(); }
		public string GetThumbprintSha1() { return TD(); }
		public string GetThumbprintSha256() { return To(); }
		public string GetUsage() { return Tr(); }
		public void SetUsage(string value) { o(value); }
		public int GetUsageFlags() { return TH(); }
		public void SetUsageFlags(int value) { P(value); }
		public string GetVersion() { return Tu(); }
		public int GetKeyType() { return Ty(); }

		#endregion

		#region Encodings and keys

		/// <summary>The certificate's DER encoding (empty when there is none).</summary>
		public byte[] WQ()
		{
			return HasCertificate ? certificate.GetEncoded() : new byte[0];
		}

		/// <summary>The certificate as PEM text (a pin such as "*" as it was given).</summary>
		public byte[] g()
		{
			if (!HasCertificate) return storeType == 9 ? store : new byte[0];
			StringWriter text = new StringWriter();
			PemWriter writer = new PemWriter(text);
			writer.WriteObject(certificate);
			writer.Writer.Flush();
			return Encoding.ASCII.GetBytes(text.ToString());
		}

		/// <summary>The certificate and its chain as a PKCS#7 (certificates only) DER encoding.</summary>
		public byte[] F()
		{
			Asn1EncodableVector certificates = new Asn1EncodableVector();
			if (HasCertificate) certificates.Add(X509CertificateStructure.GetInstance(certificate.GetEncoded()));
			foreach (BcCertificate item in chain) certificates.Add(X509CertificateStructure.GetInstance(item.GetEncoded()));
			Org.BouncyCastle.Asn1.Cms.SignedData signed = new Org.BouncyCastle.Asn1.Cms.SignedData(new DerSet(), new Org.BouncyCastle.Asn1.Cms.ContentInfo(Org.BouncyCastle.Asn1.Cms.CmsObjectIdentifiers.Data, null), new DerSet(certificates), null, new DerSet());
			return new Org.BouncyCastle.Asn1.Cms.ContentInfo(Org.BouncyCastle.Asn1.Cms.CmsObjectIdentifiers.SignedData, signed).GetDerEncoded();
		}

		/// <summary>The RSA key as XML (with the private part when there is one).</summary>
		public string ToXml(bool includePrivate)
		{
			RSAParameters parameters = includePrivate && privateKey is RsaPrivateCrtKeyParameters
				? DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)privateKey)
				: (publicKey is RsaKeyParameters ? DotNetUtilities.ToRSAParameters((RsaKeyParameters)publicKey) : default(RSAParameters));
			if (parameters.Modulus == null) throw new OpmlException(278, "No RSA key available.");
			RSA rsa = RSA.Create();
			rsa.ImportParameters(parameters);
			return rsa.ToXmlString(includePrivate && parameters.D != null);
		}

		public byte[] z()
		{
			return Encoding.UTF8.GetBytes(ToXml(Wz()));
		}

		/// <summary>The public key's algorithm: 1 RSA, 2 DSA, 3 EC, 0 none.</summary>
		public int Ty()
		{
			if (publicKey is RsaKeyParameters) return 1;
			if (publicKey is DsaPublicKeyParameters) return 2;
			if (publicKey is ECPublicKeyParameters) return 3;
			return 0;
		}

		/// <summary>The RSA modulus.</summary>
		public byte[] TP()
		{
			RsaKeyParameters rsa = (privateKey as RsaKeyParameters) ?? (publicKey as RsaKeyParameters);
			return rsa == null ? null : rsa.Modulus.ToByteArrayUnsigned();
		}

		/// <summary>The RSA private exponent.</summary>
		public byte[] TV()
		{
			RsaKeyParameters rsa = privateKey as RsaKeyParameters;
			if (rsa == null) throw new OpmlException(278, "Have no Certificate to get private keys from");
			return rsa.Exponent.ToByteArrayUnsigned();
		}

		/// <summary>The subject key identifier; null when the certificate has none.</summary>
		public byte[] Wi()
		{
			if (!HasCertificate) return null;
			Asn1OctetString value = certificate.GetExtensionValue(X509Extensions.SubjectKeyIdentifier);
			return value == null ? null : Asn1OctetString.GetInstance(value.GetOctets()).GetOctets();
		}

		/// <summary>
		/// The certificate's chain: the certificate first, then each issuer the store holds, in order;
		/// null when there is no certificate.
		/// </summary>
		public CertificateHolder[] x()
		{
			if (!HasCertificate) return null;
			List<CertificateHolder> result = new List<CertificateHolder>();
			result.Add(new CertificateHolder(certificate.GetEncoded()));
			BcCertificate current = certificate;
			List<BcCertificate> rest = new List<BcCertificate>(chain);
			while (!current.IssuerDN.Equivalent(current.SubjectDN))
			{
				BcCertificate issuer = rest.Find(candidate => candidate.SubjectDN.Equivalent(current.IssuerDN));
				if (issuer == null) break;
				rest.Remove(issuer);
				result.Add(new CertificateHolder(issuer.GetEncoded()));
				current = issuer;
			}
			return result.ToArray();
		}

		/// <summary>The name the store gives the certificate (its friendly name, or the PFX entry's alias).</summary>
		public string Wa()
		{
			X509Certificate2 platform = storeType == 0 || storeType == 1 ? ToPlatform() : null;
			return platform != null && platform.FriendlyName.Length > 0 ? platform.FriendlyName : keyContainer;
		}

		/// <summary>Deletes the certificate from its store (the user's or the machine's).</summary>
		public void K()
		{
			if (!HasCertificate) throw new OpmlException(272, "A certificate must be specified prior to this operation.");
			if (storeType != 0 && storeType != 1) throw new OpmlException(271, "Only a certificate of the user's or the machine's store can be deleted.");
			X509Store platform = new X509Store(store.Length == 0 ? "MY" : Encoding.UTF8.GetString(store), storeType == 1 ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
			platform.Open(OpenFlags.ReadWrite);
			try
			{
				platform.Remove(new X509Certificate2(certificate.GetEncoded()));
			}
			finally
			{
				platform.Close();
			}
		}

		/// <summary>The platform's certificate (with its private key when there is one).</summary>
		public X509Certificate2 ToPlatform()
		{
			if (platformCertificate == null && HasCertificate)
			{
				if (privateKey == null)
				{
					platformCertificate = new X509Certificate2(certificate.GetEncoded());
				}
				else
				{
					Pkcs12Store pfx = new Pkcs12StoreBuilder().Build();
					pfx.SetKeyEntry("key", new AsymmetricKeyEntry(privateKey), new X509CertificateEntry[] { new X509CertificateEntry(certificate) });
					MemoryStream output = new MemoryStream();
					char[] password = "pfx".ToCharArray();
					pfx.Save(output, password, new SecureRandom());
					platformCertificate = new X509Certificate2(output.ToArray(), "pfx", X509KeyStorageFlags.Exportable);
				}
			}
			return platformCertificate;
		}

		/// <summary>The platform's handle of the certificate; zero when there is none.</summary>
		public IntPtr Ts()
		{
			X509Certificate2 platform = ToPlatform();
			return platform == null ? IntPtr.Zero : platform.Handle;
		}

		/// <summary>The private key; null when there is none.</summary>
		public AsymmetricKeyParameter PrivateKey
		{
			get { return privateKey; }
		}

		/// <summary>The public key; null when there is none.</summary>
		public AsymmetricKeyParameter PublicKey
		{
			get { return publicKey; }
		}

		#endregion
	}
}

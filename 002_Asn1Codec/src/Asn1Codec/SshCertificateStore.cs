/*
 * Loads keys and certificates from PEM, DER, SSH public-key, OpenSSH private-key, PuTTY and XML
 * data, then answers certificate and key queries against what was loaded. Load records the
 * password and format and hands off to ParseStoreData, which picks a decoder from the format code
 * and the PEM labels. Decoded certificates build up in Entries, and the last decoded key lands in
 * CurrentKey. The lookup and export methods read those two fields, plus PublicBlob when public key
 * text was seen. Load must run before any query, because nothing else fills this state, and
 * Entries is never cleared between loads.
 */
using System;
using System.Data;
using System.Collections;
using System.Security.Cryptography;
using MelmeTro;

namespace Asn1Codec
{
	internal partial class SshCertificateStore : EmptyByteArrays, ICertificateStore
	{
		/// <summary>
		/// Expected leading C string of an OpenSSH private key; DecodeOpenSshKey compares it
		/// case-insensitively and fails with "Error decoding MAGIC." on a mismatch.
		/// </summary>
		public const String OpenSshMagic = "openssh-key-v1";

		/// <summary>
		/// Format codes passed to Load. The *File codes make ParseStoreData decode the input to
		/// text and load bytes from it through ReadFileBytes; the *Blob codes parse the input bytes
		/// directly.
		/// </summary>
		private const int PemKeyFile = 6;
		private const int PemKeyBlob = 7;
		private const int PublicKeyFile = 8;
		private const int PublicKeyBlob = 9;
		private const int SshPublicKeyBlob = 10;
		private const int SshPublicKeyFile = 13;
		private const int PpkFile = 14;
		private const int PpkBlob = 15;
		private const int XmlFile = 16;
		private const int XmlBlob = 17;

		/// <summary>
		/// Key type codes, compared with AsymmetricKeyBase3.GetKeyType() to choose certificate
		/// parameters, fingerprint source names and PEM labels. GetKeyType on the store also
		/// returns 0 and -1 for the no-key cases.
		/// </summary>
		private const int KeyTypeRsa = 1;
		private const int KeyTypeDsa = 2;
		private const int KeyTypeEc = 3;

		/// <summary>
		/// Key from the most recent decode. Each PEM key block overwrites it, so after a
		/// multi-block load only the last key remains. Its handle is what GetPrivateKey,
		/// HasPrivateKey and ExportPrivateKey read.
		/// </summary>
		protected internal AsymmetricKeyBase3 CurrentKey = null;

		/// <summary>
		/// Passed to every key constructor; it is separate from Label, which is the value actually
		/// used to decrypt key material.
		/// </summary>
		protected internal String Passphrase = "";

		/// <summary>
		/// Holds the password given to Load. ParseStoreData also checks whether it is empty to
		/// decide PRIVATE or PUBLIC for unlabeled PEM blocks.
		/// </summary>
		protected internal String Label = "";

		/// <summary>
		/// Holds SignerInfo entries, one per decoded certificate or temporary certificate. Loads
		/// append to it and nothing here removes items.
		/// </summary>
		protected internal ObjectStack2 Entries = new ObjectStack2();

		/// <summary>
		/// Set by SearchCertificate to the friendly name of the certificate it returns.
		/// </summary>
		protected internal String Alias = "";

		protected internal int Format = 0;

		/// <summary>
		/// Bytes of the last ArchiveEntry built by SearchCertificate.
		/// </summary>
		protected internal byte[] OutputBlob = EmptyByteArrays.Empty;

		protected internal byte[] EmptyBuffer = EmptyByteArrays.Empty;

		/// <summary>
		/// Raw bytes of the public key text seen during parsing: the whole PEM block for PUBLIC
		/// blocks, or the SSH key bytes. When it is non-empty, SearchCertificate describes this key
		/// rather than any matched certificate.
		/// </summary>
		protected internal byte[] PublicBlob = EmptyByteArrays.Empty;

		/// <summary>
		/// Decoded input text for the *File formats; Reset clears it back to null.
		/// </summary>
		protected internal String RawText = null;

		/// <summary>
		/// Only callable from derived or internal code; the store is empty until Load is called.
		/// </summary>
		protected internal SshCertificateStore() : base(new Object())
		{
		}

		/// <summary>
		/// Normalizes the passphrase given to key constructors. A null value becomes empty through
		/// the helper, and the literal "*" is also turned into an empty string.
		/// </summary>
		public void SetPassphrase(String passphrase)
		{
			Passphrase = PemEncodingHelper.NullToEmptyString(passphrase);
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(Passphrase, "*", 225, 156))
			{
				Passphrase = "";
			}
		}

		/// <summary>
		/// The password parameter is kept in Label rather than Passphrase. It is used to decrypt
		/// PEM, PKCS#8, OpenSSH and PPK private keys while parsing.
		/// </summary>
		public virtual void Load(int format, byte[] data, String password)
		{
			Label = password;
			Format = format;
			ParseStoreData(format, data);
		}

		/// <summary>
		/// Clears only RawText; Entries, CurrentKey and PublicBlob keep what earlier loads put
		/// there.
		/// </summary>
		public virtual void Reset()
		{
			RawText = null;
		}

		/// <summary>
		/// Drives every load. It normalizes the input to text, tries PEM blocks first, and if none
		/// match falls back to a decoder chosen by format code. At the end it guarantees a
		/// certificate entry exists for a lone private key.
		/// </summary>
		private void ParseStoreData(int format, byte[] data)
		{
			string text = PemEncodingHelper.DecodeTrimmedNull(data);
			bool isBlob;
			// Every code not listed as a file format, including unknown codes, is treated as an
			// in-memory blob.
			switch (format)
			{
				case PemKeyFile:
				case PublicKeyFile:
				case SshPublicKeyFile:
				case PpkFile:
				case XmlFile:
					isBlob = false;
					break;
				default:
					isBlob = true;
					break;
			}

			// For file formats the decoded text replaces data with the bytes ReadFileBytes
			// returns, and text is then decoded again from those bytes. Later steps therefore
			// always work on the bytes that were read.
			if (!isBlob)
			{
				RawText = text;
				data = KeyFormatUtil.ReadFileBytes(text);
				text = PemEncodingHelper.DecodeDefault(data);
			}

			// Empty or null text makes the load a silent no-op, leaving state unchanged.
			if (PemEncodingHelper.IsNullOrZeroLength(text))
			{
				return;
			}

			// Recorded before parsing so that the final check counts only the entries added by
			// this call, not ones kept from earlier loads.
			int initialCount = Entries.GetCount();
			AsnNode match = KeyFormatUtil.PemBlockRegex.Match(text);
			if (match.IsMatch())
			{
				// Walks every PEM block in order. Certificate blocks add entries, and each key
				// block replaces CurrentKey, so the last key wins.
				do
				{
					// Group 0 is the whole block. The other groups hold the label, key kind,
					// access word, optional header lines and the base64 body used below.
					string body = match.Group(0);
					string label = match.Group(3);
					string keyKind = match.Group(5);
					string access = match.Group(7);
					string headers = match.Group(8);
					string content = match.Group(9);
					// An empty label group means the block was not a standard labeled PEM block.
					// X.509/PEM formats reject it, while SSH formats build a kind from the access
					// group; for example an access of "ENCRYPTED PRIVATE" gives "SSH2 ENCRYPTED
					// PRIVATE", which DecodeKey parses as an SSH2 container.
					if (label == null || ValueHelper.MeasureStringLength<string>(label, 319, 298) == 0)
					{
						switch (format)
						{
							case PemKeyFile:
							case PemKeyBlob:
							case PublicKeyFile:
							case PublicKeyBlob:
								throw new MimeCodecException(271, "Cannot open certificate store: public key encoding method is unknown.");
							case SshPublicKeyBlob:
							case SshPublicKeyFile:
								keyKind = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("SSH2 ", access, 809, '̐');
								break;
						}

						// For unlabeled blocks the presence of a password alone decides the
						// access: a non-empty Label forces PRIVATE decoding and an empty one
						// forces PUBLIC.
						if (Label != null && ValueHelper.MeasureStringLength<string>(Label, 262, 275) > 0)
						{
							access = "PRIVATE";
						}
						else
						{
							access = "PUBLIC";
						}
					}

					// Certificate blocks are decoded from the base64 body as DER. The subject name
					// becomes the entry's Name, which GetCertificateChain later compares against.
					if (label != null && ByteConverter.EqualsOrdinalIgnoreCase(label, "CERTIFICATE"))
					{
						SignerInfo entry = new SignerInfo();
						entry.Certificate = DecodeCertificate(KeyFormatUtil.EnsurePositiveInteger(PemEncodingHelper.EncodeDefault(content)));
						entry.Name = GetFriendlyName(entry.Certificate);
						EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(Entries, entry, 707, '˕');
					}
					else
					{
						// Public blocks keep their full PEM text in PublicBlob so
						// SearchCertificate can fingerprint it; that path uses NormalizeDerBytes
						// because the bytes still match the PEM regex.
						if (PemEncodingHelper.EqualsIgnoreCase(access, "PUBLIC"))
						{
							PublicBlob = PemEncodingHelper.EncodeDefault(body);
						}

						// Label serves as the decryption password and Passphrase is passed on to
						// the key object.
						CurrentKey = DecodeBase64Key(content, Label, headers, access, keyKind, Passphrase);
					}
				}
				while (match.NextMatch());
			}
			else if (format == PublicKeyFile || format == PublicKeyBlob)
			{
				// Public-key formats without PEM armour are read as a DER certificate. A
				// MimeCodecException from decoding is wrapped with an "Invalid certificate."
				// message.
				try
				{
					SignerInfo entry = new SignerInfo();
					entry.Certificate = DecodeCertificate(KeyFormatUtil.EnsurePositiveInteger(data));
					entry.Name = GetFriendlyName(entry.Certificate);
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(Entries, entry, 1019, 'ϭ');
				}
				catch (MimeCodecException ex)
				{
					throw new MimeCodecException(ex, 271, "Invalid certificate.");
				}
			}
			else if (format == SshPublicKeyFile || format == SshPublicKeyBlob)
			{
				// If the text looks like an SSH public key line, group 6 (the key data) replaces
				// the raw bytes. Otherwise the original input bytes go to DecodeKey unchanged.
				match = KeyFormatUtil.SshPublicKeyRegex.Match(text);
				if (match.IsMatch())
				{
					text = match.Group(6);
					data = PemEncodingHelper.EncodeWithSpecialCharset(text);
				}

				PublicBlob = data;
				// SSH public key data is always decoded with kind "SSH2 PUBLIC", whatever the
				// access word; passing an empty password and headers skips decryption.
				CurrentKey = DecodeKey(data, "", "", "PUBLIC", "SSH2 PUBLIC", Passphrase);
			}
			else if (format == PpkFile || format == PpkBlob)
			{
				// PPK text must match the PuTTY layout as a whole; anything else throws instead of
				// falling through to another decoder.
				match = KeyFormatUtil.PuttyKeyRegex.Match(text);
				if (match.IsMatch())
				{
					CurrentKey = DecodePuttyKey(match, Label, Passphrase);
				}
				else
				{
					throw new MimeCodecException(271, "Cannot open certificate store: PPK encoding method is unknown.");
				}
			}
			else if (format == XmlFile || format == XmlBlob)
			{
				// A quick check for any of the three supported element names, so unrelated XML
				// fails before a DOM is built.
				if (StringIndexer.IndexOf<string, string>(text, "DSAKeyValue", 659, 739) < 0 && StringIndexer.IndexOf<string, string>(text, "RSAKeyValue", 550, 598) < 0 && StringIndexer.IndexOf<string, string>(text, "X509Data", 311, 327) < 0)
				{
					throw new MimeCodecException(271, "Cannot open certificate store: XML encoding method is unknown.");
				}

				XmlParser parser = new XmlParser(null, new Object());
				parser.SetBuildDomFlag(true);
				parser.WriteName(text);
				ObjectStack2 keys = new ObjectStack2();
				// Certificates go straight into Entries and keys are collected separately. Only
				// the first key found in document order becomes CurrentKey.
				ParseXmlKeys(parser.rootNode, Passphrase, Entries, keys);
				// Both counts include entries kept from earlier loads, so a later XML load that
				// adds nothing does not throw when Entries already had items.
				if (Entries.GetCount() <= 0 && keys.GetCount() <= 0)
				{
					throw new MimeCodecException(271, "Cannot open certificate store: XML encoding method is unknown.");
				}

				if (keys.GetCount() > 0)
				{
					CurrentKey = (AsymmetricKeyBase3)keys.ReadAt(0);
				}
			}
			else if (format == PemKeyBlob || format == PemKeyFile)
			{
				// PEM formats whose text has no PEM block are read as a binary DER certificate.
				// Any decode failure becomes a generic "could not read store data" error,
				// discarding the inner message.
				try
				{
					SignerInfo entry = new SignerInfo();
					entry.Certificate = DecodeCertificate(KeyFormatUtil.EnsurePositiveInteger(data));
					entry.Name = GetFriendlyName(entry.Certificate);
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(Entries, entry, 805, '̳');
				}
				catch (MimeCodecException)
				{
					throw new MimeCodecException(271, "Cannot open certificate store: could not read store data.");
				}
			}
			else
			{
				throw new MimeCodecException(271, "Cannot open certificate store: could not read store data.");
			}

			// When a load produced a private key but no new certificate, a temporary self-signed
			// certificate is built from it. Lookups and chain building then have an entry to
			// return, and IsMatched marks it as generated.
			if (Entries.GetCount() == initialCount && CurrentKey != null && CurrentKey.GetKeyHandle() != null)
			{
				SignerInfo keyEntry = new SignerInfo();
				keyEntry.Certificate = CreateTemporaryCertificate(CurrentKey);
				// The result of this conversion is not kept; only the certificate and its name
				// reach the entry.
				PemEncodingHelper.ProcessToText(GetPublicBlob(keyEntry.Certificate));
				keyEntry.Name = GetFriendlyName(keyEntry.Certificate);
				keyEntry.IsMatched = true;
				Entries.Add(keyEntry);
			}
		}

		//Generates self signed temporary key certificate
		private static CertificateChoice CreateTemporaryCertificate(AsymmetricKeyBase3 key)
		{
			CertificateChoice certificate = new CertificateChoice();
			object parameters = null;
			if (key.GetKeyType() == KeyTypeDsa)
			{
				parameters = KeyFormatUtil.BuildDsaParameters((DsaPrivateKey2)(object)key.GetKeyHandle(), (DsaPublicKey)(object)key.GetKeyParameters());
			}
			else if (key.GetKeyType() == KeyTypeEc)
			{
				parameters = KeyFormatUtil.BuildEcParameters((EcPrivateKeyData)(object)key.GetKeyHandle(), (EcPublicKeyData)(object)key.GetKeyParameters());
			}
			else
			{
				parameters = KeyFormatUtil.BuildRsaParameters((RsaPrivateKey2)(object)key.GetKeyHandle(), (RsaPublicKey2)(object)key.GetKeyParameters());
			}

			// CryptographicException from certificate creation is converted into
			// MimeCodecException, the exception type the store's callers catch.
			try
			{
				certificate.GeneralChoice = KeyFormatUtil.CreateSelfSignedCertificate(parameters, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("CN=pem_key_", PemEncodingHelper.GetTaskListText(), 1009, 'ψ'), 1, 0, 365, (Certificate)null, (ObjectStack2)null, "SHA1");
			}
			catch (CryptographicException ex)
			{
				throw new MimeCodecException(ex);
			}

			return certificate;
		}

		//Decodes X509 certificate
		private static CertificateChoice DecodeCertificate(byte[] data)
		{
			// Parses the full DER encoding into a new CertificateChoice; decoding errors propagate
			// to the caller, where several call sites rewrap them.
			CertificateChoice certificate = new CertificateChoice();
			certificate.DecodeAll(data);
			return certificate;
		}

		//Populates certificate collection from XML object
		private static void ParseXmlKeys(PathNode2 node, String passphrase, ObjectStack2 certificates, ObjectStack2 keys)
		{
			// Depth-first walk of the XML DOM. An X509Data, RSAKeyValue or DSAKeyValue node is
			// consumed as a whole and its children are not searched again, while any other node
			// recurses into all its children. A null node, such as a missing root, ends the walk.
			if (node == null)
			{
				return;
			}

			if (node.MatchesName("X509Data"))
			{
				// Only the first X509Certificate child is read, so an X509Data element listing
				// several certificates contributes one entry.
				PathNode2 child = node.FindChild("X509Certificate");
				if (child != null)
				{
					SignerInfo entry = new SignerInfo();
					entry.Certificate = DecodeCertificate(PemEncodingHelper.Base64DecodeToBytes(child.GetBufferedText()));
					entry.Name = GetFriendlyName(entry.Certificate);
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(certificates, entry, 896, 'Ζ');
				}
			}
			else if (node.MatchesName("RSAKeyValue"))
			{
				// Children are matched by element name in any order. Missing elements leave their
				// RSAParameters field null, so a public-only RSAKeyValue with just Modulus and
				// Exponent still yields a key object. Unknown children such as DP or DQ are
				// ignored.
				RSAParameters parameters = new RSAParameters();
				for (int i = 0; i < node.GetChildTotal(); i++)
				{
					PathNode2 child = node.GetChildAt(i);
					if (child.MatchesName("Modulus"))
					{
						parameters.Modulus = PemEncodingHelper.Base64DecodeToBytes(child.GetBufferedText());
					}
					else if (child.MatchesName("Exponent"))
					{
						parameters.Exponent = PemEncodingHelper.Base64DecodeToBytes(child.GetBufferedText());
					}
					else if (child.MatchesName("D"))
					{
						parameters.D = PemEncodingHelper.Base64DecodeToBytes(child.GetBufferedText());
					}
					else if (child.MatchesName("P"))
					{
						parameters.P = PemEncodingHelper.Base64DecodeToBytes(child.GetBufferedText());
					}
					else if (child.MatchesName("Q"))
					{
						parameters.Q = PemEncodingHelper.Base64DecodeToBytes(child.GetBufferedText());
					}
					else if (child.MatchesName("InverseQ"))
					{
						parameters.InverseQ = PemEncodingHelper.Base64DecodeToBytes(child.GetBufferedText());
					}
				}

				EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(keys, new RsaParametersKey2(parameters, passphrase), 457, 'ǟ');
			}
			else if (node.MatchesName("DSAKeyValue"))
			{
				// Same name-matching as the RSA case. Without X the DSA key carries only public
				// parameters, and children such as J or Seed are skipped.
				DSAParameters parameters = new DSAParameters();
				for (int i = 0; i < node.GetChildTotal(); i++)
				{
					PathNode2 child = node.GetChildAt(i);
					if (child.MatchesName("P"))
					{
						parameters.P = PemEncodingHelper.Base64DecodeToBytes(child.GetBufferedText());
					}
					else if (child.MatchesName("Q"))
					{
						parameters.Q = PemEncodingHelper.Base64DecodeToBytes(child.GetBufferedText());
					}
					else if (child.MatchesName("G"))
					{
						parameters.G = PemEncodingHelper.Base64DecodeToBytes(child.GetBufferedText());
					}
					else if (child.MatchesName("Y"))
					{
						parameters.Y = PemEncodingHelper.Base64DecodeToBytes(child.GetBufferedText());
					}
					else if (child.MatchesName("X"))
					{
						parameters.X = PemEncodingHelper.Base64DecodeToBytes(child.GetBufferedText());
					}
				}

				EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(keys, new DsaParametersKey2(parameters, passphrase), 830, '̨');
			}
			else
			{
				for (int i = 0; i < node.GetChildTotal(); i++)
				{
					ParseXmlKeys(node.GetChildAt(i), passphrase, certificates, keys);
				}
			}
		}

		//Extracts private key from PPK object
		private static AsymmetricKeyBase3 DecodePuttyKey(AsnNode match, String password, String passphrase)
		{
			// Group 3 is the encryption name, and groups 6 and 8 are the base64 public and private
			// lines. The private blob is decrypted with the load password (Label) before either
			// blob is wrapped in a PacketBuffer.
			string encryption = match.Group(3);
			string publicLines = match.Group(6);
			string privateLines = match.Group(8);
			PacketBuffer privateData = new PacketBuffer(KeyFormatUtil.DecryptPuttyPrivateKey(KeyFormatUtil.EnsurePositiveInteger(PemEncodingHelper.EncodeDefault(privateLines)), password, encryption));
			PacketBuffer publicData = new PacketBuffer(KeyFormatUtil.EnsurePositiveInteger(PemEncodingHelper.EncodeDefault(publicLines)));
			string algorithm = "";
			try
			{
				// The public blob starts with the algorithm name string. A malformed blob fails
				// here and is rewrapped with a hint about the encoding.
				algorithm = publicData.ReadDefaultString();
			}
			catch (MimeCodecException ex)
			{
				throw new MimeCodecException(ex, 271, "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.");
			}

			AsymmetricKeyBase3 key;
			// Only ssh-rsa and ssh-dss PPK keys are accepted; every other algorithm name,
			// including ECDSA and ed25519, throws.
			if (ByteConverter.EqualsOrdinalIgnoreCase(algorithm, "ssh-rsa"))
			{
				key = new RsaPublicPrivateKey(publicData, privateData, passphrase);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(algorithm, "ssh-dss"))
			{
				key = new DsaComponentKeyPair(publicData, privateData, passphrase);
			}
			else
			{
				throw new MimeCodecException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
			}

			return key;
		}

		//Decodes key from base64 encoded data
		private static AsymmetricKeyBase3 DecodeBase64Key(String content, String password, String headers, String access, String kind, String passphrase)
		{
			// Decodes base64 text to bytes with the default encoding, then hands off to DecodeKey
			// with the same arguments.
			return DecodeKey(PemEncodingHelper.EncodeDefault(content), password, headers, access, kind, passphrase);
		}

		//Builds appropriate key pair from DER encoded data: decrypts, extracts raw private key binary blob
		private static AsymmetricKeyBase3 DecodeKey(byte[] data, String password, String headers, String access, String kind, String passphrase)
		{
			// Dispatches on the PEM kind string and the access word. It parses any DEK-Info header
			// into a cipher name and IV, optionally decrypts, and constructs the matching key
			// class. A key that is still null at the end always becomes a "private key format is
			// unknown" error, even on public paths.
			byte[] iv = null;
			string cipher = null;
			bool isPrivate = access != null && ByteConverter.EqualsOrdinalIgnoreCase(access, "PRIVATE");
			AsymmetricKeyBase3 key = null;
			// Header lines are scanned one match at a time. Only DEK-Info is used, and its value
			// is read as "cipher,iv": the first field names the cipher and the second is
			// transformed into IV bytes. A later DEK-Info line overwrites an earlier one.
			if (headers != null && ValueHelper.MeasureStringLength<string>(headers, 687, 698) > 0)
			{
				AsnNode header = KeyFormatUtil.PemHeaderRegex.Match(headers);
				if (header.IsMatch())
				{
					do
					{
						string name = header.Group(1);
						string value = header.Group(2);
						if (value != null && ValueHelper.MeasureStringLength<string>(value, 896, 917) > 0)
						{
							value = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(value, 158, 'ü');
							if (ByteConverter.EqualsOrdinalIgnoreCase(name, "DEK-Info"))
							{
								string[] parts = PemEncodingHelper.SplitWithOptions(value, ",", true);
								cipher = parts[0];
								iv = PemEncodingHelper.RunTransform(8, PemEncodingHelper.EncodeDefault(parts[1]));
							}
						}
					}
					while (header.NextMatch());
				}
			}

			data = KeyFormatUtil.EnsurePositiveInteger(data);
			// SSH2 encrypted keys begin with a fixed 32-bit magic value followed by an integer
			// that is skipped, the key type string, the cipher name and the length-prefixed
			// encrypted body. The cipher read here replaces any cipher from DEK-Info.
			if (ByteConverter.EqualsOrdinalIgnoreCase(kind, "SSH2 ENCRYPTED PRIVATE"))
			{
				PacketBuffer buffer = new PacketBuffer(data);
				if (buffer.ReadInt32() != 1064303083)
				{
					throw new MimeCodecException(271, MessageFormatter.Concat<string, string, string>("Cannot open certificate store: invalid header in \"", kind, "\" data.", 'ː', 764));
				}

				buffer.ReadInt32();
				string keyType = buffer.ReadDefaultString();
				cipher = buffer.ReadDefaultString();
				data = buffer.ReadLengthPrefixedBytes();
				data = KeyFormatUtil.DecryptPemData(data, password, cipher, (byte[])null, true);
				keyType = MelmeTro.includes.infoModal_rst.GetPathPart<string>(keyType, 140, 187);
				// Only the normalized key type's prefix decides the class. A type matching none of
				// the three prefixes leaves key null and leads to the unknown-format error.
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(keyType, "if-modn{sign{rsa", 598, 638))
				{
					key = new RsaRawKey(data, passphrase);
				}
				else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(keyType, "dl-modp{sign{dsa", 19, 59))
				{
					key = new DsaRawKey(data, passphrase);
				}
				else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(keyType, "ec-modp", 981, 1021))
				{
					key = new OpenSshKey(data, passphrase);
				}
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(kind, "SSH2 PUBLIC"))
			{
				// The SSH wire format puts the algorithm name first; the remaining fields are left
				// in the buffer for the key constructor to read.
				PacketBuffer buffer = new PacketBuffer(data);
				string algorithm = "";
				try
				{
					algorithm = buffer.ReadDefaultString();
				}
				catch (MimeCodecException ex)
				{
					throw new MimeCodecException(ex, 271, "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.");
				}

				if (ByteConverter.EqualsOrdinalIgnoreCase(algorithm, "ssh-rsa"))
				{
					key = new RsaPublicPair(buffer, passphrase);
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(algorithm, "ssh-dss"))
				{
					key = new DsaComponentKey(buffer, passphrase);
				}
				else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(algorithm, "ecdsa-sha2-", 531, 571))
				{
					key = new SshEcKey(buffer, passphrase);
				}
				else
				{
					throw new MimeCodecException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
				}
			}
			else if (isPrivate)
			{
				// Unencrypted PKCS#8 and PBES2-protected PKCS#8 are handled only when no DEK-Info
				// header was seen. A "PRIVATE" block with DEK-Info therefore falls to the legacy
				// decryption branch below.
				if (cipher == null && iv == null && (ByteConverter.EqualsOrdinalIgnoreCase(kind, "ENCRYPTED PRIVATE") || ByteConverter.EqualsOrdinalIgnoreCase(kind, "PRIVATE")))
				{
					key = DecodePkcs8PrivateKey(data, false, ByteConverter.EqualsOrdinalIgnoreCase(kind, "ENCRYPTED PRIVATE"), password, passphrase);
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(kind, "OPENSSH PRIVATE"))
				{
					key = DecodeOpenSshKey(data, password, passphrase);
				}
				else
				{
					// Legacy OpenSSL-style blocks are decrypted with the header's cipher and IV.
					// Both may be null when there was no DEK-Info, and the decrypted DER is then
					// passed to the class matching the kind.
					data = KeyFormatUtil.DecryptPemData(data, password, cipher, iv, false);
					if (ByteConverter.EqualsOrdinalIgnoreCase(kind, "RSA PRIVATE"))
					{
						key = new RsaEncryptedKey(data, passphrase);
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(kind, "DSA PRIVATE"))
					{
						key = new DsaEncodedKey(data, passphrase);
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(kind, "EC PRIVATE"))
					{
						key = new Pkcs8EcKey(data, passphrase);
					}
				}
			}
			else
			{
				// Public kinds need no password. "PUBLIC" alone means a SubjectPublicKeyInfo whose
				// algorithm OID picks the class.
				if (ByteConverter.EqualsOrdinalIgnoreCase(kind, "RSA PUBLIC"))
				{
					key = new RsaPkcs1Key(data, passphrase);
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(kind, "DSA PUBLIC"))
				{
					key = new DsaPkcs1Key(data, passphrase);
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(kind, "EC PUBLIC"))
				{
					key = new EcSubjectPublicKey(data, passphrase);
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(kind, "PUBLIC"))
				{
					key = DecodePublicKeyInfo(data, passphrase);
				}
			}

			if (key == null)
			{
				throw new MimeCodecException(271, "Cannot open certificate store: the private key format is unknown.");
			}

			return key;
		}

		//Derives cipher key and iv from the password with bcrypt pbkdf
		internal static void BcryptPbkdf(string password, String kdfName, byte[] salt, int rounds, byte[] key, byte[] iv)
		{
			// Any KDF name other than "bcrypt" returns immediately and leaves key and iv
			// untouched, so with "none" the caller's zero-filled buffers stay as they are. This is
			// the bcrypt_pbkdf scheme: the password and each salt-plus-counter block are hashed
			// with SHA-512, mixed through BcryptHash, and the output bytes are spread across the
			// 48-byte result.
			if (!PemEncodingHelper.EqualsIgnoreCase(kdfName, "bcrypt"))
			{
				return;
			}

			// The 48-byte output holds a 32-byte key followed by 16 IV bytes, which matches the
			// buffer sizes DecodeOpenSshKey allocates. Worked numbers: remaining 48 gives stride
			// (48+31)/32 = 2 and chunk (48+1)/2 = 24, so two passes each fill 24 bytes.
			byte[] output = new byte[48];
			byte[] result = new byte[32];
			byte[] temp = new byte[32];
			int remaining = 48;
			int stride = (remaining + 32 - 1) / 32;
			int chunk = (remaining + stride - 1) / stride;
			int total = remaining;
			HashAlgorithm sha = CryptoHelper3.CreateHashAlgorithm("sha512") as HashAlgorithm;
			HashDigestField.InitializeHash<HashAlgorithm>(sha, 264, 'ŕ');
			byte[] passwordBytes = PemEncodingHelper.EncodeDefault(password);
			MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(sha, passwordBytes, 0, passwordBytes.Length, 114, 0);
			byte[] hashedPassword = CryptoHelper3.GetHashValue(sha);
			// Salt plus four bytes for a big-endian block counter, rewritten on each pass; count 1
			// stores bytes 00 00 00 01.
			byte[] countSalt = new byte[salt.Length + 4];
			ArrayCopyHelper.Copy(salt, 0, countSalt, 0, salt.Length);
			for (int count = 1; remaining > 0; count++)
			{
				countSalt[salt.Length] = (byte)((count & 4278190080L) >> 24);
				countSalt[salt.Length + 1] = (byte)((count & 16711680) >> 16);
				countSalt[salt.Length + 2] = (byte)((count & 65280) >> 8);
				countSalt[salt.Length + 3] = (byte)(count & 255);
				HashDigestField.InitializeHash<HashAlgorithm>(sha, 978, 'Ώ');
				MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(sha, countSalt, 0, countSalt.Length, 568, 586);
				byte[] hashedSalt = CryptoHelper3.GetHashValue(sha);
				BcryptHash.Compute(hashedPassword, hashedSalt, result);
				ArrayCopier.Copy<Array, Array>(result, 0, temp, 0, temp.Length, 'ô', 248);
				// Each extra round hashes the previous round's output as the new salt and folds it
				// into result with XOR, so rounds = 1 uses only the first BcryptHash output.
				for (int round = 1; round < rounds; round++)
				{
					HashDigestField.InitializeHash<HashAlgorithm>(sha, 494, 'Ƴ');
					MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(sha, temp, 0, temp.Length, 480, 402);
					hashedSalt = CryptoHelper3.GetHashValue(sha);
					BcryptHash.Compute(hashedPassword, hashedSalt, temp);
					for (int i = 0; i < 32; i++)
					{
						result[i] ^= temp[i];
					}
				}

				int used = chunk;
				chunk = chunk > remaining ? remaining : chunk;
				for (int i = 0; i < chunk; i++)
				{
					// Bytes are interleaved rather than concatenated: byte i of pass count goes to
					// i*stride + count-1. With stride 2, pass 1 fills even offsets 0..46 and pass
					// 2 fills odd offsets 1..47.
					int destination = i * stride + (count - 1);
					// A destination past the end stops the pass early, and used records how many
					// bytes were actually placed so remaining drops by exactly that. In the
					// 48-byte case both passes place 24 bytes and the loop ends at zero.
					if (destination >= total)
					{
						used = i;
						break;
					}

					output[destination] = result[i];
				}

				remaining -= used;
			}

			// Splits the derived bytes: the first key.Length bytes become the AES key and the
			// bytes from offset 32 become the IV, so the caller's buffers fix how much is copied.
			Array.Copy(output, 0, key, 0, key.Length);
			Array.Copy(output, 32, iv, 0, iv.Length);
		}

		//OpenSSH specific structures for extracting raw key
		private static AsymmetricKeyBase3 DecodeOpenSshKey(byte[] data, String password, String passphrase)
		{
			// Parses the openssh-key-v1 container: magic, cipher and KDF names, KDF options, key
			// count and public key, then the private section. That section is decrypted with AES
			// when the KDF is bcrypt, and the key fields inside it build the RSA, DSA or EC key
			// object.
			AsymmetricKeyBase3 key = null;
			try
			{
				byte[] salt = new byte[0];
				byte[] cipherKey = new byte[32];
				byte[] iv = new byte[16];
				int rounds = 0;
				PacketBuffer buffer = new PacketBuffer(data);
				string magic = buffer.ReadCString();
				if (!ByteConverter.EqualsOrdinalIgnoreCase(magic, SshCertificateStore.OpenSshMagic))
				{
					throw new MimeCodecException("Error decoding MAGIC.");
				}

				string cipherName = buffer.ReadDefaultString();
				string kdfName = buffer.ReadDefaultString();
				// With KDF "none" the options field is an empty string. Otherwise a length word
				// precedes the salt and round count that BcryptPbkdf needs.
				if (ByteConverter.EqualsOrdinalIgnoreCase(kdfName, "none"))
				{
					buffer.ReadDefaultString();
				}
				else
				{
					buffer.ReadInt32();
					salt = buffer.ReadLengthPrefixedBytes();
					rounds = buffer.ReadInt32();
				}

				// These two integers are the key count and the length of the public key field; the
				// parser assumes a single key and skips both.
				buffer.ReadInt32();
				buffer.ReadInt32();
				BcryptPbkdf(password, kdfName, salt, rounds, cipherKey, iv);
				// The public copy of the key is read past field by field so the buffer reaches the
				// private section. Its contents are not used, because the private section repeats
				// them.
				string publicKeyType = buffer.ReadDefaultString();
				if (ByteConverter.EqualsOrdinalIgnoreCase(publicKeyType, "ssh-rsa"))
				{
					buffer.ReadLengthPrefixedBytes();
					buffer.ReadLengthPrefixedBytes();
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(publicKeyType, "ssh-dss"))
				{
					buffer.ReadLengthPrefixedBytes();
					buffer.ReadLengthPrefixedBytes();
					buffer.ReadLengthPrefixedBytes();
					buffer.ReadLengthPrefixedBytes();
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(publicKeyType, "ecdsa-sha2-nistp256"))
				{
					buffer.ReadDefaultString();
					buffer.ReadLengthPrefixedBytes();
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(publicKeyType, "ssh-ed25519"))
				{
					buffer.ReadLengthPrefixedBytes();
				}

				int privateLength = buffer.ReadInt32();
				// Encrypted sections use AES-CTR when the cipher name ends in "-ctr" and AES-CBC
				// without padding otherwise. The decrypted bytes then replace the buffer contents,
				// so the reads below see plaintext.
				if (PemEncodingHelper.EqualsIgnoreCase(kdfName, "bcrypt"))
				{
					SymmetricAlgorithm aes = null;
					try
					{
						aes = CryptoHelper3.CreateSymmetricAlgorithm("aes") as SymmetricAlgorithm;
					}
					catch (Exception ex)
					{
						throw new MimeCodecException(271, MimeCodecException.GetExceptionText(ex));
					}

					byte[] decrypted;
					if (cipherName != null && cipherName.EndsWith("-ctr", StringComparison.OrdinalIgnoreCase))
					{
						decrypted = AesCtrDecrypt(aes, cipherKey, iv, buffer.ReadBytes(privateLength), privateLength);
					}
					else
					{
						CryptoHelper3.SetCipherMode(aes, CipherMode.CBC);
						CryptoHelper3.SetPaddingMode(aes, PaddingMode.None);
						ICryptoTransform decryptor = FeedRequestHandler.DecryptWith<SymmetricAlgorithm>(aes, cipherKey, iv, 71, 56) as ICryptoTransform;
						decrypted = decryptor.TransformFinalBlock(buffer.ReadBytes(privateLength), 0, privateLength);
					}
					buffer.Reset();
					buffer.SetBufferRange(decrypted, 0, decrypted.Length);
				}

				// The two integers are the check values at the start of the private section; they
				// are read past without being compared.
				buffer.ReadInt32();
				buffer.ReadInt32();
				string keyType = buffer.ReadDefaultString();
				if (ByteConverter.EqualsOrdinalIgnoreCase(keyType, "ssh-rsa"))
				{
					// OpenSSH stores RSA private fields in the order n, e, d, iqmp, p, q, and the
					// object initializer reads them in that order. DP and DQ are not present in
					// this layout and stay null.
					key = new RsaParametersKey2(new RSAParameters()
					{
						Modulus = buffer.ReadLengthPrefixedBytes(),
						Exponent = buffer.ReadLengthPrefixedBytes(),
						D = buffer.ReadLengthPrefixedBytes(),
						InverseQ = buffer.ReadLengthPrefixedBytes(),
						P = buffer.ReadLengthPrefixedBytes(),
						Q = buffer.ReadLengthPrefixedBytes()
					}, passphrase
					);
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(keyType, "ssh-dss"))
				{
					key = new DsaParametersKey2(new DSAParameters()
					{
						P = buffer.ReadLengthPrefixedBytes(),
						Q = buffer.ReadLengthPrefixedBytes(),
						G = buffer.ReadLengthPrefixedBytes(),
						Y = buffer.ReadLengthPrefixedBytes(),
						X = buffer.ReadLengthPrefixedBytes()
					}, passphrase
					);
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(keyType, "ecdsa-sha2-nistp256"))
				{
					// An EC key is stored as the curve name, the public point and the private
					// scalar. BigNumber with sign 1 reads the scalar bytes as a positive value.
					string curveOid = EcKeyBase.CurveNameToOid(buffer.ReadDefaultString());
					AffinePoint point = (AffinePoint)EcKeyBase.DecodePoint(buffer.ReadLengthPrefixedBytes(), curveOid);
					BigNumber privateValue = new BigNumber(1, buffer.ReadLengthPrefixedBytes());
					key = new EcKeyFromParts(curveOid, point, privateValue, passphrase);
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(keyType, "ssh-ed25519"))
				{
					buffer.ReadLengthPrefixedBytes();
					buffer.ReadLengthPrefixedBytes();
					buffer.ReadLengthPrefixedBytes();
				}
			}
			catch (MimeCodecException)
			{
				throw;
			}
			catch (CryptographicException ex)
			{
				throw new MimeCodecException(271, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Failed to decode OpenSSH private key: ", MimeCodecException.GetExceptionText(ex), 808, '̑'));
			}
			catch (Exception ex)
			{
				throw new MimeCodecException(271, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Failed to decode OpenSSH private key: ", MimeCodecException.GetExceptionText(ex), 660, 'ʭ'));
			}

			return key;
		}

		//Decrypts data with AES in counter mode built on single-block ECB encryption
		private static byte[] AesCtrDecrypt(SymmetricAlgorithm aes, byte[] key, byte[] iv, byte[] input, int length)
		{
			// Builds CTR mode from ECB by encrypting successive counter blocks and XORing them
			// into the input. ECB ignores the zero IV given to CreateEncryptor. The counter starts
			// as a copy, so the caller's iv array is not changed.
			aes.Mode = CipherMode.ECB;
			aes.Padding = PaddingMode.None;
			byte[] counter = (byte[])iv.Clone();
			byte[] stream = new byte[16];
			byte[] output = new byte[length];
			using (ICryptoTransform encryptor = aes.CreateEncryptor(key, new byte[16]))
			{
				for (int offset = 0; offset < length; offset += 16)
				{
					encryptor.TransformBlock(counter, 0, 16, stream, 0);
					// The bounds check on offset + i lets a final partial block work: for length
					// 20 the second pass XORs only 4 bytes of keystream.
					for (int i = 0; i < 16 && offset + i < length; i++)
					{
						output[offset + i] = (byte)(input[offset + i] ^ stream[i]);
					}

					// Increments the counter as a 128-bit big-endian number; a last byte of 0xFF
					// wraps to 0x00 and carries into byte 14, and so on.
					for (int j = 15; j >= 0; j--)
					{
						if (++counter[j] != 0)
						{
							break;
						}
					}
				}
			}

			return output;
		}

		//PKCS8 specific structures for extracting raw key
		private static AsymmetricKeyBase3 DecodePkcs8PrivateKey(byte[] data, bool normalize, bool encrypted, String password, String passphrase)
		{
			// Reads PKCS#8 PrivateKeyInfo, first removing PBES2 encryption when encrypted is set.
			// The inner algorithm OID then picks the RSA, DSA or EC key class, and any non-codec
			// exception is wrapped with a PKCS#8 error prefix.
			AsymmetricKeyBase3 key = null;
			try
			{
				if (normalize)
				{
					data = KeyFormatUtil.EnsurePositiveInteger(data);
				}

				if (encrypted)
				{
					// Paths into EncryptedPrivateKeyInfo: 0/0 is the scheme OID, 0/0/1/0 the KDF
					// OID with salt and iteration count beneath it, and 0/0/1/1 the cipher OID
					// followed by its IV. The encrypted octets come from ReadBytesAt(1) of element
					// 0.
					BerStream encryptedInfo = new BerStream(data);
					data = encryptedInfo.ReadNestedAt(0).ReadBytesAt(1);
					string schemeOid = encryptedInfo.ReadNestedAt(0).ReadNestedAt(0).ReadObjectIdText();
					string kdfOid = encryptedInfo.ReadNestedAt(0).ReadNestedAt(0).ReadNestedAt(1).ReadNestedAt(0).ReadObjectIdText();
					BerStream kdfParameters = encryptedInfo.ReadNestedAt(0).ReadNestedAt(0).ReadNestedAt(1).ReadNestedAt(0).ReadNestedAt(1);
					byte[] salt = kdfParameters.ReadContentBytes();
					int iterations = kdfParameters.ReadInteger();
					BerStream cipherParameters = encryptedInfo.ReadNestedAt(0).ReadNestedAt(0).ReadNestedAt(1).ReadNestedAt(1);
					string cipherOid = cipherParameters.ReadObjectIdText();
					byte[] iv = cipherParameters.ReadContentBytes();
					// Only the PBES2 scheme with PBKDF2 is accepted, and the next check allows
					// only DES-EDE3-CBC. The derivation always uses HMAC-SHA1, since the PBKDF2
					// PRF parameter is not read.
					if (!(MelmeTro.unauth_rst.StringsEqual<string, string>(kdfOid, "1.2.840.113549.1.5.12", 483, 414) && MelmeTro.unauth_rst.StringsEqual<string, string>(schemeOid, "1.2.840.113549.1.5.13", 489, 404)))
					{
						throw new MimeCodecException(271, "Failed to decode PKCS8 private key: we only support pkcs5PBKDF2 & pkcs5PBES2.");
					}

					if (!MelmeTro.unauth_rst.StringsEqual<string, string>(cipherOid, "1.2.840.113549.3.7", 811, 854))
					{
						throw new MimeCodecException(271, "Failed to decode PKCS8 private key: we only support DES-EDE3-CBC encryption schema.");
					}

					data = KeyFormatUtil.DecryptKeyBlob(data, password, "DES-EDE3-CBC", salt, false, "hmacsha1", iterations, iv);
				}

				BerStream privateKeyInfo = new BerStream(data);
				// After trimming, element 1 of PrivateKeyInfo is its AlgorithmIdentifier. The OIDs
				// below are the standard rsaEncryption, DSA and id-ecPublicKey identifiers.
				privateKeyInfo.TrimToContent();
				string algorithmOid = privateKeyInfo.ReadNestedAt(1).ReadObjectIdText();
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.1.1", 940, 977))
				{
					key = new RsaEncryptedKey(data, passphrase);
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmOid, "1.2.840.10040.4.1", 507, 390))
				{
					key = new DsaEncodedKey(data, passphrase);
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmOid, "1.2.840.10045.2.1", 126, 3))
				{
					key = new LegacyEncryptedKey(data, passphrase);
				}
				else
				{
					throw new MimeCodecException(271, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot open certificate store: unknown algorithm OID: ", algorithmOid, 845, 'ʹ'));
				}
			}
			catch (MimeCodecException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new MimeCodecException(271, "Failed to decode PKCS8 private key: " + MimeCodecException.GetExceptionText(ex));
			}

			return key;
		}

		//Decodes public key from its SubjectPublicKeyInfo structure
		private static AsymmetricKeyBase3 DecodePublicKeyInfo(byte[] data, String passphrase)
		{
			AsymmetricKeyBase3 key = null;
			try
			{
				BerStream publicKeyInfo = new BerStream(data);
				publicKeyInfo.TrimToContent();
				string algorithmOid = publicKeyInfo.ReadNestedAt(0).ReadObjectIdText();
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.1.1", 440, 453))
				{
					key = new RsaPkcs1Key(data, passphrase);
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmOid, "1.2.840.10040.4.1", 433, 460))
				{
					key = new DsaPkcs1Key(data, passphrase);
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmOid, "1.2.840.10045.2.1", 12, 113))
				{
					key = new EcSubjectPublicKey(data, passphrase);
				}
				else
				{
					throw new MimeCodecException(271, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot open certificate store: unknown algorithm OID: ", algorithmOid, 606, 'ɧ'));
				}
			}
			catch (MimeCodecException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new MimeCodecException(271, "Failed to decode public key: " + MimeCodecException.GetExceptionText(ex));
			}

			return key;
		}

		/// <summary>
		/// Searches by issuer and serial only; empty name and null data turn off the name and blob
		/// checks in SearchCertificate.
		/// </summary>
		public virtual ArchiveEntry GetCertificate(String issuer, String serial)
		{
			return SearchCertificate(issuer, serial, "", (byte[])null);
		}

		/// <summary>
		/// Empty issuer and serial select SearchCertificate's name and data matching mode.
		/// </summary>
		public virtual ArchiveEntry GetCertificateByData(String name, byte[] data)
		{
			return SearchCertificate("", "", name, data);
		}

		/// <summary>
		/// Finds an entry and fills an ArchiveEntry. When both issuer and serial are non-empty it
		/// compares them against the issuer name and serial hex of every entry, and the last match
		/// wins. Otherwise it matches "*", exact or normalized names, substrings and identical
		/// encodings. A loaded PublicBlob takes precedence over any match in the result.
		/// </summary>
		protected internal virtual ArchiveEntry SearchCertificate(String issuer, String serial, String name, byte[] data)
		{
			SignerInfo found = null;
			for (int i = 0; i < Entries.GetCount(); i++)
			{
				SignerInfo entry = (SignerInfo)Entries.ReadAt(i);
				if (ValueHelper.MeasureStringLength<string>(issuer, 445, 424) > 0 && ValueHelper.MeasureStringLength<string>(serial, 856, 845) > 0)
				{
					string entryIssuer = this.GetSubjectName(entry.Certificate);
					string entrySerial = this.GetThumbprint(entry.Certificate);
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(entryIssuer, issuer, 971, 950) && MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(entrySerial, 183, 225), MelmeTro.unauth_rst.NormalizeName<string>(serial, 350, 264), 465, 428))
					{
						found = entry;
					}
				}
				else
				{
					string entryName = GetFriendlyName(entry.Certificate);
					// A "*" name returns the first entry immediately.
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "*", 917, 1000))
					{
						found = entry;
						break;
					}

					// An exact or normalized distinguished-name match stops the scan; a substring
					// match only counts when nothing has matched yet, and a later entry can still
					// replace it.
					if (PemEncodingHelper.EqualsIgnoreCase(entryName, name) || PemEncodingHelper.EqualsIgnoreCase(KeyFormatUtil.NormalizeDistinguishedName(entryName), KeyFormatUtil.NormalizeDistinguishedName(name)))
					{
						found = entry;
						break;
					}

					if (found == null && (StringIndexer.IndexOf<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(entryName, 487, 464), MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 735, 744), 573, 589) > -1 || StringIndexer.IndexOf<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(KeyFormatUtil.NormalizeDistinguishedName(entryName), 739, 724), KeyFormatUtil.NormalizeDistinguishedName(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 268, 315)), 812, 860) > -1))
					{
						found = entry;
					}

					// An identical DER encoding overrides any earlier name-based choice, including
					// a substring match.
					if (PemEncodingHelper.BytesEqual(data, this.GetPublicBlob(entry.Certificate)))
					{
						found = entry;
					}
				}
			}

			ArchiveEntry result = new ArchiveEntry();
			// When public key text was loaded, the result describes that key, with fingerprints
			// and key size, instead of any certificate. Source is set only for RSA and DSA keys.
			if (PublicBlob != null && PublicBlob.Length > 0)
			{
				result.SetBytes(PublicBlob);
				if (CurrentKey.GetKeyType() == KeyTypeRsa)
				{
					result.SetSource("RSA_RSA");
				}
				else if (CurrentKey.GetKeyType() == KeyTypeDsa)
				{
					result.SetSource("X957_DSA");
				}

				byte[] blob = EmptyByteArrays.Empty;
				// A PublicBlob that still contains PEM text is normalized from PEM to DER; raw SSH
				// or DER bytes go through EnsurePositiveInteger instead. The MD5, SHA1 and SHA256
				// fingerprints are computed over whichever bytes result.
				AsnNode pem = KeyFormatUtil.PemBlockRegex.Match(PemEncodingHelper.DecodeAsciiText(PublicBlob));
				if (!pem.IsMatch())
				{
					blob = KeyFormatUtil.EnsurePositiveInteger(PublicBlob);
				}
				else
				{
					blob = KeyFormatUtil.NormalizeDerBytes(PublicBlob);
				}

				result.SetLabel(KeyFormatUtil.ComputeFingerprint("MD5", blob));
				result.SetExtra(KeyFormatUtil.ComputeFingerprint("SHA1", blob));
				result.SetTag(KeyFormatUtil.ComputeFingerprint("SHA256", blob));
				if (CurrentKey != null)
				{
					result.SetIndex(CurrentKey.KeySize());
				}
			}
			else if (found != null)
			{
				this.Alias = GetFriendlyName(found.Certificate);
				byte[] encoded = this.GetPublicBlob(found.Certificate);
				result.SetBytes(encoded);
				result.SetFileName(GetIssuedDate(found.Certificate));
				result.SetCaption(GetExpiryDate(found.Certificate));
				result.SetItems(this.GetExtensions(found.Certificate));
				result.SetDescription(this.GetSubjectName(found.Certificate));
				result.SetOwner(found.Name);
				result.SetSource(this.GetSerialNumber(found.Certificate));
				result.SetIndex(this.GetKeySizeBits(found.Certificate));
				result.SetVersion(this.GetThumbprint(found.Certificate));
				result.SetChecksum(GetSignatureAlgorithm(found.Certificate));
				result.SetComment(this.Alias);
				result.SetLabel(KeyFormatUtil.ComputeFingerprint("MD5", encoded));
				result.SetExtra(KeyFormatUtil.ComputeFingerprint("SHA1", encoded));
				result.SetTag(KeyFormatUtil.ComputeFingerprint("SHA256", encoded));
				result.SetDetails(this.GetVersionName(found.Certificate));
				result.SetNote(found.Title);
				result.SetEncrypted(found.IsMatched);
			}
			else if (CurrentKey == null)
			{
				throw new MimeCodecException(272, "Cannot find specified certificate.");
			}

			OutputBlob = result.GetBytes();
			return result;
		}

		public virtual void RemoveCertificate(String name)
		{
			throw new MimeCodecException(ErrorUnsupported, "Not implemented.");
		}

		/// <summary>
		/// Returns a copy of the certificate's encoded bytes, so callers can change the result
		/// without affecting the stored certificate.
		/// </summary>
		protected internal byte[] GetPublicBlob(CertificateChoice certificate)
		{
			return PemEncodingHelper.CloneBytes(certificate.GetBytes());
		}

		/// <summary>
		/// Formats the validity start date; the next method does the same for the end date.
		/// </summary>
		protected internal String GetIssuedDate(CertificateChoice certificate)
		{
			DateTime issued = KeyFormatUtil.ParseAsn1Time(certificate.GeneralChoice.Body.Validity.NotBefore.Kind, certificate.GeneralChoice.Body.Validity.NotBefore.Text);
			return DateTimeValue.FormatDateCompactOffset(issued, "dd-MMM-yyyy HH:mm:ss");
		}

		protected internal String GetExpiryDate(CertificateChoice certificate)
		{
			DateTime expires = KeyFormatUtil.ParseAsn1Time(certificate.GeneralChoice.Body.Validity.NotAfter.Kind, certificate.GeneralChoice.Body.Validity.NotAfter.Text);
			return DateTimeValue.FormatDateCompactOffset(expires, "dd-MMM-yyyy HH:mm:ss");
		}

		protected internal ObjectStack2 GetExtensions(CertificateChoice certificate)
		{
			// Decodes the raw extensions sequence only when the flag says it is present; otherwise
			// the result is an empty list.
			System.Collections.ArrayList extensions;
			if (certificate.GeneralChoice.Body.Extensions.flag)
			{
				PolicySequenceOf sequence = new PolicySequenceOf();
				sequence.DecodeAll(certificate.GeneralChoice.Body.Extensions.contents);
				extensions = KeyFormatUtil.ConvertAttributes(sequence);
			}
			else
			{
				extensions = new ObjectStack2();
			}

			return (ObjectStack2)extensions;
		}

		/// <summary>
		/// Formats the certificate's Issuer field, so SearchCertificate and AddIssuerChain use it
		/// as the issuer name.
		/// </summary>
		protected internal String GetSubjectName(CertificateChoice certificate)
		{
			return KeyFormatUtil.FormatDistinguishedName(certificate.GeneralChoice.Body.Issuer.Value);
		}

		/// <summary>
		/// Returns the public key exported as PEM text through ExportPublicKeyPem.
		/// </summary>
		protected internal static String GetIssuerName(CertificateChoice certificate)
		{
			return KeyFormatUtil.ExportPublicKeyPem(certificate.GeneralChoice.Body.SubjectPublicKeyInfo) as string;
		}

		/// <summary>
		/// Returns the public key algorithm name. ExportPublicKey compares it with "RSA_RSA",
		/// "X957_DSA" and "IdEcPublicKey", and SearchCertificate stores it as Source.
		/// </summary>
		protected internal String GetSerialNumber(CertificateChoice certificate)
		{
			return KeyFormatUtil.GetPublicKeyAlgorithmName(certificate.GeneralChoice.Body.SubjectPublicKeyInfo);
		}

		protected internal int GetKeySizeBits(CertificateChoice certificate)
		{
			return KeyFormatUtil.GetPublicKeyBitLength(certificate.GeneralChoice.Body.SubjectPublicKeyInfo);
		}

		/// <summary>
		/// Renders the certificate serial number as hex and left-pads it with zeros to two
		/// characters per serial byte. For serial bytes 00 1A, BigNumber gives two hex digits, and
		/// two zeros are added to reach four.
		/// </summary>
		protected internal String GetThumbprint(CertificateChoice certificate)
		{
			byte[] serial = certificate.GeneralChoice.Body.SerialNumber.contents;
			string text = MelmeTro.unauth_rst.NormalizeName<string>(new BigNumber(1, serial).ToRadixString(16), 544, 630);
			for (int length = ValueHelper.MeasureStringLength<string>(text, 147, 134); length < serial.Length * 2; length++)
			{
				text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("0", text, 753, 'ˈ');
			}

			return text;
		}

		protected internal String GetSignatureAlgorithm(CertificateChoice certificate)
		{
			return KeyFormatUtil.GetSignatureAlgorithmName(certificate.GeneralChoice.SignatureAlgorithm.Algorithm.Identifier);
		}

		/// <summary>
		/// Formats the certificate's Subject field; this is the name stored on entries and used for
		/// name lookups.
		/// </summary>
		protected internal static String GetFriendlyName(CertificateChoice certificate)
		{
			return KeyFormatUtil.FormatDistinguishedName(certificate.GeneralChoice.Body.Subject.Value);
		}

		protected internal String GetVersionName(CertificateChoice certificate)
		{
			string version;
			// The version field is zero-based, so stored values 0, 1 and 2 map to V1, V2 and V3;
			// any other value gives an empty string.
			switch (((UriPathElement)certificate.GeneralChoice.Body.Version.Value).Number)
			{
				case 0:
					version = "V1";
					break;
				case 1:
					version = "V2";
					break;
				case 2:
					version = "V3";
					break;
				default:
					version = "";
					break;
			}

			return version;
		}

		/// <summary>
		/// Ignores name and password and returns the handle of the last loaded key, or null when no
		/// key was decoded.
		/// </summary>
		public virtual PrivateKeyBase GetPrivateKey(String name, String password)
		{
			PublicKeyBase key;
			if (CurrentKey != null)
			{
				key = CurrentKey.GetKeyHandle();
			}
			else
			{
				key = null;
			}

			return (PrivateKeyBase)(object)key;
		}

		/// <summary>
		/// A loaded key always wins. Without one, the scan picks an entry the same way as
		/// ExportPublicKey, and null is returned when nothing matches.
		/// </summary>
		public virtual IPublicKey2 GetPublicKeyEntry(String name, byte[] data)
		{
			object publicKey;
			if (CurrentKey != null)
			{
				publicKey = CurrentKey.GetKeyParameters();
			}
			else
			{
				SignerInfo match = null;
				for (int i = 0; i < Entries.GetCount(); i++)
				{
					SignerInfo entry = (SignerInfo)Entries.ReadAt(i);
					// With "*" every entry overwrites match, so the last entry is returned; exact
					// name matches also overwrite, and identical encodings override both.
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "*", 451, 446))
					{
						match = entry;
					}
					else if (MelmeTro.unauth_rst.StringsEqual<string, string>(GetFriendlyName(entry.Certificate), name, 410, 487))
					{
						match = entry;
					}
					else if (match == null && StringIndexer.IndexOf<string, string>(GetFriendlyName(entry.Certificate), name, 55, 71) > -1)
					{
						match = entry;
					}

					if (PemEncodingHelper.BytesEqual(data, this.GetPublicBlob(entry.Certificate)))
					{
						match = entry;
					}
				}

				publicKey = this.GetKeyParameters(match == null ? null : match.Certificate);
			}

			return (IPublicKey2)publicKey;
		}

		/// <summary>
		/// Builds a public key object from the certificate's SubjectPublicKeyInfo; a null
		/// certificate, or a key that is not an IPublicKey2, gives null.
		/// </summary>
		protected internal IPublicKey2 GetKeyParameters(CertificateChoice certificate)
		{
			PublicKeyBase key;
			if (certificate == null)
			{
				key = null;
			}
			else
			{
				key = KeyFormatUtil.CreateAsymmetricKey(certificate.GeneralChoice.Body.SubjectPublicKeyInfo);
			}

			return (object)key as IPublicKey2;
		}

		public virtual String ExportPublicKey(String name, byte[] data)
		{
			// A matching certificate takes priority over CurrentKey. The algorithm label then
			// picks the PEM label, and encodings whose label matches none of the three are
			// returned as DER bytes decoded to text.
			SignerInfo match = null;
			for (int i = 0; i < Entries.GetCount(); i++)
			{
				SignerInfo entry = (SignerInfo)Entries.ReadAt(i);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "*", 855, 810))
				{
					match = entry;
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(GetFriendlyName(entry.Certificate), name, 748, 657))
				{
					match = entry;
				}
				else if (match == null && StringIndexer.IndexOf<string, string>(GetFriendlyName(entry.Certificate), name, 201, 185) > -1)
				{
					match = entry;
				}

				if (PemEncodingHelper.BytesEqual(data, this.GetPublicBlob(entry.Certificate)))
				{
					match = entry;
				}
			}

			byte[] encoded = EmptyByteArrays.Empty;
			object publicKey = null;
			string algorithm = "";
			if (match != null && match.Certificate != null)
			{
				publicKey = this.GetKeyParameters(match.Certificate);
				algorithm = this.GetSerialNumber(match.Certificate);
			}
			else if (CurrentKey != null)
			{
				publicKey = CurrentKey.GetKeyParameters();
				// For a loaded key the algorithm label comes from the key type code. It uses the
				// same strings GetSerialNumber returns, so both sources share the wrapping switch
				// below.
				if (CurrentKey.GetKeyType() == KeyTypeRsa)
				{
					algorithm = "RSA_RSA";
				}
				else if (CurrentKey.GetKeyType() == KeyTypeDsa)
				{
					algorithm = "X957_DSA";
				}
				else if (CurrentKey.GetKeyType() == KeyTypeEc)
				{
					algorithm = "IdEcPublicKey";
				}
			}

			if ((IPublicKey2)publicKey != null)
			{
				encoded = ((IPublicKey2)publicKey).GetEncoded();
			}

			if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithm, "RSA_RSA", 235, 150))
			{
				encoded = PemEncodingHelper.WrapPemLabel(encoded, "RSA PUBLIC KEY");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithm, "X957_DSA", 998, 923))
			{
				encoded = PemEncodingHelper.WrapPemLabel(encoded, "DSA PUBLIC KEY");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithm, "IdEcPublicKey", 340, 297))
			{
				encoded = PemEncodingHelper.WrapPemLabel(encoded, "EC PUBLIC KEY");
			}

			return PemEncodingHelper.DecodeDefault(encoded);
		}

		/// <summary>
		/// Exports the loaded key's private encoding as PEM labelled by key type. A handle that is
		/// not a PrivateKeyBase exports empty content, and any exception makes the method return
		/// null instead of throwing.
		/// </summary>
		public virtual String ExportPrivateKey(String name, String password)
		{
			try
			{
				if (CurrentKey == null)
				{
					return null;
				}

				object key = CurrentKey.GetKeyHandle();
				byte[] encoded = EmptyByteArrays.Empty;
				PrivateKeyBase privateKey = key as PrivateKeyBase;
				if (privateKey != null)
				{
					encoded = privateKey.GetEncoded();
				}

				switch (GetKeyType())
				{
					case KeyTypeRsa:
						encoded = PemEncodingHelper.WrapPemLabel(encoded, "RSA PRIVATE KEY");
						break;
					case KeyTypeDsa:
						encoded = PemEncodingHelper.WrapPemLabel(encoded, "DSA PRIVATE KEY");
						break;
					case KeyTypeEc:
						encoded = PemEncodingHelper.WrapPemLabel(encoded, "EC PRIVATE KEY");
						break;
				}

				return PemEncodingHelper.DecodeDefault(encoded);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// True only when a key was decoded and it carries a private handle; public-only keys and
		/// exceptions give false.
		/// </summary>
		public virtual bool HasPrivateKey(String name)
		{
			try
			{
				if (CurrentKey == null)
				{
					return false;
				}

				return CurrentKey.GetKeyHandle() != null;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public virtual String GetPassphraseHint(String name)
		{
			return "";
		}

		/// <summary>
		/// Returns 0 for an empty store, -1 for a store holding only certificates, and otherwise
		/// the loaded key's type code.
		/// </summary>
		public virtual int GetKeyType()
		{
			if (CurrentKey == null)
			{
				return Entries.GetCount() > 0 ? -1 : 0;
			}

			return CurrentKey.GetKeyType();
		}

		/// <summary>
		/// Chooses the last entry whose Name equals name, falling back to the first entry. It adds
		/// that certificate as PEM, then follows issuers through AddIssuerChain; an empty store
		/// gives an empty array.
		/// </summary>
		public virtual Certificate[] GetCertificateChain(String name)
		{
			ObjectStack2 chain = new ObjectStack2();
			CertificateChoice certificate = null;
			for (int i = 0; i < Entries.GetCount(); i++)
			{
				SignerInfo entry = (SignerInfo)Entries.ReadAt(i);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(entry.Name, name, 900, 1017))
				{
					certificate = entry.Certificate;
				}
			}

			if (certificate == null && Entries.GetCount() > 0)
			{
				certificate = ((SignerInfo)Entries.ReadAt(0)).Certificate;
			}

			if (certificate != null)
			{
				EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(chain, new Certificate(PemEncodingHelper.WrapPemLabel(this.GetPublicBlob(certificate), "CERTIFICATE")), 979, 'υ');
				this.AddIssuerChain(certificate, chain);
			}

			return (Certificate[])chain.ToArray(typeof(Certificate));
		}

		/// <summary>
		/// Adds the issuer certificate only when the entry's subject matches this certificate's
		/// issuer name and the signature check passes. The first verified issuer is added and
		/// followed recursively, and a self-issued certificate ends the chain.
		/// </summary>
		private void AddIssuerChain(CertificateChoice certificate, ObjectStack2 chain)
		{
			string subject = GetFriendlyName(certificate);
			string issuer = this.GetSubjectName(certificate);
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(subject, issuer, 769, 892))
			{
				return;
			}

			for (int i = 0; i < Entries.GetCount(); i++)
			{
				SignerInfo entry = (SignerInfo)Entries.ReadAt(i);
				string entrySubject = GetFriendlyName(entry.Certificate);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(issuer, entrySubject, 593, 556))
				{
					Certificate issuerCertificate = new Certificate(PemEncodingHelper.WrapPemLabel(this.GetPublicBlob(entry.Certificate), "CERTIFICATE"));
					try
					{
						if (KeyFormatUtil.VerifyIssuedBy(certificate.GeneralChoice, issuerCertificate))
						{
							EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(chain, issuerCertificate, 319, 'ĩ');
							this.AddIssuerChain(entry.Certificate, chain);
							return;
						}
					}
					catch (CryptographicException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Writes every entry as PEM together with its subject name, issuer name and serial hex, in
		/// load order.
		/// </summary>
		public virtual void SaveEntries(CertificateStore3 store)
		{
			for (int i = 0; i < Entries.GetCount(); i++)
			{
				CertificateChoice certificate = ((SignerInfo)Entries.ReadAt(i)).Certificate;
				store.WriteCertificateLineWithFlag(PemEncodingHelper.WrapPemLabel(this.GetPublicBlob(certificate), "CERTIFICATE"), GetFriendlyName(certificate), this.GetSubjectName(certificate), this.GetThumbprint(certificate), false);
			}
		}

		/// <summary>
		/// Creating, writing and raw-handle operations are not supported by this store and always
		/// throw with ErrorUnsupported.
		/// </summary>
		public virtual void ConfigureStore(String name, int keyType, int keyLength, int validity, Certificate issuer, ArchiveEntry entry, ObjectStack2 extensions, String algorithm, int serial, String password)
		{
			throw new MimeCodecException(ErrorUnsupported, "Functionality not available");
		}

		public virtual byte[] ReadPayload(String name)
		{
			throw new MimeCodecException(ErrorUnsupported, "Functionality not available");
		}

		public virtual void WriteRecord(String name, String value, String password, int flags)
		{
			throw new MimeCodecException(ErrorUnsupported, "Functionality not available");
		}

		public virtual void WriteBytes(byte[] data, String name, String password, int flags)
		{
			throw new MimeCodecException(ErrorUnsupported, "Functionality not available");
		}

		public virtual void CreateStore(String name, int keyType, int keyLength, int validity, Certificate issuer, ArchiveEntry entry, ObjectStack2 extensions, String algorithm, int serial, String password)
		{
			throw new MimeCodecException(ErrorUnsupported, "Functionality not available");
		}

		public virtual String ReadBlock(byte[] data, long offset, int length, int flags, String name)
		{
			throw new MimeCodecException(ErrorUnsupported, "Functionality not available");
		}

		public virtual IntPtr GetHandle()
		{
			throw new MimeCodecException(ErrorUnsupported, "Functionality not available");
		}

		public virtual void SetHandle(IntPtr handle)
		{
			throw new MimeCodecException(ErrorUnsupported, "Functionality not available");
		}
	}
}

/*
 * Loads keys and certificates from PEM, SSH2, OpenSSH, PuTTY, XML or raw certificate data into an
 * in-memory store, then answers lookup and export calls against it. OpenStore records the comment
 * and format and calls LoadStore. LoadStore fills Entries with SignerEntry certificates and sets
 * Key from decoded key data; for formats other than 6, 8, 13, 14 and 16 it first treats the data
 * as a path. Key decoding goes through DecodeKeyData, which dispatches by label to PKCS#8,
 * OpenSSH, SSH2 or per-algorithm decoders. Lookups such as BuildCertificate, ExportPublicKey and
 * GetCertificateChain search Entries by name, serial or public key bytes, with Key and KeyBytes
 * taking part where set. Password has to be set before OpenStore because LoadStore reads it.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal class KeyStoreEntry : SessionBase, INetworkService
	{
		/// <summary>
		/// LoadStore never clears this, so a key from an earlier OpenStore stays if the new data
		/// holds none; with several PEM key blocks, each later block replaces it.
		/// </summary>
		protected internal KeyBase Key = null;

		/// <summary>
		/// Handed to the key decoders by LoadStore, so SetPassword5 must run before OpenStore for
		/// it to take effect.
		/// </summary>
		protected internal string Password = "";

		/// <summary>
		/// Set by OpenStore before loading; for a PEM block without a label, a non-empty Comment
		/// makes LoadStore treat the block as PRIVATE and an empty one as PUBLIC.
		/// </summary>
		protected internal string Comment = "";

		/// <summary>
		/// Last format given to OpenStore; LoadStore receives the format as an argument rather than
		/// reading this field.
		/// </summary>
		protected internal int KeyFormat = 0;

		/// <summary>
		/// SignerEntry items added by LoadStore, which never clears the list, so repeated OpenStore
		/// calls add to it; every lookup walks it in insertion order.
		/// </summary>
		protected internal EntryList Entries = new EntryList();

		/// <summary>
		/// Set by BuildCertificate to the common name of the entry it matched.
		/// </summary>
		protected internal string Alias = "";

		/// <summary>
		/// Holds profile.GetData() from the last BuildCertificate call.
		/// </summary>
		protected internal byte[] ExportedData = v;

		protected internal byte[] ExportBuffer = v;

		/// <summary>
		/// Whole PEM block bytes of a PUBLIC block, or the SSH key data for formats 10 and 13; when
		/// non-empty, BuildCertificate describes the key from these bytes instead of a matched
		/// certificate.
		/// </summary>
		protected internal byte[] KeyBytes = v;

		/// <summary>
		/// Text LoadStore treats as a path, kept until CloseStore resets it.
		/// </summary>
		protected internal string PendingSubject = null;

		/// <summary>
		/// DecodeOpenSshKey compares the first value of OpenSSH private key data with this text.
		/// </summary>
		public const string OpenSshMagic = "openssh-key-v1";

		internal string SourcePath;

		internal EntryList Identity;

		protected internal KeyStoreEntry() : base(new object())
		{
		}

		/// <summary>
		/// Normalizes the argument through NullToEmptyText; a value equal to "*" is replaced by
		/// empty text.
		/// </summary>
		public void SetPassword5(string password)
		{
			Password = PemEncodingHelper.NullToEmptyText(password);
			if (XmlName.AreEqual<string, string>(Password, "*", 1015, 896))
			{
				Password = "";
			}
		}

		/// <summary>
		/// Comment and KeyFormat are set before LoadStore because LoadStore reads Comment when a
		/// PEM block has no label; if LoadStore throws, both fields have already changed.
		/// </summary>
		public virtual void OpenStore(int format, byte[] data, string comment)
		{
			Comment = comment;
			KeyFormat = format;
			LoadStore(format, data);
		}

		/// <summary>
		/// Only PendingSubject is cleared; Entries, Key and KeyBytes keep their values.
		/// </summary>
		public virtual void CloseStore()
		{
			PendingSubject = null;
		}

		/// <summary>
		/// Parses data by format and adds what it finds to Entries and Key. The text is tried as
		/// PEM blocks first; only when no block matches does the format choose raw certificate
		/// bytes (6 to 9), SSH public key text (10, 13), PuTTY key text (14, 15) or XML key values
		/// (16, 17), and any other format throws. Afterwards, a key with a handle and no new
		/// certificate gets a generated certificate entry.
		/// </summary>
		private void LoadStore(int format, byte[] data)
		{
			// The text view is used for pattern matching, while data is kept for the
			// raw-certificate branches.
			string text = PemEncodingHelper.TrimNulTerminator(data);
			bool fromFile;
			// Formats 6, 8, 13, 14 and 16 carry the content itself; every other format treats the
			// text as a path. Example: format 9 gives fromFile true and format 16 gives false.
			switch (format)
			{
			case 6:
			case 8:
			case 13:
			case 14:
				fromFile = false;
				break;
			default:
				fromFile = format != 16;
				break;
			}
			if (fromFile)
			{
				// After this, data and text both come from the bytes ReadFileBytes returns for the
				// path, so the branches below see that content, not the path.
				PendingSubject = text;
				data = CertificateHelper.ReadFileBytes(text);
				text = PemEncodingHelper.DecodeDefaultText(data);
			}
			// Too little text ends loading quietly: no exception is thrown, and Entries and Key
			// stay as they were.
			if (PemEncodingHelper.IsNullOrShort(text))
			{
				return;
			}
			// Entry count before parsing; it is compared at the end to tell whether this call
			// added any certificate.
			int entryCount = Entries.ItemCount();
			MatchEnumerator match = (MatchEnumerator)CertificateHelper.PemBlockRegex.S(text);
			// A true result from IsDone is treated as at least one PEM block matched; the do-while
			// then visits each block in order through Advance.
			if (match.IsDone())
			{
				do
				{
					// Group numbers are fixed by PemBlockRegex: 0 is the whole block, 3 the label,
					// 5 the key type, 7 the visibility compared with PUBLIC and PRIVATE below, 8
					// the header lines and 9 the body.
					string block = match.GetGroupValue(0);
					string label = match.GetGroupValue(3);
					string keyType = match.GetGroupValue(5);
					string visibility = match.GetGroupValue(7);
					string headers = match.GetGroupValue(8);
					string body = match.GetGroupValue(9);
					// An unlabeled block is rejected for formats 6 to 9; for formats 10 and 13 the
					// key type becomes "SSH2 " plus the visibility group. Visibility is then reset
					// from Comment for every format that gets past the switch, overriding what the
					// block carried.
					if (label == null || StringLengthHelper.LengthOf<string>(label, 289, 258) == 0)
					{
						switch (format)
						{
						case 6:
						case 7:
						case 8:
						case 9:
							throw new OpmlException(271, "Cannot open certificate store: public key encoding method is unknown.");
						case 10:
						case 13:
							keyType = AtomFeed.ConcatValues<string, string>("SSH2 ", visibility, 258, 315);
							break;
						}
						visibility = ((Comment == null || !(StringLengthHelper.LengthOf<string>(Comment, 599, 628) > 0)) ? "PUBLIC" : "PRIVATE");
					}
					// A CERTIFICATE block adds an entry and leaves Key untouched; the body passes
					// through EncodeDefault and EnsureLeadingZero before parsing, and SubjectName
					// is set to the certificate's common name.
					if (label != null && PemEncodingHelper.EqualsIgnoreCase(label, "CERTIFICATE"))
					{
						SignerEntry entry = new SignerEntry();
						entry.SignerCertificate = ParseCertificate(CertificateHelper.EnsureLeadingZero(PemEncodingHelper.EncodeDefault(body)));
						entry.SubjectName = GetCommonName(entry.SignerCertificate);
						DavLockEntry.AddAndGetIndex<ArrayList, object>(Entries, entry, 'ʙ', 649);
					}
					else
					{
						// Only public blocks record KeyBytes, and they keep the full block text
						// with its markers; BuildCertificate later tests these bytes against
						// PemBlockRegex again to choose how to hash them.
						if (PemEncodingHelper.EqualsIgnoreCase(visibility, "PUBLIC"))
						{
							KeyBytes = PemEncodingHelper.EncodeDefault(block);
						}
						// Each key block replaces Key, so with several blocks the last one wins.
						Key = DecodeKey(body, Comment, headers, visibility, keyType, Password);
					}
				}
				while (match.Advance());
			}
			else if (format == 8 || format == 9)
			{
				// With no PEM block in formats 8 or 9, the raw bytes are parsed as one
				// certificate, and a failure is rethrown as "Invalid certificate." with the
				// original as inner exception.
				try
				{
					SignerEntry entry = new SignerEntry();
					entry.SignerCertificate = ParseCertificate(CertificateHelper.EnsureLeadingZero(data));
					entry.SubjectName = GetCommonName(entry.SignerCertificate);
					DavLockEntry.AddAndGetIndex<ArrayList, object>(Entries, entry, 'Ȋ', 538);
				}
				catch (OpmlException ex)
				{
					throw new OpmlException((Exception)ex, 271, "Invalid certificate.");
				}
			}
			else if (format == 13 || format == 10)
			{
				// Group 6 of SshKeyRegex replaces the data when the pattern matches; otherwise the
				// bytes are used as they are. The key is always decoded as "SSH2 PUBLIC" with
				// empty passphrase and headers.
				match = (MatchEnumerator)CertificateHelper.SshKeyRegex.S(text);
				if (match.IsDone())
				{
					text = match.GetGroupValue(6);
					data = PemEncodingHelper.EncodeUtf8Bytes(text);
				}
				KeyBytes = data;
				Key = DecodeKeyData(data, "", "", "PUBLIC", "SSH2 PUBLIC", Password);
			}
			else if (format == 14 || format == 15)
			{
				// PPK text must match PuttyKeyRegex, or the data is rejected as an unknown PPK
				// encoding.
				match = (MatchEnumerator)CertificateHelper.PuttyKeyRegex.S(text);
				if (match.IsDone())
				{
					Key = ReadPuttyKey(match, Comment, Password);
				}
				else
				{
					throw new OpmlException(271, "Cannot open certificate store: PPK encoding method is unknown.");
				}
			}
			else if (format == 16 || format == 17)
			{
				// The XML branch runs only if one of the three element names occurs somewhere in
				// the text; the DOM is then walked from the parser's current node.
				if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(text, "DSAKeyValue", 902, 'έ') >= 0 || nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(text, "RSAKeyValue", 257, 'Ī') >= 0 || nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(text, "X509Data", 121, 'R') >= 0)
				{
					MarkupParser parser = new MarkupParser(null, new object());
					parser.SetBuildDom(true);
					parser.WriteName(text);
					EntryList keys = new EntryList();
					ReadXmlKeys(parser.currentNode, Password, Entries, keys);
					// Certificates go straight into Entries while keys collect in a local list.
					// The error fires only when both are empty, and Entries counts entries from
					// earlier loads too. Key takes the first key found in document order.
					if (Entries.ItemCount() <= 0 && keys.ItemCount() <= 0)
					{
						throw new OpmlException(271, "Cannot open certificate store: XML encoding method is unknown.");
					}
					if (keys.ItemCount() > 0)
					{
						Key = (KeyBase)keys.GetItemAt(0);
					}
				}
				else
				{
					throw new OpmlException(271, "Cannot open certificate store: XML encoding method is unknown.");
				}
			}
			else if (format == 7 || format == 6)
			{
				// With no PEM block in formats 6 or 7, the bytes are parsed as one certificate; a
				// failure here drops the inner exception and reports that the store data couldn't
				// be read.
				try
				{
					SignerEntry entry = new SignerEntry();
					entry.SignerCertificate = ParseCertificate(CertificateHelper.EnsureLeadingZero(data));
					entry.SubjectName = GetCommonName(entry.SignerCertificate);
					DavLockEntry.AddAndGetIndex<ArrayList, object>(Entries, entry, '\u0086', 150);
				}
				catch (OpmlException)
				{
					throw new OpmlException(271, "Cannot open certificate store: could not read store data.");
				}
			}
			else
			{
				throw new OpmlException(271, "Cannot open certificate store: could not read store data.");
			}
			// When this call added no certificate but the key has a handle, a certificate is
			// generated from the key and marked selected, so certificate lookups still find an
			// entry. Example: a lone RSA PRIVATE block leaves the count unchanged and adds one
			// generated entry.
			if (Entries.ItemCount() == entryCount && Key != null && Key.GetKeyHandle() != null)
			{
				SignerEntry entry = new SignerEntry();
				entry.SignerCertificate = CreateCertificateFromKey(Key);
				entry.SubjectName = GetCommonName(entry.SignerCertificate);
				entry.IsSelected = true;
				Entries.Add(entry);
			}
		}

		/// <summary>
		/// Builds a certificate around key: algorithm id 2 uses DSA parameters, 3 uses EC
		/// parameters, and any other id, 1 included, uses RSA. The certificate comes from
		/// CertificateHelper.a, given those parameters, a subject of "CN=pem_key_" followed by
		/// generated GUID text, and "SHA1"; a CryptographicException is wrapped in OpmlException.
		/// </summary>
		private static CertificateChoice CreateCertificateFromKey(KeyBase key)
		{
			CertificateChoice certificate = new CertificateChoice();
			object parameters;
			if (key.GetAlgorithmId() == 2)
			{
				parameters = CertificateHelper.BuildDsaParameters((IFactory)key.GetKeyHandle(), (IResponseFactory)key.GetKeyObject());
			}
			else if (key.GetAlgorithmId() == 3)
			{
				parameters = CertificateHelper.BuildEcParameters((IRequestSource)key.GetKeyHandle(), (IModelSource)key.GetKeyObject());
			}
			else
			{
				parameters = CertificateHelper.BuildRsaParameters((IEncryptorSource)key.GetKeyHandle(), (IDecryptorFactory)key.GetKeyObject());
			}
			try
			{
				certificate.Certificate = CertificateHelper.a(parameters, AtomFeed.ConcatValues<string, string>("CN=pem_key_", PemEncodingHelper.GenerateGuidText(), 378, 323), 1, 0, 365, (ByteSource)null, (EntryList)null, "SHA1");
			}
			catch (CryptographicException ex)
			{
				throw new OpmlException((Exception)ex);
			}
			return certificate;
		}

		/// <summary>
		/// Any exception from CertificateChoice.t reaches the caller unchanged.
		/// </summary>
		private static CertificateChoice ParseCertificate(byte[] data)
		{
			CertificateChoice certificate = new CertificateChoice();
			certificate.t(data);
			return certificate;
		}

		/// <summary>
		/// Walks the XML tree depth-first. An X509Data, RSAKeyValue or DSAKeyValue element is
		/// handled and its subtree is not searched further; any other element recurses into each
		/// child, so nested or repeated key values are all collected in document order. A null node
		/// ends the branch.
		/// </summary>
		private static void ReadXmlKeys(XmlElement node, string keyName, EntryList certificates, EntryList keys)
		{
			if (node == null)
			{
				return;
			}
			// Only the first X509Certificate child is used; its text is Base64-decoded and parsed,
			// and an X509Data without that child adds nothing.
			if (node.MatchesName("X509Data"))
			{
				XmlElement certificateNode = node.FindFirstChild("X509Certificate") as XmlElement;
				if (certificateNode != null)
				{
					SignerEntry entry = new SignerEntry
					{
						SignerCertificate = ParseCertificate(PemEncodingHelper.DecodeBase64Text(certificateNode.GetText()))
					};
					entry.SubjectName = GetCommonName(entry.SignerCertificate);
					DavLockEntry.AddAndGetIndex<ArrayList, object>(certificates, entry, 'κ', 938);
				}
			}
			else if (node.MatchesName("RSAKeyValue"))
			{
				// Children are matched by name. Unknown children are ignored and absent ones leave
				// their field null, so a value with only Modulus and Exponent yields parameters
				// without D, P or Q.
				RSAParameters rsaParameters = default(RSAParameters);
				for (int i = 0; i < node.GetChildCount(); i++)
				{
					XmlElement child = node.GetSiblingAt(i);
					if (child.MatchesName("Modulus"))
					{
						rsaParameters.Modulus = PemEncodingHelper.DecodeBase64Text(child.GetText());
					}
					else if (child.MatchesName("Exponent"))
					{
						rsaParameters.Exponent = PemEncodingHelper.DecodeBase64Text(child.GetText());
					}
					else if (child.MatchesName("D"))
					{
						rsaParameters.D = PemEncodingHelper.DecodeBase64Text(child.GetText());
					}
					else if (child.MatchesName("P"))
					{
						rsaParameters.P = PemEncodingHelper.DecodeBase64Text(child.GetText());
					}
					else if (child.MatchesName("Q"))
					{
						rsaParameters.Q = PemEncodingHelper.DecodeBase64Text(child.GetText());
					}
					else if (child.MatchesName("InverseQ"))
					{
						rsaParameters.InverseQ = PemEncodingHelper.DecodeBase64Text(child.GetText());
					}
				}
				// keyName here receives the Password passed from LoadStore.
				DavLockEntry.AddAndGetIndex<ArrayList, object>(keys, new RsaKeyFromParameters(rsaParameters, keyName), 'Ɂ', 593);
			}
			else if (node.MatchesName("DSAKeyValue"))
			{
				// Same name matching as for RSA; a value without X gives parameters with a null
				// private part.
				DSAParameters dsaParameters = default(DSAParameters);
				for (int i = 0; i < node.GetChildCount(); i++)
				{
					XmlElement child = node.GetSiblingAt(i);
					if (child.MatchesName("P"))
					{
						dsaParameters.P = PemEncodingHelper.DecodeBase64Text(child.GetText());
					}
					else if (child.MatchesName("Q"))
					{
						dsaParameters.Q = PemEncodingHelper.DecodeBase64Text(child.GetText());
					}
					else if (child.MatchesName("G"))
					{
						dsaParameters.G = PemEncodingHelper.DecodeBase64Text(child.GetText());
					}
					else if (child.MatchesName("Y"))
					{
						dsaParameters.Y = PemEncodingHelper.DecodeBase64Text(child.GetText());
					}
					else if (child.MatchesName("X"))
					{
						dsaParameters.X = PemEncodingHelper.DecodeBase64Text(child.GetText());
					}
				}
				DavLockEntry.AddAndGetIndex<ArrayList, object>(keys, new DsaParams(dsaParameters, keyName), 'Ȥ', 564);
			}
			else
			{
				for (int i = 0; i < node.GetChildCount(); i++)
				{
					ReadXmlKeys(node.GetSiblingAt(i), keyName, certificates, keys);
				}
			}
		}

		/// <summary>
		/// Builds a key from a PuTTY match: group 3 names the encryption, 6 holds the public part
		/// and 8 the private part. The private part goes through CertificateHelper.j with the
		/// passphrase and encryption name before being wrapped. The first value taken from the
		/// public buffer selects RSA or DSA. A failure to take it becomes a structure error, and
		/// any other name throws.
		/// </summary>
		private static KeyBase ReadPuttyKey(MatchEnumerator match, string passphrase, string keyName)
		{
			string encryption = match.GetGroupValue(3);
			string publicText = match.GetGroupValue(6);
			string privateText = match.GetGroupValue(8);
			ByteBuffer privateBuffer = new ByteBuffer(CertificateHelper.j(CertificateHelper.EnsureLeadingZero(PemEncodingHelper.EncodeDefault(privateText)), passphrase, encryption));
			ByteBuffer publicBuffer = new ByteBuffer(CertificateHelper.EnsureLeadingZero(PemEncodingHelper.EncodeDefault(publicText)));
			string algorithm = "";
			try
			{
				algorithm = publicBuffer.Be();
			}
			catch (OpmlException ex)
			{
				throw new OpmlException((Exception)ex, 271, "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.");
			}
			if (PemEncodingHelper.EqualsIgnoreCase(algorithm, "ssh-rsa"))
			{
				return new RsaKeyFromComponents(publicBuffer, privateBuffer, keyName);
			}
			if (PemEncodingHelper.EqualsIgnoreCase(algorithm, "ssh-dss"))
			{
				return new DsaSshKey(publicBuffer, privateBuffer, keyName);
			}
			throw new OpmlException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
		}

		/// <summary>
		/// Turns the PEM body text into bytes and hands everything else to DecodeKeyData unchanged.
		/// </summary>
		private static KeyBase DecodeKey(string body, string passphrase, string headers, string visibility, string label, string keyName)
		{
			return DecodeKeyData(PemEncodingHelper.EncodeDefault(body), passphrase, headers, visibility, label, keyName);
		}

		/// <summary>
		/// Chooses a decoder by label: SSH2 encrypted private, SSH2 public, then for PRIVATE
		/// visibility PKCS#8, OpenSSH or the RSA, DSA and EC private labels, and otherwise the RSA,
		/// DSA, EC or plain PUBLIC labels. Labels compare without case. Any path that leaves key
		/// null, such as an unknown label, ends in the "private key format is unknown" error, even
		/// for public data.
		/// </summary>
		private static KeyBase DecodeKeyData(byte[] data, string passphrase, string headers, string visibility, string label, string keyName)
		{
			byte[] iv = null;
			string cipherName = null;
			bool isPrivate = visibility != null && PemEncodingHelper.EqualsIgnoreCase(visibility, "PRIVATE");
			object key = null;
			// Headers are scanned only for DEK-Info; its value is split at the comma, with the
			// first part naming the cipher and the second feeding the IV. If several DEK-Info
			// lines appear, the last one wins.
			if (headers != null && StringLengthHelper.LengthOf<string>(headers, 853, 886) > 0)
			{
				MatchEnumerator header = (MatchEnumerator)CertificateHelper.PemHeaderRegex.S(headers);
				if (header.IsDone())
				{
					do
					{
						string name = header.GetGroupValue(1);
						string value = header.GetGroupValue(2);
						if (value != null && StringLengthHelper.LengthOf<string>(value, 569, 538) > 0)
						{
							value = nsoftware.core.CHTTPContextWrapper.TrimString<string>(value, 'ˑ', 760);
							if (PemEncodingHelper.EqualsIgnoreCase(name, "DEK-Info"))
							{
								string[] parts = (string[])PemEncodingHelper.V(value, ",", true);
								cipherName = parts[0];
								iv = (byte[])PemEncodingHelper.V(8, PemEncodingHelper.EncodeDefault(parts[1]));
							}
						}
					}
					while (header.Advance());
				}
			}
			// Every branch below works on the bytes after EnsureLeadingZero.
			data = CertificateHelper.EnsureLeadingZero(data);
			// The first value in the buffer must equal the fixed constant. The next value is
			// skipped, then the algorithm and cipher names are taken, and the payload goes with
			// the passphrase and cipher to CertificateHelper.h. The algorithm is lower-cased
			// before comparison, and a name matching none of the three patterns leaves key null.
			if (PemEncodingHelper.EqualsIgnoreCase(label, "SSH2 ENCRYPTED PRIVATE"))
			{
				ByteBuffer buffer = new ByteBuffer(data);
				if (buffer.BB() != 1064303083)
				{
					throw new OpmlException(271, MessageBuilder.Format<string, string, string>("Cannot open certificate store: invalid header in \"", label, "\" data.", 510, 'Ɵ') as string);
				}
				buffer.BB();
				string algorithm = buffer.Be();
				cipherName = buffer.Be();
				data = buffer.ReadPayload();
				data = CertificateHelper.h(data, passphrase, cipherName, (byte[])null, true);
				algorithm = FileServer.ToLowerText<string>(algorithm, 444, 'ư');
				if (TripleDesHelper.MatchStrings<string, string>(algorithm, "if-modn{sign{rsa", 851, 864))
				{
					key = new RsaKeyFromSequence(data, keyName);
				}
				else if (TripleDesHelper.MatchStrings<string, string>(algorithm, "dl-modp{sign{dsa", 714, 761))
				{
					key = new DsaKeyFromSequence(data, keyName);
				}
				else if (TripleDesHelper.MatchStrings<string, string>(algorithm, "ec-modp", 708, 759))
				{
					key = new RegistryKeyOpener(data, keyName);
				}
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(label, "SSH2 PUBLIC"))
			{
				// SSH2 public data names its algorithm first. "ssh-rsa" and "ssh-dss" compare
				// without case, ECDSA names go through MatchStrings with "ecdsa-sha2-", and
				// anything else throws.
				ByteBuffer buffer = new ByteBuffer(data);
				string algorithm = "";
				try
				{
					algorithm = buffer.Be();
				}
				catch (OpmlException ex)
				{
					throw new OpmlException((Exception)ex, 271, "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.");
				}
				if (PemEncodingHelper.EqualsIgnoreCase(algorithm, "ssh-rsa"))
				{
					key = new RsaPublicKey(buffer, keyName);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(algorithm, "ssh-dss"))
				{
					key = new DsaKeyFromParts(buffer, keyName);
				}
				else if (TripleDesHelper.MatchStrings<string, string>(algorithm, "ecdsa-sha2-", 240, 195))
				{
					key = new yh(buffer, keyName);
				}
				else
				{
					throw new OpmlException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
				}
			}
			else if (isPrivate)
			{
				// PKCS#8 decoding is chosen only when no DEK-Info header was seen and the label is
				// PRIVATE or ENCRYPTED PRIVATE. Example: label PRIVATE with a DEK-Info header
				// falls to the last branch, where no RSA, DSA or EC label matches, so key stays
				// null and the unknown-format error follows.
				if (cipherName == null && iv == null && (PemEncodingHelper.EqualsIgnoreCase(label, "ENCRYPTED PRIVATE") || PemEncodingHelper.EqualsIgnoreCase(label, "PRIVATE")))
				{
					key = DecodePkcs8Key(data, false, PemEncodingHelper.EqualsIgnoreCase(label, "ENCRYPTED PRIVATE"), passphrase, keyName);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(label, "OPENSSH PRIVATE"))
				{
					key = DecodeOpenSshKey(data, passphrase, keyName);
				}
				else
				{
					// Per-algorithm labels: data goes through CertificateHelper.h with the
					// DEK-Info cipher and IV, both null when no header was present.
					data = CertificateHelper.h(data, passphrase, cipherName, iv, false);
					if (PemEncodingHelper.EqualsIgnoreCase(label, "RSA PRIVATE"))
					{
						key = new EncryptedRsaKey(data, keyName);
					}
					else if (PemEncodingHelper.EqualsIgnoreCase(label, "DSA PRIVATE"))
					{
						key = new DsaKeyAsn1(data, keyName);
					}
					else if (PemEncodingHelper.EqualsIgnoreCase(label, "EC PRIVATE"))
					{
						key = new CharClassifier(data, keyName);
					}
				}
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(label, "RSA PUBLIC"))
			{
				key = new RsaKeyAsn1(data, keyName);
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(label, "DSA PUBLIC"))
			{
				key = new DsaPrivateKeyAsn1(data, keyName);
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(label, "EC PUBLIC"))
			{
				key = new DirectoryFactory(data, keyName);
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(label, "PUBLIC"))
			{
				key = DecodePublicKey(data, keyName);
			}
			// The as-cast also turns a decoder result that isn't a KeyBase into the same error.
			KeyBase result = key as KeyBase;
			if (result == null)
			{
				throw new OpmlException(271, "Cannot open certificate store: the private key format is unknown.");
			}
			return result;
		}

		/// <summary>
		/// Derives 48 bytes from the password and salt with the bcrypt KDF, then copies the first
		/// key.Length bytes to key and the bytes from offset 32 to iv, so key can hold at most 48
		/// bytes and iv at most 16. A KDF name other than "bcrypt" leaves both untouched. The
		/// SessionBase.aqa check runs first, so with it set even "none" throws.
		/// </summary>
		internal static void DeriveBcryptKey(string password, string kdfName, byte[] salt, int rounds, byte[] key, byte[] iv)
		{
			if (SessionBase.aqa)
			{
				throw new CryptographicException("OpenSSH formatted keys are not supported in FIPS compliance mode.");
			}
			if (PemEncodingHelper.EqualsIgnoreCase(kdfName, "bcrypt"))
			{
				// output collects the 48 derived bytes; block and temp are 32-byte working blocks.
				byte[] output = new byte[48];
				byte[] block = new byte[32];
				byte[] temp = new byte[32];
				int remaining = 48;
				// stride is the number of 32-byte blocks needed, and blockLength is the bytes each
				// block contributes: stride = (48+31)/32 = 2 and blockLength = (48+2-1)/2 = 24.
				int stride = (remaining + 32 - 1) / 32;
				int blockLength = (remaining + stride - 1) / stride;
				int total = remaining;
				// passwordHash is the SHA-512 of the password bytes and is reused for every block
				// and round.
				HashAlgorithm sha512 = CryptoHelper.CreateHashAlgorithm("sha512") as HashAlgorithm;
				HashInitializer.InitializeHash<HashAlgorithm>(sha512, 384, 508);
				byte[] passwordBytes = (byte[])PemEncodingHelper.EncodeDefault(password);
				ReadWriteBuffer.TransformData<HashAlgorithm>(sha512, passwordBytes, 0, passwordBytes.Length, 954, 907);
				byte[] passwordHash = (byte[])CryptoHelper.GetHashValue(sha512);
				// countSalt is the salt followed by a 4-byte big-endian block counter that is
				// filled in for each block.
				byte[] countSalt = new byte[salt.Length + 4];
				HashtableUtil.t(salt, 0, countSalt, 0, salt.Length);
				int count = 1;
				while (remaining > 0)
				{
					// For count = 1 the four counter bytes are 00 00 00 01.
					countSalt[salt.Length] = (byte)((count & 4278190080L) >> 24);
					countSalt[salt.Length + 1] = (byte)((count & 16711680) >> 16);
					countSalt[salt.Length + 2] = (byte)((count & 65280) >> 8);
					countSalt[salt.Length + 3] = (byte)(count & 255);
					HashInitializer.InitializeHash<HashAlgorithm>(sha512, 181, 201);
					ReadWriteBuffer.TransformData<HashAlgorithm>(sha512, countSalt, 0, countSalt.Length, 186, 139);
					byte[] saltHash = (byte[])CryptoHelper.GetHashValue(sha512);
					// Each block starts from passwordHash and the SHA-512 of salt plus counter.
					// Each later round hashes temp, passes passwordHash, that hash and temp to
					// BlowfishAlgorithm.Q, and XORs temp into block. A rounds value of 0 or 1 runs
					// only the first step.
					BlowfishAlgorithm.Q(passwordHash, saltHash, block);
					ServerEventForwarder.o<Array, Array>(block, 0, temp, 0, temp.Length, 938, 'Ͻ');
					for (int round = 1; round < rounds; round++)
					{
						HashInitializer.InitializeHash<HashAlgorithm>(sha512, 735, 675);
						ReadWriteBuffer.TransformData<HashAlgorithm>(sha512, temp, 0, temp.Length, 64, 113);
						saltHash = (byte[])CryptoHelper.GetHashValue(sha512);
						BlowfishAlgorithm.Q(passwordHash, saltHash, temp);
						for (int i = 0; i < 32; i++)
						{
							block[i] ^= temp[i];
						}
					}
					// Output bytes are interleaved: byte i of block count goes to index i * stride
					// + (count - 1). Example: block 1 fills 0, 2, ..., 46 and block 2 fills 1, 3,
					// ..., 47, so two passes of 24 bytes take remaining from 48 to 0.
					int copied = blockLength;
					blockLength = ((blockLength > remaining) ? remaining : blockLength);
					for (int i = 0; i < blockLength; i++)
					{
						int index = i * stride + (count - 1);
						// Stops at indexes past the 48 output bytes; copied then counts only the
						// bytes actually written.
						if (index >= total)
						{
							copied = i;
							break;
						}
						output[index] = block[i];
					}
					remaining -= copied;
					count++;
				}
				// DecodeOpenSshKey passes a 32-byte key and a 16-byte iv, so the two ranges don't
				// overlap.
				Array.Copy(output, 0, key, 0, key.Length);
				Array.Copy(output, 32, iv, 0, iv.Length);
			}
		}

		/// <summary>
		/// Parses an openssh-key-v1 private key: magic, cipher and KDF names, KDF options, the
		/// public key, then the private section. RSA, DSA and ecdsa-sha2-nistp256 private values
		/// become keys; ssh-ed25519 or any other type leaves key null, which DecodeKeyData reports
		/// as an unknown format. OpmlException passes through, and other exceptions are rewrapped
		/// with the "Failed to decode OpenSSH private key" prefix.
		/// </summary>
		private static KeyBase DecodeOpenSshKey(byte[] data, string passphrase, string keyName)
		{
			object key = null;
			try
			{
				// For the "none" KDF, salt stays empty and rounds stays 0; cipherKey and iv are
				// sized for the 32-byte key and 16-byte IV the derivation fills.
				byte[] salt = new byte[0];
				byte[] cipherKey = new byte[32];
				byte[] iv = new byte[16];
				int rounds = 0;
				ByteBuffer buffer = new ByteBuffer(data);
				string magic = (string)buffer.P();
				if (!PemEncodingHelper.EqualsIgnoreCase(magic, OpenSshMagic))
				{
					throw new OpmlException("Error decoding MAGIC.");
				}
				// When the KDF is bcrypt the private section is decrypted with the derived 32-byte
				// key and 16-byte IV, as AES-CTR for "aes256-ctr" and otherwise as AES-CBC.
				string cipherName = buffer.Be();
				string kdfName = buffer.Be();
				// For "none", the KDF options field is consumed as one value; otherwise the
				// options are taken as a length, the salt and the round count.
				if (PemEncodingHelper.EqualsIgnoreCase(kdfName, "none"))
				{
					buffer.Be();
				}
				else
				{
					buffer.BB();
					salt = buffer.ReadPayload();
					rounds = buffer.BB();
				}
				// These two values stand where the layout puts the key count and the public key
				// blob length; neither value is used.
				buffer.BB();
				buffer.BB();
				DeriveBcryptKey(passphrase, kdfName, salt, rounds, cipherKey, iv);
				// The public key fields are skipped by type so the buffer reaches the private
				// section length; an unlisted type skips nothing after its name.
				string publicKeyType = buffer.Be();
				if (PemEncodingHelper.EqualsIgnoreCase(publicKeyType, "ssh-rsa"))
				{
					buffer.ReadPayload();
					buffer.ReadPayload();
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(publicKeyType, "ssh-dss"))
				{
					buffer.ReadPayload();
					buffer.ReadPayload();
					buffer.ReadPayload();
					buffer.ReadPayload();
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(publicKeyType, "ecdsa-sha2-nistp256"))
				{
					buffer.Be();
					buffer.ReadPayload();
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(publicKeyType, "ssh-ed25519"))
				{
					buffer.ReadPayload();
				}
				// Length of the private section, used as the ciphertext length when the section is
				// decrypted.
				int encryptedLength = buffer.BB();
				if (PemEncodingHelper.EqualsIgnoreCase(kdfName, "bcrypt"))
				{
					SymmetricAlgorithm aes = null;
					try
					{
						// A failure to create the AES algorithm becomes an OpmlException carrying
						// the original message.
						aes = CryptoHelper.CreateSymmetricAlgorithm("aes") as SymmetricAlgorithm;
					}
					catch (Exception ex)
					{
						throw new OpmlException(271, OpmlException.GetErrorText(ex));
					}
					byte[] plain;
					if (PemEncodingHelper.EqualsIgnoreCase(cipherName, "aes256-ctr"))
					{
						plain = DecryptCtr(aes, cipherKey, iv, buffer.yq(encryptedLength));
					}
					else
					{
						CryptoHelper.SetCipherMode(aes, CipherMode.CBC);
						CryptoHelper.SetPaddingMode(aes, PaddingMode.None);
						ICryptoTransform decryptor = (ICryptoTransform)MemoryBufferStream.CreateDecryptorTransform<SymmetricAlgorithm>(aes, cipherKey, iv, 107, 38);
						// No padding is removed; the private section's length is expected to be a
						// whole number of AES blocks.
						plain = decryptor.TransformFinalBlock(buffer.yq(encryptedLength), 0, encryptedLength);
					}
					// The decrypted bytes are written back into the buffer so the reads below
					// parse the plain text.
					buffer.HasValidTerminator();
					buffer.r(plain, 0, plain.Length);
				}
				// In the openssh-key-v1 layout the private section opens with two check integers;
				// both are read and their values are not used.
				buffer.BB();
				buffer.BB();
				string keyType = buffer.Be();
				if (PemEncodingHelper.EqualsIgnoreCase(keyType, "ssh-rsa"))
				{
					// Fields are read in the OpenSSH private RSA order n, e, d, iqmp, p, q; DP and
					// DQ stay null.
					key = new RsaKeyFromParameters(new RSAParameters
					{
						Modulus = buffer.ReadPayload(),
						Exponent = buffer.ReadPayload(),
						D = buffer.ReadPayload(),
						InverseQ = buffer.ReadPayload(),
						P = buffer.ReadPayload(),
						Q = buffer.ReadPayload()
					}, keyName);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(keyType, "ssh-dss"))
				{
					// DSA private fields come in the order p, q, g, y, x.
					key = new DsaParams(new DSAParameters
					{
						P = buffer.ReadPayload(),
						Q = buffer.ReadPayload(),
						G = buffer.ReadPayload(),
						Y = buffer.ReadPayload(),
						X = buffer.ReadPayload()
					}, keyName);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(keyType, "ecdsa-sha2-nistp256"))
				{
					// Three fields follow the key type here: the curve name, the public point and
					// the private value, which BigNumber2 takes with sign 1.
					string curveName = (string)yi.j(buffer.Be());
					EcPoint point = yi.r(buffer.ReadPayload(), curveName) as EcPoint;
					BigNumber2 privateValue = new BigNumber2(1, buffer.ReadPayload());
					key = new ConnectionSetup(curveName, point, privateValue, keyName);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(keyType, "ssh-ed25519"))
				{
					// Ed25519 fields are consumed, but no key is built, so the method returns null
					// for this type.
					buffer.ReadPayload();
					buffer.ReadPayload();
					buffer.ReadPayload();
				}
			}
			catch (OpmlException)
			{
				throw;
			}
			catch (CryptographicException ex)
			{
				throw new OpmlException(271, "Failed to decode OpenSSH private key: " + OpmlException.GetErrorText(ex));
			}
			catch (Exception ex)
			{
				throw new OpmlException(271, "Failed to decode OpenSSH private key: " + OpmlException.GetErrorText(ex));
			}
			return key as KeyBase;
		}

		/// <summary>
		/// Runs AES-CTR with an ECB encryptor. Each 16-byte step encrypts the counter block, XORs
		/// it with up to 16 input bytes, then adds one to the counter as a 128-bit big-endian
		/// number. The counter is a clone, so the caller's iv is unchanged, and a final partial
		/// block uses only as many keystream bytes as remain. Mode and Padding are changed on the
		/// aes object passed in.
		/// </summary>
		private static byte[] DecryptCtr(SymmetricAlgorithm aes, byte[] key, byte[] iv, byte[] data)
		{
			aes.Mode = CipherMode.ECB;
			aes.Padding = PaddingMode.None;
			byte[] counter = (byte[])iv.Clone();
			byte[] block = new byte[16];
			byte[] output = new byte[data.Length];
			// ECB doesn't use an IV, so the zero array here has no effect on the output.
			using (ICryptoTransform encryptor = aes.CreateEncryptor(key, new byte[16]))
			{
				for (int i = 0; i < data.Length; i += 16)
				{
					encryptor.TransformBlock(counter, 0, 16, block, 0);
					for (int j = 0; j < 16 && i + j < data.Length; j++)
					{
						output[i + j] = (byte)(data[i + j] ^ block[j]);
					}
					// Carry loop: bytes are incremented from the last one upward, stopping at the
					// first that doesn't wrap to 0. Example: a counter ending 00 FF becomes one
					// ending 01 00.
					for (int k = 15; k >= 0 && ++counter[k] == 0; k--)
					{
					}
				}
			}
			return output;
		}

		/// <summary>
		/// Decodes a PKCS#8 PrivateKeyInfo, first decrypting an EncryptedPrivateKeyInfo when
		/// encrypted is true. Only PBES2 with PBKDF2 and DES-EDE3-CBC are accepted; the algorithm
		/// OID of the decrypted structure then picks the RSA, DSA or EC decoder. decodeText only
		/// adds an EnsureLeadingZero pass, and the one caller passes false.
		/// </summary>
		private static KeyBase DecodePkcs8Key(byte[] data, bool decodeText, bool encrypted, string passphrase, string keyName)
		{
			object key = null;
			try
			{
				if (decodeText)
				{
					data = CertificateHelper.EnsureLeadingZero(data);
				}
				if (encrypted)
				{
					// Paths follow EncryptedPrivateKeyInfo. Element 0 is the algorithm identifier
					// with the PBES2 OID and its parameters, and element 1 is the encrypted data.
					// Under the parameters, element 0 is the PBKDF2 identifier with salt and
					// iteration count, and element 1 is the cipher identifier with its IV.
					BerCodec codec = new BerCodec(data);
					data = codec.OpenSubAt(0).ReadContentAt(1);
					string schemeOid = codec.OpenSubAt(0).OpenSubAt(0).ReadObjectIdString();
					string kdfOid = codec.OpenSubAt(0).OpenSubAt(0).OpenSubAt(1).OpenSubAt(0).ReadObjectIdString();
					BerCodec kdfParameters = codec.OpenSubAt(0).OpenSubAt(0).OpenSubAt(1).OpenSubAt(0).OpenSubAt(1);
					byte[] salt = (byte[])kdfParameters.ReadContent();
					int iterations = kdfParameters.ReadInteger();
					BerCodec cipherParameters = codec.OpenSubAt(0).OpenSubAt(0).OpenSubAt(1).OpenSubAt(1);
					string cipherName = cipherParameters.ReadObjectIdString();
					byte[] iv = (byte[])cipherParameters.ReadContent();
					// 1.2.840.113549.1.5.12 is PBKDF2 and 1.2.840.113549.1.5.13 is PBES2; a
					// mismatch in either rejects the key.
					if (!XmlName.AreEqual<string, string>(kdfOid, "1.2.840.113549.1.5.12", 485, 402) || !XmlName.AreEqual<string, string>(schemeOid, "1.2.840.113549.1.5.13", 839, 816))
					{
						throw new OpmlException(271, "Failed to decode PKCS8 private key: we only support pkcs5PBKDF2 & pkcs5PBES2.");
					}
					// 1.2.840.113549.3.7 is des-ede3-cbc.
					if (!XmlName.AreEqual<string, string>(cipherName, "1.2.840.113549.3.7", 882, 773))
					{
						throw new OpmlException(271, "Failed to decode PKCS8 private key: we only support DES-EDE3-CBC encryption schema.");
					}
					cipherName = "DES-EDE3-CBC";
					// data is replaced by the result of CertificateHelper.v, given the passphrase,
					// cipher name, salt, "hmacsha1", the iteration count and the IV.
					data = CertificateHelper.v(data, passphrase, cipherName, salt, false, "hmacsha1", iterations, iv);
				}
				// In PrivateKeyInfo, element 0 is the version and element 1 the algorithm
				// identifier, so OpenSubAt(1) reaches the OID; it is compared with rsaEncryption,
				// id-dsa and id-ecPublicKey in that order.
				BerCodec info = new BerCodec(data);
				info.ExtractContent();
				string algorithmOid = info.OpenSubAt(1).ReadObjectIdString();
				if (XmlName.AreEqual<string, string>(algorithmOid, "1.2.840.113549.1.1.1", 669, 746))
				{
					key = new EncryptedRsaKey(data, keyName);
				}
				else if (XmlName.AreEqual<string, string>(algorithmOid, "1.2.840.10040.4.1", 462, 441))
				{
					key = new DsaKeyAsn1(data, keyName);
				}
				else if (XmlName.AreEqual<string, string>(algorithmOid, "1.2.840.10045.2.1", 668, 747))
				{
					key = new TextBoxScrollSetter(data, keyName);
				}
				else
				{
					throw new OpmlException(271, AtomFeed.ConcatValues<string, string>("Cannot open certificate store: unknown algorithm OID: ", algorithmOid, 1017, 960));
				}
			}
			catch (OpmlException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new OpmlException(271, "Failed to decode PKCS8 private key: " + OpmlException.GetErrorText(ex));
			}
			return key as KeyBase;
		}

		/// <summary>
		/// Decodes a SubjectPublicKeyInfo, whose first element is the algorithm identifier, by the
		/// same three OIDs. An unknown OID throws with the OID in the message; other failures are
		/// wrapped with the "Failed to decode public key" prefix.
		/// </summary>
		private static KeyBase DecodePublicKey(byte[] data, string keyName)
		{
			object key = null;
			try
			{
				BerCodec info = new BerCodec(data);
				info.ExtractContent();
				string algorithmOid = info.OpenSubAt(0).ReadObjectIdString();
				if (XmlName.AreEqual<string, string>(algorithmOid, "1.2.840.113549.1.1.1", 388, 499))
				{
					key = new RsaKeyAsn1(data, keyName);
				}
				else if (XmlName.AreEqual<string, string>(algorithmOid, "1.2.840.10040.4.1", 678, 721))
				{
					key = new DsaPrivateKeyAsn1(data, keyName);
				}
				else if (XmlName.AreEqual<string, string>(algorithmOid, "1.2.840.10045.2.1", 682, 733))
				{
					key = new DirectoryFactory(data, keyName);
				}
				else
				{
					throw new OpmlException(271, AtomFeed.ConcatValues<string, string>("Cannot open certificate store: unknown algorithm OID: ", algorithmOid, 48, 9));
				}
			}
			catch (OpmlException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new OpmlException(271, "Failed to decode public key: " + OpmlException.GetErrorText(ex));
			}
			return key as KeyBase;
		}

		/// <summary>
		/// BuildCertificate uses issuer and serial only when both are non-empty; otherwise it falls
		/// back to subject matching with an empty subject.
		/// </summary>
		public virtual TableInfo2 FindCertificate(string issuer, string serialNumber)
		{
			return BuildCertificate(issuer, serialNumber, "", (byte[])null);
		}

		public virtual TableInfo2 FindCertificate(string subject, byte[] publicKey)
		{
			return BuildCertificate("", "", subject, publicKey);
		}

		/// <summary>
		/// Finds a certificate entry and describes it in a TableInfo2, unless KeyBytes is set; then
		/// the profile describes the loaded key and the matched entry is ignored. It throws only
		/// when nothing matched and Key is null, and it leaves ExportedData holding the profile's
		/// data.
		/// </summary>
		protected internal virtual TableInfo2 BuildCertificate(string issuer, string serialNumber, string subject, byte[] publicKey)
		{
			SignerEntry found = null;
			for (int i = 0; i < Entries.ItemCount(); i++)
			{
				SignerEntry entry = (SignerEntry)Entries.GetItemAt(i);
				// Issuer and serial mode: the GetSubjectName value must equal issuer, and both
				// serial texts must match after GeneralSettings.A. The loop doesn't break, so the
				// last matching entry wins.
				if (StringLengthHelper.LengthOf<string>(issuer, 19, 48) > 0 && StringLengthHelper.LengthOf<string>(serialNumber, 203, 232) > 0)
				{
					string entryIssuer = GetSubjectName(entry.SignerCertificate);
					string entrySerial = GetThumbprint(entry.SignerCertificate);
					if (XmlName.AreEqual<string, string>(entryIssuer, issuer, 776, 895) && XmlName.AreEqual<string, string>(GeneralSettings.A<string>(entrySerial, '͋', 789), GeneralSettings.A<string>(serialNumber, 'ȥ', 635), 758, 641))
					{
						found = entry;
					}
				}
				else
				{
					string entrySubject = GetCommonName(entry.SignerCertificate);
					// Subject mode, strongest match first: "*" takes the first entry, an exact or
					// FormatSubjectName match ends the search, and a case-insensitive substring
					// match is kept only if nothing was found yet.
					if (XmlName.AreEqual<string, string>(subject, "*", 57, 78))
					{
						found = entry;
						break;
					}
					if (PemEncodingHelper.EqualsIgnoreCase(entrySubject, subject) || PemEncodingHelper.EqualsIgnoreCase(CertificateHelper.FormatSubjectName(entrySubject), CertificateHelper.FormatSubjectName(subject)))
					{
						found = entry;
						break;
					}
					// Example: subject "server" matches an entry named "Server01" once both are
					// lower-cased, provided no entry was chosen before.
					if (found == null && (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(FileServer.ToLowerText<string>(entrySubject, 975, 'σ'), FileServer.ToLowerText<string>(subject, 672, 'ʬ'), 234, 'Á') > -1 || nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(FileServer.ToLowerText<string>(CertificateHelper.FormatSubjectName(entrySubject), 11, '\u0007'), CertificateHelper.FormatSubjectName(FileServer.ToLowerText<string>(subject, 256, 'Č')), 93, 'v') > -1))
					{
						found = entry;
					}
					// A public key byte match overrides any earlier choice and doesn't stop the
					// loop, so the last entry with equal bytes wins.
					if (PemEncodingHelper.BytesEqual(publicKey, GetPublicKeyBytes(entry.SignerCertificate)))
					{
						found = entry;
					}
				}
			}
			TableInfo2 profile = new TableInfo2();
			// Key-based profile: the tag comes from the algorithm id (1 RSA, 2 DSA, 3 EC), and
			// MD5, SHA-1 and SHA-256 hashes are taken over the key bytes.
			if (KeyBytes != null && KeyBytes.Length > 0)
			{
				profile.SetData(KeyBytes);
				if (Key.GetAlgorithmId() == 1)
				{
					profile.SetTag("RSA_RSA");
				}
				else if (Key.GetAlgorithmId() == 2)
				{
					profile.SetTag("X957_DSA");
				}
				else if (Key.GetAlgorithmId() == 3)
				{
					profile.SetTag("IdEcPublicKey");
				}
				byte[] encoded;
				MatchEnumerator match = (MatchEnumerator)CertificateHelper.PemBlockRegex.S(PemEncodingHelper.DecodeAsciiOrLatin1(KeyBytes));
				// KeyBytes that don't match a PEM block go through EnsureLeadingZero; PEM text is
				// passed to CertificateHelper.Bk instead.
				if (!match.IsDone())
				{
					encoded = (byte[])CertificateHelper.EnsureLeadingZero(KeyBytes);
				}
				else
				{
					encoded = (byte[])CertificateHelper.Bk(KeyBytes);
				}
				profile.SetCategory(CertificateHelper.ComputeHash("MD5", encoded));
				profile.SetAlias(CertificateHelper.ComputeHash("SHA1", encoded));
				profile.SetDescription(CertificateHelper.ComputeHash("SHA256", encoded));
				if (Key != null)
				{
					profile.SetVersion(Key.KeySize());
				}
			}
			else
			{
				// Certificate-based profile: Alias is updated here as a side effect, and the three
				// hashes cover the bytes GetPublicKeyBytes returns.
				if (found != null)
				{
					Alias = GetCommonName(found.SignerCertificate);
					byte[] certificateBytes = GetPublicKeyBytes(found.SignerCertificate);
					profile.SetData(certificateBytes);
					profile.SetName(FormatNotBefore(found.SignerCertificate));
					profile.SetLabel(FormatNotAfter(found.SignerCertificate));
					profile.SetOptions(GetExtensions(found.SignerCertificate));
					profile.SetLocation(GetSubjectName(found.SignerCertificate));
					profile.SetComment(found.SubjectName);
					profile.SetTag(GetAlgorithmName(found.SignerCertificate));
					profile.SetVersion(GetKeyLength(found.SignerCertificate));
					profile.SetCaption(GetThumbprint(found.SignerCertificate));
					profile.SetSummary(GetFingerprint(found.SignerCertificate));
					profile.SetNote(Alias);
					profile.SetCategory(CertificateHelper.ComputeHash("MD5", certificateBytes));
					profile.SetAlias(CertificateHelper.ComputeHash("SHA1", certificateBytes));
					profile.SetDescription(CertificateHelper.ComputeHash("SHA256", certificateBytes));
					profile.SetPrefix(GetVersion(found.SignerCertificate));
					profile.SetSuffix(found.FriendlyName);
					profile.SetEnabled(found.IsSelected);
				}
				else if (Key == null)
				{
					throw new OpmlException(272, "Cannot find specified certificate.");
				}
			}
			ExportedData = profile.GetData();
			return profile;
		}

		public virtual void RemoveCertificates(string subject)
		{
			throw new OpmlException(SessionBase.r, "Not implemented.");
		}

		/// <summary>
		/// These bytes are what caller-supplied public keys are compared with and what is written
		/// out as CERTIFICATE data.
		/// </summary>
		protected internal byte[] GetPublicKeyBytes(CertificateChoice certificate)
		{
			return (byte[])PemEncodingHelper.CopyBytesOrEmpty(certificate.W());
		}

		/// <summary>
		/// Both validity dates are converted by CertificateHelper.Y and formatted with day,
		/// abbreviated month, four-digit year and 24-hour time.
		/// </summary>
		protected internal string FormatNotBefore(CertificateChoice certificate)
		{
			DateTime notBefore = CertificateHelper.Y(certificate.Certificate.u.E.i.x, certificate.Certificate.u.E.i.U);
			return DateValue.FormatWith(notBefore, "dd-MMM-yyyy HH:mm:ss");
		}

		protected internal string FormatNotAfter(CertificateChoice certificate)
		{
			DateTime notAfter = CertificateHelper.Y(certificate.Certificate.u.E.x.x, certificate.Certificate.u.E.x.U);
			return DateValue.FormatWith(notAfter, "dd-MMM-yyyy HH:mm:ss");
		}

		/// <summary>
		/// Returns an empty list when the certificate's extensions flag isn't set.
		/// </summary>
		protected internal EntryList GetExtensions(CertificateChoice certificate)
		{
			if (certificate.Certificate.u.dct.M)
			{
				ExtensionCollection extensions = new ExtensionCollection();
				extensions.t(certificate.Certificate.u.dct.r);
				return (EntryList)CertificateHelper.ConvertAttributes(extensions);
			}
			return new EntryList();
		}

		protected internal string GetSubjectName(CertificateChoice certificate)
		{
			return CertificateHelper.S(certificate.Certificate.u.I.Q) as string;
		}

		protected internal static string GetSerial(CertificateChoice certificate)
		{
			return CertificateHelper.ExportPublicKeyPem(certificate.Certificate.u.U) as string;
		}

		protected internal string GetAlgorithmName(CertificateChoice certificate)
		{
			return CertificateHelper.GetPublicKeyAlgorithmName(certificate.Certificate.u.U) as string;
		}

		protected internal int GetKeyLength(CertificateChoice certificate)
		{
			return CertificateHelper.Bh(certificate.Certificate.u.U);
		}

		/// <summary>
		/// Reads the bytes in certificate.Certificate.u.S as a positive number, turns it into text
		/// and pads it on the left with "0" until it has two characters per byte. Example: 3 bytes
		/// and a 4-character text get two zeros, giving 6 characters.
		/// </summary>
		protected internal string GetThumbprint(CertificateChoice certificate)
		{
			byte[] serial = (byte[])((Asn1Reader)certificate.Certificate.u.S).Data;
			string hex = GeneralSettings.A<string>(new BigNumber2(1, serial).qy(16), '͡', 831);
			for (int length = StringLengthHelper.LengthOf<string>(hex, 715, 744); length < serial.Length * 2; length++)
			{
				hex = AtomFeed.ConcatValues<string, string>("0", hex, 505, 448);
			}
			return hex;
		}

		protected internal string GetFingerprint(CertificateChoice certificate)
		{
			return CertificateHelper.MapSignatureAlgorithmName(certificate.Certificate.r.X.K as string) as string;
		}

		protected internal static string GetCommonName(CertificateChoice certificate)
		{
			return CertificateHelper.S(certificate.Certificate.u.H.Q) as string;
		}

		/// <summary>
		/// Maps the stored version value 0, 1 or 2 to "V1", "V2" or "V3"; any other value gives
		/// empty text.
		/// </summary>
		protected internal string GetVersion(CertificateChoice certificate)
		{
			string version;
			switch (((EmptyField)(object)certificate.Certificate.u.L.U).n)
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
		/// Returns the key handle when it is a KeyInfo; subject and password are not used, and
		/// without a Key the result is null.
		/// </summary>
		public virtual KeyInfo ExportPrivateKey(string subject, string password)
		{
			object privateKey;
			if (Key != null)
			{
				privateKey = Key.GetKeyHandle();
			}
			else
			{
				privateKey = null;
			}
			return privateKey as KeyInfo;
		}

		/// <summary>
		/// With a Key, its key object is returned no matter what subject and publicKey say; Entries
		/// are searched only when there is no Key.
		/// </summary>
		public virtual KeyData2 ExportPublicKey(string subject, byte[] publicKey)
		{
			object result;
			if (Key != null)
			{
				result = Key.GetKeyObject();
			}
			else
			{
				// found stays null when nothing matches, and null is then returned.
				SignerEntry found = null;
				for (int i = 0; i < Entries.ItemCount(); i++)
				{
					SignerEntry entry = (SignerEntry)Entries.GetItemAt(i);
					// "*" matches every entry, so the last entry is chosen unless something
					// overrides it. An exact common-name match replaces the choice, a substring
					// match counts only if nothing was chosen, and equal public key bytes override
					// all.
					if (XmlName.AreEqual<string, string>(subject, "*", 399, 504))
					{
						found = entry;
					}
					else if (XmlName.AreEqual<string, string>(GetCommonName(entry.SignerCertificate), subject, 988, 939))
					{
						found = entry;
					}
					else if (found == null && nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(GetCommonName(entry.SignerCertificate), subject, 606, 'ɵ') > -1)
					{
						found = entry;
					}
					if (PemEncodingHelper.BytesEqual(publicKey, GetPublicKeyBytes(entry.SignerCertificate)))
					{
						found = entry;
					}
				}
				result = GetPublicKeyData(found != null ? found.SignerCertificate : null);
			}
			return result as KeyData2;
		}

		protected internal KeyData2 GetPublicKeyData(CertificateChoice certificate)
		{
			object publicKey;
			if (certificate == null)
			{
				publicKey = null;
			}
			else
			{
				publicKey = CertificateHelper.ValidatePublicKey(certificate.Certificate.u.U);
			}
			return publicKey as KeyData2;
		}

		/// <summary>
		/// Unlike ExportPublicKey, certificate entries are searched first and Key is used only when
		/// none matches. The key data is encoded and labeled by algorithm through
		/// PemEncodingHelper.z; an algorithm outside the three names leaves the encoded bytes
		/// unlabeled.
		/// </summary>
		public virtual string ExportPublicKeyPem(string subject, byte[] publicKey)
		{
			SignerEntry found = null;
			for (int i = 0; i < Entries.ItemCount(); i++)
			{
				SignerEntry entry = (SignerEntry)Entries.GetItemAt(i);
				// Same matching order as ExportPublicKey: "*" keeps the last entry, exact names
				// and public key bytes override, and substrings only fill an empty choice.
				if (XmlName.AreEqual<string, string>(subject, "*", 8, 127))
				{
					found = entry;
				}
				else if (XmlName.AreEqual<string, string>(GetCommonName(entry.SignerCertificate), subject, 43, 92))
				{
					found = entry;
				}
				else if (found == null && nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(GetCommonName(entry.SignerCertificate), subject, 801, '̊') > -1)
				{
					found = entry;
				}
				if (PemEncodingHelper.BytesEqual(publicKey, GetPublicKeyBytes(entry.SignerCertificate)))
				{
					found = entry;
				}
			}
			byte[] encoded = v;
			object keyData = null;
			string algorithm = "";
			if (found != null && found.SignerCertificate != null)
			{
				keyData = GetPublicKeyData(found.SignerCertificate);
				algorithm = GetAlgorithmName(found.SignerCertificate);
			}
			else if (Key != null)
			{
				keyData = Key.GetKeyObject();
				if (Key.GetAlgorithmId() == 1)
				{
					algorithm = "RSA_RSA";
				}
				else if (Key.GetAlgorithmId() == 2)
				{
					algorithm = "X957_DSA";
				}
				else if (Key.GetAlgorithmId() == 3)
				{
					algorithm = "IdEcPublicKey";
				}
			}
			if ((KeyData2)keyData != null)
			{
				encoded = (byte[])((KeyData2)keyData).EncodeKey();
			}
			if (XmlName.AreEqual<string, string>(algorithm, "RSA_RSA", 907, 1020))
			{
				encoded = PemEncodingHelper.z(encoded, "RSA PUBLIC KEY");
			}
			else if (XmlName.AreEqual<string, string>(algorithm, "X957_DSA", 107, 28))
			{
				encoded = PemEncodingHelper.z(encoded, "DSA PUBLIC KEY");
			}
			else if (XmlName.AreEqual<string, string>(algorithm, "IdEcPublicKey", 748, 667))
			{
				encoded = PemEncodingHelper.z(encoded, "EC PUBLIC KEY");
			}
			return PemEncodingHelper.DecodeDefaultText(encoded);
		}

		/// <summary>
		/// Returns null when there is no Key, and also when any step throws, since every exception
		/// is caught. The PEM label follows GetInvalidHandle, which here equals the key's algorithm
		/// id.
		/// </summary>
		public virtual string ExportPrivateKeyPem(string subject, string password)
		{
			try
			{
				if (Key == null)
				{
					return null;
				}
				object privateKey = Key.GetKeyHandle();
				byte[] encoded = v;
				if ((KeyInfo)privateKey != null)
				{
					encoded = (byte[])((KeyInfo)privateKey).EncodeKey();
				}
				switch (GetInvalidHandle())
				{
				case 1:
					encoded = PemEncodingHelper.z(encoded, "RSA PRIVATE KEY");
					break;
				case 2:
					encoded = PemEncodingHelper.z(encoded, "DSA PRIVATE KEY");
					break;
				case 3:
					encoded = PemEncodingHelper.z(encoded, "EC PRIVATE KEY");
					break;
				}
				return PemEncodingHelper.DecodeDefaultText(encoded);
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// True only when a Key exists and has a key handle; subject is not used, and any exception
		/// gives false.
		/// </summary>
		public virtual bool HasPrivateKeyCertificate(string subject)
		{
			try
			{
				if (Key == null)
				{
					return false;
				}
				return Key.GetKeyHandle() != null;
			}
			catch (Exception)
			{
			}
			return false;
		}

		public virtual string GetKeyContainerName(string subject)
		{
			return "";
		}

		/// <summary>
		/// Reports what the store holds: the key's algorithm id when Key is set, -1 when there are
		/// only certificates, and 0 when it is empty.
		/// </summary>
		public virtual int GetInvalidHandle()
		{
			int keyType;
			if (Key == null)
			{
				if (Entries.ItemCount() > 0)
				{
					keyType = -1;
				}
				else
				{
					keyType = 0;
				}
			}
			else
			{
				keyType = Key.GetAlgorithmId();
			}
			return keyType;
		}

		/// <summary>
		/// Returns the chosen certificate followed by its issuers as CERTIFICATE data. The entry
		/// whose SubjectName equals subject is chosen, the last one if several do; with no match
		/// the first entry is taken, and an empty store gives an empty array.
		/// </summary>
		public virtual ByteSource[] GetCertificateChain(string subject)
		{
			EntryList chain = new EntryList();
			CertificateChoice certificate = null;
			for (int i = 0; i < Entries.ItemCount(); i++)
			{
				SignerEntry entry = (SignerEntry)Entries.GetItemAt(i);
				if (XmlName.AreEqual<string, string>(entry.SubjectName, subject, 994, 917))
				{
					certificate = entry.SignerCertificate;
				}
			}
			if (certificate == null && Entries.ItemCount() > 0)
			{
				certificate = ((SignerEntry)Entries.GetItemAt(0)).SignerCertificate;
			}
			if (certificate != null)
			{
				DavLockEntry.AddAndGetIndex<ArrayList, object>(chain, new ByteSource(PemEncodingHelper.z(GetPublicKeyBytes(certificate), "CERTIFICATE")), '\u038B', 923);
				AppendIssuerChain(certificate, chain);
			}
			return (ByteSource[])chain.ToArray(typeof(ByteSource));
		}

		/// <summary>
		/// Adds issuers one level at a time. An entry whose common name equals this certificate's
		/// GetSubjectName value is added when CertificateHelper.e returns true for the pair, and
		/// the search then continues from that entry. A certificate whose two names are equal ends
		/// the chain, and a candidate that throws CryptographicException is skipped.
		/// </summary>
		private void AppendIssuerChain(CertificateChoice certificate, EntryList chain)
		{
			string subject = GetCommonName(certificate);
			string issuer = GetSubjectName(certificate);
			if (XmlName.AreEqual<string, string>(subject, issuer, 258, 373))
			{
				return;
			}
			for (int i = 0; i < Entries.ItemCount(); i++)
			{
				SignerEntry entry = (SignerEntry)Entries.GetItemAt(i);
				string entrySubject = GetCommonName(entry.SignerCertificate);
				if (XmlName.AreEqual<string, string>(issuer, entrySubject, 865, 790))
				{
					ByteSource issuerCertificate = new ByteSource(PemEncodingHelper.z(GetPublicKeyBytes(entry.SignerCertificate), "CERTIFICATE"));
					try
					{
						if (CertificateHelper.e(certificate.Certificate, issuerCertificate))
						{
							DavLockEntry.AddAndGetIndex<ArrayList, object>(chain, issuerCertificate, 'ǫ', 507);
							AppendIssuerChain(entry.SignerCertificate, chain);
							break;
						}
					}
					catch (CryptographicException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Writes every entry to store with its CERTIFICATE data, common name, GetSubjectName value
		/// and serial text, passing false as the last argument.
		/// </summary>
		public virtual void CopyCertificates(CertificateStore2 store)
		{
			for (int i = 0; i < Entries.ItemCount(); i++)
			{
				CertificateChoice certificate = ((SignerEntry)Entries.GetItemAt(i)).SignerCertificate;
				store.WriteCertificateInfo(PemEncodingHelper.z(GetPublicKeyBytes(certificate), "CERTIFICATE"), GetCommonName(certificate), GetSubjectName(certificate), GetThumbprint(certificate), false);
			}
		}

		public virtual void AddCertificate(string subject, int keyLength, int validity, int flags, ByteSource issuer, TableInfo2 profile, EntryList extensions, string algorithm, int serial, string friendlyName)
		{
			throw new OpmlException(SessionBase.r, "Functionality not available");
		}

		public virtual byte[] ExportPfx(string password)
		{
			throw new OpmlException(SessionBase.r, "Functionality not available");
		}

		public virtual void ImportPfx(string path, string password, string subject, int flags)
		{
			throw new OpmlException(SessionBase.r, "Functionality not available");
		}

		public virtual void InstallCspKeyCertificate(byte[] data, string password, string subject, int flags)
		{
			throw new OpmlException(SessionBase.r, "Functionality not available");
		}

		public virtual void AddPrivateKeyCertificate(string subject, int keyLength, int validity, int flags, ByteSource issuer, TableInfo2 profile, EntryList extensions, string algorithm, int serial, string friendlyName)
		{
			throw new OpmlException(SessionBase.r, "Functionality not available");
		}

		public virtual string CreateCertificateRequest(byte[] data, long serial, int keyLength, int flags, string algorithm)
		{
			throw new OpmlException(SessionBase.r, "Functionality not available");
		}

		public virtual IntPtr GetHandle()
		{
			throw new OpmlException(SessionBase.r, "Functionality not available");
		}

		public virtual void SetHandle(IntPtr handle)
		{
			throw new OpmlException(SessionBase.r, "Functionality not available");
		}
	}
}

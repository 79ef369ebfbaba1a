/*
 * Loads keys and certificates from a byte payload and then answers lookups against what was
 * loaded. The format code chooses the reader: PEM blocks, raw certificates, SSH public keys, PPK
 * or XML key markup. Notify stores the password and format, then LoadStore appends
 * CertificateEntry items to entries and sets currentKey. When a load yields a key but no
 * certificate, a self-signed certificate is made for that key. BuildCredentials, Prepare, Hash,
 * ReadColumns and Open search entries by issuer and serial, by subject text or by exact
 * certificate bytes, while Resolve, Translate, Exists and GetStatus report on currentKey. Notify
 * must run before any lookup, and generation, export and handle operations throw error 702.
 */
using System;
using BigNumber = Asn1Codec.BigNumber;

namespace SqlFunctions
{
	/// <summary>
	/// entries and currentKey are instance state shared by every method. entries only grows, while
	/// currentKey is replaced by each key parsed, so after several loads every certificate remains
	/// but only the last key is kept.
	/// </summary>
	internal class CertificateStore : SessionBase, IConnectionManager
	{
		/// <summary>
		/// The last key parsed by LoadStore, or null if no key block has been read. Its GetKeyType
		/// values 1, 2 and 3 are mapped to the RSA_RSA, X957_DSA and IdEcPublicKey names in
		/// BuildCredentials and Hash.
		/// </summary>
		protected internal AsymmetricKeyBase currentKey = null;
		/// <summary>
		/// Passed unchanged to every key constructor. Nothing in this class assigns it after
		/// construction.
		/// </summary>
		protected internal string label = "";
		/// <summary>
		/// Set by Notify before LoadStore runs. Whether it is empty also decides if an unlabeled
		/// PEM block is treated as PRIVATE or PUBLIC.
		/// </summary>
		protected internal string passphrase = "";
		/// <summary>
		/// Holds CertificateEntry objects in load order. The lookup methods scan it front to back,
		/// and the position of an entry decides which match is kept.
		/// </summary>
		protected internal NodeList entries = new NodeList();
		/// <summary>
		/// Overwritten by BuildCredentials with the subject of the certificate it found.
		/// </summary>
		protected internal string comment = "";
		protected internal int formatCode = 0;
		protected internal byte[] encodedResult = EmptyBytes;
		protected internal byte[] publicKeyBlob = EmptyBytes;
		/// <summary>
		/// Non-empty only after a public key was loaded. It holds ByteUtils.wy of the whole matched
		/// PEM block (not just its body), or the decoded SSH key bytes for formats 10 and 13. When
		/// it is set, BuildCredentials reports on the key instead of any certificate.
		/// </summary>
		protected internal byte[] publicKeyData = EmptyBytes;
		/// <summary>
		/// Set only for the format codes that go through ReadAllFileBytes, to the text that was
		/// passed in. Disconnect clears it.
		/// </summary>
		protected internal string loadedText = null;
		protected internal CertificateStore() : base(new object())
		{
		}
		/// <summary>
		/// The passphrase and format must be stored before LoadStore runs, because LoadStore reads
		/// passphrase from the field and not from a parameter. Nothing is reset first, so each call
		/// adds to the entries already loaded.
		/// </summary>
		public virtual void Notify(int format, byte[] data, string password)
		{
			passphrase = password;
			formatCode = format;
			LoadStore(format, data);
		}
		/// <summary>
		/// Clears only loadedText. entries, currentKey and publicKeyData stay loaded.
		/// </summary>
		public virtual void Disconnect()
		{
			this.loadedText = null;
		}
		/// <summary>
		/// Converts data to text and may replace it with bytes from ReadAllFileBytes. PEM blocks
		/// are tried first for any format; only when no PEM block matches does a format-specific
		/// reader run.
		/// </summary>
		private void LoadStore(int format, byte[] data)
		{
			string text = ByteUtils.ww(data);
			// Codes 6, 8, 13, 14 and 16 pass the text to ReadAllFileBytes and continue with the
			// bytes it returns. Their partner codes 7, 9, 10, 15 and 17, and all other codes,
			// parse the payload itself.
			switch (format)
			{
				case 6:
				case 8:
				case 13:
				case 14:
				case 16:
				{
					this.loadedText = text;
					data = CertificateKeyConverter.ReadAllFileBytes(text);
					text = ByteUtils.R(data);
					break;
				}
			}
			// This early return leaves entries and currentKey as they were and adds no self-signed
			// entry.
			if (ByteUtils.wk(text))
			{
				return;
			}
			// Count taken before parsing and compared at the end to tell whether this call added a
			// certificate. Certificates from earlier calls therefore do not stop a self-signed
			// entry from being made for a new key.
			int entryCount = entries.C();
			RegexReplacer match = CertificateKeyConverter.PemBlockRegex.Match(text);
			string block, blockLabel, pemType, keyKind, headers, body;
			if (match.HasMatch())
			{
				// Each matched PEM block is handled in turn. Certificate blocks are appended; any
				// other block is parsed as a key and replaces currentKey, so with several key
				// blocks the last one wins.
				do
				{
					block = match.GetGroupValue(0);
					blockLabel = match.GetGroupValue(3);
					pemType = match.GetGroupValue(5);
					keyKind = match.GetGroupValue(7);
					headers = match.GetGroupValue(8);
					body = match.GetGroupValue(9);
					// A block with an empty group 3 gets its type from the format. Codes 6 to 9
					// reject it, and 10 and 13 build pemType from the regex key kind, so kind
					// PUBLIC gives SSH2 PUBLIC. keyKind is overwritten only after pemType is
					// built, and then follows the passphrase.
					if (blockLabel == null || !(blockLabel.Length > 0))
					{
						switch (format)
						{
							case 6:
							case 7:
							case 8:
							case 9:
							{
								throw new AuthException(271, "Cannot open certificate store: public key encoding method is unknown.");
							}

							case 10:
							case 13:
							{
								pemType = "SSH2 " + keyKind;
								break;
							}
						}
						if (passphrase != null && passphrase.Length > 0)
						{
							keyKind = "PRIVATE";
						}
						else
						{
							keyKind = "PUBLIC";
						}
					}
					// Only blocks with a label can become certificate entries. The body is
					// decoded, passed through PrependZeroIfNeeded and parsed, and the entry's
					// localKeyId is the formatted subject.
					if (blockLabel != null && ByteUtils.S(blockLabel, "CERTIFICATE"))
					{
						CertificateEntry entry = new CertificateEntry();
						entry.certificate = ParseCertificate(CertificateKeyConverter.PrependZeroIfNeeded(ByteUtils.wy(body)));
						entry.localKeyId = GetSubject(entry.certificate);
						entries.Add(entry);
					}
					else
					{
						// For a PUBLIC block the whole matched block, headers and delimiters
						// included, is kept in publicKeyData. A PRIVATE block leaves publicKeyData
						// unchanged.
						if (ByteUtils.S(keyKind, "PUBLIC"))
						{
							this.publicKeyData = ByteUtils.wy(block);
						}
						currentKey = ParsePemKeyText(body, passphrase, headers, keyKind, pemType, label);
					}
				}
				while (match.MoveNext());
			}
			else
			{
				// No PEM block matched, so the format code alone picks the reader. Each branch
				// either appends an entry, sets currentKey or throws AuthException 271.
				if (format == 8 || format == 9)
				{
					// A decoding AuthException is rethrown as Invalid certificate, with the
					// original exception passed to the new AuthException.
					try
					{
						CertificateEntry entry = new CertificateEntry();
						entry.certificate = ParseCertificate(CertificateKeyConverter.PrependZeroIfNeeded(data));
						entry.localKeyId = GetSubject(entry.certificate);
						entries.Add(entry);
					}
					catch (AuthException ex)
					{
						throw new AuthException(ex, 271, "Invalid certificate.");
					}
				}
				else
				{
					if (format == 13 || format == 10)
					{
						// If the SSH public key pattern matches, the text of group 6 goes through
						// ByteUtils.wD and replaces data; otherwise the raw bytes are used as they
						// are. Either way the bytes are parsed as SSH2 PUBLIC with no password or
						// headers.
						match = CertificateKeyConverter.SshPublicKeyRegex.Match(text);
						if (match.HasMatch())
						{
							text = match.GetGroupValue(6);
							data = ByteUtils.wD(text);
						}
						this.publicKeyData = data;
						currentKey = ParsePemKey(data, "", "", "PUBLIC", "SSH2 PUBLIC", label);
					}
					else
					{
						if (format == 14 || format == 15)
						{
							// A PPK payload must match PuttyKeyRegex, and the whole match is
							// handed to ReadPuttyKey.
							match = CertificateKeyConverter.PuttyKeyRegex.Match(text);
							if (match.HasMatch())
							{
								currentKey = ReadPuttyKey(match, passphrase, label);
							}
							else
							{
								throw new AuthException(271, "Cannot open certificate store: PPK encoding method is unknown.");
							}
						}
						else
						{
							if (format == 16 || format == 17)
							{
								// The text is parsed as markup only if one of these element names
								// occurs in it. CollectXmlItems adds certificates straight into
								// entries and returns keys separately. Certificates alone are
								// enough to succeed.
								if (text.IndexOf("DSAKeyValue") >= 0 || text.IndexOf("RSAKeyValue") >= 0 || text.IndexOf("X509Data") >= 0)
								{
									MarkupParser parser = new MarkupParser(null, new object());
									parser.SetBuildDomTree(true);
									parser.AppendText(text);
									NodeList keys = new NodeList();
									CollectXmlItems(parser.currentNode, label, entries, keys);
									if (entries.C() <= 0 && keys.C() <= 0)
									{
										throw new AuthException(271, "Cannot open certificate store: XML encoding method is unknown.");
									}
									if (keys.C() > 0)
									{
										// Keys are collected in document order, so the first key
										// element becomes currentKey.
										currentKey = (AsymmetricKeyBase)keys.f(0);
									}
								}
								else
								{
									throw new AuthException(271, "Cannot open certificate store: XML encoding method is unknown.");
								}
							}
							else
							{
								// Codes 6 and 7 accept a raw certificate. A decoding AuthException
								// is replaced by a generic store error that does not carry the
								// original exception. Other unlisted codes, such as 11, fail with
								// the same message.
								if (format == 7 || format == 6)
								{
									try
									{
										CertificateEntry entry = new CertificateEntry();
										entry.certificate = ParseCertificate(CertificateKeyConverter.PrependZeroIfNeeded(data));
										entry.localKeyId = GetSubject(entry.certificate);
										entries.Add(entry);
									}
									catch (AuthException)
									{
										string message = "Cannot open certificate store: could not read store data.";
										throw new AuthException(271, message);
									}
								}
								else
								{
									string message = "Cannot open certificate store: could not read store data.";
									throw new AuthException(271, message);
								}
							}
						}
					}
				}
			}
			// When this call added no certificate but produced a key with parameters, a
			// self-signed certificate is created and flagged hasKey. This gives subject, chain and
			// byte lookups an entry to work with. A key whose GetKeyParameters is null gets no
			// entry.
			if (entries.C() == entryCount && currentKey != null && currentKey.GetKeyParameters() != null)
			{
				CertificateEntry entry = new CertificateEntry();
				entry.certificate = CreateSelfSignedCertificate(currentKey);
				entry.localKeyId = GetSubject(entry.certificate);
				entry.hasKey = true;
				entries.Add(entry);
			}
		}
		/// <summary>
		/// Key type 2 uses the DSA parameter builder, type 3 the EC builder, and every other type
		/// the RSA builder. The subject is CN=pem_key_ followed by ByteUtils.l(), with hash name
		/// SHA1. A CryptographicException from BuildSignedCertificate is wrapped in AuthException.
		/// </summary>
		private static CertificateChoice CreateSelfSignedCertificate(AsymmetricKeyBase key)
		{
			CertificateChoice certificate = new CertificateChoice();
			object parameters = null;
			if (key.GetKeyType() == 2)
			{
				parameters = CertificateKeyConverter.BuildDsaParameters((IRecordView)(object)key.GetKeyParameters(), (IRecordDescriber)(object)key.GetEngine());
			}
			else
			{
				if (key.GetKeyType() == 3)
				{
					parameters = CertificateKeyConverter.BuildEcParameters((IRowSource)(object)key.GetKeyParameters(), (IRowEnumerable)(object)key.GetEngine());
				}
				else
				{
					parameters = CertificateKeyConverter.BuildRsaParameters((IRecordCollection)(object)key.GetKeyParameters(), (IRowCommand)(object)key.GetEngine());
				}
			}
			try
			{
				certificate.PlainCertificate = CertificateKeyConverter.BuildSignedCertificate(parameters, "CN=pem_key_" + ByteUtils.l(), 1, 0, 365, (CertificateInfo)null, (NodeList)null, "SHA1");
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new AuthException(ex);
			}
			return certificate;
		}
		/// <summary>
		/// Decodes the bytes into a new CertificateChoice. Whatever Decode throws reaches the
		/// caller, which decides how to wrap it.
		/// </summary>
		private static CertificateChoice ParseCertificate(byte[] data)
		{
			CertificateChoice certificate = new CertificateChoice();
			certificate.Decode(data);
			return certificate;
		}
		/// <summary>
		/// Walks the markup tree depth first. X509Data contributes only its first X509Certificate
		/// child, and RSAKeyValue and DSAKeyValue each become one key. Any other element is
		/// recursed into, while children of matched elements are not searched further; a null node
		/// ends that branch.
		/// </summary>
		private static void CollectXmlItems(ElementNode node, string label, NodeList certificates, NodeList keys)
		{
			if (node == null)
			{
				return;
			}
			if (node.MatchesNodeName("X509Data"))
			{
				ElementNode certificateNode = node.FindChild("X509Certificate");
				if (certificateNode != null)
				{
					CertificateEntry entry = new CertificateEntry();
					entry.certificate = ParseCertificate(ByteUtils.n(certificateNode.GetText()));
					entry.localKeyId = GetSubject(entry.certificate);
					certificates.Add(entry);
				}
			}
			else
			{
				if (node.MatchesNodeName("RSAKeyValue"))
				{
					System.Security.Cryptography.RSAParameters rsaParameters = default(System.Security.Cryptography.RSAParameters);
					// Children are matched by name. Unknown names are skipped, and absent ones
					// leave their parameter null, so an empty RSAKeyValue still adds a key whose
					// parameters are all null.
					for (int index = 0; index < node.GetRuntimeTag(); index++)
					{
						ElementNode child = node.GetChildAt(index);
						if (child.MatchesNodeName("Modulus"))
						{
							rsaParameters.Modulus = ByteUtils.n(child.GetText());
						}
						else
						{
							if (child.MatchesNodeName("Exponent"))
							{
								rsaParameters.Exponent = ByteUtils.n(child.GetText());
							}
							else
							{
								if (child.MatchesNodeName("D"))
								{
									rsaParameters.D = ByteUtils.n(child.GetText());
								}
								else
								{
									if (child.MatchesNodeName("P"))
									{
										rsaParameters.P = ByteUtils.n(child.GetText());
									}
									else
									{
										if (child.MatchesNodeName("Q"))
										{
											rsaParameters.Q = ByteUtils.n(child.GetText());
										}
										else
										{
											if (child.MatchesNodeName("InverseQ"))
											{
												rsaParameters.InverseQ = ByteUtils.n(child.GetText());
											}
										}
									}
								}
							}
						}
					}
					keys.Add(new RsaParametersKey(rsaParameters, label));
				}
				else
				{
					if (node.MatchesNodeName("DSAKeyValue"))
					{
						System.Security.Cryptography.DSAParameters dsaParameters = default(System.Security.Cryptography.DSAParameters);
						// Same pattern for DSA: P, Q, G, Y and X are read when present, and other
						// children are ignored.
						for (int index = 0; index < node.GetRuntimeTag(); index++)
						{
							ElementNode child = node.GetChildAt(index);
							if (child.MatchesNodeName("P"))
							{
								dsaParameters.P = ByteUtils.n(child.GetText());
							}
							else
							{
								if (child.MatchesNodeName("Q"))
								{
									dsaParameters.Q = ByteUtils.n(child.GetText());
								}
								else
								{
									if (child.MatchesNodeName("G"))
									{
										dsaParameters.G = ByteUtils.n(child.GetText());
									}
									else
									{
										if (child.MatchesNodeName("Y"))
										{
											dsaParameters.Y = ByteUtils.n(child.GetText());
										}
										else
										{
											if (child.MatchesNodeName("X"))
											{
												dsaParameters.X = ByteUtils.n(child.GetText());
											}
										}
									}
								}
							}
						}
						keys.Add(new DsaParametersKey(dsaParameters, label));
					}
					else
					{
						for (int index = 0; index < node.GetRuntimeTag(); index++)
						{
							CollectXmlItems(node.GetChildAt(index), label, certificates, keys);
						}
					}
				}
			}
		}
		/// <summary>
		/// Groups 3, 6 and 8 carry the encryption name, the public blob and the private blob. The
		/// private blob is decrypted with the password before the algorithm name is read, so a
		/// decryption failure surfaces first. Only ssh-rsa and ssh-dss keys are built, each from
		/// both buffers; any other name throws.
		/// </summary>
		private static AsymmetricKeyBase ReadPuttyKey(RegexReplacer match, string password, string label)
		{
			string encryption = match.GetGroupValue(3);
			string publicBlob = match.GetGroupValue(6);
			string privateBlob = match.GetGroupValue(8);
			ByteBuffer2 privateBuffer = new ByteBuffer2(CertificateKeyConverter.DecryptPuttyPrivateKey(CertificateKeyConverter.PrependZeroIfNeeded(ByteUtils.wy(privateBlob)), password, encryption));
			ByteBuffer2 publicBuffer = new ByteBuffer2(CertificateKeyConverter.PrependZeroIfNeeded(ByteUtils.wy(publicBlob)));
			string algorithm = "";
			try
			{
				// Failing to read the leading name string means the public blob has no usable
				// structure, and this becomes the generic error 271.
				algorithm = publicBuffer.ReadStringField();
			}
			catch (AuthException ex)
			{
				string message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
				throw new AuthException(ex, 271, message);
			}
			AsymmetricKeyBase key;
			if (ByteUtils.S(algorithm, "ssh-rsa"))
			{
				key = new RsaPrivateKeyComponents(publicBuffer, privateBuffer, label);
			}
			else
			{
				if (ByteUtils.S(algorithm, "ssh-dss"))
				{
					key = new DsaPrivateKeyComponents(publicBuffer, privateBuffer, label);
				}
				else
				{
					throw new AuthException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
				}
			}
			return key;
		}
		/// <summary>
		/// Decodes the body with ByteUtils.wy and passes every other argument to ParsePemKey
		/// unchanged.
		/// </summary>
		private static AsymmetricKeyBase ParsePemKeyText(string body, string password, string headers, string keyKind, string pemType, string label)
		{
			AsymmetricKeyBase key = ParsePemKey(ByteUtils.wy(body), password, headers, keyKind, pemType, label);
			return key;
		}
		/// <summary>
		/// Dispatches on pemType, with keyKind choosing between the private and public families.
		/// The result is never null: if no branch builds a key, AuthException 271 is thrown. This
		/// also covers ssh-ed25519, for which ParseOpenSshKey returns null.
		/// </summary>
		private static AsymmetricKeyBase ParsePemKey(byte[] data, string password, string headers, string keyKind, string pemType, string label)
		{
			byte[] iv = null;
			string cipherName = null;
			bool isPrivate = keyKind != null && ByteUtils.S(keyKind, "PRIVATE");
			AsymmetricKeyBase key = null;
			// Only a DEK-Info header is used. Its value is split on commas: the first part becomes
			// cipherName, and the second, decoded by wy and passed to ByteUtils.I with 8, becomes
			// iv. A later DEK-Info line overwrites an earlier one.
			if (headers != null && headers.Length > 0)
			{
				RegexReplacer headerMatch = CertificateKeyConverter.HeaderLineRegex.Match(headers);
				if (headerMatch.HasMatch())
				{
					do
					{
						string headerName = headerMatch.GetGroupValue(1);
						string headerValue = headerMatch.GetGroupValue(2);
						if (headerValue != null && headerValue.Length > 0)
						{
							headerValue = headerValue.Trim();
							if (ByteUtils.S(headerName, "DEK-Info"))
							{
								string[] parts = ByteUtils.y(headerValue, ",", true);
								cipherName = parts[0];
								iv = ByteUtils.I(8, ByteUtils.wy(parts[1]));
							}
						}
					}
					while (headerMatch.MoveNext());
				}
			}
			// Applied before every branch, so all parsers below receive the PrependZeroIfNeeded
			// form of the bytes.
			data = CertificateKeyConverter.PrependZeroIfNeeded(data);
			// This container starts with a fixed 32-bit marker that must match. Next come a
			// skipped integer, the key type string, the cipher name and the length-prefixed
			// encrypted payload. The payload is decrypted with a null IV and the flag true, and
			// the key type is matched by lower-case prefix; an unmatched prefix leaves key null.
			if (ByteUtils.S(pemType, "SSH2 ENCRYPTED PRIVATE"))
			{
				ByteBuffer2 buffer = new ByteBuffer2(data);
				if (buffer.ReadInt32() != 1064303083)
				{
					string message = "Cannot open certificate store: invalid header in \"" + pemType + "\" data.";
					throw new AuthException(271, message);
				}
				buffer.ReadInt32();
				string keyType = buffer.ReadStringField();
				cipherName = buffer.ReadStringField();
				data = buffer.ReadLengthPrefixed();
				data = CertificateKeyConverter.DecryptKeyData(data, password, cipherName, (byte[])null, true);
				keyType = keyType.ToLower();
				if (keyType.StartsWith("if-modn{sign{rsa"))
				{
					key = new RsaPkcs1PrivateKey(data, label);
				}
				else
				{
					if (keyType.StartsWith("dl-modp{sign{dsa"))
					{
						key = new DsaPrivateKeyStream(data, label);
					}
					else
					{
						if (keyType.StartsWith("ec-modp"))
						{
							key = new EcPrivateKeyStream(data, label);
						}
					}
				}
			}
			else
			{
				// The leading SSH name string picks the key class. RSA and DSA are checked with
				// ByteUtils.S, while EC accepts any name starting ecdsa-sha2-.
				if (ByteUtils.S(pemType, "SSH2 PUBLIC"))
				{
					ByteBuffer2 buffer = new ByteBuffer2(data);
					string algorithm = "";
					try
					{
						algorithm = buffer.ReadStringField();
					}
					catch (AuthException ex)
					{
						string message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
						throw new AuthException(ex, 271, message);
					}
					if (ByteUtils.S(algorithm, "ssh-rsa"))
					{
						key = new RsaPublicKey(buffer, label);
					}
					else
					{
						if (ByteUtils.S(algorithm, "ssh-dss"))
						{
							key = new DsaPublicKeyStream(buffer, label);
						}
						else
						{
							if (algorithm.StartsWith("ecdsa-sha2-"))
							{
								key = new EcKeyFromStreams(buffer, label);
							}
							else
							{
								string message = "Cannot open certificate store: unrecognized SSH public key algorithm.";
								throw new AuthException(271, message);
							}
						}
					}
				}
				else
				{
					if (isPrivate)
					{
						// Without a DEK-Info header, ENCRYPTED PRIVATE and PRIVATE blocks go to
						// ParsePkcs8PrivateKey, with the encrypted flag set only for ENCRYPTED
						// PRIVATE.
						if (cipherName == null && iv == null && (ByteUtils.S(pemType, "ENCRYPTED PRIVATE") || ByteUtils.S(pemType, "PRIVATE")))
						{
							key = ParsePkcs8PrivateKey(data, false, ByteUtils.S(pemType, "ENCRYPTED PRIVATE"), password, label);
						}
						else
						{
							if (ByteUtils.S(pemType, "OPENSSH PRIVATE"))
							{
								key = ParseOpenSshKey(data, password, label);
							}
							else
							{
								// The RSA, DSA and EC PRIVATE branches always go through
								// DecryptKeyData first. cipherName and iv are still null here when
								// the block had no DEK-Info header.
								data = CertificateKeyConverter.DecryptKeyData(data, password, cipherName, iv, false);
								if (ByteUtils.S(pemType, "RSA PRIVATE"))
								{
									key = new EncryptedPkcs8RsaKey(data, label);
								}
								else
								{
									if (ByteUtils.S(pemType, "DSA PRIVATE"))
									{
										key = new DsaPkcs8Key(data, label);
									}
									else
									{
										if (ByteUtils.S(pemType, "EC PRIVATE"))
										{
											key = new EcPrivateKey(data, label);
										}
									}
								}
							}
						}
					}
					else
					{
						if (ByteUtils.S(pemType, "RSA PUBLIC"))
						{
							key = new EncryptedPkcs1RsaKey(data, label);
						}
						else
						{
							if (ByteUtils.S(pemType, "DSA PUBLIC"))
							{
								key = new DsaPkcs1Key(data, label);
							}
							else
							{
								if (ByteUtils.S(pemType, "EC PUBLIC"))
								{
									key = new EcPublicKeySpki(data, label);
								}
								else
								{
									if (ByteUtils.S(pemType, "PUBLIC"))
									{
										key = ParsePublicKeyInfo(data, label);
									}
								}
							}
						}
					}
				}
			}
			if (key == null)
			{
				string message = "Cannot open certificate store: the private key format is unknown.";
				throw new AuthException(271, message);
			}
			AsymmetricKeyBase result = key;
			return result;
		}
		/// <summary>
		/// Does nothing unless kdfName is bcrypt, leaving key and iv exactly as the caller created
		/// them. Otherwise a 48-byte output is built; key takes its first key.Length bytes and iv
		/// starts at byte 32. With lengths of 32 and 16, key and iv together use the whole output.
		/// </summary>
		internal static void BcryptPbkdf(string password, string kdfName, byte[] salt, int rounds, byte[] key, byte[] iv)
		{
			if (ByteUtils.S(kdfName, "bcrypt"))
			{
				byte[] output = new byte[48];
				byte[] block = new byte[32];
				byte[] temp = new byte[32];
				int remaining = 48;
				// With 48 bytes wanted, stride = (48 + 31) / 32 = 2 and blockLength = (48 + 1) / 2
				// = 24, so two counter passes each supply 24 bytes.
				int stride = (remaining + 32 - 1) / 32;
				int blockLength = (remaining + stride - 1) / stride;
				int total = remaining;
				System.Security.Cryptography.HashAlgorithm sha512 = CryptoHelper.CreateHashAlgorithm("sha512");
				sha512.Initialize();
				byte[] passwordBytes = ByteUtils.wy(password);
				sha512.TransformFinalBlock(passwordBytes, 0, passwordBytes.Length);
				byte[] passwordHash = CryptoHelper.GetHashValue(sha512);
				// countSalt is the salt followed by four counter bytes, which are rewritten on
				// each pass.
				byte[] countSalt = new byte[salt.Length + 4];
				HashtableUtils.k(salt, 0, countSalt, 0, salt.Length);
				for (int counter = 1; remaining > 0; counter++)
				{
					// The masks and shifts write counter big-endian, so counter 2 gives bytes 00
					// 00 00 02.
					countSalt[salt.Length] = (byte)((counter & 4278190080L) >> 24);
					countSalt[salt.Length + 1] = (byte)((counter & 16711680) >> 16);
					countSalt[salt.Length + 2] = (byte)((counter & 65280) >> 8);
					countSalt[salt.Length + 3] = (byte)(counter & 255);
					sha512.Initialize();
					sha512.TransformFinalBlock(countSalt, 0, countSalt.Length);
					byte[] saltHash = CryptoHelper.GetHashValue(sha512);
					// fjH.t receives the password hash, the hash of salt plus counter, and block;
					// temp then starts as a copy of block.
					fjH.t(passwordHash, saltHash, block);
					System.Array.Copy((System.Array)block, 0, (System.Array)temp, 0, temp.Length);
					// Each extra round hashes temp, runs fjH.t into temp and XORs temp into block.
					// A rounds value of 1 or less leaves block as the first result.
					for (int round = 1; round < rounds; round++)
					{
						sha512.Initialize();
						sha512.TransformFinalBlock(temp, 0, temp.Length);
						saltHash = CryptoHelper.GetHashValue(sha512);
						fjH.t(passwordHash, saltHash, temp);
						for (int index = 0; index < 32; index++)
						{
							block[index] ^= temp[index];
						}
					}
					// Block byte i lands at output[i * stride + counter - 1]. Pass 1 fills the
					// even positions 0 to 46 and pass 2 the odd positions 1 to 47, after which
					// remaining reaches 0. copied shrinks only if a destination would run past the
					// output.
					int copied = blockLength;
					blockLength = blockLength > remaining ? remaining : blockLength;
					for (int index = 0; index < blockLength; index++)
					{
						int destination = index * stride + (counter - 1);
						if (destination >= total)
						{
							copied = index;
							break;
						}
						output[destination] = block[index];
					}
					remaining -= copied;
				}
				System.Array.Copy((System.Array)output, 0, (System.Array)key, 0, key.Length);
				System.Array.Copy((System.Array)output, 32, (System.Array)iv, 0, iv.Length);
			}
		}
		/// <summary>
		/// Reads the openssh-key-v1 layout strictly in sequence, so each read must stay aligned
		/// with the data. The order is magic string, cipher and KDF names, KDF options, two skipped
		/// integers, the public key fields, the private section length, and then the private
		/// section. Only a bcrypt-protected section is decrypted; with any other KDF name the
		/// private section is read in place.
		/// </summary>
		private static AsymmetricKeyBase ParseOpenSshKey(byte[] data, string password, string label)
		{
			AsymmetricKeyBase key = null;
			try
			{
				byte[] salt = new byte[0];
				byte[] aesKey = new byte[32];
				byte[] aesIv = new byte[16];
				int rounds = 0;
				ByteBuffer2 buffer = new ByteBuffer2(data);
				string magic = buffer.ReadCString();
				if (!ByteUtils.S(magic, "openssh-key-v1"))
				{
					throw new AuthException("Error decoding MAGIC.");
				}
				// Decryption below uses AES-CTR for "aes256-ctr" and otherwise AES-CBC, with a
				// 32-byte key whenever the KDF is "bcrypt".
				string cipherName = buffer.ReadStringField();
				string kdfName = buffer.ReadStringField();
				// For KDF none, a single options string is skipped. Otherwise an integer is
				// skipped and the salt and round count are read.
				if (ByteUtils.S(kdfName, "none"))
				{
					buffer.ReadStringField();
				}
				else
				{
					buffer.ReadInt32();
					salt = buffer.ReadLengthPrefixed();
					rounds = buffer.ReadInt32();
				}
				buffer.ReadInt32();
				buffer.ReadInt32();
				// Always called, but for a KDF other than bcrypt the key and IV stay zero-filled
				// and are used by no later step.
				BcryptPbkdf(password, kdfName, salt, rounds, aesKey, aesIv);
				string publicKeyType = buffer.ReadStringField();
				// Only these four public key types have their fields skipped. ssh-rsa skips two
				// length-prefixed values, ssh-dss four, the ECDSA type a string and one value, and
				// ssh-ed25519 one value.
				if (ByteUtils.S(publicKeyType, "ssh-rsa"))
				{
					buffer.ReadLengthPrefixed();
					buffer.ReadLengthPrefixed();
				}
				else
				{
					if (ByteUtils.S(publicKeyType, "ssh-dss"))
					{
						buffer.ReadLengthPrefixed();
						buffer.ReadLengthPrefixed();
						buffer.ReadLengthPrefixed();
						buffer.ReadLengthPrefixed();
					}
					else
					{
						if (ByteUtils.S(publicKeyType, "ecdsa-sha2-nistp256"))
						{
							buffer.ReadStringField();
							buffer.ReadLengthPrefixed();
						}
						else
						{
							if (ByteUtils.S(publicKeyType, "ssh-ed25519"))
							{
								buffer.ReadLengthPrefixed();
							}
						}
					}
				}
				int privateLength = buffer.ReadInt32();
				// After privateLength bytes are decrypted, the buffer is reset and reloaded with
				// the plaintext, so the reads below continue on the decrypted section.
				if (ByteUtils.S(kdfName, "bcrypt"))
				{
					System.Security.Cryptography.SymmetricAlgorithm aes = null;
					try
					{
						aes = CryptoHelper.CreateSymmetric("aes");
					}
					catch (System.Exception ex)
					{
						// A failure to create the AES algorithm becomes AuthException 271 carrying
						// the text from AuthException.D(ex).
						throw new AuthException(271, AuthException.D(ex));
					}
					byte[] decrypted;
					if (ByteUtils.S(cipherName, "aes256-ctr"))
					{
						decrypted = DecryptCtr(aes, aesKey, aesIv, buffer.ReadBytesExact(privateLength));
					}
					else
					{
						CryptoHelper.SetCipherMode(aes, System.Security.Cryptography.CipherMode.CBC);
						CryptoHelper.SetPadding(aes, System.Security.Cryptography.PaddingMode.None);
						System.Security.Cryptography.ICryptoTransform decryptor = aes.CreateDecryptor(aesKey, aesIv);
						decrypted = decryptor.TransformFinalBlock(buffer.ReadBytesExact(privateLength), 0, privateLength);
					}
					buffer.Reset();
					buffer.Assign(decrypted, 0, decrypted.Length);
				}
				// Two leading integers of the private section are skipped before the key type is
				// read.
				buffer.ReadInt32();
				buffer.ReadInt32();
				string privateKeyType = buffer.ReadStringField();
				if (ByteUtils.S(privateKeyType, "ssh-rsa"))
				{
					// The private section is read in the order modulus, exponent, D, InverseQ, P,
					// Q, and each value is assigned to the RSAParameters field of that name.
					key = new RsaParametersKey(new System.Security.Cryptography.RSAParameters(){Modulus = buffer.ReadLengthPrefixed(), Exponent = buffer.ReadLengthPrefixed(), D = buffer.ReadLengthPrefixed(), InverseQ = buffer.ReadLengthPrefixed(), P = buffer.ReadLengthPrefixed(), Q = buffer.ReadLengthPrefixed()}, label);
				}
				else
				{
					if (ByteUtils.S(privateKeyType, "ssh-dss"))
					{
						key = new DsaParametersKey(new System.Security.Cryptography.DSAParameters(){P = buffer.ReadLengthPrefixed(), Q = buffer.ReadLengthPrefixed(), G = buffer.ReadLengthPrefixed(), Y = buffer.ReadLengthPrefixed(), X = buffer.ReadLengthPrefixed()}, label);
					}
					else
					{
						if (ByteUtils.S(privateKeyType, "ecdsa-sha2-nistp256"))
						{
							// The curve name is mapped to an OID, the public point is decoded for
							// that OID, and the next length-prefixed value becomes the private
							// value.
							string curveOid = EcKeyBase.MapCurveNameToOid(buffer.ReadStringField());
							EcCurveParameters publicPoint = EcKeyBase.DecodePoint(buffer.ReadLengthPrefixed(), curveOid);
							BigNumber privateValue = new BigNumber(1, buffer.ReadLengthPrefixed());
							key = new EcKeyFromParameters(curveOid, publicPoint, privateValue, label);
						}
						else
						{
							// The ssh-ed25519 fields are consumed but no key object is made, so
							// the method returns null and ParsePemKey reports an unknown format.
							if (ByteUtils.S(privateKeyType, "ssh-ed25519"))
							{
								buffer.ReadLengthPrefixed();
								buffer.ReadLengthPrefixed();
								buffer.ReadLengthPrefixed();
							}
						}
					}
				}
			}
			catch (AuthException ex)
			{
				// AuthExceptions pass through unchanged. Cryptographic and all other failures
				// become AuthException 271 with a Failed to decode OpenSSH private key prefix.
				throw ex;
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new AuthException(271, "Failed to decode OpenSSH private key: " + AuthException.D(ex));
			}
			catch (System.Exception ex)
			{
				throw new AuthException(271, "Failed to decode OpenSSH private key: " + AuthException.D(ex));
			}
			return key;
		}
		/// <summary>
		/// Builds CTR mode from ECB: each 16-byte counter block is encrypted and XORed with the
		/// data, and the last block may be partial. Output length therefore equals input length and
		/// no padding is needed. The counter is a clone, so the caller's iv array is not changed,
		/// but the passed aes object is left switched to ECB with no padding.
		/// </summary>
		private static byte[] DecryptCtr(System.Security.Cryptography.SymmetricAlgorithm aes, byte[] key, byte[] iv, byte[] data)
		{
			aes.Mode = System.Security.Cryptography.CipherMode.ECB;
			aes.Padding = System.Security.Cryptography.PaddingMode.None;
			byte[] counter = (byte[])iv.Clone();
			byte[] block = new byte[16];
			byte[] output = new byte[data.Length];
			// The all-zero IV handed to CreateEncryptor has no effect, because ECB mode does not
			// use an IV.
			using (System.Security.Cryptography.ICryptoTransform encryptor = aes.CreateEncryptor(key, new byte[16]))
			{
				for (int i = 0; i < data.Length; i += 16)
				{
					encryptor.TransformBlock(counter, 0, 16, block, 0);
					for (int j = 0; j < 16 && i + j < data.Length; j++)
					{
						output[i + j] = (byte)(data[i + j] ^ block[j]);
					}
					// Increments the 16-byte counter as one big-endian number with carry. The loop
					// moves left only while a byte wraps to 0, so a counter ending 00 FF becomes
					// 01 00.
					for (int k = 15; k >= 0 && ++counter[k] == 0; k--)
					{
					}
				}
			}
			return output;
		}
		/// <summary>
		/// For encrypted input, ReadElementBytes(1) of chunk 0 replaces data as the ciphertext. The
		/// scheme and KDF OIDs, salt, iteration count, cipher OID and IV are read from nested
		/// chunks. Only the combination named in the error messages is accepted, and decryption
		/// uses DES-EDE3-CBC with hmacsha1 and the iteration count that was read. The plaintext, or
		/// the unencrypted input, is then typed by the OID in chunk 1.
		/// </summary>
		private static AsymmetricKeyBase ParsePkcs8PrivateKey(byte[] data, bool prependZero, bool encrypted, string password, string label)
		{
			AsymmetricKeyBase key = null;
			Asn1Stream reader = null;
			try
			{
				if (prependZero)
				{
					data = CertificateKeyConverter.PrependZeroIfNeeded(data);
				}
				if (encrypted)
				{
					reader = new Asn1Stream(data);
					data = reader.ReadChunk(0).ReadElementBytes(1);
					string schemeOid = reader.ReadChunk(0).ReadChunk(0).ReadOidText();
					string kdfOid = reader.ReadChunk(0).ReadChunk(0).ReadChunk(1).ReadChunk(0).ReadOidText();
					Asn1Stream kdfParameters = reader.ReadChunk(0).ReadChunk(0).ReadChunk(1).ReadChunk(0).ReadChunk(1);
					byte[] salt = kdfParameters.ReadContentBytes();
					int iterations = kdfParameters.ReadInteger();
					Asn1Stream cipherParameters = reader.ReadChunk(0).ReadChunk(0).ReadChunk(1).ReadChunk(1);
					string cipherOid = cipherParameters.ReadOidText();
					byte[] cipherIv = cipherParameters.ReadContentBytes();
					if (!kdfOid.Equals("1.2.840.113549.1.5.12") || !schemeOid.Equals("1.2.840.113549.1.5.13"))
					{
						throw new AuthException(271, "Failed to decode PKCS8 private key: we only support pkcs5PBKDF2 & pkcs5PBES2.");
					}
					if (!cipherOid.Equals("1.2.840.113549.3.7"))
					{
						throw new AuthException(271, "Failed to decode PKCS8 private key: we only support DES-EDE3-CBC encryption schema.");
					}
					cipherOid = "DES-EDE3-CBC";
					data = CertificateKeyConverter.DecryptWithCipher(data, password, cipherOid, salt, false, "hmacsha1", iterations, cipherIv);
				}
				reader = new Asn1Stream(data);
				reader.Compact();
				// The three OIDs checked select the RSA-, DSA- and EC-named private key classes,
				// each given the whole data. Any other OID throws 271 with the OID in the message.
				string algorithmOid = reader.ReadChunk(1).ReadOidText();
				if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
				{
					key = new EncryptedPkcs8RsaKey(data, label);
				}
				else
				{
					if (algorithmOid.Equals("1.2.840.10040.4.1"))
					{
						key = new DsaPkcs8Key(data, label);
					}
					else
					{
						if (algorithmOid.Equals("1.2.840.10045.2.1"))
						{
							key = new EcEncryptedPrivateKey(data, label);
						}
						else
						{
							string message = "Cannot open certificate store: unknown algorithm OID: " + algorithmOid;
							throw new AuthException(271, message);
						}
					}
				}
			}
			catch (AuthException ex)
			{
				// AuthExceptions from the checks above keep their own message. Every other
				// failure, such as an unexpected structure, is wrapped with a Failed to decode
				// PKCS8 private key prefix.
				throw ex;
			}
			catch (System.Exception ex)
			{
				throw new AuthException(271, "Failed to decode PKCS8 private key: " + AuthException.D(ex));
			}
			AsymmetricKeyBase result = key;
			return result;
		}
		/// <summary>
		/// Unlike the PKCS8 path, this reads the OID from chunk 0 and never decrypts. The same
		/// three OIDs pick the public key classes, each given the whole data.
		/// </summary>
		private static AsymmetricKeyBase ParsePublicKeyInfo(byte[] data, string label)
		{
			AsymmetricKeyBase key = null;
			Asn1Stream reader = null;
			try
			{
				reader = new Asn1Stream(data);
				reader.Compact();
				string algorithmOid = reader.ReadChunk(0).ReadOidText();
				if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
				{
					key = new EncryptedPkcs1RsaKey(data, label);
				}
				else
				{
					if (algorithmOid.Equals("1.2.840.10040.4.1"))
					{
						key = new DsaPkcs1Key(data, label);
					}
					else
					{
						if (algorithmOid.Equals("1.2.840.10045.2.1"))
						{
							key = new EcPublicKeySpki(data, label);
						}
						else
						{
							string message = "Cannot open certificate store: unknown algorithm OID: " + algorithmOid;
							throw new AuthException(271, message);
						}
					}
				}
			}
			catch (AuthException ex)
			{
				throw ex;
			}
			catch (System.Exception ex)
			{
				throw new AuthException(271, "Failed to decode public key: " + AuthException.D(ex));
			}
			AsymmetricKeyBase result = key;
			return result;
		}
		/// <summary>
		/// Searches by issuer and serial, with an empty subject and null certificate bytes. If
		/// either argument is empty, the subject branch runs instead with an empty subject.
		/// </summary>
		public virtual global::CertificateInfo ExecuteText(string issuer, string serialNumber)
		{
			global::CertificateInfo info = BuildCredentials(issuer, serialNumber, "", null);
			return info;
		}
		/// <summary>
		/// Searches by subject and certificate bytes. Issuer and serial are empty, so the issuer
		/// branch never runs.
		/// </summary>
		public virtual global::CertificateInfo ExecuteBlob(string subject, byte[] certificateBytes)
		{
			global::CertificateInfo info = BuildCredentials("", "", subject, certificateBytes);
			return info;
		}
		/// <summary>
		/// First picks an entry, then fills CertificateInfo in one of two ways. If publicKeyData is
		/// set, the loaded key is reported whether or not an entry was found; otherwise the found
		/// entry is reported. It throws 272 only when nothing was found and no key is loaded.
		/// </summary>
		protected internal virtual global::CertificateInfo BuildCredentials(string issuer, string serialNumber, string subject, byte[] certificateBytes)
		{
			CertificateEntry found = null;
			for (int index = 0; index < entries.C(); index++)
			{
				CertificateEntry entry = (CertificateEntry)entries.f(index);
				// With both issuer and serial given, an entry matches on an equal formatted issuer
				// and a case-insensitive equal serial. The loop has no break, so the last matching
				// entry is used.
				if (issuer.Length > 0 && serialNumber.Length > 0)
				{
					string entryIssuer = this.GetIssuer(entry.certificate);
					string entrySerial = GetSerialNumber(entry.certificate);
					if (entryIssuer.Equals(issuer) && entrySerial.ToUpper().Equals(serialNumber.ToUpper()))
					{
						found = entry;
					}
				}
				else
				{
					string entrySubject = GetSubject(entry.certificate);
					// For each entry: * takes it at once; a ByteUtils.S match, plain or after
					// NormalizeDistinguishedName, also stops the search. A case-insensitive
					// substring match is kept only if nothing was found yet, and equal certificate
					// bytes override any earlier choice. An empty subject selects the first entry
					// at the latest through the substring test, since IndexOf of an empty string
					// is 0.
					if (subject.Equals("*"))
					{
						found = entry;
						break;
					}
					if (ByteUtils.S(entrySubject, subject) || ByteUtils.S(CertificateKeyConverter.NormalizeDistinguishedName(entrySubject), CertificateKeyConverter.NormalizeDistinguishedName(subject)))
					{
						found = entry;
						break;
					}
					if (found == null && (entrySubject.ToLower().IndexOf(subject.ToLower()) > -1 || CertificateKeyConverter.NormalizeDistinguishedName(entrySubject).ToLower().IndexOf(CertificateKeyConverter.NormalizeDistinguishedName(subject.ToLower())) > -1))
					{
						found = entry;
					}
					if (ByteUtils.t(certificateBytes, GetCertificateBytes(entry.certificate)))
					{
						found = entry;
					}
				}
			}
			global::CertificateInfo info = new global::CertificateInfo();
			if (this.publicKeyData != null && this.publicKeyData.Length > 0)
			{
				info.g(this.publicKeyData);
				if (currentKey.GetKeyType() == 1)
				{
					info.S("RSA_RSA");
				}
				else
				{
					if (currentKey.GetKeyType() == 2)
					{
						info.S("X957_DSA");
					}
					else
					{
						if (currentKey.GetKeyType() == 3)
						{
							info.S("IdEcPublicKey");
						}
					}
				}
				byte[] keyBytes = EmptyBytes;
				// After PEM loading publicKeyData holds a whole block, so ExtractPrivateKeyBytes
				// is applied. The raw SSH key bytes from formats 10 and 13 only get
				// PrependZeroIfNeeded. The MD5, SHA1 and SHA256 hex fingerprints are taken over
				// whichever bytes result.
				RegexReplacer pemMatch = CertificateKeyConverter.PemBlockRegex.Match(ByteUtils.wC(this.publicKeyData));
				if (pemMatch.HasMatch())
				{
					keyBytes = CertificateKeyConverter.ExtractPrivateKeyBytes(this.publicKeyData);
				}
				else
				{
					keyBytes = CertificateKeyConverter.PrependZeroIfNeeded(this.publicKeyData);
				}
				info.R(CertificateKeyConverter.ComputeHashHex("MD5", keyBytes));
				info.C(CertificateKeyConverter.ComputeHashHex("SHA1", keyBytes));
				info.f(CertificateKeyConverter.ComputeHashHex("SHA256", keyBytes));
				if (currentKey != null)
				{
					info.k(currentKey.KeySize());
				}
			}
			else
			{
				// For the certificate case, comment is set to the subject, and the fingerprints
				// are computed over the same GetCertificateBytes result that is stored in info.
				if (found != null)
				{
					comment = GetSubject(found.certificate);
					byte[] encoded = GetCertificateBytes(found.certificate);
					info.g(encoded);
					info.y(FormatValidFrom(found.certificate));
					info.D(this.FormatValidTo(found.certificate));
					info.q(GetExtensions(found.certificate));
					info.P(this.GetIssuer(found.certificate));
					info.V(found.localKeyId);
					info.S(GetSignatureAlgorithm(found.certificate));
					info.k(GetKeySize(found.certificate));
					info.J(GetSerialNumber(found.certificate));
					info.B(this.GetPublicKeyAlgorithm(found.certificate));
					info.o(comment);
					info.R(CertificateKeyConverter.ComputeHashHex("MD5", encoded));
					info.C(CertificateKeyConverter.ComputeHashHex("SHA1", encoded));
					info.f(CertificateKeyConverter.ComputeHashHex("SHA256", encoded));
					info.yy(GetVersion(found.certificate));
					info.yg(found.friendlyName);
					info.yD(found.hasKey);
				}
				else
				{
					// When no entry is found but a key is loaded, an empty CertificateInfo is
					// returned instead of an error.
					if (currentKey == null)
					{
						throw new AuthException(272, "Cannot find specified certificate.");
					}
				}
			}
			// encodedResult is refreshed on every call that returns normally.
			encodedResult = info.W();
			global::CertificateInfo result = info;
			return result;
		}
		/// <summary>
		/// Always throws AuthException 702.
		/// </summary>
		public virtual void Close(string name)
		{
			throw new AuthException(702, "Not implemented.");
		}
		/// <summary>
		/// These bytes are what the byte-based lookups compare against and what the certificate
		/// fingerprints hash.
		/// </summary>
		protected internal byte[] GetCertificateBytes(CertificateChoice certificate)
		{
			byte[] bytes = ByteUtils.D(certificate.ToBytes());
			return bytes;
		}
		/// <summary>
		/// Both validity methods parse the ASN.1 time from its tag and value and format it as
		/// dd-MMM-yyyy HH:mm:ss, in 24-hour time.
		/// </summary>
		protected internal string FormatValidFrom(CertificateChoice certificate)
		{
			System.DateTime validFrom = CertificateKeyConverter.ParseAsn1Time(certificate.PlainCertificate.d.J.G.Tag, certificate.PlainCertificate.d.J.G.V);
			string text = DateTimeParser.o(validFrom, "dd-MMM-yyyy HH:mm:ss");
			return text;
		}
		protected internal string FormatValidTo(CertificateChoice certificate)
		{
			System.DateTime validTo = CertificateKeyConverter.ParseAsn1Time(certificate.PlainCertificate.d.J.k.Tag, certificate.PlainCertificate.d.J.k.V);
			string text = DateTimeParser.o(validTo, "dd-MMM-yyyy HH:mm:ss");
			return text;
		}
		/// <summary>
		/// Only a field whose Definite flag is set is decoded into an ExtensionSet and converted;
		/// otherwise an empty list is returned, never null.
		/// </summary>
		protected internal NodeList GetExtensions(CertificateChoice certificate)
		{
			if (certificate.PlainCertificate.d.j.Definite)
			{
				ExtensionSet extensions = new ExtensionSet();
				extensions.Decode(certificate.PlainCertificate.d.j.Content);
				NodeList list = CertificateKeyConverter.ConvertAttributeList(extensions);
				return list;
			}
			else
			{
				NodeList list = new NodeList();
				return list;
			}
		}
		protected internal string GetIssuer(CertificateChoice certificate)
		{
			string issuer = CertificateKeyConverter.FormatDistinguishedName(certificate.PlainCertificate.d.d.F);
			return issuer;
		}
		/// <summary>
		/// The returned text comes from ExportPublicKeyPem.
		/// </summary>
		protected internal static string GetCommonName(CertificateChoice certificate)
		{
			string text = CertificateKeyConverter.ExportPublicKeyPem(certificate.PlainCertificate.d.F);
			return text;
		}
		/// <summary>
		/// The value comes from GetKeyAlgorithmName. Hash needs it to equal RSA_RSA, X957_DSA or
		/// IdEcPublicKey in order to choose a PEM label.
		/// </summary>
		protected internal string GetSignatureAlgorithm(CertificateChoice certificate)
		{
			string algorithm = CertificateKeyConverter.GetKeyAlgorithmName(certificate.PlainCertificate.d.F);
			return algorithm;
		}
		protected internal int GetKeySize(CertificateChoice certificate)
		{
			int size = CertificateKeyConverter.GetPublicKeyBits(certificate.PlainCertificate.d.F);
			return size;
		}
		/// <summary>
		/// The text from MC(16) is upper-cased and left-padded with zeros until it has two
		/// characters per serial byte. For a 2-byte serial, a 2-character result becomes 4
		/// characters, so leading zero bytes still show.
		/// </summary>
		protected internal string GetSerialNumber(CertificateChoice certificate)
		{
			byte[] serial = certificate.PlainCertificate.d.X.Content;
			string hex = new BigNumber(1, serial).MC(16).ToUpper();
			int length = hex.Length;
			while (length < serial.Length * 2)
			{
				hex = "0" + hex;
				length++;
			}
			string result = hex;
			return result;
		}
		/// <summary>
		/// The value comes from GetSignatureAlgorithmName applied to the OID string at
		/// PlainCertificate.L.Q.G.
		/// </summary>
		protected internal string GetPublicKeyAlgorithm(CertificateChoice certificate)
		{
			string oid = certificate.PlainCertificate.L.Q.G;
			string algorithm = CertificateKeyConverter.GetSignatureAlgorithmName(oid);
			return algorithm;
		}
		/// <summary>
		/// Used as each entry's localKeyId and by every subject search and by chain building.
		/// </summary>
		protected internal static string GetSubject(CertificateChoice certificate)
		{
			string subject = CertificateKeyConverter.FormatDistinguishedName(certificate.PlainCertificate.d.g.F);
			return subject;
		}
		/// <summary>
		/// Values 0, 1 and 2 map to V1, V2 and V3; any other value gives an empty string.
		/// </summary>
		protected internal string GetVersion(CertificateChoice certificate)
		{
			string version;
			switch (((AlgorithmIdentifier)(object)certificate.PlainCertificate.d.Q.G).P)
			{
				case 0:
				{
					version = "V1";
					break;
				}

				case 1:
				{
					version = "V2";
					break;
				}

				case 2:
				{
					version = "V3";
					break;
				}

				default:
				{
					version = "";
					break;
				}
			}
			return version;
		}
		/// <summary>
		/// Ignores both arguments and returns the loaded key's parameters, or null when no key is
		/// loaded.
		/// </summary>
		public virtual AsymmetricKey Resolve(string name, string password)
		{
			AsymmetricKey key;
			if (currentKey != null)
			{
				key = currentKey.GetKeyParameters();
			}
			else
			{
				key = null;
			}
			return key;
		}
		/// <summary>
		/// A loaded key takes priority over every certificate. Otherwise the search differs from
		/// BuildCredentials: * keeps the last entry, and exact subject matches are case-sensitive,
		/// not normalized and do not stop the loop, so the last one wins. Substring matches count
		/// only while nothing is found, and equal certificate bytes override.
		/// </summary>
		public virtual AsymmetricEngine Prepare(string subject, byte[] certificateBytes)
		{
			AsymmetricEngine engine;
			if (currentKey != null)
			{
				engine = currentKey.GetEngine();
			}
			else
			{
				CertificateEntry found = null;
				for (int index = 0; index < entries.C(); index++)
				{
					CertificateEntry entry = (CertificateEntry)entries.f(index);
					if (subject.Equals("*"))
					{
						found = entry;
					}
					else
					{
						if (GetSubject(entry.certificate).Equals(subject))
						{
							found = entry;
						}
						else
						{
							if (found == null && GetSubject(entry.certificate).IndexOf(subject) > -1)
							{
								found = entry;
							}
						}
					}
					if (ByteUtils.t(certificateBytes, GetCertificateBytes(entry.certificate)))
					{
						found = entry;
					}
				}
				// No match, or an empty entries list, yields null.
				engine = found != null ? GetCertificateKey(found.certificate) : null;
			}
			return engine;
		}
		protected internal AsymmetricEngine GetCertificateKey(CertificateChoice certificate)
		{
			AsymmetricEngine engine;
			if (certificate == null)
			{
				engine = null;
			}
			else
			{
				engine = CertificateKeyConverter.ValidatePublicKey(certificate.PlainCertificate.d.F);
			}
			return engine;
		}
		/// <summary>
		/// Uses the same search as Prepare, but here a found certificate takes priority over the
		/// loaded key. The engine's Od() bytes are passed to ByteUtils.W with the PEM label for the
		/// algorithm name and then to ByteUtils.R. With no engine, the empty byte array is used.
		/// </summary>
		public virtual string Hash(string subject, byte[] certificateBytes)
		{
			CertificateEntry found = null;
			for (int index = 0; index < entries.C(); index++)
			{
				CertificateEntry entry = (CertificateEntry)entries.f(index);
				if (subject.Equals("*"))
				{
					found = entry;
				}
				else
				{
					if (GetSubject(entry.certificate).Equals(subject))
					{
						found = entry;
					}
					else
					{
						if (found == null && GetSubject(entry.certificate).IndexOf(subject) > -1)
						{
							found = entry;
						}
					}
				}
				if (ByteUtils.t(certificateBytes, GetCertificateBytes(entry.certificate)))
				{
					found = entry;
				}
			}
			byte[] keyBytes = EmptyBytes;
			AsymmetricEngine engine = null;
			string algorithm = "";
			if (found != null && found.certificate != null)
			{
				engine = GetCertificateKey(found.certificate);
				algorithm = GetSignatureAlgorithm(found.certificate);
			}
			else
			{
				if (currentKey != null)
				{
					engine = currentKey.GetEngine();
					if (currentKey.GetKeyType() == 1)
					{
						algorithm = "RSA_RSA";
					}
					else
					{
						if (currentKey.GetKeyType() == 2)
						{
							algorithm = "X957_DSA";
						}
						else
						{
							if (currentKey.GetKeyType() == 3)
							{
								algorithm = "IdEcPublicKey";
							}
						}
					}
				}
			}
			if (engine != null)
			{
				keyBytes = engine.Od();
			}
			// An algorithm name other than these three skips the W step, and the raw bytes go
			// straight to ByteUtils.R.
			if (algorithm.Equals("RSA_RSA"))
			{
				keyBytes = ByteUtils.W(keyBytes, "RSA PUBLIC KEY");
			}
			else
			{
				if (algorithm.Equals("X957_DSA"))
				{
					keyBytes = ByteUtils.W(keyBytes, "DSA PUBLIC KEY");
				}
				else
				{
					if (algorithm.Equals("IdEcPublicKey"))
					{
						keyBytes = ByteUtils.W(keyBytes, "EC PUBLIC KEY");
					}
				}
			}
			string pem = ByteUtils.R(keyBytes);
			return pem;
		}
		/// <summary>
		/// Ignores its arguments. The label comes from GetStatus, which equals the key type here
		/// because currentKey is not null; other types skip the label step. Any exception makes the
		/// method return null.
		/// </summary>
		public virtual string Translate(string name, string password)
		{
			try
			{
				if (currentKey == null)
				{
					return null;
				}
				AsymmetricKey keyParameters = currentKey.GetKeyParameters();
				byte[] keyBytes = EmptyBytes;
				if (keyParameters != null)
				{
					keyBytes = keyParameters.Od();
				}
				int status = GetStatus();
				switch (status)
				{
					case 1:
					{
						keyBytes = ByteUtils.W(keyBytes, "RSA PRIVATE KEY");
						break;
					}

					case 2:
					{
						keyBytes = ByteUtils.W(keyBytes, "DSA PRIVATE KEY");
						break;
					}

					case 3:
					{
						keyBytes = ByteUtils.W(keyBytes, "EC PRIVATE KEY");
						break;
					}
				}
				string pem = ByteUtils.R(keyBytes);
				return pem;
			}
			catch (System.Exception)
			{
			}
			return null;
		}
		/// <summary>
		/// True only when a key is loaded and has parameters; any exception counts as false.
		/// </summary>
		public virtual bool Exists(string name)
		{
			try
			{
				if (currentKey == null)
				{
					return false;
				}
				return currentKey.GetKeyParameters() != null;
			}
			catch (System.Exception)
			{
			}
			return false;
		}
		/// <summary>
		/// Ignores its argument and always returns an empty string.
		/// </summary>
		public virtual string Quote(string text)
		{
			string result = "";
			return result;
		}
		/// <summary>
		/// Returns the key type when a key is loaded, -1 when only certificates are present, and 0
		/// when nothing has been loaded.
		/// </summary>
		public virtual int GetStatus()
		{
			int status;
			if (currentKey != null)
			{
				status = currentKey.GetKeyType();
			}
			else
			{
				if (entries.C() > 0)
				{
					status = -1;
				}
				else
				{
					status = 0;
				}
			}
			return status;
		}
		/// <summary>
		/// Selects the last entry whose localKeyId equals the argument, falling back to the first
		/// entry. The result lists that certificate first and then its verified issuers in order.
		/// With no entries it returns an empty array.
		/// </summary>
		public virtual CertificateInfo[] ReadColumns(string localKeyId)
		{
			NodeList chain = new NodeList();
			CertificateChoice selected = null;
			for (int index = 0; index < entries.C(); index++)
			{
				CertificateEntry entry = (CertificateEntry)entries.f(index);
				if (entry.localKeyId.Equals(localKeyId))
				{
					selected = entry.certificate;
				}
			}
			if (selected == null && entries.C() > 0)
			{
				selected = ((CertificateEntry)entries.f(0)).certificate;
			}
			if (selected != null)
			{
				chain.Add(new CertificateInfo(ByteUtils.W(GetCertificateBytes(selected), "CERTIFICATE")));
				this.BuildChain(selected, chain);
			}
			CertificateInfo[] result = (CertificateInfo[])(object)chain.ToArray(typeof(CertificateInfo));
			return result;
		}
		/// <summary>
		/// Stops at a self-issued certificate, where subject equals issuer. Otherwise it tries
		/// entries whose subject equals the issuer, in order, and follows the first whose signature
		/// check succeeds. A CryptographicException moves on to the next candidate, and if none
		/// verifies, the chain ends here.
		/// </summary>
		private void BuildChain(CertificateChoice certificate, NodeList chain)
		{
			string subject = GetSubject(certificate);
			string issuer = this.GetIssuer(certificate);
			if (subject.Equals(issuer))
			{
				return;
			}
			for (int index = 0; index < entries.C(); index++)
			{
				CertificateEntry entry = (CertificateEntry)entries.f(index);
				string entrySubject = GetSubject(entry.certificate);
				if (issuer.Equals(entrySubject))
				{
					CertificateInfo issuerInfo = new CertificateInfo(ByteUtils.W(GetCertificateBytes(entry.certificate), "CERTIFICATE"));
					try
					{
						if (CertificateKeyConverter.VerifySignature(certificate.PlainCertificate, issuerInfo))
						{
							chain.Add(issuerInfo);
							this.BuildChain(entry.certificate, chain);
							return;
						}
					}
					catch (System.Security.Cryptography.CryptographicException)
					{
					}
				}
			}
		}
		/// <summary>
		/// Hands every entry, in order, to encoder.X with its bytes passed through ByteUtils.W with
		/// CERTIFICATE, its subject, issuer and serial, and false.
		/// </summary>
		public virtual void Open(DistinguishedNameEncoder encoder)
		{
			for (int index = 0; index < entries.C(); index++)
			{
				CertificateChoice certificate = ((CertificateEntry)entries.f(index)).certificate;
				encoder.X(ByteUtils.W(GetCertificateBytes(certificate), "CERTIFICATE"), GetSubject(certificate), this.GetIssuer(certificate), GetSerialNumber(certificate), false);
			}
		}
		/// <summary>
		/// This and each method below it throw AuthException 702 without using their arguments.
		/// </summary>
		public virtual void Configure(string name, int keyType, int keyLength, int validityDays, CertificateInfo issuer, global::CertificateInfo info, NodeList extensions, string hashAlgorithm, int flags, string password)
		{
			throw new AuthException(702, "Functionality not available");
		}
		public virtual byte[] ReadBlob(string name)
		{
			throw new AuthException(702, "Functionality not available");
		}
		public virtual void Backup(string name, string path, string password, int format)
		{
			throw new AuthException(702, "Functionality not available");
		}
		public virtual void Restore(byte[] data, string name, string password, int format)
		{
			throw new AuthException(702, "Functionality not available");
		}
		public virtual void Dispatch(string name, int keyType, int keyLength, int validityDays, CertificateInfo issuer, global::CertificateInfo info, NodeList extensions, string hashAlgorithm, int flags, string password)
		{
			throw new AuthException(702, "Functionality not available");
		}
		public virtual string Encode(byte[] data, long serial, int validityDays, int flags, string hashAlgorithm)
		{
			throw new AuthException(702, "Functionality not available");
		}
		public virtual nint GetHandle()
		{
			throw new AuthException(702, "Functionality not available");
		}
		public virtual void SetHandle(nint handle)
		{
			throw new AuthException(702, "Functionality not available");
		}
	}
}

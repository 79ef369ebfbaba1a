/*
 * Loads keys and certificates from the bytes given to ch and answers later lookups from that
 * state. LoadStore chooses a parser by the numeric store type and by whatever RSv patterns match:
 * PEM-style blocks, SSH2 public and encrypted keys, PPK records, OpenSSH private keys (a
 * bcrypt-style derivation plus AES), PKCS#8 and bare public keys in DER, and XML key values.
 * Parsed certificates are appended to m_certificateCache as RYS records, and the parsed key object
 * goes to m_keyManager. When a private key arrives without any certificate, a self-signed
 * certificate is built for it. The later queries (kA, kc, ke, kl, hY, FA, hR, he) read only these
 * fields, so their results depend on what ch loaded, and hU must run before ch for m_store to
 * reach the key constructors.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace kwo170n
{
	internal class RYg : ComponentCore, RYF
	{
		/// <summary>
		/// Holds the same text that LoadOpenSshKey compares against the value from encoder.C().
		/// </summary>
		public const string hzv = "openssh-key-v1";

		/// <summary>
		/// Key object from the last key block that was decoded. It is null until LoadStore assigns
		/// it, and FA, kx, kc, ke, kl and hY all branch on that null.
		/// </summary>
		protected internal RSL m_keyManager = null;
		/// <summary>
		/// Set by hU and passed unchanged as the store argument to every key constructor and to
		/// ParseXmlKey.
		/// </summary>
		protected internal string m_store = "";
		/// <summary>
		/// Set by ch before LoadStore runs, because LoadStore reads it both for decryption and for
		/// the PRIVATE/PUBLIC choice made on unlabelled blocks.
		/// </summary>
		protected internal string m_password = "";
		/// <summary>
		/// RYS records. Field w is the RXL certificate, K is its subject text and o is true only
		/// for the synthesized self-signed entry. ch never clears this list, so repeated loads
		/// append to it.
		/// </summary>
		protected internal ObjectVector m_certificateCache = new ObjectVector();
		protected internal string m_subject = "";
		protected internal int m_storeTypeCached = 0;
		protected internal byte[] m_certificateBlob = ComponentCore.gfr;
		/// <summary>
		/// Populated only when the loaded data yields a public key block. When it is non-empty,
		/// FindCertificate describes the key from these bytes instead of from a certificate.
		/// </summary>
		protected internal byte[] m_privateKeyBlob = ComponentCore.gfr;
		protected internal byte[] m_publicKeyBlob = ComponentCore.gfr;
		/// <summary>
		/// The input text of the store types that are read as text (6, 8, 13, 14, 16). Fl resets it
		/// to null.
		/// </summary>
		protected internal string m_storeText = null;

		protected internal RYg() : base(new object())
		{
		}

		public void hU(string s)
		{
			// A value that StringEqualsProxy.Q matches against "*" is stored as "". Every other
			// value is kept as TextByteUtil.H returned it.
			m_store = TextByteUtil.H(s);
			if (StringEqualsProxy.Q<string, string>(m_store, "*", 736, 730))
				m_store = "";
		}

		public virtual void ch(int i, byte[] key, string password)
		{
			// The password is stored before LoadStore runs because the parsing branches read
			// m_password rather than taking it as an argument.
			m_password = password;
			m_storeTypeCached = i;
			LoadStore(i, key);
		}

		public virtual void Fl()
		{
			m_storeText = null;
		}

		private void LoadStore(int storeType, byte[] key)
		{
			// By default the input object is the result of TextByteUtil.Hu on the raw bytes. The
			// five text types listed below replace it.
			object input = TextByteUtil.Hu(key);
			bool keepInput;

			switch(storeType)
			{
			case 6: //Pem Key
			case 8: //SSH Public Key
			case 13: //PppPublicKeyOnly
			case 14: //OpenSSHPublicKey
			case 16: // RsaPublicKeyXml
				// For these types the input is kept as text in m_storeText. The key bytes are
				// rebuilt through RSv.fD, and input is rebuilt from them with TextByteUtil.Hi.
				keepInput = false;
				break;
			default:
				keepInput = true;
				break;
			}

			if (!keepInput)
			{
				m_storeText = (string)input;
				key = RSv.fD(input as string);
				input = TextByteUtil.Hi(key);
			}

			// When TextByteUtil.ca accepts the input, the method returns without loading anything
			// and without raising an error.
			if(TextByteUtil.ca(input as string))
				return;

			// Counting before parsing lets the final check tell whether this call added a
			// certificate, even when earlier ch calls already filled the cache.
			int initialCount = m_certificateCache.v();
			// Every matched block is read through fixed group indexes. Group 0 is the whole block,
			// 3 the label, 5 and 7 the key type and kind parts, 8 the headers and 9 the base64
			// body. record.Q() drives the loop over further blocks.
			RjS record = (RjS)RSv.gqy.D(input as string);
			RYS certStruct;

			if(record.i())
			{
				do
				{
					string block = record.r(0);
					string type = record.r(3);
					string keyType = record.r(5);
					string keyKind = record.r(7);
					string headers = record.r(8);
					string data = record.r(9);

					// This runs when the label is null or aR.h returns 0 for it. Store types 6 to
					// 9 reject such blocks, while types 10 and 13 rebuild keyType from "SSH2 " and
					// the keyKind that was matched. That rebuild must happen before the lines
					// below overwrite keyKind.
					if(!(type != null && aR.h<string>(type, '\'', 'B') != 0))
					{
						switch(storeType)
						{
						case 6:
						case 7:
						case 8:
						case 9: // SshPublicKeyBlob
							throw new CodedException(271, "Cannot open certificate store: public key encoding method is unknown.");
						case 10: // PppPrivateKey
						case 13: // PppPublicKeyOnly
							keyType = TwoPartConcatProxy.B<string, string>("SSH2 ", keyKind, '?', 47);
							break;
						}

						// For an unlabelled block, a password for which aR.h returns more than 0
						// selects PRIVATE decoding. Any other password, including null, selects
						// PUBLIC.
						if(m_password != null && aR.h<string>(m_password, 'Đ', 'ŵ') > 0)
						{
							keyKind = "PRIVATE";
						}
						else
						{
							keyKind = "PUBLIC";
						}
					}

					// Blocks labelled CERTIFICATE go into the cache, and all other blocks are
					// decoded as keys. Because each decoded key is assigned to m_keyManager, the
					// last key block in the input wins.
					if(type is string && TextByteUtil.Be(type, "CERTIFICATE"))
					{
						certStruct = new RYS();
						certStruct.w = LoadCertificate(RSv.fD(TextByteUtil.HP(data)));
						certStruct.K = GetSubject(certStruct.w);
						ListAddProxy.R<object, ArrayList>(m_certificateCache, certStruct, 152, 251);
					}
					else
					{
						if(TextByteUtil.Be(keyKind, "PUBLIC"))
						{
							// The whole matched block (group 0) is kept, not just the body, so
							// FindCertificate can match it again later and fingerprint it.
							m_publicKeyBlob = TextByteUtil.HP(block);
						}
						m_keyManager = DecodeKey(data, m_password, headers, keyKind, keyType, m_store);
					}
				} while (record.Q());
			}
			else
			{
				// This branch runs when no block pattern matched the input. Types 8 and 9 then
				// read the whole input as one certificate, and any CodedException is rewrapped
				// with code 271.
				if(storeType==8 || storeType==9)
				{
					try
					{
						certStruct = new RYS();
						certStruct.w = LoadCertificate(RSv.fD(key));
						certStruct.K = GetSubject(certStruct.w);
						ListAddProxy.R<object, ArrayList>(m_certificateCache, certStruct, 736, 643);
					}
					catch(CodedException ex)
					{
						throw new CodedException(ex, 271, "Invalid certificate.");
					}
				}
				else
				{
					if (storeType == 13 || storeType == 10)
					{
						// Types 10 and 13 try a second pattern. On a match, group 6 supplies the
						// key bytes; otherwise the raw key bytes are used as they are. Either way
						// the bytes become m_publicKeyBlob and are decoded as "SSH2 PUBLIC" with
						// no password.
						record = (RjS)RSv.gra.D(input as string);
						if (record.i())
						{
							input = record.r(6);
							key = TextByteUtil.HW((string)input);
						}
						m_publicKeyBlob = key;
						m_keyManager = DecodeKey(key, "", "", "PUBLIC", "SSH2 PUBLIC", m_store);
					}
					else
					{
						if (storeType == 14 || storeType == 15)
						{
							// Types 14 and 15 accept only input that matches the PPK pattern, and
							// raise error 271 otherwise.
							record = (RjS)RSv.grb.D(input as string);
							if (record.i())
							{
								m_keyManager = LoadPpkKey(record, m_password, m_store);
							}
							else
							{
								throw new CodedException(271, "Cannot open certificate store: PPK encoding method is unknown.");
							}
						}
						else
						{
							if(storeType == 16 || storeType == 17)
							{
								// Types 16 and 17 require one of the three XML element names to be
								// found by DeleteTable.t before the text is loaded into an RYQ
								// document.
								if(MelmeTro.OdataOps.DeleteTable.t<string, string>(input as string, "DSAKeyValue", 585, 515) >= 0 || MelmeTro.OdataOps.DeleteTable.t<string, string>(input as string, "RSAKeyValue", 445, 503) >= 0 || MelmeTro.OdataOps.DeleteTable.t<string, string>((string)input, "X509Data", 655, 709) >= 0)
								{
									RYQ xc = new RYQ(null, new object());
									xc.DK(true);
									xc.DD(input as string);
									ObjectVector xp = new ObjectVector();
									// ParseXmlKey puts certificates into the cache and keys into
									// xp. Only the first key in xp is kept, and an input that
									// produced neither raises an error.
									ParseXmlKey(xc.currentDomNode, m_store, m_certificateCache, xp);
									if(!(m_certificateCache.v() > 0 || xp.v() > 0))
									{
										throw new CodedException(271, "Cannot open certificate store: XML encoding method is unknown.");
									}
									if(xp.v() > 0)
									{
										m_keyManager = (RSL)xp.r(0);
									}
								}
								else
								{
									throw new CodedException(271, "Cannot open certificate store: XML encoding method is unknown.");
								}
							}
							else
							{
								if(storeType==7 || storeType==6)
								{
									// Types 6 and 7 fall back to reading the bytes as a single
									// certificate. The original CodedException is replaced by the
									// generic store error.
									try
									{
										certStruct = new RYS();
										certStruct.w = LoadCertificate(RSv.fD(key));
										certStruct.K = GetSubject(certStruct.w);
										ListAddProxy.R<object, ArrayList>(m_certificateCache, certStruct, 900, 999);
									}
									catch(CodedException)
									{
										throw new CodedException(271, "Cannot open certificate store: could not read store data.");
									}
								}
								else
								{
									// Every other store type ends here when no block pattern
									// matched.
									throw new CodedException(271, "Cannot open certificate store: could not read store data.");
								}
							}
						}
					}
				}
			}

			// A certificate is synthesized only when this call added none and the key has a
			// private part (f() is non-null). Setting o to true marks the entry as generated, and
			// FindCertificate copies that flag out through aG.
			if(m_certificateCache.v() == initialCount && m_keyManager != null && m_keyManager.f() != null)
			{
				certStruct = new RYS();
				certStruct.w = CreateSelfSignedCertificate(m_keyManager);
				certStruct.K = GetSubject(certStruct.w);
				certStruct.o = true;
				m_certificateCache.Add(certStruct);
			}
		}

		/// <summary>
		/// Builds a SHA1 self-signed certificate valid for 365 days for the loaded key. The subject
		/// is "CN=pem_key_" followed by TextByteUtil.L(). Algorithm 2 and 3 take their own branches, and
		/// every other algorithm uses the default branch.
		/// </summary>
		private static RXL CreateSelfSignedCertificate(RSL key)
		{
			RXL certificate = new RXL();
			object rsaParameters = null;
			// The objects from key.f() and key.r() are cast to a different pair of types in each
			// branch below. The choice follows key.X(): 2, then 3, then everything else.
			object privateKey = key.f();
			object publicKey = key.r();

			if (key.X() == 2)
			{
				rsaParameters = RSv.u((RFj)privateKey, (RFw)publicKey);
			}
			else
			{
				if (key.X() == 3)
				{
					rsaParameters = RSv.X((RFX)privateKey, (IEcPublicKey)publicKey);
				}
				else
				{
					rsaParameters = RSv.g((RFg)privateKey, (RFF)publicKey);
				}
			}

			try
			{
				certificate.j = RSv.W(rsaParameters, TwoPartConcatProxy.B<string, string>("CN=pem_key_", TextByteUtil.L(), 'ɺ', 618), 1, 0, 365, null, null, "SHA1");
			}
			catch (CryptographicException ex)
			{
				// Only a CryptographicException from RSv.W is wrapped. Any other exception
				// propagates unchanged.
				throw new CodedException(ex);
			}

			return certificate;
		}

		private static RXL LoadCertificate(byte[] encodedData)
		{
			RXL certificate = new RXL();
			certificate.u(encodedData);
			return certificate;
		}

		/// <summary>
		/// Walks the XML tree recursively. An X509Data node yields a certificate, and RSAKeyValue
		/// or DSAKeyValue nodes yield key objects. Any other node is descended into child by child,
		/// so wrappers such as KeyInfo/KeyValue at any depth are searched.
		/// </summary>
		private static void ParseXmlKey(RaF certificateData, string store, ObjectVector cache, ObjectVector privateKeys)
		{
			RaF key;
			int num;

			if (certificateData == null)
				return;

			if( certificateData.m( "X509Data" ) )
			{
				object x509Certificate = certificateData.FJ("X509Certificate");

				// When the X509Certificate child is absent or is not an RaF, the X509Data node
				// contributes nothing.
				if (x509Certificate is RaF)
				{
					RYS record = new RYS();
					record.w = LoadCertificate(TextByteUtil.P(((RaF)x509Certificate).FJ()));
					record.K = GetSubject(record.w);
					ListAddProxy.R<object, ArrayList>(cache, record, 297, 330);
				}
			}
			else
			{
				if( certificateData.m("RSAKeyValue"))
				{
					RSAParameters rsaParameters = default(RSAParameters);
					num = 0;
					// Children are matched by element name, and children with unknown names are
					// skipped. If a name repeats, the later child's value wins. Fields with no
					// matching child stay null in the parameters.
					while (num < certificateData.FF())
					{
						key = certificateData.FG(num);

						if (key.m("Modulus"))
						{
							rsaParameters.Modulus = TextByteUtil.P(key.FJ());
						}
						else
						{
							if( key.m("Exponent"))
							{
								rsaParameters.Exponent = TextByteUtil.P(key.FJ());
							}
							else
							{
								if( key.m("D"))
								{
									rsaParameters.D = TextByteUtil.P(key.FJ());
								}
								else
								{
									if( key.m("P"))
									{
										rsaParameters.P = TextByteUtil.P(key.FJ());
									}
									else
									{
										if( key.m("Q"))
										{
											rsaParameters.Q = TextByteUtil.P(key.FJ());
										}
										else
										{
											if( key.m("InverseQ"))
											{
												rsaParameters.InverseQ = TextByteUtil.P(key.FJ());
											}
										}
									}
								}
							}
						}

						num++;
					}

					// The RSa is added with whatever fields were found, even when some are
					// missing. No check runs here.
					ListAddProxy.R<object, ArrayList>(privateKeys, new RSa(rsaParameters, store), 407, 500);
				}
				else
				{
					if( certificateData.m("DSAKeyValue"))
					{
						DSAParameters dsaParameters = default(DSAParameters);
						num = 0;
						while (num < certificateData.FF())
						{
							key = certificateData.FG(num);

							if( key.m("P"))
							{
								dsaParameters.P = TextByteUtil.P(key.FJ());
							}
							else
							{
								if( key.m("Q"))
								{
									dsaParameters.Q = TextByteUtil.P(key.FJ());
								}
								else
								{
									if( key.m("G"))
									{
										dsaParameters.G = TextByteUtil.P(key.FJ());
									}
									else
									{
										if( key.m("Y"))
										{
											dsaParameters.Y = TextByteUtil.P(key.FJ());
										}
										else
										{
											if( key.m("X"))
											{
												dsaParameters.X = TextByteUtil.P(key.FJ());
											}
										}
									}
								}
							}

							num++;
						}

						// The DSA parameters are gathered the same way as the RSA ones, and the
						// resulting RSi is added without validation.
						ListAddProxy.R<object, ArrayList>(privateKeys, new RSi(dsaParameters, store), 804, 839);
					}
					else
					{
						num = 0;
						while (num < certificateData.FF())
						{
							ParseXmlKey(certificateData.FG(num), store, cache, privateKeys);
							num++;
						}
					}
				}
			}
		}

		private static RSL LoadPpkKey(RjS record, string password, string store)
		{
			// Group 3 names the encryption, group 6 holds the public part and group 8 the private
			// part. The private part is decrypted through RSv.B before the algorithm is known.
			string encryption = record.r(3);
			string publicData = record.r(6);
			string privateData = record.r(8);
			Rvp privateReader = new Rvp(RSv.B(RSv.fD(TextByteUtil.HP(privateData)), password, encryption));
			Rvp encoder = new Rvp(RSv.fD(TextByteUtil.HP(publicData)));
			string hashAlgorithm = "";
			RSL result;

			try
			{
				// The first string read from the public data selects the key class: ssh-rsa gives
				// RSY and ssh-dss gives RSC. Any other value raises error 271.
				hashAlgorithm = encoder.a();
			}
			catch(CodedException e)
			{
				throw new CodedException(e, 271, "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.");
			}

			if (TextByteUtil.Be(hashAlgorithm, "ssh-rsa"))
			{
				result = new RSY(encoder, privateReader, store);
			}
			else
			{
				if (TextByteUtil.Be(hashAlgorithm, "ssh-dss"))
				{
					result = new RSC(encoder, privateReader, store);
				}
				else
				{
					throw new CodedException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
				}
			}

			return result;
		}

		private static RSL DecodeKey(string data, string password, string headers, string keyKind, string keyType, string store)
		{
			// Turns the body text into bytes with TextByteUtil.HP and delegates to the byte
			// overload.
			RSL key = DecodeKey(TextByteUtil.HP(data), password, headers, keyKind, keyType, store);
			return key;
		}

		private static RSL DecodeKey(byte[] key, string password, string headers, string keyKind, string keyType, string store)
		{
			// cipher and iv stay null unless a DEK-Info header sets them. Both being null is what
			// routes PRIVATE and ENCRYPTED PRIVATE blocks to LoadPkcs8Key further down.
			byte[] iv = null;
			string cipher = null;
			bool isPrivate = keyKind != null && TextByteUtil.Be(keyKind, "PRIVATE");
			RSL pkcsKeyStruct = null;

			// Legacy PEM headers are scanned for DEK-Info, whose value has the form
			// "cipher,hex-iv". The iv bytes pass through TextByteUtil.v with 8 before use.
			if (headers != null && aR.h<string>(headers, '̳', '͖') > 0)
			{
				RjS header = (RjS)RSv.gqz.D(headers);
				if (header.i())
				{
					do
					{
						string name = header.r(1);
						object value = header.r(2);
						if (value is string && aR.h<string>(value as string, '¡', 'Ä') > 0)
						{
							value = SE.V<string>((string)value, 220, 236);
							if (TextByteUtil.Be(name, "DEK-Info"))
							{
								// Example: with a value of "DES-EDE3-CBC,0011…" the cipher is
								// "DES-EDE3-CBC" and the text after the comma becomes the iv
								// bytes.
								string[] parts = (string[])TextByteUtil.SR((string)value, ",", true);
								cipher = parts[0];
								iv = TextByteUtil.v(8, TextByteUtil.HP(parts[1]));
							}
						}
					} while (header.Q());
				}
			}

			// The bytes pass through RSv.fD once here, so every branch below sees the same
			// converted key.
			key = RSv.fD(key);

			if (TextByteUtil.Be(keyType, "SSH2 ENCRYPTED PRIVATE"))
			{
				Rvp outerEncoder = new Rvp(key);
				// The first m() result must equal the fixed header value. The second m() result is
				// discarded before the algorithm and cipher strings are read.
				if (outerEncoder.m() != 1064303083)
				{
					throw new CodedException(271, RvB.J<string, string, string>("Cannot open certificate store: invalid header in \"", keyType, "\" data.", 'ȼ', 522) as string);
				}
				outerEncoder.m();
				string algorithm = outerEncoder.a();
				cipher = outerEncoder.a();
				key = outerEncoder.sc();
				// The payload is decrypted with a null iv before the algorithm is examined. The
				// algorithm text then passes through Http2ConnectionState.T and is tested with
				// Fwa.K against the three names below. When no name matches, the result stays null
				// and the error at the end is raised.
				key = RSv.i(key, password, cipher, null, true);
				algorithm = Http2ConnectionState.T<string>(algorithm, 928, '·');

				if (Fwa.K<string, string>(algorithm, "if-modn{sign{rsa", 'ǲ', 433))
				{
					pkcsKeyStruct = new RSj(key, store);
				}
				else
				{
					if (Fwa.K<string, string>(algorithm, "dl-modp{sign{dsa", 'ό', 911))
					{
						pkcsKeyStruct = new RSX(key, store);
					}
					else
					{
						if (Fwa.K<string, string>(algorithm, "ec-modp", 'Ȣ', 609))
						{
							pkcsKeyStruct = new RvR(key, store);
						}
					}
				}
			}
			else
			{
				if (TextByteUtil.Be(keyType, "SSH2 PUBLIC"))
				{
					// The first string read from the key data selects the class: ssh-rsa gives
					// RSw, ssh-dss gives RSM and names accepted by Fwa.K for "ecdsa-sha2-" give
					// RvE. Anything else raises error 271.
					Rvp encoder = new Rvp(key);
					string algorithm = "";
					try
					{
						algorithm = encoder.a();
					}
					catch (CodedException e)
					{
						throw new CodedException(e, 271, "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.");
					}

					if (TextByteUtil.Be(algorithm, "ssh-rsa"))
					{
						pkcsKeyStruct = new RSw(encoder, store);
					}
					else
					{
						if (TextByteUtil.Be(algorithm, "ssh-dss"))
						{
							pkcsKeyStruct = new RSM(encoder, store);
						}
						else
						{
							if (Fwa.K<string, string>(algorithm, "ecdsa-sha2-", 'ŉ', 266))
							{
								pkcsKeyStruct = new RvE(encoder, store);
							}
							else
							{
								throw new CodedException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
							}
						}
					}
				}
				else
				{
					if (isPrivate)
					{
						// The checks run in order: PKCS#8 when no DEK-Info was seen, then OPENSSH
						// PRIVATE, then legacy RSA/DSA/EC blocks decrypted with the header's
						// cipher and iv. A plain "PRIVATE" type that carries DEK-Info matches none
						// of the later names and ends in the unknown-format error.
						if (cipher == null && iv == null && (TextByteUtil.Be(keyType, "ENCRYPTED PRIVATE") || TextByteUtil.Be(keyType, "PRIVATE")))
						{
							// isDer is false because the bytes already went through RSv.fD above.
							pkcsKeyStruct = LoadPkcs8Key(key, false, TextByteUtil.Be(keyType, "ENCRYPTED PRIVATE"), password, store);
						}
						else
						{
							if (TextByteUtil.Be(keyType, "OPENSSH PRIVATE"))
							{
								pkcsKeyStruct = LoadOpenSshKey(key, password, store);
							}
							else
							{
								key = RSv.i(key, password, cipher, iv, false);
								if (TextByteUtil.Be(keyType, "RSA PRIVATE"))
								{
									pkcsKeyStruct = new RSp(key, store);
								}
								else
								{
									if (TextByteUtil.Be(keyType, "DSA PRIVATE"))
									{
										pkcsKeyStruct = new MIROREL(key, store);
									}
									else
									{
										if (TextByteUtil.Be(keyType, "EC PRIVATE"))
										{
											pkcsKeyStruct = new RSZ(key, store);
										}
									}
								}
							}
						}
					}
					else
					{
						// A bare "PUBLIC" type goes to LoadPublicKey, which picks the class from
						// the algorithm OID.
						if (TextByteUtil.Be(keyType, "RSA PUBLIC"))
						{
							pkcsKeyStruct = new RST(key, store);
						}
						else
						{
							if (TextByteUtil.Be(keyType, "DSA PUBLIC"))
							{
								pkcsKeyStruct = new RSO(key, store);
							}
							else
							{
								if (TextByteUtil.Be(keyType, "EC PUBLIC"))
								{
									pkcsKeyStruct = new Rvn(key, store);
								}
								else
								{
									if (TextByteUtil.Be(keyType, "PUBLIC"))
									{
										pkcsKeyStruct = LoadPublicKey(key, store);
									}
								}
							}
						}
					}
				}
			}

			// Every branch that produced no key object ends in this single error.
			if (pkcsKeyStruct == null)
			{
				throw new CodedException(271, "Cannot open certificate store: the private key format is unknown.");
			}

			return pkcsKeyStruct;
		}

		/// <summary>
		/// Fills key and iv from a 48-byte bcrypt-derived buffer. Bytes 0..31 feed key and bytes
		/// 32..47 feed iv, so key may be at most 32 bytes and iv at most 16. Only "bcrypt" derives
		/// anything; any other kdfName leaves key and iv untouched. The ComponentCore.K check runs before
		/// kdfName is looked at, so every OpenSSH key is refused while it is set, encrypted or not.
		/// </summary>
		internal static void DeriveOpenSshKey(string password, string kdfName, byte[] salt, int rounds, byte[] key, byte[] iv)
		{
			if (ComponentCore.K)
			{
				throw new CryptographicException("OpenSSH formatted keys are not supported in FIPS compliance mode.");
			}

			if (TextByteUtil.Be(kdfName, "bcrypt"))
			{
				// output holds 48 bytes: bytes 0..31 go to key and bytes 32..47 go to iv. result
				// and temp each hold one 32-byte block.
				byte[] output = new byte[48];
				byte[] result = new byte[32];
				byte[] temp = new byte[32];
				int remaining = 48;
				// Worked numbers: remaining is 48, so stride = (48+31)/32 = 2 and amount =
				// (48+1)/2 = 24. Two passes of the count loop fill the buffer: count 1 writes even
				// indexes 0..46 and count 2 writes odd indexes 1..47.
				int stride = (remaining + 32 - 1) / 32;
				int amount = (remaining + stride - 1) / stride;
				int keyLength = remaining;

				HashAlgorithm sha = (HashAlgorithm)EZd.yW("sha512");
				RSn.x<HashAlgorithm>(sha, 914, 998);
				// The password is hashed once with SHA-512, and that hash is reused for every
				// block and every round.
				byte[] passwordBytes = TextByteUtil.HP(password);
				RYO.l<HashAlgorithm>(sha, passwordBytes, 0, passwordBytes.Length, 'V', 80);
				byte[] passwordHash = (byte[])EZd.yP(sha);

				// countSalt is the salt followed by a 4-byte big-endian block counter, so count 1
				// appends the bytes 00 00 00 01.
				byte[] countSalt = new byte[salt.Length + 4];
				HashtableProxy.r(salt, 0, countSalt, 0, salt.Length);

				int count = 1;
				while (remaining > 0)
				{
					countSalt[salt.Length] = (byte)((count & 4278190080L) >> 24);
					countSalt[salt.Length + 1] = (byte)((count & 16711680) >> 16);
					countSalt[salt.Length + 2] = (byte)((count & 65280) >> 8);
					countSalt[salt.Length + 3] = (byte)(count & 255);

					RSn.x<HashAlgorithm>(sha, 476, 424);
					RYO.l<HashAlgorithm>(sha, countSalt, 0, countSalt.Length, 'm', 107);
					byte[] saltHash = (byte[])EZd.yP(sha);
					// EuC.O receives passwordHash and the salted hash, and writes into result.
					// temp keeps a copy of result so the rounds below can chain from it.
					EuC.O(passwordHash, saltHash, result);
					nFj.x<Array, Array>(result, 0, temp, 0, temp.Length, 478, 398);

					// Each additional round hashes temp, passes it through EuC.O again and XORs it
					// into result. When rounds is 0 or 1, only the first pass runs.
					for (int round = 1; round < rounds; round++)
					{
						RSn.x<HashAlgorithm>(sha, 998, 914);
						RYO.l<HashAlgorithm>(sha, temp, 0, temp.Length, 'Ř', 350);
						saltHash = (byte[])EZd.yP(sha);
						EuC.O(passwordHash, saltHash, temp);
						for (int i = 0; i < 32; i++)
						{
							result[i] ^= temp[i];
						}
					}

					int taken = amount;
					amount = amount > remaining ? remaining : amount;
					for (int i = 0; i < amount; i++)
					{
						// The interleaving places byte i of block count at i*stride + count - 1.
						// Any index at or beyond keyLength stops the copy, and taken records how
						// many bytes were placed.
						int dest = i * stride + (count - 1);
						if (dest >= keyLength)
						{
							taken = i;
							break;
						}
						output[dest] = result[i];
					}

					remaining -= taken;
					count++;
				}

				// The copy lengths come from the callers' arrays. LoadOpenSshKey passes 32 and 16,
				// which fit the 48-byte buffer exactly.
				Array.Copy(output, 0, key, 0, key.Length);
				Array.Copy(output, 32, iv, 0, iv.Length);
			}
		}

		private static RSL LoadOpenSshKey(byte[] key, string password, string store)
		{
			RSL privateKey = null;

			try
			{
				// For kdf "none", salt stays empty and rounds stays 0; DeriveOpenSshKey then
				// derives nothing and the key bytes are read without decryption.
				byte[] salt = new byte[0];
				byte[] aesKey = new byte[32];
				byte[] aesIv = new byte[16];
				int rounds = 0;
				Rvp encoder = new Rvp(key);

				string magic = encoder.C();
				if (!TextByteUtil.Be(magic, "openssh-key-v1"))
				{
					throw new CodedException("Error decoding MAGIC.");
				}

				string cipherName = encoder.a();
				string kdfName = encoder.a();
				// With kdf "none" one a() result is discarded. Otherwise one m() result is
				// discarded, and salt and rounds are taken from the sc() and m() calls that
				// follow.
				if (TextByteUtil.Be(kdfName, "none"))
				{
					encoder.a();
				}
				else
				{
					encoder.m();
					salt = encoder.sc();
					rounds = encoder.m();
				}
				encoder.m();
				encoder.m();

				// Called even for kdf "none"; in that case it only performs the ComponentCore.K check.
				DeriveOpenSshKey(password, kdfName, salt, rounds, aesKey, aesIv);

				// The public key copy is skipped with a fixed number of calls per type: two sc()
				// for ssh-rsa, four for ssh-dss, a() plus sc() for ecdsa-sha2-nistp256 and one
				// sc() for ssh-ed25519. Other types make no calls.
				string publicKeyType = encoder.a();
				if (TextByteUtil.Be(publicKeyType, "ssh-rsa"))
				{
					encoder.sc();
					encoder.sc();
				}
				else
				{
					if (TextByteUtil.Be(publicKeyType, "ssh-dss"))
					{
						encoder.sc();
						encoder.sc();
						encoder.sc();
						encoder.sc();
					}
					else
					{
						if (TextByteUtil.Be(publicKeyType, "ecdsa-sha2-nistp256"))
						{
							encoder.a();
							encoder.sc();
						}
						else
						{
							if (TextByteUtil.Be(publicKeyType, "ssh-ed25519"))
							{
								encoder.sc();
							}
						}
					}
				}

				int privateLength = encoder.m();

				// Decryption uses AES-CTR for "aes256-ctr" and otherwise AES-CBC with no padding,
				// so for CBC privateLength must be a multiple of 16. Any other length raises a
				// CryptographicException, which is reported as a decode failure.
				if (TextByteUtil.Be(kdfName, "bcrypt"))
				{
					SymmetricAlgorithm aes = null;
					try
					{
						// Any failure to obtain the AES instance is reported as error 271 with the
						// original message text from CodedException.P.
						aes = (SymmetricAlgorithm)EZd.yU("aes");
					}
					catch (Exception e)
					{
						throw new CodedException(271, CodedException.P(e));
					}
					byte[] decrypted;
					if (TextByteUtil.Be(cipherName, "aes256-ctr"))
					{
						decrypted = DecryptCtr(aes, aesKey, aesIv, encoder.uh(privateLength));
					}
					else
					{
						EZd.a(aes, CipherMode.CBC);
						EZd.L(aes, PaddingMode.None);
						ICryptoTransform decryptor = (ICryptoTransform)ColumnDescription.I<SymmetricAlgorithm>(aes, aesKey, aesIv, 667, 688);
						decrypted = decryptor.TransformFinalBlock(encoder.uh(privateLength), 0, privateLength);
					}
					// After H() and f() receive the decrypted bytes, the calls below run the same
					// way for the encrypted and the unencrypted case.
					encoder.H();
					encoder.f(decrypted, 0, decrypted.Length);
				}

				// Two m() results are discarded before the key type string is read.
				encoder.m();
				encoder.m();
				string keyType = encoder.a();

				if (TextByteUtil.Be(keyType, "ssh-rsa"))
				{
					// Object initializers are evaluated in textual order, so the sc() results are
					// assigned as Modulus, Exponent, D, InverseQ, P, Q. DP and DQ are not set.
					privateKey = new RSa(new RSAParameters() { Modulus = encoder.sc(), Exponent = encoder.sc(), D = encoder.sc(), InverseQ = encoder.sc(), P = encoder.sc(), Q = encoder.sc() }, store);
				}
				else
				{
					if (TextByteUtil.Be(keyType, "ssh-dss"))
					{
						privateKey = new RSi(new DSAParameters() { P = encoder.sc(), Q = encoder.sc(), G = encoder.sc(), Y = encoder.sc(), X = encoder.sc() }, store);
					}
					else
					{
						if (TextByteUtil.Be(keyType, "ecdsa-sha2-nistp256"))
						{
							// The curve comes from the name string through RSu.O. The point bytes
							// are passed to RSu.f with that curve, and the scalar becomes a
							// BigNumber built with sign argument 1.
							string curve = RSu.O(encoder.a()) as string;
							object point = RSu.f(encoder.sc(), curve);
							Asn1Codec.BigNumber privateValue = new Asn1Codec.BigNumber(1, encoder.sc());
							privateKey = new RvF(curve, point as RFM, privateValue, store);
						}
						else
						{
							if (TextByteUtil.Be(keyType, "ssh-ed25519"))
							{
								// For ssh-ed25519 the three fields are consumed but privateKey
								// stays null, so DecodeKey then raises its unknown-format error.
								encoder.sc();
								encoder.sc();
								encoder.sc();
							}
						}
					}
				}
			}
			catch (CodedException)
			{
				// A CodedException keeps its own code and message. A CryptographicException or any
				// other exception is wrapped with code 271 and an OpenSSH-specific prefix.
				throw;
			}
			catch (CryptographicException cryptoExc)
			{
				throw new CodedException(271, TwoPartConcatProxy.B<string, string>("Failed to decode OpenSSH private key: ", CodedException.P(cryptoExc), 'Ċ', 282));
			}
			catch (Exception e)
			{
				throw new CodedException(271, TwoPartConcatProxy.B<string, string>("Failed to decode OpenSSH private key: ", CodedException.P(e), '˾', 750));
			}

			return privateKey;
		}

		private static byte[] DecryptCtr(SymmetricAlgorithm aes, byte[] key, byte[] iv, byte[] data)
		{
			aes.Mode = CipherMode.ECB;
			aes.Padding = PaddingMode.None;
			// The counter is cloned so the caller's iv is not changed. In ECB mode the zero IV
			// passed to CreateEncryptor has no effect.
			byte[] counter = (byte[])iv.Clone();
			byte[] block = new byte[16];
			byte[] output = new byte[data.Length];
			using (ICryptoTransform encryptor = aes.CreateEncryptor(key, new byte[16]))
			{
				for (int i = 0; i < data.Length; i += 16)
				{
					encryptor.TransformBlock(counter, 0, 16, block, 0);
					// The last block may be partial: for 20 bytes of data, the second block XORs
					// only 4 bytes of keystream.
					for (int j = 0; j < 16 && i + j < data.Length; j++)
					{
						output[i + j] = (byte)(data[i + j] ^ block[j]);
					}
					// Increments the 16-byte counter as a big-endian number with carry. For
					// example, a counter ending in 00 FF becomes one ending in 01 00.
					for (int k = 15; k >= 0 && ++counter[k] == 0; k--)
					{
					}
				}
			}
			return output;
		}

		private static RSL LoadPkcs8Key(byte[] key, bool isDer, bool isEncrypted, string nameOrPassword, string store)
		{
			RSL pkcsKeyStruct = null;
			BerEncodingBuffer encoder;

			try
			{
				if (isDer)
				{
					key = RSv.fD(key);
				}

				if (isEncrypted)
				{
					encoder = new BerEncodingBuffer(key);
					// The encrypted payload and the parameters are read by fixed BER paths. The
					// outer algorithm OID must name PBES2 and the key derivation OID must name
					// PBKDF2, and the salt and iteration count come from the derivation's
					// parameters.
					key = encoder.O(0).u(1);
					string type = encoder.O(0).O(0).WS();
					string type2 = encoder.O(0).O(0).O(1).O(0).WS();
					BerEncodingBuffer parameters = encoder.O(0).O(0).O(1).O(0).O(1);
					byte[] salt = parameters.WL() as byte[];
					int iterCount = parameters.WJ();
					BerEncodingBuffer encScheme = encoder.O(0).O(0).O(1).O(1);
					string enAlgOID = encScheme.WS();
					byte[] iv = encScheme.WL() as byte[];

					if (!(StringEqualsProxy.Q<string, string>(type2, "1.2.840.113549.1.5.12", 589, 631) && StringEqualsProxy.Q<string, string>(type, "1.2.840.113549.1.5.13", 769, 827)))
					{
						throw new CodedException(271, "Failed to decode PKCS8 private key: we only support pkcs5PBKDF2 & pkcs5PBES2.");
					}

					// Only the DES-EDE3-CBC OID is accepted. It is then replaced by the cipher
					// name that RSv.o takes, together with "hmacsha1" and the iteration count.
					if (!StringEqualsProxy.Q<string, string>(enAlgOID, "1.2.840.113549.3.7", 938, 912))
					{
						throw new CodedException(271, "Failed to decode PKCS8 private key: we only support DES-EDE3-CBC encryption schema.");
					}

					enAlgOID = "DES-EDE3-CBC";
					key = RSv.o(key, nameOrPassword, enAlgOID, salt, false, "hmacsha1", iterCount, iv);
				}

				encoder = new BerEncodingBuffer(key);
				encoder.S();
				// The decrypted or plain key is read as BER. The OID at child 1 is one of the
				// well-known RSA, DSA or EC public key algorithm OIDs, and it selects the same
				// classes DecodeKey uses for RSA, DSA and EC private blocks.
				string algOID = encoder.O(1).WS();

				if (StringEqualsProxy.Q<string, string>(algOID, "1.2.840.113549.1.1.1", 852, 878))
				{
					pkcsKeyStruct = new RSp(key, store);
				}
				else
				{
					if (StringEqualsProxy.Q<string, string>(algOID, "1.2.840.10040.4.1", 835, 889))
					{
						pkcsKeyStruct = new MIROREL(key, store);
					}
					else
					{
						if (StringEqualsProxy.Q<string, string>(algOID, "1.2.840.10045.2.1", 670, 676))
						{
							pkcsKeyStruct = new Rvk(key, store);
						}
						else
						{
							throw new CodedException(271, TwoPartConcatProxy.B<string, string>("Cannot open certificate store: unknown algorithm OID: ", algOID, 'é', 249));
						}
					}
				}
			}
			catch (CodedException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new CodedException(271, "Failed to decode PKCS8 private key: " + CodedException.P(e));
			}

			return pkcsKeyStruct;
		}

		private static RSL LoadPublicKey(byte[] key, string store)
		{
			RSL pkcsKeyStruct = null;
			BerEncodingBuffer encoder;
			try
			{
				encoder = new BerEncodingBuffer(key);
				encoder.S();
				// The OID here sits at child 0. The RSA, DSA and EC OIDs map to RST, RSO and Rvn,
				// the same classes DecodeKey uses for its RSA, DSA and EC PUBLIC types.
				string outerSequence = encoder.O(0).WS();

				if (StringEqualsProxy.Q<string, string>(outerSequence, "1.2.840.113549.1.1.1", 624, 586))
				{
					pkcsKeyStruct = new RST(key, store);
				}
				else
				{
					if (StringEqualsProxy.Q<string, string>(outerSequence, "1.2.840.10040.4.1", 68, 126))
					{
						pkcsKeyStruct = new RSO(key, store);
					}
					else
					{
						if (StringEqualsProxy.Q<string, string>(outerSequence, "1.2.840.10045.2.1", 894, 836))
						{
							pkcsKeyStruct = new Rvn(key, store);
						}
						else
						{
							throw new CodedException(271, TwoPartConcatProxy.B<string, string>("Cannot open certificate store: unknown algorithm OID: ", outerSequence, 'ƣ', 435));
						}
					}
				}
			}
			catch (CodedException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new CodedException(271, "Failed to decode public key: " + CodedException.P(e));
			}

			return pkcsKeyStruct;
		}

		public virtual Raa kA(string issuer, string serialNumber)
		{
			// Passing an empty subject and a null blob makes FindCertificate use the
			// issuer-and-serial path whenever aR.h is above zero for both arguments.
			Raa publicKey = FindCertificate(issuer, serialNumber, "", null);
			return publicKey;
		}

		public virtual Raa kA(string subject, byte[] fileSshPublicKeyBlob)
		{
			// Empty issuer and serial force the subject and blob path for every record.
			Raa publicKey = FindCertificate("", "", subject, fileSshPublicKeyBlob);
			return publicKey;
		}

		protected internal virtual Raa FindCertificate(string issuer, string serialNumber, string subject, byte[] fileSshPublicKeyBlob)
		{
			RYS certificateStruct = null;
			int ctr = 0;

			while (ctr < m_certificateCache.v())
			{
				RYS record = (RYS)m_certificateCache.r(ctr);

				// The path is chosen per record: issuer plus serial when aR.h is above 0 for both,
				// otherwise subject and blob matching.
				if (aR.h<string>(issuer, 'ȉ', 'ɬ') > 0 && aR.h<string>(serialNumber, 'Ð', 'µ') > 0)
				{
					string issuerName = GetIssuer(record.w);
					string certSerial = GetSerialNumber(record.w);

					// This loop has no break, so when several certificates match, the last one
					// wins. Both serials pass through ResultColumn.F before the comparison.
					if (StringEqualsProxy.Q<string, string>(issuerName, issuer, 273, 299) && StringEqualsProxy.Q<string, string>(ResultColumn.F<string>(certSerial, 1, '<'), ResultColumn.F<string>(serialNumber, 504, 'ǅ'), 795, 801))
					{
						certificateStruct = record;
					}
				}
				else
				{
					string subjectName = GetSubject(record.w);
					// "*" takes the first record and stops. An exact or RSv.fl-normalized subject
					// match also stops the loop.
					if (StringEqualsProxy.Q<string, string>(subject, "*", 663, 685))
					{
						certificateStruct = record;
						break;
					}

					if (TextByteUtil.Be(subjectName, subject) || TextByteUtil.Be(RSv.fl(subjectName), RSv.fl(subject)))
					{
						certificateStruct = record;
						break;
					}

					// A partial match from DeleteTable.t is only a fallback: it is taken while
					// nothing has been chosen yet, and the loop continues. A blob match below
					// replaces any earlier candidate, so a later matching encoding outranks a
					// partial subject match.
					if (!(certificateStruct is RYS) && (MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(subjectName, 870, '́'), Http2ConnectionState.T<string>(subject, 1019, 'Ϝ'), 987, 913) > -1 || MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(RSv.fl(subjectName), 351, 'Ÿ'), RSv.fl(Http2ConnectionState.T<string>(subject, 88, '\u007F')), 882, 824) > -1))
					{
						certificateStruct = record;
					}

					if (TextByteUtil.Bx(fileSshPublicKeyBlob, GetEncoded(record.w)))
					{
						certificateStruct = record;
					}
				}

				ctr++;
			}

			Raa publicKeyStruct = new Raa();

			// When a public key blob was loaded, the result describes that key even if a
			// certificate matched. The algorithm name follows m_keyManager.X(): 1 gives RSA_RSA, 2
			// X957_DSA and 3 IdEcPublicKey.
			if (m_publicKeyBlob != null && m_publicKeyBlob.Length > 0)
			{
				publicKeyStruct.a(m_publicKeyBlob);
				if (m_keyManager.X() == 1)
				{
					publicKeyStruct.i("RSA_RSA");
				}
				else
				{
					if (m_keyManager.X() == 2)
					{
						publicKeyStruct.i("X957_DSA");
					}
					else
					{
						if (m_keyManager.X() == 3)
						{
							publicKeyStruct.i("IdEcPublicKey");
						}
					}
				}

				byte[] decodeData = ComponentCore.gfr;
				// The stored blob is tested against the block pattern again. Without a match it
				// goes through RSv.fD, and with one through RSv.fW, before MD5, SHA-1 and SHA-256
				// fingerprints are taken.
				RjS sshHeader = (RjS)RSv.gqy.D(Asn1Codec.PemEncodingHelper.DecodeAsciiText(m_publicKeyBlob));
				if (!sshHeader.i())
				{
					decodeData = RSv.fD(m_publicKeyBlob);
				}
				else
				{
					decodeData = RSv.fW(m_publicKeyBlob);
				}

				publicKeyStruct.Z(RSv.vv("MD5", decodeData));
				publicKeyStruct.ah(RSv.vv("SHA1", decodeData));
				publicKeyStruct.aa(RSv.vv("SHA256", decodeData));

				if (m_keyManager != null)
				{
					publicKeyStruct.N(m_keyManager.sl());
				}
			}
			else
			{
				if (certificateStruct != null)
				{
					// A matched certificate also updates m_subject, which is copied into the
					// result through u().
					m_subject = GetSubject(certificateStruct.w);
					byte[] encoded = GetEncoded(certificateStruct.w);
					publicKeyStruct.a(encoded);
					publicKeyStruct.B(GetValidTo(certificateStruct.w));
					publicKeyStruct.w(GetValidFrom(certificateStruct.w));
					publicKeyStruct.O(GetKeyUsages(certificateStruct.w));
					publicKeyStruct.f(GetIssuer(certificateStruct.w));
					publicKeyStruct.S(certificateStruct.K);
					publicKeyStruct.i(GetPublicKeyAlgorithm(certificateStruct.w));
					publicKeyStruct.N(GetKeySize(certificateStruct.w));
					publicKeyStruct.L(GetSerialNumber(certificateStruct.w));
					publicKeyStruct.T(GetSignatureAlgorithm(certificateStruct.w));
					publicKeyStruct.u(m_subject);
					publicKeyStruct.Z(RSv.vv("MD5", encoded));
					publicKeyStruct.ah(RSv.vv("SHA1", encoded));
					publicKeyStruct.aa(RSv.vv("SHA256", encoded));
					publicKeyStruct.aj(GetVersion(certificateStruct.w));
					publicKeyStruct.aB(certificateStruct.H);
					publicKeyStruct.aG(certificateStruct.o);
				}
				else
				{
					// Error 272 is raised only when neither a certificate nor a key was found. A
					// loaded key with no certificate returns an almost empty Raa.
					if (m_keyManager == null)
					{
						throw new CodedException(272, "Cannot find specified certificate.");
					}
				}
			}

			// Records the y() value of whichever result is returned.
			m_certificateBlob = publicKeyStruct.y();
			return publicKeyStruct;
		}

		public virtual void hc(string Algorithm)
		{
			throw new CodedException(r, "Not implemented.");
		}

		protected internal byte[] GetEncoded(RXL certificate)
		{
			object encoded = TextByteUtil.J(certificate.u());
			return (byte[])encoded;
		}

		protected internal string GetValidTo(RXL certificate)
		{
			// Both validity getters format their dates with the pattern "dd-MMM-yyyy HH:mm:ss".
			DateTime expDt = RSv.v(certificate.j.Q.ihd.b.x, certificate.j.Q.ihd.b.e);
			object formattedDate = RdQ.r(expDt, "dd-MMM-yyyy HH:mm:ss");
			return (string)formattedDate;
		}

		protected internal string GetValidFrom(RXL certificate)
		{
			DateTime startDate = RSv.v(certificate.j.Q.ihd.a.x, certificate.j.Q.ihd.a.e);
			object formattedDate = RdQ.r(startDate, "dd-MMM-yyyy HH:mm:ss");
			return formattedDate as string;
		}

		protected internal ObjectVector GetKeyUsages(RXL certificate)
		{
			RXu extArrayStruct;
			ArrayList chainExtensions;

			// Extensions are read only when the certificate's gdy flag is set. Otherwise an empty
			// list is returned.
			if (certificate.j.Q.ihf.gdy)
			{
				extArrayStruct = new RXu();
				extArrayStruct.u(certificate.j.Q.ihf.t);
				chainExtensions = RSv.PP(extArrayStruct);
			}
			else
			{
				chainExtensions = new ObjectVector();
			}
			return chainExtensions as ObjectVector;
		}

		protected internal string GetIssuer(RXL certificate)
		{
			string issuer = RSv.D(certificate.j.Q.R.v);
			return issuer;
		}

		protected internal static string GetPublicKeyAlgorithmId(RXL certificate)
		{
			object algorithm = RSv.Pt(certificate.j.Q.ihe);
			return algorithm as string;
		}

		protected internal string GetPublicKeyAlgorithm(RXL certificate)
		{
			object algorithm = RSv.fg(certificate.j.Q.ihe);
			return (string)algorithm;
		}

		protected internal int GetKeySize(RXL certificate)
		{
			int keySize = RSv.fQ(certificate.j.Q.ihe);
			return keySize;
		}

		protected internal string GetSerialNumber(RXL certificate)
		{
			byte[] sn = certificate.j.Q.T.t;
			// The serial is written in base 16 and left-padded with "0" until ctr reaches twice
			// the byte count. For example, 3 serial bytes whose hex gives an aR.h of 5 receive one
			// leading "0", making 6 digits.
			string hex = ResultColumn.F<string>(new Asn1Codec.BigNumber(1, sn).vi(16), 117, 'H');
			int ctr = aR.h<string>(hex, 'ź', 'ğ');
			while (ctr < sn.Length * 2)
			{
				hex = TwoPartConcatProxy.B<string, string>("0", hex, '̓', 851);
				ctr++;
			}

			return hex;
		}

		protected internal string GetSignatureAlgorithm(RXL certificate)
		{
			object algorithm = certificate.j.T.x.R;
			object encoded = RSv.fa(algorithm as string);
			return encoded as string;
		}

		protected internal static string GetSubject(RXL certificate)
		{
			string subject = RSv.D(certificate.j.Q.v.v);
			return subject;
		}

		protected internal string GetVersion(RXL certificate)
		{
			string strCertVersion;
			object version = certificate.j.Q.t.b;
			// The version field counts from zero, so 0 gives V1 and 2 gives V3. Values outside
			// 0..2 give "".
			switch (((VersionNumberElement)version).H)
			{
			case 0:
				strCertVersion = "V1";
				break;
			case 1:
				strCertVersion = "V2";
				break;
			case 2:
				strCertVersion = "V3";
				break;
			default:
				strCertVersion = "";
				break;
			}

			return strCertVersion;
		}

		public virtual RFk kx(string subject, string nameOrPassword)
		{
			object privateKey;

			// The result is the private part of the loaded key, or null when no key is loaded or
			// the object is not an RFk.
			if (m_keyManager != null)
			{
				privateKey = m_keyManager.f();
			}
			else
			{
				privateKey = null;
			}

			return privateKey as RFk;
		}

		public virtual RRZ kc(string subject, byte[] fileSshPublicKeyBlob)
		{
			object publicKey;
			if (m_keyManager != null)
			{
				// A loaded key always takes precedence over the certificates.
				publicKey = m_keyManager.r();
			}
			else
			{
				RYS certStruct = null;
				int ctr = 0;
				while (ctr < m_certificateCache.v())
				{
					RYS record = (RYS)m_certificateCache.r(ctr);
					// Unlike FindCertificate, this loop never stops early, so "*" selects the last
					// record. An exact subject match replaces any earlier choice, a partial match
					// counts only while none is chosen, and a blob match always replaces.
					if (StringEqualsProxy.Q<string, string>(subject, "*", 533, 559))
					{
						certStruct = record;
					}
					else
					{
						if (StringEqualsProxy.Q<string, string>(GetSubject(record.w), subject, 117, 79))
						{
							certStruct = record;
						}
						else
						{
							if (certStruct == null && MelmeTro.OdataOps.DeleteTable.t<string, string>(GetSubject(record.w), subject, 558, 612) > -1)
							{
								certStruct = record;
							}
						}
					}

					if (TextByteUtil.Bx(fileSshPublicKeyBlob, GetEncoded(record.w)))
					{
						certStruct = record;
					}

					ctr++;
				}

				// When no record matched, GetPublicKey receives null and the method returns null.
				publicKey = GetPublicKey(certStruct != null ? certStruct.w : null);
			}
			return publicKey as RRZ;
		}

		protected internal RRZ GetPublicKey(RXL certificate)
		{
			object publicKey;
			if (certificate == null)
			{
				publicKey = null;
			}
			else
			{
				publicKey = RSv.fz(certificate.j.Q.ihe);
			}
			return (RRZ)publicKey;
		}

		/// <summary>
		/// Exports the public key of the matching certificate or of the loaded key as PEM. The
		/// label comes from the algorithm name. For an unrecognised algorithm the DER bytes are
		/// passed to TextByteUtil.Hi without a label.
		/// </summary>
		public virtual string ke(string subject, byte[] fileSshPublicKeyBlob)
		{
			// The record is chosen as in kc. Here, however, a matched certificate takes precedence
			// over the loaded key.
			RYS certStruct = null;
			int ctr = 0;
			while (ctr < m_certificateCache.v())
			{
				RYS record = (RYS)m_certificateCache.r(ctr);
				if (StringEqualsProxy.Q<string, string>(subject, "*", 364, 342))
				{
					certStruct = record;
				}
				else
				{
					if (StringEqualsProxy.Q<string, string>(GetSubject(record.w), subject, 311, 269))
					{
						certStruct = record;
					}
					else
					{
						if (!(certStruct is RYS) && MelmeTro.OdataOps.DeleteTable.t<string, string>(GetSubject(record.w), subject, 282, 336) > -1)
						{
							certStruct = record;
						}
					}
				}

				if (TextByteUtil.Bx(fileSshPublicKeyBlob, GetEncoded(record.w)))
				{
					certStruct = record;
				}

				ctr++;
			}

			// When neither a certificate nor a key supplies a public key object, data stays
			// ComponentCore.gfr before the label step.
			byte[] data = ComponentCore.gfr;
			object algoStruct = null;
			string algorithm2 = "";

			if (certStruct != null && certStruct.w != null)
			{
				algoStruct = GetPublicKey(certStruct.w);
				algorithm2 = GetPublicKeyAlgorithm(certStruct.w);
			}
			else
			{
				if (m_keyManager != null)
				{
					algoStruct = m_keyManager.r();
					if (m_keyManager.X() == 1)
					{
						algorithm2 = "RSA_RSA";
					}
					else
					{
						if (m_keyManager.X() == 2)
						{
							algorithm2 = "X957_DSA";
						}
						else
						{
							if (m_keyManager.X() == 3)
							{
								algorithm2 = "IdEcPublicKey";
							}
						}
					}
				}
			}

			if (algoStruct as RRZ != null)
			{
				data = ((RRZ)algoStruct).jx();
			}

			if (StringEqualsProxy.Q<string, string>(algorithm2, "RSA_RSA", 603, 609))
			{
				data = TextByteUtil.r(data, "RSA PUBLIC KEY");
			}
			else
			{
				if (StringEqualsProxy.Q<string, string>(algorithm2, "X957_DSA", 934, 924))
				{
					data = TextByteUtil.r(data, "DSA PUBLIC KEY");
				}
				else
				{
					if (StringEqualsProxy.Q<string, string>(algorithm2, "IdEcPublicKey", 70, 124))
					{
						data = TextByteUtil.r(data, "EC PUBLIC KEY");
					}
				}
			}

			string decodedData = TextByteUtil.Hi(data);

			return decodedData;
		}

		public virtual string kl(string subject, string nameOrPassword)
		{
			object algoStruct;
			string encodedData;
			byte[] deerData;
			int keyType;

			try
			{
				// The method returns null when no key is loaded, and also when any step throws.
				if (m_keyManager == null)
				{
					return null;
				}
				algoStruct = m_keyManager.f();
				deerData = ComponentCore.gfr;
				if (algoStruct as RFk != null)
				{
					deerData = ((RFk)algoStruct).jx();
				}

				// The PEM label follows FA(), which for a loaded key is its X() value. Types other
				// than 1 to 3 are converted without a label.
				keyType = FA();

				switch (keyType)
				{
					case 1:
						deerData = TextByteUtil.r(deerData, "RSA PRIVATE KEY");
						break;
					case 2:
						deerData = TextByteUtil.r(deerData, "DSA PRIVATE KEY");
						break;
					case 3:
						deerData = TextByteUtil.r(deerData, "EC PRIVATE KEY");
						break;
				}

				encodedData = TextByteUtil.Hi(deerData);
			}
			catch (Exception)
			{
				encodedData = null;
			}

			return encodedData;
		}

		public virtual bool hY(string subject)
		{
			try
			{
				if (m_keyManager == null)
				{
					// The method returns true only for a loaded key whose private part is
					// non-null. Exceptions count as false.
					return false;
				}
				return m_keyManager.f() != null;
			}
			catch (Exception) {}
			return false;
		}

		public virtual string hk(string subject)
		{
			string returnValue = "";
			return returnValue;
		}

		public virtual int FA()
		{
			int returnValue;
			// The method returns 0 when nothing was loaded and -1 when only certificates were
			// loaded. Otherwise it returns the key's own X() type.
			if (m_keyManager == null)
			{
				if (m_certificateCache.v() > 0)
				{
					returnValue = -1;
				}
				else
				{
					returnValue = 0;
				}
			}
			else
			{
				returnValue = m_keyManager.X();
			}
			return returnValue;
		}

		public virtual RSS[] hR(string subject)
		{
			ObjectVector caCerts = new ObjectVector();
			RXL encodedCert = null;
			int ctr = 0;
			// The last record whose stored subject K equals the argument is chosen. When none
			// matches, the first cached record is used.
			while (ctr < m_certificateCache.v())
			{
				RYS record = (RYS)m_certificateCache.r(ctr);
				if (StringEqualsProxy.Q<string, string>(record.K, subject, 939, 913))
				{
					encodedCert = record.w;
				}
				ctr++;
			}

			if (encodedCert == null && m_certificateCache.v() > 0)
			{
				encodedCert = ((RYS)m_certificateCache.r(0)).w;
			}

			if (encodedCert != null)
			{
				// The chosen certificate comes first in the array, followed by the issuers that
				// AddIssuers finds.
				ListAddProxy.R<object, ArrayList>(caCerts, new RSS(TextByteUtil.r(GetEncoded(encodedCert), "CERTIFICATE")), 275, 368);
				AddIssuers(encodedCert, caCerts);
			}

			RSS[] result = (RSS[])caCerts.ToArray(typeof(RSS));
			return result;
		}

		private void AddIssuers(RXL cert, ObjectVector cache)
		{
			string certSubject = GetSubject(cert);
			string certIssuer = GetIssuer(cert);
			int ctr;
			RYS record;
			string subject;
			RSS chainedCert;

			// A self-issued certificate ends the chain.
			if (StringEqualsProxy.Q<string, string>(certSubject, certIssuer, 424, 402))
			{
				return;
			}

			for (ctr = 0; ctr < m_certificateCache.v(); ctr++)
			{
				record = (RYS)m_certificateCache.r(ctr);
				subject = GetSubject(record.w);
				// The first cached certificate whose subject equals this issuer and which passes
				// RSv.vp against cert.j is added, and the walk then continues from it. For A
				// issued by B, and B issued by a self-signed C, the chain becomes A, B, C.
				if (StringEqualsProxy.Q<string, string>(certIssuer, subject, 875, 849))
				{
					chainedCert = new RSS(TextByteUtil.r(GetEncoded(record.w), "CERTIFICATE"));
					try
					{
						if (RSv.vp(cert.j, chainedCert))
						{
							ListAddProxy.R<object, ArrayList>(cache, chainedCert, 749, 654);
							AddIssuers(record.w, cache);
							return;
						}
					}
					catch (CryptographicException)
					{
					}
				}
			}
		}

		public virtual void he(RCL store)
		{
			int ctr = 0;
			while (ctr < m_certificateCache.v())
			{
				RXL certStruct = ((RYS)m_certificateCache.r(ctr)).w;
				// Every cached certificate is passed to store.P with its PEM text, subject,
				// issuer, serial and false.
				store.P(TextByteUtil.r(GetEncoded(certStruct), "CERTIFICATE"), GetSubject(certStruct), GetIssuer(certStruct), GetSerialNumber(certStruct), false);
				ctr++;
			}
		}

		/// <summary>
		/// Every member from here to the end of the class only throws CodedException with code r
		/// and the same message.
		/// </summary>
		public virtual void I(string Algorithm, int PathLenConstraint, int KeySize, int validityInDays, RSS certificate, Raa certExtensions, ObjectVector chainCertificates, string signatureAlgorithm, int privateKeyFormat, string password)
		{
			throw new CodedException(r, "Functionality not available");
		}

		public virtual byte[] hI(string Algorithm)
		{
			throw new CodedException(r, "Functionality not available");
		}

		public virtual void lo(string path, string alias, string password, int keyFormat)
		{
			throw new CodedException(r, "Functionality not available");
		}

		public virtual void lq(byte[] encodedCSR, string pathOut, string alias, int keyFormat)
		{
			throw new CodedException(r, "Functionality not available");
		}

		public virtual void R(string Algorithm, int PathLenConstraint, int KeySize, int validityInDays, RSS certificate, Raa certExtensions, ObjectVector chainCertificates, string signatureAlgorithm, int privateKeyFormat, string password)
		{
			throw new CodedException(r, "Functionality not available");
		}

		public virtual string lo(byte[] pfxData, long expectedSize, int nameOrPassword, int storeCertificateTypeOrSignHash, string CertificateName)
		{
			throw new CodedException(r, "Functionality not available");
		}

		public virtual IntPtr Mz()
		{
			throw new CodedException(r, "Functionality not available");
		}

		public virtual void ht(IntPtr certContext)
		{
			throw new CodedException(r, "Functionality not available");
		}
	}
}

/*
 * Reads a PKCS#12 store from bytes or a file, keeps its certificate bags in Entries and its key
 * bags in keyEntries, and decrypts keys only when asked. WriteEntry records the password in
 * KeyType and the source in RawPublicData and StoreKind. ParseStore then walks the content infos,
 * decrypting password-protected parts through DecryptWithFallback and DecryptPbe, and
 * ParseSafeContents sorts the bags. Certificates and keys are linked by the local key ID
 * attribute, which becomes a certificate's Fingerprint and a key's Alias. Lookup, Resolve and
 * GetCount decrypt a key bag on every call and record its algorithm OID in keyAlgorithm; Configure
 * writes a rebuilt store back to the same file or buffer.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using CryptoBridge = Asn1Codec.CryptoHelper3;
using Certificate = Asn1Codec.Certificate;

namespace Ciphers
{
	internal sealed partial class Pkcs12CertificateStore : CertificateStore2
	{
		/// <summary>
		/// Algorithm OID of the key most recently decrypted by DecryptPrivateKey, GetCount or
		/// Resolve; Lookup reads it straight after its own DecryptPrivateKey call, so those two
		/// steps must stay in that order.
		/// </summary>
		private string keyAlgorithm = "";
		/// <summary>
		/// Key bags in store order; FindKeyEntry returns the first with a matching Alias, so a
		/// duplicate alias hides later entries.
		/// </summary>
		private ObjectList keyEntries = new ObjectList();
		protected internal Pkcs12CertificateStore() : base()
		{
		}
		
		public override void WriteEntry(int storeType, byte[] data, string password)
		{
			// Password and source are recorded before any early return, so Configure can later
			// write to the same file or buffer even when nothing was read.
			KeyType = password;
			RawPublicData = Asn1Codec.PemEncodingHelper.CloneBytes(data);
			StoreKind = storeType;
			// Kind 2 treats data as a file name (passed through DecodeTrimmedNull) whose bytes are
			// read; an empty or missing result leaves the store empty without error.
			if (storeType == 2)
			{
				object fileData = CertificateHelper.ReadFileBytes(Asn1Codec.PemEncodingHelper.DecodeTrimmedNull(data));
				if ((byte[])fileData == null || (fileData as byte[]).Length == 0)
				{
					return;
				}
				data = (byte[])fileData;
			}
			else if (data.Length == 0)
			{
				return;
			}
			// Input with no non-ASCII bytes is passed through RunTransform with mode 1 before
			// parsing; other input is parsed as it is.
			if (!Asn1Codec.PemEncodingHelper.ContainsNonAscii(data))
			{
				data = Asn1Codec.PemEncodingHelper.RunTransform(1, data);
			}
			try
			{
				ParseStore(data);
			}
			catch (CodecException ex)
			{
				// A wrong password and a malformed structure both surface as this one
				// CodecException, which wraps the original exception.
				throw new CodecException(ex, "Cannot open certificate store: Invalid format or the specified password is not correct.");
			}
		}
		
		private void ParseStore(byte[] data)
		{
			// Only an outer content of type DataContent is read; any other type leaves
			// contentInfos empty, so no certificates or keys are loaded.
			CompositeEncoder pfx = new CompositeEncoder();
			pfx.ReadExact(data);
			ContentInfosEncoder contentInfos = new ContentInfosEncoder();
			if (pfx.itemEncoder.Recipients.x is DataContent)
			{
				contentInfos.ReadExact(((DataContent)pfx.itemEncoder.Recipients.x).Value);
			}
			for (int i = 0; i < contentInfos.ChildCount(); i++)
			{
				ContentInfo contentInfo = (ContentInfo)contentInfos.GetChild(i);
				// Plain data parts are parsed directly; encrypted parts are first decrypted with
				// the algorithm OID and parameters from their header. Parts of any other type are
				// skipped.
				if (contentInfo.Recipients.x is DataContent)
				{
					ParseSafeContents(((DataContent)contentInfo.Recipients.x).Value);
				}
				else if (contentInfo.Recipients.x is ExtensionSequence)
				{
					ExtensionSequence encrypted = (ExtensionSequence)contentInfo.Recipients.x;
					PssSignatureEncoder algorithm = (PssSignatureEncoder)encrypted.Body.t;
					object p = algorithm.Core.P;
					byte[] array = this.DecryptWithFallback(encrypted.Body.O.Value, (string)p, algorithm.Inner as Asn1Element);
					ParseSafeContents(array);
				}
			}
		}
		
		private void ParseSafeContents(byte[] data)
		{
			SafeContentsEncoder safeContents = new SafeContentsEncoder();
			safeContents.ReadExact(data);
			for (int i = 0; i < safeContents.ChildCount(); i++)
			{
				// Bags are sorted by the type of their value: certificate bags become SignerEntry
				// items in Entries, and SystemInfoHelper bags become KeyEntry items whose key
				// stays encrypted until used.
				EncryptedDataEncoder bag = (EncryptedDataEncoder)safeContents.GetChild(i);
				if (bag.parameters.x is ContentTypeCodec)
				{
					ContentTypeCodec certBag = (ContentTypeCodec)bag.parameters.x;
					// Only X.509 certificate bags are read; other certificate types are skipped.
					if (certBag.ContentTypeOid.P == "1.2.840.113549.1.9.22.1")
					{
						CertificateChoice certificate = new CertificateChoice();
						certificate.ReadExact(((FolderPathProvider)certBag.ContentPayload.x).Value);
						// Fingerprint takes the localKeyId attribute and Description the
						// friendlyName attribute, the same attributes that give a key bag its
						// Alias and FriendlyName, which is how Attach pairs them.
						SignerEntry item = new SignerEntry
						{
							Fingerprint = this.GetBagAttribute(bag.paddingEncoder.Children, "1.2.840.113549.1.9.21"),
							Description = this.GetBagAttribute(bag.paddingEncoder.Children, "1.2.840.113549.1.9.20"),
							Certificate = certificate
						};
						FinallyElement.AppendItem<object, ArrayList>(this.Entries, item, 756, 'ʱ');
					}
				}
				else if (bag.parameters.x is SystemInfoHelper)
				{
					KeyEntry item2 = new KeyEntry
					{
						Alias = this.GetBagAttribute(bag.paddingEncoder.Children, "1.2.840.113549.1.9.21"),
						FriendlyName = this.GetBagAttribute(bag.paddingEncoder.Children, "1.2.840.113549.1.9.20"),
						PrivateKey = (SystemInfoHelper)bag.parameters.x
					};
					FinallyElement.AppendItem<object, ArrayList>(this.keyEntries, item2, 956, 'Ϲ');
				}
			}
		}
		
		/// <summary>
		/// Returns the first value of the first attribute with this OID whose value has the
		/// expected tag: an OCTET STRING (tag 4) for localKeyId, read through ReadUnsignedIntBE and
		/// printed in decimal, or a BMPString (tag 30) for friendlyName, decoded as UTF-16BE. A
		/// match with another tag is passed over and the search goes on; no match yields an empty
		/// string.
		/// </summary>
		private string GetBagAttribute(ObjectList attributes, string oid)
		{
			for (int i = 0; i < attributes.GetCount(); i++)
			{
				TimeAttributeValue attribute = (TimeAttributeValue)attributes.Get(i);
				if (attribute.f.P == oid)
				{
					Asn1Element element = (Asn1Element)attribute.k.GetChild(0);
					object value = element.Value;
					if (oid == "1.2.840.113549.1.9.21" && element.Tag == 4)
					{
						return "" + Asn1Codec.PemEncodingHelper.ReadUnsignedIntBE((byte[])value, 0, ((byte[])value).Length);
					}
					if (oid == "1.2.840.113549.1.9.20" && element.Tag == 30)
					{
						string result = Asn1Codec.PemEncodingHelper.DecodeWithCharsetStrict((byte[])value, "UTF-16BE");
						// Trailing NUL characters are stripped, so a name encoded as "key" plus a
						// zero terminator comes back as "key".
						while (result.Length > 0 && result[result.Length - 1] == 0)
						{
							result = result.Substring(0, result.Length - 1);
						}
						return result;
					}
				}
			}
			return "";
		}
		
		/// <summary>
		/// Later matches overwrite earlier ones, so the last matching certificate wins; a match on
		/// rawData can override a subject match. With no match an empty string is returned.
		/// </summary>
		public override string Encode(string subject, byte[] rawData)
		{
			SignerEntry selected = null;
			for (int i = 0; i < this.Entries.GetCount(); i++)
			{
				SignerEntry entry = (SignerEntry)this.Entries.Get(i);
				if (subject == "*")
				{
					selected = entry;
				}
				else if (CatchKeyword.CompareText<string, string>(CertificateStore2.GetSubject((CertificateChoice)entry.Certificate), subject, 17, 37) > -1)
				{
					selected = entry;
				}
				if (Asn1Codec.PemEncodingHelper.BytesEqual(rawData, this.GetRawData((CertificateChoice)entry.Certificate)))
				{
					selected = entry;
				}
			}
			if (selected == null)
			{
				return "";
			}
			return (string)CertificateStore2.GetSerialNumber((CertificateChoice)selected.Certificate);
		}
		
		/// <summary>
		/// With a real password any failure is rethrown at once; only the empty and single-NUL
		/// passwords get a second try. If the first try threw and the second gave no valid BER, the
		/// first error is rethrown; if the first try returned bytes that are not valid BER and the
		/// second fails too, those first bytes are returned.
		/// </summary>
		private byte[] DecryptWithFallback(byte[] data, string algorithmOid, Asn1Element parameters)
		{
			object obj = null;
			CodecException firstError = null;
			try
			{
				obj = this.DecryptPbe(data, algorithmOid, parameters);
			}
			catch (CodecException ex)
			{
				if (this.KeyType != "" && this.KeyType != "\0")
				{
					throw;
				}
				firstError = ex;
			}
			// An empty password and a single NUL password are handled differently by PKCS#12
			// implementations, so when one fails or gives output that is not valid BER the other
			// is tried. The stored password is always restored afterwards.
			if ((this.KeyType == "" || this.KeyType == "\0") && (obj == null || !BerStream.IsValidEncoding((byte[])obj)))
			{
				string text = this.KeyType;
				try
				{
					// For example, with KeyType "" and a first attempt that throws, the retry runs
					// with "\0", and valid output from it is returned.
					this.KeyType = ((this.KeyType == "") ? "\0" : "");
					byte[] array2 = this.DecryptPbe(data, algorithmOid, parameters);
					if (BerStream.IsValidEncoding(array2))
					{
						obj = array2;
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					this.KeyType = text;
				}
			}
			if (obj == null && firstError != null)
			{
				throw firstError;
			}
			return (byte[])obj;
		}
		
		/// <summary>
		/// Derives a key of num/8 bytes and an 8-byte IV with a SHA-1 key deriver, using the salt
		/// and iteration count from the parameters, then decrypts with RC4, triple DES or RC2 as
		/// the OID selects.
		/// </summary>
		private byte[] DecryptPbe(byte[] data, string algorithmOid, Asn1Element parameters)
		{
			int num = 0;
			// Key length in bits by OID: 128 for RC4-128, two-key triple DES and RC2-128; 40 for
			// RC4-40 and RC2-40; 192 for three-key triple DES. For example RC2-40 gives 40/8 = 5
			// key bytes; an unknown OID keeps 0 and ends in an empty result.
			if (algorithmOid == "1.2.840.113549.1.12.1.1" || algorithmOid == "1.2.840.113549.1.12.1.4" || algorithmOid == "1.2.840.113549.1.12.1.5")
			{
				num = 128;
			}
			else if (algorithmOid == "1.2.840.113549.1.12.1.2" || algorithmOid == "1.2.840.113549.1.12.1.6")
			{
				num = 40;
			}
			else if (algorithmOid == "1.2.840.113549.1.12.1.3")
			{
				num = 192;
			}
			byte[] array = (byte[])parameters.DecodeValue();
			EncryptedContentCodec pbeParameters = new EncryptedContentCodec();
			pbeParameters.ReadExact(array);
			KeyDeriver keyDeriver = new KeyDeriver();
			keyDeriver.SetSalt(pbeParameters.ContentCodec.Value);
			keyDeriver.SetHashName("SHA1");
			// The password is whatever KeyType holds at call time, which DecryptWithFallback swaps
			// to try the other empty form.
			keyDeriver.SetPassword(this.KeyType);
			byte[] result;
			try
			{
				byte[] array2 = (byte[])keyDeriver.DeriveKeyVariant1(pbeParameters.ParamsCodec.J, num / 8);
				byte[] iv = (byte[])keyDeriver.DeriveKeyVariant2(pbeParameters.ParamsCodec.J, 8);
				ICryptoTransform transform = null;
				if (algorithmOid == "1.2.840.113549.1.12.1.1" || algorithmOid == "1.2.840.113549.1.12.1.2")
				{
					result = Rc4Stub.DecryptRc4(data, array2);
				}
				else if (algorithmOid == "1.2.840.113549.1.12.1.3" || algorithmOid == "1.2.840.113549.1.12.1.4")
				{
					SymmetricAlgorithm symmetricAlgorithm = CryptoBridge.CreateSymmetricAlgorithm("3des");
					CryptoBridge.SetPadding(symmetricAlgorithm, PaddingMode.PKCS7);
					CryptoBridge.SetCipherMode(symmetricAlgorithm, CipherMode.CBC);
					transform = (ICryptoTransform)AsnPublicKeyAlgorithm.i<SymmetricAlgorithm>(symmetricAlgorithm, array2, iv, 160, 182);
					result = transform.TransformFinalBlock(data, 0, data.Length);
				}
				else if (algorithmOid == "1.2.840.113549.1.12.1.5" || algorithmOid == "1.2.840.113549.1.12.1.6")
				{
					SymmetricAlgorithm symmetricAlgorithm2 = CryptoBridge.CreateSymmetricAlgorithm("rc2");
					CryptoBridge.SetPadding(symmetricAlgorithm2, PaddingMode.PKCS7);
					CryptoBridge.SetCipherMode(symmetricAlgorithm2, CipherMode.CBC);
					CryptoBridge.SetFeedbackSize(symmetricAlgorithm2, num);
					transform = symmetricAlgorithm2.CreateDecryptor(array2, iv);
					result = transform.TransformFinalBlock(data, 0, data.Length);
				}
				else
				{
					result = Asn1Codec.SessionBase.EmptyBytes;
				}
			}
			catch (Exception ex)
			{
				// Any derivation or decryption failure, such as a padding error in the CBC modes
				// after a wrong password, is reported as a wrong password.
				throw new CodecException(ex, 271, "Cannot open certificate store: The specified password is not correct.");
			}
			return result;
		}
		
		public override void SetLicense(string value)
		{
			throw new CodecException(702, "Not implemented.");
		}
		
		/// <summary>
		/// Exact, case-sensitive alias match; returns null when none matches.
		/// </summary>
		private KeyEntry FindKeyEntry(string alias)
		{
			for (int i = 0; i < this.keyEntries.GetCount(); i++)
			{
				KeyEntry keyEntry = (KeyEntry)this.keyEntries.Get(i);
				if (keyEntry.Alias == alias)
				{
					return keyEntry;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns the key as PEM text labelled RSA PRIVATE KEY or DSA PRIVATE KEY, or an empty
		/// string for any other algorithm. Decryption uses KeyType, the password given to
		/// WriteEntry; a missing alias and any decryption or parse failure all become the same
		/// CodecException.
		/// </summary>
		public override string Lookup(string alias, string password)
		{
			KeyEntry keyEntry = this.FindKeyEntry(alias);
			if (keyEntry == null)
			{
				throw new CodecException(289, "Unable to parse private key");
			}
			string result;
			try
			{
				byte[] array = this.DecryptPrivateKey(keyEntry.PrivateKey);

				if (this.keyAlgorithm == "1.2.840.113549.1.1.1")
				{
					result = Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.WrapPemLabel(array, "RSA PRIVATE KEY"));
				}
				else if (this.keyAlgorithm == "1.2.840.10040.4.1")
				{
					result = Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.WrapPemLabel(array, "DSA PRIVATE KEY"));
				}
				else
				{
					result = "";
				}
			}
			catch (Exception)
			{
				throw new CodecException(289, "Unable to parse private key");
			}
			return result;
		}
		
		/// <summary>
		/// Decrypts a key bag and parses it as a structure whose BodySection holds the algorithm
		/// OID and TrailerSection the key bytes, recording the OID in keyAlgorithm. For RSA a new
		/// structure with version 0, the same OID and a copy of the key bytes is built and its
		/// DecodeValue result is returned; for DSA the decrypted bytes are returned whole; other
		/// algorithms give null.
		/// </summary>
		private byte[] DecryptPrivateKey(SystemInfoHelper key)
		{
			byte[] array = null;
			if (key != null)
			{
				string p = key.NameCodec.Core.P;
				Asn1Element parameters = (Asn1Element)key.NameCodec.Inner;
				array = this.DecryptWithFallback(key.ValueCodec.Value, p, parameters);
			}
			object obj = new SignedDataCodec();
			((SignedDataCodec)obj).ReadExact(array);
			this.keyAlgorithm = ((SignedDataCodec)obj).BodySection.Core.P;
			if (this.keyAlgorithm == "1.2.840.113549.1.1.1")
			{
				byte[] array2 = Asn1Codec.PemEncodingHelper.CloneBytes(((SignedDataCodec)obj).TrailerSection.Value);
				obj = new SignedDataCodec
				{
					HeaderSection =
					{
						J = 0
					},
					BodySection = 
					{
						Core = 
						{
							P = this.keyAlgorithm
						}
					},
					TrailerSection = 
					{
						Value = array2
					}
				};
				return Asn1Codec.PemEncodingHelper.CloneBytes((byte[])((SignedDataCodec)obj).DecodeValue());
			}
			if (this.keyAlgorithm == "1.2.840.10040.4.1")
			{
				return Asn1Codec.PemEncodingHelper.CloneBytes(array);
			}
			return null;
		}
		
		public override bool Contains(string alias)
		{
			return this.FindKeyEntry(alias) != null;
		}
		
		/// <summary>
		/// Friendly name of the key bag with this alias, or an empty string when there is no such
		/// bag or it had no friendlyName attribute.
		/// </summary>
		public override string Normalize(string alias)
		{
			KeyEntry keyEntry = this.FindKeyEntry(alias);
			if (!(keyEntry is KeyEntry))
			{
				return "";
			}
			return keyEntry.FriendlyName;
		}
		
		/// <summary>
		/// Reports the algorithm of the first key bag only: 1 for RSA, 2 for DSA, and -1 for any
		/// other OID or when there are no keys. It decrypts that bag to find out, updates
		/// keyAlgorithm and lets decryption errors propagate.
		/// </summary>
		public override int GetCount()
		{
			if (this.keyEntries.GetCount() > 0)
			{
				SystemInfoHelper key = ((KeyEntry)this.keyEntries.Get(0)).PrivateKey;
				byte[] array = null;
				object p = key.NameCodec.Core.P;
				Asn1Element parameters = (Asn1Element)key.NameCodec.Inner;
				array = this.DecryptWithFallback(key.ValueCodec.Value, (string)p, parameters);
				object obj = new SignedDataCodec();
				((SignedDataCodec)obj).ReadExact(array);
				this.keyAlgorithm = ((SignedDataCodec)obj).BodySection.Core.P;
				if (this.keyAlgorithm == "1.2.840.113549.1.1.1")
				{
					return 1;
				}
				if (this.keyAlgorithm == "1.2.840.10040.4.1")
				{
					return 2;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Builds a private-key object from the decrypted bag, or returns null when its algorithm
		/// is neither RSA nor DSA; like Lookup it decrypts with KeyType, and every failure becomes
		/// a CodecException with code 289.
		/// </summary>
		public override AsymmetricKeyHandle Resolve(string alias, string password)
		{
			KeyEntry keyEntry = this.FindKeyEntry(alias);
			if (!(keyEntry is KeyEntry))
			{
				throw new CodecException(289, "Unable to parse private key");
			}
			AsymmetricKeyHandle result;
			try
			{
				byte[] array = null;
				if (keyEntry.PrivateKey != null)
				{
					object p = keyEntry.PrivateKey.NameCodec.Core.P;
					Asn1Element parameters = (Asn1Element)keyEntry.PrivateKey.NameCodec.Inner;
					array = this.DecryptWithFallback(keyEntry.PrivateKey.ValueCodec.Value, (string)p, parameters);
				}
				object obj = new SignedDataCodec();
				((SignedDataCodec)obj).ReadExact(array);
				this.keyAlgorithm = ((SignedDataCodec)obj).BodySection.Core.P;
				if (this.keyAlgorithm == "1.2.840.113549.1.1.1")
				{
					// The eight integers go into FullPrivateKeySpec in the order modulus, public
					// exponent, private exponent, both primes, both exponents and coefficient.
					object obj2 = new RsaPrivateKey();
					((RsaPrivateKey)obj2).ReadExact(((SignedDataCodec)obj).TrailerSection.Value);
					CipherKey modulus = new CipherKey(1, ((RsaPrivateKey)obj2).Modulus.Value);
					CipherKey publicExponent = new CipherKey(1, ((RsaPrivateKey)obj2).PublicExponent.Value);
					CipherKey privateExponent = new CipherKey(1, ((RsaPrivateKey)obj2).PrivateExponent.Value);
					CipherKey prime1 = new CipherKey(1, ((RsaPrivateKey)obj2).Prime1.Value);
					CipherKey prime2 = new CipherKey(1, ((RsaPrivateKey)obj2).Prime2.Value);
					CipherKey exponent1 = new CipherKey(1, ((RsaPrivateKey)obj2).Exponent1.Value);
					CipherKey exponent2 = new CipherKey(1, ((RsaPrivateKey)obj2).Exponent2.Value);
					CipherKey coefficient = new CipherKey(1, ((RsaPrivateKey)obj2).Coefficient.Value);
					FullPrivateKeySpec keySpec = new FullPrivateKeySpec(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
					object obj3 = KeyParser.CreateDefault("RSA");
					return (obj3 as KeyParser).CreatePrivateEncoder((AlgorithmParams)(object)keySpec) as AsymmetricKeyHandle;
				}
				if (this.keyAlgorithm == "1.2.840.10040.4.1")
				{
					// For DSA the domain values come from the algorithm parameters in BodySection,
					// while the private value comes from TrailerSection.
					object obj4 = new DateTimeEncoding();
					((DateTimeEncoding)obj4).ReadExact(((PssSignatureEncoder)(object)((SignedDataCodec)obj).BodySection).Inner.DecodeValue());
					CertificateStoreHolder holder = new CertificateStoreHolder();
					holder.ReadExact(((SignedDataCodec)obj).TrailerSection.Value);
					CipherKey privateValue = new CipherKey(1, holder.Value);
					CipherKey header = new CipherKey(1, ((DateTimeEncoding)obj4).Header.Value);
					CipherKey value2 = new CipherKey(1, ((DateTimeEncoding)obj4).Value2.Value);
					CipherKey trailer = new CipherKey(1, ((DateTimeEncoding)obj4).Trailer.Value);
					EcKeySpec keySpec2 = new EcKeySpec(privateValue, header, value2, trailer);
					object obj5 = KeyParser.CreateDefault("DSA");
					return (obj5 as KeyParser).CreatePrivateEncoder((AlgorithmParams)(object)keySpec2) as AsymmetricKeyHandle;
				}
			}
			catch (Exception)
			{
				throw new CodecException(289, "Unable to parse private key");
			}
			result = null;
			return result;
		}
		
		/// <summary>
		/// Reports each certificate to the manager as PEM text with its subject, issuer and subject
		/// key hash, plus whether some key bag's Alias equals the certificate's Fingerprint.
		/// </summary>
		public override void Attach(CertificateManager manager)
		{
			for (int i = 0; i < this.Entries.GetCount(); i++)
			{
				CertificateChoice certificate = (CertificateChoice)(object)((SignerEntry)this.Entries.Get(i)).Certificate;
				manager.LogStoreEntry(Asn1Codec.PemEncodingHelper.WrapPemLabel(this.GetRawData(certificate), "CERTIFICATE"), CertificateStore2.GetSubject(certificate), GetIssuer(certificate), GetSubjectKeyHash(certificate), this.Contains(((SignerEntry)this.Entries.Get(i)).Fingerprint));
			}
		}
		
		/// <summary>
		/// Same selection as Encode, with the last match winning, but it returns the certificate's
		/// key from ToAsymmetricKey, or null when nothing matches.
		/// </summary>
		public override IPublicKey Wrap(string subject, byte[] rawData)
		{
			SignerEntry selected = null;
			for (int i = 0; i < this.Entries.GetCount(); i++)
			{
				SignerEntry entry = (SignerEntry)this.Entries.Get(i);
				if (subject == "*")
				{
					selected = entry;
				}
				else if (CatchKeyword.CompareText<string, string>(CertificateStore2.GetSubject((CertificateChoice)entry.Certificate), subject, 635, 591) > -1)
				{
					selected = entry;
				}
				if (Asn1Codec.PemEncodingHelper.BytesEqual(rawData, this.GetRawData((CertificateChoice)entry.Certificate)))
				{
					selected = entry;
				}
			}
			if (selected == null)
			{
				return null;
			}
			return this.ToAsymmetricKey((CertificateChoice)selected.Certificate) as IPublicKey;
		}
		
		/// <summary>
		/// Builds a new PKCS#12 image with KeyType as password, then writes it to the file named in
		/// RawPublicData when StoreKind is 2 (leaving the name in place for later writes), or
		/// otherwise replaces RawPublicData with it. Failures are rethrown with code 291 and the
		/// original message.
		/// </summary>
		public override void Configure(string name, int version, int flags, int options, Certificate certificate, EntryMetadata metadata, ObjectList extensions, string friendlyName, int iterations, string algorithm)
		{
			try
			{
				byte[] data = (byte[])CertificateHelper.BuildPkcs12(name, version, this.KeyType, flags, options, certificate, metadata, extensions, iterations, algorithm);
				if (this.StoreKind == 2)
				{
					FileStreamWrapper fileStream = new FileStreamWrapper(Asn1Codec.PemEncodingHelper.DecodeTrimmedNull(this.RawPublicData));
					fileStream.Write(data as byte[]);
					(fileStream as FileStreamWrapper).Flush();
				}
				else
				{
					this.RawPublicData = Asn1Codec.PemEncodingHelper.CloneBytes(data);
				}
			}
			catch (Exception ex)
			{
				throw new CodecException(291, CodecException.GetMessage(ex));
			}
		}
		
		
		internal sealed class DecryptContext
		{
			internal int Iterations;
			
			internal byte[] Salt;
			
			internal byte[] InitVector;
			
			internal ICryptoTransform Transform;
			
			internal DecryptContext()
			{
			}
		}
	}
}

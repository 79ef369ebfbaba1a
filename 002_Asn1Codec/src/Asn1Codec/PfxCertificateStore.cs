/*
 * Reads a PKCS#12 (PFX) blob, or a file named by the input, and keeps its certificates in the base
 * store's Entries and its key bags in a private list. SendBytes must run first: it stores the
 * password in KeyComment and the raw input in ScratchBuffer, then DecodePfx walks the
 * authenticated safe, decrypting encrypted parts through DecryptWithFallback and DecryptContent
 * before DecodeSafeContents sorts the bags. The lookup methods scan those lists. Methods that
 * decrypt a key bag leave its algorithm OID in keyAlgorithm, and GetSetting reads it right after
 * DecryptPrivateKey sets it. OpenConnection writes a rebuilt PFX back to the file path or the
 * buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using MelmeTro;

namespace Asn1Codec
{
	// PFX(PKCS12) Certificate store implementation
	internal sealed class PfxCertificateStore : CertificateStore
	{
		/// <summary>
		/// OID of the last decrypted private key's algorithm; shared state overwritten by
		/// DecryptPrivateKey, GetPoolSize and GetSession, and read by GetSetting right after its
		/// own decrypt.
		/// </summary>
		string keyAlgorithm = "";
		/// <summary>
		/// Key bags from the last load, in file order; FindPrivateKey matches them by LocalKeyId.
		/// </summary>
		EntryList privateKeys = new EntryList();


		protected internal PfxCertificateStore() : base()
		{
		}


		///////////////////////////////////////////////////////////////////////////////
		// Load PFX data
		public override void SendBytes(int ac, byte[] ad, string af)
		{
			// KeyComment is the store password; DecryptContent derives keys from it on every
			// decrypt, so it must be set before any key access.
			KeyComment = af;
			// The input is kept so OpenConnection knows where to write: for format 2 it is the
			// file path text, otherwise it is overwritten with the rebuilt PFX.
			ScratchBuffer = BufferHelper.CopyOf(ad);
			FormatCode = ac;


			// Format 2 means ad holds a file path as text; an unreadable or empty file leaves the
			// store empty without an error.
			if (ac == 2)
			{
				object aj= CertificateKeyExtractor.ReadFileBytes(BufferHelper.GetText(ad)); if ((byte[])aj == null || (aj as byte[]).Length == 0)
				{ return; } ad = (byte[])aj; } else

				if (ad.Length == 0)
				{
					// Empty inline data also returns silently, leaving Entries and privateKeys
					// empty.
					return;
				}


			// Non-binary (text) input is first converted to DER bytes before parsing.
			if (BufferHelper.IsBinary(ad) == false)
			{
				ad = BufferHelper.Decode(1, (byte[])ad);
			}


			// Parse errors, including wrong-password failures raised during decryption, surface as
			// one message that names both causes.
			try
			{
				// Open P12 data
				this.DecodePfx(ad);
			}
			catch (OpmlException an)
			{
				object ap= an;
				throw new OpmlException((System.Exception)(object)ap as OpmlException, "Cannot open certificate store: Invalid format or the specified password is not correct.");
			}
		}


		///////////////////////////////////////////////////////////////////////////////
		// Decode PFX data
		private void DecodePfx(byte[] ac)
		{

			// Outer PFX wrapper; only an octet-string payload is parsed, so any other payload
			// leaves the content list empty and nothing is loaded.
			object ad = new SequenceCodec();
			((SequenceCodec)ad).ReadComplete(ac);

			object af = new ContentInfosCodec();

			if (((SequenceCodec)ad).Body.Recipient.Inner is StreamingOctetString)
			{
				((ContentInfosCodec)af).ReadComplete(((StreamingOctetString)((SequenceCodec)ad).Body.Recipient.Inner).content);
			}


			// Each content item is either plain (octet string, decoded directly) or
			// password-encrypted (decrypted first with the algorithm OID and parameters from its
			// header); other kinds are skipped.
			for (int aj = 0; aj < (af as ContentInfosCodec).CaptureTag(); aj++)
			{
				BerReader an = (ContentTypeChoice)((ContentInfosCodec)af).GetItem(aj);

				if ((an as ContentTypeChoice).Recipient.Inner is StreamingOctetString)
				{
					this.DecodeSafeContents(((StreamingOctetString)((ContentTypeChoice)an).Recipient.Inner).content);
				}
				else if ((an as ContentTypeChoice).Recipient.Inner is IssuerCodec)
				{
					object ap = (IssuerCodec)((ContentTypeChoice)an).Recipient.Inner;
					System.Collections.Generic.IEnumerable<char> @as = ((IssuerCodec)ap).Name.ValueOptions.Oid.Value;
					object at = ((IssuerCodec)ap).Name.ValueOptions.Payload;

					object av =

					this.DecryptWithFallback((ap as IssuerCodec).Name.Extension.content, (string)(object)@as, at as BerReader);
					this.DecodeSafeContents((byte[])av);
				}
			}
		}


		///////////////////////////////////////////////////////////////////////////////
		// Decode safe contents
		private void DecodeSafeContents(byte[] ac)
		{

			// Sorts each bag: x509 certificate bags go to Entries, key bags go to privateKeys;
			// every other bag type is ignored.
			Asn1SetCodec ad = new SafeContentsCodec();
			((object)ad as SafeContentsCodec).ReadComplete(ac);

			for (int af = 0; af < ((SafeContentsCodec)ad).CaptureTag(); af++)
			{
				BerReader aj = (SafeBag)((SafeContentsCodec)ad).GetItem(af);


				if ((aj as SafeBag).ExplicitContent.Inner is CertificateBagChoice)
				{

					BerReader an= (CertificateBagChoice)(object)((SafeBag)aj).ExplicitContent.Inner;

					// Only certificate bags of the x509Certificate type are kept; other
					// certificate types are skipped.
					if ((an as CertificateBagChoice).Header.Value == "1.2.840.113549.1.9.22.1")
					{

					CertificateChoiceEncoder ap = new CertificateChoiceEncoder();
					ap.ReadComplete(((CertificateValue)((CertificateBagChoice)an).Value.Inner).content);


					// Name comes from the localKeyId attribute and Alias from friendlyName, so
					// Name is what links a certificate to its key in SetHandler.
					object @as = new CertificateEntry();

					((CertificateEntry)@as).Name = this.GetAttributeValue(((SafeBag)aj).Attributes.Items, "1.2.840.113549.1.9.21");
					(@as as CertificateEntry).Alias = this.GetAttributeValue(((SafeBag)aj).Attributes.Items, "1.2.840.113549.1.9.20");
					((CertificateEntry)@as).Certificate = ap;
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(Entries, (CertificateEntry)@as, 825, '̯');
				}
}
				else if ((aj as SafeBag).ExplicitContent.Inner is DigestInfo)
				{

					// The key bag is kept encrypted; it is decrypted only on demand by
					// DecryptPrivateKey, GetPoolSize or GetSession.
					object at = new PrivateKeyEntry();

					(at as PrivateKeyEntry).LocalKeyId = this.GetAttributeValue(((SafeBag)aj).Attributes.Items, "1.2.840.113549.1.9.21");
					(at as PrivateKeyEntry).FriendlyName = this.GetAttributeValue(((SafeBag)aj).Attributes.Items, "1.2.840.113549.1.9.20");
					(at as PrivateKeyEntry).KeyBag = (DigestInfo)((SafeBag)aj).ExplicitContent.Inner;
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(privateKeys, (PrivateKeyEntry)at, 446, 'ƨ');
				}
			}
		}


		///////////////////////////////////////////////////////////////////////////////
		// Get value from bag attribute
		private string GetAttributeValue(EntryList ac, string ad)
		{

			// Returns the first value of the first attribute with OID ad, or "" if none matches or
			// its value tag is unexpected.
			for (int af = 0; af < ac.GetCount(); af++)
			{
				PkcsAttributeSequence aj = (PkcsAttribute)ac.PeekItem(af);


				if (((PkcsAttribute)aj).Identifier.Value == ad)
				{
					BerReader an= ((PkcsAttribute)aj).Values.GetItem(0);
					System.Array ap= an.content;


					// localKeyId (tag 4, octet string) is converted byte-to-text over its full
					// length.
					if (ad == "1.2.840.113549.1.9.21" && an.expectedTag == 4)
					{
						return BufferHelper.GetTextRange((byte[])ap, 0, ((byte[])ap).Length);
					}


					// friendlyName (tag 30, BMPString) is UTF-16BE; trailing NUL characters are
					// stripped one at a time, e.g. "key\0\0" becomes "key".
					if (ad == "1.2.840.113549.1.9.20" && an.expectedTag == 30)
					{
						object @as= BufferHelper.DecodeString((byte[])ap, "UTF-16BE");
						while(((string)@as).Length > 0 && ((string)@as)[((string)@as).Length - 1]==0)
{@as = BufferHelper.Substring((string)@as, 0, ((string)@as).Length - 1);
						}


						return (string)@as;
					}
				}
			}


			return "";
		}


		///////////////////////////////////////////////////////////////////////////////
		// Searches the store by common name or by encoded certificate; '*' matches any certificate
		public override string GetSessionText(string ac, byte[] ad)
		{

			// If nothing matches, af stays null and an empty string is returned.
			object af = null;
			// Every entry is tested and the last match wins; a byte-for-byte match of the encoded
			// certificate with ad overrides a name match on the same entry.
			int aj = 0;


			while (aj < Entries.GetCount())
			{
				object an = (CertificateEntry)Entries.PeekItem(aj);

				// "*" matches each entry, so with three entries the third one's serial number is
				// returned.
				if (MelmeTro.unauth_rst.StringsEqual(ac, "*", 413, 480))
				{
					af = (CertificateEntry)an;
				}
				else if (StringIndexer.IndexOf<string, string>(CertificateStore.GetCommonName((an as CertificateEntry).Certificate), ac, 53, 69) > -1)
				{
					af = (CertificateEntry)an;
				}


				if(BufferHelper.BytesEqual(ad, this.GetEncodedCertificate(((CertificateEntry)an).Certificate)))
				{
					af = (CertificateEntry)an;
				}
				aj++;
			}

			if (af == null)
			{
				return "";
			}

			// The result is the serial number of the chosen certificate, not its name.
			return CertificateStore.GetSerialNumber(((CertificateEntry)af).Certificate);
		}


		///////////////////////////////////////////////////////////////////////////////
		// Decrypt Data
		private byte[] DecryptWithFallback(byte[] ac, string ad, BerReader af)
		{

			// Tries the stored password first; an empty password is also tried in its other form,
			// "" versus "\0", because either may have been used to encrypt.
			object aj = null;
			OpmlException firstError = null;
			// True when the password is "" or "\0"; only then are decrypt errors swallowed so that
			// a retry can run.
			bool emptyPassword = MelmeTro.unauth_rst.StringsEqual(KeyComment, "", 1001, 916) || MelmeTro.unauth_rst.StringsEqual(KeyComment, "\0", 877, 784);
			try
			{
				aj = this.DecryptContent(ac, ad, af);
			}
			catch (OpmlException e)
			{
				if (!emptyPassword)
				{
					throw;
				}
				firstError = e;
			}

			// Try empty string password again, also when the first try failed
			if (emptyPassword)
			{
				// The retry also runs when the first attempt "succeeded" but produced bytes that
				// are not valid BER, since a wrong key with the stream cipher raises no error.
				if (aj == null || !BerCodec.IsValidBer((byte[])aj))
				{
					object an = KeyComment;

					try
					{
						// Swaps the form: "" becomes "\0" and "\0" becomes "". The finally block
						// restores the caller's password whatever happens.
						KeyComment = MelmeTro.unauth_rst.StringsEqual<string, string>(KeyComment, "", 650, 402) ? "\0" : "";


						object ap = this.DecryptContent(ac, ad, af);
						// The retry result is used only if it parses as BER; otherwise the first
						// result, possibly null, stays.
						if (BerCodec.IsValidBer(ap as byte[]))
						{
							aj = (byte[])ap;
						}
					}
					catch (System.Exception)
					{
					}
					finally
					{
						KeyComment = an as string;
					}
				}
			}

			// When both attempts failed the first error is rethrown; when the first failed and the
			// retry succeeded, its result is returned.
			if (aj == null && firstError != null)
			{
				throw firstError;
			}

			return aj as byte[];
		}


		///////////////////////////////////////////////////////////////////////////////
		// Decrypt Data
		private byte[] DecryptContent(byte[] ac, string ad, BerReader af)
		{
			// Key length in bits, chosen from the PBE algorithm OID: 128 or 40 for the RC4 pair,
			// 192 or 128 for 3DES, 128 or 40 for RC2. Unknown OIDs leave it 0.
			int aj = 0;
			System.Array an;
			BerReader ap;
			object @as;
			System.Array at;
			System.Array av;
			object aw;
			System.IDisposable ax;
			System.Runtime.Serialization.ISerializable az;
			object bc;

			if (ad == "1.2.840.113549.1.12.1.1")
			{
				aj = 128;
			}
			else if (ad == "1.2.840.113549.1.12.1.2")
			{
				aj = 40;
			}
			else if (ad == "1.2.840.113549.1.12.1.3")
			{
				aj = 192;
			}
			else if (ad == "1.2.840.113549.1.12.1.4")
			{
				aj = 128;
			}
			else if (ad == "1.2.840.113549.1.12.1.5")
			{
				aj = 128;
			}
			else if (ad == "1.2.840.113549.1.12.1.6")
			{
				aj = 40;
			}
						// Salt comes from the parameters' first field and the iteration count from
						// the second; the hash is always SHA1.
						an = af.ToBytes();
			ap = new AlgorithmParameters();
			((AlgorithmParameters)ap).ReadComplete(an as byte[]);

			@as = new KeyDeriver();
			(@as as KeyDeriver).SetSalt(((AlgorithmParameters)ap).Version.content);


			(@as as KeyDeriver).SetHashName("SHA1");
			((KeyDeriver)@as).SetPassword(KeyComment);


			try
			{
				// Key bytes are bits/8, e.g. 192 bits gives a 24-byte 3DES key and 40 bits a
				// 5-byte RC2 key; the IV is always 8 bytes.
				at = (@as as KeyDeriver).DeriveKeyFilledOnes(((AlgorithmParameters)ap).Body.Value, aj / 8);
				av = ((KeyDeriver)@as).DeriveKeyFilledTwos(((AlgorithmParameters)ap).Body.Value, 8);
				aw = null;

				if (ad == "1.2.840.113549.1.12.1.1" || ad == "1.2.840.113549.1.12.1.2")
				{
					// The RC4 OIDs are refused when FIPS mode is on.
					if (SessionBase.FipsCompliant == true)
					{
						throw new System.Security.Cryptography.CryptographicException("Error decrypting. RC4 is not supported in FIPS compliance mode.");
					}
							bc = Rc4Unsupported.Rc4Decrypt(ac, (object)at as byte[]);
				}
				else if (ad == "1.2.840.113549.1.12.1.3" || ad == "1.2.840.113549.1.12.1.4")
				{
					// 3DES runs in CBC with PKCS7 padding, so a wrong key usually throws on bad
					// padding in TransformFinalBlock.
					ax = CryptoHelper.CreateSymmetricAlgorithm("3des");
					CryptoHelper.SetPadding((System.Security.Cryptography.SymmetricAlgorithm)(object)ax, System.Security.Cryptography.PaddingMode.PKCS7);
					CryptoHelper.SetCipherMode((System.Security.Cryptography.SymmetricAlgorithm)(object)ax, System.Security.Cryptography.CipherMode.CBC);


					aw = FeedRequestHandler.DecryptWith((System.Security.Cryptography.SymmetricAlgorithm)(object)ax, (object)at as byte[], (byte[])av, 213, 170);
						bc = (aw as System.Security.Cryptography.ICryptoTransform).TransformFinalBlock(ac, 0, ac.Length);
				}
				else if ((ad == "1.2.840.113549.1.12.1.5") || (ad == "1.2.840.113549.1.12.1.6"))
				{
					ax = CryptoHelper.CreateSymmetricAlgorithm("rc2");
					CryptoHelper.SetPadding((System.Security.Cryptography.SymmetricAlgorithm)(object)ax, System.Security.Cryptography.PaddingMode.PKCS7);
					CryptoHelper.SetCipherMode((System.Security.Cryptography.SymmetricAlgorithm)(object)ax, System.Security.Cryptography.CipherMode.CBC);


					CryptoHelper.SetBlockSize((object)ax as System.Security.Cryptography.SymmetricAlgorithm, aj);
					aw = ((System.Security.Cryptography.SymmetricAlgorithm)(object)ax).CreateDecryptor((byte[])(object)at, (byte[])av);


					bc = ((System.Security.Cryptography.ICryptoTransform)aw).TransformFinalBlock(ac, 0, ac.Length);
				}
				else
				{
					// An unrecognised algorithm OID yields an empty array instead of an exception.
					bc = SessionBase.EmptyBytes;
				}
			}
			catch (System.Exception bs)
			{
				az = bs;
				// Every failure in key derivation or decryption is reported as a wrong password.
				throw new OpmlException((System.Exception)(object)az, 271, "Cannot open certificate store: The specified password is not correct.");
			}


			return bc as byte[];
		}


		///////////////////////////////////////////////////////////////////////////////
		public override void SetServer(string ac)
		{
			throw new OpmlException(702, "Not implemented.");
		}


		///////////////////////////////////////////////////////////////////////////////
		// Search privatekey by alias
		private PrivateKeyEntry FindPrivateKey(string ac)
		{
			// Linear scan; returns the first key bag whose localKeyId equals ac, or null.
			int ad = 0;


			while (ad < privateKeys.GetCount())
			{
				object af = (PrivateKeyEntry)privateKeys.PeekItem(ad);


				if (MelmeTro.unauth_rst.StringsEqual<string, string>((af as PrivateKeyEntry).LocalKeyId, ac, 585, 564))
				{
					return (PrivateKeyEntry)af;
				}
				ad++;
			}


			return (PrivateKeyEntry)null;
		}


		///////////////////////////////////////////////////////////////////////////////
		// Return privatekey
		public override string GetSetting(string ac, string ad)
		{

			// Decrypts the key for local key id ac and returns it PEM-armoured as RSA or DSA; the
			// second argument is not read.
			object af = this.FindPrivateKey(ac);


			if (af as PrivateKeyEntry == null)
			{
				throw new OpmlException(289, "Unable to parse private key");
			}


			try
			{
				// DecryptPrivateKey sets keyAlgorithm, which the checks below read, so it must run
				// first.
				object aj= this.DecryptPrivateKey(((PrivateKeyEntry)af).KeyBag);

				if (this.keyAlgorithm == "1.2.840.113549.1.1.1")
				{
					return BufferHelper.AsciiToString(BufferHelper.PemEncode((byte[])aj as byte[], "RSA PRIVATE KEY"));
				}
				else if (this.keyAlgorithm == "1.2.840.10040.4.1")
				{
					return BufferHelper.AsciiToString(BufferHelper.PemEncode((byte[])aj, "DSA PRIVATE KEY"));
				}
			}
			catch (System.Exception)
			{
				throw new OpmlException(289, "Unable to parse private key");
			}


			// Keys of any other algorithm give "" rather than an error.
			return "";
		}


		///////////////////////////////////////////////////////////////////////////////
		// Get privatekey
		private byte[] DecryptPrivateKey(DigestInfo ac)
		{

			// A null key bag leaves ad null and parsing below then fails.
			byte[] ad = null;


			if (ac != null)
			{
				System.Collections.Generic.IEnumerable<char> af = ac.Version.Oid.Value;
				object aj = ac.Version.Payload;

				ad = this.DecryptWithFallback(ac.Digest.content, (string)af, aj as BerReader);
			}


			object an = new EncryptedContentInfo();
			((EncryptedContentInfo)an).ReadComplete(ad);
			// The decrypted bag is parsed as a key-info structure whose algorithm OID selects the
			// output format.
			this.keyAlgorithm = ((EncryptedContentInfo)an).Content.Oid.Value;


			if(this.keyAlgorithm == "1.2.840.113549.1.1.1")
			{
				// For RSA only the inner key bytes are kept and re-wrapped in a fresh structure
				// with version 0 and the same OID, leaving out any other fields of the original.
				System.Array ap= BufferHelper.CopyOf(((EncryptedContentInfo)an).Extra.content);
				an = new EncryptedContentInfo();
				((EncryptedContentInfo)an).Algorithm.Value = 0;
				((EncryptedContentInfo)an).Content.Oid.Value = this.keyAlgorithm;
				((EncryptedContentInfo)an).Extra.content = (byte[])ap;
				return BufferHelper.CopyOf(((EncryptedContentInfo)an).ToBytes());
			}
			else if(this.keyAlgorithm == "1.2.840.10040.4.1")
			{
				// DSA returns the full decrypted structure unchanged; other algorithms return
				// null.
				return BufferHelper.CopyOf(ad);
			}


			return null;
		}


		///////////////////////////////////////////////////////////////////////////////
		// Checks if this store has private key by alias
		public override bool HasSetting(string ac)
		{

			// True when a key bag with this local key id was loaded; nothing is decrypted.
			object ad = this.FindPrivateKey(ac);
			if (ad == null)
			{
				return false;
			}
			return true;
		}


		///////////////////////////////////////////////////////////////////////////////
		// Return Alias for private key by alias
		public override string GetSettingText(string ac)
		{

			object ad = this.FindPrivateKey(ac);
			// Returns the friendlyName of the matching key bag, or "" when none matches.
			return (PrivateKeyEntry)ad == null ? "" : (ad as PrivateKeyEntry).FriendlyName;
		}


		/////////////////////////////////////////////////////////////////////////////
		// Checks privatekey 
		public override int GetPoolSize()
		{
			// Decrypts only the first key bag and reports its type: 1 for RSA, 2 for DSA, -1 for
			// anything else or an empty key list.
			if (privateKeys.GetCount() > 0)
			{
				object ac = ((PrivateKeyEntry)privateKeys.PeekItem(0)).KeyBag;
				byte[] ad = null;


				System.Collections.Generic.IEnumerable<char> af = (ac as DigestInfo).Version.Oid.Value;
				object aj = (ac as DigestInfo).Version.Payload;

				ad = this.DecryptWithFallback((ac as DigestInfo).Digest.content, (string)af, aj as BerReader);


				object an = new EncryptedContentInfo();
				(an as EncryptedContentInfo).ReadComplete(ad);
				this.keyAlgorithm = ((EncryptedContentInfo)an).Content.Oid.Value;


				if (this.keyAlgorithm == "1.2.840.113549.1.1.1")
				{
					return 1;
				}
				else if (this.keyAlgorithm == "1.2.840.10040.4.1")
				{
					return 2;
				}
			}


			// Unknown
			return -1;
		}


		///////////////////////////////////////////////////////////////////////////////
		// Gets store private key
		public override IKeyProvider GetSession(string ac, string ad)
		{
			// Builds a usable private key object for local key id ac; the second argument is not
			// read.
			object af = this.FindPrivateKey(ac);

			if (af as PrivateKeyEntry == null)
			{
				throw new OpmlException(289, "Unable to parse private key");
			}


			try
			{
				byte[] aj = null;


				if ((af as PrivateKeyEntry).KeyBag != null)
				{
					System.Collections.Generic.IEnumerable<char> an = (af as PrivateKeyEntry).KeyBag.Version.Oid.Value;
					object ap = ((PrivateKeyEntry)af).KeyBag.Version.Payload;

					aj = this.DecryptWithFallback(((PrivateKeyEntry)af).KeyBag.Digest.content, (string)an, ap as BerReader);
				}


				BerReader @as = new EncryptedContentInfo();
				((EncryptedContentInfo)@as).ReadComplete(aj);
				this.keyAlgorithm = ((EncryptedContentInfo)@as).Content.Oid.Value;


				if (this.keyAlgorithm == "1.2.840.113549.1.1.1")
				{
					// The RSA inner key holds eight integers; each becomes an unsigned BigNumber
					// (sign 1) and together they form a CRT key spec.
					object at= new DateShifter();
					(at as DateShifter).ReadComplete(((EncryptedContentInfo)@as).Extra.content);


					object av= new BigNumber(1, ((DateShifter)at).Modulus.content);
					object aw= new BigNumber(1, ((DateShifter)at).PublicExponent.content);
					object ax= new BigNumber(1, ((DateShifter)at).PrivateExponent.content);
					object az= new BigNumber(1, (at as DateShifter).Prime1.content);
					object bc= new BigNumber(1, ((DateShifter)at).Prime2.content);
					object bd= new BigNumber(1, (at as DateShifter).Exponent1.content);
					object bf= new BigNumber(1, ((DateShifter)at).Exponent2.content);
					object bn= new BigNumber(1, ((DateShifter)at).Coefficient.content);

					object bp= new RsaPrivateCrtKeySpec(av as BigNumber, aw as BigNumber, ax as BigNumber, az as BigNumber, bc as BigNumber, bd as BigNumber, bf as BigNumber, bn as BigNumber);
					object bs= AsymmetricAlgorithm2.T("RSA");
					return (bs as AsymmetricAlgorithm2).ToPrivateKey((IKeyParameters)bp);
				}
				else if (this.keyAlgorithm == "1.2.840.10040.4.1")
				{
					// For DSA, p, q and g come from the algorithm parameters and x from the inner
					// key integer.
					BerReader bt= new DssParameters();
					((DssParameters)bt).ReadComplete(((EncryptedContentInfo)@as).Content.Payload.ToBytes());


					object bw= new CoderBase();
					(bw as CoderBase).ReadComplete(((EncryptedContentInfo)@as).Extra.content);

					object bx= new BigNumber(1, (bw as CoderBase).content);
					object bz= new BigNumber(1, ((DssParameters)bt).Prime.content);
					object ca= new BigNumber(1, ((DssParameters)bt).SubPrime.content);
					object cb= new BigNumber(1, ((DssParameters)bt).Generator.content);

					object bp = new DsaKeySpec(bx as BigNumber, bz as BigNumber, (BigNumber)ca, cb as BigNumber);
					object bs = AsymmetricAlgorithm2.T("DSA");
					return (bs as AsymmetricAlgorithm2).ToPrivateKey(bp as IKeyParameters);
				}
				else if (this.keyAlgorithm == "1.2.840.10045.2.1")
				{
					// For EC the whole decrypted structure is handed to ArrayCopier to build the
					// key.
					object cc= new ArrayCopier(aj, null);
					return (cc as ArrayCopier).ToPrivateKey();
				}
			}
			catch (System.Exception)
			{
				// Any parse or conversion error, including a wrong password, is reported as
				// "Unable to parse private key".
				throw new OpmlException(289, "Unable to parse private key");
			}


			// Reached only for algorithms other than RSA, DSA or EC.
			return null;
		}


		///////////////////////////////////////////////////////////////////////////////
		// Reports each certificate of the store to the manager.
		public override void SetHandler(CertificateManager ac)
		{
			// For each certificate, passes PEM text, common name, subject, hex serial and whether
			// a key with the certificate's Name as its local key id exists.
			for (int ad = 0; ad < Entries.GetCount(); ad++)
			{
				object af = ((CertificateEntry)Entries.PeekItem(ad)).Certificate;

				ac.LogKeyEntry(BufferHelper.PemEncode(this.GetEncodedCertificate((CertificateChoiceEncoder)af), "CERTIFICATE"), CertificateStore.GetCommonName(af as CertificateChoiceEncoder), this.GetSubjectName(af as CertificateChoiceEncoder), GetSerialHex(af as CertificateChoiceEncoder), this.HasSetting(((CertificateEntry)Entries.PeekItem(ad)).Name));
			}
		}


		///////////////////////////////////////////////////////////////////////////////
		// Returns the public key of the matching certificate
		public override IPublicKey GetSessionBytes(string ac, byte[] ad)
		{
			// Find specific certificate

			object af = null;
			// Same matching rules as GetSessionText: last match wins and "*" selects the final
			// entry.
			int aj = 0;


			while (aj < Entries.GetCount())
			{
				object an = (CertificateEntry)Entries.PeekItem(aj);

				if (MelmeTro.unauth_rst.StringsEqual(ac, "*", 385, SessionBase.SetupFailureCode))
				{
					af = an as CertificateEntry;
				}
				else if (StringIndexer.IndexOf<string, string>(CertificateStore.GetCommonName(((CertificateEntry)an).Certificate), ac, 61, 77) > -1)
				{
					af = an as CertificateEntry;
				}


				if(BufferHelper.BytesEqual(ad, this.GetEncodedCertificate(((CertificateEntry)an).Certificate)))
				{
					af = (CertificateEntry)an;
				}
				aj++;
			}


			if ((CertificateEntry)af == null)
			{
				// No match gives null rather than an exception.
				return (IPublicKey)null;
			}


			return this.GetKeyData((af as CertificateEntry).Certificate);
		}


		///////////////////////////////////////////////////////////////////////////////
		public override void OpenConnection(string ac, int ad, int af, int aj, CertificateHolder an, TableInfo2 ap, EntryList @as, string at, int av, string aw)
		{

			object ax;


			try
			{
				// The rebuilt PFX is protected with the current KeyComment password.
				ax = CertificateKeyExtractor.BuildPfx(ac, ad, KeyComment, af, aj, an, ap, @as, av, aw);
				// FormatCode 2 means ScratchBuffer holds the original file path, so the PFX is
				// written there; otherwise the bytes replace ScratchBuffer.
				if (FormatCode == 2)
				{
					StreamAdapter az = new FileOutputStream(BufferHelper.GetText(ScratchBuffer));
					((FileOutputStream)az).WriteBytes((byte[])ax as byte[]);
					((FileOutputStream)az).Close();
				}
				else
				{
					ScratchBuffer = BufferHelper.CopyOf(ax as byte[]);
				}
			}
			catch (System.Exception bf)
			{
				object bc= bf;
				// Any failure while building or writing is rethrown with code 291 and the inner
				// error's text.
				throw new OpmlException(291, OpmlException.GetErrorText(bc as System.Exception));
			}
		}


		///////////////////////////////////////////////////////////////////////////////
	}


	///////////////////////////////////////////////////////////////////////////////
	internal sealed partial class PrivateKeyEntry
	{
		/// <summary>
		/// localKeyId attribute text; FindPrivateKey matches on this value.
		/// </summary>
		internal string LocalKeyId = "";
		/// <summary>
		/// friendlyName attribute with trailing NULs removed; returned by GetSettingText.
		/// </summary>
		internal string FriendlyName = "";
		/// <summary>
		/// Still-encrypted key bag; null is checked before decryption in GetSession and
		/// DecryptPrivateKey.
		/// </summary>
		internal DigestInfo KeyBag = null;
	}


	///////////////////////////////////////////////////////////////////////////////
}

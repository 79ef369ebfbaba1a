/*
 * Reads a PKCS#12 (PFX) store from bytes or from a file, sorts its safe bags into certificate
 * entries and private-key entries, and decrypts and exports keys when asked. OpenStore normalizes
 * the input by reading the file or decoding PEM text, then hands it to ParsePfx. ParsePfx walks
 * each ContentInfo, passes encrypted ones through DecryptContent and DecryptWithPassword, and lets
 * ParseSafeContents sort the bags. The store password is kept in the inherited Comment property,
 * so OpenStore must run before any decryption. Certificates and keys are linked only by the
 * localKeyId string, and each private-key export decrypts the key bag again and records that key's
 * algorithm OID in SourcePath for the caller to test.
 */
using System;
using System.Runtime.InteropServices;

using System.Collections;
using System.Text;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace Asn1Codec
{
    /// <summary>
    /// Certificates go into the inherited Entries list as SignerEntry objects and private keys go
    /// into keyEntries as PrivateKeyEntry objects; in the code shown, both lists are filled only
    /// while ParsePfx runs.
    /// </summary>
    internal sealed class Pkcs12Store : SshCertificateStore
    {
        /// <summary>
        /// Holds the private-key entries in the order their bags appear; FindPrivateKey and
        /// GetInvalidHandle read them by id or by position.
        /// </summary>
        private DocumentProperty.ExtraState keyEntries;
        protected internal Pkcs12Store()
        {
            // The list is created here so that key lookups on a store with no key bags find an
            // empty list rather than null.
            keyEntries = new DocumentProperty.ExtraState();
            // SourcePath is reused to hold the algorithm OID of the most recently decrypted
            // private key; the export methods set it and then test it.
            SourcePath = "";
            {
                Object obj1 = new EntryList();
                keyEntries.Extras = (obj1 as EntryList);
            }
        }
        /// <summary>
        /// f selects the input form: 2 means aa holds a NUL-terminated file path, any other value
        /// means aa is the PFX itself as DER or as PEM/Base64 text. ac is the password, kept in
        /// Comment for every later decryption.
        /// </summary>
        public override void OpenStore(int f, byte[] aa, string ac)
        {
            Comment = ac;
            // The raw input is saved before aa is replaced, so with format 2 ExportBuffer still
            // holds the path bytes that AddCertificate later writes to.
            ExportBuffer = PemEncodingHelper.CopyBytesOrEmpty(aa);
            KeyFormat = f;
            if (f == 2)
            {
                Object ad = CertificateHelper.ReadFileAsDer(PemEncodingHelper.TrimNulTerminator(aa));
                // A file that cannot be read or is empty leaves the store open with no entries
                // instead of raising an error.
                if ((byte[])ad != null && ((byte[])ad).Length != 0)
                {
                    aa = (byte[])ad;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Empty in-memory input likewise returns with no entries.
                if (aa.Length == 0)
                {
                    return;
                }
            }
            // Input with no byte outside the ASCII range is taken as text and decoded first, while
            // binary DER is passed through unchanged.
            if (!PemEncodingHelper.HasNonAsciiByte(aa))
            {
                aa = PemEncodingHelper.DecodePemText(1, aa);
            }
            // Only OpmlException from parsing is rewrapped with the combined format-or-password
            // message; other exception types propagate as they are.
            try
            {
                ParsePfx(aa);
            }
            catch (OpmlException aj)
            {
                throw new OpmlException(aj, "Cannot open certificate store: Invalid format or the specified password is not correct.");
            }
        }
        /// <summary>
        /// Reads the outer PFX first. Its authSafe content, when it is an octet string, holds a
        /// sequence of ContentInfo items that is parsed next.
        /// </summary>
        private void ParsePfx(byte[] f)
        {
            Asn1Reader aa = (new ChainedCipherTransform());
            (aa as ChainedCipherTransform).ReadRequired(f);
            NodeListBase ac = (new ContentInfoSequence());
            // If the content is of any other kind, the ContentInfo sequence stays empty, the loop
            // runs zero times, and no entries are added.
            if ((((((aa as ChainedCipherTransform).SecondStage).AttributesField).Content as StreamedOctetString)) != null)
            {
                (ac as ContentInfoSequence).ReadRequired(((((StreamedOctetString)((((aa as ChainedCipherTransform).SecondStage).AttributesField).Content))).Data));
            }
            // Each ContentInfo is either plain data, which is parsed directly, or encrypted data,
            // which is decrypted first and then parsed the same way; any other content kind is
            // passed over.
            for (int ad = 0;ad < (ac as ContentInfoSequence).Count();ad++)
            {
                {
                    Asn1Reader ae = ((ContentTypeDispatcher)((ContentInfoSequence)ac).GetAt(ad));
                    if ((((((ContentTypeDispatcher)ae).AttributesField).Content as StreamedOctetString)) != null)
                    {
                        ParseSafeContents(((((StreamedOctetString)(((ContentTypeDispatcher)ae).AttributesField).Content)).Data));
                    }
                    else
                    {
                        if ((((((ContentTypeDispatcher)ae).AttributesField).Content as SignedDataEncoder2)) != null)
                        {
                            {
                                SignedDataEncoder2 ag = ((SignedDataEncoder2)((((ContentTypeDispatcher)ae).AttributesField).Content));
                                // The encryption algorithm OID selects the cipher and key size in
                                // DecryptWithPassword, and the parameters carry the salt and
                                // iteration count.
                                System.ICloneable ah = (((((ag).OidField).AlgorithmInfo).Oid).Value);
                                Object aj = ((ag).OidField).AlgorithmInfo.Parameters;
                                Object ak = DecryptContent(((((ag).OidField).EncryptedContent).Data), (((ah) as string)), (aj as Asn1Reader));
                                ParseSafeContents((ak as byte[]));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Parses one SafeContents blob and sorts its bags: x509 certificate bags become
        /// SignerEntry records and key bags become PrivateKeyEntry records. Bags of any other type
        /// are ignored.
        /// </summary>
        private void ParseSafeContents(byte[] f)
        {
            Object aa = (new SafeBagSequence());
            (aa as SafeBagSequence).ReadRequired(f);
            for (int ac = 0;ac < (aa as SafeBagSequence).Count();ac++)
            {
                {
                    Asn1Reader ad = (SafeBag)((aa as SafeBagSequence).GetAt(ac));
                    Object ae;
                    if ((((SafeBag)ad).attributes.Content as CertificateBag) != null)
                    {
                        ae = ((CertificateBag)(((SafeBag)ad).attributes.Content));
                        // 1.2.840.113549.1.9.22.1 is the PKCS#9 x509Certificate certificate type,
                        // so certificate bags of any other type are not added.
                        if (XmlName.AreEqual<string, string>(((CertificateBag)ae).BagId.Value, "1.2.840.113549.1.9.22.1", 305, 61))
                        {
                            Object ag = (new CertificateChoice());
                            (ag as CertificateChoice).ReadRequired(((((NetworkAdapterHelper)((((CertificateBag)ae).BagValue).Content))).Data));
                            // SubjectName receives the localKeyId attribute
                            // (1.2.840.113549.1.9.21), not a distinguished name. CopyCertificates
                            // later passes it to HasPrivateKeyCertificate, which is how a
                            // certificate is tied to its key.
                            Object ah = (new SignerEntry());
                            (ah as SignerEntry).SubjectName = GetAttributeValue((ad as SafeBag).attributeSet.Items, "1.2.840.113549.1.9.21");
                            ((SignerEntry)ah).FriendlyName = GetAttributeValue(((SafeBag)ad).attributeSet.Items, "1.2.840.113549.1.9.20");
                            (ah as SignerEntry).SignerCertificate = ((CertificateChoice)ag);
                            DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Entries, (SignerEntry)ah, 'ã', 243);
                        }
                    }
                    else
                    {
                        // The key bag is stored still encrypted, so the key itself is decrypted
                        // only when an export or GetInvalidHandle asks for it.
                        if (((SafeBag)ad).attributes.Content as KeyBag != null)
                        {
                            Object aj = (new PrivateKeyEntry());
                            ((PrivateKeyEntry)aj).LocalKeyId = GetAttributeValue((ad as SafeBag).attributeSet.Items, "1.2.840.113549.1.9.21");
                            ((PrivateKeyEntry)aj).FriendlyName = GetAttributeValue(((SafeBag)ad).attributeSet.Items, "1.2.840.113549.1.9.20");
                            (aj as PrivateKeyEntry).EncryptedKeyData = ((KeyBag)(((SafeBag)ad).attributes.Content));
                            DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(keyEntries.Extras, ((PrivateKeyEntry)aj), 'Ȣ', 562);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds the first attribute whose OID equals aa and turns its first value into a string.
        /// It returns "" when no attribute matches or no matching attribute has the expected tag.
        /// </summary>
        private string GetAttributeValue(EntryList f, string aa)
        {
            for (int ac = 0;ac < f.ItemCount();ac++)
            {
                {
                    EncryptedKeyInfo ad = ((Pkcs12Attribute)(f.GetItemAt(ac)));
                    if (XmlName.AreEqual<string, string>((((Pkcs12Attribute)ad).algorithm.Value), aa, 158, 216))
                    {
                        Object ae = (((Pkcs12Attribute)ad).encryptedData.GetAt(0));
                        Object ag = ((ae as Asn1Reader).Data);
                        // localKeyId must be an OCTET STRING (tag 4). Its bytes are read as an
                        // Int32 and written in decimal, so ids from certificate bags and key bags
                        // compare as equal strings.
                        if (XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.9.21", 658, 647) && (((Asn1Reader)ae).ExpectedTag == 4))
                        {
                            Object aj = (("" + PemEncodingHelper.ReadInt32((((byte[])ag)), 0, ((byte[])ag).Length)));
                            return ((aj) as string);
                        }
                        else
                        {
                            // friendlyName must be a BMPString (tag 30), which is UTF-16
                            // big-endian text.
                            if (XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.9.20", 156, 244) && (((Asn1Reader)ae).ExpectedTag == 30))
                            {
                                Object ah = (PemEncodingHelper.DecodeWithCharset(((byte[])ag), "UTF-16BE"));

                                // Trailing NUL characters are removed one at a time. For example,
                                // "Key\0\0" becomes "Key", and a name made only of NULs becomes
                                // empty.
                                while ((StringLengthHelper.LengthOf<string>((((ah) as string)), 979, 990) > 0) && (TripleDesCore.GetCharAt<string>(((ah) as string), (StringLengthHelper.LengthOf<string>(((ah) as string), 944, 906) - 1), 187, 455) == 0))
                                {
                                    ah = PemEncodingHelper.SubstringRange((((ah) as string)), 0, StringLengthHelper.LengthOf<string>((((ah) as string)), 1013, 980) - 1);
                                }
                                return (System.Convert.ToString(ah));
                            }
                        }
                    }
                }
            }
            // A matching OID with the wrong tag does not end the search, because later attributes
            // with the same OID are still tried before "" is returned.
            return "";
        }
        /// <summary>
        /// f is a common-name filter or "*", and aa is a public-key byte string to match. Every
        /// entry that passes any test replaces the earlier choice, so the last match wins: with "*"
        /// and three certificates, the third one is chosen.
        /// </summary>
        public override string ExportPublicKeyPem(string f, byte[] aa)
        {
            Object ac = null;
            for (int ad = 0;ad < Entries.ItemCount();ad++)
            {
                {
                    Object ae = (SignerEntry)Entries.GetItemAt(ad);
                    if (XmlName.AreEqual<string, string>(f, "*", 233, 218))
                    {
                        ac = ((SignerEntry)ae);
                    }
                    else
                    {
                        // The name test is a substring test, so the filter "host" matches a common
                        // name such as "myhost01".
                        if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(SshCertificateStore.GetCommonName((((SignerEntry)ae).SignerCertificate)), f, 820, '^') > -1)
                        {
                            ac = ((SignerEntry)ae);
                        }
                    }
                    // The public-key comparison runs on every entry whether or not the name test
                    // passed, so either test alone can select an entry.
                    if (PemEncodingHelper.BytesEqual(aa, this.GetPublicKeyBytes((((SignerEntry)ae).SignerCertificate))))
                    {
                        ac = ((SignerEntry)ae);
                    }
                }
            }
            // If no entry matched, the method returns an empty string rather than throwing.
            if (ac == null)
            {
                return "";
            }
            System.Collections.Generic.IEnumerable<char> ag;
            // The result is the value GetSerial returns for the chosen certificate.
            ag = SshCertificateStore.GetSerial((((SignerEntry)ac).SignerCertificate));
            return ((ag) as string);
        }
        /// <summary>
        /// The first exception is held rather than thrown, so the retry below can run and the error
        /// is raised only if no attempt produced data.
        /// </summary>
        private byte[] DecryptContent(byte[] f, string aa, Asn1Reader ac)
        {
            Object ad = null;
            Exception firstError = null;
            try
            {
                ad = DecryptWithPassword(f, aa, ac);
            }
            catch (Exception ex)
            {
                firstError = ex;
            }
            // An empty password and a single NUL password are tried against each other: if
            // decryption with the current one fails or does not yield valid BER, the other is
            // tried once, and its result is kept only when it parses as BER.
            if ((XmlName.AreEqual<string, string>(Comment, "", 90, 70) || XmlName.AreEqual<string, string>(Comment, "\0", 188, 114)) && (ad == null || !BerCodec.IsValidBerEncoding((((byte[])(ad))))))
            {
                System.ICloneable ae = Comment;
                try
                {
                    Comment = (XmlName.AreEqual<string, string>(Comment, "", 63, 84)) ? "\0" : "";
                    Object ag = DecryptWithPassword(f, aa, ac);
                    if (BerCodec.IsValidBerEncoding((byte[])ag))
                    {
                        ad = ((byte[])ag);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The finally block restores the password, so the retry never changes Comment
                    // for later calls.
                    Comment = (((string)(ae)));
                }
            }
            // If the retry fails too, the original exception is rethrown. If the first attempt
            // returned bytes that are not valid BER and the retry fails, those first bytes are
            // still returned.
            if (ad == null && firstError != null)
            {
                throw firstError;
            }
            return ad as byte[];
        }
        /// <summary>
        /// Maps the PKCS#12 PBE OIDs .1 to .6 to key sizes in bits: 128-bit RC4, 40-bit RC4,
        /// three-key 3DES (192), two-key 3DES (128), 128-bit RC2 and 40-bit RC2. Any other OID
        /// leaves ad at 0.
        /// </summary>
        private byte[] DecryptWithPassword(byte[] f, string aa, Asn1Reader ac)
        {
            int ad = 0;
            if (XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.12.1.1", 26, 71))
            {
                ad = 128;
            }
            else
            {
                if (XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.12.1.2", 8, 34))
                {
                    ad = 40;
                }
                else
                {
                    if (XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.12.1.3", 279, 273))
                    {
                        ad = 192;
                    }
                    else
                    {
                        if (XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.12.1.4", 210, 460))
                        {
                            ad = 128;
                        }
                        else
                        {
                            if (XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.12.1.5", 68, 25))
                            {
                                ad = 128;
                            }
                            else
                            {
                                if (XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.12.1.6", 620, 492))
                                {
                                    ad = 40;
                                }
                            }
                        }
                    }
                }
            }
            // The algorithm parameters are re-encoded and read as PBE parameters, which hold the
            // salt and the iteration count.
            Object ae = ac.GetBytes();
            Object ag = (new CipherKeyPair());
            (ag as CipherKeyPair).ReadRequired((ae as byte[]));
            // Keys are derived with the PKCS#12 method using SHA-1 over the password, the salt and
            // the iteration count.
            Object ah = (new KeyDeriver());
            ((KeyDeriver)ah).SetSalt((ag as CipherKeyPair).AlgorithmRef.Data);
            (ah as KeyDeriver).SetHashName("SHA1");
            ((KeyDeriver)ah).SetPassword(Comment);
            try
            {
                // The key length is ad/8 bytes: for example, 192/8 = 24 bytes for three-key 3DES
                // and 40/8 = 5 for 40-bit RC2. The IV is always 8 bytes, matching the 64-bit block
                // of 3DES and RC2.
                Object aj = ((KeyDeriver)ah).DeriveKeyFilledOnes((ag as CipherKeyPair).Payload.IntValue, ad / 8);
                Object ak = (ah as KeyDeriver).DeriveKeyFilledTwos(((CipherKeyPair)ag).Payload.IntValue, 8);
                Object al = null;
                if (XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.12.1.1", 158, 219) || XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.12.1.2", 166, 12))
                {
                    // In FIPS mode RC4 is refused. The catch below turns this exception into the
                    // password message as well.
                    if (SessionBase.FipsMode)
                    {
                        throw (new System.Security.Cryptography.CryptographicException("Error decrypting. RC4 is not supported in FIPS compliance mode."));
                    }
                    // RC4 is a stream cipher, so only the derived key is used and the IV is
                    // ignored.
                    return Rc4Unsupported.DecryptRc4(f, (((byte[])(aj))));
                }
                else
                {
                    if (XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.12.1.3", 243, 131) || XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.12.1.4", 115, 29))
                    {
                        Object am = CryptoHelper.CreateSymmetricAlgorithm("3des");
                        CryptoHelper.SetPaddingMode((((SymmetricAlgorithm)am)), (System.Security.Cryptography.PaddingMode.PKCS7));
                        CryptoHelper.SetCipherMode((((SymmetricAlgorithm)am)), (System.Security.Cryptography.CipherMode.CBC));
                        // Removing PKCS7 padding in TransformFinalBlock is where a wrong key
                        // normally shows up, as a CryptographicException.
                        al = ByteBufferStream.CreateDecryptorTransform<SymmetricAlgorithm>(((SymmetricAlgorithm)am), (((byte[])(aj))), (((byte[])(ak))), 69, 8);
                        return (((((ICryptoTransform)al)).TransformFinalBlock(f, 0, f.Length)));
                    }
                    else
                    {
                        if (XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.12.1.5", 898, 778) || XmlName.AreEqual<string, string>(aa, "1.2.840.113549.1.12.1.6", 754, 969))
                        {
                            Object an = CryptoHelper.CreateSymmetricAlgorithm("rc2");
                            CryptoHelper.SetPaddingMode((((SymmetricAlgorithm)an)), System.Security.Cryptography.PaddingMode.PKCS7);
                            CryptoHelper.SetCipherMode((SymmetricAlgorithm)an, System.Security.Cryptography.CipherMode.CBC);
                            CryptoHelper.SetFeedbackSize((SymmetricAlgorithm)an, ad);
                            al = (((((SymmetricAlgorithm)an)).CreateDecryptor((((byte[])(aj))), (byte[])(ak))));
                            return (((((ICryptoTransform)al)).TransformFinalBlock(f, 0, f.Length)));
                        }
                        else
                        {
                            // An unrecognized OID returns an empty array instead of raising an
                            // error. DecryptContent's BER check may then try the other empty-style
                            // password.
                            return (SessionBase.EmptyBytes);
                        }
                    }
                }
            }
            catch (Exception ao)
            {
                // Every failure in derivation, cipher setup or padding is reported as
                // OpmlException code 271 with the password message.
                throw (new OpmlException(ao, 271, "Cannot open certificate store: The specified password is not correct."));
            }
        }
        public override void RemoveCertificates(string f)
        {
            // Removing certificates from a PFX store is not supported and always throws.
            throw (new OpmlException(SessionBase.UnsupportedError, "Not implemented."));
        }
        /// <summary>
        /// Returns the first key entry whose LocalKeyId equals f, or null. Because missing
        /// attributes are read as "", an id of "" finds a key that had no localKeyId.
        /// </summary>
        private PrivateKeyEntry FindPrivateKey(string f)
        {
            for (int aa = 0;aa < keyEntries.Extras.ItemCount();aa++)
            {
                {
                    PrivateKeyEntry ac = ((PrivateKeyEntry)(keyEntries.Extras.GetItemAt(aa)));
                    if (XmlName.AreEqual<string, string>(((ac).LocalKeyId), f, 400, 312))
                    {
                        return (ac);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// DecryptKeyBag must run before SourcePath is tested, because it writes the key's
        /// algorithm OID there. RSA keys become "RSA PRIVATE KEY" PEM, DSA keys become "DSA PRIVATE
        /// KEY" PEM, and other algorithms give "".
        /// </summary>
        public override string ExportPrivateKeyPem(string f, string aa)
        {
            PrivateKeyEntry ac = FindPrivateKey(f);
            if (ac == null)
            {
                // A missing key and any later failure both produce the same code 289, so callers
                // cannot tell them apart by code.
                throw (new OpmlException(289, "Unable to parse private key"));
            }
            try
            {
                Object ad = DecryptKeyBag(((ac).EncryptedKeyData));
                if (XmlName.AreEqual<string, string>(SourcePath, "1.2.840.113549.1.1.1", 88, 165))
                {
                    System.Collections.Generic.IEnumerable<char> ag;
                    ag = PemEncodingHelper.DecodeDefaultText(PemEncodingHelper.EncodePem(((ad) as byte[]), "RSA PRIVATE KEY"));
                    return (((ag) as string));
                }
                else
                {
                    if (XmlName.AreEqual<string, string>(SourcePath, "1.2.840.10040.4.1", 213, 277))
                    {
                        System.Collections.Generic.IEnumerable<char> ah;
                        ah = PemEncodingHelper.DecodeDefaultText(PemEncodingHelper.EncodePem(((byte[])ad), "DSA PRIVATE KEY"));
                        return (((ah) as string));
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            catch (Exception)
            {
                throw (new OpmlException(289, "Unable to parse private key"));
            }
        }
        /// <summary>
        /// Decrypts a shrouded key bag into a PKCS#8 structure and records its algorithm OID in
        /// SourcePath. For RSA it re-encodes the structure with version 0, the same OID and a copy
        /// of the key octets. DSA bytes are returned as decrypted, and any other algorithm returns
        /// null.
        /// </summary>
        private byte[] DecryptKeyBag(KeyBag f)
        {
            Object aa = null;
            if (f != null)
            {
                Object ad = (((f).AlgorithmInfo).Oid.Value);
                Object ae = ((f).AlgorithmInfo).Parameters;
                aa = DecryptContent((((f).EncryptedContent).Data), (System.Convert.ToString(ad)), (ae as Asn1Reader));
            }
            Object ff = (new EncryptedDataInfo());
            (ff as EncryptedDataInfo).ReadRequired((byte[])aa);
            // This assignment is a side effect that ExportPrivateKeyPem relies on right after the
            // call.
            SourcePath = ((EncryptedDataInfo)ff).payload.Oid.Value;
            if (XmlName.AreEqual<string, string>(SourcePath, "1.2.840.113549.1.1.1", 172, 89))
            {
                Object ah = PemEncodingHelper.CopyBytesOrEmpty(((EncryptedDataInfo)ff).trailer.Data);
                ff = (new EncryptedDataInfo());
                (ff as EncryptedDataInfo).header.IntValue = 0;
                (ff as EncryptedDataInfo).payload.Oid.Value = (SourcePath);
                (ff as EncryptedDataInfo).trailer.Data = (ah as byte[]);
                Object aj = PemEncodingHelper.CopyBytesOrEmpty(((EncryptedDataInfo)ff).GetBytes());
                return ((aj) as byte[]);
            }
            else
            {
                if (XmlName.AreEqual<string, string>(SourcePath, "1.2.840.10040.4.1", 913, 877))
                {
                    return PemEncodingHelper.CopyBytesOrEmpty((aa) as byte[]);
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// This is only a lookup with no decryption, so it can return true even when the password
        /// is wrong.
        /// </summary>
        public override bool HasPrivateKeyCertificate(string f)
        {
            return (FindPrivateKey(f) != null);
        }
        /// <summary>
        /// Returns the friendlyName of the key with id f, or "" when there is no such key or it had
        /// no friendlyName.
        /// </summary>
        public override string GetKeyContainerName(string f)
        {
            Object aa = FindPrivateKey(f);
            if ((aa as PrivateKeyEntry) == null)
            {
                return "";
            }
            else
            {
                return ((((PrivateKeyEntry)aa).FriendlyName));
            }
        }
        /// <summary>
        /// Decrypts only the first key entry and returns 1 for RSA, 2 for DSA and -1 when there are
        /// no keys or the algorithm is another one. Decryption errors are not caught here, so a
        /// wrong password throws instead of returning -1.
        /// </summary>
        public override int GetInvalidHandle()
        {
            if (keyEntries.Extras.ItemCount() > 0)
            {
                Object f = ((KeyBag)(((PrivateKeyEntry)(keyEntries.Extras.GetItemAt(0))).EncryptedKeyData));
                Object aa = null;
                Object ac = ((KeyBag)f).AlgorithmInfo.Oid.Value;
                Object ad = ((KeyBag)f).AlgorithmInfo.Parameters;
                aa = DecryptContent(((f as KeyBag).EncryptedContent.Data), (System.Convert.ToString(ac)), (ad as Asn1Reader));
                Object ae = (new EncryptedDataInfo());
                (ae as EncryptedDataInfo).ReadRequired((aa as byte[]));
                SourcePath = ((EncryptedDataInfo)ae).payload.Oid.Value;
                if (XmlName.AreEqual<string, string>(SourcePath, "1.2.840.113549.1.1.1", 568, 630))
                {
                    return 1;
                }
                else
                {
                    if (XmlName.AreEqual<string, string>(SourcePath, "1.2.840.10040.4.1", 854, 968))
                    {
                        return 2;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Decrypts the key with id f and builds a KeyInfo from it, using the algorithm OID
        /// recorded in SourcePath. Any failure, including a missing key, is reported as code 289.
        /// </summary>
        public override KeyInfo ExportPrivateKey(string f, string aa)
        {
            PrivateKeyEntry ac = FindPrivateKey(f);
            if (ac == null)
            {
                throw (new OpmlException(289, "Unable to parse private key"));
            }
            try
            {
                Object ad = null;
                if (ac.EncryptedKeyData != null)
                {
                    System.Collections.Generic.IEnumerable<char> ae;
                    ae = ((((((ac as PrivateKeyEntry).EncryptedKeyData).AlgorithmInfo).Oid.Value)));
                    Object ag = (((ac as PrivateKeyEntry).EncryptedKeyData).AlgorithmInfo).Parameters;
                    ad = DecryptContent((((ac as PrivateKeyEntry).EncryptedKeyData).EncryptedContent.Data), (System.Convert.ToString(ae)), (ag as Asn1Reader));
                }
                Object ah = (new EncryptedDataInfo());
                (ah as EncryptedDataInfo).ReadRequired((ad as byte[]));
                SourcePath = ((EncryptedDataInfo)ah).payload.Oid.Value;
                if (XmlName.AreEqual<string, string>(SourcePath, "1.2.840.113549.1.1.1", 32, 226))
                {
                    Object aj = (new PrivateKeyInfo());
                    (aj as PrivateKeyInfo).ReadRequired((((EncryptedDataInfo)ah).trailer.Data));
                    // Each integer's content bytes are wrapped in BigNumber2 with the same first
                    // argument 1, and then all eight are combined into one parameter set.
                    Object ak = (new BigNumber2(1, ((Asn1Reader)(((PrivateKeyInfo)aj).Modulus)).Data));
                    Object al = (new BigNumber2(1, ((Asn1Reader)(((PrivateKeyInfo)aj).PublicExponent)).Data));
                    Object am = (new BigNumber2(1, ((Asn1Reader)((aj as PrivateKeyInfo).PrivateExponent)).Data));
                    Object an = (new BigNumber2(1, ((Asn1Reader)((aj as PrivateKeyInfo).Prime1)).Data));
                    Object ao = (new BigNumber2(1, ((Asn1Reader)((aj as PrivateKeyInfo).Prime2)).Data));
                    Object ap = (new BigNumber2(1, ((Asn1Reader)(((PrivateKeyInfo)aj).Exponent1)).Data));
                    Object aq = (new BigNumber2(1, ((Asn1Reader)(((PrivateKeyInfo)aj).Exponent2)).Data));
                    Object @as = (new BigNumber2(1, ((Asn1Reader)(((PrivateKeyInfo)aj).Coefficient)).Data));
                    Object at = (new RsaFullParams((((BigNumber2)(ak))), ((BigNumber2)(al)), ((BigNumber2)(am)), (((BigNumber2)(an))), (((BigNumber2)(ao))), (((BigNumber2)(ap))), (((BigNumber2)(aq))), (((BigNumber2)(@as)))));
                    Object au = CharConverter.GetInstance("RSA");
                    return ((((((CharConverter)au)).GeneratePrivate((((KeySpecBase)at))))) as KeyInfo);
                }
                else
                {
                    if (XmlName.AreEqual<string, string>(SourcePath, "1.2.840.10040.4.1", 490, 421))
                    {
                        // For DSA, the three domain integers come from the algorithm-identifier
                        // parameters and the private value comes from the key octets; all four are
                        // passed in sequence order.
                        Object av = (new VersionedDataSequence());
                        (av as VersionedDataSequence).ReadRequired((((EncryptedDataInfo)ah).payload).Parameters.GetBytes());
                        Object aw = (new VersionHelper());
                        (aw as VersionHelper).ReadRequired((((EncryptedDataInfo)ah).trailer.Data));
                        Object ax = (new BigNumber2(1, ((Asn1Reader)(aw as VersionHelper)).Data));
                        Object ay = (new BigNumber2(1, ((Asn1Reader)((av as VersionedDataSequence).Head)).Data));
                        Object az = (new BigNumber2(1, ((Asn1Reader)((av as VersionedDataSequence).Middle)).Data));
                        Object ba = (new BigNumber2(1, ((Asn1Reader)((av as VersionedDataSequence).Tail)).Data));
                        Object at = (new DsaPrivateKeySpec(((BigNumber2)(ax)), ((BigNumber2)(ay)), ((BigNumber2)(az)), (((BigNumber2)(ba)))));
                        Object au = (CharConverter.GetInstance("DSA"));
                        return ((((CharConverter)au).GeneratePrivate(((at) as KeySpecBase))) as KeyInfo);
                    }
                    else
                    {
                        if (XmlName.AreEqual<string, string>(SourcePath, "1.2.840.10045.2.1", 389, 36))
                        {
                            // For an EC key, the whole decrypted PKCS#8 structure is handed over
                            // rather than only its key octets.
                            Object bq = (new TextBoxScrollSetter((byte[])ad, null));
                            return ((bq as TextBoxScrollSetter).ToPrivateKey() as KeyInfo);
                        }
                        else
                        {
                            // An unrecognized key algorithm returns null rather than throwing.
                            return null;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw (new OpmlException(289, "Unable to parse private key"));
            }
        }
        /// <summary>
        /// Writes one record per certificate: its PEM text, common name, subject, thumbprint and
        /// whether a key shares its localKeyId. The localKeyId is the value held in SubjectName.
        /// </summary>
        public override void CopyCertificates(CertificateManager f)
        {
            for (int aa = 0;aa < Entries.ItemCount();aa++)
            {
                Object ac = ((SignerEntry)Entries.GetItemAt(aa)).SignerCertificate;
                f.WriteCertificateInfo(PemEncodingHelper.EncodePem(this.GetPublicKeyBytes(((CertificateChoice)ac)), "CERTIFICATE"), SshCertificateStore.GetCommonName((CertificateChoice)ac), base.GetSubjectName((CertificateChoice)ac), base.GetThumbprint((CertificateChoice)ac), HasPrivateKeyCertificate(((SignerEntry)Entries.GetItemAt(aa)).SubjectName));
            }
        }
        /// <summary>
        /// Uses the same selection rule as ExportPublicKeyPem, where the last matching entry wins,
        /// but returns null instead of "" when nothing matches.
        /// </summary>
        public override KeyData2 ExportPublicKey(string f, byte[] aa)
        {
            Object ac = null;
            for (int ad = 0;ad < Entries.ItemCount();ad++)
            {
                {
                    Object ae = (SignerEntry)Entries.GetItemAt(ad);
                    if (XmlName.AreEqual<string, string>(f, "*", 791, 601))
                    {
                        ac = (SignerEntry)ae;
                    }
                    else
                    {
                        if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(SshCertificateStore.GetCommonName((((SignerEntry)ae).SignerCertificate)), f, 554, '˽') > -1)
                        {
                            ac = (SignerEntry)ae;
                        }
                    }
                    if (PemEncodingHelper.BytesEqual(aa, this.GetPublicKeyBytes(((SignerEntry)ae).SignerCertificate)))
                    {
                        ac = ((SignerEntry)ae);
                    }
                }
            }
            Object ag;
            if ((ac as SignerEntry) == null)
            {
                ag = null;
            }
            else
            {
                ag = GetPublicKeyData((((SignerEntry)ac).SignerCertificate));
            }
            return ((KeyData2)ag);
        }
        /// <summary>
        /// Builds a new PFX protected by the store password held in Comment. With KeyFormat 2 it
        /// writes the PFX to the path saved at open time; otherwise it replaces ExportBuffer.
        /// Entries and keyEntries are left unchanged.
        /// </summary>
        public override void AddCertificate(string f, int aa, int ac, int ad, ByteSource ae, TableInfo2 ag, EntryList ah, string aj, int ak, string al)
        {
            try
            {
                Object am = CertificateHelper.BuildPfx(f, aa, Comment, ac, ad, ae, ag, ah, ak, al);
                if (KeyFormat == 2)
                {
                    Object an;
                    an = (new FileOutputStream(((PemEncodingHelper.TrimNulTerminator(ExportBuffer)))));
                    (an as FileOutputStream).Write((am as byte[]));
                    ((FileOutputStream)an).Close();
                }
                else
                {
                    ExportBuffer = PemEncodingHelper.CopyBytesOrEmpty(((am) as byte[]));
                }
            }
            catch (Exception aq)
            {
                // Any failure is reported as code 291 carrying the text of the original error.
                throw new OpmlException(291, OpmlException.GetErrorText(aq));
            }
        }
        internal sealed class ParseState
        {
            internal int Position;
            internal int Count;
            internal ByteBuffer2 Primary;
            internal ByteBuffer2 Secondary;
            internal ParseState()
            {
            }
        }
    }
    /// <summary>
    /// Holds one key bag: the still-encrypted bag plus its localKeyId and friendlyName strings,
    /// each "" when that attribute was absent.
    /// </summary>
    internal sealed class PrivateKeyEntry
    {
        internal string LocalKeyId = "";
        internal string FriendlyName = "";
        internal KeyBag EncryptedKeyData = null;
        public PrivateKeyEntry()
        {
        }
        [StructLayout(LayoutKind.Auto)]
        internal struct KeyDescriptor
        {
            internal IBodyCodec Algorithm;
            internal bool IsEncrypted;
            internal ByteBuffer2 Parameters;
        }
    }
}

/*
 * Reads a PKCS#12 (PFX) store from raw bytes or from a file path and exposes its certificates and
 * private keys through the SshCertificateStore members. Load decodes the outer PFX, and
 * ParseAuthenticatedSafe walks each ContentInfo, decrypting password-protected ones through
 * DecryptContent. ParseSafeContents then sorts the bags into certificate entries (Entries) and key
 * bags (keyStore.State). Key bags stay encrypted until asked for: ExportPrivateKey, GetPrivateKey
 * and GetKeyType each decrypt again and store the key's algorithm OID in keyAlgorithm, which is
 * read after that decryption. Label serves as the password, so Load must set it before any
 * decryption. SlidingBuffer accumulates decoded text and passes fixed-size blocks to an
 * overridable WriteBlock.
 */
using System;

namespace Asn1Codec
{
    /// <summary>
    /// Certificates become SignerInfo items in the inherited Entries list. Key bags become
    /// StoreEntry items in keyStore.State. The two are paired by the localKeyId text that
    /// GetBagAttribute produces.
    /// </summary>
    internal sealed class PfxCertificateStore2 : SshCertificateStore
    {
        /// <summary>
        /// Algorithm OID of the key decrypted most recently. Each key decryption overwrites it, so
        /// its value depends on call order.
        /// </summary>
        private string keyAlgorithm;
        /// <summary>
        /// Its State list must exist before parsing, because ParseSafeContents appends StoreEntry
        /// records to it in file order.
        /// </summary>
        private SmimeMessage.StateHolder keyStore;

        protected internal PfxCertificateStore2()
        {
            this.keyStore = new SmimeMessage.StateHolder();
            this.keyAlgorithm = "";
            object entries = new ObjectStack2();
            keyStore.State = (entries as ObjectStack2);
        }

        /// <summary>
        /// When n is 2, o holds a NUL-trimmed file path whose DER contents are read. Any other n
        /// means o is the store data itself. The untouched o is kept in EmptyBuffer, so
        /// ConfigureStore can later write back to the same path.
        /// </summary>
        public override void Load(int n, byte[] o, string s)
        {
            // Label must be set before parsing, because DecryptPbe reads it as the password during
            // ParseAuthenticatedSafe.
            this.Label = s;
            this.EmptyBuffer = PemEncodingHelper.CloneBytes(o);
            this.Format = n;
            if (n == 2)
            {
                byte[] fileData = KeyFormatUtil.ReadFileDerBytes(PemEncodingHelper.DecodeTrimmedNull(o)) as byte[];
                // A file that cannot be read, or that is empty, leaves the store with no entries
                // and raises no error.
                if (fileData == null || fileData.Length == 0)
                {
                    return;
                }
                o = fileData;
            }
            else
            {
                // Empty in-memory input likewise returns quietly with nothing loaded.
                if (o.Length == 0)
                {
                    return;
                }
            }
            // Input made only of ASCII bytes is passed through RunTransform mode 1 before parsing;
            // other input is parsed as it is.
            if (!PemEncodingHelper.ContainsNonAscii(o))
            {
                o = PemEncodingHelper.RunTransform(1, o);
            }
            try
            {
                this.ParseAuthenticatedSafe(o);
            }
            catch (MimeCodecException ex)
            {
                throw new MimeCodecException(ex, "Cannot open certificate store: Invalid format or the specified password is not correct.");
            }
        }

        /// <summary>
        /// Decodes the PFX and reads its authSafe content as a sequence of ContentInfo.
        /// Octet-string contents are parsed directly. AttributeSequence contents are decrypted
        /// using the algorithm OID and PBE parameters from their algorithm identifier, then parsed.
        /// Contents of any other shape are skipped.
        /// </summary>
        private void ParseAuthenticatedSafe(byte[] n)
        {
            EncryptedContentBundle pfx = new EncryptedContentBundle();
            pfx.DecodeAll(n);
            ContentInfoSequence2 safes = new ContentInfoSequence2();
            // When the authSafe content is not an octet string, safes stays empty and the loop
            // below loads nothing.
            if (pfx.secondSection.ContentElement.y is StreamedOctetString)
            {
                safes.DecodeAll(((StreamedOctetString)pfx.secondSection.ContentElement.y).contents);
            }
            for (int i = 0; i < safes.CountNodes(); i++)
            {
                ContentTypeDispatcher info = (ContentTypeDispatcher)safes.GetNode(i);
                if (info.ContentElement.y is StreamedOctetString)
                {
                    this.ParseSafeContents(((StreamedOctetString)info.ContentElement.y).contents);
                }
                else
                {
                    if (info.ContentElement.y is AttributeSequence)
                    {
                        AttributeSequence encrypted = (AttributeSequence)info.ContentElement.y;
                        string algorithm = encrypted.Attributes.P.W.k;
                        object parameters = encrypted.Attributes.P.J;
                        // The decrypted bytes go to ParseSafeContents exactly like an unencrypted
                        // ContentInfo.
                        byte[] plain = this.DecryptContent(encrypted.Attributes.a.P, algorithm, (AsnValue)parameters);
                        this.ParseSafeContents(plain);
                    }
                }
            }
        }

        /// <summary>
        /// Certificate bags are kept only when their certificate type OID is x509Certificate
        /// (1.2.840.113549.1.9.22.1). Bags holding a SocketStateEncoder become StoreEntry records.
        /// Every other bag is dropped without error.
        /// </summary>
        private void ParseSafeContents(byte[] n)
        {
            SafeContentsSequence safeBags = new SafeContentsSequence();
            safeBags.DecodeAll(n);
            for (int i = 0; i < safeBags.CountNodes(); i++)
            {
                EncryptedContentInfo2 bag = (EncryptedContentInfo2)safeBags.GetNode(i);
                if (bag.bags.y is X509ExtensionEncoder)
                {
                    X509ExtensionEncoder certBag = (X509ExtensionEncoder)bag.bags.y;
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(certBag.ExtensionIdentifier.k, "1.2.840.113549.1.9.22.1", 731, 678))
                    {
                        CertificateChoice certificate = new CertificateChoice();
                        certificate.DecodeAll(((ValidityPeriodEncoder)certBag.ExtensionValue.y).contents);
                        SignerInfo signer = new SignerInfo();
                        // The localKeyId text goes into Name and the friendlyName into Title.
                        // SaveEntries later passes Name to HasPrivateKey to pair a certificate
                        // with its key.
                        signer.Name = this.GetBagAttribute(bag.attributes.O, "1.2.840.113549.1.9.21");
                        signer.Title = this.GetBagAttribute(bag.attributes.O, "1.2.840.113549.1.9.20");
                        signer.Certificate = certificate;
                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.Entries, signer, 445, 'ƫ');
                    }
                }
                else
                {
                    if (bag.bags.y is SocketStateEncoder)
                    {
                        StoreEntry entry = new StoreEntry();
                        // The key is stored still encrypted. It is decrypted only when one of the
                        // key readers asks for it.
                        entry.LocalKeyId = this.GetBagAttribute(bag.attributes.O, "1.2.840.113549.1.9.21");
                        entry.FriendlyName = this.GetBagAttribute(bag.attributes.O, "1.2.840.113549.1.9.20");
                        entry.PrivateKey = (SocketStateEncoder)bag.bags.y;
                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.keyStore.State, entry, 556, 'Ⱥ');
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first value of the first attribute whose OID equals s and whose tag fits. A
        /// localKeyId held as an OCTET STRING (tag 4) is read as a big-endian unsigned number and
        /// written in decimal, so bytes 01 02 give "258". A friendlyName held as a BMPString (tag
        /// 30) is decoded as UTF-16BE. A matching OID with another tag lets the search go on. No
        /// match gives an empty string.
        /// </summary>
        private string GetBagAttribute(ObjectStack2 n, string s)
        {
            for (int i = 0; i < n.GetCount(); i++)
            {
                BagAttribute attribute = (BagAttribute)n.ReadAt(i);
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(attribute.a.k, s, 523, 630))
                {
                    // Only the first value of the attribute is looked at, even if there are more.
                    AsnValue value = (AsnValue)attribute.e.GetNode(0);
                    byte[] data = value.contents;
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.9.21", 949, 968) && value.expectedTag == 4)
                    {
                        return ColumnVisitor.ConcatToString<object, object>("", (object)PemEncodingHelper.ReadUnsignedIntBE(data, 0, data.Length), 455, 395) as string;
                    }
                    else
                    {
                        if (MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.9.20", 398, 499) && value.expectedTag == 30)
                        {
                            string text = PemEncodingHelper.DecodeWithCharsetStrict(data, "UTF-16BE") as string;
                            // Trailing NUL characters are removed one at a time, so "key\0\0"
                            // becomes "key" and an all-NUL name becomes empty.
                            while (ValueHelper.MeasureStringLength<string>(text, 585, 604) > 0 && ColumnVisitor.ReadCharAt<string>(text, ValueHelper.MeasureStringLength<string>(text, 496, 485) - 1, 'Ƴ', 'ǜ') == 0)
                            {
                                text = ByteConverter.Substring(text, 0, ValueHelper.MeasureStringLength<string>(text, 538, 527) - 1);
                            }
                            return text;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Scans every certificate and keeps the last one that matches. With str "*" every entry
        /// matches. Otherwise an entry matches when StringIndexer.N of str in its friendly name is
        /// above -1. Separately, an entry also matches when bts equals GetPublicBlob of its
        /// certificate. The result is the issuer name of the last match, so "*" picks the final
        /// entry; an empty string means no match.
        /// </summary>
        public override string ExportPublicKey(string str, byte[] bts)
        {
            SignerInfo match = null;
            for (int i = 0; i < this.Entries.GetCount(); i++)
            {
                SignerInfo current = (SignerInfo)this.Entries.ReadAt(i);
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(str, "*", 605, 544))
                {
                    match = current;
                }
                else
                {
                    if (StringIndexer.N<string, string>(SshCertificateStore.GetFriendlyName(current.Certificate), str, 650, 762) > -1)
                    {
                        match = current;
                    }
                }
                if (PemEncodingHelper.BytesEqual(bts, this.GetPublicBlob(current.Certificate)))
                {
                    match = current;
                }
            }
            if (match == null)
            {
                return "";
            }
            return (string)SshCertificateStore.GetIssuerName(match.Certificate);
        }

        /// <summary>
        /// Decrypts with the current password. An empty password can be encoded as zero bytes or as
        /// a lone NUL terminator, and producers differ. When the password is empty or "\0" and the
        /// first try throws or its output is not valid BER, the other form is tried once. Failures
        /// in that retry are swallowed and the first result (or error) is kept.
        /// </summary>
        private byte[] DecryptContent(byte[] n, string s, AsnValue n2)
        {
            byte[] result = null;
            Exception firstError = null;
            try
            {
                result = this.DecryptPbe(n, s, n2);
            }
            catch (Exception ex)
            {
                firstError = ex;
            }
            // For example, with Label "" and a first result that is not valid BER, Label is set to
            // "\0" for a single retry. The retry output replaces the first result only if it is
            // valid BER.
            if ((MelmeTro.unauth_rst.StringsEqual<string, string>(this.Label, "", 443, 454) || MelmeTro.unauth_rst.StringsEqual<string, string>(this.Label, "\0", 119, 10)) && (result == null || !BerStream.IsValidEncoding(result)))
            {
                string savedLabel = this.Label;
                try
                {
                    this.Label = MelmeTro.unauth_rst.StringsEqual<string, string>(this.Label, "", 697, 708) ? "\0" : "";
                    byte[] retry = this.DecryptPbe(n, s, n2);
                    if (BerStream.IsValidEncoding(retry))
                    {
                        result = retry;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Label is put back even after a successful retry, so the store keeps the
                    // password the caller supplied.
                    this.Label = savedLabel;
                }
            }
            // The first error is rethrown only when neither attempt produced bytes. A first output
            // that is invalid but was not replaced is returned as it is.
            if (result == null && firstError != null)
            {
                throw firstError;
            }
            return result;
        }

        /// <summary>
        /// Maps the PKCS#12 PBE OID to a key size in bits. It gets the key and IV from
        /// keyGenerator, then decrypts n with RC4 (OIDs ending .1 and .2), 3DES-CBC (.3 and .4) or
        /// RC2-CBC (.5 and .6). Any exception in that stage is rethrown as the "password is not
        /// correct" error.
        /// </summary>
        private byte[] DecryptPbe(byte[] n, string s, AsnValue n2)
        {
            int keyBits = 0;
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.12.1.1", 176, 205))
            {
                keyBits = 128;
            }
            else
            {
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.12.1.2", 112, 13))
                {
                    keyBits = 40;
                }
                else
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.12.1.3", 611, 542))
                    {
                        keyBits = 192;
                    }
                    else
                    {
                        if (MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.12.1.4", 946, 975))
                        {
                            keyBits = 128;
                        }
                        else
                        {
                            if (MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.12.1.5", 32, 93))
                            {
                                keyBits = 128;
                            }
                            else
                            {
                                if (MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.12.1.6", 119, 10))
                                {
                                    keyBits = 40;
                                }
                            }
                        }
                    }
                }
            }
            // Following PKCS#12, the parameters are a SEQUENCE of salt (Start) and iteration count
            // (End).
            byte[] parameterBytes = n2.GetBytes() as byte[];
            TimeRangeEncoder pbeParameters = new TimeRangeEncoder();
            pbeParameters.DecodeAll(parameterBytes);
            il keyGenerator = new il();
            keyGenerator.N(pbeParameters.Start.P);
            keyGenerator.F("SHA1");
            keyGenerator.U(this.Label);
            try
            {
                // The key takes keyBits/8 bytes: 192 bits gives 24 bytes, 128 gives 16 and 40
                // gives 5. The IV is 8 bytes, the block size of both 3DES and RC2.
                Array key = keyGenerator.T(pbeParameters.End.t, (keyBits / 8));
                Array iv = keyGenerator.w(pbeParameters.End.t, 8);
                if (!MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.12.1.1", 690, 719) && !MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.12.1.2", 368, 269))
                {
                    if (!MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.12.1.3", 480, 413) && !MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.12.1.4", 835, 830))
                    {
                        // An OID outside the six handled here returns EmptyByteArrays.bcg without
                        // decrypting anything.
                        if (!MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.12.1.5", 728, 677) && !MelmeTro.unauth_rst.StringsEqual<string, string>(s, "1.2.840.113549.1.12.1.6", 372, 265))
                        {
                            return EmptyByteArrays.bcg;
                        }
                        System.Security.Cryptography.SymmetricAlgorithm rc2 = (System.Security.Cryptography.SymmetricAlgorithm)CryptoHelper3.CreateSymmetricAlgorithm("rc2");
                        CryptoHelper3.SetPaddingMode(rc2, System.Security.Cryptography.PaddingMode.PKCS7);
                        CryptoHelper3.SetCipherMode(rc2, System.Security.Cryptography.CipherMode.CBC);
                        CryptoHelper3.SetFeedbackSize(rc2, keyBits);
                        System.Security.Cryptography.ICryptoTransform rc2Decryptor = rc2.CreateDecryptor(key as byte[], iv as byte[]);
                        return rc2Decryptor.TransformFinalBlock(n, 0, n.Length);
                    }
                    else
                    {
                        System.Security.Cryptography.SymmetricAlgorithm tripleDes = (System.Security.Cryptography.SymmetricAlgorithm)CryptoHelper3.CreateSymmetricAlgorithm("3des");
                        CryptoHelper3.SetPaddingMode(tripleDes, System.Security.Cryptography.PaddingMode.PKCS7);
                        CryptoHelper3.SetCipherMode(tripleDes, System.Security.Cryptography.CipherMode.CBC);
                        // The 3DES decryptor is built through FeedRequestHandler.DecryptWith from
                        // the derived key and IV. With PKCS7 padding, a wrong key usually throws
                        // at TransformFinalBlock.
                        System.Security.Cryptography.ICryptoTransform tripleDesDecryptor = (System.Security.Cryptography.ICryptoTransform)FeedRequestHandler.DecryptWith<System.Security.Cryptography.SymmetricAlgorithm>(tripleDes, key as byte[], iv as byte[], 971, 948);
                        return tripleDesDecryptor.TransformFinalBlock(n, 0, n.Length);
                    }
                }
                else
                {
                    // The RC4 OIDs use only the key; the derived IV is not used on this path.
                    byte[] result = Rc4Stub.DecryptRc4(n, (byte[])key);
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw new MimeCodecException(ex, 271, "Cannot open certificate store: The specified password is not correct.");
            }
        }

        public override void RemoveCertificate(string p)
        {
            throw new MimeCodecException(EmptyByteArrays.A, "Not implemented.");
        }

        /// <summary>
        /// Linear search by localKeyId text. The first entry with an equal id wins, so duplicate
        /// ids resolve to the earliest bag. Returns null when no entry matches.
        /// </summary>
        private StoreEntry FindKeyEntry(string s)
        {
            for (int i = 0; i < this.keyStore.State.GetCount(); i++)
            {
                StoreEntry entry = (StoreEntry)this.keyStore.State.ReadAt(i);
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(entry.LocalKeyId, s, 150, 235))
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the key bag with localKeyId s and decrypts it. The decrypted bytes are wrapped in
        /// PEM labelled RSA or DSA, following the keyAlgorithm that DecryptPrivateKey has just set.
        /// Any other algorithm gives an empty string.
        /// </summary>
        public override string ExportPrivateKey(string s, string s2)
        {
            StoreEntry entry = this.FindKeyEntry(s);
            if (entry == null)
            {
                throw new MimeCodecException(289, "Unable to parse private key");
            }
            try
            {
                byte[] keyData = this.DecryptPrivateKey(entry.PrivateKey);
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.keyAlgorithm, "1.2.840.113549.1.1.1", 54, 75))
                {
                    return (PemEncodingHelper.DecodeDefault(PemEncodingHelper.WrapPemLabel(keyData, "RSA PRIVATE KEY")) as string);
                }
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.keyAlgorithm, "1.2.840.10040.4.1", 594, 559))
                {
                    return (PemEncodingHelper.DecodeDefault(PemEncodingHelper.WrapPemLabel(keyData, "DSA PRIVATE KEY")) as string);
                }
                return "";
            }
            catch (Exception)
            {
                throw new MimeCodecException(289, "Unable to parse private key");
            }
        }

        /// <summary>
        /// Decrypts a key bag into a PKCS#8 PrivateKeyInfo and stores its algorithm OID in
        /// keyAlgorithm. For DSA it returns a copy of the decrypted bytes. Any other algorithm
        /// returns null.
        /// </summary>
        private byte[] DecryptPrivateKey(SocketStateEncoder n)
        {
            byte[] decrypted = null;
            if (n != null)
            {
                string algorithm = n.Header.W.k;
                object parameters = n.Header.J;
                decrypted = this.DecryptContent(n.Body.P, algorithm, (AsnValue)parameters);
            }
            CertificateEncoder info = new CertificateEncoder();
            info.DecodeAll(decrypted);
            this.keyAlgorithm = info.SerialNumber.W.k;
            // For RSA, a new structure is built with version 0, the algorithm OID and a copy of
            // the inner key octets, and its encoding is returned. Other fields of the decrypted
            // structure are not carried over.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.keyAlgorithm, "1.2.840.113549.1.1.1", 20, 105))
            {
                byte[] privateKey = PemEncodingHelper.CloneBytes(info.Signature.P);
                info = new CertificateEncoder();
                info.Version.t = 0;
                info.SerialNumber.W.k = this.keyAlgorithm;
                info.Signature.P = privateKey;
                return PemEncodingHelper.CloneBytes(info.GetBytes());
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.keyAlgorithm, "1.2.840.10040.4.1", 206, 179))
            {
                return PemEncodingHelper.CloneBytes(decrypted);
            }
            return null;
        }

        /// <summary>
        /// Only checks that some key bag has localKeyId s. Nothing is decrypted, so true says
        /// nothing about whether the password is right.
        /// </summary>
        public override bool HasPrivateKey(string s)
        {
            return this.FindKeyEntry(s) != null;
        }

        /// <summary>
        /// Returns the friendlyName of the key bag with localKeyId s, or an empty string when no
        /// bag matches.
        /// </summary>
        public override string GetPassphraseHint(string s)
        {
            StoreEntry entry = this.FindKeyEntry(s);
            string hint = (entry == null) ? "" : entry.FriendlyName;
            return hint;
        }

        /// <summary>
        /// Decrypts only the first key bag and reports its algorithm: 1 for RSA, 2 for DSA, and -1
        /// for any other algorithm or an empty store. It overwrites keyAlgorithm like the other key
        /// readers, and decryption or decoding errors are not caught here.
        /// </summary>
        public override int GetKeyType()
        {
            if (this.keyStore.State.GetCount() > 0)
            {
                ConnectionEncoder key = ((StoreEntry)this.keyStore.State.ReadAt(0)).PrivateKey;
                byte[] decrypted = null;
                string algorithm = key.Header.W.k;
                object parameters = key.Header.J;
                decrypted = this.DecryptContent(key.Body.P, algorithm, (AsnValue)parameters);
                CertificateEncoder info = new CertificateEncoder();
                info.DecodeAll(decrypted);
                this.keyAlgorithm = info.SerialNumber.W.k;
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.keyAlgorithm, "1.2.840.113549.1.1.1", 390, 507))
                {
                    return 1;
                }
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.keyAlgorithm, "1.2.840.10040.4.1", 1004, 913))
                {
                    return 2;
                }
            }
            return -1;
        }

        /// <summary>
        /// Uses the same lookup and decryption as ExportPrivateKey, but returns a key object built
        /// by AsymmetricKeyFactory instead of PEM text. Algorithms other than RSA and DSA give
        /// null.
        /// </summary>
        public override PrivateKeyBase GetPrivateKey(string s, string s2)
        {
            StoreEntry entry = this.FindKeyEntry(s);
            if (entry == null)
            {
                throw new MimeCodecException(289, "Unable to parse private key");
            }
            try
            {
                byte[] decrypted = null;
                if (entry.PrivateKey != null)
                {
                    string algorithm = entry.PrivateKey.Header.W.k;
                    object parameters = entry.PrivateKey.Header.J;
                    decrypted = this.DecryptContent(entry.PrivateKey.Body.P, algorithm, (AsnValue)parameters);
                }
                CertificateEncoder info = new CertificateEncoder();
                info.DecodeAll(decrypted);
                this.keyAlgorithm = info.SerialNumber.W.k;
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.keyAlgorithm, "1.2.840.113549.1.1.1", 987, 934))
                {
                    PrivateKeyInfo rsaKey = new PrivateKeyInfo();
                    rsaKey.DecodeAll(info.Signature.P);
                    // The inner RSAPrivateKey integers are taken by position in PKCS#1 order, and
                    // the local variable names follow that order rather than the PrivateKeyInfo
                    // field names.
                    BigNumber modulus = new BigNumber(1, rsaKey.Algorithm.P);
                    BigNumber publicExponent = new BigNumber(1, rsaKey.PrivateKey.P);
                    BigNumber privateExponent = new BigNumber(1, rsaKey.Attributes.P);
                    BigNumber prime1 = new BigNumber(1, rsaKey.PublicKey.P);
                    BigNumber prime2 = new BigNumber(1, rsaKey.Parameters.P);
                    BigNumber exponent1 = new BigNumber(1, rsaKey.Extras.P);
                    BigNumber exponent2 = new BigNumber(1, rsaKey.Checksum.P);
                    BigNumber coefficient = new BigNumber(1, rsaKey.Trailer.P);
                    RsaCrtKeySpec rsaSpec = new RsaCrtKeySpec(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
                    AsymmetricKeyFactory rsaFactory = (AsymmetricKeyFactory)AsymmetricKeyFactory.Create("RSA");
                    return rsaFactory.CreatePrivateKey((IKeySpec)rsaSpec) as PrivateKeyBase;
                }
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.keyAlgorithm, "1.2.840.10040.4.1", 712, 693))
                {
                    RequestBody dsaParameters = new RequestBody();
                    // For DSA, p, q and g come from the algorithm identifier's parameters. The key
                    // octets hold only the private value x as an INTEGER.
                    dsaParameters.DecodeAll(info.SerialNumber.J.GetBytes());
                    ShortParser privateValue = new ShortParser();
                    privateValue.DecodeAll(info.Signature.P);
                    BigNumber x = new BigNumber(1, privateValue.contents);
                    BigNumber p = new BigNumber(1, dsaParameters.Left.P);
                    BigNumber q = new BigNumber(1, dsaParameters.Middle.P);
                    BigNumber g = new BigNumber(1, dsaParameters.Right.P);
                    DsaPrivateKeySpec dsaSpec = new DsaPrivateKeySpec(x, p, q, g);
                    AsymmetricKeyFactory dsaFactory = (AsymmetricKeyFactory)AsymmetricKeyFactory.Create("DSA");
                    return dsaFactory.CreatePrivateKey((IKeySpec)dsaSpec) as PrivateKeyBase;
                }
                return null;
            }
            catch (Exception)
            {
                // Any failure here, a wrong password included, becomes the generic parse error
                // without its cause.
                throw new MimeCodecException(289, "Unable to parse private key");
            }
        }

        /// <summary>
        /// Writes one line per certificate to n. Each line holds the certificate as PEM, its
        /// friendly name, its subject, its thumbprint, and whether a key bag has the localKeyId
        /// stored in the entry's Name.
        /// </summary>
        public override void SaveEntries(CertificateStore3 n)
        {
            for (int i = 0; i < this.Entries.GetCount(); i++)
            {
                CertificateChoice certificate = ((SignerInfo)this.Entries.ReadAt(i)).Certificate;
                n.WriteCertificateLineWithFlag(PemEncodingHelper.WrapPemLabel(this.GetPublicBlob(certificate), "CERTIFICATE"), SshCertificateStore.GetFriendlyName(certificate), this.GetSubjectName(certificate), this.GetThumbprint(certificate), this.HasPrivateKey(((SignerInfo)this.Entries.ReadAt(i)).Name));
            }
        }

        /// <summary>
        /// Uses the same last-match rule as ExportPublicKey: "*", a StringIndexer.N hit on the
        /// friendly name, or an equal public blob. It returns the key parameters of the match, or
        /// null when nothing matches.
        /// </summary>
        public override IPublicKey2 GetPublicKeyEntry(string s, byte[] bts)
        {
            SignerInfo match = null;
            for (int i = 0; i < this.Entries.GetCount(); i++)
            {
                SignerInfo current = (SignerInfo)this.Entries.ReadAt(i);
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(s, "*", 193, 188))
                {
                    match = current;
                }
                else
                {
                    if (StringIndexer.N<string, string>(SshCertificateStore.GetFriendlyName(current.Certificate), s, 586, 570) > -1)
                    {
                        match = current;
                    }
                }
                if (PemEncodingHelper.BytesEqual(bts, this.GetPublicBlob(current.Certificate)))
                {
                    match = current;
                }
            }
            if (match == null)
            {
                return null;
            }
            return this.GetKeyParameters(match.Certificate);
        }

        /// <summary>
        /// Takes bytes from KeyFormatUtil.W, passing the current Label among its arguments. For a
        /// store loaded from a file (Format 2), they go to a FileAccessor opened on the path kept
        /// in EmptyBuffer. Otherwise they replace EmptyBuffer. Errors are rethrown carrying only
        /// the text of their cause.
        /// </summary>
        public override void ConfigureStore(string s, int n, int n2, int n3, Certificate x, ArchiveEntry x2, ObjectStack2 x3, string s2, int n4, string s3)
        {
            try
            {
                byte[] bts = KeyFormatUtil.W(s, n, this.Label, n2, n3, x, x2, x3, n4, s3);
                if (this.Format == 2)
                {
                    OutputStream cs = new FileAccessor(PemEncodingHelper.DecodeTrimmedNull(this.EmptyBuffer));
                    ((FileAccessor)cs).u(bts);
                    ((FileAccessor)cs).y();
                    return;
                }
                this.EmptyBuffer = PemEncodingHelper.CloneBytes(bts);
            }
            catch (Exception ex)
            {
                throw new MimeCodecException(291, MimeCodecException.GetExceptionText(ex));
            }
        }

        /// <summary>
        /// Sets p0's UserAgent to p1 only when p2 XOR p3 equals 64. Any other pair leaves the
        /// request unchanged.
        /// </summary>
        internal static void SetUserAgent<T0, T1>(T1 p0, T0 p1, short p2, int p3)
        where T0 : class
        where T1 : System.Net.HttpWebRequest
        {
            if (((p2 ^ p3) - 64) == 0)
            {
                p0.UserAgent = (p1 as string);
            }
        }
    }

    internal sealed partial class StoreEntry
    {
        /// <summary>
        /// The decimal localKeyId text from GetBagAttribute and the key FindKeyEntry matches on. It
        /// stays empty when the bag has no such attribute.
        /// </summary>
        internal string LocalKeyId = "";

        internal string FriendlyName = "";

        /// <summary>
        /// The key bag still in encrypted form, decrypted on demand with the store's Label.
        /// </summary>
        internal SocketStateEncoder PrivateKey = null;

        public StoreEntry()
        {
        }

        /// <summary>
        /// Writes d to c only when e XOR f equals 46; otherwise nothing is written.
        /// </summary>
        internal static void WriteByteTo<T0>(T0 c, byte d, char e, short f)
        where T0 : System.IO.Stream
        {
            if (((e ^ f) - 46) == 0)
            {
                c.WriteByte(d);
            }
        }

        /// <summary>
        /// Returns c[d] only when e XOR f equals 1, else null.
        /// </summary>
        internal static System.Data.Common.DbParameter GetParameterAt<T0>(T0 c, int d, int e, short f)
        where T0 : System.Data.Common.DbParameterCollection
        {
            if (((e ^ f) - 1) == 0)
            {
                return c[d];
            }
            return null;
        }

        /// <summary>
        /// Returns c's enumerator only when d XOR e equals 1, else null.
        /// </summary>
        internal static System.Management.ManagementObjectCollection.ManagementObjectEnumerator GetObjectEnumerator<T0>(T0 c, int d, short e)
        where T0 : System.Management.ManagementObjectCollection
        {
            if (((d ^ e) - 1) == 0)
            {
                return c.GetEnumerator();
            }
            return null;
        }
    }

    internal class SlidingBuffer
    {
        /// <summary>
        /// Block size used by Append. Zero turns block output off. SetCount changes it without
        /// touching the buffered text.
        /// </summary>
        private int count;

        private OutputWindow.CommandInfo pending;

        public SlidingBuffer()
        {
            this.pending = new OutputWindow.CommandInfo();
            this.pending.y = "";
            // Reset also zeroes count, so a new buffer emits no blocks until SetCount is called.
            this.Reset();
        }

        public bool IsEmpty()
        {
            return this.count == 0;
        }

        /// <summary>
        /// Drops all buffered text and sets count back to zero, so block output stays off until
        /// SetCount is called again.
        /// </summary>
        public void Reset()
        {
            this.pending.y = "";
            this.count = 0;
            this.pending.a = 0;
        }

        public int Count()
        {
            return this.count;
        }

        public void SetCount(int n)
        {
            this.count = n;
        }

        /// <summary>
        /// Appends the decoded range bts[i..i+j) to the pending text. Then, while count is positive
        /// and new input remains, it passes the whole re-encoded text with the next offset and
        /// count to WriteBlock. With count 4 and 10 new characters on an empty buffer, WriteBlock
        /// is called at offsets 0 and 4, 2 characters wait, and 10 is returned. With count 0 the
        /// text is still appended, but 0 is returned.
        /// </summary>
        public int Append(byte[] bts, int i, int j)
        {
            int position = i;
            this.pending.y = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.pending.y, PemEncodingHelper.DecodeRangeDefault(bts, i, j), 879, '͖') as string;
            while (this.count > 0 && j > 0)
            {
                int available = ValueHelper.MeasureStringLength<string>(this.pending.y, 464, 453) - this.pending.a;
                if (this.count <= available)
                {
                    // Measures how much of the new input completed this block: with 2 leftover
                    // characters, count 4 and 3 new ones, it is 3+4+0-5 = 2, leaving 1.
                    int consumed = j + this.count + this.pending.a - ValueHelper.MeasureStringLength<string>(this.pending.y, 651, 670);
                    position += consumed;
                    j -= consumed;
                    int blockSize = this.count;
                    this.WriteBlock(PemEncodingHelper.EncodeDefault(this.pending.y), this.pending.a, blockSize);
                    this.pending.a = this.pending.a + blockSize;
                    continue;
                }
                // The rest is too short for a full block. It stays buffered for the next call but
                // is counted as taken.
                position += j;
                j = 0;
                break;
            }
            return position - i;
        }

        /// <summary>
        /// Receives each completed block. The base version does nothing, so output happens only in
        /// an override.
        /// </summary>
        public virtual void WriteBlock(byte[] bts, int i, int j)
        {
        }
    }
}

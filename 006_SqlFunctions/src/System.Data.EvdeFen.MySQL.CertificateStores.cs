/*
 * Two certificate stores turn certificate containers into lists of CertificateEntry and KeyEntry
 * records and answer lookups against those lists. Pkcs7Store reads a PKCS#7 SignedData blob,
 * either raw or PEM-armored, optionally from a file, and holds only certificates. Pkcs12Store
 * decodes a PFX, decrypting any password-protected safe contents, and keeps certificates and
 * still-encrypted private key bags side by side, linked by the localKeyId string. Each key request
 * decrypts its key bag again with the stored passphrase. Notify must run first, because it fills
 * the lists and, for PKCS#12, records the passphrase, input bytes and format that Decrypt and
 * Configure read later.
 */
using System;
using System.Security.Cryptography;
using BigNumber = Asn1Codec.BigNumber;

namespace SqlFunctions {
    /// <summary>
    /// Certificate-only store. Each loaded certificate gets its subject as its localKeyId, and no
    /// private keys are ever loaded into it.
    /// </summary>
    internal sealed class Pkcs7Store : CertificateStore, IConnectionManager {
        protected internal Pkcs7Store() {
        }

        /// <summary>
        /// With format 11, data holds an encoded file path whose contents replace data. Any other
        /// format treats data as the container itself. The PEM branch only runs when the begin
        /// marker sits at offset 0, so raw DER passes straight to LoadCertificates.
        /// </summary>
        public override void Notify(int format, byte[] data, string password) {
            if (format == 11) {
                FileLocator file = new FileLocator(ByteUtils.DecodeString(data));
                if (!file.Exists()) {
                    throw new AuthException(303, "Could not open file (" + file.GetPath() + ").");
                }
                // The file is read in 64 KiB chunks and appended to a builder, so file size is not
                // limited to one chunk. Any read failure becomes error 305 and hides the
                // underlying exception.
                ByteBuilder builder = new ByteBuilder();
                byte[] chunk = new byte[65536];
                int read;
                try {
                    BlockReader reader = new BlockReader(file);
                    while ((read = reader.Read(chunk)) > 0) {
                        builder.AppendSegment(chunk, 0, read);
                    }
                    reader.Close();
                } catch (Exception) {
                    throw new AuthException(305, "Could not read file (" + file.GetPath() + ").");
                }
                data = builder.ToArray();
            }
            byte[] beginMarker = ByteUtils.EncodeString("-----BEGIN PKCS7-----");
            byte[] endMarker = ByteUtils.EncodeString("-----END PKCS7-----");
            if (ByteBuilder.RangeEquals(beginMarker, 0, data, 0, beginMarker.Length)) {
                int start = beginMarker.Length;
                // Skips the CR/LF bytes that follow the begin marker. With "-----BEGIN
                // PKCS7-----\r\n" (21 marker bytes plus CR and LF), start moves from 21 to 23.
                while (start < data.Length && (data[start] == 13 || data[start] == 10)) {
                    start++;
                }
                // LastIndexOf finds the final end marker, so any earlier end marker inside the
                // payload is ignored.
                int end = ByteBuilder.LastIndexOf(data, endMarker);
                if (end < 0) {
                    throw new AuthException(0, "Cannot find '-----END PKCS7-----' in the P7B file.");
                }
                // Steps back to the byte before the end marker, then walks back over trailing
                // CR/LF so that end points at the last base64 character. The inclusive range
                // start..end is then copied and base64-decoded.
                end--;
                while (end >= 0 && (data[end] == 13 || data[end] == 10)) {
                    end--;
                }
                data = ByteUtils.DecodeBase64(ByteUtils.CopyRange(data, start, end - start + 1));
            }
            LoadCertificates(data);
        }

        /// <summary>
        /// The blob must decode to a ContentInfo whose inner content is SignedData, or error 271 is
        /// raised. Every certificate in its certificate set becomes an entry keyed by its own
        /// subject.
        /// </summary>
        private void LoadCertificates(byte[] blob) {
            ContentInfo info = new ContentInfo();
            info.Decode(blob);
            SignedData signedData = info.Content3.Inner as SignedData;
            if (signedData == null) {
                throw new AuthException(271, "Blob is not a correct PKCS7 structure.");
            }
            for (int index = 0; index < signedData.Certificates.ElementCount(); index++) {
                CertificateEntry entry = new CertificateEntry();
                entry.certificate = (CertificateChoice)signedData.Certificates.GetElement(index);
                entry.localKeyId = GetSubject(entry.certificate);
                entries.Add(entry);
            }
        }

        /// <summary>
        /// Selection over all entries: "*" picks the last entry. An exact or normalized-DN SameText
        /// match always replaces the current pick. A case-insensitive substring match, raw or after
        /// DN normalization, is taken only while nothing has been found yet. Equal encoded bytes
        /// replace the pick for that entry, but later entries can still override it. Example:
        /// subject "bob" against "CN=Alice" then "CN=Bob" picks the second by substring. On success
        /// the store's comment and encodedResult fields are also set.
        /// </summary>
        public override global::CertificateInfo ExecuteBlob(string subject, byte[] encoded) {
            CertificateEntry found = null;
            for (int index = 0; index < entries.Count(); index++) {
                CertificateEntry entry = (CertificateEntry)entries.Get(index);
                string entrySubject = GetSubject(entry.certificate);
                if (subject.Equals("*")) {
                    found = entry;
                } else if (ByteUtils.SameText(entrySubject, subject)
                    || ByteUtils.SameText(CertificateKeyConverter.NormalizeDistinguishedName(entrySubject), CertificateKeyConverter.NormalizeDistinguishedName(subject))) {
                    found = entry;
                } else if (found == null
                    && (entrySubject.ToLower().IndexOf(subject.ToLower()) > -1
                        || CertificateKeyConverter.NormalizeDistinguishedName(entrySubject).ToLower().IndexOf(CertificateKeyConverter.NormalizeDistinguishedName(subject.ToLower())) > -1)) {
                    found = entry;
                }
                if (ByteUtils.AreEqual(encoded, GetCertificateBytes(entry.certificate))) {
                    found = entry;
                }
            }
            global::CertificateInfo info = new global::CertificateInfo();
            if (found == null) {
                throw new AuthException(272, "Cannot find specified certificate.");
            }
            comment = GetSubject(found.certificate);
            byte[] certificateBytes = GetCertificateBytes(found.certificate);
            info.SetEncoded(certificateBytes);
            info.SetEffectiveDate(FormatValidFrom(found.certificate));
            info.SetExpirationDate(FormatValidTo(found.certificate));
            info.SetExtensions(GetExtensions(found.certificate));
            info.SetIssuer(GetIssuer(found.certificate));
            info.SetIdentifier(found.localKeyId);
            info.SetSignatureAlgorithm(GetSignatureAlgorithm(found.certificate));
            info.SetKeySize(GetKeySize(found.certificate));
            info.SetSerialNumber(GetSerialNumber(found.certificate));
            info.SetPublicKeyAlgorithm(GetPublicKeyAlgorithm(found.certificate));
            info.SetSubject(comment);
            // The three thumbprints are hex digests over the same DER certificate bytes that
            // SetEncoded receives.
            info.SetMd5Thumbprint(CertificateKeyConverter.ComputeHashHex("MD5", certificateBytes));
            info.SetSha1Thumbprint(CertificateKeyConverter.ComputeHashHex("SHA1", certificateBytes));
            info.SetSha256Thumbprint(CertificateKeyConverter.ComputeHashHex("SHA256", certificateBytes));
            info.SetVersion(GetVersion(found.certificate));
            info.SetFriendlyName(found.friendlyName);
            encodedResult = info.Encode();
            return info;
        }
    }

    /// <summary>
    /// One certificate from a store. localKeyId links it to a KeyEntry with the same id in
    /// Pkcs12Store. friendlyName stays empty for certificates loaded by Pkcs7Store.
    /// </summary>
    internal sealed class CertificateEntry {
        internal string localKeyId = "";
        internal string friendlyName = "";
        internal CertificateChoice certificate = null;
        internal bool hasKey = false;
        public CertificateEntry() {
        }
    }

    /// <summary>
    /// PKCS#12 store. keys holds the encrypted private key bags in load order. keyAlgorithm holds
    /// the algorithm OID of the most recently decrypted key and is overwritten by GetStatus,
    /// Translate and Resolve.
    /// </summary>
    internal sealed class Pkcs12Store : CertificateStore {
        private string keyAlgorithm = "";
        private NodeList keys = new NodeList();

        protected internal Pkcs12Store() {
        }

        /// <summary>
        /// The passphrase, a copy of the raw input and the format are saved before parsing, because
        /// Decrypt reads passphrase and Configure reads publicKeyBlob and formatCode. With format
        /// 2, data is an encoded file path. An empty file or empty data leaves the store empty
        /// without an error.
        /// </summary>
        public override void Notify(int format, byte[] data, string password) {
            passphrase = password;
            publicKeyBlob = ByteUtils.CloneBytes(data);
            formatCode = format;
            if (format == 2) {
                byte[] contents = CertificateKeyConverter.ReadFileContents(ByteUtils.DecodeString(data));
                if (contents == null || contents.Length == 0) {
                    return;
                }
                data = contents;
            } else if (data.Length == 0) {
                return;
            }
            // Input that ByteUtils.IsBinary does not accept is passed through ByteUtils.Decode
            // with mode 1 before it is parsed as a PFX.
            if (!ByteUtils.IsBinary(data)) {
                data = ByteUtils.Decode(1, data);
            }
            try {
                LoadPfx(data);
            } catch (AuthException ex) {
                throw new AuthException(ex, "Cannot open certificate store: Invalid format or the specified password is not correct.");
            }
        }

        /// <summary>
        /// The authSafe is decoded only when its content is plain data. Otherwise safe stays empty
        /// and nothing loads. Each ContentInfo inside is either loaded directly (plain data) or
        /// decrypted with its PBE algorithm and parameters first (encrypted data). Other content
        /// types are skipped.
        /// </summary>
        private void LoadPfx(byte[] data) {
            Pfx pfx = new Pfx();
            pfx.Decode(data);
            AuthenticatedSafe safe = new AuthenticatedSafe();
            DataContentInfo authSafeData = pfx.AuthSafe.Content3.Inner as DataContentInfo;
            if (authSafeData != null) {
                safe.Decode(authSafeData.Content);
            }
            for (int index = 0; index < safe.ElementCount(); index++) {
                ContentInfo contentInfo = (ContentInfo)safe.GetElement(index);
                DataContentInfo plainData = contentInfo.Content3.Inner as DataContentInfo;
                if (plainData != null) {
                    LoadSafeContents(plainData.Content);
                } else {
                    EncryptedData encrypted = contentInfo.Content3.Inner as EncryptedData;
                    if (encrypted != null) {
                        string algorithm = encrypted.EncryptedContent.EncryptionAlgorithm.Algorithm.Value;
                        Asn1Element parameters = encrypted.EncryptedContent.EncryptionAlgorithm.Parameters;
                        byte[] decrypted = Decrypt(encrypted.EncryptedContent.EncryptedBytes.Content, algorithm, parameters);
                        LoadSafeContents(decrypted);
                    }
                }
            }
        }

        /// <summary>
        /// Each bag either holds a certificate (a BagAttribute) or an encrypted key (an
        /// EncryptedContentInfo). Certificates are decoded now. Keys are stored still encrypted,
        /// together with their localKeyId (PKCS#9 ...9.21) and friendlyName (...9.20) attributes.
        /// </summary>
        private void LoadSafeContents(byte[] data) {
            AuthenticatedSafe2 bags = new AuthenticatedSafe2();
            bags.Decode(data);
            for (int index = 0; index < bags.ElementCount(); index++) {
                CertBag bag = (CertBag)bags.GetElement(index);
                BagAttribute certBag = bag.Bag.Value as BagAttribute;
                if (certBag != null) {
                    // Only the X.509 certificate type OID is accepted. Certificate bags of any
                    // other type are silently skipped.
                    if (certBag.CertId.Value.Equals("1.2.840.113549.1.9.22.1")) {
                        CertificateChoice certificate = new CertificateChoice();
                        certificate.Decode(((BagValue)certBag.CertValue.Value).Content);
                        CertificateEntry entry = new CertificateEntry();
                        entry.localKeyId = GetAttribute(bag.Attributes.Items, "1.2.840.113549.1.9.21");
                        entry.friendlyName = GetAttribute(bag.Attributes.Items, "1.2.840.113549.1.9.20");
                        entry.certificate = certificate;
                        entries.Add(entry);
                    }
                } else {
                    EncryptedContentInfo keyBag = bag.Bag.Value as EncryptedContentInfo;
                    if (keyBag != null) {
                        KeyEntry key = new KeyEntry();
                        key.localKeyId = GetAttribute(bag.Attributes.Items, "1.2.840.113549.1.9.21");
                        key.friendlyName = GetAttribute(bag.Attributes.Items, "1.2.840.113549.1.9.20");
                        key.keyBag = keyBag;
                        keys.Add(key);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first value of the first attribute with a matching OID, if that value has
        /// the expected ASN.1 tag. A localKeyId must be an OCTET STRING (tag 4) and is returned as
        /// hex. A friendlyName must be a BMPString (tag 30) and is decoded as UTF-16BE. On a tag
        /// mismatch the search continues, and "" is returned if nothing fits.
        /// </summary>
        private string GetAttribute(NodeList attributes, string oid) {
            for (int index = 0; index < attributes.Count(); index++) {
                BagAttribute2 attribute = (BagAttribute2)attributes.Get(index);
                if (attribute.Type.Value.Equals(oid)) {
                    Asn1Element value = attribute.Values.GetElement(0);
                    byte[] content = value.Content;
                    if (oid.Equals("1.2.840.113549.1.9.21") && value.Tag == 4) {
                        return "" + ByteUtils.ToHex(content, 0, content.Length);
                    }
                    if (oid.Equals("1.2.840.113549.1.9.20") && value.Tag == 30) {
                        string name = ByteUtils.DecodeText(content, "UTF-16BE");
                        // Trailing NUL characters are trimmed. Bytes 00 41 00 42 00 00 decode to
                        // "AB\0" and are returned as "AB".
                        while (name.Length > 0 && name[name.Length - 1] == 0) {
                            name = ByteUtils.Substring(name, 0, name.Length - 1);
                        }
                        return name;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Picks an entry like ExecuteBlob does but with a simpler rule: "*" or a case-sensitive
        /// substring of the subject selects an entry, with the last such entry winning. Equal
        /// encoded bytes also select one. Returns "" instead of throwing when nothing matches.
        /// </summary>
        public override string Hash(string subject, byte[] encoded) {
            CertificateEntry found = null;
            for (int index = 0; index < entries.Count(); index++) {
                CertificateEntry entry = (CertificateEntry)entries.Get(index);
                if (subject.Equals("*")) {
                    found = entry;
                } else if (GetSubject(entry.certificate).IndexOf(subject) > -1) {
                    found = entry;
                }
                if (ByteUtils.AreEqual(encoded, GetCertificateBytes(entry.certificate))) {
                    found = entry;
                }
            }
            if (found == null) {
                return "";
            }
            return GetCommonName(found.certificate);
        }

        /// <summary>
        /// Some tools encrypt a store with an empty password and others with a single NUL for the
        /// same case. When the password is one of these and the first try throws or its output is
        /// not well-formed ASN.1, the other form is tried once.
        /// </summary>
        private byte[] Decrypt(byte[] data, string algorithm, Asn1Element parameters) {
            byte[] result = null;
            Exception firstError = null;
            try {
                result = DecryptContent(data, algorithm, parameters);
            } catch (Exception ex) {
                firstError = ex;
            }
            // The retry only runs for the two empty-looking passphrases, and only when the first
            // attempt threw or produced malformed ASN.1. A retry result is kept only if it is
            // well-formed.
            if ((passphrase.Equals("") || passphrase.Equals("\0")) && (result == null || !Asn1Stream.IsWellFormed(result))) {
                string savedPassphrase = passphrase;
                try {
                    try {
                        passphrase = passphrase.Equals("") ? "\0" : "";
                        byte[] retry = DecryptContent(data, algorithm, parameters);
                        if (Asn1Stream.IsWellFormed(retry)) {
                            result = retry;
                        }
                    } catch (Exception) {
                    }
                } finally {
                    // The passphrase is restored in finally, so later DecryptContent calls and
                    // Configure still see the caller's value even if the retry throws.
                    passphrase = savedPassphrase;
                }
            }
            // The first error is rethrown only when no result exists at all. A malformed but
            // non-null first result is returned as is.
            if (result == null && firstError != null) {
                throw firstError;
            }
            return result;
        }

        /// <summary>
        /// Maps the PKCS#12 PBE OIDs (...12.1.1 to ...12.1.6) to key lengths in bits. The key and
        /// IV are derived from the passphrase with the PKCS#12 SHA-1 KDF using the salt and
        /// iteration count from parameters. Example: ...12.1.3 gives 192 bits and a 24-byte key,
        /// and ...12.1.2 gives a 5-byte key.
        /// </summary>
        private byte[] DecryptContent(byte[] data, string algorithm, Asn1Element parameters) {
            int keyBits = 0;
            if (algorithm.Equals("1.2.840.113549.1.12.1.1")) {
                keyBits = 128;
            } else if (algorithm.Equals("1.2.840.113549.1.12.1.2")) {
                keyBits = 40;
            } else if (algorithm.Equals("1.2.840.113549.1.12.1.3")) {
                keyBits = 192;
            } else if (algorithm.Equals("1.2.840.113549.1.12.1.4")) {
                keyBits = 128;
            } else if (algorithm.Equals("1.2.840.113549.1.12.1.5")) {
                keyBits = 128;
            } else if (algorithm.Equals("1.2.840.113549.1.12.1.6")) {
                keyBits = 40;
            }
            KeyDerivationParams pbeParams = new KeyDerivationParams();
            pbeParams.Decode(parameters.ToBytes());
            Pkcs12KeyDerivation derivation = new Pkcs12KeyDerivation();
            derivation.SetSalt(pbeParams.Salt.Content);
            derivation.SetHashAlgorithm("SHA1");
            derivation.SetPassword(passphrase);
            try {
                byte[] key = derivation.DeriveKey(pbeParams.Iterations.IntValue, keyBits / 8);
                // An 8-byte IV is derived for every algorithm, even though the RC4 branch never
                // uses it. Eight bytes match the 64-bit block size of 3DES and RC2.
                byte[] iv = derivation.DeriveIV(pbeParams.Iterations.IntValue, 8);
                ICryptoTransform decryptor = null;
                if (algorithm.Equals("1.2.840.113549.1.12.1.1") || algorithm.Equals("1.2.840.113549.1.12.1.2")) {
                    return Rc4Cipher.Transform(data, key);
                }
                if (algorithm.Equals("1.2.840.113549.1.12.1.3") || algorithm.Equals("1.2.840.113549.1.12.1.4")) {
                    SymmetricAlgorithm cipher = CryptoHelper.CreateSymmetric("3des");
                    CryptoHelper.SetPadding(cipher, PaddingMode.PKCS7);
                    CryptoHelper.SetCipherMode(cipher, CipherMode.CBC);
                    decryptor = cipher.CreateDecryptor(key, iv);
                    return decryptor.TransformFinalBlock(data, 0, data.Length);
                }
                if (algorithm.Equals("1.2.840.113549.1.12.1.5") || algorithm.Equals("1.2.840.113549.1.12.1.6")) {
                    SymmetricAlgorithm cipher = CryptoHelper.CreateSymmetric("rc2");
                    CryptoHelper.SetPadding(cipher, PaddingMode.PKCS7);
                    CryptoHelper.SetCipherMode(cipher, CipherMode.CBC);
                    // The RC2 effective key size must be set to keyBits (40 or 128), because it
                    // has to match the derived key length for the decryption to be correct.
                    CryptoHelper.SetKeySize(cipher, keyBits);
                    decryptor = cipher.CreateDecryptor(key, iv);
                    return decryptor.TransformFinalBlock(data, 0, data.Length);
                }
                // An OID outside the six above gets keyBits 0 and an empty result rather than an
                // exception.
                return SessionBase.EmptyBytes;
            } catch (Exception ex) {
                // Any derivation or cipher failure, including a padding error from a wrong
                // password, becomes error 271.
                throw new AuthException(ex, 271, "Cannot open certificate store: The specified password is not correct.");
            }
        }

        public override void Close(string name) {
            throw new AuthException(702, "Not implemented.");
        }

        /// <summary>
        /// Linear search that returns the first key whose localKeyId is equal by case-sensitive
        /// string comparison, or null.
        /// </summary>
        private KeyEntry FindKey(string localKeyId) {
            for (int index = 0; index < keys.Count(); index++) {
                KeyEntry key = (KeyEntry)keys.Get(index);
                if (key.localKeyId.Equals(localKeyId)) {
                    return key;
                }
            }
            return null;
        }

        /// <summary>
        /// GetPrivateKeyBytes must run before the algorithm checks, because it sets keyAlgorithm as
        /// a side effect. Only RSA and DSA keys produce PEM text. Other algorithms return "". Any
        /// failure, including a wrong passphrase, becomes error 289.
        /// </summary>
        public override string Translate(string localKeyId, string password) {
            KeyEntry key = FindKey(localKeyId);
            if (key == null) {
                throw new AuthException(289, "Unable to parse private key");
            }
            try {
                byte[] keyBytes = GetPrivateKeyBytes(key.keyBag);
                if (keyAlgorithm.Equals("1.2.840.113549.1.1.1")) {
                    return ByteUtils.ToText(ByteUtils.ToPem(keyBytes, "RSA PRIVATE KEY"));
                }
                if (keyAlgorithm.Equals("1.2.840.10040.4.1")) {
                    return ByteUtils.ToText(ByteUtils.ToPem(keyBytes, "DSA PRIVATE KEY"));
                }
                return "";
            } catch (Exception) {
                throw new AuthException(289, "Unable to parse private key");
            }
        }

        /// <summary>
        /// Decrypts the shrouded key bag into a PKCS#8 PrivateKeyInfo. For RSA, it re-encodes a new
        /// PrivateKeyInfo that carries over only version 0, the algorithm OID and the key octets.
        /// For DSA, it returns the decrypted bytes unchanged. Any other algorithm returns null.
        /// </summary>
        private byte[] GetPrivateKeyBytes(EncryptedContentInfo keyBag) {
            byte[] decrypted = null;
            if (keyBag != null) {
                string algorithm = keyBag.EncryptionAlgorithm.Algorithm.Value;
                Asn1Element parameters = keyBag.EncryptionAlgorithm.Parameters;
                decrypted = Decrypt(keyBag.EncryptedKey.Content, algorithm, parameters);
            }
            PrivateKeyInfo keyInfo = new PrivateKeyInfo();
            keyInfo.Decode(decrypted);
            keyAlgorithm = keyInfo.PrivateKeyAlgorithm.Algorithm.Value;
            if (keyAlgorithm.Equals("1.2.840.113549.1.1.1")) {
                byte[] privateKey = ByteUtils.CloneBytes(keyInfo.PrivateKey.Content);
                keyInfo = new PrivateKeyInfo();
                keyInfo.Version.IntValue = 0;
                keyInfo.PrivateKeyAlgorithm.Algorithm.Value = keyAlgorithm;
                keyInfo.PrivateKey.Content = privateKey;
                return ByteUtils.CloneBytes(keyInfo.ToBytes());
            }
            if (keyAlgorithm.Equals("1.2.840.10040.4.1")) {
                return ByteUtils.CloneBytes(decrypted);
            }
            return null;
        }

        public override bool Exists(string localKeyId) {
            return FindKey(localKeyId) != null;
        }

        public override string Quote(string localKeyId) {
            KeyEntry key = FindKey(localKeyId);
            return key == null ? "" : key.friendlyName;
        }

        /// <summary>
        /// Decrypts only the first key bag to classify the store: 1 for RSA, 2 for DSA, and -1 when
        /// there are no keys or the algorithm is neither. It also overwrites keyAlgorithm.
        /// </summary>
        public override int GetStatus() {
            if (keys.Count() > 0) {
                EncryptedContentInfo keyBag = ((KeyEntry)keys.Get(0)).keyBag;
                string algorithm = keyBag.EncryptionAlgorithm.Algorithm.Value;
                Asn1Element parameters = keyBag.EncryptionAlgorithm.Parameters;
                byte[] decrypted = Decrypt(keyBag.EncryptedKey.Content, algorithm, parameters);
                PrivateKeyInfo keyInfo = new PrivateKeyInfo();
                keyInfo.Decode(decrypted);
                keyAlgorithm = keyInfo.PrivateKeyAlgorithm.Algorithm.Value;
                if (keyAlgorithm.Equals("1.2.840.113549.1.1.1")) {
                    return 1;
                }
                if (keyAlgorithm.Equals("1.2.840.10040.4.1")) {
                    return 2;
                }
            }
            return -1;
        }

        /// <summary>
        /// Decrypts the key bag and builds a key object for the algorithm OID. RSA uses the CRT
        /// fields of the PKCS#1 structure. DSA takes p, q and g from the algorithm parameters and x
        /// from the key octets. EC receives the whole decrypted PKCS#8 blob. Unknown OIDs return
        /// null, and every failure becomes error 289.
        /// </summary>
        public override AsymmetricKey Resolve(string localKeyId, string password) {
            KeyEntry key = FindKey(localKeyId);
            if (key == null) {
                throw new AuthException(289, "Unable to parse private key");
            }
            try {
                byte[] decrypted = null;
                if (key.keyBag != null) {
                    string algorithm = key.keyBag.EncryptionAlgorithm.Algorithm.Value;
                    Asn1Element parameters = key.keyBag.EncryptionAlgorithm.Parameters;
                    decrypted = Decrypt(key.keyBag.EncryptedKey.Content, algorithm, parameters);
                }
                PrivateKeyInfo keyInfo = new PrivateKeyInfo();
                keyInfo.Decode(decrypted);
                keyAlgorithm = keyInfo.PrivateKeyAlgorithm.Algorithm.Value;
                if (keyAlgorithm.Equals("1.2.840.113549.1.1.1")) {
                    RsaKeyParser rsaKey = new RsaKeyParser();
                    rsaKey.Decode(keyInfo.PrivateKey.Content);
                    // Each integer is built from its ASN.1 content bytes with a sign argument of
                    // 1.
                    BigNumber modulus = new BigNumber(1, rsaKey.Modulus.Content);
                    BigNumber publicExponent = new BigNumber(1, rsaKey.PublicExponent.Content);
                    BigNumber privateExponent = new BigNumber(1, rsaKey.PrivateExponent.Content);
                    BigNumber prime1 = new BigNumber(1, rsaKey.Prime1.Content);
                    BigNumber prime2 = new BigNumber(1, rsaKey.Prime2.Content);
                    BigNumber exponent1 = new BigNumber(1, rsaKey.Exponent1.Content);
                    BigNumber exponent2 = new BigNumber(1, rsaKey.Exponent2.Content);
                    BigNumber coefficient = new BigNumber(1, rsaKey.Coefficient.Content);
                    IRsaPrivateKey rsaParameters = new RsaCrtParams(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
                    AsymmetricFactory rsaFactory = AsymmetricFactory.GetInstance("RSA");
                    return rsaFactory.CreatePrivateKey(rsaParameters);
                }
                if (keyAlgorithm.Equals("1.2.840.10040.4.1")) {
                    DsaKeyParser dsaParams = new DsaKeyParser();
                    dsaParams.Decode(keyInfo.PrivateKeyAlgorithm.Parameters.ToBytes());
                    DsaPrivateInt privateValue = new DsaPrivateInt();
                    privateValue.Decode(keyInfo.PrivateKey.Content);
                    BigNumber x = new BigNumber(1, privateValue.Content);
                    BigNumber p = new BigNumber(1, dsaParams.P.Content);
                    BigNumber q = new BigNumber(1, dsaParams.Q.Content);
                    BigNumber g = new BigNumber(1, dsaParams.G.Content);
                    IRsaPrivateKey dsaParameters = new DsaPrivateKeyParams(x, p, q, g);
                    AsymmetricFactory dsaFactory = AsymmetricFactory.GetInstance("DSA");
                    return dsaFactory.CreatePrivateKey(dsaParameters);
                }
                if (keyAlgorithm.Equals("1.2.840.10045.2.1")) {
                    EcEncryptedPrivateKey ecKey = new EcEncryptedPrivateKey(decrypted, null);
                    return ecKey.GetKey();
                }
                return null;
            } catch (Exception) {
                throw new AuthException(289, "Unable to parse private key");
            }
        }

        /// <summary>
        /// Passes every certificate to the encoder as PEM text with its subject, issuer and serial
        /// number, plus a flag that is true when a key bag with the same localKeyId exists.
        /// </summary>
        public override void Open(DistinguishedNameEncoder encoder) {
            for (int index = 0; index < entries.Count(); index++) {
                CertificateChoice certificate = ((CertificateEntry)entries.Get(index)).certificate;
                encoder.AddCertificate(ByteUtils.ToPem(GetCertificateBytes(certificate), "CERTIFICATE"), GetSubject(certificate), GetIssuer(certificate), GetSerialNumber(certificate), Exists(((CertificateEntry)entries.Get(index)).localKeyId));
            }
        }

        /// <summary>
        /// Uses the same selection rule as Hash and returns the public-key engine of the chosen
        /// certificate, or null when nothing matches.
        /// </summary>
        public override AsymmetricEngine Prepare(string subject, byte[] encoded) {
            CertificateEntry found = null;
            for (int index = 0; index < entries.Count(); index++) {
                CertificateEntry entry = (CertificateEntry)entries.Get(index);
                if (subject.Equals("*")) {
                    found = entry;
                } else if (GetSubject(entry.certificate).IndexOf(subject) > -1) {
                    found = entry;
                }
                if (ByteUtils.AreEqual(encoded, GetCertificateBytes(entry.certificate))) {
                    found = entry;
                }
            }
            return found == null ? null : GetCertificateKey(found.certificate);
        }

        /// <summary>
        /// Builds a new PKCS#12 protected with the stored passphrase. With format 2, publicKeyBlob
        /// still holds the encoded path given to Notify, so the export is written to that file.
        /// Otherwise it replaces the in-memory blob. The store's lists are not reloaded from the
        /// new export.
        /// </summary>
        public override void Configure(string subject, int keyLength, int serialNumber, int validity, CertificateInfo issuer, global::CertificateInfo details, NodeList extensions, string friendlyName, int flags, string algorithm) {
            try {
                byte[] exported = CertificateKeyConverter.ExportPkcs12Certificate(subject, keyLength, passphrase, serialNumber, validity, issuer, details, extensions, flags, algorithm);
                if (formatCode == 2) {
                    FileWriter writer = new FileWriter(ByteUtils.DecodeString(publicKeyBlob));
                    writer.Write(exported);
                    writer.Close();
                } else {
                    publicKeyBlob = ByteUtils.CloneBytes(exported);
                }
            } catch (Exception ex) {
                throw new AuthException(291, AuthException.GetMessage(ex));
            }
        }
    }

    /// <summary>
    /// One encrypted private key from a PKCS#12 bag. keyBag stays encrypted until Translate,
    /// GetStatus or Resolve decrypts it with the store's passphrase.
    /// </summary>
    internal sealed class KeyEntry {
        internal string localKeyId = "";
        internal string friendlyName = "";
        internal EncryptedContentInfo keyBag = null;
        public KeyEntry() {
        }
    }
}

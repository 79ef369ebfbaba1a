/*
 * Loads certificates and asymmetric keys into one in-memory store and answers lookups against it.
 * Supported inputs are PEM text, DER bytes, SSH public keys, PPK key files, OpenSSH-format private
 * keys and XML key values. WriteEntry drives Load, which may first read a file named by the data.
 * Load then picks a decoder by PEM label or by store kind, appends certificates to Entries and
 * keeps the decoded key in Key. SearchCertificate, Wrap, Encode, Lookup and ListItems read
 * Entries, Key and PublicKeyBlob, and SetFilter must run before WriteEntry for its value to reach
 * the decoders.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using MelmeTro;
using CryptoBridge = Asn1Codec.CryptoHelper3;
using PacketBuffer = Asn1Codec.PacketBuffer;
using SgmlParser = Asn1Codec.XmlParser;
using Certificate = Asn1Codec.Certificate;
using IMetadataHandler = Asn1Codec.DateBound;

namespace Ciphers {
    /// <summary>
    /// Holds the decoded state in three places: certificates in Entries, at most one current key in
    /// Key, and raw public key data in PublicKeyBlob. Load fills these fields and the lookup
    /// members read them.
    /// </summary>
    internal class CertificateStore2 : CryptoProviderBase, IRemoteStore
    {
        /// <summary>
        /// Magic read as a C string at the start of an "OPENSSH PRIVATE" body. GetOpenSshPrivateKey
        /// compares it case-insensitively and throws "Error decoding MAGIC." when it differs.
        /// </summary>
        public const string OpenSshMagic = "openssh-key-v1";
        internal IntPtr WorkerHandle;
        internal Certificate KeyOptions;
        /// <summary>
        /// Most recently decoded key. Each key block in a Load replaces it, so when the text holds
        /// several key blocks only the last one survives. Null means a certificate-only store,
        /// which GetCount reports as -1.
        /// </summary>
        protected internal AsymmetricKeyBase Key = null;
        /// <summary>
        /// Set by SetFilter, where "*" becomes empty. Load passes it to the key decoders in their
        /// hostName position and to GenAllCert as its key argument.
        /// </summary>
        protected internal string Passphrase = "";
        /// <summary>
        /// Set by WriteEntry. Load passes it as the passphrase or password argument of the PEM and
        /// PPK decoders. When it is non-empty, an unlabelled PEM block is treated as a private key.
        /// </summary>
        protected internal string KeyType = "";
        /// <summary>
        /// SignerEntry items kept in insertion order. Load appends and never clears, so repeated
        /// WriteEntry calls accumulate certificates, and lookups that fall back to the first entry
        /// see the earliest one.
        /// </summary>
        protected internal ObjectList Entries = new ObjectList();
        /// <summary>
        /// Updated only by the certificate branch of SearchCertificate, with the chosen entry's
        /// subject.
        /// </summary>
        protected internal string Subject = "";
        protected internal int StoreKind = 0;
        /// <summary>
        /// Payload of the metadata SearchCertificate last built: PublicKeyBlob in key mode, the
        /// certificate bytes in certificate mode.
        /// </summary>
        protected internal byte[] RawKeyData = Asn1Codec.SessionBase.EmptyBytes;
        protected internal byte[] RawPublicData = Asn1Codec.SessionBase.EmptyBytes;
        /// <summary>
        /// Set from a PEM block whose kind is PUBLIC (the whole block text) or from SSH public key
        /// bytes. Once it is non-empty, SearchCertificate describes the key instead of any
        /// certificate.
        /// </summary>
        protected internal byte[] PublicKeyBlob = Asn1Codec.SessionBase.EmptyBytes;
        /// <summary>
        /// File path when Load read the keys from a file.
        /// </summary>
        protected internal string Alias = null;

        /// <summary>
        /// The base class receives a fresh object of its own; no other setup happens here.
        /// </summary>
        protected internal CertificateStore2() : base(new object()) {
        }

        /// <summary>
        /// Null becomes empty, and a lone "*" is also stored as empty. Load reads Passphrase while
        /// decoding, so this call affects only WriteEntry calls made after it.
        /// </summary>
        public void SetFilter(string subject) {
            Passphrase = Asn1Codec.PemEncodingHelper.NullToEmptyString(subject);
            if (ObjectStack.AreStringsEqual(Passphrase, "*", 71, 57)) Passphrase = "";
        }

        /// <summary>
        /// Records the key type and store kind, then decodes the data. State from earlier calls is
        /// kept: Entries grows, and Key changes only if the new data holds a key.
        /// </summary>
        public virtual void WriteEntry(int storeKind, byte[] certificateStore, string keyType) {
            KeyType = keyType;
            StoreKind = storeKind;
            Load(storeKind, certificateStore);
        }

        /// <summary>
        /// Only clears Alias; the decoded entries and key remain in place.
        /// </summary>
        public virtual void Commit() {
            Alias = null;
        }

        /// <summary>
        /// Chooses a decoder first by whether the text contains PEM blocks. Without PEM, storeKind
        /// decides: 8/9 and 6/7 are DER certificates, 10/13 an SSH public key, 14/15 PPK and 16/17
        /// XML key values. Any other kind without PEM text fails with a read error. Kinds 6, 8, 13,
        /// 14 and 16 go through the file step below before any of this.
        /// </summary>
        private void Load(int storeKind, byte[] certificateStore) {
            // The bytes are decoded to text, trimmed at a null. For file kinds this text is the
            // path; for the others the original bytes stay available to the DER branches.
            string text = (string)Asn1Codec.PemEncodingHelper.DecodeTrimmedNull(certificateStore);
            bool fromFile = storeKind == 6 || storeKind == 8 || storeKind == 13 || storeKind == 14 || storeKind == 16;
            if (fromFile) {
                // the store data names a file that holds the keys
                Alias = text;
                certificateStore = CertificateHelper.ReadAllBytes(text);
                text = Asn1Codec.PemEncodingHelper.DecodeDefault(certificateStore);
            }
            // Empty text returns silently with nothing added. For file kinds Alias has already
            // been set by this point.
            if (Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(text))
                return;

            // Lets the final step tell whether this call itself added any certificate, whatever
            // earlier calls left in Entries.
            int countBefore = Entries.GetCount();
            MatchEnumerator match = CertificateHelper.PemPrivateKeyRegex.Match(text);
            // Each PEM block is handled in turn. CERTIFICATE labels become entries and every other
            // label goes to the key decoders. Each key block overwrites Key, so the last key block
            // in the text wins.
            if (match.HasCurrent()) {
                do {
                    string whole = match.GroupValue(0);
                    string label = match.GroupValue(3);
                    string pemType = match.GroupValue(5);
                    string kind = match.GroupValue(7);
                    string headers = match.GroupValue(8);
                    string body = match.GroupValue(9);

                    // An empty label marks an unlabelled block, and store kinds 6 to 9 reject it
                    // outright. Kinds 10 and 13 prefix "SSH2 " to the kind text, so PUBLIC becomes
                    // "SSH2 PUBLIC" and OpenSSHFile reads the body as an SSH wire-format key. The
                    // kind is then forced to PRIVATE or PUBLIC by whether KeyType is empty.
                    if (!(label != null && AtomFeedWriter3.GetStringLength(label, '\u012D', 337) != 0)) {
                        switch (storeKind) {
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                                throw new CodecException(271, "Cannot open certificate store: public key encoding method is unknown.");
                            case 10:
                            case 13:
                                pemType = MelmeTro.BeldeVio.ListFeeds.ConcatStrings("SSH2 ", kind, 101, 30);
                                break;
                        }
                        if (KeyType != null && AtomFeedWriter3.GetStringLength(KeyType, '\u015B', 295) > 0)
                            kind = "PRIVATE";
                        else
                            kind = "PUBLIC";
                    }
                    // The label comparison ignores case. The body goes through EnsureLeadingZero
                    // before DER parsing, and the subject DN is stored as the entry's Fingerprint.
                    if (label != null && ByteConverter.EqualsIgnoreCase(label, "CERTIFICATE")) {
                        SignerEntry pem = new SignerEntry();
                        pem.Certificate = GenPemFromDER(CertificateHelper.EnsureLeadingZero(EncodingUtilities.EncodeUtf8(body)));
                        pem.Fingerprint = GetSubject(pem.Certificate);
                        FinallyElement.AppendItem<object, ArrayList>(Entries, pem, 66, '\u0007');
                    } else {
                        // For public blocks the whole block, markers included, is kept in
                        // PublicKeyBlob so that SearchCertificate can hash it later.
                        if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(kind, "PUBLIC")) {
                            PublicKeyBlob = EncodingUtilities.EncodeUtf8(whole);
                        }
                        // KeyType goes in as the passphrase and Passphrase as the hostName,
                        // following OpenSSHText's parameter order.
                        Key = OpenSSHText(body, KeyType, headers, kind, pemType, Passphrase);
                    }
                } while (match.MoveNext());
            } else if (storeKind == 8 || storeKind == 9) {
                // Kinds 8 and 9 without PEM text parse the raw bytes as a single DER certificate.
                // A parse failure is rethrown as "Invalid certificate." with the original
                // exception kept as inner.
                try {
                    SignerEntry ent = new SignerEntry();
                    ent.Certificate = GenPemFromDER(CertificateHelper.EnsureLeadingZero(certificateStore));
                    ent.Fingerprint = GetSubject(ent.Certificate);
                    FinallyElement.AppendItem<object, ArrayList>(Entries, ent, 514, '\u0247');
                } catch (CodecException e) {
                    throw new CodecException(e, 271, "Invalid certificate.");
                }
            } else if (storeKind == 13 || storeKind == 10) {
                // On a SshKeyRegex match, group 6, re-encoded with EncodeWithSpecialCharset,
                // replaces the bytes. Without a match the raw bytes are used unchanged. Either way
                // those bytes become PublicKeyBlob.
                match = CertificateHelper.SshKeyRegex.Match(text);
                if (match.HasCurrent()) {
                    text = match.GroupValue(6);
                    certificateStore = Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(text);
                }
                PublicKeyBlob = certificateStore;
                // Empty headers and passphrase, kind PUBLIC and type "SSH2 PUBLIC" send
                // OpenSSHFile straight to its SSH wire-format public branch.
                Key = OpenSSHFile(certificateStore, "", "", "PUBLIC", "SSH2 PUBLIC", Passphrase);
            } else if (storeKind == 14 || storeKind == 15) {
                // PPK text must match PuttyKeyRegex. OpenSshPPK then decrypts and builds the key,
                // with KeyType as the password and Passphrase as the hostName.
                match = CertificateHelper.PuttyKeyRegex.Match(text);
                if (match.HasCurrent()) {
                    Key = OpenSshPPK(match, KeyType, Passphrase);
                } else {
                    throw new CodecException(271, "Cannot open certificate store: PPK encoding method is unknown.");
                }
            } else if (storeKind == 16 || storeKind == 17) {
                // XML text is rejected before parsing when CompareText gives a negative result for
                // all three names DSAKeyValue, RSAKeyValue and X509Data.
                if (CatchKeyword.CompareText(text, "DSAKeyValue", 292, 272) < 0 && CatchKeyword.CompareText(text, "RSAKeyValue", 578, 630) < 0 && CatchKeyword.CompareText(text, "X509Data", 818, 774) < 0) {
                    throw new CodecException(271, "Cannot open certificate store: XML encoding method is unknown.");
                }
                // The parser runs standalone over the whole text. GenAllCert then adds
                // certificates straight to Entries and collects keys in a local list, of which
                // only the first becomes Key.
                SgmlParser parser = new SgmlParser(null, new object());
                parser.SetStandalone(true);
                parser.WriteTextString(text);
                ObjectList keys = new ObjectList();
                GenAllCert(parser.documentRoot, Passphrase, Entries, keys);
                // The emptiness test counts all of Entries, so certificates left by an earlier
                // load keep XML without usable nodes from failing here.
                if (Entries.GetCount() <= 0 && keys.GetCount() <= 0) {
                    throw new CodecException(271, "Cannot open certificate store: XML encoding method is unknown.");
                }
                if (keys.GetCount() > 0) {
                    Key = (AsymmetricKeyBase)keys.Get(0);
                }
            } else if (storeKind == 7 || storeKind == 6) {
                // Kinds 6 and 7 also parse raw DER, but a failure here drops the original
                // exception and reports a generic read error.
                try {
                    SignerEntry cert = new SignerEntry();
                    cert.Certificate = GenPemFromDER(CertificateHelper.EnsureLeadingZero(certificateStore));
                    cert.Fingerprint = GetSubject(cert.Certificate);
                    FinallyElement.AppendItem<object, ArrayList>(Entries, cert, 11, 'N');
                } catch (CodecException) {
                    throw new CodecException(271, "Cannot open certificate store: could not read store data.");
                }
            } else {
                throw new CodecException(271, "Cannot open certificate store: could not read store data.");
            }

            // The test relies on countBefore, so certificates from an earlier call do not count,
            // and the key must also yield a native key. The generated entry is marked IsSelected,
            // which SearchCertificate reports through SetEncrypted.
            if (Entries.GetCount() == countBefore && Key != null && Key.GetNativeKey() != null) {
                // a key without a certificate gets a self-signed one
                SignerEntry pem = new SignerEntry();
                pem.Certificate = GenPem(Key);
                pem.Fingerprint = GetSubject(pem.Certificate);
                pem.IsSelected = true;
                Entries.Add(pem);
            }
        }

        /// <summary>
        /// Builds the parameter object from the key's native key and context, chosen by key kind: 2
        /// is DSA, 3 is EC, and any other kind, 1 included, is treated as RSA. The subject is
        /// "CN=pem_key_" followed by the text from GetTaskListText, with no issuer, no extensions
        /// and SHA1. A CryptographicException from building is rethrown as CodecException.
        /// </summary>
        private static CertificateChoice GenPem(AsymmetricKeyBase key) {
            CertificateChoice pem = new CertificateChoice();
            object parameters;
            if (key.GetKeyKind() == 2) {
                parameters = CertificateHelper.BuildDsaParameters((DsaEncodedKeyBase)key.GetNativeKey(), (DsaPublicKey)key.GetKeyContext());
            } else if (key.GetKeyKind() == 3) {
                parameters = CertificateHelper.BuildEcParameters((EcEncodedKeyBase)key.GetNativeKey(), (global::EcKeyBase)key.GetKeyContext());
            } else {
                parameters = CertificateHelper.BuildRsaParameters((RsaKeyInfo)key.GetNativeKey(), (RsaPublicKey)key.GetKeyContext());
            }
            try {
                pem.CertificateValue = CertificateHelper.BuildCertificate(parameters, MelmeTro.BeldeVio.ListFeeds.ConcatStrings("CN=pem_key_", Asn1Codec.PemEncodingHelper.GetTaskListText(), 924, 999), 1, 0, 365, (Certificate)null, (ObjectList)null, "SHA1");
            } catch (CryptographicException e) {
                throw new CodecException(e);
            }
            return pem;
        }

        /// <summary>
        /// Parses DER bytes into a new CertificateChoice through ReadExact. Parse errors reach the
        /// caller, which is why several callers in Load wrap the call in a try block.
        /// </summary>
        private static CertificateChoice GenPemFromDER(byte[] raw) {
            CertificateChoice cert = new CertificateChoice();
            cert.ReadExact(raw);
            return cert;
        }

        /// <summary>
        /// Walks the XML tree depth-first in document order. X509Data adds a certificate to
        /// pemlist, and RSAKeyValue and DSAKeyValue add a key built from their children to orderby.
        /// Any other node is recursed into, while matched nodes are not searched further. A null
        /// node ends that branch quietly.
        /// </summary>
        private static void GenAllCert(FeedNode node, string key, ObjectList pemlist, ObjectList orderby) {
            if (node == null)
                return;
            if (node.MatchesPattern("X509Data")) {
                // An X509Data node for which FindChild finds no X509Certificate child adds
                // nothing. Otherwise the value of GetSortedNames is base64-decoded as DER.
                FeedNode certNode = node.FindChild("X509Certificate") as FeedNode;
                if (certNode != null) {
                    SignerEntry pem = new SignerEntry();
                    pem.Certificate = GenPemFromDER(Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(certNode.GetSortedNames()));
                    pem.Fingerprint = GetSubject(pem.Certificate);
                    FinallyElement.AppendItem<object, ArrayList>(pemlist, pem, 294, '\u0163');
                }
            } else if (node.MatchesPattern("RSAKeyValue")) {
                // Each known child overwrites its field, so with duplicates the last one counts.
                // Unknown children are ignored, and missing ones leave their field null for
                // RsaParametersKey to receive.
                RSAParameters rsapp = new RSAParameters();
                int i = 0;
                while (i < node.ChildCount()) {
                    FeedNode kNode = node.GetChildAt(i);
                    if (kNode.MatchesPattern("Modulus")) {
                        rsapp.Modulus = Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(kNode.GetSortedNames());
                    } else if (kNode.MatchesPattern("Exponent")) {
                        rsapp.Exponent = Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(kNode.GetSortedNames());
                    } else if (kNode.MatchesPattern("D")) {
                        rsapp.D = Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(kNode.GetSortedNames());
                    } else if (kNode.MatchesPattern("P")) {
                        rsapp.P = Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(kNode.GetSortedNames());
                    } else if (kNode.MatchesPattern("Q")) {
                        rsapp.Q = Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(kNode.GetSortedNames());
                    } else if (kNode.MatchesPattern("InverseQ")) {
                        rsapp.InverseQ = Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(kNode.GetSortedNames());
                    }
                    i++;
                }
                // The key argument, which is Passphrase from Load, fills the constructor's second
                // parameter, the slot hostName fills in the other decoders.
                FinallyElement.AppendItem<object, ArrayList>(orderby, new RsaParametersKey(rsapp, key), 411, '\u01DE');
            } else if (node.MatchesPattern("DSAKeyValue")) {
                DSAParameters pp = new DSAParameters();
                int i = 0;
                while (i < node.ChildCount()) {
                    FeedNode kNode = node.GetChildAt(i);
                    if (kNode.MatchesPattern("P")) {
                        pp.P = Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(kNode.GetSortedNames());
                    } else if (kNode.MatchesPattern("Q")) {
                        pp.Q = Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(kNode.GetSortedNames());
                    } else if (kNode.MatchesPattern("G")) {
                        pp.G = Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(kNode.GetSortedNames());
                    } else if (kNode.MatchesPattern("Y")) {
                        pp.Y = Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(kNode.GetSortedNames());
                    } else if (kNode.MatchesPattern("X")) {
                        pp.X = Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(kNode.GetSortedNames());
                    }
                    i++;
                }
                FinallyElement.AppendItem<object, ArrayList>(orderby, new DsaKeyReader(pp, key), 579, '\u0206');
            } else {
                // Elements matching none of the three names, the document root included, are
                // searched through their children, so key values nested at any depth are still
                // found.
                int i = 0;
                while (i < node.ChildCount()) {
                    GenAllCert(node.GetChildAt(i), key, pemlist, orderby);
                    i++;
                }
            }
        }

        /// <summary>
        /// Takes the encryption name from group 3, the public data from group 6 and the private
        /// data from group 8. The private part is decrypted before the algorithm is known. The
        /// first string of the public part then selects RSA ("ssh-rsa") or DSA ("ssh-dss"); any
        /// other algorithm fails.
        /// </summary>
        private static AsymmetricKeyBase OpenSshPPK(MatchEnumerator certs, string password, string hostName) {
            string encryption = certs.GroupValue(3);
            string publicData = certs.GroupValue(6);
            string privateData = certs.GroupValue(8);
            PacketBuffer privKey = new PacketBuffer(CertificateHelper.DecryptAes256(CertificateHelper.EnsureLeadingZero(EncodingUtilities.EncodeUtf8(privateData)), password, encryption));
            PacketBuffer pubKey = new PacketBuffer(CertificateHelper.EnsureLeadingZero(EncodingUtilities.EncodeUtf8(publicData)));
            string algorithm = "";
            try {
                // A public blob from which no algorithm string can be read is reported as a PEM
                // encoding problem, with the original error kept as inner.
                algorithm = pubKey.ReadDefaultString();
            } catch (CodecException a) {
                throw new CodecException(a, 271, "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.");
            }
            AsymmetricKeyBase _key;
            if (ByteConverter.EqualsIgnoreCase(algorithm, "ssh-rsa")) {
                _key = new RsaTwoPartKey(pubKey, privKey, hostName);
            } else if (ByteConverter.EqualsIgnoreCase(algorithm, "ssh-dss")) {
                _key = new DatedKeyReader(pubKey, privKey, hostName);
            } else {
                throw new CodecException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
            }
            return _key;
        }

        /// <summary>
        /// Only converts the body text to UTF-8 bytes; every other argument goes unchanged to
        /// OpenSSHFile.
        /// </summary>
        private static AsymmetricKeyBase OpenSSHText(string keyText, string passphrase, string headers, string kind, string pemType, string hostName) {
            return OpenSSHFile(EncodingUtilities.EncodeUtf8(keyText), passphrase, headers, kind, pemType, hostName);
        }

        /// <summary>
        /// Picks a decoder from pkBased, in this order: SSH2 encrypted private, SSH2 public, then
        /// private kinds and finally public labels. Private kinds go to PKCS#8, to OpenSSH format,
        /// or to traditional labels decrypted with DEK-Info. Any path that ends without a key, an
        /// unknown label included, throws the "private key format is unknown" error, even for
        /// public input.
        /// </summary>
        private static AsymmetricKeyBase OpenSSHFile(byte[] binaryKey, string passphrase, string headers, string kind, string pkBased, string hostName) {
            byte[] iv = null;
            string encType = null;
            bool isPrivate = kind != null && ByteConverter.EqualsIgnoreCase(kind, "PRIVATE");
            AsymmetricKeyBase certificate = null;

            // Only the DEK-Info header is used. Its value is split on commas into a cipher name
            // and a second field, which RunTransform turns into the IV. Other headers and empty
            // values are skipped, and a later DEK-Info line overwrites an earlier one.
            if (headers != null && AtomFeedWriter3.GetStringLength(headers, '\u035A', 806) > 0) {
                MatchEnumerator header = CertificateHelper.HeaderLineRegex.Match(headers);
                if (header.HasCurrent()) {
                    do {
                        string name = header.GroupValue(1);
                        string value = header.GroupValue(2);
                        if (value != null && AtomFeedWriter3.GetStringLength(value, '\u033F', 835) > 0) {
                            value = ValidateTag.TrimText(value, 892, '\u031F');
                            if (ByteConverter.EqualsIgnoreCase(name, "DEK-Info")) {
                                string[] parts = (string[])Asn1Codec.PemEncodingHelper.SplitWithOptions(value, ",", true);
                                encType = parts[0];
                                iv = Asn1Codec.PemEncodingHelper.RunTransform(8, EncodingUtilities.EncodeUtf8(parts[1]));
                            }
                        }
                    } while (header.MoveNext());
                }
            }
            // Applied once, after the headers are read, so every branch below sees the same bytes.
            binaryKey = CertificateHelper.EnsureLeadingZero(binaryKey);

            // Reads a packet in this order: a 32-bit value that must equal the fixed constant, a
            // second 32-bit value that is skipped, the key type string, the cipher name and the
            // key block. The block goes through EncryptPemData with the passphrase and cipher. The
            // transformed key type is then matched against the RSA, DSA and EC patterns, and no
            // match leads to the unknown-format error.
            if (ByteConverter.EqualsIgnoreCase(pkBased, "SSH2 ENCRYPTED PRIVATE")) {
                PacketBuffer keyData = new PacketBuffer(binaryKey);
                if (keyData.ReadInt32() != 1064303083) {
                    throw new CodecException(271, Pbkdf2.JoinStrings("Cannot open certificate store: invalid header in \"", pkBased, "\" data.", '\u030A', '\u0302'));
                }
                keyData.ReadInt32();
                string keyType = keyData.ReadDefaultString();
                encType = keyData.ReadDefaultString();
                binaryKey = keyData.ReadBlock();
                binaryKey = CertificateHelper.EncryptPemData(binaryKey, passphrase, encType, (byte[])null, true);
                keyType = CsvWriter.TransformValue(keyType, 565, 559);
                if (ZipEntryMetadata.EvaluateStringCondition(keyType, "if-modn{sign{rsa", 723, 674)) {
                    certificate = new RsaPrivateKeyBlob(binaryKey, hostName);
                } else if (ZipEntryMetadata.EvaluateStringCondition(keyType, "dl-modp{sign{dsa", 96, 17)) {
                    certificate = new PasswordKeyReader(binaryKey, hostName);
                } else if (ZipEntryMetadata.EvaluateStringCondition(keyType, "ec-modp", 849, 800)) {
                    certificate = new PasswordCipher(binaryKey, hostName);
                }
            } else if (ByteConverter.EqualsIgnoreCase(pkBased, "SSH2 PUBLIC")) {
                // The first SSH string names the algorithm, and the chosen constructor continues
                // reading from there. Names starting "ecdsa-sha2-" are matched through
                // EvaluateStringCondition rather than by exact comparison.
                PacketBuffer keyObj = new PacketBuffer(binaryKey);
                string _pk = "";
                try {
                    _pk = keyObj.ReadDefaultString();
                } catch (CodecException e) {
                    throw new CodecException(e, 271, "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.");
                }
                if (ByteConverter.EqualsIgnoreCase(_pk, "ssh-rsa")) {
                    certificate = new RsaPublicKeyBlob(keyObj, hostName);
                } else if (ByteConverter.EqualsIgnoreCase(_pk, "ssh-dss")) {
                    certificate = new SecretKeyReader(keyObj, hostName);
                } else if (ZipEntryMetadata.EvaluateStringCondition(_pk, "ecdsa-sha2-", 25, 104)) {
                    certificate = new SshEcKeyReader(keyObj, hostName);
                } else {
                    throw new CodecException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
                }
            } else if (isPrivate) {
                // The PKCS#8 path applies only to the two generic labels, and only when no
                // DEK-Info header set a cipher or IV. decodePkcs12Binary treats the bytes as
                // encrypted when the label is "ENCRYPTED PRIVATE".
                if (encType == null && iv == null && (ByteConverter.EqualsIgnoreCase(pkBased, "ENCRYPTED PRIVATE") || ByteConverter.EqualsIgnoreCase(pkBased, "PRIVATE"))) {
                    certificate = decodePkcs12Binary(binaryKey, false, ByteConverter.EqualsIgnoreCase(pkBased, "ENCRYPTED PRIVATE"), passphrase, hostName);
                } else if (ByteConverter.EqualsIgnoreCase(pkBased, "OPENSSH PRIVATE")) {
                    certificate = GetOpenSshPrivateKey(binaryKey, passphrase, hostName);
                } else {
                    // Traditional labels are first transformed with the DEK-Info cipher and IV,
                    // both of which may be null when the header was absent. The RSA, DSA or EC
                    // reader then parses the result.
                    binaryKey = CertificateHelper.EncryptPemData(binaryKey, passphrase, encType, iv, false);
                    if (ByteConverter.EqualsIgnoreCase(pkBased, "RSA PRIVATE")) {
                        certificate = new RsaPkcs8Key(binaryKey, hostName);
                    } else if (ByteConverter.EqualsIgnoreCase(pkBased, "DSA PRIVATE")) {
                        certificate = new DsaAsn1Key(binaryKey, hostName);
                    } else if (ByteConverter.EqualsIgnoreCase(pkBased, "EC PRIVATE")) {
                        certificate = new EcPrivateKeyReader(binaryKey, hostName);
                    }
                }
            } else {
                // Public labels are parsed directly, without decryption. The generic "PUBLIC"
                // label is a SubjectPublicKeyInfo, whose algorithm OID decodePkcsPublicKey
                // inspects.
                if (ByteConverter.EqualsIgnoreCase(pkBased, "RSA PUBLIC")) {
                    certificate = new RsaPublicKeyAsn1(binaryKey, hostName);
                } else if (ByteConverter.EqualsIgnoreCase(pkBased, "DSA PUBLIC")) {
                    certificate = new DsaRawKey(binaryKey, hostName);
                } else if (ByteConverter.EqualsIgnoreCase(pkBased, "EC PUBLIC")) {
                    certificate = new PublicEcKeyReader(binaryKey, hostName);
                } else if (ByteConverter.EqualsIgnoreCase(pkBased, "PUBLIC")) {
                    certificate = decodePkcsPublicKey(binaryKey, hostName);
                }
            }
            if (certificate == null) {
                throw new CodecException(271, "Cannot open certificate store: the private key format is unknown.");
            }
            return certificate;
        }

        /// <summary>
        /// Produces 48 key bytes for kdfName "bcrypt", copying dst1 from offset 0 and dst2 from
        /// offset 32, so dst1 may be at most 48 bytes and dst2 at most 16. For any other kdfName
        /// both arrays are left untouched. The password is hashed once with SHA-512, and each
        /// 32-byte block is spread across the output rather than placed in one run.
        /// </summary>
        internal static void DeriveBcryptKey(string password, string kdfName, byte[] salt, int bcrypt_rounds, byte[] dst1, byte[] dst2) {
            if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(kdfName, "bcrypt")) {
                byte[] dstarr = new byte[48];
                byte[] curKey = new byte[32];
                byte[] tmpKey = new byte[32];
                int total_rd = 48;
                // With 48 bytes wanted, stride is (48+31)/32 = 2 and amount is (48+2-1)/2 = 24.
                // Each of the two 32-byte blocks therefore contributes 24 bytes.
                int stride = (total_rd + 32 - 1) / 32;
                int amount = (total_rd + stride - 1) / stride;
                int origLength = total_rd;
                HashAlgorithm hash = (HashAlgorithm)CryptoBridge.CreateHashTransform("sha512");
                MelmeTro.BeldeVio.GetInfo.InitializeHash(hash, 918, '\u03BF');
                byte[] passBytes = EncodingUtilities.EncodeUtf8(password);
                ZipEntryMetadata.FinalizeTransform(hash, passBytes, 0, passBytes.Length, 666, 691);
                byte[] passHash = CryptoBridge.GetHashValue(hash);
                byte[] countSalt = new byte[salt.Length + 4];
                NetworkHelpers.CopyBytes(salt, 0, countSalt, 0, salt.Length);

                // Each pass writes the block counter rci as four big-endian bytes after the salt;
                // for rci = 1 that tail is 00 00 00 01. The SHA-512 of salt plus counter is the
                // salt input to BcryptHash for this block.
                for (int rci = 1; total_rd > 0; rci++) {
                    countSalt[salt.Length] = (byte)((rci & 0xFF000000L) >> 24);
                    countSalt[salt.Length + 1] = (byte)((rci & 0xFF0000) >> 16);
                    countSalt[salt.Length + 2] = (byte)((rci & 0xFF00) >> 8);
                    countSalt[salt.Length + 3] = (byte)(rci & 0xFF);

                    MelmeTro.BeldeVio.GetInfo.InitializeHash(hash, 870, '\u034F');
                    ZipEntryMetadata.FinalizeTransform(hash, countSalt, 0, countSalt.Length, 193, 232);
                    byte[] saltHash = CryptoBridge.GetHashValue(hash);
                    BcryptHash.Compute(passHash, saltHash, curKey);
                    Array.Copy(curKey, 0, tmpKey, 0, tmpKey.Length);

                    // Each later round hashes the previous output with SHA-512, runs it through
                    // BcryptHash again and XORs the result into curKey. With bcrypt_rounds of 0 or
                    // 1 only the first output is used.
                    for (int i = 1; i < bcrypt_rounds; i++) {
                        MelmeTro.BeldeVio.GetInfo.InitializeHash(hash, 695, '\u029E');
                        ZipEntryMetadata.FinalizeTransform(hash, tmpKey, 0, tmpKey.Length, 846, 871);
                        saltHash = CryptoBridge.GetHashValue(hash);
                        BcryptHash.Compute(passHash, saltHash, tmpKey);
                        for (int j = 0; j < 32; j++)
                            curKey[j] ^= tmpKey[j];
                    }

                    // Bytes are interleaved: block 1 fills positions 0, 2, ..., 46 and block 2
                    // fills 1, 3, ..., 47. total_rd drops by 24 per pass, so the loop ends after
                    // two blocks. The dest check stops early if a position would pass the 48th
                    // byte.
                    int copied = amount;
                    amount = amount > total_rd ? total_rd : amount;
                    for (int j2 = 0; j2 < amount; j2++) {
                        int dest = j2 * stride + (rci - 1);
                        if (dest >= origLength) {
                            copied = j2;
                            break;
                        }
                        dstarr[dest] = curKey[j2];
                    }
                    total_rd -= copied;
                }

                // Called from GetOpenSshPrivateKey, the first 32 bytes become the AES key and the
                // last 16 the IV.
                Array.Copy(dstarr, 0, dst1, 0, dst1.Length);
                Array.Copy(dstarr, 32, dst2, 0, dst2.Length);
            }
        }

        /// <summary>
        /// Reads the container in this order: magic, cipher and KDF names, KDF options, two ignored
        /// 32-bit values, the public key (skipped field by field), then the private section length.
        /// With bcrypt the private section is decrypted and the reader is reset onto the plaintext;
        /// otherwise it is read in place. The section then yields an RSA, DSA or nistp256 ECDSA
        /// key. ed25519 fields are consumed without building a key, so null is returned.
        /// </summary>
        private static AsymmetricKeyBase GetOpenSshPrivateKey(byte[] keyData, string passphrase, string hostName) {
            AsymmetricKeyBase key = null;
            try {
                byte[] salt = new byte[0];
                byte[] aesKey = new byte[32];
                byte[] aesIv = new byte[16];
                int rounds = 0;
                PacketBuffer reader = new PacketBuffer(keyData);
                string magic = reader.ReadCString();
                if (!ByteConverter.EqualsIgnoreCase(magic, OpenSshMagic)) {
                    throw new CodecException("Error decoding MAGIC.");
                }
                // A bcrypt KDF is decrypted as AES in CTR mode for "aes256-ctr", otherwise in CBC
                // mode.
                string cipherName = reader.ReadDefaultString();
                string kdfName = reader.ReadDefaultString();
                // For "none" the options field is read as a string and dropped, leaving salt empty
                // and rounds at zero. Otherwise a 32-bit value is skipped, then salt and rounds
                // are read.
                if (ByteConverter.EqualsIgnoreCase(kdfName, "none")) {
                    reader.ReadDefaultString();
                } else {
                    reader.ReadInt32();
                    salt = reader.ReadBlock();
                    rounds = reader.ReadInt32();
                }
                reader.ReadInt32();
                reader.ReadInt32();
                // The key is derived before the public part is skipped. For a non-bcrypt KDF this
                // call writes nothing and no decryption follows.
                DeriveBcryptKey(passphrase, kdfName, salt, rounds, aesKey, aesIv);

                // skip the public key part
                string publicType = reader.ReadDefaultString();
                // The number of public fields skipped depends on the type: two blocks for ssh-rsa,
                // four for ssh-dss, a curve string plus a point for nistp256, one block for
                // ed25519. An unlisted type skips nothing.
                if (ByteConverter.EqualsIgnoreCase(publicType, "ssh-rsa")) {
                    reader.ReadBlock();
                    reader.ReadBlock();
                } else if (ByteConverter.EqualsIgnoreCase(publicType, "ssh-dss")) {
                    reader.ReadBlock();
                    reader.ReadBlock();
                    reader.ReadBlock();
                    reader.ReadBlock();
                } else if (ByteConverter.EqualsIgnoreCase(publicType, "ecdsa-sha2-nistp256")) {
                    reader.ReadDefaultString();
                    reader.ReadBlock();
                } else if (ByteConverter.EqualsIgnoreCase(publicType, "ssh-ed25519")) {
                    reader.ReadBlock();
                }
                // This length prefixes the private section and sets how many bytes are decrypted
                // below.
                int length = reader.ReadInt32();

                if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(kdfName, "bcrypt")) {
                    SymmetricAlgorithm aesAlg = null;
                    try {
                        aesAlg = CryptoBridge.CreateSymmetricAlgorithm("aes");
                    } catch (Exception e) {
                        throw new CodecException(271, CodecException.GetMessage(e));
                    }
                    byte[] decrypted;
                    if (ByteConverter.EqualsIgnoreCase(cipherName, "aes256-ctr")) {
                        decrypted = DecryptCtr(aesAlg, aesKey, aesIv, reader.ReadBytesOf(length));
                    } else {
                        CryptoBridge.SetCipherMode(aesAlg, CipherMode.CBC);
                        CryptoBridge.SetPadding(aesAlg, PaddingMode.None);
                        ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesKey, aesIv);
                        // CBC runs without padding, so TransformFinalBlock needs the section
                        // length to be a multiple of the 16-byte AES block.
                        decrypted = decryptor.TransformFinalBlock(reader.ReadBytesOf(length), 0, length);
                    }
                    // After Reset, all following reads come from the decrypted buffer rather than
                    // the original key data.
                    reader.Reset();
                    reader.AssignSegment(decrypted, 0, decrypted.Length);
                }
                // The two 32-bit values at the start of the private section are read and
                // discarded.
                reader.ReadInt32();
                reader.ReadInt32();
                string keyType = reader.ReadDefaultString();
                if (ByteConverter.EqualsIgnoreCase(keyType, "ssh-rsa")) {
                    // Fields are read in the order they appear in the private section: modulus,
                    // public exponent, private exponent, then InverseQ before P and Q.
                    key = new RsaParametersKey(new RSAParameters() {
                        Modulus = reader.ReadBlock(),
                        Exponent = reader.ReadBlock(),
                        D = reader.ReadBlock(),
                        InverseQ = reader.ReadBlock(),
                        P = reader.ReadBlock(),
                        Q = reader.ReadBlock()
                    }, hostName);
                } else if (ByteConverter.EqualsIgnoreCase(keyType, "ssh-dss")) {
                    key = new DsaKeyReader(new DSAParameters() {
                        P = reader.ReadBlock(),
                        Q = reader.ReadBlock(),
                        G = reader.ReadBlock(),
                        Y = reader.ReadBlock(),
                        X = reader.ReadBlock()
                    }, hostName);
                } else if (ByteConverter.EqualsIgnoreCase(keyType, "ecdsa-sha2-nistp256")) {
                    // The curve name is turned into an OID and the public point is decoded against
                    // that curve. The private value block is wrapped in a CipherKey before the
                    // session object is built.
                    string curve = EcKeyBase.CurveNameToOid(reader.ReadDefaultString());
                    EcPoint point = (EcPoint)EcKeyBase.DecodePublicPoint(reader.ReadBlock(), curve);
                    CipherKey privateValue = new CipherKey(1, reader.ReadBlock());
                    key = new CipherSession(curve, point, privateValue, hostName);
                } else if (ByteConverter.EqualsIgnoreCase(keyType, "ssh-ed25519")) {
                    reader.ReadBlock();
                    reader.ReadBlock();
                    reader.ReadBlock();
                }
            } catch (CodecException c) {
                // CodecExceptions pass through with their own message. CryptographicException and
                // every other exception are rewrapped with code 271 and a "Failed to decode
                // OpenSSH private key: " prefix.
                throw c;
            } catch (CryptographicException ce) {
                throw new CodecException(271, MelmeTro.BeldeVio.ListFeeds.ConcatStrings("Failed to decode OpenSSH private key: ", CodecException.GetMessage(ce), 825, 834));
            } catch (Exception e) {
                throw new CodecException(271, MelmeTro.BeldeVio.ListFeeds.ConcatStrings("Failed to decode OpenSSH private key: ", CodecException.GetMessage(e), Asn1Codec.SessionBase.SetupFailureCode, 391));
            }
            return key;
        }

        /// <summary>
        /// Implements CTR mode on top of AES in ECB. Each 16-byte counter block is encrypted and
        /// XORed into the data. The counter is then incremented as a big-endian number with carry,
        /// so ...00 FF becomes ...01 00. A final partial block uses only as many keystream bytes as
        /// remain, so the output is exactly data.Length long. The caller's iv is cloned and left as
        /// it was, but aes has its Mode and Padding changed.
        /// </summary>
        private static byte[] DecryptCtr(SymmetricAlgorithm aes, byte[] key, byte[] iv, byte[] data) {
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;
            byte[] counter = (byte[])iv.Clone();
            byte[] block = new byte[16];
            byte[] output = new byte[data.Length];
            // ECB ignores the IV given to CreateEncryptor; the running counter carries all
            // position information.
            using (ICryptoTransform encryptor = aes.CreateEncryptor(key, new byte[16])) {
                for (int i = 0; i < data.Length; i += 16) {
                    encryptor.TransformBlock(counter, 0, 16, block, 0);
                    for (int j = 0; j < 16 && i + j < data.Length; j++) {
                        output[i + j] = (byte)(data[i + j] ^ block[j]);
                    }
                    for (int k = 15; k >= 0 && ++counter[k] == 0; k--) {
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Decodes a PKCS#8 private key, unwrapping it first when encrypted. Per the OID checks,
        /// the encrypted form is accepted only with PBES2, PBKDF2 and DES-EDE3-CBC. The resulting
        /// PrivateKeyInfo is dispatched on its algorithm OID to the RSA, DSA or EC reader.
        /// CodecExceptions pass through; anything else is wrapped with a PKCS8 message.
        /// </summary>
        private static AsymmetricKeyBase decodePkcs12Binary(byte[] pkcs12Data, bool isEncoded, bool isEncrypted, string passphrase, string hostName) {
            AsymmetricKeyBase key = null;
            try {
                if (isEncoded) {
                    pkcs12Data = CertificateHelper.EnsureLeadingZero(pkcs12Data);
                }

                if (isEncrypted) {
                    BerStream encryptSuite = new BerStream(pkcs12Data);
                    // The encrypted data is taken first. The scheme OID, the PBKDF2 salt and
                    // iteration count, and the cipher OID with its parameter bytes are then read
                    // by walking nested elements from the same root.
                    pkcs12Data = encryptSuite.OpenContentAt(0).ReadBytesTagged(1);
                    string schemeName = encryptSuite.OpenContentAt(0).OpenContentAt(0).ReadObjectIdentifier();
                    string kdfName = encryptSuite.OpenContentAt(0).OpenContentAt(0).OpenContentAt(1).OpenContentAt(0).ReadObjectIdentifier();
                    BerStream kdfParams = encryptSuite.OpenContentAt(0).OpenContentAt(0).OpenContentAt(1).OpenContentAt(0).OpenContentAt(1);
                    byte[] kdfSalt = kdfParams.ReadContent();
                    int kdfRounds = kdfParams.ReadInteger();
                    BerStream encryptScheme = encryptSuite.OpenContentAt(0).OpenContentAt(0).OpenContentAt(1).OpenContentAt(1);
                    string encryptParam = encryptScheme.ReadObjectIdentifier();
                    byte[] keyAndIvData = encryptScheme.ReadContent();

                    if (!(ObjectStack.AreStringsEqual(kdfName, "1.2.840.113549.1.5.12", 607, 545) && ObjectStack.AreStringsEqual(schemeName, "1.2.840.113549.1.5.13", 744, 662))) {
                        throw new CodecException(271, "Failed to decode PKCS8 private key: we only support pkcs5PBKDF2 & pkcs5PBES2.");
                    }
                    if (!ObjectStack.AreStringsEqual(encryptParam, "1.2.840.113549.3.7", 164, 218)) {
                        throw new CodecException(271, "Failed to decode PKCS8 private key: we only support DES-EDE3-CBC encryption schema.");
                    }
                    // The cipher OID is replaced by the name EncryptWithCipher is given for it.
                    encryptParam = "DES-EDE3-CBC";

                    // Decrypts with the passphrase, the salt and round count read above,
                    // "hmacsha1" as the hash name and the cipher's parameter bytes as
                    // keyAndIvData.
                    pkcs12Data = CertificateHelper.EncryptWithCipher(pkcs12Data, passphrase, encryptParam, kdfSalt, false, "hmacsha1", kdfRounds, keyAndIvData);
                }

                BerStream keySuite = new BerStream(pkcs12Data);
                // TrimToContent moves into the outer sequence, so index 1 reaches the algorithm
                // identifier that follows the version.
                keySuite.TrimToContent();
                string algorithm = keySuite.OpenContentAt(1).ReadObjectIdentifier();

                // The rsaEncryption, DSA and id-ecPublicKey OIDs select the reader. Each reader
                // receives the whole decrypted structure, not just the inner key.
                if (ObjectStack.AreStringsEqual(algorithm, "1.2.840.113549.1.1.1", 310, 328)) {
                    key = new RsaPkcs8Key(pkcs12Data, hostName);
                } else if (ObjectStack.AreStringsEqual(algorithm, "1.2.840.10040.4.1", 449, 447)) {
                    key = new DsaAsn1Key(pkcs12Data, hostName);
                } else if (ObjectStack.AreStringsEqual(algorithm, "1.2.840.10045.2.1", 838, 824)) {
                    key = new WrappedEcKeyReader(pkcs12Data, hostName);
                } else {
                    throw new CodecException(271, MelmeTro.BeldeVio.ListFeeds.ConcatStrings("Cannot open certificate store: unknown algorithm OID: ", algorithm, 774, 893));
                }
            }
            catch (CodecException c) {
                throw c;
            }
            catch (Exception e) {
                throw new CodecException(271, "Failed to decode PKCS8 private key: " + CodecException.GetMessage(e));
            }
            return key;
        }

        /// <summary>
        /// Reads the algorithm OID from the first element of a SubjectPublicKeyInfo and hands the
        /// full bytes to the matching RSA, DSA or EC public reader. Unknown OIDs and non-codec
        /// errors become CodecExceptions with code 271.
        /// </summary>
        private static AsymmetricKeyBase decodePkcsPublicKey(byte[] pkcs12Data, string hostName) {
            AsymmetricKeyBase key = null;
            try {
                BerStream encryptSuite = new BerStream(pkcs12Data);
                encryptSuite.TrimToContent();
                string alg = encryptSuite.OpenContentAt(0).ReadObjectIdentifier();

                if (ObjectStack.AreStringsEqual(alg, "1.2.840.113549.1.1.1", 216, 166)) {
                    key = new RsaPublicKeyAsn1(pkcs12Data, hostName);
                } else if (ObjectStack.AreStringsEqual(alg, "1.2.840.10040.4.1", 274, 364)) {
                    key = new DsaRawKey(pkcs12Data, hostName);
                } else if (ObjectStack.AreStringsEqual(alg, "1.2.840.10045.2.1", 713, 695)) {
                    key = new PublicEcKeyReader(pkcs12Data, hostName);
                } else {
                    throw new CodecException(271, MelmeTro.BeldeVio.ListFeeds.ConcatStrings("Cannot open certificate store: unknown algorithm OID: ", alg, 337, 298));
                }
            }
            catch (CodecException c) {
                throw c;
            }
            catch (Exception e) {
                throw new CodecException(271, "Failed to decode public key: " + CodecException.GetMessage(e));
            }
            return key;
        }

        /// <summary>
        /// Searches by issuer and serial number. If either is empty, SearchCertificate falls back
        /// to its subject rules with an empty subject.
        /// </summary>
        public virtual EntryMetadata LoadKeyString(string issuer, string serialNumber) {
            return SearchCertificate(issuer, serialNumber, "", null);
        }

        /// <summary>
        /// Leaves issuer and serial empty, so SearchCertificate always applies its subject and
        /// raw-byte rules.
        /// </summary>
        public virtual EntryMetadata LoadKeyBytes(string subject, byte[] raw) {
            return SearchCertificate("", "", subject, raw);
        }

        /// <summary>
        /// Picks an entry, then builds metadata. With both issuer and serial set, the last entry
        /// matching both wins. Otherwise "*", or an exact or DN-normalized case-insensitive subject
        /// match, takes that entry and stops the scan. A partial match is kept only if nothing was
        /// chosen before, and equal raw bytes replace the choice. A loaded public key takes
        /// precedence over any entry.
        /// </summary>
        protected internal virtual EntryMetadata SearchCertificate(string issuer, string serialNumber, string subject, byte[] raw) {
            SignerEntry found = null;
            for (int i = 0; i < Entries.GetCount(); i++) {
                SignerEntry entry = (SignerEntry)Entries.Get(i);
                if (AtomFeedWriter3.GetStringLength(issuer, '\u02D2', 686) > 0 && AtomFeedWriter3.GetStringLength(serialNumber, '\u032C', 848) > 0) {
                    string entryIssuer = GetIssuer(entry.Certificate);
                    string entrySerial = GetSubjectKeyHash(entry.Certificate);
                    // Both serials go through FormatText before comparison, so the stored form and
                    // the requested form are compared after the same transformation.
                    if (ObjectStack.AreStringsEqual(entryIssuer, issuer, 675, 733) && ObjectStack.AreStringsEqual(OtherPrimeInfoList.FormatText(entrySerial, 841, 812), OtherPrimeInfoList.FormatText(serialNumber, 986, 959), 555, 597)) {
                        found = entry;
                    }
                } else {
                    string entrySubject = GetSubject(entry.Certificate);
                    if (ObjectStack.AreStringsEqual(subject, "*", 947, 973)) {
                        found = entry;
                        break;
                    }
                    if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(entrySubject, subject) || Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(CertificateHelper.NormalizeDnString(entrySubject), CertificateHelper.NormalizeDnString(subject))) {
                        found = entry;
                        break;
                    }
                    // The partial test compares transformed subjects, both plain and
                    // DN-normalized. An earlier partial match is kept over later partial ones, but
                    // a later exact match still replaces it and ends the scan.
                    if (found == null && (CatchKeyword.CompareText(CsvWriter.TransformValue(entrySubject, 829, 807), CsvWriter.TransformValue(subject, 162, 184), 277, 289) > -1 || CatchKeyword.CompareText(CsvWriter.TransformValue(CertificateHelper.NormalizeDnString(entrySubject), 849, 843), CertificateHelper.NormalizeDnString(CsvWriter.TransformValue(subject, 232, 242)), 288, 276) > -1)) {
                        found = entry;
                    }
                    // Equal raw bytes override any earlier choice without ending the scan. The
                    // last entry with equal bytes therefore wins, unless a later entry matches the
                    // subject exactly.
                    if (Asn1Codec.PemEncodingHelper.BytesEqual(raw, GetRawData(entry.Certificate))) {
                        found = entry;
                    }
                }
            }

            EntryMetadata metadata = new EntryMetadata();
            // In key mode the metadata describes PublicKeyBlob, titled by key kind: 1 is RSA_RSA,
            // 2 is X957_DSA, and other kinds get no title. Any found certificate is ignored.
            if (PublicKeyBlob != null && PublicKeyBlob.Length > 0) {
                metadata.SetPayload(PublicKeyBlob);
                if (Key.GetKeyKind() == 1) {
                    metadata.SetTitle("RSA_RSA");
                } else if (Key.GetKeyKind() == 2) {
                    metadata.SetTitle("X957_DSA");
                }
                byte[] keyData = Asn1Codec.SessionBase.EmptyBytes;
                // The digests are taken over decoded key bytes. A blob that is PEM text is
                // unwrapped with UnwrapPrivateData; anything else goes through EnsureLeadingZero.
                // The MD5, SHA1 and SHA256 results go to version, signature and keyword.
                MatchEnumerator pem = CertificateHelper.PemPrivateKeyRegex.Match(Asn1Codec.PemEncodingHelper.DecodeAsciiText(PublicKeyBlob));
                if (!pem.HasCurrent()) {
                    keyData = CertificateHelper.EnsureLeadingZero(PublicKeyBlob);
                } else {
                    keyData = CertificateHelper.UnwrapPrivateData(PublicKeyBlob);
                }
                metadata.SetVersion(CertificateHelper.ComputeKeyHash("MD5", keyData));
                metadata.SetSignature(CertificateHelper.ComputeKeyHash("SHA1", keyData));
                metadata.SetKeyword(CertificateHelper.ComputeKeyHash("SHA256", keyData));
                if (Key != null) {
                    metadata.SetRevision(Key.GetKeySizeBits());
                }
            } else if (found != null) {
                // Certificate mode copies the chosen entry's decoded fields into metadata and
                // records its subject in Subject. The same three digests are computed over the raw
                // certificate bytes.
                Subject = GetSubject(found.Certificate);
                byte[] rawData = GetRawData(found.Certificate);
                metadata.SetPayload(rawData);
                metadata.SetName(GetValidFrom(found.Certificate));
                metadata.SetComment(GetValidTo(found.Certificate));
                metadata.SetSettings(GetExtensions(found.Certificate));
                metadata.SetPath(GetIssuer(found.Certificate));
                metadata.SetLocation(found.Fingerprint);
                metadata.SetTitle(GetSerialNumberHex(found.Certificate));
                metadata.SetRevision(GetVersionNumber(found.Certificate));
                metadata.SetHash(GetSubjectKeyHash(found.Certificate));
                metadata.SetOwner(GetThumbprint(found.Certificate));
                metadata.SetCategory(Subject);
                metadata.SetVersion(CertificateHelper.ComputeKeyHash("MD5", rawData));
                metadata.SetSignature(CertificateHelper.ComputeKeyHash("SHA1", rawData));
                metadata.SetKeyword(CertificateHelper.ComputeKeyHash("SHA256", rawData));
                metadata.SetTags(GetVersionString(found.Certificate));
                metadata.SetDescription(found.Description);
                metadata.SetEncrypted(found.IsSelected);
            } else if (Key == null) {
                // Having neither an entry nor a key is the only failure. A key with no
                // PublicKeyBlob and no matching entry yields empty metadata instead.
                throw new CodecException(272, "Cannot find specified certificate.");
            }
            // RawKeyData mirrors the payload of the metadata just built.
            RawKeyData = metadata.GetPayload();
            return metadata;
        }

        public virtual void SetLicense(string license) {
            throw new CodecException(702, "Not implemented.");
        }

        /// <summary>
        /// Returns the encoded certificate bytes passed through CloneBytes. The metadata payload,
        /// the digests and every raw-byte comparison use this value.
        /// </summary>
        protected internal byte[] GetRawData(CertificateChoice cert) {
            return Asn1Codec.PemEncodingHelper.CloneBytes(cert.DecodeValue());
        }

        /// <summary>
        /// Parses NotBefore from its tag and text with ParseAsn1Time, then formats it as
        /// "dd-MMM-yyyy HH:mm:ss". GetValidTo does the same for NotAfter.
        /// </summary>
        protected internal string GetValidFrom(CertificateChoice cert) {
            DateTime date = CertificateHelper.ParseAsn1Time(cert.CertificateValue.TbsCertificate.Validity.NotBefore.Tag, cert.CertificateValue.TbsCertificate.Validity.NotBefore.Text);
            return RssDate.FormatDate(date, "dd-MMM-yyyy HH:mm:ss");
        }

        protected internal string GetValidTo(CertificateChoice cert) {
            DateTime date = CertificateHelper.ParseAsn1Time(cert.CertificateValue.TbsCertificate.Validity.NotAfter.Tag, cert.CertificateValue.TbsCertificate.Validity.NotAfter.Text);
            return RssDate.FormatDate(date, "dd-MMM-yyyy HH:mm:ss");
        }

        /// <summary>
        /// Parses the extensions field into attribute values only when IsBer is set. A certificate
        /// without it yields an empty list rather than null.
        /// </summary>
        protected internal ObjectList GetExtensions(CertificateChoice cert) {
            ArrayList extensions;
            if (cert.CertificateValue.TbsCertificate.Extensions.IsBer) {
                ExtensionCollection collection = new ExtensionCollection();
                collection.ReadExact(cert.CertificateValue.TbsCertificate.Extensions.Value);
                extensions = CertificateHelper.ParseAttributeValues(collection);
            } else {
                extensions = new ObjectList();
            }
            return (ObjectList)extensions;
        }

        protected internal string GetIssuer(CertificateChoice cert) {
            return CertificateHelper.FormatDistinguishedName(cert.CertificateValue.TbsCertificate.Issuer.Name);
        }

        /// <summary>
        /// Returns the subject public key info in PEM form through ToPublicKeyPem.
        /// </summary>
        protected internal static string GetSerialNumber(CertificateChoice cert) {
            return CertificateHelper.ToPublicKeyPem(cert.CertificateValue.TbsCertificate.SubjectPublicKeyInfo);
        }

        /// <summary>
        /// Returns the public key algorithm name. Encode uses it to choose the PEM label, and
        /// SearchCertificate stores it as the title.
        /// </summary>
        protected internal string GetSerialNumberHex(CertificateChoice cert) {
            return CertificateHelper.GetPublicKeyAlgorithmName(cert.CertificateValue.TbsCertificate.SubjectPublicKeyInfo);
        }

        /// <summary>
        /// Returns the public key length in bits, which SearchCertificate stores as the revision.
        /// </summary>
        protected internal int GetVersionNumber(CertificateChoice cert) {
            return CertificateHelper.GetPublicKeyBitLength(cert.CertificateValue.TbsCertificate.SubjectPublicKeyInfo);
        }

        /// <summary>
        /// Returns the serial number as radix-16 text, left-padded with zeros to two characters per
        /// serial byte. For example, a 2-byte serial whose text comes out as "1f" becomes "001f".
        /// SearchCertificate and Attach use this form.
        /// </summary>
        protected internal string GetSubjectKeyHash(CertificateChoice cert) {
            byte[] serial = cert.CertificateValue.TbsCertificate.SerialNumber.Value;
            string hex = OtherPrimeInfoList.FormatText(new CipherKey(1, serial).ToString(16), 170, 207);
            for (int i = AtomFeedWriter3.GetStringLength(hex, '\u02C1', 701); i < serial.Length * 2; i++) {
                hex = MelmeTro.BeldeVio.ListFeeds.ConcatStrings("0", hex, 160, 219);
            }
            return hex;
        }

        /// <summary>
        /// Returns the signature algorithm name looked up from its OID, which SearchCertificate
        /// stores as the owner.
        /// </summary>
        protected internal string GetThumbprint(CertificateChoice cert) {
            string algorithm = cert.CertificateValue.SignatureAlgorithm.Algorithm.Oid;
            return CertificateHelper.GetSignatureAlgorithmName(algorithm);
        }

        /// <summary>
        /// Formats the subject DN. This string becomes each entry's Fingerprint in Load and is the
        /// key for all subject and issuer-chain matching.
        /// </summary>
        protected internal static string GetSubject(CertificateChoice cert) {
            return CertificateHelper.FormatDistinguishedName(cert.CertificateValue.TbsCertificate.Subject.Name);
        }

        /// <summary>
        /// X.509 encodes version 1 as 0, so 0, 1 and 2 map to V1, V2 and V3; any other value gives
        /// an empty string.
        /// </summary>
        protected internal string GetVersionString(CertificateChoice cert) {
            string version;
            switch (((CertificateExtensionEncoder)cert.CertificateValue.TbsCertificate.Version.Element).IntValue) {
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
        /// Ignores subject and password. Returns the current key's native key when it is an
        /// AsymmetricKeyHandle, otherwise null.
        /// </summary>
        public virtual AsymmetricKeyHandle Resolve(string subject, string password) {
            if (Key == null)
                return null;
            return Key.GetNativeKey() as AsymmetricKeyHandle;
        }

        /// <summary>
        /// With a key loaded, its context is returned whatever the subject. Otherwise the entries
        /// are scanned: "*" selects each entry in turn, so the last one wins. An equal subject
        /// replaces the choice, a partial match counts only while nothing is chosen, and equal raw
        /// bytes override. The chosen certificate's public key, or null, is returned.
        /// </summary>
        public virtual IPublicKey Wrap(string subject, byte[] raw) {
            IEncodable result;
            if (Key != null) {
                result = Key.GetKeyContext();
            } else {
                SignerEntry found = null;
                for (int i = 0; i < Entries.GetCount(); i++) {
                    SignerEntry entry = (SignerEntry)Entries.Get(i);
                    if (ObjectStack.AreStringsEqual(subject, "*", 504, 390)) {
                        found = entry;
                    } else if (ObjectStack.AreStringsEqual(GetSubject(entry.Certificate), subject, 219, 165)) {
                        found = entry;
                    } else if (found == null && CatchKeyword.CompareText(GetSubject(entry.Certificate), subject, 906, 958) > -1) {
                        found = entry;
                    }
                    if (Asn1Codec.PemEncodingHelper.BytesEqual(raw, GetRawData(entry.Certificate))) {
                        found = entry;
                    }
                }
                result = ToAsymmetricKey(found == null ? null : found.Certificate);
            }
            return (IPublicKey)result;
        }

        protected internal IPublicKey ToAsymmetricKey(CertificateChoice cert) {
            if (cert == null)
                return null;
            return CertificateHelper.ToPublicKeyObject(cert.CertificateValue.TbsCertificate.SubjectPublicKeyInfo) as IPublicKey;
        }

        /// <summary>
        /// Selects an entry by the same rules as Wrap, but here a found certificate takes
        /// precedence over Key. Its encoded public key is wrapped in an RSA, DSA or EC PUBLIC KEY
        /// label according to the algorithm name. Other algorithm names leave the bytes unlabelled,
        /// and when nothing is found no key bytes are encoded.
        /// </summary>
        public virtual string Encode(string subject, byte[] raw) {
            SignerEntry found = null;
            for (int i = 0; i < Entries.GetCount(); i++) {
                SignerEntry entry = (SignerEntry)Entries.Get(i);
                if (ObjectStack.AreStringsEqual(subject, "*", 966, 952)) {
                    found = entry;
                } else if (ObjectStack.AreStringsEqual(GetSubject(entry.Certificate), subject, 988, 930)) {
                    found = entry;
                } else if (found == null && CatchKeyword.CompareText(GetSubject(entry.Certificate), subject, 87, 99) > -1) {
                    found = entry;
                }
                if (Asn1Codec.PemEncodingHelper.BytesEqual(raw, GetRawData(entry.Certificate))) {
                    found = entry;
                }
            }
            byte[] data = Asn1Codec.SessionBase.EmptyBytes;
            IEncodable key = null;
            string algorithm = "";
            if (found != null && found.Certificate != null) {
                key = ToAsymmetricKey(found.Certificate);
                algorithm = GetSerialNumberHex(found.Certificate);
            } else if (Key != null) {
                key = Key.GetKeyContext();
                // Key kinds 1, 2 and 3 map to the algorithm names that the label selection below
                // recognizes.
                if (Key.GetKeyKind() == 1) {
                    algorithm = "RSA_RSA";
                } else if (Key.GetKeyKind() == 2) {
                    algorithm = "X957_DSA";
                } else if (Key.GetKeyKind() == 3) {
                    algorithm = "IdEcPublicKey";
                }
            }
            IPublicKey publicKey = key as IPublicKey;
            if (publicKey != null) {
                data = publicKey.GetEncoded();
            }
            if (ObjectStack.AreStringsEqual(algorithm, "RSA_RSA", 792, 870)) {
                data = Asn1Codec.PemEncodingHelper.WrapPemLabel(data, "RSA PUBLIC KEY");
            } else if (ObjectStack.AreStringsEqual(algorithm, "X957_DSA", 963, 957)) {
                data = Asn1Codec.PemEncodingHelper.WrapPemLabel(data, "DSA PUBLIC KEY");
            } else if (ObjectStack.AreStringsEqual(algorithm, "IdEcPublicKey", 782, 880)) {
                data = Asn1Codec.PemEncodingHelper.WrapPemLabel(data, "EC PUBLIC KEY");
            }
            return Asn1Codec.PemEncodingHelper.DecodeDefault(data);
        }

        /// <summary>
        /// Returns the current private key as PEM text, labelled by GetCount, which equals the key
        /// kind when a key is present. Any failure, including a native key that is not an
        /// AsymmetricKeyHandle, returns null instead of throwing.
        /// </summary>
        public virtual string Lookup(string subject, string password) {
            try {
                if (Key == null)
                    return null;
                IEncodable native = Key.GetNativeKey();
                byte[] data = Asn1Codec.SessionBase.EmptyBytes;
                AsymmetricKeyHandle handle = (AsymmetricKeyHandle)native;
                if (handle != null) {
                    data = handle.GetEncoded();
                }
                switch (GetCount()) {
                    case 1:
                        data = Asn1Codec.PemEncodingHelper.WrapPemLabel(data, "RSA PRIVATE KEY");
                        break;
                    case 2:
                        data = Asn1Codec.PemEncodingHelper.WrapPemLabel(data, "DSA PRIVATE KEY");
                        break;
                    case 3:
                        data = Asn1Codec.PemEncodingHelper.WrapPemLabel(data, "EC PRIVATE KEY");
                        break;
                }
                return Asn1Codec.PemEncodingHelper.DecodeDefault(data);
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Ignores subject. True only when a key is loaded and has a native key; errors are
        /// reported as false.
        /// </summary>
        public virtual bool Contains(string subject) {
            try {
                if (Key == null)
                    return false;
                return Key.GetNativeKey() != null;
            } catch (Exception) {
                return false;
            }
        }

        public virtual string Normalize(string subject) {
            return "";
        }

        /// <summary>
        /// Reports the store's content rather than a count: 0 when empty, -1 when only certificates
        /// are present, and the key kind when a key is loaded. Lookup reads that kind as 1 RSA, 2
        /// DSA and 3 EC.
        /// </summary>
        public virtual int GetCount() {
            if (Key == null) {
                return Entries.GetCount() > 0 ? -1 : 0;
            }
            return Key.GetKeyKind();
        }

        /// <summary>
        /// Starts the chain with the last entry whose Fingerprint equals the argument, or with the
        /// first entry when none matches, as a PEM CERTIFICATE. AppendIssuerChain then adds
        /// verified issuers after it. An empty store gives an empty array.
        /// </summary>
        public virtual Certificate[] ListItems(string fingerprint) {
            ObjectList chain = new ObjectList();
            CertificateChoice certificate = null;
            for (int i = 0; i < Entries.GetCount(); i++) {
                SignerEntry entry = (SignerEntry)Entries.Get(i);
                if (ObjectStack.AreStringsEqual(entry.Fingerprint, fingerprint, 513, 639)) {
                    certificate = entry.Certificate;
                }
            }
            if (certificate == null && Entries.GetCount() > 0) {
                certificate = ((SignerEntry)Entries.Get(0)).Certificate;
            }
            if (certificate != null) {
                FinallyElement.AppendItem<object, ArrayList>(chain, new Certificate(Asn1Codec.PemEncodingHelper.WrapPemLabel(GetRawData(certificate), "CERTIFICATE")), 435, '\u01F6');
                AppendIssuerChain(certificate, chain);
            }
            return (Certificate[])chain.ToArray(typeof(Certificate));
        }

        /// <summary>
        /// Stops at a self-issued certificate. Otherwise the first entry whose subject equals the
        /// issuer and whose signature check passes is appended and followed recursively. Entries
        /// that fail verification or throw CryptographicException are passed over, and if none
        /// verifies, the chain ends there.
        /// </summary>
        private void AppendIssuerChain(CertificateChoice certificate, ObjectList chain) {
            string subject = GetSubject(certificate);
            string issuer = GetIssuer(certificate);
            if (ObjectStack.AreStringsEqual(subject, issuer, 451, 445))
                return;
            for (int i = 0; i < Entries.GetCount(); i++) {
                SignerEntry entry = (SignerEntry)Entries.Get(i);
                string entrySubject = GetSubject(entry.Certificate);
                if (ObjectStack.AreStringsEqual(issuer, entrySubject, 951, 969)) {
                    Certificate issuerCert = new Certificate(Asn1Codec.PemEncodingHelper.WrapPemLabel(GetRawData(entry.Certificate), "CERTIFICATE"));
                    try {
                        if (CertificateHelper.VerifySignedCertificate(certificate.CertificateValue, issuerCert)) {
                            FinallyElement.AppendItem<object, ArrayList>(chain, issuerCert, 874, '\u032F');
                            AppendIssuerChain(entry.Certificate, chain);
                            return;
                        }
                    } catch (CryptographicException) {
                    }
                }
            }
        }

        /// <summary>
        /// Logs every entry to the manager as PEM, together with its subject, issuer and serial
        /// text, always passing false as the last argument.
        /// </summary>
        public virtual void Attach(CertificateManager manager) {
            for (int i = 0; i < Entries.GetCount(); i++) {
                CertificateChoice cert = ((SignerEntry)Entries.Get(i)).Certificate;
                manager.LogStoreEntry(Asn1Codec.PemEncodingHelper.WrapPemLabel(GetRawData(cert), "CERTIFICATE"), GetSubject(cert), GetIssuer(cert), GetSubjectKeyHash(cert), false);
            }
        }

        /// <summary>
        /// This and the following creation, export, registration and handle members all throw code
        /// 702, so the store is read-only.
        /// </summary>
        public virtual void Configure(string storetype, int ext, int kusage, int period, Certificate issuer, EntryMetadata options, ObjectList extensions, string filepath, int backuptype, string subject) {
            throw new CodecException(702, "Functionality not available");
        }

        public virtual byte[] GetPayload(string subject) {
            throw new CodecException(702, "Functionality not available");
        }

        public virtual void Register(string storename, string password, string subject, int storetype) {
            throw new CodecException(702, "Functionality not available");
        }

        public virtual void StoreBlob(byte[] data, string storename, string password, int storetype) {
            throw new CodecException(702, "Functionality not available");
        }

        public virtual void ApplyOptions(string storetype, int ext, int kusage, int period, Certificate issuer, EntryMetadata options, ObjectList extensions, string filepath, int backuptype, string subject) {
            throw new CodecException(702, "Functionality not available");
        }

        public virtual string Format(byte[] data, long serial, int period, int flags, string subject) {
            throw new CodecException(702, "Functionality not available");
        }

        public virtual IntPtr GetHandle() {
            throw new CodecException(702, "Functionality not available");
        }

        public virtual void Release(IntPtr handle) {
            throw new CodecException(702, "Functionality not available");
        }

        /// <summary>
        /// Holder for worker thread, error, progress, retry and context fields, with an empty
        /// constructor.
        /// </summary>
        internal sealed class OperationState
        {
            internal System.Threading.Thread Worker;
            internal object Tag;
            internal int ErrorCode;
            internal MelmeTro.MIRORELException Error;
            internal long Ticks;
            internal MelmeTro.MIRORELOperation Operation;
            internal ScriptFeedParser Owner;
            internal int Progress;
            internal int Retries;
            internal int Limit;
            internal IMetadataHandler Context;
            internal IIteratorListener Sink;

            internal OperationState() {
            }
        }
        /// <summary>
        /// Imports the given RSAParameters into the supplied RSA instance.
        /// </summary>
        internal static void k<T0>(T0 rsa, System.Security.Cryptography.RSAParameters parameters, int key1, int key2) where T0 : System.Security.Cryptography.RSA
        {
            rsa.ImportParameters(parameters);
        }
    }
}

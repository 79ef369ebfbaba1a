/*
 * Loads certificates and asymmetric keys from PEM blocks, DER or base64 certificates, SSH2 public
 * keys, PPK files, XML key elements and openssh-key-v1 blobs into an in-memory store, then answers
 * lookups against it. SendBytes records the comment and format code and hands the data to
 * LoadStore. LoadStore tries the PEM block pattern first and otherwise picks a reader by format
 * code; certificates are appended to Entries, and each key it reads replaces ActiveKey. The lookup
 * methods (BuildCertificateInfo, GetSessionBytes, GetSessionText, GetTables) search Entries by
 * issuer and serial, by subject name, or by encoded bytes, and fall back to ActiveKey. Password is
 * read while keys are parsed, so it must be set before SendBytes to affect them. Most
 * connection-style members only throw a "not available" error.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace Asn1Codec
{

	/// <summary>
	/// Entries keeps growing across SendBytes calls, because nothing shown ever clears it, so a
	/// second load keeps the certificates from the first. ActiveKey and PublicKeyBytes are
	/// overwritten only when a later load actually reads a key. A key-type value of 1, 2 or 3 is
	/// treated as RSA, DSA or EC in every member that inspects it.
	/// </summary>
	internal class CertificateStore : SessionBase, IConnectionHost
    {
        /// <summary>
        /// Magic string that opens an openssh-key-v1 blob; ParseOpenSshKey compares the decoded
        /// magic against the same literal text.
        /// </summary>
        public const string OpenSshMagic = "openssh-key-v1";

        internal CertificateHolder Certificate;

        /// <summary>
        /// Most recent key produced by LoadStore. Every key-bearing PEM block replaces it, so when
        /// one input holds several key blocks, the last one wins. Null until a key has been read.
        /// </summary>
        protected internal AsymmetricKeyBase ActiveKey = null;

        /// <summary>
        /// Handed as the password argument to every key constructor during loading. SetPassword
        /// maps null to empty and a bare "*" to empty.
        /// </summary>
        protected internal string Password = "";

        /// <summary>
        /// Comment text given to SendBytes. LoadStore passes it as the passphrase for PEM, SSH2,
        /// PPK and OpenSSH decryption. For an unlabelled PEM block, whether it is empty decides
        /// between a private and a public scope.
        /// </summary>
        protected internal string KeyComment = "";

        /// <summary>
        /// Holds CertificateEntry objects; every lookup casts items back to CertificateEntry, so
        /// only that type may be added.
        /// </summary>
        protected internal EntryList Entries = new EntryList();

        /// <summary>
        /// Set by BuildCertificateInfo to the subject name of the certificate it reports on.
        /// </summary>
        protected internal string SubjectName = "";

        /// <summary>
        /// Recorded by SendBytes; LoadStore branches on its own format argument rather than on this
        /// field.
        /// </summary>
        protected internal int FormatCode = 0;

        /// <summary>
        /// Data of the last info object built by BuildCertificateInfo.
        /// </summary>
        protected internal byte[] ResultBytes = SessionBase.EmptyBytes;

        protected internal byte[] ScratchBuffer = SessionBase.EmptyBytes;

        /// <summary>
        /// Public key kept for reporting: the whole PEM block text for a PUBLIC PEM block, or the
        /// raw input bytes for SSH2 codes 10 and 13. When non-empty, BuildCertificateInfo describes
        /// this key and ignores any certificate match.
        /// </summary>
        protected internal byte[] PublicKeyBytes = SessionBase.EmptyBytes;

        /// <summary>
        /// Decoded input text for the codes that LoadStore passes to LoadData; Disconnect resets it
        /// to null.
        /// </summary>
        protected internal string EncodedInput = null;

        protected internal CertificateStore() : base(new object())
        {
        }

        /// <summary>
        /// Null becomes empty through the helper, and a lone "*" is also turned into the empty
        /// string, so "*" and "" behave the same for later loads.
        /// </summary>
        public void SetPassword(string value)
        {
            Password = PemEncodingHelper.NullToEmptyString(value);
            bool isWildcard = MelmeTro.unauth_rst.StringsEqual<string, string>(Password, "*", 279, 362);
            if (!isWildcard)
            {
                return;
            }

            Password = "";
        }

        /// <summary>
        /// KeyComment must be assigned before LoadStore runs, because LoadStore reads it as the
        /// passphrase. Parse errors propagate to the caller. Entries added by PEM blocks before a
        /// failing block stay in Entries.
        /// </summary>
        public virtual void SendBytes(int format, byte[] data, string comment)
        {
            KeyComment = comment;
            FormatCode = format;
            LoadStore(format, data);
        }

        /// <summary>
        /// Clears only EncodedInput; loaded entries, ActiveKey and PublicKeyBytes remain.
        /// </summary>
        public virtual void Disconnect()
        {
            EncodedInput = null;
        }

        /// <summary>
        /// Routes by content first and by format code second. If the PEM pattern matches, every
        /// block is handled whatever the code. Otherwise codes 8 and 9 or 6 and 7 read one
        /// certificate, 10 and 13 an SSH2 public key, 14 and 15 a PPK file, 16 and 17 XML, and any
        /// other code throws. The step after the branches may add a synthesized certificate for a
        /// lone key.
        /// </summary>
        private void LoadStore(int format, byte[] data)
        {
            // For codes 6, 8, 13, 14 and 16, the decoded text goes to LoadData, and the result
            // replaces both data and text. All later branches therefore see the loaded content
            // rather than the original argument.
            string text = BufferHelper.DecodeText(data);
            bool isPath = format == 6 || format == 8 || format == 13 || format == 14 || format == 16;
            if (isPath)
            {
                EncodedInput = text;
                data = CertificateKeyExtractor.LoadData(text);
                text = BufferHelper.BytesToString(data);
            }
            // Empty text, including an empty LoadData result, returns without touching Entries,
            // ActiveKey or PublicKeyBytes.
            bool isEmpty = BufferHelper.IsNullOrEmpty(text);
            if (isEmpty)
            {
                return;
            }
            // Entry count before this load lets the final step tell whether this call added any
            // certificate.
            int countBefore = Entries.GetCount();
            // Each match is one PEM block. Its groups are read as: 0 the whole block, 3 the label,
            // 5 the key kind, 7 the scope, 8 the headers and 9 the base64 body.
            AsnNode match = CertificateKeyExtractor.PemBlockPattern.Match(text);
            bool hasMatch = match.IsSuccess();
            if (hasMatch)
            {
                bool hasMore;
                do
                {
                    string whole = match.Group(0);
                    string label = match.Group(3);
                    string keyKind = match.Group(5);
                    string keyScope = match.Group(7);
                    string headers = match.Group(8);
                    string body = match.Group(9);
                    // A block is unlabelled when group 3 is null or empty; the kind and scope must
                    // then be supplied here instead.
                    bool hasLabel = label != null && ValueHelper.MeasureStringLength<string>(label, 739, 758) != 0;
                    if (!hasLabel)
                    {
                        // Codes 6 to 9 refuse unlabelled blocks and throw. Codes 10 and 13 prefix
                        // "SSH2 " to the scope group, so a scope of "PUBLIC" yields kind "SSH2
                        // PUBLIC", which ParseKey reads as an SSH wire-format key. Other codes
                        // keep group 5 as the kind.
                        switch (format)
                        {
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                                throw new OpmlException(271, "Cannot open certificate store: public key encoding method is unknown.");
                            case 10:
                            case 13:
                                keyKind = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("SSH2 ", keyScope, 801, '\u0318');
                                break;
                        }

                        // The scope is then overwritten: a non-empty KeyComment marks the block
                        // PRIVATE, an empty one PUBLIC. For the SSH2 kinds, ParseKey branches on
                        // the kind before it looks at the scope.
                        bool hasComment = KeyComment != null && ValueHelper.MeasureStringLength<string>(KeyComment, 0, 21) > 0;
                        if (hasComment)
                        {
                            keyScope = "PRIVATE";
                        }
                        else
                        {
                            keyScope = "PUBLIC";
                        }
                    }

                    // Only blocks labelled exactly CERTIFICATE become entries, each named by its
                    // formatted subject; every other block is parsed as a key.
                    bool isCertificate = label != null && BufferHelper.EqualsOrdinal(label, "CERTIFICATE");
                    if (isCertificate)
                    {
                        CertificateEntry entry = new CertificateEntry();
                        entry.Certificate = ParseCertificate(CertificateKeyExtractor.DecodeBase64(BufferHelper.StringToBytes(body)));
                        entry.Name = GetCommonName(entry.Certificate);
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(Entries, entry, 766, '\u02E8');
                    }
                    else
                    {
                        // For public blocks the whole block, armor and headers included, is kept.
                        // BuildCertificateInfo later matches it against the PEM pattern again to
                        // get at the key bytes.
                        bool isPublic = BufferHelper.EqualsOrdinal(keyScope, "PUBLIC");
                        if (isPublic)
                        {
                            PublicKeyBytes = BufferHelper.StringToBytes(whole);
                        }

                        // KeyComment is the decryption passphrase and Password the constructor
                        // password. Each key block overwrites ActiveKey.
                        ActiveKey = ParsePemKey(body, KeyComment, headers, keyScope, keyKind, Password);
                    }

                    // Advances to the next PEM block; the loop ends when no further match exists.
                    hasMore = match.NextMatch();
                } while (hasMore);
            }
            else
            {
                // No PEM block was found, so the format code chooses the reader. Codes 8 and 9
                // parse one certificate, and a parse error is rethrown with the original exception
                // kept as the inner exception.
                bool isDerCertificate = format == 8 || format == 9;
                if (isDerCertificate)
                {
                    try
                    {
                        CertificateEntry entry = new CertificateEntry();
                        entry.Certificate = ParseCertificate(CertificateKeyExtractor.DecodeBase64(data));
                        entry.Name = GetCommonName(entry.Certificate);
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(Entries, entry, 710, '\u02D0');
                    }
                    catch (OpmlException ex)
                    {
                        throw new OpmlException(ex, 271, "Invalid certificate.");
                    }
                }
                else
                {
                    // Codes 10 and 13: if the SSH2 key pattern matches, group 6 is parsed into
                    // bytes; otherwise the raw input is used unchanged. Either way the bytes
                    // become PublicKeyBytes and are read as an "SSH2 PUBLIC" key, with no
                    // passphrase and no headers.
                    bool isSsh2 = format == 13 || format == 10;
                    if (isSsh2)
                    {
                        AsnNode sshMatch = CertificateKeyExtractor.Ssh2KeyPattern.Match(text);
                        bool hasSshMatch = sshMatch.IsSuccess();
                        if (hasSshMatch)
                        {
                            text = sshMatch.Group(6);
                            data = BufferHelper.ParseBytes(text);
                        }

                        PublicKeyBytes = data;
                        ActiveKey = ParseKey(data, "", "", "PUBLIC", "SSH2 PUBLIC", Password);
                    }
                    else
                    {
                        // Codes 14 and 15 need the PPK pattern to match; otherwise they throw. The
                        // matched groups go to ReadPpkKey.
                        bool isPpk = format == 14 || format == 15;
                        if (isPpk)
                        {
                            AsnNode ppkMatch = CertificateKeyExtractor.PpkFilePattern.Match(text);
                            bool hasPpkMatch = ppkMatch.IsSuccess();
                            if (hasPpkMatch)
                            {
                                ActiveKey = ReadPpkKey(ppkMatch, KeyComment, Password);
                            }
                            else
                            {
                                throw new OpmlException(271, "Cannot open certificate store: PPK encoding method is unknown.");
                            }
                        }
                        else
                        {
                            // Codes 16 and 17 require one of the three element names to appear as
                            // a substring before any XML parsing happens. Certificates go straight
                            // into Entries, while keys are collected in a local list. Finding
                            // neither throws, and only the first key found becomes ActiveKey.
                            bool isXml = format == 16 || format == 17;
                            if (isXml)
                            {
                                bool hasXmlKey = StringIndexer.Find<string, string>(text, "DSAKeyValue", 73, 57) >= 0 || StringIndexer.Find<string, string>(text, "RSAKeyValue", 836, 820) >= 0 || StringIndexer.Find<string, string>(text, "X509Data", 640, 752) >= 0;
                                if (hasXmlKey)
                                {
                                    XmlParser parser = new XmlParser(null, new object());
                                    parser.ParseElement(text, true);
                                    EntryList keys = new EntryList();
                                    ReadXmlKeys(parser.rootNode, Password, Entries, keys);
                                    bool nothingFound = Entries.GetCount() <= 0 && keys.GetCount() <= 0;
                                    if (nothingFound)
                                    {
                                        throw new OpmlException(271, "Cannot open certificate store: XML encoding method is unknown.");
                                    }

                                    bool hasKeys = keys.GetCount() > 0;
                                    if (hasKeys)
                                    {
                                        ActiveKey = (AsymmetricKeyBase)keys.PeekItem(0);
                                    }
                                }
                                else
                                {
                                    throw new OpmlException(271, "Cannot open certificate store: XML encoding method is unknown.");
                                }
                            }
                            else
                            {
                                // Codes 6 and 7 parse one certificate. Here a parse error is
                                // replaced by a generic message without the original exception.
                                // Any code not handled above throws the same message.
                                bool isRawCertificate = format == 7 || format == 6;
                                if (isRawCertificate)
                                {
                                    try
                                    {
                                        CertificateEntry entry = new CertificateEntry();
                                        entry.Certificate = ParseCertificate(CertificateKeyExtractor.DecodeBase64(data));
                                        entry.Name = GetCommonName(entry.Certificate);
                                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(Entries, entry, 668, '\u028A');
                                    }
                                    catch (OpmlException)
                                    {
                                        string message = "Cannot open certificate store: could not read store data.";
                                        throw new OpmlException(271, message);
                                    }
                                }
                                else
                                {
                                    string message = "Cannot open certificate store: could not read store data.";
                                    throw new OpmlException(271, message);
                                }
                            }
                        }
                    }
                }
            }

            // When this call added no certificate but left a key whose GetKeyParams is non-null, a
            // self-signed certificate is built around that key so that name lookups still find an
            // entry; it is flagged HasPrivateKey. A leftover ActiveKey from an earlier call also
            // qualifies when the current call adds nothing.
            bool needsCertificate = Entries.GetCount() == countBefore && ActiveKey != null && ActiveKey.GetKeyParams() != null;
            if (needsCertificate)
            {
                CertificateEntry entry = new CertificateEntry();
                entry.Certificate = CreateCertificate(ActiveKey);
                BufferHelper.Encode(GetEncodedCertificate(entry.Certificate));
                entry.Name = GetCommonName(entry.Certificate);
                entry.HasPrivateKey = true;
                Entries.Add(entry);
            }
        }

        /// <summary>
        /// Builds key info by key type: 2 gives DSA, 3 gives EC, and any other value is treated as
        /// RSA. It then creates a self-signed certificate whose subject is "CN=pem_key_" followed
        /// by a fresh identifier, with "SHA1" passed as the hash name. A CryptographicException is
        /// rethrown as OpmlException.
        /// </summary>
        private static CertificateChoiceEncoder CreateCertificate(AsymmetricKeyBase key)
        {
            CertificateChoiceEncoder certificate = new CertificateChoiceEncoder();
            object keyInfo = null;
            bool isDsa = key.GetKeyType() == 2;
            if (isDsa)
            {
                keyInfo = CertificateKeyExtractor.CreateDsaKeyInfo((IPairedNode)key.GetKeyParams(), (IBranchPair)key.GetKeyInstance());
            }
            else
            {
                bool isEc = key.GetKeyType() == 3;
                if (isEc)
                {
                    keyInfo = CertificateKeyExtractor.CreateEcKeyInfo((IDetailNode)key.GetKeyParams(), (IStructNode)key.GetKeyInstance());
                }
                else
                {
                    keyInfo = CertificateKeyExtractor.CreateRsaKeyInfo((ILeafNode)key.GetKeyParams(), (IBranchNode)key.GetKeyInstance());
                }
            }

            try
            {
                certificate.CertificateChoice = CertificateKeyExtractor.CreateSelfSigned(keyInfo, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("CN=pem_key_", BufferHelper.NewIdentifier(), 1009, '\u03C8'), 1, 0, 365, (CertificateHolder)null, (EntryList)null, "SHA1");
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ex);
            }

            return certificate;
        }

        /// <summary>
        /// Decodes a certificate from offset 0 of the given bytes; decode errors propagate to the
        /// caller, where LoadStore wraps some of them.
        /// </summary>
        private static CertificateChoiceEncoder ParseCertificate(byte[] data)
        {
            CertificateChoiceEncoder certificate = new CertificateChoiceEncoder();
            certificate.ReadFrom(data, 0);
            return certificate;
        }

        /// <summary>
        /// Walks an XML tree depth first. An X509Data element contributes its X509Certificate
        /// child, base64-decoded, when one exists. RSAKeyValue and DSAKeyValue elements become keys
        /// built from whichever named children are present, and absent fields stay null. Any other
        /// element is descended into. The children of a matched element are not searched further,
        /// so a key element nested inside X509Data is never reached.
        /// </summary>
        private static void ReadXmlKeys(PathNode2 node, string password, EntryList certificates, EntryList keys)
        {
            bool isNull = node == null;
            if (isNull)
            {
                return;
            }

            bool isX509 = node.MatchesName("X509Data");
            if (isX509)
            {
                PathNode2 certificateNode = node.FindChild("X509Certificate");
                bool hasCertificate = certificateNode != null;
                if (hasCertificate)
                {
                    CertificateEntry entry = new CertificateEntry();
                    entry.Certificate = ParseCertificate(BufferHelper.FromBase64(certificateNode.GetText()));
                    entry.Name = GetCommonName(entry.Certificate);
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(certificates, entry, 137, '\u009F');
                }
            }
            else
            {
                bool isRsa = node.MatchesName("RSAKeyValue");
                if (isRsa)
                {
                    RSAParameters rsaParameters = default(RSAParameters);
                    // Child order does not matter. Unrecognised child names are ignored, and a
                    // repeated name overwrites the earlier value.
                    for (int i = 0; i < node.GetChildTotal(); i++)
                    {
                        PathNode2 child = node.GetChildAt(i);
                        if (child.MatchesName("Modulus"))
                        {
                            rsaParameters.Modulus = BufferHelper.FromBase64(child.GetText());
                        }
                        else if (child.MatchesName("Exponent"))
                        {
                            rsaParameters.Exponent = BufferHelper.FromBase64(child.GetText());
                        }
                        else if (child.MatchesName("D"))
                        {
                            rsaParameters.D = BufferHelper.FromBase64(child.GetText());
                        }
                        else if (child.MatchesName("P"))
                        {
                            rsaParameters.P = BufferHelper.FromBase64(child.GetText());
                        }
                        else if (child.MatchesName("Q"))
                        {
                            rsaParameters.Q = BufferHelper.FromBase64(child.GetText());
                        }
                        else if (child.MatchesName("InverseQ"))
                        {
                            rsaParameters.InverseQ = BufferHelper.FromBase64(child.GetText());
                        }
                    }

                    // One key is added per RSAKeyValue element, even if it had no recognised
                    // children.
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(keys, new RsaParametersKey(rsaParameters, password), 326, '\u0150');
                }
                else
                {
                    bool isDsa = node.MatchesName("DSAKeyValue");
                    if (isDsa)
                    {
                        DSAParameters dsaParameters = default(DSAParameters);
                        // Same scheme as the RSA loop: P, Q, G, Y and X are picked by name, and
                        // any child that is missing leaves its field null.
                        for (int i = 0; i < node.GetChildTotal(); i++)
                        {
                            PathNode2 child = node.GetChildAt(i);
                            if (child.MatchesName("P"))
                            {
                                dsaParameters.P = BufferHelper.FromBase64(child.GetText());
                            }
                            else if (child.MatchesName("Q"))
                            {
                                dsaParameters.Q = BufferHelper.FromBase64(child.GetText());
                            }
                            else if (child.MatchesName("G"))
                            {
                                dsaParameters.G = BufferHelper.FromBase64(child.GetText());
                            }
                            else if (child.MatchesName("Y"))
                            {
                                dsaParameters.Y = BufferHelper.FromBase64(child.GetText());
                            }
                            else if (child.MatchesName("X"))
                            {
                                dsaParameters.X = BufferHelper.FromBase64(child.GetText());
                            }
                        }

                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(keys, new DsaParametersKey(dsaParameters, password), 19, '\u0005');
                    }
                    else
                    {
                        // Recursion passes the same two lists down, so results from every depth
                        // end up in document order.
                        for (int i = 0; i < node.GetChildTotal(); i++)
                        {
                            ReadXmlKeys(node.GetChildAt(i), password, certificates, keys);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups 3, 6 and 8 of the PPK match hold the encryption name and the public and private
        /// base64 blobs. The private blob is decrypted with the passphrase before it is read. The
        /// algorithm name is read from the start of the public blob, and only ssh-rsa and ssh-dss
        /// are accepted. Both readers are handed to the key constructor, which reads the remaining
        /// fields.
        /// </summary>
        private static AsymmetricKeyBase ReadPpkKey(AsnNode match, string passphrase, string password)
        {
            string encryption = match.Group(3);
            string publicBlob = match.Group(6);
            string privateBlob = match.Group(8);
            ByteBuffer privateReader = new ByteBuffer(CertificateKeyExtractor.DecryptPpk(CertificateKeyExtractor.DecodeBase64(BufferHelper.StringToBytes(privateBlob)), passphrase, encryption));
            ByteBuffer publicReader = new ByteBuffer(CertificateKeyExtractor.DecodeBase64(BufferHelper.StringToBytes(publicBlob)));
            string algorithm = "";
            try
            {
                // A blob too short to hold the algorithm string surfaces as an OpmlException,
                // which is rewrapped with a structure message that keeps the original as the inner
                // exception.
                algorithm = publicReader.ReadDefaultString();
            }
            catch (OpmlException ex)
            {
                string message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
                throw new OpmlException(ex, 271, message);
            }

            AsymmetricKeyBase result;
            bool isRsa = BufferHelper.EqualsOrdinal(algorithm, "ssh-rsa");
            if (isRsa)
            {
                result = new RsaSplitKey(publicReader, privateReader, password);
            }
            else
            {
                bool isDsa = BufferHelper.EqualsOrdinal(algorithm, "ssh-dss");
                if (isDsa)
                {
                    result = new DsaSplitKey(publicReader, privateReader, password);
                }
                else
                {
                    throw new OpmlException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
                }
            }

            return result;
        }

        /// <summary>
        /// Only turns the PEM body text into bytes; ParseKey does the base64 decoding.
        /// </summary>
        private static AsymmetricKeyBase ParsePemKey(string body, string passphrase, string headers, string keyScope, string keyKind, string password)
        {
            return ParseKey(BufferHelper.StringToBytes(body), passphrase, headers, keyScope, keyKind, password);
        }

        /// <summary>
        /// Reads any DEK-Info header, base64-decodes the data, then picks a reader from the kind
        /// and the scope. SSH2 kinds are checked first, then private scope, then the public kinds.
        /// When no branch produces a key, including a recognised kind whose inner test fails (such
        /// as an SSH2 encrypted key with an unknown format prefix), the final check throws.
        /// </summary>
        private static AsymmetricKeyBase ParseKey(byte[] data, string passphrase, string headers, string keyScope, string keyKind, string password)
        {
            byte[] iv = null;
            string cipherName = null;
            bool isPrivate = keyScope != null && BufferHelper.EqualsOrdinal(keyScope, "PRIVATE");
            object key = null;
            bool hasHeaders = headers != null && ValueHelper.MeasureStringLength<string>(headers, 932, 945) > 0;
            if (hasHeaders)
            {
                // Each header match gives a name in group 1 and a value in group 2. Only DEK-Info
                // is used: its value is split on commas into a cipher name and a hex IV. Other
                // headers are read and ignored.
                AsnNode match = CertificateKeyExtractor.PemHeaderPattern.Match(headers);
                bool hasMatch = match.IsSuccess();
                if (hasMatch)
                {
                    bool hasMore;
                    do
                    {
                        string name = match.Group(1);
                        string value = match.Group(2);
                        bool hasValue = value != null && ValueHelper.MeasureStringLength<string>(value, 627, 614) > 0;
                        if (hasValue)
                        {
                            value = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(value, 138, '\u00E8');
                            bool isDekInfo = BufferHelper.EqualsOrdinal(name, "DEK-Info");
                            if (isDekInfo)
                            {
                                string[] parts = BufferHelper.Split(value, ",", true);
                                cipherName = parts[0];
                                iv = BufferHelper.DecodeHex(8, BufferHelper.StringToBytes(parts[1]));
                            }
                        }

                        hasMore = match.NextMatch();
                    }
                    while (hasMore);
                }
            }

            // Base64 decoding happens once here for every branch, so callers pass encoded text or
            // bytes and never raw DER.
            data = CertificateKeyExtractor.DecodeBase64(data);
            bool isSsh2Encrypted = BufferHelper.EqualsOrdinal(keyKind, "SSH2 ENCRYPTED PRIVATE");
            // The SSH2 encrypted layout is read in order: a fixed magic int, an int that is
            // skipped, the key format string, the cipher name, then the length-prefixed encrypted
            // payload. The payload is decrypted with the passphrase and no IV. The format string
            // is then matched by prefix to the RSA, DSA or EC reader.
            if (isSsh2Encrypted)
            {
                ByteBuffer reader = new ByteBuffer(data);
                bool badHeader = reader.ReadInt32() != 1064303083;
                if (badHeader)
                {
                    string message = StringFormatter.FormatMessage<string, string, string>("Cannot open certificate store: invalid header in \"", keyKind, "\" data.", '\u0165', 329);
                    throw new OpmlException(271, message);
                }

                reader.ReadInt32();
                string keyFormat = reader.ReadDefaultString();
                cipherName = reader.ReadDefaultString();
                data = reader.ReadPrefixedBytes();
                data = CertificateKeyExtractor.DecryptPrivateKey(data, passphrase, cipherName, null, true);
                keyFormat = MelmeTro.includes.infoModal_rst.GetPathPart<string>(keyFormat, 999, 976);
                bool isRsa = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(keyFormat, "if-modn{sign{rsa", 951, 927);
                if (isRsa)
                {
                    key = new RsaReaderKey(data, password);
                }
                else
                {
                    bool isDsa = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(keyFormat, "dl-modp{sign{dsa", 791, 831);
                    if (isDsa)
                    {
                        key = new DsaReaderKey(data, password);
                    }
                    else
                    {
                        bool isEc = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(keyFormat, "ec-modp", 436, 412);
                        if (isEc)
                        {
                            key = new EcEncryptedKey(data, password);
                        }
                    }
                }
            }
            else
            {
                // The reader stays positioned just after the algorithm name, so each key
                // constructor continues from the first key field. ECDSA is recognised by the
                // "ecdsa-sha2-" prefix, so any curve suffix takes that branch.
                bool isSsh2Public = BufferHelper.EqualsOrdinal(keyKind, "SSH2 PUBLIC");
                if (isSsh2Public)
                {
                    ByteBuffer reader = new ByteBuffer(data);
                    string algorithm = "";
                    try
                    {
                        algorithm = reader.ReadDefaultString();
                    }
                    catch (OpmlException ex)
                    {
                        string message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
                        throw new OpmlException(ex, 271, message);
                    }

                    bool isRsa = BufferHelper.EqualsOrdinal(algorithm, "ssh-rsa");
                    if (isRsa)
                    {
                        key = new RsaExponentKey(reader, password);
                    }
                    else
                    {
                        bool isDsa = BufferHelper.EqualsOrdinal(algorithm, "ssh-dss");
                        if (isDsa)
                        {
                            key = new DsaPartsKey(reader, password);
                        }
                        else
                        {
                            bool isEcdsa = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(algorithm, "ecdsa-sha2-", 771, 811);
                            if (isEcdsa)
                            {
                                key = new SshEcdsaWireKey(reader, password);
                            }
                            else
                            {
                                string message = "Cannot open certificate store: unrecognized SSH public key algorithm.";
                                throw new OpmlException(271, message);
                            }
                        }
                    }
                }
                else
                {
                    if (isPrivate)
                    {
                        // PKCS#8 is used only when no DEK-Info header was seen and the kind is
                        // exactly PRIVATE or ENCRYPTED PRIVATE. Every other private kind goes to
                        // the OpenSSH reader or the traditional decrypt path. For example, "RSA
                        // PRIVATE" with a DEK-Info header is decrypted with that cipher and IV,
                        // while without the header cipherName and iv reach DecryptPrivateKey as
                        // null.
                        bool isLegacy = cipherName != null || iv != null || (!BufferHelper.EqualsOrdinal(keyKind, "ENCRYPTED PRIVATE") && !BufferHelper.EqualsOrdinal(keyKind, "PRIVATE"));
                        if (!isLegacy)
                        {
                            key = ParsePkcs8Key(data, false, BufferHelper.EqualsOrdinal(keyKind, "ENCRYPTED PRIVATE"), passphrase, password);
                        }
                        else
                        {
                            bool isOpenSsh = BufferHelper.EqualsOrdinal(keyKind, "OPENSSH PRIVATE");
                            if (isOpenSsh)
                            {
                                key = ParseOpenSshKey(data, passphrase, password);
                            }
                            else
                            {
                                data = CertificateKeyExtractor.DecryptPrivateKey(data, passphrase, cipherName, iv, false);
                                bool isRsa = BufferHelper.EqualsOrdinal(keyKind, "RSA PRIVATE");
                                if (isRsa)
                                {
                                    key = new RsaPrivateKey(data, password);
                                }
                                else
                                {
                                    bool isDsa = BufferHelper.EqualsOrdinal(keyKind, "DSA PRIVATE");
                                    if (isDsa)
                                    {
                                        key = new DsaPrivateKey(data, password);
                                    }
                                    else
                                    {
                                        bool isEc = BufferHelper.EqualsOrdinal(keyKind, "EC PRIVATE");
                                        if (isEc)
                                        {
                                            key = new EcPemPrivateKey(data, password);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Public kinds RSA, DSA and EC select type-specific readers. A plain
                        // PUBLIC kind defers to ParsePublicKey, which picks a reader by algorithm
                        // OID. Any other public kind leaves key null.
                        bool isRsa = BufferHelper.EqualsOrdinal(keyKind, "RSA PUBLIC");
                        if (isRsa)
                        {
                            key = new RsaPublicKey(data, password);
                        }
                        else
                        {
                            bool isDsa = BufferHelper.EqualsOrdinal(keyKind, "DSA PUBLIC");
                            if (isDsa)
                            {
                                key = new DsaSubjectKey(data, password);
                            }
                            else
                            {
                                bool isEc = BufferHelper.EqualsOrdinal(keyKind, "EC PUBLIC");
                                if (isEc)
                                {
                                    key = new EcPublicKey(data, password);
                                }
                                else
                                {
                                    bool isPublic = BufferHelper.EqualsOrdinal(keyKind, "PUBLIC");
                                    if (isPublic)
                                    {
                                        key = ParsePublicKey(data, password);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A null key fails the type test as well, so every path that produced nothing ends
            // here with the unknown-format error.
            bool unknown = !(key is AsymmetricKeyBase);
            if (unknown)
            {
                string message = "Cannot open certificate store: the private key format is unknown.";
                throw new OpmlException(271, message);
            }

            return key as AsymmetricKeyBase;
        }

        /// <summary>
        /// Fills cipherKey and iv from a 48-byte bcrypt-based derivation of the passphrase and
        /// salt. In FIPS mode it throws before the KDF name is examined, so every OpenSSH key fails
        /// there, even unencrypted ones. For any KDF name other than "bcrypt" it writes nothing,
        /// leaving the caller's buffers untouched.
        /// </summary>
        internal static void DeriveBcryptKey(string passphrase, string kdfName, byte[] salt, int rounds, byte[] cipherKey, byte[] iv)
        {
            bool fips = SessionBase.FipsCompliant;
            if (fips)
            {
                throw new CryptographicException("OpenSSH formatted keys are not supported in FIPS compliance mode.");
            }

            bool isBcrypt = BufferHelper.EqualsOrdinal(kdfName, "bcrypt");
            if (isBcrypt)
            {
                // The 48 bytes cover a 32-byte key followed by a 16-byte IV. blockCount = (48 +
                // 31) / 32 = 2 blocks of 32 bytes each, and stride = (48 + 2 - 1) / 2 = 24 bytes
                // taken from each block.
                byte[] result = new byte[48];
                byte[] output = new byte[32];
                byte[] hashState = new byte[32];
                int remaining = 48;
                int blockCount = (remaining + 32 - 1) / 32;
                int stride = (remaining + blockCount - 1) / blockCount;
                int keyLength = remaining;
                // The passphrase is hashed once with SHA-512, and that hash is reused for every
                // block and every round.
                HashAlgorithm hash = CryptoHelper.CreateHashAlgorithm("sha512");
                HashDigestField.InitializeHash<HashAlgorithm>(hash, 772, '\u0359');
                byte[] passphraseBytes = BufferHelper.StringToBytes(passphrase);
                MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(hash, passphraseBytes, 0, passphraseBytes.Length, 593, 547);
                byte[] passphraseHash = CryptoHelper.GetHashValue(hash);
                // The salt gets four extra bytes holding the block number in big-endian order, so
                // block 1 appends 00 00 00 01.
                byte[] countSalt = new byte[salt.Length + 4];
                DictionaryHelper.CopyBlock(salt, 0, countSalt, 0, salt.Length);
                for (int block = 1; remaining > 0; block++)
                {
                    countSalt[salt.Length] = (byte)((block & 0xFF000000L) >> 24);
                    countSalt[salt.Length + 1] = (byte)((block & 16711680) >> 16);
                    countSalt[salt.Length + 2] = (byte)((block & 65280) >> 8);
                    countSalt[salt.Length + 3] = (byte)(block & 255);
                    HashDigestField.InitializeHash<HashAlgorithm>(hash, 329, '\u0114');
                    MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(hash, countSalt, 0, countSalt.Length, 609, 531);
                    byte[] saltHash = CryptoHelper.GetHashValue(hash);
                    // Each block starts from a bcrypt hash of the passphrase hash and SHA-512 of
                    // the salt plus counter. output accumulates the running XOR, while hashState
                    // carries the latest round's value into the next round.
                    BlowfishCipherAlgorithm.BcryptHash(passphraseHash, saltHash, output);
                    ArrayCopier.Copy<Array, Array>(output, 0, hashState, 0, hashState.Length, '\u02DA', 726);
                    // Rounds are counted from 1, so a rounds value of 0 or 1 yields just the
                    // initial hash.
                    for (int round = 1; round < rounds; round++)
                    {
                        HashDigestField.InitializeHash<HashAlgorithm>(hash, 888, '\u0325');
                        MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(hash, hashState, 0, hashState.Length, 494, 412);
                        byte[] stateHash = CryptoHelper.GetHashValue(hash);
                        BlowfishCipherAlgorithm.BcryptHash(passphraseHash, stateHash, hashState);
                        for (int i = 0; i < 32; i++)
                        {
                            output[i] ^= hashState[i];
                        }
                    }

                    // Bytes are interleaved: byte i of block b lands at i * blockCount + (b - 1).
                    // With 2 blocks, block 1 fills indices 0, 2, …, 46 and block 2 fills 1, 3, …,
                    // 47, 24 bytes each. remaining goes 48, 24, 0 and the loop stops.
                    int used = stride;
                    stride = ((stride > remaining) ? remaining : stride);
                    for (int i = 0; i < stride; i++)
                    {
                        int destination = i * blockCount + (block - 1);
                        bool pastEnd = destination >= keyLength;
                        if (pastEnd)
                        {
                            used = i;
                            break;
                        }

                        result[destination] = output[i];
                    }

                    remaining -= used;
                }

                // Bytes from index 0 become the key and bytes from index 32 the IV, each sized by
                // the caller's array; ParseOpenSshKey passes arrays of 32 and 16.
                Array.Copy(result, 0, cipherKey, 0, cipherKey.Length);
                Array.Copy(result, 32, iv, 0, iv.Length);
            }
        }

        /// <summary>
        /// Reads an openssh-key-v1 blob in order: magic, cipher name, KDF name and options, two
        /// skipped ints, the public key fields (skipped by type), then the private section, which
        /// is decrypted when the KDF is bcrypt. Ed25519 and unrecognised types leave key null,
        /// which ParseKey turns into its unknown-format error. OpmlException passes through
        /// unchanged, and other exceptions are wrapped with a decode prefix.
        /// </summary>
        private static AsymmetricKeyBase ParseOpenSshKey(byte[] data, string passphrase, string password)
        {
            object key = null;
            try
            {
                byte[] salt = new byte[0];
                byte[] cipherKey = new byte[32];
                byte[] iv = new byte[16];
                int rounds = 0;
                ByteBuffer reader = new ByteBuffer(data);
                string magic = reader.ReadString();
                bool validMagic = BufferHelper.EqualsOrdinal(magic, "openssh-key-v1");
                if (!validMagic)
                {
                    throw new OpmlException("Error decoding MAGIC.");
                }

                // The cipher name picks AES-CTR for the "-ctr" ciphers, AES-CBC otherwise, with a
                // 32-byte key.
                string cipherName = reader.ReadDefaultString();
                string kdfName = reader.ReadDefaultString();
                // With KDF "none" the options field is a single empty string. Otherwise it is a
                // length int, a length-prefixed salt and a rounds count.
                bool noKdf = BufferHelper.EqualsOrdinal(kdfName, "none");
                if (noKdf)
                {
                    reader.ReadDefaultString();
                }
                else
                {
                    reader.ReadInt32();
                    salt = reader.ReadPrefixedBytes();
                    rounds = reader.ReadInt32();
                }

                // Two ints are skipped here; in openssh-key-v1 these are the key count and the
                // public section length.
                reader.ReadInt32();
                reader.ReadInt32();
                // Derivation runs before the cipher choice so that cipherKey and iv are ready;
                // with "none" they stay zero and are never used.
                DeriveBcryptKey(passphrase, kdfName, salt, rounds, cipherKey, iv);
                // Public fields are read only to move the reader past them, because the private
                // section repeats the key. An unrecognised type skips nothing here.
                string publicType = reader.ReadDefaultString();
                bool isRsa = BufferHelper.EqualsOrdinal(publicType, "ssh-rsa");
                if (isRsa)
                {
                    reader.ReadPrefixedBytes();
                    reader.ReadPrefixedBytes();
                }
                else
                {
                    bool isDsa = BufferHelper.EqualsOrdinal(publicType, "ssh-dss");
                    if (isDsa)
                    {
                        reader.ReadPrefixedBytes();
                        reader.ReadPrefixedBytes();
                        reader.ReadPrefixedBytes();
                        reader.ReadPrefixedBytes();
                    }
                    else
                    {
                        bool isEcdsa = BufferHelper.EqualsOrdinal(publicType, "ecdsa-sha2-nistp256");
                        if (isEcdsa)
                        {
                            reader.ReadDefaultString();
                            reader.ReadPrefixedBytes();
                        }
                        else
                        {
                            bool isEd25519 = BufferHelper.EqualsOrdinal(publicType, "ssh-ed25519");
                            if (isEd25519)
                            {
                                reader.ReadPrefixedBytes();
                            }
                        }
                    }
                }

                // length is the private section size. With bcrypt exactly that many bytes are
                // decrypted and the reader is reset onto the plaintext; without bcrypt, reading
                // simply continues in place.
                int length = reader.ReadInt32();
                bool isBcrypt = BufferHelper.EqualsOrdinal(kdfName, "bcrypt");
                if (isBcrypt)
                {
                    SymmetricAlgorithm aes = null;
                    try
                    {
                        aes = CryptoHelper.CreateSymmetricAlgorithm("aes");
                    }
                    catch (Exception ex)
                    {
                        throw new OpmlException(271, OpmlException.GetErrorText(ex));
                    }

                    byte[] plain;
                    if (cipherName != null && cipherName.EndsWith("-ctr", StringComparison.OrdinalIgnoreCase))
                    {
                        plain = AesCtrDecrypt(aes, cipherKey, iv, reader.ReadBytes(length), length);
                    }
                    else
                    {
                        // CBC is used with no padding. A section whose length is not a multiple of
                        // 16 makes TransformFinalBlock throw, which reaches the caller as a
                        // "Failed to decode" error.
                        CryptoHelper.SetCipherMode(aes, CipherMode.CBC);
                        CryptoHelper.SetPadding(aes, PaddingMode.None);
                        ICryptoTransform decryptor = FeedRequestHandler.DecryptWith(aes, cipherKey, iv, 946, 973);
                        plain = decryptor.TransformFinalBlock(reader.ReadBytes(length), 0, length);
                    }
                    reader.Reset();
                    reader.SetRange(plain, 0, plain.Length);
                }

                // Two check ints come before the key type and are skipped.
                reader.ReadInt32();
                reader.ReadInt32();
                string keyType = reader.ReadDefaultString();
                bool isRsaKey = BufferHelper.EqualsOrdinal(keyType, "ssh-rsa");
                if (isRsaKey)
                {
                    // An object initializer runs its assignments in textual order, so the member
                    // order here is the read order of the fields: modulus, exponent, D, InverseQ,
                    // P, Q. Reordering the lines changes which bytes land in which field.
                    key = new RsaParametersKey(new RSAParameters
                    {
                        Modulus = reader.ReadPrefixedBytes(),
                        Exponent = reader.ReadPrefixedBytes(),
                        D = reader.ReadPrefixedBytes(),
                        InverseQ = reader.ReadPrefixedBytes(),
                        P = reader.ReadPrefixedBytes(),
                        Q = reader.ReadPrefixedBytes()
                    }, password);
                }
                else
                {
                    bool isDsaKey = BufferHelper.EqualsOrdinal(keyType, "ssh-dss");
                    if (isDsaKey)
                    {
                        // Same order dependence: P, Q, G, Y, X must stay in the order the blob
                        // stores them.
                        key = new DsaParametersKey(new DSAParameters
                        {
                            P = reader.ReadPrefixedBytes(),
                            Q = reader.ReadPrefixedBytes(),
                            G = reader.ReadPrefixedBytes(),
                            Y = reader.ReadPrefixedBytes(),
                            X = reader.ReadPrefixedBytes()
                        }, password);
                    }
                    else
                    {
                        bool isEcdsaKey = BufferHelper.EqualsOrdinal(keyType, "ecdsa-sha2-nistp256");
                        if (isEcdsaKey)
                        {
                            // The curve name string is mapped to a curve, the public point is
                            // decoded against it, and the private scalar is built as a positive
                            // BigNumber (sign 1) from its bytes.
                            string curve = EcCurveHelper.GetCurveName(reader.ReadDefaultString());
                            EcPoint point = EcCurveHelper.DecodePoint(reader.ReadPrefixedBytes(), curve);
                            BigNumber privateValue = new BigNumber(1, reader.ReadPrefixedBytes());
                            key = new EcdsaKeyPair(curve, point, privateValue, password);
                        }
                        else
                        {
                            bool isEd25519Key = BufferHelper.EqualsOrdinal(keyType, "ssh-ed25519");
                            if (isEd25519Key)
                            {
                                // The three Ed25519 fields are consumed, but no key is created, so
                                // the result is null.
                                reader.ReadPrefixedBytes();
                                reader.ReadPrefixedBytes();
                                reader.ReadPrefixedBytes();
                            }
                        }
                    }
                }
            }
            catch (OpmlException)
            {
                throw;
            }
            catch (CryptographicException ex)
            {
                // Crypto failures, including a wrong passphrase that breaks decryption, become
                // OpmlException code 271 with the underlying error text appended.
                throw new OpmlException(271, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Failed to decode OpenSSH private key: ", OpmlException.GetErrorText(ex), 421, '\u019C'));
            }
            catch (Exception ex)
            {
                throw new OpmlException(271, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Failed to decode OpenSSH private key: ", OpmlException.GetErrorText(ex), 890, '\u0343'));
            }

            return key as AsymmetricKeyBase;
        }

        /// <summary>
        /// Decrypts data with AES in counter mode built on single-block ECB encryption.
        /// </summary>
        private static byte[] AesCtrDecrypt(SymmetricAlgorithm aes, byte[] key, byte[] iv, byte[] input, int length)
        {
            // These settings are set on the caller's algorithm object and stay in effect after
            // return.
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;
            // The IV is cloned into the counter so that incrementing it never alters the caller's
            // array.
            byte[] counter = (byte[])iv.Clone();
            byte[] stream = new byte[16];
            byte[] output = new byte[length];
            // ECB ignores the IV, so an all-zero 16-byte one is supplied only to satisfy
            // CreateEncryptor.
            using (ICryptoTransform encryptor = aes.CreateEncryptor(key, new byte[16]))
            {
                for (int offset = 0; offset < length; offset += 16)
                {
                    // Each counter value encrypts to 16 keystream bytes that are XORed with the
                    // input. The last block may be partial: for example, length 40 uses 16 + 16 +
                    // 8 bytes, and the inner bound stops at 40.
                    encryptor.TransformBlock(counter, 0, 16, stream, 0);
                    for (int i = 0; i < 16 && offset + i < length; i++)
                    {
                        output[offset + i] = (byte)(input[offset + i] ^ stream[i]);
                    }

                    // Big-endian increment with carry from the last byte: a counter ending 00 FF
                    // becomes 01 00, and the loop stops at the first byte that did not wrap to
                    // zero.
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

        /// <summary>
        /// ParseKey passes decodeBase64 as false because it has already decoded. Encrypted input is
        /// unwrapped only for PBES2 with PBKDF2 and DES-EDE3-CBC; any other scheme throws. The
        /// plain or decrypted PrivateKeyInfo is then dispatched on its algorithm OID, and the
        /// chosen reader receives the whole structure, not just the inner key.
        /// </summary>
        private static AsymmetricKeyBase ParsePkcs8Key(byte[] data, bool decodeBase64, bool encrypted, string passphrase, string password)
        {
            object key = null;
            BerCodec reader = null;
            try
            {
                if (decodeBase64)
                {
                    data = CertificateKeyExtractor.DecodeBase64(data);
                }

                if (encrypted)
                {
                    // The nested reads follow EncryptedPrivateKeyInfo: the encrypted octets, the
                    // PBES2 scheme OID, the KDF OID with its salt and iteration count, and the
                    // cipher OID with its IV. Each path is walked again from the outer reader.
                    reader = new BerCodec(data);
                    data = reader.ReadTaggedNested(0).ReadTaggedBytes(1);
                    string schemeOid = reader.ReadTaggedNested(0).ReadTaggedNested(0).ReadTaggedOidString();
                    string kdfOid = reader.ReadTaggedNested(0).ReadTaggedNested(0).ReadTaggedNested(1).ReadTaggedNested(0).ReadTaggedOidString();
                    BerCodec kdfParameters = reader.ReadTaggedNested(0).ReadTaggedNested(0).ReadTaggedNested(1).ReadTaggedNested(0).ReadTaggedNested(1);
                    byte[] salt = kdfParameters.ReadContent();
                    int iterations = kdfParameters.ReadIntValue();
                    BerCodec cipherParameters = reader.ReadTaggedNested(0).ReadTaggedNested(0).ReadTaggedNested(1).ReadTaggedNested(1);
                    string cipherOid = cipherParameters.ReadTaggedOidString();
                    byte[] iv = cipherParameters.ReadContent();
                    // The accepted OIDs are PBKDF2 and PBES2 from PKCS #5; any other KDF or scheme
                    // stops here.
                    bool supportedScheme = MelmeTro.unauth_rst.StringsEqual<string, string>(kdfOid, "1.2.840.113549.1.5.12", 23, 106) && MelmeTro.unauth_rst.StringsEqual<string, string>(schemeOid, "1.2.840.113549.1.5.13", 258, 383);
                    if (!supportedScheme)
                    {
                        throw new OpmlException(271, "Failed to decode PKCS8 private key: we only support pkcs5PBKDF2 & pkcs5PBES2.");
                    }

                    // The only accepted cipher OID is the one for DES-EDE3-CBC. It is replaced by
                    // that cipher name, and the decrypt call fixes the PRF to HMAC-SHA1.
                    bool supportedCipher = MelmeTro.unauth_rst.StringsEqual<string, string>(cipherOid, "1.2.840.113549.3.7", 244, 137);
                    if (!supportedCipher)
                    {
                        throw new OpmlException(271, "Failed to decode PKCS8 private key: we only support DES-EDE3-CBC encryption schema.");
                    }

                    cipherOid = "DES-EDE3-CBC";
                    data = CertificateKeyExtractor.DecryptPbes2(data, passphrase, cipherOid, salt, false, "hmacsha1", iterations, iv);
                }

                reader = new BerCodec(data);
                reader.TrimToContent();
                // Element 1 is read here because PrivateKeyInfo begins with a version integer
                // before the algorithm identifier; ParsePublicKey reads element 0 instead.
                string algorithmOid = reader.ReadTaggedNested(1).ReadTaggedOidString();
                // The OIDs tested are rsaEncryption, id-dsa and id-ecPublicKey. Any other OID
                // throws with the OID text in the message.
                bool isRsa = MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.1.1", 823, 842);
                if (isRsa)
                {
                    key = new RsaPrivateKey(data, password);
                }
                else
                {
                    bool isDsa = MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmOid, "1.2.840.10040.4.1", 47, 82);
                    if (isDsa)
                    {
                        key = new DsaPrivateKey(data, password);
                    }
                    else
                    {
                        bool isEc = MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmOid, "1.2.840.10045.2.1", SessionBase.ReadErrorCode, 352);
                        if (isEc)
                        {
                            key = new ArrayCopier(data, password);
                        }
                        else
                        {
                            string message = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot open certificate store: unknown algorithm OID: ", algorithmOid, 686, '\u0297');
                            throw new OpmlException(271, message);
                        }
                    }
                }
            }
            catch (OpmlException)
            {
                // OpmlException keeps its own message, while other failures such as malformed
                // encoding get the PKCS8 decode prefix.
                throw;
            }
            catch (Exception ex)
            {
                throw new OpmlException(271, "Failed to decode PKCS8 private key: " + OpmlException.GetErrorText(ex));
            }

            return key as AsymmetricKeyBase;
        }

        /// <summary>
        /// Reads the algorithm OID from the first element and hands the whole structure to the RSA,
        /// DSA or EC public-key reader. The exception handling matches ParsePkcs8Key.
        /// </summary>
        private static AsymmetricKeyBase ParsePublicKey(byte[] data, string password)
        {
            object key = null;
            BerCodec reader = null;
            try
            {
                reader = new BerCodec(data);
                reader.TrimToContent();
                string algorithmOid = reader.ReadTaggedNested(0).ReadTaggedOidString();
                bool isRsa = MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.1.1", 853, 808);
                if (isRsa)
                {
                    key = new RsaPublicKey(data, password);
                }
                else
                {
                    bool isDsa = MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmOid, "1.2.840.10040.4.1", 37, 88);
                    if (isDsa)
                    {
                        key = new DsaSubjectKey(data, password);
                    }
                    else
                    {
                        bool isEc = MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmOid, "1.2.840.10045.2.1", 969, 948);
                        if (isEc)
                        {
                            key = new EcPublicKey(data, password);
                        }
                        else
                        {
                            string message = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot open certificate store: unknown algorithm OID: ", algorithmOid, 610, '\u025B');
                            throw new OpmlException(271, message);
                        }
                    }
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

            return key as AsymmetricKeyBase;
        }

        /// <summary>
        /// Lookup by issuer and serial; the subject is left empty and no encoded bytes are given.
        /// </summary>
        public virtual TableInfo2 GetCredentialText(string issuer, string serial)
        {
            return BuildCertificateInfo(issuer, serial, "", null);
        }

        /// <summary>
        /// Lookup by subject name or by encoded certificate bytes; issuer and serial are empty,
        /// which selects the name-matching mode.
        /// </summary>
        public virtual TableInfo2 GetCredential(string subject, byte[] encoded)
        {
            return BuildCertificateInfo("", "", subject, encoded);
        }

        /// <summary>
        /// Searches Entries in one of two modes, then builds the info either from PublicKeyBytes,
        /// from the matched certificate, or from nothing. The issuer-and-serial mode applies only
        /// when both strings are non-empty; otherwise subject matching runs. The call also updates
        /// SubjectName (for a certificate match) and ResultBytes.
        /// </summary>
        protected internal virtual TableInfo2 BuildCertificateInfo(string issuer, string serial, string subject, byte[] encoded)
        {
            CertificateEntry found = null;
            for (int i = 0; i < Entries.GetCount(); i++)
            {
                CertificateEntry entry = (CertificateEntry)Entries.PeekItem(i);
                // Serials are normalised on both sides before comparing, and the issuer is
                // compared as GetSubjectName formats it. There is no break, so the last matching
                // entry wins.
                bool byIssuerSerial = ValueHelper.MeasureStringLength<string>(issuer, 725, 704) > 0 && ValueHelper.MeasureStringLength<string>(serial, 670, 651) > 0;
                if (byIssuerSerial)
                {
                    string entryIssuer = GetSubjectName(entry.Certificate);
                    string entrySerial = GetSerialHex(entry.Certificate);
                    bool matches = MelmeTro.unauth_rst.StringsEqual<string, string>(entryIssuer, issuer, 396, 497) && MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(entrySerial, 338, 260), MelmeTro.unauth_rst.NormalizeName<string>(serial, 246, 160), 622, 531);
                    if (matches)
                    {
                        found = entry;
                    }
                }
                else
                {
                    string name = GetCommonName(entry.Certificate);
                    // A wildcard subject "*" takes the first entry immediately.
                    bool isWildcard = MelmeTro.unauth_rst.StringsEqual<string, string>(subject, "*", 719, 690);
                    if (isWildcard)
                    {
                        found = entry;
                        break;
                    }

                    // An exact match on the raw or normalised subject stops the search.
                    bool exact = BufferHelper.EqualsOrdinal(name, subject) || BufferHelper.EqualsOrdinal(CertificateKeyExtractor.NormalizeSubject(name), CertificateKeyExtractor.NormalizeSubject(subject));
                    if (exact)
                    {
                        found = entry;
                        break;
                    }

                    // A substring match is taken only when nothing has been found yet and does not
                    // stop the loop. An exact match or a byte match in a later entry can still
                    // replace it.
                    bool partial = found == null && (StringIndexer.Find<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 664, 687), MelmeTro.includes.infoModal_rst.GetPathPart<string>(subject, 631, 576), 381, 269) > -1 || StringIndexer.Find<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(CertificateKeyExtractor.NormalizeSubject(name), 868, 851), CertificateKeyExtractor.NormalizeSubject(MelmeTro.includes.infoModal_rst.GetPathPart<string>(subject, 867, 852)), 992, 912) > -1);
                    if (partial)
                    {
                        found = entry;
                    }

                    // Byte-for-byte equality with the encoded certificate overrides any earlier
                    // partial match. With null encoded bytes this presumably never matches.
                    bool sameBytes = BufferHelper.BytesEqual(encoded, GetEncodedCertificate(entry.Certificate));
                    if (sameBytes)
                    {
                        found = entry;
                    }
                }
            }

            TableInfo2 info = new TableInfo2();
            // A kept public key takes priority: the info then describes that key, and any
            // certificate found is ignored. The catalog name follows the key type, and the
            // thumbprints are computed over the decoded key bytes.
            bool hasPublicKey = PublicKeyBytes != null && PublicKeyBytes.Length > 0;
            if (hasPublicKey)
            {
                info.SetData(PublicKeyBytes);
                bool isRsa = ActiveKey.GetKeyType() == 1;
                if (isRsa)
                {
                    info.SetCatalog("RSA_RSA");
                }
                else
                {
                    bool isDsa = ActiveKey.GetKeyType() == 2;
                    if (isDsa)
                    {
                        info.SetCatalog("X957_DSA");
                    }
                    else
                    {
                        bool isEc = ActiveKey.GetKeyType() == 3;
                        if (isEc)
                        {
                            info.SetCatalog("IdEcPublicKey");
                        }
                    }
                }

                byte[] keyBytes = SessionBase.EmptyBytes;
                // PEM text is de-armored; anything else is treated as base64. For example, SSH2
                // input that did not match the SSH2 pattern is stored raw and decoded here.
                AsnNode match = CertificateKeyExtractor.PemBlockPattern.Match(BufferHelper.ToText(PublicKeyBytes));
                bool isPem = match.IsSuccess();
                if (!isPem)
                {
                    keyBytes = CertificateKeyExtractor.DecodeBase64(PublicKeyBytes);
                }
                else
                {
                    keyBytes = CertificateKeyExtractor.DecodeArmored(PublicKeyBytes);
                }

                info.SetDescription(CertificateKeyExtractor.ComputeThumbprint("MD5", keyBytes));
                info.SetCategory(CertificateKeyExtractor.ComputeThumbprint("SHA1", keyBytes));
                info.SetKind(CertificateKeyExtractor.ComputeThumbprint("SHA256", keyBytes));
                bool hasKey = ActiveKey != null;
                if (hasKey)
                {
                    info.SetOrdinal(ActiveKey.KeySize());
                }
            }
            else
            {
                // Fills the info from the matched certificate. Thumbprints are taken over the DER
                // encoding. Ordinal receives GetVersion, which returns the public key length, and
                // Remarks receives the padded serial hex.
                bool hasEntry = found != null;
                if (hasEntry)
                {
                    SubjectName = GetCommonName(found.Certificate);
                    byte[] encodedCertificate = GetEncodedCertificate(found.Certificate);
                    info.SetData(encodedCertificate);
                    info.SetName(GetNotAfterText(found.Certificate));
                    info.SetTableName(GetNotBeforeText(found.Certificate));
                    info.SetColumns(GetExtensions(found.Certificate));
                    info.SetSchemaName(GetSubjectName(found.Certificate));
                    info.SetAlias(found.Name);
                    info.SetCatalog(GetPublicKeyAlgorithm(found.Certificate));
                    info.SetOrdinal(GetVersion(found.Certificate));
                    info.SetRemarks(GetSerialHex(found.Certificate));
                    info.SetComment(GetSignatureAlgorithm(found.Certificate));
                    info.SetDefault(SubjectName);
                    info.SetDescription(CertificateKeyExtractor.ComputeThumbprint("MD5", encodedCertificate));
                    info.SetCategory(CertificateKeyExtractor.ComputeThumbprint("SHA1", encodedCertificate));
                    info.SetKind(CertificateKeyExtractor.ComputeThumbprint("SHA256", encodedCertificate));
                    info.SetTypeName(GetVersionName(found.Certificate));
                    info.SetDefaultValue(found.Alias);
                    info.SetNullable(found.HasPrivateKey);
                }
                else
                {
                    // With neither a match nor a key, the lookup fails with code 272. With a key
                    // but no match, an empty info is returned instead.
                    bool noKey = ActiveKey == null;
                    if (noKey)
                    {
                        string message = "Cannot find specified certificate.";
                        throw new OpmlException(272, message);
                    }
                }
            }

            // ResultBytes mirrors the info's data: the public key bytes, the DER certificate, or
            // whatever an empty info returns.
            ResultBytes = info.GetData();
            return info;
        }

        /// <summary>
        /// Always throws code 702.
        /// </summary>
        public virtual void SetServer(string value)
        {
            throw new OpmlException(702, "Not implemented.");
        }

        /// <summary>
        /// Returns a copy of the encoding, so callers may change the array without touching the
        /// certificate.
        /// </summary>
        protected internal byte[] GetEncodedCertificate(CertificateChoiceEncoder certificate)
        {
            return BufferHelper.CloneBytes(certificate.ToBytes());
        }

        /// <summary>
        /// Converts the NotAfter time with its stored kind and formats it as day, month
        /// abbreviation, year and 24-hour time.
        /// </summary>
        protected internal string GetNotAfterText(CertificateChoiceEncoder certificate)
        {
            DateTime notAfter = CertificateKeyExtractor.ToDateTime(certificate.CertificateChoice.TbsCertificate.Validity.NotAfter.Value, certificate.CertificateChoice.TbsCertificate.Validity.NotAfter.Kind);
            return DateValue.FormatDate(notAfter, "dd-MMM-yyyy HH:mm:ss");
        }

        /// <summary>
        /// Same conversion and format as GetNotAfterText, applied to NotBefore.
        /// </summary>
        protected internal string GetNotBeforeText(CertificateChoiceEncoder certificate)
        {
            DateTime notBefore = CertificateKeyExtractor.ToDateTime(certificate.CertificateChoice.TbsCertificate.Validity.NotBefore.Value, certificate.CertificateChoice.TbsCertificate.Validity.NotBefore.Kind);
            return DateValue.FormatDate(notBefore, "dd-MMM-yyyy HH:mm:ss");
        }

        /// <summary>
        /// Decodes the extensions only when IsEmptyAllowed reports them present; otherwise returns
        /// an empty list. The result is cast with "as", so a list of another type yields null.
        /// </summary>
        protected internal EntryList GetExtensions(CertificateChoiceEncoder certificate)
        {
            bool hasExtensions = certificate.CertificateChoice.TbsCertificate.Extensions.IsEmptyAllowed();
            ArrayList extensions;
            if (hasExtensions)
            {
                ExtensionsSequenceCodec codec = new ExtensionsSequenceCodec();
                codec.ReadComplete(certificate.CertificateChoice.TbsCertificate.Extensions.Inner.ToBytes());
                extensions = CertificateKeyExtractor.GetExtensionList(codec);
            }
            else
            {
                extensions = new EntryList();
            }

            return extensions as EntryList;
        }

        /// <summary>
        /// Formats the certificate's Issuer field. GetCredentialText and AddIssuerChain compare
        /// this value as the issuer.
        /// </summary>
        protected internal string GetSubjectName(CertificateChoiceEncoder certificate)
        {
            return CertificateKeyExtractor.FormatName(certificate.CertificateChoice.TbsCertificate.Issuer);
        }

        /// <summary>
        /// Returns the public key OID text from SubjectPublicKeyInfo, not the serial.
        /// </summary>
        protected internal static string GetSerialNumber(CertificateChoiceEncoder certificate)
        {
            return CertificateKeyExtractor.GetPublicKeyOid(certificate.CertificateChoice.TbsCertificate.SubjectPublicKeyInfo);
        }

        /// <summary>
        /// Returns the algorithm name that BuildCertificateInfo uses as the catalog, and that
        /// GetSessionText compares with RSA_RSA, X957_DSA and IdEcPublicKey.
        /// </summary>
        protected internal string GetPublicKeyAlgorithm(CertificateChoiceEncoder certificate)
        {
            return CertificateKeyExtractor.GetPublicKeyAlgorithm(certificate.CertificateChoice.TbsCertificate.SubjectPublicKeyInfo);
        }

        /// <summary>
        /// Returns the public key length from SubjectPublicKeyInfo, not the certificate version.
        /// </summary>
        protected internal int GetVersion(CertificateChoiceEncoder certificate)
        {
            return CertificateKeyExtractor.GetPublicKeyLength(certificate.CertificateChoice.TbsCertificate.SubjectPublicKeyInfo);
        }

        /// <summary>
        /// Pads the hex text to two digits per serial byte. For serial bytes 00 0A, the value 10
        /// gives a single hex digit, so three zeros are prefixed to reach length 4, keeping leading
        /// zero bytes visible.
        /// </summary>
        protected internal string GetSerialHex(CertificateChoiceEncoder certificate)
        {
            byte[] serial = certificate.CertificateChoice.TbsCertificate.SerialNumber.content;
            string hex = MelmeTro.unauth_rst.NormalizeName<string>(new BigNumber(1, serial).ToRadixString(16), 29, 75);
            for (int i = ValueHelper.MeasureStringLength<string>(hex, 430, 443); i < serial.Length * 2; i++)
            {
                hex = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("0", hex, 437, '\u018C');
            }

            return hex;
        }

        /// <summary>
        /// Maps the outer signature algorithm OID to a name through the extractor.
        /// </summary>
        protected internal string GetSignatureAlgorithm(CertificateChoiceEncoder certificate)
        {
            string oid = certificate.CertificateChoice.SignatureAlgorithm.Oid.Value;
            return CertificateKeyExtractor.GetSignatureAlgorithmName(oid);
        }

        /// <summary>
        /// Formats the Subject field. It is used as the entry name and for every name-based lookup.
        /// </summary>
        protected internal static string GetCommonName(CertificateChoiceEncoder certificate)
        {
            return CertificateKeyExtractor.FormatName(certificate.CertificateChoice.TbsCertificate.Subject);
        }

        /// <summary>
        /// The encoded version values 0, 1 and 2 map to V1, V2 and V3; any other value gives an
        /// empty string.
        /// </summary>
        protected internal string GetVersionName(CertificateChoiceEncoder certificate)
        {
            switch (((VersionCoder)certificate.CertificateChoice.TbsCertificate.Version.Inner).Value)
            {
                case 0:
                    return "V1";
                case 1:
                    return "V2";
                case 2:
                    return "V3";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns ActiveKey's private parameters when they implement IKeyProvider. Otherwise, and
        /// when no key is loaded, it returns null.
        /// </summary>
        public virtual IKeyProvider GetSession(string name, string value)
        {
            bool noKey = ActiveKey == null;
            IBytesSource privateKey;
            if (noKey)
            {
                privateKey = null;
            }
            else
            {
                privateKey = ActiveKey.GetKeyParams();
            }

            return privateKey as IKeyProvider;
        }

        public virtual IPublicKey GetSessionBytes(string name, byte[] encoded)
        {
            // Without a loaded key, the public key comes from a matching certificate. If nothing
            // matches, `found` is null and null is returned.
            bool noKey = ActiveKey == null;
            IBytesSource publicKey;
            if (noKey)
            {
                CertificateEntry found = null;
                for (int i = 0; i < Entries.GetCount(); i++)
                {
                    CertificateEntry entry = (CertificateEntry)Entries.PeekItem(i);
                    // A wildcard name overwrites found for every entry and never breaks, so "*"
                    // ends on the last entry. Unlike BuildCertificateInfo, an exact match does not
                    // stop the loop either, so a later exact match or byte match replaces it.
                    bool isWildcard = MelmeTro.unauth_rst.StringsEqual<string, string>(name, "*", 101, 24);
                    if (isWildcard)
                    {
                        found = entry;
                    }
                    else
                    {
                        bool exact = MelmeTro.unauth_rst.StringsEqual<string, string>(GetCommonName(entry.Certificate), name, 371, 270);
                        if (exact)
                        {
                            found = entry;
                        }
                        else
                        {
                            // A substring match on the common name counts only while nothing has
                            // been found.
                            bool partial = found == null && StringIndexer.Find<string, string>(GetCommonName(entry.Certificate), name, 972, 956) > -1;
                            if (partial)
                            {
                                found = entry;
                            }
                        }
                    }

                    bool sameBytes = BufferHelper.BytesEqual(encoded, GetEncodedCertificate(entry.Certificate));
                    if (sameBytes)
                    {
                        found = entry;
                    }
                }

                // The certificate's SubjectPublicKeyInfo is turned into a key; when no entry
                // matched, GetKeyData receives null and returns null.
                publicKey = GetKeyData(found != null ? found.Certificate : null);
            }
            else
            {
                // A loaded key always wins here; the certificates are not searched.
                publicKey = ActiveKey.GetKeyInstance();
            }

            return publicKey as IPublicKey;
        }

        /// <summary>
        /// Builds a public key from the certificate's SubjectPublicKeyInfo; a null certificate
        /// yields null.
        /// </summary>
        protected internal IPublicKey GetKeyData(CertificateChoiceEncoder certificate)
        {
            bool isNull = certificate == null;
            IBytesSource publicKey;
            if (isNull)
            {
                publicKey = null;
            }
            else
            {
                publicKey = CertificateKeyExtractor.CreatePublicKey(certificate.CertificateChoice.TbsCertificate.SubjectPublicKeyInfo);
            }

            return publicKey as IPublicKey;
        }

        /// <summary>
        /// Uses the same matching as GetSessionBytes, but here a matched certificate is preferred
        /// over ActiveKey. The key bytes are PEM-armored with a label chosen by algorithm name. An
        /// unlisted algorithm returns the raw bytes as a string, and no key returns the string of
        /// empty bytes.
        /// </summary>
        public virtual string GetSessionText(string name, byte[] encoded)
        {
            CertificateEntry found = null;
            for (int i = 0; i < Entries.GetCount(); i++)
            {
                CertificateEntry entry = (CertificateEntry)Entries.PeekItem(i);
                bool isWildcard = MelmeTro.unauth_rst.StringsEqual<string, string>(name, "*", 146, 239);
                if (isWildcard)
                {
                    found = entry;
                }
                else
                {
                    bool exact = MelmeTro.unauth_rst.StringsEqual<string, string>(GetCommonName(entry.Certificate), name, 719, 690);
                    if (exact)
                    {
                        found = entry;
                    }
                    else
                    {
                        bool partial = found == null && StringIndexer.Find<string, string>(GetCommonName(entry.Certificate), name, 587, 571) > -1;
                        if (partial)
                        {
                            found = entry;
                        }
                    }
                }

                bool sameBytes = BufferHelper.BytesEqual(encoded, GetEncodedCertificate(entry.Certificate));
                if (sameBytes)
                {
                    found = entry;
                }
            }

            byte[] keyBytes = SessionBase.EmptyBytes;
            object publicKey = null;
            string algorithm = "";
            bool hasCertificate = found != null && found.Certificate != null;
            if (hasCertificate)
            {
                publicKey = GetKeyData(found.Certificate);
                algorithm = GetPublicKeyAlgorithm(found.Certificate);
            }
            else
            {
                bool hasKey = ActiveKey != null;
                if (hasKey)
                {
                    publicKey = ActiveKey.GetKeyInstance();
                    bool isRsa = ActiveKey.GetKeyType() == 1;
                    if (isRsa)
                    {
                        algorithm = "RSA_RSA";
                    }
                    else
                    {
                        bool isDsa = ActiveKey.GetKeyType() == 2;
                        if (isDsa)
                        {
                            algorithm = "X957_DSA";
                        }
                        else
                        {
                            bool isEc = ActiveKey.GetKeyType() == 3;
                            if (isEc)
                            {
                                algorithm = "IdEcPublicKey";
                            }
                        }
                    }
                }
            }

            // Only an IPublicKey yields bytes; a null key or other type leaves keyBytes empty, and
            // an empty body may still be armored.
            bool isPublicKey = publicKey is IPublicKey;
            if (isPublicKey)
            {
                keyBytes = ((IPublicKey)publicKey).GetBytes();
            }

            bool isRsaText = MelmeTro.unauth_rst.StringsEqual<string, string>(algorithm, "RSA_RSA", 270, 371);
            if (isRsaText)
            {
                keyBytes = BufferHelper.ToPem(keyBytes, "RSA PUBLIC KEY");
            }
            else
            {
                bool isDsaText = MelmeTro.unauth_rst.StringsEqual<string, string>(algorithm, "X957_DSA", 303, 338);
                if (isDsaText)
                {
                    keyBytes = BufferHelper.ToPem(keyBytes, "DSA PUBLIC KEY");
                }
                else
                {
                    bool isEcText = MelmeTro.unauth_rst.StringsEqual<string, string>(algorithm, "IdEcPublicKey", 785, 876);
                    if (isEcText)
                    {
                        keyBytes = BufferHelper.ToPem(keyBytes, "EC PUBLIC KEY");
                    }
                }
            }

            return BufferHelper.BytesToString(keyBytes);
        }

        /// <summary>
        /// Exports ActiveKey's private parameters as PEM. The label comes from GetPoolSize, which
        /// equals the key type when a key is loaded. A missing key or any exception returns null.
        /// Parameters that are not IKeyProvider give empty bytes, and for an unknown type the bytes
        /// are returned unarmored.
        /// </summary>
        public virtual string GetSetting(string name, string value)
        {
            try
            {
                bool noKey = ActiveKey == null;
                if (noKey)
                {
                    return null;
                }

                IBytesSource privateKey = ActiveKey.GetKeyParams();
                byte[] keyBytes = SessionBase.EmptyBytes;
                bool isProvider = privateKey is IKeyProvider;
                if (isProvider)
                {
                    keyBytes = ((IKeyProvider)privateKey).GetBytes();
                }

                int keyType = this.GetPoolSize();
                switch (keyType)
                {
                    case 1:
                    {
                        keyBytes = BufferHelper.ToPem(keyBytes, "RSA PRIVATE KEY");
                        break;
                    }
                    case 2:
                    {
                        keyBytes = BufferHelper.ToPem(keyBytes, "DSA PRIVATE KEY");
                        break;
                    }
                    case 3:
                    {
                        keyBytes = BufferHelper.ToPem(keyBytes, "EC PRIVATE KEY");
                        break;
                    }
                }

                return BufferHelper.BytesToString(keyBytes);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// True only when a key is loaded and its GetKeyParams is non-null. Exceptions are
        /// swallowed and give false.
        /// </summary>
        public virtual bool HasSetting(string name)
        {
            try
            {
                bool noKey = ActiveKey == null;
                if (noKey)
                {
                    return false;
                }

                return ActiveKey.GetKeyParams() != null;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Always returns an empty string, whatever the name.
        /// </summary>
        public virtual string GetSettingText(string name)
        {
            return "";
        }

        /// <summary>
        /// Returns the key type of ActiveKey. Without a key it returns -1 when certificates exist
        /// and 0 when the store is empty.
        /// </summary>
        public virtual int GetPoolSize()
        {
            bool noKey = ActiveKey == null;
            int result;
            if (noKey)
            {
                bool hasEntries = Entries.GetCount() > 0;
                if (hasEntries)
                {
                    result = -1;
                }
                else
                {
                    result = 0;
                }
            }
            else
            {
                result = ActiveKey.GetKeyType();
            }

            return result;
        }

        /// <summary>
        /// Selects the entry whose name equals the alias; the last such entry wins, and the first
        /// entry is the fallback. The result starts with that certificate as PEM, followed by any
        /// issuers AddIssuerChain finds. An empty store returns an empty array.
        /// </summary>
        public virtual CertificateHolder[] GetTables(string alias)
        {
            EntryList chain = new EntryList();
            CertificateChoiceEncoder selected = null;
            for (int i = 0; i < Entries.GetCount(); i++)
            {
                CertificateEntry entry = (CertificateEntry)Entries.PeekItem(i);
                bool matches = MelmeTro.unauth_rst.StringsEqual<string, string>(entry.Name, alias, 687, 722);
                if (matches)
                {
                    selected = entry.Certificate;
                }
            }

            bool useFirst = selected == null && Entries.GetCount() > 0;
            if (useFirst)
            {
                selected = ((CertificateEntry)Entries.PeekItem(0)).Certificate;
            }

            bool hasSelected = selected != null;
            if (hasSelected)
            {
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(chain, new CertificateHolder(BufferHelper.ToPem(this.GetEncodedCertificate(selected), "CERTIFICATE")), 828, '\u032A');
                this.AddIssuerChain(selected, chain);
            }

            return (CertificateHolder[])chain.ToArray(typeof(CertificateHolder));
        }

        /// <summary>
        /// Follows issuers upward through Entries. It stops at a certificate whose subject equals
        /// its issuer, or when no entry both has a matching subject and passes the IsIssuedBy
        /// check. Only the first verified issuer is added before recursing.
        /// </summary>
        private void AddIssuerChain(CertificateChoiceEncoder certificate, EntryList chain)
        {
            string subject = GetCommonName(certificate);
            string issuer = this.GetSubjectName(certificate);
            bool selfSigned = MelmeTro.unauth_rst.StringsEqual<string, string>(subject, issuer, 184, 197);
            if (selfSigned)
            {
                return;
            }

            for (int i = 0; i < Entries.GetCount(); i++)
            {
                CertificateEntry entry = (CertificateEntry)Entries.PeekItem(i);
                string entrySubject = GetCommonName(entry.Certificate);
                bool isIssuer = MelmeTro.unauth_rst.StringsEqual<string, string>(issuer, entrySubject, 71, 58);
                if (isIssuer)
                {
                    CertificateHolder issuerCertificate = new CertificateHolder(BufferHelper.ToPem(this.GetEncodedCertificate(entry.Certificate), "CERTIFICATE"));
                    try
                    {
                        // A CryptographicException during verification skips that candidate, and
                        // the search continues with the next entry.
                        bool issued = CertificateKeyExtractor.IsIssuedBy(certificate.CertificateChoice, issuerCertificate);
                        if (issued)
                        {
                            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(chain, issuerCertificate, 312, '\u012E');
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
        /// Reports every entry to the manager as PEM, with the subject, the issuer (from
        /// GetSubjectName) and the padded serial hex, and passes false as the last argument.
        /// </summary>
        public virtual void SetHandler(CertificateManager manager)
        {
            for (int i = 0; i < Entries.GetCount(); i++)
            {
                CertificateChoiceEncoder certificate = ((CertificateEntry)Entries.PeekItem(i)).Certificate;
                manager.LogKeyEntry(BufferHelper.ToPem(this.GetEncodedCertificate(certificate), "CERTIFICATE"), GetCommonName(certificate), this.GetSubjectName(certificate), GetSerialHex(certificate), false);
            }
        }

        /// <summary>
        /// Like every remaining member below, always throws code 702.
        /// </summary>
        public virtual void OpenConnection(string ac, int ad, int af, int aj, CertificateHolder an, TableInfo2 ap, EntryList @as, string at, int av, string aw)
        {
            throw new OpmlException(702, "Functionality not available");
        }

        public virtual byte[] GetBytesFor(string name)
        {
            throw new OpmlException(702, "Functionality not available");
        }

        public virtual void Execute(string ac, string ad, string af, int aj)
        {
            throw new OpmlException(702, "Functionality not available");
        }

        public virtual void ExecuteBytes(byte[] ac, string ad, string af, int aj)
        {
            throw new OpmlException(702, "Functionality not available");
        }

        public virtual void OpenConnectionWithTimeout(string ac, int ad, int af, int aj, CertificateHolder an, TableInfo2 ap, EntryList @as, string at, int av, string aw)
        {
            throw new OpmlException(702, "Functionality not available");
        }

        public virtual string ExecuteLong(byte[] ac, long ad, int af, int aj, string an)
        {
            throw new OpmlException(702, "Functionality not available");
        }

        public virtual nint GetTimeout()
        {
            throw new OpmlException(702, "Functionality not available");
        }

        public virtual void SetLimit(nint value)
        {
            throw new OpmlException(702, "Functionality not available");
        }
	}

}

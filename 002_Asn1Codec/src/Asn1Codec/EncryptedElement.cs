/*
 * Parses XML Encryption elements, re-serializes them, locates them in a document and decrypts
 * their content. EncryptedElement holds the fields of one EncryptedData or EncryptedKey element:
 * BuildStructure fills them from XML, and WriteStartTag, WriteEndTag and WriteTo write them back
 * out. ElementFinder makes one event pass over a document and collects the full markup of each
 * EncryptedData and EncryptedKey element as text. EncryptedDataDecryptor makes a second pass,
 * pairing each EncryptedData with its parsed element and key. It feeds the CipherValue text to a
 * DecryptTransform and forwards the plaintext and all markup outside encrypted elements to an
 * XmlSecurityHandler.
 */
using System;

namespace Asn1Codec {
    /// <summary>
    /// One EncryptedData or EncryptedKey element held as text buffers. The same instance can be
    /// parsed from XML, written back, or cloned.
    /// </summary>
    internal sealed class EncryptedElement : XmlAlgorithmMapper, System.ICloneable {
        /// <summary>
        /// True means the element is an EncryptedKey, not an EncryptedData. BuildStructure sets it
        /// from its isKey argument, and every write method picks the element name and the key-only
        /// parts from it.
        /// </summary>
        public bool IsEncryptedData;

        public ByteBuffer3 ElementId = new ByteBuffer3();

        public ByteBuffer3 DigestAlgorithm = new ByteBuffer3();

        public ByteBuffer3 EncryptionAlgorithm = new ByteBuffer3();

        public ByteBuffer3 ElementType = new ByteBuffer3();

        public KeyInfoBuilder KeyInfo = new KeyInfoBuilder();

        public ByteBuffer3 CipherValue = new ByteBuffer3();

        public ByteBuffer3 MimeType = new ByteBuffer3();

        public ByteBuffer3 MaskGenerationFunction = new ByteBuffer3();

        public ByteBuffer3 OaepParams = new ByteBuffer3();

        /// <summary>
        /// URIs from the ReferenceList of an EncryptedKey, stored without their leading '#'.
        /// FindEncryptedKey matches EncryptedData Ids against them, and WriteEndTag puts the '#'
        /// back.
        /// </summary>
        public StringList DataReferences = new StringList();

        public ByteBuffer3 AdditionalData = new ByteBuffer3();

        /// <summary>
        /// The constructor resets the buffers, so a new instance starts as an empty EncryptedData.
        /// </summary>
        public EncryptedElement() {
            ResetDocument();
        }

        /// <summary>
        /// Empties the parsed fields and nested KeyInfo so the instance can be reused for another
        /// BuildStructure call. It also switches the kind back to EncryptedData.
        /// </summary>
        public override void ResetDocument() {
            ElementId.Clear();
            EncryptionAlgorithm.Clear();
            DigestAlgorithm.Clear();
            ElementType.Clear();
            CipherValue.Clear();
            AdditionalData.Clear();
            KeyInfo.ResetDocument();
            MaskGenerationFunction.Clear();
            OaepParams.Clear();
            DataReferences.Clear();
            IsEncryptedData = false;
        }

        /// <summary>
        /// Parses the XML into a DOM and copies each optional attribute or text node into its
        /// buffer by XPath under the root element. Absent nodes are not filled, so call
        /// ResetDocument first when reusing an instance. MimeType is read only for EncryptedData.
        /// DigestMethod, MGF and OAEPparams are read only for EncryptedKey.
        /// </summary>
        public void BuildStructure(string xml, bool isKey) {
            IsEncryptedData = isKey;
            // Holds the root XPath with a {0} slot, which each lookup below fills with a suffix.
            // For example, "/EncryptionMethod" gives "/EncryptedKey/EncryptionMethod".
            ByteBuffer3 rootPath = new ByteBuffer3();
            if (!isKey) {
                rootPath.Assign("/EncryptedData{0}");
            } else {
                rootPath.Assign("/EncryptedKey{0}");
            }
            // The DOM must be built before any XPath lookup, so SetBuildDom is called ahead of
            // WriteText.
            XmlParser parser = new XmlParser(null, new object());
            parser.SetBuildDom(true);
            parser.WriteText(xml);
            CopyOptionalString(parser, FormatWithOne(rootPath.GetText(), ""), "Id", ElementId);
            CopyOptionalString(parser, FormatWithOne(rootPath.GetText(), ""), "Type", ElementType);
            if (!isKey) {
                CopyOptionalString(parser, FormatWithOne(rootPath.GetText(), ""), "MimeType", MimeType);
            }
            CopyOptionalString(parser, FormatWithOne(rootPath.GetText(), "/EncryptionMethod"), "Algorithm", EncryptionAlgorithm);
            if (isKey) {
                CopyOptionalString(parser, FormatWithOne(rootPath.GetText(), "/EncryptionMethod/DigestMethod"), "Algorithm", DigestAlgorithm);
                CopyOptionalString(parser, FormatWithOne(rootPath.GetText(), "/EncryptionMethod/MGF"), "Algorithm", MaskGenerationFunction);
                CopyOptionalText(parser, FormatWithOne(rootPath.GetText(), "/EncryptionMethod/OAEPparams"), OaepParams);
            }
            // KeyInfo reads its own child element of the same root from the parsed DOM.
            KeyInfo.ParseKeyInfo(null, parser, xml, FormatWithOne(rootPath.GetText(), ""), null, false);
            CopyOptionalText(parser, FormatWithOne(rootPath.GetText(), "/CipherData/CipherValue"), CipherValue);
            // A ReferenceList is read only from an EncryptedKey. Its children are visited by
            // 1-based position, because GetNodeCount gives the child count after CheckXPath
            // selects the list.
            if (isKey && parser.HasXPathMatch("/EncryptedKey/ReferenceList/DataReference")) {
                parser.CheckXPath("/EncryptedKey/ReferenceList");
                int count = parser.GetNodeCount();
                for (int index = 0; index < count; index++) {
                    ByteBuffer3 uri = new ByteBuffer3();
                    // A DataReference without a URI attribute leaves the buffer empty, and it is
                    // skipped.
                    CopyOptionalString(parser, FormatWithIndex("/EncryptedKey/ReferenceList/[{0}]", index + 1), "URI", uri);
                    if (uri.GetLength() > 0) {
                        // The same-document prefix is stripped, so "#enc1" is stored as "enc1".
                        // That form is what an EncryptedData Id lookup compares against.
                        if (uri.CharAt(0) == '#') {
                            uri.RemoveStart(1);
                        }
                        DataReferences.Add(uri.GetText());
                    }
                }
            }
        }

        /// <summary>
        /// Writes everything up to and including the opening CipherData and CipherValue tags, so
        /// the caller appends the cipher text and then calls WriteEndTag. Id, Type and, for
        /// EncryptedData only, MimeType are written only when non-empty.
        /// </summary>
        public void WriteStartTag(ByteBuffer3 output) {
            ByteBuffer3 elementName = new ByteBuffer3();
            if (!IsEncryptedData) {
                elementName.Assign("EncryptedData");
            } else {
                elementName.Assign("EncryptedKey");
            }
            ByteBuffer3 idAttribute = new ByteBuffer3();
            if (ElementId.GetLength() > 0) {
                idAttribute.Assign(FormatWithOne("Id=\"{0}\" ", ElementId.GetText()));
            }
            ByteBuffer3 typeAttribute = new ByteBuffer3();
            if (ElementType.GetLength() > 0) {
                typeAttribute.Assign(FormatWithOne("Type=\"{0}\"", ElementType.GetText()));
            }
            // With ElementId "e1" this gives "<EncryptedData Id="e1" ". The Id text carries its
            // own trailing space, and the namespace declaration follows straight after.
            output.Append(FormatWithTwo("<{0} {1}", elementName.GetText(), idAttribute.GetText()));
            if (typeAttribute.GetLength() == 0) {
                output.Append(FormatWithOne("xmlns='{0}'", "http://www.w3.org/2001/04/xmlenc#"));
            } else {
                output.Append(FormatWithTwo("xmlns='{0}' {1}", "http://www.w3.org/2001/04/xmlenc#", typeAttribute.GetText()));
            }
            if (!IsEncryptedData && MimeType.GetLength() > 0) {
                output.Append(FormatWithOne(" MimeType=\"{0}\"", MimeType.GetText()));
            }
            output.Append(" >");
            // EncryptionMethod is left out entirely when no algorithm is set. An EncryptedKey gets
            // a full element that can hold digest, MGF and OAEP parameters. An EncryptedData gets
            // a self-closing element with only the Algorithm attribute.
            if (EncryptionAlgorithm.GetLength() > 0) {
                if (IsEncryptedData) {
                    ByteBuffer3 algorithm = new ByteBuffer3();
                    algorithm.Assign(EncryptionAlgorithm.GetText());
                    if (StartsWithText(algorithm.GetText(), RsaOaepMgf1pUri)) {
                        if (StartsWithText(DigestAlgorithm.GetText(), "") || StartsWithText(DigestAlgorithm.GetText(), "")) {
                            algorithm.Assign(RsaOaepUri);
                        }
                        if (MaskGenerationFunction.GetLength() > 0 && !StartsWithText(MaskGenerationFunction.GetText(), "")) {
                            algorithm.Assign(RsaOaepUri);
                        }
                    }
                    output.Append(FormatWithOne("<EncryptionMethod Algorithm=\"{0}\">", algorithm.GetText()));
                    // DigestMethod is written only when a digest is set and it does not start with
                    // Sha1DigestUri, so that digest is never written out explicitly.
                    if (DigestAlgorithm.GetLength() > 0 && !StartsWithText(DigestAlgorithm.GetText(), Sha1DigestUri)) {
                        output.Append(FormatWithTwo("<ds:DigestMethod xmlns:ds=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2000/09/xmldsig#", DigestAlgorithm.GetText()));
                    }
                    if (MaskGenerationFunction.GetLength() > 0 && !StartsWithText(MaskGenerationFunction.GetText(), "")) {
                        ByteBuffer3 mgf = new ByteBuffer3();
                        mgf.Assign(FormatWithTwo("<xenc11:MGF xmlns:xenc11=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2009/xmlenc11#", MaskGenerationFunction.GetText()));
                        output.Append(mgf.GetText());
                    }
                    // OAEPparams text is written as stored, with no re-encoding, mirroring how
                    // BuildStructure read it.
                    if (OaepParams.GetLength() > 0) {
                        output.Append(FormatWithOne("<OAEPparams>{0}</OAEPparams>", OaepParams.GetText()));
                    }
                    output.Append("</EncryptionMethod>");
                } else {
                    output.Append(FormatWithOne("<EncryptionMethod Algorithm='{0}'/>", EncryptionAlgorithm.GetText()));
                }
            }
            // KeyInfo goes between EncryptionMethod and CipherData. The true argument is passed
            // through to BuildKeyInfo unchanged.
            ByteBuffer3 keyInfo = new ByteBuffer3();
            KeyInfo.BuildKeyInfo(keyInfo, true);
            output.Append(keyInfo.GetText());
            // The CipherValue element is left open here. WriteEndTag must follow, or the output is
            // not well-formed.
            output.Append("<CipherData><CipherValue>");
        }

        /// <summary>
        /// Closes the CipherValue and CipherData opened by WriteStartTag, then the root element.
        /// For an EncryptedKey with references, it also writes the ReferenceList, adding '#' back
        /// to each stored URI.
        /// </summary>
        public void WriteEndTag(ByteBuffer3 output) {
            ByteBuffer3 elementName = new ByteBuffer3();
            if (!IsEncryptedData) {
                elementName.Assign("EncryptedData");
            } else {
                elementName.Assign("EncryptedKey");
            }
            output.Append("</CipherValue></CipherData>");
            if (IsEncryptedData && DataReferences.GetCount() > 0) {
                output.Append("<ReferenceList>");
                for (int index = 0; index < DataReferences.GetCount(); index++) {
                    output.Append(FormatWithOne("<DataReference URI=\"#{0}\" />", DataReferences.Get(index)));
                }
                output.Append("</ReferenceList>");
            }
            output.Append(FormatWithOne("</{0}>", elementName.GetText()));
        }

        /// <summary>
        /// Writes the whole element by putting the stored CipherValue text between the start and
        /// end parts.
        /// </summary>
        public void WriteTo(ByteBuffer3 output) {
            WriteStartTag(output);
            output.Append(CipherValue.GetText());
            WriteEndTag(output);
        }

        /// <summary>
        /// Builds a new instance and copies each value as text, so later edits to either object do
        /// not affect the other. The nested KeyInfo members are copied one at a time, including its
        /// IsParsed flag.
        /// </summary>
        public object Clone() {
            EncryptedElement copy = new EncryptedElement();
            copy.ElementId.Assign(ElementId.GetText());
            copy.EncryptionAlgorithm.Assign(EncryptionAlgorithm.GetText());
            copy.DigestAlgorithm.Assign(DigestAlgorithm.GetText());
            copy.MaskGenerationFunction.Assign(MaskGenerationFunction.GetText());
            copy.OaepParams.Assign(OaepParams.GetText());
            copy.ElementType.Assign(ElementType.GetText());
            copy.CipherValue.Assign(CipherValue.GetText());
            for (int index = 0; index < DataReferences.GetCount(); index++) {
                copy.DataReferences.Add(DataReferences.Get(index));
            }
            copy.AdditionalData.Assign(AdditionalData.GetText());
            copy.IsEncryptedData = IsEncryptedData;
            copy.KeyInfo.KeyInfoId.Assign(KeyInfo.KeyInfoId.GetText());
            copy.KeyInfo.KeyName.Assign(KeyInfo.KeyName.GetText());
            copy.KeyInfo.KeyValueXml.Assign(KeyInfo.KeyValueXml.GetText());
            copy.KeyInfo.X509Data.Assign(KeyInfo.X509Data.GetText());
            copy.KeyInfo.RetrievalType.Assign(KeyInfo.RetrievalType.GetText());
            copy.KeyInfo.RetrievalUri.Assign(KeyInfo.RetrievalUri.GetText());
            copy.KeyInfo.TransformAlgorithms.Assign(KeyInfo.TransformAlgorithms.GetText());
            copy.KeyInfo.PendingXml.Assign(KeyInfo.PendingXml.GetText());
            copy.KeyInfo.ExtraXml.Assign(KeyInfo.ExtraXml.GetText());
            copy.KeyInfo.IsParsed = KeyInfo.IsParsed;
            return copy;
        }
    }

    internal sealed partial class ElementFinder : NamespaceXmlWriter {
        /// <summary>
        /// The Store buffer in this context gathers EncryptedData markup, and its IsOpen flag is
        /// reset before each pass.
        /// </summary>
        private ElGamalAlgorithmBase.KeyContext context;

        /// <summary>
        /// Clears all buffers and flags, runs the event pass through Flush2, then copies out the
        /// collected markup. NamespaceBuffer supplies the EncryptedData strings and PrefixBuffer
        /// the EncryptedKey strings. Each found element is logged, numbered from 0. WriteSpan is
        /// called with 0 before the pass and 100 after it.
        /// </summary>
        public void FindElements(StringList dataElements, StringList keyElements) {
            ReportWarning("Finding all <EncryptedData> and <EncryptedKey> elements.");
            context.Store.Clear();
            Buffer3.Clear();
            NamespaceBuffer.Clear();
            PrefixBuffer.Clear();
            this.IsNamespaced = false;
            IsPending = false;
            context.IsOpen = false;
            dataElements.Clear();
            keyElements.Clear();
            WriteSpan(0, 0);
            ((XmlOutputWriter)this).Flush2();
            WriteSpan(100, 0);
            ReportWarning(FormatWithIndex("Found {0} <EncryptedData> elements.", NamespaceBuffer.GetCount()));
            for (int index = 0; index < NamespaceBuffer.GetCount(); index++) {
                dataElements.Add(NamespaceBuffer.Get(index));
                ReportWarning(FormatWithIndex("Encrypted Data {0}:", index));
                ReportWarning(NamespaceBuffer.Get(index));
            }
            ReportWarning(FormatWithIndex("Found {0} <EncryptedKey> elements.", PrefixBuffer.GetCount()));
            for (int index = 0; index < PrefixBuffer.GetCount(); index++) {
                keyElements.Add(PrefixBuffer.Get(index));
                ReportWarning(FormatWithIndex("Encrypted Key {0}:", index));
                ReportWarning(PrefixBuffer.Get(index));
            }
            ReportWarning("Finished finding all <EncryptedData> and <EncryptedKey> elements.");
        }

        /// <summary>
        /// Event 1 opens and event 2 closes an element, as the element-name checks show.
        /// IsNamespaced is true inside an EncryptedData and IsPending inside an EncryptedKey. While
        /// a flag is set, each event's text goes into that element's buffer, and the closing tag
        /// moves the finished markup into its list.
        /// </summary>
        protected internal override void DispatchEvent(int eventType, string text, string prefix, string name, string namespaceUri) {
            WriteLong(BufferHelper.ToUtf8Bytes(text).Length, 0);
            // Close tags are checked first so the closing text is added before the buffer is saved
            // and cleared. After that the element's flag is false, and the fall-through code below
            // does not append the text a second time.
            if (eventType == 2) {
                if (IsNamespaceDeclared(name, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#")) {
                    IsNamespaced = false;
                    context.Store.Append(text);
                    NamespaceBuffer.Add(context.Store.GetText());
                    context.Store.Clear();
                    return;
                }
                if (IsNamespaceDeclared(name, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#")) {
                    IsPending = false;
                    Buffer3.Append(text);
                    PrefixBuffer.Add(Buffer3.GetText());
                    Buffer3.Clear();
                    // An EncryptedKey nested in an EncryptedData is also kept in the data markup,
                    // so the stored EncryptedData string stays complete.
                    if (IsNamespaced) {
                        context.Store.Append(text);
                    }
                    return;
                }
            }
            // A start tag of either element sets its flag and records the tag, then returns, so
            // the generic append below does not add it twice. An EncryptedKey start inside an
            // EncryptedData is written to both buffers.
            if (eventType == 1) {
                bool isData = IsNamespaceDeclared(name, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
                bool isKey = IsNamespaceDeclared(name, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
                if (isData) {
                    IsNamespaced = true;
                    context.Store.Append(text);
                }
                if (isKey) {
                    IsPending = true;
                    Buffer3.Append(text);
                    if (IsNamespaced) {
                        context.Store.Append(text);
                    }
                }
                if (isData || isKey) {
                    return;
                }
            }
            // The current element name comes from the writer only when it is a NameMatchSet.
            // Otherwise it is empty, and no CipherValue match is found.
            dynamic writer = GetWriter();
            dynamic elementName = writer is NameMatchSet ? (writer as NameMatchSet).GetText() : "";
            // The text of an EncryptedData's own CipherValue is left out of the stored data
            // markup. CipherValue text inside a nested EncryptedKey is still kept, because
            // IsPending excludes it from this test.
            bool isDataCipherValue = IsNamespaced && !IsPending && eventType == 0 && IsNamespaceDeclared(elementName, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
            if (IsNamespaced && !isDataCipherValue) {
                context.Store.Append(text);
            }
            // Every event while inside an EncryptedKey goes into its buffer. For a key nested in
            // data, the line above has already added the same text to the data buffer.
            if (IsPending) {
                Buffer3.Append(text);
            }
        }
    }

    /// <summary>
    /// Receives the results of decryption. EncryptedDataDecryptor calls SetAlgorithm, SetMimeType,
    /// NotifyStoreText, WriteRaw and CloseOutput on it. The base versions here do nothing or return
    /// fixed defaults, so a subclass overrides the ones it needs.
    /// </summary>
    internal class XmlSecurityHandler : XmlTransform, IEncryptionOptions {
        internal XmlSecurityHandler Parent;
        internal EntryList Output;
        internal bool IsFinal = false;
        internal int Depth3 = 0;
        internal ByteBuffer3 Label;
        internal EncryptionWriter Owner;
        internal ByteBuffer3 Tag;
        internal StringList Children;
        internal StringList Items;
        internal ByteBuffer3 Marker;
        internal EntryList Writer3;
        internal EntryList Reader;
        internal EntryList Dispatcher;
        internal IEncryptionListener Builder;

        public XmlSecurityHandler() : this(null, new object()) {
        }

        public XmlSecurityHandler(object owner, object syncRoot) : base(owner, syncRoot) {
        }

        public virtual void NotifyStoreText(string id, int kind, string mimeType) {}

        public virtual void SetAlgorithm(string algorithm) {}

        /// <summary>
        /// Returns TripleDesName unless a subclass overrides it.
        /// </summary>
        public virtual string GetName() {
            dynamic name = TripleDesName;
            return name as string;
        }

        public virtual void SetFlag(bool value) {}

        public virtual bool GetFlag() {
            return false;
        }

        public virtual void SetMimeType(string mimeType) {}

        public virtual string GetMimeType() {
            dynamic mimeType = "";
            return mimeType as string;
        }

        public virtual void SetPath(string path) {}

        public virtual string GetPath() {
            dynamic path = "";
            return path as string;
        }
    }

    /// <summary>
    /// Shared state for the decrypt transform: the cipher objects, the input and output byte
    /// buffers, and the algorithm name that the two checks below test.
    /// </summary>
    internal class CipherBase2 : XmlAlgorithmMapper {
        internal PlainStream aesCipher;
        internal ByteBuffer4 inputBuffer;
        internal ByteBuffer4 outputBuffer;
        internal ByteBuffer3 resultData;
        internal PlainStream rsaCipher;
        internal ByteBuffer3 scratch;
        protected internal ByteBuffer3 algorithmName = new ByteBuffer3();

        public CipherBase2() : this(null, new object()) {
        }

        public CipherBase2(object owner, object syncRoot) : base(owner, syncRoot) {
        }

        /// <summary>
        /// True for the three AES names and, through IsWindowsPlatform, for the three AES-GCM
        /// names. Every branch in DecryptTransform uses it to choose the AES cipher object.
        /// </summary>
        protected internal bool IsPreserveWhitespace() {
            return StartsWithText(algorithmName.GetText(), Aes128Name) || StartsWithText(algorithmName.GetText(), Aes192Name) || StartsWithText(algorithmName.GetText(), Aes256Name) || IsWindowsPlatform();
        }

        /// <summary>
        /// True only for the AES-GCM names. Start uses it to switch to a 12-byte IV and an
        /// authentication tag.
        /// </summary>
        protected internal bool IsWindowsPlatform() {
            return StartsWithText(algorithmName.GetText(), Aes128GcmName) || StartsWithText(algorithmName.GetText(), Aes192GcmName) || StartsWithText(algorithmName.GetText(), Aes256GcmName);
        }
    }

    /// <summary>
    /// Decrypts cipher text that arrives in pieces, or from a stream. The first ivLength bytes are
    /// the IV, and the rest is decrypted by the cipher object that Start chose for the algorithm.
    /// </summary>
    internal sealed class DecryptTransform : CipherBase2 {
        private const int StateReadingIv = 0;
        private const int StateDecrypting = 1;
        private int ivLength;
        private SafeContentsSequence.SafeBagEntry state;

        /// <summary>
        /// Start must be called before AppendText, TransformStream or GetWriter. It stores the
        /// output target, resets the buffers, and puts the state back to reading the IV. Then it
        /// builds one cipher object from the algorithm name: AES (16-byte IV, or 12-byte with a
        /// 128-bit tag for GCM), DesName (8-byte IV), or a fallback (8-byte IV).
        /// </summary>
        public void Start(NamespaceXmlWriter target, ByteBuffer4 key, string algorithm) {
            state.bagValue = target;
            resultData.Clear();
            if (target != null) {
                SetWriter(((XmlAlgorithmMapper)target).GetWriter());
            }
            algorithmName.Assign(algorithm);
            outputBuffer.Reset();
            state.bagKey.Clear();
            ReportWarning("Starting to decrypt data.");
            ReportWarning(FormatWithOne("Algorithm: {0}.", algorithm));
            state.bagOffset = StateReadingIv;
            if (IsPreserveWhitespace()) {
                aesCipher = new PlainStream(null, new object());
                // The key size defaults to 128 and is raised when the name matches the 192 or 256
                // AES names. An AES-256 name therefore gives 256.
                int keySize = 128;
                if (MatchesPattern(algorithmName.GetText(), Aes192Name)) {
                    keySize = 192;
                }
                if (MatchesPattern(algorithmName.GetText(), Aes256Name)) {
                    keySize = 256;
                }
                aesCipher.SetKeySize(keySize);
                aesCipher.SetKey(key.ToArray());
                ivLength = 16;
                // The GCM names also pass the AES check, so they first take the AES setup and then
                // switch IV length, tag and cipher mode here.
                if (IsWindowsPlatform()) {
                    ivLength = 12;
                    aesCipher.SetIncludeAuthTag(true);
                    aesCipher.SetAuthTagLength(128);
                    aesCipher.SetCipherMode(6);
                }
            } else if (XmlAlgorithmMapper.StartsWithText(algorithmName.GetText(), DesName)) {
                state.bagAttributes = new ConsoleOutput(null, new object());
                state.bagAttributes.SetKey(key.ToArray());
                ivLength = 8;
            } else {
                state.bagType = new ByteValue(null, new object());
                state.bagType.SetKey(key.ToArray());
                ivLength = 8;
            }
        }

        /// <summary>
        /// Turns the text into bytes with TextCodec2, adds them to the pending input, and processes
        /// it as a non-final piece. Output may lag behind input until GetWriter flushes it.
        /// </summary>
        public void AppendText(string text) {
            dynamic codec = new TextCodec2(null, SyncRoot);
            codec.SetOutputBytes(BufferHelper.ToBytes(text));
            codec.SetProgressState(1);
            codec.Encode();
            inputBuffer.Append(codec.GetInputBytes());
            ProcessPending(false);
        }

        /// <summary>
        /// Stream alternative to AppendText. It reads exactly ivLength IV bytes from the input,
        /// then lets the chosen cipher decrypt the rest of the stream straight into the output.
        /// </summary>
        public void TransformStream(StreamAdapter input, StreamAdapter output) {
            byte[] iv = new byte[ivLength];
            int read = input.Read(iv);
            // A short first read means the IV is incomplete, so decryption is not attempted.
            if (read != iv.Length) {
                throw new OpmlException("Can not read IV");
            }
            if (IsPreserveWhitespace()) {
                aesCipher.SetResult(iv);
                aesCipher.SetInputStream(input);
                aesCipher.SetOutputStreamTarget(output);
                aesCipher.DecryptStream();
            } else if (XmlAlgorithmMapper.StartsWithText(algorithmName.GetText(), DesName)) {
                state.bagAttributes.SetResult(iv);
                state.bagAttributes.SetInputStream(input);
                state.bagAttributes.SetOutputStreamTarget(output);
                state.bagAttributes.DecryptStream();
            } else {
                state.bagType.SetResult(iv);
                state.bagType.SetInputStream(input);
                state.bagType.SetOutputStreamTarget(output);
                state.bagType.DecryptStream();
            }
        }

        /// <summary>
        /// Ends a decryption. It flushes the remaining input as the final piece, then logs the text
        /// that LogDecryptedBytes gathered, which is empty unless the log level is 3.
        /// </summary>
        public void GetWriter() {
            ProcessPending(true);
            ReportWarning("Decrypting finished.");
            ReportError(FormatWithOne("Decrypt result: {0}", state.bagKey.GetText()));
        }

        /// <summary>
        /// Returns the plaintext gathered when Start was given no target.
        /// </summary>
        public string JoinNames() {
            dynamic result = resultData.GetText();
            return result as string;
        }

        /// <summary>
        /// Takes all pending input as one chunk. In the IV state it fills the IV buffer first and
        /// decrypts only what is left after the IV is complete. In the decrypting state it passes
        /// the whole chunk through.
        /// </summary>
        private void ProcessPending(bool isFinal) {
            int pending = inputBuffer.GetLength();
            ByteBuffer4 chunk = new ByteBuffer4();
            chunk.CopyFrom(inputBuffer.ToArray(), pending);
            // The pending input is consumed here, so each byte reaches the cipher once, even
            // across several AppendText calls.
            SetStateOrClear(inputBuffer, pending);
            switch (state.bagOffset) {
            case StateReadingIv: {
                // The chunk is cut to the IV bytes still missing. With a 16-byte IV, 10 bytes held
                // and a 30-byte chunk, take is 6, and the other 24 bytes are decrypted straight
                // away.
                int take = chunk.GetLength() > ivLength - outputBuffer.GetLength() ? ivLength - outputBuffer.GetLength() : chunk.GetLength();
                if (take > 0) {
                    outputBuffer.AppendRange(chunk.ToArray(), take);
                    SetStateOrClear(chunk, take);
                }
                // Until the IV is complete, nothing is decrypted, and the bytes wait in
                // outputBuffer for the next call.
                if (outputBuffer.GetLength() == ivLength) {
                    SetIv(outputBuffer.ToArray());
                    state.bagOffset = StateDecrypting;
                    DecryptChunk(chunk.ToArray(), isFinal);
                }
                break;
            }
            case StateDecrypting: {
                DecryptChunk(chunk.ToArray(), isFinal);
                break;
            }
            }
        }

        /// <summary>
        /// Hands the IV to whichever cipher object Start created, using the same algorithm tests.
        /// </summary>
        private void SetIv(byte[] iv) {
            if (IsPreserveWhitespace()) {
                aesCipher.SetResult(iv);
            } else if (XmlAlgorithmMapper.StartsWithText(algorithmName.GetText(), DesName)) {
                state.bagAttributes.SetResult(iv);
            } else {
                state.bagType.SetResult(iv);
            }
        }

        /// <summary>
        /// Decrypts one chunk with the chosen cipher, passing isFinal through. Output goes to the
        /// target's WriteRaw with kind 0 when a target was given, and to resultData otherwise. An
        /// empty result writes nothing.
        /// </summary>
        private void DecryptChunk(byte[] data, bool isFinal) {
            dynamic decrypted = new byte[0];
            if (IsPreserveWhitespace()) {
                decrypted = aesCipher.DecryptBytes(data, isFinal);
            } else if (XmlAlgorithmMapper.StartsWithText(algorithmName.GetText(), DesName)) {
                decrypted = state.bagAttributes.DecryptBytes(data, isFinal);
            } else {
                decrypted = state.bagType.DecryptBytes(data, isFinal);
            }
            if (decrypted.Length > 0) {
                LogDecryptedBytes((decrypted as byte[]));
                if (state.bagValue != null) {
                    state.bagValue.WriteRaw(0, BufferHelper.ToText(decrypted as byte[]));
                } else {
                    resultData.Append(BufferHelper.ToText(decrypted as byte[]));
                }
            }
        }

        /// <summary>
        /// Plaintext is gathered for logging only when the writer exists and its log level is 3.
        /// </summary>
        private void LogDecryptedBytes(byte[] data) {
            if (base.GetWriter() != null && base.GetWriter().GetLogLevel() == 3) {
                state.bagKey.Append(BufferHelper.ToText(data));
            }
        }
    }

    internal sealed partial class EncryptedDataDecryptor : NamespaceXmlWriter {
        /// <summary>
        /// Receives the EncryptedData and EncryptedKey lists parsed earlier and replays the
        /// document. Content inside encrypted elements is swallowed, and the decrypted plaintext is
        /// written in its place. The cursor tracks which data and key entries were used, and
        /// whether the pass is inside an EncryptedData.
        /// </summary>
        private XmlSecurityHandler handler;
        private EntryList dataElements;
        private ByteBuffer4 symmetricKey;
        private CertificateHolder certificate;
        private bool insideEncryptedKey;
        private DecryptTransform decryptor;
        private dbops.DB2DataAccess.ColumnContext cursor;

        /// <summary>
        /// Stores the handler, the parsed lists, the fallback key and the certificate, resets the
        /// cursor so both ordinals start at -1, then runs the event pass. The handler must be set
        /// before the pass, because WriteRaw forwards everything to it.
        /// </summary>
        public void Decrypt(XmlSecurityHandler target, EntryList dataItems, EntryList keyItems, ByteBuffer4 key, CertificateHolder cert) {
            handler = target;
            dataElements = dataItems;
            cursor.Column = keyItems;
            symmetricKey = key;
            certificate = cert;
            cursor.Ordinal = -1;
            cursor.Size = -1;
            insideEncryptedKey = false;
            cursor.IsKey = false;
            IsDeclared = false;
            cursor.Metadata.Clear();
            ReportWarning("Starting to decrypt EncryptedData content.");
            ((XmlOutputWriter)this).Flush2();
            ReportWarning("EncryptedData content decrypted.");
            ReportDecryptedXml();
        }

        private void ReportDecryptedXml() {
            cursor.Metadata.Clear();
            ReportError("Decrypted XML:");
            ReportError(cursor.Metadata.GetText());
        }

        /// <summary>
        /// An EncryptedData start tag begins decryption and its end tag finishes it. Text is passed
        /// to the decryptor only inside that element's own CipherValue, not one inside an
        /// EncryptedKey. Events inside either element are not forwarded to the base writer.
        /// </summary>
        protected internal override void DispatchEvent(int eventType, string text, string prefix, string name, string namespaceUri) {
            bool handled = false;
            if (eventType == 1) {
                if (IsNamespaceDeclared(name, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#")) {
                    insideEncryptedKey = true;
                }
                if (IsNamespaceDeclared(name, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#")) {
                    cursor.IsKey = true;
                    ReportWarning("Found EncryptedData element start tag, starting to decrypt.");
                    BeginDecrypt();
                }
                // IsDeclared marks being inside the data's own CipherValue, so cipher text from a
                // nested EncryptedKey never reaches the decryptor.
                if (IsNamespaceDeclared(name, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") && cursor.IsKey && !insideEncryptedKey) {
                    IsDeclared = true;
                }
            }
            if (eventType == 0 && IsDeclared) {
                AppendCipherText(text);
            }
            // The test comes after the start-tag checks and before the end-tag checks. So the
            // EncryptedData and EncryptedKey start and end tags are both swallowed, since their
            // flags are still set at this point.
            if (insideEncryptedKey || cursor.IsKey) {
                handled = true;
            }
            if (eventType == 2) {
                if (IsNamespaceDeclared(name, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#")) {
                    insideEncryptedKey = false;
                }
                if (IsNamespaceDeclared(name, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#")) {
                    cursor.IsKey = false;
                    EndDecrypt();
                    ReportWarning("Found EncryptedData element end tag, decrypt succeeded.");
                }
                if (IsNamespaceDeclared(name, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") && cursor.IsKey && !insideEncryptedKey) {
                    IsDeclared = false;
                }
            }
            if (handled) {
                return;
            }
            base.DispatchEvent(eventType, text, prefix, name, namespaceUri);
        }

        /// <summary>
        /// Finds the parsed EncryptedData for the current start tag, then its EncryptedKey, and
        /// tells the handler the algorithm, key name and element details. Without an EncryptedKey,
        /// the symmetric key given to Decrypt is used. Otherwise the key's CipherValue is decoded
        /// and processed with the certificate to recover the symmetric key.
        /// </summary>
        private void BeginDecrypt() {
            dynamic id = new ByteBuffer3();
            id.Assign(FindAttribute("Id"));
            dynamic data = FindEncryptedData(id.GetText());
            dynamic encryptedKey = FindEncryptedKey(data.ElementId.GetText());
            dynamic algorithm = ParseInteger(data.EncryptionAlgorithm.GetText());
            dynamic digestName = new ByteBuffer3();
            // The digest name comes only from an EncryptedKey. When it stays empty, SHA1 is used
            // further down.
            if (encryptedKey != null) {
                MapDigestUriToName(encryptedKey.DigestAlgorithm.GetText(), digestName);
            }
            ReportWarning(FormatWithOne("Algorithm: {0}", algorithm as string));
            ReportWarning(FormatWithOne("DigestMethod Algorithm: {0}", digestName.GetText()));
            handler.SetAlgorithm(algorithm as string);
            if (encryptedKey != null) {
                handler.SetMimeType(encryptedKey.KeyInfo.KeyName.GetText());
            } else if (data.KeyInfo.KeyName.GetLength() > 0) {
                handler.SetMimeType(data.KeyInfo.KeyName.GetText());
            }
            handler.NotifyStoreText(data.ElementId.GetText(), GetElementKind(data.ElementType.GetText()), data.MimeType.GetText());
            if (encryptedKey == null) {
                decryptor.Start(this, symmetricKey, algorithm as string);
                return;
            }
            dynamic key = new ByteBuffer4();
            dynamic cipherValue = new ByteBuffer4();
            bool useOaep = false;
            cipherValue.SetText(encryptedKey.CipherValue.GetText());
            cipherValue.Decode();
            // OAEP is chosen when the key algorithm matches either RSA-OAEP URI exactly. For any
            // other algorithm, no MGF or OAEP parameters are set.
            if (CompareStrings(RsaOaepMgf1pUri, encryptedKey.EncryptionAlgorithm.GetText()) == 0 || CompareStrings(RsaOaepUri, encryptedKey.EncryptionAlgorithm.GetText()) == 0) {
                ReportWarning("Using OAEP.");
                useOaep = true;
            }
            dynamic processor = new CmsProcessor(null, new object());
            ReportWarning("Starting to decrypt SymmetricKey using input Cert. Algorithm: RSA.");
            processor.SetUseOaep(useOaep);
            if (useOaep) {
                dynamic mgfName = new ByteBuffer3();
                MapMgf1UriToName(encryptedKey.MaskGenerationFunction.GetText(), mgfName);
                // An MGF URI that does not map to a name falls back to the mgf1sha1 mapping.
                if (mgfName.GetLength() == 0) {
                    MapMgf1UriToName("http://www.w3.org/2009/xmlenc11#mgf1sha1", mgfName);
                }
                processor.SetHashAlgorithm(mgfName.GetText());
                // Stored OAEPparams are decoded and then re-encoded with AppendBase64 before they
                // reach the processor.
                if (encryptedKey.OaepParams.GetLength() > 0) {
                    dynamic oaepParams = new ByteBuffer3();
                    dynamic encodedParams = new ByteBuffer3();
                    oaepParams.Append(encryptedKey.OaepParams.GetText());
                    oaepParams.Decode();
                    SignatureCryptoHelper.AppendBase64(oaepParams.ToArray(), oaepParams.GetLength(), encodedParams);
                    processor.SetOaepParams(encodedParams.GetText());
                }
            }
            processor.SetContent(cipherValue.ToArray());
            if (digestName.GetLength() > 0) {
                processor.SetEncoding(GetDigestKind(digestName.GetText()));
            } else {
                processor.SetEncoding(GetDigestKind("SHA1"));
            }
            processor.SetSigningCertificate(certificate);
            // The bytes returned by GetError after Encrypt become the symmetric key given to the
            // decryptor.
            processor.Encrypt();
            key.CopyFrom(processor.GetError());
            ReportWarning("SymmetricKey decrypted.");
            decryptor.Start(this, key, algorithm as string);
        }

        private void EndDecrypt() {
            decryptor.GetWriter();
        }

        private void AppendCipherText(string text) {
            decryptor.AppendText(text);
        }

        /// <summary>
        /// Looks for a data entry whose Id equals the given non-empty id. Otherwise, including when
        /// an id is given but does not match, it takes the entry after the last one used. For
        /// example, with Ordinal at -1, the first Id-less element gets entry 0. It returns null
        /// when the list is used up.
        /// </summary>
        private EncryptedElement FindEncryptedData(string id) {
            for (int index = 0; index < dataElements.GetCount(); index++) {
                dynamic element = dataElements.PeekItem(index);
                if (CountChars(id) <= 0 || CompareStrings(id, element.ElementId.GetText()) != 0) {
                    continue;
                }
                cursor.Ordinal = index;
                return element as EncryptedElement;
            }
            if (cursor.Ordinal + 1 < dataElements.GetCount()) {
                dynamic next = cursor.Ordinal + 1;
                cursor.Ordinal = next;
                return dataElements.PeekItem(cursor.Ordinal) as EncryptedElement;
            }
            return null;
        }

        /// <summary>
        /// An EncryptedData without an Id takes the next unused key in order. Otherwise it takes
        /// the first key whose DataReferences list holds that Id, which is why the '#' was stripped
        /// when the references were parsed. It returns null when none applies.
        /// </summary>
        private EncryptedElement FindEncryptedKey(string dataId) {
            if (CountChars(dataId) == 0) {
                if (cursor.Size + 1 >= cursor.Column.GetCount()) {
                    return null;
                }
                dynamic next = cursor.Size + 1;
                cursor.Size = next;
                return cursor.Column.PeekItem(cursor.Size) as EncryptedElement;
            }
            for (int index = 0; index < cursor.Column.GetCount(); index++) {
                dynamic element = cursor.Column.PeekItem(index);
                if (element.DataReferences.IndexOf(dataId) != -1) {
                    return element as EncryptedElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Closes this writer first, then the handler, so output is closed on both.
        /// </summary>
        protected internal override void CloseOutput() {
            base.CloseOutput();
            handler.CloseOutput();
        }

        /// <summary>
        /// Every output, from the base writer and from the decryptor, goes to the handler. At log
        /// level 3 it is also copied into the cursor's metadata buffer.
        /// </summary>
        protected internal override void WriteRaw(int kind, string text) {
            if (((XmlAlgorithmMapper)this).GetWriter() != null && ((XmlAlgorithmMapper)this).GetWriter().GetLogLevel() == 3) {
                cursor.Metadata.Append(text);
            }
            handler.WriteRaw(kind, text);
        }
    }
}

/*
 * Models XML Encryption EncryptedData and EncryptedKey elements, reads them from markup and writes
 * them back out. It also finds every such element in a document and decrypts EncryptedData content
 * while the document streams through an XML writer. EncryptedItem holds one element's fields.
 * ElementFinder collects the raw markup of each encrypted element. DecryptionProcessor matches
 * each EncryptedData start tag to a data item and an optional key item, and hands that element's
 * CipherValue text to SymmetricDecryptor. SymmetricDecryptor gathers the IV from the first bytes,
 * decrypts the rest and sends the plaintext back through the processor's WriteRawText to its
 * KeyInfoHandler.
 */
using System;


namespace Asn1Codec {
/// <summary>
/// One EncryptedData or EncryptedKey element. IsEncryptedKey chooses which element name is read and
/// written. Digest, MGF, OAEPparams and ReferenceList are handled only when it is true.
/// </summary>
internal sealed class EncryptedItem : XmlAlgorithmMapper, System.ICloneable {
public bool IsEncryptedKey;
public ByteBuffer2 Id = new ByteBuffer2();
public ByteBuffer2 DigestAlgorithm = new ByteBuffer2();
public ByteBuffer2 EncryptionAlgorithm = new ByteBuffer2();
public ByteBuffer2 Type = new ByteBuffer2();
public KeyInfoBuilder KeyInfo = new KeyInfoBuilder();
public ByteBuffer2 CipherValue = new ByteBuffer2();
public ByteBuffer2 MimeType = new ByteBuffer2();
public ByteBuffer2 MgfAlgorithm = new ByteBuffer2();
public ByteBuffer2 OaepParams = new ByteBuffer2();
public StringList ReferenceUris = new StringList();
public ByteBuffer2 KeyName = new ByteBuffer2();
/// <summary>
/// Reset runs in the constructor, so a new item starts in the same state as a reused one.
/// </summary>
public EncryptedItem() : base() {
this.Reset();
}
/// <summary>
/// Afterwards IsEncryptedKey is false, so a reused item writes as EncryptedData until BuildElement
/// or a caller sets it again.
/// </summary>
public override void Reset() {
this.Id.K();
this.EncryptionAlgorithm.K();
this.DigestAlgorithm.K();
this.Type.K();
this.CipherValue.K();
this.KeyName.K();
this.KeyInfo.Reset();
this.MgfAlgorithm.K();
this.OaepParams.K();
this.ReferenceUris.K();
this.IsEncryptedKey = false;
}
/// <summary>
/// isKey must match the element actually present in xml, because every lookup path starts at
/// /EncryptedKey or /EncryptedData. The root keeps a {0} placeholder and is passed to jH with a
/// suffix for each lookup. An empty suffix serves the root's own attributes, and a suffix such as
/// /EncryptionMethod serves a child element.
/// </summary>
public void BuildElement(string xml, bool isKey) {
this.IsEncryptedKey = isKey;
object rootPath = new ByteBuffer2();
if (isKey) {
(((ByteBuffer2)rootPath) as ByteBuffer2).i("/EncryptedKey{0}");
}
else {
((ByteBuffer2)rootPath).i("/EncryptedData{0}");
}
// DOM building is switched on before xml is handed to the parser, ahead of all the path lookups
// below.
SessionBase parser = new MarkupParser(null, new object());
((object)parser as MarkupParser).SetBuildDom(true);
((object)parser as MarkupParser).WriteName(xml);
this.X(((MarkupParser)(object)parser), this.jH((((ByteBuffer2)rootPath) as ByteBuffer2).Q(), ""), "Id", this.Id);
this.X(((MarkupParser)(object)parser), this.jH((((ByteBuffer2)rootPath)).Q(), ""), "Type", this.Type);
// MimeType is read only for EncryptedData and is written only for it in WriteStartTag.
if (!isKey) {
this.X(((object)parser as MarkupParser), this.jH((((ByteBuffer2)rootPath) as ByteBuffer2).Q(), ""), "MimeType", this.MimeType);
}
this.X(((object)parser as MarkupParser), this.jH((((ByteBuffer2)rootPath) as ByteBuffer2).Q(), "/EncryptionMethod"), "Algorithm", this.EncryptionAlgorithm);
// DigestMethod and MGF are read as Algorithm attributes under EncryptionMethod. OAEPparams goes
// through t with no attribute name.
if (isKey) {
this.X(((object)parser as MarkupParser), this.jH((((ByteBuffer2)rootPath)).Q(), "/EncryptionMethod/DigestMethod"), "Algorithm", this.DigestAlgorithm);
this.X(((MarkupParser)(object)parser), this.jH((((ByteBuffer2)rootPath)).Q(), "/EncryptionMethod/MGF"), "Algorithm", this.MgfAlgorithm);
this.t(((object)parser as MarkupParser), this.jH((((ByteBuffer2)rootPath)).Q(), "/EncryptionMethod/OAEPparams"), this.OaepParams);
}
// KeyInfo is parsed from the same parser and root, so its lookups see the same document.
this.KeyInfo.ParseKeyInfo(null, ((MarkupParser)(object)parser), xml, this.jH((((ByteBuffer2)rootPath)).Q(), ""), null, false);
this.t(((MarkupParser)(object)parser), this.jH((((ByteBuffer2)rootPath) as ByteBuffer2).Q(), "/CipherData/CipherValue"), this.CipherValue);
// The ReferenceList path is absolute rather than built from the root template, which is valid
// because this branch runs only when isKey is true.
if (isKey && ((object)parser as MarkupParser).HasXPathNode("/EncryptedKey/ReferenceList/DataReference")) {
((MarkupParser)(object)parser).ValidateXPath("/EncryptedKey/ReferenceList");
// The count comes from the parser right after ValidateXPath on ReferenceList. Children are then
// addressed 1-based, from [1] up to [count].
int count = ((MarkupParser)(object)parser).GetNodeIndex();
int index = 0;
while (index < count) {
object uri = new ByteBuffer2();
this.X(((MarkupParser)(object)parser), this.jS("/EncryptedKey/ReferenceList/[{0}]", index + 1), "URI", ((ByteBuffer2)uri));
// Empty URIs are skipped. A URI starting with '#' gets jO(1) applied before it is stored, and
// WriteEndTag writes each stored URI after a '#' of its own.
if (((ByteBuffer2)uri).S() > 0) {
if (((ByteBuffer2)uri).jL(0) == '#') {
((ByteBuffer2)uri).jO(1);
}
this.ReferenceUris.j(((ByteBuffer2)uri).Q());
}
index++;
}
}
}
/// <summary>
/// Writes everything up to and including the opening CipherData/CipherValue tags, leaving them
/// open. The caller must write the cipher text next and then call WriteEndTag, as WriteTo does.
/// </summary>
public void WriteStartTag(ByteBuffer2 output) {
object tagName = new ByteBuffer2();
if (this.IsEncryptedKey) {
(((ByteBuffer2)tagName) as ByteBuffer2).i("EncryptedKey");
}
else {
((ByteBuffer2)tagName).i("EncryptedData");
}
object idAttribute = new ByteBuffer2();
// The Id attribute text ends in a space, so the xmlns that follows stays separated. With Id "a"
// the start becomes <EncryptedData Id="a" xmlns=…; without an Id it is <EncryptedData  xmlns=…
// with two spaces.
if (this.Id.S() > 0) {
((ByteBuffer2)idAttribute).i(this.jH("Id=\"{0}\" ", this.Id.Q()));
}
object typeAttribute = new ByteBuffer2();
if (this.Type.S() > 0) {
(((ByteBuffer2)typeAttribute) as ByteBuffer2).i(this.jH("Type=\"{0}\"", this.Type.Q()));
}
output.O(this.P("<{0} {1}", ((ByteBuffer2)tagName).Q(), ((ByteBuffer2)idAttribute).Q()));
if (((ByteBuffer2)typeAttribute).S() == 0) {
output.O(this.jH("xmlns='{0}'", XmlAlgorithmMapper.Q));
}
else {
output.O(this.P("xmlns='{0}' {1}", XmlAlgorithmMapper.Q, ((ByteBuffer2)typeAttribute).Q()));
}
if (!this.IsEncryptedKey && this.MimeType.S() > 0) {
output.O(this.jH(" MimeType=\"{0}\"", this.MimeType.Q()));
}
// The start tag is closed only after the optional MimeType, which is written for EncryptedData
// alone.
output.O(" >");
if (this.EncryptionAlgorithm.S() > 0) {
// For a key, EncryptionMethod gets child elements. For data, it is a single self-closing tag using
// single quotes.
if (this.IsEncryptedKey) {
object algorithm = new ByteBuffer2();
((ByteBuffer2)algorithm).i(this.EncryptionAlgorithm.Q());
// The written algorithm may differ from EncryptionAlgorithm. When it equals Ki, it is replaced by
// KV if the digest is empty or equals E, or if a non-empty MGF is set.
if (XmlAlgorithmMapper.jO(((ByteBuffer2)algorithm).Q(), XmlAlgorithmMapper.Ki)) {
if (XmlAlgorithmMapper.jO(this.DigestAlgorithm.Q(), "") || XmlAlgorithmMapper.jO(this.DigestAlgorithm.Q(), XmlAlgorithmMapper.E)) {
(((ByteBuffer2)algorithm) as ByteBuffer2).i(XmlAlgorithmMapper.KV);
}
if (this.MgfAlgorithm.S() > 0 && !XmlAlgorithmMapper.jO(this.MgfAlgorithm.Q(), "")) {
(((ByteBuffer2)algorithm) as ByteBuffer2).i(XmlAlgorithmMapper.KV);
}
}
output.O(this.jH("<EncryptionMethod Algorithm=\"{0}\">", ((ByteBuffer2)algorithm).Q()));
// DigestMethod is written in the xmldsig namespace unless the digest is empty or equals QK.
if (this.DigestAlgorithm.S() > 0 && !XmlAlgorithmMapper.jO(this.DigestAlgorithm.Q(), XmlAlgorithmMapper.QK)) {
output.O(this.P("<ds:DigestMethod xmlns:ds=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2000/09/xmldsig#", this.DigestAlgorithm.Q()));
}
// MGF is written only when non-empty and carries its own xenc11 prefix bound to K.
if (this.MgfAlgorithm.S() > 0 && !XmlAlgorithmMapper.jO(this.MgfAlgorithm.Q(), "")) {
object mgf = new ByteBuffer2();
(((ByteBuffer2)mgf) as ByteBuffer2).i(this.P("<xenc11:MGF xmlns:xenc11=\"{0}\" Algorithm=\"{1}\"/>", XmlAlgorithmMapper.K, this.MgfAlgorithm.Q()));
output.O(((ByteBuffer2)mgf).Q());
}
if (this.OaepParams.S() > 0) {
output.O(this.jH("<OAEPparams>{0}</OAEPparams>", this.OaepParams.Q()));
}
output.O("</EncryptionMethod>");
}
else {
output.O(this.jH("<EncryptionMethod Algorithm='{0}'/>", this.EncryptionAlgorithm.Q()));
}
}
// KeyInfo is built into a separate buffer and appended before CipherData, matching the element
// order that BuildElement reads.
object keyInfoXml = new ByteBuffer2();
this.KeyInfo.BuildKeyInfo(((ByteBuffer2)keyInfoXml) as ByteBuffer2, true);
output.O(((ByteBuffer2)keyInfoXml).Q());
output.O("<CipherData><CipherValue>");
}
/// <summary>
/// Closes what WriteStartTag opened. ReferenceList is written only for a key that holds at least
/// one URI, and each URI gets a '#' prefix.
/// </summary>
public void WriteEndTag(ByteBuffer2 output) {
object tagName = new ByteBuffer2();
if (this.IsEncryptedKey) {
(((ByteBuffer2)tagName) as ByteBuffer2).i("EncryptedKey");
}
else {
((ByteBuffer2)tagName).i("EncryptedData");
}
output.O("</CipherValue></CipherData>");
if (this.IsEncryptedKey && this.ReferenceUris.r() > 0) {
output.O("<ReferenceList>");
int index = 0;
while (index < this.ReferenceUris.r()) {
output.O(this.jH("<DataReference URI=\"#{0}\" />", this.ReferenceUris.a(index)));
index++;
}
output.O("</ReferenceList>");
}
output.O(this.jH("</{0}>", (((ByteBuffer2)tagName) as ByteBuffer2).Q()));
}
/// <summary>
/// The full element is the start part, the CipherValue text and the end part, in that order.
/// </summary>
public void WriteTo(ByteBuffer2 output) {
this.WriteStartTag(output);
output.O(this.CipherValue.Q());
this.WriteEndTag(output);
}
/// <summary>
/// Fills a fresh EncryptedItem field by field, so the copy holds its own ByteBuffer2 and StringList
/// objects created by its constructor. KeyInfo is not assigned as a whole; each of its fields is
/// set individually.
/// </summary>
public object Clone() {
XmlAlgorithmMapper copy = new EncryptedItem();
(((object)copy) as EncryptedItem).Id.i(this.Id.Q());
(((EncryptedItem)(object)(copy))).EncryptionAlgorithm.i(this.EncryptionAlgorithm.Q());
(((object)copy) as EncryptedItem).DigestAlgorithm.i(this.DigestAlgorithm.Q());
(((object)copy) as EncryptedItem).MgfAlgorithm.i(this.MgfAlgorithm.Q());
(((object)copy) as EncryptedItem).OaepParams.i(this.OaepParams.Q());
(((object)copy) as EncryptedItem).Type.i(this.Type.Q());
(((EncryptedItem)(object)(copy))).CipherValue.i(this.CipherValue.Q());
// Each reference URI is appended in order, so positions in the copy match the source.
int index = 0;
while (index < this.ReferenceUris.r()) {
(((object)copy) as EncryptedItem).ReferenceUris.j(this.ReferenceUris.a(index));
index++;
}
(((EncryptedItem)(object)(copy))).KeyName.i(this.KeyName.Q());
(((EncryptedItem)(object)(copy))).IsEncryptedKey = this.IsEncryptedKey;
(((EncryptedItem)(object)(copy))).KeyInfo.keyId.i(this.KeyInfo.keyId.Q());
(((EncryptedItem)(object)(copy))).KeyInfo.keyName.i(this.KeyInfo.keyName.Q());
(((EncryptedItem)(object)(copy))).KeyInfo.keyValue.i(this.KeyInfo.keyValue.Q());
(((EncryptedItem)(object)(copy))).KeyInfo.x509Data.i(this.KeyInfo.x509Data.Q());
(((EncryptedItem)(object)(copy))).KeyInfo.retrievalType.i(this.KeyInfo.retrievalType.Q());
(((EncryptedItem)(object)(copy))).KeyInfo.retrievalUri.i(this.KeyInfo.retrievalUri.Q());
(((object)copy) as EncryptedItem).KeyInfo.algorithms.i(this.KeyInfo.algorithms.Q());
(((object)copy) as EncryptedItem).KeyInfo.transforms.i(this.KeyInfo.transforms.Q());
(((object)copy) as EncryptedItem).KeyInfo.extraXml.i(this.KeyInfo.extraXml.Q());
(((object)copy) as EncryptedItem).KeyInfo.certificateLoaded = KeyInfo.certificateLoaded;
object result = ((EncryptedItem)(object)(copy));
return ((EncryptedItem)(object)(result));
}
}

/// <summary>
/// Collects the complete markup text of each EncryptedData element into currentPrefix and of each
/// EncryptedKey element into currentNamespace. prefixNames and uriNames serve as the builders for
/// the element currently open.
/// </summary>
internal sealed class ElementFinder : NamespaceXmlWriter {
/// <summary>
/// True from an EncryptedData start tag to its end tag, so nested nodes such as an embedded
/// EncryptedKey are added to the data builder.
/// </summary>
private bool inEncryptedData;
/// <summary>
/// Both result lists and all builders are cleared first, so repeated calls do not carry over
/// earlier matches. The lists are read only after FlushPending returns.
/// </summary>
public void FindEncryptedElements(StringList dataElements, StringList keyElements) {
this.r("Finding all <EncryptedData> and <EncryptedKey> elements.");
this.prefixNames.K();
this.uriNames.K();
this.currentPrefix.K();
this.currentNamespace.K();
this.inEncryptedData = false;
this.isNamespaceOpen = false;
this.isRootWritten = false;
dataElements.K();
keyElements.K();
this.jW(0, 0);
this.FlushPending();
this.jW(100, 0);
this.r(this.jS("Found {0} <EncryptedData> elements.", this.currentPrefix.r()));
int index = 0;
while (index < this.currentPrefix.r()) {
dataElements.j(this.currentPrefix.a(index));
this.r(this.jS("Encrypted Data {0}:", index));
this.r(this.currentPrefix.a(index));
index++;
}
this.r(this.jS("Found {0} <EncryptedKey> elements.", this.currentNamespace.r()));
index = 0;
while (index < this.currentNamespace.r()) {
keyElements.j(this.currentNamespace.a(index));
this.r(this.jS("Encrypted Key {0}:", index));
this.r(this.currentNamespace.a(index));
index++;
}
this.r("Finished finding all <EncryptedData> and <EncryptedKey> elements.");
}
/// <summary>
/// Types 1 and 2 are treated as start and end tags, matching the log text in DecryptionProcessor.
/// Type 0 is the only type checked as CipherValue content.
/// </summary>
protected internal override void DispatchNode(int nodeType, string text, string qualifiedName, string localName, string namespaceUri) {
// jA receives the UTF-8 byte length of every node's text, whichever branch follows.
this.jA(Asn1Codec.PemEncodingHelper.EncodeUtf8Bytes((string)(text)).Length, 0);
if (nodeType == 2) {
// On the EncryptedData end tag, the closing text is appended, the whole builder is stored as one
// entry, and the builder is cleared for the next element.
if (this.CheckNamespace(localName, "EncryptedData", XmlAlgorithmMapper.Q)) {
this.inEncryptedData = false;
this.prefixNames.O(text);
this.currentPrefix.j(this.prefixNames.Q());
this.prefixNames.K();
return;
}
else if (this.CheckNamespace(localName, "EncryptedKey", XmlAlgorithmMapper.Q)) {
this.isNamespaceOpen = false;
this.uriNames.O(text);
this.currentNamespace.j(this.uriNames.Q());
this.uriNames.K();
if (this.inEncryptedData) {
this.prefixNames.O(text);
}
return;
}
}
if (nodeType == 1) {
bool isData = this.CheckNamespace(localName, "EncryptedData", XmlAlgorithmMapper.Q);
bool isKey = this.CheckNamespace(localName, "EncryptedKey", XmlAlgorithmMapper.Q);
// A start tag opens its builder. A key start inside EncryptedData goes into both builders.
if (isData) {
this.inEncryptedData = true;
this.prefixNames.O(text);
}
if (isKey) {
this.isNamespaceOpen = true;
this.uriNames.O(text);
if (this.inEncryptedData) {
this.prefixNames.O(text);
}
}
// Returning here stops the start tag from being appended a second time by the generic code below.
if (isData || isKey) {
return;
}
}
object current = this.PeekElement();
object currentName = ((current is NameMatchSet) ? ((NameMatchSet)current).GetPayload() : "");
// Text directly inside EncryptedData's own CipherValue, outside any key, is left out of the data
// builder. For example, <CipherValue>abc</CipherValue> is stored as <CipherValue></CipherValue>,
// while a key's CipherValue text is kept in the key builder.
bool isCipherValueText = this.inEncryptedData && !this.isNamespaceOpen && nodeType == 0 && this.CheckNamespace((string)(currentName), "CipherValue", XmlAlgorithmMapper.Q);
if (this.inEncryptedData && !isCipherValueText) {
this.prefixNames.O(text);
}
if (this.isNamespaceOpen) {
this.uriNames.O(text);
}
}
}

/// <summary>
/// Base handler whose hooks do nothing. GetName returns KX, HasDigest returns false, and the
/// getters return empty strings. DecryptionProcessor calls SetAlgorithm, SetDigestAlgorithm and
/// SetKeyInfo on it for each EncryptedData, so subclasses override these to receive the values.
/// </summary>
internal class KeyInfoHandler : TransformSettings, IKeyedWriter {
internal EntryList XmlSource;
internal ByteSource Writer;
internal StringList Keys;
internal EncryptingWriter KeyResolver;
internal ByteBuffer2 Algorithm;
internal StringList Names;
internal ExtensionChecks DataBuffer;
internal ByteBuffer2 OutputText;
internal StringList Nodes;
internal ByteBuffer2 Digest;
internal ByteBuffer2 Cipher;
internal bool IsEncrypted;
internal bool IsDone;
internal ByteSource Result;
internal EntryList Input;
public KeyInfoHandler(object owner, object options) : base(owner,options) {
}
public virtual void SetKeyInfo(string id, int type, string mimeType) {
}
public virtual void SetAlgorithm(string algorithm) {
}
public virtual string GetName() {
object name = KX;
return ((string)(name));
}
public virtual void SetIsEncrypted(bool value) {
}
public virtual bool HasDigest() {
bool result = false;
return result;
}
public virtual void SetDigestAlgorithm(string algorithm) {
}
public virtual string GetEncoding() {
object encoding = "";
return ((string)(encoding));
}
public virtual void SetEncoding(string encoding) {
}
public virtual string GetCipherValue() {
System.IEquatable<string> cipherValue = "";
return ((object)cipherValue) as string;
}
}

/// <summary>
/// Classifies the algorithm held in Algorithm. IsAesAlgorithm is true for KW, KS and Kb, and also
/// for any identifier IsRsaAlgorithm accepts, so those three also take the AesCipher path.
/// </summary>
internal class AlgorithmBase : XmlAlgorithmMapper {
internal NamespaceXmlWriter Handler;
internal AesCipher Cipher;
internal int IvLength;
internal int State;
internal ByteBuffer2 Result;
protected internal ByteBuffer2 Algorithm = new ByteBuffer2();
public AlgorithmBase(object owner, object options) : base(owner,options) {
}
protected internal bool IsAesAlgorithm() {
bool result = XmlAlgorithmMapper.jO(this.Algorithm.Q(), XmlAlgorithmMapper.KW) || XmlAlgorithmMapper.jO(this.Algorithm.Q(), XmlAlgorithmMapper.KS) || XmlAlgorithmMapper.jO(this.Algorithm.Q(), XmlAlgorithmMapper.Kb) || this.IsRsaAlgorithm();
return result;
}
protected internal bool IsRsaAlgorithm() {
bool result = XmlAlgorithmMapper.jO(this.Algorithm.Q(), XmlAlgorithmMapper.KO) || XmlAlgorithmMapper.jO(this.Algorithm.Q(), XmlAlgorithmMapper.Ka) || XmlAlgorithmMapper.jO(this.Algorithm.Q(), XmlAlgorithmMapper.KP);
return result;
}
}

/// <summary>
/// Decrypts one EncryptedData at a time. StartDecryption picks the cipher, PushText feeds cipher
/// text in pieces, and FinishDecryption flushes the last piece. State is 0 while IV bytes are
/// gathered and 1 after, matching ReadingIv and Decrypting.
/// </summary>
internal sealed class SymmetricDecryptor : AlgorithmBase {
private const int ReadingIv = 0;
private const int Decrypting = 1;
private ClampHelper secondaryCipher;
private ExtensionChecks inputBuffer;
private ExtensionChecks ivBuffer;
private EcdhKeyExchange.KeyContextHolder context;
/// <summary>
/// Must run before any PushText, because it fixes IvLength and the cipher object that
/// ProcessBuffered and DecryptChunk use.
/// </summary>
public void StartDecryption(NamespaceXmlWriter handler, ExtensionChecks key, string algorithm) {
this.Handler = handler;
this.Result.K();
if (handler != null) {
this.X(((XmlAlgorithmMapper)(handler)).a());
}
this.Algorithm.i(algorithm);
this.ivBuffer.b();
this.context.Agreement.K();
this.r("Starting to decrypt data.");
this.r(this.jH("Algorithm: {0}.", algorithm));
// State returns to 0, so each new EncryptedData begins by collecting its IV again.
this.State = 0;
if (this.IsAesAlgorithm()) {
this.Cipher = new AesCipher(null, new object());
// Key size defaults to 128 and is raised by a jF match, for example to 192 for KS or 256 for Kb.
int keySize = 128;
if (this.jF(this.Algorithm.Q(), XmlAlgorithmMapper.KS)) {
keySize = 192;
}
if (this.jF(this.Algorithm.Q(), XmlAlgorithmMapper.Kb)) {
keySize = 256;
}
this.Cipher.SetKeySize(keySize);
this.Cipher.WriteIvBytes(key.t());
this.IvLength = 16;
// The identifiers IsRsaAlgorithm accepts use a 12-byte IV, a required 128-bit auth tag and cipher
// mode 6 on the same AesCipher.
if (this.IsRsaAlgorithm()) {
this.IvLength = 12;
this.Cipher.SetAuthTagRequired(true);
this.Cipher.SetAuthTagLength(128);
this.Cipher.SetCipherMode(6);
}
}
else if (XmlAlgorithmMapper.jO(this.Algorithm.Q(), XmlAlgorithmMapper.Kt)) {
this.secondaryCipher = new ClampHelper(null, new object());
this.secondaryCipher.WriteIvBytes(key.t());
this.IvLength = 8;
}
else {
this.context.Parameters = ((SymmetricParameter)(new SymmetricParameter(null, new object())));
this.context.Parameters.WriteIvBytes(key.t());
this.IvLength = 8;
}
}
/// <summary>
/// Each text piece goes through a StreamCodec with operation 1. Its GetLevel bytes are passed to
/// inputBuffer.W, and the buffer is then processed without finalizing.
/// </summary>
public void PushText(string text) {
object codec = new StreamCodec(null, aqf);
(((StreamCodec)(codec)) as StreamCodec).SetResultBytes(Asn1Codec.PemEncodingHelper.EncodeDefault(((string)(text))));
((StreamCodec)(codec)).SetOperation(1);
(((StreamCodec)(codec)) as StreamCodec).IsFlagSet();
this.inputBuffer.W((((StreamCodec)(codec)) as StreamCodec).GetLevel());
this.ProcessBuffered(false);
}
/// <summary>
/// Whole-stream alternative to PushText. The first IvLength bytes of input must all be read as the
/// IV, or OpmlException is thrown before any decryption.
/// </summary>
public void DecryptStream(StreamAdapter input, StreamAdapter output) {
System.Array iv = new byte[this.IvLength];
int read = ((StreamAdapter)(input)).Read(((byte[])(iv)));
if (read != ((byte[])(iv)).Length) {
throw new OpmlException("Can not read IV");
}
if (this.IsAesAlgorithm()) {
this.Cipher.WriteInputBytes(((byte[])(iv)));
this.Cipher.SetInputStream(((StreamAdapter)(input)));
this.Cipher.SetOutputStream(output);
this.Cipher.Decrypt();
}
else if (XmlAlgorithmMapper.jO(this.Algorithm.Q(), XmlAlgorithmMapper.Kt)) {
this.secondaryCipher.WriteInputBytes((((byte[])(iv))));
this.secondaryCipher.SetInputStream(((StreamAdapter)(input)));
this.secondaryCipher.SetOutputStream(output);
this.secondaryCipher.Decrypt();
}
else {
this.context.Parameters.WriteInputBytes((((byte[])(iv))));
this.context.Parameters.SetInputStream(((StreamAdapter)(input)));
this.context.Parameters.SetOutputStream(output);
this.context.Parameters.Decrypt();
}
}
/// <summary>
/// The final pass with isFinal true lets the cipher finish its last block. context.Agreement is
/// logged here; it is only filled when the log level is 3.
/// </summary>
public void FinishDecryption() {
this.ProcessBuffered(true);
this.r("Decrypting finished.");
this.W(this.jH("Decrypt result: {0}", this.context.Agreement.Q()));
}
public string GetResult() {
System.IComparable result = this.Result.Q();
return ((string)(result));
}
/// <summary>
/// Takes everything available in inputBuffer as one chunk and calls jN on inputBuffer with that
/// count. While the IV is incomplete, leading bytes fill ivBuffer first. Example: IvLength 16,
/// ivBuffer holding 10 and a 30-byte chunk give count 6; the IV completes and the remaining 24
/// bytes are decrypted in the same call. A 4-byte chunk leaves ivBuffer at 14 and decrypts nothing.
/// </summary>
private void ProcessBuffered(bool isFinal) {
int available = this.inputBuffer.P();
object chunk = new ExtensionChecks();
((ExtensionChecks)(chunk)).V(this.inputBuffer.t(), available);
this.jN(this.inputBuffer, available);
switch (this.State) {
case 0:
// count is the smaller of the chunk length and the bytes still missing from the IV.
int count = ((int)(((ExtensionChecks)(chunk)).P() > this.IvLength - this.ivBuffer.P() ? this.IvLength - this.ivBuffer.P() : ((ExtensionChecks)(chunk)).P()));
if (count > 0) {
this.ivBuffer.S((((ExtensionChecks)(chunk)) as ExtensionChecks).t(), count);
this.jN(((ExtensionChecks)(chunk)) as ExtensionChecks, count);
}
if (this.ivBuffer.P() == this.IvLength) {
this.SetIv(this.ivBuffer.t());
this.State = 1;
// Falling into case 1 decrypts the rest of this chunk at once instead of waiting for the next
// PushText.
goto case 1;
}
break;
case 1:
this.DecryptChunk(((ExtensionChecks)(chunk)).t(), isFinal);
break;
}
}
private void SetIv(byte[] iv) {
if (this.IsAesAlgorithm()) {
this.Cipher.WriteInputBytes(iv);
}
else if (XmlAlgorithmMapper.jO(this.Algorithm.Q(), XmlAlgorithmMapper.Kt)) {
this.secondaryCipher.WriteInputBytes(iv);
}
else {
this.context.Parameters.WriteInputBytes(iv);
}
}
/// <summary>
/// Uses the same three-way algorithm choice as StartDecryption. Empty output is dropped. Otherwise
/// the text goes to Handler.WriteRawText when a handler was given, or to Result for GetResult.
/// </summary>
private void DecryptChunk(byte[] data, bool isFinal) {
object plain = null;
if (this.IsAesAlgorithm()) {
plain = this.Cipher.DecryptBytes(((byte[])(data)), isFinal);
}
else if (XmlAlgorithmMapper.jO(this.Algorithm.Q(), XmlAlgorithmMapper.Kt)) {
plain = this.secondaryCipher.DecryptBytes(((byte[])(data)), isFinal);
}
else {
plain = this.context.Parameters.DecryptBytes(((byte[])(data)), isFinal);
}
if (((byte[])plain).Length > 0) {
this.LogDecrypted(((byte[])(plain)) as byte[]);
if (this.Handler != null) {
this.Handler.WriteRawText(0, Asn1Codec.PemEncodingHelper.DecodeDefaultText(((byte[])(plain)) as byte[]));
}
else {
this.Result.O(Asn1Codec.PemEncodingHelper.DecodeDefaultText(((byte[])plain)));
}
}
}
/// <summary>
/// Plaintext is kept for the final log line only when the log level is 3.
/// </summary>
private void LogDecrypted(byte[] data) {
if (this.a() != null && this.a().GetLogLevel() == 3) {
this.context.Agreement.O(Asn1Codec.PemEncodingHelper.DecodeDefaultText(((byte[])(data))));
}
}
}

/// <summary>
/// Passes a document through to its handler while holding back EncryptedKey and EncryptedData
/// nodes. It writes the decrypted EncryptedData content in their place through WriteRawText.
/// </summary>
internal sealed class DecryptionProcessor : NamespaceXmlWriter {
private int currentDataIndex;
private bool inEncryptedKey;
private SymmetricDecryptor decryptor;
private EntityType.TypeState state;
/// <summary>
/// Stores the handler, data items, key items, key bytes and certificate in inherited and state
/// fields before FlushPending runs.
/// </summary>
public void Start(KeyInfoHandler handler, EntryList dataItems, EntryList keyItems, ExtensionChecks key, ByteSource certificate) {
lastNode = handler;
defaultNamespace = dataItems;
this.state.list = ((EntryList)(keyItems));
this.namespaceTable = key;
this.state.owner = (((ByteSource)(certificate)) as ByteSource);
// Both indexes start at -1, so the first in-order fallback in FindEncryptedData or
// FindEncryptedKey picks item 0.
this.currentDataIndex = -1;
this.state.index = -1;
this.inEncryptedKey = false;
this.state.flag = false;
this.hasDeclaration = false;
this.bufferText.K();
this.r("Starting to decrypt EncryptedData content.");
base.FlushPending();
this.r("EncryptedData content decrypted.");
this.LogDecryptedXml();
}
private void LogDecryptedXml() {
this.bufferText.K();
((XmlAlgorithmMapper)(this)).W("Decrypted XML:");
((XmlAlgorithmMapper)(this)).W(this.bufferText.Q());
}
/// <summary>
/// hasDeclaration is true only inside the CipherValue of an EncryptedData that is not inside a key,
/// so only that text reaches the decryptor.
/// </summary>
protected internal override void DispatchNode(int nodeType, string text, string qualifiedName, string localName, string namespaceUri) {
bool skip = false;
if (nodeType == 1) {
if (this.CheckNamespace(localName, "EncryptedKey", XmlAlgorithmMapper.Q)) {
this.inEncryptedKey = true;
}
if (this.CheckNamespace(localName, "EncryptedData", XmlAlgorithmMapper.Q)) {
this.state.flag = true;
this.r("Found EncryptedData element start tag, starting to decrypt.");
this.BeginEncryptedData();
}
if (this.CheckNamespace(localName, "CipherValue", XmlAlgorithmMapper.Q)) {
if (this.state.flag) {
if (!this.inEncryptedKey) {
this.hasDeclaration = true;
}
}
}
}
if (nodeType == 0) {
if (this.hasDeclaration) {
this.PushCipherText((string)(text));
}
}
// skip is decided before the end-tag branch clears the flags. Closing EncryptedKey and
// EncryptedData tags are therefore held back along with everything between them.
if (this.inEncryptedKey || this.state.flag) {
skip = true;
}
if (nodeType == 2) {
if (this.CheckNamespace(localName, "EncryptedKey", XmlAlgorithmMapper.Q)) {
this.inEncryptedKey = false;
}
if (this.CheckNamespace(localName, "EncryptedData", XmlAlgorithmMapper.Q)) {
this.state.flag = false;
this.FinishEncryptedData();
this.r("Found EncryptedData element end tag, decrypt succeeded.");
}
if (this.CheckNamespace(localName, "CipherValue", XmlAlgorithmMapper.Q)) {
if (this.state.flag) {
if (!this.inEncryptedKey) {
this.hasDeclaration = false;
}
}
}
}
if (!skip) {
base.DispatchNode(nodeType, text, qualifiedName, localName, namespaceUri);
}
}
/// <summary>
/// The data item is found by this element's Id attribute and the key item by that item's Id.
/// Without a key item, the key bytes given to Start are used directly. Otherwise the key item's
/// CipherValue goes through a CmsProcessor with the certificate, and GetOaepLabel's result becomes
/// the symmetric key.
/// </summary>
private void BeginEncryptedData() {
object id = new ByteBuffer2();
((ByteBuffer2)(id)).i(this.GetAttributeValueByName("Id"));
XmlAlgorithmMapper dataItem = this.FindEncryptedData(((ByteBuffer2)(id)).Q());
object keyItem = this.FindEncryptedKey(((EncryptedItem)(dataItem)).Id.Q());
System.IConvertible algorithm = this.t(((EncryptedItem)(dataItem)).EncryptionAlgorithm.Q());
object digestAlgorithm = new ByteBuffer2();
if (keyItem != null) {
this.j(((EncryptedItem)(keyItem)).DigestAlgorithm.Q(), ((ByteBuffer2)(digestAlgorithm)));
}
this.r(this.jH("Algorithm: {0}", ((string)(algorithm))));
this.r(this.jH("DigestMethod Algorithm: {0}", ((ByteBuffer2)(digestAlgorithm)).Q()));
this.lastNode.SetAlgorithm(((string)(algorithm) as string));
if (keyItem != null) {
this.lastNode.SetDigestAlgorithm(((EncryptedItem)keyItem).KeyInfo.keyName.Q());
}
else if (((EncryptedItem)(dataItem)).KeyInfo.keyName.S() > 0) {
this.lastNode.SetDigestAlgorithm(((EncryptedItem)(dataItem)).KeyInfo.keyName.Q());
}
this.lastNode.SetKeyInfo(((EncryptedItem)(dataItem)).Id.Q(), ((XmlAlgorithmMapper)(this)).b(((EncryptedItem)(dataItem)).Type.Q()), ((object)dataItem as EncryptedItem).MimeType.Q());
if (keyItem == null) {
this.decryptor.StartDecryption(this, this.namespaceTable, ((string)(algorithm) as string));
}
else {
object symmetricKey = new ExtensionChecks();
object encryptedKey = new ExtensionChecks();
bool useOaep = false;
((ExtensionChecks)(encryptedKey)).X(((EncryptedItem)(keyItem)).CipherValue.Q());
((ExtensionChecks)(encryptedKey)).H();
// OAEP is used when the key's EncryptionAlgorithm compares equal to Ki or KV.
if (this.P(XmlAlgorithmMapper.Ki, ((EncryptedItem)(keyItem)).EncryptionAlgorithm.Q()) == 0 || this.P(XmlAlgorithmMapper.KV, ((EncryptedItem)(keyItem)).EncryptionAlgorithm.Q()) == 0) {
this.r("Using OAEP.");
useOaep = true;
}
object rsa = new CmsProcessor(null, new object());
this.r("Starting to decrypt SymmetricKey using input Cert. Algorithm: RSA.");
(((CmsProcessor)(rsa)) as CmsProcessor).SetUseOaep(useOaep);
if (useOaep) {
object mgf = new ByteBuffer2();
this.H(((EncryptedItem)(keyItem)).MgfAlgorithm.Q(), ((ByteBuffer2)(mgf)));
// When the key item names no MGF, mgf1sha1 is used.
if (((ByteBuffer2)(mgf)).S() == 0) {
this.H("http://www.w3.org/2009/xmlenc11#mgf1sha1", ((ByteBuffer2)(mgf)));
}
((CmsProcessor)(rsa)).SetHashAlgorithmName(((ByteBuffer2)(mgf)).Q());
if (((EncryptedItem)(keyItem)).OaepParams.S() > 0) {
object oaepParams = new ByteBuffer2();
object encodedParams = new ByteBuffer2();
((ByteBuffer2)(oaepParams)).O(((EncryptedItem)(keyItem)).OaepParams.Q());
((ByteBuffer2)(oaepParams)).a();
SignatureCryptoHelper.e(((ByteBuffer2)(oaepParams)).j(), ((ByteBuffer2)(oaepParams)).S(), ((ByteBuffer2)(encodedParams)));
((CmsProcessor)(rsa)).SetOaepParams(((ByteBuffer2)(encodedParams)).Q());
}
}
((CmsProcessor)(rsa)).SetInputData(((ExtensionChecks)(encryptedKey)).t());
// The digest algorithm read from the key item sets the hash type, with SHA1 when none is given.
if (((ByteBuffer2)(digestAlgorithm)).S() > 0) {
((CmsProcessor)(rsa)).SetHashType(((XmlAlgorithmMapper)(this)).P(((ByteBuffer2)(digestAlgorithm)).Q()));
}
else {
((CmsProcessor)(rsa)).SetHashType(((XmlAlgorithmMapper)(this)).P("SHA1"));
}
((CmsProcessor)(rsa)).SetSignerCertificate(this.state.owner);
((CmsProcessor)(rsa)).EncryptStream();
((ExtensionChecks)(symmetricKey)).C(((CmsProcessor)(rsa)).GetOaepLabel());
this.r("SymmetricKey decrypted.");
this.decryptor.StartDecryption(this, ((ExtensionChecks)(symmetricKey)),((string)(algorithm)));
}
}
private void FinishEncryptedData() {
this.decryptor.FinishDecryption();
}
private void PushCipherText(string text) {
this.decryptor.PushText(text);
}
/// <summary>
/// When SetInputString(id) is positive and an item's Id compares equal, that item is chosen and its
/// index remembered. Otherwise the next item after the last chosen one is returned: with three
/// items and no Ids, successive calls give items 0, 1, 2 and then null.
/// </summary>
private EncryptedItem FindEncryptedData(string id) {
int index = 0;
while (index < this.defaultNamespace.ItemCount()) {
System.ICloneable item = (EncryptedItem)this.defaultNamespace.GetItemAt(index);
if (((SessionBase)this).SetInputString(id) > 0 && this.P(id, ((EncryptedItem)(item)).Id.Q()) == 0) {
this.currentDataIndex = index;
return ((EncryptedItem)item) as EncryptedItem;
}
index++;
}
if (this.currentDataIndex + 1 < this.defaultNamespace.ItemCount()) {
this.currentDataIndex++;
return ((EncryptedItem)this.defaultNamespace.GetItemAt(this.currentDataIndex));
}
return null;
}
/// <summary>
/// When SetInputString(dataId) is 0, keys are handed out in order like the data fallback. Otherwise
/// the first key whose ReferenceUris holds dataId is returned, or null if none does.
/// </summary>
private EncryptedItem FindEncryptedKey(string dataId) {
if (((SessionBase)this).SetInputString(dataId) == 0) {
if (this.state.index + 1 < this.state.list.ItemCount()) {
this.state.index = (((int)(((int)(++this.state.index)))));
return ((EncryptedItem)this.state.list.GetItemAt(this.state.index));
}
return null;
}
int index = 0;
while (index < this.state.list.ItemCount()) {
XmlAlgorithmMapper item = ((EncryptedItem)this.state.list.GetItemAt(index));
if (((EncryptedItem)(item)).ReferenceUris.V(dataId) != -1) {
return ((EncryptedItem)(item)) as EncryptedItem;
}
index++;
}
return null;
}
/// <summary>
/// The handler's FinishDocument runs after the base one.
/// </summary>
protected internal override void FinishDocument() {
base.FinishDocument();
this.lastNode.FinishDocument();
}
/// <summary>
/// Decrypted text arrives here because the decryptor was started with this processor as its
/// handler. It is buffered for logging only at log level 3 and always forwarded to the handler.
/// </summary>
protected internal override void WriteRawText(int type, string text) {
if (((XmlAlgorithmMapper)(this)).a() != null && ((XmlAlgorithmMapper)(this)).a().GetLogLevel() == 3) {
this.bufferText.O(text);
}
this.lastNode.WriteRawText(type, text);
}
}
}

/*
 * Declares the interfaces of the Asn1Codec namespace. None of them has a body, so every behavior
 * belongs to the implementers. Most are sinks whose methods return void and reuse a few argument
 * shapes: a (string, int, string) triple, an (int, string) pair, bool[] flag arrays and an (int,
 * long, int, byte[]) block. Because of that, one producer can feed several sinks the same values,
 * or an adapter can forward between them unchanged. Many public sinks extend IBaseSink, so they
 * can be held through one base type. The internal interfaces (IFlagStore, IValueBag,
 * IStreamReader, IBufferStream, IChunkReader, IBlockCipher) expose mutable state and reference one
 * another through setters such as SetReader and SetBufferStream.
 */
using System;
using System.IO;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Principal;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Sql;
using MelmeTro;
using System.Windows.Forms;
using System.Management;
using System.Data.Odbc;
using System.Timers;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;



namespace Asn1Codec {
    /// <summary>
    /// Internal holder of a label, three int settings, an enabled switch and a CertificateHolder
    /// owner, each with a matching getter. IsVisible and IsLocked have no setter at this level, so
    /// any way to change them belongs to the implementing class. CertificateHolder is also the type
    /// IStreamReader.SetOwner accepts.
    /// </summary>
    internal interface IFlagStore {
        void SetLabel(string p0);
        string GetLabel();
        void SetPriority(int p0);
        int GetPriority();
        void SetWeight(int p0);
        int GetWeight();
        void SetRank(int p0);
        int GetRank();
        void SetEnabled(bool p0);
        bool IsEnabled();
        bool IsVisible();
        bool IsLocked();
        void SetOwner(CertificateHolder p0);
        CertificateHolder GetOwner();
    }

    /// <summary>
    /// HasNames answers yes or no without producing the array; what GetNames yields when there are
    /// no names is left to the implementer.
    /// </summary>
    public interface INamedList {
        string[] GetNames();
        bool HasNames();
    }

    /// <summary>
    /// Write side of a pair with IRecordReader: each method here has a Read counterpart with the
    /// same parameter list. Its six scalar methods (named value, count, tag, key, number, large
    /// number) have the same six signatures as IStatSink, so one adapter can forward between the
    /// two.
    /// </summary>
    public interface IRecordWriter {
        void WriteNamedValue(string p0, int p1, string p2);
        void WriteCount(int p0);
        void WriteTagText(int p0, string p1);
        void WriteKeyText(int p0, string p1);
        void WriteBinaryRecord(byte[] p0, string p1, string p2, string p3, bool[] p4);
        void WriteText(string p0);
        void WriteNumber(int p0);
        void WriteLargeNumber(int p0, long p1, int p2);
    }

    /// <summary>
    /// Every Read method returns void and receives its values as arguments instead of returning
    /// them. ReadLabel is the one member with no Write counterpart in IRecordWriter.
    /// </summary>
    public interface IRecordReader {
        void ReadNamedValue(string p0, int p1, string p2);
        void ReadCount(int p0);
        void ReadTagText(int p0, string p1);
        void ReadText(string p0);
        void ReadKeyText(int p0, string p1);
        void ReadBinaryRecord(byte[] p0, string p1, string p2, string p3, bool[] p4);
        void ReadLabel(string p0);
        void ReadNumber(int p0);
        void ReadLargeNumber(int p0, long p1, int p2);
    }

    /// <summary>
    /// Each method puts a string ahead of the shapes the other sinks use. IPackageSink together
    /// with its base IByteSink declares exactly these eight signatures, so an implementation of
    /// either can forward each call to the other without reshaping arguments.
    /// </summary>
    public interface IRecordEmitter {
        void EmitNamedValue(string p0, int p1, string p2);
        void EmitFlags(string p0, int p1, bool[] p2);
        void EmitBytes(string p0, byte[] p1, bool p2);
        void EmitKeyedValue(string p0, int p1, string p2);
        void EmitTaggedValue(string p0, int p1, string p2);
        void EmitText(string p0);
        void EmitBinaryRecord(string p0, byte[] p1, string p2, string p3, string p4, bool[] p5);
        void EmitPair(string p0, string p1);
    }

    /// <summary>
    /// Widest encoder contract here. All fifteen IFullSink signatures appear in it, plus
    /// EncodeBinaryRecord and EncodeText, which IFullSink lacks. Flush and Reset take no arguments,
    /// so whatever they act on is state the implementer already holds between Encode calls.
    /// </summary>
    public interface IRecordCodec {
        void EncodeCount(int p0);
        void EncodeTag(int p0, string p1);
        void EncodeNamedValue(string p0, int p1, string p2);
        void EncodeKey(int p0, string p1);
        void EncodeFlaggedRecord(int p0, string p1, string p2, bool p3);
        void EncodeValue(int p0, string p1);
        void EncodeFlags(string p0, string p1, string p2, string p3, bool[] p4);
        /// <summary>
        /// Ten positional parameters: nine strings with an int in fifth place.
        /// IFullSink.WriteFullRecord has the identical order, so arguments can be passed straight
        /// through.
        /// </summary>
        void EncodeFullRecord(string p0, string p1, string p2, string p3, int p4, string p5, string p6, string p7, string p8, string p9);
        void EncodeLabel(int p0, string p1);
        void EncodeSourceRecord(string p0, string p1, string p2, int p3, string p4);
        void Flush();
        void EncodeBinaryRecord(byte[] p0, string p1, string p2, string p3, bool[] p4);
        void EncodeText(string p0);
        /// <summary>
        /// The string[] sits after four strings and before a string, a long and a bool[];
        /// IFullSink.WriteFullLongRecord repeats this order exactly.
        /// </summary>
        void EncodeLongRecord(int p0, string p1, string p2, string p3, string p4, string[] p5, string p6, long p7, bool[] p8);
        void EncodeOptions(string p0, string p1, bool[] p2);
        void Reset();
        void EncodeBlockRecord(int p0, string p1, string p2, long p3, int p4, byte[] p5, bool[] p6);
    }

    /// <summary>
    /// Metadata store with paired GetX and FindByX members; each FindBy method takes one string and
    /// returns one string. Attach takes a CallbackBase, and because IDocumentSink extends
    /// CallbackBase, a document sink can be attached directly.
    /// </summary>
    public interface IDocumentStore {
        void Attach(CallbackBase p0);
        void SetPair(string p0, string p1);
        void SetTitle(string p0, string p1);
        void SetDescription(string p0, string p1);
        string GetTitle();
        string FindByTitle(string p0);
        string GetAuthor();
        string FindByAuthor(string p0);
        string GetDescription();
        string FindByDescription(string p0);
        string GetCategory();
        string FindByCategory(string p0);
        string GetKeywords();
        string FindByKeyword(string p0);
        string FindByTag(string p0);
        void Clear();
        string GetSubject();
        int GetVersion();
        string GetPublisher();
        string GetLicense();
        string GetCopyright();
        byte[] GetThumbnailBytes();
        /// <summary>
        /// The thumbnail can be read both as a byte array and as a Stream, but its only setter,
        /// SetThumbnailText, takes a string.
        /// </summary>
        System.IO.Stream OpenThumbnailStream();
        ObjectHashtable GetPrimaryLink();
        ObjectHashtable GetSecondaryLink();
        string GetComment();
        string GetRevision();
        string GetModifier();
        void SetSubject(string p0);
        string GetLocation();
        void SetLocation(string p0);
        /// <summary>
        /// The parent link uses ObjectHashtable in both directions, so a value from GetParentLink
        /// can be handed back to SetParentLink. The primary and secondary links are read as
        /// ObjectHashtable but set from strings, so any conversion between the two forms is up to
        /// the implementer.
        /// </summary>
        ObjectHashtable GetParentLink();
        void SetParentLink(ObjectHashtable p0);
        string GetOrigin();
        void SetAuthor(string p0);
        string GetSource();
        void SetDescriptionText(string p0);
        string GetStatus();
        void SetCategory(string p0);
        string GetReference();
        void SetKeywords(string p0);
        int GetRating();
        void SetRating(int p0);
        string GetRemark();
        void SetSubjectText(string p0);
        string GetNote();
        void SetVersionText(string p0);
        string GetFootnote();
        void SetPublisherText(string p0);
        string GetIdentifier();
        void SetLicenseText(string p0);
        void SetCopyrightText(string p0);
        string GetMarker();
        string GetLabel();
        void SetThumbnailText(string p0);
        int GetCount();
        void SetCount(int p0);
        void SetPrimaryLink(string p0);
        string GetTail();
        void SetSecondaryLink(string p0);
        string GetHead();
        string GetBody();
        void SetComment(string p0);
        ObjectHashtable GetContentLink();
        void SetRevisionLink(ObjectHashtable p0);
        void SetRange(string p0, string p1);
        int GetSize();
        void SetModifierRank(int p0);
        string GetExtra();
        void SetLocationText(string p0);
        string GetSeparator();
        void SetParentText(string p0);
        string GetSuffix();
        void SetOriginText(string p0);
        string GetPrefix();
        bool IsPrefixed();
        void SetPrefixed(bool p0);
        string GetAlias();
        void SetStatusText(string p0);
    }

    /// <summary>
    /// WriteBinaryEntry has the same parameter order as IRecordWriter.WriteBinaryRecord. Commit
    /// takes no arguments, so it can act only on state the implementer already holds from earlier
    /// writes.
    /// </summary>
    public interface IEncoderSink {
        void WriteLabel(int p0, string p1);
        void WriteNamedField(string p0, int p1, string p2);
        void WriteBlock(byte[] p0, bool p1);
        void WriteSlot(int p0, string p1);
        void WriteIndexedText(int p0, string p1);
        void Commit();
        void WriteBinaryEntry(byte[] p0, string p1, string p2, string p3, bool[] p4);
        void WriteMessage(string p0);
    }

    /// <summary>
    /// Its ten signatures cover all eight of IOptionSink's, including the (int, string, int) range
    /// form and the block form that ends in a bool.
    /// </summary>
    public interface IEntrySink {
        void WriteNamedEntry(string p0, int p1, string p2);
        void WriteEntryCount(int p0);
        void WriteEntryTag(int p0, string p1);
        void WriteEntryPair(string p0, string p1);
        void WriteEntryRange(int p0, string p1, int p2);
        void WriteEntryValue(int p0, string p1);
        void WriteEntryBinary(byte[] p0, string p1, string p2, string p3, bool[] p4);
        void WriteEntryText(string p0);
        void WriteEntryNumber(int p0);
        void WriteEntryBlock(int p0, long p1, int p2, byte[] p3, bool p4);
    }

    /// <summary>
    /// Fullest of the field-style sinks: IMetricSink and IIndexedSink each repeat twelve of its
    /// fourteen signatures, lacking only the binary record and the single-string text write. As the
    /// base of IDocumentSink, it is also the surface a document sink exposes to callers.
    /// </summary>
    public interface IFieldSink {
        void WriteFieldTag(int p0, string p1);
        void WriteFieldNamed(string p0, int p1, string p2);
        void WriteFieldKey(int p0, string p1);
        void WriteFieldCount(int p0);
        void WriteFieldValue(int p0, string p1);
        void WriteFieldPair(string p0, string p1);
        void WriteFieldMarked(int p0, string p1, string p2);
        void WriteFieldFlags(string p0, bool[] p1);
        void WriteFieldRecord(string p0, string p1, string p2, string p3, string p4, bool p5);
        void WriteFieldBinary(byte[] p0, string p1, string p2, string p3, bool[] p4);
        void WriteFieldText(string p0);
        void WriteFieldNumber(int p0);
        void WriteFieldEntry(string p0, int p1, string p2);
        void WriteFieldBlock(int p0, long p1, int p2, byte[] p3);
    }

    /// <summary>
    /// Single callback taking a MelmeTro.MIRORELContext. It returns nothing, so any outcome of
    /// handling must live in the context or in the handler itself.
    /// </summary>
    public interface IContextHandler {
        void Handle(MelmeTro.MIRORELContext p0);
    }

    /// <summary>
    /// Internal chunk access: ReadChunk takes an array and two ints and returns nothing, while
    /// GetChunk and GetChunkLength expose the held chunk as bytes and as a 64-bit length.
    /// </summary>
    internal interface IChunkReader {
        void ReadChunk(byte[] p0, int p1, int p2);
        byte[] GetChunk();
        long GetChunkLength();
    }

    /// <summary>
    /// ICryptoTransform already derives from IDisposable, so naming it again adds no member.
    /// Implementers supply TransformBlock, TransformFinalBlock, the block-size and reuse properties
    /// and Dispose, plus the GetBlock/SetBlock byte-array pair declared here.
    /// </summary>
    internal interface IBlockCipher : System.Security.Cryptography.ICryptoTransform, System.IDisposable {
        byte[] GetBlock();
        void SetBlock(byte[] p0);
    }

    /// <summary>
    /// An interface can list only interfaces as bases, so CallbackBase is one. Any IDocumentSink
    /// can therefore be passed to IDocumentStore.Attach. It inherits every IFieldSink write, and
    /// WriteDocumentPair has the same shape as WriteFieldPair.
    /// </summary>
    public interface IDocumentSink : CallbackBase, IFieldSink {
        void WriteDocumentPair(string p0, string p1);
    }

    /// <summary>
    /// ReadBuffer takes an array and two ints and returns an int, while WriteBuffer takes the array
    /// and four ints and returns nothing. IStreamReader.SetBufferStream accepts this type. SetSink
    /// takes an OpmlException, the same type IValueBag takes in SetStream, SetTarget and SetOutput.
    /// </summary>
    internal interface IBufferStream {
        int ReadBuffer(byte[] p0, int p1, int p2);
        void WriteBuffer(byte[] p0, int p1, int p2, int p3, int p4);
        void SetBuffer(byte[] p0);
        void SetSink(OpmlException p0);
        void Flush();
        void SetFinal(bool p0);
        void Close();
    }

    /// <summary>
    /// Internal property bag with object, text, numeric, lettered-flag and byte-array slots, mostly
    /// as getter/setter pairs. HasFlagB has no setter and SetFlagR no getter. SetFlagPair's two
    /// bools are not tied by name to any lettered flag. It links to IStreamReader through SetReader
    /// and GetReader, and shares a Rewind member with it.
    /// </summary>
    internal interface IValueBag {
        object GetObject();
        void SetObject(object p0);
        string GetText();
        void SetText(string p0);
        int GetInt();
        void SetInt(int p0);
        string GetAltText();
        void SetAltText(string p0);
        int GetIndex();
        void SetIndex(int p0);
        bool HasFlagA();
        bool HasFlagB();
        void SetFlagA(bool p0);
        bool HasFlagC();
        void SetFlagC(bool p0);
        long GetLong();
        void SetLong(long p0);
        bool HasFlagD();
        void SetFlagD(bool p0);
        bool HasFlagE();
        void SetFlagE(bool p0);
        bool HasFlagF();
        void SetFlagF(bool p0);
        int GetOrdinal();
        void SetOrdinal(int p0);
        bool HasFlagG();
        void SetFlagG(bool p0);
        int GetWidth();
        void SetWidth(int p0);
        bool HasFlagH();
        void SetFlagH(bool p0);
        bool HasFlagI();
        void SetFlagI(bool p0);
        int GetHeight();
        void SetHeight(int p0);
        bool HasFlagJ();
        void SetFlagJ(bool p0);
        bool HasFlagK();
        void SetFlagK(bool p0);
        bool HasFlagL();
        void SetFlagL(bool p0);
        int GetScale();
        void SetScale(int p0);
        int GetPrecision();
        void SetPrecision(int p0);
        int GetLength();
        void SetLength(int p0);
        int GetCapacity();
        void SetCapacity(int p0);
        byte[] GetData();
        void SetData(byte[] p0);
        int GetSize();
        void SetSize(int p0);
        bool HasFlagM();
        void SetFlagM(bool p0);
        bool HasFlagN();
        void SetFlagN(bool p0);
        bool HasFlagO();
        void SetFlagO(bool p0);
        bool HasFlagP();
        void SetFlagP(bool p0);
        bool HasFlagQ();
        void SetFlagQ(bool p0);
        void Reset();
        void SetFlagR(bool p0);
        void SetFlagPair(bool p0, bool p1);
        /// <summary>
        /// The three byte writers differ by how many ints follow the array: none, two or three.
        /// </summary>
        void WriteData(byte[] p0);
        void WriteDataRange(byte[] p0, int p1, int p2);
        void WriteDataBlock(byte[] p0, int p1, int p2, int p3);
        int GetPosition();
        void SetBytes(byte[] p0);
        void Rewind();
        void SetReader(IStreamReader p0);
        IStreamReader GetReader();
        void Seek();
        void SetStream(OpmlException p0);
        void SetTarget(OpmlException p0);
        void SetBytesFlag(byte[] p0, bool p1);
        void SetOutput(OpmlException p0);
        void Truncate();
        void SetIndexedBytes(int p0, byte[] p1);
    }

    /// <summary>
    /// Besides the common tag, key, count, number and block shapes, it adds a four-string entry.
    /// WriteAuditText and WriteAuditPair both take two strings, so only the method name tells them
    /// apart.
    /// </summary>
    public interface IAuditSink : IBaseSink {
        void WriteAuditEntry(string p0, string p1, string p2, string p3);
        void WriteAuditPair(string p0, string p1);
        void WriteAuditTag(int p0, string p1);
        void WriteAuditNamed(string p0, int p1, string p2);
        void WriteAuditKey(int p0, string p1);
        void WriteAuditText(string p0, string p1);
        void WriteAuditFlags(string p0, bool[] p1);
        void WriteAuditRecord(string p0, string p1, string p2, string p3, string p4, bool p5);
        void WriteAuditValue(string p0, int p1, string p2);
        void WriteAuditCount(int p0);
        void WriteAuditBlock(int p0, long p1, int p2, byte[] p3);
        void WriteAuditNumber(int p0);
        void WriteAuditSlot(int p0, string p1);
        void WriteAuditRange(int p0, string p1, string p2);
    }

    /// <summary>
    /// Every method except WriteIndexNamed takes an int first, and WriteIndexRecord is the only one
    /// carrying a byte array, placed last.
    /// </summary>
    public interface IIndexSink : IBaseSink {
        void WriteIndexTag(int p0, string p1);
        void WriteIndexNamed(string p0, int p1, string p2);
        void WriteIndexKey(int p0, string p1);
        void WriteIndexValue(int p0, string p1);
        void WriteIndexEntry(int p0, string p1, int p2, string p3);
        void WriteIndexSpan(int p0, string p1, int p2, string p3);
        void WriteIndexPair(int p0, string p1, string p2);
        void WriteIndexFlags(int p0, string p1, int p2, string p3, bool[] p4);
        void WriteIndexMark(int p0, string p1);
        void WriteIndexLabel(int p0, string p1);
        void WriteIndexRecord(int p0, string p1, int p2, string p3, string p4, byte[] p5);
    }

    /// <summary>
    /// WriteStreamBytes pairs a byte array with a string and an int; FlushStream takes no
    /// arguments.
    /// </summary>
    public interface IStreamSink {
        void WriteStreamBytes(byte[] p0, string p1, int p2);
        void WriteStreamTag(int p0, string p1);
        void FlushStream();
    }

    /// <summary>
    /// Every member takes an int first; only WritePayloadBlock carries bytes.
    /// </summary>
    public interface IPayloadSink {
        void WritePayloadCount(int p0);
        void WritePayloadText(int p0, string p1);
        void WritePayloadBlock(int p0, string p1, byte[] p2);
    }

    /// <summary>
    /// WriteRangeRecord takes three ints in a row, so at a call site only argument position
    /// distinguishes them.
    /// </summary>
    public interface IRangeSink {
        void WriteRangeStart(int p0, string p1);
        void WriteRangeBounds(int p0, int p1, string p2);
        void WriteRangeRecord(string p0, int p1, int p2, int p3, string p4, string p5, string p6);
    }

    /// <summary>
    /// Its six signatures are exactly those of ITimeSink, and IHintSink adds WriteHintText to the
    /// same six.
    /// </summary>
    public interface IStatSink : IBaseSink {
        void WriteStatNamed(string p0, int p1, string p2);
        void WriteStatTag(int p0, string p1);
        void WriteStatKey(int p0, string p1);
        void WriteStatCount(int p0);
        void WriteStatLarge(int p0, long p1, int p2);
        void WriteStatNumber(int p0);
    }

    /// <summary>
    /// Same twelve signatures as IIndexedSink, with WriteMetricSize standing where
    /// WriteIndexedNumber does.
    /// </summary>
    public interface IMetricSink : IBaseSink {
        void WriteMetricTag(int p0, string p1);
        void WriteMetricNamed(string p0, int p1, string p2);
        void WriteMetricKey(int p0, string p1);
        void WriteMetricCount(int p0);
        void WriteMetricValue(int p0, string p1);
        void WriteMetricPair(string p0, string p1);
        void WriteMetricRange(int p0, string p1, string p2);
        void WriteMetricFlags(string p0, bool[] p1);
        void WriteMetricRecord(string p0, string p1, string p2, string p3, string p4, bool p5);
        void WriteMetricSize(int p0);
        void WriteMetricEntry(string p0, int p1, string p2);
        void WriteMetricBlock(int p0, long p1, int p2, byte[] p3);
    }

    public interface IBoundsSink {
        void WriteBoundsTag(int p0, string p1);
        void WriteBoundsRecord(int p0, string p1, string p2, int p3, int p4, int p5, string p6, bool p7);
    }

    /// <summary>
    /// Adds two array-based writes to IMetricSink's shapes: WriteColumnMap and WriteColumnPairs
    /// each take two string arrays. WriteColumnText covers the (string, string) shape that the
    /// other sinks name Pair.
    /// </summary>
    public interface IColumnSink : IBaseSink {
        void WriteColumnMap(string p0, string p1, string[] p2, string[] p3);
        void WriteColumnPairs(string[] p0, string[] p1);
        void WriteColumnTag(int p0, string p1);
        void WriteColumnNamed(string p0, int p1, string p2);
        void WriteColumnKey(int p0, string p1);
        void WriteColumnCount(int p0);
        void WriteColumnValue(int p0, string p1);
        void WriteColumnText(string p0, string p1);
        void WriteColumnFlags(string p0, bool[] p1);
        void WriteColumnRecord(string p0, string p1, string p2, string p3, string p4, bool p5);
        void WriteColumnEntry(string p0, int p1, string p2);
        void WriteColumnRange(int p0, string p1, string p2);
        void WriteColumnSize(int p0);
        void WriteColumnBlock(int p0, long p1, int p2, byte[] p3);
    }

    /// <summary>
    /// Carries longs beyond the block form: WriteDateStamp leads with one, WriteDateSpan takes two
    /// before a bool, and WriteDateRecord places three longs around six strings. Its block form
    /// ends in a bool, as in IEntrySink.
    /// </summary>
    public interface IDateSink : IBaseSink {
        void WriteDateNamed(string p0, int p1, string p2);
        void WriteDateSpan(string p0, long p1, long p2, bool p3);
        void WriteDateRecord(long p0, string p1, string p2, string p3, string p4, string p5, long p6, long p7, string p8);
        void WriteDateStamp(long p0, string p1);
        void WriteDatePair(string p0, string p1);
        void WriteDateTag(int p0, string p1);
        void WriteDateCount(int p0);
        void WriteDateBlock(int p0, long p1, int p2, byte[] p3, bool p4);
        void WriteDateNumber(int p0);
        void WriteDateKey(int p0, string p1);
    }

    /// <summary>
    /// WriteQueryRecord ends in an int[], and WriteQueryBlock takes the byte array second rather
    /// than last. FlushQuery has no arguments.
    /// </summary>
    public interface IQuerySink : IBaseSink {
        void WriteQueryNamed(string p0, int p1, string p2);
        void WriteQueryTag(int p0, string p1);
        void WriteQueryKey(int p0, string p1);
        void FlushQuery();
        void WriteQueryValue(int p0, string p1);
        void WriteQueryRecord(string p0, string p1, string p2, string p3, int p4, int p5, int p6, string p7, int[] p8);
        void WriteQuerySpan(string p0, int p1, int p2, string p3);
        void WriteQueryBlock(int p0, byte[] p1, int p2, int p3, string p4, string p5, int p6);
    }

    /// <summary>
    /// Covers all twelve IMetricSink shapes and both IPairSink signatures. WriteReportFull has the
    /// same int-plus-nine-strings form as WritePairRecord.
    /// </summary>
    public interface IReportSink : IBaseSink {
        void WriteReportTag(int p0, string p1);
        void WriteReportNamed(string p0, int p1, string p2);
        void WriteReportKey(int p0, string p1);
        void WriteReportPair(string p0, string p1);
        void WriteReportFlags(string p0, bool[] p1);
        void WriteReportRecord(string p0, string p1, string p2, string p3, string p4, bool p5);
        void WriteReportEntry(string p0, int p1, string p2);
        void WriteReportRange(int p0, string p1, string p2);
        void WriteReportCount(int p0);
        void WriteReportBlock(int p0, long p1, int p2, byte[] p3);
        void WriteReportNumber(int p0);
        void WriteReportSlot(int p0, string p1);
        void WriteReportText(string p0, string p1);
        void WriteReportFull(int p0, string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9);
    }

    public interface IMarkSink {
        void WriteMark(int p0, string p1);
        void WriteMarkCount(int p0);
    }

    public interface IHeaderSink {
        void WriteHeaderTag(int p0, string p1);
        void WriteHeaderNamed(string p0, int p1, string p2);
        void WriteHeaderKey(int p0, string p1);
        void WriteHeaderValue(int p0, string p1);
        void WriteHeaderBytes(byte[] p0, bool p1);
        void WriteHeaderBlock(byte[] p0, bool p1);
    }

    public interface ILabelSink {
        void WriteLabelText(int p0, string p1);
    }

    /// <summary>
    /// WriteEventLarge adds a trailing string to the (int, long, int) shape of
    /// IStatSink.WriteStatLarge, so the two cannot share one delegate type.
    /// </summary>
    public interface IEventSink : IBaseSink {
        void WriteEventNamed(string p0, int p1, string p2);
        void WriteEventPair(string p0, string p1);
        void WriteEventTriple(string p0, string p1, string p2);
        void WriteEventRecord(string p0, string p1, string p2);
        void WriteEventTimed(string p0, string p1, string p2, string p3, string p4, long p5);
        void WriteEventFull(string p0, long p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8);
        void WriteEventTag(int p0, string p1);
        void WriteEventCount(int p0);
        void WriteEventLarge(int p0, long p1, int p2, string p3);
        void WriteEventNumber(int p0);
        void WriteEventKey(int p0, string p1);
        void WriteEventFlags(string p0, bool[] p1);
    }

    public interface IMessageSink {
        void WriteMessageText(int p0, string p1);
        void WriteMessageRecord(int p0, string p1, int p2, string p3, bool p4);
    }

    /// <summary>
    /// The four single-string writes (text, raw, quoted, marked) differ only by name, so the method
    /// chosen is what distinguishes them. WriteLogSlot takes an int where IStepSink.WriteStepSlot
    /// takes a string.
    /// </summary>
    public interface ILogSink : IBaseSink {
        void WriteLogLine(int p0, string p1);
        void WriteLogNamed(string p0, int p1, string p2);
        void WriteLogKey(int p0, string p1);
        void WriteLogCount(int p0);
        void WriteLogValue(int p0, string p1);
        void WriteLogPair(string p0, string p1);
        void WriteLogFlags(string p0, bool[] p1);
        void WriteLogRecord(string p0, string p1, string p2, string p3, string p4, bool p5);
        void WriteLogEntry(string p0, int p1, string p2);
        void WriteLogText(string p0);
        void WriteLogRaw(string p0);
        void WriteLogQuoted(string p0);
        void WriteLogMarked(string p0);
        void WriteLogSlot(int p0);
        void WriteLogBlock(int p0, long p1, int p2, byte[] p3);
    }

    public interface IBatchSink : IBaseSink {
        void WriteBatchText(string p0);
        void WriteBatchQuad(string p0, string p1, string p2, string p3);
        void WriteBatchFlagged(string p0, string p1, bool p2);
        void WriteBatchTag(int p0, string p1);
        void WriteBatchKey(int p0, string p1);
        void WriteBatchCount(int p0);
        void WriteBatchValue(int p0, string p1);
        void WriteBatchPair(string p0, string p1);
        void WriteBatchRecord(string p0, string p1, string p2, string p3, string p4, bool p5);
        void WriteBatchNumber(int p0);
        void WriteBatchNamed(string p0, int p1, string p2);
        void WriteBatchRange(int p0, string p1, string p2);
        void WriteBatchBlock(int p0, long p1, int p2, byte[] p3);
    }

    public interface IJobSink : IBaseSink {
        void WriteJobNamed(string p0, int p1, string p2);
        void WriteJobRecord(string p0, string p1, bool p2, long p3, string p4);
        void WriteJobTag(int p0, string p1);
        void WriteJobCount(int p0);
        void WriteJobBlock(int p0, long p1, int p2, byte[] p3);
        void WriteJobNumber(int p0);
        void WriteJobKey(int p0, string p1);
    }

    /// <summary>
    /// All four IRecordBuffer signatures also appear here, alongside WriteGroupCount.
    /// </summary>
    public interface IGroupSink {
        void WriteGroupLine(int p0, string p1);
        void WriteGroupNamed(string p0, int p1, string p2);
        void WriteGroupKey(int p0, string p1);
        void WriteGroupValue(int p0, string p1);
        void WriteGroupCount(int p0);
    }

    /// <summary>
    /// Same six signatures as IHeaderSink, including the two byte-array-plus-bool writes.
    /// </summary>
    public interface ISegmentSink {
        void WriteSegmentTag(int p0, string p1);
        void WriteSegmentNamed(string p0, int p1, string p2);
        void WriteSegmentKey(int p0, string p1);
        void WriteSegmentValue(int p0, string p1);
        void WriteSegmentBytes(byte[] p0, bool p1);
        void WriteSegmentBlock(byte[] p0, bool p1);
    }

    /// <summary>
    /// Largest IBaseSink-derived sink here. Every IPathSink signature also appears in it, so a path
    /// sink's calls can be forwarded to a step sink argument for argument.
    /// </summary>
    public interface IStepSink : IBaseSink {
        void WriteStepTag(int p0, string p1);
        void WriteStepNamed(string p0, int p1, string p2);
        void WriteStepKey(int p0, string p1);
        void WriteStepPair(string p0, string p1);
        void WriteStepFlags(string p0, bool[] p1);
        void WriteStepRecord(string p0, string p1, string p2, string p3, string p4, bool p5);
        void WriteStepEntry(string p0, int p1, string p2);
        void WriteStepRange(int p0, string p1, string p2);
        void WriteStepText(string p0);
        void WriteStepRaw(string p0);
        void WriteStepFlagged(string p0, string p1, string p2, bool p3);
        void WriteStepQuoted(string p0);
        void WriteStepCount(int p0);
        void WriteStepValue(int p0, string p1);
        void WriteStepList(string p0, string[] p1);
        void WriteStepMarked(string p0);
        void WriteStepSlot(string p0);
        void WriteStepLabel(string p0);
        void WriteStepTextPair(string p0, string p1);
        void WriteStepTriple(string p0, string p1, string p2, bool p3);
        void WriteStepTextValue(string p0, string p1);
        void WriteStepNumber(int p0);
        void WriteStepBlock(int p0, long p1, int p2, byte[] p3);
    }

    /// <summary>
    /// OnErrorReported is the one member not named as a write; it shares the (int, string) shape
    /// used for tags elsewhere.
    /// </summary>
    public interface IPathSink {
        void WriteText(string p0);
        void WritePathPart(string p0);
        void WritePathFlagged(string p0, string p1, string p2, bool p3);
        void WritePathRoot(string p0);
        void OnErrorReported(int p0, string p1);
        void WritePathList(string p0, string[] p1);
        void WriteRaw(string p0);
        void WritePathQuoted(string p0);
        void WritePathMarked(string p0);
        void WritePathPair(string p0, string p1);
        void WritePathTriple(string p0, string p1, string p2, bool p3);
        void WritePathText(string p0, string p1);
    }

    /// <summary>
    /// IStructNode and IDetailNode both extend IInfoNode and IBytesSource, so code typed to
    /// IInfoNode can read the EcDomainParameters from either. They differ by IPublicKey with an
    /// EcPoint versus IKeyProvider with a BigNumber.
    /// </summary>
    internal interface IStructNode : IPublicKey, IBytesSource, IInfoNode {
        EcPoint GetStruct();
    }

    internal interface IInfoNode {
        EcDomainParameters GetInfo();
    }

    internal interface IDetailNode : IKeyProvider, IBytesSource, IInfoNode {
        BigNumber GetDetail();
    }

    public interface IPairSink {
        void WritePairText(string p0, string p1);
        void WritePairRecord(int p0, string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9);
    }

    /// <summary>
    /// Base of IPackageSink; WriteByteRecord puts a string before the byte array, the same order as
    /// IRecordEmitter.EmitBinaryRecord.
    /// </summary>
    public interface IByteSink {
        void WriteByteRecord(string p0, byte[] p1, string p2, string p3, string p4, bool[] p5);
        void WriteBytePair(string p0, string p1);
    }

    public interface IIndexedSink : IBaseSink {
        void WriteIndexedTag(int p0, string p1);
        void WriteIndexedNamed(string p0, int p1, string p2);
        void WriteIndexedKey(int p0, string p1);
        void WriteIndexedCount(int p0);
        void WriteIndexedValue(int p0, string p1);
        void WriteIndexedPair(string p0, string p1);
        void WriteIndexedRange(int p0, string p1, string p2);
        void WriteIndexedFlags(string p0, bool[] p1);
        void WriteIndexedRecord(string p0, string p1, string p2, string p3, string p4, bool p5);
        void WriteIndexedEntry(string p0, int p1, string p2);
        void WriteIndexedNumber(int p0);
        void WriteIndexedBlock(int p0, long p1, int p2, byte[] p3);
    }

    public interface ITimeSink : IBaseSink {
        void WriteTimeNamed(string p0, int p1, string p2);
        void WriteTimeTag(int p0, string p1);
        void WriteTimeKey(int p0, string p1);
        void WriteTimeCount(int p0);
        void WriteTimeSpan(int p0, long p1, int p2);
        void WriteTimeNumber(int p0);
    }

    /// <summary>
    /// Mirrors IRecordCodec minus EncodeBinaryRecord and EncodeText, with FlushFull and ResetFull
    /// as its two argument-free members.
    /// </summary>
    public interface IFullSink : IBaseSink {
        void WriteFullNamed(string p0, int p1, string p2);
        void WriteFullTag(int p0, string p1);
        void WriteFullKey(int p0, string p1);
        void FlushFull();
        void WriteFullValue(int p0, string p1);
        void WriteFullEntry(int p0, string p1);
        void WriteFullRecord(string p0, string p1, string p2, string p3, int p4, string p5, string p6, string p7, string p8, string p9);
        void WriteFullShort(string p0, string p1, string p2, int p3, string p4);
        void WriteFullFlags(string p0, string p1, bool[] p2);
        void WriteFullBinary(string p0, string p1, string p2, string p3, bool[] p4);
        void ResetFull();
        void WriteFullCount(int p0);
        void WriteFullLongRecord(int p0, string p1, string p2, string p3, string p4, string[] p5, string p6, long p7, bool[] p8);
        void WriteFullBlockRecord(int p0, string p1, string p2, long p3, int p4, byte[] p5, bool[] p6);
        void WriteFullFlagged(int p0, string p1, string p2, bool p3);
    }

    public interface IHintSink : IBaseSink {
        void WriteHintNamed(string p0, int p1, string p2);
        void WriteHintText(string p0);
        void WriteHintTag(int p0, string p1);
        void WriteHintCount(int p0);
        void WriteHintSpan(int p0, long p1, int p2);
        void WriteHintNumber(int p0);
        void WriteHintKey(int p0, string p1);
    }

    /// <summary>
    /// With the two IByteSink members, the full surface matches IRecordEmitter signature for
    /// signature.
    /// </summary>
    public interface IPackageSink : IByteSink {
        void WritePackageNamed(string p0, int p1, string p2);
        void WritePackageFlags(string p0, int p1, bool[] p2);
        void WritePackageBytes(string p0, byte[] p1, bool p2);
        void WritePackageEntry(string p0, int p1, string p2);
        void WritePackageSpan(string p0, int p1, string p2);
        void WritePackageText(string p0);
    }

    public interface IOptionSink : IBaseSink {
        void WriteOptionNamed(string p0, int p1, string p2);
        void WriteOptionPair(string p0, string p1);
        void WriteOptionRange(int p0, string p1, int p2);
        void WriteOptionTag(int p0, string p1);
        void WriteOptionCount(int p0);
        void WriteOptionBlock(int p0, long p1, int p2, byte[] p3, bool p4);
        void WriteOptionNumber(int p0);
        void WriteOptionKey(int p0, string p1);
    }

    /// <summary>
    /// Internal reader wired to other parts through setters: SetBufferStream takes an
    /// IBufferStream, SetSink takes any IBaseSink-derived sink, and SetOwner takes the
    /// CertificateHolder type IFlagStore uses. IValueBag.SetReader accepts this type.
    /// </summary>
    internal interface IStreamReader {
        bool IsEndOfStream();
        /// <summary>
        /// ReadBytes returns an int, while ReadBlock and ReadBlockAt return nothing. ReadBlockAt
        /// takes one int more than ReadBlock.
        /// </summary>
        int ReadBytes(byte[] p0, int p1, int p2);
        void ReadBlock(byte[] p0, int p1, int p2);
        void ReadBlockAt(byte[] p0, int p1, int p2, int p3);
        object ReadObject();
        object ReadValue();
        void SetBufferStream(IBufferStream p0);
        void SetName(string p0);
        void SetLabel(string p0);
        void SetFlag(bool p0);
        void SetOwner(CertificateHolder p0);
        void SetObject(object p0);
        void SetPosition(int p0);
        void SetCursor(EntryCache p0);
        void SetFlagEnabled(bool p0);
        void SetFlagVisible(bool p0);
        void SetSink(IBaseSink p0);
        void Rewind();
        void SetFlagStrict(bool p0);
    }

    /// <summary>
    /// Only the object value has a setter; GetText and GetIndex expose it as a string and an int
    /// with no way to assign them here.
    /// </summary>
    public interface IValueCell {
        void SetValue(object p0);
        object GetValue();
        string GetText();
        int GetIndex();
    }

    public interface IRecordBuffer {
        void WriteBufferTag(int p0, string p1);
        void WriteBufferNamed(string p0, int p1, string p2);
        void WriteBufferKey(int p0, string p1);
        void WriteBufferValue(int p0, string p1);
    }
}

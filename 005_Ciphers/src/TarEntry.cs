/*
 * Describes one archive entry: names, ownership, sizes, times, state, permission bytes and a
 * payload. These values are spread over the entry's own fields, the inherited CommandBase
 * properties and a FileRecord. The four constructors set the same defaults, differ in how the
 * name, link target and stream are supplied, and each ends by setting permissions "644".
 * GetOrCreateStream prefers a non-empty payload in record.Data, wrapped in a cached read stream
 * that SetPayload and WriteBytes discard, over the external StreamWrapper. SetState keeps the busy
 * flag in step with the status codes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Timers;
using System.Web.Security;

namespace Ciphers {
    internal class TarEntry : CommandBase {
        private bool isBusy;

        private int mode;

        private long size;

        private string note;

        private StreamWrapper stream;

        public const int StatusIdle = 0;

        public const int StatusActive = 1;

        public const int StatusDone = 2;

        public const int StatusFailed = 3;

        private bool compressed;

        private int exitCode;

        private string linkTarget;

        private byte[] extraData;

        private UnaryNode.FileRecord record;

        /// <summary>
        /// Returns a new 8-byte array built from three permission digit bytes; e.g. "644" gives the
        /// ASCII bytes 0100644 followed by a zero byte.
        /// </summary>
        public static byte[] ToOctalBytes(byte[] g) {
            byte[] v = new byte[8];
            FillHeader(g, v);
            return v;
        }

        /// <summary>
        /// g needs at least three bytes and v at least eight. Bytes 0 to 3 are the ASCII digits 0,
        /// 1, 0, 0, bytes 4 to 6 copy g, and byte 7 is zero.
        /// </summary>
        public static void FillHeader(byte[] g, byte[] v) {
            v[0] = 48;
            v[1] = 49;
            v[2] = 48;
            v[3] = 48;
            v[4] = g[0];
            v[5] = g[1];
            v[6] = g[2];
            v[7] = 0;
        }

        /// <summary>
        /// The entry name goes to record.Path, which GetGroupName reads back, and v becomes the
        /// link target that GetDataLength may open as a file.
        /// </summary>
        public TarEntry(string g, string v) {
            record = new UnaryNode.FileRecord();
            isBusy = false;
            compressed = false;
            this.mode = 0;
            // exitCode, size and the data length in record.Checksum start at -1, and GetDataLength
            // treats a size of -1 as unset.
            exitCode = -1;
            base.Status = 0;
            record.Name = "";
            record.Path = "";
            linkTarget = "";
            record.Extension = "";
            note = "";
            record.Content = "";
            record.Size = 0L;
            size = -1L;
            record.Offset = 0L;
            record.Checksum = -1L;
            base.Data = null;
            extraData = null;
            stream = null;
            record.Data = ProtocolConstants.EmptyBytes;
            record.Info = null;
            record.IsValid = false;
            // IsStarted, read by GetLocalName and written by SetSealed, starts true in every
            // constructor.
            base.IsStarted = true;
            base.Header = ProtocolConstants.EmptyBytes;
            record.Path = g;
            linkTarget = v;
            // Runs after the defaults because it overwrites base.Data, the same storage that
            // GetContent and SetContent use.
            SetPermissions("644");
        }

        /// <summary>
        /// Same defaults, but the entry's data comes from the given stream instead of a link
        /// target.
        /// </summary>
        public TarEntry(string g, StreamWrapper v) {
            record = new UnaryNode.FileRecord();
            isBusy = false;
            compressed = false;
            this.mode = 0;
            exitCode = -1;
            base.Status = 0;
            record.Name = "";
            record.Path = "";
            linkTarget = "";
            record.Extension = "";
            note = "";
            record.Content = "";
            record.Size = 0L;
            size = -1L;
            record.Offset = 0L;
            record.Checksum = -1L;
            base.Data = null;
            extraData = null;
            stream = null;
            record.Data = ProtocolConstants.EmptyBytes;
            record.Info = null;
            record.IsValid = false;
            base.IsStarted = true;
            base.Header = ProtocolConstants.EmptyBytes;
            record.Path = g;
            stream = v;
            SetPermissions("644");
        }

        /// <summary>
        /// g is kept whole as the link target, while record.Path gets only the part after its last
        /// separator; e.g. "dir/sub/a.txt" keeps the full path and names the entry a.txt.
        /// </summary>
        public TarEntry(string g) {
            record = new UnaryNode.FileRecord();
            isBusy = false;
            compressed = false;
            this.mode = 0;
            exitCode = -1;
            base.Status = 0;
            record.Name = "";
            record.Path = "";
            linkTarget = "";
            record.Extension = "";
            note = "";
            record.Content = "";
            record.Size = 0L;
            size = -1L;
            record.Offset = 0L;
            record.Checksum = -1L;
            base.Data = null;
            extraData = null;
            stream = null;
            record.Data = ProtocolConstants.EmptyBytes;
            record.Info = null;
            record.IsValid = false;
            base.IsStarted = true;
            base.Header = ProtocolConstants.EmptyBytes;
            linkTarget = g;
            record.Path = TarEntry.GetFileNameFromPath(g);
            SetPermissions("644");
        }

        public TarEntry() {
            record = new UnaryNode.FileRecord();
            isBusy = false;
            compressed = false;
            this.mode = 0;
            exitCode = -1;
            base.Status = 0;
            record.Name = "";
            record.Path = "";
            linkTarget = "";
            record.Extension = "";
            note = "";
            record.Content = "";
            record.Size = 0L;
            size = -1L;
            record.Offset = 0L;
            record.Checksum = -1L;
            base.Data = null;
            extraData = null;
            stream = null;
            record.Data = ProtocolConstants.EmptyBytes;
            record.Info = null;
            record.IsValid = false;
            base.IsStarted = true;
            base.Header = ProtocolConstants.EmptyBytes;
            SetPermissions("644");
        }

        public bool GetLocalName() {
            return base.IsStarted;
        }

        public bool IsHidden() {
            return record.IsValid;
        }

        public bool IsBusy() {
            return isBusy;
        }

        public int GetMode() {
            return this.mode;
        }

        public string GetUserName() {
            return record.Name;
        }

        public long GetGroupLength() {
            return record.Size;
        }

        public string GetGroupName() {
            return record.Path;
        }

        public long GetDotNetVersionString() {
            return size;
        }

        public int GetExitCode() {
            return exitCode;
        }

        public long GetModifiedTime() {
            return record.Offset;
        }

        public string GetLinkTarget() {
            return linkTarget;
        }

        /// <summary>
        /// A size other than -1 makes the stored data length in record.Checksum the answer. With
        /// size unset, the length comes from the file at linkTarget when it is accessible, and is
        /// -1 otherwise.
        /// </summary>
        public long GetDataLength() {
            long o;
            if (size != -1L)
                o = record.Checksum;
            else if (new Asn1Codec.FileItem(linkTarget).IsAccessible())
                o = new Asn1Codec.FileItem(linkTarget).Size;
            else
                o = -1L;
            return o;
        }

        public int GetFlags() {
            return base.Status;
        }

        public string GetComment() {
            return record.Extension;
        }

        public StreamWrapper GetStream() {
            return stream;
        }

        public string GetNote() {
            return note;
        }

        public bool IsCompressed() {
            return compressed;
        }

        /// <summary>
        /// Reads base.Data with arguments 4 and 3, where FillHeader places the permission digits,
        /// so after SetPermissions("755") it reads 755; after SetContent it reads whatever bytes
        /// sit there.
        /// </summary>
        public string GetSignature() {
            return Asn1Codec.PemEncodingHelper.DecodeRangeDefault(base.Data, 4, 3);
        }

        public byte[] GetContent() {
            return base.Data;
        }

        public byte[] GetExtraData() {
            return extraData;
        }

        public string GetPrefix() {
            return record.Content;
        }

        public byte[] GetPayload() {
            return record.Data;
        }

        public byte[] GetBuffer() {
            return base.Header;
        }

        public void SetSealed(bool g) {
            base.IsStarted = g;
        }

        public void SetHidden(bool g) {
            record.IsValid = g;
        }

        public void SetBusy(bool g) {
            isBusy = g;
        }

        public void SetMode(int g) {
            this.mode = g;
        }

        public void SetUserName(string g) {
            record.Name = g;
        }

        public void SetGroupLength(long g) {
            record.Size = g;
        }

        public void SetGroupName(string g) {
            record.Path = g;
        }

        public void SetSize(long g) {
            size = g;
        }

        public void SetExitCode(int g) {
            exitCode = g;
        }

        public void SetModifiedTime(long g) {
            record.Offset = g;
        }

        public void SetLinkTarget(string g) {
            linkTarget = g;
        }

        public void SetDataLength(long g) {
            record.Checksum = g;
        }

        /// <summary>
        /// Status 1 clears the busy flag, 2 and 3 set it, and 0 or any other value leaves it
        /// unchanged; e.g. SetState(3) followed by SetState(0) stays busy.
        /// </summary>
        public void SetState(int g) {
            base.Status = g;
            if (g == 1)
                isBusy = false;
            if (g == 2)
                isBusy = true;
            if (g == 3)
                isBusy = true;
        }

        public void SetComment(string g) {
            record.Extension = g;
        }

        public void SetStream(StreamWrapper g) {
            stream = g;
        }

        public void SetNote(string g) {
            note = ((g == null) ? "" : g);
        }

        public void SetCompressed(bool g) {
            compressed = g;
        }

        public void SetContent(byte[] g) {
            base.Data = g;
        }

        /// <summary>
        /// The string must encode to exactly three UTF-8 bytes, each from '0' to '7'. "644" passes,
        /// while "648", "64" and "6440" throw CodecException 129. The result replaces base.Data, so
        /// any content set earlier is lost.
        /// </summary>
        public void SetPermissions(string g) {
            byte[] v = EncodingUtilities.EncodeUtf8(g) as byte[];
            if (v.Length != 3)
                throw new CodecException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
            for (int j = 0; j < 3; j++) {
                if (v[j] < 48 || v[j] > 55)
                    throw new CodecException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
            }
            base.Data = TarEntry.ToOctalBytes(v);
        }

        public void SetExtraData(byte[] g) {
            extraData = g;
        }

        public void SetPrefix(string g) {
            record.Content = g;
        }

        /// <summary>
        /// Clearing record.Info drops the cached read stream, so GetOrCreateStream builds a new one
        /// over the new payload.
        /// </summary>
        public void SetPayload(byte[] g) {
            record.Data = g;
            record.Info = null;
        }

        /// <summary>
        /// Allocates a fresh z-byte payload, has ArrayUtil.m fill it from g starting at v, and
        /// drops the cached stream.
        /// </summary>
        public void WriteBytes(byte[] g, int v, int z) {
            record.Data = new byte[z];
            record.Info = null;
            ArrayUtil.m(g, v, record.Data, 0, z);
        }

        /// <summary>
        /// A null buffer is ignored, so the previous header stays in place.
        /// </summary>
        public void SetBuffer(byte[] g) {
            if (g != null)
                base.Header = g;
        }

        /// <summary>
        /// Returns the text after the last separator, or the whole string when FindLastSeparator
        /// gives -1; e.g. "a\\b/c.txt" gives c.txt.
        /// </summary>
        public static string GetFileNameFromPath(string g) {
            int v = TarEntry.FindLastSeparator(g);
            string z;
            if (v == -1)
                z = g;
            else
                z = ByteConverter.SubstringFromIndex(g, v + 1);
            return z;
        }

        /// <summary>
        /// Takes the larger of J's results for '\\' and '/', so whichever separator appears later
        /// decides, and the result is -1 only when both calls return -1.
        /// </summary>
        protected internal static int FindLastSeparator(string g) {
            int v = MelmeTro.MIRORELItemEventArgs.J<string>(g, '\\', 'Ə', 458);
            int z = MelmeTro.MIRORELItemEventArgs.J<string>(g, '/', '\u0005', 64);
            return Math.Max(z, v);
        }

        public string GetChecksumHex() {
            return Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.PemEncodingHelper.RunTransformAll(8, base.Header));
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares reference-typed fields such as
        /// the byte arrays and the stream with the original.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }

        /// <summary>
        /// A non-empty payload wins: its read stream is created on the first call and the same
        /// instance is returned afterwards until the payload changes. With no payload, the stream
        /// field is returned, which may be null.
        /// </summary>
        internal StreamWrapper GetOrCreateStream() {
            StreamWrapper s;
            if (record.Data != null && record.Data.Length > 0) {
                if (record.Info == null)
                    record.Info = new ByteArrayReadStream(record.Data);
                s = record.Info;
            } else {
                s = GetStream();
            }
            return s;
        }
    }
}

/*
 * Describes one tar archive entry. It holds the entry name, full path, link target, owner and
 * group, type flag, permission field, offsets and sizes, plus in-memory header data and payload
 * bytes or a content stream. Every constructor chains to the blank one, which sets defaults and a
 * 644 permission field before the specific fields are applied. GetOrCreateContentSource serves the
 * content: it prefers the in-memory header data and otherwise falls back to the assigned stream.
 * Several values live in inherited ProtocolBase properties or in a QueryState object rather than
 * in fields of this class.
 */
using System;

namespace Asn1Codec
{
    /// <summary>
    /// The TarEntry represents a single entry inside of a Tar archive. This entry
    /// may describe a file or directory.
    /// </summary>
    internal class TarEntryHeader : ProtocolBase
    {
        /// <summary>
        /// These are the different file types that may be set for a tar entry.
        /// </summary>
        public const int TypeRegular = 0;
        /// <summary>
        /// Type flag values; SetTypeFlag ties them to the special-type flag.
        /// </summary>
        public const int TypeLink = 1;
        public const int TypeSymlink = 2;
        public const int TypeDirectory = 3;

        private bool isExtended;
        private string entryName;
        private string ownerName;
        private string groupName;
        /// <summary>
        /// Size that GetResolvedSize returns once a data offset is set; it stays -1 until
        /// SetCachedSize is called.
        /// </summary>
        private long cachedSize;
        /// <summary>
        /// Holds the special-type flag, header format, header magic, header size and the header
        /// data buffer.
        /// </summary>
        private MelmeTro.help.odata.pg_op_dbquery_rst.QueryState state;
        public static byte[] BuildPermissionField(byte[] permission)
        {
            byte[] destination = new byte[8];
            FillPermissionField(permission, destination);
            return destination;
        }
        /// <summary>
        /// Writes an eight-byte permission field: a fixed four-byte prefix, the three permission
        /// digit bytes at indices 4 to 6, and a zero byte at index 7. destination needs at least 8
        /// bytes and permission at least 3.
        /// </summary>
        public static void FillPermissionField(byte[] permission, byte[] destination)
        {
            destination[0] = (byte)48;
            destination[1] = (byte)49;
            destination[2] = (byte)48;
            destination[3] = (byte)48;
            destination[4] = (byte)permission[0];
            destination[5] = (byte)permission[1];
            destination[6] = (byte)permission[2];
            destination[7] = (byte)0;
        }
        /// <summary>
        /// Names the entry file and takes its full path from pathTo, without deriving one from the
        /// other.
        /// </summary>
        public TarEntryHeader(string file, string pathTo) : this()
        {
            entryName = file;
            Title = pathTo;
            SetPermissions("644");
        }
        /// <summary>
        /// For entries whose content comes from a stream instead of a path; the full path stays
        /// empty.
        /// </summary>
        public TarEntryHeader(string file, OutputStream source) : this()
        {
            entryName = file;
            Source = source;
            SetPermissions("644");
        }
        /// <summary>
        /// Uses file as the full path, and the part after its last slash or backslash as the entry
        /// name.
        /// </summary>
        public TarEntryHeader(string file) : this()
        {
            Title = file;
            entryName = GetFileName(file);
            SetPermissions("644");
        }
        /// <summary>Creates blank TarEntry</summary>
        public TarEntryHeader() : base()
        {
            // Defaults: a data offset and cached size of -1 mean no known data position. Mode bits
            // are -1, the type flag is 0 and IsComplete is true. The header data and payload start
            // as empty byte arrays, and there is no content stream.
            state = new MelmeTro.help.odata.pg_op_dbquery_rst.QueryState();
            state.IsEnabled = false;
            this.isExtended = false;
            state.Priority = 0;
            this.Priority = -1;
            this.Retries = 0;
            state.Name = "";
            this.entryName = "";
            this.Title = "";
            this.Comment = "";
            ownerName = "";
            this.groupName = "";
            state.Timestamp = 0L;
            this.StartOffset = -1L;
            this.EndOffset = 0L;
            this.cachedSize = -1L;
            this.Checksum = null;
            this.Signature = null;
            this.Source = null;
            state.Buffer = ProtocolConstants.EmptyBytes;
            this.Destination = null;
            this.IsCompressed = false;
            this.IsSigned = true;
            this.Trailer = ProtocolConstants.EmptyBytes;
            SetPermissions("644");
        }

        public bool IsComplete()
        {
            return this.IsSigned;
        }
        public bool IsCloseRequested()
        {
            return this.IsCompressed;
        }

        public bool IsSpecialType()
        {
            return this.state.IsEnabled;
        }
        public int GetFrameworkName()
        {
            return this.state.Priority;
        }
        public string GetHeaderMagic()
        {
            return this.state.Name;
        }
        public long GetHeaderSize()
        {
            return this.state.Timestamp;
        }
        public string GetEntryName()
        {
            return this.entryName;
        }

        public long GetDataOffset()
        {
            return this.StartOffset;
        }

        public int GetModeBits()
        {
            return this.Priority;
        }
        public long GetHeaderOffset()
        {
            return this.EndOffset;
        }
        public string GetFullPath()
        {
            return this.Title;
        }
        /// <summary>
        /// When a data offset is set (anything but -1), the cached size is returned. Otherwise the
        /// size that FileItem reports for the file at the full path is returned, or -1 if that file
        /// is not accessible.
        /// </summary>
        public long GetResolvedSize()
        {
            return this.StartOffset != -1L ? this.cachedSize :
            (
                new FileItem(this.Title).IsAccessible() ? new FileItem(Title).Size : -1L
            );
        }

        public int GetTypeFlag()
        {
            return this.Retries;
        }
        public string GetLinkTarget()
        {
            return this.Comment;
        }
        public OutputStream GetContentSource()
        {
            return this.Source;
        }

        public string GetOwnerName()
        {
            return this.ownerName;
        }

        public bool GetIsExtended()
        {
            return this.isExtended;
        }

        /// <summary>
        /// Reads back the three permission digits that FillPermissionField stored at indices 4 to 6
        /// of the permission field.
        /// </summary>
        public string GetModeText()
        {
            return PemEncodingHelper.DecodeRangeDefault(this.Checksum, 4, 3);
        }

        public byte[] GetPermissionBytes()
        {
            return this.Checksum;
        }

        public byte[] GetChecksumBytes()
        {
            return this.Signature;
        }

        public string GetGroupName()
        {
            return this.groupName;
        }

        public byte[] GetHeaderData()
        {
            return this.state.Buffer;
        }
        public byte[] GetPayloadBytes()
        {
            return this.Trailer;
        }

        public void SetComplete(bool holdtrack)
        {
            this.IsSigned = holdtrack;
        }

        public void SetCloseRequested(bool deleteafterrender)
        {
            this.IsCompressed = deleteafterrender;
        }

        public void SetSpecialType(bool bl)
        {
            state.IsEnabled = bl;
        }
        public void SetHeaderFormat(int v)
        {
            state.Priority = v;
        }
        public void SetHeaderMagic(string d)
        {
            state.Name = d;
        }
        public void SetHeaderSize(long t)
        {
            state.Timestamp = t;
        }
        public void SetEntryName(string det)
        {
            this.entryName = det;
        }

        public void SetDataOffset(long fileId_)
        {
            this.StartOffset = fileId_;
        }

        public void SetModeBits(int ty)
        {
            this.Priority = ty;
        }
        public void SetHeaderOffset(long sz)
        {
            this.EndOffset = sz;
        }
        public void SetFullPath(string detail)
        {
            this.Title = detail;
        }
        public void SetCachedSize(long l)
        {
            this.cachedSize = l;
        }

        /// <summary>
        /// Besides storing the type, keeps the special-type flag in step. 1 (link) clears it, 2
        /// (symlink) and 3 (directory) set it, and 0 or any other value leaves it as it was.
        /// </summary>
        public void SetTypeFlag(int m)
        {
            this.Retries = m;
            if (m == 1)
            {
                this.state.IsEnabled = false;
            }
            if (m == 2)
            {
                this.state.IsEnabled = true;
            }
            if (m == 3)
            {
                this.state.IsEnabled = true;
            }
        }
        public void SetLinkTarget(string line)
        {
            this.Comment = line;
        }
        public void SetContentSource(OutputStream det)
        {
            this.Source = det;
        }

        /// <summary>
        /// Null becomes an empty string; SetGroupName does not do this.
        /// </summary>
        public void SetOwnerName(string orderby)
        {
            this.ownerName = orderby == null ? "" : orderby;
        }

        public void SetExtendedFlag(bool newGrfHead)
        {
            this.isExtended = newGrfHead;
        }

        public void SetPermissionBytes(byte[] detail)
        {
            this.Checksum = detail;
        }
        /// <summary>
        /// Accepts exactly three bytes, each a digit from 0 to 7 (byte values 48 to 55), such as
        /// "644" or "755". Input like "64", "6440" or "648" throws MimeCodecException 129. The
        /// valid digits go into a new eight-byte field.
        /// </summary>
        public void SetPermissions(string permission)
        {
            byte[] perms = PemEncodingHelper.EncodeDefault(permission);
            if (perms.Length != 3)
            {
                throw new MimeCodecException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
            }
            for (int i = 0; i < 3; i++)
            {
                if (perms[i] < 48 || perms[i] > 55)
                {
                    throw new MimeCodecException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
                }
            }
            Checksum = BuildPermissionField(perms);
        }
        public void SetChecksumBytes(byte[] tp)
        {
            this.Signature = tp;
        }
        public void SetGroupName(string tabname)
        {
            this.groupName = tabname;
        }

        /// <summary>
        /// Clearing Destination makes GetOrCreateContentSource wrap the new buffer instead of
        /// returning a stream over the old one.
        /// </summary>
        public void SetHeaderData(byte[] bytes)
        {
            state.Buffer = bytes;
            this.Destination = null;
        }

        /// <summary>
        /// Allocates a fresh buffer of length bytes for the header data and passes it, with the
        /// source range, to Clock.c. Destination is cleared for the same reason as in
        /// SetHeaderData.
        /// </summary>
        public void WriteData(byte[] buffer, int offset, int length)
        {
            state.Buffer = new byte[length];
            this.Destination = null;
            Clock.c(buffer, offset, state.Buffer, 0, length);
        }

        /// <summary>
        /// A null argument is ignored, which keeps the previous payload.
        /// </summary>
        public void SetPayloadBytes(byte[] bytes)
        {
            if (bytes != null)
            {
                this.Trailer = bytes;
            }
        }
        /// <summary>
        /// Returns the text after whichever of the last '/' or '\' comes later, or the whole path
        /// when neither occurs; "a/b\c.txt" gives "c.txt".
        /// </summary>
        public static string GetFileName(string filefullPath)
        {
            int sep = LastSeparatorIndex(filefullPath);
            return sep == -1 ? filefullPath : ByteConverter.SubstringFrom(filefullPath, 1 + sep);
        }
        protected internal static int LastSeparatorIndex(string filePath)
        {
            // Takes the larger of the two last-separator positions, so paths that mix both
            // separators still split at the final one.
            return Math.Max(MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(filePath, '/', 1023, 963), MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(filePath, '\\', 243, 207));
        }
        public string GetPayloadText()
        {
            return PemEncodingHelper.DecodeAsciiText(PemEncodingHelper.RunTransformAll(8, this.Trailer));
        }
        /// <summary>
        /// Makes a shallow copy: byte arrays such as the permission field and the payload are
        /// shared with the clone.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
        /// <summary>
        /// Non-empty header data is wrapped once in a ByteArrayStream, cached in Destination and
        /// reused on later calls. Null or empty header data falls back to the stream set by
        /// SetContentSource.
        /// </summary>
        internal OutputStream GetOrCreateContentSource()
        {
            if (state.Buffer != null && state.Buffer.Length > 0)
            {
                if (this.Destination == null)
                {
                    this.Destination = new ByteArrayStream(state.Buffer);
                }
                return this.Destination as OutputStream;
            }
            return GetContentSource();
        }
    }
}

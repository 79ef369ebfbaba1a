/*
 * Holds one tar archive entry: its name, source path or stream, record type, sizes, offsets,
 * owner, raw header bytes and an eight-byte permission mode field. Every constructor sets the same
 * defaults and then applies permissions "644" through SetPermissions, which checks for three
 * digits from 0 to 7 and builds the mode field with BuildModeField and FillModeField. The entry's
 * data can be an in-memory buffer set by SetData or LoadData, or a StreamAdapter. GetReader
 * prefers a non-empty buffer and keeps one ByteStream2 over it until the buffer is replaced.
 * GetEffectiveSize uses the stored size once a data offset is set, and otherwise asks the file
 * system about the path.
 */
using System;

namespace Asn1Codec
{
    /// <summary>
    /// Extends KeyBase and overrides its Clone. Most members are plain get and set pairs over the
    /// private fields and the members of fields.
    /// </summary>
    internal class TarHeader : KeyBase
    {
        /// <summary>
        /// Record kind values 0 to 3. KindRegular matches the recordType default of 0 that every
        /// constructor sets.
        /// </summary>
        public const int KindRegular = 0;
        public const int KindHardLink = 1;
        public const int KindSymlink = 2;
        public const int KindDirectory = 3;

        private bool extendedHeader;
        private int recordType;
        private int fileFormat;
        private string linkTarget;
        private string path;
        private string longName;
        /// <summary>
        /// A value of -1 means no data offset has been recorded. GetEffectiveSize uses this to
        /// choose between the stored size and the file on disk.
        /// </summary>
        private long dataOffset;
        private long headerOffset;
        private byte[] rawHeader;
        private HeaderFields fields;
        /// <summary>
        /// Cached stream over the data buffer, built on first use by GetReader. It is cleared
        /// whenever the buffer array is replaced.
        /// </summary>
        private ByteStream2 bufferReader;

        /// <summary>
        /// Allocates the eight bytes that FillModeField writes. digits must hold at least three
        /// bytes, or FillModeField throws IndexOutOfRangeException.
        /// </summary>
        public static byte[] BuildModeField(byte[] digits)
        {
            byte[] result = new byte[8];
            FillModeField(digits, result);
            return result;
        }

        /// <summary>
        /// Writes a fixed four-byte prefix, then digits[0..2] at positions 4 to 6, then a zero byte
        /// at position 7. Nothing is validated here, so target must have at least eight bytes.
        /// SetPermissions checks the digits before calling this.
        /// </summary>
        public static void FillModeField(byte[] digits, byte[] target)
        {
            target[0] = 48;
            target[1] = 49;
            target[2] = 48;
            target[3] = 48;
            target[4] = digits[0];
            target[5] = digits[1];
            target[6] = digits[2];
            target[7] = 0;
        }

        /// <summary>
        /// Path-backed entry. The name is kept exactly as given rather than derived from filePath,
        /// and the content stream stays null.
        /// </summary>
        public TarHeader(string name, string filePath)
        {
            fields = new HeaderFields();
            fields.M = false;
            extendedHeader = false;
            recordType = 0;
            fields.x = -1;
            fileFormat = 0;
            linkTarget = "";
            fields.u = "";
            path = "";
            fields.F = "";
            fields.h = "";
            longName = "";
            fields.v = 0L;
            dataOffset = -1L;
            headerOffset = 0L;
            fields.b = -1L;
            fields.i = null;
            rawHeader = null;
            fields.c = null;
            fields.q = Defaults.gfk;
            bufferReader = null;
            fields.T = false;
            fields.J = true;
            fields.P = Defaults.gfk;
            fields.u = name;
            path = filePath;
            SetPermissions("644");
        }

        /// <summary>
        /// Stream-backed entry. path stays empty, so GetEffectiveSize asks FileNode about an empty
        /// path unless a data offset has been set.
        /// </summary>
        public TarHeader(string name, StreamAdapter content)
        {
            fields = new HeaderFields();
            fields.M = false;
            extendedHeader = false;
            recordType = 0;
            fields.x = -1;
            fileFormat = 0;
            linkTarget = "";
            fields.u = "";
            path = "";
            fields.F = "";
            fields.h = "";
            longName = "";
            fields.v = 0L;
            dataOffset = -1L;
            headerOffset = 0L;
            fields.b = -1L;
            fields.i = null;
            rawHeader = null;
            fields.c = null;
            fields.q = Defaults.gfk;
            bufferReader = null;
            fields.T = false;
            fields.J = true;
            fields.P = Defaults.gfk;
            fields.u = name;
            fields.c = content;
            SetPermissions("644");
        }

        /// <summary>
        /// Both path and name come from one argument. The name is what StripDirectory keeps after
        /// the last slash or backslash.
        /// </summary>
        public TarHeader(string filePath)
        {
            fields = new HeaderFields();
            fields.M = false;
            extendedHeader = false;
            recordType = 0;
            fields.x = -1;
            fileFormat = 0;
            linkTarget = "";
            fields.u = "";
            path = "";
            fields.F = "";
            fields.h = "";
            longName = "";
            fields.v = 0L;
            dataOffset = -1L;
            headerOffset = 0L;
            fields.b = -1L;
            fields.i = null;
            rawHeader = null;
            fields.c = null;
            fields.q = Defaults.gfk;
            bufferReader = null;
            fields.T = false;
            fields.J = true;
            fields.P = Defaults.gfk;
            path = filePath;
            fields.u = StripDirectory(filePath);
            SetPermissions("644");
        }

        /// <summary>
        /// Every value is left at its default, so callers fill in name, path or content through the
        /// setters.
        /// </summary>
        public TarHeader()
        {
            fields = new HeaderFields();
            fields.M = false;
            extendedHeader = false;
            recordType = 0;
            fields.x = -1;
            fileFormat = 0;
            linkTarget = "";
            fields.u = "";
            path = "";
            fields.F = "";
            fields.h = "";
            longName = "";
            fields.v = 0L;
            dataOffset = -1L;
            headerOffset = 0L;
            fields.b = -1L;
            fields.i = null;
            rawHeader = null;
            fields.c = null;
            fields.q = Defaults.gfk;
            bufferReader = null;
            fields.T = false;
            fields.J = true;
            fields.P = Defaults.gfk;
            SetPermissions("644");
        }

        public bool ContributorUri()
        {
            return fields.J;
        }

        public bool CanWrite()
        {
            return fields.T;
        }

        public bool IsOpen()
        {
            return fields.M;
        }

        public int GetRecordType()
        {
            return recordType;
        }

        public string GetLinkTarget()
        {
            return linkTarget;
        }

        public long GetSize()
        {
            return fields.v;
        }

        public string GetName()
        {
            return fields.u;
        }

        public long GetRoot()
        {
            return dataOffset;
        }

        public int GetMode()
        {
            return fields.x;
        }

        public long GetHeaderOffset()
        {
            return headerOffset;
        }

        public string GetPath()
        {
            return path;
        }

        /// <summary>
        /// Example: after SetDataOffset(1024) and SetEffectiveSize(500), this returns 500 without
        /// touching the disk. With no offset set and an inaccessible path, it returns -1.
        /// </summary>
        public long GetEffectiveSize()
        {
            long size;
            // Any offset other than the -1 default counts as recorded, including 0.
            if (dataOffset != -1L)
            {
                size = fields.b;
            }
            else if (new FileNode(path).IsAccessible())
            {
                // The size is read from a second FileNode built on the same path.
                size = new FileNode(path).Size;
            }
            else
            {
                size = -1L;
            }
            return size;
        }

        public int GetFileFormat()
        {
            return fileFormat;
        }

        public string GetOwnerName()
        {
            return fields.F;
        }

        public StreamAdapter GetContent()
        {
            return fields.c;
        }

        public string GetOwnerGroup()
        {
            return fields.h;
        }

        public bool IsExtendedHeader()
        {
            return extendedHeader;
        }

        /// <summary>
        /// The arguments 4 and 3 match the position and the count of the digit bytes that
        /// FillModeField writes.
        /// </summary>
        public string GetModeString()
        {
            return BufferHelper.z(fields.i, 4, 3);
        }

        public byte[] GetModeBytes()
        {
            return fields.i;
        }

        public byte[] GetRawHeader()
        {
            return rawHeader;
        }

        public string GetLongName()
        {
            return longName;
        }

        public byte[] GetData()
        {
            return fields.q;
        }

        public byte[] GetChecksum()
        {
            return fields.P;
        }

        public void SetReadable(bool value)
        {
            fields.J = value;
        }

        public void SetWritable(bool value)
        {
            fields.T = value;
        }

        public void SetOpen(bool value)
        {
            fields.M = value;
        }

        public void SetRecordType(int value)
        {
            recordType = value;
        }

        public void SetLinkTarget(string value)
        {
            linkTarget = value;
        }

        public void SetSize(long value)
        {
            fields.v = value;
        }

        public void SetName(string value)
        {
            fields.u = value;
        }

        public void SetDataOffset(long value)
        {
            dataOffset = value;
        }

        public void SetMode(int value)
        {
            fields.x = value;
        }

        public void SetHeaderOffset(long value)
        {
            headerOffset = value;
        }

        public void SetPath(string value)
        {
            path = value;
        }

        public void SetEffectiveSize(long value)
        {
            fields.b = value;
        }

        /// <summary>
        /// Only values 1, 2 and 3 change the open flag. For example, 1 clears it, 2 or 3 set it,
        /// and 0 or 4 change only fileFormat and leave the flag as it was.
        /// </summary>
        public void SetFileFormat(int value)
        {
            fileFormat = value;
            if (value == 1)
            {
                fields.M = false;
            }
            if (value == 2)
            {
                fields.M = true;
            }
            if (value == 3)
            {
                fields.M = true;
            }
        }

        public void SetOwnerName(string value)
        {
            fields.F = value;
        }

        public void SetContent(StreamAdapter value)
        {
            fields.c = value;
        }

        public void SetOwnerGroup(string value)
        {
            // Null is stored as an empty string, so the group stays non-null like its constructor
            // default.
            fields.h = value == null ? "" : value;
        }

        public void SetExtendedHeader(bool value)
        {
            extendedHeader = value;
        }

        public void SetModeBytes(byte[] value)
        {
            fields.i = value;
        }

        /// <summary>
        /// Example: "755" passes. "758" throws OpmlException 129 because '8' falls outside 48 to
        /// 55, the character codes of 0 to 7. A failure leaves the previous mode bytes in place,
        /// because fields.i is assigned only after both checks.
        /// </summary>
        public void SetPermissions(string value)
        {
            byte[] digits = BufferHelper.Ux(value);
            // Input that does not convert to exactly three bytes is rejected before the loop reads
            // digits[0..2].
            if (digits.Length != 3)
            {
                throw new OpmlException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
            }
            for (int index = 0; index < 3; index++)
            {
                if (digits[index] < 48 || digits[index] > 55)
                {
                    throw new OpmlException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
                }
            }

            fields.i = BuildModeField(digits);
        }

        public void SetRawHeader(byte[] value)
        {
            rawHeader = value;
        }

        public void SetLongName(string value)
        {
            longName = value;
        }

        public void SetData(byte[] value)
        {
            fields.q = value;
            // Dropping the cached stream makes GetReader build a new one over the new array,
            // rather than keep reading the old one.
            bufferReader = null;
        }

        /// <summary>
        /// Copies count bytes from source, starting at offset, into a new array. For example,
        /// offset 512 and count 100 take source[512] through source[611].
        /// </summary>
        public void LoadData(byte[] source, int offset, int count)
        {
            fields.q = new byte[count];
            // The cache is reset before the copy so that no stream is left over an array that has
            // been replaced.
            bufferReader = null;
            ArrayCopier2.CopyArray(source, offset, fields.q, 0, count);
        }

        public void SetChecksum(byte[] value)
        {
            // Null is ignored, so the existing checksum bytes stay in place.
            if (value != null)
            {
                fields.P = value;
            }
        }

        /// <summary>
        /// Returns filePath unchanged when it has no separator. Otherwise it keeps what follows the
        /// last one: "logs/app.txt" has its separator at index 4, so the text from index 5 onward
        /// is taken.
        /// </summary>
        public static string StripDirectory(string filePath)
        {
            int separator = FindLastSeparator(filePath);
            string result;
            if (separator == -1)
            {
                result = filePath;
            }
            else
            {
                result = BufferHelper.Substring2(filePath, separator + 1);
            }
            return result;
        }

        /// <summary>
        /// Takes the later of the last backslash and the last slash, so mixed separators work. In
        /// "a/b\c" they sit at 1 and 3, and 3 wins. StripDirectory treats -1 as no separator found.
        /// </summary>
        protected internal static int FindLastSeparator(string filePath)
        {
            int backslash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(filePath, '\\', 633, 581);
            int slash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(filePath, '/', 816, 780);
            return Math.Max(slash, backslash);
        }

        public string GetChecksumString()
        {
            return BufferHelper.Uk(BufferHelper.x(8, fields.P));
        }

        /// <summary>
        /// Makes a shallow copy, so the arrays and the cached reader stream are shared with the
        /// original. A clone's GetReader can therefore continue from the original's stream
        /// position.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        internal StreamAdapter GetReader()
        {
            StreamAdapter reader;
            if (fields.q != null && fields.q.Length > 0)
            {
                // The stream over the buffer is created once and reused, so later readers share
                // its position. SetData and LoadData reset it, so a new payload gets a new stream.
                if (bufferReader == null)
                {
                    bufferReader = new ByteStream2(fields.q);
                }
                reader = bufferReader;
            }
            else
            {
                // This is used when the buffer is null or empty, so an empty array set by SetData
                // does not hide a stream set by SetContent.
                reader = GetContent();
            }
            return reader;
        }
    }
}

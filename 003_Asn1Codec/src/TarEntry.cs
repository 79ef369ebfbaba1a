/*
 * Holds the metadata and data source for one tar archive entry: its name, prefix, link name, owner
 * details, size, positions in the archive and permission bytes. Several values live in inherited
 * members (Length is the header offset, Reason the full path, IsValid the writable flag), and
 * others share one PacketState record. Entry data comes from a byte array or from a source stream,
 * and GetReadableSource picks between them. Every constructor sets the mode from "644", so the
 * mode bytes are never null after construction.
 */
using System;

namespace Asn1Codec
{
    internal class TarEntry : ConnectionBase
    {
        public const int TypeRegular = 0;

        public const int TypeDirectory = 1;

        public const int TypeLink = 2;

        public const int TypeSymlink = 3;

        private bool isExtended = false;

        private int uid = 0;

        private string linkName = "";

        private string name = "";

        private string userName = "";

        private string groupName = "";

        private string prefix = "";

        private long size = 0L;

        /// <summary>
        /// Both -1 values mean that no position in an archive has been recorded; GetDataLength
        /// checks dataOffset against -1 to choose between dataLength and the file on disk.
        /// </summary>
        private long dataOffset = -1L;

        private long dataLength = -1L;

        private BufferedStreamBase source = null;

        private byte[] content = ProtocolConstants.EmptyBytes;

        /// <summary>
        /// A cached wrapper over content, built lazily by GetReadableSource; it is kept only while
        /// content stays the same.
        /// </summary>
        private BufferedStreamBase contentStream = null;

        private byte[] buffer = ProtocolConstants.EmptyBytes;

        /// <summary>
        /// One record holds several unrelated flags: hasData is the directory flag, offset the type
        /// flag, length the kind, payload the 8-byte mode field, hashBytes the owner bytes and
        /// isCritical the padded flag.
        /// </summary>
        private SignaturePacket.PacketState state = new SignaturePacket.PacketState
        {
            hasData = false,
            offset = -1,
            length = 0,
            payload = null,
            hashBytes = null,
            isCritical = false
        };

        public static byte[] CreateModeField(byte[] digits)
        {
            byte[] array = new byte[8];
            WriteModeField(digits, array);
            return array;
        }

        /// <summary>
        /// The field must hold at least 8 bytes and digits at least 3. It is filled as the fixed
        /// ASCII prefix 0100, then the three digits, then a trailing zero byte.
        /// </summary>
        public static void WriteModeField(byte[] digits, byte[] field)
        {
            field[0] = 48;
            field[1] = 49;
            field[2] = 48;
            field[3] = 48;
            field[4] = digits[0];
            field[5] = digits[1];
            field[6] = digits[2];
            field[7] = 0;
        }

        /// <summary>
        /// The entry name is stored as given and the path goes into Reason; no source stream is
        /// set.
        /// </summary>
        public TarEntry(string entryName, string fullPath)
        {
            Length = 0L;
            IsValid = true;
            name = entryName;
            Reason = fullPath;
            SetModeFromOctal("644");
        }

        public TarEntry(string entryName, BufferedStreamBase entrySource)
        {
            Reason = "";
            Length = 0L;
            IsValid = true;
            name = entryName;
            source = entrySource;
            SetModeFromOctal("644");
        }

        /// <summary>
        /// The entry name is the last path segment, so "dir/a.txt" gives "a.txt".
        /// </summary>
        public TarEntry(string fullPath)
        {
            Length = 0L;
            IsValid = true;
            Reason = fullPath;
            name = GetFileName(fullPath);
            SetModeFromOctal("644");
        }

        public TarEntry()
        {
            Reason = "";
            Length = 0L;
            IsValid = true;
            SetModeFromOctal("644");
        }

        /// <summary>
        /// Returns the same flag that SetWritable sets.
        /// </summary>
        public bool GetOsMajor()
        {
            return IsValid;
        }

        public bool IsPadded()
        {
            return state.isCritical;
        }

        public bool IsDirectory()
        {
            return state.hasData;
        }

        public int GetUid()
        {
            return uid;
        }

        public string GetLinkName()
        {
            return linkName;
        }

        public long GetTag()
        {
            return size;
        }

        public string GetDnTag()
        {
            return name;
        }

        public long GetDataOffset()
        {
            return dataOffset;
        }

        public int GetTypeFlag()
        {
            return state.offset;
        }

        public long GetHeaderOffset()
        {
            return Length;
        }

        public string GetFullPath()
        {
            return Reason;
        }

        /// <summary>
        /// The recorded length wins once a data offset is set. Otherwise the size of the file at
        /// the full path is used, and -1 is returned if that file does not exist.
        /// </summary>
        public long GetDataLength()
        {
            if (dataOffset != -1)
            {
                return dataLength;
            }
            if (new ByteEncoder(Reason).Exists())
            {
                return new ByteEncoder(Reason).Length;
            }
            return -1L;
        }

        public int GetKind()
        {
            return state.length;
        }

        public string GetUserName()
        {
            return userName;
        }

        public BufferedStreamBase GetSource()
        {
            return source;
        }

        public string GetGroupName()
        {
            return groupName;
        }

        public bool GetIsExtended()
        {
            return isExtended;
        }

        /// <summary>
        /// Decodes the three digit bytes at index 4 of the mode field, so the default mode gives
        /// "644".
        /// </summary>
        public string GetVersion()
        {
            return (string)TextCodec3.DecodeWithDefaultEncoding(state.payload, 4, 3);
        }

        public byte[] GetModeBytes()
        {
            return state.payload;
        }

        public byte[] GetOwnerBytes()
        {
            return state.hashBytes;
        }

        public string GetPrefix()
        {
            return prefix;
        }

        public byte[] GetContent()
        {
            return content;
        }

        public byte[] GetBuffer()
        {
            return buffer;
        }

        public void SetWritable(bool value)
        {
            IsValid = value;
        }

        public void SetPadded(bool value)
        {
            state.isCritical = value;
        }

        public void SetDirectory(bool value)
        {
            state.hasData = value;
        }

        public void SetUid(int value)
        {
            uid = value;
        }

        public void SetLinkName(string value)
        {
            linkName = value;
        }

        public void SetSize(long value)
        {
            size = value;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public void SetDataOffset(long value)
        {
            dataOffset = value;
        }

        public void SetKind(int value)
        {
            state.offset = value;
        }

        public void SetHeaderOffset(long value)
        {
            Length = value;
        }

        public void SetFullPath(string value)
        {
            Reason = value;
        }

        public void SetDataLength(long value)
        {
            dataLength = value;
        }

        /// <summary>
        /// Stores the kind and changes the directory flag for kinds 1 to 3: kind 1 clears it, while
        /// kinds 2 and 3 set it. Any other value leaves the flag as it was.
        /// </summary>
        public void ApplyKind(int value)
        {
            state.length = value;
            if (value == 1)
            {
                state.hasData = false;
            }
            if (value == 2)
            {
                state.hasData = true;
            }
            if (value == 3)
            {
                state.hasData = true;
            }
        }

        public void SetUserName(string value)
        {
            userName = value;
        }

        public void SetSource(BufferedStreamBase value)
        {
            source = value;
        }

        /// <summary>
        /// A null group name is stored as "", so GetGroupName never returns null through this
        /// setter.
        /// </summary>
        public void SetGroupName(string value)
        {
            groupName = value == null ? "" : value;
        }

        public void SetExtended(bool value)
        {
            isExtended = value;
        }

        public void SetModeBytes(byte[] value)
        {
            state.payload = value;
        }

        /// <summary>
        /// Checks the text before it replaces the stored mode field, so a failed call leaves the
        /// earlier mode in place. For example, "755" encodes to three bytes in the range 48 to 55,
        /// and the field becomes 0100755 followed by a zero byte.
        /// </summary>
        public void SetModeFromOctal(string value)
        {
            byte[] array = (byte[])TextCodec3.EncodeDefault(value);
            // The encoding must yield exactly three bytes, so "64" and "0644" are both rejected.
            if (array.Length != 3)
            {
                throw new OpmlException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
            }
            for (int i = 0; i < 3; i++)
            {
                // 48 to 55 is the ASCII range for the digits 0 to 7 named in the message.
                if (array[i] < 48 || array[i] > 55)
                {
                    throw new OpmlException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
                }
            }
            state.payload = CreateModeField(array);
        }

        public void SetOwnerBytes(byte[] value)
        {
            state.hashBytes = value;
        }

        public void SetPrefix(string value)
        {
            prefix = value;
        }

        /// <summary>
        /// Dropping the cached stream makes the next GetReadableSource call wrap the new array
        /// instead of the old one.
        /// </summary>
        public void SetContent(byte[] value)
        {
            content = value;
            contentStream = null;
        }

        /// <summary>
        /// Copies count bytes starting at data[offset] into a new array, so later changes to data
        /// do not reach the entry.
        /// </summary>
        public void SetContentRange(byte[] data, int offset, int count)
        {
            content = new byte[count];
            contentStream = null;
            ArrayCopier.Copy(data, offset, content, 0, count);
        }

        /// <summary>
        /// A null value is ignored and the previous buffer is kept.
        /// </summary>
        public void SetBuffer(byte[] value)
        {
            if (value != null)
            {
                buffer = value;
            }
        }

        /// <summary>
        /// Returns the text after the last separator, either '/' or '\'. For "dir/sub\a.txt" the
        /// last separator is '\' at index 7, giving "a.txt". A path with no separator is returned
        /// whole, and a path that ends in a separator gives "".
        /// </summary>
        public static string GetFileName(string path)
        {
            int num = LastSeparatorIndex(path);
            if (num == -1)
            {
                return path;
            }
            return (string)TextCodec3.SubstringFrom(path, num + 1);
        }

        /// <summary>
        /// Whichever separator occurs later wins; the result is -1 only when the path contains
        /// neither.
        /// </summary>
        protected internal static int LastSeparatorIndex(string path)
        {
            int num = path.LastIndexOf('\\');
            int num2 = path.LastIndexOf('/');
            return Math.Max(num2, num);
        }

        /// <summary>
        /// Decodes as text the bytes that ExtractBytes takes from the buffer using the count 8.
        /// </summary>
        public string GetBufferText()
        {
            return (string)TextCodec3.DecodeAsciiOrLatin1(TextCodec3.ExtractBytes(8, buffer));
        }

        /// <summary>
        /// The copy is shallow: the content array, the buffer, the source stream and the cached
        /// content stream are shared with the original, so a read through one entry moves the
        /// position seen by the other.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Non-empty content takes priority over the source stream. The memory stream is created
        /// once and reused, so its read position carries over between calls; replacing the
        /// content drops it, so the next call wraps the new content.
        /// </summary>
        internal BufferedStreamBase GetReadableSource()
        {
            if (content != null && content.Length > 0)
            {
                if (contentStream == null)
                {
                    contentStream = new MemoryBackedStream(content);
                }
                return contentStream;
            }
            return GetSource();
        }
    }
}

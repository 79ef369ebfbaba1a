/*
 * Reads and writes BER-encoded ASN.1 data held in byte arrays. On the reading side, a BerStream
 * walks a buffer one tag-length-value element at a time. ReadHeader and ReadLength set the current
 * flags, contentLength and indefinite/end-of-contents state, and typed readers then consume the
 * content bytes. On the writing side, each value is appended to a private output buffer.
 * BuildEncoded wraps that buffer in the stream's own tag, and WriteSegment or WriteReader nests
 * the result into a parent writer. IsValidEncoding checks a whole encoding's structure on its own,
 * without keeping any reader state.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
namespace Ciphers
{
    /// <summary>
    /// Each instance is used either as a reader over data/position/length or as a writer into
    /// output. The constructors that take a buffer leave output null, so only the parameterless
    /// constructor and Reset prepare an instance for writing.
    /// </summary>
    internal sealed class BerStream
    {
        /// <summary>
        /// Codes carried by CodecException. Callers compare against EndOfDataCode to tell running
        /// out of bytes apart from malformed content.
        /// </summary>
        public const int EncodingErrorCode = 445;
        public const int DecodingErrorCode = 446;
        public const int EndOfDataCode = 447;
        public const int UnsupportedVersionCode = 305;
        /// <summary>
        /// Universal tag numbers. They are combined with the class bits and the Constructed bit
        /// (32) to form an identifier byte.
        /// </summary>
        public const int TagBoolean = 1;
        public const int TagInteger = 2;
        public const int TagBitString = 3;
        public const int TagOctetString = 4;
        public const int TagNull = 5;
        public const int TagObjectIdentifier = 6;
        public const int TagEnumerated = 10;
        public const int TagUtf8String = 12;
        public const int TagSequence = 16;
        public const int TagSet = 17;
        public const int TagPrintableString = 19;
        public const int TagIA5String = 22;
        public const int TagUtcTime = 23;
        public const int TagGeneralizedTime = 24;
        public const int ClassUniversal = 0;
        public const int ClassApplication = 64;
        public const int ClassContextSpecific = 128;
        public const int ClassPrivate = 192;
        public const int Primitive = 0;
        public const int Constructed = 32;
        public const int ContextTag = 128;
        public const int TagBmpString = 30;
        /// <summary>
        /// Low five bits of an identifier byte. When all five are set, the tag uses the multi-byte
        /// form, which ReadHeader rejects with UnsupportedVersionCode.
        /// </summary>
        public const int VersionMask = 31;
        /// <summary>
        /// High bit of a length byte. When set, the lower seven bits give either the count of
        /// length bytes that follow, or 0 for indefinite length.
        /// </summary>
        public const int LengthFlagBit = 128;
        internal const int NoByte = -1;
        internal const int ByteMask = 255;
        private const int IntSize = 4;
        private const int MaxLengthBytes = 4;
        private const int LongSize = 8;
        /// <summary>
        /// Bytes being read; position indexes the next unread byte.
        /// </summary>
        protected internal byte[] data;
        protected internal int position;
        /// <summary>
        /// Exclusive read limit. A sub-reader shares its parent's data but may stop earlier than
        /// data.Length.
        /// </summary>
        protected internal int length;
        /// <summary>
        /// Identifier byte of the element whose header was read last.
        /// </summary>
        protected internal int flags;
        /// <summary>
        /// Content length decoded by the last ReadLength; it is not updated for indefinite or
        /// end-of-contents headers.
        /// </summary>
        protected internal int contentLength;
        protected internal bool isIndefinite;
        /// <summary>
        /// True when this reader was opened inside an indefinite-length parent, so its content ends
        /// with a two-byte end-of-contents marker.
        /// </summary>
        protected internal bool isNested;
        protected internal bool hasEndOfContents;
        /// <summary>
        /// Encoded bytes written by the Write methods; BuildEncoded wraps them in the tag held in
        /// state.Total.
        /// </summary>
        private ExecBuffer output;
        protected internal BerStream parent;
        internal bool useDefiniteLength;
        /// <summary>
        /// Offset of an indefinite-length segment within output. When nonzero, BuildEncoded also
        /// switches to indefinite form.
        /// </summary>
        internal int prefixLength;
        /// <summary>
        /// Total holds the tag to wrap written output in. Depth and Limit cache the byte offset and
        /// element index last reached by SeekTo.
        /// </summary>
        private LockGate.LockState state;
        /// <summary>
        /// Opens a sub-reader over the parent's data. It inherits the parent's indefinite flag as
        /// isNested, so SkipEndOfContents knows to step over the terminator and report the new
        /// position back to the parent.
        /// </summary>
        internal BerStream(byte[] buffer, int tag, BerStream parentStream)
        {
            state = new LockGate.LockState();
            data = Asn1Codec.SessionBase.EmptyBytes;
            position = 0;
            state.Depth = 0;
            state.Limit = 0;
            length = 0;
            flags = 0;
            contentLength = 0;
            isIndefinite = false;
            isNested = false;
            hasEndOfContents = false;
            state.Total = 0;
            output = null;
            parent = null;
            useDefiniteLength = true;
            prefixLength = 0;
            data = buffer;
            state.Total = tag;
            // Must run before any other use of parentStream: a null parent throws here.
            isNested = parentStream.isIndefinite;
            length = buffer.Length;
            parent = parentStream;
        }
        internal BerStream(byte[] buffer, int tag)
        {
            state = new LockGate.LockState();
            data = Asn1Codec.SessionBase.EmptyBytes;
            position = 0;
            state.Depth = 0;
            state.Limit = 0;
            length = 0;
            flags = 0;
            contentLength = 0;
            isIndefinite = false;
            isNested = false;
            hasEndOfContents = false;
            state.Total = 0;
            output = null;
            parent = null;
            useDefiniteLength = true;
            prefixLength = 0;
            data = buffer;
            state.Total = tag;
            length = buffer.Length;
        }
        internal BerStream(byte[] buffer)
        {
            state = new LockGate.LockState();
            data = Asn1Codec.SessionBase.EmptyBytes;
            position = 0;
            state.Depth = 0;
            state.Limit = 0;
            length = 0;
            flags = 0;
            contentLength = 0;
            isIndefinite = false;
            isNested = false;
            hasEndOfContents = false;
            state.Total = 0;
            output = null;
            parent = null;
            useDefiniteLength = true;
            prefixLength = 0;
            data = buffer;
            length = buffer.Length;
        }
        /// <summary>
        /// Prepares the instance for writing again. It gives it a fresh output buffer and clears
        /// the read buffer, tag, seek cache and header fields; isIndefinite, isNested and the
        /// length-mode settings are not touched.
        /// </summary>
        internal void Reset()
        {
            output = new ExecBuffer();
            data = Asn1Codec.SessionBase.EmptyBytes;
            state.Total = 0;
            parent = null;
            position = 0;
            state.Depth = 0;
            state.Limit = 0;
            length = 0;
            flags = 0;
            contentLength = 0;
        }
        internal int GetTag()
        {
            return state.Total;
        }
        internal int GetFlags()
        {
            return flags;
        }
        /// <summary>
        /// Grows the read buffer by copying both old and new bytes into a fresh array; a null
        /// argument adds nothing. length is set to the new array size, so any earlier trimming of
        /// length is dropped.
        /// </summary>
        internal void AppendBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                bytes = new byte[0];
            }
            byte[] previous = data;
            length += bytes.Length;
            data = new byte[length];
            ArrayUtil.Copy(previous, 0, data, 0, previous.Length);
            ArrayUtil.Copy(bytes, 0, data, previous.Length, bytes.Length);
        }
        internal bool IsAtEnd()
        {
            return !HasMoreData();
        }
        /// <summary>
        /// Looks ahead by parsing the next header and then restoring position, contentLength and
        /// flags, so callers can test without consuming. It returns false at the read limit, on an
        /// end-of-contents header, or when the header itself runs off the end. For a definite
        /// header it returns true only if the content fits: at position 10 with contentLength 5 it
        /// needs data.Length ≥ 15.
        /// </summary>
        protected internal bool HasMoreData()
        {
            int savedPosition = position;
            int savedContentLength = contentLength;
            int savedFlags = flags;
            bool result;
            try
            {
                if (position >= length)
                {
                    result = false;
                }
                else
                {
                    ReadHeader();
                    if (hasEndOfContents)
                    {
                        result = false;
                    }
                    else if (isNested)
                    {
                        result = true;
                    }
                    else
                    {
                        result = position + contentLength - 1 < data.Length;
                    }
                }
            }
            catch (CodecException ex)
            {
                // Only running out of bytes counts as "no more data"; malformed headers still
                // surface as errors.
                if (ex.GetCode() != EndOfDataCode)
                {
                    throw;
                }
                result = false;
            }
            position = savedPosition;
            contentLength = savedContentLength;
            flags = savedFlags;
            return result;
        }
        /// <summary>
        /// Drops every byte before position by copying the rest to a new array. After this, offset
        /// 0 is the next unread element.
        /// </summary>
        internal void DiscardConsumed()
        {
            length -= position;
            byte[] previous = data;
            data = new byte[length];
            ArrayUtil.Copy(previous, position, data, 0, length);
            position = 0;
        }
        /// <summary>
        /// Replaces the buffer with just the content of the next element, so later reads see its
        /// children starting at offset 0. The seek cache is cleared because its offsets referred to
        /// the old buffer.
        /// </summary>
        internal void TrimToContent()
        {
            ReadHeader();
            if (position + contentLength > data.Length)
            {
                throw new CodecException(EndOfDataCode, "No more data.");
            }
            byte[] content = new byte[contentLength];
            ArrayUtil.Copy(data, position, content, 0, contentLength);
            data = content;
            length = contentLength;
            state.Limit = 0;
            state.Depth = 0;
            position = 0;
        }
        /// <summary>
        /// Renders components as dotted text. Each int is masked to its unsigned 32-bit value, so a
        /// negative component prints as a large positive number; {1,2,840} gives "1.2.840".
        /// </summary>
        internal static string FormatObjectId(int[] components)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int count = components.Length;
            for (int index = 0; index < count; index++)
            {
                DataBlob.AppendNumber<System.Text.StringBuilder>(builder, 4294967295L & components[index], 110, 'c');
                if (index < count - 1)
                {
                    ArgumentList.AppendChar<System.Text.StringBuilder>(builder, '.', '\u0324', '\u0366');
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Removes the first complete element (header included) from the front of the buffer and
        /// returns its bytes, or null when none remains. SeekTo(1) leaves state.Depth at the start
        /// of the second element, which is exactly the length of the first.
        /// </summary>
        internal byte[] ReadOctetsOrNull()
        {
            if (!HasMoreData())
            {
                return null;
            }
            SeekTo(1);
            byte[] element = new byte[state.Depth];
            ArrayUtil.Copy(data, 0, element, 0, element.Length);
            // position equals state.Depth after SeekTo, so this discards precisely the element
            // just copied. The cache and header fields are then reset to match the shortened
            // buffer.
            DiscardConsumed();
            state.Depth = position;
            state.Limit = 0;
            flags = 0;
            contentLength = 0;
            state.Total = 0;
            return element;
        }
        /// <summary>
        /// The new reader is tagged with the identifier byte of the element whose content it wraps.
        /// </summary>
        internal BerStream TryOpenContent()
        {
            return HasMoreData() ? new BerStream(ReadContent(), flags) : null;
        }
        internal BerStream OpenContent()
        {
            return new BerStream(ReadContent(), flags);
        }
        internal BerStream OpenContentAt(int index)
        {
            return new BerStream(ReadBytesTagged(index), flags);
        }
        /// <summary>
        /// Returns null when the indexed element is absent, or when reading it fails with the given
        /// code. Any other failure propagates.
        /// </summary>
        internal BerStream TryOpen(int index, int errorCode)
        {
            try
            {
                byte[] content = TryReadBytes(index, errorCode);
                if (content == null)
                {
                    return null;
                }
                return new BerStream(content, flags);
            }
            catch (CodecException ex)
            {
                if (ex.GetCode() != errorCode)
                {
                    throw;
                }
                return null;
            }
        }
        /// <summary>
        /// Returns null when the seek ends at or past the buffer end, rather than throwing as
        /// OpenContentAt would.
        /// </summary>
        internal BerStream PeekContent(int index)
        {
            SeekTo(index);
            if (position >= data.Length)
            {
                return null;
            }
            return new BerStream(ReadContent(), flags);
        }
        internal int ReadTaggedInteger(int index)
        {
            SeekTo(index);
            return ReadInteger();
        }
        /// <summary>
        /// Decodes a two's-complement integer into an int. Content longer than four bytes is
        /// accepted only if every extra leading byte is zero. The sign comes from the first
        /// remaining byte: for content FF FE the value starts at -1, stays -1 after FF, and ends as
        /// -2 after FE.
        /// </summary>
        internal int ReadInteger()
        {
            ReadHeader();
            int byteCount = contentLength;
            if (contentLength > 4)
            {
                for (int index = 0; index < contentLength - 4; index++)
                {
                    if (ReadByte() != 0)
                    {
                        throw new CodecException(DecodingErrorCode, "Error decoding.");
                    }
                }
                byteCount = 4;
            }
            int value = (PeekByte() & LengthFlagBit) != 0 ? -1 : 0;
            for (int index = 0; index < byteCount; index++)
            {
                value = value << 8 | ReadByte();
            }
            return value;
        }
        /// <summary>
        /// Returns the content as an unsigned 32-bit value. Five bytes are allowed only with a
        /// leading zero, so 00 FF FF FF FF yields 4294967295 after the final mask.
        /// </summary>
        internal long ReadLongValue(int index)
        {
            SeekTo(index);
            ReadHeader();
            int first = PeekByte();
            if (contentLength > 5 || (contentLength == 5 && first != 0))
            {
                throw new CodecException(DecodingErrorCode, "Error decoding.");
            }
            int value = (first & LengthFlagBit) != 0 ? -1 : 0;
            for (int i = 0; i < contentLength; i++)
            {
                value = value << 8 | ReadByte();
            }
            return value & 4294967295L;
        }
        /// <summary>
        /// Same decoding as ReadLongValue but without the length check; bytes beyond four shift
        /// earlier bits out of the int.
        /// </summary>
        internal long ReadLongField(int index)
        {
            SeekTo(index);
            ReadHeader();
            int first = PeekByte();
            int value = (first & LengthFlagBit) != 0 ? -1 : 0;
            for (int i = 0; i < contentLength; i++)
            {
                value = value << 8 | ReadByte();
            }
            return value & 4294967295L;
        }
        /// <summary>
        /// Signed 64-bit decode allowing up to nine bytes, the ninth only as a leading zero pad.
        /// </summary>
        internal long ReadLong64(int index)
        {
            SeekTo(index);
            ReadHeader();
            int first = PeekByte();
            if (contentLength > 9 || (contentLength == 9 && first != 0))
            {
                throw new CodecException(DecodingErrorCode, "Error decoding.");
            }
            long value = (first & LengthFlagBit) != 0 ? -1L : 0L;
            for (int i = 0; i < contentLength; i++)
            {
                value = value << 8 | (long)ReadByte();
            }
            return value;
        }
        internal byte[] ReadBytesTagged(int index)
        {
            SeekTo(index);
            return ReadContent();
        }
        /// <summary>
        /// Treats both a missing element and a failure with the given code as absence and returns
        /// null.
        /// </summary>
        internal byte[] TryReadBytes(int index, int errorCode)
        {
            try
            {
                SeekTo(index);
                if (position >= length)
                {
                    return null;
                }
                return ReadContent();
            }
            catch (CodecException ex)
            {
                if (ex.GetCode() != errorCode)
                {
                    throw;
                }
                return null;
            }
        }
        /// <summary>
        /// The sub-reader starts at this element's content. For definite length its limit is the
        /// content end. For indefinite length it keeps the full buffer limit and relies on the
        /// end-of-contents marker.
        /// </summary>
        protected internal BerStream CreateSubReader()
        {
            ReadHeader();
            BerStream reader = new BerStream(data, flags, this);
            reader.position = position;
            if (!isIndefinite)
            {
                reader.length = position + contentLength;
            }
            return reader;
        }
        /// <summary>
        /// Called once a sub-reader has consumed its children; it fails if anything but an
        /// end-of-contents header remains. For a nested reader it steps over the two marker bytes,
        /// then hands the resulting position back to the parent so the parent resumes after the
        /// element.
        /// </summary>
        protected internal void SkipEndOfContents()
        {
            if (!IsAtEnd())
            {
                throw new CodecException(DecodingErrorCode, "Error decoding.");
            }
            if (isNested)
            {
                position += 2;
            }
            if (parent != null)
            {
                parent.position = position;
            }
        }
        /// <summary>
        /// Returns an element's content bytes and advances past it. For indefinite length the
        /// element must be constructed: its children's contents are read recursively and
        /// concatenated, as with a segmented OCTET STRING.
        /// </summary>
        internal byte[] ReadContent()
        {
            ReadHeader();
            byte[] result;
            if (!isIndefinite)
            {
                if (position + contentLength > data.Length)
                {
                    throw new CodecException(EndOfDataCode, "No more data.");
                }
                result = new byte[contentLength];
                ArrayUtil.Copy(data, position, result, 0, contentLength);
                position += contentLength;
            }
            else
            {
                if ((flags & Constructed) == 0)
                {
                    throw new CodecException(DecodingErrorCode, "Error decoding.");
                }
                // Steps back over the two header bytes (identifier and the 0x80 length byte) so
                // CreateSubReader can re-read the same header and start at its content.
                position -= 2;
                BerStream reader = CreateSubReader();
                ByteBuffer buffer = new ByteBuffer();
                while (!reader.IsAtEnd())
                {
                    buffer.Append(reader.ReadContent());
                }
                reader.SkipEndOfContents();
                result = buffer.ToArray();
            }
            return result;
        }
        /// <summary>
        /// Expects exactly four content bytes and joins them with dots; content C0 A8 00 01 gives
        /// 192.168.0.1.
        /// </summary>
        internal string ReadIPAddress(int index)
        {
            byte[] address = ReadBytesTagged(index);
            if (address.Length != 4)
            {
                throw new CodecException(DecodingErrorCode, "Error decoding.");
            }
            object[] parts = new object[7];
            parts[0] = address[0] & ByteMask;
            parts[1] = ".";
            parts[2] = address[1] & ByteMask;
            parts[3] = ".";
            parts[4] = address[2] & ByteMask;
            parts[5] = ".";
            parts[6] = address[3] & ByteMask;
            return BreakException2.JoinParts(parts, 1001, '\u03BD') as string;
        }
        /// <summary>
        /// The first content byte is the count of unused bits in the last byte, so it must be 0 to
        /// 7. Empty content is also rejected.
        /// </summary>
        internal byte[] ReadBitString()
        {
            byte[] content = ReadContent();
            if (contentLength == 0 || content[0] > 7)
            {
                throw new CodecException(DecodingErrorCode, "Error decoding.");
            }
            return content;
        }
        internal int[] ReadObjectId(int index)
        {
            SeekTo(index);
            return ReadObjectIdComponents();
        }
        internal string ReadObjectIdentifier()
        {
            return FormatObjectId(ReadObjectIdComponents());
        }
        /// <summary>
        /// Decodes base-128 subidentifiers, where a byte with the high bit set means more bytes
        /// follow. Slot 0 is left free so the first subidentifier, stored at slot 1, can be split
        /// into two arcs: content 2A 86 48 decodes to 42 and 840, and 42 becomes 1 and 2.
        /// </summary>
        internal int[] ReadObjectIdComponents()
        {
            int count = 1;
            int[] components = new int[ByteMask];
            ReadHeader();
            // Empty content yields the single-component array {0}.
            if (contentLength == 0)
            {
                return new int[1];
            }
            int remaining = contentLength;
            while (remaining > 0)
            {
                int value = 0;
                int current;
                do
                {
                    current = ReadByte();
                    // Rejects the subidentifier when any of the top seven bits is set before
                    // another 7-bit shift, which keeps the accumulated value within 32 bits.
                    if ((value & 4261412864L) != 0L)
                    {
                        throw new CodecException(DecodingErrorCode, "Error decoding: subidentifier too long.");
                    }
                    value = (value << 7) + (current & ~LengthFlagBit);
                    remaining--;
                }
                while ((current & LengthFlagBit) != 0);
                // The buffer holds 255 entries, and slot 0 is reserved, so at most 254
                // subidentifiers are accepted.
                if (count == ByteMask)
                {
                    throw new CodecException(DecodingErrorCode, FeedSource.ConcatParts<object, object, object>("Error decoding: MaxObjID value (", ByteMask, ") has been reached.", '\u0322', 880));
                }
                components[count++] = value;
            }
            int[] result = new int[count];
            ArrayUtil.Copy(components, 0, result, 0, count);
            int first = result[1];
            result[0] = first / 40;
            result[1] = first % 40;
            return result;
        }
        internal string ReadObjectIdString(int index)
        {
            return FormatObjectId(ReadObjectId(index));
        }
        internal void ReadNull()
        {
            ReadHeader();
            if (contentLength != 0)
            {
                throw new CodecException(DecodingErrorCode, "Error decoding: malformed NULL.");
            }
        }
        /// <summary>
        /// Returns the identifier byte of the indexed element without consuming it.
        /// </summary>
        internal int ReadByteTagged(int index)
        {
            SeekTo(index);
            return PeekByte();
        }
        /// <summary>
        /// Returns -1 instead of throwing when no byte is left.
        /// </summary>
        internal int TryReadByte()
        {
            try
            {
                return PeekByte();
            }
            catch (CodecException)
            {
                return -1;
            }
        }
        /// <summary>
        /// Reads one identifier byte and then the length. Multi-byte tags are not supported, so
        /// every identifier is exactly one byte.
        /// </summary>
        internal void ReadHeader()
        {
            flags = ReadByte();
            if ((flags & VersionMask) == VersionMask)
            {
                throw new CodecException(UnsupportedVersionCode, "Unsupported version.");
            }
            ReadLength();
        }
        internal void ReadLength()
        {
            int lengthByte = ReadByte();
            // An end-of-contents header is an identifier and length byte that are both zero once
            // bit 0x20 is ignored. contentLength and isIndefinite are left unchanged in that case.
            hasEndOfContents = (flags & ~Constructed) == 0 && (lengthByte & ~Constructed) == 0;
            if (hasEndOfContents)
            {
                return;
            }
            // Long form: 0x82 01 2C gives two length bytes and a length of 300. A count of zero
            // marks indefinite length. Counts above four are rejected.
            if ((lengthByte & LengthFlagBit) > 0)
            {
                lengthByte = (byte)(lengthByte & ~LengthFlagBit);
                isIndefinite = lengthByte == 0;
                if (isIndefinite)
                {
                    return;
                }
                if (lengthByte > 4)
                {
                    throw new CodecException(DecodingErrorCode, "Error decoding.");
                }
                contentLength = 0;
                for (int i = 0; i < lengthByte; i++)
                {
                    contentLength = contentLength << 8 | ReadByte();
                }
            }
            else
            {
                isIndefinite = false;
                contentLength = lengthByte;
            }
            // A four-byte length with its top bit set overflows to a negative int and is rejected
            // here.
            if (contentLength < 0)
            {
                throw new CodecException(DecodingErrorCode, "Error decoding.");
            }
        }
        protected internal int PeekByte()
        {
            if (position >= length)
            {
                throw new CodecException(EndOfDataCode, "No more data.");
            }
            return data[position] & ByteMask;
        }
        internal int GetPosition()
        {
            return position;
        }
        internal int ReadByte()
        {
            if (position >= length)
            {
                throw new CodecException(EndOfDataCode, "No more data.");
            }
            return data[position++] & ByteMask;
        }
        /// <summary>
        /// Positions at the start of the element with the given zero-based index by skipping whole
        /// elements. It resumes from the cached offset when moving forward and restarts from offset
        /// 0 when moving backward. After SeekTo(2) the cache holds index 2 and that element's
        /// offset, so SeekTo(3) skips only one more element.
        /// </summary>
        internal void SeekTo(int index)
        {
            if (index < state.Limit)
            {
                state.Depth = 0;
                state.Limit = 0;
            }
            position = state.Depth;
            while (state.Limit < index)
            {
                ReadHeader();
                position += contentLength;
                state.Limit++;
            }
            state.Depth = position;
        }
        /// <summary>
        /// Writer constructor: the only constructor that allocates output, so Write calls fail on
        /// readers built from a buffer.
        /// </summary>
        internal BerStream()
        {
            state = new LockGate.LockState();
            data = Asn1Codec.SessionBase.EmptyBytes;
            position = 0;
            state.Depth = 0;
            state.Limit = 0;
            length = 0;
            flags = 0;
            contentLength = 0;
            isIndefinite = false;
            isNested = false;
            hasEndOfContents = false;
            state.Total = 0;
            output = null;
            parent = null;
            useDefiniteLength = true;
            prefixLength = 0;
            output = new ExecBuffer();
        }
        /// <summary>
        /// Splits text into runs of characters accepted by the digit test and parses each run;
        /// every other character only separates runs. "1.2.840" and "1..2.840" both give {1,2,840},
        /// and text without digits gives an empty array. The scratch array holds 255 components.
        /// </summary>
        internal static int[] ParseObjectId(string text)
        {
            int[] components = new int[ByteMask];
            int count = 0;
            int start = 0;
            int end = 0;
            int textLength = AtomFeedWriter3.GetStringLength<string>(text, '\u027F', 515);
            while (end < textLength)
            {
                start = end;
                while (start < textLength && !ExtensionCollection.IsDigitChar(KeyParser.GetCharAt<string>(text, start, 496, '\u01F6'), 482, EncodingErrorCode))
                {
                    start++;
                }
                end = start;
                while (end < textLength && ExtensionCollection.IsDigitChar(KeyParser.GetCharAt<string>(text, end, 975, '\u03C9'), 880, 815))
                {
                    end++;
                }
                if (start != end)
                {
                    components[count++] = (int)ScriptFeedParser.ParseLong<string>(ByteConverter.Substring(text, start, end), 557, 542);
                }
            }
            int[] result = new int[count];
            ArrayUtil.Copy(components, 0, result, 0, count);
            return result;
        }
        internal void SetTag(int tag)
        {
            state.Total = tag;
        }
        /// <summary>
        /// Appends a segment from BuildEncoded. A nonzero prefix marks an indefinite-length part,
        /// so its offset is recorded relative to the current output end. That record makes this
        /// writer's own BuildEncoded use indefinite form as well.
        /// </summary>
        internal void WriteSegment(BerSegment segment)
        {
            if (segment.prefix > 0)
            {
                prefixLength = segment.prefix + (int)output.GetLength();
            }
            try
            {
                output.Write(segment.bytes);
            }
            catch (IOException ex)
            {
                throw new CodecException(ex);
            }
        }
        internal void WriteRawBytes(byte[] bytes)
        {
            try
            {
                output.Write(bytes);
            }
            catch (IOException ex)
            {
                throw new CodecException(ex);
            }
        }
        internal void WriteOctetString(byte[] bytes)
        {
            WriteRawOctets(bytes, TagOctetString);
        }
        internal void WriteIntegerValue(int value)
        {
            WriteInt(value, TagInteger);
        }
        /// <summary>
        /// Written as a non-negative value under the INTEGER tag (2), not under TagEnumerated;
        /// WriteEnumValue uses tag 10.
        /// </summary>
        internal void WriteEnumeratedValue(int value)
        {
            WriteUInt(value, TagInteger);
        }
        internal void WriteLongInteger(long value)
        {
            WriteLong(value, TagInteger);
        }
        /// <summary>
        /// True is encoded as a single 0xFF byte and false as 0x00.
        /// </summary>
        internal void WriteBoolean(bool value, int tag)
        {
            try
            {
                WriteHeader(output, tag, 1);
                output.Write(value ? ByteMask : 0);
            }
            catch (IOException ex)
            {
                throw new CodecException(ex);
            }
        }
        internal void WriteBooleanValue(bool value)
        {
            this.WriteBoolean(value, TagBoolean);
        }
        internal void WriteTagged(int value, int tag)
        {
            WriteInt(value, tag);
        }
        internal void WriteEnumValue(int value)
        {
            WriteUInt(value, TagEnumerated);
        }
        internal void WriteBytes(byte[] bytes, int tag)
        {
            WriteRawOctets(bytes, tag);
        }
        internal void WriteByteArray(byte[] bytes)
        {
            WriteRawOctets(bytes, TagOctetString);
        }
        internal void WriteIPAddress(string address)
        {
            WriteIPAddressString(address, TagOctetString);
        }
        internal void WriteNull()
        {
            WriteEmpty(TagNull);
        }
        internal void WriteObjectIdTagged(string objectId, int tag)
        {
            this.WriteObjectIdComponents(ParseObjectId(objectId), tag);
        }
        internal void WriteObjectIdentifier(string objectId)
        {
            this.WriteObjectIdComponents(ParseObjectId(objectId), TagObjectIdentifier);
        }
        /// <summary>
        /// 48 is TagSequence (16) with the Constructed bit (32). BuildEncoded wraps the accumulated
        /// output in this tag.
        /// </summary>
        internal void BeginSequence()
        {
            state.Total = 48;
        }
        /// <summary>
        /// 49 is TagSet (17) with the Constructed bit (32).
        /// </summary>
        internal void BeginSet()
        {
            state.Total = 49;
        }
        /// <summary>
        /// Writes the shortest two's-complement form. A leading byte is dropped while the top nine
        /// bits (mask 0xFF800000) are all zeros or all ones, keeping at least one byte. For 128 the
        /// bytes shrink from 00 00 00 80 to 00 80, because dropping one more would flip the sign;
        /// -1 becomes the single byte FF.
        /// </summary>
        internal void WriteInt(int value, int tag)
        {
            uint mask = 4286578688u;
            int size = 4;
            while (((value & (long)mask) == 0L || (value & (long)mask) == (long)mask) && size > 1)
            {
                size--;
                value <<= 8;
            }
            try
            {
                WriteHeader(output, tag, size);
            }
            catch (IOException ex)
            {
                throw new CodecException(ex);
            }
            // Emits the remaining bytes from the top, shifting the next byte into the 0xFF000000
            // position each time.
            mask = 4278190080u;
            while (size > 0)
            {
                output.Write((int)(byte)((value & (int)mask) >> 24));
                value <<= 8;
                size--;
            }
        }
        /// <summary>
        /// Treats value as unsigned. If its top bit is set, a 0x00 byte is prepended so readers see
        /// a positive number. 0x80000000 therefore becomes 00 80 00 00 00, and 200 becomes 00 C8.
        /// </summary>
        internal void WriteUInt(int value, int tag)
        {
            bool padded = false;
            int size = 4;
            uint mask = 4278190080u;
            if (((value & (int)mask) >> 24 & LengthFlagBit) != 0)
            {
                padded = true;
                size++;
            }
            mask = 4286578688u;
            while ((value & (long)mask) == 0L && size > 1)
            {
                size--;
                value <<= 8;
            }
            try
            {
                WriteHeader(output, tag, size);
            }
            catch (IOException ex)
            {
                throw new CodecException(ex);
            }
            if (padded)
            {
                output.Write(0);
                size--;
            }
            mask = 4278190080u;
            while (size > 0)
            {
                output.Write((int)(byte)((value & (int)mask) >> 24));
                value <<= 8;
                size--;
            }
        }
        /// <summary>
        /// Always writes all eight bytes without trimming, plus a leading 0x00 when the top bit is
        /// set. Each step outputs the top byte of high, then shifts the top byte of low into high.
        /// </summary>
        internal void WriteLong(long value, int tag)
        {
            bool padded = false;
            int size = 8;
            uint low = (uint)value & uint.MaxValue;
            uint high = (uint)(value >> 32);
            uint mask = 4278190080u;
            if (((high & mask) >> 24 & 128u) != 0u)
            {
                padded = true;
                size++;
            }
            try
            {
                WriteHeader(output, tag, size);
            }
            catch (IOException ex)
            {
                throw new CodecException(ex);
            }
            if (padded)
            {
                output.Write(0);
                size--;
            }
            while (size > 0)
            {
                output.Write((int)(byte)((high & mask) >> 24));
                high = high << 8 | (low & mask) >> 24;
                low <<= 8;
                size--;
            }
        }
        /// <summary>
        /// Writes header and bytes as they are; null is an encoding error instead of an empty
        /// value.
        /// </summary>
        internal void WriteRawOctets(byte[] bytes, int tag)
        {
            if (bytes == null)
            {
                throw new CodecException(EncodingErrorCode, "Error encoding.");
            }
            try
            {
                WriteHeader(output, tag, bytes.Length);
                output.Write(bytes);
            }
            catch (IOException ex)
            {
                throw new CodecException(ex);
            }
        }
        internal void WriteBytesPrimitive(byte[] bytes)
        {
            this.WritePrefixedBytes(bytes, TagInteger);
        }
        /// <summary>
        /// Prepends 0x00 when the first byte has its high bit set, so the value reads as
        /// non-negative. A single-byte array is never padded, so { 0x80 } is written as the one
        /// byte 80.
        /// </summary>
        internal void WritePrefixedBytes(byte[] bytes, int tag)
        {
            if (bytes == null)
            {
                throw new CodecException(EncodingErrorCode, "Error encoding.");
            }
            bool pad = bytes.Length > 1 && bytes[0] >= LengthFlagBit;
            try
            {
                WriteHeader(output, tag, bytes.Length + (pad ? 1 : 0));
                if (pad)
                {
                    output.Write(0);
                }
                output.Write(bytes);
            }
            catch (IOException ex)
            {
                throw new CodecException(ex);
            }
        }
        /// <summary>
        /// Validates the unused-bits byte the same way ReadBitString does, before writing.
        /// </summary>
        internal void WriteBitString(byte[] bytes, int tag)
        {
            if (bytes == null || bytes.Length == 0 || bytes[0] > 7)
            {
                throw new CodecException(EncodingErrorCode, "Error encoding.");
            }
            WriteRawOctets(bytes, tag);
        }
        /// <summary>
        /// Converts the parsed address to its raw bytes, so an IPv4 address yields four octets. An
        /// ArrayListHelper thrown while parsing becomes encoding error 445.
        /// </summary>
        internal void WriteIPAddressString(string address, int tag)
        {
            try
            {
                WriteRawOctets(AddressResolver.GetBytes(AddressResolver.Parse(address)), tag);
            }
            catch (ArrayListHelper)
            {
                throw new CodecException(EncodingErrorCode, "Error encoding: IPAddress not known.");
            }
        }
        internal void WriteEmpty(int tag)
        {
            try
            {
                WriteHeader(output, tag, 0);
            }
            catch (IOException ex)
            {
                throw new CodecException(ex);
            }
        }
        /// <summary>
        /// Encodes an OID: the first two arcs are merged into one byte as 40*a+b, and the rest are
        /// written in base 128 with the high bit set on every byte but the last. For 1.2.840 the
        /// result is 2A 86 48: 840 splits into groups 6 and 72, and the first group gets the high
        /// bit.
        /// </summary>
        private void WriteObjectIdComponents(int[] components, int tag)
        {
            int count = components.Length;
            int index = 0;
            ExecBuffer encoded = new ExecBuffer();
            // With fewer than two components a single zero byte replaces the first pair, and any
            // lone component is skipped.
            if (count < 2)
            {
                encoded.Write(0);
                index++;
            }
            else
            {
                encoded.Write(40 * components[0] + components[1]);
                index += 2;
            }
            while (index < count)
            {
                uint value = (uint)components[index++];
                if (value < 127u)
                {
                    encoded.Write((long)value);
                }
                else
                {
                    uint groupMask = 127u;
                    int groupShift = 0;
                    uint probeMask = 127u;
                    int probeShift = 0;
                    // Finds the highest 7-bit group of value that has any bit set. Its mask and
                    // shift decide where the multi-byte output begins.
                    while (probeMask != 0u)
                    {
                        if ((value & probeMask) != 0u)
                        {
                            groupMask = probeMask;
                            groupShift = probeShift;
                        }
                        probeMask <<= 7;
                        probeShift += 7;
                    }
                    while (groupMask != 127u)
                    {
                        // At shift 28 the mask 127<<28 keeps only four bits (0xF0000000), and one
                        // right shift of that gives 0x01E00000. It is swapped for the full 7-bit
                        // mask 0x0FE00000 so the group at shift 21 is not cut short.
                        if (groupMask == 31457280u)
                        {
                            groupMask = 266338304u;
                        }
                        encoded.Write((long)((value & groupMask) >> groupShift | 128u));
                        groupMask >>= 7;
                        groupShift -= 7;
                    }
                    encoded.Write((long)(value & groupMask));
                }
            }
            byte[] bytes = encoded.GetBytes();
            try
            {
                WriteHeader(output, tag, bytes.Length);
                output.Write(bytes);
            }
            catch (IOException ex)
            {
                throw new CodecException(ex);
            }
        }
        /// <summary>
        /// Appends another writer's output, wrapped in that writer's tag with a definite length
        /// when the tag is nonzero. Unlike WriteSegment, it never uses indefinite form.
        /// </summary>
        internal void WriteReader(BerStream other)
        {
            try
            {
                if (other.state.Total != 0)
                {
                    WriteHeader(output, other.state.Total, (int)other.output.GetLength());
                }
                output.Write(other.output.GetBytes());
            }
            catch (IOException ex)
            {
                throw new CodecException(ex);
            }
        }
        private static void WriteHeader(StreamWrapper stream, int tag, int contentSize)
        {
            stream.Write(tag);
            WriteLengthBytes(stream, contentSize);
        }
        private static void WriteIndefiniteHeader(StreamWrapper stream, int tag)
        {
            stream.Write(tag);
            stream.Write(LengthFlagBit);
        }
        /// <summary>
        /// Short form for lengths below 128. Otherwise it writes the count of needed bytes with the
        /// high bit set, then the bytes most significant first: 300 gives 82 01 2C.
        /// </summary>
        private static void WriteLengthBytes(StreamWrapper stream, int value)
        {
            if (value < LengthFlagBit)
            {
                stream.Write(value);
                return;
            }
            int byteCount = 0;
            for (int i = 0; i < 4; i++)
            {
                if ((value >> (8 * i)) != 0)
                {
                    byteCount = i + 1;
                }
            }
            stream.Write(byteCount | LengthFlagBit);
            for (int i = byteCount; i > 0; i--)
            {
                stream.Write((long)(uint)((value >> (8 * i - 8)) & ByteMask));
            }
        }
        internal bool GetUseDefiniteLength()
        {
            return useDefiniteLength;
        }
        internal void SetUseDefiniteLength(bool value)
        {
            useDefiniteLength = value;
        }
        internal byte[] GetEncodedBytes()
        {
            return BuildEncoded().bytes;
        }
        /// <summary>
        /// Produces the final encoding of this writer. With a tag set it uses indefinite form (tag,
        /// 0x80, content, 00 00) whenever prefixLength is nonzero or definite lengths are disabled,
        /// and definite form otherwise. The returned prefix adds the two header bytes, so an
        /// enclosing writer keeps indefinite form too.
        /// </summary>
        internal BerSegment BuildEncoded()
        {
            BerSegment segment = new BerSegment();
            if (state.Total != 0)
            {
                ExecBuffer encoded = new ExecBuffer();
                try
                {
                    if (prefixLength > 0 || !useDefiniteLength)
                    {
                        WriteIndefiniteHeader(encoded, state.Total);
                        segment.prefix = prefixLength + 2;
                    }
                    else
                    {
                        WriteHeader(encoded, state.Total, (int)output.GetLength());
                    }
                    encoded.Write(output.GetBytes());
                    if (segment.prefix != 0)
                    {
                        encoded.Write(new byte[2]);
                    }
                    segment.bytes = encoded.GetBytes();
                }
                catch (IOException ex)
                {
                    throw new CodecException(ex);
                }
            }
            else
            {
                segment.bytes = output.GetBytes();
                segment.prefix = prefixLength;
            }
            return segment;
        }
        /// <summary>
        /// Checks structure only, using a work queue of byte ranges. Each range must start with a
        /// readable header whose content fits. Constructed content is queued for its own check, and
        /// bytes after the element are queued as the next sibling. Indefinite content ends at the
        /// first pair of zero bytes (ignoring bit 0x20). Any exception, or a missing terminator,
        /// returns false. 30 03 02 01 05 passes: the sequence queues 02 01 05, which fits and
        /// queues nothing.
        /// </summary>
        public static bool IsValidEncoding(byte[] encoded)
        {
            ObjectList pending = new ObjectList();
            FinallyElement.AppendItem<object, ArrayList>(pending, encoded, 689, '\u02F4');
            while (pending.GetCount() > 0)
            {
                byte[] current = (byte[])pending.Get(0);
                pending.RemoveAtIndex(0);
                try
                {
                    BerStream reader = new BerStream(current);
                    reader.ReadHeader();
                    int contentSize = reader.contentLength;
                    byte[] inner = null;
                    byte[] rest = null;
                    if (reader.isIndefinite)
                    {
                        bool terminated = false;
                        for (int index = reader.position; index < reader.length - 1; index++)
                        {
                            byte first = reader.data[index];
                            byte second = reader.data[index + 1];
                            terminated = (first & ~Constructed) == 0 && (second & ~Constructed) == 0;
                            if (terminated)
                            {
                                if ((reader.flags & Constructed) == Constructed)
                                {
                                    inner = Asn1Codec.PemEncodingHelper.CopyRange(reader.data, reader.position, index - reader.position);
                                }
                                if (index + 2 < reader.length)
                                {
                                    rest = Asn1Codec.PemEncodingHelper.CopyRange(reader.data, index + 2, reader.length - index - 2);
                                }
                                break;
                            }
                        }
                        if (!terminated)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (reader.position + contentSize > reader.length)
                        {
                            return false;
                        }
                        if ((reader.flags & Constructed) == Constructed)
                        {
                            inner = Asn1Codec.PemEncodingHelper.CopyRange(reader.data, reader.position, contentSize);
                        }
                        if (reader.position + contentSize < reader.length)
                        {
                            rest = Asn1Codec.PemEncodingHelper.CopyRange(reader.data, reader.position + contentSize, reader.length - reader.position - contentSize);
                        }
                    }
                    if (inner != null)
                    {
                        FinallyElement.AppendItem<object, ArrayList>(pending, inner, 220, '\u0099');
                    }
                    if (rest != null)
                    {
                        FinallyElement.AppendItem<object, ArrayList>(pending, rest, 653, '\u02C8');
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Result of BuildEncoded: the encoded bytes, plus prefix, which is nonzero when an
    /// indefinite-length part is present and gives its offset from the start of bytes.
    /// </summary>
    internal sealed class BerSegment
    {
        internal byte[] bytes;
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct Frame
        {
            internal int Offset;
        }
        internal int prefix = 0;
        public BerSegment()
        {
        }
    }
}

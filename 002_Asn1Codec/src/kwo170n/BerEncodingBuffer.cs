/*
 * Decodes and encodes ASN.1 BER data. On the read side, a position/limit cursor walks a byte
 * array: ReadHeader and ReadLength fill the shared tag, length, indefiniteLength and endOfContents
 * fields, so a header must be read before the typed readers consume the contents it describes.
 * SeekSegment skips whole elements to reach the index-th one. CreateChildDecoder and FinishChild
 * let a child decoder walk a constructed element and hand its end position back to the parent. On
 * the write side, tag-length-value triples are passed to an output stream, and Jt/ToArray wrap
 * that output in outerTag.A as a definite or indefinite element. HP checks that a byte array
 * parses as a complete run of elements.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace kwo170n
{
    sealed partial class BerEncodingBuffer
    {
        public const int T = 445; // Error Encoding
        public const int gem = 446; // Error Decoding
        /// <summary>
        /// Code thrown by Peek and ReadByte when the cursor reaches limit; HasMoreData,
        /// GetBytesAtOrNull callers and TryPeek treat it as a normal end rather than a failure.
        /// </summary>
        public const int x = 447;
        /// <summary>
        /// Code thrown by ReadHeader when a tag uses the multi-byte tag form, which this decoder
        /// does not read.
        /// </summary>
        public const int gen = 305;
        /// <summary>
        /// These values equal BER universal tag numbers; the write methods below use 1 for BOOLEAN,
        /// 2 for INTEGER, 4 for OCTET STRING, 5 for NULL, 6 for OBJECT IDENTIFIER, and q (10) for
        /// ENUMERATED.
        /// </summary>
        public const int d = 1;
        public const int geo = 2;
        public const int gep = 3;
        public const int geq = 4;
        public const int A = 5;
        public const int Y = 6;
        public const int q = 10;
        public const int ger = 12;
        public const int C = 16;
        public const int I = 17;
        public const int e = 19;
        public const int W = 22;
        public const int M = 23;
        public const int p = 24;
        /// <summary>
        /// Class bits occupy the top two bits of a tag byte: 0x00, 0x40, 0x80 and 0xC0.
        /// </summary>
        public const int ges = 0x00;
        public const int geu = 0x40;
        public const int gev = 0x80;
        public const int s = 0xC0;
        public const int gew = 0x00;
        public const int F = 0x20; // Constructor flag.
        public const int gex = 0x80;
        public const int z = 0x1E;
        public const int BT = 0x1F; // Any tag value >= 0x1F
        public const int BB = 0x80; // Long length flag.
        internal const int NoValue = -1;
        internal const int ByteMax = 0xFF;
        private const int IntegerSize = 4;
        private const int UnsignedSize = 4;
        private const int LongSize = 8;

        /// <summary>
        /// Bytes being decoded; child decoders made by CreateChildDecoder refer to the same array
        /// rather than a copy.
        /// </summary>
        protected internal byte[] data;
        /// <summary>
        /// Index of the next byte to read; every read advances it, and HasMoreData puts it back
        /// after its trial read.
        /// </summary>
        protected internal int position;
        /// <summary>
        /// Position where the last SeekSegment stopped, i.e. the start of element segmentIndex;
        /// later seeks resume from here instead of from 0.
        /// </summary>
        private int segmentStart;
        private int segmentIndex;
        /// <summary>
        /// Exclusive end of readable bytes; a child of a definite-length element narrows it to the
        /// end of that element's contents.
        /// </summary>
        protected internal int limit;
        /// <summary>
        /// Tag and length of the most recently read header; ReadLength leaves length unchanged for
        /// an indefinite-length or end-of-contents header.
        /// </summary>
        protected internal int tag;
        protected internal int length;

        /// <summary>
        /// Set by ReadLength when the length byte is exactly 0x80, meaning contents end at a 00 00
        /// marker instead of after a counted number of bytes.
        /// </summary>
        protected internal bool indefiniteLength;
        protected internal bool insideIndefinite; // True if parsing indefinite length encoding.
        protected internal bool endOfContents; // True if parsing end of IndefiniteLength encoding.
        private MemoryStreamWrapper output;
        protected internal BerEncodingBuffer parent;
        /// <summary>
        /// When false, Jt writes the outer header in indefinite form even if no nested content
        /// needs it.
        /// </summary>
        internal bool derEncoding;
        /// <summary>
        /// Nonzero when content added through HY carried an indefinite-length part; Jt then
        /// switches the outer header to indefinite form.
        /// </summary>
        internal int indefiniteOffset;

        private JsonWriterState.q outerTag;

        /// <summary>
        /// Child decoder over the parent's array; it inherits the parent's indefiniteLength as
        /// insideIndefinite so that HasMoreData answers true until the end-of-contents marker and
        /// FinishChild steps over that marker.
        /// </summary>
        internal BerEncodingBuffer(byte[] buffer, int wrapTag, BerEncodingBuffer owner)
        {
            outerTag = new JsonWriterState.q();


            data = ComponentCore.gfr; // Data buffer.
            position = 0;
            segmentStart = 0;
            this.segmentIndex = 0;
            limit = 0;
            tag = 0;
            this.length = 0;
            indefiniteLength = false;
            insideIndefinite = false;
            endOfContents = false;
            outerTag.A = 0;
            output = null;
            parent = null;
            derEncoding = true;
            indefiniteOffset = 0;
            data = buffer;
            outerTag.A = wrapTag;
            insideIndefinite = owner.indefiniteLength;
            limit = buffer.Length;
            parent = owner;
        }

        /// <summary>
        /// Decoder over a standalone contents array, carrying the tag of the element the bytes came
        /// from.
        /// </summary>
        internal BerEncodingBuffer(byte[] buffer, int wrapTag)
        {
            outerTag = new JsonWriterState.q();


            data = ComponentCore.gfr; // Data buffer.
            position = 0;
            segmentStart = 0;
            this.segmentIndex = 0;
            limit = 0;
            tag = 0;
            this.length = 0;
            indefiniteLength = false;
            insideIndefinite = false;
            endOfContents = false;
            outerTag.A = 0;
            output = null;
            parent = null;
            derEncoding = true;
            indefiniteOffset = 0;
            data = buffer;
            outerTag.A = wrapTag;
            limit = buffer.Length;
        }

        internal BerEncodingBuffer(byte[] buffer)
        {
            outerTag = new JsonWriterState.q();


            data = ComponentCore.gfr; // Data buffer.
            position = 0;
            segmentStart = 0;
            this.segmentIndex = 0;
            limit = 0;
            tag = 0;
            this.length = 0;
            indefiniteLength = false;
            insideIndefinite = false;
            endOfContents = false;
            outerTag.A = 0;
            output = null;
            parent = null;
            derEncoding = true;
            indefiniteOffset = 0;
            data = buffer;
            limit = buffer.Length;
        }

        /// <summary>
        /// Prepares the object for encoding: a fresh output stream and cleared read state, while
        /// derEncoding, indefiniteOffset and the indefinite flags keep their values.
        /// </summary>
        internal void Reset()
        {
            output = new MemoryStreamWrapper();
            data = ComponentCore.gfr; // Data buffer.
            outerTag.A = 0;
            parent = null;
            position = 0;
            segmentStart = 0;
            this.segmentIndex = 0;
            limit = 0;
            tag = 0;
            this.length = 0;
        }

        internal int GetWrapTag()
        {
            return outerTag.A;
        }

        internal int GetTag()
        {
            return tag;
        }

        /// <summary>
        /// Grows the buffer by reallocating and copying; position is unchanged, so reading
        /// continues into the appended bytes. A null argument adds nothing.
        /// </summary>
        internal void Append(byte[] bytes)
        {
            if (bytes == null)
            {
                bytes = new byte[0];
            }
            byte[] previous = data;
            limit += bytes.Length;
            data = new byte[limit];
            Array.Copy(previous, 0, data, 0, previous.Length);
            Array.Copy(bytes, 0, data, previous.Length, bytes.Length);
        }

        internal bool AtEnd()
        {
            return (!(this.HasMoreData()));
        }

        /// <summary>
        /// Trial-reads the next header and then restores position, length and tag, although
        /// indefiniteLength and endOfContents keep what the trial read set. The result is false at
        /// limit, on an end-of-contents marker, or when the declared contents run past the array;
        /// inside an indefinite element it is true. Example: data 04 03 AA BB CC at position 0
        /// gives position 2, length 3, and 2+3-1=4 &lt; 5, so true.
        /// </summary>
        protected internal bool HasMoreData()
        {
            int savedPosition = position;
            var savedLength = this.length;
            int savedTag = tag;
            bool result;
            try
            {
                if (position < limit)
                {
                    ReadHeader();
                    if (endOfContents)
                    {
                        result = false;
                    }
                    else if (insideIndefinite)
                    {
                        result = true;
                    }
                    else
                    {
                        // The index of the last content byte must lie inside the array.
                        result = (position + this.length - 1) < data.Length;
                    }
                }
                else
                {
                    result = false;
                }
            }
            catch (CodedException error)
            {
                // Running out of bytes mid-header means no further complete element; any other
                // error code still propagates.
                if (error.T() == x)
                {
                    result = false;
                }
                else
                {
                    throw error;
                }
            }

            position = savedPosition;
            this.length = savedLength;
            tag = savedTag;
            return result;
        }

        /// <summary>
        /// Drops the bytes before position so the array starts at the next unread byte. Example:
        /// limit 10 and position 4 leave a 6-byte array with position 0. segmentStart and
        /// segmentIndex are not touched here.
        /// </summary>
        internal void DiscardProcessed()
        {

            limit -= position;
            Array previous = data;
            data = new byte[limit];
            Array.Copy(previous, position, data, 0, limit);
            position = 0;
        }

        /// <summary>
        /// Replaces the buffer with the contents of the next element, without its header, and
        /// rewinds every cursor, so that later reads walk inside that element.
        /// </summary>
        internal void Trim()
        {
            ReadHeader();
            if ((position + this.length) > data.Length)
            {
                throw new CodedException(x, "No more data.");
            }
            var trimmed = new byte[this.length];
            Array.Copy(data, position, trimmed, 0, this.length);
            data = trimmed;
            limit = this.length;
            position = segmentStart = this.segmentIndex = 0;
        }

        /// <summary>
        /// Joins the arcs with dots, masking each with 0xFFFFFFFF into a long so an arc stored as a
        /// negative int prints as its unsigned value; for example -1 prints as 4294967295. An empty
        /// array gives an empty string.
        /// </summary>
        internal static string OidToString(int[] oid)
        {
            StringBuilder builder = new StringBuilder();
            int count = oid.Length;
            int index = 0;
            for (; index < count; index++)
            {
                builder.Append(0xFFFFFFFFL & oid[index]);
                if (index < (count - 1))
                {
                    builder.Append('.');
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Splits off the first complete element: SeekSegment(1) leaves segmentStart at its end, so
        /// bytes [0, segmentStart) are that element. DiscardProcessed then drops them and the
        /// cursors are reset for the next call. Returns null while no complete element is available
        /// yet.
        /// </summary>
        internal byte[] TakeMessage()
        {
            if ((this.HasMoreData()))
            {
                // The copy below starts at index 0, so this relies on earlier calls having already
                // discarded taken messages.
                SeekSegment(1);
                var message = new byte[segmentStart];
                Array.Copy(data, 0, message, 0, message.Length);
                this.DiscardProcessed();
                segmentStart = position;
                this.segmentIndex = 0;
                tag = 0;
                this.length = 0;
                outerTag.A = 0;
                return message;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Consumes the next element and returns a decoder over its contents, carrying its tag, or
        /// null when HasMoreData reports none left.
        /// </summary>
        internal BerEncodingBuffer NextDecoder()
        {
            return (this.HasMoreData() ? new BerEncodingBuffer(ReadOctetString(), tag) : null);
        }

        internal BerEncodingBuffer ReadNested()
        {
            return (new BerEncodingBuffer(ReadOctetString(), tag));
        }

        internal BerEncodingBuffer NestedAt(int index)
        {
            return (new BerEncodingBuffer(GetBytesAt(index), tag));
        }

        /// <summary>
        /// Like NestedAt, but an error carrying errorCode, or an index past the last element,
        /// yields null; other errors are rethrown.
        /// </summary>
        internal BerEncodingBuffer NestedAtOrNull(int index, int errorCode)
        {
            try
            {
                var bytes = GetBytesAtOrNull(index, errorCode);
                if (bytes == null)
                {
                    return null;
                }
                return (new BerEncodingBuffer(bytes, tag));
            }
            catch (CodedException error)
            {
                if (error.T() != errorCode)
                {
                    throw error;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks the seek result against data.Length rather than limit.
        /// </summary>
        internal BerEncodingBuffer NestedAtIfAvailable(int index)
        {
            SeekSegment(index);
            return ((position < data.Length) ? new BerEncodingBuffer(ReadOctetString(), tag) : null);
        }

        internal int GetIntegerAt(int index)
        {
            SeekSegment(index);
            return ReadInteger();
        }

        /// <summary>
        /// Reads a big-endian two's-complement INTEGER. Bytes before the last four must be zero,
        /// and the sign comes from the first byte kept. Example: 02 02 FF 7F starts at -1 because
        /// FF has its top bit set; -1&lt;&lt;8|0xFF stays -1, then -256|0x7F gives -129.
        /// </summary>
        internal int ReadInteger()
        {
            ReadHeader();
            if (this.length > 4)
            {
                for (int i = 0; i < (this.length - 4); i++)
                {
                    if (ReadByte() != 0)
                    {
                        throw new CodedException(446, "Error decoding.");
                    }
                }
            }
            var value = ((Peek() & 0x80) != 0) ? -1 : 0;
            for (int i = 0; i < Math.Min(this.length, 4); i++)
            {
                value = value << 8 | ReadByte();
            }
            return value;
        }

        /// <summary>
        /// Accepts up to five content bytes, the fifth only as a leading zero, and masks the int
        /// result to 32 bits. Example: 02 05 00 FF FF FF FF builds the int -1, which the mask turns
        /// into 4294967295.
        /// </summary>
        internal long GetUInt32At(int index)
        {
            SeekSegment(index);
            ReadHeader();
            int first = Peek();
            if (this.length > 5 || (this.length == 5 && first != 0))
            {
                throw new CodedException(446, "Error decoding.");
            }
            var value = ((first & 0x80) != 0) ? -1 : 0;
            for (int i = 0; i < this.length; i++)
            {
                value = value << 8 | ReadByte();
            }
            return (value & 4294967295L);
        }

        /// <summary>
        /// Same as GetUInt32At without the length check; with more than four bytes, earlier bytes
        /// shift out of the int, so only the last four affect the result.
        /// </summary>
        internal long GetUnsignedAt(int index)
        {
            SeekSegment(index);
            ReadHeader();
            int first = Peek();
            int value = ((first & 0x80) != 0) ? -1 : 0;
            for (int i = 0; i < this.length; i++)
            {
                value = value << 8 | ReadByte();
            }
            return (value & 4294967295L);
        }

        /// <summary>
        /// Accepts up to nine content bytes, the ninth only as a leading zero, and sign-extends
        /// from the first byte into a 64-bit value.
        /// </summary>
        internal long GetLongAt(int index)
        {
            SeekSegment(index);
            ReadHeader();
            int first = Peek();
            if (this.length > 9 || (this.length == 9 && first != 0))
            {
                throw new CodedException(446, "Error decoding.");
            }
            var value = ((first & 0x80) != 0) ? -1L : 0L;
            for (int i = 0; i < this.length; i++)
            {
                value = value << 8 | ReadByte();
            }
            return value;
        }

        internal byte[] GetBytesAt(int index)
        {
            SeekSegment(index);
            return ReadOctetString();
        }

        /// <summary>
        /// Returns null when the index lies past the last element or when an error with errorCode
        /// is thrown; other errors propagate.
        /// </summary>
        internal byte[] GetBytesAtOrNull(int index, int errorCode)
        {
            try
            {
                SeekSegment(index);
                if (position >= limit)
                {
                    return null;
                }
                return ReadOctetString();
            }
            catch (CodedException error)
            {
                if (error.T() != errorCode)
                {
                    throw error;
                }
                return null;
            }
        }

        /// <summary>
        /// Reads the header of a constructed element and returns a decoder positioned at its
        /// contents, sharing this array. For a definite length the child's limit is the end of the
        /// contents. For an indefinite length it keeps the whole array and stops on the
        /// end-of-contents marker. This decoder's position is not advanced past the element;
        /// FinishChild does that.
        /// </summary>
        protected internal BerEncodingBuffer CreateChildDecoder()
        {
            ReadHeader();


            BerEncodingBuffer child = null;
            child = new BerEncodingBuffer(data, tag, this);
            child.position = position;
            if (!indefiniteLength)
            {
                child.limit = position + this.length;
            }
            return child;
        }

        /// <summary>
        /// Requires that the child has consumed every element; otherwise it throws 446. In
        /// indefinite form, position then sits on the 00 00 marker (AtEnd restores position), and
        /// the two bytes are skipped before the end is copied to the parent.
        /// </summary>
        protected internal void FinishChild()
        {
            if (!(AtEnd()))
            {
                throw new CodedException(446, "Error decoding.");
            }
            if (insideIndefinite)
            {
                position += 2;
            }
            if (parent != null)
            {
                parent.position = position;
            }
        }

        /// <summary>
        /// Definite-length contents are copied out and skipped. Indefinite form is allowed only
        /// with the 0x20 constructed bit; the decoder then reads each inner element as an octet
        /// string, recursing for nested indefinite pieces, and joins them. Example: 24 80 04 01 AA
        /// 04 01 BB 00 00 yields AA BB.
        /// </summary>
        internal byte[] ReadOctetString()
        {
            ReadHeader();
            if (indefiniteLength == false)
            {
                if ((position + this.length) > data.Length)
                {
                    throw new CodedException(x, "No more data.");
                }
                var bytes = new byte[this.length];
                Array.Copy(data, position, bytes, 0, this.length);
                position += this.length;
                return bytes;
            }
            if ((tag & 0x20) == 0)
            {
                throw new CodedException(446, "Error decoding.");
            }
            // Steps back over the one-byte tag and the single 0x80 length byte so that
            // CreateChildDecoder reads this same header again; both are always one byte because
            // ReadHeader rejects multi-byte tags.
            position -= 2;
            var child = CreateChildDecoder();
            // Each inner piece is passed to collector.m, and collector.D() supplies the returned
            // array.
            var collector = new ByteArrayBuilder();
            while (child.HasMoreData())
            {
                collector.m(child.ReadOctetString());
            }
            child.FinishChild();
            return collector.D();
        }

        internal string GetIpAddressAt(int index)
        {
            var bytes = GetBytesAt(index);
            if (bytes.Length != 4)
            {
                throw new CodedException(446, "Error decoding.");
            }
            return string.Concat(new object[] { bytes[0] & 0xFF, ".", bytes[1] & 0xFF, ".", bytes[2] & 0xFF, ".", bytes[3] & 0xFF });
        }

        /// <summary>
        /// The first content byte is the count of unused bits in the last byte, so it must be 0 to
        /// 7. That byte stays in the returned array. The length test comes first so that an empty
        /// string is rejected before bytes[0] is read.
        /// </summary>
        internal byte[] ReadBitString()
        {
            var bytes = ReadOctetString();
            if (this.length == 0 || bytes[0] > 7)
            {
                throw new CodedException(446, "Error decoding.");
            }


            return bytes;
        }

        internal int[] GetOidAt(int index)
        {
            SeekSegment(index);
            return ReadOid();
        }

        internal string ReadOidString()
        {
            return OidToString(ReadOid());
        }

        /// <summary>
        /// Each subidentifier is base-128 and big-endian, with the 0x80 bit set on every byte
        /// except its last. parts[0] is left free so that the first subidentifier can be split into
        /// two arcs at the end. Example: 06 03 2B 06 01 gives subidentifiers 43, 6, 1, and 43
        /// splits into 43/40=1 and 43%40=3, so the result is 1.3.6.1. Empty contents return {0}.
        /// </summary>
        internal int[] ReadOid()
        {
            int value;
            int count = 1;
            var parts = new int[0xFF];
            ReadHeader();
            if (this.length == 0)
            {
                return new int[1];
            }
            int remaining = this.length;
            while (remaining > 0)
            {
                value = 0;
                int current;
                do
                {
                    current = ReadByte();
                    // Before shifting by 7, any of the top seven bits being set means the value
                    // would exceed 32 bits.
                    if ((value & 0xFE000000L) != 0)
                    {
                        throw new CodedException(446, "Error decoding: subidentifier too long.");
                    }
                    value = (value << 7) + (current & ~0x80);
                    --remaining;
                }
                while ((current & 0x80) != 0);
                // parts holds 255 slots and slot 0 is reserved, so at most 254 subidentifiers fit.
                if (count == 0xFF)
                {
                    throw new CodedException(446, "Error decoding: MaxObjID value (" + 0xFF + ") has been reached.");
                }
                parts[count++] = value;
            }
            var result = new int[count];


            Array.Copy(parts, 0, result, 0, count);
            value = result[1];
            result[0] = value / 40;
            result[1] = value % 40;
            return result;
        }

        internal string GetOidStringAt(int index)
        {
            return OidToString(GetOidAt(index));
        }

        /// <summary>
        /// Consumes a NULL element, which must have zero content bytes.
        /// </summary>
        internal void ReadNull()
        {
            ReadHeader();


            if (this.length != 0)
            {
                throw new CodedException(446, "Error decoding: malformed NULL.");
            }
        }

        /// <summary>
        /// Returns the tag byte of element index without consuming it, leaving position at that
        /// element.
        /// </summary>
        internal int PeekAt(int index)
        {
            SeekSegment(index);
            return Peek();
        }

        /// <summary>
        /// Returns -1 instead of throwing when no byte is left or on any other CodedException.
        /// </summary>
        internal int TryPeek()
        {
            try
            {
                return Peek();
            }
            catch (CodedException)
            {
                return -1;
            }
        }

        /// <summary>
        /// Reads a one-byte tag; a tag with all five low bits set starts the multi-byte tag form
        /// and is refused with code 305.
        /// </summary>
        internal void ReadHeader()
        {
            tag = ReadByte();
            if ((tag & 0x1F) == 0x1F)
            {
                throw new CodedException(305, "Unsupported version.");
            }
            ReadLength();
        }

        /// <summary>
        /// Handles four cases: end-of-contents (tag and length byte both zero apart from the 0x20
        /// bit), indefinite length (exactly 0x80), long form (0x80 plus a count of 1 to 4 following
        /// bytes), and short form (below 0x80). Example: 82 01 2C gives length 300. A 4-byte long
        /// form with the top bit set overflows to a negative length and is rejected.
        /// </summary>
        internal void ReadLength()
        {
            int first = ReadByte();
            endOfContents = ((tag & ~0x20) == 0) && ((first & ~0x20) == 0);
            if (endOfContents == true)
            {
                return;
            }
            if ((first & 0x80) > 0)
            {
                first = (byte)(first & ~0x80);
                indefiniteLength = (first == 0);
                if (indefiniteLength == true)
                {
                    return;
                }
                if (first > 4)
                {
                    throw new CodedException(446, "Error decoding.");
                }
                this.length = 0;
                for (int i = 0; i < first; i++)
                {
                    this.length = this.length << 8 | ReadByte();
                }
            }
            else
            {
                indefiniteLength = false;
                this.length = first;
            }
            if (this.length < 0)
            {
                throw new CodedException(446, "Error decoding.");
            }
        }

        /// <summary>
        /// Returns the byte at position without advancing; at limit it throws code x like ReadByte.
        /// </summary>
        protected internal int Peek()
        {
            int value;
            bool exhausted = position >= limit;
            if ((exhausted == false))
            {
                value = data[position] & 0xFF;
            }
            else
            {
                throw new CodedException(x, "No more data.");
            }
            return value;
        }

        internal int GetPosition()
        {
            return position;
        }

        internal int ReadByte()
        {
            int value;
            bool exhausted = position >= limit;
            if ((exhausted == false))
            {
                value = data[position++] & 0xFF;
            }
            else
            {
                throw new CodedException(x, "No more data.");
            }
            return value;
        }

        /// <summary>
        /// Moves position to the start of the index-th element (counting from 0) by reading each
        /// header and jumping over its contents. Seeking forward resumes from the cached
        /// segmentStart, while seeking backward restarts from 0. Example: from a fresh state, index
        /// 2 skips two elements. Skipping uses length, so an element in indefinite form is not
        /// stepped over by its contents.
        /// </summary>
        internal void SeekSegment(int index)
        {
            if ((index < this.segmentIndex))
            {
                this.segmentIndex = segmentStart = 0;
            }
            position = segmentStart;
            while (this.segmentIndex < index)
            {
                ReadHeader();
                position += this.length;
                this.segmentIndex++;
            }
            segmentStart = position;
        }

        /// <summary>
        /// Encoder constructor: starts with an empty output stream and no wrap tag.
        /// </summary>
        internal BerEncodingBuffer()
        {
            outerTag = new JsonWriterState.q();


            data = ComponentCore.gfr; // Data buffer.
            position = 0;
            segmentStart = 0;
            this.segmentIndex = 0;
            limit = 0;
            tag = 0;
            this.length = 0;
            indefiniteLength = false;
            insideIndefinite = false;
            endOfContents = false;
            outerTag.A = 0;
            output = null;
            parent = null;
            derEncoding = true;
            indefiniteOffset = 0;
            output = new MemoryStreamWrapper();
        }

        /// <summary>
        /// Splits text into runs: the first inner loop advances start past characters for which the
        /// KeyDerivationComponent.d test is false, and the second extends end while the other test
        /// holds. Each nonempty run text[start, end) is converted by FFZ.t and stored. At most 255
        /// numbers fit, and text with no run gives an empty array.
        /// </summary>
        internal static int[] ParseOid(string text)
        {
            var parts = new int[0xFF];
            int count = 0;
            int start = 0;
            int end = 0;
            int textLength = aR.h<string>(text, 'Ø', '½');
            while (end < textLength)
            {
                for (start = end; start < textLength && !KeyDerivationComponent.d(RBg.m<string>(text, start, 'ͷ', 'ͻ'), 482, 431); start++)
                {
                }
                for (end = start; end < textLength && KeyDerivationComponent.d(RBg.m<string>(text, end, 'ě', 'ė'), 189, 240); end++)
                {
                }
                if ((start != end))
                {
                    parts[count++] = (int) FFZ.t<string>(TextByteUtil.Sk(text, start, end), 93, W);
                }
            }
            var result = new int[count];
            Array.Copy(parts, 0, result, 0, count);
            return result;
        }

        internal void Hc(int wrapTag)
        {
            outerTag.A = wrapTag;
        }

        /// <summary>
        /// Adds an already encoded element. A nonzero gfd is shifted by output.f(), taken before
        /// the bytes are added, and kept in indefiniteOffset, which later makes Jt use the
        /// indefinite outer form.
        /// </summary>
        internal void HY(BerEncodedData encoded)
        {
            if (encoded.gfd > 0)
            {
                indefiniteOffset = encoded.gfd + (int) output.f();
            }
            try
            {
                output.jY(encoded.T);
            }
            catch (System.IO.IOException error)
            {
                throw new CodedException(error);
            }
        }

        internal void HO(byte[] bytes)
        {
            try
            {
                output.jY(bytes);
            }
            catch (System.IO.IOException error)
            {
                throw new CodedException(error);
            }
        }

        internal void WriteOctetString(byte[] bytes)
        {
            O(bytes, 4);
        }

        internal void WriteUnsignedInteger(int value)
        {
            WriteUnsignedValue(value, 2);
        }

        internal void WriteInteger(int value)
        {
            WriteIntegerValue(value, 2);
        }

        internal void WriteLong(long value)
        {
            WriteLongValue(value, 2);
        }

        /// <summary>
        /// BOOLEAN contents are a single byte, 0xFF for true and 0 for false.
        /// </summary>
        internal void WriteBoolean(bool value, int tagValue)
        {
            try
            {
                WriteHeader((StreamWrapperBase) output, tagValue, 1);
                output.jY(value == true ? 0xFF : 0);
            }
            catch (System.IO.IOException error)
            {
                throw new CodedException(error);
            }
        }

        internal void WriteBoolean(bool value)
        {
            WriteBoolean(value, 1);
        }

        internal void WriteUnsigned(int value, int tagValue)
        {
            WriteUnsignedValue(value, tagValue);
        }

        internal void WriteEnumerated(int value)
        {
            WriteIntegerValue(value, q);
        }

        internal void WriteBytes(byte[] bytes, int tagValue)
        {
            O(bytes, tagValue);
        }

        internal void WriteIpAddress(byte[] bytes)
        {
            O(bytes, 4);
        }

        internal void WriteIpAddress(string text)
        {
            WriteIpAddress(text, 4);
        }

        internal void WriteNull()
        {
            WriteEmpty(5);
        }

        /// <summary>
        /// The object identifier is written with the given tagValue.
        /// </summary>
        internal void WriteOid(string text, int tagValue)
        {
            WriteOidValue(ParseOid(text), tagValue);
        }

        internal void Hn(string text)
        {
            WriteOidValue(ParseOid(text), 6);
        }

        /// <summary>
        /// 48 is 0x30, the constructed bit 0x20 plus universal tag 16; BeginSet likewise uses 0x20
        /// plus 17. Jt and WriteNested read this value back.
        /// </summary>
        internal void ta()
        {
            outerTag.A = 48;
        }

        internal void BeginSet()
        {
            outerTag.A = 49;
        }

        /// <summary>
        /// Writes the shortest two's-complement form: a leading byte is dropped while the top nine
        /// bits are all 0 or all 1, so the byte that remains still carries the sign. Example: 200
        /// (0xC8) shrinks from 4 to 2 bytes and emits 00 C8, and -1 shrinks to the single byte FF.
        /// </summary>
        internal void WriteUnsignedValue(int value, int tagValue)
        {
            uint mask = 0xFF800000;
            var size = 4;
            while (((value & mask) == 0 || (value & mask) == mask) && size > 1)
            {
                --size;
                value <<= 8;
            }


            try
            {
                WriteHeader((StreamWrapperBase) output, tagValue, size);
            }
            catch (System.IO.IOException error)
            {
                throw new CodedException(error);
            }


            mask = 0xFF000000;
            for (; size > 0; value <<= 8, --size)
            {
                output.jY((int) (byte) ((value & (int) mask) >> 24));
            }
        }

        /// <summary>
        /// A value with the top bit set gets a leading zero byte and is never shortened, so its
        /// content reads back as the unsigned 32-bit number; for example, -1 emits length 5 and 00
        /// FF FF FF FF. Otherwise leading zero bytes are dropped while the top nine bits are clear;
        /// for example, 300 (0x12C) emits 01 2C.
        /// </summary>
        internal void WriteIntegerValue(int value, int tagValue)
        {
            var padded = false;
            var size = 4;
            uint mask = 0xFF000000;
            if ((((value & (int) mask) >> 24) & 0x80) != 0)
            {
                padded = true;
                size++;
            }


            mask = 0xFF800000;
            while (((value & mask) == 0) && size > 1)
            {
                --size;
                value <<= 8;
            }


            try
            {
                WriteHeader((StreamWrapperBase) output, tagValue, size);
            }
            catch (System.IO.IOException error)
            {
                throw new CodedException(error);
            }
            if (padded)
            {
                output.jY(0);
                size--;
            }


            mask = 0xFF000000;
            for (; size > 0; value <<= 8, --size)
            {
                output.jY((int) (byte) ((value & (int) mask) >> 24));
            }
        }

        /// <summary>
        /// Always emits all eight bytes, plus a leading zero when the top bit is set, with no
        /// shortening. The value is held as two 32-bit halves, and each loop step shifts the top
        /// byte of low into high.
        /// </summary>
        internal void WriteLongValue(long value, int tagValue)
        {
            var padded = false;
            var size = 8;
            var low = (uint) value & 0xFFFFFFFF;
            var high = (uint) (value >> 32);
            uint mask = 0xFF000000;
            if (((high & mask) >> 24 & 0x80) != 0)
            {
                padded = true;
                size++;
            }


            try
            {
                WriteHeader((StreamWrapperBase) output, tagValue, size);
            }
            catch (System.IO.IOException error)
            {
                throw new CodedException(error);
            }
            if (padded)
            {
                output.jY(0);
                size--;
            }


            for (; size > 0; high = high << 8 | (low & mask) >> 24, low <<= 8, --size)
            {
                output.jY((int) (byte) ((high & mask) >> 24));
            }
        }

        /// <summary>
        /// Writes a primitive element with the bytes unchanged as contents; null input throws T.
        /// </summary>
        internal void O(byte[] bytes, int tagValue)
        {
            if (bytes == null)
            {
                throw new CodedException(T, "Error encoding.");
            }
            try
            {
                WriteHeader((StreamWrapperBase) output, tagValue, bytes.Length);
                output.jY(bytes);
            }
            catch (System.IO.IOException error)
            {
                throw new CodedException(error);
            }
        }

        internal void WriteUnsignedBytes(byte[] bytes)
        {
            WriteUnsignedBytes(bytes, 2);
        }

        /// <summary>
        /// Adds a leading zero when the array has more than one byte and the first is at least
        /// 0x80, so the contents are not read back as negative; a single byte is never padded.
        /// </summary>
        internal void WriteUnsignedBytes(byte[] bytes, int tagValue)
        {
            if (bytes == null)
            {
                throw new CodedException(T, "Error encoding.");
            }
            var padded = bytes.Length > 1 && bytes[0] >= 0x80;
            try
            {
                WriteHeader((StreamWrapperBase) output, tagValue, bytes.Length + ((padded == true) ? 1 : 0));
                if (padded)
                {
                    output.jY(0);
                }
                output.jY(bytes);
            }
            catch (System.IO.IOException error)
            {
                throw new CodedException(error);
            }
        }

        /// <summary>
        /// Always prepends a zero byte before writing; null or empty input throws T.
        /// </summary>
        internal void WritePaddedBytes(byte[] bytes, int tagValue)
        {
            if (bytes == null || bytes.Length == 0)
            {
                throw new CodedException(T, "Error encoding.");
            }
            var padded = new byte[bytes.Length + 1];
            padded[0] = 0;
            Array.Copy(bytes, 0, padded, 1, bytes.Length);
            O(padded, tagValue);
        }

        /// <summary>
        /// Expects bit-string contents whose first byte, the unused-bit count, is 0 to 7, the same
        /// rule ReadBitString enforces.
        /// </summary>
        internal void E(byte[] bytes, int tagValue)
        {
            if (bytes == null || bytes.Length == 0 || bytes[0] > 7)
            {
                throw new CodedException(T, "Error encoding.");
            }
            O(bytes, tagValue);
        }

        /// <summary>
        /// Resolves the text through Asn1Codec.IpAddressResolver and writes the resulting address
        /// bytes; an unknown host is reported as code T.
        /// </summary>
        internal void WriteIpAddress(string text, int tagValue)
        {
            try
            {
                O(Asn1Codec.IpAddressResolver.GetAddressBytes(Asn1Codec.IpAddressResolver.ResolveHost(text)), tagValue);
            }
            catch (Asn1Codec.UnknownHostException)
            {
                throw new CodedException(T, "Error encoding: IPAddress not known.");
            }
        }

        internal void WriteEmpty(int tagValue)
        {
            try
            {
                WriteHeader((StreamWrapperBase) output, tagValue, 0);
            }
            catch (System.IO.IOException error)
            {
                throw new CodedException(error);
            }
        }

        /// <summary>
        /// Builds the contents in a separate buffer first, because the header needs their length.
        /// The first two arcs merge into one subidentifier 40*a+b, and fewer than two arcs produce
        /// the single byte 0. Arcs below 127 take one byte. Larger arcs are split into 7-bit
        /// groups, from the highest nonzero group down, with 0x80 set on every group but the last.
        /// Example: 300 emits 82 2C (2*128+44).
        /// </summary>
        private void WriteOidValue(int[] oid, int tagValue)
        {
            int count = oid.Length;
            int index = 0;
            StreamWrapperBase buffer = new MemoryStreamWrapper();
            if (count < 2)
            {
                ((MemoryStreamWrapper) buffer).jY(0);
                index++;
            }
            else
            {
                ((MemoryStreamWrapper) buffer).jY(40 * oid[0] + oid[1]);
                index += 2;
            }
            for (; index < count; index++)
            {
                var value = (uint) oid[index];
                if (value < 127)
                {
                    ((MemoryStreamWrapper) buffer).jY((long) value);
                }
                else
                {
                    uint topMask = 127;
                    int topShift = 0;
                    uint mask = 127;
                    int shift = 0;
                    // Walks the 7-bit groups upward and remembers the highest one that has any bit
                    // set, with its shift.
                    while ((mask != 0))
                    {
                        if ((value & mask) != 0)
                        {
                            topMask = mask;
                            topShift = shift;
                        }
                        mask <<= 7;
                        shift += 7;
                    }
                    for (; (topMask != 127); topShift -= 7)
                    {
                        if (topMask == 31457280u)
                        {
                            topMask = 266338304u;
                        }
                        ((MemoryStreamWrapper) buffer).jY((long) (((value & topMask) >> topShift) | 128));
                        topMask >>= 7;
                    }
                    ((MemoryStreamWrapper) buffer).jY((long) (value & topMask));
                }
            }


            var encoded = ((MemoryStreamWrapper) buffer).Q();
            try
            {
                WriteHeader((StreamWrapperBase) output, tagValue, encoded.Length);
                output.jY(encoded);
            }
            catch (System.IO.IOException error)
            {
                throw new CodedException(error);
            }
        }

        /// <summary>
        /// With a wrap tag set, the nested output is written under a definite header whose length
        /// is nested.output.f(); otherwise its bytes are added unwrapped. The nested encoder's own
        /// derEncoding and indefiniteOffset are not consulted here.
        /// </summary>
        internal void WriteNested(BerEncodingBuffer nested)
        {
            try
            {
                if (nested.outerTag.A != 0)
                {
                    WriteHeader((StreamWrapperBase) output, nested.outerTag.A, (int) nested.output.f());
                }
                output.jY(nested.output.Q());
            }
            catch (System.IO.IOException error)
            {
                throw new CodedException(error);
            }
        }

        /// <summary>
        /// Tags are always written as one byte, the only form ReadHeader accepts.
        /// </summary>
        private static void WriteHeader(StreamWrapperBase target, int tagValue, int contentLength)
        {
            target.jY(tagValue);
            WriteLength(target, contentLength);
        }

        /// <summary>
        /// A lone 0x80 length byte opens indefinite form; Jt appends the 00 00 marker after the
        /// contents.
        /// </summary>
        private static void WriteIndefiniteHeader(StreamWrapperBase target, int tagValue)
        {
            target.jY(tagValue);
            target.jY(0x80);
        }

        /// <summary>
        /// Short form below 0x80. Otherwise the count byte is 0x80 plus the number of bytes up to
        /// the highest nonzero one, followed by those bytes big-endian. Example: 300 emits 82 01
        /// 2C.
        /// </summary>
        private static void WriteLength(StreamWrapperBase target, int contentLength)
        {
            if (contentLength < 0x80)
            {
                target.jY(contentLength);
                return;
            }
            int count = 0;
            for (int i = 0; i < 4; i++)
            {
                if ((contentLength >> 8 * i) != 0)
                {
                    count = (i + 1);
                }
            }
            target.jY(count | 0x80);
            for (int i = count; i > 0; i--)
            {
                target.jY((long) (uint) ((contentLength >> (8 * i - 8)) & 0xFF));
            }
        }

        internal bool IsDerEncoding()
        {
            return derEncoding;
        }

        internal void Hu(bool value)
        {
            derEncoding = value;
        }

        internal byte[] ToArray()
        {
            return Jt().T;
        }

        /// <summary>
        /// With a wrap tag, output is wrapped in a header of that tag. Indefinite form is chosen
        /// when nested content was indefinite or DER mode is off; then 00 00 is appended and gfd is
        /// the offset plus the two header bytes. Otherwise the header is definite. Without a wrap
        /// tag the raw output and its offset pass through unchanged.
        /// </summary>
        internal BerEncodedData Jt()
        {
            BerEncodedData encoded = new BerEncodedData();
            if (outerTag.A != 0)
            {
                MemoryStreamWrapper buffer = new MemoryStreamWrapper();
                try
                {
                    if (indefiniteOffset > 0 || !derEncoding)
                    {
                        WriteIndefiniteHeader((StreamWrapperBase) buffer, outerTag.A);
                        encoded.gfd = (indefiniteOffset + 2);
                    }
                    else
                    {
                        WriteHeader((StreamWrapperBase) buffer, outerTag.A, (int) output.f());
                    }
                    buffer.jY(output.Q());
                    if (encoded.gfd != 0)
                    {
                        buffer.jY(new byte[2]);
                    }


                    encoded.T = buffer.Q();
                }
                catch (System.IO.IOException error)
                {
                    throw new CodedException(error);
                }
            }
            else
            {
                encoded.T = output.Q();
                encoded.gfd = indefiniteOffset;
            }
            return encoded;
        }

        /// <summary>
        /// Checks a byte array with a work list: each item must begin with one complete element.
        /// The contents of a constructed element and any bytes after the element go back on the
        /// list, while primitive contents are not inspected further. It returns false on a missing
        /// end, a short array, or any exception, and true once the list is empty.
        /// </summary>
        public static bool HP(byte[] buffer)
        {
            System.Collections.ArrayList pending = new ObjectVector();
            pending.Add(buffer);
            while ((pending as ObjectVector).v() > 0)
            {
                var message = (byte[]) (pending as ObjectVector).r(0);
                (pending as ObjectVector).je(0);
                try
                {
                    var decoder = new BerEncodingBuffer(message);
                    decoder.ReadHeader();
                    int contentLength = decoder.length;
                    Array contents = null;
                    Array rest = null;
                    if (decoder.indefiniteLength)
                    {
                        var found = false;
                        var index = decoder.position;
                        // The first byte pair that is zero apart from the 0x20 bit is taken as the
                        // end of the indefinite contents.
                        while (index < decoder.limit - 1)
                        {
                            var first = decoder.data[index];
                            var second = decoder.data[index + 1];
                            found = ((first & ~0x20) == 0) && ((second & ~0x20) == 0);
                            if (found)
                            {
                                if ((decoder.tag & 0x20) == 0x20)
                                {
                                    contents = TextByteUtil.S(decoder.data, decoder.position, index - decoder.position);
                                }
                                if ((index + 2) < decoder.limit)
                                {
                                    rest = TextByteUtil.S(decoder.data, index + 2, decoder.limit - index - 2);
                                }
                                break;
                            }
                            ++index;
                        }
                        if (found == false)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (decoder.position + contentLength <= decoder.limit)
                        {
                            if ((decoder.tag & 0x20) == 0x20)
                            {
                                contents = TextByteUtil.S(decoder.data, decoder.position, contentLength);
                            }
                            if (decoder.position + contentLength < decoder.limit)
                            {
                                rest = TextByteUtil.S(decoder.data, decoder.position + contentLength, decoder.limit - decoder.position - contentLength);
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    if (contents as byte[] != null)
                    {
                        pending.Add(contents as byte[]);
                    }
                    if (rest as byte[] != null)
                    {
                        pending.Add(rest as byte[]);
                    }
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
            return true;
        }
    }
}

using System;

namespace Asn1Codec
{
    /// <summary>
    /// Base of the ASN.1 BER element codecs: reads one element (tag, length, content) from a
    /// buffer that may still be growing, and writes it back through a BerCodec. Subclasses read
    /// their content in ReadContent and OnContentRead and write it in WriteTo.
    /// </summary>
    internal class BerReader
    {
        public const int MismatchErrorCode = 222;

        internal int expectedTag = 5;
        internal byte[] content = new byte[0];
        /// <summary>When set, the tag read must match expectedTag.</summary>
        internal bool requireEnd = true;
        internal bool emptyAllowed = true;
        internal int headerLength = 0;
        internal int tag = 0;
        internal int length = 0;
        internal bool indefinite = false;
        internal bool headerRead = false;
        internal bool complete = false;
        /// <summary>
        /// Once-only marks of subclasses that read again on a growing buffer: set when the bytes
        /// after a field have been looked at (for an optional field), so a later call does not
        /// look again.
        /// </summary>
        internal bool ignoreTrailing = false;
        internal bool hasExplicitLength = false;
        internal bool isDefinite = false;
        internal bool isChecked = false;

        public BerReader()
        {
        }

        public void SetTagNumber(int value)
        {
            this.expectedTag = value;
        }

        public void SetRequireEnd(bool value)
        {
            this.requireEnd = value;
        }

        public void SetEmptyAllowed(bool value)
        {
            this.emptyAllowed = value;
        }

        public bool IsEmptyAllowed()
        {
            return this.emptyAllowed;
        }

        public virtual void WriteTo(BerCodec output)
        {
            output.WriteTaggedRaw(this.content, this.expectedTag);
        }

        /// <summary>Reads a whole element from data and fails when it is incomplete.</summary>
        public void ReadComplete(byte[] data)
        {
            this.ReadFrom(data, 0);
            if (!this.complete)
            {
                throw new OpmlException(447, "No more data.");
            }
        }

        /// <summary>
        /// Can be called again on a growing buffer. Returns the position reached; the position
        /// given comes back unchanged while the header or content is still incomplete.
        /// </summary>
        public virtual int ReadFrom(byte[] data, int offset)
        {
            if (this.complete)
            {
                return offset;
            }
            if (!this.headerRead)
            {
                offset = this.ReadHeader(data, offset);
                if (!this.headerRead)
                {
                    return offset;
                }
                // A definite length of zero completes the value at once.
                if (!this.indefinite && this.length == 0)
                {
                    this.complete = true;
                    this.OnContentRead();
                    return offset;
                }
                if (this.requireEnd)
                {
                    this.CheckTag();
                }
            }
            offset = this.ReadContent(data, offset);
            if (this.complete)
            {
                this.OnContentRead();
            }
            return offset;
        }

        protected internal virtual int ReadContent(byte[] data, int offset)
        {
            if (this.indefinite)
            {
                throw new OpmlException(702, "Not implemented.");
            }
            // Content is copied only once the whole length is in the buffer.
            if (!this.headerRead || this.length > data.Length - offset)
            {
                return offset;
            }
            this.content = new byte[this.length];
            Array.Copy(data, offset, this.content, 0, this.length);
            offset += this.length;
            this.complete = true;
            return this.ReadEndOfContents(data, offset);
        }

        protected internal virtual void OnContentRead()
        {
        }

        public int ReadHeader(byte[] data, int offset)
        {
            // A header has at least a tag byte and a length byte.
            if (data.Length - offset < 2)
            {
                return offset;
            }
            this.tag = this.ReadByte(data, offset++);
            int count = 1;
            if ((this.tag & 31) == 31)
            {
                throw new OpmlException(305, "Unsupported version.");
            }
            int first = this.ReadByte(data, offset++);
            count++;
            // A zero tag and zero length, ignoring the constructed bit, is an end-of-contents pair.
            this.complete = (this.tag & -33) == 0 && (first & -33) == 0;
            if (this.complete)
            {
                return offset;
            }
            if ((first & 128) > 0)
            {
                int lengthBytes = first & 127;
                this.indefinite = lengthBytes == 0;
                if (this.indefinite)
                {
                    this.headerRead = true;
                    return offset;
                }
                if (lengthBytes > 4)
                {
                    throw new OpmlException(446, "Error decoding.");
                }
                // When the length bytes are not all here yet, go back over the tag and first
                // length byte so the header is read again with more data.
                if (offset + lengthBytes > data.Length)
                {
                    return offset - 2;
                }
                this.length = 0;
                for (int i = 0; i < lengthBytes; i++)
                {
                    this.length = this.length << 8 | this.ReadByte(data, offset++);
                    count++;
                }
                if (this.length < 0)
                {
                    throw new OpmlException(446, "Error decoding.");
                }
            }
            else
            {
                this.length = first;
            }
            this.headerRead = true;
            this.headerLength = count;
            return offset;
        }

        protected internal int ReadByte(byte[] data, int offset)
        {
            return data[offset] & 255;
        }

        public byte[] ToBytes()
        {
            BerCodec output = new BerCodec();
            this.WriteTo(output);
            return output.ToBytes();
        }

        protected internal void CheckTag()
        {
            // The constructed bit (0x20) is masked out on both sides.
            if ((this.tag & -33) != (this.expectedTag & -33))
            {
                throw new OpmlException(MismatchErrorCode, "ASN type mismatch. Expected: " + this.expectedTag + " Found: " + this.tag);
            }
        }

        public void CaptureTag()
        {
            this.expectedTag = this.tag;
        }

        /// <summary>
        /// For indefinite-length values, consumes the two zero bytes that close the contents;
        /// with fewer than two bytes left it returns without advancing.
        /// </summary>
        public int ReadEndOfContents(byte[] data, int offset)
        {
            if (this.indefinite)
            {
                if (offset + 1 >= data.Length)
                {
                    return offset;
                }
                if (this.ReadByte(data, offset) != 0 || this.ReadByte(data, offset + 1) != 0)
                {
                    throw new OpmlException(446, "Error decoding.");
                }
                offset += 2;
            }
            this.complete = true;
            return offset;
        }
    }
}

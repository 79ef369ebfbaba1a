using System;

namespace kwo170n
{
    /// <summary>
    /// Base BER element, decoded incrementally: Ye may be called again with more data until P (complete) is
    /// set. x is the tag, t the content, q the header length, m the content length and M an indefinite length.
    /// </summary>
    internal class BerElement
    {
        /// <summary>
        /// Default tag 5 is the BER NULL tag.
        /// </summary>
        internal int x = 5;

        internal byte[] t = new byte[0];

        internal bool checkTag = true;

        internal bool present = true;

        internal int q = 0;

        internal int h = 0;

        internal int m = 0;

        internal bool M = false;

        internal bool gdz = false;

        internal bool P = false;

        public void T(int tag)
        {
            x = tag;
        }

        /// <summary>Sets whether the decoded tag is checked against the expected tag.</summary>
        public void B(bool check)
        {
            checkTag = check;
        }

        /// <summary>Marks the element present (written and read) or absent.</summary>
        public void L(bool value)
        {
            present = value;
        }

        public bool K()
        {
            return present;
        }

        public virtual void GF(BerEncodingBuffer output)
        {
            output.O(t, x);
        }

        /// <summary>
        /// Needs the whole element in one buffer; a partial buffer raises error 447.
        /// </summary>
        public void u(byte[] data)
        {
            Ye(data, 0);
            if (!P)
            {
                throw new CodedException(447, "No more data.");
            }
        }

        /// <summary>
        /// Returns the offset just past what was consumed. When the header or content is incomplete, the
        /// returned offset lets the caller resume with more data.
        /// </summary>
        public virtual int Ye(byte[] data, int offset)
        {
            if (P)
            {
                return offset;
            }
            if (!gdz)
            {
                offset = S(data, offset);
                if (!gdz)
                {
                    return offset;
                }
                // A zero-length definite element is complete right after its header; jM still runs.
                if (!M && m == 0)
                {
                    P = true;
                    jM();
                    return offset;
                }
                if (checkTag)
                {
                    VerifyTag();
                }
            }
            offset = Yc(data, offset);
            if (P)
            {
                jM();
            }
            return offset;
        }

        protected internal virtual int Yc(byte[] data, int offset)
        {
            if (M)
            {
                // Indefinite content is only read by overriding classes.
                throw new CodedException(702, "Not implemented.");
            }
            // Waits until all declared content bytes are present; a partial body consumes nothing.
            if (!gdz || offset + m > data.Length)
            {
                return offset;
            }
            t = new byte[m];
            Array.Copy(data, offset, t, 0, m);
            offset += m;
            P = true;
            return E(data, offset);
        }

        protected internal virtual void jM()
        {
        }

        public int S(byte[] data, int offset)
        {
            // A header needs at least the tag and one length byte.
            if (data.Length - offset < 2)
            {
                return offset;
            }
            h = B(data, offset++);
            int headerLength = 1;
            // High-tag-number form (low five bits all set) is rejected.
            if ((h & 31) == 31)
            {
                throw new CodedException(305, "Unsupported version.");
            }
            int lengthByte = B(data, offset++);
            headerLength++;
            // Tag 0 with length 0 (ignoring the constructed bit) is the end-of-contents marker.
            P = (h & -33) == 0 && (lengthByte & -33) == 0;
            if (P)
            {
                return offset;
            }
            if ((lengthByte & 128) == 0)
            {
                m = lengthByte;
            }
            else
            {
                // Clears the long-form flag, leaving the count of length bytes; 0 means M length.
                lengthByte = lengthByte & 127;
                M = lengthByte == 0;
                if (M)
                {
                    gdz = true;
                    return offset;
                }
                // At most four length bytes, so the length fits in an int.
                if (lengthByte > 4)
                {
                    throw new CodedException(446, "Error decoding.");
                }
                m = 0;
                if (offset + lengthByte > data.Length)
                {
                    // Rewinds past the tag and first length byte so the next call rereads the whole header.
                    return offset - 2;
                }
                for (int index = 0; index < lengthByte; index++)
                {
                    // Big-endian length: bytes 0x01 0x2C give 300.
                    m = (m << 8) | B(data, offset++);
                    headerLength++;
                }
            }
            gdz = true;
            q = headerLength;
            return offset;
        }

        protected internal int B(byte[] data, int offset)
        {
            return data[offset] & 255;
        }

        public byte[] u()
        {
            return Serialize().T;
        }

        public BerEncodedData Serialize()
        {
            BerEncodingBuffer output = new BerEncodingBuffer();
            GF(output);
            return output.Jt();
        }

        protected internal void VerifyTag()
        {
            // Compares with the constructed bit (0x20) cleared, so primitive and constructed forms of the same
            // tag match.
            if ((h & -33) != (x & -33))
            {
                throw new CodedException(222, string.Concat("ASN type mismatch. Expected: ", x, " Found: ", h));
            }
        }

        public void v()
        {
            x = h;
        }

        /// <summary>
        /// For M elements, consumes the two zero bytes of the end marker; with fewer than two bytes
        /// left it returns without setting P.
        /// </summary>
        public int E(byte[] data, int offset)
        {
            if (M)
            {
                if (offset + 1 >= data.Length)
                {
                    return offset;
                }
                if (B(data, offset) != 0 || B(data, offset + 1) != 0)
                {
                    throw new CodedException(446, "Error decoding.");
                }
                offset += 2;
            }
            P = true;
            return offset;
        }
    }
}

/*
 * Encodes and decodes a SEQUENCE (tag 48) of an algorithm identifier, a byte string and an
 * optional integer. Whether the integer is present is decided once, while decoding, by peeking at
 * the byte after the byte string. Encode writes the integer only when its flag is set.
 */
namespace Asn1Codec
{
    internal sealed class DataBundle : AsnValue
    {
        public DataBundle()
        {
            this.header = new AlgorithmWithParams();
            this.body = new ByteStringField();
            this.trailer = new AsnInteger();
            // isConstructed serves here as the marker that the optional trailer has been checked.
            this.isConstructed = false;
            this.expectedTag = 48;
        }

        public override void Encode(BerStream d)
        {
            BerStream ne = new BerStream();
            this.header.Encode(ne);
            this.body.Encode(ne);
            if (this.trailer.GetFlag())
            {
                this.trailer.Encode(ne);
            }
            ne.SetTag(this.expectedTag);
            d.WriteEncoded(ne.ReadValue());
        }

        protected internal override int DecodeValue(byte[] d, int n)
        {
            n = this.header.DecodeContents(d, n);
            int result;
            if (!this.header.complete)
            {
                result = n;
            }
            else
            {
                n = this.body.DecodeContents(d, n);
                if (!this.body.complete)
                {
                    result = n;
                }
                else
                {
                    // If the buffer ends right after the byte string, the position is returned
                    // with the check still unrecorded, so a call with more data can make it.
                    if (!this.isConstructed)
                    {
                        if (n >= d.Length)
                        {
                            result = n;
                            return result;
                        }
                        this.CheckTrailer(d, n);
                    }
                    if (this.trailer.GetFlag())
                    {
                        n = this.trailer.DecodeContents(d, n);
                    }
                    n = base.DecodeEndOfContents(d, n);
                    result = n;
                }
            }
            return result;
        }

        /// <summary>
        /// The trailer counts as present only when the next tag byte is 2 (INTEGER). Setting
        /// isConstructed stops the check from running again.
        /// </summary>
        private void CheckTrailer(byte[] d, int n)
        {
            this.trailer.SetFlag(this.ReadByteAt(d, n) == 2);
            this.isConstructed = true;
        }

        internal AlgorithmWithParams header;

        internal ByteStringField body;

        internal AsnInteger trailer;

        internal static char[] Separators;
    }
}

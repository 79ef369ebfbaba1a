/*
 * Encodes and decodes a SEQUENCE (tag 48) of an attribute type followed by a set of values.
 */
namespace Asn1Codec
{
    internal class BagAttributeSequence : AsnValue
    {
        public BagAttributeSequence()
        {
            this.expectedTag = 48;
        }

        /// <summary>
        /// Both children go into a scratch stream, which is wrapped and then copied to d.
        /// </summary>
        public override void Encode(BerStream d)
        {
            BerStream ne = new BerStream();
            this.header.Encode(ne);
            this.items.Encode(ne);
            ne.BeginSequence();
            d.WriteEncoded(ne.ReadValue());
        }

        /// <summary>
        /// Stops at the first child whose complete flag is false and returns the position reached.
        /// The end-of-contents step runs only after both children complete.
        /// </summary>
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
                n = this.items.DecodeContents(d, n);
                if (!this.items.complete)
                {
                    result = n;
                }
                else
                {
                    n = base.DecodeEndOfContents(d, n);
                    result = n;
                }
            }
            return result;
        }

        internal AttributeTypeEncoder header = new AttributeTypeEncoder();

        internal SetOfObjectEncoder items = new SetOfObjectEncoder();
    }
}

using System;
using System.Text;

namespace Ciphers
{
    internal sealed class AttributeTypeSet : SegmentGroup
    {
        public AttributeTypeSet()
        {
            Tag = 49;
        }

        internal static int GetByteCount<T0>(T0 encoding, char[] chars, int index, int count, char check1, char check2) where T0 : Encoding
        {
            return encoding.GetByteCount(chars, index, count);
        }

        public override void Encode(BerStream output)
        {
            object stream = new BerStream();
            for (int i = 0; i < Children.Y(); i++)
            {
                if (!(Children.x(i) is PairEncoder))
                {
                    throw new CodecException(222, "Type validation error in SetOfAttributeValues.");
                }

                ((PairEncoder)Children.x(i)).Encode((BerStream)stream);
            }

            ((BerStream)stream).SetTag(this.Tag);
            output.WriteSegment(((BerStream)stream).BuildEncoded());
        }

        protected internal override Asn1Element CreateItem()
        {
            object item = new PairEncoder();
            return item as Asn1Element;
        }
    }
}

using System;

namespace Ciphers
{
    internal sealed class AttributeSetOfValues : SegmentGroup
    {
        public AttributeSetOfValues()
        {
            Tag = 49;
        }

        public override void Encode(BerStream output)
        {
            object stream = new BerStream();
            for (int i = 0; i < Children.Y(); i++)
            {
                if (!(Children.x(i) is Asn1Element))
                {
                    throw new CodecException(222, "Type validation error in SetOfAttributeValues.");
                }

                ((Asn1Element)Children.x(i)).Encode((BerStream)stream);
            }

            ((BerStream)stream).SetTag(this.Tag);
            output.WriteSegment((stream as BerStream).BuildEncoded());
        }

        protected internal override Asn1Element CreateItem()
        {
            object item = new Asn1Element();
            return (Asn1Element)item;
        }
    }
}

/*
 * A SET (tag 49) of BagAttribute elements; NodeListBase decoding gets each new element from
 * CreateNextNode, and Encode rejects any other element type with error 222.
 */
using System;

namespace Asn1Codec
{
    internal sealed class Pkcs12AttributeSet : NodeListBase
    {
        public Pkcs12AttributeSet()
        {
            base.expectedTag = 49;
        }

        /// <summary>
        /// Elements are encoded in list order into a scratch stream, which is tagged 49 and then
        /// copied to d.
        /// </summary>
        public override void Encode(BerStream d)
        {
            BerStream ne = new BerStream();
            for (int i = 0; i < this.Elements.GetCount(); i++)
            {
                if (!(this.Elements.ReadAt(i) is BagAttribute))
                {
                    throw new MimeCodecException(222, "Type validation error in PKCS12AttrSet.");
                }
                ((BagAttribute)this.Elements.ReadAt(i)).Encode(ne);
            }
            ne.SetTag(this.expectedTag);
            d.WriteEncoded(ne.ReadValue());
        }

        protected internal override AsnValue CreateNextNode()
        {
            return new BagAttribute();
        }
    }
}

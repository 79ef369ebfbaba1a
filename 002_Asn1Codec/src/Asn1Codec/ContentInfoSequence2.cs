/*
 * A SEQUENCE (tag 48) whose elements are ContentTypeDispatcher values; NodeListBase decoding gets
 * each new element from CreateNextNode.
 */
using System;

namespace Asn1Codec
{
    internal sealed class ContentInfoSequence2 : NodeListBase
    {
        public ContentInfoSequence2()
        {
            base.expectedTag = 48;
        }

        /// <summary>
        /// Throws error 222 at the first element of any other type. The scratch stream then never
        /// reaches d, so d is left unchanged.
        /// </summary>
        public override void Encode(BerStream d)
        {
            BerStream ne = new BerStream();
            for (int i = 0; i < this.Elements.GetCount(); i++)
            {
                if (!(this.Elements.ReadAt(i) is ContentTypeDispatcher))
                {
                    throw new MimeCodecException(222, "Type validation error in ContentInfos.");
                }
                ((ContentTypeDispatcher)this.Elements.ReadAt(i)).Encode(ne);
            }
            ne.SetTag(this.expectedTag);
            d.WriteEncoded(ne.ReadValue());
        }

        protected internal override AsnValue CreateNextNode()
        {
            return new ContentTypeDispatcher();
        }
    }
}

/*
 * A SEQUENCE (tag 48) of EncryptedContentInfo2 bags. NodeListBase decoding gets each new element
 * from CreateNextNode. Encode writes the elements in order and rejects any other element type with
 * error 222.
 */
using System;

namespace Asn1Codec
{
    internal sealed class SafeContentsSequence : NodeListBase
    {
        public SafeContentsSequence()
        {
            base.expectedTag = 48;
        }

        /// <summary>
        /// The scratch stream is tagged and copied to d only after every element has been encoded,
        /// so a failing element leaves d untouched.
        /// </summary>
        public override void Encode(BerStream d)
        {
            BerStream ne = new BerStream();
            for (int i = 0; i < this.Elements.GetCount(); i++)
            {
                if (!(this.Elements.ReadAt(i) is EncryptedContentInfo2))
                {
                    throw new MimeCodecException(222, "Type validation error in SafeContents.");
                }
                ((EncryptedContentInfo2)this.Elements.ReadAt(i)).Encode(ne);
            }
            ne.SetTag(this.expectedTag);
            d.WriteEncoded(ne.ReadValue());
        }

        /// <summary>
        /// Every decoded element is created as an EncryptedContentInfo2, which is the type Encode
        /// requires.
        /// </summary>
        protected internal override AsnValue CreateNextNode()
        {
            return new EncryptedContentInfo2();
        }

        internal sealed class SafeBagFields
        {
            internal SafeBagFields()
            {
            }

            internal StringList firstField;

            internal StringList secondField;

            internal StringList thirdField;

            internal StringList fourthField;

            internal bool isEncrypted;

            internal int bagCount;
        }

        internal sealed class SafeBagEntry
        {
            internal SafeBagEntry()
            {
            }

            internal NamespaceXmlWriter bagValue;

            internal ConsoleOutput bagAttributes;

            internal ByteValue bagType;

            internal int bagOffset;

            internal ByteBuffer3 bagKey;
        }
    }
}

/*
 * Reads and writes BER structures for bags of keys and certificates, as used in PKCS#12: lists of
 * content infos, lists of safe bags, the bags themselves, their attribute sets and an
 * encrypted-data record. Every Encode builds its children in a fresh BerCodec, applies its own tag
 * and writes the finished encoding into the parent's codec. Every DecodeContent passes one offset
 * through its children in order. It stops and returns at the first child whose IsComplete is
 * false. The list types take items from Items and reject any item of the wrong type, and
 * CreateLink returns a new item of the type Encode accepts. Optional trailing parts are found by
 * looking at one tag byte and keeping the answer in a flag, so the check runs only once for each
 * object.
 */
namespace Asn1Codec
{
    /// <summary>
    /// A SEQUENCE (tag 48) of ContentTypeDispatcher items. Encode rejects any other item type, and
    /// CreateLink returns a new item of that type.
    /// </summary>
    internal sealed class ContentInfoSequence : NodeListBase
    {
        public ContentInfoSequence()
        {
            ExpectedTag = 48;
        }

        public override void Encode(BerCodec encoder)
        {
            // Children are encoded into a separate codec so that the SEQUENCE tag and length can
            // be put around their complete encoding. Writing them directly into encoder would
            // leave them with no enclosing header.
            BerCodec inner = new BerCodec();
            for(int index = 0; index < Items.ItemCount(); index++)
            {
                // A wrong item throws OpmlException 222 before anything reaches encoder, because
                // only inner holds the partial output. An empty list still produces an empty
                // SEQUENCE.
                if(!(Items.GetItemAt(index) is ContentTypeDispatcher))
                {
                    throw new OpmlException(222, "Type validation error in ContentInfos.");
                }

                ((ContentTypeDispatcher)Items.GetItemAt(index)).Encode(inner);
            }

            // The tag is set only after every child is in inner. EncodeValue then gives the
            // complete tagged value, which is appended to the parent.
            inner.SetTag(ExpectedTag);
            encoder.WriteEncoded(inner.EncodeValue());
        }

        protected internal override Asn1Reader CreateLink()
        {
            return new ContentTypeDispatcher();
        }
    }

    /// <summary>
    /// The same SEQUENCE-of pattern as ContentInfoSequence, here for SafeBag items, with the same
    /// type check and error number.
    /// </summary>
    internal sealed class SafeBagSequence : NodeListBase
    {
        public SafeBagSequence()
        {
            ExpectedTag = 48;
        }

        public override void Encode(BerCodec encoder)
        {
            BerCodec inner = new BerCodec();
            for(int index = 0; index < Items.ItemCount(); index++)
            {
                if(!(Items.GetItemAt(index) is SafeBag))
                {
                    throw new OpmlException(222, "Type validation error in SafeContents.");
                }

                ((SafeBag)Items.GetItemAt(index)).Encode(inner);
            }

            inner.SetTag(ExpectedTag);
            encoder.WriteEncoded(inner.EncodeValue());
        }

        protected internal override Asn1Reader CreateLink()
        {
            return new SafeBag();
        }
    }

    /// <summary>
    /// One bag: an object identifier, then a [0] wrapper (tag 160) whose contents depend on that
    /// identifier, then an optional SET (tag 49) of attributes.
    /// </summary>
    internal sealed class SafeBag : Asn1Reader
    {
        internal BagObjectId bagId = new BagObjectId();
        /// <summary>
        /// 160 is the BER context-specific constructed tag [0], so the bag body is wrapped in an
        /// explicit [0].
        /// </summary>
        internal OptionalChild attributes = new OptionalChild(160);

        internal Pkcs12AttributeSet attributeSet = new Pkcs12AttributeSet();

        /// <summary>
        /// Makes the check for a trailing SET happen once for each instance. A later DecodeContent
        /// call on the same object reuses the earlier answer and does not look at the data again.
        /// </summary>
        private bool attributeSetChecked = false;

        public SafeBag()
        {
            ExpectedTag = 48;
        }

        public override void Encode(BerCodec encoder)
        {
            BerCodec inner = new BerCodec();
            bagId.Encode(inner);
            attributes.Encode(inner);
            // The attribute set is written only if decoding found one or a caller marked it valid.
            // Its tag is forced to 49 first, so it is always written as a SET.
            if(attributeSet.ReadIsValid())
            {
                attributeSet.SetTag(49);
                attributeSet.Encode(inner);
            }

            inner.SetTag(ExpectedTag);
            encoder.WriteEncoded(inner.EncodeValue());
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            // If the identifier cannot be read in full, the method returns at once. The body and
            // attributes are not touched and the offset stays where the identifier stopped.
            offset = bagId.Decode(data, offset);
            if(!bagId.IsComplete)
            {
                return offset;
            }

            object error = null;
            // The identifier chooses the decoder for the [0] body: the identifier ending in 10.1.2
            // reads a KeyBag, and the one ending in 10.1.3 reads a CertificateBag.
            if(XmlName.AreEqual<string, string>(bagId.ObjectId, "1.2.840.113549.1.12.10.1.2", 250, 141))
            {
                offset = attributes.DecodeWithChild(data, offset, new KeyBag());
                if(!attributes.IsComplete)
                {
                    return offset;
                }
            }
            else if(XmlName.AreEqual<string, string>(bagId.ObjectId, "1.2.840.113549.1.12.10.1.3", 754, 645))
            {
                offset = attributes.DecodeWithChild(data, offset, new CertificateBag());
                if(!attributes.IsComplete)
                {
                    return offset;
                }
            }
            else
            {
                error = new OpmlException(224, AtomFeed.ConcatValues<string, string>("Unrecognized Content-Type object identifier ", bagId.ObjectId, 198, 255));
            }

            // This bounds check keeps DetectAttributeSet from reading past the buffer. When the
            // body ends exactly at the end of data, no attribute set is looked for.
            if(offset < data.Length)
            {
                if(!attributeSetChecked)
                {
                    DetectAttributeSet(data, offset);
                }

                // For example, if the byte after the body is 49, the SET is decoded and the offset
                // moves past it. Any other byte leaves the offset unchanged for SkipEndOfContents.
                if(attributeSet.ReadIsValid())
                {
                    offset = attributeSet.Decode(data, offset);
                }
            }

            offset = SkipEndOfContents(data, offset);
            return offset;
        }

        /// <summary>
        /// Looks at the tag byte without moving the offset. It sets validity both ways, so a set
        /// marked valid earlier is cleared if the byte is not 49.
        /// </summary>
        private void DetectAttributeSet(byte[] data, int offset)
        {
            if(ReadByte(data, offset) == 49)
            {
                attributeSet.SetIsValid(true);
            }
            else
            {
                attributeSet.SetIsValid(false);
            }

            attributeSetChecked = true;
        }
    }

    /// <summary>
    /// Reads the identifier at the start of a SafeBag. It adds nothing to Asn1ObjectIdReader.
    /// </summary>
    internal sealed class BagObjectId : Asn1ObjectIdReader
    {
        public BagObjectId()
        {
        }
    }

    /// <summary>
    /// A SEQUENCE of two children, algorithm then encryptedData, which are read and written in the
    /// same order.
    /// </summary>
    internal class EncryptedKeyInfo : Asn1Reader
    {
        internal ValueCloner algorithm = new ValueCloner();
        internal AttributeSetWriter encryptedData = new AttributeSetWriter();
        public EncryptedKeyInfo()
        {
            ExpectedTag = 48;
        }

        public override void Encode(BerCodec encoder)
        {
            BerCodec inner = new BerCodec();
            algorithm.Encode(inner);
            encryptedData.Encode(inner);
            inner.BeginSequence();
            encoder.WriteEncoded(inner.EncodeValue());
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            // Each child must be complete before the next one is read. A partial algorithm returns
            // its offset and encryptedData is not decoded.
            offset = algorithm.Decode(data, offset);
            if(!algorithm.IsComplete)
            {
                return offset;
            }

            offset = encryptedData.Decode(data, offset);
            if(!encryptedData.IsComplete)
            {
                return offset;
            }

            offset = SkipEndOfContents(data, offset);
            return offset;
        }

        internal sealed class TagInfo
        {
            internal int Offset;
            internal int Length;
            internal string Label;
            internal TagInfo()
            {
            }
        }
    }

    /// <summary>
    /// The item type of Pkcs12AttributeSet. It has the same two-part layout as EncryptedKeyInfo.
    /// </summary>
    internal sealed class Pkcs12Attribute : EncryptedKeyInfo
    {
        public Pkcs12Attribute()
        {
        }
    }

    /// <summary>
    /// A SET (tag 49) of Pkcs12Attribute items, which SafeBag reads after its body. A non-attribute
    /// item makes Encode throw OpmlException 222.
    /// </summary>
    internal sealed class Pkcs12AttributeSet : NodeListBase
    {
        public Pkcs12AttributeSet()
        {
            ExpectedTag = 49;
        }

        public override void Encode(BerCodec encoder)
        {
            BerCodec inner = new BerCodec();
            for(int index = 0; index < Items.ItemCount(); index++)
            {
                if(!(Items.GetItemAt(index) is Pkcs12Attribute))
                {
                    throw new OpmlException(222, "Type validation error in PKCS12AttrSet.");
                }

                ((Pkcs12Attribute)Items.GetItemAt(index)).Encode(inner);
            }

            inner.SetTag(ExpectedTag);
            encoder.WriteEncoded(inner.EncodeValue());
        }

        protected internal override Asn1Reader CreateLink()
        {
            return new Pkcs12Attribute();
        }
    }

    /// <summary>
    /// A SEQUENCE of three required children (header, payload, trailer), then an optional [0] list
    /// of attributes.
    /// </summary>
    internal class EncryptedDataInfo : Asn1Reader
    {
        internal EmptyField header;
        internal CharTableHolder payload;
        internal TimeOffsetHelper trailer;
        internal SetOfWriter attributeList;
        /// <summary>
        /// decodeState.s records whether the check for the [0] list has already run, in the same
        /// way as SafeBag's attributeSetChecked.
        /// </summary>
        private ProxySettings.ProxyHolder decodeState;

        public EncryptedDataInfo()
        {
            decodeState = new ProxySettings.ProxyHolder();
            header = new EmptyField();
            payload = new CharTableHolder();
            trailer = new TimeOffsetHelper();
            attributeList = new SetOfWriter();
            decodeState.s = false;
            ExpectedTag = 48;
            // The list starts out invalid with tag 160. A new object therefore encodes without the
            // list until decoding finds one or a caller marks it valid.
            attributeList.SetIsValid(false);
            attributeList.ExpectedTag = 160;
        }

        public override void Encode(BerCodec encoder)
        {
            BerCodec inner = new BerCodec();
            header.Encode(inner);
            payload.Encode(inner);
            trailer.Encode(inner);
            if(attributeList.ReadIsValid())
            {
                attributeList.SetTag(160);
                attributeList.Encode(inner);
            }

            inner.SetTag(ExpectedTag);
            encoder.WriteEncoded(inner.EncodeValue());
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            // end is the offset just past this SEQUENCE's contents, taken before any child moves
            // the offset. For example, offset 10 and Length 40 give end 50.
            int end = offset + Length;
            offset = header.Decode(data, offset);
            if(!header.IsComplete)
            {
                return offset;
            }

            offset = payload.Decode(data, offset);
            if(!payload.IsComplete)
            {
                return offset;
            }

            offset = trailer.Decode(data, offset);
            if(!trailer.IsComplete)
            {
                return offset;
            }

            // If the three children use up the contents exactly, there is no [0] list, and the tag
            // check is skipped entirely.
            if(offset == end)
            {
                offset = SkipEndOfContents(data, offset);
                return offset;
            }

            if(!decodeState.s)
            {
                // At the end of the data this returns without setting decodeState.s, so a later
                // call checks the tag byte again.
                if(offset >= data.Length)
                {
                    return offset;
                }

                DetectAttributeList(data, offset);
            }

            if(attributeList.ReadIsValid())
            {
                offset = attributeList.Decode(data, offset);
            }

            offset = SkipEndOfContents(data, offset);
            return offset;
        }

        /// <summary>
        /// Unlike DetectAttributeSet, this only ever marks the list valid. A list marked valid
        /// earlier stays valid whatever byte follows.
        /// </summary>
        private void DetectAttributeList(byte[] data, int offset)
        {
            if(ReadByte(data, offset) == 160)
            {
                attributeList.SetIsValid(true);
            }

            decodeState.s = true;
        }

        internal sealed class AttributeEnumerator
        {
            internal System.Collections.IEnumerator Enumerator;
            internal AttributeEnumerator()
            {
            }
        }
    }

    /// <summary>
    /// Has the same encoded layout as EncryptedDataInfo and adds nothing to it.
    /// </summary>
    internal sealed class ExtendedDataInfo : EncryptedDataInfo
    {
        public ExtendedDataInfo()
        {
        }

        internal sealed class ParseState
        {
            internal int Depth;
            internal bool IsOpen;
            internal bool IsClosed;
            internal bool IsBuffered;
            internal StringList Reader;
            internal EntryList Handler;
            internal ParseState()
            {
            }
        }
    }

    /// <summary>
    /// A SEQUENCE of KeyItem followed by AlgorithmId, read and written in that order.
    /// </summary>
    internal class KeyAndAlgorithm : Asn1Reader
    {
        internal KerberosChecker KeyItem = new KerberosChecker();
        internal Asn1BytesReader AlgorithmId = new Asn1BytesReader();
        public KeyAndAlgorithm()
        {
            ExpectedTag = 48;
        }

        public override void Encode(BerCodec encoder)
        {
            BerCodec inner = new BerCodec();
            KeyItem.Encode(inner);
            AlgorithmId.Encode(inner);
            inner.SetTag(ExpectedTag);
            encoder.WriteEncoded(inner.EncodeValue());
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            offset = KeyItem.Decode(data, offset);
            if(!KeyItem.IsComplete)
            {
                return offset;
            }

            offset = AlgorithmId.Decode(data, offset);
            if(!AlgorithmId.IsComplete)
            {
                return offset;
            }

            offset = SkipEndOfContents(data, offset);
            return offset;
        }
    }

    /// <summary>
    /// The type SafeBag uses to decode the [0] body when the bag identifier ends in 10.1.2.
    /// </summary>
    internal sealed class KeyBag : KeyAndAlgorithm
    {
        public KeyBag()
        {
        }
    }

    /// <summary>
    /// A SEQUENCE of raw AlgorithmRef bytes followed by an integer Payload. Decoding stops at the
    /// first incomplete child.
    /// </summary>
    internal sealed class CipherKeyPair : Asn1Reader
    {
        internal Asn1BytesReader AlgorithmRef = new Asn1BytesReader();
        internal Asn1IntegerReader Payload = new Asn1IntegerReader();
        public CipherKeyPair()
        {
            ExpectedTag = 48;
        }

        public override void Encode(BerCodec encoder)
        {
            BerCodec inner = new BerCodec();
            AlgorithmRef.Encode(inner);
            Payload.Encode(inner);
            inner.SetTag(ExpectedTag);
            encoder.WriteEncoded(inner.EncodeValue());
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            offset = AlgorithmRef.Decode(data, offset);
            if(!AlgorithmRef.IsComplete)
            {
                return offset;
            }

            offset = Payload.Decode(data, offset);
            if(!Payload.IsComplete)
            {
                return offset;
            }

            offset = SkipEndOfContents(data, offset);
            return offset;
        }
    }

    /// <summary>
    /// A certificate bag: a BagId identifier, then a [0] wrapper whose contents are read according
    /// to that identifier.
    /// </summary>
    internal sealed class CertificateBag : Asn1Reader
    {
        internal HashInitializer BagId = new HashInitializer();
        internal OptionalChild BagValue = new OptionalChild(160);
        public CertificateBag()
        {
            ExpectedTag = 48;
        }

        public override void Encode(BerCodec encoder)
        {
            BerCodec inner = new BerCodec();
            BagId.Encode(inner);
            BagValue.Encode(inner);
            inner.SetTag(ExpectedTag);
            encoder.WriteEncoded(inner.EncodeValue());
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            offset = BagId.Decode(data, offset);
            if(!BagId.IsComplete)
            {
                return offset;
            }

            // The ASN.1 object identifier for an X.509 certificate held in a certificate bag. This
            // is the only certificate type this reader parses into a certificate.
            if(XmlName.AreEqual<string, string>(BagId.ObjectId, "1.2.840.113549.1.9.22.1", 860, 811))
            {
                // NetworkAdapterHelper decodes the body for this identifier. If it is incomplete,
                // the offset it reached is returned.
                offset = BagValue.DecodeWithChild(data, offset, new NetworkAdapterHelper());
                if(!BagValue.IsComplete)
                {
                    return offset;
                }
            }
            else
            {
                // Any other certificate type is read as it stands, so decoding goes on after it.
                Asn1BytesReader other = new Asn1BytesReader();
                other.SetDefinite(false);
                offset = BagValue.DecodeWithChild(data, offset, other);
                if(!BagValue.IsComplete)
                {
                    return offset;
                }
            }

            // Both branches end here, so every certificate identifier finishes decoding the same
            // way.
            offset = SkipEndOfContents(data, offset);
            return offset;
        }
    }

    internal sealed partial class HashInitializer : Asn1ObjectIdReader
    {
        /// <summary>
        /// Reads the identifier at the start of a CertificateBag. In this file it adds nothing to
        /// Asn1ObjectIdReader.
        /// </summary>
        public HashInitializer()
        {
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct HashState
        {
            internal JsonTextReader Data;
        }
    }
}

namespace Asn1Codec
{
    internal sealed class OptionalChild : Asn1Reader
    {
        internal Asn1Reader Child = null;

        public OptionalChild()
        {
            ExpectedTag = 160;
        }

        public OptionalChild(int tag)
        {
            ExpectedTag = tag;
        }

        public override void Encode(BerCodec writer)
        {
            BerCodec part = new BerCodec();
            Child.Encode(part);
            part.SetTag(ExpectedTag);
            writer.WriteEncoded(part.EncodeValue());
        }

        public override int Decode(byte[] data, int offset)
        {
            if (IsComplete)
                return offset;
            offset = base.Decode(data, offset);
            if (Child == null)
                Child = new Asn1Reader();
            offset = Child.Decode(data, offset);
            if (!Child.IsComplete)
                return offset;
            return SkipEndOfContents(data, offset);
        }

        public int DecodeWithChild(byte[] data, int offset, Asn1Reader child)
        {
            offset = base.Decode(data, offset);
            if (Child == null)
                Child = child;
            offset = Child.Decode(data, offset);
            if (!Child.IsComplete)
                return offset;
            return SkipEndOfContents(data, offset);
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            return offset;
        }
    }
}

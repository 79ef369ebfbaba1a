namespace Asn1Codec
{
    internal sealed class CertificateHeader : Asn1Reader
    {
        internal DataContentCodec Context;
        internal ComparableValue Comparison = new ComparableValue();
        internal OptionalKeyInfo Optional = new OptionalKeyInfo();

        public CertificateHeader()
        {
            ExpectedTag = 48;
            Context = new DataContentCodec();
            Context.SetTag(128);
        }

        public CertificateHeader(IBlockHandler handler)
        {
            ExpectedTag = 48;
            Context = new DataContentCodec(handler);
            Context.SetTag(160);
        }

        public override void Encode(BerCodec writer)
        {
            BerCodec sequence = new BerCodec();
            Comparison.Encode(sequence);
            Optional.Encode(sequence);
            Context.Encode(sequence);
            sequence.SetTag(ExpectedTag);
            writer.WriteEncoded(sequence.EncodeValue());
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            offset = Comparison.Decode(data, offset);
            if (!Comparison.IsComplete)
                return offset;
            offset = Optional.Decode(data, offset);
            if (!Optional.IsComplete)
                return offset;
            offset = Context.Decode(data, offset);
            if (!Context.IsComplete)
                return offset;
            return SkipEndOfContents(data, offset);
        }

        internal sealed class StringHolder
        {
            internal string Text;
            internal ByteBuffer3 Owner;
            internal string Label;

            internal StringHolder()
            {
            }
        }
    }
}

namespace Asn1Codec
{
    internal sealed class ExplicitSequence : Asn1Reader
    {
        internal ExplicitTagged Header = new ExplicitTagged();
        internal TimeField Time = new TimeField();

        public ExplicitSequence()
        {
            ExpectedTag = 48;
        }

        public override void Encode(BerCodec writer)
        {
            BerCodec sequence = new BerCodec();
            Header.Encode(sequence);
            Time.Encode(sequence);
            sequence.SetTag(ExpectedTag);
            writer.WriteEncoded(sequence.EncodeValue());
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            offset = Header.Decode(data, offset);
            if (!Header.IsComplete)
                return offset;
            offset = Time.Decode(data, offset);
            if (!Time.IsComplete)
                return offset;
            return SkipEndOfContents(data, offset);
        }
    }
}

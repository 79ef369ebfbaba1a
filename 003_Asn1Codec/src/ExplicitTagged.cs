namespace Asn1Codec
{
    internal sealed class ExplicitTagged : Asn1Reader
    {
        internal RdnSequenceListWriter Inner = new RdnSequenceListWriter();

        public ExplicitTagged()
        {
        }

        public override void Encode(BerCodec writer)
        {
            Inner.Encode(writer);
        }

        public override int Decode(byte[] data, int offset)
        {
            if (IsComplete)
                return offset;
            offset = Inner.Decode(data, offset);
            IsComplete = Inner.IsComplete;
            return offset;
        }

        internal sealed class TagState
        {
            internal BigNumber2 Value;
            internal BigNumber2 Tag;
            internal BigNumber2 Length;
            internal BigNumber2 Content;

            internal TagState()
            {
            }
        }
    }
}

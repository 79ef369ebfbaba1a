namespace Asn1Codec
{
    internal sealed class RdnSequenceCodec : NodeListBase
    {
        public RdnSequenceCodec()
        {
            ExpectedTag = 49;
        }

        public override void Encode(BerCodec writer)
        {
            BerCodec sequence = new BerCodec();
            for (int index = 0; index < Count(); index++)
            {
                SignedDataEncoder2 entry = GetAt(index) as SignedDataEncoder2;
                if (entry == null)
                    throw new OpmlException(222, "Type validation error in RDNSequence.");
                entry.Encode(sequence);
            }
            sequence.SetTag(ExpectedTag);
            writer.WriteEncoded(sequence.EncodeValue());
        }

        protected internal override Asn1Reader CreateLink()
        {
            return new SignedDataEncoder2();
        }

        internal sealed class RdnEntryState
        {
            internal ByteBuffer2 Name;
            internal ByteBuffer2 Value;
            internal int Index;
            internal int Count;
            internal bool IsSet;
            internal bool IsValid;

            internal RdnEntryState()
            {
            }
        }
    }
}

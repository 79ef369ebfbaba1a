namespace Asn1Codec
{
    internal sealed class CertificateBody : Asn1Reader
    {
        internal CertificateHeader Body;
        internal EmptyField Preamble = new EmptyField();
        internal RdnSequenceCodec Elements = new RdnSequenceCodec();

        public CertificateBody()
        {
            ExpectedTag = 48;
            Body = new CertificateHeader();
        }

        public CertificateBody(IBlockHandler handler)
        {
            ExpectedTag = 48;
            Body = new CertificateHeader(handler);
        }

        public override void Encode(BerCodec writer)
        {
            BerCodec sequence = new BerCodec();
            Preamble.Encode(sequence);
            Elements.Encode(sequence);
            Body.Encode(sequence);
            sequence.SetTag(ExpectedTag);
            writer.WriteEncoded(sequence.EncodeValue());
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            offset = Preamble.Decode(data, offset);
            if (!Preamble.IsComplete)
                return offset;
            offset = Elements.Decode(data, offset);
            if (!Elements.IsComplete)
                return offset;
            offset = Body.Decode(data, offset);
            if (!Body.IsComplete)
                return offset;
            return SkipEndOfContents(data, offset);
        }

        internal sealed class CertificateFields
        {
            internal KeyInfoHandler Subject;
            internal StringList Validity;
            internal StringList Extensions;
            internal int Serial;
            internal bool IsCritical;
            internal int VersionNumber;
            internal ByteBuffer2 PublicKey;
            internal EncryptedItem SignatureValue;
            internal ByteBuffer2 AlgorithmName;

            internal CertificateFields()
            {
            }
        }
    }
}

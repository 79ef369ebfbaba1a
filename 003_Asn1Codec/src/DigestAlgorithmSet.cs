namespace Asn1Codec
{
    internal sealed class DigestAlgorithmSet : Asn1ObjectIdReader
    {
        internal PrivateKeyInfo Digest = new PrivateKeyInfo();
        internal AlgorithmIdentifierCodec Extension = new AlgorithmIdentifierCodec();
        internal PrivateKeyInfo Parameters = new PrivateKeyInfo();

        public DigestAlgorithmSet()
        {
            ExpectedTag = 48;
            Digest.Algorithm.ObjectId = "1.3.14.3.2.26";
        }

        protected internal override void OnContentDecoded()
        {
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            Asn1Reader inner;
            if (ReadByte(data, offset) == 160)
            {
                inner = new Asn1Reader();
                inner.SetTag(160);
                offset = inner.Decode(data, offset);
                Digest = new PrivateKeyInfo();
                Digest.ReadRequired(inner.Data);
            }
            if (ReadByte(data, offset) == 161)
            {
                inner = new Asn1Reader();
                inner.SetTag(161);
                offset = inner.Decode(data, offset);
                Extension = new AlgorithmIdentifierCodec();
                Extension.ReadRequired(inner.Data);
            }
            if (ReadByte(data, offset) == 162)
            {
                inner = new Asn1Reader();
                inner.SetTag(162);
                offset = inner.Decode(data, offset);
                Parameters = new PrivateKeyInfo();
                Parameters.ReadRequired(inner.Data);
            }
            IsComplete = true;
            return offset;
        }

        public override void Encode(BerCodec writer)
        {
            BerCodec sequence = new BerCodec();
            BerCodec part;
            if (!XmlName.AreEqual<string, string>(Digest.Algorithm.ObjectId, "1.3.14.3.2.26", 772, 883))
            {
                part = new BerCodec();
                Digest.Encode(part);
                part.SetTag(160);
                sequence.WriteEncoded(part.EncodeValue());
            }
            if (!XmlName.AreEqual<string, string>(Extension.Parameters.Algorithm.ObjectId, "1.3.14.3.2.26", 737, 662))
            {
                part = new BerCodec();
                Extension.Encode(part);
                part.SetTag(161);
                sequence.WriteEncoded(part.EncodeValue());
            }
            if (!string.IsNullOrEmpty(Parameters.Algorithm.ObjectId))
            {
                part = new BerCodec();
                Parameters.Encode(part);
                part.SetTag(162);
                sequence.WriteEncoded(part.EncodeValue());
            }
            sequence.SetTag(ExpectedTag);
            writer.WriteEncoded(sequence.EncodeValue());
        }
    }
}

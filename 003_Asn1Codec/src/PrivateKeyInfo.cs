namespace Asn1Codec
{
    internal class PrivateKeyInfo : Asn1Reader
    {
        internal Asn1ObjectIdReader Algorithm = new Asn1ObjectIdReader();
        public Asn1Reader Payload = new Asn1Reader();
        private bool lengthChecked = false;

        public PrivateKeyInfo()
        {
            ExpectedTag = 48;
            Payload.SetDefinite(false);
            Payload.SetIsValid(true);
        }

        public override void Encode(BerCodec writer)
        {
            BerCodec sequence = new BerCodec();
            Algorithm.Encode(sequence);
            if (Payload.ReadIsValid())
                Payload.Encode(sequence);
            sequence.SetTag(ExpectedTag);
            writer.WriteEncoded(sequence.EncodeValue());
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            offset = Algorithm.Decode(data, offset);
            if (!(Algorithm.IsComplete && (!IsIndefinite || offset + 1 < data.Length)))
                return offset;
            if (!lengthChecked)
                CheckLength(Algorithm.Offset + Algorithm.Length, data, offset);
            if (Payload.ReadIsValid())
            {
                if (XmlName.AreEqual<string, string>(Algorithm.ObjectId, "1.2.840.113549.1.1.10", 284, 363))
                    Payload = new SignerInfoCodec();
                else if (XmlName.AreEqual<string, string>(Algorithm.ObjectId, "1.2.840.10045.2.1", 263, 368))
                    Payload = new Asn1ObjectIdReader();
                else if (XmlName.AreEqual<string, string>(Algorithm.ObjectId, "1.2.840.113549.1.1.7", 522, 637))
                    Payload = new DigestAlgorithmSet();
                else if (XmlName.AreEqual<string, string>(Algorithm.ObjectId, "1.2.840.113549.1.1.9", 797, 874))
                    Payload = new Asn1BytesReader();
                offset = Payload.Decode(data, offset);
                if (!Payload.IsComplete)
                    return offset;
                Payload.SaveTagAsExpected();
            }
            return SkipEndOfContents(data, offset);
        }

        protected internal void CheckLength(int end, byte[] data, int offset)
        {
            if (IsIndefinite)
            {
                if (ReadByte(data, offset) == 0 && ReadByte(data, offset + 1) == 0)
                    Payload.SetIsValid(false);
            }
            else
            {
                if (end >= Length)
                    Payload.SetIsValid(false);
            }
            lengthChecked = true;
        }
    }
}

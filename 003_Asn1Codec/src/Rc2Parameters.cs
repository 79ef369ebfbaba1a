namespace Asn1Codec
{
    internal sealed class Rc2Parameters : Asn1Reader
    {
        public const int KeySizeError = 223;

        internal Asn1IntegerReader Key = new Asn1IntegerReader();
        internal Asn1BytesReader Tail = new Asn1BytesReader();

        public Rc2Parameters()
        {
            ExpectedTag = 48;
        }

        public void SetKeySize(int keySize)
        {
            switch (keySize)
            {
                case 40:
                    Key.IntegerValue = 160;
                    break;
                case 64:
                    Key.IntegerValue = 120;
                    break;
                case 128:
                    Key.IntegerValue = 58;
                    break;
                default:
                    throw new PgpException(KeySizeError, "Unsupported key size for RC2.");
            }
        }

        public int GetKeySize()
        {
            switch (Key.IntegerValue)
            {
                case 160:
                    return 40;
                case 120:
                    return 64;
                case 58:
                    return 128;
                default:
                    throw new PgpException(KeySizeError, "Unsupported key size for RC2.");
            }
        }

        public override void Encode(BerCodec writer)
        {
            BerCodec sequence = new BerCodec();
            Key.Encode(sequence);
            Tail.Encode(sequence);
            sequence.SetTag(ExpectedTag);
            writer.WriteEncoded(sequence.EncodeValue());
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            offset = Key.Decode(data, offset);
            if (!Key.IsComplete)
                return offset;
            offset = Tail.Decode(data, offset);
            if (!Tail.IsComplete)
                return offset;
            return SkipEndOfContents(data, offset);
        }
    }
}

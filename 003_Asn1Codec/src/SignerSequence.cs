namespace Asn1Codec
{
    internal sealed class SignerSequence : Asn1Reader
    {
        internal EmptyField Marker = new EmptyField();
        internal ExplicitSequence Sequence = new ExplicitSequence();
        internal PasswordMaskField Mask = new PasswordMaskField();
        internal NativeStructHeader StructValue = new NativeStructHeader();
        internal NullParameter NullValue = new NullParameter();

        public SignerSequence()
        {
            ExpectedTag = 48;
        }

        public override void Encode(BerCodec writer)
        {
            BerCodec sequence = new BerCodec();
            Marker.Encode(sequence);
            Sequence.Encode(sequence);
            StructValue.Encode(sequence);
            NullValue.Encode(sequence);
            sequence.SetTag(ExpectedTag);
            writer.WriteEncoded(sequence.EncodeValue());
        }

        protected internal override int DecodeContent(byte[] data, int offset)
        {
            offset = Marker.Decode(data, offset);
            if (!Marker.IsComplete)
                return offset;
            if (Marker.IntegerValue == 0)
            {
                offset = Sequence.Decode(data, offset);
                if (!Sequence.IsComplete)
                    return offset;
            }
            else if (Marker.IntegerValue == 2)
            {
                offset = Mask.Decode(data, offset);
                if (!Mask.IsComplete)
                    return offset;
            }
            offset = StructValue.Decode(data, offset);
            if (!StructValue.IsComplete)
                return offset;
            offset = NullValue.Decode(data, offset);
            if (!NullValue.IsComplete)
                return offset;
            return SkipEndOfContents(data, offset);
        }

        internal sealed class KerberosContext
        {
            internal nsoftware.Sys.Internal.Public.Kerberos KerberosTicket;

            internal KerberosContext()
            {
            }
        }
    }
}

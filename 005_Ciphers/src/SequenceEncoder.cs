using System.Reflection;

namespace Ciphers
{
    sealed class SequenceEncoder : Asn1Element
    {
        internal ParameterInfoSequence prefixEncoder;
        internal NumericTextSegment bodyEncoder;
        internal Asn1IntegerElement flagEncoder;
        public SequenceEncoder()
            : base()
        {
            this.prefixEncoder = new ParameterInfoSequence();
            this.bodyEncoder = new NumericTextSegment();
            this.flagEncoder = new Asn1IntegerElement();
            this.HasValue = false;
            Tag = 48;
        }

        public override void Encode(BerStream output)
        {
            BerStream stream = new BerStream();
            this.prefixEncoder.Encode(stream);
            this.bodyEncoder.Encode(stream);
            if (this.flagEncoder.GetBer())
            {
                this.flagEncoder.Encode(stream);
            }

            stream.SetTag(Tag);

            output.WriteSegment(stream.BuildEncoded());
        }

        protected internal override int ReadValue(byte[] data, int offset)
        {
            offset = this.prefixEncoder.ReadElement(data, offset);
            if (!this.prefixEncoder.IsDone)
                return offset;

            offset = this.bodyEncoder.ReadElement(data, offset);
            if (!this.bodyEncoder.IsDone)
                return offset;

            if (!this.HasValue)
            {
                if (offset >= data.Length)
                    return offset;

                CheckOptionalFlag(data, offset);
            }

            if (this.flagEncoder.GetBer())
            {
                offset = this.flagEncoder.ReadElement(data, offset);
            }
            offset = SkipEndMarker(data, offset);

            return offset;
        }

        void CheckOptionalFlag(byte[] data, int offset)
        {
            this.flagEncoder.SetBer(ReadUnsignedByte(data, offset) == 2);
            this.HasValue = true;
        }

        internal static object[] GetAttributes<T0>(T0 assembly, bool inherit, short check, short key) where T0 : Assembly
        {
            if ((key ^ check) == 32)
            {
                return assembly.GetCustomAttributes(inherit);
            }
            return null;
        }
    }
}

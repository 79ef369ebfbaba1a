namespace Ciphers
{
    /// <summary>
    /// DigestInfo: SEQUENCE { digestAlgorithm AlgorithmIdentifier, digest OCTET STRING }, the mac of PKCS#12 MacData.
    /// </summary>
    sealed class ParameterInfoSequence : Asn1Element
    {
        internal PssSignatureEncoder M;
        internal NumericTextSegment x;
        public ParameterInfoSequence()
            : base()
        {
            this.M = new PssSignatureEncoder();
            this.x = new NumericTextSegment();
            Tag = 48;
        }

        public override void Encode(BerStream output)
        {
            BerStream stream = new BerStream();
            this.M.Encode(stream);
            this.x.Encode(stream);
            stream.SetTag(Tag);
            output.WriteSegment(stream.BuildEncoded());
        }

        protected internal override int ReadValue(byte[] data, int offset)
        {
            offset = this.M.ReadElement(data, offset);
            if (!this.M.IsDone)
                return offset;

            offset = this.x.ReadElement(data, offset);
            if (!this.x.IsDone)
                return offset;

            offset = SkipEndMarker(data, offset);
            return offset;
        }
    }
}

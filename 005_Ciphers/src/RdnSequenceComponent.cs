using System;

namespace Ciphers
{
    internal sealed class RdnSequenceComponent : Asn1Element
    {
        public RdnSequenceComponent()
        {
            Tag = 48;
            Body.SetValidateTag(false);
        }

        public override void Encode(BerStream output)
        {
            object stream = new BerStream();
            this.Version.Encode((BerStream)stream);
            this.Body.Encode((BerStream)stream as BerStream);
            ((BerStream)stream).BeginSequence();
            output.WriteSegment((stream as BerStream).BuildEncoded());
        }

        protected internal override int ReadValue(byte[] data, int offset)
        {
            offset = this.Version.ReadElement(data, offset);
            int result;
            if (!this.Version.IsDone)
            {
                result = offset;
            }
            else
            {
                offset = this.Body.ReadElement(data, offset);
                if (!this.Body.IsDone)
                {
                    result = offset;
                }
                else
                {
                    this.Body.CaptureTag();
                    offset = this.SkipEndMarker(data, offset);
                    result = offset;
                }
            }

            return result;
        }

        internal NullParameters Version = new NullParameters();

        internal Asn1Element Body = new Asn1Element();
    }
}

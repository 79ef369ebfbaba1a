using System;

namespace Ciphers
{
    internal sealed partial class CompositeEncoder : Asn1Element
    {
        internal CertificateExtensionEncoder headerEncoder;
        internal ContentInfo itemEncoder;
        internal SequenceEncoder sequenceEncoder;
        private ListAccess.fs.HeaderState parseState;
        public CompositeEncoder()
            : base()
        {
            this.parseState = new ListAccess.fs.HeaderState();
            this.headerEncoder = new CertificateExtensionEncoder();
            this.itemEncoder = new ContentInfo();
            this.sequenceEncoder = new SequenceEncoder();
            bool optionalChecked = false;
            this.parseState.h = optionalChecked;
            Tag = 48;
        }

        public override void Encode(BerStream output)
        {
            BerStream stream = new BerStream();
            this.headerEncoder.Encode(stream);
            this.itemEncoder.Encode(stream);
            if (this.sequenceEncoder.GetBer())
            {
                this.sequenceEncoder.Encode(stream);
            }

            stream.SetTag(Tag);
            output.WriteSegment(stream.BuildEncoded());
        }

        protected internal override int ReadValue(byte[] data, int offset)
        {
            offset = this.headerEncoder.ReadElement(data, offset);
            if (!this.headerEncoder.IsDone)
                return offset;

            offset = this.itemEncoder.ReadElement(data, offset);
            if (!this.itemEncoder.IsDone)
                return offset;

            if (!this.parseState.h)
            {
                if (offset >= data.Length)
                    return offset;

                CheckOptionalSequence(data, offset);
            }
            if (this.sequenceEncoder.GetBer())
            {
                offset = this.sequenceEncoder.ReadElement(data, offset);
            }
            offset = SkipEndMarker(data, offset);

            return offset;
        }

        void CheckOptionalSequence(byte[] data, int offset)
        {
            if (ReadUnsignedByte(data, offset) == 48)
            {
                this.sequenceEncoder.SetBer(true);
            }
            bool optionalChecked = true;
            this.parseState.h = optionalChecked;
        }


        internal static bool TryCreateUri<T0>(T0 text, UriKind kind, ref Uri result, short check, short key) where T0 : class
        {
            if ((key ^ check) == 20)
            {
                return Uri.TryCreate((string)(object)text, kind, out result);
            }
            return false;
        }

        internal sealed class EncoderState
        {
            internal ObjectList header;
            internal string label;
            internal FeedNode keyInfo;
            internal ObjectList contentInfo;
            internal FinallyElement algorithm;
            internal EnumCallback primaryValue;
            internal EnumCallback secondaryValue;
            internal ErrorHandler state;
            internal EncoderState()
            {
            }
        }
    }
}

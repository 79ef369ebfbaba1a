using kwo170n;
namespace APIServer.Cms
{
    internal sealed class EncryptedContentInfo : BerElement
    {
        internal StreamedOctetString encryptedContent;

        internal ContentType contentType = new ContentType();

        internal ContentEncryptionAlgorithmIdentifier contentEncryptionAlgorithm = new ContentEncryptionAlgorithmIdentifier();

        public EncryptedContentInfo()
        {
            x = 48;
            encryptedContent = new StreamedOctetString();
            encryptedContent.T(128);
        }

        public EncryptedContentInfo(IContentSink stream)
        {
            x = 48;
            encryptedContent = new StreamedOctetString(stream);
            encryptedContent.T(160);
        }

        public override void GF(BerEncodingBuffer output)
        {
            object encoder = new BerEncodingBuffer();
            contentType.GF(encoder as BerEncodingBuffer);
            contentEncryptionAlgorithm.GF(encoder as BerEncodingBuffer);
            encryptedContent.GF(encoder as BerEncodingBuffer);
            (encoder as BerEncodingBuffer).Hc(x);
            output.HY((encoder as BerEncodingBuffer).Jt());
        }

        protected internal override int Yc(byte[] data, int offset)
        {
            offset = contentType.Ye(data, offset);
            int result;
            if (!contentType.P)
            {
                result = offset;
            }
            else
            {
                offset = contentEncryptionAlgorithm.Ye(data, offset);
                if (!contentEncryptionAlgorithm.P)
                {
                    result = offset;
                }
                else
                {
                    offset = encryptedContent.Ye(data, offset);
                    if (!encryptedContent.P)
                    {
                        result = offset;
                    }
                    else
                    {
                        offset = E(data, offset);
                        result = offset;
                    }
                }
            }
            return result;
        }
    }
}

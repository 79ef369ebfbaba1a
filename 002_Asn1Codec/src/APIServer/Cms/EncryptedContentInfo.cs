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

        public EncryptedContentInfo(RaM stream)
        {
            x = 48;
            encryptedContent = new StreamedOctetString(stream);
            encryptedContent.T(160);
        }

        public override void GF(RdF output)
        {
            object encoder = new RdF();
            contentType.GF(encoder as RdF);
            contentEncryptionAlgorithm.GF(encoder as RdF);
            encryptedContent.GF(encoder as RdF);
            (encoder as RdF).Hc(x);
            output.HY((encoder as RdF).Jt());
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

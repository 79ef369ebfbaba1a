using kwo170n;
using System;

namespace APIServer.Cms
{
    internal sealed partial class EnvelopedData : BerElement
    {
        internal EncryptedContentInfo encryptedContentInfo;

        internal VersionNumber version = new VersionNumber();

        internal RecipientInfoSet recipientInfos = new RecipientInfoSet();

        public EnvelopedData()
        {
            x = 48;
            encryptedContentInfo = new EncryptedContentInfo();
        }

        public EnvelopedData(IContentSink stream)
        {
            x = 48;
            encryptedContentInfo = new EncryptedContentInfo(stream);
        }

        public override void GF(BerEncodingBuffer output)
        {
            object encoder = new BerEncodingBuffer();
            version.GF(encoder as BerEncodingBuffer);
            recipientInfos.GF(encoder as BerEncodingBuffer);
            encryptedContentInfo.GF(encoder as BerEncodingBuffer);
            (encoder as BerEncodingBuffer).Hc(x);
            output.HY((encoder as BerEncodingBuffer).Jt());
        }

        protected internal override int Yc(byte[] data, int offset)
        {
            offset = version.Ye(data, offset);
            int result;
            if (!version.P)
            {
                result = offset;
            }
            else
            {
                offset = recipientInfos.Ye(data, offset);
                if (!recipientInfos.P)
                {
                    result = offset;
                }
                else
                {
                    offset = encryptedContentInfo.Ye(data, offset);
                    if (!encryptedContentInfo.P)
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

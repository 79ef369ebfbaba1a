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

        public EnvelopedData(RaM stream)
        {
            x = 48;
            encryptedContentInfo = new EncryptedContentInfo(stream);
        }

        public override void GF(RdF output)
        {
            object encoder = new RdF();
            version.GF(encoder as RdF);
            recipientInfos.GF(encoder as RdF);
            encryptedContentInfo.GF(encoder as RdF);
            (encoder as RdF).Hc(x);
            output.HY((encoder as RdF).Jt());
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

using kwo170n;
using System.Security.Cryptography.X509Certificates;

namespace APIServer.Cms
{
    internal sealed class KeyTransRecipientInfo : BerElement
    {
        internal VersionNumber version;

        internal IssuerAndSerialNumberElement issuerAndSerialNumber;

        internal SubjectKeyIdentifier subjectKeyIdentifier;

        internal KeyEncryptionAlgorithmIdentifier keyEncryptionAlgorithm;

        internal EncryptedKeyElement encryptedKey;

        public KeyTransRecipientInfo()
        {
            x = 48;
            version = new VersionNumber();
            issuerAndSerialNumber = new IssuerAndSerialNumberElement();
            subjectKeyIdentifier = new SubjectKeyIdentifier();
            keyEncryptionAlgorithm = new KeyEncryptionAlgorithmIdentifier();
            encryptedKey = new EncryptedKeyElement();
        }

        public override void GF(BerEncodingBuffer output)
        {
            object encoder = new BerEncodingBuffer();
            version.GF(encoder as BerEncodingBuffer);
            issuerAndSerialNumber.GF(encoder as BerEncodingBuffer);
            keyEncryptionAlgorithm.GF(encoder as BerEncodingBuffer);
            encryptedKey.GF(encoder as BerEncodingBuffer);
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
                if (version.H == 0)
                {
                    offset = issuerAndSerialNumber.Ye(data, offset);
                    if (!issuerAndSerialNumber.P)
                    {
                        result = offset;
                        return result;
                    }
                }
                else if (version.H == 2)
                {
                    offset = subjectKeyIdentifier.Ye(data, offset);
                    if (!subjectKeyIdentifier.P)
                    {
                        result = offset;
                        return result;
                    }
                }
                offset = keyEncryptionAlgorithm.Ye(data, offset);
                if (!keyEncryptionAlgorithm.P)
                {
                    result = offset;
                }
                else
                {
                    offset = encryptedKey.Ye(data, offset);
                    if (!encryptedKey.P)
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

        internal static string GetSerialNumber<TCertificate>(TCertificate certificate, char checkA, int checkB) where TCertificate : X509Certificate2
        {
            string serialNumber = null;
            if ((checkA ^ checkB) - 122 == 0)
            {
                serialNumber = certificate.SerialNumber;
            }
            return serialNumber;
        }
    }
}

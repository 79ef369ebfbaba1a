using APIServer.Cms;

namespace kwo170n
{
    /// <summary>
    /// CMS EncryptedData (1.2.840.113549.1.7.6): version and the encrypted content info, kept in
    /// the element (no sink). Written from its caller APIServer.Cms.ContentInfo as the twin
    /// 006 SqlFunctions.EncryptedData does it.
    /// </summary>
    internal sealed class CmsEncryptedDataElement : BerElement
    {
        internal IntegerElement version = new IntegerElement();

        internal EncryptedContentInfo encryptedContentInfo = new EncryptedContentInfo();

        public CmsEncryptedDataElement()
        {
            x = 48;
        }

        public override void GF(BerEncodingBuffer output)
        {
            BerEncodingBuffer content = new BerEncodingBuffer();
            version.GF(content);
            encryptedContentInfo.GF(content);
            content.Hc(x);
            output.HY(content.Jt());
        }

        protected internal override int Yc(byte[] data, int offset)
        {
            offset = version.Ye(data, offset);
            if (!version.P)
            {
                return offset;
            }
            offset = encryptedContentInfo.Ye(data, offset);
            if (!encryptedContentInfo.P)
            {
                return offset;
            }
            return E(data, offset);
        }
    }
}

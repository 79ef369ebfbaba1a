using APIServer.Cms;

namespace kwo170n
{
    /// <summary>
    /// CMS SignedData (1.2.840.113549.1.7.2): version, digest algorithms, the encapsulated content,
    /// optional [0] certificates and [1] CRLs, then the signer infos. Written from its caller
    /// APIServer.Cms.ContentInfo as the twin 006 SqlFunctions.SignedData does it; the sets are kept
    /// as their elements (ElementSet), the content goes to the sink through the inner ContentInfo.
    /// </summary>
    internal sealed class CmsSignedDataElement : BerElement
    {
        internal IntegerElement version = new IntegerElement();

        internal ElementSet digestAlgorithms = new ElementSet();

        internal ContentInfo encapContentInfo = new ContentInfo();

        internal ElementSet certificates = new ElementSet();

        internal BerElement crls = new BerElement();

        internal ElementSet signerInfos = new ElementSet();

        private bool certificatesChecked;

        private bool crlsChecked;

        public CmsSignedDataElement()
        {
            x = 48;
            certificates.T(160);
            crls.T(161);
            crls.L(false);
        }

        public CmsSignedDataElement(IContentSink stream) : this()
        {
            encapContentInfo = new ContentInfo(stream);
        }

        public override void GF(BerEncodingBuffer output)
        {
            BerEncodingBuffer content = new BerEncodingBuffer();
            version.H = 1;
            version.GF(content);
            digestAlgorithms.GF(content);
            encapContentInfo.GF(content);
            if (certificates.K())
            {
                certificates.GF(content);
            }
            if (crls.K())
            {
                crls.GF(content);
            }
            signerInfos.GF(content);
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
            offset = digestAlgorithms.Ye(data, offset);
            if (!digestAlgorithms.P)
            {
                return offset;
            }
            offset = encapContentInfo.Ye(data, offset);
            if (!encapContentInfo.P)
            {
                return offset;
            }
            // Each optional part is looked for once, by its tag byte; with no byte left the check
            // waits for the next call.
            if (!certificatesChecked)
            {
                if (offset >= data.Length)
                {
                    return offset;
                }
                certificates.L(B(data, offset) == 160);
                certificatesChecked = true;
            }
            if (certificates.K())
            {
                offset = certificates.Ye(data, offset);
                if (!certificates.P)
                {
                    return offset;
                }
            }
            if (!crlsChecked)
            {
                if (offset >= data.Length)
                {
                    return offset;
                }
                crls.L(B(data, offset) == 161);
                crlsChecked = true;
            }
            if (crls.K())
            {
                offset = crls.Ye(data, offset);
                if (!crls.P)
                {
                    return offset;
                }
            }
            offset = signerInfos.Ye(data, offset);
            if (!signerInfos.P)
            {
                return offset;
            }
            return E(data, offset);
        }
    }
}

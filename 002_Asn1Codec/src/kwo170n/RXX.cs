using APIServer.Cms;

namespace kwo170n
{
    /// <summary>
    /// CMS CompressedData (1.2.840.113549.1.9.16.1.9): version, compression algorithm and the
    /// encapsulated content, whose (still compressed) bytes go to the sink. Written from its caller
    /// APIServer.Cms.ContentInfo as the twin 006 SqlFunctions.AuthenticatedContent does it.
    /// </summary>
    internal sealed class RXX : RgT
    {
        internal Rga version = new Rga();

        internal ROH compressionAlgorithm = new ROH();

        internal ContentInfo encapContentInfo = new ContentInfo();

        public RXX()
        {
            x = 48;
        }

        public RXX(RaM stream) : this()
        {
            encapContentInfo = new ContentInfo(stream);
        }

        public override void GF(RdF output)
        {
            RdF content = new RdF();
            version.GF(content);
            compressionAlgorithm.GF(content);
            encapContentInfo.GF(content);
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
            offset = compressionAlgorithm.Ye(data, offset);
            if (!compressionAlgorithm.P)
            {
                return offset;
            }
            offset = encapContentInfo.Ye(data, offset);
            if (!encapContentInfo.P)
            {
                return offset;
            }
            return E(data, offset);
        }
    }
}

namespace Asn1Codec
{
    /// <summary>
    /// Zlib (RFC 1950) output on the deflate engine of EncryptionStreamBase: the two header bytes
    /// 0x78 0x9C before the first data, the raw deflate body, then the Adler-32 of the input, high
    /// byte first. The StreamAdapter counterpart of ZlibFormatStream.
    /// </summary>
    internal sealed class XbD : EncryptionStreamBase
    {
        private Adler32Checksum2 checksum = new Adler32Checksum2();

        public XbD(StreamAdapter output) : base(output)
        {
        }

        internal void d(int level)
        {
            SetCompressionLevel(level);
        }

        public override void WriteRange(byte[] data, int offset, int count)
        {
            base.WriteRange(data, offset, count);
            checksum.Update(data, offset, count);
        }

        protected internal override void OnBeforeFirstWrite()
        {
            PutShort(0x789C);
        }

        protected internal override void OnFinish()
        {
            PutInt((int)checksum.GetValue());
        }
    }
}

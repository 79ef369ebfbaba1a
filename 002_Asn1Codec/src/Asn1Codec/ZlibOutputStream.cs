namespace Asn1Codec
{
    /// <summary>
    /// Zlib (RFC 1950) output on the deflate engine of EncryptionStreamBase: the two header bytes
    /// 0x78 0x9C before the first data, the raw deflate body, then the Adler-32 of the input, high
    /// byte first. The StreamAdapter counterpart of ZlibFormatStream.
    /// </summary>
    internal sealed class ZlibOutputStream : EncryptionStreamBase
    {
        private Adler32Checksum2 checksum = new Adler32Checksum2();
        private bool rawMode;

        public ZlibOutputStream(StreamAdapter output) : base(output)
        {
        }

        internal void d(int level)
        {
            SetCompressionLevel(level);
        }

        internal void SetLevel(int level)
        {
            SetCompressionLevel(level);
        }

        /// <summary>In raw mode the bare deflate body is written, with no zlib header or Adler-32.</summary>
        internal void SetRawMode(bool value)
        {
            rawMode = value;
        }

        public override void WriteRange(byte[] data, int offset, int count)
        {
            base.WriteRange(data, offset, count);
            checksum.Update(data, offset, count);
        }

        protected internal override void OnBeforeFirstWrite()
        {
            if (!rawMode)
            {
                PutShort(0x789C);
            }
        }

        protected internal override void OnFinish()
        {
            if (!rawMode)
            {
                PutInt((int)checksum.GetValue());
            }
        }
    }
}

namespace Asn1Codec
{
    internal sealed partial class FtpSession
    {
        /// <summary>A text value that callers fill in and read back.</summary>
        internal sealed class ScratchHolder
        {
            internal string Payload;
        }
    }
}

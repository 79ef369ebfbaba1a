namespace Asn1Codec
{
    internal sealed partial class FtpSession
    {
        /// <summary>
        /// Holds one text value for the classes that keep their working string here; Payload is
        /// null until a caller assigns it.
        /// </summary>
        internal sealed class ScratchHolder
        {
            internal string Payload;

            internal ScratchHolder()
            {
            }
        }
    }
}

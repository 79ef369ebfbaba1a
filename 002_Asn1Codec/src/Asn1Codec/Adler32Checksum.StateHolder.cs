namespace Asn1Codec
{
    internal sealed partial class Adler32Checksum
    {
        internal sealed class StateHolder
        {
            internal MultipleResultSet Payload;

            internal StateHolder()
            {
            }
        }
    }
}

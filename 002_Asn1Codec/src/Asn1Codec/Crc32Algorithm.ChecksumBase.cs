namespace Asn1Codec
{
    internal sealed partial class Crc32Algorithm : Checksum
    {
    }
}

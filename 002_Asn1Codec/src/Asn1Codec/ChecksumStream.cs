/*
 * Subclasses CryptoStreamProcessor and passes 2 as its third constructor argument, with nothing
 * more.
 */
namespace Asn1Codec
{
    internal sealed class ChecksumStream : CryptoStreamProcessor
    {
        public ChecksumStream(object parentObj, object parent) : base(parentObj, parent, 2)
        {
        }
    }
}

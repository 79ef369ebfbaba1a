/*
 * Concrete attribute element that Pkcs12AttributeSet creates when decoding and accepts when
 * encoding.
 */
namespace Asn1Codec
{
    internal sealed class BagAttribute : BagAttributeSequence
    {
        public BagAttribute()
        {
        }
    }
}

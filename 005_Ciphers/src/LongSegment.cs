/*
 * A NumericTextSegment that differs only by using tag 22, so it still encodes as raw octets.
 */
namespace Ciphers
{
    internal sealed class LongSegment : NumericTextSegment
    {
        public LongSegment() =>
            Tag = 22;
    }
}

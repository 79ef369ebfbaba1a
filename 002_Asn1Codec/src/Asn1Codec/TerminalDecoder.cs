/*
 * Sets a count of 2 and, on the first WriteBlock, sets it to 0 without reading the data.
 */
namespace Asn1Codec
{
    internal sealed class TerminalDecoder : SlidingBuffer
    {
        public TerminalDecoder() { 
            SetCount(2);
        }
        public override void WriteBlock(byte[] e, int f, int j) {
            SetCount(0);
        }
    }
}

/*
 * Expects one two-byte field, then sets the pending count to zero.
 */
namespace Asn1Codec
{
	internal sealed partial class CountResetter : SlidingBuffer2
	{
		public CountResetter()
		{
			SetCount(0x02);
		}

		public override void WriteChunk(byte[] c, int d, int e)
		{
			SetCount(0x00);
		}
	}
}

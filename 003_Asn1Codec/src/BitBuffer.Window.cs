namespace Asn1Codec
{
	internal sealed partial class BitBuffer
	{
		/// <summary>The input in hand: v the bytes, D the next unread one, p the end, s the bits held in bitWord.</summary>
		private struct Window
		{
			internal byte[] v;
			internal int D;
			internal int p;
			internal int s;
		}

		private Window U;
	}
}

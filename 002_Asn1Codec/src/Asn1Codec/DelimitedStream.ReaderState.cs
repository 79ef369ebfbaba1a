namespace Asn1Codec
{
	internal sealed partial class DelimitedStream
	{
		internal sealed class ReaderState
		{
			internal AffinePoint Session;

			internal BigNumber Options;

			internal ReaderState()
			{
			}
		}
	}
}

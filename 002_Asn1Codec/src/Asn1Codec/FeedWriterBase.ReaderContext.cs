namespace Asn1Codec
{
	internal partial class FeedWriterBase
	{
		internal sealed class ReaderContext
		{
			internal FormatParser Source;

			internal PathNode2 Target;

			internal ReaderContext()
			{
			}
		}
	}
}

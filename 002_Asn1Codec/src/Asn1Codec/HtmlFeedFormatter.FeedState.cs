namespace Asn1Codec
{
	internal sealed partial class HtmlFeedFormatter
	{
		internal sealed class FeedState
		{
			internal JwsSigner Template;
			internal IEventSink2 Source;
		}
	}
}

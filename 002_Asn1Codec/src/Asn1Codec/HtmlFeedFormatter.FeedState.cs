namespace Asn1Codec
{
	internal sealed partial class HtmlFeedFormatter
	{
		internal sealed class FeedState
		{
			internal IEventSink2 Template;
			internal JwsSigner Source;
		}
	}
}

using FeedContext = Asn1Codec.RequestContext;
namespace Ciphers
{
	/// <summary>
	/// Told by the feed context each time a script step runs (DebugTraceWriter writes the rows then).
	/// </summary>
	internal interface ContextListener
	{
		void WriteDebugInfo(FeedContext context);
	}
}

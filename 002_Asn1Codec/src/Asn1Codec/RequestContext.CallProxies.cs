namespace Asn1Codec
{
	internal sealed partial class RequestContext
	{
		/// <summary>The item lists the cached feeds keep for the request (shared with a script's own request).</summary>
		public ObjectHashtable items { get { return globals; } set { globals = value; } }

		public FeedElement LookupItem(string name) { return TryFindItem(name); }
	}
}

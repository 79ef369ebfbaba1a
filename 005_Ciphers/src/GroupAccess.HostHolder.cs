using FeedContext = Asn1Codec.RequestContext;
namespace Ciphers
{
	internal partial class GroupAccess
	{
		/// <summary>
		/// The request context a cache provider or language service adapter works in.
		/// </summary>
		internal sealed class HostHolder
		{
			internal FeedContext Context;
		}
	}
}

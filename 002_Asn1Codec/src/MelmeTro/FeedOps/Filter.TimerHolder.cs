namespace MelmeTro.FeedOps
{
	public partial class Filter
	{
		/// <summary>The expiry timer that Asn1Codec.CacheExpiryTimer starts once per cache manager.</summary>
		internal sealed class TimerHolder
		{
			internal System.Threading.Timer timer;
		}
	}
}

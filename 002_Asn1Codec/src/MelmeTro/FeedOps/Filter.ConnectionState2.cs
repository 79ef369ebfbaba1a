namespace MelmeTro.FeedOps
{
	public partial class Filter
	{
		/// <summary>The connection that Asn1Codec.DnsRecordProxy hands its status messages to.</summary>
		internal struct ConnectionState2
		{
			internal Asn1Codec.ConnectionHandle2 connection;
		}
	}
}

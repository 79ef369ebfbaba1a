/*
 * Builds a ProxyClient-based reader from optional TransferEventsBase settings, which reach the
 * base as an IEncoderSink. Two static helpers ignore their seed and salt arguments: one returns an
 * ExternalException's ErrorCode, the other fetches a DNS cache table.
 */
namespace Asn1Codec
{
	public partial class ElementReader : ProxyClient
	{
		public ElementReader()
			: this((TransferEventsBase)null)
		{
		}

		public ElementReader(TransferEventsBase settings)
			: base((IEncoderSink)settings)
		{
		}

		internal static int ReadErrorCode<T0>(T0 exception, char seed, int salt) where T0 : global::System.Runtime.InteropServices.ExternalException
		{
			return exception.ErrorCode;
		}

		internal static string GetDnsCacheTable<T0>(T0 callback, short seed, short salt) where T0 : class
		{
			return (string)(object)global::nsoftware.Sys.Internal.Public.CDNSAPIDLL.DnsGetCacheDataTable((global::nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback)(object)callback);
		}
	}
}

namespace Asn1Codec
{
  internal sealed partial class MaxFunction
  {
    /// <summary>Call proxy: the DNS records of a host through the DNS API.</summary>
    internal static void QueryDnsRecords(string host, int recordType, nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback callback, int key1, char key2)
    {
      nsoftware.Sys.Internal.Public.CDNSAPIDLL.GetDNSRecords(host, recordType, callback);
    }
  }
}

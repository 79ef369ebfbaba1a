namespace Asn1Codec
{
	internal sealed partial class NetworkBuffer
	{
		internal static void SetAddressWins<T0>(T0 entry, int address, short code, int seed)
		where T0 : nsoftware.Sys.Internal.Public.RASENTRY
		{
			entry.ipaddrWins = address;
		}
	}
}

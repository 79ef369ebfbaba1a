namespace Asn1Codec
{
	internal sealed partial class DataFrame2
	{
		internal static System.Net.IPHostEntry ResolveHost<T0>(T0 host, int key1, int key2) {
			return System.Net.Dns.GetHostEntry((string)(object)host);
		}
	}
}

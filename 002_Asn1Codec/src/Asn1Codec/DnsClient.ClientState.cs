namespace Asn1Codec
{
	internal sealed partial class DnsClient
	{
		internal sealed class ClientState
		{
			internal bool l;
			internal string h;
			internal TextBuilder2 i;
			internal bool d;
		}

		private ClientState s;
	}
}

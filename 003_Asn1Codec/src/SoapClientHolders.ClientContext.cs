namespace Asn1Codec
{
	internal static class SoapClientHolders
	{
		/// <summary>SoapClient's request state: Q the running operation, j the header XML, K the method URI, h the SOAP version, L the encodingStyle attribute name, S the owner's listener.</summary>
		internal sealed class ClientContext
		{
			internal int Q;
			internal string j;
			internal string K;
			internal int h;
			internal string L;
			internal IIndexedSink S;
		}
	}
}

using System;

namespace Asn1Codec
{
	public partial class ProviderSession
	{
		/// <summary>Call proxy: the host of a URI.</summary>
		internal static string ExtractHost<T0>(T0 uri, int key1, int key2) where T0 : Uri
		{
			return uri.Host;
		}
	}
}

using System;

namespace Asn1Codec
{
	internal sealed partial class ConnectionManager
	{
		/// <summary>Call proxy: the scheme of a URI.</summary>
		internal static string ResolveUriSegment<T0>(T0 uri, int key1, int key2) where T0 : Uri
		{
			return uri.Scheme;
		}
	}
}

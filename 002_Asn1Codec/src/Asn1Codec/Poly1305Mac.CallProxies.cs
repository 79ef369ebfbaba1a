using System;

namespace Asn1Codec
{
	internal sealed partial class Poly1305Mac
	{
		/// <summary>Call proxy: whether a URI is absolute.</summary>
		internal static bool DispatchRun<T0>(T0 uri, int key1, int key2) where T0 : Uri
		{
			return uri.IsAbsoluteUri;
		}
	}
}

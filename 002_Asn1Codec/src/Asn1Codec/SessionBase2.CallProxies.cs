using System;

namespace Asn1Codec
{
	/// <summary>Call proxy: the port of a URI.</summary>
	internal static partial class SessionBase2
	{
		internal static int F<T0>(T0 uri, int key1, int key2) where T0 : Uri
		{
			return uri.Port;
		}
	}
}

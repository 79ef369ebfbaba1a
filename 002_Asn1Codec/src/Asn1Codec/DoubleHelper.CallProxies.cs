using System;

namespace Asn1Codec
{
	/// <summary>Call proxy: whether a URI names a file.</summary>
	internal static partial class DoubleHelper
	{
		internal static bool S<T0>(T0 uri, int key1, int key2) where T0 : Uri
		{
			return uri.IsFile;
		}
	}
}

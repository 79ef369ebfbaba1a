using System;

namespace Asn1Codec
{
	internal sealed partial class ConnectionManager
	{
		/// <summary>Call proxy: a part of a URI picked by the keys, its scheme or its local path.</summary>
		internal static string ResolveUriSegment<T0>(T0 uri, int key1, int key2) where T0 : Uri
		{
			switch ((key1 ^ key2) - 86)
			{
				case 0:
					return uri.Scheme;
				case 1:
					return uri.LocalPath;
				default:
					return null;
			}
		}

		internal static float ConvertToFloat(long value, char key1, int key2)
		{
			return System.Convert.ToSingle(value);
		}
	}
}

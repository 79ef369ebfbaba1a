using System;

namespace Asn1Codec
{
	internal partial class TransportBase
	{
		/// <summary>Call proxy: compare two texts.</summary>
		internal static bool TextEquals<T0, T1>(T0 first, T1 second, StringComparison comparison, int key1, int key2) where T0 : class where T1 : class
		{
			return string.Equals((string)(object)first, (string)(object)second, comparison);
		}
	}
}

using System;

namespace Asn1Codec
{
	internal sealed partial class HttpContextAdapter
	{
		/// <summary>Call proxy: the version of an operating system.</summary>
		internal static Version c<T0>(T0 os, int key1, int key2) where T0 : class
		{
			return ((OperatingSystem)(object)os).Version;
		}
	}
}

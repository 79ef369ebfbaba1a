using System;

namespace Asn1Codec
{
	/// <summary>Call proxy: the version of the runtime.</summary>
	internal static partial class BufferWriter
	{
		internal static Version G(int key1, int key2)
		{
			return Environment.Version;
		}
	}
}

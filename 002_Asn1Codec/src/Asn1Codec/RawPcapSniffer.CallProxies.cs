using System;

namespace Asn1Codec
{
	internal sealed partial class RawPcapSniffer
	{
		internal static IntPtr ToHandle<T0>(T0 structure, short key1, short key2) where T0 : nsoftware.Sys.Internal.Public.StructBase
		{
			return (IntPtr)(nsoftware.Sys.Internal.Public.StructBase)structure;
		}
	}
}

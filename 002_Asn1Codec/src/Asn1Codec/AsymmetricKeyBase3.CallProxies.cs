using System;

namespace Asn1Codec
{
	internal abstract partial class AsymmetricKeyBase3
	{
		internal static OperatingSystem GetOperatingSystem(char c, short d)
		{
			return Environment.OSVersion;
		}
	}
}

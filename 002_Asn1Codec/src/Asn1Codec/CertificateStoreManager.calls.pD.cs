using System;

namespace Asn1Codec
{
	internal sealed partial class CertificateStoreManager
	{
		internal static string FormatTimestamp<T0>(ref DateTime value, T0 format, short key, char check) where T0 : class {
		    return value.ToString((string)(object)format);
		}
	}
}

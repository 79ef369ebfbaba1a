using System;

namespace Asn1Codec
{
	internal sealed partial class Asn1IPAddressReader
	{
		internal sealed class ConfigHolder
		{
			internal nsoftware.core.CHTTPContextWrapper Server;
			internal StringComparer Comparer;

			internal ConfigHolder()
			{
			}
		}
	}
}

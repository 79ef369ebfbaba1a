using System;
using System.Collections;
using System.Net;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal abstract partial class DecryptModeBase
    {
		internal static IPAddress[] GetHostAddresses<T0>(T0 entry, short key, char check) where T0 : IPHostEntry
		{
			if ((key ^ check) - 23 != 0)
			{
				return null;
			}
			return entry.AddressList;
		}
    }
}

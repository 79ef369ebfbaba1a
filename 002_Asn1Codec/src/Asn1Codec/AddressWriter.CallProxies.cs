using System;
using System.Collections;
using System.Net;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal sealed partial class AddressWriter
    {
		internal static long ToLongAddress<T0>(T0 address, int check1, short check2) where T0 : System.Net.IPAddress {
			return address.Address;
		}
    }
}

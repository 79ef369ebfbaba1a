using System;
using System.Collections;
using System.Net;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    public partial class DnsRecordProxy
    {
		internal static byte ReadMarshalByte(IntPtr pointer, int offset, short key1, int key2) {
			if ((key1 ^ key2) != 122) return 4;
			return Marshal.ReadByte(pointer, offset);
		}
    }
}

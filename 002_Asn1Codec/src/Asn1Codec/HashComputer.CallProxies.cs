using System;
using System.Collections;
using System.Net;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal sealed partial class HashComputer
    {
		internal static int ReadInt32At(IntPtr pointer, int offset, int key1, char key2)
		{
			return Marshal.ReadInt32(pointer, offset);
		}
    }
}

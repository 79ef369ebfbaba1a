using System;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal sealed partial class RsaWrapper
	{
		internal static IntPtr k<T0>(T0 array, int index, int key1, int key2) where T0 : class
		{
			return Marshal.UnsafeAddrOfPinnedArrayElement((Array)(object)array, index);
		}
	}
}

using System;
using System.Runtime.InteropServices;
using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	public abstract partial class CertificateObserver
	{
		/// <summary>The number of elements of the simple chain a chain cursor points at (cElement).</summary>
		internal static int GetChainLength(IntPtr chainCursor, char key1, char key2)
		{
			return Marshal.ReadInt32(Marshal.ReadIntPtr(chainCursor), 12);
		}
	}
}

using System;
using System.Runtime.InteropServices;
using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed partial class HttpHeaderItem
	{
		/// <summary>The cursor on the first element of the simple chain a chain cursor points at (rgpElement, after cbSize, TrustStatus and cElement).</summary>
		internal static IntPtr GetCertChainElement(IntPtr chainCursor, int key1, int key2)
		{
			return Marshal.ReadIntPtr(Marshal.ReadIntPtr(chainCursor), 16);
		}
	}
}

using System;
using System.Runtime.InteropServices;
using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	public partial class TabularData
	{
		/// <summary>The number of simple chains of a chain context (cChain, after cbSize and TrustStatus).</summary>
		internal static int ResolveChainDepth(IntPtr chainContext, int key1, int key2)
		{
			return Marshal.ReadInt32(chainContext, 12);
		}

		/// <summary>Call proxy: whether the stream can be read.</summary>
		internal static bool CanReadStream<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream
		{
			return stream.CanRead;
		}
	}
}

using System;
using System.Runtime.InteropServices;
using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal partial class XmlTransform
	{
		/// <summary>The cursor on the first simple chain of a chain context.</summary>
		internal static IntPtr ResolveChainHandle(IntPtr chainContext, int key1, int key2)
		{
			return CertMgrLib.GetChain(chainContext);
		}
	}
}

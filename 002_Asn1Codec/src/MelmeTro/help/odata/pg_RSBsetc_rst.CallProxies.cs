using System;
using System.Runtime.InteropServices;
using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace MelmeTro.help.odata
{
	internal sealed partial class pg_RSBsetc_rst
	{
		/// <summary>The certificate of the chain element a cursor points at.</summary>
		internal static IntPtr ResolveCertContext(IntPtr elementCursor, int key1, int key2)
		{
			return CertMgrLib.GetCertContext(elementCursor);
		}
	}
}

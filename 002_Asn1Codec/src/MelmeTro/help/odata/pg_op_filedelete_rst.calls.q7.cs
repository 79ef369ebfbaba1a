using System;
using System.Runtime.InteropServices;
using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace MelmeTro.help.odata
{
	internal sealed partial class pg_op_filedelete_rst
	{
		/// <summary>Builds the chain of a certificate context.</summary>
		internal static IntPtr GetCertChain(IntPtr certificate, int flags, int key1, int key2)
		{
			return CertMgrLib.GetChainContext(certificate, flags);
		}
	}
}

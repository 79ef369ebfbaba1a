using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>crypt32's CERT_TRUST_STATUS: the error and information flags of a certificate chain.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CERT_TRUST_STATUS
	{
		public int dwErrorStatus;
		public int dwInfoStatus;
	}
}

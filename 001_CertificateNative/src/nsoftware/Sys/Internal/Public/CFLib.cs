using System;
using CertificateNative;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// The macOS trust and proxy calls of CertificateNative.MacNativeInterop as the callers name
	/// them.
	/// </summary>
	public static class CFLib
	{
		public static bool IsCFAvailable()
		{
			return MacNativeInterop.IsCoreFoundationLoaded();
		}

		public static void GetMacProxy(string url, ref string host, ref int port)
		{
			MacNativeInterop.GetSystemProxy(url, ref host, ref port);
		}

		/// <summary>
		/// The SecTrustResultType of a server's chain checked as a client checks it (SSL policy
		/// for a client, no host name).
		/// </summary>
		public static int ClientTrustEvaluate(byte[][] chain)
		{
			return MacNativeInterop.EvaluateCertificateTrust(false, null, chain);
		}
	}

	/// <summary>
	/// The kernel32 time and error calls of CertificateNative.NativeMethods as the callers name
	/// them.
	/// </summary>
	public static class RtlLib
	{
		public static bool SystemTimeToFileTime(ref SYSTEMTIME systemTime, ref MYFILETIME fileTime)
		{
			return NativeMethods.ConvertSystemTimeToFileTime(ref systemTime, ref fileTime);
		}

		public static int GetLastError()
		{
			return NativeMethods.GetLastErrorCode();
		}

		public static string FormatLastError()
		{
			return NativeMethods.GetLastErrorMessage();
		}
	}
}

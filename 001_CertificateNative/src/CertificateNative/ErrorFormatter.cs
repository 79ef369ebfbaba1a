using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace CertificateNative
{
	/// <summary>
	/// Error codes and texts of the failed system calls (the imports here set the last error).
	/// </summary>
	internal static class ErrorFormatter
	{
		/// <summary>The last Win32 error of the calling thread.</summary>
		internal static int C()
		{
			return Marshal.GetLastWin32Error();
		}

		/// <summary>The system text of an error or SECURITY_STATUS code, with the code in hex.</summary>
		internal static string D(int code)
		{
			return new Win32Exception(code).Message + " (0x" + code.ToString("X8") + ")";
		}

		/// <summary>The text of the last Win32 error.</summary>
		internal static string T()
		{
			return D(C());
		}
	}

	/// <summary>
	/// The last-error reader of CertificateHelper2.
	/// </summary>
	internal static class Win32Errors
	{
		internal static int C()
		{
			return Marshal.GetLastWin32Error();
		}
	}
}

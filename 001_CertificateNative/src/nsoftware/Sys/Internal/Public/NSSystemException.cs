using System;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// A failed system (crypt32, secur32, kernel32) call, with the text the caller built.
	/// </summary>
	public class NSSystemException : Exception
	{
		public NSSystemException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// A failed system call described by the calling thread's last Win32 error.
	/// </summary>
	public class CSystemException : Win32Exception
	{
		public CSystemException() : base()
		{
		}
	}
}

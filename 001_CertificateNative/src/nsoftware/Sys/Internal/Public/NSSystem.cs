using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// Local memory, last-error text and the performance counter.
	/// </summary>
	public static class NSSystem
	{
		[DllImport("qwave.dll", EntryPoint = "QOSCloseHandle", SetLastError = true)]
		private static extern bool QOSCloseHandleNative(IntPtr qosHandle);

		/// <summary>A zero-filled block of size bytes (LocalAlloc with LPTR).</summary>
		public static IntPtr AllocHLocal(int size)
		{
			IntPtr block = Marshal.AllocHGlobal(size);
			for (int i = 0; i < size; i++)
			{
				Marshal.WriteByte(block, i, 0);
			}
			return block;
		}

		/// <summary>Frees a block of AllocHLocal and zeroes the reference; zero is left alone.</summary>
		public static void FreeHLocal(ref IntPtr block)
		{
			if (block != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(block);
				block = IntPtr.Zero;
			}
		}

		public static int GetLastError()
		{
			return Marshal.GetLastWin32Error();
		}

		public static string FormatMessage(int code)
		{
			return new Win32Exception(code).Message;
		}

		public static string FormatLastError()
		{
			return FormatMessage(GetLastError());
		}

		public static bool QueryPerformanceCounter(ref long counter)
		{
			counter = Stopwatch.GetTimestamp();
			return true;
		}

		public static bool QueryPerformanceFrequency(ref long frequency)
		{
			frequency = Stopwatch.Frequency;
			return true;
		}

		public static bool QOSCloseHandle(IntPtr qosHandle)
		{
			return QOSCloseHandleNative(qosHandle);
		}
	}
}

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// Local memory, last-error text, the performance counter and QoS flows.
	/// </summary>
	public static class NSSystem
	{
		[DllImport("qwave.dll", EntryPoint = "QOSCloseHandle", SetLastError = true)]
		private static extern bool QOSCloseHandleNative(IntPtr qosHandle);

		[DllImport("qwave.dll", SetLastError = true)]
		private static extern bool QOSCreateHandle(ref int version, out IntPtr qosHandle);

		[DllImport("qwave.dll", SetLastError = true)]
		private static extern bool QOSAddSocketToFlow(IntPtr qosHandle, IntPtr socket, IntPtr destination, int trafficType, int flags, ref int flowId);

		[DllImport("qwave.dll", SetLastError = true)]
		private static extern bool QOSRemoveSocketFromFlow(IntPtr qosHandle, IntPtr socket, int flowId, int flags);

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

		public static void UpdateQOS(Socket removed, Socket added, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags = 0)
		{
			UpdateQOS(removed, added, null, ref qosHandle, trafficType, ref flowId, flags);
		}

		/// <summary>
		/// Takes removed out of its QoS flow (flowId, then 0) and adds added to a flow of the traffic
		/// type, to destination (or, when null, the socket's connected peer), creating the QoS handle
		/// (version 1.0) on first use.
		/// </summary>
		public static void UpdateQOS(Socket removed, Socket added, EndPoint destination, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
		{
			if (removed != null && qosHandle != IntPtr.Zero && flowId != 0)
			{
				QOSRemoveSocketFromFlow(qosHandle, removed.Handle, flowId, 0);
				flowId = 0;
			}
			if (added == null)
			{
				return;
			}
			int version = 1;
			if (qosHandle == IntPtr.Zero && !QOSCreateHandle(ref version, out qosHandle))
			{
				throw new Win32Exception(GetLastError());
			}
			SocketAddress address = destination == null ? null : destination.Serialize();
			IntPtr sockaddr = address == null ? IntPtr.Zero : Marshal.AllocHGlobal(address.Size);
			try
			{
				for (int i = 0; address != null && i < address.Size; i++)
				{
					Marshal.WriteByte(sockaddr, i, address[i]);
				}
				if (!QOSAddSocketToFlow(qosHandle, added.Handle, sockaddr, trafficType, flags, ref flowId))
				{
					throw new Win32Exception(GetLastError());
				}
			}
			finally
			{
				if (sockaddr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(sockaddr);
				}
			}
		}
	}
}

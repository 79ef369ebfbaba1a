/*
 * Declares P/Invoke bindings for the ICMP echo functions IcmpCreateFile, IcmpCloseHandle and
 * IcmpSendEcho. Wrappers choose a binding on every call from Environment.OSVersion.Platform.
 * CICMPDLL binds Win32NT and Unix to icmp and WinCE to iphlpapi. IphlpLibrary binds both variants
 * to iphlpapi and accepts only Win32NT and WinCE. Any other platform throws SystemException naming
 * the OS version before a native library is touched. A handle from IcmpCreateFile is what
 * IcmpSendEcho and IcmpCloseHandle take.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.ComponentModel;
using System.Runtime;
using System.Security;

namespace nsoftware
{
	namespace Sys
	{
		namespace Internal
		{
			namespace Public
			{
				/// <summary>
				/// Binds the ICMP echo API per platform: Win32NT uses icmp (as does Unix, where the
				/// icmp stand-in is mapped in), and WinCE uses iphlpapi.
				/// </summary>
				[EditorBrowsable(EditorBrowsableState.Never)]
				public sealed class CICMPDLL
				{
					private const string ICMPDLL_NT = "icmp";


					private const string IPHLPAPI_CE = "iphlpapi";


					internal static Int32[] handleCache;


					/// <summary>
					/// Each entry point is declared once per library, because the library name in
					/// DllImport is fixed at compile time and cannot follow the platform.
					/// </summary>
					[DllImport("icmp", EntryPoint = "IcmpCreateFile")]
					public static extern IntPtr IcmpCreateFileNT();

					[DllImport("iphlpapi", EntryPoint = "IcmpCreateFile")]
					public static extern IntPtr IcmpCreateFileCE();

					[DllImport("icmp", EntryPoint = "IcmpCloseHandle")]
					public static extern bool IcmpCloseHandleNT(IntPtr handle);

					[DllImport("iphlpapi", EntryPoint = "IcmpCloseHandle")]
					public static extern bool IcmpCloseHandleCE(IntPtr handle);

					/// <summary>
					/// requestSize and replySize are passed separately from the buffers, so the
					/// caller keeps them consistent with requestData and replyBuffer.
					/// </summary>
					[DllImport("icmp", EntryPoint = "IcmpSendEcho")]
					public static extern int IcmpSendEchoNT(IntPtr handle, int destAddress, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);

					[DllImport("iphlpapi", EntryPoint = "IcmpSendEcho")]
					public static extern int IcmpSendEchoCE(IntPtr handle, int destAddress, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);

					/// <summary>
					/// Picks the import by Environment.OSVersion.Platform. Any other platform than
					/// Win32NT, Unix and WinCE gets a SystemException instead of a failed library load.
					/// </summary>
					public static IntPtr IcmpCreateFile()
					{
						switch (Environment.OSVersion.Platform)
						{
							case PlatformID.Win32NT:
							case PlatformID.Unix:
								return CICMPDLL.IcmpCreateFileNT();
							case PlatformID.WinCE:
								return CICMPDLL.IcmpCreateFileCE();
							default:
								throw new SystemException(string.Format("IcmpCreateFile not supported on current operating system ({0}).", Environment.OSVersion.ToString()));
						}
					}

					/// <summary>
					/// Same dispatch as IcmpCreateFile; pass a handle created by this class so the
					/// close reaches the same library that opened it.
					/// </summary>
					public static bool IcmpCloseHandle(IntPtr handle)
					{
						switch (Environment.OSVersion.Platform)
						{
							case PlatformID.Win32NT:
							case PlatformID.Unix:
								return CICMPDLL.IcmpCloseHandleNT(handle);
							case PlatformID.WinCE:
								return CICMPDLL.IcmpCloseHandleCE(handle);
							default:
								throw new SystemException(string.Format("IcmpCloseHandle not supported on current operating system ({0}).", Environment.OSVersion.ToString()));
						}
					}

					/// <summary>
					/// Same dispatch again; options is passed by ref, and replyBuffer is unmanaged
					/// memory the caller allocates and frees.
					/// </summary>
					public static int IcmpSendEcho(IntPtr handle, int destAddress, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout)
					{
						switch (Environment.OSVersion.Platform)
						{
							case PlatformID.Win32NT:
							case PlatformID.Unix:
								return CICMPDLL.IcmpSendEchoNT(handle, destAddress, requestData, requestSize, ref options, replyBuffer, replySize, timeout);
							case PlatformID.WinCE:
								return CICMPDLL.IcmpSendEchoCE(handle, destAddress, requestData, requestSize, ref options, replyBuffer, replySize, timeout);
							default:
								throw new SystemException(string.Format("IcmpSendEcho not supported on current operating system ({0}).", Environment.OSVersion.ToString()));
						}
					}
				}
				/// <summary>
				/// Same three wrappers as CICMPDLL, but both the NT and CE imports name iphlpapi,
				/// so the two variants reach the same library and differ only in name.
				/// </summary>
				[EditorBrowsable(EditorBrowsableState.Never)]
				public sealed class IphlpLibrary
				{
					// 与具体函数库进行链接
private const string IPHLPAPI = "iphlpapi";	[DllImport("iphlpapi", EntryPoint = "IcmpCreateFile")]
				public static extern IntPtr IcmpCreateFileNT();
				[DllImport("iphlpapi", EntryPoint = "IcmpCreateFile")]
				public static extern IntPtr IcmpCreateFileCE();
				[DllImport("iphlpapi", EntryPoint = "IcmpCloseHandle")]
				public static extern bool IcmpCloseHandleNT(IntPtr handle);
				[DllImport("iphlpapi", EntryPoint = "IcmpCloseHandle")]
				public static extern bool IcmpCloseHandleCE(IntPtr handle);
				[DllImport("iphlpapi", EntryPoint = "IcmpSendEcho")]
				public static extern int IcmpSendEchoNT(IntPtr handle, int destAddress, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);
				[DllImport("iphlpapi", EntryPoint = "IcmpSendEcho")]
				public static extern int IcmpSendEchoCE(IntPtr handle, int destAddress, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);
				/// <summary>
				/// Unlike CICMPDLL, Unix has no case here and falls to the default branch, which
				/// throws.
				/// </summary>
				public static IntPtr IcmpCreateFile()
				{
					switch (Environment.OSVersion.Platform)
					{
						case PlatformID.Win32NT:
							return IcmpCreateFileNT();
						case PlatformID.WinCE:
							return IcmpCreateFileCE();
						default:
							throw new SystemException(string.Format("IcmpCreateFile not supported on current operating system ({0}).", Environment.OSVersion.ToString()));
					}
				}
				public static bool IcmpCloseHandle(IntPtr handle)
				{
					switch (Environment.OSVersion.Platform)
					{
						case PlatformID.Win32NT:
							return IcmpCloseHandleNT(handle);
						case PlatformID.WinCE:
							return IcmpCloseHandleCE(handle);
						default:
							throw new SystemException(string.Format("IcmpCloseHandle not supported on current operating system ({0}).", Environment.OSVersion.ToString()));
					}
				}
				/// <summary>
				/// Returns the native result unchanged; interpreting the reply buffer is left to
				/// the caller.
				/// </summary>
				public static int IcmpSendEcho(IntPtr handle, int destAddress, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout)
				{
					switch (Environment.OSVersion.Platform)
					{
						case PlatformID.Win32NT:
							return IcmpSendEchoNT(handle, destAddress, requestData, requestSize, ref options, replyBuffer, replySize, timeout);
						case PlatformID.WinCE:
							return IcmpSendEchoCE(handle, destAddress, requestData, requestSize, ref options, replyBuffer, replySize, timeout);
						default:
							throw new SystemException(string.Format("IcmpSendEcho not supported on current operating system ({0}).", Environment.OSVersion.ToString()));
					}
				}
			}
			}
		}
	}
}

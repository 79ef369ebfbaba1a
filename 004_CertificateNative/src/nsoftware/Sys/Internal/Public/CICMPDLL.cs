/*
 * Exposes IcmpCreateFile, IcmpCloseHandle and IcmpSendEcho through wrappers that pick a native
 * binding by Environment.OSVersion.Platform. Win32NT calls the entry point in icmp, and WinCE
 * calls the same-named one in iphlpapi. Any other platform throws SystemException naming the OS.
 * The handle IcmpCreateFile returns is the one IcmpSendEcho and IcmpCloseHandle take.
 * EditorBrowsable.Never keeps the class out of editor completion lists.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace nsoftware.Sys.Internal.Public {
[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class CICMPDLL {
    private const string ICMPDLL_NT="icmp";
    private const string IPHLPAPI_CE="iphlpapi";
    /// <summary>
    /// Each NT and CE pair shares one EntryPoint name and differs only in library, so the managed
    /// names carry the suffix to tell them apart.
    /// </summary>
    [DllImport(ICMPDLL_NT, EntryPoint="IcmpCreateFile")]
    public static extern IntPtr IcmpCreateFileNT();
    [DllImport(IPHLPAPI_CE, EntryPoint="IcmpCreateFile")]
    public static extern IntPtr IcmpCreateFileCE();
    [DllImport(ICMPDLL_NT, EntryPoint="IcmpCloseHandle")]
    public static extern bool IcmpCloseHandleNT(IntPtr handle);
    [DllImport(IPHLPAPI_CE, EntryPoint="IcmpCloseHandle")]
    public static extern bool IcmpCloseHandleCE(IntPtr handle);
    [DllImport(ICMPDLL_NT, EntryPoint="IcmpSendEcho")]
    public static extern int IcmpSendEchoNT(IntPtr handle, int destAddress, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);
    [DllImport(IPHLPAPI_CE, EntryPoint="IcmpSendEcho")]
    public static extern int IcmpSendEchoCE(IntPtr handle, int destAddress, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);
    /// <summary>
    /// A DllImport library is resolved at the first call of that extern, so on Win32NT a missing
    /// iphlpapi never matters, and on WinCE a missing icmp never matters.
    /// </summary>
    public static IntPtr IcmpCreateFile() {
        switch(System.Environment.OSVersion.Platform) {
            case System.PlatformID.Win32NT:
                return IcmpCreateFileNT();
            case System.PlatformID.WinCE:
                return IcmpCreateFileCE();
            default:
                string temp=System.String.Format("IcmpCreateFile not supported on current operating system ({0}).", System.Environment.OSVersion.ToString());
                throw new SystemException(temp);
            }
        }
    public static bool IcmpCloseHandle(IntPtr handle) {
        switch(System.Environment.OSVersion.Platform) {
            case System.PlatformID.Win32NT:
                return IcmpCloseHandleNT(handle);
            case System.PlatformID.WinCE:
                return IcmpCloseHandleCE(handle);
            default:
                string temp=System.String.Format("IcmpCloseHandle not supported on current operating system ({0}).", System.Environment.OSVersion.ToString());
                throw new SystemException(temp);
            }
        }
    /// <summary>
    /// options is passed by ref so the native call reads the caller's struct directly; replyBuffer
    /// is raw unmanaged memory of replySize bytes that the caller must supply and parse.
    /// </summary>
    public static int IcmpSendEcho(IntPtr handle, int destAddress, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout) {
        switch(System.Environment.OSVersion.Platform) {
            case System.PlatformID.Win32NT:
                return IcmpSendEchoNT(handle, destAddress, requestData, requestSize, ref options, replyBuffer, replySize, timeout);
            case System.PlatformID.WinCE:
                return IcmpSendEchoCE(handle, destAddress, requestData, requestSize, ref options, replyBuffer, replySize, timeout);
            default:
                string temp=System.String.Format("IcmpSendEcho not supported on current operating system ({0}).", System.Environment.OSVersion.ToString());
                throw new SystemException(temp);
            }
        }
    }
}

/*
 * Wraps ICMP handle creation, echo sending and handle closing with the same platform dispatch on
 * Environment.OSVersion.Platform as CICMPDLL. Here both the NT and the CE declarations bind to
 * iphlpapi, so the split only decides which of two identical imports runs. Platforms other than
 * Win32NT and WinCE throw SystemException with the OS string. The handle from IcmpCreateFile is
 * the one IcmpSendEcho and IcmpCloseHandle take.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public {
[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class CIPHLPDLL {

    /// <summary>
    /// Both suffix variants import from this one library, so the Win32NT and WinCE branches reach
    /// the same native functions.
    /// </summary>
    private const string IPHLPAPI = "iphlpapi";

    // IcmpCreateFile functions (2).
    [DllImport(IPHLPAPI, EntryPoint = "IcmpCreateFile")]
    public static extern IntPtr IcmpCreateFileNT();
    [DllImport(IPHLPAPI, EntryPoint = "IcmpCreateFile")]
    public static extern IntPtr IcmpCreateFileCE();

    // IcmpCloseHandle functions (2).
    [DllImport(IPHLPAPI, EntryPoint = "IcmpCloseHandle")]
    public static extern bool IcmpCloseHandleNT(IntPtr handle);
    [DllImport(IPHLPAPI, EntryPoint = "IcmpCloseHandle")]
    public static extern bool IcmpCloseHandleCE(IntPtr handle);

    // IcmpSendEcho functions (2).
    [DllImport(IPHLPAPI, EntryPoint = "IcmpSendEcho")]
    public static extern int IcmpSendEchoNT(IntPtr handle, int destAddress, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);
    [DllImport(IPHLPAPI, EntryPoint = "IcmpSendEcho")]
    public static extern int IcmpSendEchoCE(IntPtr handle, int destAddress, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);

    /// <summary>
    /// The switch reads Environment.OSVersion.Platform on every call; a Unix or MacOSX value falls
    /// to default and throws before any native binding is tried.
    /// </summary>
    public static IntPtr IcmpCreateFile() {
        switch(System.Environment.OSVersion.Platform) {
            case System.PlatformID.Win32NT:
            return IcmpCreateFileNT();
            case System.PlatformID.WinCE:
            return IcmpCreateFileCE();
            default:
                string msg = System.String.Format("IcmpCreateFile not supported on current operating system ({0}).", System.Environment.OSVersion.ToString());
                throw new SystemException(msg);
        }
    }


    /// <summary>
    /// The handle is passed through unchecked, so IntPtr.Zero or an already closed handle reaches
    /// the native call as is, and its bool result comes back unchanged.
    /// </summary>
    public static bool IcmpCloseHandle(IntPtr handle) {
        switch(System.Environment.OSVersion.Platform) {
            case System.PlatformID.Win32NT:
                return IcmpCloseHandleNT(handle);
            case System.PlatformID.WinCE:
                return IcmpCloseHandleCE(handle);
            default:
                string msg = System.String.Format("IcmpCloseHandle not supported on current operating system ({0}).", System.Environment.OSVersion.ToString());
                throw new SystemException(msg);
        }
    }


    /// <summary>
    /// requestSize is a short, so the request length passed with requestData cannot exceed 32767;
    /// the native call's int result is returned without interpretation.
    /// </summary>
    public static int IcmpSendEcho(IntPtr handle, int destAddress, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout) {
        switch(System.Environment.OSVersion.Platform) {
            case System.PlatformID.Win32NT:
            return IcmpSendEchoNT(handle, destAddress, requestData, requestSize, ref options, replyBuffer, replySize, timeout);
            case System.PlatformID.WinCE:
            return IcmpSendEchoCE(handle, destAddress, requestData, requestSize, ref options, replyBuffer, replySize, timeout);
            default:
                string msg = System.String.Format("IcmpSendEcho not supported on current operating system ({0}).", System.Environment.OSVersion.ToString());
                throw new SystemException(msg);
        }
    }
}
}

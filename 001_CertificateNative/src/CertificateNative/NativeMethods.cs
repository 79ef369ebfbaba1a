/*
 * Wraps Windows native calls for converting file times, copying memory, reading the last error and
 * finding the OS version, choosing between kernel32 and coredll imports at run time. Most wrappers
 * read Environment.OSVersion.Platform on every call, use the kernel32 import on Win32NT and the
 * coredll import on WinCE, and throw SystemException on any other platform. FormatFileTime chains
 * FileTimeToLocal and FileTimeToSystem, then formats the result with the MonthNames table. The
 * version helpers support Win32NT only; they fill the nested OsVersionInfoEx or RtlVersionInfo
 * structs, whose field order must match the native layout for marshalling to work.
 */
using System;
using System.Runtime;
namespace CertificateNative
{
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  internal sealed class NativeMethods
  {
    /// <summary>
    /// In this code LoadLibrary, GetProcAddress and FreeLibrary are used by GetWin32NTVersion to
    /// find RtlGetVersion at run time instead of binding to it statically.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
    public static extern nint LoadLibrary
    (
      string fileName
    );
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
    public static extern nint GetProcAddress
    (
      nint module,
      string procName
    );
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
    public static extern bool FreeLibrary
    (
      nint module
    );
    /// <summary>
    /// Private, and reached only through CopyMemory on Win32NT; CopyMemory copies by hand on WinCE
    /// instead of calling this.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
    private static extern unsafe int RtlMoveMemory
    (
      byte* ptrDst,
      byte* ptrSrc,
      int length
    );
    /// <summary>
    /// Each function from here on has a kernel32 import (Nt suffix) and a coredll import (Ce
    /// suffix) with identical signatures, and the internal dispatchers below pick one per call.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "FileTimeToLocalFileTime")]
    private static extern unsafe bool FileTimeToLocalFileTimeNt
    (
      nsoftware.Sys.Internal.Public.MYFILETIME* lpFileTimeUTC,
      nsoftware.Sys.Internal.Public.MYFILETIME* lpFileTimeLocal
    );
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "FileTimeToLocalFileTime")]
    private static extern unsafe bool FileTimeToLocalFileTimeCe
    (
      nsoftware.Sys.Internal.Public.MYFILETIME* lpFileTimeUTC,
      nsoftware.Sys.Internal.Public.MYFILETIME* lpFileTimeLocal
    );
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "FileTimeToSystemTime")]
    private static extern unsafe bool FileTimeToSystemTimeNt
    (
      nsoftware.Sys.Internal.Public.MYFILETIME* lpFileTime,
      nsoftware.Sys.Internal.Public.SYSTEMTIME* lpSystemTime
    );
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "FileTimeToSystemTime")]
    private static extern unsafe bool FileTimeToSystemTimeCe
    (
      nsoftware.Sys.Internal.Public.MYFILETIME* lpFileTime,
      nsoftware.Sys.Internal.Public.SYSTEMTIME* lpSystemTime
    );
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetSystemTime")]
    private static extern bool GetSystemTimeNt
    (
      ref nsoftware.Sys.Internal.Public.SYSTEMTIME time
    );
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "GetSystemTime")]
    private static extern bool GetSystemTimeCe
    (
      ref nsoftware.Sys.Internal.Public.SYSTEMTIME time
    );
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "SystemTimeToFileTime")]
    private static extern bool SystemTimeToFileTimeNt
    (
      ref nsoftware.Sys.Internal.Public.SYSTEMTIME lpSystemTime,
      ref nsoftware.Sys.Internal.Public.MYFILETIME lpFileTime
    );
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "SystemTimeToFileTime")]
    private static extern bool SystemTimeToFileTimeCe
    (
      ref nsoftware.Sys.Internal.Public.SYSTEMTIME lpSystemTime,
      ref nsoftware.Sys.Internal.Public.MYFILETIME lpFileTime
    );
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetLastError")]
    private static extern int GetLastErrorNt
    (
    );
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "GetLastError")]
    private static extern int GetLastErrorCe
    (
    );
    /// <summary>
    /// lpBuffer is a ref string, so whatever text the native call hands back reaches the caller as
    /// a managed string through the marshaller.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "FormatMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    private static extern int FormatMessageNt
    (
      int dwFlags,
      nint lpSource,
      int dwMessageId,
      int dwLanguageId,
      ref string lpBuffer,
      int nSize,
      nint args
    );
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "FormatMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    private static extern int FormatMessageCe
    (
      int dwFlags,
      nint lpSource,
      int dwMessageId,
      int dwLanguageId,
      ref string lpBuffer,
      int nSize,
      nint args
    );
    /// <summary>
    /// GetVersionEx has no coredll counterpart, which is why IsWindowsServer and GetWin32NTVersion
    /// accept only Win32NT.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
    internal static extern bool GetVersionEx
    (
      ref NativeMethods.OsVersionInfoEx osVersionInfo
    );
    /// <summary>
    /// Converts a UTC file time to local time, then to its calendar fields, and formats them; if
    /// either native conversion reports failure the result is an empty string instead of an
    /// exception.
    /// </summary>
    internal static unsafe string FormatFileTime(nsoftware.Sys.Internal.Public.MYFILETIME fileTime, string format)
    {
      nsoftware.Sys.Internal.Public.SYSTEMTIME sysTime;
      nsoftware.Sys.Internal.Public.MYFILETIME localFileTime;
      string result;
      bool succeeded;
      // fileTime and localFileTime are stack values, so taking their addresses needs no fixed
      // block.
      succeeded = FileTimeToLocal(&fileTime, &localFileTime);
      if(!succeeded)
      {
        result = "";
      }
      else 
      {
        succeeded = FileTimeToSystem(&localFileTime, &sysTime);
        if(!succeeded)
        {
          result = "";
        }
        else 
        {
          // Format placeholders map as {0} day, {1} month abbreviation, {2} year, {3} hour, {4}
          // minute, {5} second; wMonth indexes MonthNames directly, so a month outside 0 to 12
          // throws IndexOutOfRangeException.
          result = string.Format(format, sysTime.wDay, MonthNames[(int)sysTime.wMonth], sysTime.wYear, sysTime.wHour, sysTime.wMinute, sysTime.wSecond);
        }

      }

      return result;
    }

    /// <summary>
    /// Copies length bytes from ptrSrc to ptrDst; on Win32NT it returns RtlMoveMemory's result, on
    /// WinCE it always returns 0, and any other platform throws.
    /// </summary>
    internal static unsafe int CopyMemory(byte* ptrDst, byte* ptrSrc, int length)
    {
      int result;
      if(Environment.OSVersion.Platform == System.PlatformID.Win32NT)
      {
        result = RtlMoveMemory(ptrDst, ptrSrc, length);
      }
      else if(Environment.OSVersion.Platform == System.PlatformID.WinCE)
      {
        // WinCE path copies one byte at a time from index 0 upward, with no native call.
        for (int i = 0; i < length; i++)
        {
          ptrDst[i] = ptrSrc[i];
        }

        result = 0;
      }
      else 
      {
        string message = string.Format("RtlMoveMemory not supported on current operating system ({0}).", Environment.OSVersion.ToString());
        throw new System.SystemException(message);
      }

      return result;
    }

    /// <summary>
    /// Returns the native call's success flag; the caller must check it before reading
    /// lpFileTimeLocal.
    /// </summary>
    internal static unsafe bool FileTimeToLocal(nsoftware.Sys.Internal.Public.MYFILETIME* lpFileTimeUTC, nsoftware.Sys.Internal.Public.MYFILETIME* lpFileTimeLocal)
    {
      bool result;
      if(Environment.OSVersion.Platform == System.PlatformID.Win32NT)
      {
        result = FileTimeToLocalFileTimeNt(lpFileTimeUTC, lpFileTimeLocal);
      }
      else if(Environment.OSVersion.Platform == System.PlatformID.WinCE)
      {
        result = FileTimeToLocalFileTimeCe(lpFileTimeUTC, lpFileTimeLocal);
      }
      else 
      {
        string message = string.Format("FileTimeToLocalFileTime not supported on current operating system ({0}).", System.Environment.OSVersion.ToString());
        throw new System.SystemException(message);
      }

      return result;
    }

    internal static unsafe bool FileTimeToSystem(nsoftware.Sys.Internal.Public.MYFILETIME* lpFileTime, nsoftware.Sys.Internal.Public.SYSTEMTIME* lpSystemTime)
    {
      bool result;
      if(Environment.OSVersion.Platform == System.PlatformID.Win32NT)
      {
        result = FileTimeToSystemTimeNt(lpFileTime, lpSystemTime);
      }
      else if(Environment.OSVersion.Platform == System.PlatformID.WinCE)
      {
        result = FileTimeToSystemTimeCe(lpFileTime, lpSystemTime);
      }
      else 
      {
        string message = string.Format("FileTimeToSystemTime not supported on current operating system ({0}).", System.Environment.OSVersion.ToString());
        throw new System.SystemException(message);
      }

      return result;
    }

    /// <summary>
    /// Fills time with the current UTC system time through the platform's GetSystemTime import and
    /// passes its return value back unchanged.
    /// </summary>
    internal static bool GetSystemTimeUtc(ref nsoftware.Sys.Internal.Public.SYSTEMTIME time)
    {
      bool result;
      if(Environment.OSVersion.Platform == System.PlatformID.Win32NT)
      {
        result = GetSystemTimeNt(ref time);
      }
      else if(Environment.OSVersion.Platform == System.PlatformID.WinCE)
      {
        result = GetSystemTimeCe(ref time);
      }
      else 
      {
        string message = string.Format("GetSystemTime not supported on current operating system ({0}).", System.Environment.OSVersion.ToString());
        throw new System.SystemException(message);
      }

      return result;
    }

    internal static bool ConvertSystemTimeToFileTime(ref nsoftware.Sys.Internal.Public.SYSTEMTIME lpSystemTime, ref nsoftware.Sys.Internal.Public.MYFILETIME lpFileTime)
    {
      bool result;
      if(Environment.OSVersion.Platform == System.PlatformID.Win32NT)
      {
        result = SystemTimeToFileTimeNt(ref lpSystemTime, ref lpFileTime);
      }
      else if(Environment.OSVersion.Platform == System.PlatformID.WinCE)
      {
        result = SystemTimeToFileTimeCe(ref lpSystemTime, ref lpFileTime);
      }
      else 
      {
        string message = string.Format("SystemTimeToFileTime not supported on current operating system ({0}).", System.Environment.OSVersion.ToString());
        throw new System.SystemException(message);
      }

      return result;
    }

    /// <summary>
    /// Reads the calling thread's last native error code through the platform's GetLastError
    /// import; it must run before any other native call that could change that code.
    /// </summary>
    internal static int GetLastErrorCode()
    {
      int result;
      if(Environment.OSVersion.Platform == System.PlatformID.Win32NT)
      {
        result = GetLastErrorNt();
      }
      else if(Environment.OSVersion.Platform == System.PlatformID.WinCE)
      {
        result = GetLastErrorCe();
      }
      else 
      {
        string message = string.Format("GetLastError not supported on current operating system ({0}).", System.Environment.OSVersion.ToString());
        throw new System.SystemException(message);
      }

      return result;
    }

    /// <summary>
    /// Private dispatcher used only by GetLastErrorMessage; it passes every argument through
    /// unchanged.
    /// </summary>
    private static int FormatMessage(int dwFlags, nint lpSource, int dwMessageId, int dwLanguageId, ref string lpBuffer, int nSize, nint args)
    {
      int result;
      if(Environment.OSVersion.Platform == System.PlatformID.Win32NT)
      {
        result = FormatMessageNt(dwFlags, lpSource, dwMessageId, dwLanguageId, ref lpBuffer, nSize, args);
      }
      else if(Environment.OSVersion.Platform == System.PlatformID.WinCE)
      {
        result = FormatMessageCe(dwFlags, lpSource, dwMessageId, dwLanguageId, ref lpBuffer, nSize, args);
      }
      else 
      {
        string message = string.Format("FormatMessage not supported on current operating system ({0}).", Environment.OSVersion.ToString());
        throw new System.SystemException(message);
      }

      return result;
    }

    internal static string GetLastErrorMessage()
    {
      int flags = 4864;
      string message = "";
      // GetLastErrorCode is evaluated as an argument before FormatMessage runs, so it reads the
      // error left by the earlier failing call; the return value of FormatMessage is ignored, so
      // on failure message keeps its initial value.
      FormatMessage(flags, System.IntPtr.Zero, GetLastErrorCode(), 0, ref message, 0, System.IntPtr.Zero);
      return message;
    }

    /// <summary>
    /// Decides whether the OS is a server edition from the ProductType that GetVersionEx reports;
    /// throws on any platform other than Win32NT.
    /// </summary>
    internal static bool IsWindowsServer()
    {
      bool result;
      if(Environment.OSVersion.Platform == System.PlatformID.Win32NT)
      {
        NativeMethods.OsVersionInfoEx osVersionInfo = default(NativeMethods.OsVersionInfoEx);
        // GetVersionEx reads Size to know which struct layout it was given, so this must be set to
        // the marshalled size before the call.
        osVersionInfo.Size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeMethods.OsVersionInfoEx));
        if(GetVersionEx(ref osVersionInfo))
        {
          // Every ProductType value other than 1 is treated as server.
          result = (osVersionInfo.ProductType != (byte)1);
        }
        else 
        {
          // If GetVersionEx fails the method answers true rather than throwing.
          result = true;
        }

      }
      else 
      {
        string message = string.Format("FormatMessage not supported on current operating system ({0}).", Environment.OSVersion.ToString());
        throw new System.SystemException(message);
      }

      return result;
    }

    /// <summary>
    /// Returns the NT version packed as major in the high 16 bits and minor in the low 16 bits,
    /// trying RtlGetVersion first and falling back to GetVersionEx.
    /// </summary>
    internal static int GetWin32NTVersion()
    {
      int version;
      if(Environment.OSVersion.Platform == System.PlatformID.Win32NT)
      {
        try
        {
          nint module = LoadLibrary("");
          if(module != System.IntPtr.Zero)
          {
            nint procAddress = GetProcAddress(module, "RtlGetVersion");
            if(procAddress != System.IntPtr.Zero)
            {
              // Turns the raw export address into a callable delegate that uses the Winapi calling
              // convention declared on RtlGetVersionDelegate.
              NativeMethods.RtlGetVersionDelegate rtlGetVersion = (NativeMethods.RtlGetVersionDelegate)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(procAddress, typeof(NativeMethods.RtlGetVersionDelegate));
              NativeMethods.RtlVersionInfo versionInfo = default(NativeMethods.RtlVersionInfo);
              // The early return happens only when the delegate exists and RtlGetVersion returns
              // 0; any other status drops through to the GetVersionEx path.
              if(!(rtlGetVersion == null || rtlGetVersion(ref versionInfo) != 0))
              {
                // Shifts bind tighter than & and & tighter than |, so this is (major << 16) |
                // (minor & 65535); for example version 6.1 gives 6 * 65536 + 1 = 393217 and 10.0
                // gives 655360.
                return versionInfo.MajorVersion << 16 | versionInfo.MinorVersion & 65535;
              }
            }

            FreeLibrary(module);
          }

        }
        catch (System.Exception)
        {
        }
        // Reached when RtlGetVersion was not found, returned a nonzero status or threw, since the
        // catch above discards any exception; if GetVersionEx also fails, SystemException is
        // thrown.
        NativeMethods.OsVersionInfoEx osVersionInfo = default(NativeMethods.OsVersionInfoEx);
        osVersionInfo.Size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeMethods.OsVersionInfoEx));
        if(GetVersionEx(ref osVersionInfo))
        {
          version = osVersionInfo.MajorVersion << 16 | osVersionInfo.MinorVersion & 65535;
        }
        else 
        {
          throw new System.SystemException(string.Format("Failed to get Win32NT version ({0})", Environment.OSVersion.ToString()));
        }

      }
      else 
      {
        string message = string.Format("FormatMessage not supported on current operating system ({0}).", Environment.OSVersion.ToString());
        throw new System.SystemException(message);
      }

      return version;
    }

    /// <summary>
    /// Index 0 is a placeholder so that SYSTEMTIME month numbers 1 to 12 index the abbreviations
    /// directly, with 1 giving Jan.
    /// </summary>
    private static string[] MonthNames = new string[]
      {"", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};
    /// <summary>
    /// Signature used to call the RtlGetVersion export through a function pointer; a return of 0 is
    /// treated as success by GetWin32NTVersion.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
    private delegate int RtlGetVersionDelegate
    (
      ref NativeMethods.RtlVersionInfo osVersionInfo
    );
    /// <summary>
    /// Marshalled by field order into the native extended version struct, so fields must not be
    /// reordered or retyped; Size must be set before passing it to GetVersionEx.
    /// </summary>
    internal struct OsVersionInfoEx
    {
      public int Size;

      public int MajorVersion;

      public int MinorVersion;

      public int BuildNumber;

      public int PlatformId;
      /// <summary>
      /// Marshalled inline as a fixed 128-character buffer rather than as a pointer, which keeps
      /// the struct size and later field offsets fixed.
      /// </summary>
      [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
      public string CsdVersion;

      public short ServicePackMajor;

      public short ServicePackMinor;

      public short SuiteMask;

      public byte ProductType;

      public byte Reserved;

    }
    /// <summary>
    /// Shares the leading fields of OsVersionInfoEx and stops after CsdVersion; GetWin32NTVersion
    /// reads only MajorVersion and MinorVersion from it.
    /// </summary>
    internal struct RtlVersionInfo
    {
      public int Size;

      public int MajorVersion;

      public int MinorVersion;

      public int BuildNumber;

      public int PlatformId;
      [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
      public string CsdVersion;
    }
  }
}

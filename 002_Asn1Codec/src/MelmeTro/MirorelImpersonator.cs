/*
 * Impersonates a Windows account on the current thread. Logon gets a network-logon token from
 * LogonUser and impersonates it, and Undo reverts the impersonation and closes the token handle.
 * Logon calls Undo first, and so does the finalizer, so one instance can be reused and leftover
 * state is released on collection.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace MelmeTro
{
  internal sealed class MirorelImpersonator
  {
    internal const int LOGON32_LOGON_INTERACTIVE = 2;
    internal const int LOGON32_LOGON_NETWORK = 3;
    internal const int LOGON32_PROVIDER_DEFAULT = 0;

    private IntPtr token_;
    private WindowsImpersonationContext context_;

    [DllImport("advapi32.dll", EntryPoint = "DuplicateToken", CharSet = CharSet.Auto, SetLastError = true)]
    internal static extern bool DuplicateToken(IntPtr existingToken, int impersonationLevel, out IntPtr duplicateToken);

    [DllImport("kernel32.dll", EntryPoint = "CloseHandle", CharSet = CharSet.Auto)]
    internal static extern bool CloseHandle(IntPtr handle);

    [DllImport("advapi32.dll", EntryPoint = "LogonUser", SetLastError = true)]
    public static extern bool LogonUser(string user, string domain, string password, int logonType, int logonProvider, out IntPtr token);

    ~MirorelImpersonator()
    {
      Undo();
    }

    internal void Logon(string user, string password)
    {
      Undo();
      string domain = "";
      // Splits "dom\name" at the first backslash into domain "dom" and user "name"; without a
      // backslash the domain is empty.
      int index = user.IndexOf("\\");
      if (index > -1)
      {
        domain = user.Substring(0, index);
        user = user.Substring(index + 1);
      }

      // Failure is detected from the zero token rather than the return value, and it raises
      // MirorelLogonException.
      LogonUser(user, domain, password, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out token_);
      if (token_ == IntPtr.Zero)
        throw new MirorelLogonException();

      context_ = WindowsIdentity.Impersonate(token_);
    }

    internal void Undo()
    {
      // Impersonation is reverted before the token handle is closed, and both fields are reset so
      // repeated calls do nothing.
      if (context_ != null)
        context_.Undo();
      context_ = null;

      if (token_ != IntPtr.Zero)
        CloseHandle(token_);
      token_ = IntPtr.Zero;
    }

    public MirorelImpersonator()
    {
      token_ = IntPtr.Zero;
    }
  }
}

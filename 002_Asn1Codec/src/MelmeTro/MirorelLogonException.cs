using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MelmeTro
{
  /// <summary>
  /// Raised, with code mirorel:logon, when MirorelImpersonator's Windows logon fails; the message is
  /// the system's text for the logon's error.
  /// </summary>
  internal sealed class MirorelLogonException : MIRORELException
  {
    internal MirorelLogonException()
      : base("mirorel:logon", new Win32Exception(Marshal.GetLastWin32Error()).Message) {}
  }
}

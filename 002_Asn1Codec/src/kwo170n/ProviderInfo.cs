/*
 * String fields marshal as pointers to null-terminated UTF-16 text; as a struct it defaults to
 * sequential layout, so field order must match the native side.
 */
using System;
using System.Runtime.InteropServices;

namespace kwo170n
{
  internal struct ProviderInfo
  {
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Name;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string DisplayName;
    public uint Flags;
    public Guid Id;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Path;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Publisher;
    public uint Version;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Description;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Url;
  }
}

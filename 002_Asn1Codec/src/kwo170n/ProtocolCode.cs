/*
 * ProtocolCode lists nine sparse codes; NativeRecord holds ids, sizes and a pointer ahead of an
 * inline NativeHeader.
 */
using System;
using System.ComponentModel;

namespace kwo170n
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum ProtocolCode
  {
    Code1 = 1,
    Code6 = 6,
    Code9 = 9,
    Code23 = 23,
    Code24 = 24,
    Code37 = 37,
    Code71 = 71,
    Code131 = 131,
    Code144 = 144,
  }

  /// <summary>
  /// Several names share a value, four equal to 128 and two to 256, so they compare equal and
  /// Enum.ToString may return any of them.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum AccessMask
  {
    Primary128 = 128,
    Primary256 = 256,
    Bit8 = 8,
    Bit32 = 32,
    Secondary128 = 128,
    Tertiary128 = 128,
    Secondary256 = 256,
    Quaternary128 = 128,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct NativeRecord
  {
    public int Id;
    public int Type;
    public int Size;
    public short Version;
    public short Reserved;
    public IntPtr Pointer;
    public NativeHeader Header;
  }
}

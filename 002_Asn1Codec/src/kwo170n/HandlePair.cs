/*
 * Two structs wrapping raw handles: a pair of IntPtr values and a single one.
 */
using System;

namespace kwo170n
{
  internal struct HandlePair
  {
    public IntPtr First;
    public IntPtr Second;
  }

  internal struct HandleBox
  {
    public IntPtr Handle;
  }
}

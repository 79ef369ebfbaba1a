/*
 * ModeFlags and OptionFlags each have three bits, 1, 2 and 4, whose union is 7; MarkedBuffer and
 * ByteSpan pair a raw byte pointer with an inline NativeBuffer, MarkedBuffer adding an Owned flag.
 */
using System.ComponentModel;

namespace kwo170n
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum ModeFlags
  {
    Mode1 = 1,
    Mode2 = 2,
    Mode4 = 4,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum OptionFlags
  {
    Option1 = 1,
    Option2 = 2,
    Option4 = 4,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct MarkedBuffer
  {
    public unsafe byte* Data;
    public bool Owned;
    public NativeBuffer Buffer;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct ByteSpan
  {
    public unsafe byte* Data;
    public NativeBuffer Buffer;
  }
}

/*
 * SpanPair embeds a ByteSpan and a ByteRange by value; UIntPair holds two uints; StateFlags is
 * four single bits, 1 through 8, whose union is 15.
 */
using System.ComponentModel;

namespace kwo170n
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct SpanPair
  {
    public ByteSpan Span;
    public ByteRange Range;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct UIntPair
  {
    public uint First;
    public uint Second;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum StateFlags
  {
    State1 = 1,
    State2 = 2,
    State4 = 4,
    State8 = 8,
  }
}

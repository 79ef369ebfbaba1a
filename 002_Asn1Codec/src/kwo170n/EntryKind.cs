/*
 * EntryKind lists four members from 0 to 3; ByteQuad lays out four separate bytes in declaration
 * order, four bytes in all.
 */
using System.ComponentModel;

namespace kwo170n
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum EntryKind
  {
    Kind0 = 0,
    Kind1 = 1,
    Kind2 = 2,
    Kind3 = 3,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct ByteQuad
  {
    public byte First;
    public byte Second;
    public byte Third;
    public byte Fourth;
  }
}

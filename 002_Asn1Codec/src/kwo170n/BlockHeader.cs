/*
 * Two plain value structs hidden from editor completion: a header of kind, flags, length and
 * count, and a buffer entry ending in a raw Tag pointer.
 */
using System.ComponentModel;

namespace kwo170n
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct BlockHeader
  {
    internal byte Kind;
    internal byte Flags;
    internal short Length;
    internal int Count;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct BufferEntry
  {
    public int Index;
    public NativeBuffer Buffer;
    public SpanPair Pair;
    public int Length;
    public unsafe void* Tag;
  }
}

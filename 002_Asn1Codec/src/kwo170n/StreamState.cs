/*
 * StreamState embeds a ByteSpan inline, while ByteCursor holds a raw byte pointer, a length and a
 * pointer to a NativeBuffer.
 */
using System;

namespace kwo170n
{
  internal struct StreamState
  {
    internal int Position;
    internal int Length;
    internal IntPtr Handle;
    internal ByteSpan Span;
    internal unsafe void* Context;
    internal int Offset;
    internal int Count;
  }

  internal struct ByteCursor
  {
    internal unsafe byte* Data;
    internal int Length;
    internal unsafe NativeBuffer* Buffer;
  }
}

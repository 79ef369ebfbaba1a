/*
 * Value structs for native node data: NodeTable points at Node arrays, each Node points at a
 * NodeData, and NodeData embeds NativeBuffer, ByteSpan, SpanPair and ByteRange values inline while
 * reaching a MarkedBuffer array by pointer. The garbage collector does not track memory behind
 * these pointers, so it must outlive every struct that refers to it.
 */
using System;
using System.ComponentModel;

namespace kwo170n
{
  internal struct NodeTable
  {
    public int Width;
    public int Height;
    public unsafe Node* Nodes;
    public ByteSpan Span;
    public unsafe void* Context;
    public int NodeCount;
    public unsafe Node** NodeIndex;
    public int IndexCount;
    public unsafe void** Slots;
    public int SlotCount;
    public unsafe void* Extra;
    public int ExtraCount;
    public unsafe void* Data;
    public int DataCount;
    public int Capacity;
  }

  internal struct CallbackEntry
  {
    public int Id;
    public int Kind;
    public IntPtr Handle;
    public ECk.LZ Callback;
    public IntPtr State;
  }

  internal struct Node
  {
    public int Kind;
    public unsafe byte* Name;
    public uint Length;
    public unsafe NodeData* Data;
    public unsafe void* Tag;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct NodeInfo
  {
    public int Kind;
    public uint Offset;
    public uint Length;
    public uint Flags;
    public unsafe void* Data;
  }

  /// <summary>
  /// Seven ints take 28 bytes; in a 64-bit process sequential layout pads to 32 before the two
  /// IntPtr fields, giving 48 bytes, against 36 in a 32-bit process.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct LayoutInfo
  {
    public int Top;
    public int Bottom;
    public int Left;
    public int Width;
    public int Height;
    public int Depth;
    public int Count;
    public IntPtr Handle;
    public IntPtr Context;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct ByteRange
  {
    public int Start;
    public unsafe byte* Data;
    public int Length;
  }

  internal struct IntPair
  {
    public int First;
    public int Second;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct NodeData
  {
    public uint Flags;
    public NativeBuffer Name;
    public ByteSpan Value;
    public NativeBuffer Type;
    public UIntPair Start;
    public UIntPair End;
    public NativeBuffer Text;
    public SpanPair Content;
    public ByteRange Prefix;
    public ByteRange Suffix;
    public uint Count;
    public unsafe MarkedBuffer* Buffers;
  }

  /// <summary>
  /// In a 64-bit process Length is followed by 4 padding bytes so Pointer is 8-aligned, making 16
  /// bytes; being an IntPtr, Pointer needs no pointer syntax to read or copy.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct NativeBuffer
  {
    public int Length;
    public IntPtr Pointer;
  }
}

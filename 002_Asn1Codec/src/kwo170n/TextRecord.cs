/*
 * Native-style structs for text and grouped entries: GroupTable points at EntryGroup pointers and
 * each EntryGroup at EntryRecord pointers, a two-level pointer hierarchy; FixedBlock has a fixed
 * size, and NativeError lists result codes.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace kwo170n
{
  internal struct TextRecord
  {
    public int Kind;
    public unsafe sbyte* Name;
    public unsafe char* Text;
    public int Offset;
    public int Length;
    public NativeBuffer Buffer;
  }

  internal struct EntryGroup
  {
    public int Kind;
    public IntPair Range;
    public int Count;
    public unsafe EntryRecord** Entries;
    public unsafe void* Tag;
  }

  /// <summary>
  /// Size = 512 makes the struct occupy 512 bytes whatever its fields need; bytes past the last
  /// field are padding, and any added field must fit within those 512 bytes.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 512)]
  internal struct FixedBlock
  {
    public unsafe char* Name;
    public unsafe char* Value;
    public uint Flags;
    public uint Offset;
    public uint Length;
    public unsafe void* Data;
    public uint Reserved;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum RecordKind
  {
    Kind1 = 1,
    Kind2 = 2,
    Kind3 = 3,
    Kind4 = 4,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct PrivatePair
  {
    private int first;
    private int second;
  }

  /// <summary>
  /// Success is 0 and the other codes are positive.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum NativeError
  {
    Success = 0,
    NotEnoughMemory = 8,
    GeneralFailure = 31,
    BufferOverflow = 111,
    InsufficientBuffer = 122,
    ModuleNotFound = 126,
  }

  internal struct GroupTable
  {
    public int Kind;
    public IntPair Range;
    public int Count;
    public unsafe EntryGroup** Groups;
  }
}

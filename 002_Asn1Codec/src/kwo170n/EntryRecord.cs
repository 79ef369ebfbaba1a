/*
 * Declares pointer-based records: EntryRecord and EntryTable refer to Node values and StringList
 * data by address, StringList points at an array of sbyte pointers, and StampRecord groups
 * fixed-size numbers with an inline ByteOctet.
 */
using System;
using System.ComponentModel;

namespace kwo170n
{
  internal struct EntryRecord
  {
    public int Kind;
    public unsafe Node* Owner;
    public IntPair Range;
    public IntPtr Handle;
    public unsafe StringList* Names;
    public unsafe StringList* Values;
    public unsafe char* Text;
  }

  /// <summary>
  /// Each pointer follows a uint count: Count and Capacity before Nodes, SlotCount before Slots,
  /// IndexCount before Indexes.
  /// </summary>
  internal struct EntryTable
  {
    public uint Count;
    public uint Capacity;
    public unsafe Node** Nodes;
    public unsafe void* Context;
    public uint SlotCount;
    public unsafe void** Slots;
    public uint IndexCount;
    public unsafe uint* Indexes;
    public int Start;
    public int End;
    public int Step;
    public uint Flags;
    public uint Version;
    public uint Reserved;
  }

  internal struct StringListHeader
  {
    public uint Kind;
    public StringList List;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct ByteOctet
  {
    public byte First;
    public byte Second;
    public byte Third;
    public byte Fourth;
    public byte Fifth;
    public byte Sixth;
    public byte Seventh;
    public byte Eighth;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct StampRecord
  {
    public int Value;
    public short Major;
    public short Minor;
    public ByteOctet Bytes;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum AccessFlags
  {
    Flag1 = 1,
    Flag2 = 2,
    Flag4 = 4,
    Flag8 = 8,
    /// <summary>
    /// All equals 1 | 2 | 4 | 8 = 15, the union of the other four members.
    /// </summary>
    All = 15,
  }

  internal struct StringList
  {
    public uint Count;
    public unsafe sbyte** Items;
  }
}

/*
 * Native-style record structs and a large code list: BlobArray and RecordArray point at arrays of
 * DataBlob and RecordValues, each beside a uint Count.
 */
using System.ComponentModel;

namespace kwo170n
{
  /// <summary>
  /// In a 64-bit process 4 + 4 bytes precede the 8-byte pointer, 16 bytes total.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct DataBlob
  {
    public int Kind;
    public uint Length;
    public unsafe byte* Data;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct RecordArray
  {
    public uint Count;
    public unsafe RecordValues* Items;
  }

  /// <summary>
  /// Codes run 0 to 23, then jump to 4096 through 4099 and 8192 through 8193; Alias4096 and
  /// Alias8192 equal Type4096 and Type8192, so Enum.ToString may print either name.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum RecordType
  {
    Type0 = 0,
    Type1 = 1,
    Type2 = 2,
    Type3 = 3,
    Type4 = 4,
    Type5 = 5,
    Type6 = 6,
    Type7 = 7,
    Type8 = 8,
    Type9 = 9,
    Type10 = 10,
    Type11 = 11,
    Type12 = 12,
    Type13 = 13,
    Type14 = 14,
    Type15 = 15,
    Type16 = 16,
    Type17 = 17,
    Type18 = 18,
    Type19 = 19,
    Type20 = 20,
    Type21 = 21,
    Type22 = 22,
    Type23 = 23,
    Type4096 = 4096,
    Type4097 = 4097,
    Type4098 = 4098,
    Type4099 = 4099,
    Type8192 = 8192,
    Type8193 = 8193,
    Alias4096 = 4096,
    Alias8192 = 8192,
  }

  /// <summary>
  /// Eight uints in sequence make 32 bytes with no padding.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct RecordValues
  {
    public uint Value1;
    public uint Value2;
    public uint Value3;
    public uint Value4;
    public uint Value5;
    public uint Value6;
    public uint Value7;
    public uint Value8;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct BlobArray
  {
    public uint Count;
    public uint Capacity;
    public unsafe DataBlob* Items;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct IntTriple
  {
    public int First;
    public int Second;
    public int Third;
  }
}

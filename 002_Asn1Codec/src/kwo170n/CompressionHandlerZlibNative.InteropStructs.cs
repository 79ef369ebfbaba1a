/*
 * Value structs: an int tag beside an inline string list header, and a raw char buffer record.
 */
namespace kwo170n
{
  internal struct TaggedList
  {
    public int Tag;
    public StringListHeader List;
  }

  internal struct CharBuffer
  {
    public int Kind;
    public uint Length;
    public uint Capacity;
    public unsafe char* Data;
  }
}

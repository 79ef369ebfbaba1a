/*
 * IntRange holds two ints; PointerList holds count, capacity, index and a raw pointer array.
 */
namespace kwo170n
{
  internal struct IntRange
  {
    internal int Start;
    internal int End;
  }

  internal struct PointerList
  {
    internal int Count;
    internal int Capacity;
    internal int Index;
    internal unsafe void** Items;
  }
}

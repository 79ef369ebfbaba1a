/*
 * Collects characters one at a time into a growable array and turns all or part of them into
 * strings; Clear resets the length but keeps the array for reuse.
 */
namespace kwo170n
{
  sealed class CharBuffer
  {
    public CharBuffer() : this(16)
    {
    }

    char[] items = null;
    int count = 0;
    int capacity = 0;

    public CharBuffer(int capacity)
    {
      items = new char[capacity];
      this.capacity = capacity;
    }

    /// <summary>
    /// Doubles the capacity, and if doubling overflows to a negative number it is pinned at
    /// int.MaxValue before the new array is made.
    /// </summary>
    void Grow()
    {
      capacity *= 2;
      if (capacity < 0)
      {
        capacity = int.MaxValue;
      }

      char[] newData = new char[capacity];
      RMO.y(items, 0, newData, 0, count);
      items = newData;
    }

    public void Append(char value)
    {
      items[count++] = value;

      // Growing right after the write keeps one free slot, so the next Append can store before it
      // checks.
      if (count == capacity)
      {
        Grow();
      }
    }

    public int Length
    {
      get
      {
        return count;
      }
    }

    public void Clear()
    {
      count = 0;
    }

    public override string ToString()
    {
      return new string(items, 0, count);
    }

    /// <summary>
    /// The second argument acts as an exclusive end, not a count: with 10 characters, Slice(2, 5)
    /// yields the 3 characters at 2..4, and an end at or before the start yields an empty string.
    /// </summary>
    public string Slice(int startIndex, int length)
    {
      if (startIndex < 0)
      {
        startIndex = 0;
      }

      if (length > count)
      {
        length = count;
      }

      return length <= startIndex ? "" : new string(items, startIndex, length - startIndex);
    }

    internal sealed class Entry
    {
      internal p Value = default(p);

      internal nk Link = default(nk);

      internal Entry()
      {
      }
    }
  }
}

/*
 * Keeps a stack of names, each paired with its own counter in a parallel array, plus one
 * standalone value. Push starts each new name at count 0, and the count methods without an index
 * act on the top entry at depth - 1.
 */
namespace kwo170n
{
  sealed class CounterStack
  {
    int capacity = default(int);
    EQk.D data;

    public void Clear()
    {
      this.data.c = 0;
    }

    public void Push(string value)
    {
      // Both parallel arrays are doubled together so each name and its count stay at the same
      // index.
      if (data.c == capacity)
      {
        // We have to resize

        capacity *= 2;

        string[] newNames = new string[capacity];
        RMO.y(data.Q, 0, newNames, 0, data.c);
        data.Q = newNames;

        int[] newCounts = new int[capacity];
        RMO.y(data.T, 0, newCounts, 0, data.c);
        data.T = newCounts;
      }
      data.Q[data.c] = value;
      data.T[data.c] = 0;
      this.data.c = this.data.c + 1;
    }

    public void Pop()
    {
      data.c--;
    }

    /// <summary>
    /// The standalone value lives apart from the stack, and Clear and Pop leave it unchanged.
    /// </summary>
    public void SetValue(int value)
    {
      data.V = value;
    }

    public int GetValue()
    {
      return data.V;
    }

    public string Peek()
    {
      return data.Q[data.c - 1];
    }

    /// <summary>
    /// Indexes count from the bottom, 0 being the first name pushed.
    /// </summary>
    public string Get(int index)
    {
      return (string)data.Q[index];
    }

    public void SetCount(int value)
    {
      data.T[data.c - 1] = value;
    }

    public int GetCount()
    {
      return data.T[data.c - 1];
    }

    public int GetCount(int index)
    {
      return data.T[index];
    }

    public void IncrementCount()
    {
      data.T[data.c - 1]++;
    }

    public int Count()
    {
      return this.data.c;
    }

    public CounterStack()
    {
      data.Q = new string[16];
      data.T = new int[16];
      capacity = 16;
      data.c = 0;
      data.V = 0;
    }
  }
}

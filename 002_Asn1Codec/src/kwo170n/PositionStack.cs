/*
 * A growable stack of integers whose depth lives in data.A; Clear resets the depth but keeps the
 * array for reuse.
 */
namespace kwo170n
{
  sealed class PositionStack
  {
    int[] positions;
    int capacity;
    JsonWriterState.q data;

    public void Clear()
    {
      int count = 0;
      this.data.A = count;
    }

    public void Push(int value)
    {
      // Location of the cached positions
      int[] lastPositions = this.positions;

      // Get a shorter name
      PositionStack pList = this;

      lastPositions[pList.data.A++] = value;

      // Growing right after the write always leaves a free slot for the next Push; the local array
      // reference is not used after this point.
      if (pList.data.A == capacity)
      {
        capacity = capacity * 2;
        int[] tempPositions = new int[capacity];
        RMO.y(positions, 0, tempPositions, 0, data.A);
        positions = tempPositions;
      }
    }

    public int Pop()
    {
      // Location of the cached positions
      int[] lastPositions = this.positions;

      // Get a shorter name
      PositionStack pList = this;

      // Pre-decrement moves the depth down first, so the element at the old depth - 1 is the one
      // returned.
      return lastPositions[--pList.data.A];
    }

    public int Peek()
    {
      return positions[data.A - 1];
    }

    public int Count()
    {
      return data.A;
    }

    public PositionStack()
    {
      this.data = new JsonWriterState.q();
      positions = new int[16];
      capacity = 16;
      data.A = 0;
    }
  }
}

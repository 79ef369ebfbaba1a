namespace kwo170n
{
  /// <summary>
  /// Size and Count are kept apart from Data, and nothing here ties them to the real allocation.
  /// </summary>
  internal struct SizedPointer
  {
    public int Size;
    public int Count;
    public unsafe void* Data;
  }
}

namespace kwo170n
{
  internal sealed partial class MemoryStreamWrapper : StreamWrapperBase
  {
    public long f()
    {
      return AtomDocument.r<System.IO.Stream>(F, 'Ϡ', 960);
    }
    public byte[] Q()
    {
      return m();
    }
    /// <summary>
    /// Moves the position back to the start before the length is cut to zero.
    /// </summary>
    public void v()
    {
      MC.b<System.IO.Stream>(F, 0L, '˛', '˃');
      F.SetLength(0L);
    }
  }
}

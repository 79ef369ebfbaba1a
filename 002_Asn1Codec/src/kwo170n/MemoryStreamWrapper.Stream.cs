namespace kwo170n
{
  internal sealed partial class MemoryStreamWrapper : StreamWrapperBase
  {
    public long f()
    {
      var length = AtomDocument.r<System.IO.Stream>(F, 'Ϡ', 960);
      return length;
    }
    public byte[] Q()
    {
      var data = m();
      return data;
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

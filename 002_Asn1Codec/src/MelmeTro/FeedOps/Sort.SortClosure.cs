namespace MelmeTro.FeedOps
{
  public partial class Sort
  {
    /// <summary>
    /// Plain field holder with a no-argument constructor; Asn1Codec.SecureChannel keeps its event
    /// listener (c) in one.
    /// </summary>
    internal sealed class SortClosure
    {
      internal Asn1Codec.IEventListener c;

      internal SortClosure()
      {
      }
    }
  }
}

namespace MelmeTro
{
  /// <summary>Receives each item an operation that was called pushes.</summary>
  public interface MIRORELCallback
  {
    void FireItem(MIRORELItem item);
  }
}

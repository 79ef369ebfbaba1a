namespace MelmeTro
{
  /// <summary>Walks the items an operation pushes while it runs on its own thread.</summary>
  public interface MIRORELIterator
  {
    bool HasNext();
    bool HasNext(int timeout);
    MIRORELItem Next();
    MIRORELItem Current();
    MIRORELItem GetStatus();
    bool IsFinished();
  }
}

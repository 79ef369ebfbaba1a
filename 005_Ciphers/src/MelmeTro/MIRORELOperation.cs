namespace MelmeTro
{
  /// <summary>An operation: its mirorel:info text, and its run against a context.</summary>
  public interface MIRORELOperation
  {
    string Info();
    void Exec(MIRORELContext context);
  }
}

namespace MelmeTro
{
  public partial class MIRORELException
  {
    /// <summary>Attaches details to the error after it is made (mirorel:throw details=).</summary>
    public void SetDetails(string value) { details = value; }
  }
}

namespace MelmeTro
{
  public partial class MIRORELException
  {
    /// <summary>The error code, as the Ciphers writers read it.</summary>
    public string ECode { get { return GetCode(); } }

    /// <summary>The error message, as the Ciphers writers read it.</summary>
    public string EMessage { get { return GetMessage(); } }
  }
}

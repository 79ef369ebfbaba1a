namespace MelmeTro.Formatters {
  public partial class datetime2fromparts {
    /// <summary>The response state of Asn1Codec.CSV: the status description and the lines it gathers.</summary>
    internal struct ParseState {
      internal Asn1Codec.ObjectStack2 State;
      internal string Text;
    }
  }
}

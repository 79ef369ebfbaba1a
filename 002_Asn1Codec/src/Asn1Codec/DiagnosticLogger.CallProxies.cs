namespace Asn1Codec;

internal sealed partial class DiagnosticLogger
{
  public void i(string script, string type, string message) => this.WriteEntry(script, type, message);
}

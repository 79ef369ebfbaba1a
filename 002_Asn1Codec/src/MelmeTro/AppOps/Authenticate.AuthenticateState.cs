using Asn1Codec;

namespace MelmeTro.AppOps
{
  public partial class Authenticate
  {
    /// <summary>What an RSS writer holds: the text it writes and the namespace declarations it adds.</summary>
    internal partial struct AuthenticateState
    {
      internal TextBuilder Settings;
      internal XmlNamespaceDeclaration Options;
    }
  }
}

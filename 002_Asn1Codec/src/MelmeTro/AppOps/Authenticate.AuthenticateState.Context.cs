using Asn1Codec;

namespace MelmeTro.AppOps
{
  public partial class Authenticate
  {
    internal partial struct AuthenticateState
    {
      /// <summary>The namespace declarations written so far, by prefix.</summary>
      internal ObjectHashtable Context;
    }
  }
}

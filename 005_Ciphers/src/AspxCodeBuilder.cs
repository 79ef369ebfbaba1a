/*
 * Code builder that CodeBuilder.CreateBuilder returns for the "aspx" and "asp.net" languages. It
 * supplies its display name, a helper that aborts a web request, and a holder for a crypto
 * transform's working state.
 */
using System.Net;
using System.Security.Cryptography;

namespace Ciphers
{
  internal sealed class AspxCodeBuilder : CodeBuilder
  {
    public override string GetLanguageName() => "ASPX Code Builder";

    internal static void AbortRequest<T0>(T0 request, int tag, int mask) where T0 : WebRequest
    {
      request.Abort();
    }

    internal sealed class CryptoStreamState
    {
      internal ICryptoTransform Transform;
      internal byte[] Buffer;
      internal string Name;
      internal string Mode;
      internal string Path;
      internal bool Encrypting;
      internal bool Finished;
      internal object State;
    }
  }
}

/*
 * Declares a public single callback with the same OnStatus signature as CryptoEventSink and
 * ICipherListener.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface CryptoOwnerBase
  {
    void OnStatus (int code, string message);
  }
}

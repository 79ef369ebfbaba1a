/*
 * Declares a public pair of callbacks with exactly ICipherListener's member names and parameter
 * lists.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface CryptoEventSink
  {
    void OnStatus (int code, string message);
    void OnProgress (long bytes, int percent);
  }
}

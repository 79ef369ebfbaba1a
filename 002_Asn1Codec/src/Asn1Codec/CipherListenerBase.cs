/*
 * Declares the same two parameter lists as CipherListener, under member names ending in Signal.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface CipherListenerBase
  {
    void OnStatusSignal (int id, string data);

    void OnCountSignal (long count, int percent);
  }
}

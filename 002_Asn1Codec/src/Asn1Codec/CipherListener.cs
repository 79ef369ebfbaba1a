/*
 * Declares a public pair of callbacks: an int id with text, and a long count with an int percent.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface CipherListener
  {
    void OnStatusReport (int id, string data);

    void OnCountReport (long count, int percent);

  }
}

/*
 * Declares a public single notification that takes an int code and a data string.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface SessionListener
  {
    void OnNotify (int code, string data);
  }
}

/*
 * Declares a public two-member contract: an int code with text, and a long count with an int
 * percent.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface CipherConfig
  {
    void NotifyMessage (int code, string data);

    void NotifyProgress (long bytes, int percent);
  }
}

/*
 * Declares a public two-callback contract: an int code with a message, then a long byte count with
 * an int percent.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface EntitySetOwner
  {
    void OnProgress (int code, string message);
    void OnByteCount (long bytes, int percent);
  }
}

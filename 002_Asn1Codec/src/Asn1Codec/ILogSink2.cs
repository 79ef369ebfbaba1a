/*
 * Declares a public two-callback contract: an int id with text, then a long total with an int
 * percent.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface ILogSink2
  {
    void NotifyStatus (int id, string data);

    void NotifyTotal (long total, int percent);
  }
}

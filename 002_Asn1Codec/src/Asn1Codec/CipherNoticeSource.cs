/*
 * Declares the same two parameter lists as CipherListener, under member names ending in Notice.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface CipherNoticeSource
  {
    void OnStatusNotice (int id, string data);

    void OnCountNotice (long count, int percent);

  }
}

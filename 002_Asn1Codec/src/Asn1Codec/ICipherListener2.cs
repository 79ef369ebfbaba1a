/*
 * Declares a public pair of callbacks with ICipherListener's parameter types under different
 * member names.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface ICipherListener2
  {
    void OnStatusChanged (int code, string data);

    void OnTransferProgress (long bytes, int percent);
  }
}

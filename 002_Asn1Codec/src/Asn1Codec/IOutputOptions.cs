/*
 * Declares a public single callback with an int id and a data string, as in
 * IEncryptionListener.OnErrorReported.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface IOutputOptions
  {
    void OnErrorReported (int id, string data);
  }
}

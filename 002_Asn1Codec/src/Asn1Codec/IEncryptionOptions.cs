/*
 * Declares a public single callback with a name, an int code and text; IEncryptionListener extends
 * it.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface IEncryptionOptions
  {
    void NotifyStoreText (string name, int code, string text);
  }
}

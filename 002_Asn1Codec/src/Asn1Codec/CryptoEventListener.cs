/*
 * Declares a public three-callback contract: a code with a message, a name and value with a code,
 * and a name with a message.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface CryptoEventListener
  {
    void OnInfo (int code, string message);
    void OnItemCompleted(string name, string value, int code);
    void OnWarning (string name, string message);
  }
}

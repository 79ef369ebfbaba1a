/*
 * Declares a public three-callback contract: a level with a message, a name-value pair with a
 * code, and a name with a message.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface IEventSink2
  {
    void OnLogMessage (int level, string message);
    void OnStatusChanged(string name, string value, int code);
    void OnNotify (string name, string message);
  }
}

/*
 * Declares a public contract of six Fire callbacks that each take one string, except FireError,
 * which first takes an int named lineNumber.
 */
namespace Asn1Codec
{
  public interface IParserEventSink
  {
    void FireCharacters (string text);

    void FireEndElement (string text);

    void FireError (int lineNumber, string text);

    void FireIgnorableWhitespace (string text);

    void FireJSON (string text);

    void FireStartElement (string text);
  }
}

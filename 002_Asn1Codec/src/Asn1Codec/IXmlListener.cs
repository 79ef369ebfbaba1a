/*
 * Declares a public thirteen-callback document contract. All members but OnXPath also appear, with
 * the same parameters, in IDocumentEventSink. Element callbacks carry a namespace URI, an element
 * name, a qualified name and an isEmpty flag.
 */
using System.Data.Common;

namespace Asn1Codec
{
  public interface IXmlListener
  {
    void OnCharacters(string text);
    void OnComment(string text);
    void OnEndElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
    void OnEndPrefixMapping(string prefix);
    void OnError(int code, string description);
    void OnEntity(string name, string[] values);
    void OnIgnorableWhitespace(string text);
    void OnJson(string text);
    void OnMeta(string text);
    /// <summary>
    /// Takes target and data strings, unlike FieldLookup's form, which takes an int code.
    /// </summary>
    void OnProcessingInstruction(string target, string data);
    void OnStartElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
    void OnStartPrefixMapping(string prefix, string uri);
    void OnXPath(string path);
  }
}

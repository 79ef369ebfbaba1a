/*
 * Declares a public contract of thirteen document-stream callbacks. Element start and end carry a
 * namespace URI, an element name, a qualified name and an isEmpty flag; the others cover text,
 * comments, attributes, whitespace, entity references, the document type, and start and end
 * markers.
 */
using System.Data.Common;
using MelmeTro;

namespace Asn1Codec
{
  public interface FieldLookup
  {
    void WriteText(string text);

    void OnComment(string text);

    void EndElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);

    void OnDocumentStart(string name);

    /// <summary>
    /// Unlike IXmlListener.OnProcessingInstruction, which takes two strings, this form takes an int
    /// code and a text string.
    /// </summary>
    void OnProcessingInstruction(int code, string text);

    void OnDocumentType(string name, string[] values);

    void OnEvdefenStart(string text);

    void OnEvdefenEnd(string text);

    void OnEntityReference(string name);

    void WriteAttribute(string name, string value);

    void StartElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);

    void OnWhitespace(string name, string value);

    void OnDocumentEnd(string name);
  }
}

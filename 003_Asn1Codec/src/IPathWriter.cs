/*
 * Declares document-writing calls. Start and end elements take a prefix, a local name, a namespace
 * URI and an empty flag. The rest write attributes, namespaces, text, whitespace, comments,
 * doctypes, entities, processing instructions and EvdeFen text, and report coded errors.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IPathWriter
    {
        void WriteComment(string text);
        void WriteText(string text);
        void WriteStartElement(string prefix, string localName, string uri, bool isEmpty);
        void WriteEvdeFen(string text);
        void ReportError(int code, string message);
        void WriteDocType(string name, string[] values);
        void WriteEntity(string name);
        void WriteWhitespace(string text);
        void WriteProcessingInstruction(string text);
        void WriteAttribute(string name, string value);
        void WriteEndElement(string prefix, string localName, string uri, bool isEmpty);
        void WriteNamespace(string prefix, string uri);
    }
}

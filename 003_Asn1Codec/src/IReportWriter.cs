/*
 * Declares the same document-writing calls as IPathWriter, plus WriteRaw for unprocessed text. As
 * a separate interface it is not assignable to IPathWriter.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IReportWriter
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
        void WriteRaw(string text);
    }
}

/*
 * Repeats the chunk, name, count and index callbacks of IBatchWriter, without OnEntry. It also
 * repeats the document-writing calls of IPathWriter, with OnError in place of ReportError. It does
 * not extend either interface, so an implementer cannot be passed where one of them is expected.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IRecordFormatter
    {
        void OnChunk(byte[] data, string name, long position, int length);
        void OnNames(string[] names, bool[] cancel);
        void OnCount(int count, bool[] cancel);
        void OnIndex(int index);
        void OnError(int code, string message);
        void WriteComment(string text);
        void WriteText(string text);
        void WriteStartElement(string prefix, string localName, string uri, bool isEmpty);
        void WriteEvdeFen(string text);
        void WriteDocType(string name, string[] values);
        void WriteEntity(string name);
        void WriteWhitespace(string text);
        void WriteProcessingInstruction(string text);
        void WriteAttribute(string name, string value);
        void WriteEndElement(string prefix, string localName, string uri, bool isEmpty);
        void WriteNamespace(string prefix, string uri);
    }
}

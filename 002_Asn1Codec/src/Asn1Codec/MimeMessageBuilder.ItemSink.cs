namespace Asn1Codec
{
    /// <summary>
    /// The HTML parser (XmlParser) reports to an IItemSink; each of its events goes to the
    /// IPathSink handler of the same kind (text, whitespace, start and end tags, comments,
    /// declarations, sections, entities, namespaces, errors).
    /// </summary>
    internal sealed partial class MimeMessageBuilder : IItemSink
    {
        void IItemSink.OnStartElement(string text) { this.WriteText(text); }

        void IItemSink.OnEndElement(string namespaceUri) { this.WritePathRoot(namespaceUri); }

        void IItemSink.ReadInfoElement(string namespaceUri, string localName, string tag, bool isEmpty) { this.WritePathFlagged(namespaceUri, localName, tag, isEmpty); }

        void IItemSink.OnText(string whitespace) { this.WriteRaw(whitespace); }

        void IItemSink.OnIndexedValue(int code, string message) { this.OnErrorReported(code, message); }

        void IItemSink.OnArrayValue(string name, string[] values) { this.WritePathList(name, values); }

        void IItemSink.OnComment(string text) { this.WritePathPart(text); }

        void IItemSink.OnProcessingInstruction(string text) { this.WritePathQuoted(text); }

        void IItemSink.OnDocType(string text) { this.WritePathMarked(text); }

        void IItemSink.OnNamespaceDeclaration(string prefix, string namespaceUri) { this.WritePathText(prefix, namespaceUri); }

        void IItemSink.OnStartAttribute(string namespaceUri, string localName, string tag, bool isEmpty) { this.WritePathTriple(namespaceUri, localName, tag, isEmpty); }

        void IItemSink.OnEndAttribute(string name, string text) { this.WritePathPair(name, text); }
    }
}

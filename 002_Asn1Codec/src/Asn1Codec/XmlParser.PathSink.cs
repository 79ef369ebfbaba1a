namespace Asn1Codec
{
    internal partial class XmlParser
    {
        /// <summary>
        /// The parser reports to an IItemSink; a sink given as an IPathSink (the same events under
        /// other names) gets each event at its handler of the same kind (text, whitespace, start and
        /// end tags, comments, declarations, sections, entities, namespaces, errors).
        /// </summary>
        private sealed class PathSinkItems : IItemSink
        {
            private readonly IPathSink sink;

            internal PathSinkItems(IPathSink sink) { this.sink = sink; }

            void IItemSink.OnStartElement(string text) { sink.WriteText(text); }

            void IItemSink.OnEndElement(string namespaceUri) { sink.WritePathRoot(namespaceUri); }

            void IItemSink.ReadInfoElement(string namespaceUri, string localName, string tag, bool isEmpty) { sink.WritePathFlagged(namespaceUri, localName, tag, isEmpty); }

            void IItemSink.OnText(string whitespace) { sink.WriteRaw(whitespace); }

            void IItemSink.OnIndexedValue(int code, string message) { sink.OnErrorReported(code, message); }

            void IItemSink.OnArrayValue(string name, string[] values) { sink.WritePathList(name, values); }

            void IItemSink.OnComment(string text) { sink.WritePathPart(text); }

            void IItemSink.OnProcessingInstruction(string text) { sink.WritePathQuoted(text); }

            void IItemSink.OnDocType(string text) { sink.WritePathMarked(text); }

            void IItemSink.OnNamespaceDeclaration(string prefix, string namespaceUri) { sink.WritePathText(prefix, namespaceUri); }

            void IItemSink.OnStartAttribute(string namespaceUri, string localName, string tag, bool isEmpty) { sink.WritePathTriple(namespaceUri, localName, tag, isEmpty); }

            void IItemSink.OnEndAttribute(string name, string text) { sink.WritePathPair(name, text); }
        }
    }
}

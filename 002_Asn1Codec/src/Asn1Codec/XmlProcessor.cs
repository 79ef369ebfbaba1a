/*
 * Runs a text fragment through XmlParser and rebuilds a string from the parser's callbacks.
 * ProcessXml wraps the input in an xmlInput root element and passes this object as the parser's
 * sinks. The explicit IItemSink methods forward each event to a public method. Only OnStartElement
 * reaches a method with an effect, appending its argument to state.Payload; every other forwarded
 * event leaves the payload unchanged.
 */
namespace Asn1Codec
{
using System;
using MelmeTro;
using MelmeTro.includes;
using MelmeTro.Formatters;
using MelmeTro.BeldeVio;

    internal sealed class XmlProcessor : IItemSink
    {
        /// <summary>
        /// Each interface event is routed to a differently named public method. It is this routing,
        /// not the method names, that decides which event's text is kept.
        /// </summary>
        void IItemSink.OnStartElement(string q) { this.AppendText(q); }
        void IItemSink.OnEndElement(string path) { this.StartElement(path); }
        void IItemSink.ReadInfoElement(string name, string value, string path, bool secure) { this.AddAttribute(name, value, path, secure); }
        void IItemSink.OnText(string url) { this.EndElement(url); }
        void IItemSink.OnIndexedValue(int status, string mimeType) { this.SetPosition(status, mimeType); }
        void IItemSink.OnArrayValue(string name, string[] value) { this.AddList(name, value); }
        void IItemSink.OnComment(string url) { this.CloseTag(url); }
        void IItemSink.OnProcessingInstruction(string url) { this.OpenTag(url); }
        void IItemSink.OnDocType(string mime) { this.WriteText(mime); }
        void IItemSink.OnNamespaceDeclaration(string name, string value) { this.AddPair(name, value); }
        void IItemSink.OnStartAttribute(string name, string value, string path, bool secure) { this.AddFlaggedValue(name, value, path, secure); }
        void IItemSink.OnEndAttribute(string name, string value) { this.AddPropertyPair(name, value); }
        /// <summary>
        /// Payload is reset to empty at the start of each ProcessXml call, so one instance can
        /// serve successive inputs.
        /// </summary>
        private FtpSession.ScratchHolder state = null;

        public XmlProcessor()
        {
            state = new FtpSession.ScratchHolder();
            state.Payload = "";
        }

        public string ProcessXml(string buf)
        {
            state.Payload = "";
            // If parsing throws anything, the partial payload is discarded and the unchanged input
            // is returned instead.
            try
            {
                XmlParser parser = new XmlParser(this, this);
                // The wrapping root gives the parser a single top-level element even when buf
                // holds several sibling elements or bare text.
                parser.WriteName("<xmlInput>" + buf + "</xmlInput>");
            }
            catch (Exception ex)
            {
                state.Payload = buf;
            }
            return state.Payload;
        }

        public void AppendText(string q)
        {
            // Strings are concatenated as they arrive, so the output follows the order in which
            // the parser raises its events.
            state.Payload = state.Payload + q;
        }

        public void StartElement(string path)
        {
        }

        public void AddAttribute(string name, string value, string path, bool secure)
        {
        }

        public void EndElement(string url)
        {
        }

        public void SetPosition(int status, string mimeType)
        {
        }

        public void AddList(string name, string[] value)
        {
        }

        public void CloseTag(string url)
        {
        }

        public void OpenTag(string url)
        {
        }

        public void WriteText(string mime)
        {
        }

        public void AddPair(string name, string value)
        {
        }

        public void AddFlaggedValue(string name, string value, string path, bool secure)
        {
        }

        public void AddPropertyPair(string name, string value)
        {
        }
    }
}

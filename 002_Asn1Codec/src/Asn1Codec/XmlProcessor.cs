namespace Asn1Codec
{
using System;
using MelmeTro;
using MelmeTro.includes;
using MelmeTro.Formatters;
using MelmeTro.BeldeVio;

    internal sealed class XmlProcessor : IItemSink
    {
        private FtpSession.ScratchHolder state = null;

        public XmlProcessor()
        {
            state = new FtpSession.ScratchHolder();
            state.Payload = "";
        }

        public string ProcessXml(string buf)
        {
            state.Payload = "";
            try
            {
                XmlParser parser = new XmlParser(this, this);
                parser.WriteName("<xmlInput>" + buf + "<xmlInput>");
            }
            catch (Exception ex)
            {
                state.Payload = buf as string;
            }
            return state.Payload as string;
        }

        public void AppendText(string q)
        {
            state.Payload = (state.Payload as string) + q;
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

/*
 * Checks the outer stream element of an XML stream on top of MarkupParser and hands buffered text
 * to an XmppConnection. OnWriteName appends each name piece to a buffer, and a depth counter
 * decides where the buffer goes. At depth 0 an opening element must be the stream element in the
 * streams namespace, and the buffer goes to ProcessStreamStart. A close that leaves depth 1 sends
 * a child element to ProcessXmlElement, and one that leaves depth 0 calls ProcessStreamEnd.
 * Without a connection no buffer exists and both element handlers do nothing.
 */
using System;

namespace Asn1Codec {

  internal sealed class StreamValidator: MarkupParser {

    private const string nsNamespaceUri = "http://etherx.jabber.org/streams";

    private XmppConnection m_pXClient;
    private TextBuilder m_oXQ;
    private Support.ParseState m_oStreamHandlerData;

    public StreamValidator(XmppConnection pXClient, object pSocket) : base(null, pSocket) {
      m_oStreamHandlerData = new Support.ParseState();

      m_pXClient = null;
      m_oStreamHandlerData.m_iXmlDepth = 0;
      // The buffer is created only when a connection is supplied, and the null checks below depend
      // on that.
      m_oXQ = null;

      SetCachingContent(false);

      m_pXClient = pXClient;

      if (pXClient != null) {
        m_oXQ = new TextBuilder();
      }
    }

    public override void OnWriteName(string pString) {
      if ((pString == null) || (pString.Length == 0)) return;

      for (int i = 0; i < pString.Length; i++) {
        char pCharacter = pString[i];

        if (m_oXQ != null)
          m_oXQ.Append(pCharacter);
        // Each character goes to the base separately, right after it is added to the buffer.
        base.OnWriteName(pString.Substring(i, 1));
        ((BufferDefaults)this).IsFlagSet();
      }
    }

    public override void CompleteNode() {
      // Clearing depth and buffer lets a new stream be checked again from depth 0.
      m_oStreamHandlerData.m_iXmlDepth = 0;
      if (m_oXQ != null)
        m_oXQ.SetLength(0);
      base.CompleteNode();
    }

    private String GetParseResult() {
      // Empties the buffer after reading it, so each handler gets only the text gathered since the
      // previous handoff.
      string parseResult = m_oXQ.ToText();
      m_oXQ.SetLength(0);
      return parseResult;
    }

    public override void OnStartElement(string namespaceUri, string localName, string qName, bool namespacesOn) {
      if (m_pXClient != null) {
        if (m_oStreamHandlerData.m_iXmlDepth == 0) {
          // A root that is not the stream element in the streams namespace, compared without case,
          // is reported as error 603.
          if (!(TextCodec3.EqualsIgnoreCase(localName, "stream") && TextCodec3.EqualsIgnoreCase(namespaceUri, nsNamespaceUri))) {
            ReportError(new PgpException(603, "XML data is invalid: expected \"stream\" open tag but found \"" + localName + "\"."));
          }
          m_pXClient.ProcessStreamStart(GetParseResult());
        }
        m_oStreamHandlerData.m_iXmlDepth++;
      }
    }

    public override void OnStartElementRaw(string namespaceUri, string localName, string qName, bool namespacesOn) {
      if (m_pXClient != null) {
        // Decrements first, so the depth tested is the level left once this element closes.
        m_oStreamHandlerData.m_iXmlDepth--;
        if (m_oStreamHandlerData.m_iXmlDepth == 0) {
          if (!(TextCodec3.EqualsIgnoreCase(localName, "stream") && TextCodec3.EqualsIgnoreCase(namespaceUri, nsNamespaceUri))) {
            ReportError(new PgpException(603, "XML data is invalid: expected \"stream\" close tag but found \"" + localName + "\"."));
          }
          m_pXClient.ProcessStreamEnd(GetParseResult());
        }
        else if (m_oStreamHandlerData.m_iXmlDepth ==1) {
          m_pXClient.ProcessXmlElement(GetParseResult());
        }
      }    
    }
  }

}

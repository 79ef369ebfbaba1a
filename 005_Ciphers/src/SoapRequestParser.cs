/*
 * Turns the body of a SOAP request into attributes on the context's '_input' item. ParseRequest
 * clears that item, marks it with '@soap', reads the body and feeds it to an SgmlParser. The
 * parser's SoapXmlHandler stores each element's text on the item. Body read failures and parse
 * failures are rethrown as MIRORELException with different codes.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Web;

using MelmeTro;

namespace Ciphers
{
  #region SOAP WSDL Filter
  internal sealed partial class SoapRequestParser : XmlParserBase
  {
    public SoapRequestParser()
    {
    }

    private string FormatError(Exception e)
    {
      return "Failure parsing SOAP: " + e.ToString();
    }

    private void ParseSoapPacket(string xml, AnnotationSource http) {
      try {
        SoapXmlHandler filter = new SoapXmlHandler(http);
        SgmlParser si = new SgmlParser(filter, new object());
        si.SetStandalone(false);
        si.WriteTextChars(xml);
      } catch (Exception e) {
        throw new MIRORELException("mirorel:parse_soap_packet", FormatError(e));
      }
    }

    public AnnotationSource ParseRequest(FeedContext cs, RequestReader p) {

      AnnotationSource pdu = (AnnotationSource)cs.GetOrCreateItem("_input");
      // Clearing every attribute first keeps values from an earlier request out of this one.
      pdu.ClearAttr("*");
      pdu.SetAttrValue("@soap", "@soap");

      try {
        ParseSoapPacket(p.ReadBody(), pdu);
      }
      catch (System.IO.IOException e) {
        throw new MIRORELException("mirorel:soap_input_check", FormatError(e));
      }

      return pdu;
    }

    private sealed class SoapXmlHandler : ConnectionHandler
    {
      private AnnotationSource pdu;
      private TextBuilder attrval = new TextBuilder(16);

      public SoapXmlHandler(AnnotationSource i_pdu)
      {
        pdu = i_pdu;
      }

      public void FireCharacters(string str) {
        attrval.AppendString(str);
      }

      public void FireComment(string str) {}

      /// <summary>
      /// Stores the text gathered since the last start or end tag under elem#n, where n is one more
      /// than w(elem), then stores it again under the name with its prefix removed. For example,
      /// with w returning 0, '&lt;m:Price&gt;10&lt;/m:Price&gt;' sets both 'm:Price#1' and
      /// 'Price#1' to '10'. Since start tags and stored end tags reset the buffer, a parent element
      /// gets only the text after its last child.
      /// </summary>
      public void FireEndElement(string path, string elem, string qname, bool
                                 bAttr) {

        if (!StringUtil.IsNullOrEmpty(elem))
        {
          try
          {
            int nSubIndex = pdu.w(elem) + 1;
            pdu.SetAttrValue(elem + "#" + nSubIndex, attrval.ToString());

            int nDotIndx = elem.IndexOf(':');
            if (nDotIndx != -1)
            {
              elem = elem.Substring(nDotIndx + 1);
              nSubIndex = pdu.w(elem) + 1;
              pdu.SetAttrValue(elem + "#" + nSubIndex, attrval.ToString());
            }

            attrval.SetLength(0);
          }
          catch (Exception)
          {
          }
        }
      }

      public void FireEndPrefixMapping(string str) {}

      public void FireError(int code, string str) {}

      public void FireEvalEntity(string str, string[] entity) {}

      public void FireIgnorableWhitespace(string str) {}

      public void FireMeta(string str) {}

      public void FirePI(string str) {}

      public void FireSpecialSection(string path, string xssi) {}

      public void FireStartElement(string path, string elem,string qname,bool bAttr)
      {
        attrval.SetLength(0);
      }

      public void FireStartPrefixMapping(string prefix, string str) {}
    }
  }
  #endregion
}

/*
 * Generates a document/literal WSDL describing one operation named after the request host.
 * BuildWsdl writes the definitions root and then, in order, the types schema, request and response
 * messages, the portType, the binding and the service, with every helper appending to one
 * TextBuilder. The request element lists the operation's inputs. The response type is a list of
 * Item elements: a generic Attr/Name/Value layout when any output is '*', otherwise one element
 * per output. The item passed in can narrow which columns appear.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Web;

using MelmeTro;

namespace Ciphers
{
  #region SOAP WSDL Emitter
  internal sealed class WsdlGenerator
  {
    internal const string WsdlNamespace = "http://schemas.xmlsoap.org/wsdl/";
    internal const string ResponseMessageName = "soapResp";
    internal const string RequestMessageName = "soapReq";
    internal const string SoapHttpTransportUri = "http://schemas.xmlsoap.org/soap/http";
    internal const string WsdlSoapNamespace = "http://schemas.xmlsoap.org/wsdl/soap/";
    internal const string TargetNamespacePrefix = "tns";
    internal const string MirorelNamespace = "http://www.melmetro.com/ns?BeldeVio/v2/anonymous/";
    internal const string XmlSchemaNamespace = "http://www.w3.org/2001/XMLSchema";

    public WsdlGenerator()
    {
    }

    /// <summary>
    /// Takes the request URI's host, passes it through StringUtil.GetFileName and keeps the text
    /// before the first '.', so 'orders.svc' becomes 'orders'. A dot at position 0 keeps the whole
    /// text. When E() returns null or any step in the try throws, the name is 'MIRORELCall'.
    /// </summary>
    internal static string GetServiceName() {
      if (ConfigurationStore.E() != null) {
        object root = ConfigurationStore.E().GetRequest();
        try {
          UriWrapper uri = new UriWrapper(((RequestReader)root).GetRequestUri());
          string tag = StringUtil.GetFileName(uri.Host());
          int pos = tag.IndexOf('.');
          if (pos > 0)
            tag = tag.Substring(0, pos);
          return tag;
        }
        catch (Exception) {
        }
      }
      return "MIRORELCall";
    }

    public string BuildWsdl(OperationInfo techfeed, AnnotationSource vp) {
      // The service address is the request URL root plus '?@soap='. The response element name is
      // the service name plus 'Response'.
      string basestr = ccutil_GetLocalSchemaName();
      string xmlns = WsdlGenerator.MirorelNamespace;
      string tag = GetServiceName();
      string response = tag + "Response";

      TextBuilder rep = new TextBuilder();

      rep.AppendString("<definitions name='MelmeTro' ").AppendString("targetNamespace='").AppendString(xmlns).AppendString("' ").AppendString("xmlns:tns='").AppendString(xmlns).AppendString("' ").AppendString("xmlns:soap='").AppendString("http://schemas.xmlsoap.org/wsdl/soap/").AppendString("' ").AppendString("xmlns='").AppendString(WsdlGenerator.WsdlNamespace).AppendString("'>\r\n");

      rep.AppendString("<types>\r\n");
      IRXAXS_GenerateWSDL_Schema(rep, tag, response, techfeed.Inputs, techfeed.Outputs, vp);
      
      rep.AppendString("</types>\r\n");

      // Both messages point at elements declared in the schema: the request at the service-name
      // element, the response at the '<name>Response' element.
      IRXAXS_GenerateWSDL_Message(rep, WsdlGenerator.RequestMessageName, "tns:" + tag);
      IRXAXS_GenerateWSDL_Message(rep, WsdlGenerator.ResponseMessageName, "tns:" + response);

      IRXAXS_GenerateWSDL_PortType(rep, tag, WsdlGenerator.RequestMessageName, WsdlGenerator.ResponseMessageName);
      IRXAXS_GenerateWSDL_Bind(rep, tag);

      IRXAXS_GenerateWSDL_Service(rep, tag, techfeed.Title, basestr + "?@soap=");

      rep.AppendString("</definitions>");

      return rep.ToString();
    }

    string ccutil_GetLocalSchemaName() {
      return StringUtil.GetRequestUrlRoot() as string;
    }

    /// <summary>
    /// True when U('*') on the item yields more than one entry; the schema then keeps only the
    /// columns the item has values for.
    /// </summary>
    bool MIRORELRequestHasChilds(AnnotationSource pdu)
    {
      return pdu.U("*").GetCount() > 1;
    }

    void IRXAXS_GenerateWSDL_Bind(TextBuilder wsdl, string name) {
      // Binds the port type over SOAP HTTP in document style with literal bodies. The soapAction
      // is the target namespace, '#', and the operation name.
      wsdl.AppendString("<binding name='").AppendString(name).AppendString("Binding' ").AppendString("type='").AppendString(WsdlGenerator.TargetNamespacePrefix).AppendChar(':').AppendString(name).AppendString("PortType'>\r\n").AppendString("<soap:binding transport='").AppendString(WsdlGenerator.SoapHttpTransportUri).AppendString("'/>\r\n").AppendString("<operation name='").AppendString(name).AppendString("'>\r\n").AppendString("<soap:operation style='document' soapAction='").AppendString(WsdlGenerator.MirorelNamespace).AppendChar('#').AppendString(name).AppendString("'/>\r\n").AppendString("<input>").AppendString("<soap:body use='literal'/>").AppendString("</input>\r\n").AppendString("<output>").AppendString("<soap:body use='literal'/>").AppendString("</output>\r\n").AppendString("</operation>\r\n").AppendString("</binding>\r\n");
    }

    void IRXAXS_GenerateWSDL_Message(TextBuilder wsdl, string name, string element) {
      wsdl.AppendString("<message name='").AppendString(name).AppendString("'>\r\n").AppendString("<part name='parameters' element='").AppendString(element).AppendString("'/>\r\n").AppendString("</message>\r\n");
    }

    void IRXAXS_GenerateWSDL_PortType(TextBuilder wsdl, string name, string input, string output) {
      wsdl.AppendString("<portType name='").AppendString(name).AppendString("PortType'>\r\n").AppendString("<operation name='").AppendString(name).AppendString("'>\r\n").AppendString("<input message='").AppendString(WsdlGenerator.TargetNamespacePrefix).AppendChar(':').AppendString(input).AppendString("'/>\r\n").AppendString("<output message='").AppendString(WsdlGenerator.TargetNamespacePrefix).AppendChar(':').AppendString(output).AppendString("'/>\r\n").AppendString("</operation>\r\n").AppendString("</portType>\r\n");
    }

    void IRXAXS_GenerateWSDL_Schema(TextBuilder wsdl, string name, string request, ObjectList useattributes, ObjectList usecols, AnnotationSource pdu)
    {
      // Computed once; when true, both column loops below skip any column whose w on the item is 0
      // or throws.
      bool hasChilds = MIRORELRequestHasChilds(pdu);

      wsdl.AppendString("<schema targetNamespace='").AppendString(WsdlGenerator.MirorelNamespace).AppendString("' ").AppendString("xmlns='").AppendString(WsdlGenerator.XmlSchemaNamespace).AppendString("' ").AppendString("elementFormDefault='qualified'>\r\n");

      bool banyattr = false;

      // Any output with Separator '*' switches the whole schema to the generic MIRORELItem and
      // MIRORELAttr types.
      for (int i = 0; i < usecols.GetCount(); i++) {
        BuildOptions colinfo = (BuildOptions)usecols.Get(i);
        if (colinfo.Separator == "*") {
          banyattr = true;
        }
      }
      
      if (banyattr) {
        wsdl.AppendString("<complexType name='MIRORELAttr'>\r\n");
        wsdl.AppendString("<sequence>\r\n");
        wsdl.AppendString("<element name='Name' type='string' />\r\n");
        wsdl.AppendString("<element name='Value' type='string' minOccurs='0' maxOccurs='unbounded' />\r\n");
        wsdl.AppendString("</sequence>\r\n");
        wsdl.AppendString("</complexType>\r\n");
        wsdl.AppendString("<complexType name='MIRORELItem'>\r\n");
        wsdl.AppendString("<sequence>\r\n");
        wsdl.AppendString("<element name='Attr' type='tns:MIRORELAttr' minOccurs='0' maxOccurs='unbounded' />\r\n");
        wsdl.AppendString("</sequence>\r\n");
        wsdl.AppendString("</complexType>\r\n");
      } 
      else {
        wsdl.AppendString("<complexType name='" + request + "Item'>\r\n").AppendString("<sequence>\r\n");
        for (int i = 0; i < usecols.GetCount(); i++) {
          BuildOptions colinfo = (BuildOptions)usecols.Get(i);

          string colname = colinfo.Separator;
          int nlen = 0;
          try
          {
            nlen = pdu.w(colname);
          }
          catch (Exception)
          {
          }

          if (!hasChilds || nlen > 0) {
            string elemtype = "1";
            // A '#' after the first character marks a repeating column: the last character is
            // dropped and maxOccurs becomes unbounded. So 'tag#' yields element 'tag' occurring
            // 0..n times, and otherwise the element occurs at most once.
            if (colname.IndexOf('#') > 0) {
              colname = colname.Substring(0, colname.Length - 1);
              elemtype = "unbounded";
            }

            wsdl.AppendString("<element name='" + colname + "' type='" + GetASchmeaType(colinfo) + "' minOccurs='0' maxOccurs='" + elemtype + "' />\r\n");
          }
        }
        wsdl.AppendString("</sequence>\r\n").AppendString("</complexType>\r\n");
      }

      // The request element is named after the service and holds one optional element per input,
      // filtered by the item in the same way as the output columns.
      wsdl.AppendString("<element name='");
      wsdl.AppendString(name).AppendString("'>\r\n");

      wsdl.AppendString("<complexType><sequence>\r\n");
      for (int i = 0; i < useattributes.GetCount(); i++) {
        BuildOptions colinfo = (BuildOptions)useattributes.Get(i);

        string colname = colinfo.Separator;

        int nlen = 0;
        
        try
        {
          nlen = pdu.w(colname);
        }
        catch (Exception)
        {
        }

        if (!hasChilds || nlen > 0) {
          string elemtype = "1";
          if (colname.IndexOf('#') > 0) {
            colname = colname.Substring(0, colname.Length - 1);
            elemtype = "unbounded";
          }
          wsdl.AppendString("<element name='" + colname + "' type='" + GetASchmeaType(colinfo) + "' minOccurs='0' maxOccurs='" + elemtype + "' />\r\n");
        }
      }
      wsdl.AppendString("</sequence></complexType>\r\n");

      wsdl.AppendString("</element>\r\n");


      // The 'request' parameter receives the response name from BuildWsdl. So this declares the
      // '<name>Response' type and element as a sequence of Item elements.
      wsdl.AppendString("<complexType name='").AppendString(request).AppendString("'><sequence>\r\n");

      if (banyattr) {
        wsdl.AppendString("<element name='Item' type='tns:MIRORELItem' minOccurs='0' maxOccurs='unbounded'/>");
      }
      else {
        wsdl.AppendString("<element name='Item' type='tns:" + request + "Item' minOccurs='0' maxOccurs='unbounded'/>");
      }
      wsdl.AppendString("</sequence></complexType>\r\n");

      wsdl.AppendString("<element name='").AppendString(request).AppendString("' type='tns:").AppendString(request).AppendString("' />\r\n");

      wsdl.AppendString("</schema>\r\n");
    }

    /// <summary>
    /// Names the port '&lt;name&gt;Port', binds it to '&lt;name&gt;Binding', and puts the given
    /// title text into documentation as is.
    /// </summary>
    void IRXAXS_GenerateWSDL_Service(TextBuilder wsdl, string name, string doc, string URL)
    {
			wsdl.AppendString("<service name='").AppendString(name).AppendString("Service'>\r\n");
			wsdl.AppendString("<documentation>" ).AppendString(doc).AppendString("</documentation>\r\n");
			wsdl.AppendString("<port name='").AppendString(name).AppendString("Port' binding='").AppendString(WsdlGenerator.TargetNamespacePrefix).AppendChar(':').AppendString(name).AppendString("Binding'>\r\n");
			wsdl.AppendString("<soap:address location='").AppendString(URL).AppendString("'/>\r\n");
			wsdl.AppendString("</port>\r\n");
			wsdl.AppendString("</service>\r\n");
		}

    /// <summary>
    /// Uses a column's Filter as its schema type, falling back to 'string' when Filter is null or
    /// empty.
    /// </summary>
    string GetASchmeaType(BuildOptions useattributes) {
      return StringUtil.IsNullOrEmpty(useattributes.Filter) ? "string" : useattributes.Filter;
    }
  }
  #endregion
}

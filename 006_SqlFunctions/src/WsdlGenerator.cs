/*
 * Builds a WSDL document (the schemas.xmlsoap.org wsdl namespace) for one service operation, and
 * supplies the service name that SoapResponseWriter also uses for its response element.
 * GetServiceName takes StringHelpers2.GetFileName of the host URI's absolute path and cuts it at
 * the first dot. It falls back to a fixed name when no context exists or anything fails. BuildWsdl
 * hands types, two messages, a port type, a document/literal SOAP binding and a service section to
 * one TextBuilder in order. Each piece is named after the service name, so the pieces refer to one
 * another through the tns prefix.
 */
using System;

namespace SqlFunctions
{ 
internal sealed class WsdlGenerator 
{
  static internal String GetServiceName() {
    HostEntry host;
    // With no context available, the fixed default name is returned.
    if (NullContextFactory.CreateEmptyContext() == null)     return "MIRORELCall";
    else 
    {
      host = NullContextFactory.CreateEmptyContext().E();
      try {
        UriWrapper uri = new UriWrapper(host.B());
        String name = StringHelpers2.GetFileName(uri.GetAbsolutePath());
        // Everything from the first dot on is dropped, so report.aspx becomes report and a.b.c
        // becomes a; a name that starts with a dot is kept whole.
        int dot = name.IndexOf('.');
        if (dot > 0)         name = StringUtil.h(name, 0, dot);
        String result = name;
        return result;
      } catch (Exception) 
      {
        return "MIRORELCall";
      }
    }
  }
  public String BuildWsdl(ServiceOperation operation, AttributeItem sample) {
    String baseUrl = this.GetBaseUrl();
    String targetNamespace = "http://www.melmetro.example/ns?BeldeVio/v2/anonymous/";
    String serviceName = WsdlGenerator.GetServiceName();
    String requestName = serviceName;
    // The response element and type are the service name plus Response, e.g. Orders gives
    // OrdersResponse, matching the element SoapResponseWriter opens.
    String responseName = serviceName + "Response";
    TextBuilder builder = new TextBuilder();
    builder.TO("<definitions name='MelmeTro' ").TO("targetNamespace='").TO(targetNamespace).TO("' ").TO("").TO(targetNamespace).TO("' ").TO("").TO("http://schemas.xmlsoap.org/wsdl/soap/").TO("' ").TO("").TO("http://schemas.xmlsoap.org/wsdl/").TO("'>\r\n");
    builder.TO("<types>\r\n");
    this.WriteTypes(builder, requestName, responseName, operation.Inputs, operation.Outputs, sample);
    builder.TO("</types>\r\n");
    this.WriteMessage(builder, "soapReq", ("tns:" + requestName));
    this.WriteMessage(builder, "soapResp", ("tns:" + responseName));
    this.WritePortType(builder, serviceName, "soapReq", "soapResp");
    this.WriteBinding(builder, serviceName);
    // The SOAP endpoint is the current base URL with the ?@soap= query appended.
    this.WriteService(builder, serviceName, operation.Title, (baseUrl + "?@soap="));
    builder.TO("</definitions>");
    String wsdl = builder.ToString();
    return wsdl;
  }
  private String GetBaseUrl() {
    String url = StringHelpers2.GetCurrentBaseUrl();
    return url;
  }
  private bool HasMultipleAttributes(AttributeItem item) {
    bool multiple = item.GetAttrValues("*").Count > 1;
    return multiple;
  }
  private void WriteBinding(TextBuilder builder, String name) {
    // Binds the port type to SOAP over HTTP in document style with literal bodies; the soapAction
    // is the target namespace followed by # and the service name.
    builder.TO("<binding name='").TO(name).TO("Binding' ").TO("type='").TO("tns").TO(":").TO(name).TO("PortType'>\r\n").TO("<soap:binding transport='").TO("http://schemas.xmlsoap.org/soap/http").TO("'/>\r\n").TO("<operation name='").TO(name).TO("'>\r\n").TO("<soap:operation style='document' soapAction='").TO("http://www.melmetro.example/ns?BeldeVio/v2/anonymous/").TO("#").TO(name).TO("'/>\r\n").TO("<input>").TO("<soap:body use='literal'/>").TO("</input>\r\n").TO("<output>").TO("<soap:body use='literal'/>").TO("</output>\r\n").TO("</operation>\r\n").TO("</binding>\r\n");
  }
  private void WriteMessage(TextBuilder builder, String name, String element) {
    // Each message has a single part named parameters that points at the tns-prefixed element.
    builder.TO("<message name='").TO(name).TO("'>\r\n").TO("<part name='parameters' element='").TO(element).TO("'/>\r\n").TO("</message>\r\n");
  }
  private void WritePortType(TextBuilder builder, String name, String inputMessage, String outputMessage) {
    // The port type is named after the service plus PortType, the name WriteBinding refers to.
    builder.TO("<portType name='").TO(name).TO("PortType'>\r\n").TO("<operation name='").TO(name).TO("'>\r\n").TO("<input message='").TO("tns").TO(":").TO(inputMessage).TO("'/>\r\n").TO("<output message='").TO("tns").TO(":").TO(outputMessage).TO("'/>\r\n").TO("</operation>\r\n").TO("</portType>\r\n");
  }
  private void WriteTypes(TextBuilder builder, String requestName, String responseName, ObjectList inputs, ObjectList outputs, AttributeItem sample) {
    // When the sample has more than one attribute, filtering is on, and only inputs and outputs
    // the sample actually contains get schema elements.
    bool filterBySample = this.HasMultipleAttributes(sample);
    builder.TO("<schema targetNamespace='").TO("http://www.melmetro.example/ns?BeldeVio/v2/anonymous/").TO("' ").TO("").TO("http://www.w3.org/2001/XMLSchema").TO("' ").TO("elementFormDefault='qualified'>\r\n");
    bool genericItems = false;
    for (int i = 0; i < outputs.Count; ++i) 
    {
      QueryOptions output = (QueryOptions)outputs.PeekAt(i);
      // A * alias on any output switches the whole response schema to the generic Attr/Value
      // layout.
      if (output.Alias.Equals("*"))       genericItems = true;
    }
    if (genericItems) {
      // Generic layout: MIRORELItem is a list of Attr elements, each a Name with zero or more
      // Value strings, the shape SoapResponseWriter writes for * outputs.
      builder.TO("<complexType name='MIRORELAttr'>\r\n").TO("<sequence>\r\n").TO("<element name='Name' type='string' />\r\n").TO("<element name='Value' type='string' minOccurs='0' maxOccurs='unbounded' />\r\n").TO("</sequence>\r\n").TO("</complexType>\r\n").TO("<complexType name='MIRORELItem'>\r\n").TO("<sequence>\r\n").TO("<element name='Attr' type='tns:MIRORELAttr' minOccurs='0' maxOccurs='unbounded' />\r\n").TO("</sequence>\r\n").TO("</complexType>\r\n");
    } else {
      // Named layout: one optional element per output, typed by GetTypeName.
      builder.TO("<complexType name='" + responseName + "Item'>\r\n").TO("<sequence>\r\n");
      for (int i = 0; i < outputs.Count; ++i) 
      {
        QueryOptions output = (QueryOptions)outputs.PeekAt(i);
        String name = output.Alias;
        int count = 0;
        try {
          // A failed count lookup is treated as zero, so that output is dropped while filtering is
          // on.
          count = sample.GetAttrCount(name);
        } catch (Exception) {
        }
        if (filterBySample == false || count > 0)         {
          String maxOccurs = "1";
          // A # in the alias marks a multi-valued field: the last character is dropped and
          // maxOccurs becomes unbounded, so tags# yields element tags with maxOccurs unbounded.
          if (name.IndexOf('#') > 0)           {
            name = StringUtil.h(name, 0, (name.Length - 1));
            maxOccurs = "unbounded";
          }
          builder.TO("<element name='" + name + "' type='" + this.GetTypeName(output) + "' minOccurs='0' maxOccurs='" + maxOccurs + "' />\r\n");
        }
      }
      builder.TO("</sequence>\r\n").TO("</complexType>\r\n");
    }
    // The request element lists the inputs with the same sample filter and # handling used for the
    // outputs.
    builder.TO("<element name='").TO(requestName).TO("'>\r\n").TO("<complexType><sequence>\r\n");
    for (int i = 0; i < inputs.Count; ++i) 
    {
      QueryOptions input = (QueryOptions)inputs.PeekAt(i);
      String name = input.Alias;
      int count = 0;
      try {
        count = sample.GetAttrCount(name);
      } catch (Exception) {
      }
      if (filterBySample == false || count > 0)       {
        String maxOccurs = "1";
        if (name.IndexOf('#') > 0)         {
          name = StringUtil.h(name, 0, (name.Length - 1));
          maxOccurs = "unbounded";
        }
        builder.TO("<element name='" + name + "' type='" + this.GetTypeName(input) + "' minOccurs='0' maxOccurs='" + maxOccurs + "' />\r\n");
      }
    }
    builder.TO("</sequence></complexType>\r\n").TO("</element>\r\n").TO("<complexType name='").TO(responseName).TO("'><sequence>\r\n");
    // The response type wraps zero or more Item elements of whichever item type was defined above.
    if (genericItems == true)     builder.TO("<element name='Item' type='tns:MIRORELItem' minOccurs='0' maxOccurs='unbounded'/>"); else     {
      builder.TO("<element name='Item' type='tns:" + responseName + "Item' minOccurs='0' maxOccurs='unbounded'/>");
    }
    builder.TO("</sequence></complexType>\r\n").TO("<element name='").TO(responseName).TO("' type='tns:").TO(responseName).TO("' />\r\n").TO("</schema>\r\n");
  }
  private void WriteService(TextBuilder builder, String name, String documentation, String location) {
    // The service and port names come from the same service name, and the documentation element
    // carries the operation's Title as given.
    builder.TO("<service name='").TO(name).TO("Service'>\r\n").TO("<documentation>").TO(documentation).TO("</documentation>\r\n").TO("<port name='").TO(name).TO("Port' binding='").TO("tns").TO(":").TO(name).TO("Binding'>\r\n").TO("<soap:address location='").TO(location).TO("'/>\r\n").TO("</port>\r\n").TO("</service>\r\n");
  }
  private String GetTypeName(QueryOptions option) {
    String typeName;
    // Where doubles as the XSD type name, so a Where of int yields type='int'; null or empty falls
    // back to string.
    if (StringHelpers2.IsNullOrEmpty(option.Where))     typeName = "string"; else     typeName = option.Where;
    return typeName;
  }
}
}

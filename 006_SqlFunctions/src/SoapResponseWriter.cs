/*
 * Collects result items and renders them as a SOAP envelope (the schemas.xmlsoap.org envelope
 * namespace) sent to the request's output stream. ApplySchema stores a deep clone of each item it
 * receives. Initialize picks the ServiceOperation whose Outputs decide how each item is laid out,
 * and SetError switches the body to a fault. WriteResponse builds the whole envelope in the buffer
 * in one pass and then hands the bytes to the output stream. Initialize must run before
 * WriteResponse renders items, because WriteItem reads operation.Outputs.
 */
using System;

namespace SqlFunctions
{ 
internal sealed class SoapResponseWriter : FeedWriterBase, ISchemaApplier {
  ObjectList items = new ObjectList();
  TextBuilder buffer = new TextBuilder();
  NamespaceDeclaration namespaceDeclaration = new NamespaceDeclaration();
  ExtraInfoMap extraInfo = new ExtraInfoMap();
  private void WriteStartElement(String name) {
    this.buffer.TO('<').TO(name).TO(">").TO("http://www.melmetro.example/ns?BeldeVio/v2/anonymous/").TO("'>");
  }
  private void WriteEnvelopeStart(RequestContext context) {
    this.buffer.TO("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
    this.buffer.TO("<soap:Envelope xmlns:soap='").TO("http://schemas.xmlsoap.org/soap/envelope/").TO("'>").TO("<soap:Body>");
  }
  private void WriteEndElement(String name) {
    this.buffer.TO("</").TO(name).TO(">");
  }
  private void WriteEnvelopeEnd() {
    this.buffer.TO("</soap:Body></soap:Envelope>");
  }
  ServiceOperation operation = null;
  NamedException error = null;
  public AttributeItem requestContext = null;
  public void ApplySchema(RequestContext context, AttributeItem item) {
    AttributeItem copy = AttributeItem.DeepClone(item, false);
    items.Add(copy);
  }
  public void WriteResponse(RequestContext context) {
    this.WriteEnvelopeStart(context);
    // A recorded error replaces the response element with a fault, and the collected items are
    // then not written.
    if (this.error  == null) {
      String responseName = WsdlGenerator.GetServiceName() + "Response";
      this.WriteStartElement(responseName);
      
      for (int i = 0; i < items.Count; ++i) 
      {
        AttributeItem item = (AttributeItem)items.PeekAt(i);
        this.WriteItem(item);
      }
      this.WriteEndElement(responseName);
    } else {
      this.WriteFault();
    }
    this.WriteEnvelopeEnd();
    this.WriteOutput(context);
  }
  private void WriteOutput(RequestContext context) {
    try {
      // The envelope stays in the buffer until this point, so nothing reaches the stream unless
      // rendering finished.
      byte[] data = ByteConverter.J(this.buffer.ToString());
      StreamWrapper output = context.outputStream;
      // With no output stream the response is discarded without error.
      if (output != null) 
      {
        output.Write(data);
        output.Flush();
      }
    } catch (Exception ex) {
      // Any write failure is rethrown as a NamedException, with ErrorFormatter.k applied to the
      // cause and appended to the message.
      throw new NamedException("mirorel:soap_repsonse", ("Unable to write SOAP to the response.The write failed because of the following error." + ErrorFormatter.k(ex)));
    }
  }
  public void SetError(RequestContext context, NamedException error) {
    this.error  = error;
  }
  private void WriteItem(AttributeItem item) {
    this.buffer.TO("<Item>");
    ObjectList names = item.GetAttrValues("*");
    // Sorting the names gives the Attr elements a stable order from one response to the next.
    if (names.Count > 0)     names.Sort();
    // The generic Attr/Name/Value layout is used when Outputs is null or its only entry has the
    // alias *. Otherwise only the listed outputs are written, as elements named after them.
    bool allAttributes = this.operation.Outputs == null || this.operation.Outputs.GetCount() == 1 && ((QueryOptions)this.operation.Outputs.PeekAt(0)).Alias.Equals("*");
    if (allAttributes) {
      
      for (int i = 0; i < names.Count; ++i) 
      {
        this.buffer.TO("<Attr>").TO("<Name");
        String name = (String)names.PeekAt(i);
        int colon = name.IndexOf(':');
        // A prefixed name such as dc:creator gets an xmlns declaration on its Name element. It
        // uses the item's mapped URI for that prefix, or a fixed default when none is mapped.
        if (colon > 0)         {
          String prefix = StringUtil.h(name, 0, colon);
          String uri = item.GetMappedAttr(prefix);
          if (uri == null)           uri = "http://backend.userland.com/rss2";
          this.buffer.TO(" xmlns:").TO(prefix).TO("='").TO(uri).TO("'");
        }
        this.buffer.TO(">").TO(name).TO("</Name>");
        
        // Values are 1-based, and each is XML-encoded into its own Value element.
        for (int j = 1; j <= item.GetAttrCount(name); ++j) 
        {
          String value = StringHelpers2.EncodeXml(item.GetAttrAt(name, j));
          this.buffer.TO("<Value>").TO(value).TO("</Value>");
        }
        this.buffer.TO("</Attr>");
      }
    } else {
      
      for (int i = 0; i < this.operation.Outputs.Count; ++i) 
      {
        QueryOptions output = (QueryOptions)this.operation.Outputs.PeekAt(i);
        // Top takes precedence over Alias as the element name, and a trailing # (the multi-valued
        // marker in the WSDL) is dropped, so tags# becomes tags.
        String name = output.Top;
        if (name == null || name.Length == 0)         name = output.Alias;
        if (name.EndsWith("#"))         name = StringUtil.h(name, 0, (name.Length - 1));
        
        // Lookups use the lowercased name while the element keeps the original case: output Title
        // reads attribute title but is written inside Title tags.
        for (int j = 1; j <= item.GetAttrCount(name.ToLower()); ++j) 
        {
          String value = StringHelpers2.EncodeXml(item.GetAttrAt(name.ToLower(), j));
          this.buffer.TO("<").TO(name).TO(">").TO(value).TO("</").TO(name).TO(">");
        }
      }
    }
    this.buffer.TO("</Item>");
  }
  private void WriteFault() {
    String faultCode = "soap:Server";
    // Only a category of soap:Client or Client produces a client fault; every other category is
    // reported as soap:Server.
    if (StringHelpers2.AreEqual("soap:Client", this.error.GetCategory()) || StringHelpers2.AreEqual("Client", this.error.GetCategory()))       faultCode = "soap:Client";
    this.buffer.TO("<soap:Fault>").TO("<faultcode>").TO(faultCode).TO("</faultcode>").TO("<faultstring>").TO(StringHelpers2.EncodeXml(ErrorFormatter.k(this.error))).TO("</faultstring>").TO("<detail>").TO(StringHelpers2.EncodeXml(this.error.ToString())).TO("</detail>").TO("</soap:Fault>");
  }
  public void Initialize(RequestContext context) {
    // The input item is captured on the first call only; later calls keep it.
    if (requestContext == null) {
      this.requestContext = context.GetInputAt();
    }
    // When axn.g() is positive the operation comes from the ScriptElement returned by axn.n();
    // otherwise the _opname input is looked up through L.l. If neither produces one, operation
    // keeps its previous value.
    if (context.response.axn.g() > 0) {
      ScriptElement script = (ScriptElement)context.response.axn.n();
      if (script != null) {
        this.operation = script.GetInfo();
      }
    } else {
      String operationName = this.requestContext.FindFirstValue("_opname", false);
      if (operationName != null) {
        this.operation = (ServiceOperation)context.response.L.l(operationName);
      }
    }
  }
}
}

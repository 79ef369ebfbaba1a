/*
 * Builds the SOAP response for a feed call by buffering output records and writing one envelope at
 * the end. The feed drives it through its interfaces: SetResponseHeaders picks the OperationInfo,
 * WriteEntry buffers each record, and WriteError records a fault. CompleteWriting then writes
 * either the buffered records or a soap:Fault, not both. The chosen OperationInfo decides whether
 * records are written as generic Name/Value attribute lists or as one element per declared output,
 * like the two item shapes WsdlGenerator describes.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Web;

using MelmeTro;

namespace Ciphers
{
  #region SOAP XML Emitter
  internal sealed class SoapResponseWriter : IFeedHandler, IMetadataHandler
  {
    internal const string SoapEnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

    /// <summary>
    /// Records are held here until CompleteWriting; nothing is written before then.
    /// </summary>
    private ObjectList elem_records;
    /// <summary>
    /// Accumulates the whole envelope text, which is encoded and written in a single step.
    /// </summary>
    private TextBuilder out_item_attrs;
    private XmlNamespaceDeclaration wsdl;
    private ArgumentTable current_value;
    public AnnotationSource Request;
    /// <summary>
    /// Carries the chosen OperationInfo in Info and the fault, if any, in Error.
    /// </summary>
    private BitBuffer.ErrorState out_record;

    public SoapResponseWriter()
    {
      out_record = new BitBuffer.ErrorState();
      elem_records = new ObjectList();
      out_item_attrs = new TextBuilder();
      wsdl = new XmlNamespaceDeclaration();
      current_value = new ArgumentTable();
      out_record.Info = null;
      Request = null;
    }

    void MIROREL_WSDL_FlushRecordElementStart(string resname) {
      out_item_attrs.AppendChar('<').AppendString(resname).AppendString("").AppendString("http://www.melmetro.com/ns?BeldeVio/v2/anonymous/").AppendString("'>");
    }

    void MIROREL_WSDL_FlushSoapStart(FeedContext cm) {
      out_item_attrs.AppendString("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
      out_item_attrs.AppendString("<soap:Envelope xmlns:soap='").AppendString(SoapEnvelopeNamespace).AppendString("'>").AppendString("<soap:Body>");
    }

    void MIROREL_WSDL_FlushRecordElementEnd(string resname) {
      out_item_attrs.AppendString("</").AppendString(resname).AppendString(">");
    }

    void MIROREL_WSDL_FlushSoapEnd() {
      out_item_attrs.AppendString("</soap:Body></soap:Envelope>");
    }

    public void AddResult(FeedContext cm, AnnotationSource record) {
      elem_records.Add(AnnotationSource.Y(record, false));
    }

    public void WriteResponse(FeedContext cm) {
      MIROREL_WSDL_FlushSoapStart(cm);

      // A recorded fault replaces the response element and every buffered record.
      if (out_record.Error == null) {
        string resname = WsdlGenerator.GetServiceName() + "Response";
        MIROREL_WSDL_FlushRecordElementStart(resname);

        for (int i = 0; i < elem_records.GetCount(); i++) {
          FlushResultObject((AnnotationSource)elem_records.Get(i));
        }

        MIROREL_WSDL_FlushRecordElementEnd(resname);
      }
      else {
        MIRORELRequest_FlushError();
      }

      MIROREL_WSDL_FlushSoapEnd();
      MIROREL_WSDL_FlushToResponse(cm);
    }

    void MIROREL_WSDL_FlushToResponse(FeedContext cm) {
      try {
        // If the context has no content stream, the text is built but not written. Any encode or
        // write error is wrapped in a MIRORELException.
        byte[] data = Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(out_item_attrs.ToString());
        StreamWrapper content = (StreamWrapper)cm.Content;
        if (content != null) {
          content.Write(data);
          content.Finish();
        }
      }
      catch (Exception e) {
        throw new MIRORELException("mirorel:soap_repsonse", "Unable to write SOAP to the response.The write failed because of the following error." + CodecException.GetMessage(e));
      }
    }

    public void SetFault(FeedContext cm, MIRORELException e) {
      out_record.Error = e;
    }

    void FlushResultObject(AnnotationSource record) {
      out_item_attrs.AppendString("<Item>");

      ObjectList attrs = record.U("*");
      if (attrs.GetCount() > 0) {
        attrs.Sort();
      }

      OperationInfo op = out_record.Info;
      // && binds tighter than ||, so the generic layout is used when there is no operation or
      // output list, or when the only output is '*'. With two outputs, one of them '*', the named
      // branch is used.
      if (op == null || op.Outputs == null || op.Outputs.GetCount() == 1 && ((BuildOptions)op.Outputs.Get(0)).Separator == "*") {
        for (int j = 0; j < attrs.GetCount(); j++) {
          out_item_attrs.AppendString("<Attr>").AppendString("<Name");

          string result_resname = (string)attrs.Get(j);
          int nsi = result_resname.IndexOf(':');
          // A prefixed name such as 'dc:creator' declares xmlns:dc on its Name element, using the
          // record's own 'dc' attribute as the URL or a fixed fallback. A name with ':' at index 0
          // gets no declaration.
          if (nsi > 0) {
            string ns = result_resname.Substring(0, nsi);
            string ns_url = record.GetAttrOrNull(ns);
            if (ns_url == null)
              ns_url = "http://backend.userland.com/rss2";

            out_item_attrs.AppendString(" xmlns:").AppendString(ns).AppendString("='").AppendString(ns_url).AppendString("'");
          }
          out_item_attrs.AppendString(">").AppendString(result_resname).AppendString("</Name>");

          for (int i = 1; i <= record.w(result_resname); i++) {
            string val = StringUtil.EscapeXml(record.Q(result_resname, i));
            out_item_attrs.AppendString("<Value>").AppendString(val).AppendString("</Value>");
          }
          out_item_attrs.AppendString("</Attr>");
        }
      }
      else {
        for (int i = 0; i < op.Outputs.GetCount(); i++) {
          BuildOptions resowner = (BuildOptions)op.Outputs.Get(i);

          // The element name is Encoding, or Separator when Encoding is empty, with one trailing
          // '#' removed. For example, 'tag#' writes each value as <tag>value</tag>.
          string result_resname = resowner.Encoding;
          if (result_resname == null || result_resname.Length == 0)
            result_resname = resowner.Separator;

          if (result_resname.EndsWith("#"))
            result_resname = result_resname.Substring(0, result_resname.Length - 1);

          for (int j = 1; j <= record.w(CsvWriter.TransformValue<string>(result_resname, 470, 460)); j++) {
            string val = StringUtil.EscapeXml(record.Q(CsvWriter.TransformValue<string>(result_resname, 842, 848), j));

            out_item_attrs.AppendString("<").AppendString(result_resname).AppendString(">").AppendString(val).AppendString("</").AppendString(result_resname).AppendString(">");
          }
        }
      }

      out_item_attrs.AppendString("</Item>");
    }

    void MIRORELRequest_FlushError() {
      // The fault code defaults to soap:Server and switches to soap:Client when either error text
      // lookup returns 'soap:Client' or 'Client'. The fault string is the escaped message, and the
      // detail is the escaped full exception text.
      string errcode = "soap:Server";
      if (StringUtil.EqualsOrBothNull("soap:Client", LibraryResolver.ImportEntry.GetErrorText<MIRORELException>(out_record.Error, (char)979, 928)) ||
        StringUtil.EqualsOrBothNull("Client", LibraryResolver.ImportEntry.GetErrorText<MIRORELException>(out_record.Error, (char)555, 600)))
        errcode = "soap:Client";

      out_item_attrs.AppendString("<soap:Fault>").AppendString("<faultcode>").AppendString(errcode).AppendString("</faultcode>").AppendString("<faultstring>").AppendString(StringUtil.EscapeXml(CodecException.GetMessage(out_record.Error))).AppendString("</faultstring>").AppendString("<detail>").AppendString(StringUtil.EscapeXml(out_record.Error.ToString())).AppendString("</detail>").AppendString("</soap:Fault>");
    }

    public void ResolveOperation(FeedContext cm) {
      // Request is taken from the context only when it is still null; a value set earlier is kept.
      if (Request == null) {
        Request = cm.PeekItem();
      }

      // The operation comes from the top node of the output stack when the stack is non-empty.
      // Otherwise the string Request.fd gives for '_opname', when not null, is looked up with
      // Parameters.x. If neither path sets Info, records fall back to the generic layout.
      if (cm.OutputOptions.NodeStack.Size() > 0) {
        ODataSessionInfo pin = (ODataSessionInfo)cm.OutputOptions.NodeStack.Peek();
        if (pin != null)
          out_record.Info = (OperationInfo)pin.Y();
      }
      else {
        string prefer_op = Request.fd("_opname", false);
        if (prefer_op != null)
          out_record.Info = (OperationInfo)cm.OutputOptions.Parameters.x(prefer_op);
      }
    }
    void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
    {
        AddResult(context, item);
    }

    void IFeedHandler.SetResponseHeaders(FeedContext context)
    {
        ResolveOperation(context);
    }

    void IFeedHandler.WriteError(FeedContext context, MelmeTro.MIRORELException exception)
    {
        SetFault(context, exception);
    }

    void IFeedHandler.CompleteWriting(FeedContext context)
    {
        WriteResponse(context);
    }
  }
  #endregion
}

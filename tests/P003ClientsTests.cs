using System;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>003's SOAP client over the HTTP engine ClientBase, against an HttpListener on 127.0.0.1; the PGP processor's
  /// Progress-event streams (002 NameValidator and BufferedWriteStream, which 003 S2kReadStream and S2kWriteStream repeat).</summary>
  public class P003ClientsTests
  {
    /// <summary>Answers each POST with the reply given; keeps the SOAPAction, content type and envelope of the last request.</summary>
    private sealed class SoapServer : IDisposable
    {
      private readonly HttpListener listener = new HttpListener();
      public readonly string Url;
      public string Action, ContentType, Body;

      public SoapServer(int status, string reply)
      {
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/soap/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        new System.Threading.Thread(() =>
        {
          while (listener.IsListening)
          {
            HttpListenerContext c;
            try { c = listener.GetContext(); } catch { return; }
            Action = c.Request.Headers["SOAPAction"];
            ContentType = c.Request.ContentType;
            using (var reader = new StreamReader(c.Request.InputStream)) Body = reader.ReadToEnd();
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            c.Response.StatusCode = status;
            c.Response.ContentType = "text/xml; charset=utf-8";
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
          }
        }) { IsBackground = true }.Start();
      }

      public void Dispose() { listener.Close(); }
    }

    private static Asn1Codec.SoapClient Client(string url)
    {
      var soap = new Asn1Codec.SoapClient(null, new object());
      soap.hR(url);
      soap.SetMethodUri("urn:calc");
      soap.SetMethodName("Add");
      soap.AddParameter("a", "2");
      soap.AddParameter("b", "3");
      return soap;
    }

    [Fact]
    public void SoapClientCallsAnOperationAndReadsItsResult()
    {
      const string reply = "<?xml version=\"1.0\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
        + "<m:AddResponse xmlns:m=\"urn:calc\"><sum>5</sum></m:AddResponse></s:Body></s:Envelope>";
      using (var server = new SoapServer(200, reply))
      {
        var soap = Client(server.Url);
        soap.Execute();
        Assert.Equal("urn:calc#Add", server.Action);
        Assert.StartsWith("text/xml", server.ContentType);
        var envelope = new System.Xml.XmlDocument();
        envelope.LoadXml(server.Body);
        var ns = new System.Xml.XmlNamespaceManager(envelope.NameTable);
        ns.AddNamespace("e", "http://schemas.xmlsoap.org/soap/envelope/");
        ns.AddNamespace("c", "urn:calc");
        Assert.Equal("3", envelope.SelectSingleNode("/e:Envelope/e:Body/c:Add/b", ns).InnerText);
        Assert.Equal("5", soap.GetParameterValue("sum"));
      }
    }

    [Fact]
    public void SoapClientReportsAFaultAsItsError()
    {
      const string fault = "<?xml version=\"1.0\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault>"
        + "<faultcode>s:Client</faultcode><faultstring>No such operand</faultstring></s:Fault></s:Body></s:Envelope>";
      using (var server = new SoapServer(500, fault))
      {
        var soap = Client(server.Url);
        var error = Assert.Throws<Asn1Codec.OpmlException>(() => soap.Execute());
        Assert.Equal(Asn1Codec.SoapClient.SoapFaultError, error.GetCode());
        Assert.Equal("s:Client", soap.GetFaultCode());
        Assert.Equal("No such operand", soap.GetFaultString());
      }
    }

    /// <summary>Hands the message in on the first read event and keeps what each write event carries.</summary>
    private sealed class Progress : Asn1Codec.IPgpEventSink
    {
      public Asn1Codec.PgpProcessor Pgp;
      public byte[] Input;
      public readonly MemoryStream Output = new MemoryStream();
      public void OnBytesProcessed(long bytes, int percent, int direction, bool[] cancel)
      {
        if (direction == 1) { Pgp.SetInputMessage(Input ?? new byte[0]); Input = null; }
        if (direction == 2) { byte[] chunk = Pgp.GetOutputMessage(); Output.Write(chunk, 0, chunk.Length); }
      }
      public void OnItemNotified(int id, string data) { }
      public void OnFilesExtracting(string name, string type, string[] files) { }
      public void OnPasswordRequired(string name, string type) { }
      public void OnArchiveSaving(string name, string property, string path) { }
      public void OnErrorReported(string keyId, int result) { }
      public void OnEntryCompleted(string name) { }
    }

    [Fact]
    public void PgpProcessorReadsAndWritesThroughTheProgressEvent()
    {
      var progress = new Progress { Input = Encoding.UTF8.GetBytes("sent by events") };
      var pgp = progress.Pgp = new Asn1Codec.PgpProcessor(progress, new object());
      pgp.SetDefaultKeyId("pw");
      pgp.QueryProperty("ReadFromProgressEvent=true");
      pgp.QueryProperty("WriteToProgressEvent=true");
      pgp.Encode();
      Assert.Null(progress.Input);
      var reader = new Asn1Codec.PgpProcessor(null, new object());
      reader.SetDefaultKeyId("pw");
      reader.SetInputMessage(progress.Output.ToArray());
      reader.DecodeMessage();
      Assert.Equal("sent by events", Encoding.UTF8.GetString(reader.GetOutputMessage()));
    }
  }
}

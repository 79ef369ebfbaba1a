using System;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>003's SOAP client over the HTTP engine ClientBase, against an HttpListener on 127.0.0.1.</summary>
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
  }
}

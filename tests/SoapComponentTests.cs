using System;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>002's SOAP component DataConnection over its engine, 003's SoapClient, against an HttpListener on 127.0.0.1.
  /// The component's accessor names are the first commit's: SetKeyStoreDescription sets the URL, SetCertificateData the
  /// method URI, SetCertificatePassword the method name, SetRequestField adds a parameter, DisposeRequest sends the request,
  /// GetRequestResult reads a returned value by name, GetClientCertificateSerial the first one, GetRefreshToken the fault string;
  /// IsRequestReady moves to an XPath, GetResponseStatus reads the text there.</summary>
  public class SoapComponentTests
  {
    private sealed class Server : IDisposable
    {
      private readonly HttpListener listener = new HttpListener();
      public readonly string Url;
      public string Action, Body;

      public Server(int status, string reply)
      {
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/soap/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        listener.BeginGetContext(ar =>
        {
          var c = listener.EndGetContext(ar);
          Action = c.Request.Headers["SOAPAction"];
          using (var reader = new StreamReader(c.Request.InputStream)) Body = reader.ReadToEnd();
          byte[] bytes = Encoding.UTF8.GetBytes(reply);
          c.Response.StatusCode = status;
          c.Response.ContentType = "text/xml; charset=utf-8";
          c.Response.OutputStream.Write(bytes, 0, bytes.Length);
          c.Response.Close();
        }, null);
      }

      public void Dispose() { listener.Close(); }
    }

    private static Asn1Codec.DataConnection Component(string url)
    {
      var soap = new Asn1Codec.DataConnection();
      soap.SetKeyStoreDescription(url);
      soap.SetCertificateData("urn:calc");
      soap.SetCertificatePassword("Add");
      soap.SetRequestField("a", "2");
      soap.SetRequestField("b", "3");
      return soap;
    }

    [Fact]
    public void ComponentCallsAMethodAndReadsItsResult()
    {
      const string reply = "<?xml version=\"1.0\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
        + "<m:AddResponse xmlns:m=\"urn:calc\"><sum>5</sum><note>odd</note></m:AddResponse></s:Body></s:Envelope>";
      using (var server = new Server(200, reply))
      {
        var soap = Component(server.Url);
        soap.DisposeRequest();
        Assert.Equal("urn:calc#Add", server.Action);
        var envelope = new System.Xml.XmlDocument();
        envelope.LoadXml(server.Body);
        var ns = new System.Xml.XmlNamespaceManager(envelope.NameTable);
        ns.AddNamespace("e", "http://schemas.xmlsoap.org/soap/envelope/");
        ns.AddNamespace("c", "urn:calc");
        Assert.Equal("2", envelope.SelectSingleNode("/e:Envelope/e:Body/c:Add/a", ns).InnerText);
        Assert.Equal("odd", soap.GetRequestResult("note"));
        Assert.Equal("5", soap.GetClientCertificateSerial());
        Assert.True(soap.IsRequestReady("/Envelope/Body/AddResponse/note"));
        Assert.Equal("odd", soap.GetResponseStatus());
      }
    }

    [Fact]
    public void ComponentReportsAFaultThroughItsWrapper()
    {
      const string fault = "<?xml version=\"1.0\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault>"
        + "<faultcode>s:Client</faultcode><faultstring>No such operand</faultstring></s:Fault></s:Body></s:Envelope>";
      using (var server = new Server(500, fault))
      {
        var soap = Component(server.Url);
        var error = Assert.Throws<Asn1Codec.AgentWrapperException>(() => soap.DisposeRequest());
        Assert.Equal(Asn1Codec.SoapClient.SoapFaultError, error.GetErrorCode());
        Assert.Equal("No such operand", soap.GetRefreshToken());
      }
    }
  }
}

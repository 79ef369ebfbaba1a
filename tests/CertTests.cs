using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Asn1Codec;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// Certificates the runtime holds (Asn1Codec.CertificateHolder, named Certificate by the TCP
  /// control): a TLS client connection of the feed fetcher's HTTP client with a client certificate.
  /// </summary>
  public class CertTests
  {
    private const string Password = "cert-pw";

    /// <summary>A self-signed RSA certificate with its key, as PFX bytes.</summary>
    private static byte[] MakePfx(string subject)
    {
      SecureRandom random = new SecureRandom();
      RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
      generator.Init(new KeyGenerationParameters(random, 2048));
      AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
      X509V3CertificateGenerator builder = new X509V3CertificateGenerator();
      X509Name name = new X509Name("CN=" + subject);
      builder.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
      builder.SetIssuerDN(name);
      builder.SetSubjectDN(name);
      builder.SetNotBefore(DateTime.UtcNow.AddDays(-1));
      builder.SetNotAfter(DateTime.UtcNow.AddDays(1));
      builder.SetPublicKey(pair.Public);
      Org.BouncyCastle.X509.X509Certificate certificate = builder.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));
      Pkcs12Store store = new Pkcs12StoreBuilder().Build();
      store.SetKeyEntry(subject, new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(certificate) });
      MemoryStream output = new MemoryStream();
      store.Save(output, Password.ToCharArray(), random);
      return output.ToArray();
    }

    /// <summary>
    /// An HTTPS server on 127.0.0.1 that asks for a client certificate and answers "hello" and the
    /// certificate's name, handing that name to seen.
    /// </summary>
    private static Thread StartServer(X509Certificate2 serverCertificate, TcpListener listener, Action<string> seen)
    {
      Thread server = new Thread(() =>
      {
        string seenClient = null;
        try
        {
          using (TcpClient client = listener.AcceptTcpClient())
          using (SslStream ssl = new SslStream(client.GetStream(), false, (s, c, ch, e) => c != null))
          {
            ssl.AuthenticateAsServer(serverCertificate, true, SslProtocols.Tls12, false);
            seenClient = ssl.RemoteCertificate == null ? null : new X509Certificate2(ssl.RemoteCertificate).GetNameInfo(X509NameType.SimpleName, false);
            seen(seenClient);
            StreamReader reader = new StreamReader(ssl, Encoding.ASCII);
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            byte[] body = Encoding.ASCII.GetBytes("hello " + seenClient);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            ssl.Write(head);
            ssl.Write(body);
            ssl.Flush();
          }
        }
        catch (Exception)
        {
          // the client gave up the handshake
        }
      });
      server.IsBackground = true;
      server.Start();
      return server;
    }

    [Fact]
    public void HttpsGetSendsTheClientCertificateFromAPfxStore()
    {
      X509Certificate2 serverCertificate = new X509Certificate2(MakePfx("localhost"), Password, X509KeyStorageFlags.Exportable);
      byte[] clientPfx = MakePfx("melmetro-client");
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      string seenClient = null;
      Thread server = StartServer(serverCertificate, listener, name => seenClient = name);

      ObjectPair http = new ObjectPair(null, new object());
      http.nn(20);
      http.nk(3072);
      // The client's own certificate comes from a PFX store ("*": its first certificate); the server's is pinned.
      http.SetSslCertificate(new Certificate(3, clientPfx, Password, "*"));
      http.SetClientCertificate(new Certificate(serverCertificate.RawData));
      http.U("https://localhost:" + port + "/");
      server.Join(20000);
      listener.Stop();

      Assert.Equal("melmetro-client", seenClient);
      Assert.Equal("HTTP/1.1 200 OK", http.Yk());
      Assert.Equal("hello melmetro-client", Encoding.ASCII.GetString(http.Yp()));
    }

    [Fact]
    public void HttpsGetRefusesAServerCertificateThatIsNeitherTrustedNorPinned()
    {
      X509Certificate2 serverCertificate = new X509Certificate2(MakePfx("localhost"), Password, X509KeyStorageFlags.Exportable);
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      Thread server = StartServer(serverCertificate, listener, name => { });

      ObjectPair http = new ObjectPair(null, new object());
      http.nn(20);
      http.nk(3072);
      http.SetSslCertificate(new Certificate(3, MakePfx("melmetro-client"), Password, "*"));
      Exception error = Record.Exception(() => http.U("https://localhost:" + port + "/"));
      server.Join(20000);
      listener.Stop();

      Assert.IsType<MimeCodecException>(error);
      Assert.Contains("SSL handshake failed", error.Message);
    }
  }
}

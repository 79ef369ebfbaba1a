using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The XML writers of Asn1Codec on XmlParser: canonicalization (XmlTransform over the transform pipe
  /// and XmlPrettyWriter).
  /// </summary>
  public class XmlSecTests
  {
    [Fact]
    public void TransformWritesCanonicalXml()
    {
      var t = new Asn1Codec.XmlTransform(null, new object());
      var output = new Asn1Codec.ByteBuffer3();
      t.RunTransform("<?xml version=\"1.0\"?>\n<a  z='2' b=\"1\"><!-- c --><c/>x &amp; y</a>", "C14N", "", "", output);
      Assert.Equal("<a b=\"1\" z=\"2\"><c></c>x &amp; y</a>", output.o());
    }

    const string Doc = "<doc id=\"d\"><item n=\"1\">one</item><item n=\"2\"/></doc>";

    static Asn1Codec.SignatureGenerator Reference(string signatureXml)
    {
      var gen = new Asn1Codec.SignatureGenerator();
      if (signatureXml != null)
      {
        gen.SignatureXml.x(signatureXml);
        gen.GenerateSignature(null, new Asn1Codec.CertificateHolder());
      }
      else
      {
        gen.SignatureMethodText.x("RSA-SHA256");
        gen.References.Add(new Asn1Codec.SignatureInfoBuilder("/", "", "SHA256", "", "ENVELOPED"));
      }
      return gen;
    }

    [Fact]
    public void EnvelopedRsaSha256SignatureVerifiesWithSignedXml()
    {
      // The digest (DigestProcessor over the reference's pipe), the ds:Signature (SignatureGenerator)
      // and the canonical SignedInfo (TransformPipe), signed by the RSA component.
      var gen = Reference(null);
      var digester = new Asn1Codec.DigestProcessor();
      digester.GetLength(Doc);
      digester.CalculateDigests(gen, false, false);
      gen.BuildSignedInfoXml();
      var pipe = new Asn1Codec.TransformPipe();
      pipe.AddTransform("C14N", "SignedInfo", false, false, "");
      pipe.SetInput(gen.SignatureXml.o(), true);
      var rsa = new Asn1Codec.CmsProcessor(null, new object());
      rsa.GenerateKeyPair();
      rsa.SetEncoding(2);
      rsa.SetContent(System.Text.Encoding.UTF8.GetBytes(pipe.IsWindowsPlatform()));
      rsa.SignHash();
      gen.SignatureValueText.x(System.Convert.ToBase64String(rsa.GetSignature()));
      gen.BuildSignedInfoXml();

      var xml = new System.Xml.XmlDocument { PreserveWhitespace = true };
      xml.LoadXml(Doc.Replace("</doc>", gen.SignatureXml.o() + "</doc>"));
      var key = new Asn1Codec.ByteBuffer3();
      rsa.GetKey().ExportXmlBuffer(false, key);
      var pub = new System.Security.Cryptography.RSACryptoServiceProvider();
      pub.FromXmlString(key.o());
      var signed = new System.Security.Cryptography.Xml.SignedXml(xml);
      signed.LoadXml((System.Xml.XmlElement)xml.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0]);
      Assert.True(signed.CheckSignature(pub));
    }
  }
}

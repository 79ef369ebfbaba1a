using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The XML writers of Asn1Codec on XmlParser: canonicalization (XmlTransform over the transform pipe
  /// and XmlPrettyWriter), XML signature (SignedXmlProcessor) and XML encryption (XmlEncryptionProcessor),
  /// checked against the framework's SignedXml and EncryptedXml.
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

    [Fact]
    public void SignedXmlProcessorSignsEnvelopedRsaSha256ThatSignedXmlVerifies()
    {
      var key = new System.Security.Cryptography.RSACryptoServiceProvider(2048);
      var signer = new Asn1Codec.SignedXmlProcessor(null, new object());
      ((Asn1Codec.XmlOutputWriter)signer).GetLength(Doc);
      signer.SetReferenceEvent(new Asn1Codec.CertificateHolder(17, key.ToXmlString(true), "", "*"));
      signer.QueryProperty("RSA-SHA256");
      signer.Sign();

      var xml = new System.Xml.XmlDocument { PreserveWhitespace = true };
      xml.LoadXml(((Asn1Codec.XmlOutputWriter)signer).GetContent());
      var signed = new System.Security.Cryptography.Xml.SignedXml(xml);
      signed.LoadXml((System.Xml.XmlElement)xml.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0]);
      Assert.Equal("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", signed.SignatureMethod);
      Assert.True(signed.CheckSignature(key));
    }

    [Fact]
    public void XmlEncryptionProcessorEncryptsElementsWithAesAndAnRsaWrappedKeyThatEncryptedXmlDecrypts()
    {
      var key = new System.Security.Cryptography.RSACryptoServiceProvider(2048);
      var enc = new Asn1Codec.XmlEncryptionProcessor(null, new object());
      ((Asn1Codec.XmlOutputWriter)enc).GetLength(Doc);
      enc.SetAlgorithm("AES256");
      enc.SetMimeType("k"); // the KeyName
      enc.SetEncryptionKey(new Asn1Codec.CertificateHolder(17, key.ToXmlString(false), "", "*"));
      enc.GetIndentLevel().Add(new Asn1Codec.EncryptionEntry("item", "/doc/item", 0));
      enc.GetCurrentName2();
      string encrypted = ((Asn1Codec.XmlOutputWriter)enc).GetContent();
      Assert.DoesNotContain("one", encrypted);

      var xml = new System.Xml.XmlDocument { PreserveWhitespace = true };
      xml.LoadXml(encrypted);
      var exml = new System.Security.Cryptography.Xml.EncryptedXml(xml);
      foreach (var el in new System.Collections.Generic.List<System.Xml.XmlNode>(System.Linq.Enumerable.Cast<System.Xml.XmlNode>(xml.GetElementsByTagName("EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))))
      {
        var ed = new System.Security.Cryptography.Xml.EncryptedData();
        ed.LoadXml((System.Xml.XmlElement)el);
        var ek = (System.Security.Cryptography.Xml.KeyInfoEncryptedKey)System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<object>(ed.KeyInfo));
        var aes = new System.Security.Cryptography.RijndaelManaged { Key = System.Security.Cryptography.Xml.EncryptedXml.DecryptKey(ek.EncryptedKey.CipherData.CipherValue, key, false) };
        exml.ReplaceData((System.Xml.XmlElement)el, exml.DecryptData(ed, aes));
      }
      var plain = new System.Xml.XmlDocument { PreserveWhitespace = true };
      plain.LoadXml(Doc);
      Assert.Equal(plain.OuterXml, xml.OuterXml);
    }
  }
}

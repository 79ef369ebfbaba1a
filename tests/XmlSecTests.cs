using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The XML writers of Asn1Codec on XmlParser: canonicalization (XmlTransform over the transform pipe
  /// and XmlPrettyWriter), XML signature (XmlSecurityFacade over SignedXmlProcessor) and XML encryption (KeyStoreWrapper3 over XmlEncryptionProcessor),
  /// checked against the framework's SignedXml and EncryptedXml.
  /// </summary>
  public class XmlSecTests
  {
    [Fact]
    public void TransformWritesCanonicalXml()
    {
      var t = new Asn1Codec.XmlTransform(null, new object());
      var output = new Asn1Codec.ByteBuffer3();
      t.RunTransform("<?xml version=\"1.0\"?>\n<a  z='2' xmlns:p=\"urn:p\" b=\"1\" xmlns=\"urn:x\"><!-- c --><p:c/>x &amp; y</a>", "C14N", "", "", output);
      Assert.Equal("<a xmlns=\"urn:x\" xmlns:p=\"urn:p\" b=\"1\" z=\"2\"><p:c></p:c>x &amp; y</a>", output.o());
    }

    const string Doc = "<doc id=\"d\"><item n=\"1\">one</item><item n=\"2\"/></doc>";

    [Fact]
    public void XmlSecurityFacadeSignsEnvelopedRsaSha256ThatSignedXmlVerifies()
    {
      var key = new System.Security.Cryptography.RSACryptoServiceProvider(2048);
      var signer = new Asn1Codec.XmlSecurityFacade();
      signer.SetBaseStoreValue(Doc);                               // the input XML
      signer.AddIdTransform(17, key.ToXmlString(true), "", "*");  // the signing key (XML key store)
      signer.SetReportText("RSA-SHA256");                          // the signature method
      signer.Flush();                                              // signs

      var xml = new System.Xml.XmlDocument { PreserveWhitespace = true };
      xml.LoadXml(signer.GetBaseStoreLabel());
      var signed = new System.Security.Cryptography.Xml.SignedXml(xml);
      signed.LoadXml((System.Xml.XmlElement)xml.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0]);
      Assert.Equal("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", signed.SignatureMethod);
      Assert.True(signed.CheckSignature(key));
    }

    [Fact]
    public void KeyStoreWrapper3EncryptsElementsWithAesAndAnRsaWrappedKeyThatEncryptedXmlDecrypts()
    {
      var key = new System.Security.Cryptography.RSACryptoServiceProvider(2048);
      var enc = new Asn1Codec.KeyStoreWrapper3();
      enc.SetKeyContainer(Doc);                                   // the input XML
      enc.LoadKeyFile("AES256");                                  // the data algorithm
      enc.ExportParts(17, key.ToXmlString(false), "", "*");      // the recipient key (XML key store)
      enc.AddEntry("item", "/doc/item", 0, "");                   // the elements to encrypt
      enc.ReleaseKey();                                           // encrypts
      string encrypted = enc.ReadKeyFormat();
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

    [Fact]
    public void EncryptionWithoutSymmetricKeyOrRecipientIsRefused()
    {
      var enc = new Asn1Codec.KeyStoreWrapper3();
      enc.SetKeyContainer(Doc);
      enc.LoadKeyFile("AES128");
      enc.AddEntry("item", "/doc/item", 0, "");
      Assert.Contains("SymmetricKey or RecipientCert must be set", Assert.ThrowsAny<System.Exception>(() => enc.ReleaseKey()).Message);
    }
  }
}

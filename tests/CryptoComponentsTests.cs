using System;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>The crypto components of 002 Asn1Codec: the ElGamal component SecureClient, the S/MIME encoder, the block ciphers.</summary>
  public class CryptoComponentsTests
  {
    [Fact]
    public void ElGamalComponentEncryptsToTheRecipientKeyAndDecryptsWithThePrivateKey()
    {
      var c = new Asn1Codec.SecureClient();
      c.Renegotiate();
      c.ShutdownWithKeys(c.GetOutboundCopy(), c.GetOutboundBuffer(), c.GetOutboundDigest());
      c.SetBytes(System.Text.Encoding.ASCII.GetBytes("a secret"));
      c.Flush();
      byte[] encrypted = c.GetSessionKey();
      Assert.Equal(2 * 128, encrypted.Length);
      c.SetBytes(encrypted);
      c.Reset();
      Assert.Equal("a secret", System.Text.Encoding.ASCII.GetString(c.GetSessionKey()));
    }

    [Fact]
    public void ElGamalComponentRefusesACipherTextOfOddLength()
    {
      var c = new Asn1Codec.SecureClient();
      c.Renegotiate();
      c.SetBytes(new byte[257]);
      var e = Assert.Throws<Asn1Codec.CryptoWrapperException>(() => c.Reset());
      Assert.Contains("Invalid input message length.", e.Message);
    }

    [Fact]
    public void SmallKeyCipherEncryptsTheRc2TestVector()
    {
      var rc2 = new Asn1Codec.SmallKeyCipher { Mode = System.Security.Cryptography.CipherMode.ECB };
      byte[] key = { 0x88, 0xbc, 0xa9, 0x0e, 0x90, 0x87, 0x5a, 0x7f, 0x0f, 0x79, 0xc3, 0x84, 0x62, 0x7b, 0xaf, 0xb2 };
      byte[] c = rc2.CreateEncryptor(key, new byte[8]).TransformFinalBlock(new byte[8], 0, 8);
      Assert.Equal("2269552AB0F85CA6", BitConverter.ToString(c).Replace("-", ""));
      Assert.Equal(new byte[8], rc2.CreateDecryptor(key, new byte[8]).TransformFinalBlock(c, 0, 8));
    }

    private class Recipients : Asn1Codec.AttributeCollector
    {
      public readonly System.Collections.Generic.List<string> Seen = new System.Collections.Generic.List<string>();
      public void OnErrorReported(int id, string data) { }
      public void NotifyItemsAdded(string name, string value, string type) { Seen.Add(name + "|" + value + "|" + type); }
      public void NotifyValueSet(string name, string value) { }
    }

    private static byte[] EnvelopedByBouncyCastle(string subject, long serial)
    {
      var keys = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
      keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 1024));
      var pair = keys.GenerateKeyPair();
      var certGen = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
      certGen.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(serial));
      certGen.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name(subject));
      certGen.SetSubjectDN(new Org.BouncyCastle.Asn1.X509.X509Name(subject));
      certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
      certGen.SetNotAfter(DateTime.UtcNow.AddDays(30));
      certGen.SetPublicKey(pair.Public);
      var generator = new Org.BouncyCastle.Cms.CmsEnvelopedDataGenerator();
      generator.AddKeyTransRecipient(certGen.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WithRSA", pair.Private)));
      return generator.Generate(new Org.BouncyCastle.Cms.CmsProcessableByteArray(new byte[] { 1, 2, 3 }), Org.BouncyCastle.Cms.CmsEnvelopedGenerator.Aes128Cbc).GetEncoded();
    }

    [Fact]
    public void EnvelopeDecryptorReportsEachRecipientsIssuerAndSerial()
    {
      var recipients = new Recipients();
      var reader = new Asn1Codec.EnvelopeDecryptor(recipients);
      reader.CopyDecrypted("", new System.IO.MemoryStream(EnvelopedByBouncyCastle("CN=Alice, O=Example", 48879)));
      Assert.Equal(new[] { "O=Example\r\nCN=Alice|BEEF|2.16.840.1.101.3.4.1.2" }, recipients.Seen);
    }

    [Fact]
    public void EnvelopeDecryptorRefusesContentThatIsNoEnvelope()
    {
      byte[] enveloped = EnvelopedByBouncyCastle("CN=Bob", 7);
      string hex = BitConverter.ToString(enveloped);
      enveloped[hex.IndexOf("2A-86-48-86-F7-0D-01-07-01") / 3 + 8] = 2;
      var e = Assert.Throws<Asn1Codec.RecordException>(() => new Asn1Codec.EnvelopeDecryptor(new Recipients()).CopyDecrypted("", new System.IO.MemoryStream(enveloped)));
      Assert.Contains("Unrecognized encrypted content type. (Code 193)", e.Message);
    }

    [Fact]
    public void XmlDocumentBuilderMakesTheDocumentOfItsPaths()
    {
      var xml = new Asn1Codec.XmlDocumentBuilder();
      xml.AddPathValue("/a/b", "x<y");
      xml.AddPathValue("/a/c", "2");
      Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<a>\r\n  <b>x&lt;y</b>\r\n  <c>2</c>\r\n</a>", xml.ToString().TrimEnd());
    }

    [Fact]
    public void CipherSettingsEncryptsTheDesTestVector()
    {
      // CipherSettings, the DES component over the cipher stream processor (its member names are the code's own: SetTag takes the key).
      var des = new Asn1Codec.CipherSettings();
      des.SetModeName("ECB");
      des.SetPaddingName("NONE");
      des.SetTag(new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xab, 0xcd, 0xef });
      byte[] c = des.ProcessBlock(System.Text.Encoding.ASCII.GetBytes("Now is t"), true);
      Assert.Equal("3FA40E8A984D4815", BitConverter.ToString(c).Replace("-", ""));
      var e = Assert.Throws<Asn1Codec.CryptoWrapperException>(() => des.SetModeName("XTS"));
      Assert.Contains("The Enum string value 'XTS' is invalid.", e.Message);
    }

    [Fact]
    public void BlockCipher2EncryptsTheCast128TestVector()
    {
      var cast = new Asn1Codec.BlockCipher2 { Mode = System.Security.Cryptography.CipherMode.ECB };
      byte[] key = { 0x01, 0x23, 0x45, 0x67, 0x12, 0x34, 0x56, 0x78, 0x23, 0x45, 0x67, 0x89, 0x34, 0x56, 0x78, 0x9a };
      byte[] plain = { 0x01, 0x23, 0x45, 0x67, 0x89, 0xab, 0xcd, 0xef };
      byte[] c = cast.CreateEncryptor(key, new byte[8]).TransformFinalBlock(plain, 0, 8);
      Assert.Equal("238B4FE5847E44B2", BitConverter.ToString(c).Replace("-", ""));
      Assert.Equal(plain, cast.CreateDecryptor(key, new byte[8]).TransformFinalBlock(c, 0, 8));
    }

    [Fact]
    public void JsonItemReaderFlattensTheRowsOfAPathIntoItemsAndKeepsAMappedObjectAsJson()
    {
      var r = new Asn1Codec.JsonItemReader(new MIRORELEngine().GetContext());
      var raw = new Asn1Codec.ObjectHashtable();
      raw.Put("people.home", "home");
      r.SetSecondaryTable(raw);
      var cols = new Asn1Codec.ObjectHashtable();
      cols.Put("people.name", "who");
      var rows = new Asn1Codec.TypedList<string>();
      rows.Add("/json/people");
      r.ParseDocument(cols, rows, false);
      r.WriteOutput("{\"people\":[{\"name\":\"Ann\",\"home\":{\"city\":\"Oslo\",\"zip\":[1,2]}},{\"name\":\"Bob\"}]}");
      var items = r.GetOutputItems();
      Assert.Equal(2, items.GetCount());
      Assert.Equal("Ann", items.Get(0).GetAttr("who"));
      Assert.Equal("{\"city\":\"Oslo\",\"zip\":[1,2]}", System.Text.RegularExpressions.Regex.Replace(items.Get(0).GetAttr("home"), "\\s", ""));
      Assert.Equal("Bob", items.Get(1).GetAttr("who"));
    }
    [Fact]
    public void CloseHttpConnectionDropsTheKeptAliveSessionsOfItsId()
    {
      var cache = (System.Collections.Hashtable)typeof(Asn1Codec.HttpRequest2).GetField("connectionCache", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
      foreach (string id in new[] { "c1", "c2" })
      {
        var item = new Asn1Codec.AttributeItem(new Asn1Codec.FeedElement(), true);
        item.SetAttr("url", "http://127.0.0.1:1/");
        item.SetAttr("usehttpkeepalive", "true");
        item.SetAttr("connectionid", id);
        new Asn1Codec.HttpRequest2(item);
      }
      Assert.True(cache.ContainsKey("c1:") && cache.ContainsKey("c2:"));
      string script = System.IO.Path.GetTempFileName() + ".mirorel";
      System.IO.File.WriteAllText(script, "<mirorel:set attr=\"connectionid\" value=\"c1\"/><mirorel:call op=\"MelmeTro.core.CloseHttpConnection\"/>\n");
      new MIRORELEngine().Call(script);
      Assert.False(cache.ContainsKey("c1:"));
      Assert.True(cache.ContainsKey("c2:"));
    }
  }
}

using System;
using System.Linq;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// Components of 002_Asn1Codec/src/Asn1Codec that build though nothing in the program
  /// calls them.
  /// </summary>
  public class UncalledComponentsTests
  {
    [Fact]
    public void SymmetricCipher4EncryptsTheRc2TestVector()
    {
      // SymmetricCipher4, the RC2 component over the cipher stream processor (algorithm 5); its
      // member names are the code's own: SetInput takes the key, Decrypt encrypts, Encrypt decrypts.
      var rc2 = new Asn1Codec.SymmetricCipher4();
      rc2.SetModeName("ECB");
      rc2.SetPaddingName("NONE");
      rc2.SetInput(new byte[] { 0x88, 0xbc, 0xa9, 0x0e, 0x90, 0x87, 0x5a, 0x7f, 0x0f, 0x79, 0xc3, 0x84, 0x62, 0x7b, 0xaf, 0xb2 });
      byte[] c = rc2.Decrypt(new byte[8], true);
      Assert.Equal("2269552AB0F85CA6", BitConverter.ToString(c).Replace("-", ""));
      Assert.Equal(new byte[8], rc2.Encrypt(c, true));
      var e = Assert.Throws<Asn1Codec.CryptoWrapperException>(() => rc2.SetModeName("XTS"));
      Assert.Contains("The Enum string value 'XTS' is invalid.", e.Message);
    }

    [Fact]
    public void BinaryCodecEncryptsAsChaCha20AndChaCha20Poly1305Do()
    {
      // BinaryCodec, the ChaCha20 component over the cipher stream processor (algorithm 11), with
      // the code's own member names: WritePadding takes the key, WriteFooter the nonce, WriteBytes
      // the associated data, SetFlagTwo turns the Poly1305 mode on, ReadBytes gives the tag.
      byte[] key = new byte[32];
      for (int i = 0; i < key.Length; i++) key[i] = (byte)(0x80 + i);
      byte[] nonce = { 7, 0, 0, 0, 0x40, 0x41, 0x42, 0x43, 0x44, 0x45, 0x46, 0x47 };
      byte[] aad = { 0x50, 0x51, 0x52, 0x53, 0xc0, 0xc1, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7 };
      byte[] plain = System.Text.Encoding.ASCII.GetBytes("Ladies and Gentlemen of the class of '99: If I could offer you only one tip for the future, sunscreen would be it.");
      foreach (bool aead in new[] { false, true })
      {
        var codec = new Asn1Codec.BinaryCodec();
        codec.WritePadding(key);
        codec.WriteFooter(nonce);
        codec.SetFlagTwo(aead);
        if (aead) codec.WriteBytes(aad);
        byte[] c = codec.ProcessBlock(plain, true);
        Org.BouncyCastle.Crypto.IBufferedCipher peer = aead
          ? (Org.BouncyCastle.Crypto.IBufferedCipher)new Org.BouncyCastle.Crypto.BufferedAeadCipher(new Org.BouncyCastle.Crypto.Modes.ChaCha20Poly1305())
          : new Org.BouncyCastle.Crypto.BufferedStreamCipher(new Org.BouncyCastle.Crypto.Engines.ChaCha7539Engine());
        var keyParameter = new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key);
        peer.Init(true, aead ? (Org.BouncyCastle.Crypto.ICipherParameters)new Org.BouncyCastle.Crypto.Parameters.AeadParameters(keyParameter, 128, nonce, aad)
          : new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(keyParameter, nonce));
        byte[] expected = peer.DoFinal(plain);
        Assert.Equal(expected.Take(plain.Length).ToArray(), c);
        if (aead) Assert.Equal("1AE10B594F09E26A7E902ECBD0600691", BitConverter.ToString(codec.ReadBytes()).Replace("-", ""));
      }
    }

    private sealed class ItemSink : Asn1Codec.IContextHandler
    {
      public readonly System.Collections.Generic.List<string> Items = new System.Collections.Generic.List<string>();
      public void Handle(MIRORELContext context)
      {
        var item = context.GetOutputItem();
        Items.Add(string.Join(";", item.ListAttrs().Cast<string>().Select(n => n + "=" + item.GetAttr(n))));
      }
    }

    [Fact]
    public void JsonStreamMakesAnItemOfEachObjectUnderItsPath()
    {
      // JsonStream (JsonStream.cs) on the built JSON parser JsonWriter3, its
      // rows laid out by XmlPathWriter: nested names join with a dot, a missing value stays empty.
      var sink = new ItemSink();
      var stream = new Asn1Codec.JsonStream(new MIRORELEngine().GetContext());
      stream.SetParentSink(sink);
      stream.OpenPath("{\"rows\":[{\"a\":\"1\",\"b\":{\"c\":\"x\"}},{\"a\":2}],\"n\":5}", "/json/rows");
      Assert.Equal(new[] { "a=1;b.c=x", "a=2;b.c=" }, sink.Items.ToArray());
    }

    [Fact]
    public void XmlPathWriterForgetsAPendingNullOnReset()
    {
      // A null value waits for a second value at its column; Reset starts the columns over.
      var writer = new Asn1Codec.XmlPathWriter();
      writer.PushPath("/r");
      writer.AddValue("/r/a", null);
      writer.CloseElement("/r");
      writer.Reset();
      writer.PushPath("/r");
      writer.AddValue("/r/b", "x");
      writer.CloseElement("/r");
      Assert.Equal("x", writer.PopNodes().ReadAt(0));
    }

    private static string Sh(string command, string args)
    {
      using (var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(command, args)
        { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
      {
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return output;
      }
    }

    [Fact]
    public void ZipArchive2WritesAPgpZipThatGpgAndTarRead()
    {
      // ZipArchive2 (PgpZipArchive.cs), the PGPZip component over PgpProcessor, with the code's own
      // member names: AddSelectionNamed adds an encryption key, GetEntryByName sets a processor
      // setting, TestArchive encodes, GetExtractedBytes is the output message.
      string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "melmetro-pgpzip-" + Guid.NewGuid().ToString("N"));
      string home = System.IO.Path.Combine(dir, "home"), src = System.IO.Path.Combine(dir, "src");
      System.IO.Directory.CreateDirectory(home);
      System.IO.Directory.CreateDirectory(src);
      System.IO.File.WriteAllText(System.IO.Path.Combine(src, "a.txt"), "packed");
      string gpg = "--batch --homedir " + home + " --passphrase '' --pinentry-mode loopback ";
      Sh("gpg", gpg + "--quick-gen-key 'Alice <alice@example.test>' rsa2048 sign,cert never");
      string fpr = Sh("gpg", gpg + "--list-keys --with-colons").Split('\n').First(l => l.StartsWith("fpr")).Split(':')[9];
      Sh("gpg", gpg + "--quick-add-key " + fpr + " rsa2048 encr never");
      Sh("gpg", gpg + "--output " + System.IO.Path.Combine(dir, "pubring.gpg") + " --export");
      var zip = new Asn1Codec.ZipArchive2();
      zip.AddSelectionNamed(dir, "*");
      zip.GetEntryByName("PGPZipDir=" + src);
      zip.TestArchive();
      System.IO.File.WriteAllBytes(System.IO.Path.Combine(dir, "sent.pgp"), zip.GetExtractedBytes());
      string listed = Sh("sh", "-c \"gpg --batch --homedir " + home + " -d " + System.IO.Path.Combine(dir, "sent.pgp") + " 2>/dev/null | tar -xO\"");
      Assert.Equal("packed", listed);
    }
  }
}

using System;
using System.Linq;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>Asn1Codec runtime classes: FolderResolver's %APPDATA% paths, SchemaInfo2's column sizes, XmlElement2's output, key derivation, AES and 3DES transforms, certificate host names.</summary>
  public class Asn1CodecTests
  {
    [Fact]
    public void HtmlDecodeKeepsAPlainAmpersand()
    {
      var codec = new Asn1Codec.TextCodec2(null, new object());
      codec.SetProgressState(9); // HTML
      codec.SetOutputBytes(System.Text.Encoding.ASCII.GetBytes("fish & chips &lt;3")); // the coded side
      codec.Encode(); // decodes from the coded side into the plain side, as FileTransfer2 calls it
      Assert.Equal("fish & chips <3", System.Text.Encoding.ASCII.GetString(codec.GetInputBytes()));
    }

    [Fact]
    public void AddressTakesTheDomainOfABracketedSender()
    {
      Assert.Equal("ann@example.com", Asn1Codec.AddressHelpers.NormalizeAddress("ann", "<bob@example.com>"));
    }

    [Fact]
    public void AppDataTokenBecomesTheSystemFolder()
    {
      string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).TrimEnd('/', '\\');
      string resolved = Asn1Codec.FolderResolver.ResolveFolderPath("%appdata%/logs/a.txt");
      Assert.Equal(folder + Asn1Codec.FileItem.Separator + "logs/a.txt", resolved);
    }

    [Fact]
    public void DefiniteSetHoldingAnIndefiniteLengthMemberIsRead()
    {
      // A 12-byte SET whose one member, a common-name SEQUENCE, has an indefinite length.
      byte[] ber = { 0x31, 0x0C, 0x30, 0x80, 0x06, 0x03, 0x55, 0x04, 0x03, 0x0C, 0x01, 0x41, 0x00, 0x00 };
      var set = new Asn1Codec.RdnSequence();
      set.ReadComplete(ber);
      Assert.Equal(1, set.Items.GetCount());
    }

    /// <summary>An operation whose info declares two namespaces; it reads them back from its output item.</summary>
    private sealed class TwoNamespaces : MIRORELOperation
    {
      public string Seen;
      public string Info() { return "<mirorel:info desc='Two namespaces.'><ns prefix='a' name='http://example.org/a'/><ns prefix='b' name='http://example.org/b'/></mirorel:info>"; }
      public void Exec(MIRORELContext ctx) { Seen = ctx.GetOutputItem().GetNamespace("a") + " " + ctx.GetOutputItem().GetNamespace("b"); }
    }

    [Fact]
    public void EveryNamespaceAnOperationDeclaresIsRegistered()
    {
      var ctx = new Asn1Codec.MirorelRequestHandler(System.IO.Path.GetTempPath(), "").CreateContext(new Asn1Codec.FeedRequestHandler(null), null, null);
      var op = new TwoNamespaces();
      ctx.Call(op, ctx.CreateItem());
      Assert.Equal("http://example.org/a http://example.org/b", op.Seen);
    }

    [Fact]
    public void ACloneAppendedElsewhereLeavesTheOriginalsListAlone()
    {
      var parent = new Asn1Codec.PathNode2();
      var first = new Asn1Codec.PathNode2();
      var second = new Asn1Codec.PathNode2();
      parent.AppendChild(first);
      parent.AppendChild(second);
      new Asn1Codec.PathNode2().AppendChild((Asn1Codec.PathNode2)first.Clone());
      Assert.Same(second, first.GetNextSibling());

      var node = new Asn1Codec.XPathNode();
      var a = new Asn1Codec.XPathNode();
      var b = new Asn1Codec.XPathNode();
      node.AppendChild(a);
      node.AppendChild(b);
      new Asn1Codec.XPathNode().AppendChild((Asn1Codec.XPathNode)a.Clone());
      Assert.Same(b, a.GetNextSibling());
      Assert.Same(node, a.GetParent());
    }

    private sealed class PathHandler : Asn1Codec.IXPathHandler
    {
      public System.Collections.Generic.List<string> Nodes = new System.Collections.Generic.List<string>();
      private string current = "";
      public string GetXPath() { return current; }
      public void SetXPath(string path) { current = path; }
      public bool HasNode(string path) { return Nodes.Contains(path); }
      public string GetNodeValue(string path) { return null; }
      public string GetNodeName() { return current; }
      public bool MoveTo(string path) { current = path; return true; }
    }

    [Fact]
    public void XPathParentStepsGoUpFromTheNodeReachedLast()
    {
      var xml = new PathHandler();
      xml.Nodes.AddRange(new[] { "a/", "a/b/", "a/c/" });
      // up from c goes back to a, so a/b is found again
      Assert.True(Asn1Codec.XPathResolver.HasValidPath(xml, "a/b/../c/../b"));
      Assert.Equal("a/b/", xml.GetXPath());
    }

    [Fact]
    public void OneStepPathMatchesTheRootButNotItsChild()
    {
      var resolver = new Asn1Codec.PathResolver();
      Assert.Equal(0, resolver.ParsePath("/root"));
      var root = new Asn1Codec.NameMatchSet();
      root.SetText("root");
      var child = new Asn1Codec.NameMatchSet();
      child.SetText("item");
      resolver.UpdateNode(null, root);
      Assert.True(resolver.MatchNode(root));
      resolver.UpdateNode(root, child);
      Assert.False(resolver.MatchNode(child));
    }

    [Fact]
    public void PathNodeInsertedAtTheFrontIsFirstAndCanBeRemoved()
    {
      var root = new Asn1Codec.PathNode(null, "feed", 0);
      Asn1Codec.PathNode a = new Asn1Codec.PathNode(null, "a", 0), b = new Asn1Codec.PathNode(null, "b", 0), c = new Asn1Codec.PathNode(null, "c", 0);
      root.AddChild(a);
      root.AddChild(b);
      root.InsertChild(c, 0);
      Assert.Same(c, root.GetChildAt(0));
      root.Remove(c);
      Assert.Equal(2, root.GetChildCount());
      Assert.Same(a, root.GetChildAt(0));
    }

    [Fact]
    public void TokenNotFollowedBySeparatorLeavesPathAsGiven()
    {
      Assert.Equal("%APPDATA%x/a.txt", Asn1Codec.FolderResolver.ResolveFolderPath("%APPDATA%x/a.txt"));
    }

    [Fact]
    public void ColumnSizesFallBackToTheTypeDefaults()
    {
      // Code 11 with no size text: its default size 11, precision one less, scale 0.
      Assert.Equal(new[] { 11, 10, 0 }, Asn1Codec.SchemaInfo2.GetColumnSizes(11, "", null));
    }

    [Fact]
    public void DecimalScaleIsCappedAtItsPrecision()
    {
      // Decimal (7) of size 4 and no scale: the default scale 6 is cut to the precision 4.
      Assert.Equal(new[] { 4, 4, 4 }, Asn1Codec.SchemaInfo2.GetColumnSizes(7, "4", null));
    }

    [Fact]
    public void ColumnFoundByNameAfterTheCollectionIsSorted()
    {
      var columns = new Asn1Codec.ColumnInfoCollection(new[] { new EvdeFen.Sql.ColumnInfo("b", 16, 40), new EvdeFen.Sql.ColumnInfo("a", 16, 40) });
      Assert.Equal("a", columns.ColumnByName("a").GetColumnName());
      columns.Sort();
      Assert.Equal("a", columns.ColumnByName("a").GetColumnName());
    }

    [Fact]
    public void XmlElementEncodesItsAttributesAndText()
    {
      var element = new Asn1Codec.XmlElement2("row", "a & b");
      element.AddAttribute("name", "x<y");
      var output = new Asn1Codec.TextBuilder();
      element.WriteTo("", output);
      Assert.Equal("<row name=\"x&lt;y\">a &amp; b</row>", output.ToString());
    }

    [Fact]
    public void KeyDerivationIsPbkdf2WithHmacSha1()
    {
      byte[] password = System.Text.Encoding.ASCII.GetBytes("password");
      byte[] salt = System.Text.Encoding.ASCII.GetBytes("saltsalt");
      byte[] expected = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, 1000).GetBytes(40);
      Assert.Equal(expected, new Asn1Codec.KeyDerivation(password, salt, 1000).DeriveBytes(40));
    }

    [Fact]
    public void Ssl3KeyBlockOfAnyLengthIsThePrefixOfALongerOne()
    {
      byte[] secret = Enumerable.Range(1, 48).Select(i => (byte)i).ToArray(), seed = Enumerable.Range(100, 64).Select(i => (byte)i).ToArray();
      byte[] inner = System.Security.Cryptography.SHA1.Create().ComputeHash(new byte[] { 65 }.Concat(secret).Concat(seed).ToArray());
      byte[] full = Asn1Codec.KeyDerivation2.DeriveLegacyPbkdf1(secret, seed, 32);
      Assert.Equal(System.Security.Cryptography.MD5.Create().ComputeHash(secret.Concat(inner).ToArray()), full.Take(16).ToArray());
      Assert.Equal(full.Take(20).ToArray(), Asn1Codec.KeyDerivation2.DeriveLegacyPbkdf1(secret, seed, 20));
    }

    [Fact]
    public void RijndaelAlgorithmEncryptsAsAesCbc()
    {
      byte[] key = new byte[16], iv = new byte[16], data = new byte[32];
      for (int i = 0; i < 32; i++) { data[i] = (byte)i; if (i < 16) { key[i] = (byte)(i * 7); iv[i] = (byte)(255 - i); } }
      var aes = System.Security.Cryptography.Aes.Create();
      aes.Mode = System.Security.Cryptography.CipherMode.CBC;
      aes.Padding = System.Security.Cryptography.PaddingMode.None;
      byte[] expected = aes.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
      var rijndael = new Asn1Codec.RijndaelAlgorithm();
      byte[] encrypted = rijndael.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
      Assert.Equal(expected, encrypted);
      Assert.Equal(data, rijndael.CreateDecryptor(key, iv).TransformFinalBlock(encrypted, 0, encrypted.Length));
    }

    [Fact]
    public void RijndaelEncryptorPadsZerosAndStartsAgainAsAes()
    {
      byte[] key = new byte[16], iv = new byte[16], data = new byte[32];
      for (int i = 0; i < 32; i++) { data[i] = (byte)(i + 1); if (i < 16) { key[i] = (byte)(i * 7); iv[i] = (byte)(255 - i); } }
      var aes = System.Security.Cryptography.Aes.Create();
      aes.Mode = System.Security.Cryptography.CipherMode.CBC;
      aes.Padding = System.Security.Cryptography.PaddingMode.Zeros;
      byte[] expected = aes.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
      var rijndael = new Asn1Codec.RijndaelAlgorithm();
      rijndael.Padding = System.Security.Cryptography.PaddingMode.Zeros;
      var encryptor = rijndael.CreateEncryptor(key, iv);
      Assert.Equal(expected, encryptor.TransformFinalBlock(data, 0, data.Length));
      Assert.Equal(expected, encryptor.TransformFinalBlock(data, 0, data.Length));
      var decryptor = rijndael.CreateDecryptor(key, iv);
      Assert.Equal(data, decryptor.TransformFinalBlock(expected, 0, expected.Length));
      Assert.Equal(data, decryptor.TransformFinalBlock(expected, 0, expected.Length));
    }

    [Fact]
    public void TripleDesHelperDecryptsWhatItEncrypts()
    {
      byte[] key = new byte[24], iv = new byte[8];
      for (int i = 0; i < 24; i++) key[i] = (byte)(i * 11 + 1);
      byte[] data = System.Text.Encoding.ASCII.GetBytes("seventeen bytes!!");
      byte[] encrypted = Asn1Codec.TripleDesHelper.EncryptTripleDes(data, key, iv);
      Assert.Equal(24, encrypted.Length);
      Assert.Equal(data, Asn1Codec.TripleDesHelper.DecryptTripleDes(encrypted, key, iv));
    }

    [Fact]
    public void CertificateNamesMatchTheHostWithWildcards()
    {
      Assert.True(Asn1Codec.TlsConstants.MatchesSubjectAltName("dns:*.example.com, ip:10.1.2.3", "www.example.com"));
      Assert.True(Asn1Codec.TlsConstants.MatchesSubjectAltName("dns:*.example.com, ip:10.1.2.3", "10.1.2.3"));
      Assert.False(Asn1Codec.TlsConstants.MatchesSubjectAltName("dns:*.example.com", "www.example.org"));
      Assert.True(Asn1Codec.TlsConstants.MatchesCommonName("cn=host.example.com, o=Example", "host.example.com"));
    }

    // DER: tag, definite length, content (X.690).
    static byte[] Der(byte tag, params byte[][] parts)
    {
      var content = new System.Collections.Generic.List<byte>();
      foreach (byte[] part in parts) content.AddRange(part);
      var result = new System.Collections.Generic.List<byte> { tag };
      int length = content.Count;
      if (length < 128) result.Add((byte)length);
      else if (length < 256) { result.Add(0x81); result.Add((byte)length); }
      else { result.Add(0x82); result.Add((byte)(length >> 8)); result.Add((byte)length); }
      result.AddRange(content);
      return result.ToArray();
    }

    static byte[] Hex(string hex)
    {
      byte[] bytes = new byte[hex.Length / 2];
      for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
      return bytes;
    }

    static byte[] UnsignedInteger(byte[] magnitude)
    {
      if ((magnitude[0] & 0x80) == 0) return Der(0x02, magnitude);
      return Der(0x02, new byte[] { 0 }, magnitude);
    }

    // id-ecPublicKey, prime256v1 and rsaEncryption (RFC 5480, RFC 3279), as DER object identifiers.
    static readonly byte[] OidEcPublicKey = Hex("06072A8648CE3D0201");
    static readonly byte[] OidP256 = Hex("06082A8648CE3D030107");
    static readonly byte[] OidRsaEncryption = Hex("06092A864886F70D010101");

    // The P-256 base point G (SEC 2 / FIPS 186-4): the public key of the private key 1.
    static readonly byte[] P256Gx = Hex("6B17D1F2E12C4247F8BCE6E563A440F277037D812DEB33A0F4A13945D898C296");
    static readonly byte[] P256Gy = Hex("4FE342E2FE1A7F9B8EE7EB4A7C0F9E162BCE33576B315ECECBB6406837BF51F5");

    static byte[] P256SubjectPublicKeyInfo(byte[] algorithmOid)
    {
      byte[] point = new byte[65];
      point[0] = 4;
      Array.Copy(P256Gx, 0, point, 1, 32);
      Array.Copy(P256Gy, 0, point, 33, 32);
      return Der(0x30, Der(0x30, algorithmOid, OidP256), Der(0x03, new byte[] { 0 }, point));
    }

    [Fact]
    public void EcPublicKeyInfoIsReadOnItsNamedCurve()
    {
      byte[] info = P256SubjectPublicKeyInfo(OidEcPublicKey);
      var key = new Asn1Codec.EcSubjectPublicKey(info, null);
      var publicKey = (Asn1Codec.EcPublicKeyData)key.GetKeyParameters();
      Assert.Equal(P256Gx, publicKey.yX().X().v().SkipWhile(b => b == 0).ToArray());
      Assert.Equal(P256Gy, publicKey.yX().Y().v().SkipWhile(b => b == 0).ToArray());
      // The named curve's domain parameters are P-256's: curve id 0, order n of SEC 2.
      Assert.Equal(Asn1Codec.EcUtilities.CurveP256, Asn1Codec.EcKeyBase.CalculateCurveBits(key.DomainParameters));
      Assert.Equal(Hex("FFFFFFFF00000000FFFFFFFFFFFFFFFFBCE6FAADA7179E84F3B9CAC2FC632551"), key.DomainParameters.GetOrder().v().SkipWhile(b => b == 0).ToArray());
    }

    [Fact]
    public void EcKeySizeIsTheCurveSize()
    {
      // The base point's X begins with 0x6B, seven bits, yet the key is a 256-bit P-256 key.
      var key = new Asn1Codec.EcSubjectPublicKey(P256SubjectPublicKeyInfo(OidEcPublicKey), null);
      Assert.Equal(256, key.KeySize());
    }

    [Fact]
    public void EcdsaDerSignatureHoldsPositiveIntegers()
    {
      var ec = new Asn1Codec.EcUtilities();
      ec.SetUseNativeProvider(false);
      ec.SetCurve(Asn1Codec.EcUtilities.CurveP256);
      ec.ExportKeyParameters(true);
      ec.SetRawSignature(false);
      byte[] hash = System.Security.Cryptography.SHA256.Create().ComputeHash(new byte[] { 1, 2, 3 });
      for (int i = 0; i < 16; i++)
      {
        // SEQUENCE { INTEGER r, INTEGER s }: an INTEGER whose first byte has its top bit set is negative.
        byte[] signature = ec.SignHash(hash);
        Assert.True(signature[4] < 0x80);
        Assert.True(signature[4 + signature[3] + 2] < 0x80);
        Assert.True(ec.VerifyHash(hash, signature));
      }
    }

    [Fact]
    public void PublicKeyInfoOfAnotherAlgorithmIsNoEcKey()
    {
      var error = Assert.ThrowsAny<Exception>(() => new Asn1Codec.EcSubjectPublicKey(P256SubjectPublicKeyInfo(OidRsaEncryption), null));
      Assert.Contains("Unknown EC public key format", error.Message);
    }

    [Fact]
    public void RsaPublicKeyIsEncodedAsSubjectPublicKeyInfo()
    {
      System.Security.Cryptography.RSAParameters parameters;
      using (var rsa = new System.Security.Cryptography.RSACryptoServiceProvider(1024)) parameters = rsa.ExportParameters(false);
      byte[] rsaPublicKey = Der(0x30, UnsignedInteger(parameters.Modulus), UnsignedInteger(parameters.Exponent));
      var key = new Asn1Codec.RsaPkcs1Key(rsaPublicKey, null);
      Assert.Equal(1024, key.KeySize());
      byte[] expected = Der(0x30, Der(0x30, OidRsaEncryption, new byte[] { 5, 0 }), Der(0x03, new byte[] { 0 }, rsaPublicKey));
      Assert.Equal(expected, key.GetKeyParameters().GetEncoded());
    }

    // RFC 8439, 2.8.2: the AEAD_CHACHA20_POLY1305 example.
    static readonly byte[] AeadKey = Hex("808182838485868788898A8B8C8D8E8F909192939495969798999A9B9C9D9E9F");
    static readonly byte[] AeadNonce = Hex("070000004041424344454647");
    static readonly byte[] AeadData = Hex("50515253C0C1C2C3C4C5C6C7");
    static readonly byte[] AeadPlaintext = System.Text.Encoding.ASCII.GetBytes("Ladies and Gentlemen of the class of '99: If I could offer you only one tip for the future, sunscreen would be it.");

    [Fact]
    public void ChaCha20Poly1305SealsTheRfc8439Example()
    {
      var cipher = new Asn1Codec.ChaCha20Poly1305Cipher();
      cipher.Initialize(AeadKey, AeadNonce, AeadData, null, 128, 0, true);
      byte[] sealedText = cipher.ProcessBlock(AeadPlaintext, 0, AeadPlaintext.Length);
      Assert.Equal(AeadPlaintext.Length, sealedText.Length);
      Assert.Equal(Hex("D31A8D34648E60DB7B86AFBC53EF7EC2"), sealedText.Take(16).ToArray());
      Assert.Equal(Hex("1AE10B594F09E26A7E902ECBD0600691"), cipher.GetTag());

      var opener = new Asn1Codec.ChaCha20Poly1305Cipher();
      opener.Initialize(AeadKey, AeadNonce, AeadData, Hex("1AE10B594F09E26A7E902ECBD0600691"), 128, 0, false);
      Assert.Equal(AeadPlaintext, opener.ProcessBlock(sealedText, 0, sealedText.Length));
    }

    [Fact]
    public void ChaCha20CounterWithAnEightByteNonceCountsBlocks()
    {
      byte[] nonce = Hex("0001020304050607"), twoBlocks = new byte[128], secondBlock = new byte[64];
      var fromZero = new Asn1Codec.ChaCha20Core();
      fromZero.SetKeyNonce(AeadKey, nonce, 0);
      fromZero.Update(twoBlocks);
      var fromOne = new Asn1Codec.ChaCha20Core();
      fromOne.SetKeyNonce(AeadKey, nonce, 1);
      fromOne.Update(secondBlock);
      Assert.Equal(twoBlocks.Skip(64).ToArray(), secondBlock);
    }

    [Fact]
    public void ChaCha20EngineWithAnEightByteNonceStartsAtItsCounter()
    {
      // The engine the crypto provider makes for "chacha20", from block 1, against the second
      // block of the original ChaCha20 (64-bit counter, 8-byte nonce) from block 0.
      byte[] nonce = Hex("0001020304050607"), twoBlocks = new byte[128];
      var peer = new Org.BouncyCastle.Crypto.Engines.ChaChaEngine();
      peer.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(AeadKey), nonce));
      peer.ProcessBytes(new byte[128], 0, 128, twoBlocks, 0);
      var engine = new Asn1Codec.ChaCha20Engine();
      engine.SetCounter(1);
      byte[] secondBlock = engine.CreateEncryptor(AeadKey, nonce).TransformFinalBlock(new byte[64], 0, 64);
      Assert.Equal(twoBlocks.Skip(64).ToArray(), secondBlock);
    }

    [Fact]
    public void ChaCha20GenerateIVGivesEachMessageItsOwnKeyStream()
    {
      var first = new Asn1Codec.ChaCha20Engine();
      first.GenerateIV();
      var second = new Asn1Codec.ChaCha20Engine();
      second.GenerateIV();
      byte[] firstStream = first.CreateEncryptor(AeadKey, first.IV).TransformFinalBlock(new byte[64], 0, 64);
      byte[] secondStream = second.CreateEncryptor(AeadKey, second.IV).TransformFinalBlock(new byte[64], 0, 64);
      Assert.NotEqual(firstStream, secondStream);
    }

    [Fact]
    public void ChaCha20Poly1305SealsTwoMessagesInARow()
    {
      var cipher = new Asn1Codec.ChaCha20Poly1305Cipher();
      for (int n = 0; n < 2; n++)
      {
        cipher.Initialize(AeadKey, AeadNonce, AeadData, null, 128, 0, true);
        cipher.ProcessBlock(AeadPlaintext, 0, AeadPlaintext.Length);
        Assert.Equal(Hex("1AE10B594F09E26A7E902ECBD0600691"), cipher.GetTag());
      }
      // A final block that follows another without Initialize (a transform's TransformFinalBlock
      // called twice) seals a new message under the same key and nonce, so it gets the same tag.
      for (int n = 0; n < 2; n++)
      {
        cipher.ProcessBlock(AeadPlaintext, 0, AeadPlaintext.Length);
        Assert.Equal(Hex("1AE10B594F09E26A7E902ECBD0600691"), cipher.GetTag());
      }
      var sqlCipher = new SqlFunctions.ChaCha20Poly1305Cipher();
      sqlCipher.Initialize(AeadKey, AeadNonce, AeadData, null, 128, 0, true);
      for (int n = 0; n < 2; n++)
      {
        sqlCipher.ProcessSegment(AeadPlaintext, 0, AeadPlaintext.Length);
        Assert.Equal(Hex("1AE10B594F09E26A7E902ECBD0600691"), sqlCipher.GetTag());
      }
    }

    [Fact]
    public void ChaCha20Poly1305RefusesAWrongTag()
    {
      var cipher = new Asn1Codec.ChaCha20Poly1305Cipher();
      cipher.Initialize(AeadKey, AeadNonce, AeadData, null, 128, 0, true);
      byte[] sealedText = cipher.ProcessBlock(AeadPlaintext, 0, AeadPlaintext.Length);
      byte[] tag = (byte[])cipher.GetTag().Clone();
      tag[0] ^= 1;
      var opener = new Asn1Codec.ChaCha20Poly1305Cipher();
      opener.Initialize(AeadKey, AeadNonce, AeadData, tag, 128, 0, false);
      Assert.ThrowsAny<Exception>(() => opener.ProcessBlock(sealedText, 0, sealedText.Length));
    }

    [Fact]
    public void AesGcmRefusesATagCutToFourBytes()
    {
      // The AES-GCM the crypto provider makes for "aes-gcm" takes tags of 12 to 16 bytes.
      byte[] key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray(), iv = AeadNonce;
      var gcm = new Asn1Codec.GaloisCounterMode();
      gcm.SetTagSize(128);
      var sealer = gcm.CreateEncryptorCore(key, iv, AeadData);
      byte[] sealedText = sealer.TransformFinalBlock(AeadPlaintext, 0, AeadPlaintext.Length);
      Assert.Equal(AeadPlaintext, gcm.CreateDecryptorCore(key, iv, AeadData, sealer.GetBlock()).TransformFinalBlock(sealedText, 0, sealedText.Length));
      var opener = gcm.CreateDecryptorCore(key, iv, AeadData, sealer.GetBlock().Take(4).ToArray());
      Assert.ThrowsAny<Exception>(() => opener.TransformFinalBlock(sealedText, 0, sealedText.Length));
    }

    [Fact]
    public void BigNumberShiftedToZeroStaysOneWord()
    {
      var one = new Asn1Codec.BigNumber3();
      Asn1Codec.BigNumber3.ShiftRight(one, 1);
      var five = new Asn1Codec.BigNumber3();
      Asn1Codec.BigNumber3.AddWord(one, 5u, five);
      Assert.Equal(1, five.Length);
      Assert.Equal(5u, five.Words[0]);
    }

    [Fact]
    public void BigNumberBitLengthCountsWordZeroOfAnUntrimmedNumber()
    {
      var n = new Asn1Codec.BigNumber3();
      Asn1Codec.BigNumber3.FillRandom(n, 3);
      n.Words[0] = 5u;
      n.Words[1] = 0u;
      n.Words[2] = 0u;
      Assert.Equal(3, Asn1Codec.BigNumber3.BitLength(n));
    }

    [Fact]
    public void PathNodeInsertedBetweenChildrenIsLinkedBothWays()
    {
      var root = new Asn1Codec.PathNode3();
      Asn1Codec.PathNode3 a = new Asn1Codec.PathNode3(), b = new Asn1Codec.PathNode3(), c = new Asn1Codec.PathNode3();
      root.Append(a);
      root.Append(b);
      root.InsertAt(c, 0);
      Assert.Same(c, b.GetPreviousSibling());
      root.RemoveAt(1);
      Assert.Equal(2, root.GetChildCount());
      Assert.Same(a, b.GetPreviousSibling());
    }

    [Fact]
    public void Ed25519SignsTheRfc8032FirstVector()
    {
      byte[] secret = Hex("9d61b19deffd5a60ba844af492ec2cc44449c5697b326919703bac031cae7f60"), pub = new byte[32], sig = new byte[64];
      Asn1Codec.DigitalSignature.DerivePublicKey(secret, pub);
      Assert.Equal(Hex("d75a980182b10ab7d54bfed3c964073a0ee172f3daa62325af021a68f707511a"), pub);
      Asn1Codec.DigitalSignature.SignDetached(new byte[0], 0, 0, pub, secret, sig);
      Assert.Equal(Hex("e5564300c360ac729086e2cc806e828a84877f1eb8e5d974d873e065224901555fb8821590a33bacc61e39701cf9b46bd25bf5f0595bbe24655141438e7a100b"), sig);
      Assert.True(Asn1Codec.DigitalSignature.VerifyDetached(new byte[0], 0, 0, pub, sig));
      sig[5] ^= 1;
      Assert.False(Asn1Codec.DigitalSignature.VerifyDetached(new byte[0], 0, 0, pub, sig));
    }

    [Fact]
    public void Ed448SignsTheRfc8032FirstVector()
    {
      byte[] secret = Hex("6c82a562cb808d10d632be89c8513ebf6c929f34ddfa8c9f63c9960ef6e348a3528c8a3fcc2f044e39a3fc5b94492f8f032e7549a20098f95b");
      byte[] pub = new byte[57], sig = new byte[114];
      Asn1Codec.DigitalSignature.DerivePublicKey448(secret, pub);
      Assert.Equal(Hex("5fd7449b59b461fd2ce787ec616ad46a1da1342485a70e1f8a0ea75d80e96778edf124769b46c7061bd6783df1e50f6cd1fa1abeafe8256180"), pub);
      Asn1Codec.DigitalSignature.InternalSign(new byte[0], 0, 0, new byte[0], pub, secret, sig);
      Assert.Equal(Hex("533a37f6bbe457251f023c0d88f976ae2dfb504a843e34d2074fd823d41a591f2b233f034f628281f2fd7a22ddd47d7828c59bd0a21bfd3980ff0d2028d4b18a9df63e006c5d1c2d345b925d8dc00b4104852db99ac5c7cdda8530a113a0f4dbb61149f05a7363268c71d95808ff2e652600"), sig);
      Assert.True(Asn1Codec.DigitalSignature.InternalVerify(new byte[0], 0, 0, new byte[0], pub, sig));
      Assert.False(Asn1Codec.DigitalSignature.InternalVerify(new byte[] { 1 }, 0, 1, new byte[0], pub, sig));
    }

    [Fact]
    public void Ed448ExpandedKeySignatureChecksWithItsPublicKey()
    {
      byte[] secret = new byte[32], expanded = new byte[144], pub = new byte[56], sig = new byte[112], message = { 1, 2, 3 };
      for (int i = 0; i < 32; i++) secret[i] = (byte)(i * 5 + 1);
      Asn1Codec.DigitalSignature.ExpandSecretKey(secret, expanded);
      Asn1Codec.DigitalSignature.ExtractPublicKey(expanded, pub);
      Asn1Codec.DigitalSignature.HashSecretKey(message, 0, 3, expanded, sig);
      Assert.True(Asn1Codec.DigitalSignature.CheckSecretKey(message, 0, 3, pub, sig));
      Assert.False(Asn1Codec.DigitalSignature.CheckSecretKey(new byte[] { 1, 2, 4 }, 0, 3, pub, sig));
    }

    [Fact]
    public void AesManagedCipherEncryptsTheFips197Example()
    {
      // FIPS-197 appendix C.1 (AES-128), one block in ECB.
      var aes = new Asn1Codec.AesManagedCipher();
      aes.Mode = System.Security.Cryptography.CipherMode.ECB;
      byte[] key = Hex("000102030405060708090a0b0c0d0e0f"), plain = Hex("00112233445566778899aabbccddeeff");
      byte[] cipher = aes.CreateEncryptor(key, new byte[16]).TransformFinalBlock(plain, 0, 16);
      Assert.Equal(Hex("69c4e0d86a7b0430d8cdb78070b4c55a"), cipher);
      Assert.Equal(plain, aes.CreateDecryptor(key, new byte[16]).TransformFinalBlock(cipher, 0, 16));
    }

    [Fact]
    public void TeaCipherRunsCbcBothWays()
    {
      var tea = new Asn1Codec.TeaCipher();
      byte[] key = Hex("000102030405060708090a0b0c0d0e0f"), iv = Hex("0102030405060708"), plain = Hex("00112233445566778899aabbccddeeff");
      byte[] cipher = tea.CreateEncryptor(key, iv).TransformFinalBlock(plain, 0, 16);
      // CBC: the first block is the 64-round TEA of plain XOR iv, whatever comes after it.
      byte[] first = new byte[8];
      for (int i = 0; i < 8; i++) first[i] = (byte)(plain[i] ^ iv[i]);
      uint[] words = new uint[4];
      Asn1Codec.TeaCipher.LoadKey(key, words);
      Asn1Codec.TeaCipher.EncryptBlock(first, words, 64);
      Assert.Equal(first, cipher.Take(8).ToArray());
      Assert.Equal(plain, tea.CreateDecryptor(key, iv).TransformFinalBlock(cipher, 0, 16));
    }

    [Theory]
    [InlineData(0x00)] // prime256v1
    [InlineData(0x0F)] // sect113r1, a binary field
    public void CompressedGeneratorDecodesToItsY(int curveId)
    {
      var curve = new Asn1Codec.EcCurve3();
      curve.SetCurveId(curveId);
      byte[] compressed = Asn1Codec.EcCurve3.EncodePoint(curve.GeneratorX, curve.GeneratorY, curve, true, false);
      Assert.Equal(1 + curve.GeneratorX.Length, compressed.Length);
      byte[][] x = new byte[1][], y = new byte[1][];
      Assert.True(Asn1Codec.EcCurve3.TryDecodePoint(compressed, curve, x, y));
      Assert.Equal(curve.GeneratorY, y[0]);
      compressed[0] ^= 1; // the other y
      Assert.True(Asn1Codec.EcCurve3.TryDecodePoint(compressed, curve, x, y));
      Assert.NotEqual(curve.GeneratorY, y[0]);
    }

    [Fact]
    public void UncompressedGeneratorDecodesIntoEmptyHolders()
    {
      var curve = new Asn1Codec.EcCurve3();
      curve.SetCurveId(0x00); // prime256v1
      byte[] encoded = Asn1Codec.EcCurve3.EncodePoint(curve.GeneratorX, curve.GeneratorY, curve, false, false);
      byte[][] x = new byte[1][], y = new byte[1][];
      Assert.True(Asn1Codec.EcCurve3.TryDecodePoint(encoded, curve, x, y));
      Assert.Equal(curve.GeneratorX, x[0]);
      Assert.Equal(curve.GeneratorY, y[0]);
    }

    [Fact]
    public void DateValueReadsTheHttpDateExampleAsItsUnixTime()
    {
      // RFC 7231 section 7.1.1.1: Sun, 06 Nov 1994 08:49:37 GMT is 784111777 seconds after 1970.
      var date = new Asn1Codec.DateValue(Asn1Codec.DateValue.ParseDateLocal("Sun, 6 Nov 1994 08:49:37 +0000", false));
      Assert.Equal(784111777000L, date.ToUnixMilliseconds());
      Assert.Equal(784111777000L, new Asn1Codec.DateValue(784111777000L).ToUnixMilliseconds());
    }

    [Fact]
    public void DateValueRejectsAnUnknownDateFormat()
    {
      var e = Assert.Throws<Asn1Codec.OpmlException>(() => Asn1Codec.DateValue.ParseDate("not a date"));
      Assert.Contains("unknown format", e.Message);
    }

    [Fact]
    public void RsaSessionEncryptsToTheRecipientKeyAndItsOwnKeyDecrypts()
    {
      // As JweWriter and EncryptedDataWriter join it: Decrypt() encrypts the content to the
      // recipient key, Encrypt() decrypts it with the session's own key.
      var receiver = new Asn1Codec.CmsProcessor(null, new object());
      receiver.GenerateKeyPair();
      var sender = new Asn1Codec.CmsProcessor(null, new object());
      sender.SetRecipientKey(receiver.GetKey());
      sender.SetContent(System.Text.Encoding.UTF8.GetBytes("attack at dawn"));
      sender.Decrypt();
      byte[] cipher = sender.GetError();
      Assert.Equal(128, cipher.Length); // one block of the default 1024-bit key

      receiver.SetContent(cipher);
      receiver.Encrypt();
      Assert.Equal("attack at dawn", System.Text.Encoding.UTF8.GetString(receiver.GetError()));
    }

    [Fact]
    public void RsaSessionSignatureVerifiesOnlyForTheSignedData()
    {
      var signer = new Asn1Codec.CmsProcessor(null, new object());
      signer.GenerateKeyPair();
      signer.SetContent(System.Text.Encoding.UTF8.GetBytes("invoice 42"));
      signer.SignHash();
      byte[] signature = signer.GetSignature();

      var verifier = new Asn1Codec.CmsProcessor(null, new object());
      verifier.SetSignerKey(signer.GetKey());
      verifier.SetContent(System.Text.Encoding.UTF8.GetBytes("invoice 42"));
      verifier.SetSignature(signature);
      Assert.True(verifier.VerifyHash());
      verifier.SetContent(System.Text.Encoding.UTF8.GetBytes("invoice 43"));
      verifier.SetSignature(signature);
      Assert.False(verifier.VerifyHash());
    }

    [Fact]
    public void RsaSessionReadsTheNewInputFileAfterAnOutputFileFailed()
    {
      string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      System.IO.Directory.CreateDirectory(folder);
      try
      {
        string first = System.IO.Path.Combine(folder, "first.txt"), second = System.IO.Path.Combine(folder, "second.txt");
        System.IO.File.WriteAllText(first, "invoice 42");
        System.IO.File.WriteAllText(second, "invoice 43");
        var signer = new Asn1Codec.CmsProcessor(null, new object());
        signer.GenerateKeyPair();
        signer.SetInputFileName(first);
        signer.SetOutputFileName(System.IO.Path.Combine(folder, "missing", "out.bin"));
        Assert.ThrowsAny<Exception>(() => signer.SignHash());
        // The next operation reads its own input file, not the one left open by the failed one.
        signer.SetInputFileName(second);
        signer.SetOutputFileName("");
        signer.SignHash();

        var verifier = new Asn1Codec.CmsProcessor(null, new object());
        verifier.SetSignerKey(signer.GetKey());
        verifier.SetContent(System.Text.Encoding.UTF8.GetBytes("invoice 43"));
        verifier.SetSignature(signer.GetSignature());
        Assert.True(verifier.VerifyHash());
      }
      finally
      {
        System.IO.Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void RsaSessionRefusesToEncryptWithoutARecipientKey()
    {
      var sender = new Asn1Codec.CmsProcessor(null, new object());
      sender.SetContent(new byte[16]);
      var e = Assert.Throws<Asn1Codec.OpmlException>(() => sender.Decrypt());
      Assert.Contains("No RecipientKey specified", e.Message);
    }

    [Fact]
    public void OpenPgpPasswordMessageFromGpgDecrypts()
    {
      // gpg 2.2: printf 'hello from gpg' | gpg --symmetric --passphrase secret --cipher-algo AES128
      //   --s2k-digest-algo SHA1 --s2k-count 65536 --compress-algo none: a symmetric-key session key
      // packet (iterated and salted S2K) and an integrity-protected data packet around a literal one.
      byte[] message = Convert.FromBase64String("jA0EBwMC8sWSs8fVQOxg0j8BqH+MuOg7nbmzeJiVi8Gk+59sEXksJVUJXjgNWPxgzuaVx8YB7xw5aVoMfN+l63944Xf40vg4/57K2ff7pnw=");
      var packets = new Asn1Codec.EntryList();
      Asn1Codec.PacketFactory.ReadAll(packets, message, message.Length);
      var sessionKeyPacket = (Asn1Codec.SymmetricKeyEncryptedSessionKey)packets[0];
      var key = new Asn1Codec.ByteBuffer3();
      sessionKeyPacket.DecryptSessionKey("secret", key);
      var data = (Asn1Codec.SymmetricEncryptedIntegrityProtectedData)packets[1];
      var plain = new Asn1Codec.ByteBuffer3();
      data.DecryptTo(key.r(), key.Q(), sessionKeyPacket.HasSubpacketFlag(), plain);
      // DecryptTo keeps back the modification detection packet (0xD3 0x14 and the SHA-1 of the
      // prefix, the data and those two bytes); Reset hashes the two bytes and finds the digest
      // matches (it throws when it does not), as the in-memory decryption runs them.
      data.Reset();
      var inner = new Asn1Codec.EntryList();
      Asn1Codec.PacketFactory.ReadAll(inner, plain.r(), plain.Q());
      var literal = (Asn1Codec.LiteralDataPacket)inner[0];
      Assert.Equal("hello from gpg", System.Text.Encoding.UTF8.GetString(literal.GetData()));
    }

    [Fact]
    public void OpenPgpPasswordMessageRoundTrips()
    {
      // A literal packet, encrypted under a key made from the password by the default S2K
      // (iterated and salted SHA-1) with AES-128 (7), then read back as a received message is.
      var literal = new Asn1Codec.LiteralDataPacket();
      literal.ReadInto(System.Text.Encoding.UTF8.GetBytes("hello to gpg"), 12);
      var inner = new Asn1Codec.EntryList();
      inner.Add(literal);
      var plain = new Asn1Codec.ByteBuffer3();
      Asn1Codec.PacketFactory.WriteAll(inner, plain);
      var sessionKeyPacket = new Asn1Codec.SymmetricKeyEncryptedSessionKey();
      sessionKeyPacket.SetAlgorithm(7);
      var key = new Asn1Codec.ByteBuffer3();
      sessionKeyPacket.DecryptSessionKey("secret", key);
      var data = new Asn1Codec.SymmetricEncryptedIntegrityProtectedData();
      data.EncryptTo(key.r(), key.Q(), 7, plain.r(), plain.Q());
      var outer = new Asn1Codec.EntryList();
      outer.Add(sessionKeyPacket);
      outer.Add(data);
      var message = new Asn1Codec.ByteBuffer3();
      Asn1Codec.PacketFactory.WriteAll(outer, message);
      // (gpg 2.2 decrypts such a message with the password.)

      var received = new Asn1Codec.EntryList();
      Asn1Codec.PacketFactory.ReadAll(received, message.r(), message.Q());
      var receivedKey = new Asn1Codec.ByteBuffer3();
      ((Asn1Codec.SymmetricKeyEncryptedSessionKey)received[0]).DecryptSessionKey("secret", receivedKey);
      Assert.Equal(key.r(), receivedKey.r());
      var decrypted = new Asn1Codec.ByteBuffer3();
      var receivedData = (Asn1Codec.SymmetricEncryptedIntegrityProtectedData)received[1];
      receivedData.DecryptTo(receivedKey.r(), receivedKey.Q(), 7, decrypted);
      var packets = new Asn1Codec.EntryList();
      Asn1Codec.PacketFactory.ReadAll(packets, decrypted.r(), decrypted.Q());
      Assert.Equal("hello to gpg", System.Text.Encoding.UTF8.GetString(((Asn1Codec.LiteralDataPacket)packets[0]).GetData()));
    }

    [Theory]
    [InlineData(1)] // zip (raw deflate)
    [InlineData(2)] // zlib
    [InlineData(3)] // bzip2
    public void OpenPgpCompressedPacketReadsBack(int algorithm)
    {
      var literal = new Asn1Codec.LiteralDataPacket();
      byte[] text = System.Text.Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("squeeze me ", 200)));
      literal.ReadInto(text, text.Length);
      var inner = new Asn1Codec.EntryList();
      inner.Add(literal);
      var plain = new Asn1Codec.ByteBuffer3();
      Asn1Codec.PacketFactory.WriteAll(inner, plain);
      var compressed = new Asn1Codec.CompressedDataPacket();
      compressed.SetAlgorithm((byte)algorithm);
      compressed.WriteBytes(plain.r(), plain.Q());
      Assert.True(compressed.GetRawData().Length < text.Length / 4);
      var outer = new Asn1Codec.EntryList();
      outer.Add(compressed);
      var message = new Asn1Codec.ByteBuffer3();
      Asn1Codec.PacketFactory.WriteAll(outer, message);
      // (gpg 2.2 reads such packets, of each of the three algorithms.)

      var received = new Asn1Codec.EntryList();
      Asn1Codec.PacketFactory.ReadAll(received, message.r(), message.Q());
      var decompressed = new Asn1Codec.ByteBuffer3();
      ((Asn1Codec.CompressedDataPacket)received[0]).DecompressTo(decompressed);
      var packets = new Asn1Codec.EntryList();
      Asn1Codec.PacketFactory.ReadAll(packets, decompressed.r(), decompressed.Q());
      var readBack = (Asn1Codec.LiteralDataPacket)packets[0];
      Assert.Equal(text, readBack.GetData());
    }

    [Fact]
    public void OpenPgpLiteralPacketKeepsItsDateInMilliseconds()
    {
      // Packet times are held in milliseconds and written as seconds: a new literal packet is
      // dated now and reads back so, to the second.
      long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
      var list = new Asn1Codec.EntryList();
      list.Add(new Asn1Codec.LiteralDataPacket());
      var bytes = new Asn1Codec.ByteBuffer3();
      Asn1Codec.PacketFactory.WriteAll(list, bytes);
      var received = new Asn1Codec.EntryList();
      Asn1Codec.PacketFactory.ReadAll(received, bytes.r(), bytes.Q());
      long date = ((Asn1Codec.LiteralDataPacket)received[0]).GetModificationDate();
      Assert.InRange(date, now - 5000, now + 5000);
    }

    // A self-signed RSA certificate (openssl req -x509, serial 0x1234, CN "asn test", with a
    // basicConstraints extension) and "hello" signed with it (openssl cms -sign -nodetach).
    private const string TestCertificate = ""
      + "MIIB6jCCAVOgAwIBAgICEjQwDQYJKoZIhvcNAQELBQAwEzERMA8GA1UEAwwIYXNuIHRlc3QwHhcNMjYxMjEzMjIyMDI4WhcN"
      + "MzYxMjEwMjIyMDI4WjATMREwDwYDVQQDDAhhc24gdGVzdDCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAyJQPEPye/UTo"
      + "GbhpLydGF7oYMvxF8KxBM/kGT/1XM1BY/Trsd1uhL+dE0vXR5itAWKzTKRZ61XcEmRHIqhBlEBJD4XqToCyeIp2Sf1mRrpAB"
      + "bJcEO+7j1Vl+wiiw+E+Lev4CMM/iAMdov1oz+HuytN/JzDBCMT4oa9r3mm+ZPM8CAwEAAaNNMEswHQYDVR0OBBYEFJSSi1XD"
      + "2NEcy64sTppdjW+aYen3MB8GA1UdIwQYMBaAFJSSi1XD2NEcy64sTppdjW+aYen3MAkGA1UdEwQCMAAwDQYJKoZIhvcNAQEL"
      + "BQADgYEAgU1bXPf6TAFuvlu2LoApNeacbm3Iwy1ZFvFYGVsNEpPRp7D91JKrHBt5SIgCwPTwISuwgXDH7r3KxAZ4TX0j4grr"
      + "SdTTfjwX3StFS50f1uj1a/Qfc1aEpKEgSDSOYCpLsaTaahf9ExBp1Ou2LbTP91zpkNMq5RC9q2bs00w9mRw=";
    private const string TestSignedData = ""
      + "MIIC8AYJKoZIhvcNAQcCoIIC4TCCAt0CAQExDTALBglghkgBZQMEAgEwFAYJKoZIhvcNAQcBoAcEBWhlbGxvoIIB7jCCAeow"
      + "ggFToAMCAQICAhI0MA0GCSqGSIb3DQEBCwUAMBMxETAPBgNVBAMMCGFzbiB0ZXN0MB4XDTI2MTIxMzIyMjAyOFoXDTM2MTIx"
      + "MDIyMjAyOFowEzERMA8GA1UEAwwIYXNuIHRlc3QwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAMiUDxD8nv1E6Bm4aS8n"
      + "Rhe6GDL8RfCsQTP5Bk/9VzNQWP067HdboS/nRNL10eYrQFis0ykWetV3BJkRyKoQZRASQ+F6k6AsniKdkn9Zka6QAWyXBDvu"
      + "49VZfsIosPhPi3r+AjDP4gDHaL9aM/h7srTfycwwQjE+KGva95pvmTzPAgMBAAGjTTBLMB0GA1UdDgQWBBSUkotVw9jRHMuu"
      + "LE6aXY1vmmHp9zAfBgNVHSMEGDAWgBSUkotVw9jRHMuuLE6aXY1vmmHp9zAJBgNVHRMEAjAAMA0GCSqGSIb3DQEBCwUAA4GB"
      + "AIFNW1z3+kwBbr5bti6AKTXmnG5tyMMtWRbxWBlbDRKT0aew/dSSqxwbeUiIAsD08CErsIFwx+69ysQGeE19I+IK60nU0348"
      + "F90rRUudH9bo9Wv0H3NWhKShIEg0jmAqS7Gk2moX/RMQadTrti20z/dc6ZDTKuUQvatm7NNMPZkcMYHAMIG9AgEBMBkwEzER"
      + "MA8GA1UEAwwIYXNuIHRlc3QCAhI0MAsGCWCGSAFlAwQCATANBgkqhkiG9w0BAQEFAASBgGszqOWskU/GRV3t23ienvrQIrVP"
      + "Tr2MIqK8JtIYq0TNmrTsSIkLpm5y+VTaxAbRCrDmwjL89aaqTPaTpPVZG+Peetrv2+mL83B4CA9FAMOK/8s892/ZOCmckDtM"
      + "rJ2um1KdbNGi5ySfEnN2P6HmkcOODVONOyBASkNd3rDNIH5G";

    [Fact]
    public void CmsSignedDataReadsItsContentAndCertificate()
    {
      byte[] signed = Convert.FromBase64String(TestSignedData);
      var contentInfo = new Asn1Codec.ContentTypeChoice();
      contentInfo.ReadComplete(signed);
      Assert.Equal("1.2.840.113549.1.7.2", contentInfo.Version.Value);
      var signedData = (Asn1Codec.CmsSignedDataCodec)contentInfo.Recipient.Inner;
      Assert.Equal("1.2.840.113549.1.7.1", signedData.ContentInfo.Version.Value);
      Assert.Equal(1, signedData.Extensions.CaptureTag());
      var certificate = ((Asn1Codec.CertificateChoiceEncoder)signedData.Extensions.GetItem(0)).CertificateChoice;
      Assert.Equal(new byte[] { 0x12, 0x34 }, certificate.Content.SerialNumber.content);
      Assert.Equal(Convert.FromBase64String(TestCertificate), certificate.ToBytes());
      // Written back whole, the signed data gives the same bytes.
      Assert.Equal(signed, contentInfo.ToBytes());
    }

    [Fact]
    public void CertificateReadsTheSameFromAGrowingBuffer()
    {
      // Read a byte at a time, the optional version, unique ids and extensions are each decided
      // once, when the byte they may start at is there.
      byte[] der = Convert.FromBase64String(TestCertificate);
      var choice = new Asn1Codec.CertificateChoiceEncoder();
      int offset = 0;
      for (int n = 1; n <= der.Length && !choice.complete; n++)
      {
        offset = choice.ReadFrom(der.Take(n).ToArray(), offset);
      }
      Assert.True(choice.complete);
      var tbs = choice.CertificateChoice.Content;
      Assert.True(tbs.Version.IsEmptyAllowed());
      Assert.False(tbs.IssuerUniqueId.IsEmptyAllowed());
      Assert.True(tbs.Extensions.IsEmptyAllowed());
      Assert.Equal("1.2.840.113549.1.1.1", tbs.SubjectPublicKeyInfo.Algorithm.Oid.Value);
      Assert.Equal(der, choice.ToBytes());
    }

    [Fact]
    public void CertificateChoiceRefusesAnotherTag()
    {
      var choice = new Asn1Codec.CertificateChoiceEncoder();
      var error = Assert.Throws<Asn1Codec.OpmlException>(() => choice.ReadFrom(new byte[] { 0x31, 0x00 }, 0));
      Assert.Contains("ExtendedCertificateOrCertificate", error.Message);
    }

    // The same certificate and its key as PKCS#12 (openssl pkcs12 -export -legacy, password "pw").
    private const string TestPfx = ""
      + "MIIGEAIBAzCCBdYGCSqGSIb3DQEHAaCCBccEggXDMIIFvzCCAqcGCSqGSIb3DQEHBqCCApgwggKUAgEAMIICjQYJKoZIhvcN"
      + "AQcBMBwGCiqGSIb3DQEMAQYwDgQIEWf73S3sfOgCAggAgIICYPend9EZJhzthNaPQ5klU3SmYw0deeIfTAfenby+nwaxBVMv"
      + "Vk2tVPKfFutk/kdnfdbClghIvi1TOHVk3vBUgXM1z6YR9AYVtti3DUz6DSGatUunc8E1gRVxLZJS6M6fMT+ZumkB5T5nCY7+"
      + "evquWg0+7VYvPjBnv2UEnrl4mtVXt6TDTcAJ+ZkYYun0Bkda9QBmtzA7NZLLKIrOUBlaLAFZnk+h1flPM7BhkCfupdyh+oiF"
      + "QVtsm69stQwL1Fs2a5y1ZQg//vi0lTVf9Y8Pe1ikNw6US9XZGpNegoLriUbRyPpCVfiyLd3ha+X1W56JGQ+txkjMXnLgMC/B"
      + "MvCnVurItDKqdwFpr7nQ6o495dOf57huwUtg3J/Kw/N3pMfQpgFiSHhK6qW45F1XG7uOp4647+hQOhMVcOMgS12EOBOf/MnT"
      + "fNAOJkFx/PcOQo8FcU4cMxegR3rAgdR0WnbHT+bpuKajYku40ci9bvplC0vESHBkjjCluKlPp0+FHgt2v0qJ29bRRp6qsi2C"
      + "clgL9NzNoLqTF1Rf6Ru/Q/Y3bpvEPd76Mhb7Y7grzuM7grfPclVRfzBPqDKW1znznqcygslBRLftine9Tbagh3b+/ljgm2AY"
      + "IWPQO3YpNtHqMKm9Ys0JxRwAvBCe6vUnFQdJ1YMdmYELTyKNgWCIakzJBcv75q8Trxw+NvLQDNMGM2PBMNyAXDwrJNchkeRt"
      + "N21/a75erbgHlP8HCEnQJfK0oWXynyqivAzUjUY8bAWzZ5ih5NM+61vyqs2yubCCkXNFYz5BKibkW/NRhJWkdBKp0Jb5MIID"
      + "EAYJKoZIhvcNAQcBoIIDAQSCAv0wggL5MIIC9QYLKoZIhvcNAQwKAQKgggKmMIICojAcBgoqhkiG9w0BDAEDMA4ECB4BG+97"
      + "iaGCAgIIAASCAoAMJ8NARPZzxQe1Rj5z7+tkCflCQfrm0/RY1RvgK43RfjTqz5x9MLJIHRuFfqhztCGfn1WRLSuOF+h0X4Mh"
      + "gkHKtoMH7fa1K7BNT4hL66LR7kdAWKiSrxIH04Zzk0B4p1Wc0BG64JeyaYxdwS/mcykZmAq134u4eYqvv4Nh5suCRBQM9kJU"
      + "TraRC5veAzJDE35g3XFLkPr4BLTarb1KlQgry9TNns5BiLg1og+3Y1j+1SlCUEXzLCc7xexjKCxXsAEY3f1bzjYBT4+kx55l"
      + "uCCnAXK6WVg1y4u4QGgqZLmxI6X20Vyg3BClZmTk3OYVZkGH/vWDbGA6s6t0CWZnYsNsZmF1u+58o0J3cgz5wnPsmFYYQPbq"
      + "FRQCT9clNIq6ElYSuSuQ/c01bZb33Umt9NQzxYED3AbZqjMuGrrq7hT5Hfic51UcPgK8ACffPQN0Lf2YTlz667c/6K6RmTp+"
      + "/VwWW6/SK7fP19I+OMGRfJrH+fKliuS3jOWMAWULzpyNfVlXZzV5KCVsRP7VTnPb7i/EZp2MJNHkJDmN44y9igG5B6wX0Q9D"
      + "4qKN56Iz4h0sBw34dSXe8xvU27RkzjOSlaSS28y2OMULJLIobuJ+VLbbMh+CLktD79NXjpLPVQSiUZfawERnjhDtqO41U4a3"
      + "UHYsGTp4LyTal2YQiFdcnbqazL+DGn6fhS4Q+cEdRemJiJxKhxJfEy5N7xIc0DD/MddhOYsmZ00YZMMHUP0fi2ycyTHUOuYI"
      + "2Feyfx+UwhFEv0ldwzlFM5pB2kIlXtDTh/k5GSx3QuWGfpwTxhzbh9gZFzhzdj437B4Y/geFZuw3irdTW+iWyntxnlmmpJfv"
      + "ZbagMTwwFQYJKoZIhvcNAQkUMQgeBgBhAHMAbjAjBgkqhkiG9w0BCRUxFgQUv19k1zQDz3UriVxCKARW1ggTu3UwMTAhMAkG"
      + "BSsOAwIaBQAEFDhHkjFsFsp5u0C5kz1LpQnqYPZtBAihAiYB4CDiPAICCAA=";

    [Fact]
    public void PfxReadsItsAuthenticatedSafeAndMac()
    {
      byte[] pfx = Convert.FromBase64String(TestPfx);
      var codec = new Asn1Codec.SequenceCodec();
      codec.ReadComplete(pfx);
      Assert.Equal(3, codec.Header.Value);
      Assert.Equal("1.2.840.113549.1.7.1", codec.Body.Version.Value);
      Assert.True(codec.Footer.IsEmptyAllowed());
      var safe = new Asn1Codec.ContentInfosCodec();
      safe.ReadComplete(((Asn1Codec.StreamingOctetString)codec.Body.Recipient.Inner).content);
      // The certificate goes in an encrypted-data bag, the shrouded key in a data bag.
      Assert.Equal(2, safe.CaptureTag());
      Assert.Equal("1.2.840.113549.1.7.6", ((Asn1Codec.ContentTypeChoice)safe.GetItem(0)).Version.Value);
      Assert.Equal("1.2.840.113549.1.7.1", ((Asn1Codec.ContentTypeChoice)safe.GetItem(1)).Version.Value);
      Assert.Equal(pfx, codec.ToBytes());
    }

    [Fact]
    public void PfxStoreListsItsCertificateWithItsKey()
    {
      string path = System.IO.Path.GetTempFileName();
      System.IO.File.WriteAllBytes(path, Convert.FromBase64String(TestPfx));
      var manager = new Asn1Codec.CertificateManager(null, new object(), true);
      manager.SetStoreType(2);
      manager.SetStoreData(System.Text.Encoding.UTF8.GetBytes(path));
      manager.SetStoreName("pw");
      // Subject, issuer, serial number and whether the store holds its private key.
      Assert.Equal("CN=asn test\tCN=asn test\t1234\tTrue", manager.SerializeCertificateChain().Trim());
      var store = new Asn1Codec.PfxCertificateStore();
      store.SendBytes(2, System.Text.Encoding.UTF8.GetBytes(path), "pw");
      // The certificate found by its common name; its key by the certificate's local key id.
      Asn1Codec.TableInfo2 found = store.GetCredential("asn test", null);
      var certificate = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(found.GetData());
      var key = (Asn1Codec.ILeafNode)store.GetSession(found.GetAlias(), "pw");
      var modulus = ((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)certificate.GetPublicKey()).Modulus;
      Assert.Equal(modulus, new Org.BouncyCastle.Math.BigInteger(1, key.GetRoot().ToByteArray()));
    }

    [Fact]
    public void NtlmNegotiateCarriesTheWorkstationNameSet()
    {
      var ntlm = new Asn1Codec.NtlmAuthenticator(false);
      ntlm.SetWorkstationName("DESK1");
      byte[] token = ntlm.Authenticate("NTLM", "user", "corp", "secret", "server", null, null);
      // The workstation field of a negotiate message: length, length again, offset (bytes 24-31).
      Assert.Equal(5, BitConverter.ToInt16(token, 24));
      Assert.Equal("DESK1", System.Text.Encoding.ASCII.GetString(token, BitConverter.ToInt32(token, 28), 5));
      Assert.Equal("DESK1", ntlm.GetWorkstationName());
    }

    [Fact]
    public void PacketBufferRefusesACStringWithNoTerminator()
    {
      var packet = new Asn1Codec.PacketBuffer(System.Text.Encoding.ASCII.GetBytes("NTLMSSP"));
      Assert.Throws<Asn1Codec.MimeCodecException>(() => packet.ReadCString());
    }

    [Fact]
    public void PfxStoreRefusesAWrongPassword()
    {
      var store = new Asn1Codec.PfxCertificateStore();
      var error = Assert.Throws<Asn1Codec.OpmlException>(() => store.SendBytes(3, Convert.FromBase64String(TestPfx), "wrong"));
      Assert.Contains("password is not correct", error.Message);
    }

    [Fact]
    public void P7bStoreListsItsCertificates()
    {
      var manager = new Asn1Codec.CertificateManager(null, new object(), true);
      manager.SetStoreType(12);
      manager.SetStoreData(Convert.FromBase64String(TestSignedData));
      Assert.StartsWith("CN=asn test\tCN=asn test\t1234\t", manager.SerializeCertificateChain());
    }

    [Fact]
    public void CertificateRequestIsSignedWithTheSignatureAlgorithm()
    {
      // Without the platform API the request is signed by the framework's RSA key container
      // (Mono makes its key on first use), with the signature algorithm set (SHA256 by default).
      var manager = new Asn1Codec.CertificateManager(null, new object(), true);
      string container = "req-" + Guid.NewGuid().ToString("N");
      try
      {
        string pem = manager.CreateCertificateRequest("CN=requester", container);
        string body = System.Text.RegularExpressions.Regex.Replace(pem, "-----[^-]+-----|\\s", "");
        var request = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(Convert.FromBase64String(body));
        Assert.Equal("1.2.840.113549.1.1.11", request.SignatureAlgorithm.Algorithm.Id);
        Assert.True(request.Verify());
        Assert.Equal("CN=requester", request.GetCertificationRequestInfo().Subject.ToString());
      }
      finally
      {
        manager.DeleteKeyContainer(container);
      }
    }

    [Fact]
    public void CertificateSelectorListsAPfxStore()
    {
      // The WinForms picker needs an X display.
      XDisplay.Ensure();
      string path = System.IO.Path.GetTempFileName();
      System.IO.File.WriteAllBytes(path, Convert.FromBase64String(TestPfx));
      Type type = typeof(Asn1Codec.CertificateManager).Assembly.GetType("Asn1Codec.CertificateSelectorForm");
      var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
      using (var form = (IDisposable)Activator.CreateInstance(type))
      {
        // Handed a PFX certificate, the picker opens its PFX tab and lists the file's certificates.
        type.GetProperty("CurrentEntry", flags).SetValue(form, new Asn1Codec.Certificate(2, path, "pw", "*"));
        // Its PFX list shows each certificate's subject, issuer and expiry date.
        object list = type.GetField("PfxCertificatesList", flags).GetValue(form);
        object items = list.GetType().GetProperty("Items").GetValue(list);
        Assert.Equal(1, (int)items.GetType().GetProperty("Count").GetValue(items));
        object item = items.GetType().GetProperty("Item", new[] { typeof(int) }).GetValue(items, new object[] { 0 });
        Assert.Equal("CN=asn test", (string)item.GetType().GetProperty("Text").GetValue(item));
      }
    }

    [Fact]
    public void PemStoreReadsAnEcPrivateKey()
    {
      // openssl ecparam -name prime256v1 -genkey; its private value is 27c5...901f.
      string pem = "-----BEGIN EC PRIVATE KEY-----\n"
        + "MHcCAQEEICfFptau3OReKZiibEZz1s+Tls/bqcsr8fpMeiwD5pAfoAoGCCqGSM49\n"
        + "AwEHoUQDQgAEnPJw8VfGhkPhq9ARGhjjovcQGtV28P3GAJXKKgy3v1v2dnKa1nr3\n"
        + "gxVvByyKOjINGaH88JdP3FjnM/FAtpi8eg==\n-----END EC PRIVATE KEY-----\n";
      var store = new Asn1Codec.CertificateStore();
      store.SendBytes(7, System.Text.Encoding.ASCII.GetBytes(pem), "");
      Assert.Equal(3, store.GetPoolSize());
      var key = (Asn1Codec.IDetailNode)store.GetSession("", "");
      Assert.Equal("27c5a6d6aedce45e2998a26c4673d6cf9396cfdba9cb2bf1fa4c7a2c03e6901f", BitConverter.ToString(key.GetDetail().ToByteArray()).Replace("-", "").ToLowerInvariant());
      // With no certificate given, the store makes one for the key, signed by it.
      var certificate = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(store.GetCredential("*", null).GetData());
      Assert.StartsWith("CN=pem_key_", certificate.SubjectDN.ToString());
      certificate.Verify(certificate.GetPublicKey());
    }

    [Fact]
    public void PemStoreDecryptsAnOpenSshKeyWithItsPassphrase()
    {
      // ssh-keygen -t ecdsa -N pw -Z aes256-cbc: the key under a bcrypt_pbkdf key (16 rounds).
      string key = "-----BEGIN OPENSSH PRIVATE KEY-----\n"
        + "b3BlbnNzaC1rZXktdjEAAAAACmFlczI1Ni1jYmMAAAAGYmNyeXB0AAAAGAAAABCnQc4mzb\n"
        + "DFscvb5v7YOAtQAAAAEAAAAAEAAABoAAAAE2VjZHNhLXNoYTItbmlzdHAyNTYAAAAIbmlz\n"
        + "dHAyNTYAAABBBAeoinJZxVszNlbElDNNJJkSkykCDmDGXKGmlcJ/6NPFGUKk5OmMd8hAFx\n"
        + "rklWHToaDM+6ZqUcc8aa/EcMBpeSYAAACg4/S+3VZvngAXK5H/nfDlN1CqpMIkspZAasgV\n"
        + "6FHAnlEtaIYMRMOrG9tU9IoT0cLThxn2i9ljFkiLexNLcR8x9Ej8Oc5R27pgsu+r0pxFjM\n"
        + "jar5YTJodQomuxShKY3fGu9SIIt2WP9WjmJqn/9FJfKc4ErsEsygDlD87dEOxnKJbC6mIq\n"
        + "s/PbCoUH+sFoBUrkRrCkMPstlc9hddPCBjZuNg==\n-----END OPENSSH PRIVATE KEY-----\n";
      var store = new Asn1Codec.CertificateStore();
      store.SendBytes(7, System.Text.Encoding.ASCII.GetBytes(key), "pw");
      var point = ((Asn1Codec.IStructNode)store.GetSessionBytes("", null)).GetStruct();
      // The public point of the key (ssh-keygen -y) starts 07a88a72.
      Assert.StartsWith("07a88a72", BitConverter.ToString(point.GetX().ToByteArray()).Replace("-", "").ToLowerInvariant());
      Assert.NotNull(store.GetSession("", ""));
    }

    [Fact]
    public void StoreManagerIssuesACertificateFromARequest()
    {
      // The issuer goes into the user's "My" store; Mono keeps a store certificate's private key in
      // its key pairs, under the hex of the certificate's SHA-256 to-be-signed hash.
      var issuer = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(TestPfx), "pw", System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
      var issuerCertificate = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(issuer);
      string container = BitConverter.ToString(System.Security.Cryptography.SHA256.Create().ComputeHash(issuerCertificate.GetTbsCertificate())).Replace("-", "");
      var issuerKey = new System.Security.Cryptography.RSACryptoServiceProvider(new System.Security.Cryptography.CspParameters { KeyContainerName = container });
      issuerKey.ImportParameters(((System.Security.Cryptography.RSA)issuer.PrivateKey).ExportParameters(true));
      issuerKey.PersistKeyInCsp = true;
      var platform = new System.Security.Cryptography.X509Certificates.X509Store("My", System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
      platform.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
      platform.Add(issuer);
      platform.Close();
      try
      {
        var generator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
        generator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 1024));
        var pair = generator.GenerateKeyPair();
        var names = new Org.BouncyCastle.Asn1.X509.GeneralNames(new Org.BouncyCastle.Asn1.X509.GeneralName(2, "req.example"));
        var extensions = new Org.BouncyCastle.Asn1.X509.X509Extensions(new System.Collections.Generic.Dictionary<Org.BouncyCastle.Asn1.DerObjectIdentifier, Org.BouncyCastle.Asn1.X509.X509Extension> { { Org.BouncyCastle.Asn1.X509.X509Extensions.SubjectAlternativeName, new Org.BouncyCastle.Asn1.X509.X509Extension(false, new Org.BouncyCastle.Asn1.DerOctetString(names)) } });
        var attribute = new Org.BouncyCastle.Asn1.Pkcs.AttributePkcs(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.Pkcs9AtExtensionRequest, new Org.BouncyCastle.Asn1.DerSet(extensions));
        var request = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest("SHA256WITHRSA", new Org.BouncyCastle.Asn1.X509.X509Name("CN=requester"), pair.Public, new Org.BouncyCastle.Asn1.DerSet(attribute), pair.Private);
        string pem = "-----BEGIN NEW CERTIFICATE REQUEST-----\r\n" + Convert.ToBase64String(request.GetEncoded()) + "\r\n-----END NEW CERTIFICATE REQUEST-----\r\n";
        var store = new Asn1Codec.CertificateStoreManager();
        store.SendBytes(0, System.Text.Encoding.UTF8.GetBytes("My"), "pw");
        // The issuer is selected by its subject; its key signs the certificate.
        store.GetCredential("CN=asn test", null);
        string issued = store.ExecuteLong(System.Text.Encoding.ASCII.GetBytes(pem), 77, 0, 30, "SHA256");
        var certificate = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(System.Text.Encoding.ASCII.GetBytes(issued));
        certificate.Verify(issuerCertificate.GetPublicKey());
        Assert.Equal("CN=requester", certificate.SubjectDN.ToString());
        Assert.Equal("CN=asn test", certificate.IssuerDN.ToString());
        Assert.Equal(77, certificate.SerialNumber.IntValue);
        // The extensions the request asks for are copied into the certificate.
        Assert.Equal("req.example", certificate.GetSubjectAlternativeNames()[0][1]);
      }
      finally
      {
        platform.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
        platform.Remove(issuer);
        platform.Close();
        issuerKey.PersistKeyInCsp = false;
        issuerKey.Clear();
      }
    }

    [Fact]
    public void DsaComponentSignsAndVerifies()
    {
      var signer = new Asn1Codec.CertificateStoreWrapper();
      signer.GenerateKeyPair();
      byte[] data = System.Text.Encoding.ASCII.GetBytes("signed text");
      signer.SetDataBuffer(data);
      signer.Sign();
      byte[] signature = signer.GetSignature();
      // The signature is r and s (20 bytes each) over the SHA-256 hash cut to q's length, as the framework's DSA checks it.
      var check = new System.Security.Cryptography.DSACryptoServiceProvider();
      check.ImportParameters(new System.Security.Cryptography.DSAParameters { P = signer.GetKeyP(), Q = signer.GetKeyQ(), G = signer.GetKeyG(), Y = signer.GetKeyY() });
      Assert.True(check.VerifySignature(System.Security.Cryptography.SHA256.Create().ComputeHash(data).Take(20).ToArray(), signature));
      var verifier = new Asn1Codec.CertificateStoreWrapper();
      verifier.SetSignerKey(signer.GetKeyP(), signer.GetKeyQ(), signer.GetKeyG(), signer.GetKeyY());
      verifier.SetSignature(signature);
      verifier.SetDataBuffer(data);
      Assert.True(verifier.Verify());
      verifier.SetDataBuffer(System.Text.Encoding.ASCII.GetBytes("other text"));
      Assert.False(verifier.Verify());
    }

    [Fact]
    public void DsaComponentDerSignatureHoldsPositiveIntegers()
    {
      var signer = new Asn1Codec.CertificateStoreWrapper();
      signer.GenerateKeyPair();
      signer.QueryProperty("HashSignatureFormat=1");
      byte[] data = System.Text.Encoding.ASCII.GetBytes("signed text");
      byte[] hash = System.Security.Cryptography.SHA256.Create().ComputeHash(data).Take(20).ToArray();
      var group = new Org.BouncyCastle.Crypto.Parameters.DsaParameters(new Org.BouncyCastle.Math.BigInteger(1, signer.GetKeyP()), new Org.BouncyCastle.Math.BigInteger(1, signer.GetKeyQ()), new Org.BouncyCastle.Math.BigInteger(1, signer.GetKeyG()));
      var check = new Org.BouncyCastle.Crypto.Signers.DsaSigner();
      check.Init(false, new Org.BouncyCastle.Crypto.Parameters.DsaPublicKeyParameters(new Org.BouncyCastle.Math.BigInteger(1, signer.GetKeyY()), group));
      // r or s has its top bit set in most signatures; DER then needs a leading zero byte to keep the INTEGER positive.
      for (int i = 0; i < 8; i++)
      {
        signer.SetDataBuffer(data);
        signer.Sign();
        var sequence = (Org.BouncyCastle.Asn1.Asn1Sequence)Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(signer.GetSignature());
        Assert.True(check.VerifySignature(hash, Org.BouncyCastle.Asn1.DerInteger.GetInstance(sequence[0]).Value, Org.BouncyCastle.Asn1.DerInteger.GetInstance(sequence[1]).Value));
      }
    }

    private sealed class StoreEvents : Asn1Codec.CipherEventSource
    {
      internal string Listed = "";
      public void OnItemChangedWithIndex(byte[] buffer, string subject, string issuer, string status, int code, int index) { }
      public void OnItemChanged(byte[] buffer, string subject, string issuer, string status, bool trusted) { Listed += subject + "/" + trusted + ";"; }
      public void OnCodeChanged(int code, string message) { }
      public void OnNamedChanged(string name, int code, string message, int level) { }
      public void OnNameChanged(string name) { }
    }

    [Fact]
    public void CertificateComponentReportsTheStoreCertificatesToItsListener()
    {
      var events = new StoreEvents();
      var component = new Asn1Codec.CertificateStore2(events);
      component.SetKeyType(3);
      component.WriteStored(Convert.FromBase64String(TestPfx));
      component.WriteNamed("pw");
      component.ReadQuaternary();
      Assert.Equal("CN=asn test/True;", events.Listed);
    }

    [Fact]
    public void Pbkdf2KeyLengthIsInBitsAndCutFromWholeBlocks()
    {
      // 256 bits of HMAC-SHA1 (20-byte blocks): two blocks, cut to 32 bytes.
      byte[] password = System.Text.Encoding.ASCII.GetBytes("password");
      byte[] salt = System.Text.Encoding.ASCII.GetBytes("saltsalt");
      var pbkdf2 = new Asn1Codec.Pbkdf2KeyDerivation();
      pbkdf2.SetPassword(password);
      pbkdf2.SetSalt(salt);
      pbkdf2.SetIterationCount(1000);
      pbkdf2.SetDerivedLength(256);
      byte[] expected = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, 1000).GetBytes(32);
      Assert.Equal(expected, pbkdf2.DeriveKey());
    }

    [Fact]
    public void HmacKeyDeriverFillsKeyThenIvFromOnePbkdf2Stream()
    {
      // A hash name with "hmac" in it goes to PBKDF2; the IV takes the bytes after the key's.
      var deriver = new Asn1Codec.HmacComputer();
      deriver.SetHashName("HMACSHA1");
      deriver.SetPassword("password");
      deriver.SetSalt(System.Text.Encoding.ASCII.GetBytes("saltsalt"));
      byte[] key = new byte[16], iv = new byte[8];
      deriver.ComputeIndexedBlock(1000, key, iv);
      byte[] expected = new System.Security.Cryptography.Rfc2898DeriveBytes(System.Text.Encoding.ASCII.GetBytes("password"), System.Text.Encoding.ASCII.GetBytes("saltsalt"), 1000).GetBytes(24);
      Assert.Equal(expected.Take(16).ToArray(), key);
      Assert.Equal(expected.Skip(16).ToArray(), iv);
    }

    [Fact]
    public void EcdsaMessageSignatureVerifiesOnlyForTheSignedHash()
    {
      // SecureMessageProcessor on the managed ECC engine: a new P-256 key signs a SHA-256 hash
      // and verifies it through the signer key; another hash does not verify.
      var processor = new Asn1Codec.SecureMessageProcessor(null, new object());
      processor.SetUseInternalApi(false);
      processor.GenerateKeyPair();
      processor.SetSignerKeyStore(processor.GetKeyStore());
      byte[] hash = System.Security.Cryptography.SHA256.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes("hello"));
      processor.SetInputData(hash);
      processor.Sign();
      Assert.NotEmpty(processor.GetSignatureBuffer());
      Assert.True(processor.Verify());
      hash[0] ^= 1;
      processor.SetInputData(hash);
      Assert.False(processor.Verify());
    }

    [Fact]
    public void EcPublicKeyPemHoldsNoPrivatePart()
    {
      // A new P-256 key: the public PEM is a PUBLIC KEY block; the private part goes only into
      // the private PEM.
      var processor = new Asn1Codec.SecureMessageProcessor(null, new object());
      processor.SetUseInternalApi(false);
      processor.GenerateKeyPair();
      Asn1Codec.EcKeyMaterial key = processor.GetKeyStore();
      string pem = key.ExportPublicPem();
      Assert.StartsWith("-----BEGIN PUBLIC KEY-----", pem);
      Assert.DoesNotContain("PRIVATE", pem);
      Assert.Contains("-----BEGIN EC PRIVATE KEY-----", key.ExportPrivatePem());
    }

    [Fact]
    public void Pkcs12KeyDerivationMatchesRfc7292()
    {
      // KeyDeriver is the PKCS#12 key derivation (RFC 7292 B.2): the password as big-endian
      // UTF-16 with a two-byte terminator, diversifiers 1 (key), 2 (IV), 3 (MAC key).
      byte[] salt = { 1, 2, 3, 4, 5, 6, 7, 8 };
      var deriver = new Asn1Codec.KeyDeriver();
      deriver.SetHashName("SHA1");
      deriver.SetPassword("secret");
      deriver.SetSalt(salt);
      var generator = new Org.BouncyCastle.Crypto.Generators.Pkcs12ParametersGenerator(new Org.BouncyCastle.Crypto.Digests.Sha1Digest());
      generator.Init(Org.BouncyCastle.Crypto.PbeParametersGenerator.Pkcs12PasswordToBytes("secret".ToCharArray()), salt, 2048);
      var keyAndIv = (Org.BouncyCastle.Crypto.Parameters.ParametersWithIV)generator.GenerateDerivedParameters("DESEDE", 192, 64);
      Assert.Equal(((Org.BouncyCastle.Crypto.Parameters.KeyParameter)keyAndIv.Parameters).GetKey(), deriver.DeriveKeyFilledOnes(2048, 24));
      Assert.Equal(keyAndIv.GetIV(), deriver.DeriveKeyFilledTwos(2048, 8));
      var mac = (Org.BouncyCastle.Crypto.Parameters.KeyParameter)generator.GenerateDerivedMacParameters(160);
      Assert.Equal(mac.GetKey(), deriver.DeriveKeyFilledThrees(2048, 20));
    }

    [Fact]
    public void AesComponentEncryptsAsCbcWithPkcs7AndBack()
    {
      // PlainStream, the AES component of the cipher stream processor: key, IV, input bytes in;
      // the default mode and padding give the framework's AES-CBC with PKCS#7.
      byte[] key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
      byte[] iv = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();
      byte[] plain = System.Text.Encoding.ASCII.GetBytes("attack at dawn, twice over");
      var aes = new Asn1Codec.PlainStream(null, new object());
      aes.SetKey(key);
      aes.SetResult(iv);
      aes.SetKeyMaterial(plain);
      aes.EncryptStream();
      byte[] cipher = aes.GetIvBytes();
      byte[] expected = System.Security.Cryptography.Aes.Create().CreateEncryptor(key, iv).TransformFinalBlock(plain, 0, plain.Length);
      Assert.Equal(expected, cipher);
      aes.SetKeyMaterial(cipher);
      aes.DecryptStream();
      Assert.Equal(plain, aes.GetIvBytes());
    }

    [Fact]
    public void AesGcmComponentGivesEachEncryptionsOwnAuthTag()
    {
      // CipherMode 6 is GCM; the AuthTag setting reads the tag of the last encryption as hex.
      byte[] key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
      byte[] plain = System.Text.Encoding.ASCII.GetBytes("attack at dawn");
      var aes = new Asn1Codec.PlainStream(null, new object());
      aes.SetCipherMode(6);
      aes.SetKey(key);
      foreach (byte start in new byte[] { 100, 200 })
      {
        byte[] iv = Enumerable.Range(start, 12).Select(i => (byte)i).ToArray();
        aes.SetResult(iv);
        aes.SetKeyMaterial(plain);
        aes.EncryptStream();
        var gcm = new Org.BouncyCastle.Crypto.Modes.GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine());
        gcm.Init(true, new Org.BouncyCastle.Crypto.Parameters.AeadParameters(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key), 128, iv));
        byte[] sealedText = new byte[gcm.GetOutputSize(plain.Length)];
        gcm.DoFinal(sealedText, gcm.ProcessBytes(plain, 0, plain.Length, sealedText, 0));
        Assert.Equal(BitConverter.ToString(gcm.GetMac()).Replace("-", ""), ((Asn1Codec.SessionBase)aes).QueryProperty("AuthTag"), true);
      }
    }

    [Fact]
    public void XteaComponentStandardVariantMatchesXtea()
    {
      // IntValue, the TEA-family component: variant 1 (XTEA), 32 cycles and the standard
      // grouping (XTEAAlgorithm=1) give XTEA's ciphertext in ECB with no padding.
      byte[] key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
      byte[] plain = Enumerable.Range(0, 16).Select(i => (byte)(i * 7)).ToArray();
      var xtea = new Asn1Codec.IntValue(null, new object());
      xtea.SetValue(1);
      xtea.SetTeaRounds(32);
      ((Asn1Codec.SessionBase)xtea).QueryProperty("XTEAAlgorithm=1");
      xtea.SetCipherMode(1);
      xtea.SetPaddingIndex(2);
      xtea.SetKey(key);
      xtea.SetKeyMaterial(plain);
      xtea.EncryptStream();
      var engine = new Org.BouncyCastle.Crypto.Engines.XteaEngine();
      engine.Init(true, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key));
      byte[] expected = new byte[16];
      engine.ProcessBlock(plain, 0, expected, 0);
      engine.ProcessBlock(plain, 8, expected, 8);
      Assert.Equal(expected, xtea.GetIvBytes());
    }

    [Fact]
    public void JweDirectKeyTokenReadsBackAndDecryptsAnOutsideToken()
    {
      // JweWriter, "dir" with A128GCM: a compact token made here decrypts back; a token made
      // outside it (AES-GCM over the same protected header, RFC 7516) decrypts too.
      byte[] key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
      var writer = new Asn1Codec.JweWriter(null, new object());
      writer.SetEncryptionAlgorithm(6);
      writer.SetContentEncryptionAlgorithm(3);
      writer.SetKeyBytes(key);
      writer.WriteProtectedHeader(System.Text.Encoding.UTF8.GetBytes("payload text"));
      writer.Encrypt();
      string token = System.Text.Encoding.ASCII.GetString(writer.GetSecondaryHeader());
      Assert.Equal(5, token.Split('.').Length);
      Assert.Equal("", token.Split('.')[1]);
      var reader = new Asn1Codec.JweWriter(null, new object());
      reader.SetKeyBytes(key);
      reader.WriteProtectedHeader(System.Text.Encoding.ASCII.GetBytes(token));
      reader.Decrypt();
      Assert.Equal("payload text", System.Text.Encoding.UTF8.GetString(reader.GetSecondaryHeader()));

      string header = B64Url(System.Text.Encoding.UTF8.GetBytes("{\"alg\":\"dir\",\"enc\":\"A128GCM\"}"));
      byte[] iv = Enumerable.Range(50, 12).Select(i => (byte)i).ToArray();
      var gcm = new Org.BouncyCastle.Crypto.Modes.GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine());
      gcm.Init(true, new Org.BouncyCastle.Crypto.Parameters.AeadParameters(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key), 128, iv, System.Text.Encoding.ASCII.GetBytes(header)));
      byte[] plain = System.Text.Encoding.UTF8.GetBytes("made elsewhere");
      byte[] sealedData = new byte[gcm.GetOutputSize(plain.Length)];
      gcm.DoFinal(sealedData, gcm.ProcessBytes(plain, 0, plain.Length, sealedData, 0));
      string outside = header + ".." + B64Url(iv) + "." + B64Url(sealedData.Take(plain.Length).ToArray()) + "." + B64Url(sealedData.Skip(plain.Length).ToArray());
      var second = new Asn1Codec.JweWriter(null, new object());
      second.SetKeyBytes(key);
      second.WriteProtectedHeader(System.Text.Encoding.ASCII.GetBytes(outside));
      second.Decrypt();
      Assert.Equal("made elsewhere", System.Text.Encoding.UTF8.GetString(second.GetSecondaryHeader()));
    }

    [Fact]
    public void JweWriterReadsTheNewInputFileAfterTheOutputFileFailed()
    {
      // The output file can't be made (its folder is missing): the input file opened for it is closed, so the
      // next Encrypt reads the input file set then.
      byte[] key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
      string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "jwe-" + Guid.NewGuid().ToString("N"));
      System.IO.Directory.CreateDirectory(dir);
      try
      {
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "a.txt"), "first");
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "b.txt"), "second");
        var writer = new Asn1Codec.JweWriter(null, new object());
        writer.SetEncryptionAlgorithm(6);
        writer.SetContentEncryptionAlgorithm(3);
        writer.SetKeyBytes(key);
        writer.SetInputPath(System.IO.Path.Combine(dir, "a.txt"));
        writer.SetOutputPath(System.IO.Path.Combine(dir, "missing", "a.jwe"));
        Assert.ThrowsAny<Exception>(() => writer.Encrypt());
        writer.SetInputPath(System.IO.Path.Combine(dir, "b.txt"));
        writer.SetOutputPath(System.IO.Path.Combine(dir, "b.jwe"));
        writer.Encrypt();
        var reader = new Asn1Codec.JweWriter(null, new object());
        reader.SetKeyBytes(key);
        reader.WriteProtectedHeader(System.IO.File.ReadAllBytes(System.IO.Path.Combine(dir, "b.jwe")));
        reader.Decrypt();
        Assert.Equal("second", System.Text.Encoding.UTF8.GetString(reader.GetSecondaryHeader()));
      }
      finally
      {
        System.IO.Directory.Delete(dir, true);
      }
    }

    [Fact]
    public void JweTokenWithAlteredCiphertextIsRefused()
    {
      // A128CBC-HS256: the HMAC tag covers the ciphertext, so one changed byte fails decryption.
      byte[] key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
      var writer = new Asn1Codec.JweWriter(null, new object());
      writer.SetEncryptionAlgorithm(6);
      writer.SetContentEncryptionAlgorithm(0);
      writer.SetKeyBytes(key);
      writer.WriteProtectedHeader(System.Text.Encoding.UTF8.GetBytes("payload text"));
      writer.Encrypt();
      string[] parts = System.Text.Encoding.ASCII.GetString(writer.GetSecondaryHeader()).Split('.');
      parts[3] = (parts[3][0] == 'A' ? "B" : "A") + parts[3].Substring(1);
      var reader = new Asn1Codec.JweWriter(null, new object());
      reader.SetKeyBytes(key);
      reader.WriteProtectedHeader(System.Text.Encoding.ASCII.GetBytes(string.Join(".", parts)));
      var error = Assert.ThrowsAny<Exception>(() => reader.Decrypt());
      Assert.Contains("Error decrypting", error.Message);
    }

    [Fact]
    public void JwePbes2TokenWithAnEnormousP2cIsRefusedQuickly()
    {
      // PBES2-HS256+A128KW with A128GCM: a token made here (p2c 1000) decrypts back; the same token with
      // its header's p2c set to 2000000000 is refused before any key derivation.
      var writer = new Asn1Codec.JweWriter(null, new object());
      writer.SetEncryptionAlgorithm(14);
      writer.SetContentEncryptionAlgorithm(3);
      writer.SetPartyUInfo("secret");
      writer.WriteProtectedHeader(System.Text.Encoding.UTF8.GetBytes("payload text"));
      writer.Encrypt();
      string token = System.Text.Encoding.ASCII.GetString(writer.GetSecondaryHeader());
      var reader = new Asn1Codec.JweWriter(null, new object());
      reader.SetPartyUInfo("secret");
      reader.WriteProtectedHeader(System.Text.Encoding.ASCII.GetBytes(token));
      reader.Decrypt();
      Assert.Equal("payload text", System.Text.Encoding.UTF8.GetString(reader.GetSecondaryHeader()));

      string[] parts = token.Split('.');
      string header = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(parts[0].Replace('-', '+').Replace('_', '/').PadRight((parts[0].Length + 3) / 4 * 4, '=')));
      Assert.Contains("\"p2c\":1000", header);
      parts[0] = B64Url(System.Text.Encoding.UTF8.GetBytes(header.Replace("\"p2c\":1000", "\"p2c\":2000000000")));
      var huge = new Asn1Codec.JweWriter(null, new object());
      huge.SetPartyUInfo("secret");
      huge.WriteProtectedHeader(System.Text.Encoding.ASCII.GetBytes(string.Join(".", parts)));
      var run = System.Threading.Tasks.Task.Run(() => huge.Decrypt());
      Assert.True(((IAsyncResult)run).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)), "decrypting ran on past 20 s");
      Assert.Contains("p2c", run.Exception.InnerException.Message);
    }

    private static string B64Url(byte[] data)
    {
      return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    [Fact]
    public void DetachedCmsSignatureVerifiesAndRefusesOtherContent()
    {
      // Pkcs7VerifyStream.VerifySignature, the S/MIME signature check: a detached CMS signature
      // (SHA-256 with RSA, signed attributes, the signer certificate inside) made by BouncyCastle
      // verifies against its content and names its digest; other content fails the digest check.
      var keys = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
      keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 1024));
      var pair = keys.GenerateKeyPair();
      var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=Signer Test, O=Example");
      var certGen = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
      certGen.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(4660));
      certGen.SetIssuerDN(name);
      certGen.SetSubjectDN(name);
      certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
      certGen.SetNotAfter(DateTime.UtcNow.AddDays(30));
      certGen.SetPublicKey(pair.Public);
      var cert = certGen.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WithRSA", pair.Private));
      byte[] content = System.Text.Encoding.ASCII.GetBytes("Content-Type: text/plain\r\n\r\nsigned text\r\n");
      var generator = new Org.BouncyCastle.Cms.CmsSignedDataGenerator();
      generator.AddSigner(pair.Private, cert, Org.BouncyCastle.Cms.CmsSignedGenerator.DigestSha256);
      generator.AddCertificates(Org.BouncyCastle.Utilities.Collections.CollectionUtilities.CreateStore(new[] { cert }));
      byte[] signature = generator.Generate(new Org.BouncyCastle.Cms.CmsProcessableByteArray(content), false).GetEncoded();

      var result = Asn1Codec.Pkcs7VerifyStream.VerifySignature(content, signature, new Asn1Codec.EntryList(), new Asn1Codec.EntryList(), true, false, false);
      Assert.Equal("sha-256", result.M);
      Assert.Equal(cert.GetEncoded(), result.v.WQ());
      byte[] other = System.Text.Encoding.ASCII.GetBytes("Content-Type: text/plain\r\n\r\nother text\r\n");
      var error = Assert.ThrowsAny<Exception>(() => Asn1Codec.Pkcs7VerifyStream.VerifySignature(other, signature, new Asn1Codec.EntryList(), new Asn1Codec.EntryList(), true, false, false));
      Assert.Contains("digest", error.Message);
    }

    [Fact]
    public void JwsHmacTokenSignsAsHs256AndVerifies()
    {
      // JwsSigner with HS256: the compact token's signature is HMAC-SHA256 over the encoded
      // header and payload (RFC 7515); the token verifies and gives back its payload, and one
      // with an altered payload is refused.
      byte[] key = Enumerable.Range(1, 32).Select(i => (byte)(i * 3)).ToArray();
      var signer = new Asn1Codec.JwsSigner(null, new object());
      signer.SetAlgorithm(0);
      signer.SetKey(key);
      signer.SetPayload(System.Text.Encoding.UTF8.GetBytes("{\"iss\":\"joe\"}"));
      signer.Sign();
      string token = System.Text.Encoding.ASCII.GetString(signer.GetOutputBuffer());
      string[] parts = token.Split('.');
      Assert.Equal(3, parts.Length);
      Assert.Contains("\"HS256\"", System.Text.Encoding.UTF8.GetString(FromB64Url(parts[0])));
      byte[] expected = new System.Security.Cryptography.HMACSHA256(key).ComputeHash(System.Text.Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]));
      Assert.Equal(B64Url(expected), parts[2]);

      var verifier = new Asn1Codec.JwsSigner(null, new object());
      verifier.SetKey(key);
      verifier.SetPayload(System.Text.Encoding.ASCII.GetBytes(token));
      verifier.Verify();
      Assert.Equal("{\"iss\":\"joe\"}", System.Text.Encoding.UTF8.GetString(verifier.GetOutputBuffer()));

      var altered = new Asn1Codec.JwsSigner(null, new object());
      altered.SetKey(key);
      altered.SetPayload(System.Text.Encoding.ASCII.GetBytes(parts[0] + "." + B64Url(System.Text.Encoding.UTF8.GetBytes("{\"iss\":\"eve\"}")) + "." + parts[2]));
      Assert.ThrowsAny<Exception>(() => altered.Verify());
    }

    [Fact]
    public void JwsVerifierReusedForASecondTokenKeepsNoHeaderValueOfTheFirst()
    {
      // One JwsSigner verifies two HS256 tokens in turn: the first names a key id ("kid"), the
      // second does not, so after the second run the key id is empty again.
      byte[] key = Enumerable.Range(1, 32).Select(i => (byte)(i * 5)).ToArray();
      Func<string, string> token = header =>
      {
        string input = B64Url(System.Text.Encoding.UTF8.GetBytes(header)) + "." + B64Url(System.Text.Encoding.UTF8.GetBytes("{\"iss\":\"joe\"}"));
        return input + "." + B64Url(new System.Security.Cryptography.HMACSHA256(key).ComputeHash(System.Text.Encoding.ASCII.GetBytes(input)));
      };
      var verifier = new Asn1Codec.JwsSigner(null, new object());
      verifier.SetKey(key);
      verifier.SetPayload(System.Text.Encoding.ASCII.GetBytes(token("{\"alg\":\"HS256\",\"kid\":\"k1\"}")));
      verifier.Verify();
      Assert.Equal("k1", verifier.GetHeaderValue());
      verifier.SetPayload(System.Text.Encoding.ASCII.GetBytes(token("{\"alg\":\"HS256\"}")));
      verifier.Verify();
      Assert.Equal("", verifier.GetHeaderValue());
    }

    private static byte[] FromB64Url(string text)
    {
      string b64 = text.Replace('-', '+').Replace('_', '/');
      return Convert.FromBase64String(b64 + new string('=', (4 - b64.Length % 4) % 4));
    }

    [Fact]
    public void JweComponentEncryptsAndDecryptsWithADirectKey()
    {
      // JoseCryptoContext, the public JWE component over JweWriter: "dir" with A256GCM, the
      // token it writes decrypts back through a second component.
      byte[] key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
      var encrypter = new Asn1Codec.JoseCryptoContext();
      encrypter.SetKeyAlgorithmType(6);
      encrypter.SetEncryptionAlgorithmType(5);
      encrypter.SetRawBytesTwo(key);
      encrypter.SetRawBytesOne(System.Text.Encoding.UTF8.GetBytes("component payload"));
      encrypter.ResetRawTwo();
      byte[] token = encrypter.GetRawBytesThree();
      var decrypter = new Asn1Codec.JoseCryptoContext();
      decrypter.SetRawBytesTwo(key);
      decrypter.SetRawBytesOne(token);
      decrypter.ResetRawOne();
      Assert.Equal("component payload", System.Text.Encoding.UTF8.GetString(decrypter.GetRawBytesThree()));
    }

    [Fact]
    public void HashComponentGivesShaAndHmacDigests()
    {
      // HashAlgorithmWrapper, the public hash component over HashTransform: SHA-256 of the data,
      // and HMAC-SHA256 with the key given, as raw bytes.
      byte[] data = System.Text.Encoding.ASCII.GetBytes("The quick brown fox");
      byte[] key = System.Text.Encoding.ASCII.GetBytes("secret key");
      var hash = new Asn1Codec.HashAlgorithmWrapper();
      hash.SetAlgorithmId(Asn1Codec.HashAlgorithmWrapper.Sha256);
      hash.SetEnabled(false);
      Assert.Equal(System.Security.Cryptography.SHA256.Create().ComputeHash(data), hash.ComputeHashOf(data, true));
      var hmac = new Asn1Codec.HashAlgorithmWrapper();
      hmac.SetAlgorithmId(Asn1Codec.HashAlgorithmWrapper.HmacSha256);
      hmac.SetEnabled(false);
      hmac.SetIv(key);
      Assert.Equal(new System.Security.Cryptography.HMACSHA256(key).ComputeHash(data), hmac.ComputeHashOf(data, true));
    }

    [Fact]
    public void CipherComponentRunsTripleDesAsTheFrameworkDoes()
    {
      // SymmetricCipherWrapper, the public symmetric cipher component over the cipher stream
      // processor, with 3DES (algorithm 8) in CBC with PKCS#7: the framework's ciphertext, and
      // back. (Its member names are the code's own: the key goes in by SetDataBytes, the IV by
      // SetKeyBytes, the input by SetIvBytes; FinishTransform encrypts, ResetState decrypts.)
      byte[] key = Enumerable.Range(1, 24).Select(i => (byte)(i * 5)).ToArray();
      byte[] iv = Enumerable.Range(9, 8).Select(i => (byte)i).ToArray();
      byte[] plain = System.Text.Encoding.ASCII.GetBytes("eleven bytes and more");
      var cipher = new Asn1Codec.SymmetricCipherWrapper();
      cipher.SetAlgorithmIndex(Asn1Codec.SymmetricCipherWrapper.AlgorithmTripleDes);
      cipher.SetDataBytes(key);
      cipher.SetKeyBytes(iv);
      cipher.SetIvBytes(plain);
      cipher.FinishTransform();
      byte[] encrypted = cipher.GetHashBytes();
      var tdes = System.Security.Cryptography.TripleDES.Create();
      Assert.Equal(tdes.CreateEncryptor(key, iv).TransformFinalBlock(plain, 0, plain.Length), encrypted);
      cipher.SetIvBytes(encrypted);
      cipher.ResetState();
      Assert.Equal(plain, cipher.GetHashBytes());
    }

    [Fact]
    public void TwofishComponentMatchesTwofishCbc()
    {
      // SymmetricCipher5, the Twofish component over the cipher stream processor: CBC with
      // PKCS#7 by default, as BouncyCastle's Twofish gives it. (Its member names are the code's
      // own: SetData takes the key, SetIv the IV, SetKey the input; Finish encrypts.)
      byte[] key = Enumerable.Range(1, 16).Select(i => (byte)(i * 7)).ToArray();
      byte[] iv = Enumerable.Range(40, 16).Select(i => (byte)i).ToArray();
      byte[] plain = System.Text.Encoding.ASCII.GetBytes("twofish test input, 35 bytes long!!");
      var cipher = new Asn1Codec.SymmetricCipher5();
      cipher.SetData(key);
      cipher.SetIv(iv);
      cipher.SetKey(plain);
      cipher.Finish();
      var engine = new Org.BouncyCastle.Crypto.Paddings.PaddedBufferedBlockCipher(new Org.BouncyCastle.Crypto.Modes.CbcBlockCipher(new Org.BouncyCastle.Crypto.Engines.TwofishEngine()));
      engine.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key), iv));
      Assert.Equal(engine.DoFinal(plain), cipher.GetBytes());
    }

    [Fact]
    public void EnvelopedCmsDecryptsWithTheRecipientsPfxKey()
    {
      // SmimeDecryptor, the S/MIME decryptor: CMS enveloped data (AES-128-CBC, the key sent to an
      // RSA recipient by issuer and serial) made by BouncyCastle decrypts with the recipient's
      // certificate and key from a PFX blob (store type 3).
      var random = new Org.BouncyCastle.Security.SecureRandom();
      var keys = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
      keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(random, 2048));
      var pair = keys.GenerateKeyPair();
      var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=Recipient Test");
      var certGen = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
      certGen.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(48879));
      certGen.SetIssuerDN(name);
      certGen.SetSubjectDN(name);
      certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
      certGen.SetNotAfter(DateTime.UtcNow.AddDays(30));
      certGen.SetPublicKey(pair.Public);
      var cert = certGen.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WithRSA", pair.Private));
      var store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
      store.SetKeyEntry("recipient", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(pair.Private), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(cert) });
      var pfx = new System.IO.MemoryStream();
      store.Save(pfx, "pw".ToCharArray(), random);
      byte[] content = System.Text.Encoding.ASCII.GetBytes("Content-Type: text/plain\r\n\r\nsealed text\r\n");
      var generator = new Org.BouncyCastle.Cms.CmsEnvelopedDataGenerator();
      generator.AddKeyTransRecipient(cert);
      byte[] enveloped = generator.Generate(new Org.BouncyCastle.Cms.CmsProcessableByteArray(content), Org.BouncyCastle.Cms.CmsEnvelopedGenerator.Aes128Cbc).GetEncoded();

      var sink = new DecryptSink();
      var holder = new Asn1Codec.CertificateHolder(3, pfx.ToArray(), "pw", "*");
      var decryptor = new Asn1Codec.SmimeDecryptor(null, sink, holder, "", "", true);
      decryptor.ReadDecrypted(enveloped, 0, enveloped.Length);
      decryptor.FinishDecryption();
      Assert.Equal(content, sink.Output.ToArray());
      Assert.Equal("2.16.840.1.101.3.4.1.2", decryptor.GetContentOid());
    }

    // Keys made by ssh-keygen; the SubjectPublicKeyInfo each should read as is ssh-keygen -e -m PKCS8 of the same key.
    private const string SshRsa = "AAAAB3NzaC1yc2EAAAADAQABAAAAgQDYYu0vE+mmgYqdBYyXxUcJSOD5SSpEr7USBFpDZ5YFBCRPLqa4nY9A9XWhKWb7Buy12dhwRq4TKRQWDEQ3xjV1THD+OPas3M4XDaX48nzbcBJGK6AsyV/SCXaAj4Bsza0kWD33g/+FZ0C0sHeZlb+7zGM0AQWJDVmCNpKiKylhzw==";
    private const string SshRsaSpki = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDYYu0vE+mmgYqdBYyXxUcJSOD5SSpEr7USBFpDZ5YFBCRPLqa4nY9A9XWhKWb7Buy12dhwRq4TKRQWDEQ3xjV1THD+OPas3M4XDaX48nzbcBJGK6AsyV/SCXaAj4Bsza0kWD33g/+FZ0C0sHeZlb+7zGM0AQWJDVmCNpKiKylhzwIDAQAB";
    private const string SshEc = "AAAAE2VjZHNhLXNoYTItbmlzdHAyNTYAAAAIbmlzdHAyNTYAAABBBO6/TgyfmuubRa3YApcNlYWNiQIWESs+iFTRc/IU9Jg7ANQncNPB57S+E6vJRwcAikaL13dcgjktP9RR4wyHItw=";
    private const string SshEcSpki = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAE7r9ODJ+a65tFrdgClw2VhY2JAhYRKz6IVNFz8hT0mDsA1Cdw08HntL4Tq8lHBwCKRovXd1yCOS0/1FHjDIci3A==";
    private const string SshDss = "AAAAB3NzaC1kc3MAAACBAMNOzzz2TqBt43f8PfGmb663kyDSpGs70ddfekQCR3lMNtTUMwn5m2LukLEryWPCn3WADvgB6VfD8zfzdkpfRIO4/EwnS4lCyjUefMSxR4jIClAL7Rr6NAgkS7Cjsy6fqpl3njAkD8JJGB3tQIW1FE0tlm68P0IofoU9pOfkpkGNAAAAFQCvIrWutpO4BoLScIeiEFvBLOAiZwAAAIEAlFPBAWFqCmZ2NE+GTbvm69w0Y/yaSEt4Y1DUNrtsKMEkloKuyt6vVLcSS7+qfuIpSZcou8yCz9A9Ms6j1e5ElFmijC++Q9wnRkdiCmr7N+191QVbHwSxFtYdxHEyMlMrA5aQtY3jLQebHJUcgozPTPXt5Qs1pzKqtoZOWNVMJ3cAAACBALrrqE0pn7N+enjjVxgjqmoaiIGErcAnSOrc6Klvpiz1VZqiHwlUQV7cVFZxrd5CxWhsvX3+VQc7/J+adYWXncanNwzRCwkxHHuyTivKj6EQ+puRMadw82l2CdWgK9DUf0QNFbBmgTFDpw0kTjcnX3uDx3ouTKUR4UOd9FcYBpuw";
    private const string SshDssSpki = "MIIBuDCCASwGByqGSM44BAEwggEfAoGBAMNOzzz2TqBt43f8PfGmb663kyDSpGs70ddfekQCR3lMNtTUMwn5m2LukLEryWPCn3WADvgB6VfD8zfzdkpfRIO4/EwnS4lCyjUefMSxR4jIClAL7Rr6NAgkS7Cjsy6fqpl3njAkD8JJGB3tQIW1FE0tlm68P0IofoU9pOfkpkGNAhUAryK1rraTuAaC0nCHohBbwSzgImcCgYEAlFPBAWFqCmZ2NE+GTbvm69w0Y/yaSEt4Y1DUNrtsKMEkloKuyt6vVLcSS7+qfuIpSZcou8yCz9A9Ms6j1e5ElFmijC++Q9wnRkdiCmr7N+191QVbHwSxFtYdxHEyMlMrA5aQtY3jLQebHJUcgozPTPXt5Qs1pzKqtoZOWNVMJ3cDgYUAAoGBALrrqE0pn7N+enjjVxgjqmoaiIGErcAnSOrc6Klvpiz1VZqiHwlUQV7cVFZxrd5CxWhsvX3+VQc7/J+adYWXncanNwzRCwkxHHuyTivKj6EQ+puRMadw82l2CdWgK9DUf0QNFbBmgTFDpw0kTjcnX3uDx3ouTKUR4UOd9FcYBpuw";

    [Theory]
    [InlineData(SshRsa, SshRsaSpki, 1, 1024)]
    [InlineData(SshEc, SshEcSpki, 3, 256)]
    public void SshHostKeyBlobIsReadAsItsKey(string blob, string spki, int algorithm, int bits)
    {
      // The host key as SshClientSession makes it: store type 10 over the blob from the server.
      var key = new Asn1Codec.Certificate(10, Convert.FromBase64String(blob), "", "");
      Assert.Equal(spki, key.TW());
      Assert.Equal(algorithm, key.Ty());
      Assert.Equal(bits, key.Tm());
      Assert.Null(key.PrivateKey);
    }

    [Fact]
    public void SshPublicKeyLineIsReducedToItsBlob()
    {
      // The certificate picker passes the authorized_keys line as typed.
      var key = new Asn1Codec.Certificate(10, System.Text.Encoding.ASCII.GetBytes("ssh-dss " + SshDss + " me@host\n"), "", "*");
      Assert.Equal(SshDssSpki, key.TW());
      Assert.Equal(2, key.Ty());
    }

    [Fact]
    public void SshBlobOfAnUnknownAlgorithmIsRefused()
    {
      byte[] blob = Convert.FromBase64String(SshRsa);
      blob[4] = (byte)'x';
      var ex = Assert.Throws<Asn1Codec.OpmlException>(() => new Asn1Codec.Certificate(10, blob, "", ""));
      Assert.Contains("unrecognized SSH public key", ex.Message);
    }

    [Fact]
    public void RandomGeneratorDrawsIsaacBytesFromItsSeed()
    {
      var random = new Asn1Codec.RandomGenerator();
      random.SetStateText("seed");
      random.SetOutputLength(6);
      random.Reseed();
      var isaac = new kwo170n.IsaacByteRandom();
      isaac.AddSeed(System.Text.Encoding.UTF8.GetBytes("seed"));
      byte[] expected = new byte[6];
      isaac.NextBytes(ref expected);
      Assert.Equal("ISAAC", random.GetGeneratorName());
      Assert.Equal(expected, random.GetSeedBytes());
    }

    [Fact]
    public void RandomValueFallsInItsRangeAndAnEmptyRangeIsRefused()
    {
      var random = new Asn1Codec.RandomGenerator();
      random.SetGeneratorName("PLATFORM");
      random.SetSeedLength(3);
      random.SetPoolSize(10);
      random.FinishGeneration();
      Assert.InRange(random.GetFlags(), 3, 9);
      random.SetSeedLength(10);
      var ex = Assert.Throws<Asn1Codec.CryptoWrapperException>(() => random.FinishGeneration());
      Assert.Contains("Min must be less than max", ex.Message);
    }

    [Fact]
    public void PfxIsBuiltWithANewKeyAndReadBack()
    {
      var extensions = new Asn1Codec.EntryList();
      extensions.Add(new Asn1Codec.Attachment("2.5.29.19", new byte[] { 0x30, 0x03, 0x01, 0x01, 0xFF }, true));
      byte[] pfx = Asn1Codec.CertificateKeyExtractor.BuildPfx("CN=Test Store, O=Example", 7, "pw", 0, 30, null, null, extensions, 1024, "SHA256");
      var holder = new Asn1Codec.CertificateHolder(3, pfx, "pw", "*");
      Assert.Equal("CN=Test Store,O=Example", holder.Wx());
      Assert.Equal("7", holder.Ta());
      Assert.True(holder.HasPrivateKey());
      var certificate = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(holder.GetEncoded());
      Assert.Equal("SHA-256withRSA", certificate.SigAlgName);
      Assert.Equal(int.MaxValue, certificate.GetBasicConstraints());
    }

    [Fact]
    public void CertificateIssuedByAnotherIsSignedWithItsKey()
    {
      byte[] pfx = Asn1Codec.CertificateKeyExtractor.BuildPfx("CN=Issuer", 1, "pw", 0, 30, null, null, null, 1024, "SHA1");
      var issuer = new Asn1Codec.CertificateHolder(3, pfx, "pw", "*");
      object key;
      using (var rsa = new System.Security.Cryptography.RSACryptoServiceProvider(1024)) key = rsa.ExportParameters(false);
      var issued = Asn1Codec.CertificateKeyExtractor.CreateSelfSigned(key, "CN=Leaf", 2, -1, 10, issuer, null, "SHA1");
      Assert.True(Asn1Codec.CertificateKeyExtractor.IsIssuedBy(issued, issuer));
      var certificate = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(issued.ToBytes());
      Assert.Equal("CN=Issuer", certificate.IssuerDN.ToString());
      Assert.Equal("CN=Leaf", Asn1Codec.CertificateKeyExtractor.FormatName(issued.Content.Subject));
      Assert.True(certificate.NotBefore < DateTime.UtcNow && certificate.NotAfter > DateTime.UtcNow.AddDays(8));
    }

    [Fact]
    public void SmimeSignatureOfAContentVerifies()
    {
      var signer = new Asn1Codec.CertificateHolder(3, Asn1Codec.CertificateKeyExtractor.BuildPfx("CN=Signer", 5, "pw", 0, 30, null, null, null, 1024, "SHA256"), "pw", "*");
      byte[] content = System.Text.Encoding.ASCII.GetBytes("Content-Type: text/plain\r\n\r\nHello\r\n");
      byte[] digest = System.Security.Cryptography.SHA256.Create().ComputeHash(content);
      foreach (bool raw in new[] { false, true })
      {
        byte[] signature = Asn1Codec.SignedMimeStream.BuildSignature(digest, signer, 4, true, true, false, null, true, raw, false);
        var signed = new Org.BouncyCastle.Cms.CmsSignedData(new Org.BouncyCastle.Cms.CmsProcessableByteArray(content), signature);
        var certificate = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(signer.GetEncoded());
        var signerInfo = signed.GetSignerInfos().GetSigners().Cast<Org.BouncyCastle.Cms.SignerInformation>().Single();
        Assert.True(signerInfo.Verify(certificate));
        Assert.Single(signed.GetCertificates().EnumerateMatches(null));
      }
    }

    [Fact]
    public void JwsIsSignedWithHs256AndVerifiedBack()
    {
      byte[] key = System.Text.Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef");
      var signer = new Asn1Codec.JwtKeyWrapper();
      signer.SetAlgorithmByName("hs256");
      signer.SetDataBuffer(key);
      signer.SetDataBytes(System.Text.Encoding.UTF8.GetBytes("{\"sub\":\"me\"}"));
      signer.ApplySigning();
      string compact = System.Text.Encoding.ASCII.GetString(signer.GetDataObject());
      string[] parts = compact.Split('.');
      Assert.Equal(3, parts.Length);
      byte[] mac = new System.Security.Cryptography.HMACSHA256(key).ComputeHash(System.Text.Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]));
      Assert.Equal(Convert.ToBase64String(mac).TrimEnd('=').Replace('+', '-').Replace('/', '_'), parts[2]);
      var verifier = new Asn1Codec.JwtKeyWrapper();
      verifier.SetDataBuffer(key);
      verifier.SetDataBytes(System.Text.Encoding.ASCII.GetBytes(compact));
      verifier.ResetSigningState();
      Assert.Equal("{\"sub\":\"me\"}", System.Text.Encoding.UTF8.GetString(verifier.GetDataObject()));
      verifier.SetDataBuffer(System.Text.Encoding.ASCII.GetBytes("another key, another key, anoth."));
      Assert.Throws<Asn1Codec.CryptoWrapperException>(() => verifier.ResetSigningState());
    }

    [Fact]
    public void PssParametersEncodeTheirSha1Defaults()
    {
      byte[] der = new Asn1Codec.DigestAndSaltParams().GetBytes();
      var parameters = Org.BouncyCastle.Asn1.Pkcs.RsassaPssParameters.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(der));
      Assert.Equal("1.3.14.3.2.26", parameters.HashAlgorithm.Algorithm.Id);
      Assert.Equal("1.2.840.113549.1.1.8", parameters.MaskGenAlgorithm.Algorithm.Id);
      Assert.Equal(20, parameters.SaltLength.IntValueExact);
      var decoded = new Asn1Codec.DigestAndSaltParams();
      decoded.DecodeAll(der);
      Assert.Equal(20, decoded.SaltLength.value);
      Assert.Equal("1.3.14.3.2.26", decoded.HashAlgorithm.Identifier.oid);
    }

    [Fact]
    public void PssParametersDecodeWithTheTrailerFieldLeftOut()
    {
      // DER leaves out the trailer field when it has its default value 1.
      var sha256 = new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(Org.BouncyCastle.Asn1.Nist.NistObjectIdentifiers.IdSha256, Org.BouncyCastle.Asn1.DerNull.Instance);
      var mgf = new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdMgf1, sha256);
      byte[] der = new Org.BouncyCastle.Asn1.Pkcs.RsassaPssParameters(sha256, mgf, new Org.BouncyCastle.Asn1.DerInteger(32), new Org.BouncyCastle.Asn1.DerInteger(1)).GetEncoded("DER");
      var decoded = new Asn1Codec.DigestAndSaltParams();
      decoded.DecodeAll(der);
      Assert.Equal("2.16.840.1.101.3.4.2.1", decoded.HashAlgorithm.Identifier.oid);
      Assert.Equal(32, decoded.SaltLength.value);
      Assert.Equal(1, decoded.TrailerField.value);
    }

    [Fact]
    public void ConnectionStringWithABlankValueIsReadToTheEnd()
    {
      var parser = new Asn1Codec.ConnectionStringParser("User=a;Password= ;Server=b");
      var values = new System.Collections.Generic.List<string>();
      for (Asn1Codec.ConnectionStringEntry entry; (entry = parser.NextEntry()) != null; )
        values.Add(entry.Key + "=" + entry.Value);
      Assert.Equal(new[] { "User=a", "Password=", "Server=b" }, values);
    }

    [Fact]
    public void KeyedHashDerivesThePbkdf2Key()
    {
      byte[] salt = { 1, 2, 3, 4, 5, 6, 7, 8 };
      var kdf = new Asn1Codec.KeyedHash();
      kdf.SetHashName("hmacsha1");
      kdf.SetKdfAlgorithmByName("pbkdf2");
      kdf.SetIterationCount(1000);
      kdf.SetKeySize(160);
      kdf.SetSaltText("password");
      kdf.SetIv(salt);
      kdf.Start();
      Assert.Equal(new System.Security.Cryptography.Rfc2898DeriveBytes("password", salt, 1000).GetBytes(20), kdf.GetSalt());
      Assert.Throws<Asn1Codec.CryptoWrapperException>(() => kdf.SetHashName("sha3"));
    }

    [Fact]
    public void PasswordKeyDerivationGivesTheSameEncodedKeyOnEachRead()
    {
      byte[] salt = { 1, 2, 3, 4, 5, 6, 7, 8 };
      var kdf = new Asn1Codec.PasswordKeyDerivation(new object(), new object());
      kdf.SetHashAlgorithm(0);
      kdf.SetIterations(1);
      kdf.SetKeyLength(1000);
      kdf.SetSaltLength(160);
      kdf.SetSalt(System.Text.Encoding.ASCII.GetBytes("password"));
      kdf.SetPassword(salt);
      kdf.SetUsePbkdf1(true);
      kdf.DeriveKey();
      string expected = BitConverter.ToString(new System.Security.Cryptography.Rfc2898DeriveBytes("password", salt, 1000).GetBytes(20)).Replace("-", "").ToLowerInvariant();
      Assert.Equal(expected, System.Text.Encoding.ASCII.GetString(kdf.ThrowPendingErrors()));
      Assert.Equal(expected, System.Text.Encoding.ASCII.GetString(kdf.ThrowPendingErrors()));
    }

    [Fact]
    public void CryptoHelperHmacMatchesThePlatformsWithALongKey()
    {
      byte[] key = new byte[100];
      for (int i = 0; i < key.Length; i++) key[i] = (byte)i;
      byte[] message = System.Text.Encoding.ASCII.GetBytes("GET&http%3A%2F%2Fexample.com&a%3D1");
      Assert.Equal(Convert.ToBase64String(new System.Security.Cryptography.HMACSHA256(key).ComputeHash(message)), Asn1Codec.CryptoHelper2.ComputeHmac(key, message, "SHA256"));
      Assert.Equal(Convert.ToBase64String(new System.Security.Cryptography.HMACSHA1(key).ComputeHash(message)), Asn1Codec.CryptoHelper2.ComputeHmac(key, message, "SHA1"));
    }

    [Fact]
    public void AesCipherEncryptsAsThePlatformsAes()
    {
      byte[] key = new byte[32], iv = new byte[16], data = new byte[48];
      for (int i = 0; i < 48; i++) { data[i] = (byte)(i * 7); if (i < 32) key[i] = (byte)i; if (i < 16) iv[i] = (byte)(255 - i); }
      var aes = new Asn1Codec.AesCipher();
      byte[] encrypted = aes.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
      using (var platform = new System.Security.Cryptography.AesManaged { Key = key, IV = iv, Padding = System.Security.Cryptography.PaddingMode.None })
        Assert.Equal(platform.CreateEncryptor().TransformFinalBlock(data, 0, data.Length), encrypted);
      Assert.Equal(data, aes.CreateDecryptor(key, iv).TransformFinalBlock(encrypted, 0, encrypted.Length));
    }

    [Fact]
    public void CertificateRequestIsSignedAndVerified()
    {
      using (var rsa = new System.Security.Cryptography.RSACryptoServiceProvider(1024))
      {
        var key = rsa.ExportParameters(false);
        byte[] publicKey = new Org.BouncyCastle.Asn1.X509.RsaPublicKeyStructure(new Org.BouncyCastle.Math.BigInteger(1, key.Modulus), new Org.BouncyCastle.Math.BigInteger(1, key.Exponent)).GetDerEncoded();
        var request = new Asn1Codec.CertificateRequestBuilder();
        request.RequestInfo.Subject = Asn1Codec.CertificateKeyExtractor.h("CN=Request, O=Example");
        request.RequestInfo.SubjectPublicKeyInfo.Algorithm.Oid.Value = "1.2.840.113549.1.1.1";
        request.RequestInfo.SubjectPublicKeyInfo.PublicKey.content = new byte[] { 0 }.Concat(publicKey).ToArray();
        request.SignatureAlgorithm.Oid.Value = "1.2.840.113549.1.1.5";
        byte[] signature = rsa.SignData(request.RequestInfo.ToBytes(), new System.Security.Cryptography.SHA1CryptoServiceProvider());
        request.Signature.content = new byte[] { 0 }.Concat(signature).ToArray();
        byte[] der = request.ToBytes();
        var parsed = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(der);
        Assert.True(parsed.Verify());
        Assert.Equal("CN=Request,O=Example", parsed.GetCertificationRequestInfo().Subject.ToString());
        var read = new Asn1Codec.CertificateRequestBuilder();
        read.ReadComplete(der);
        Assert.Equal(request.RequestInfo.SubjectPublicKeyInfo.PublicKey.content, read.RequestInfo.SubjectPublicKeyInfo.PublicKey.content);
        Assert.Equal("1.2.840.113549.1.1.5", read.SignatureAlgorithm.Oid.Value);
      }
    }

    [Fact]
    public void SubjectAltNamesAreWrittenAsGeneralNames()
    {
      byte[] der = Asn1Codec.CertificateKeyExtractor.hJ("DNS:www.example.com,email:me@example.com,ip:10.1.2.3").ToBytes();
      var names = Org.BouncyCastle.Asn1.X509.GeneralNames.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(der)).GetNames();
      Assert.Equal(new[] { "2:www.example.com", "1:me@example.com", "7:#0a010203" }, names.Select(n => n.TagNo + ":" + n.Name).ToArray());
      Assert.Throws<Asn1Codec.OpmlException>(() => Asn1Codec.CertificateKeyExtractor.hJ("othername:x"));
      Assert.Throws<Asn1Codec.OpmlException>(() => Asn1Codec.CertificateKeyExtractor.hJ("www.example.com"));
    }

    [Fact]
    public void SubjectAltNamesAreReadPastAnOtherNameOfAnotherType()
    {
      // An XMPP address (1.3.6.1.5.5.7.8.5) other name, then a DNS name.
      byte[] otherName = Der(0xA0, Der(0x06, Hex("2B06010505070805")), Der(0xA0, Der(0x0C, System.Text.Encoding.ASCII.GetBytes("me@example.com"))));
      byte[] der = Der(0x30, otherName, Der(0x82, System.Text.Encoding.ASCII.GetBytes("www.example.com")));
      var names = new Asn1Codec.ExtensionsSetCodec();
      names.ReadComplete(der);
      Assert.Equal(2, names.Items.GetCount());
      Assert.Equal("www.example.com", ((Asn1Codec.SubjectAltNameCodec)names.Items.PeekItem(1)).Value);
    }

    [Fact]
    public void DssParametersAreReadAndWrittenBack()
    {
      var group = new Org.BouncyCastle.Asn1.X509.DsaParameter(Org.BouncyCastle.Math.BigInteger.ValueOf(283), Org.BouncyCastle.Math.BigInteger.ValueOf(47), Org.BouncyCastle.Math.BigInteger.ValueOf(60));
      byte[] der = group.GetDerEncoded();
      var parameters = new Asn1Codec.DssParameters();
      parameters.ReadComplete(der);
      Assert.Equal(new byte[] { 1, 27 }, parameters.Prime.content);
      Assert.Equal(new byte[] { 47 }, parameters.SubPrime.content);
      Assert.Equal(new byte[] { 60 }, parameters.Generator.content);
      Assert.Equal(der, parameters.ToBytes());
    }

    [Fact]
    public void EmptyElementReadWholeIsWrittenBackUnderItsTag()
    {
      var reader = new Asn1Codec.BerPrimitiveReader();
      reader.ReadComplete(new byte[] { 0xA1, 0x00 });
      var codec = new Asn1Codec.BerCodec();
      reader.WriteTo(codec);
      Assert.Equal(new byte[] { 0xA1, 0x00 }, codec.ToBytes());
    }

    [Fact]
    public void PrimeForAnEvenResidueOfAnOddModulusKeepsTheResidue()
    {
      // 32750 is even and 1 mod the odd prime 32749, so the prime found must be 1 mod 32749.
      var modulus = Asn1Codec.BigNumber.valueOf(32749);
      var prime = Asn1Codec.CryptoHelper.GeneratePrime(Asn1Codec.BigNumber.valueOf(40000), Asn1Codec.BigNumber.valueOf(10000000), Asn1Codec.BigNumber.valueOf(32750), modulus, new Random(1));
      Assert.NotNull(prime);
      Assert.Equal("1", prime.mod(modulus).ToString());
      Assert.True(prime.isProbablePrime(20));
    }

    [Fact]
    public void Poly1305TagMatchesTheRfc8439Vector()
    {
      byte[] key = Enumerable.Range(0, 32).Select(i => Convert.ToByte("85d6be7857556d337f4452fe42d506a80103808afb0db2fd4abff6af4149f51b".Substring(i * 2, 2), 16)).ToArray();
      var mac = new Asn1Codec.BufferedTransform();
      mac.AppendBytes(key);
      byte[] tag = mac.TransformBytes(System.Text.Encoding.ASCII.GetBytes("Cryptographic Forum Research Group"), true);
      Assert.Equal("a8061dc1305136c6c22b8baf0c0127a9", BitConverter.ToString(tag).Replace("-", "").ToLowerInvariant());
      mac.AppendBytes(new byte[16]);
      Assert.Throws<Asn1Codec.CryptoWrapperException>(() => mac.TransformBytes(new byte[1], true));
    }

    [Fact]
    public void SmimeProcessorOpensAnEnvelopedMessage()
    {
      var recipient = new Asn1Codec.CertificateHolder(3, Asn1Codec.CertificateKeyExtractor.BuildPfx("CN=Recipient", 9, "pw", 0, 30, null, null, null, 1024, "SHA256"), "pw", "*");
      byte[] content = System.Text.Encoding.ASCII.GetBytes("Content-Type: text/plain\r\n\r\nsealed text\r\n");
      var generator = new Org.BouncyCastle.Cms.CmsEnvelopedDataGenerator();
      generator.AddKeyTransRecipient(new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(recipient.GetEncoded()));
      byte[] enveloped = generator.Generate(new Org.BouncyCastle.Cms.CmsProcessableByteArray(content), Org.BouncyCastle.Cms.CmsEnvelopedGenerator.Aes128Cbc).GetEncoded();
      var output = new Asn1Codec.StreamBuffer();
      var processor = new Asn1Codec.SmimeProcessor(null, new object(), output, true);
      processor.SetCertificate(recipient);
      processor.ProcessMessage("Content-Type: application/pkcs7-mime; smime-type=enveloped-data; name=smime.p7m\r\nContent-Transfer-Encoding: binary\r\n", new Asn1Codec.ByteStream2(enveloped));
      Assert.Equal("sealed text\r\n", System.Text.Encoding.ASCII.GetString(output.ToBytes()));
    }

    [Fact]
    public void WeakKeyDesEncryptsAsDesAndRefusesAWeakKey()
    {
      byte[] key = { 0x13, 0x34, 0x57, 0x79, 0x9B, 0xBC, 0xDF, 0xF1 }, iv = { 1, 2, 3, 4, 5, 6, 7, 8 }, data = System.Text.Encoding.ASCII.GetBytes("sixteen bytes!!!");
      var des = new Asn1Codec.WeakKeyDes();
      byte[] encrypted = des.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
      using (var platform = new System.Security.Cryptography.DESCryptoServiceProvider { Key = key, IV = iv, Padding = System.Security.Cryptography.PaddingMode.None })
        Assert.Equal(platform.CreateEncryptor().TransformFinalBlock(data, 0, data.Length), encrypted);
      Assert.Equal(data, des.CreateDecryptor(key, iv).TransformFinalBlock(encrypted, 0, encrypted.Length));
      Assert.Throws<System.Security.Cryptography.CryptographicException>(() => des.SetKeyBytes(new byte[] { 1, 1, 1, 1, 1, 1, 1, 1 }));
    }

    [Fact]
    public void WeakKeyMatchingIgnoresTheParityBits()
    {
      // Eight zero bytes are the weak key 0101010101010101 with its parity bits cleared, E1FFE1FFF0FFF0FF the
      // semi-weak key E0FEE0FEF1FEF1FE with each parity bit flipped.
      Assert.True(Asn1Codec.WeakKeyDesAlgorithm.IsWeakKey(new byte[8]));
      Assert.True(Asn1Codec.WeakKeyDesAlgorithm.IsSemiWeakKey(new byte[] { 0xE1, 0xFF, 0xE1, 0xFF, 0xF0, 0xFF, 0xF0, 0xFF }));
      Assert.Throws<System.Security.Cryptography.CryptographicException>(() => new Asn1Codec.WeakKeyDes().SetKeyBytes(new byte[8]));
    }

    [Fact]
    public void SeekableStreamMovesOnFromWhereASeekLeftIt()
    {
      var stream = new Asn1Codec.SeekableStream(new System.IO.MemoryStream(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }));
      stream.Seek(4, Asn1Codec.SeekDirection.Begin);
      stream.MoveForward(2);
      var read = new byte[1];
      stream.Read(read);
      Assert.Equal(6, read[0]);
      Assert.Equal(3, stream.GetRemainingLength());
    }

    [Fact]
    public void BerReaderReadsADefiniteElementAfterAnIndefiniteOne()
    {
      // An indefinite-length constructed OCTET STRING ("AB" in one segment), then a definite
      // OCTET STRING "C" (X.690 8.1.3.6 and 8.7.3).
      var reader = new Asn1Codec.BerCodec(new byte[] { 0x24, 0x80, 0x04, 0x02, 0x41, 0x42, 0x00, 0x00, 0x04, 0x01, 0x43 });
      Assert.Equal(new byte[] { 0x41, 0x42 }, reader.ReadContent());
      Assert.Equal(new byte[] { 0x43 }, reader.ReadContent());
    }

    [Fact]
    public void Base64DecoderDecodesTheRangeFromItsOffset()
    {
      byte[] input = System.Text.Encoding.ASCII.GetBytes("--TWFueQ==");
      Assert.Equal("Many", System.Text.Encoding.ASCII.GetString(new Asn1Codec.Base64Decoder().Decode(input, 2, 8)));
    }

    [Fact]
    public void CreateTableIfNotExistsKeepsTheStoredTable()
    {
      var store = new Asn1Codec.DelegatingDataAccess2(null);
      var none = new EvdeFen.Sql.QueryParameterCollection();
      store.ExecuteQuery(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse("CREATE TABLE t (id INT, name VARCHAR(20))"), 1), none, 0);
      store.ExecuteQuery(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse("CREATE TABLE IF NOT EXISTS t (id INT)"), 1), none, 0);
      Assert.Equal(2, store.GetColumns(null, null, "t").Length);
    }

    [Fact]
    public void RollingWriterKeepsEveryByteOfANameWithoutPlaceholder()
    {
      // A size limit with no '?' run in the name has nothing to number: the one file takes all.
      string path = System.IO.Path.GetTempFileName();
      var writer = new Asn1Codec.RollingFileWriter(path, 4, true);
      writer.Write(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });
      writer.Close();
      Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, System.IO.File.ReadAllBytes(path));
    }

    private sealed class DecryptSink : Asn1Codec.CursorSource
    {
      public readonly System.IO.MemoryStream Output = new System.IO.MemoryStream();
      public void ProcessDecryptChunk(byte[] buffer, int offset, int size, bool last) { Output.Write(buffer, offset, size); }
      public void ProcessDecompressChunk(byte[] buffer, int offset, int size, bool last) { }
      public void ProcessVerifyChunk(byte[] buffer, int offset, int size, bool last) { }
      public void ProcessOutputChunk(byte[] buffer, int offset, int size, bool last) { }
      public void SetContent(string content) { }
    }

    [Fact]
    public void ValueReaderReadsAQuotedStringAtTheStartOfTheText()
    {
      Assert.Equal("INBOX", new Asn1Codec.ValueReader("\"INBOX\"").ReadQuoted());
    }

    [Fact]
    public void SharePointModelFiltersOnTheComparisonColumn()
    {
      // The odata:sharepoint settings name the column and the operator of the read-all method's comparison filter.
      var writer = new Asn1Codec.BdcModelWriter();
      var type = typeof(Asn1Codec.BdcModelWriter);
      var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
      type.GetField("context", flags).SetValue(writer, new EvdeFen.Functions.LDWEEK.WeekContext { Zone = new Asn1Codec.FeedElement(), Label = "Person", Lookup = new Asn1Codec.TypedHashtable<string, string>(), Sorter = new Asn1Codec.OperationInfo("people") });
      type.GetField("builder", flags).SetValue(writer, new Asn1Codec.TextBuilder());
      type.GetMethod("ParseSettings", flags).Invoke(writer, new object[] { "comparisoncolumn:Name,comparisonoperation:>=,comparisonvalue:M" });
      type.GetMethod("WriteReadAllMethod", flags).Invoke(writer, null);
      string model = type.GetField("builder", flags).GetValue(writer).ToString();
      Assert.Contains("Type=\"Comparison\" FilterField=\"Name\">", model);
      Assert.Contains("Name ge '@Comparison'", model);
    }

    [Fact]
    public void SettingsUpdatedFromSeveralThreadsAtOnceKeepTheFileWhole()
    {
      // As DatabaseConnector makes it: settings.cfg with the one lock all its users share.
      string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "melmetro-settings-" + Guid.NewGuid().ToString("N"));
      string file = System.IO.Path.Combine(dir, "settings.cfg");
      var storage = new Asn1Codec.FileSettingsStorage(file, new Asn1Codec.HybridLock());
      try
      {
        storage.Update("users", "u0", "0");
        var errors = new System.Collections.Concurrent.ConcurrentQueue<Exception>();
        var threads = Enumerable.Range(1, 8).Select(t => new System.Threading.Thread(() =>
        {
          for (int i = 0; i < 400; i++)
          {
            try { storage.Update("users", "u" + t, "" + i); }
            catch (Exception e) { errors.Enqueue(e); }
          }
        })).ToList();
        threads.ForEach(t => t.Start());
        threads.ForEach(t => t.Join());
        Assert.Empty(errors);
        Assert.False(System.IO.File.Exists(file + ".tmp"));
        Assert.Equal("0", storage.Load("users").Get2("u0"));
      }
      finally { System.IO.Directory.Delete(dir, true); }
    }

    /// <summary>A request to /api.rsc/$swagger that came in over TLS.</summary>
    private sealed class SecureRequest : System.Web.Hosting.SimpleWorkerRequest
    {
      public SecureRequest() : base("/", System.IO.Path.GetTempPath(), "api.rsc/$swagger", "", new System.IO.StringWriter()) { }
      public override string GetServerVariable(string name) { return name == "HTTPS" ? "on" : base.GetServerVariable(name); }
    }

    [Fact]
    public void SwaggerDocumentServedOverTlsListsHttps()
    {
      var sink = new System.IO.MemoryStream();
      var ctx = ((Asn1Codec.OperationContext)new Asn1Codec.MirorelRequestHandler(System.IO.Path.GetTempPath(), "").CreateContext(new Asn1Codec.FeedRequestHandler(null), new Asn1Codec.OutputStream(sink), null)).GetSource();
      var writer = new Asn1Codec.SwaggerWriter();
      System.Web.HttpContext.Current = new System.Web.HttpContext(new SecureRequest());
      try
      {
        writer.SetResponseHeaders(ctx);
        writer.CompleteWriting(ctx);
      }
      finally { System.Web.HttpContext.Current = null; }
      Assert.Contains("\"schemes\":[\"https\"]", System.Text.Encoding.UTF8.GetString(sink.ToArray()));
    }

    [Fact]
    public void TarEntryReaderFollowsNewData()
    {
      var entry = new Asn1Codec.TarHeader();
      var buffer = new byte[8];
      entry.SetData(new byte[] { 1, 2, 3 });
      entry.GetReader();
      entry.SetData(new byte[] { 4, 5 });
      Assert.Equal(new byte[] { 4, 5 }, buffer.Take(entry.GetReader().ReadBlock(buffer, 0, 8)));
      entry.LoadData(new byte[] { 6, 7, 8 }, 1, 2);
      Assert.Equal(new byte[] { 7, 8 }, buffer.Take(entry.GetReader().ReadBlock(buffer, 0, 8)));
    }
  }
}

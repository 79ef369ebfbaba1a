using System;
using System.Linq;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>Asn1Codec runtime classes: FolderResolver's %APPDATA% paths, SchemaInfo2's column sizes, XmlElement2's output, key derivation, AES and 3DES transforms, certificate host names.</summary>
  public class Asn1CodecTests
  {
    [Fact]
    public void AppDataTokenBecomesTheSystemFolder()
    {
      string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).TrimEnd('/', '\\');
      string resolved = Asn1Codec.FolderResolver.ResolveFolderPath("%appdata%/logs/a.txt");
      Assert.Equal(folder + Asn1Codec.FileItem.Separator + "logs/a.txt", resolved);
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
  }
}

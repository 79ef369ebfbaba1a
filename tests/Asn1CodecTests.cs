using System;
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
  }
}

using System;
using System.Text;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// Part 006 (SqlFunctions): the stream cipher and authenticator its TLS cipher suites use, checked
  /// against the RFC 8439 test vectors and against splitting their input across calls.
  /// </summary>
  public class SqlFunctionsTlsCipherTests
  {
    private static byte[] Hex(string hex)
    {
      hex = hex.Replace(" ", "");
      byte[] bytes = new byte[hex.Length / 2];
      for (int i = 0; i < bytes.Length; i++)
        bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
      return bytes;
    }

    private static byte[] SequenceKey()
    {
      byte[] key = new byte[32];
      for (int i = 0; i < key.Length; i++)
        key[i] = (byte)i;
      return key;
    }

    private const string Sunscreen = "Ladies and Gentlemen of the class of '99: If I could offer you only one tip for the future, sunscreen would be it.";

    private const string SunscreenCipher =
      "6e2e359a2568f98041ba0728dd0d6981e97e7aec1d4360c20a27afccfd9fae0b" +
      "f91b65c5524733ab8f593dabcd62b3571639d624e65152ab8f530c359f0861d8" +
      "07ca0dbf500d6a6156a38e088a22b65e52bc514d16ccf806818ce91ab7793736" +
      "5af90bbf74a35be6b40b8eedf2785e42874d";

    [Fact]
    public void ChaCha20EncryptsTheRfc8439Sample()
    {
      var cipher = new SqlFunctions.ChaCha20Core();
      cipher.SetKeyAndNonce(SequenceKey(), Hex("000000000000004a00000000"), 1);
      byte[] data = Encoding.ASCII.GetBytes(Sunscreen);
      cipher.XorKeyStream(data);
      Assert.Equal(Hex(SunscreenCipher), data);
    }

    [Fact]
    public void ChaCha20ContinuesTheKeyStreamAcrossCalls()
    {
      var cipher = new SqlFunctions.ChaCha20Core();
      cipher.SetKeyAndNonce(SequenceKey(), Hex("000000000000004a00000000"), 1);
      byte[] all = Encoding.ASCII.GetBytes(Sunscreen);
      byte[] first = new byte[60];
      byte[] rest = new byte[all.Length - 60];
      Array.Copy(all, first, 60);
      Array.Copy(all, 60, rest, 0, rest.Length);
      cipher.XorKeyStream(first);
      cipher.XorKeyStream(rest);
      byte[] joined = new byte[all.Length];
      first.CopyTo(joined, 0);
      rest.CopyTo(joined, 60);
      Assert.Equal(Hex(SunscreenCipher), joined);
    }

    [Fact]
    public void Poly1305TagsTheRfc8439Message()
    {
      var mac = new SqlFunctions.Poly1305Mac();
      mac.SetKey(Hex("85d6be7857556d337f4452fe42d506a80103808afb0db2fd4abff6af4149f51b"));
      byte[] message = Encoding.ASCII.GetBytes("Cryptographic Forum Research Group");
      mac.Update(message, 0, message.Length);
      mac.Finish();
      Assert.Equal(Hex("a8061dc1305136c6c22b8baf0c0127a9"), mac.GetTag());
    }

    [Fact]
    public void Poly1305GivesTheSameTagForSplitInput()
    {
      var mac = new SqlFunctions.Poly1305Mac();
      mac.SetKey(Hex("85d6be7857556d337f4452fe42d506a80103808afb0db2fd4abff6af4149f51b"));
      byte[] message = Encoding.ASCII.GetBytes("Cryptographic Forum Research Group");
      mac.Update(message, 0, 5);
      mac.Update(message, 5, 17);
      mac.Update(message, 22, message.Length - 22);
      mac.Finish();
      Assert.Equal(Hex("a8061dc1305136c6c22b8baf0c0127a9"), mac.GetTag());
    }
  }
}

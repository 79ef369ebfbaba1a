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
  }
}

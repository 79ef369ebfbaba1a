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
  }
}

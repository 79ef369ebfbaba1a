using System;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// Components of 002_Asn1Codec/src/Asn1Codec that came in on a re-check of the files once
  /// listed as called by nothing.
  /// </summary>
  public class SweepTests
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
  }
}

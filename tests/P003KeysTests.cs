using Asn1Codec;
using Org.BouncyCastle.Math;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>003_Asn1Codec's key classes, through the program's code.</summary>
  public class P003KeysTests
  {
    [Fact]
    public void RsaSessionKeyFromTheManagedEngineIsAValidRsaKey()
    {
      // The managed engine draws its primes from SecureRandom2; the key is checked with BouncyCastle.
      Assert.IsType<CustomRsa>(CryptoHelper.CreateAsymmetricAlgorithm("rsa"));
      var session = new CmsProcessor(null, new object());
      session.GenerateKeyPair();
      RsaKeyContainer key = session.GetKey();
      BigInteger n = new BigInteger(1, key.GetModulus()), p = new BigInteger(1, key.GetPrimeP()),
        q = new BigInteger(1, key.GetPrimeQ()), d = new BigInteger(1, key.GetPrivateD()), e = BigInteger.ValueOf(65537);
      Assert.Equal(1024, n.BitLength);
      Assert.Equal(n, p.Multiply(q));
      Assert.True(p.IsProbablePrime(40) && q.IsProbablePrime(40));
      Assert.Equal(BigInteger.One, d.Multiply(e).Mod(p.Subtract(BigInteger.One)));
      Assert.Equal(BigInteger.One, d.Multiply(e).Mod(q.Subtract(BigInteger.One)));
      Assert.Equal(d.Mod(p.Subtract(BigInteger.One)), new BigInteger(1, key.GetDp()));
      Assert.Equal(BigInteger.One, q.Multiply(new BigInteger(1, key.GetInverseQ())).Mod(p));
    }

    [Fact]
    public void ManagedRsaPublicExportHoldsNoPrivatePart()
    {
      var rsa = (CustomRsa)CryptoHelper.CreateAsymmetricAlgorithm("rsa");
      var full = (System.Security.Cryptography.RSAParameters)CryptoHelper.ExportParameters(rsa, true);
      var exported = (System.Security.Cryptography.RSAParameters)CryptoHelper.ExportParameters(rsa, false);
      Assert.Equal(full.Modulus, exported.Modulus);
      Assert.Equal(full.Exponent, exported.Exponent);
      Assert.True(exported.P == null && exported.Q == null && exported.DP == null && exported.DQ == null && exported.InverseQ == null && exported.D == null);
    }

    [Fact]
    public void ComponentErrorKeepsTheEngineCodeAndDropsTheEngineException()
    {
      var random = new RandomGenerator();
      random.SetSeedLength(10);
      random.SetPoolSize(3);
      var e = Assert.Throws<CryptoWrapperException>(() => random.FinishGeneration());
      Assert.Equal(105, e.GetErrorCode());
      Assert.Null(e.InnerException);
    }

    [Fact]
    public void SecureRandomNextIsNeverNegative()
    {
      var random = new SecureRandom2();
      for (int i = 0; i < 64; i++)
        Assert.InRange(random.Next(), 0, int.MaxValue - 1);
    }

    [Fact]
    public void ClonedRsaKeyChangesLeaveTheOriginal()
    {
      var key = new RsaKeyContainer(new byte[] { 0xC5, 0x01, 0x02 }, new byte[] { 0x01, 0x00, 0x01 });
      var copy = (RsaKeyContainer)key.Clone();
      copy.SetModulus(new byte[] { 0xD7, 0x03 });
      Assert.Equal(new byte[] { 0xC5, 0x01, 0x02 }, key.GetModulus());
      Assert.Equal(new byte[] { 0xD7, 0x03 }, copy.GetModulus());
    }
  }
}

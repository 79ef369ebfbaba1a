/*
 * Builds an RSA key from an RSAParameters value. Only members that are non-null and non-empty are
 * copied, and the result is then validated through ValidateKeyData.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
  internal sealed class RsaParametersKey : RsaKeyBase
  {
    /// <summary>
    /// DP and DQ are never copied, so ValidateKeyData derives ExponentP and ExponentQ whenever D,
    /// Exponent, P and Q are all present. Parameters holding only Modulus and Exponent give a
    /// public-only key, and a missing Modulus is rejected during validation.
    /// </summary>
    public RsaParametersKey(System.Security.Cryptography.RSAParameters e, string g)
    {
      object k;
      try
      {
        bool m = e.Exponent == null || !(e.Exponent.Length > 0);
        if (!m)
        {
          PublicExponent = new CipherKey(1, e.Exponent);
        }
        m = e.Modulus == null || !(e.Modulus.Length > 0);
        if (!m)
        {
          this.Modulus = new CipherKey(1, e.Modulus);
        }
        m = e.D == null || !(e.D.Length > 0);
        if (!m)
        {
          PrivateExponent = new CipherKey(1, e.D);
        }
        m = e.P == null || !(e.P.Length > 0);
        if (!m)
        {
          PrimeP = new CipherKey(1, e.P);
        }
        m = e.Q == null || !(e.Q.Length > 0);
        if (!m)
        {
          PrimeQ = new CipherKey(1, e.Q);
        }
        m = e.InverseQ == null || !(e.InverseQ.Length > 0);
        if (!m)
        {
          this.Coefficient = new CipherKey(1, e.InverseQ);
        }
      }
      catch (System.Exception)
      {
        k = "Error decoding key: password was incorrect.";
        throw new CodecException(280, k as string);
      }
      ValidateKeyData(g);
    }
  }
}

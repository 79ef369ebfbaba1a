/*
 * Holds the RSA numbers that a subclass decodes and turns them into a public encoder and a native
 * private key. A subclass constructor fills any subset of the fields and then calls
 * ValidateKeyData. That method demands a modulus and one exponent, fills in missing derived values
 * when enough is known, and chooses a full or a minimal private-key spec. The key size in bits is
 * taken from the modulus.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
  internal abstract class RsaKeyBase : AsymmetricKeyBase
  {
    protected internal CipherKey Modulus = null;

    protected internal CipherKey PublicExponent = null;

    protected internal CipherKey PrivateExponent = null;

    protected internal CipherKey PrimeP = null;

    protected internal CipherKey PrimeQ = null;

    protected internal CipherKey ExponentP = null;

    protected internal CipherKey ExponentQ = null;

    protected internal CipherKey Coefficient = null;

    protected internal RsaKeyBase()
    {
      KeyKind = 1;
    }

    /// <summary>
    /// The public and private parts are built independently. A key with only a public exponent
    /// yields just KeyContext, and one with only a private exponent yields just NativeKey. The
    /// string e is passed on to CreateAlgorithm.
    /// </summary>
    protected internal void ValidateKeyData(string e)
    {
      System.ICloneable g;
      object i;
      bool m = !(this.Modulus == null);
      if (!m)
      {
        g = "RSA key data contained no modulus.";
        throw new CodecException(280, (string)(object)g);
      }
      m = PublicExponent != null || PrivateExponent != null;
      if (!m)
      {
        g = "RSA key data contained no public or private values.";
        throw new CodecException(280, (object)g as string);
      }
      try
      {
        i = AsymmetricKeyBase.CreateAlgorithm("RSA", e);
        m = PublicExponent == null;
        if (!m)
        {
          KeyContext = ((KeyParser)i).CreatePublicEncoder(new PublicKeySpec(this.Modulus, PublicExponent));
        }
        m = PrivateExponent == null;
        if (!m)
        {
          // The full private spec needs the public exponent and both primes. If any of them is
          // missing, only the modulus and the private exponent are passed on.
          m = PublicExponent == null || PrimeP == null || PrimeQ == null;
          if (!m)
          {
            // Missing ExponentP, ExponentQ and Coefficient are derived through U, a and M from
            // PrivateExponent, the primes and CipherKey.P. Values the decoder already supplied are
            // kept as they are.
            m = !(ExponentP == null);
            if (!m)
            {
              ExponentP = PrivateExponent.U(PrimeP.a(CipherKey.P));
            }
            m = !(ExponentQ == null);
            if (!m)
            {
              ExponentQ = PrivateExponent.U(PrimeQ.a(CipherKey.P));
            }
            m = !(this.Coefficient == null);
            if (!m)
            {
              this.Coefficient = PrimeQ.M(PrimeP);
            }
            NativeKey = ((KeyParser)i).CreatePrivateEncoder(new FullPrivateKeySpec(this.Modulus, PublicExponent, PrivateExponent, PrimeP, PrimeQ, ExponentP, ExponentQ, this.Coefficient));
          }
          else
          {
            NativeKey = (i as KeyParser).CreatePrivateEncoder(new PrivateKeySpec(this.Modulus, PrivateExponent));
          }
        }
      }
      catch (System.Exception)
      {
        // Parser failures of any kind surface as this single CodecException.
        g = "Could not validate RSA key data.";
        throw new CodecException(280, (object)g as string);
      }
    }

    public override int GetKeySizeBits()
    {
      // Returns 0 when no modulus was decoded.
      int e = this.Modulus != null ? this.Modulus.U() : 0;
      return e;
    }
  }
}

/*
 * Holds the DSA numbers that a subclass decodes and turns them into usable key objects. A subclass
 * constructor fills the fields and then calls ValidateDsaKeyData. That method checks what is
 * present, derives a missing public value, and asks a KeyParser for a public encoder and, when a
 * private value exists, a native private key. The key size in bits is taken from the prime p.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
  internal abstract class DsaKeyBase : AsymmetricKeyBase
  {
    protected internal CipherKey PrivateValue = null;

    protected internal CipherKey PrimeP = null;

    protected internal CipherKey PrimeQ = null;

    protected internal CipherKey Generator = null;

    protected internal CipherKey PublicValue = null;

    protected internal DsaKeyBase()
    {
      // Marks the key as DSA; RSA keys use 1.
      KeyKind = 2;
    }

    /// <summary>
    /// Requires p, q and g, plus at least one of the public and private values. A missing public
    /// value is computed from Generator, PrivateValue and PrimeP through j before any encoder is
    /// built. The string e is only passed on to CreateAlgorithm as its second argument.
    /// </summary>
    protected internal void ValidateDsaKeyData(string e)
    {
      object g, i;
      bool m = this.PrimeP != null && PrimeQ != null && Generator != null;
      if (!m)
      {
        g = "DSA key data is missing one or more parameters.";
        throw new CodecException(280, (string)g);
      }
      m = PublicValue != null || PrivateValue != null;
      if (!m)
      {
        g = "DSA key data contained no public or private values.";
        throw new CodecException(280, (string)g);
      }
      m = !(PublicValue == null);
      if (!m)
      {
        PublicValue = Generator.j(PrivateValue, this.PrimeP);
      }
      try
      {
        i = AsymmetricKeyBase.CreateAlgorithm("DSA", e);
        m = PublicValue == null;
        if (!m)
        {
          KeyContext = (i as KeyParser).CreatePublicEncoder(new DsaKeySpec(PublicValue, this.PrimeP, PrimeQ, Generator));
        }
        m = PrivateValue == null;
        // NativeKey is set only when a private value was decoded, so public-only keys leave it
        // null.
        if (!m)
        {
          NativeKey = ((KeyParser)i).CreatePrivateEncoder(new EcKeySpec(PrivateValue, this.PrimeP, PrimeQ, Generator));
        }
      }
      catch (System.Exception)
      {
        g = "Could not validate DSA key data.";
        throw new CodecException(280, g as string);
      }
    }

    public override int GetKeySizeBits()
    {
      // Returns 0 when p has not been set.
      int e = this.PrimeP != null ? this.PrimeP.U() : 0;
      return e;
    }

    [StructLayout(LayoutKind.Auto)]
    internal struct DsaKeyParts
    {
      internal TextBuilder Header;
      internal string Title;
      internal string Description;
      internal string Tag;
      internal string Group;
      internal string Category;
    }
  }
}

/*
 * Common base for parsed RSA and DSA keys. Subclasses decode their numbers and then store two
 * results here: a public-key context and a native private-key handle, both produced by a
 * KeyParser. Callers read these back through the getters, together with a kind code and the key's
 * bit size.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
  internal abstract class AsymmetricKeyBase
  {
    protected internal AsymmetricKeyHandle NativeKey = null;

    protected internal IPublicKey KeyContext = null;

    /// <summary>
    /// Subclass constructors set this to 1 for RSA keys and 2 for DSA keys. It stays 0 until a
    /// subclass sets it.
    /// </summary>
    protected internal int KeyKind = 0;

    protected AsymmetricKeyBase()
    {
    }

    public abstract int GetKeySizeBits();

    public AsymmetricKeyHandle GetNativeKey()
    {
      object e = NativeKey;
      return (AsymmetricKeyHandle)e;
    }

    public IPublicKey GetKeyContext()
    {
      IEncodable e = KeyContext;
      return (object)e as IPublicKey;
    }

    public int GetKeyKind()
    {
      int e = KeyKind;
      return e;
    }

    /// <summary>
    /// Chooses the parser factory for algorithm e. When g is null, or the length helper reports
    /// zero or less for it, CreateDefault is used. Otherwise g is passed to CreateForAlgorithm.
    /// </summary>
    protected internal static KeyParser CreateAlgorithm(string e, string g)
    {
      object i;
      bool k = g == null || !(AtomFeedWriter3.GetStringLength<string>(g, 'ɯ', 531) > 0);
      if (!k)
      {
        i = KeyParser.CreateForAlgorithm(e, g);
      }
      else
      {
        i = KeyParser.CreateDefault(e);
      }
      return i as KeyParser;
    }

    protected static byte[] NormalizeBytes(byte[] e)
    {
      MelmeTro.BeldeVio.ListAssemblyFeeds.X<System.Array>(e, 0, e.Length, '˴', 'ʃ');
      System.Array g = e;
      return (object)g as byte[];
    }
  }
}

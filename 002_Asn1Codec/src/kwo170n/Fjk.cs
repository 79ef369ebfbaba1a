/*
 * Fronts an RZd hash engine: setters and actions rethrow the engine's CodedException as FpO, while
 * plain getters return its values unwrapped. The algorithm travels as a code from 0 to 22; K()
 * names the current code and C(string) parses a name back through a cached table into Q(int). The
 * two byte values can each be set as a whole array, as a copied index/count slice, or as bytes
 * made from a string by Rij.T with the engine's bl() value. Data goes in through f in chunks with
 * a final-block flag or as a whole stream through T, and engine events reach an optional listener
 * through pG and pd.
 */
namespace kwo170n
{
  using System;
  using System.Collections.Generic;

  internal class Fjk : Fni, IDisposable
  {
    /// <summary>
    /// Algorithm codes 0 to 22; each must keep the same number in K(), in the parse table of
    /// C(string) and in the engine.
    /// </summary>
    public const int F = 0;
    public const int jpq = 1;
    public const int A = 2;
    public const int jpr = 3;
    public const int X = 4;
    public const int e = 5;
    public const int jps = 6;
    public const int jpt = 7;
    public const int y = 8;
    public const int H = 9;
    public const int R = 10;
    public const int t = 11;
    public const int G = 12;
    public const int J = 13;
    public const int P = 14;
    public const int c = 15;
    public const int n = 16;
    public const int o = 17;
    public const int I = 18;
    public const int l = 19;
    public const int jpu = 20;
    public const int B = 21;
    public const int jpv = 22;

    public Fjk()
      : this((IHashEvents) null)
    {
    }

    /// <summary>
    /// Though declared after the first constructor, these initializers still run before any
    /// constructor body.
    /// </summary>
    private RZd hash = (RZd) null;
    private IHashEvents listener = (IHashEvents) null;

    /// <summary>
    /// Defaults: algorithm code 2, flag u set to true, an empty string, and two empty byte arrays.
    /// An CodedException thrown while setting them is swallowed.
    /// </summary>
    public Fjk(IHashEvents listener)
    {
      // The listener is stored before the engine is created, so any event raised during setup can
      // already be forwarded.
      this.listener = listener;
      try
      {
        // The engine receives this object twice, once per constructor argument. Code 2 is SHA256
        // in K(), so a fresh object reports SHA256 unless setup stopped before C(2).
        this.hash = new RZd(this, this);
        this.hash.C(2);
        this.hash.u(true);
        this.hash.Q("");
        this.hash.w(new byte[0]);
        this.hash.N(new byte[0]);
      }
      catch (CodedException ex)
      {
      }
    }

    public void Dispose()
    {
      // Returns at once when there is no engine, so a second Dispose does nothing.
      if (this.hash == null)
        return;
      this.hash.Dispose();
      this.hash = (RZd) null;
    }

    /// <summary>
    /// Null disables forwarding, since pG and pd test the field first.
    /// </summary>
    public void w(IHashEvents listener) => this.listener = listener;

    /// <summary>
    /// Plain getters call the engine directly, outside any try, so their engine errors stay
    /// unwrapped.
    /// </summary>
    public int f() => this.hash.L();

    /// <summary>
    /// Maps the current code to its name. An unknown code raises CodedException, which is rethrown as FpO.
    /// </summary>
    public string K()
    {
      try
      {
        // Each case returns directly; the default quotes the code by calling f() a second time.
        switch (this.f())
        {
          case 0:
            string sha1 = "SHA1";
            return sha1;
          case 1:
            string sha224 = "SHA224";
            return sha224;
          case 2:
            string sha256 = "SHA256";
            return sha256;
          case 3:
            string sha384 = "SHA384";
            return sha384;
          case 4:
            string sha512 = "SHA512";
            return sha512;
          case 5:
            string md2 = "MD2";
            return md2;
          case 6:
            string md4 = "MD4";
            return md4;
          case 7:
            string md5 = "MD5";
            return md5;
          case 8:
            string ripemd160 = "RIPEMD160";
            return ripemd160;
          case 9:
            string md5Sha1 = "MD5SHA1";
            return md5Sha1;
          case 10:
            string hmacMd5 = "HMACMD5";
            return hmacMd5;
          case 11:
            string hmacSha1 = "HMACSHA1";
            return hmacSha1;
          case 12:
            string hmacSha224 = "HMACSHA224";
            return hmacSha224;
          case 13:
            string hmacSha256 = "HMACSHA256";
            return hmacSha256;
          case 14:
            string hmacSha384 = "HMACSHA384";
            return hmacSha384;
          case 15:
            string hmacSha512 = "HMACSHA512";
            return hmacSha512;
          case 16:
            string hmacRipemd160 = "HMACRIPEMD160";
            return hmacRipemd160;
          case 17:
            string sha3_224 = "SHA3_224";
            return sha3_224;
          case 18:
            string sha3_256 = "SHA3_256";
            return sha3_256;
          case 19:
            string sha3_384 = "SHA3_384";
            return sha3_384;
          case 20:
            string sha3_512 = "SHA3_512";
            return sha3_512;
          case 21:
            string sha512_224 = "SHA512_224";
            return sha512_224;
          case 22:
            string sha512_256 = "SHA512_256";
            return sha512_256;
          default:
            throw new CodedException("The Enum value '" + (object) this.f() + "' is invalid.");
        }
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
    }

    /// <summary>
    /// Every algorithm setter, including C(string), ends here.
    /// </summary>
    public void Q(int value)
    {
      try
      {
        this.hash.C(value);
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
    }

    /// <summary>
    /// Parses an algorithm name through ResultColumn.F and then the shared table. A null or unknown name
    /// throws FpO.
    /// </summary>
    public void C(string value)
    {
      try
      {
        if (value == null)
          throw new CodedException("The Enum string value can't be null.");
        object normalized = ResultColumn.F<string>(value, 960, 'Ͻ');
        if (normalized != null)
        {
          // The lookup table is built on first use and stored in the static StringSwitchTables.kqq, so later
          // calls reuse it. Its 23 entries must stay in step with K().
          if (StringSwitchTables.kqq == null)
          {
            // Keys are compared with the default string comparer, so the match is exact and
            // case-sensitive on whatever ResultColumn.F returns.
            Dictionary<string, int> dictionary = new Dictionary<string, int>(23);
            dictionary.Add("SHA1", 0);
            dictionary.Add("SHA224", 1);
            dictionary.Add("SHA256", 2);
            dictionary.Add("SHA384", 3);
            dictionary.Add("SHA512", 4);
            dictionary.Add("MD2", 5);
            dictionary.Add("MD4", 6);
            dictionary.Add("MD5", 7);
            dictionary.Add("RIPEMD160", 8);
            dictionary.Add("MD5SHA1", 9);
            dictionary.Add("HMACMD5", 10);
            dictionary.Add("HMACSHA1", 11);
            dictionary.Add("HMACSHA224", 12);
            dictionary.Add("HMACSHA256", 13);
            dictionary.Add("HMACSHA384", 14);
            dictionary.Add("HMACSHA512", 15);
            dictionary.Add("HMACRIPEMD160", 16);
            dictionary.Add("SHA3_224", 17);
            dictionary.Add("SHA3_256", 18);
            dictionary.Add("SHA3_384", 19);
            dictionary.Add("SHA3_512", 20);
            dictionary.Add("SHA512_224", 21);
            dictionary.Add("SHA512_256", 22);
            StringSwitchTables.kqq = dictionary;
          }
          int num;
          if (StringSwitchTables.kqq.TryGetValue((string) normalized, out num))
          {
            // Table positions and engine codes are equal, so for example "SHA512" finds 4 and
            // calls Q(4).
            switch (num)
            {
              case 0:
                this.Q(0);
                return;
              case 1:
                this.Q(1);
                return;
              case 2:
                this.Q(2);
                return;
              case 3:
                this.Q(3);
                return;
              case 4:
                this.Q(4);
                return;
              case 5:
                this.Q(5);
                return;
              case 6:
                this.Q(6);
                return;
              case 7:
                this.Q(7);
                return;
              case 8:
                this.Q(8);
                return;
              case 9:
                this.Q(9);
                return;
              case 10:
                this.Q(10);
                return;
              case 11:
                this.Q(11);
                return;
              case 12:
                this.Q(12);
                return;
              case 13:
                this.Q(13);
                return;
              case 14:
                this.Q(14);
                return;
              case 15:
                this.Q(15);
                return;
              case 16:
                this.Q(16);
                return;
              case 17:
                this.Q(17);
                return;
              case 18:
                this.Q(18);
                return;
              case 19:
                this.Q(19);
                return;
              case 20:
                this.Q(20);
                return;
              case 21:
                this.Q(21);
                return;
              case 22:
                this.Q(22);
                return;
            }
          }
        }
        // Reached when ResultColumn.F returns null or the name is not in the table.
        throw new CodedException("The Enum string value '" + value + "' is invalid.");
      }
      catch (CodedException ex)
      {
        object error = (object) ex;
        throw new FpO(error as CodedException);
      }
    }

    /// <summary>
    /// E and N read and set the engine flag (m and u) that the constructor starts at true.
    /// </summary>
    public bool E() => this.hash.m();

    public void N(bool value)
    {
      try
      {
        this.hash.u(value);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
    }

    /// <summary>
    /// w() returns the engine's a() value and v() its P() value, each through a direct cast that
    /// throws on a wrong type.
    /// </summary>
    public byte[] w() => (byte[]) this.hash.a();

    public string v() => (string) this.hash.P();

    /// <summary>
    /// Sets the engine's string value, which starts as an empty string.
    /// </summary>
    public void u(string value)
    {
      try
      {
        this.hash.Q(value);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
    }

    public byte[] u() => (byte[]) this.hash.y();

    /// <summary>
    /// K, r and a store into the engine's w in three forms: whole array, copied slice, or bytes
    /// from a string.
    /// </summary>
    public void K(byte[] value)
    {
      try
      {
        this.hash.w(value);
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
    }

    /// <summary>
    /// Only buffer[index .. index+count) is copied, through TextByteUtil.S, and given to the engine.
    /// </summary>
    public void r(byte[] buffer, int index, int count)
    {
      try
      {
        this.hash.w(TextByteUtil.S(buffer, index, count));
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
    }

    /// <summary>
    /// The engine's bl() value is read at call time and passed with the string to Rij.T.
    /// </summary>
    public void a(string value)
    {
      try
      {
        this.hash.w(Rij.T(value, this.hash.bl()));
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO(obj as CodedException);
      }
    }

    public byte[] Q() => (byte[]) this.hash.C();

    /// <summary>
    /// Both D overloads and E store into the engine's N in the same three forms.
    /// </summary>
    public void D(byte[] value)
    {
      try
      {
        this.hash.N(value);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
    }

    public void D(byte[] buffer, int index, int count)
    {
      try
      {
        this.hash.N(TextByteUtil.S(buffer, index, count));
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO(obj as CodedException);
      }
    }

    public void E(string value)
    {
      try
      {
        this.hash.N(Rij.T(value, this.hash.bl()));
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
    }

    /// <summary>
    /// g() and m() each start one engine action (yx and yy) and return nothing.
    /// </summary>
    public void g()
    {
      try
      {
        this.hash.yx();
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO(obj as CodedException);
      }
    }

    /// <summary>
    /// Only CodedException becomes FpO, so an engine result that is not a string escapes as
    /// InvalidCastException.
    /// </summary>
    public string g(string prefix)
    {
      ICloneable result;
      try
      {
        result = (ICloneable) this.hash.m(prefix);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
      return (string) result;
    }

    /// <summary>
    /// Passes one chunk and the final-block flag to the engine's r and returns its output bytes.
    /// </summary>
    public byte[] f(byte[] rgbData, bool fFinalBlock)
    {
      object obj;
      try
      {
        obj = (object) (byte[]) this.hash.r(rgbData, fFinalBlock);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
      return (byte[]) obj;
    }

    public void m()
    {
      try
      {
        this.hash.yy();
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
    }

    /// <summary>
    /// The cast to StreamWrapperBase throws InvalidCastException for any stream that is not an StreamWrapperBase. That
    /// exception is not turned into FpO.
    /// </summary>
    public void T(System.IO.Stream stream)
    {
      try
      {
        this.hash.K((StreamWrapperBase) stream);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
    }

    /// <summary>
    /// Engine error callback; forwards code and text to oY when a listener is set.
    /// </summary>
    public virtual void pG(int code, string message)
    {
      if (this.listener == null)
        return;
      this.listener.oY(code, message);
    }

    /// <summary>
    /// Engine progress callback; forwards count and percent to ok when a listener is set.
    /// </summary>
    public virtual void pd(long count, int percent)
    {
      if (this.listener == null)
        return;
      this.listener.ok(count, percent);
    }
  }
}

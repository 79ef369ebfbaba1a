/*
 * Puts an RZg engine behind a class whose setters and actions catch the engine's CodedException
 * and rethrow it wrapped in FpO, while plain getters call the engine directly and let its errors
 * through unchanged. The constructor builds the engine with this object passed twice, applies a
 * fixed series of defaults, and keeps the engine and an optional listener together in one state
 * object. Generator codes 0 to 4 become names in u() and turn back into codes in a(string), which
 * funnels into C(int). Events raised by the engine arrive at pq and reach the listener only while
 * one is set. Dispose releases the engine and clears the reference.
 */
namespace kwo170n
{
  using System;
  using System.Data;

  /// <summary>
  /// Wraps an RZg random-number engine: it sets the engine up, maps generator codes to names and
  /// back, rethrows engine errors as FpO, and forwards error events to an IRandomGeneratorEvents listener.
  /// </summary>
  internal class FTi : FnC, IDisposable
  {
    /// <summary>
    /// The five constants are the generator codes that u() names and a(string) accepts; 0 is ISAAC
    /// and 4 is RC4RANDOM.
    /// </summary>
    public const int A = 0;
    public const int e = 1;
    public const int s = 2;
    public const int U = 3;
    public const int Y = 4;
    /// <summary>
    /// Members reach the engine through t and the listener through v, both held in this one object.
    /// </summary>
    private a.W state = new a.W();

    public FTi()
      : this((IRandomGeneratorEvents) null)
    {
    }

    /// <summary>
    /// The listener is stored before the engine is built, so any event the engine raises during
    /// setup can already be forwarded.
    /// </summary>
    public FTi(IRandomGeneratorEvents listener)
    {
      this.state.t = (RZg) null;
      this.state.v = (IRandomGeneratorEvents) null;
      object obj = listener;
      this.state.v = obj as IRandomGeneratorEvents;
      try
      {
        FTi self = this;
        object engine = (object) new RZg(this, this);
        self.state.t = engine as RZg;
        // Defaults go in order: generator code 0 (ISAAC in u()), then the values for f, K and B,
        // then an empty array through u. A CodedException at any step skips the remaining steps,
        // and the object is still built.
        this.state.t.L(0);
        this.state.t.f(100);
        this.state.t.K(0);
        this.state.t.B(16);
        this.state.t.u(new byte[0]);
      }
      catch (CodedException ex)
      {
      }
    }

    public void Dispose()
    {
      // The null check lets a second Dispose do nothing, and also covers setup that stopped before
      // the engine was stored.
      if (this.state.t != null)
      {
        this.state.t.Dispose();
        FTi self = this;
        object obj = (object) null;
        self.state.t = obj as RZg;
      }
    }

    /// <summary>
    /// Passing null stops event forwarding, since pq tests the listener for null first.
    /// </summary>
    public void r(IRandomGeneratorEvents listener)
    {
      FTi self = this;
      object obj = (object) listener;
      self.state.v = obj as IRandomGeneratorEvents;
    }

    /// <summary>
    /// Plain getters like this one call the engine outside any try block, so a CodedException from
    /// them is not turned into FpO.
    /// </summary>
    public int P() => this.state.t.O();

    /// <summary>
    /// Returns the name of the current generator code. A code outside 0 to 4 raises CodedException, which the
    /// catch block rethrows as FpO.
    /// </summary>
    public string u()
    {
      string name;
      try
      {
        switch (this.P())
        {
          case 0:
            string isaac = "ISAAC";
            name = isaac;
            break;
          case 1:
            string msCryptoApi = "MSCRYPTO_API";
            name = msCryptoApi;
            break;
          case 2:
            string platform = "PLATFORM";
            name = platform;
            break;
          case 3:
            string securePlatform = "SECURE_PLATFORM";
            name = securePlatform;
            break;
          case 4:
            string rc4Random = "RC4RANDOM";
            name = rc4Random;
            break;
          default:
            // The message calls P() a second time to quote the code.
            throw new CodedException("The Enum value '" + (object) this.P() + "' is invalid.");
        }
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO(obj as CodedException);
      }
      return name;
    }

    /// <summary>
    /// Every name accepted by a(string) ends here, so the engine only ever sees the integer code.
    /// </summary>
    public void C(int value)
    {
      try
      {
        this.state.t.L(value);
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
    }

    /// <summary>
    /// Accepts a generator name. The name passes through ResultColumn.F, then each known name is checked
    /// with FRC.F. A null or unmatched name throws FpO.
    /// </summary>
    public void a(string value)
    {
      try
      {
        if (value == null)
          throw new CodedException("The Enum string value can't be null.");
        object normalized = ResultColumn.F<string>(value, 274, 'į');
        if (normalized is string)
        {
          if (FRC.F<string, string>((string) normalized, "ISAAC", 78, 119))
          {
            this.C(0);
            return;
          }
          else if (FRC.F<string, string>((string) normalized, "MSCRYPTO_API", 507, 450))
          {
            this.C(1);
            return;
          }
          else if (FRC.F<string, string>((string) normalized, "PLATFORM", 129, 184))
          {
            this.C(2);
            return;
          }
          else if (FRC.F<string, string>(normalized as string, "SECURE_PLATFORM", 306, 267))
          {
            this.C(3);
            return;
          }
          else if (FRC.F<string, string>((string) normalized, "RC4RANDOM", 789, 812))
          {
            this.C(4);
            return;
          }
        }
        // Reached when ResultColumn.F returns something other than a string, or when no name matched. The
        // message quotes the caller's original text.
        throw new CodedException("The Enum string value '" + value + "' is invalid.");
      }
      catch (CodedException ex)
      {
        object error = (object) ex;
        throw new FpO(error as CodedException);
      }
    }

    public int L() => this.state.t.i();

    public void L(int value)
    {
      try
      {
        this.state.t.f(value);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
    }

    public int i() => this.state.t.L();

    public void J(int value)
    {
      try
      {
        this.state.t.K(value);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
    }

    public byte[] r() => (byte[]) this.state.t.K();

    public int Q() => this.state.t.D();

    public void H(int value)
    {
      try
      {
        this.state.t.B(value);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
    }

    public int y() => this.state.t.g();

    public byte[] f() => (byte[]) this.state.t.X();

    public void u(byte[] value)
    {
      try
      {
        this.state.t.u(value);
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
    }

    /// <summary>
    /// Copies the chosen range with TextByteUtil.S before handing it to the engine, so only count bytes
    /// starting at index become the seed.
    /// </summary>
    public void C(byte[] buffer, int index, int count)
    {
      try
      {
        this.state.t.u(TextByteUtil.S(buffer, index, count));
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
    }

    /// <summary>
    /// The engine's bl() value is read at call time and passed with the string to Rij.T; the
    /// resulting bytes go to the same engine call as u(byte[]).
    /// </summary>
    public void v(string value)
    {
      try
      {
        this.state.t.u(Rij.T(value, this.state.t.bl()));
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
    }

    /// <summary>
    /// Only CodedException is wrapped, so a failing cast of the engine's m(prefix) result raises
    /// InvalidCastException unchanged.
    /// </summary>
    public string O(string prefix)
    {
      ICloneable result;
      try
      {
        result = (ICloneable) this.state.t.m(prefix);
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
      return (string) result;
    }

    /// <summary>
    /// H, E and a each start one engine action (P, B and H in turn) with the usual FpO wrapping;
    /// they take nothing and return nothing.
    /// </summary>
    public void H()
    {
      try
      {
        this.state.t.P();
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO(obj as CodedException);
      }
    }

    public void E()
    {
      try
      {
        this.state.t.B();
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
    }

    public void a()
    {
      try
      {
        this.state.t.H();
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO(obj as CodedException);
      }
    }

    /// <summary>
    /// Called by the engine with an error code and text; forwards them to the listener's oR, or
    /// drops them when no listener is set.
    /// </summary>
    public virtual void pq(int code, string message)
    {
      if (this.state.v == null)
        return;
      this.state.v.oR(code, message);
    }

    /// <summary>
    /// Loads the reader into the table only when key XOR seed equals 43; any other pair returns
    /// without touching the table. For example key 'A' (65) with seed 106 gives 43, so the load
    /// happens.
    /// </summary>
    internal static void W<T0, T1>(T0 table, T1 reader, char key, int seed)
      where T0 : DataTable
      where T1 : IDataReader
    {
      if (((key ^ seed) - 43) != 0)
        return;
      table.Load((IDataReader) reader);
    }
  }
}

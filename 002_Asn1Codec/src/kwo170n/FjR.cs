/*
 * Drives an RZv cipher engine through a layer that turns the engine's CodedException into FpO on
 * every setter and action, while plain getters return the engine's values directly. Mode and
 * padding travel as integer codes; H() and H(string) convert modes between codes and names, L()
 * and NH(string) do the same for padding, and the string setters end in N(int) or NN(int). Each
 * byte value can be given three ways: a whole array, a copied index/count slice, or a string
 * turned into bytes by Rij.T with the engine's bl() value. Data moves through y and P in chunks
 * with a final-block flag, or as whole streams through Nd and NF, and error and progress events
 * return through pU and pW to an optional listener.
 */
namespace kwo170n
{
  using System;
  using System.Collections.Generic;
  using System.IO;

  /// <summary>
  /// Wraps an RZv symmetric cipher engine: mode codes (jpy to jqa), padding codes (d to k), key, IV
  /// and other material, block and stream operations, and event forwarding to an IIdeaEvents listener.
  /// </summary>
  internal class FjR : IIdeaComponent, IEngineListener, IDisposable
  {
    /// <summary>
    /// Mode codes skip 6: jqa is 7, so the name table's position 6 has to be turned into 7 when a
    /// mode name is parsed.
    /// </summary>
    public const int jpy = 0;
    public const int b = 1;
    public const int Y = 2;
    public const int p = 3;
    public const int U = 4;
    public const int jpz = 5;
    public const int jqa = 7;
    /// <summary>
    /// Padding codes 0 to 4, named in L() and parsed in NH(string); 0 is the constructor's default.
    /// </summary>
    public const int d = 0;
    public const int n = 1;
    public const int t = 2;
    public const int jqb = 3;
    public const int k = 4;
    /// <summary>
    /// Holds the engine in R and the listener in S.
    /// </summary>
    private FkT.ake state;

    public FjR()
      : this((IIdeaEvents) null)
    {
    }

    /// <summary>
    /// Defaults: mode 0 (CBC), empty strings and byte arrays, false flags and padding 0 (PKCS7). An
    /// CodedException thrown during setup is swallowed.
    /// </summary>
    public FjR(IIdeaEvents listener)
    {
      // The listener is set before the engine is built, so events raised during setup can already
      // be forwarded.
      this.state.R = (RZv) null;
      this.state.S = (IIdeaEvents) null;
      object obj = listener;
      this.state.S = obj as IIdeaEvents;
      try
      {
        FjR self = this;
        // The engine receives this object twice, once per constructor argument, which is how its
        // events come back to pU and pW. A CodedException in any default step below skips the
        // steps after it.
        object engine = (object) new RZv(this, this);
        self.state.R = engine as RZv;
        this.state.R.J(0);
        this.state.R.r("");
        this.state.R.P(new byte[0]);
        this.state.R.K(new byte[0]);
        this.state.R.H(new byte[0]);
        this.state.R.Hb("");
        this.state.R.L("");
        this.state.R.HH(false);
        this.state.R.a(0);
        this.state.R.HK(false);
      }
      catch (CodedException ex)
      {
      }
    }

    public void Dispose()
    {
      // Clearing R after disposal makes a second Dispose do nothing.
      if (this.state.R != null)
      {
        this.state.R.Dispose();
        FjR self = this;
        self.state.R = (RZv) null;
      }
    }

    /// <summary>
    /// Null stops forwarding, since pU and pW test S first.
    /// </summary>
    public void T(IIdeaEvents listener)
    {
      FjR self = this;
      object obj = (object) listener;
      self.state.S = obj as IIdeaEvents;
    }

    /// <summary>
    /// Plain getters call the engine outside any try block, so engine errors from them are not
    /// wrapped in FpO.
    /// </summary>
    public int K() => this.state.R.f();

    /// <summary>
    /// Names the current mode. Code 6, or any other unlisted code, raises CodedException, which is rethrown as
    /// FpO.
    /// </summary>
    public string H()
    {
      string name;
      try
      {
        switch (this.K())
        {
          case 0:
            string cbc = "CBC";
            name = cbc;
            break;
          case 1:
            string ecb = "ECB";
            name = ecb;
            break;
          case 2:
            string ofb = "OFB";
            name = ofb;
            break;
          case 3:
            string cfb = "CFB";
            name = cfb;
            break;
          case 4:
            string cts = "CTS";
            name = cts;
            break;
          case 5:
            string ofb8 = "8OFB";
            name = ofb8;
            break;
          case 7:
            string cfb8 = "8CFB";
            name = cfb8;
            break;
          default:
            // The message reads K() again to quote the code.
            throw new CodedException("The Enum value '" + (object) this.K() + "' is invalid.");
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
    /// All mode setters, including the string parser, reach the engine here.
    /// </summary>
    public void N(int value)
    {
      try
      {
        this.state.R.J(value);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
    }

    /// <summary>
    /// Parses a mode name. The cached StringSwitchTables.kqr table holds positions 0 to 6, and the switch turns
    /// them into engine codes.
    /// </summary>
    public void H(string value)
    {
      try
      {
        if (value == null)
          throw new CodedException("The Enum string value can't be null.");
        object normalized = ResultColumn.F<string>(value, 786, '̯');
        if (normalized is string)
        {
          // The table is built on first use, filled completely, then stored in the static field so
          // later calls reuse it.
          if (StringSwitchTables.kqr == null)
          {
            Dictionary<string, int> dictionary = new Dictionary<string, int>(7);
            dictionary.Add("CBC", 0);
            dictionary.Add("ECB", 1);
            dictionary.Add("OFB", 2);
            dictionary.Add("CFB", 3);
            dictionary.Add("CTS", 4);
            dictionary.Add("8OFB", 5);
            dictionary.Add("8CFB", 6);
            StringSwitchTables.kqr = dictionary;
          }
          int num;
          if (StringSwitchTables.kqr.TryGetValue(normalized as string, out num))
          {
            // Table positions equal engine codes except the last: "8CFB" looks up 6 and is set as
            // code 7, which H() turns back into "8CFB".
            switch (num)
            {
              case 0:
                this.N(0);
                return;
              case 1:
                this.N(1);
                return;
              case 2:
                this.N(2);
                return;
              case 3:
                this.N(3);
                return;
              case 4:
                this.N(4);
                return;
              case 5:
                this.N(5);
                return;
              case 6:
                this.N(7);
                return;
            }
          }
        }
        // Reached for a null result from ResultColumn.F, a non-string result, or an unknown name.
        throw new CodedException("The Enum string value '" + value + "' is invalid.");
      }
      catch (CodedException ex)
      {
        object error = (object) ex;
        throw new FpO(error as CodedException);
      }
    }

    /// <summary>
    /// Returns the engine's pJ() value, or null when it is not a string, because as does not throw.
    /// </summary>
    public string O() => this.state.R.pJ() as string;

    public void B(string value)
    {
      try
      {
        this.state.R.r(value);
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
    }

    /// <summary>
    /// g, a and u read through as byte[], so a non-array engine value gives null, whereas J's
    /// direct cast throws instead.
    /// </summary>
    public byte[] g() => this.state.R.pC() as byte[];

    /// <summary>
    /// O, T and E all store into the engine's P: the whole array, a copied slice, or bytes made
    /// from a string by Rij.T.
    /// </summary>
    public void O(byte[] value)
    {
      try
      {
        this.state.R.P(value);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
    }

    /// <summary>
    /// Copies only the index/count slice through TextByteUtil.S before storing it as the value set by P.
    /// </summary>
    public void T(byte[] buffer, int index, int count)
    {
      try
      {
        this.state.R.P(TextByteUtil.S(buffer, index, count));
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO(obj as CodedException);
      }
    }

    /// <summary>
    /// The engine's bl() value is read at call time and passed along with the string to Rij.T.
    /// </summary>
    public void E(string value)
    {
      try
      {
        this.state.R.P(Rij.T(value, this.state.R.bl()));
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
    }

    public byte[] J() => (byte[]) this.state.R.r();

    /// <summary>
    /// S, B and K store into the engine's K in the same three forms: whole array, copied slice, or
    /// converted string.
    /// </summary>
    public void S(byte[] value)
    {
      try
      {
        this.state.R.K(value);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
    }

    public void B(byte[] buffer, int index, int count)
    {
      try
      {
        this.state.R.K(TextByteUtil.S(buffer, index, count));
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
    }

    public void K(string value)
    {
      try
      {
        this.state.R.K(Rij.T(value, this.state.R.bl()));
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
    }

    public byte[] a() => this.state.R.C() as byte[];

    /// <summary>
    /// r, L and X store into the engine's H in the same three forms.
    /// </summary>
    public void r(byte[] value)
    {
      try
      {
        this.state.R.H(value);
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
    }

    public void L(byte[] buffer, int index, int count)
    {
      try
      {
        this.state.R.H(TextByteUtil.S(buffer, index, count));
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
    }

    public void X(string value)
    {
      try
      {
        this.state.R.H(Rij.T(value, this.state.R.bl()));
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO(obj as CodedException);
      }
    }

    public string i() => (string) this.state.R.Yf();

    /// <summary>
    /// v and L(string) each forward one string, to Hb and L, both set to empty strings by the
    /// constructor.
    /// </summary>
    public void v(string value)
    {
      try
      {
        this.state.R.Hb(value);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
    }

    public string D() => (string) this.state.R.pf();

    public void L(string value)
    {
      try
      {
        this.state.R.L(value);
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
    }

    public byte[] u() => this.state.R.pH() as byte[];

    public bool P() => this.state.R.Yr();

    /// <summary>
    /// NT and Np set the two flags the constructor starts at false, through the engine's HH and HK.
    /// </summary>
    public void NT(bool value)
    {
      try
      {
        this.state.R.HH(value);
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
    }

    public int r() => this.state.R.Q();

    /// <summary>
    /// Names the current padding code 0 to 4. Any other code raises CodedException, which is rethrown as FpO.
    /// </summary>
    public string L()
    {
      string name;
      try
      {
        switch (this.r())
        {
          case 0:
            string pkcs7 = "PKCS7";
            name = pkcs7;
            break;
          case 1:
            string zeros = "ZEROS";
            name = zeros;
            break;
          case 2:
            string none = "NONE";
            name = none;
            break;
          case 3:
            string ansiX923 = "ANSIX923";
            name = ansiX923;
            break;
          case 4:
            string iso10126 = "ISO10126";
            name = iso10126;
            break;
          default:
            throw new CodedException("The Enum value '" + (object) this.r() + "' is invalid.");
        }
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
      return name;
    }

    /// <summary>
    /// Padding setters, including NH(string), reach the engine here.
    /// </summary>
    public void NN(int value)
    {
      try
      {
        this.state.R.a(value);
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO(obj as CodedException);
      }
    }

    public void NH(string value)
    {
      try
      {
        if (value == null)
          throw new CodedException("The Enum string value can't be null.");
        // Names are tried in code order 0 to 4 with FRC.F; the first match sets its code and
        // returns, and the throw below follows when none match or the result is not a string.
        object normalized = ResultColumn.F<string>(value, 241, 'Ì');
        if (normalized is string)
        {
          if (FRC.F<string, string>(normalized as string, "PKCS7", 505, 448))
          {
            this.NN(0);
            return;
          }
          else if (FRC.F<string, string>((string) normalized, "ZEROS", 154, 163))
          {
            this.NN(1);
            return;
          }
          else if (FRC.F<string, string>(normalized as string, "NONE", 495, 470))
          {
            this.NN(2);
            return;
          }
          else if (FRC.F<string, string>(normalized as string, "ANSIX923", 5, 60))
          {
            this.NN(3);
            return;
          }
          else if (FRC.F<string, string>((string) normalized, "ISO10126", 716, 757))
          {
            this.NN(4);
            return;
          }
        }
        throw new CodedException("The Enum string value '" + value + "' is invalid.");
      }
      catch (CodedException ex)
      {
        object error = (object) ex;
        throw new FpO(error as CodedException);
      }
    }

    public bool Z() => this.state.R.pZ();

    public void Np(bool value)
    {
      try
      {
        this.state.R.HK(value);
      }
      catch (CodedException ex)
      {
        object obj = (object) ex;
        throw new FpO((CodedException) obj);
      }
    }

    /// <summary>
    /// Only CodedException is wrapped, so an engine result that is not a string raises
    /// InvalidCastException as it is.
    /// </summary>
    public string Nc(string prefix)
    {
      object obj;
      try
      {
        obj = (object) (string) this.state.R.m(prefix);
      }
      catch (CodedException ex)
      {
        object error = (object) ex;
        throw new FpO((CodedException) error);
      }
      return (string) obj;
    }

    /// <summary>
    /// HK, HH and Hc each start one engine action (dZ, dQ and Fb) and return nothing.
    /// </summary>
    public void HK()
    {
      try
      {
        this.state.R.dZ();
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
    }

    /// <summary>
    /// Passes a chunk and the final-block flag to the engine's u and returns its output bytes; P
    /// below does the same through the engine's y.
    /// </summary>
    public byte[] y(byte[] rgbData, bool fFinalBlock)
    {
      object obj;
      try
      {
        obj = (object) (byte[]) this.state.R.u(rgbData, fFinalBlock);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
      return (byte[]) obj;
    }

    public void HH()
    {
      try
      {
        this.state.R.dQ();
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
    }

    public byte[] P(byte[] rgbData, bool fFinalBlock)
    {
      object obj;
      try
      {
        obj = (object) (byte[]) this.state.R.y(rgbData, fFinalBlock);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
      return obj as byte[];
    }

    public void Hc()
    {
      try
      {
        this.state.R.Fb();
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
    }

    /// <summary>
    /// The stream must be an StreamWrapperBase. Otherwise the cast throws InvalidCastException, which is not
    /// wrapped in FpO.
    /// </summary>
    public void Nd(Stream stream)
    {
      try
      {
        this.state.R.Hi((StreamWrapperBase) stream);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((object) exception as CodedException);
      }
    }

    /// <summary>
    /// Same cast rule as Nd: a stream that is not a StreamWrapperBase raises InvalidCastException
    /// outside the FpO wrapping before HD is reached.
    /// </summary>
    public void NF(Stream stream)
    {
      try
      {
        this.state.R.HD((StreamWrapperBase) stream);
      }
      catch (CodedException ex)
      {
        Exception exception = (Exception) ex;
        throw new FpO((CodedException) exception);
      }
    }

    /// <summary>
    /// Engine error callback; forwards code and text to the listener's ot, or drops them when no
    /// listener is set.
    /// </summary>
    public virtual void pU(int code, string message)
    {
      if (this.state.S == null)
        return;
      this.state.S.ot(code, message);
    }

    /// <summary>
    /// Engine progress callback; forwards count and percent to the listener's oU when one is set.
    /// </summary>
    public virtual void pW(long count, int percent)
    {
      if (this.state.S == null)
        return;
      this.state.S.oU(count, percent);
    }
  }
}

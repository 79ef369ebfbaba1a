/*
 * Submits a list of form variables through the base transfer class and relays its callbacks to an
 * owner that implements RQZ. Variables live in formState.W and are filled in lazily by y; mode
 * decides whether Perform sends them as a url-encoded body, as multipart parts built by the RpB in
 * formState.jvu, or as a query string on the URL. Perform sets a busy marker in formState.Q under
 * the component lock, so a second action fails while one runs, and a finally block clears it.
 */
using System;
using System.Runtime.InteropServices;

namespace kwo170n {
internal sealed class RYO :
  Rdp
{
 protected const int Q = 0;
 protected internal const int T = 1;
 protected const int c = 2;
 internal const int V = 0;
 internal const int J = 1;
 internal const int ick = 2;
 /// <summary>
 /// 0 selects a url-encoded body, 1 a multipart body and 2 a query string, as used by Perform and
 /// i.
 /// </summary>
 private int mode;
 /// <summary>
 /// Set only when the constructor's owner is an RQZ; every relay method checks it for null.
 /// </summary>
 private RQZ listener;
 /// <summary>
 /// Q holds the action in progress (0 when idle), W the form variables and jvu the multipart
 /// builder.
 /// </summary>
 private FQE.t formState;

 public RYO(object owner, object config) :
    base(owner, config)
 {
   formState.Q = 0;
   mode = 0;
   formState.W = new ObjectVector();
   formState.jvu = null;
   this.listener = null;
   if (owner is RQZ)
        this.listener = (RQZ)owner;
   formState.jvu =
    new RpB(null, config);
   formState.jvu.y (-1) ;
 }

 /// <summary>
 /// Disposes the multipart builder before the base class.
 /// </summary>
 public override void GV(bool disposing)
  {
    if (formState.jvu != null)
    {
        formState.jvu.Dispose();
    }
    base.GV(disposing);
  }

 /// <summary>
 /// Appends a new variable; a repeated name becomes a separate entry.
 /// </summary>
 public void D(string name, string value)
  {
    ListAddProxy.R(formState.W, new 
       RLd(name, value), 633, 538);
  } // end of kwo170n_RYO.D()


 /// <summary>
 /// K, u and bp map to actions 0, 1 and 2 of Perform; m passes the URL to bs before running action
 /// 1.
 /// </summary>
 public void K()
  {
    this.r(0);
  }

 public override void bp()
  {
     r(2);
  }

 public void u()
   {
    r(1);
   }

 public void m(
    string url)
   {
        bs(
            url);
     this.r(1);
    }

 /// <summary>
 /// Joins every variable as name=value, each part passed through TextByteUtil.N(3, ...), with
 /// '&amp;' between entries but not after the last: with three variables separators follow indexes
 /// 0 and 1 only, and no variables give an empty string. X fills null slots first.
 /// </summary>
 private string BuildFormData()
    {
   Riw builder = new Riw();
   for (int index = 0; index < w() ; index ++)
       {
       RLk variable = X(index);
       builder.Fz(TextByteUtil.N(3, variable.K()));
       builder.Fz('=');
       builder.Fz(TextByteUtil.N(3, ((RLd)variable).K()));
       if (index < w() - 1)
               builder.Fz('&');
       } // end of for
    object result = builder.B();
    return (string)result;
    } // end of kwo170n_RYO.BuildFormData()

 public void r(int action)
   {
    this.Perform(action);
   }

 /// <summary>
 /// usePlatformURLEncoder is answered here, "false" when setting.a() holds and an empty string
 /// otherwise; every other setting goes to the base class.
 /// </summary>
 protected internal override string dx(
        RTZ setting)
    {
            object result;
      if (setting.y("usePlatformURLEncoder"))
      {
         if (setting.a())
            {
                result = "false";
            }
         else
            result = "";
      } 
      else
      result = base.dx (setting);
      return (string)result;
    }

 /// <summary>
 /// dF, dV, dz and dM each set the URL with bs and then call bq with their own code.
 /// </summary>
 public override void dF(
      string url)
   {
     bs(url);
     this.bq(1);
     }


 public override void dV(
      string url)
    {
        bs(url);
        this.bq(3);
    }

     public override void dz(
      string url)
    {
     bs(
            url);
        this.bq(2);
    }
     public override void dM(
      string url)
    {
     bs(
            url);
        this.bq(6);
    }

 private void Perform(int action)
        {
            // Action 0 calls be directly, without the busy check, so it can run while another
            // action is in progress.
            if (action == 0)
            {
                be();
                return;
            }
      // Claiming the marker under the lock makes a concurrent action fail with code 143; lQ runs
      // before the marker is set.
      lock (((ComponentCore)this).A)
       {
       if (formState.Q != 0)
          throw
    new CodedException(143, "Busy performing other action.");
         this.lQ ();
      formState.Q = action;
       }

   try
     {
        // Action 2 ignores mode: it passes the variable list to RXH.a, calls QM(5) and bq(4), then
        // switches to mode 0, which sets the url-encoded content type again.
        if (action == 2)
           {
         RXH.a((ObjectVector)
                    formState.W, 380, 256);
         formState.jvu.QM(5);
         bq(4);
                this.i(0);
                return;
           }
   switch (this.mode)
      {
      case 0:
                    bc(TextByteUtil.HP(BuildFormData()));
         this.bq(2);
       break;

        // Each variable becomes a part with ma given HP of its K(), Q(0) and a Content-Disposition
        // header naming it; after QM(4) the content type carries the boundary from uY and ux
        // supplies the body.
        case 1:
                    formState.jvu.QM(5);
                    object parts = formState.jvu.uQ();
                    for (int index = 0; index < w() ; index ++)
                         {
                        RLd variable = X(index);
                        variable.ma(TextByteUtil.HP(
                            variable.K()));
                variable.Q(0);
                variable.O("Content-Disposition: form-data; name=\"" +
                ((RLk)variable).K() +
                    "\"\r\n");
                ListAddProxy.R((ObjectVector)parts, variable, 251, 152);
                    } // end of for
                    formState.jvu.QM(4);

                    bz("multipart/form-data; boundary=\"" + formState.jvu.uY() + "\"");
                    bc(
                        formState.jvu.ux());
                    this.bq(2);
            break;
       case 2:
                // The encoded form follows the URL from lJ after a '?'.
                bs(lJ() + "?" + BuildFormData());
                    bq(1);
                    break;
      } // end of switch ()
    }
    finally
      {
      // Runs on success, on exception and after action 2's early return, so a failed action does
      // not leave the component busy.
      lock (((ComponentCore)this).A)
       {
       formState.Q = 0;
       }
      }
 } // end of kwo170n_RYO.Perform()


        public int S()
        {
            int action = formState.Q;
            return action;
        }


/// <summary>
/// Sets the content type for the mode through bz, an empty one for mode 2; a value outside 0 to 2
/// is stored without changing the content type.
/// </summary>
public void i(int newMode)
        {
            this.mode = newMode;
            switch (this.mode)
            {
                case 0:
                    bz("application/x-www-form-urlencoded");
                    break;
                case 1:
                    bz ("multipart/form-data");
                    break;
                case 2:
                    bz("");
                    break;
            }
        }

        public int v()
        {
            int result = this.mode;
            return result;
        }

  /// <summary>
  /// y validates the index and fills a null slot first, so an in-range index does not return null.
  /// </summary>
  public RLd X(
  int index)
  {
    this.y(index);
    RLk variable = (RLd)formState.W.i(
        index);
    return (object)variable as RLd;
  } // end of kwo170n_RYO.X()

 internal void y(
    int index)
  {
    // Accepts 0 through count - 1: with three variables, 0, 1 and 2 pass and 3 throws code 202.
    if (index < 0 || index > formState.W.v() - 1)
        throw new CodedException(202, "Invalid FormVarIndex.");
    if (formState.W.i(index) == null)
        formState.W.f(new RLd(), index);
  } // end of kwo170n_RYO.y()

  /// <summary>
  /// Returns the list itself, so changes through it affect what Perform sends.
  /// </summary>
  public ObjectVector g()
    {
    object variables = formState.W;
    return variables as
           ObjectVector;
    }

    public int w()
    {
    int count = formState.W.v();
    return count;
    }

    public void N(int count)
    {
      // Negative counts throw code 202; null slots left in the list are filled later by y.
      if (count <  0)
        throw new CodedException(
            202, "Invalid FormVarCount.");
      formState.W.P(count);
    }
/// <summary>
/// Each relay forwards only when a listener is set; Yp and Y also require gga to be null, and YU
/// lets the base class handle the event first.
/// </summary>
public override void YY(
    int code, string text)
    {
      if (listener != null)
        listener.Wt(code, text);
    }

    public override void lY(string name, int code
                                , string text , string extra)
    {
        if (listener != null)
            listener.RU(name, code, text );
    }

    public override void Yn(
        string text, bool[] flags)
    {
        if (listener != null)
            listener.Wp(text, flags);
    }

    public override void YU (
        int code, string text)
   {
     base.YU(code, text);
     if (listener != null)
       listener.WU(code, text);
   } // end of kwo170n_RYO.YU()


    public override void Yp(
        string name, string value)
    {
   if (listener != null && gga == null)
     listener.WW(name, value);
} // end of kwo170n_RYO.Yp()


    public override void Y(
        string first, string second, string third, string fourth, string fifth, bool flag)
    {
   if (listener != null && gga == null)
     listener.b(first, second, third, fourth, fifth, flag);
    } // end of kwo170n_RYO.Y()


    public override void ds(
         int direction)
    {
   if (listener != null)
     listener.FY(direction);
    } // end of kwo170n_RYO.ds()

    public override void cc(int direction, long bytesTransferred,
       byte[] data)
    {
   // The listener also gets gja[direction].u applied to the byte count.
   if (listener != null)
       listener.xp (direction, bytesTransferred,
             gja[direction].u(bytesTransferred), data);
    } // end of kwo170n_RYO.cc()

    public override void dh(
     int direction)
    {
   if (listener != null)
     listener.Fk(direction);
   } // end of kwo170n_RYO.dh()

    public override void YI(
        int level, string message)
    {
   if (listener != null)
     listener.Wn(level, message);
    } // end of kwo170n_RYO.YI()


    public override void cR(int code, string description,
                     string detail)
   {
     if (listener != null)
       listener.Rp(code, description,
             detail);
   } // end of kwo170n_RYO.cR()

    public override void cI(string text, int code,
                 string detail)
   {
     if (listener != null)
    listener.RW(text, code, detail);
   } // end of kwo170n_RYO.cI()

   [StructLayout(LayoutKind.Auto)]
   internal struct aiw
   {
     internal RY l;
     internal byte[] p;
     internal long Y;
   } // end of aiw
   
   /// <summary>
   /// Runs a step loop: a restart resets round and takes the first step from a table entry, steps
   /// change until case 2 or 7 returns result as a byte array, and an unlisted step restarts. Case
   /// 9 alone calls TransformFinalBlock over count bytes of buffer from offset; case 4 sets result
   /// to null.
   /// </summary>
   internal static byte[] l<T0>(T0 algorithm,
      byte[] buffer, int offset,
   int count, char seedA, short seedB) where T0 : System.Security.Cryptography.HashAlgorithm
   {
   Array result = default;
   int total = default, divisor = default;
   int round = 0;
   int step = 0;
   char[] startTable = FYH.A;
   byte[] fallbackTable = execmodel.SourcePath.Q;
   byte[] branchTable = Mj.Du;
   bool restart = true;
   while (true)
     {
     if (restart)
       {
       round = 0;
       step = startTable[210] - 50001;
       restart = false;
       }
     switch (step)
     {
     case 1:
      {
      int limit = 509;
      int bound = total / 4 - divisor;
      SaslPlainMechanism.S[126] = SaslPlainMechanism.S[126] * count & 217;
      step = limit < bound ? 5 : 2;
      }
     continue;
     case 2:
     case 7:
     return (object)result as byte[];
     case 4:
         result = null;
         step = 8;
     continue;
     case 5:
         // The next step depends on seedA, seedB and round and on table entries.
         step = ((seedB ^ seedA) - 6 ^ round) == 0
             ? branchTable[208] - 162
             : fallbackTable[147] - 31;
     continue;
     case 6:
         step = 5;
     continue;
     case 8:
     round ++;
     total = 2036;
     divisor = 63;
     step = 1;
     continue;
     case 9:
         result = algorithm.TransformFinalBlock (buffer, offset, count);
         step = 8;
     continue;
     default:
         restart = true;
     continue;
     }
     }
   } // end of l()
 }
}

/*
 * Gives flat getters, setters and actions over one wrapped client, and turns integer setting codes
 * into fixed names and back. Every accessor reaches the client through state.t, either directly or
 * through the objects returned by mN, mT, bW, mj and Bu, so it needs a built client and
 * dereferences null once Dispose has cleared it. Each coded setting has an int getter, an int
 * setter, a name getter that switches on the int, and a name setter that switches to the int
 * setter. The byte-array setters clone their input before it reaches the client. Client callbacks
 * leave through the virtual methods at the end to whichever ISmsEvents sink is current.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace kwo170n
{
    /// <summary>
    /// Wraps one SmppClient instance held in state.t and passes it this object twice, so calls made back
    /// through RQa and Ewa land in the virtual methods at the end of this class. Setters translate
    /// CodedException into FpB. Plain getters do not, so an CodedException thrown inside one reaches the caller
    /// unchanged.
    /// </summary>
    internal class FQd : RQa, Ewa, IDisposable
    {
        /// <summary>
        /// Five runs of constants follow, and each starts again at 0. They hold four, two, eight,
        /// three and four values. The switches below compare literal numbers, so editing a value
        /// here does not change what any of them accepts or returns.
        /// </summary>
        public const int b = 0;
        public const int jwc = 1;
        public const int jwd = 2;
        public const int h = 3;
        /// <summary>
        /// Second run: 0 and 1, the same two codes that xf names and BB sends.
        /// </summary>
        public const int jwe = 0;
        public const int W = 1;
        /// <summary>
        /// Third run: eight values, 0 to 7, the same span as the service codes that xg names and BY
        /// sends.
        /// </summary>
        public const int jwf = 0;
        public const int jwg = 1;
        public const int e = 2;
        public const int jwh = 3;
        public const int n = 4;
        public const int jwi = 5;
        public const int jwj = 6;
        public const int jwk = 7;
        /// <summary>
        /// Fourth run: three values, 0 to 2, the span that xJ names and BI sends.
        /// </summary>
        public const int U = 0;
        public const int jwl = 1;
        public const int t = 2;
        /// <summary>
        /// Last run: four values, 0 to 3, the span that ft names and LK sends.
        /// </summary>
        public const int jwm = 0;
        public const int jwn = 1;
        public const int s = 2;
        public const int d = 3;
        /// <summary>
        /// Current sink for forwarded callbacks, or null to drop them. It is assigned before the
        /// client exists and can be replaced through T. Each callback reads it at call time, so a
        /// replacement takes effect on the next event.
        /// </summary>
        private ISmsEvents events;
        /// <summary>
        /// Holder whose t field is the wrapped client. Apart from the constructor and Dispose,
        /// members read state.t without a null check. It must therefore stay non-null between
        /// construction and Dispose, or accessors throw NullReferenceException instead of FpB.
        /// </summary>
        private nnO.v state;

        /// <summary>
        /// Delegates with a null sink. The client is built and primed, but callbacks go nowhere
        /// until T supplies an ISmsEvents.
        /// </summary>
        public FQd()
            : this(null)
        {
        }

        /// <summary>
        /// Sets the wrapped client's defaults one by one. The whole sequence sits in a single try,
        /// so an CodedException from any setter stops the remaining ones and is swallowed. The object is still
        /// built, with state.t possibly only partly configured.
        /// </summary>
        public FQd(ISmsEvents oEvents)
        {
            // The holder is created first, so state itself is never null, even when the client
            // below fails to build. Dispose relies on being able to read state.t.
            state = new nnO.v();
            // Set to null first so that Dispose sees null, not a half-built client, if the SmppClient
            // constructor throws.
            state.t = null;

            {
                // The sink is stored outside the try. It is in place even when client creation
                // fails and state.t stays null.
                events = oEvents;

                // Only CodedException is caught. Any other exception from the client constructor
                // or from a default setter leaves this constructor, and the caller gets no object.
                try
                {

                    // If this throws CodedException, none of the defaults below run and state.t
                    // stays null, so every later accessor dereferences null.
                    state.t = new SmppClient(this, this);

                    // Each default uses the same client call a public setter makes later. HK is
                    // what K sets, Hc what g sets, g what r sets, and Hs what BT sets.
                    state.t.HK("");
                    // Code 1 is the value H passes to g for "MESSAGE_PRIORITY_NORMAL".
                    state.t.Hc(1);
                    state.t.g("");
                    // Code 0 is the value BB passes to BT for "SMPP".
                    state.t.Hs(0);

                    // HH and Hq are the calls behind Bv and BJ. HY(0) is the code BY sends for
                    // "SERVICE_DEFAULT".
                    state.t.HH("");
                    state.t.Hq("");
                    state.t.HY(0);

                    // This primes the same setter a that Bq reaches.
                    state.t.a(2775);

                    // J is what BN sets. P(1) is the code BI sends for "VERSION_34".
                    state.t.J("");
                    state.t.P(1);

                    // Code 3 is the value LK sends for "NONE", through LO and the same YX setter.
                    state.t.YX(3);

                    // HO, de and O are the setters behind Lg, Ls and LH, so these three lines give
                    // those settings their starting values.
                    state.t.HO("");
                    state.t.de(60);
                    state.t.O("");
                }
                catch (CodedException)
                {
                }
            }

        }

        /// <summary>
        /// A repeated call does nothing, because the first call leaves state.t null. The events
        /// sink is kept. Every accessor except T and the callbacks needs state.t, so none of them
        /// may be called after this.
        /// </summary>
        public void Dispose()
        {
            if (state.t != null)
            {
                state.t.Dispose();
                // Clearing the reference makes a second Dispose skip the block instead of
                // disposing the client twice.
                state.t = null;
            }
        }

        /// <summary>
        /// Can be called at any time, and null stops forwarding. The client is untouched and keeps
        /// calling this object. Only where this object forwards the events changes.
        /// </summary>
        public void T(ISmsEvents oEvents)
        {
            events = oEvents;
        }

        /// <summary>
        /// Reads mI straight from the client. Nothing here caches the value, so each call asks the
        /// client again.
        /// </summary>
        public bool K()
        {
            bool ret_val = state.t.mI();

            return ret_val;
        }



        /// <summary>
        /// m and f form a pair around Fe. m hands it null, and f hands it a newly built RLg. Each
        /// call to f gives the client a distinct RLg instance instead of reusing one.
        /// </summary>
        public void m()
        {
            try
            {

                state.t.Fe(null);

            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void f()
        {
            try
            {
                state.t.Fe(new RLg());
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// From here up to C(string), accessors go through mN(), which is called again on every
        /// access. No reference to the object it returns is kept in this class.
        /// </summary>
        public bool C()
        {
            bool ret_val = state.t.mN().S();

            return ret_val;
        }

        /// <summary>
        /// Write counterpart of C, through mN().w. Only a CodedException from the client is
        /// converted.
        /// </summary>
        public void B(bool s)
        {
            try
            {
                state.t.mN().w(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// The raw code that v translates. v names only 0 to 3 from it.
        /// </summary>
        public int S()
        {
            int ret_val = state.t.mN().m();

            return ret_val;
        }

        /// <summary>
        /// Converts the code from S into its name. Codes 0 to 3 map to NONE, TUNNEL, SOCKS4 and
        /// SOCKS5. Any other code raises CodedException, which comes out as FpB. For example, code 2 gives
        /// "SOCKS4".
        /// </summary>
        public string v()
        {
            try
            {
                // S is called inside this try, so a CodedException from the client's own getter
                // also leaves as FpB here, which a direct call to S would not do.
                int iValue = S();

                switch (iValue)
                {
                    case 0:
                        {
                            return "NONE";
                        }
                    case 1:
                        {
                            return "TUNNEL";
                        }
                    case 2:
                        {
                            return "SOCKS4";
                        }
                    case 3:
                        {
                            return "SOCKS5";
                        }

                    default:
                        {
                            // The CodedException raised here is caught by the catch below and rethrown as
                            // FpB, so callers see the same exception type as for a failed setter.
                            throw (new CodedException("The Enum value '" + iValue + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// No range check here: any int goes to mN().v, and only the client can reject it. u is the
        /// checked route and sends only 0 to 3.
        /// </summary>
        public void L(int iType)
        {
            try
            {
                state.t.mN().v(iType);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive. "SOCKS5" selects L(3), but "socks5" or " SOCKS5"
        /// falls to default and surfaces as FpB.
        /// </summary>
        public void u(string s)
        {
            try
            {
                // Without this check a null would still reach default, because a switch on a null
                // string matches no case. The message would then read "The Enum string value '' is
                // invalid.", since null concatenates as an empty string. The separate check gives
                // a clearer text.
                if (s == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (s)
                {
                    case "NONE":
                        {
                            // Each case delegates to L, so the code goes through the same client
                            // call and FpB conversion as a direct call to L.
                            this.L(0);

                            break;
                        }
                    case "TUNNEL":
                        {
                            this.L(1);

                            break;
                        }
                    case "SOCKS4":
                        {
                            this.L(2);

                            break;
                        }
                    case "SOCKS5":
                        {
                            this.L(3);

                            break;
                        }

                    default:
                        {
                            throw (new CodedException("The Enum string value '" + s + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Plain read of mN().D. v(string) below writes through mN().u, and neither converts the
        /// string.
        /// </summary>
        public string O()
        {
            string ret_val = state.t.mN().D();

            return ret_val;
        }

        public void v(string s)
        {
            try
            {
                state.t.mN().u(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Reads mN().B. J(string) below is the write side, through mN().X.
        /// </summary>
        public string L()
        {
            string ret_val = state.t.mN().B();

            return ret_val;
        }

        public void J(string s)
        {
            try
            {
                state.t.mN().X(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Integer read of mN().y. N writes through mN().S without any range check in this class.
        /// </summary>
        public int i()
        {
            int ret_val = state.t.mN().y();

            return ret_val;
        }

        public void N(int i)
        {
            try
            {
                state.t.mN().S(i);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// String read of mN().C. C(string) writes through mN().g.
        /// </summary>
        public string g()
        {
            string ret_val = state.t.mN().C();

            return ret_val;
        }

        public void C(string s)
        {
            try
            {
                state.t.mN().g(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// From here on, reads go straight to the client again, not through mN.
        /// </summary>
        public bool B()
        {
            bool ret_val = state.t.T();

            return ret_val;
        }

        /// <summary>
        /// u() reads bo and O(string) writes dn. Both pass values through with no translation.
        /// </summary>
        public string u()
        {
            string ret_val = state.t.bo();

            return ret_val;
        }

        public void O(string a)
        {
            try
            {
                state.t.dn(a);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Reads r. K(string) writes HK, the setter the constructor primes with an empty string.
        /// </summary>
        public string D()
        {
            string ret_val = state.t.r();

            return ret_val;
        }

        public void K(string ssUsername)
        {
            try
            {
                state.t.HK(ssUsername);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public string J()
        {
            string ret_val = state.t.Bx();

            return ret_val;
        }

        /// <summary>
        /// Raw code that Z names. Z accepts 0 to 3 and raises FpB for anything else.
        /// </summary>
        public int w()
        {
            int ret_val = state.t.BB();

            return ret_val;
        }

        public string Z()
        {
            try
            {
                // As in v, reading w inside the try turns a failing client getter into FpB as
                // well. Example: w returning 2 yields "MESSAGE_PRIORITY_HIGH". Returning 4 raises
                // FpB wrapping the message "The Enum value '4' is invalid.".
                int iValue = w();

                switch (iValue)
                {
                    case 0:
                        {
                            return "MESSAGE_PRIORITY_LOW";
                        }
                    case 1:
                        {
                            return "MESSAGE_PRIORITY_NORMAL";
                        }
                    case 2:
                        {
                            return "MESSAGE_PRIORITY_HIGH";
                        }
                    case 3:
                        {
                            return "MESSAGE_PRIORITY_URGENT";
                        }

                    default:
                        {
                            throw (new CodedException("The Enum value '" + iValue + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Unchecked numeric form. H sends its four names here, but a direct call may pass any int
        /// on to Hc.
        /// </summary>
        public void g(int iMessagePriority)
        {
            try
            {
                state.t.Hc(iMessagePriority);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Name-to-code inverse of Z over the same four names. For example,
        /// "MESSAGE_PRIORITY_URGENT" becomes g(3). Null and unknown names raise FpB before Hc is
        /// reached.
        /// </summary>
        public void H(string s)
        {
            try
            {
                if (s == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (s)
                {
                    case "MESSAGE_PRIORITY_LOW":
                        {
                            this.g(0);

                            break;
                        }
                    case "MESSAGE_PRIORITY_NORMAL":
                        {
                            this.g(1);

                            break;
                        }
                    case "MESSAGE_PRIORITY_HIGH":
                        {
                            this.g(2);

                            break;
                        }
                    case "MESSAGE_PRIORITY_URGENT":
                        {
                            this.g(3);

                            break;
                        }

                    default:
                        {
                            throw (new CodedException("The Enum string value '" + s + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Reads L. r(string) writes g, which the constructor primes with an empty string.
        /// </summary>
        public string xK()
        {
            string ret_val = state.t.L();

            return ret_val;
        }

        public void r(string s)
        {
            try
            {
                state.t.g(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Raw code that xf names. Only 0 and 1 have names.
        /// </summary>
        public int xm()
        {
            int ret_val = state.t.xg();

            return ret_val;
        }

        public string xf()
        {
            try
            {
                // Example: xm returning 1 yields "CIMD2". Returning 2 or -1 falls to default and
                // surfaces as FpB, which also happens when xm itself throws CodedException.
                int iValue = xm();

                switch (iValue)
                {
                    case 0:
                        {
                            return "SMPP";
                        }
                    case 1:
                        {
                            return "CIMD2";
                        }

                    default:
                        {
                            throw (new CodedException("The Enum value '" + iValue + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Writes through Hs, the same setter the constructor calls with 0. Any int is passed on
        /// unchecked.
        /// </summary>
        public void BT(int iType)
        {
            try
            {
                state.t.Hs(iType);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Inverse of the names in xf: "SMPP" gives BT(0) and "CIMD2" gives BT(1). Any other text,
        /// including lower case, raises FpB.
        /// </summary>
        public void BB(string s)
        {
            try
            {
                if (s == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (s)
                {
                    case "SMPP":
                        {
                            this.BT(0);

                            break;
                        }
                    case "CIMD2":
                        {
                            this.BT(1);

                            break;
                        }

                    default:
                        {
                            throw (new CodedException("The Enum string value '" + s + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// The list methods below treat Bu's result as an ArrayList of RwT entries and call Bu
        /// again every time. None of them has a try, so a failed cast, or an index outside 0 to
        /// xv()-1, raises InvalidCastException or ArgumentOutOfRangeException unchanged. RemoveAt
        /// shifts later entries down, so after removing index 1 the former index 2 becomes index 1.
        /// </summary>
        public void Bx(int i)
        {
            ((ArrayList)state.t.Bu()).RemoveAt(i);
        }

        /// <summary>
        /// Empties the list, after which xv returns 0 and every index call fails.
        /// </summary>
        public void xC()
        {
            ((ArrayList)state.t.Bu()).Clear();
        }

        /// <summary>
        /// Appends an RwT built with no arguments at index xv()-1. BL and P also append, with one
        /// or two constructor arguments.
        /// </summary>
        public void xS()
        {
            ((ArrayList)state.t.Bu()).Add(new RwT());
        }

        public void BL(string s)
        {
            ((ArrayList)state.t.Bu()).Add(new RwT(s));
        }

        /// <summary>
        /// Example: after xC, BL("a") and P("b", 2), xv returns 2, and index 1 holds the entry
        /// built from "b" and 2.
        /// </summary>
        public void P(string s, int l)
        {
            ((ArrayList)state.t.Bu()).Add(new RwT(s, l));
        }

        /// <summary>
        /// This count bounds every index argument. Valid indexes run from 0 to this value minus
        /// one.
        /// </summary>
        public int xv()
        {
            int ret_val = ((ArrayList)state.t.Bu()).Count;

            return ret_val;
        }

        /// <summary>
        /// Reads C from entry i. The index is checked only by ArrayList, so -1 or xv() throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string Bd(int i)
        {
            string ret_val = ((RwT)((ArrayList)state.t.Bu())[i]).C();

            return ret_val;
        }

        /// <summary>
        /// Only CodedException from the entry's setter is wrapped. A bad index or cast escapes unchanged.
        /// </summary>
        public void u(int i, string s)
        {
            try
            {
                ((RwT)((ArrayList)state.t.Bu())[i]).v(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Integer read of Q from entry i. L(int, int) writes the same entry through P.
        /// </summary>
        public int Bu(int i)
        {
            int ret_val = ((RwT)((ArrayList)state.t.Bu())[i]).Q();

            return ret_val;
        }

        /// <summary>
        /// Same index rules as u(int, string). Only CodedException raised by P is converted.
        /// </summary>
        public void L(int i, int iLog_Level)
        {
            try
            {
                ((RwT)((ArrayList)state.t.Bu())[i]).P(iLog_Level);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Reads BT. Bv writes HH, which the constructor primes with an empty string.
        /// </summary>
        public string xO()
        {
            string ret_val = state.t.BT();

            return ret_val;
        }

        public void Bv(string s)
        {
            try
            {
                state.t.HH(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Reads BN. BJ writes Hq, also primed empty by the constructor.
        /// </summary>
        public string xL()
        {
            string ret_val = state.t.BN();

            return ret_val;
        }

        public void BJ(string s)
        {
            try
            {
                state.t.Hq(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Raw code that xg names, 0 to 7.
        /// </summary>
        public int xi()
        {
            int ret_val = state.t.BL();

            return ret_val;
        }

        public string xg()
        {
            try
            {
                // Example: xi returning 5 yields "SERVICE_WAP", and 8 reaches default and becomes
                // FpB. Because xi is read inside the try, a getter failure is also converted.
                int iValue = xi();

                switch (iValue)
                {
                    case 0:
                        {
                            return "SERVICE_DEFAULT";
                        }
                    case 1:
                        {
                            return "SERVICE_CMT";
                        }
                    case 2:
                        {
                            return "SERVICE_CPT";
                        }
                    case 3:
                        {
                            return "SERVICE_VMN";
                        }
                    case 4:
                        {
                            return "SERVICE_VMA";
                        }
                    case 5:
                        {
                            return "SERVICE_WAP";
                        }
                    case 6:
                        {
                            return "SERVICE_USSD";
                        }
                    case 7:
                        {
                            return "SERVICE_CBS";
                        }

                    default:
                        {
                            throw (new CodedException("The Enum value '" + iValue + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Numeric setter used by BY and by the constructor with 0. It checks no range itself.
        /// </summary>
        public void BA(int iService)
        {
            try
            {
                state.t.HY(iService);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void BY(string s)
        {
            try
            {
                if (s == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                // The case order here differs from xg, with SERVICE_DEFAULT listed after
                // SERVICE_USSD. A string switch matches by value, so the order does not change
                // which code is sent: "SERVICE_DEFAULT" still gives BA(0).
                switch (s)
                {
                    case "SERVICE_CMT":
                        {
                            this.BA(1);

                            break;
                        }
                    case "SERVICE_CPT":
                        {
                            this.BA(2);

                            break;
                        }
                    case "SERVICE_VMN":
                        {
                            this.BA(3);

                            break;
                        }
                    case "SERVICE_VMA":
                        {
                            this.BA(4);

                            break;
                        }
                    case "SERVICE_WAP":
                        {
                            this.BA(5);

                            break;
                        }
                    case "SERVICE_USSD":
                        {
                            this.BA(6);

                            break;
                        }
                    case "SERVICE_DEFAULT":
                        {
                            this.BA(0);

                            break;
                        }
                    case "SERVICE_CBS":
                        {
                            this.BA(7);

                            break;
                        }

                    default:
                        {
                            throw (new CodedException("The Enum string value '" + s + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Reads v. Bq writes a, the setter the constructor primes with 2775.
        /// </summary>
        public int xB()
        {
            int ret_val = state.t.v();

            return ret_val;
        }

        public void Bq(int i)
        {
            try
            {
                state.t.a(i);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Reads u. BN writes J, which the constructor primes with an empty string.
        /// </summary>
        public string xu()
        {
            string ret_val = state.t.u();

            return ret_val;
        }

        public void BN(string s)
        {
            try
            {
                state.t.J(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Raw code that xJ names: 0, 1 or 2.
        /// </summary>
        public int xD()
        {
            int ret_val = state.t.O();

            return ret_val;
        }

        public string xJ()
        {
            try
            {
                // Example: xD returning 0 yields "VERSION_50" and 2 yields "VERSION_33". Higher
                // codes carry lower numbers in their names, so code order is not the order of the
                // names.
                int iValue = xD();

                switch (iValue)
                {
                    case 0:
                        {
                            return "VERSION_50";
                        }
                    case 1:
                        {
                            return "VERSION_34";
                        }
                    case 2:
                        {
                            return "VERSION_33";
                        }

                    default:
                        {
                            throw (new CodedException("The Enum value '" + iValue + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Unchecked numeric setter behind BI. Values outside 0 to 2 are left for the client to
        /// refuse.
        /// </summary>
        public void BC(int i)
        {
            try
            {
                state.t.P(i);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void BI(string s)
        {
            try
            {
                if (s == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (s)
                {
                    case "VERSION_50":
                        {
                            this.BC(0);

                            break;
                        }
                    case "VERSION_34":
                        {
                            this.BC(1);

                            break;
                        }
                    case "VERSION_33":
                        {
                            this.BC(2);

                            break;
                        }

                    default:
                        {
                            throw (new CodedException("The Enum string value '" + s + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Each method from here to Q(...) hands YN either null or a newly built RSS, and the
        /// argument list picks the RSS constructor. Every byte[] is cloned first, so later edits to
        /// the caller's array do not reach the RSS. A null array stays null instead of becoming
        /// empty.
        /// </summary>
        public void xw()
        {
            try
            {
                state.t.YN(null);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Passes an RSS built with no arguments, whereas xw passes null. The two are separate
        /// cases for the client.
        /// </summary>
        public void xZ()
        {
            try
            {
                state.t.YN(new RSS());
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Forwards the bool alone to RSS. The longer overloads pass the same flag as their last
        /// argument.
        /// </summary>
        public void Be(bool iOptions)
        {
            try
            {
                state.t.YN(new RSS(iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Same as i(string, bool) without the trailing bool, so RSS gets its one-string
        /// constructor.
        /// </summary>
        public void BW(string sStorageType)
        {
            try
            {
                state.t.YN(new RSS(sStorageType));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void i(string sCertStoreType, bool iOptions)
        {
            try
            {
                state.t.YN(new RSS(sCertStoreType, iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// The clone goes through Array and is cast back to byte[], copying the elements. For a
        /// three-byte input, RSS receives a separate three-byte array with the same values.
        /// </summary>
        public void BM(byte[] bytes)
        {
            try
            {
                state.t.YN(new RSS(bytes != null ? (byte[])((Array)bytes).Clone() : null));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void r(byte[] bytes, bool iOptions)
        {
            try
            {
                state.t.YN(new RSS(bytes != null ? (byte[])((Array)bytes).Clone() : null, iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Store overloads come in two shapes. This one and v, D and P take the store as a string
        /// after the password, while B, w, y and Q take it as bytes before the password. The last
        /// non-bool argument is a subject string, or a byte array in D, P, y and Q.
        /// </summary>
        public void r(int iCertStore, string sCertStorePassword, string sCertStore, string sCertSubject)
        {
            try
            {
                state.t.YN(new RSS(iCertStore, sCertStorePassword, sCertStore, sCertSubject));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Same as r with the trailing bool passed on to RSS.
        /// </summary>
        public void v(int iCertStore, string sCertStorePassword, string sCertStore, string sCertSubject, bool iOptions)
        {
            try
            {
                state.t.YN(new RSS(iCertStore, sCertStorePassword, sCertStore, sCertSubject, iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }

        }

        public void D(int iCertStore, string sCertStorePassword, string sCertStore, byte[] bytes)
        {
            try
            {
                state.t.YN(new RSS(iCertStore, sCertStorePassword, sCertStore, bytes != null ? (byte[])((Array)bytes).Clone() : null));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void P(int iCertStore, string sCertStorePassword, string sCertStore, byte[] bytes, bool iOptions)
        {
            try
            {
                state.t.YN(new RSS(iCertStore, sCertStorePassword, sCertStore, bytes != null ? (byte[])((Array)bytes).Clone() : null, iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void B(int iCertStore, byte[] bytesStore, string sCertStorePassword, string sCertSubject)
        {
            try
            {
                state.t.YN(new RSS(iCertStore, bytesStore != null ? (byte[])((Array)bytesStore).Clone() : null, sCertStorePassword, sCertSubject));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void w(int iCertStore, byte[] bytesStore, string sCertStorePassword, string sCertSubject, bool iOptions)
        {
            try
            {
                state.t.YN(new RSS(iCertStore, bytesStore != null ? (byte[])((Array)bytesStore).Clone() : null, sCertStorePassword, sCertSubject, iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// bytesStore and bytes are cloned separately. Either may be null and is then passed as
        /// null without affecting the other.
        /// </summary>
        public void y(int iCertStore, byte[] bytesStore, string sCertStorePassword, byte[] bytes)
        {
            try
            {
                state.t.YN(new RSS(iCertStore, bytesStore != null ? (byte[])((Array)bytesStore).Clone() : null, sCertStorePassword, bytes != null ? (byte[])((Array)bytes).Clone() : null));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void Q(int iCertStore, byte[] bytesStore, string sCertStorePassword, byte[] bytes, bool iOptions)
        {
            try
            {
                state.t.YN(new RSS(iCertStore, bytesStore != null ? (byte[])((Array)bytesStore).Clone() : null, sCertStorePassword, bytes != null ? (byte[])((Array)bytes).Clone() : null, iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Accessors from here to hg all go through mT(), called again on each access. Whole-array
        /// setters clone their input, while the offset-and-length and string overloads pass
        /// TextByteUtil's result instead.
        /// </summary>
        public string qK()
        {
            string ret_val = state.t.mT().DH();

            return ret_val;
        }

        /// <summary>
        /// Casts S's result to byte[] without cloning it in this method, unlike the setter Bp.
        /// Whether the caller holds a shared array depends on what S returns.
        /// </summary>
        public byte[] qm()
        {
            byte[] ret_val = (byte[])state.t.mT().S();

            return ret_val;
        }

        /// <summary>
        /// Writes through a, the same member that T and BO reach. The clone keeps later edits to
        /// arrayInput from reaching the client.
        /// </summary>
        public void Bp(byte[] arrayInput)
        {
            try
            {
                state.t.mT().a(arrayInput != null ? (byte[])((Array)arrayInput).Clone() : null);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }

        }

        /// <summary>
        /// TextByteUtil.S is given the array, offset and length together. Range checks, if any, happen
        /// there, and only an CodedException from them is converted to FpB.
        /// </summary>
        public void T(byte[] arrayInput, int ipOffset, int ipLength)
        {
            try
            {
                state.t.mT().a(TextByteUtil.S(arrayInput, ipOffset, ipLength));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// TextByteUtil.HP turns the string into the same form the byte[] overloads pass to a.
        /// </summary>
        public void BO(string sInput)
        {
            try
            {
                state.t.mT().a(TextByteUtil.HP(sInput));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// qf, qC, qS, qv, qO, qL, qi, qg and qB read mT members with no conversion. BK and Bg are
        /// the only setters in this stretch, writing r and L.
        /// </summary>
        public string qf()
        {
            string ret_val = state.t.mT().DR();

            return ret_val;
        }

        public string qC()
        {
            string ret_val = state.t.mT().Dw();

            return ret_val;
        }

        public void BK(string s)
        {
            try
            {
                state.t.mT().r(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);

            }
        }

        public string qS()
        {
            string ret_val = state.t.mT().Ac();

            return ret_val;
        }

        public string qv()
        {
            string ret_val = state.t.mT().DP();

            return ret_val;
        }

        public string qO()
        {
            string ret_val = state.t.mT().DI();

            return ret_val;
        }

        public bool qL()
        {
            bool ret_val = state.t.mT().Do();

            return ret_val;
        }

        public string qi()
        {
            string ret_val = state.t.mT().Dn();

            return ret_val;
        }

        public string qg()
        {
            string ret_val = state.t.mT().Dl();

            return ret_val;
        }

        public string qB()
        {
            string ret_val = state.t.mT().Dz();

            return ret_val;
        }

        public void Bg(string s)
        {
            try
            {
                state.t.mT().L(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Integer read of AF. No name translation exists for it here.
        /// </summary>
        public int qu()
        {
            int ret_val = state.t.mT().AF();

            return ret_val;
        }

        public string qD()
        {
            string ret_val = state.t.mT().AD();

            return ret_val;
        }

        public string qJ()
        {
            string ret_val = state.t.mT().AA();

            return ret_val;
        }

        /// <summary>
        /// Reads J from mT as a byte[] without cloning. Bs, B and BH write the matching O member.
        /// </summary>
        public byte[] qw()
        {
            byte[] ret_val = (byte[])state.t.mT().J();

            return ret_val;
        }

        public void Bs(byte[] arrayInput)
        {
            try
            {
                state.t.mT().O(arrayInput != null ? (byte[])((Array)arrayInput).Clone() : null);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Follows the same pattern as T but targets O. The range goes to TextByteUtil.S, and only
        /// a CodedException from it or from O becomes FpB.
        /// </summary>
        public void B(byte[] arrayInput, int ipOffset, int ipLength)
        {
            try
            {
                state.t.mT().O(TextByteUtil.S(arrayInput, ipOffset, ipLength));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// String form for O, converted by TextByteUtil.HP just as BO converts for a.
        /// </summary>
        public void BH(string sInput)
        {
            try
            {
                state.t.mT().O(TextByteUtil.HP(sInput));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Reads P. BF writes g.
        /// </summary>
        public string qZ()
        {
            string ret_val = state.t.mT().P();

            return ret_val;
        }

        public void BF(string s)
        {
            try
            {
                state.t.mT().g(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Raw code that hm names, 0 to 17.
        /// </summary>
        public int hK()
        {
            int ret_val = state.t.mT().Q();

            return ret_val;
        }

        public string hm()
        {
            try
            {
                // Example: hK returning 3 yields "PFXBLOB", 13 yields "SSHPUBLIC_KEY_FILE", and 18
                // raises FpB. File and blob forms are not always adjacent codes: the SSH public
                // key blob is 10, but its file form is 13.
                int iValue = hK();

                switch (iValue)
                {
                    case 0:
                        {
                            return "USER";
                        }
                    case 1:
                        {
                            return "MACHINE";
                        }
                    case 2:
                        {
                            return "PFXFILE";
                        }
                    case 3:
                        {
                            return "PFXBLOB";
                        }
                    case 4:
                        {
                            return "JKSFILE";
                        }
                    case 5:
                        {
                            return "JKSBLOB";
                        }
                    case 6:
                        {
                            return "PEMKEY_FILE";
                        }
                    case 7:
                        {
                            return "PEMKEY_BLOB";
                        }
                    case 8:
                        {
                            return "PUBLIC_KEY_FILE";
                        }
                    case 9:
                        {
                            return "PUBLIC_KEY_BLOB";
                        }
                    case 10:
                        {
                            return "SSHPUBLIC_KEY_BLOB";
                        }
                    case 11:
                        {
                            return "P7BFILE";
                        }
                    case 12:
                        {
                            return "P7BBLOB";
                        }
                    case 13:
                        {
                            return "SSHPUBLIC_KEY_FILE";
                        }
                    case 14:
                        {
                            return "PPKFILE";
                        }
                    case 15:
                        {
                            return "PPKBLOB";
                        }
                    case 16:
                        {
                            return "XMLFILE";
                        }
                    case 17:
                        {
                            return "XMLBLOB";
                        }

                    default:
                        {
                            throw (new CodedException("The Enum value '" + iValue + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Numeric setter behind Bz, with no range check here.
        /// </summary>
        public void Br(int iForm)
        {
            try
            {
                state.t.mT().H(iForm);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Exact-match inverse of hm over the same 18 names. Calling Bz(hm()) passes H the same
        /// code that Q returned, whenever hm succeeds.
        /// </summary>
        public void Bz(string s)
        {
            try
            {
                if (s == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (s)
                {
                    case "USER":
                        {
                            this.Br(0);

                            break;
                        }
                    case "MACHINE":
                        {
                            this.Br(1);

                            break;
                        }
                    case "PFXFILE":
                        {
                            this.Br(2);

                            break;
                        }
                    case "PFXBLOB":
                        {
                            this.Br(3);

                            break;
                        }
                    case "JKSFILE":
                        {
                            this.Br(4);

                            break;
                        }
                    case "JKSBLOB":
                        {
                            this.Br(5);

                            break;
                        }
                    case "PEMKEY_FILE":
                        {
                            this.Br(6);

                            break;
                        }
                    case "PEMKEY_BLOB":
                        {
                            this.Br(7);

                            break;
                        }
                    case "PUBLIC_KEY_FILE":
                        {
                            this.Br(8);

                            break;
                        }
                    case "PUBLIC_KEY_BLOB":
                        {
                            this.Br(9);

                            break;
                        }
                    case "SSHPUBLIC_KEY_BLOB":
                        {
                            this.Br(10);

                            break;
                        }
                    case "P7BFILE":
                        {
                            this.Br(11);

                            break;
                        }
                    case "P7BBLOB":
                        {
                            this.Br(12);

                            break;
                        }
                    case "SSHPUBLIC_KEY_FILE":
                        {
                            this.Br(13);

                            break;
                        }
                    case "PPKFILE":
                        {
                            this.Br(14);

                            break;
                        }
                    case "PPKBLOB":
                        {
                            this.Br(15);

                            break;
                        }
                    case "XMLFILE":
                        {
                            this.Br(16);

                            break;
                        }
                    case "XMLBLOB":
                        {
                            this.Br(17);

                            break;
                        }

                    default:
                        {
                            throw (new CodedException("The Enum string value '" + s + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Reads DG. xT writes J(string).
        /// </summary>
        public string hf()
        {
            string ret_val = state.t.mT().DG();

            return ret_val;
        }

        public void xT(string s)
        {
            try
            {
                state.t.mT().J(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// hC, hS, hv, hO and hL are five plain string reads of Du, Au, AX, Ae and AK. xB writes Z
        /// after them.
        /// </summary>
        public string hC()
        {
            string ret_val = state.t.mT().Du();

            return ret_val;
        }

        public string hS()
        {
            string ret_val = state.t.mT().Au();

            return ret_val;
        }

        public string hv()
        {
            string ret_val = state.t.mT().AX();

            return ret_val;
        }

        public string hO()
        {
            string ret_val = state.t.mT().Ae();

            return ret_val;
        }

        public string hL()
        {
            string ret_val = state.t.mT().AK();

            return ret_val;
        }

        public void xB(string s)
        {
            try
            {
                state.t.mT().Z(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Integer read of Aw. xL writes HK with no range check.
        /// </summary>
        public int hi()
        {
            int ret_val = state.t.mT().Aw();

            return ret_val;
        }

        public void xL(int i)
        {
            try
            {
                state.t.mT().HK(i);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Last mT accessor. The next block repeats the YN pattern against dW.
        /// </summary>
        public string hg()
        {
            string ret_val = state.t.mT().Ay();

            return ret_val;
        }

        /// <summary>
        /// hB to K(...) mirror xw to Q(...) one for one, with dW in place of YN: the same RSS
        /// constructors, the same argument orders and the same cloning of every array.
        /// </summary>
        public void hB()
        {
            try
            {
                state.t.dW(null);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void hu()
        {
            try
            {
                state.t.dW(new RSS());
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void xu(bool iOptions)
        {
            try
            {
                state.t.dW(new RSS(iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void xv(string sStorageType)
        {
            try
            {
                state.t.dW(new RSS(sStorageType));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void Q(string sCertStoreType, bool iOptions)
        {
            try
            {
                state.t.dW(new RSS(sCertStoreType, iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void xJ(byte[] bytes)
        {
            try
            {
                state.t.dW(new RSS(bytes != null ? (byte[])((Array)bytes).Clone() : null));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void y(byte[] bytes, bool iOptions)
        {
            try
            {
                state.t.dW(new RSS(bytes != null ? (byte[])((Array)bytes).Clone() : null, iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void m(int iCertStore, string sCertStorePassword, string sCertStore, string sCertSubject)
        {
            try
            {
                state.t.dW(new RSS(iCertStore, sCertStorePassword, sCertStore, sCertSubject));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void N(int iCertStore, string sCertStorePassword, string sCertStore, string sCertSubject, bool iOptions)
        {
            try
            {
                state.t.dW(new RSS(iCertStore, sCertStorePassword, sCertStore, sCertSubject, iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }

        }

        public void C(int iCertStore, string sCertStorePassword, string sCertStore, byte[] bytes)
        {
            try
            {
                state.t.dW(new RSS(iCertStore, sCertStorePassword, sCertStore, bytes != null ? (byte[])((Array)bytes).Clone() : null));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void i(int iCertStore, string sCertStorePassword, string sCertStore, byte[] bytes, bool iOptions)
        {
            try
            {
                state.t.dW(new RSS(iCertStore, sCertStorePassword, sCertStore, bytes != null ? (byte[])((Array)bytes).Clone() : null, iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void g(int iCertStore, byte[] bytesStore, string sCertStorePassword, string sCertSubject)
        {
            try
            {
                state.t.dW(new RSS(iCertStore, bytesStore != null ? (byte[])((Array)bytesStore).Clone() : null, sCertStorePassword, sCertSubject));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void f(int iCertStore, byte[] bytesStore, string sCertStorePassword, string sCertSubject, bool iOptions)
        {
            try
            {
                state.t.dW(new RSS(iCertStore, bytesStore != null ? (byte[])((Array)bytesStore).Clone() : null, sCertStorePassword, sCertSubject, iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void S(int iCertStore, byte[] bytesStore, string sCertStorePassword, byte[] bytes)
        {
            try
            {
                state.t.dW(new RSS(iCertStore, bytesStore != null ? (byte[])((Array)bytesStore).Clone() : null, sCertStorePassword, bytes != null ? (byte[])((Array)bytes).Clone() : null));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void K(int iCertStore, byte[] bytesStore, string sCertStorePassword, byte[] bytes, bool iOptions)
        {
            try
            {
                state.t.dW(new RSS(iCertStore, bytesStore != null ? (byte[])((Array)bytesStore).Clone() : null, sCertStorePassword, bytes != null ? (byte[])((Array)bytes).Clone() : null, iOptions));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// hD to me mirror qK to hg but go through bW() instead of mT(). Each member pairs with the
        /// mT accessor at the same position, for example hJ with qm and xN with Bp.
        /// </summary>
        public string hD()
        {
            string ret_val = state.t.bW().DH();

            return ret_val;
        }

        /// <summary>
        /// No clone is made on the way out, while xN clones on the way in.
        /// </summary>
        public byte[] hJ()
        {
            byte[] ret_val = (byte[])state.t.bW().S();

            return ret_val;
        }

        public void xN(byte[] arrayInput)
        {
            try
            {
                state.t.bW().a(arrayInput != null ? (byte[])((Array)arrayInput).Clone() : null);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }

        }

        /// <summary>
        /// Unlike xN, no Clone is taken in this method. TextByteUtil.S gets the raw array and
        /// range, and its result goes to a.
        /// </summary>
        public void L(byte[] arrayInput, int ipOffset, int ipLength)
        {
            try
            {
                state.t.bW().a(TextByteUtil.S(arrayInput, ipOffset, ipLength));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void xC(string sInput)
        {
            try
            {
                state.t.bW().a(TextByteUtil.HP(sInput));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public string hw()
        {
            string ret_val = state.t.bW().DR();

            return ret_val;
        }

        public string hZ()
        {
            string ret_val = state.t.bW().Dw();

            return ret_val;
        }

        public void xO(string s)
        {
            try
            {
                state.t.bW().r(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);

            }
        }

        public string mK()
        {
            string ret_val = state.t.bW().Ac();

            return ret_val;
        }

        public string mx()
        {
            string ret_val = state.t.bW().DP();

            return ret_val;
        }

        public string mq()
        {
            string ret_val = state.t.bW().DI();

            return ret_val;
        }

        public bool mh()
        {
            bool ret_val = state.t.bW().Do();

            return ret_val;
        }

        public string mm()
        {
            string ret_val = state.t.bW().Dn();

            return ret_val;
        }

        public string mf()
        {
            string ret_val = state.t.bW().Dl();

            return ret_val;
        }

        public string mC()
        {
            string ret_val = state.t.bW().Dz();

            return ret_val;
        }

        public void xK(string s)
        {
            try
            {
                state.t.bW().L(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public int mS()
        {
            int ret_val = state.t.bW().AF();

            return ret_val;
        }

        public string mR()
        {
            string ret_val = state.t.bW().AD();

            return ret_val;
        }

        public string mv()
        {
            string ret_val = state.t.bW().AA();

            return ret_val;
        }

        public byte[] mO()
        {
            byte[] ret_val = (byte[])state.t.bW().J();

            return ret_val;
        }

        public void xg(byte[] arrayInput)
        {
            try
            {
                state.t.bW().O(arrayInput != null ? (byte[])((Array)arrayInput).Clone() : null);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void u(byte[] arrayInput, int ipOffset, int ipLength)
        {
            try
            {
                state.t.bW().O(TextByteUtil.S(arrayInput, ipOffset, ipLength));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void xH(string sInput)
        {
            try
            {
                state.t.bW().O(TextByteUtil.HP(sInput));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public string mL()
        {
            string ret_val = state.t.bW().P();

            return ret_val;
        }

        public void xr(string s)
        {
            try
            {
                state.t.bW().g(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Raw code that mp names, 0 to 17.
        /// </summary>
        public int mn()
        {
            int ret_val = state.t.bW().Q();

            return ret_val;
        }

        public string mp()
        {
            try
            {
                // Uses the same 18-name table as hm, so a code gets the same name whichever of mT,
                // bW or mj it is read from. For example, 6 is "PEMKEY_FILE" in all three.
                int iValue = mn();

                switch (iValue)
                {
                    case 0:
                        {
                            return "USER";
                        }
                    case 1:
                        {
                            return "MACHINE";
                        }
                    case 2:
                        {
                            return "PFXFILE";
                        }
                    case 3:
                        {
                            return "PFXBLOB";
                        }
                    case 4:
                        {
                            return "JKSFILE";
                        }
                    case 5:
                        {
                            return "JKSBLOB";
                        }
                    case 6:
                        {
                            return "PEMKEY_FILE";
                        }
                    case 7:
                        {
                            return "PEMKEY_BLOB";
                        }
                    case 8:
                        {
                            return "PUBLIC_KEY_FILE";
                        }
                    case 9:
                        {
                            return "PUBLIC_KEY_BLOB";
                        }
                    case 10:
                        {
                            return "SSHPUBLIC_KEY_BLOB";
                        }
                    case 11:
                        {
                            return "P7BFILE";
                        }
                    case 12:
                        {
                            return "P7BBLOB";
                        }
                    case 13:
                        {
                            return "SSHPUBLIC_KEY_FILE";
                        }
                    case 14:
                        {
                            return "PPKFILE";
                        }
                    case 15:
                        {
                            return "PPKBLOB";
                        }
                    case 16:
                        {
                            return "XMLFILE";
                        }
                    case 17:
                        {
                            return "XMLBLOB";
                        }

                    default:
                        {
                            throw (new CodedException("The Enum value '" + iValue + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void LT(int iForm)
        {
            try
            {
                state.t.bW().H(iForm);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Same names and codes as Bz, sent to LT and so to bW().H.
        /// </summary>
        public void LB(string s)
        {
            try
            {
                if (s == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (s)
                {
                    case "USER":
                        {
                            this.LT(0);

                            break;
                        }
                    case "MACHINE":
                        {
                            this.LT(1);

                            break;
                        }
                    case "PFXFILE":
                        {
                            this.LT(2);

                            break;
                        }
                    case "PFXBLOB":
                        {
                            this.LT(3);

                            break;
                        }
                    case "JKSFILE":
                        {
                            this.LT(4);

                            break;
                        }
                    case "JKSBLOB":
                        {
                            this.LT(5);

                            break;
                        }
                    case "PEMKEY_FILE":
                        {
                            this.LT(6);

                            break;
                        }
                    case "PEMKEY_BLOB":
                        {
                            this.LT(7);

                            break;
                        }
                    case "PUBLIC_KEY_FILE":
                        {
                            this.LT(8);

                            break;
                        }
                    case "PUBLIC_KEY_BLOB":
                        {
                            this.LT(9);

                            break;
                        }
                    case "SSHPUBLIC_KEY_BLOB":
                        {
                            this.LT(10);

                            break;
                        }
                    case "P7BFILE":
                        {
                            this.LT(11);

                            break;
                        }
                    case "P7BBLOB":
                        {
                            this.LT(12);

                            break;
                        }
                    case "SSHPUBLIC_KEY_FILE":
                        {
                            this.LT(13);

                            break;
                        }
                    case "PPKFILE":
                        {
                            this.LT(14);

                            break;
                        }
                    case "PPKBLOB":
                        {
                            this.LT(15);

                            break;
                        }
                    case "XMLFILE":
                        {
                            this.LT(16);

                            break;
                        }
                    case "XMLBLOB":
                        {
                            this.LT(17);

                            break;
                        }

                    default:
                        {
                            throw (new CodedException("The Enum string value '" + s + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public string mi()
        {
            string ret_val = state.t.bW().DG();

            return ret_val;
        }

        public void Lx(string s)
        {
            try
            {
                state.t.bW().J(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public string mg()
        {
            string ret_val = state.t.bW().Du();

            return ret_val;
        }

        public string mB()
        {
            string ret_val = state.t.bW().Au();

            return ret_val;
        }

        public string mu()
        {
            string ret_val = state.t.bW().AX();

            return ret_val;
        }

        public string mD()
        {
            string ret_val = state.t.bW().Ae();

            return ret_val;
        }

        public string mA()
        {
            string ret_val = state.t.bW().AK();

            return ret_val;
        }

        public void LL(string s)
        {
            try
            {
                state.t.bW().Z(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public int mJ()
        {
            int ret_val = state.t.bW().Aw();

            return ret_val;
        }

        public void Ld(int i)
        {
            try
            {
                state.t.bW().HK(i);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public string me()
        {
            string ret_val = state.t.bW().Ay();

            return ret_val;
        }

        /// <summary>
        /// Boolean read of bZ, straight from the client. Lu writes YD.
        /// </summary>
        public bool mY()
        {
            bool ret_val = state.t.bZ();

            return ret_val;
        }

        public void Lu(bool b)
        {
            try
            {
                state.t.YD(b);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// mw to fY repeat the bW block through mj(), member for member, for example mt with hJ and
        /// Lv with xN.
        /// </summary>
        public string mw()
        {
            string ret_val = state.t.mj().DH();

            return ret_val;
        }

        public byte[] mt()
        {
            byte[] ret_val = (byte[])state.t.mj().S();

            return ret_val;
        }

        public void Lv(byte[] arrayInput)
        {
            try
            {
                state.t.mj().a(arrayInput != null ? (byte[])((Array)arrayInput).Clone() : null);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }

        }

        public void v(byte[] arrayInput, int ipOffset, int ipLength)
        {
            try
            {
                state.t.mj().a(TextByteUtil.S(arrayInput, ipOffset, ipLength));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void LJ(string sInput)
        {
            try
            {
                state.t.mj().a(TextByteUtil.HP(sInput));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public string mZ()
        {
            string ret_val = state.t.mj().DR();

            return ret_val;
        }

        public string fK()
        {
            string ret_val = state.t.mj().Dw();

            return ret_val;
        }

        public void LA(string s)
        {
            try
            {
                state.t.mj().r(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);

            }
        }

        public string fx()
        {
            string ret_val = state.t.mj().Ac();

            return ret_val;
        }

        public string fq()
        {
            string ret_val = state.t.mj().DP();

            return ret_val;
        }

        public string fh()
        {
            string ret_val = state.t.mj().DI();

            return ret_val;
        }

        public bool fm()
        {
            bool ret_val = state.t.mj().Do();

            return ret_val;
        }

        public string ff()
        {
            string ret_val = state.t.mj().Dn();

            return ret_val;
        }

        public string fC()
        {
            string ret_val = state.t.mj().Dl();

            return ret_val;
        }

        public string fS()
        {
            string ret_val = state.t.mj().Dz();

            return ret_val;
        }

        public void LY(string s)
        {
            try
            {
                state.t.mj().L(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public int fR()
        {
            int ret_val = state.t.mj().AF();

            return ret_val;
        }

        public string fv()
        {
            string ret_val = state.t.mj().AD();

            return ret_val;
        }

        public string fO()
        {
            string ret_val = state.t.mj().AA();

            return ret_val;
        }

        public byte[] fL()
        {
            byte[] ret_val = (byte[])state.t.mj().J();

            return ret_val;
        }

        public void Lq(byte[] arrayInput)
        {
            try
            {
                state.t.mj().O(arrayInput != null ? (byte[])((Array)arrayInput).Clone() : null);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void J(byte[] arrayInput, int ipOffset, int ipLength)
        {
            try
            {
                state.t.mj().O(TextByteUtil.S(arrayInput, ipOffset, ipLength));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void LN(string sInput)
        {
            try
            {
                state.t.mj().O(TextByteUtil.HP(sInput));
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public string fn()
        {
            string ret_val = state.t.mj().P();

            return ret_val;
        }

        public void LC(string s)
        {
            try
            {
                state.t.mj().g(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Raw code for fi. fi and Le use the same 18-name table as hm and Bz.
        /// </summary>
        public int fp()
        {
            int ret_val = state.t.mj().Q();

            return ret_val;
        }

        public string fi()
        {
            try
            {
                // Example: fp returning 17 gives "XMLBLOB", and -1 falls to default and leaves as
                // FpB.
                int iValue = fp();

                switch (iValue)
                {
                    case 0:
                        {
                            return "USER";
                        }
                    case 1:
                        {
                            return "MACHINE";
                        }
                    case 2:
                        {
                            return "PFXFILE";
                        }
                    case 3:
                        {
                            return "PFXBLOB";
                        }
                    case 4:
                        {
                            return "JKSFILE";
                        }
                    case 5:
                        {
                            return "JKSBLOB";
                        }
                    case 6:
                        {
                            return "PEMKEY_FILE";
                        }
                    case 7:
                        {
                            return "PEMKEY_BLOB";
                        }
                    case 8:
                        {
                            return "PUBLIC_KEY_FILE";
                        }
                    case 9:
                        {
                            return "PUBLIC_KEY_BLOB";
                        }
                    case 10:
                        {
                            return "SSHPUBLIC_KEY_BLOB";
                        }
                    case 11:
                        {
                            return "P7BFILE";
                        }
                    case 12:
                        {
                            return "P7BBLOB";
                        }
                    case 13:
                        {
                            return "SSHPUBLIC_KEY_FILE";
                        }
                    case 14:
                        {
                            return "PPKFILE";
                        }
                    case 15:
                        {
                            return "PPKBLOB";
                        }
                    case 16:
                        {
                            return "XMLFILE";
                        }
                    case 17:
                        {
                            return "XMLBLOB";
                        }

                    default:
                        {
                            throw (new CodedException("The Enum value '" + iValue + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void LI(int iForm)
        {
            try
            {
                state.t.mj().H(iForm);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void Le(string s)
        {
            try
            {
                if (s == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (s)
                {
                    case "USER":
                        {
                            this.LI(0);

                            break;
                        }
                    case "MACHINE":
                        {
                            this.LI(1);

                            break;
                        }
                    case "PFXFILE":
                        {
                            this.LI(2);

                            break;
                        }
                    case "PFXBLOB":
                        {
                            this.LI(3);

                            break;
                        }
                    case "JKSFILE":
                        {
                            this.LI(4);

                            break;
                        }
                    case "JKSBLOB":
                        {
                            this.LI(5);

                            break;
                        }
                    case "PEMKEY_FILE":
                        {
                            this.LI(6);

                            break;
                        }
                    case "PEMKEY_BLOB":
                        {
                            this.LI(7);

                            break;
                        }
                    case "PUBLIC_KEY_FILE":
                        {
                            this.LI(8);

                            break;
                        }
                    case "PUBLIC_KEY_BLOB":
                        {
                            this.LI(9);

                            break;
                        }
                    case "SSHPUBLIC_KEY_BLOB":
                        {
                            this.LI(10);

                            break;
                        }
                    case "P7BFILE":
                        {
                            this.LI(11);

                            break;
                        }
                    case "P7BBLOB":
                        {
                            this.LI(12);

                            break;
                        }
                    case "SSHPUBLIC_KEY_FILE":
                        {
                            this.LI(13);

                            break;
                        }
                    case "PPKFILE":
                        {
                            this.LI(14);

                            break;
                        }
                    case "PPKBLOB":
                        {
                            this.LI(15);

                            break;
                        }
                    case "XMLFILE":
                        {
                            this.LI(16);

                            break;
                        }
                    case "XMLBLOB":
                        {
                            this.LI(17);

                            break;
                        }

                    default:
                        {
                            throw (new CodedException("The Enum string value '" + s + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public string fg()
        {
            string ret_val = state.t.mj().DG();

            return ret_val;
        }

        public void LW(string s)
        {
            try
            {
                state.t.mj().J(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public string fB()
        {
            string ret_val = state.t.mj().Du();

            return ret_val;
        }

        public string fu()
        {
            string ret_val = state.t.mj().Au();

            return ret_val;
        }

        public string fD()
        {
            string ret_val = state.t.mj().AX();

            return ret_val;
        }

        public string fA()
        {
            string ret_val = state.t.mj().Ae();

            return ret_val;
        }

        public string fJ()
        {
            string ret_val = state.t.mj().AK();

            return ret_val;
        }

        public void LM(string s)
        {
            try
            {
                state.t.mj().Z(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public int fe()
        {
            int ret_val = state.t.mj().Aw();

            return ret_val;
        }

        public void Lp(int i)
        {
            try
            {
                state.t.mj().HK(i);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public string fY()
        {
            string ret_val = state.t.mj().Ay();

            return ret_val;
        }

        /// <summary>
        /// Raw code that ft names, 0 to 3.
        /// </summary>
        public int fw()
        {
            int ret_val = state.t.br();

            return ret_val;
        }

        public string ft()
        {
            try
            {
                // Example: fw returning 2 yields "EXPLICIT". "NONE" also appears in v's table, but
                // as code 0 there and code 3 here, so the same name stands for different codes
                // depending on the setting.
                int iValue = fw();

                switch (iValue)
                {
                    case 0:
                        {
                            return "AUTOMATIC";
                        }
                    case 1:
                        {
                            return "IMPLICIT";
                        }
                    case 2:
                        {
                            return "EXPLICIT";
                        }
                    case 3:
                        {
                            return "NONE";
                        }

                    default:
                        {
                            throw (new CodedException("The Enum value '" + iValue + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Numeric setter behind LK, writing YX, the setter the constructor primes with 3.
        /// </summary>
        public void LO(int iType)
        {
            try
            {
                state.t.YX(iType);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Case-sensitive inverse of ft. "NONE" here sends LO(3), whereas u sends L(0) for the same
        /// text.
        /// </summary>
        public void LK(string s)
        {
            try
            {
                if (s == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (s)
                {
                    case "AUTOMATIC":
                        {
                            this.LO(0);

                            break;
                        }
                    case "IMPLICIT":
                        {
                            this.LO(1);

                            break;
                        }
                    case "EXPLICIT":
                        {
                            this.LO(2);

                            break;
                        }
                    case "NONE":
                        {
                            this.LO(3);

                            break;
                        }

                    default:
                        {
                            throw (new CodedException("The Enum string value '" + s + "' is invalid."));
                        }
                }
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Reads Bd. Lg writes HO, primed empty by the constructor.
        /// </summary>
        public string fZ()
        {
            string ret_val = state.t.Bd();

            return ret_val;
        }

        public void Lg(string s)
        {
            try
            {
                state.t.HO(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Reads through the RdS view of the client, not a member of SmppClient. If state.t is not an RdS,
        /// this throws InvalidCastException. The value read is the one Ls writes.
        /// </summary>
        public int CK()
        {
            int ret_val = ((RdS)state.t).H();

            return ret_val;
        }

        /// <summary>
        /// Writes de, which the constructor primes with 60. Any int is passed on unchecked.
        /// </summary>
        public void Ls(int i)
        {
            try
            {
                state.t.de(i);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Reads B. LH writes O, primed empty by the constructor.
        /// </summary>
        public string Cx()
        {
            string ret_val = state.t.B();

            return ret_val;
        }

        public void LH(string s)
        {
            try
            {
                state.t.O(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Passes the type code and address straight to T with no conversion. Only CodedException raised by
        /// the client is converted to FpB.
        /// </summary>
        public void f(int iType, string sAddress)
        {
            try
            {
                state.t.T(iType, sAddress);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Forwards the message to cg unchanged. Only CodedException is converted.
        /// </summary>
        public void LF(string sMessage)
        {
            try
            {
                state.t.cg(sMessage);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Action with no arguments, on Lx. Ch, Cm, Cf and CC below have the same shape over LB,
        /// tP, bx and bp.
        /// </summary>
        public void Cq()
        {
            try
            {
                state.t.Lx();
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Passes the path to cO. Any file handling happens in the client.
        /// </summary>
        public void Lr(string sFile)
        {
            try
            {
                state.t.cO(sFile);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Calls m through the ComponentCore view of the client. A failed cast throws InvalidCastException,
        /// not FpB. The result stays null only when m itself returns null.
        /// </summary>
        public string Lz(string s)
        {
            string ret_val = null;

            try
            {
                ret_val = ((ComponentCore)state.t).m(s);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }

            return ret_val;
        }

        /// <summary>
        /// Passes a key and value to the client's B. E does the same through C. Neither method
        /// inspects either string.
        /// </summary>
        public void H(string sKey, string sValue)
        {
            try
            {
                state.t.B(sKey, sValue);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void Ch()
        {
            try
            {
                state.t.LB();
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void Cm()
        {
            try
            {
                state.t.tP();
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void Cf()
        {
            try
            {
                state.t.bx();
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void E(string sKey, string sValue)
        {
            try
            {
                state.t.C(sKey, sValue);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        public void CC()
        {
            try
            {
                state.t.bp();
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }
        }

        /// <summary>
        /// Hands bytes to L without cloning, unlike the setters above, and casts the result to
        /// byte[]. A non-byte[] result raises InvalidCastException, which is not converted. ret_val
        /// comes back null only when L returns null.
        /// </summary>
        public byte[] a(int iFormat, byte[] bytes)
        {
            byte[] ret_val = null;

            try
            {
                ret_val = (byte[])state.t.L(iFormat, bytes);

            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }

            return ret_val;
        }

        /// <summary>
        /// Passes the array itself, uncloned, to cK and returns cK's string.
        /// </summary>
        public string dT(byte[] bytes)
        {
            string ret_val = null;

            try
            {
                ret_val = state.t.cK(bytes);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }

            return ret_val;
        }

        /// <summary>
        /// String-to-string counterpart of dT, through HM. Only CodedException is converted.
        /// </summary>
        public string dB(string sInput)
        {
            string ret_val = null;

            try
            {
                ret_val = state.t.HM(sInput);
            }
            catch (CodedException x)
            {
                throw new FpB(x);
            }

            return ret_val;
        }

        /// <summary>
        /// From here on, the client calls these methods back. Each one forwards to the matching ISmsEvents
        /// method only when a sink is set, and returns quietly otherwise. They are virtual so that
        /// a subclass can intercept an event before it is forwarded.
        /// </summary>
        public virtual void Un(int iType, string sMessage)
        {
            // The null check runs on every callback, so T(null) stops forwarding from the next
            // event. The client gets nothing back either way, since every callback returns void.
            if (events != null)
            {
                events.dh(iType, sMessage);
            }
        }

        /// <summary>
        /// Forwards sender, status code and receipt text to ks in the same order.
        /// </summary>
        public virtual void Iz(string sSender, int iRECEIPTSTATUS, string sfmtReceipt)
        {
            if (events != null)
            {
                events.ks(sSender, iRECEIPTSTATUS, sfmtReceipt);
            }
        }

        /// <summary>
        /// Un and Uo both pass an int and a message but to different sink methods, dh and dM. An
        /// override must keep them apart.
        /// </summary>
        public virtual void Uo(int eventType, string sMessage)
        {
            if (events != null)
            {
                events.dM(eventType, sMessage);
            }
        }

        public virtual void Uq(int eventType, string sUser)
        {
            if (events != null)
            {
                events.dF(eventType, sUser);
            }
        }

        /// <summary>
        /// All nine arguments pass to U in the same order. iUDHList is the same array object, so
        /// elements the sink changes are changed in the caller's array too.
        /// </summary>
        public virtual void c(string sSender, string sSMSCId, string sservice, string ssender, int intype, int inPID, int inDCS, string suData, int[] iUDHList)
        {
            if (events != null)
            {
                events.U(sSender, sSMSCId, sservice, ssender, intype, inPID, inDCS, suData, iUDHList);
            }
        }

        public virtual void xt(string sSender, int intype, int messageid, string sDate)
        {
            if (events != null)
            {
                events.eh(sSender, intype, messageid, sDate);
            }
        }

        /// <summary>
        /// bdeviceIP is forwarded without copying, like the other arrays in these callbacks.
        /// </summary>
        public virtual void x(int ideviceid, byte[] bdeviceIP, int iport, int isessionlength, string ssignature, string ssessionkey, int itunnelversion)
        {
            if (events != null)
            {
                events.e(ideviceid, bdeviceIP, iport, isessionlength, ssignature, ssessionkey, itunnelversion);
            }
        }

        /// <summary>
        /// The only callback without arguments. It maps to zb.
        /// </summary>
        public virtual void Fc()
        {
            if (events != null)
            {
                events.zb();
            }
        }

        /// <summary>
        /// bytesBlob and iParams reach the sink as the caller's own arrays. Since all these
        /// callbacks return void, any element the sink sets in them is how a change becomes visible
        /// to the caller of j after it returns.
        /// </summary>
        public virtual void j(byte[] bytesBlob, string sFormat, string sPath, string sOutput, bool[] iParams)
        {
            if (events != null)
            {
                events.xo(bytesBlob, sFormat, sPath, sOutput, iParams);
            }
        }

        /// <summary>
        /// Forwards a single string to llG when a sink is set.
        /// </summary>
        public virtual void nU(string s)
        {
            if (events != null)
            {
                events.llG(s);
            }
        }
    }
}

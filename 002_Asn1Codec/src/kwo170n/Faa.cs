/*
 * Wraps one RTk instance, created in the constructor and held in component.K, and exposes its
 * settings, lists and operations as plain methods, while RTk's callbacks are passed on to an
 * optional INntpEvents listener. Getters read straight from that instance. Setters and actions run
 * inside a try block that rethrows CodedException as FpB. Several integer codes also have string
 * forms: switch statements turn codes into names, and comparisons or cached dictionaries turn
 * names back into codes. Byte arrays handed in are cloned before being passed on. Dispose releases
 * the RTk instance and leaves component.K null for every member that reads it afterwards.
 */
namespace kwo170n
{
    using MelmeTro;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// RQv and Ewa are implemented next to IDisposable. The callback methods at the end of the
    /// class are virtual, so a subclass can act on an event before the listener sees it, or instead
    /// of it.
    /// </summary>
    internal class Faa : RQv, Ewa, IDisposable
    {
        public const int b = 0;
        public const int h = 3;
        public const int jvc = 1;
        public const int jvd = 2;
        /// <summary>
        /// Receives the forwarded events. It may be null, and then each callback method at the end
        /// of the class returns without doing anything. The constructor sets it and y(INntpEvents)
        /// replaces it.
        /// </summary>
        private INntpEvents listener;
        /// <summary>
        /// Its K field holds the RTk instance that nearly every member goes through. K is null
        /// before the constructor assigns it, after Dispose, and when the RTk constructor itself
        /// throws.
        /// </summary>
        private Rku.v component;

        public Faa() : this(null)
        {
        }

        public Faa(INntpEvents owner)
        {
            this.component = new Rku.v();
            this.component.K = null;
            this.listener = null;
            this.listener = owner;
            // Any CodedException raised in this block is swallowed. The settings after the failing
            // step then keep whatever RTk starts with, and a failure inside new RTk leaves
            // component.K null, which every later member dereferences.
            try
            {
                // Both constructor arguments are this wrapper, which is passed once in each
                // position; the wrapper implements both RQv and Ewa.
                this.component.K = new RTk(this, this);
                // The starting values go through the same calls the public setters use. Kl backs
                // yj, Kf backs yo, T backs yz, J backs kC, lf backs FL, YX backs UL, de backs Um
                // and Z backs UB. Changing a value here changes what every new wrapper starts
                // with.
                this.component.K.Kl("");
                this.component.K.Kf("");
                this.component.K.T("");
                this.component.K.J("");
                this.component.K.lf("");
                // The value 3 goes to the same YX call that UL uses, and 3 is the code hw names
                // NONE when br() reports it.
                this.component.K.YX(3);
                // The value 60 goes to de, the call Um makes with whatever the caller passes.
                this.component.K.de(60);
                this.component.K.Z("");
            }
            catch (CodedException)
            {
            }
        }

        public void Dispose()
        {
            // Setting K to null right after disposing makes this check fail on a second Dispose,
            // so a repeated call does nothing and does not dispose the same instance twice.
            if (this.component.K != null)
            {
                this.component.K.Dispose();
                this.component.K = null;
            }
        }

        public void y(INntpEvents owner)
        {
            // The new listener is used from the next callback onward. Passing null makes each
            // callback method return without forwarding.
            this.listener = owner;
        }

        public long f()
        {
            long num = this.component.K.ME();
            return num;
        }

        public string K()
        {
            // Getters are not wrapped in try, so a CodedException thrown while reading reaches the
            // caller unwrapped, unlike with the setters. A (string) cast, as here, throws
            // InvalidCastException if the value is not a string. Getters written with 'as string',
            // such as g, return null instead.
            return (string)this.component.K.xi();
        }

        public string E()
        {
            return (string)this.component.K.MP();
        }

        /// <summary>
        /// There are three overloads named P. This one passes the string to lK. P(string, bool)
        /// hands a new RSS to dW, and the five-argument P hands one to YN. The argument list alone
        /// decides which target changes.
        /// </summary>
        public void P(string value)
        {
            try
            {
                // The setters all follow one pattern. The call runs inside try, and a
                // CodedException is passed to the FpB constructor and rethrown, so callers catch
                // FpB. Other exception types pass through unchanged.
                this.component.K.lK(value);
            }
            catch (CodedException exception)
            {
                throw new FpB(exception);
            }
        }

        public string w()
        {
            return (string)this.component.K.Mr();
        }

        public string v()
        {
            return (string)this.component.K.xr();
        }

        public int u()
        {
            // Counts the list returned by xf(), which is fetched again on each call. The two char
            // arguments are passed through as they stand.
            int num = aR.O<ArrayList>(this.component.K.xf(), '\x0086', 'ã');
            return num;
        }

        public long a(int index)
        {
            // The indexed readers a, L, C, m, B, yx, yy, yk and yF each fetch xf() again, get the
            // entry at index through MM.E and cast it to RdR before reading one member. An entry
            // that is not an RdR fails the cast with InvalidCastException, which is not converted
            // to FpB. The numeric pair differs at each call site and is passed through unchanged.
            long num = ((RdR) MM.E<ArrayList>(this.component.K.xf(), index, 196, 0xca)).K();
            return num;
        }

        public long L(int index)
        {
            long num = ((RdR) MM.E<ArrayList>(this.component.K.xf(), index, 0x37f, 0x371)).Q();
            return num;
        }

        public long C(int index)
        {
            long num = ((RdR) MM.E<ArrayList>(this.component.K.xf(), index, 0x20d, 0x203)).L();
            return num;
        }

        /// <summary>
        /// Shares its name with m(), which takes no index and reads ML() from component.K. The
        /// index form reads i() from an xf() entry and returns null, not an exception, when that
        /// value is not a string.
        /// </summary>
        public string m(int index)
        {
            return ((RdR) MM.E<ArrayList>(this.component.K.xf(), index, 0x3e0, 0x3ee)).i() as string;
        }

        public string B(int index)
        {
            return (string)((RdR) MM.E<ArrayList>(this.component.K.xf(), index, 0x255, 0x25b)).O();
        }

        public string yx(int index)
        {
            return (string)((RdR) MM.E<ArrayList>(this.component.K.xf(), index, 0x22f, 0x221)).J();
        }

        public string yy(int index)
        {
            // Uses 'as string', so a non-string r() result comes back as null. The neighbouring B
            // and yF use a cast that would throw in that case.
            return ((RdR) MM.E<ArrayList>(this.component.K.xf(), index, 0x1fc, 498)).r() as string;
        }

        public string yk(int index)
        {
            return ((RdR) MM.E<ArrayList>(this.component.K.xf(), index, 0x3aa, 0x3a4)).g() as string;
        }

        public string yF(int index)
        {
            return (string)((RdR) MM.E<ArrayList>(this.component.K.xf(), index, 0x25c, 0x252)).f();
        }

        public string Q()
        {
            return (string)this.component.K.Ms();
        }

        public void ys(string value)
        {
            try
            {
                this.component.K.lu(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string g()
        {
            return this.component.K.Mu() as string;
        }

        public void yP(string value)
        {
            try
            {
                this.component.K.lE(value);
            }
            catch (CodedException exception)
            {
                throw new FpB(exception);
            }
        }

        /// <summary>
        /// This overload takes no index and reads ML(). m(int) reads from the xf() list instead.
        /// </summary>
        public string m()
        {
            return (string)this.component.K.ML();
        }

        public void yn(string value)
        {
            try
            {
                this.component.K.lw(value);
            }
            catch (CodedException exception)
            {
                throw new FpB(exception);
            }
        }

        public string J()
        {
            return (string)this.component.K.Mn();
        }

        public void yU(string value)
        {
            try
            {
                this.component.K.la(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        /// <summary>
        /// Shares its name with a(int), which reads an RdR entry, and with the five-argument a,
        /// which installs an RSS through dW. This one reads J() on component.K.
        /// </summary>
        public string a()
        {
            return this.component.K.J() as string;
        }

        public void yq(string value)
        {
            try
            {
                this.component.K.L(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Z()
        {
            return (string)this.component.K.Mf();
        }

        public void yt(string value)
        {
            try
            {
                this.component.K.lZ(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void yW(string value)
        {
            try
            {
                this.component.K.Kt(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public bool lf()
        {
            // The getter here is named lf, while component.K.lf(string) is the call FL and the
            // constructor use to set a value. The names match only by chance at this level.
            bool flag = this.component.K.mI();
            return flag;
        }

        public void ya(bool value)
        {
            try
            {
                this.component.K.Ft(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string lK()
        {
            return (string)this.component.K.Ma();
        }

        public void yj(string value)
        {
            try
            {
                this.component.K.Kl(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string lE()
        {
            return this.component.K.Mb() as string;
        }

        public void yo(string value)
        {
            try
            {
                this.component.K.Kf(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void lw()
        {
            try
            {
                // lw passes null to Fe, and lv passes a newly built RLg. Apart from that argument
                // the two methods are the same.
                this.component.K.Fe(null);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void lv()
        {
            try
            {
                this.component.K.Fe(new RLg());
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public bool lu()
        {
            // mN() is called again by each of lu, yR, lQ, yL, lm, yG, lJ, yh, la, yC, lZ and yd.
            // Each call works on whatever mN() returns at that moment.
            bool flag = this.component.K.mN().S();
            return flag;
        }

        public void yR(bool value)
        {
            try
            {
                this.component.K.mN().w(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int lQ()
        {
            int num = this.component.K.mN().m();
            return num;
        }

        public string lg()
        {
            try
            {
                // lQ runs inside the try, so a CodedException it raises is wrapped as well. For
                // example, a code of 2 returns SOCKS4, and a code of 4 falls past the switch and
                // becomes FpB wrapping the message "The Enum value '4' is invalid."
                int num = this.lQ();
                switch (num)
                {
                    case 0:
                        return "NONE";

                    case 1:
                        return "TUNNEL";

                    case 2:
                        return "SOCKS4";

                    case 3:
                        return "SOCKS5";
                }
                // The error is thrown inside the try, so the catch below wraps it. Callers always
                // see FpB, never CodedException.
                throw new CodedException("The Enum value '" + num + "' is invalid.");
            }
            catch (CodedException exception)
            {
                throw new FpB(exception);
            }
        }

        public void yL(int value)
        {
            try
            {
                // The code passes to mN().v with no range check here. lg names only 0 to 3, so if
                // mN().m() later reports a code outside that range, lg throws.
                this.component.K.mN().v(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void yI(string value)
        {
            try
            {
                // A null string is rejected before ResultColumn.F sees it. The CodedException goes
                // through the catch at the end and reaches the caller as FpB.
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }
                IComparable<string> comparable = ResultColumn.F<string>(value, 920, 'Υ');
                // A null result from ResultColumn.F gets the same message as a name that matches
                // nothing, so the caller cannot tell the two apart from the text.
                if ((string)comparable == null)
                {
                    throw new CodedException("The Enum string value '" + value + "' is invalid.");
                }
                // Names are tried in code order, and the first FRC.F match sets the code,
                // mirroring the table in lg. For example, a result matching SOCKS5 fails the first
                // three tests and calls yL(3).
                if (FRC.F<string, string>(comparable as string, "NONE", 108, 0x55))
                {
                    this.yL(0);
                }
                else if (FRC.F<string, string>(comparable as string, "TUNNEL", 0x1c0, 0x1f9))
                {
                    this.yL(1);
                }
                else if (FRC.F<string, string>(comparable as string, "SOCKS4", 0x2a, 0x13))
                {
                    this.yL(2);
                }
                else if (FRC.F<string, string>((string)comparable, "SOCKS5", 0x8b, 0xb2))
                {
                    this.yL(3);
                }
                else
                {
                    // If nothing matches, the code stays as it was and this throws.
                    throw new CodedException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string lm()
        {
            return this.component.K.mN().D() as string;
        }

        public void yG(string value)
        {
            try
            {
                this.component.K.mN().u(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string lJ()
        {
            return this.component.K.mN().B() as string;
        }

        public void yh(string value)
        {
            try
            {
                this.component.K.mN().X(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int la()
        {
            int num = this.component.K.mN().y();
            return num;
        }

        public void yC(int value)
        {
            try
            {
                this.component.K.mN().S(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string lZ()
        {
            return (string)this.component.K.mN().C();
        }

        public void yd(string value)
        {
            try
            {
                this.component.K.mN().g(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public long Kf()
        {
            long num = this.component.K.Md();
            return num;
        }

        public int Kl()
        {
            // Counts the list returned by xE(). The readers ye, yV, ym and yB fetch the same list
            // again and cast the entry at index to RLT, so a wrong entry type throws
            // InvalidCastException unwrapped.
            int num = aR.O<ArrayList>(this.component.K.xE(), 'ɉ', 'Ȭ');
            return num;
        }

        public bool ye(int index)
        {
            // The numeric pair after index differs at each call site and is passed through
            // unchanged.
            bool flag = ((RLT) MM.E<ArrayList>(this.component.K.xE(), index, 0xde, 0xd0)).L();
            return flag;
        }

        public long yV(int index)
        {
            long num = ((RLT) MM.E<ArrayList>(this.component.K.xE(), index, 0x234, 0x23a)).P();
            return num;
        }

        public string ym(int index)
        {
            return ((RLT) MM.E<ArrayList>(this.component.K.xE(), index, 0x279, 0x277)).y() as string;
        }

        public long yB(int index)
        {
            long num = ((RLT) MM.E<ArrayList>(this.component.K.xE(), index, 0x9a, 0x94)).a();
            return num;
        }

        public bool KK()
        {
            bool flag = this.component.K.tH();
            return flag;
        }

        public long KE()
        {
            long num = this.component.K.MH();
            return num;
        }

        public string Kt()
        {
            return (string)this.component.K.C();
        }

        public string KR()
        {
            // Reads through the RdH view of the same RTk object. If the object does not implement
            // RdH, the cast throws InvalidCastException before any call is made.
            return (string)((RdH)this.component.K).a();
        }

        public void yz(string value)
        {
            try
            {
                this.component.K.T(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string KI()
        {
            return (string)this.component.K.bo();
        }

        public void ky(string value)
        {
            try
            {
                this.component.K.dn(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public long Kb()
        {
            long num = this.component.K.Mz();
            return num;
        }

        public void kP(long value)
        {
            try
            {
                // The long value passes to KR unchanged. Kb reads Mz(), which may not be the same
                // value.
                this.component.K.KR(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Kh()
        {
            return (string)this.component.K.Mi();
        }

        public void ka(string value)
        {
            try
            {
                this.component.K.lv(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int Kp()
        {
            int num = this.component.K.tw();
            return num;
        }

        public void kL(int value)
        {
            try
            {
                this.component.K.a(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Kx()
        {
            return (string)this.component.K.ta();
        }

        public void kC(string value)
        {
            try
            {
                this.component.K.J(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Kw()
        {
            return this.component.K.Mo() as string;
        }

        public void km(string value)
        {
            try
            {
                this.component.K.lQ(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Kv()
        {
            return this.component.K.MV() as string;
        }

        public void kB(string value)
        {
            try
            {
                this.component.K.lg(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Ku()
        {
            return this.component.K.MG() as string;
        }

        public void Fy(string value)
        {
            try
            {
                this.component.K.KK(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int KQ()
        {
            // Counts the list returned by xQ(). FP and Fa read its entries, while v(int, string)
            // and X write them, each casting the entry to RLj.
            int num = aR.O<ArrayList>(this.component.K.xQ(), 'ñ', '\x0094');
            return num;
        }

        public string FP(int index)
        {
            return (string)((RLj) MM.E<ArrayList>(this.component.K.xQ(), index, 0x267, 0x269)).T();
        }

        /// <summary>
        /// The name v has three forms: v() reads xr(), this form writes an RLj entry, and v(byte[],
        /// int, int) writes bW().O. The lookup and cast sit inside the try, but only CodedException
        /// becomes FpB, so a failed cast still surfaces as InvalidCastException.
        /// </summary>
        public void v(int index, string value)
        {
            try
            {
                ((RLj) MM.E<ArrayList>(this.component.K.xQ(), index, 0x2d7, 0x2d9)).T(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Fa(int index)
        {
            return ((RLj) MM.E<ArrayList>(this.component.K.xQ(), index, 0x254, 0x25a)).v() as string;
        }

        /// <summary>
        /// Writes through f on the same RLj entry that Fa reads with v(). The index is not checked
        /// here before MM.E gets it.
        /// </summary>
        public void X(int index, string value)
        {
            try
            {
                ((RLj) MM.E<ArrayList>(this.component.K.xQ(), index, 0x83, 0x8d)).f(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Kg()
        {
            return this.component.K.MM() as string;
        }

        public void FL(string value)
        {
            try
            {
                this.component.K.lf(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Kc()
        {
            return this.component.K.xP() as string;
        }

        public void FC(string value)
        {
            try
            {
                this.component.K.KI(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Kd()
        {
            return this.component.K.xu() as string;
        }

        public void Fm(string value)
        {
            try
            {
                this.component.K.Kb(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Km()
        {
            return (string)this.component.K.xL();
        }

        public void FB(string value)
        {
            try
            {
                this.component.K.Kh(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void KJ()
        {
            try
            {
                // YN receives null here. Every other member that calls YN first builds a new RSS
                // from its own arguments.
                this.component.K.YN(null);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        /// <summary>
        /// The overloads from here down to E differ only in what the RSS is built from: no
        /// argument, a flag, a string or byte[] store, a store type with password and either a
        /// subject string or encoded bytes, and optionally a trailing flag.
        /// </summary>
        public void Ka()
        {
            try
            {
                this.component.K.YN(new RSS());
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void sy(bool flag)
        {
            try
            {
                this.component.K.YN(new RSS(flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void sP(string store)
        {
            try
            {
                this.component.K.YN(new RSS(store));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void T(string store, bool flag)
        {
            try
            {
                this.component.K.YN(new RSS(store, flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void sa(byte[] store)
        {
            try
            {
                // The array is cloned before RSS gets it, so the caller's later writes into their
                // own array do not reach the copy. A null array is passed on as null and is not
                // cloned.
                this.component.K.YN(new RSS(((store != null) ? ((byte[]) store.Clone()) : null)));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        /// <summary>
        /// Shares its name with L(int), L(int, byte[], string, byte[]) and L(byte[], int, int).
        /// This two-argument form goes to YN, the four-argument form with a leading int also goes
        /// to YN, and the three-argument form writes mj().a.
        /// </summary>
        public void L(byte[] store, bool flag)
        {
            try
            {
                this.component.K.YN(new RSS(((store != null) ? ((byte[]) store.Clone()) : null), flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void i(int storeType, string store, string password, string subject)
        {
            try
            {
                // storeType passes through as given. No range check happens before RSS receives
                // it.
                this.component.K.YN(new RSS(storeType, store, password, subject));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void f(int storeType, string store, string password, string subject, bool flag)
        {
            try
            {
                this.component.K.YN(new RSS(storeType, store, password, subject, flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void Q(int storeType, string store, string password, byte[] encoded)
        {
            try
            {
                // Only encoded is a byte array in this overload, so it is the only argument
                // cloned. Strings pass by reference as they are.
                this.component.K.YN(new RSS(storeType, store, password, ((encoded != null) ? ((byte[]) encoded.Clone()) : null)));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void P(int storeType, string store, string password, byte[] encoded, bool flag)
        {
            try
            {
                this.component.K.YN(new RSS(storeType, store, password, ((encoded != null) ? ((byte[]) encoded.Clone()) : null), flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void u(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                this.component.K.YN(new RSS(storeType, ((store != null) ? ((byte[]) store.Clone()) : null), password, subject));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void D(int storeType, byte[] store, string password, string subject, bool flag)
        {
            try
            {
                this.component.K.YN(new RSS(storeType, ((store != null) ? ((byte[]) store.Clone()) : null), password, subject, flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void L(int storeType, byte[] store, string password, byte[] encoded)
        {
            try
            {
                // Both arrays are cloned, each independently, and either one may be null, which is
                // forwarded as null.
                this.component.K.YN(new RSS(storeType, ((store != null) ? ((byte[]) store.Clone()) : null), password, ((encoded != null) ? ((byte[]) encoded.Clone()) : null)));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void E(int storeType, byte[] store, string password, byte[] encoded, bool flag)
        {
            try
            {
                this.component.K.YN(new RSS(storeType, ((store != null) ? ((byte[]) store.Clone()) : null), password, ((encoded != null) ? ((byte[]) encoded.Clone()) : null), flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string KY()
        {
            // The members from KY to Ea work on whatever mT() returns. En to Ra call the same
            // member names on bW(), and If to hK call them on mj(). A change in one group usually
            // needs the same change in the other two.
            return (string)this.component.K.mT().DH();
        }

        public byte[] Ks()
        {
            // The array from S() is returned without a copy, while the setters clone what comes
            // in. A direct cast is used here, so a non-array value throws.
            return (byte[]) this.component.K.mT().S();
        }

        /// <summary>
        /// The value is cloned for the same reason as above. The offset and length overload and the
        /// string overload instead convert through TextByteUtil before setting.
        /// </summary>
        public void sL(byte[] value)
        {
            try
            {
                this.component.K.mT().a((value != null) ? ((byte[]) value.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void Q(byte[] data, int offset, int length)
        {
            try
            {
                // Shares its name with Q(), which reads Ms(), and with the four-argument Q, which
                // installs an RSS through YN. This form writes the converted range into mT().a.
                this.component.K.mT().a(TextByteUtil.S(data, offset, length));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void sC(string value)
        {
            try
            {
                this.component.K.mT().a(TextByteUtil.HP(value));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Kn()
        {
            return (string)this.component.K.mT().DR();
        }

        public string Ko()
        {
            return this.component.K.mT().Dw() as string;
        }

        public void sm(string value)
        {
            try
            {
                // The name goes to r unchanged. Ko reads Dw(), which may not be the value written
                // here.
                this.component.K.mT().r(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string KZ()
        {
            return this.component.K.mT().Ac() as string;
        }

        public string Ef()
        {
            return this.component.K.mT().DP() as string;
        }

        public string El()
        {
            return this.component.K.mT().DI() as string;
        }

        public bool EK()
        {
            bool flag = this.component.K.mT().Do();
            return flag;
        }

        public string EE()
        {
            return (string)this.component.K.mT().Dn();
        }

        public string Et()
        {
            return (string)this.component.K.mT().Dl();
        }

        public string ER()
        {
            return (string)this.component.K.mT().Dz();
        }

        public void sB(string value)
        {
            try
            {
                // L on the mT() object takes a string here. It is unrelated to Faa's own L
                // overloads.
                this.component.K.mT().L(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int EI()
        {
            int num = this.component.K.mT().AF();
            return num;
        }

        public string Eb()
        {
            return (string)this.component.K.mT().AD();
        }

        public string Eh()
        {
            return (string)this.component.K.mT().AA();
        }

        public byte[] Ep()
        {
            // 'as byte[]' gives null when J() returns something that is not a byte array. Ks uses
            // a direct cast and would throw in that case.
            return (this.component.K.mT().J() as byte[]);
        }

        public void Px(byte[] value)
        {
            try
            {
                // Writes through O rather than a. Px, J(byte[], int, int) and Py are the O
                // counterparts of sL, Q(byte[], int, int) and sC, with the same rules for cloning
                // and conversion.
                this.component.K.mT().O((value != null) ? ((byte[]) value.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void J(byte[] data, int offset, int length)
        {
            try
            {
                // Shares its name with J(), which reads Mn(), and with J(int, byte[], string,
                // byte[]), which goes to dW.
                this.component.K.mT().O(TextByteUtil.S(data, offset, length));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void Py(string value)
        {
            try
            {
                this.component.K.mT().O(TextByteUtil.HP(value));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Ex()
        {
            return (string)this.component.K.mT().P();
        }

        public void Pk(string value)
        {
            try
            {
                this.component.K.mT().g(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int Ew()
        {
            int num = this.component.K.mT().Q();
            return num;
        }

        public string Ev()
        {
            int num2;
            try
            {
                // Same pattern as lg but with a larger table: codes 0 through 17 (0x11) map to
                // names, and anything else becomes FpB wrapping the invalid-value message. For
                // example, Ew() returning 16 (0x10) gives XMLFILE.
                num2 = this.Ew();
                switch (num2)
                {
                    case 0:
                        return "USER";

                    case 1:
                        return "MACHINE";

                    case 2:
                        return "PFXFILE";

                    case 3:
                        return "PFXBLOB";

                    case 4:
                        return "JKSFILE";

                    case 5:
                        return "JKSBLOB";

                    case 6:
                        return "PEMKEY_FILE";

                    case 7:
                        return "PEMKEY_BLOB";

                    case 8:
                        return "PUBLIC_KEY_FILE";

                    case 9:
                        return "PUBLIC_KEY_BLOB";

                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";

                    case 11:
                        return "P7BFILE";

                    case 12:
                        return "P7BBLOB";

                    case 13:
                        return "SSHPUBLIC_KEY_FILE";

                    case 14:
                        return "PPKFILE";

                    case 15:
                        return "PPKBLOB";

                    case 0x10:
                        return "XMLFILE";

                    case 0x11:
                        return "XMLBLOB";
                }
                throw new CodedException("The Enum value '" + num2 + "' is invalid.");
            }
            catch (CodedException exception)
            {
                throw new FpB(exception);
            }
        }

        public void PF(int value)
        {
            try
            {
                // No range check here. Ps checks names before calling this, but a direct call
                // passes any int through to H.
                this.component.K.mT().H(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void Ps(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }
                // The result of ResultColumn.F must be a string to be looked up. A result that is
                // not a string, or is null, falls through to the invalid-value throw at the end.
                ICloneable cloneable = ResultColumn.F<string>(value, 0x2f7, 'ˊ');
                if (cloneable is string)
                {
                    // The table is built on the first call, stored in StringSwitchTables.hJ and
                    // reused after that. The capacity 0x12 (18) matches its 18 entries, USER
                    // through XMLBLOB.
                    if (StringSwitchTables.hJ == null)
                    {
                        Dictionary<string, int> dictionary = new Dictionary<string, int>(0x12);
                        dictionary.Add("USER", 0);
                        dictionary.Add("MACHINE", 1);
                        dictionary.Add("PFXFILE", 2);
                        dictionary.Add("PFXBLOB", 3);
                        dictionary.Add("JKSFILE", 4);
                        dictionary.Add("JKSBLOB", 5);
                        dictionary.Add("PEMKEY_FILE", 6);
                        dictionary.Add("PEMKEY_BLOB", 7);
                        dictionary.Add("PUBLIC_KEY_FILE", 8);
                        dictionary.Add("PUBLIC_KEY_BLOB", 9);
                        dictionary.Add("SSHPUBLIC_KEY_BLOB", 10);
                        dictionary.Add("P7BFILE", 11);
                        dictionary.Add("P7BBLOB", 12);
                        dictionary.Add("SSHPUBLIC_KEY_FILE", 13);
                        dictionary.Add("PPKFILE", 14);
                        dictionary.Add("PPKBLOB", 15);
                        dictionary.Add("XMLFILE", 0x10);
                        dictionary.Add("XMLBLOB", 0x11);
                        StringSwitchTables.hJ = dictionary;
                    }
                    int num;
                    // TryGetValue uses the dictionary's default comparer, an exact case-sensitive
                    // match, so a name must arrive in the stored form after ResultColumn.F. For
                    // example, PFXBLOB finds 3 and leads to PF(3).
                    if (StringSwitchTables.hJ.TryGetValue((cloneable as string), out num))
                    {
                        // A value found in the table returns right after its PF call. Only a
                        // missing name reaches the throw after the switch.
                        switch (num)
                        {
                            case 0:
                                this.PF(0);
                                return;

                            case 1:
                                this.PF(1);
                                return;

                            case 2:
                                this.PF(2);
                                return;

                            case 3:
                                this.PF(3);
                                return;

                            case 4:
                                this.PF(4);
                                return;

                            case 5:
                                this.PF(5);
                                return;

                            case 6:
                                this.PF(6);
                                return;

                            case 7:
                                this.PF(7);
                                return;

                            case 8:
                                this.PF(8);
                                return;

                            case 9:
                                this.PF(9);
                                return;

                            case 10:
                                this.PF(10);
                                return;

                            case 11:
                                this.PF(11);
                                return;

                            case 12:
                                this.PF(12);
                                return;

                            case 13:
                                this.PF(13);
                                return;

                            case 14:
                                this.PF(14);
                                return;

                            case 15:
                                this.PF(15);
                                return;

                            case 0x10:
                                this.PF(0x10);
                                return;

                            case 0x11:
                                this.PF(0x11);
                                return;
                        }
                    }
                }
                // Reached when ResultColumn.F gives a result that is not a string, or a name that
                // is not in the table. Both cases report the caller's value as passed.
                throw new CodedException("The Enum string value '" + value + "' is invalid.");
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Eu()
        {
            return (string)this.component.K.mT().DG();
        }

        public void PP(string value)
        {
            try
            {
                this.component.K.mT().J(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string EQ()
        {
            return this.component.K.mT().Du() as string;
        }

        public string Eg()
        {
            return (string)this.component.K.mT().Au();
        }

        public string Ec()
        {
            return (string)this.component.K.mT().AX();
        }

        public string Ed()
        {
            return this.component.K.mT().Ae() as string;
        }

        public string Em()
        {
            return this.component.K.mT().AK() as string;
        }

        public void Pn(string value)
        {
            try
            {
                this.component.K.mT().Z(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int EJ()
        {
            int num = this.component.K.mT().Aw();
            return num;
        }

        public void PU(int value)
        {
            try
            {
                // The int passes to HK unchanged. EJ reads Aw(), which may not be the value
                // written here.
                this.component.K.mT().HK(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Ea()
        {
            return (string)this.component.K.mT().Ay();
        }

        public void EY()
        {
            try
            {
                // The members from here down to the five-argument u build the same kinds of
                // argument as KJ through E, but each hands its value to dW instead of YN.
                this.component.K.dW(null);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void Es()
        {
            try
            {
                this.component.K.dW(new RSS());
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void Pq(bool flag)
        {
            try
            {
                this.component.K.dW(new RSS(flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void Pt(string store)
        {
            try
            {
                this.component.K.dW(new RSS(store));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void P(string store, bool flag)
        {
            try
            {
                this.component.K.dW(new RSS(store, flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void PW(byte[] store)
        {
            try
            {
                // The clone rule matches sa: the caller keeps its own array, and a null stays
                // null.
                this.component.K.dW(new RSS(((store != null) ? ((byte[]) store.Clone()) : null)));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void D(byte[] store, bool flag)
        {
            try
            {
                this.component.K.dW(new RSS(((store != null) ? ((byte[]) store.Clone()) : null), flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        /// <summary>
        /// Shares its name with y(INntpEvents), which does something quite different: that form
        /// replaces the listener, and this form installs an RSS through dW.
        /// </summary>
        public void y(int storeType, string store, string password, string subject)
        {
            try
            {
                this.component.K.dW(new RSS(storeType, store, password, subject));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void r(int storeType, string store, string password, string subject, bool flag)
        {
            try
            {
                this.component.K.dW(new RSS(storeType, store, password, subject, flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void N(int storeType, string store, string password, byte[] encoded)
        {
            try
            {
                this.component.K.dW(new RSS(storeType, store, password, ((encoded != null) ? ((byte[]) encoded.Clone()) : null)));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void a(int storeType, string store, string password, byte[] encoded, bool flag)
        {
            try
            {
                this.component.K.dW(new RSS(storeType, store, password, ((encoded != null) ? ((byte[]) encoded.Clone()) : null), flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void B(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                this.component.K.dW(new RSS(storeType, ((store != null) ? ((byte[]) store.Clone()) : null), password, subject));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        /// <summary>
        /// Shares its name with the getter K(). The argument list decides between reading xi() and
        /// installing an RSS through dW.
        /// </summary>
        public void K(int storeType, byte[] store, string password, string subject, bool flag)
        {
            try
            {
                this.component.K.dW(new RSS(storeType, ((store != null) ? ((byte[]) store.Clone()) : null), password, subject, flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void J(int storeType, byte[] store, string password, byte[] encoded)
        {
            try
            {
                this.component.K.dW(new RSS(storeType, ((store != null) ? ((byte[]) store.Clone()) : null), password, ((encoded != null) ? ((byte[]) encoded.Clone()) : null)));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        /// <summary>
        /// Shares its name with u(), the xf() count, and with u(int, byte[], string, string), which
        /// goes to YN. This five-argument form with encoded bytes goes to dW.
        /// </summary>
        public void u(int storeType, byte[] store, string password, byte[] encoded, bool flag)
        {
            try
            {
                this.component.K.dW(new RSS(storeType, ((store != null) ? ((byte[]) store.Clone()) : null), password, ((encoded != null) ? ((byte[]) encoded.Clone()) : null), flag));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string En()
        {
            // First of the bW() group. Its members mirror the mT() group one for one, with the
            // same calls and the same handling of clones and conversion.
            return this.component.K.bW().DH() as string;
        }

        public byte[] Eo()
        {
            return this.component.K.bW().S() as byte[];
        }

        public void Pa(byte[] value)
        {
            try
            {
                // The clone rule matches sL, but the copy goes to bW().a.
                this.component.K.bW().a((value != null) ? ((byte[]) value.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void i(byte[] data, int offset, int length)
        {
            try
            {
                // Shares its name with i(int, string, string, string), which goes to YN. This form
                // writes a converted range into bW().a.
                this.component.K.bW().a(TextByteUtil.S(data, offset, length));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void Pj(string value)
        {
            try
            {
                this.component.K.bW().a(TextByteUtil.HP(value));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string EZ()
        {
            return (string)this.component.K.bW().DR();
        }

        public string tf()
        {
            return this.component.K.bW().Dw() as string;
        }

        public void Po(string value)
        {
            try
            {
                this.component.K.bW().r(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string tK()
        {
            return (string)this.component.K.bW().Ac();
        }

        public string tE()
        {
            return this.component.K.bW().DP() as string;
        }

        public string tw()
        {
            return (string)this.component.K.bW().DI();
        }

        public bool tv()
        {
            bool flag = this.component.K.bW().Do();
            return flag;
        }

        public string tu()
        {
            return this.component.K.bW().Dn() as string;
        }

        public string tQ()
        {
            return this.component.K.bW().Dl() as string;
        }

        public string tg()
        {
            return this.component.K.bW().Dz() as string;
        }

        public void PR(string value)
        {
            try
            {
                this.component.K.bW().L(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int tm()
        {
            int num = this.component.K.bW().AF();
            return num;
        }

        public string tJ()
        {
            return this.component.K.bW().AD() as string;
        }

        public string ta()
        {
            return (string)this.component.K.bW().AA();
        }

        public byte[] tZ()
        {
            return (this.component.K.bW().J() as byte[]);
        }

        public void PL(byte[] value)
        {
            try
            {
                // Writes through O on bW(), the counterpart of Px on mT().
                this.component.K.bW().O((value != null) ? ((byte[]) value.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void v(byte[] data, int offset, int length)
        {
            try
            {
                this.component.K.bW().O(TextByteUtil.S(data, offset, length));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void PI(string value)
        {
            try
            {
                this.component.K.bW().O(TextByteUtil.HP(value));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Rf()
        {
            return this.component.K.bW().P() as string;
        }

        public void PG(string value)
        {
            try
            {
                this.component.K.bW().g(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int RK()
        {
            int num = this.component.K.bW().Q();
            return num;
        }

        public string RE()
        {
            int num2;
            try
            {
                // Same table as Ev, read from bW().Q() through RK. For example, a code of 0 gives
                // USER, and a code of 18 throws as invalid.
                num2 = this.RK();
                switch (num2)
                {
                    case 0:
                        return "USER";

                    case 1:
                        return "MACHINE";

                    case 2:
                        return "PFXFILE";

                    case 3:
                        return "PFXBLOB";

                    case 4:
                        return "JKSFILE";

                    case 5:
                        return "JKSBLOB";

                    case 6:
                        return "PEMKEY_FILE";

                    case 7:
                        return "PEMKEY_BLOB";

                    case 8:
                        return "PUBLIC_KEY_FILE";

                    case 9:
                        return "PUBLIC_KEY_BLOB";

                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";

                    case 11:
                        return "P7BFILE";

                    case 12:
                        return "P7BBLOB";

                    case 13:
                        return "SSHPUBLIC_KEY_FILE";

                    case 14:
                        return "PPKFILE";

                    case 15:
                        return "PPKBLOB";

                    case 0x10:
                        return "XMLFILE";

                    case 0x11:
                        return "XMLBLOB";
                }
                throw new CodedException("The Enum value '" + num2 + "' is invalid.");
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void Ph(int value)
        {
            try
            {
                // No range check of its own. PC checks names before calling it.
                this.component.K.bW().H(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void PC(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }
                // Same steps as Ps with its own cached table, StringSwitchTables.hf. Here the
                // (string) cast and null test take the place of the is-string check in Ps.
                IConvertible convertible = ResultColumn.F<string>(value, 0x18c, 'Ʊ');
                if ((string)convertible != null)
                {
                    // Built on the first call and kept in a separate static field from the tables
                    // in Ps and nB, so each of the three methods fills its own copy.
                    if (StringSwitchTables.hf == null)
                    {
                        Dictionary<string, int> dictionary = new Dictionary<string, int>(0x12);
                        dictionary.Add("USER", 0);
                        dictionary.Add("MACHINE", 1);
                        dictionary.Add("PFXFILE", 2);
                        dictionary.Add("PFXBLOB", 3);
                        dictionary.Add("JKSFILE", 4);
                        dictionary.Add("JKSBLOB", 5);
                        dictionary.Add("PEMKEY_FILE", 6);
                        dictionary.Add("PEMKEY_BLOB", 7);
                        dictionary.Add("PUBLIC_KEY_FILE", 8);
                        dictionary.Add("PUBLIC_KEY_BLOB", 9);
                        dictionary.Add("SSHPUBLIC_KEY_BLOB", 10);
                        dictionary.Add("P7BFILE", 11);
                        dictionary.Add("P7BBLOB", 12);
                        dictionary.Add("SSHPUBLIC_KEY_FILE", 13);
                        dictionary.Add("PPKFILE", 14);
                        dictionary.Add("PPKBLOB", 15);
                        dictionary.Add("XMLFILE", 0x10);
                        dictionary.Add("XMLBLOB", 0x11);
                        StringSwitchTables.hf = dictionary;
                    }
                    // num2 starts at 0 but TryGetValue overwrites it, and only a name that is
                    // found reaches the switch.
                    int num2 = 0;
                    if (StringSwitchTables.hf.TryGetValue((string)convertible, out num2))
                    {
                        switch (num2)
                        {
                            case 0:
                                this.Ph(0);
                                return;

                            case 1:
                                this.Ph(1);
                                return;

                            case 2:
                                this.Ph(2);
                                return;

                            case 3:
                                this.Ph(3);
                                return;

                            case 4:
                                this.Ph(4);
                                return;

                            case 5:
                                this.Ph(5);
                                return;

                            case 6:
                                this.Ph(6);
                                return;

                            case 7:
                                this.Ph(7);
                                return;

                            case 8:
                                this.Ph(8);
                                return;

                            case 9:
                                this.Ph(9);
                                return;

                            case 10:
                                this.Ph(10);
                                return;

                            case 11:
                                this.Ph(11);
                                return;

                            case 12:
                                this.Ph(12);
                                return;

                            case 13:
                                this.Ph(13);
                                return;

                            case 14:
                                this.Ph(14);
                                return;

                            case 15:
                                this.Ph(15);
                                return;

                            case 0x10:
                                this.Ph(0x10);
                                return;

                            case 0x11:
                                this.Ph(0x11);
                                return;
                        }
                    }
                }
                throw new CodedException("The Enum string value '" + value + "' is invalid.");
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Rw()
        {
            return this.component.K.bW().DG() as string;
        }

        public void Pd(string value)
        {
            try
            {
                this.component.K.bW().J(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Rv()
        {
            return this.component.K.bW().Du() as string;
        }

        public string Ru()
        {
            return this.component.K.bW().Au() as string;
        }

        public string RQ()
        {
            return (string)this.component.K.bW().AX();
        }

        public string Rg()
        {
            return (string)this.component.K.bW().Ae();
        }

        public string Rm()
        {
            return (string)this.component.K.bW().AK();
        }

        public void Pe(string value)
        {
            try
            {
                this.component.K.bW().Z(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int RJ()
        {
            int num = this.component.K.bW().Aw();
            return num;
        }

        public void PV(int value)
        {
            try
            {
                this.component.K.bW().HK(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Ra()
        {
            return (string)this.component.K.bW().Ay();
        }

        public bool RZ()
        {
            // Reads bZ(), while Pm passes its bool to YD. The two use different member names.
            bool flag = this.component.K.bZ();
            return flag;
        }

        public void Pm(bool value)
        {
            try
            {
                this.component.K.YD(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        /// <summary>
        /// First of the mj() group. It follows the same pattern as the mT() and bW() groups but has
        /// no installer method alongside it.
        /// </summary>
        public string If()
        {
            return (this.component.K.mj().DH() as string);
        }

        public byte[] IK()
        {
            return (byte[]) this.component.K.mj().S();
        }

        public void PB(byte[] value)
        {
            try
            {
                // Cloned like the other byte setters, and this copy goes to mj().a.
                this.component.K.mj().a((value != null) ? ((byte[]) value.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void L(byte[] data, int offset, int length)
        {
            try
            {
                // This three-argument L writes the converted range into mj().a, unlike the L
                // overloads that go to YN.
                this.component.K.mj().a(TextByteUtil.S(data, offset, length));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void Pz(string value)
        {
            try
            {
                this.component.K.mj().a(TextByteUtil.HP(value));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string IE()
        {
            return (string)this.component.K.mj().DR();
        }

        public string Iw()
        {
            return this.component.K.mj().Dw() as string;
        }

        public void ny(string value)
        {
            try
            {
                this.component.K.mj().r(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string Iv()
        {
            return (string)this.component.K.mj().Ac();
        }

        public string Iu()
        {
            return this.component.K.mj().DP() as string;
        }

        public string IQ()
        {
            return this.component.K.mj().DI() as string;
        }

        public bool Ig()
        {
            bool flag = this.component.K.mj().Do();
            return flag;
        }

        public string Im()
        {
            return (string)this.component.K.mj().Dn();
        }

        public string IJ()
        {
            return this.component.K.mj().Dl() as string;
        }

        public string Ia()
        {
            return this.component.K.mj().Dz() as string;
        }

        public void nP(string value)
        {
            try
            {
                this.component.K.mj().L(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int IZ()
        {
            int num = this.component.K.mj().AF();
            return num;
        }

        public string bf()
        {
            return this.component.K.mj().AD() as string;
        }

        public string bK()
        {
            return this.component.K.mj().AA() as string;
        }

        public byte[] bE()
        {
            return (this.component.K.mj().J() as byte[]);
        }

        public void na(byte[] value)
        {
            try
            {
                this.component.K.mj().O((value != null) ? ((byte[]) value.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void O(byte[] data, int offset, int length)
        {
            try
            {
                // Shares its name with nothing else in this class. It writes the converted range
                // into mj().O, the counterpart of J and v for the other two groups.
                this.component.K.mj().O(TextByteUtil.S(data, offset, length));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void nL(string value)
        {
            try
            {
                this.component.K.mj().O(TextByteUtil.HP(value));
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string bw()
        {
            return (string)this.component.K.mj().P();
        }

        public void nC(string value)
        {
            try
            {
                this.component.K.mj().g(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int bv()
        {
            int num = this.component.K.mj().Q();
            return num;
        }

        public string bu()
        {
            int num2;
            try
            {
                // Same name table as Ev and RE, read through bv from mj().Q(). A code above 17
                // ends as FpB.
                num2 = this.bv();
                switch (num2)
                {
                    case 0:
                        return "USER";

                    case 1:
                        return "MACHINE";

                    case 2:
                        return "PFXFILE";

                    case 3:
                        return "PFXBLOB";

                    case 4:
                        return "JKSFILE";

                    case 5:
                        return "JKSBLOB";

                    case 6:
                        return "PEMKEY_FILE";

                    case 7:
                        return "PEMKEY_BLOB";

                    case 8:
                        return "PUBLIC_KEY_FILE";

                    case 9:
                        return "PUBLIC_KEY_BLOB";

                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";

                    case 11:
                        return "P7BFILE";

                    case 12:
                        return "P7BBLOB";

                    case 13:
                        return "SSHPUBLIC_KEY_FILE";

                    case 14:
                        return "PPKFILE";

                    case 15:
                        return "PPKBLOB";

                    case 0x10:
                        return "XMLFILE";

                    case 0x11:
                        return "XMLBLOB";
                }
                throw new CodedException("The Enum value '" + num2 + "' is invalid.");
            }
            catch (CodedException exception)
            {
                throw new FpB(exception);
            }
        }

        public void nm(int value)
        {
            try
            {
                // No range check here. nB checks names before calling it.
                this.component.K.mj().H(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void nB(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }
                // A third copy of the lookup, with its own static table, StringSwitchTables.hA. A
                // result that is not a string skips the lookup and reaches the throw.
                IEnumerable enumerable = ResultColumn.F<string>(value, 0x361, '͜');
                if (enumerable is string)
                {
                    if (StringSwitchTables.hA == null)
                    {
                        Dictionary<string, int> dictionary = new Dictionary<string, int>(0x12);
                        dictionary.Add("USER", 0);
                        dictionary.Add("MACHINE", 1);
                        dictionary.Add("PFXFILE", 2);
                        dictionary.Add("PFXBLOB", 3);
                        dictionary.Add("JKSFILE", 4);
                        dictionary.Add("JKSBLOB", 5);
                        dictionary.Add("PEMKEY_FILE", 6);
                        dictionary.Add("PEMKEY_BLOB", 7);
                        dictionary.Add("PUBLIC_KEY_FILE", 8);
                        dictionary.Add("PUBLIC_KEY_BLOB", 9);
                        dictionary.Add("SSHPUBLIC_KEY_BLOB", 10);
                        dictionary.Add("P7BFILE", 11);
                        dictionary.Add("P7BBLOB", 12);
                        dictionary.Add("SSHPUBLIC_KEY_FILE", 13);
                        dictionary.Add("PPKFILE", 14);
                        dictionary.Add("PPKBLOB", 15);
                        dictionary.Add("XMLFILE", 0x10);
                        dictionary.Add("XMLBLOB", 0x11);
                        StringSwitchTables.hA = dictionary;
                    }
                    // As in PC, the starting 0 is overwritten by TryGetValue before the switch
                    // reads it.
                    int num2 = 0;
                    if (StringSwitchTables.hA.TryGetValue((string)enumerable, out num2))
                    {
                        switch (num2)
                        {
                            case 0:
                                this.nm(0);
                                return;

                            case 1:
                                this.nm(1);
                                return;

                            case 2:
                                this.nm(2);
                                return;

                            case 3:
                                this.nm(3);
                                return;

                            case 4:
                                this.nm(4);
                                return;

                            case 5:
                                this.nm(5);
                                return;

                            case 6:
                                this.nm(6);
                                return;

                            case 7:
                                this.nm(7);
                                return;

                            case 8:
                                this.nm(8);
                                return;

                            case 9:
                                this.nm(9);
                                return;

                            case 10:
                                this.nm(10);
                                return;

                            case 11:
                                this.nm(11);
                                return;

                            case 12:
                                this.nm(12);
                                return;

                            case 13:
                                this.nm(13);
                                return;

                            case 14:
                                this.nm(14);
                                return;

                            case 15:
                                this.nm(15);
                                return;

                            case 0x10:
                                this.nm(0x10);
                                return;

                            case 0x11:
                                this.nm(0x11);
                                return;
                        }
                    }
                }
                // Reached when the name is missing from hA, or when ResultColumn.F gives something
                // that is not a string.
                throw new CodedException("The Enum string value '" + value + "' is invalid.");
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string bQ()
        {
            return (string)this.component.K.mj().DG();
        }

        public void Uy(string value)
        {
            try
            {
                this.component.K.mj().J(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string bg()
        {
            return this.component.K.mj().Du() as string;
        }

        public string bm()
        {
            return this.component.K.mj().Au() as string;
        }

        public string bJ()
        {
            return this.component.K.mj().AX() as string;
        }

        public string ba()
        {
            return this.component.K.mj().Ae() as string;
        }

        public string bZ()
        {
            return (string)this.component.K.mj().AK();
        }

        public void UP(string value)
        {
            try
            {
                this.component.K.mj().Z(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int hf()
        {
            int num = this.component.K.mj().Aw();
            return num;
        }

        public void Ua(int value)
        {
            try
            {
                this.component.K.mj().HK(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string hK()
        {
            return (string)this.component.K.mj().Ay();
        }

        public int hE()
        {
            // Reads br(), and UL writes through YX. hw and UC are the string forms of this pair.
            int num = this.component.K.br();
            return num;
        }

        public string hw()
        {
            int num2;
            try
            {
                // AUTOMATIC, IMPLICIT, EXPLICIT and NONE are codes 0 to 3. For example, br()
                // returning 1 gives IMPLICIT, and 5 becomes FpB wrapping the invalid-value
                // message.
                num2 = this.hE();
                switch (num2)
                {
                    case 0:
                        return "AUTOMATIC";

                    case 1:
                        return "IMPLICIT";

                    case 2:
                        return "EXPLICIT";

                    case 3:
                        return "NONE";
                }
                throw new CodedException("The Enum value '" + num2 + "' is invalid.");
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void UL(int value)
        {
            try
            {
                // YX is also the call the constructor makes with 3.
                this.component.K.YX(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void UC(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }
                // A result that is not a string is rejected first. Then AUTOMATIC, IMPLICIT,
                // EXPLICIT and NONE are tried in turn through FRC.F. For example, a result
                // matching EXPLICIT fails the first two tests and calls UL(2).
                ICloneable cloneable = ResultColumn.F<string>(value, 0x30d, '̰');
                if (!(cloneable is string))
                {
                    throw new CodedException("The Enum string value '" + value + "' is invalid.");
                }
                if (FRC.F<string, string>((string)cloneable, "AUTOMATIC", 0x340, 0x379))
                {
                    this.UL(0);
                }
                else if (FRC.F<string, string>(cloneable as string, "IMPLICIT", 0x1a, 0x23))
                {
                    this.UL(1);
                }
                else if (FRC.F<string, string>(cloneable as string, "EXPLICIT", 0x141, 0x178))
                {
                    this.UL(2);
                }
                else if (FRC.F<string, string>(cloneable as string, "NONE", 0x271, 0x248))
                {
                    this.UL(3);
                }
                else
                {
                    // If no name matches, the stored code stays as it was.
                    throw new CodedException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public int hv()
        {
            // Reads through the RdS view of the same object, while Um writes through de on
            // component.K. Both use one instance seen through different types.
            int num = ((RdS)this.component.K).H();
            return num;
        }

        public void Um(int value)
        {
            try
            {
                // de is also the call the constructor makes with 60.
                this.component.K.de(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string hu()
        {
            return this.component.K.Mj() as string;
        }

        public void UB(string value)
        {
            try
            {
                // Z is also the call the constructor makes with an empty string.
                this.component.K.Z(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        /// <summary>
        /// Passes a text request to the client through its ComponentCore view and returns the client's string
        /// reply. Errors are wrapped as FpB.
        /// </summary>
        public string qy(string value)
        {
            try
            {
                return (string)((ComponentCore)this.component.K).m(value);
            }
            catch (CodedException exception)
            {
                throw new FpB(exception);
            }
        }

        public void hQ()
        {
            try
            {
                // The parameterless actions from hQ to pg, apart from qP, each forward one call to
                // component.K, or to its RdS view in hm, and turn CodedException into FpB. None of
                // them returns a value.
                this.component.K.u();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void hg()
        {
            try
            {
                this.component.K.L();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        /// <summary>
        /// Unlike the actions around it, this one goes through the RdS view. The cast sits inside
        /// the try, but an InvalidCastException from it is not caught.
        /// </summary>
        public void hm()
        {
            try
            {
                ((RdS)this.component.K).tP();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void hJ()
        {
            try
            {
                this.component.K.i();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void ha()
        {
            try
            {
                this.component.K.r();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void hZ()
        {
            try
            {
                this.component.K.Q();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void pf()
        {
            try
            {
                this.component.K.y();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void pK()
        {
            try
            {
                this.component.K.f();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void pE()
        {
            try
            {
                this.component.K.bx();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void pw()
        {
            try
            {
                this.component.K.H();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void pv()
        {
            try
            {
                this.component.K.E();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public string qP(string value)
        {
            try
            {
                // Calls f(string) on component.K directly, while qy goes through the ComponentCore
                // view and m. The reply is cast to string, so a value that is not a string throws
                // InvalidCastException, which is not wrapped.
                return (string)this.component.K.f(value);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void pu()
        {
            try
            {
                this.component.K.a();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void pQ()
        {
            try
            {
                this.component.K.bp();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public void pg()
        {
            try
            {
                this.component.K.w();
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        /// <summary>
        /// The stream must actually be an StreamWrapperBase. Any other Stream fails the cast with an
        /// InvalidCastException, which the CodedException catch does not wrap.
        /// </summary>
        public void qa(System.IO.Stream stream)
        {
            try
            {
                this.component.K.K((StreamWrapperBase)stream);
            }
            catch (CodedException exception)
            {
                throw new FpB((CodedException) exception);
            }
        }

        public virtual void Ip(string text, int code, string detail)
        {
            // The callback forwarders share one shape: a null listener means the event is dropped,
            // and a non-null listener gets the arguments in the same order. The listener's member
            // names differ from these, so Ip maps to kY.
            if (this.listener != null)
            {
                this.listener.kY(text, code, detail);
            }
        }

        public virtual void Mc(int code)
        {
            if (this.listener != null)
            {
                // Mc maps to lAs, and Me below maps to lAM. The two names are similar, so check
                // which one a change should reach.
                this.listener.lAs(code);
            }
        }

        public virtual void to(int code, string message)
        {
            if (this.listener != null)
            {
                // to maps to Gb, with code and message in the same order.
                this.listener.Gb(code, message);
            }
        }

        public virtual void xA(string name, long current, long total, bool flag)
        {
            if (this.listener != null)
            {
                // xA maps to ep. current and total are passed on as given, with no check that
                // current stays within total.
                this.listener.ep(name, current, total, flag);
            }
        }

        public virtual void e(long number, string first, string second, string third, string fourth, string fifth, long size, long offset, string extra)
        {
            if (this.listener != null)
            {
                // e maps to t, and all nine arguments keep their order, so swapping two same-typed
                // strings here would compile and still misroute data.
                this.listener.t(number, first, second, third, fourth, fifth, size, offset, extra);
            }
        }

        public virtual void tW(long number, string text)
        {
            if (this.listener != null)
            {
                // tW maps to Gs.
                this.listener.Gs(number, text);
            }
        }

        public virtual void tp(string name, string text)
        {
            if (this.listener != null)
            {
                // tp maps to Gh.
                this.listener.Gh(name, text);
            }
        }

        public virtual void tn(int code, string text)
        {
            if (this.listener != null)
            {
                // tn maps to GM.
                this.listener.GM(code, text);
            }
        }

        public virtual void j(byte[] certificate, string subject, string issuer, string status, bool[] accept)
        {
            if (this.listener != null)
            {
                // accept is an array, so anything the listener stores in it is visible to the code
                // that raised this callback once it returns. The certificate bytes are passed on
                // without a copy, unlike the arrays that the setters take in.
                this.listener.xk(certificate, subject, issuer, status, accept);
            }
        }

        public virtual void nU(string text)
        {
            if (this.listener != null)
            {
                // nU maps to lAh.
                this.listener.lAh(text);
            }
        }

        public virtual void Me(int code)
        {
            if (this.listener != null)
            {
                // Me maps to lAM.
                this.listener.lAM(code);
            }
        }

        public virtual void lj(int direction, long count, int percent, byte[] data, bool flag)
        {
            if (this.listener != null)
            {
                // lj maps to xt. data is forwarded without a copy, so the listener sees the same
                // array the caller holds.
                this.listener.xt(direction, count, percent, data, flag);
            }
        }

        /// <summary>
        /// Runs a state loop starting at state 6, which falls to the default branch, resets count
        /// and moves to state 1. The list is sorted with comparer only on the path through state 9.
        /// The method returns when it reaches state 4, 5 or 8.
        /// </summary>
        internal static void t<T0, T1>(T1 list, T0 comparer, int first, short second) where T0 : IComparer where T1 : ArrayList
        {
            int count = 0;
            char[] chars = Rgd.DG;
            byte[] bytes = FvF.e;
            int state = 6;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        // State 0 takes its next state from an entry of Rgd.DG minus a fixed
                        // amount, so the path from here depends on that table's contents.
                        state = chars[182] - 41750;
                        break;

                    case 1:
                        // count is 0 on this first visit, so state 9 is chosen when first ^ second
                        // equals 60, and state 0 otherwise. For example, first 61 and second 1
                        // give 61 ^ 1 = 60, so the list gets sorted.
                        state = ((((first ^ second) - 60) ^ count) == 0) ? 9 : 0;
                        break;

                    case 2:
                        // State 2 takes its next state directly from a byte of FvF.e.
                        state = bytes[55];
                        break;

                    case 4:
                    case 5:
                    case 8:
                        return;

                    case 7:
                    case 9:
                        // States 7 and 9 share this block, but only 9 sorts. Both increment count
                        // and AND byte 62 of MelmeTro.AppOps.GetUsers.DH with first and 251. That
                        // clears bit 2 and every bit that is zero in first, a change to static
                        // data that lasts after the call.
                        if (state == 9)
                        {
                            list.Sort(comparer);
                        }
                        count++;
                        MelmeTro.AppOps.GetUsers.DH[62] = (byte) (MelmeTro.AppOps.GetUsers.DH[62] & first & 251);
                        // second * second + second equals second * (second + 1), a product of two
                        // consecutive integers and therefore even, so this picks state 5 and the
                        // method returns. For example, second 3 gives 12, and second -3 gives 6.
                        state = ((second * second + second) % 2 == 0) ? 5 : 2;
                        break;

                    default:
                        // Cases 3 and 6, including the starting state, end up here. They reset
                        // count before the first test in state 1.
                        count = 0;
                        state = 1;
                        break;
                }
            }
        }
    }
}

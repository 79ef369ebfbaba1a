/*
 * Wraps one component, built as an Rju and kept in component.K, behind flat methods: readers go
 * straight through K or one of its sub-objects (N(), mN(), KK(), mT(), bW(), mj()), writers and
 * actions hand the value on and rewrap failures, and paired methods turn small integer codes into
 * fixed upper-case names and back. Four lists, reached through El(), i(), Q() and EE() and cast to
 * ArrayList, are read and edited by index. Setters that take a whole byte array clone it before
 * the component sees it. The expected order is construct, optionally attach a listener with y,
 * configure, run actions, then Dispose, while sixteen virtual relay methods pass callbacks on to
 * whatever listener the field holds.
 */
using System;
using System.Xml.Linq;
using System.Collections;
using kwo170n;
namespace kwo170n
{
    /// <summary>
    /// Thin facade over one component held in component.K. Setters, actions and enum converters
    /// turn the component's CodedException into FpB, so callers see FpB from those paths. Plain getters and
    /// the list helpers do not catch anything, so whatever they throw reaches the caller unchanged.
    /// </summary>
    internal class FQR: RQY, Ewa, IDisposable
    {
        /// <summary>
        /// Seven codes, 0 to 6, the same span that u() names and C() accepts; dO() and Ph() cover
        /// only 0 to 5, so 6 has a name only in the first pair.
        /// </summary>
        public const int jvv = 0;
        public const int l = 1;
        public const int jvw = 2;
        public const int jvx = 3;
        public const int t = 4;
        public const int R = 5;
        public const int I = 6;
        /// <summary>
        /// Three codes, 0 to 2, the same span as the three-name table shared by pv() and FL().
        /// </summary>
        public const int b = 0;
        public const int h = 1;
        public const int p = 2;
        /// <summary>
        /// Four codes, 0 to 3; ng(), dE() and OY() each name exactly four codes in that span,
        /// though with different names, for example 1 is "TUNNEL" in ng() and "ALWAYS" in dE().
        /// </summary>
        public const int x = 0;
        public const int jvy = 1;
        public const int jvz = 2;
        public const int jwa = 3;
        /// <summary>
        /// Target of every relay method at the end of the class; null is allowed and makes each
        /// relay return without doing anything. The field is read on each callback, so a listener
        /// set through y takes effect from the next callback on.
        /// </summary>
        private IRssEvents listener = null;
        /// <summary>
        /// Every configuration, list and action method dereferences component.K directly; only
        /// Dispose tests it for null, so those methods rely on construction having succeeded and on
        /// Dispose not having run.
        /// </summary>
        private nLH.j component;

        /// <summary>
        /// Chains to the listener constructor with null, so callbacks are dropped until y supplies
        /// a listener.
        /// </summary>
        public FQR()
            : this(null)
        {
        }

        public FQR(IRssEvents acct)
        {
            // K is cleared first so that, if building Rju throws CodedException, K is left null and Dispose
            // skips it instead of touching a half-made component.
            this.component.K = null;

            // Stored ahead of the try, so the listener is kept even when building or seeding the
            // component fails.
            this.listener = acct;
            // Every CodedException thrown while building or seeding the component is swallowed. If Rju itself
            // fails, K stays null and every later call on this wrapper fails. If a later setter
            // fails, K keeps the defaults applied up to that point.
            try
            {
                // The wrapper itself is passed as both Rju arguments; FQR implements RQY and Ewa
                // and its relay methods are virtual, so a subclass can override what each callback
                // does.
                this.component.K = new Rju(this, this);
                // Each seed goes through the same component setter a wrapper method uses later: YJ
                // for P, Yf for a, YX for L, pJ for Fa, T for Pq, Yi for PI, r for na, de for aa,
                // UE for aj and Ym for ao. These ten calls therefore set the starting values those
                // methods overwrite, and they run in order, so a CodedException stops the seeding
                // at that point.
                component.K.YJ("");
                component.K.Yf("");
                component.K.YX(0);
                component.K.pJ(0);
                component.K.T("");
                component.K.Yi("");
                // 3 is the code nL passes to r for "VERSION_200".
                component.K.r(3);
                component.K.de(60);
                component.K.UE(0);
                component.K.Ym("");
            }
            catch (CodedException)
            {
            }
        }

        /// <summary>
        /// Disposes the component and drops the reference. A second Dispose, or one after
        /// construction failed and left K null, does nothing.
        /// </summary>
        public void Dispose()
        {
            if (component.K != null)
            {
                component.K.Dispose();
                // Clearing K keeps a later Dispose from disposing the same component again; any
                // other call after this dereferences a null K and throws NullReferenceException.
                this.component.K = null;
            }
        }

        /// <summary>
        /// Replaces the listener at any time; passing null turns relaying off. The four-argument
        /// overload of y further down is unrelated and installs an RjL through bJ.
        /// </summary>
        public void y(IRssEvents c)
        {
            this.listener = c;
        }

        /// <summary>
        /// With no arguments this only reads Kg; the overloads v(string, string) and v with five
        /// key arguments install an Rwn through m and an RSS through YN respectively.
        /// </summary>
        public string v()
        {
            string result = (string) component.K.Kg();
            return result;
        }

        /// <summary>
        /// Writes YJ, which the constructor seeds with an empty string. The four-argument P
        /// overload further down installs an RSS through YN instead.
        /// </summary>
        public void P(string newValue)
        {
            try
            {
                component.K.YJ(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads Kx. The overload O(hostname, transferType) appends an RwE to i(), and O with five
        /// key arguments installs an RSS through dW.
        /// </summary>
        public string O()
        {
            object result = component.K.Kx();
            return (string)result;
        }

        /// <summary>
        /// Writes Yf, seeded with an empty string by the constructor. Other overloads named a
        /// install an RSS through YN or dW, or pass a byte slice to mj().O().
        /// </summary>
        public void a(string newValue)
        {
            try
            {
                component.K.Yf(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Returns KQ's raw code with no range check; u() turns it into a name. The overload
        /// g(hostname, transferType) appends an RHS to El() instead.
        /// </summary>
        public int g()
        {
            int result = component.K.KQ();
            return result;
        }

        /// <summary>
        /// The code order here must match C. For example, NTLM is 4 in both, and a change to one
        /// list without the other breaks round-tripping. The CodedException thrown for an unknown code is
        /// caught just below, so the caller gets FpB, not CodedException.
        /// </summary>
        public string u()
        {
            try
            {
                int error = g();
                switch (error)
                {
                    case 0:
                        return "BASIC";
                    case 1:
                        return "DIGEST";
                    case 2:
                        return "PROPRIETARY";
                    case 3:
                        return "NONE";
                    case 4:
                        return "NTLM";
                    case 5:
                        return "NEGOTIATE";
                    case 6:
                        return "OAUTH";
                }
                // Reached only when the code is outside 0 to 6; a stored 9, for instance, ends as
                // an FpB whose inner exception reads "The Enum value '9' is invalid.".
                throw new CodedException("The Enum value '" + error + "' is invalid.");
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Sends the code to YX without a range check: C only ever passes 0 to 6, but direct
        /// callers can pass any int and leave the check to the component. L also has a byte-slice
        /// overload and two RSS overloads, one reaching YN and one dW.
        /// </summary>
        public void L(int newValue)
        {
            try
            {
                component.K.YX(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// The names are exact and case-sensitive, so "basic" is rejected. Null and unknown names
        /// throw CodedException, which the catch wraps into FpB. L is called inside the try, so its own FpB
        /// passes straight through without being wrapped twice, because FpB is not caught here.
        /// </summary>
        public void C(string enumString)
        {
            try
            {
                // A null would otherwise fall to the default case; testing first gives it its own
                // message.
                if (enumString == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (enumString)
                {
                    case "BASIC":
                        L(0);
                        break;
                    case "DIGEST":
                        L(1);
                        break;
                    case "PROPRIETARY":
                        L(2);
                        break;
                    case "NONE":
                        L(3);
                        break;
                    case "NTLM":
                        L(4);
                        break;
                    case "NEGOTIATE":
                        L(5);
                        break;
                    case "OAUTH":
                        L(6);
                        break;
                    default:
                        throw new CodedException("The Enum string value '" + enumString + "' is invalid.");
                }
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }


        /// <summary>
        /// Hands null to m, where w and v(string, string) hand a new Rwn; what null means is
        /// decided by m.
        /// </summary>
        public void X()
        {
            try
            {
                component.K.m(null);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Passes a new Rwn built with no arguments, so each call hands m a separate object.
        /// </summary>
        public void w()
        {
            try
            {
                component.K.m(new Rwn());
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Both strings go to the Rwn constructor as given; no null or empty check happens in this
        /// wrapper.
        /// </summary>
        public void v(string username, string password)
        {
            try
            {
                component.K.m(new Rwn(username, password));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// K.N() is fetched again on every call, so the value comes from whatever N() returns at
        /// that moment. Getter and setter names on N() do not match: this one reads O() while its
        /// neighbour m writes m().
        /// </summary>
        public string Q()
        {
            string result = (string) component.K.N().O();
            return result;
        }

        /// <summary>
        /// Writes N().m. Two other overloads share the name: m(int, string) edits an RwE in i(),
        /// and m(int, string, string, string) installs an RSS through dW.
        /// </summary>
        public void m(string newValue)
        {
            try
            {
                component.K.N().m(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().C(). The overload E(int, string) writes the O setter of an RHS in El(), and
        /// E(string, string, string) calls K.y with a file, password and fingerprint.
        /// </summary>
        public string E()
        {
            string result = (string) component.K.N().C();
            return result;
        }

        /// <summary>
        /// Writes N().r. Other B overloads install an RSS through dW or pass a byte slice to
        /// bW().O().
        /// </summary>
        public void B(string newValue)
        {
            try
            {
                component.K.N().r(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().L(); its neighbour yx writes N().a, so the member names give no hint of which
        /// getter pairs with which setter.
        /// </summary>
        public string vR()
        {
            string result = (string) component.K.N().L();
            return result;
        }

        /// <summary>
        /// Writes N().a. The overload yx(int, byte[], string, string) is unrelated and installs an
        /// RSS through dW with a cloned public key.
        /// </summary>
        public void yx(string newValue)
        {
            try
            {
                component.K.N().a(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().B(); the setter N().B(string) is reached through yU, while this getter's
        /// neighbour yy writes N().i.
        /// </summary>
        public string vv()
        {
            string result = (string) component.K.N().B();
            return result;
        }

        /// <summary>
        /// Writes N().i. The four-argument yy overload instead installs an RSS through dW, cloning
        /// both byte arrays.
        /// </summary>
        public void yy(string newValue)
        {
            try
            {
                component.K.N().i(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string vn()
        {
            string result = (string) component.K.N().P();
            return result;
        }

        /// <summary>
        /// Writes N().X; null or an empty string reaches the component unchanged, since nothing in
        /// this wrapper checks it.
        /// </summary>
        public void yk(string newValue)
        {
            try
            {
                component.K.N().X(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string vp()
        {
            string result = (string) component.K.N().S();
            return result;
        }

        public void yF(string newValue)
        {
            try
            {
                component.K.N().y(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string vY()
        {
            string result = (string) component.K.N().Q();
            return result;
        }

        public void ys(string newValue)
        {
            try
            {
                component.K.N().N(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().a(), although the setter N().a(string) is reached through yx and this getter's
        /// neighbour yP writes N().u.
        /// </summary>
        public string vd()
        {
            string result = (string) component.K.N().a();
            return result;
        }

        public void yP(string newValue)
        {
            try
            {
                component.K.N().u(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().K(); N().K(string) is reached through yq, while this getter's neighbour yn
        /// writes N().J.
        /// </summary>
        public string vO()
        {
            string result = (string) component.K.N().K();
            return result;
        }

        public void yn(string newValue)
        {
            try
            {
                component.K.N().J(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().E(); N().E(string) is reached through yt, while this getter's neighbour yU
        /// writes N().B.
        /// </summary>
        public string vF()
        {
            string result = (string) component.K.N().E();
            return result;
        }

        public void yU(string newValue)
        {
            try
            {
                component.K.N().B(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().y(); N().y(string) is reached through yF, while this getter's neighbour yq
        /// writes N().K.
        /// </summary>
        public string vt()
        {
            string result = (string) component.K.N().y();
            return result;
        }

        public void yq(string newValue)
        {
            try
            {
                component.K.N().K(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().r(); N().r(string) is reached through B, while this getter's neighbour yt
        /// writes N().E.
        /// </summary>
        public string vg()
        {
            string result = (string) component.K.N().r();
            return result;
        }

        public void yt(string newValue)
        {
            try
            {
                component.K.N().E(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().Oh(); the wrapper method Oh() is unrelated and reads mT().Dz().
        /// </summary>
        public string vA()
        {
            string result = (string) component.K.N().Oh();
            return result;
        }

        public void yW(string newValue)
        {
            try
            {
                component.K.N().D(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().OO(); the wrapper method OO() is unrelated and installs a default RSS through
        /// YN.
        /// </summary>
        public string vj()
        {
            string result = (string) component.K.N().OO();
            return result;
        }

        public void ya(string newValue)
        {
            try
            {
                component.K.N().C(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().Od(); the wrapper method Od() is unrelated and passes null to YN.
        /// </summary>
        public string vI()
        {
            string result = (string) component.K.N().Od();
            return result;
        }

        public void yj(string newValue)
        {
            try
            {
                component.K.N().H(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string vM()
        {
            string result = (string) component.K.N().OU();
            return result;
        }

        public void yo(string newValue)
        {
            try
            {
                component.K.N().L(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string vb()
        {
            string result = (string) component.K.N().OC();
            return result;
        }

        public void yR(string newValue)
        {
            try
            {
                component.K.N().Z(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().OM(); the wrapper method OM() reads mT().DI() instead.
        /// </summary>
        public string vc()
        {
            string result = (string) component.K.N().OM();
            return result;
        }

        /// <summary>
        /// Writes N().Wm; the wrapper method Wm(int) is unrelated and writes bW().HK.
        /// </summary>
        public void yL(string newValue)
        {
            try
            {
                component.K.N().Wm(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().Ot(); the wrapper method Ot() instead returns the byte array from mT().S().
        /// </summary>
        public string vl()
        {
            string result = (string) component.K.N().Ot();
            return result;
        }

        public void yI(string newValue)
        {
            try
            {
                component.K.N().Wr(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string vh()
        {
            string result = (string) component.K.N().OS();
            return result;
        }

        public void yG(string newValue)
        {
            try
            {
                component.K.N().WN(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads N().OI(); the wrapper method OI() reads mT().DP() instead.
        /// </summary>
        public string vu()
        {
            string result = (string) component.K.N().OI();
            return result;
        }

        public void yh(string newValue)
        {
            try
            {
                component.K.N().Wu(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string vk()
        {
            string result = (string) component.K.N().OG();
            return result;
        }

        public void yC(string newValue)
        {
            try
            {
                component.K.N().WJ(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads K.mI(); its neighbour yd writes K.Ft, and no sub-object is involved in either.
        /// </summary>
        public bool vX()
        {
            bool result = component.K.mI();
            return result;
        }

        public void yd(bool newValue)
        {
            try
            {
                component.K.Ft(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Removes by position from the list El() returns, cast to ArrayList; later entries shift
        /// down one, so with three entries, ye(0) leaves the old index 2 at index 1. An index at or
        /// past vE() throws ArgumentOutOfRangeException from ArrayList.
        /// </summary>
        public void ye(int index)
        {
            ((ArrayList)component.K.El()).RemoveAt(index);
        }

        /// <summary>
        /// Empties the El() list; vE() then returns 0 and every index-based RHS call fails until
        /// entries are added again.
        /// </summary>
        public void vw()
        {
            ((ArrayList)component.K.El()).Clear();
        }

        /// <summary>
        /// Appends an RHS built with no arguments; it lands at index vE() - 1, so with two entries
        /// present the new one is index 2.
        /// </summary>
        public void vQ()
        {
            ((ArrayList)component.K.El()).Add(new RHS());
        }

        /// <summary>
        /// Appends an RHS built from hostname and transferType, passed in that order and unchecked.
        /// </summary>
        public void g(string hostname, string transferType)
        {
            ((ArrayList)component.K.El()).Add(new RHS(hostname, transferType));
        }

        /// <summary>
        /// Valid indexes for the RHS calls below run from 0 to this count minus one; an empty list
        /// gives 0 and admits no index.
        /// </summary>
        public int vE()
        {
            int result = ((ArrayList)component.K.El()).Count;
            return result;
        }

        /// <summary>
        /// Each call fetches the entry afresh and casts it to RHS, so an entry of another type
        /// throws InvalidCastException rather than FpB.
        /// </summary>
        public string yV(int index)
        {
            string result = (string) ((RHS)((ArrayList)component.K.El())[index]).sz();
            return result;
        }

        public string ym(int index)
        {
            string result = (string) ((RHS)((ArrayList)component.K.El())[index]).sV();
            return result;
        }

        public string yB(int index)
        {
            string result = (string) ((RHS)((ArrayList)component.K.El())[index]).sM();
            return result;
        }

        /// <summary>
        /// Only CodedException from the element setter is wrapped. An out-of-range index or a bad cast escapes
        /// as its own exception type.
        /// </summary>
        public void S(int index, string newValue)
        {
            try
            {
                ((RHS)((ArrayList)component.K.El())[index]).H(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads RHS.hA(); ky beside it reads the bool hl() from the same entry under the same
        /// index rules.
        /// </summary>
        public string yz(int index)
        {
            string result = (string) ((RHS)((ArrayList)component.K.El())[index]).hA();
            return result;
        }

        public bool ky(int index)
        {
            bool result = ((RHS)((ArrayList)component.K.El())[index]).hl();
            return result;
        }

        public string kP(int index)
        {
            string result = (string) ((RHS)((ArrayList)component.K.El())[index]).sF();
            return result;
        }

        /// <summary>
        /// Edits the RHS at index in place through its O setter, so nothing has to be re-added to
        /// the list; S uses the H setter on the same entry.
        /// </summary>
        public void E(int index, string newValue)
        {
            try
            {
                ((RHS)((ArrayList)component.K.El())[index]).O(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Passes null to Fe, where vz passes a new RLg.
        /// </summary>
        public void vs()
        {
            try
            {
                component.K.Fe(null);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Passes a new RLg built with no arguments to Fe.
        /// </summary>
        public void vz()
        {
            try
            {
                component.K.Fe(new RLg());
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads mN().S(); like N(), mN() is fetched again on every call, and the group down to FP
        /// reads and writes through it.
        /// </summary>
        public bool nv()
        {
            bool result = component.K.mN().S();
            return result;
        }

        public void ka(bool newValue)
        {
            try
            {
                component.K.mN().w(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Raw code from mN().m(); ng() names it and kL writes through mN().v.
        /// </summary>
        public int nO()
        {
            int result = component.K.mN().m();
            return result;
        }

        /// <summary>
        /// "NONE" is 0 in this table but 3 in u(), so codes cannot be moved between the two tables.
        /// A stored 4, or any negative code, ends as FpB.
        /// </summary>
        public string ng()
        {
            try
            {
                int error = nO();
                switch (error)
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
                throw new CodedException("The Enum value '" + error + "' is invalid.");
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// No range check: kC only passes 0 to 3, while direct callers can pass any int on to
        /// mN().v.
        /// </summary>
        public void kL(int newValue)
        {
            try
            {
                component.K.mN().v(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// "TUNNEL" maps to 1 here but to 3 in PB, and matching is exact, so "Socks5" or "socks5"
        /// end in FpB rather than kL(3).
        /// </summary>
        public void kC(string enumString)
        {
            try
            {
                if (enumString == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (enumString)
                {
                    case "NONE":
                        kL(0);
                        break;
                    case "TUNNEL":
                        kL(1);
                        break;
                    case "SOCKS4":
                        kL(2);
                        break;
                    case "SOCKS5":
                        kL(3);
                        break;
                    default:
                        throw new CodedException("The Enum string value '" + enumString + "' is invalid.");
                }
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string nu()
        {
            string result = (string) component.K.mN().D();
            return result;
        }

        public void km(string newValue)
        {
            try
            {
                component.K.mN().u(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string nX()
        {
            string result = (string) component.K.mN().B();
            return result;
        }

        public void kB(string newValue)
        {
            try
            {
                component.K.mN().X(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads the int mN().y(); Fy writes through mN().S(int), while nv reads the bool mN().S(),
        /// so the name S serves two different wrapper methods.
        /// </summary>
        public int nw()
        {
            int result = component.K.mN().y();
            return result;
        }

        public void Fy(int newValue)
        {
            try
            {
                component.K.mN().S(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string nQ()
        {
            string result = (string) component.K.mN().C();
            return result;
        }

        public void FP(string newValue)
        {
            try
            {
                component.K.mN().g(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads K.KZ(); its writer Fa goes through pJ, which the constructor seeds with 0, the
        /// code pv() names "NEVER".
        /// </summary>
        public int nE()
        {
            int result = component.K.KZ();
            return result;
        }

        /// <summary>
        /// "ALWAYS" is 1 here as in dE(), but "NEVER" is 0 here and 2 in dE(), so the two tables
        /// agree on only that one name.
        /// </summary>
        public string pv()
        {
            try
            {
                int error = nE();
                switch (error)
                {
                    case 0:
                        return "NEVER";
                    case 1:
                        return "ALWAYS";
                    case 2:
                        return "SAME_SCHEME";
                }
                throw new CodedException("The Enum value '" + error + "' is invalid.");
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// No range check here; FL only ever passes 0, 1 or 2 to pJ.
        /// </summary>
        public void Fa(int newValue)
        {
            try
            {
                component.K.pJ(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// For example "SAME_SCHEME" calls Fa(2), while "Same_Scheme" or an empty string falls to
        /// the default case and ends as FpB.
        /// </summary>
        public void FL(string enumString)
        {
            try
            {
                if (enumString == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (enumString)
                {
                    case "NEVER":
                        Fa(0);
                        break;
                    case "ALWAYS":
                        Fa(1);
                        break;
                    case "SAME_SCHEME":
                        Fa(2);
                        break;
                    default:
                        throw new CodedException("The Enum string value '" + enumString + "' is invalid.");
                }
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// This wrapper method is named pO, yet it reads K.lm(); K.pO(string) is the setter reached
        /// through FC.
        /// </summary>
        public bool pO()
        {
            bool result = component.K.lm();
            return result;
        }

        /// <summary>
        /// Reads K.Km(); FC writes K.pO.
        /// </summary>
        public string pg()
        {
            string result = (string) component.K.Km();
            return result;
        }

        public void FC(string newValue)
        {
            try
            {
                component.K.pO(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Removes by position from the i() list of RwE entries; later entries shift down one, as
        /// in ye.
        /// </summary>
        public void Fm(int index)
        {
            ((ArrayList)component.K.i()).RemoveAt(index);
        }

        /// <summary>
        /// Empties i(); pw() then returns 0.
        /// </summary>
        public void pu()
        {
            ((ArrayList)component.K.i()).Clear();
        }

        /// <summary>
        /// Appends an RwE built with no arguments at index pw() - 1.
        /// </summary>
        public void pX()
        {
            ((ArrayList)component.K.i()).Add(new RwE());
        }

        /// <summary>
        /// Appends an RwE from hostname and transferType; El() receives the same two arguments
        /// through g, but as an RHS.
        /// </summary>
        public void O(string hostname, string transferType)
        {
            ((ArrayList)component.K.i()).Add(new RwE(hostname, transferType));
        }

        /// <summary>
        /// Valid indexes for the RwE accessors below run from 0 to this count minus one.
        /// </summary>
        public int pw()
        {
            int result = ((ArrayList)component.K.i()).Count;
            return result;
        }

        /// <summary>
        /// Reads RwE.C(); the setter named C on RwE is reached through gA, while FB's neighbour K
        /// writes RwE.f, so pairs here follow position, not member names.
        /// </summary>
        public string FB(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).C();
            return result;
        }

        /// <summary>
        /// Writes RwE.f at index; the getter RwE.f() is read by sa, not by FB.
        /// </summary>
        public void K(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).f(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string sy(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).H();
            return result;
        }

        /// <summary>
        /// With an index and a string this overload writes RwE.O, while C(string) sets the auth
        /// code, so the argument list decides which of the two happens.
        /// </summary>
        public void C(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).O(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads RwE.J(); the setter RwE.J(string) is reached through f(int, string).
        /// </summary>
        public string sP(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).J();
            return result;
        }

        /// <summary>
        /// m(int, string) writes RwE.i at the index; m(string) edits N() and the four-argument m
        /// installs an RSS.
        /// </summary>
        public void m(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).i(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string sa(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).f();
            return result;
        }

        /// <summary>
        /// f(int, string) edits an RwE, while f(byte[], int, int) sends a slice to mT().O, so the
        /// argument types choose between them.
        /// </summary>
        public void f(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).J(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads RwE.Q(); RwE.Q(string) is reached through gE, further on.
        /// </summary>
        public string sL(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).Q();
            return result;
        }

        /// <summary>
        /// Writes RwE.g; gv() with no arguments is an unrelated reader of bW().Dn().
        /// </summary>
        public void gv(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).g(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string sC(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).Z();
            return result;
        }

        /// <summary>
        /// Writes RwE.L; gg() with no arguments returns bW()'s raw code for gA().
        /// </summary>
        public void gg(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).L(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string sm(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).pr();
            return result;
        }

        /// <summary>
        /// Writes RwE.K; K(int, string) writes RwE.f, so wrapper names and entry member names do
        /// not correspond.
        /// </summary>
        public void gW(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).K(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string sB(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).pC();
            return result;
        }

        /// <summary>
        /// Writes RwE.r, the setter whose same-named getter Pk reads; gn() with no arguments reads
        /// bW().Dl().
        /// </summary>
        public void gn(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).r(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string Px(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).pH();
            return result;
        }

        public void gS(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).y(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads the bool RwE.pJ(); gq writes it through RwE.S(bool).
        /// </summary>
        public bool Py(int index)
        {
            bool result = ((RwE)((ArrayList)component.K.i())[index]).pJ();
            return result;
        }

        /// <summary>
        /// The only bool setter on RwE entries in this wrapper; Py reads the value through pJ().
        /// </summary>
        public void gq(int index, bool newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).S(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads RwE.r(); RwE.r(string) is reached through gn, not through this getter's neighbour
        /// gE, which writes Q.
        /// </summary>
        public string Pk(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).r();
            return result;
        }

        public void gE(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).Q(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string PF(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).pf();
            return result;
        }

        public void gh(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).N(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads RwE.pQ(); the wrapper method pQ() reads RdH.a() instead.
        /// </summary>
        public string Ps(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).pQ();
            return result;
        }

        public void gj(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).E(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string PP(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).pZ();
            return result;
        }

        /// <summary>
        /// Writes RwE.C; gA() with no arguments is the key-store name converter for bW().
        /// </summary>
        public void gA(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).C(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string Pn(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).Yr();
            return result;
        }

        /// <summary>
        /// Writes RwE.D; gp() with no arguments reads bW().Dz().
        /// </summary>
        public void gp(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).D(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string PU(int index)
        {
            string result = (string) ((RwE)((ArrayList)component.K.i())[index]).YC();
            return result;
        }

        /// <summary>
        /// Writes RwE.Z, which sC reads back through RwE.Z(); gO() with no arguments reads
        /// bW().AA().
        /// </summary>
        public void gO(int index, string newValue)
        {
            try
            {
                ((RwE)((ArrayList)component.K.i())[index]).Z(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Casts K to RdH and reads a() with no try at all, so a failed cast throws
        /// InvalidCastException; its neighbour Pq writes K.T, seeded with an empty string.
        /// </summary>
        public string pQ()
        {
            string result = (string) ((RdH)component.K).a();
            return result;
        }

        public void Pq(string newValue)
        {
            try
            {
                component.K.T(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads K.bo(); Pt writes K.dn.
        /// </summary>
        public string pE()
        {
            string result = (string) component.K.bo();
            return result;
        }

        public void Pt(string newValue)
        {
            try
            {
                component.K.dn(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Removes by position from the Q() list of Rag entries, shifting later ones down one.
        /// </summary>
        public void PW(int index)
        {
            ((ArrayList)component.K.Q()).RemoveAt(index);
        }

        public void Yv()
        {
            ((ArrayList)component.K.Q()).Clear();
        }

        public void YO()
        {
            ((ArrayList)component.K.Q()).Add(new Rag());
        }

        /// <summary>
        /// Appends a Rag from remotePath and filename in that order; gl() with no arguments is an
        /// unrelated reader of bW().AK().
        /// </summary>
        public void gl(string remotePath, string filename)
        {
            ((ArrayList)component.K.Q()).Add(new Rag(remotePath, filename));
        }

        /// <summary>
        /// Count of Q(); valid Rag indexes run from 0 to this count minus one.
        /// </summary>
        public int Yg()
        {
            int result = ((ArrayList)component.K.Q()).Count;
            return result;
        }

        /// <summary>
        /// Reads Rag.K(); gK writes Rag.B, and Pj and gd use f() and T on the same entry.
        /// </summary>
        public string Pa(int index)
        {
            string result = (string) ((Rag)((ArrayList)component.K.Q())[index]).K();
            return result;
        }

        public void gK(int index, string newValue)
        {
            try
            {
                ((Rag)((ArrayList)component.K.Q())[index]).B(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string Pj(int index)
        {
            string result = (string) ((Rag)((ArrayList)component.K.Q())[index]).f();
            return result;
        }

        /// <summary>
        /// Writes Rag.T; gd() with no arguments reads bW().AD().
        /// </summary>
        public void gd(int index, string newValue)
        {
            try
            {
                ((Rag)((ArrayList)component.K.Q())[index]).T(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads K.KY(); Po writes K.pm.
        /// </summary>
        public string Yu()
        {
            string result = (string) component.K.KY();
            return result;
        }

        public void Po(string newValue)
        {
            try
            {
                component.K.pm(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Counts EE(); PR, gI, PL and gC index the same list and cast each entry to RLj.
        /// </summary>
        public int YX()
        {
            int result = ((ArrayList)component.K.EE()).Count;
            return result;
        }

        /// <summary>
        /// Reads RLj.T(); here getter and setter share a name, since gI writes RLj.T(string).
        /// </summary>
        public string PR(int index)
        {
            string result = (string) ((RLj)((ArrayList)component.K.EE())[index]).T();
            return result;
        }

        public void gI(int index, string newValue)
        {
            try
            {
                ((RLj)((ArrayList)component.K.EE())[index]).T(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads RLj.v(); gC writes RLj.f, so this pair does not share a name.
        /// </summary>
        public string PL(int index)
        {
            string result = (string) ((RLj)((ArrayList)component.K.EE())[index]).v();
            return result;
        }

        public void gC(int index, string newValue)
        {
            try
            {
                ((RLj)((ArrayList)component.K.EE())[index]).f(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads K.Ku(); PI writes K.Yi, which the constructor seeds with an empty string.
        /// </summary>
        public string Yw()
        {
            string result = (string) component.K.Ku();
            return result;
        }

        public void PI(string newValue)
        {
            try
            {
                component.K.Yi(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Passes null to bJ, where YE, gm and the four-argument y pass a new RjL.
        /// </summary>
        public void YQ()
        {
            try
            {
                component.K.bJ(null);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void YE()
        {
            try
            {
                component.K.bJ(new RjL());
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Builds an RjL from an address and a port; the port is passed without any range check
        /// here.
        /// </summary>
        public void gm(string address, int port)
        {
            try
            {
                component.K.bJ(new RjL(address, port));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Overload of y(IRssEvents): with four arguments it installs an RjL through bJ and leaves
        /// the listener untouched.
        /// </summary>
        public void y(string address, int port, string username, string password)
        {
            try
            {
                component.K.bJ(new RjL(address, port, username, password));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Raw code from KK().S(); dO() names it and PG writes through KK().B.
        /// </summary>
        public int dv()
        {
            int result = component.K.KK().S();
            return result;
        }

        /// <summary>
        /// Names 0 to 5 exactly as u() does, but has no entry for 6: a stored 6 ends as FpB here,
        /// while u() returns "OAUTH" for 6 read from KQ.
        /// </summary>
        public string dO()
        {
            try
            {
                int error = dv();
                switch (error)
                {
                    case 0:
                        return "BASIC";
                    case 1:
                        return "DIGEST";
                    case 2:
                        return "PROPRIETARY";
                    case 3:
                        return "NONE";
                    case 4:
                        return "NTLM";
                    case 5:
                        return "NEGOTIATE";
                }
                throw new CodedException("The Enum value '" + error + "' is invalid.");
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void PG(int newValue)
        {
            try
            {
                component.K.KK().B(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// "OAUTH", which C accepts, falls to the default case here and ends as FpB; the other six
        /// names map to the same codes as in C.
        /// </summary>
        public void Ph(string enumString)
        {
            try
            {
                if (enumString == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (enumString)
                {
                    case "BASIC":
                        PG(0);
                        break;
                    case "DIGEST":
                        PG(1);
                        break;
                    case "PROPRIETARY":
                        PG(2);
                        break;
                    case "NONE":
                        PG(3);
                        break;
                    case "NTLM":
                        PG(4);
                        break;
                    case "NEGOTIATE":
                        PG(5);
                        break;
                    default:
                        throw new CodedException("The Enum string value '" + enumString + "' is invalid.");
                }
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads the bool KK().u(); the string setter Pd reaches KK().u(string), so the two members
        /// with that name serve different wrapper methods.
        /// </summary>
        public bool dg()
        {
            bool result = component.K.KK().u();
            return result;
        }

        public void PC(bool newValue)
        {
            try
            {
                component.K.KK().K(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string du()
        {
            string result = (string) component.K.KK().m();
            return result;
        }

        public void Pd(string newValue)
        {
            try
            {
                component.K.KK().u(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads the int KK().P(); this is unrelated to K.dX(string), which ah calls.
        /// </summary>
        public int dX()
        {
            int result = component.K.KK().P();
            return result;
        }

        public void Pe(int newValue)
        {
            try
            {
                component.K.KK().v(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads KK().v(); Pe writes KK().v(int) and PV writes KK().J(string).
        /// </summary>
        public string dw()
        {
            string result = (string) component.K.KK().v();
            return result;
        }

        public void PV(string newValue)
        {
            try
            {
                component.K.KK().J(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Raw code from KK().K(); PC writes KK().K(bool), Pm writes KK().N, and dE() names the
        /// code.
        /// </summary>
        public int dQ()
        {
            int result = component.K.KK().K();
            return result;
        }

        /// <summary>
        /// "TUNNEL" is 3 here and 1 in ng(); "ALWAYS" is 1 in both, and a stored 4 ends as FpB.
        /// </summary>
        public string dE()
        {
            try
            {
                int error = dQ();
                switch (error)
                {
                    case 0:
                        return "AUTOMATIC";
                    case 1:
                        return "ALWAYS";
                    case 2:
                        return "NEVER";
                    case 3:
                        return "TUNNEL";
                }
                throw new CodedException("The Enum value '" + error + "' is invalid.");
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void Pm(int newValue)
        {
            try
            {
                component.K.KK().N(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// For example "AUTOMATIC" calls Pm(0) and "NEVER" calls Pm(2); a lower-case or unknown
        /// name ends as FpB.
        /// </summary>
        public void PB(string enumString)
        {
            try
            {
                if (enumString == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (enumString)
                {
                    case "AUTOMATIC":
                        Pm(0);
                        break;
                    case "ALWAYS":
                        Pm(1);
                        break;
                    case "NEVER":
                        Pm(2);
                        break;
                    case "TUNNEL":
                        Pm(3);
                        break;
                    default:
                        throw new CodedException("The Enum string value '" + enumString + "' is invalid.");
                }
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads KK().T(); Pz writes KK().C.
        /// </summary>
        public string OR()
        {
            string result = (string) component.K.KK().T();
            return result;
        }

        public void Pz(string newValue)
        {
            try
            {
                component.K.KK().C(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads K.KJ(); ny writes K.pr.
        /// </summary>
        public string Ov()
        {
            string result = (string) component.K.KJ();
            return result;
        }

        public void ny(string newValue)
        {
            try
            {
                component.K.pr(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads K.v(); K.v(string, string) is a different call, reached through gx.
        /// </summary>
        public string On()
        {
            string result = (string) component.K.v();
            return result;
        }

        public void nP(string newValue)
        {
            try
            {
                component.K.f(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Raw code from K.w(); na writes through K.r, and K.w(string) is a different call reached
        /// through aL.
        /// </summary>
        public int Op()
        {
            int result = component.K.w();
            return result;
        }

        /// <summary>
        /// "VERSION_200" is 3, the code the constructor seeds through r; "VERSION_UNDEFINED" is 0,
        /// and a stored 4 ends as FpB.
        /// </summary>
        public string OY()
        {
            try
            {
                int error = Op();
                switch (error)
                {
                    case 0:
                        return "VERSION_UNDEFINED";
                    case 1:
                        return "VERSION_091";
                    case 2:
                        return "VERSION_092";
                    case 3:
                        return "VERSION_200";
                }
                throw new CodedException("The Enum value '" + error + "' is invalid.");
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void na(int newValue)
        {
            try
            {
                component.K.r(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// For example "VERSION_092" calls na(2); names must match exactly, so "version_092" ends
        /// as FpB.
        /// </summary>
        public void nL(string enumString)
        {
            try
            {
                if (enumString == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (enumString)
                {
                    case "VERSION_UNDEFINED":
                        na(0);
                        break;
                    case "VERSION_091":
                        na(1);
                        break;
                    case "VERSION_092":
                        na(2);
                        break;
                    case "VERSION_200":
                        na(3);
                        break;
                    default:
                        throw new CodedException("The Enum string value '" + enumString + "' is invalid.");
                }
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Passes null to YN; the YN overloads below each build an RSS from whichever arguments
        /// they take.
        /// </summary>
        public void Od()
        {
            try
            {
                component.K.YN(null);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Passes an RSS built with no arguments.
        /// </summary>
        public void OO()
        {
            try
            {
                component.K.YN(new RSS());
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Only the armor flag is given; the RSS constructor decides everything else.
        /// </summary>
        public void nC(bool blnInArmor)
        {
            try
            {
                component.K.YN(new RSS(blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Builds the RSS from a name alone; gU passes the armor flag as well.
        /// </summary>
        public void nm(string name)
        {
            try
            {
                component.K.YN(new RSS(name));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void gU(string name, bool blnInArmor)
        {
            try
            {
                component.K.YN(new RSS(name, blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Clones the array so later writes to the caller's array do not reach what RSS received; a
        /// null array stays null instead of failing in Clone.
        /// </summary>
        public void nB(byte[] bytes)
        {
            try
            {
                component.K.YN(new RSS(bytes != null ? (byte[]) bytes.Clone() : null));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// gY() with no arguments is an unrelated reader of bW().AF().
        /// </summary>
        public void gY(byte[] bytes, bool blnInArmor)
        {
            try
            {
                component.K.YN(new RSS(bytes != null ? (byte[]) bytes.Clone() : null, blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Arguments reach RSS in the order given: encoding mode, fingerprint, public-key password,
        /// private-key password. Q adds the armor flag.
        /// </summary>
        public void P(int encodingMode, string fingerprint, string pubKeyPassword, string privKeyPassword)
        {
            try
            {
                component.K.YN(new RSS(encodingMode, fingerprint, pubKeyPassword, privKeyPassword));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void Q(int encodingMode, string fingerprint, string pubKeyPassword, string privKeyPassword, bool blnInArmor)
        {
            try
            {
                component.K.YN(new RSS(encodingMode, fingerprint, pubKeyPassword, privKeyPassword, blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Like P, but the private key comes as bytes and is cloned first; J adds the armor flag.
        /// </summary>
        public void a(int encodingMode, string fingerprint, string pubKeyPassword, byte[] privKey)
        {
            try
            {
                component.K.YN(new RSS(encodingMode, fingerprint, pubKeyPassword, privKey != null ? (byte[]) privKey.Clone() : null));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void J(int encodingMode, string fingerprint, string pubKeyPassword, byte[] privKey, bool blnInArmor)
        {
            try
            {
                component.K.YN(new RSS(encodingMode, fingerprint, pubKeyPassword, privKey != null ? (byte[]) privKey.Clone() : null, blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Here the public key is bytes and the fingerprint comes last, after the private-key
        /// password; RSS receives them in that order, and i adds the armor flag.
        /// </summary>
        public void L(int encodingMode, byte[] pubKey, string privKeyPassword, string fingerprint)
        {
            try
            {
                component.K.YN(new RSS(encodingMode, pubKey != null ? (byte[]) pubKey.Clone() : null, privKeyPassword, fingerprint));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// This i installs an RSS through YN; K.i() is a different member, the list behind the RwE
        /// helpers.
        /// </summary>
        public void i(int encodingMode, byte[] pubKey, string privKeyPassword, string fingerprint, bool blnInArmor)
        {
            try
            {
                component.K.YN(new RSS(encodingMode, pubKey != null ? (byte[]) pubKey.Clone() : null, privKeyPassword, fingerprint, blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Both arrays are cloned independently, and either may be null; v adds the armor flag.
        /// </summary>
        public void C(int encodingMode, byte[] pubKey, string pubKeyPassword, byte[] privKey)
        {
            try
            {
                component.K.YN(new RSS(encodingMode, pubKey != null ? (byte[]) pubKey.Clone() : null, pubKeyPassword, privKey != null ? (byte[]) privKey.Clone() : null));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Five-argument form of C with the armor flag last; v() and v(string, string) are
        /// unrelated.
        /// </summary>
        public void v(int encodingMode, byte[] pubKey, string pubKeyPassword, byte[] privKey, bool blnInArmor)
        {
            try
            {
                component.K.YN(new RSS(encodingMode, pubKey != null ? (byte[]) pubKey.Clone() : null, pubKeyPassword, privKey != null ? (byte[]) privKey.Clone() : null, blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads mT().DH(); mT() is fetched again on each call, like N() and mN().
        /// </summary>
        public string OF()
        {
            string result = (string) component.K.mT().DH();
            return result;
        }

        /// <summary>
        /// Returns the array from mT().S() with no Clone of its own, unlike Uy, which clones on the
        /// way in.
        /// </summary>
        public byte[] Ot()
        {
            byte[] result = (byte[]) component.K.mT().S();
            return result;
        }

        /// <summary>
        /// Clones keyData before handing it to mT().a, the same setter that L(byte[], int, int) and
        /// UP feed.
        /// </summary>
        public void Uy(byte[] keyData)
        {
            try
            {
                component.K.mT().a(keyData != null ? (byte[]) keyData.Clone() : null);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// TextByteUtil.S receives the whole array plus offset and length. For example, offset 4 with length
        /// 10 selects bytes 4 to 13.
        /// </summary>
        public void L(byte[] bytes, int offset, int length)
        {
            try
            {
                component.K.mT().a(TextByteUtil.S(bytes, offset, length));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// The string is converted by TextByteUtil.HP before being stored through the same setter a() that
        /// takes raw bytes.
        /// </summary>
        public void UP(string pubkey)
        {
            try
            {
                component.K.mT().a(TextByteUtil.HP(pubkey));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string Og()
        {
            string result = (string) component.K.mT().DR();
            return result;
        }

        public string OA()
        {
            string result = (string) component.K.mT().Dw();
            return result;
        }

        /// <summary>
        /// Writes mT().r; the readers Og and OA beside it use DR() and Dw().
        /// </summary>
        public void Ua(string newValue)
        {
            try
            {
                component.K.mT().r(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string Oj()
        {
            string result = (string) component.K.mT().Ac();
            return result;
        }

        public string OI()
        {
            string result = (string) component.K.mT().DP();
            return result;
        }

        public string OM()
        {
            string result = (string) component.K.mT().DI();
            return result;
        }

        public bool Ob()
        {
            bool result = component.K.mT().Do();
            return result;
        }

        public string Oc()
        {
            string result = (string) component.K.mT().Dn();
            return result;
        }

        public string Ol()
        {
            string result = (string) component.K.mT().Dl();
            return result;
        }

        public string Oh()
        {
            string result = (string) component.K.mT().Dz();
            return result;
        }

        public void UL(string newValue)
        {
            try
            {
                component.K.mT().L(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads the int mT().AF(); the wrapper method AF() reads mj().J() instead.
        /// </summary>
        public int Ou()
        {
            int result = component.K.mT().AF();
            return result;
        }

        public string Ok()
        {
            string result = (string) component.K.mT().AD();
            return result;
        }

        public string OX()
        {
            string result = (string) component.K.mT().AA();
            return result;
        }

        /// <summary>
        /// Reads mT().J(); its writers UC, f(byte[], int, int) and Um all go through mT().O rather
        /// than J.
        /// </summary>
        public byte[] Ow()
        {
            byte[] result = (byte[]) component.K.mT().J();
            return result;
        }

        /// <summary>
        /// Clones the whole array; f and Um feed the same O setter from a slice or a string.
        /// </summary>
        public void UC(byte[] newValue)
        {
            try
            {
                component.K.mT().O(newValue != null ? (byte[]) newValue.Clone() : null);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// The slice from TextByteUtil.S goes to mT().O, not to the a setter that L(byte[], int,
        /// int) uses.
        /// </summary>
        public void f(byte[] bytes, int offset, int length)
        {
            try
            {
                component.K.mT().O(TextByteUtil.S(bytes, offset, length));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// The string goes through TextByteUtil.HP as in UP, but lands in mT().O.
        /// </summary>
        public void Um(string pubkey)
        {
            try
            {
                component.K.mT().O(TextByteUtil.HP(pubkey));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads mT().P(); UB writes mT().g.
        /// </summary>
        public string OQ()
        {
            string result = (string) component.K.mT().P();
            return result;
        }

        public void UB(string newValue)
        {
            try
            {
                component.K.mT().g(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Raw code from mT().Q(); Os() names it and qy writes through mT().H.
        /// </summary>
        public int OE()
        {
            int result = component.K.mT().Q();
            return result;
        }

        /// <summary>
        /// Eighteen names for codes 0 to 17; gA() and AA() repeat this table for bW() and mj(). For
        /// example 14 reads back as "PPKFILE", and 18 ends as FpB.
        /// </summary>
        public string Os()
        {
            try
            {
                int error = OE();
                switch (error)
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
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                }
                throw new CodedException("The Enum value '" + error + "' is invalid.");
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// No range check; qP only passes 0 to 17.
        /// </summary>
        public void qy(int newValue)
        {
            try
            {
                component.K.mT().H(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Each name maps to the code Os() returns it for, for example "SSHPUBLIC_KEY_FILE" to 13,
        /// so a round trip keeps the value; editing one of the three table pairs without the others
        /// breaks that.
        /// </summary>
        public void qP(string enumString)
        {
            try
            {
                if (enumString == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (enumString)
                {
                    case "USER":
                        qy(0);
                        break;
                    case "MACHINE":
                        qy(1);
                        break;
                    case "PFXFILE":
                        qy(2);
                        break;
                    case "PFXBLOB":
                        qy(3);
                        break;
                    case "JKSFILE":
                        qy(4);
                        break;
                    case "JKSBLOB":
                        qy(5);
                        break;
                    case "PEMKEY_FILE":
                        qy(6);
                        break;
                    case "PEMKEY_BLOB":
                        qy(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        qy(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        qy(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        qy(10);
                        break;
                    case "P7BFILE":
                        qy(11);
                        break;
                    case "P7BBLOB":
                        qy(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        qy(13);
                        break;
                    case "PPKFILE":
                        qy(14);
                        break;
                    case "PPKBLOB":
                        qy(15);
                        break;
                    case "XMLFILE":
                        qy(16);
                        break;
                    case "XMLBLOB":
                        qy(17);
                        break;
                    default:
                        throw new CodedException("The Enum string value '" + enumString + "' is invalid.");
                }
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads mT().DG(); qa writes mT().J(string), while Ow reads mT().J() as bytes.
        /// </summary>
        public string Oz()
        {
            string result = (string) component.K.mT().DG();
            return result;
        }

        public void qa(string newValue)
        {
            try
            {
                component.K.mT().J(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string Fv()
        {
            string result = (string) component.K.mT().Du();
            return result;
        }

        public string FO()
        {
            string result = (string) component.K.mT().Au();
            return result;
        }

        public string Fg()
        {
            string result = (string) component.K.mT().AX();
            return result;
        }

        public string Fu()
        {
            string result = (string) component.K.mT().Ae();
            return result;
        }

        public string FX()
        {
            string result = (string) component.K.mT().AK();
            return result;
        }

        /// <summary>
        /// Writes mT().Z; the readers FO to FX beside it use Au(), AX(), Ae() and AK().
        /// </summary>
        public void qL(string newValue)
        {
            try
            {
                component.K.mT().Z(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads the int mT().Aw(); qC writes mT().HK.
        /// </summary>
        public int Fw()
        {
            int result = component.K.mT().Aw();
            return result;
        }

        public void qC(int newValue)
        {
            try
            {
                component.K.mT().HK(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string FQ()
        {
            string result = (string) component.K.mT().Ay();
            return result;
        }

        /// <summary>
        /// Starts the dW overloads, which mirror the YN ones argument for argument under other
        /// names: FE/Od, tv/OO, qm/nC, qB/nm, gR/gU, ty/nB, gf/gY, m/P, L/Q, B/a, O/J, yx/L, S/i,
        /// yy/C and a/v. The names L and a occur on both sides with different argument lists, so
        /// the overload chosen decides whether YN or dW is called.
        /// </summary>
        public void FE()
        {
            try
            {
                component.K.dW(null);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void tv()
        {
            try
            {
                component.K.dW(new RSS());
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void qm(bool blnInArmor)
        {
            try
            {
                component.K.dW(new RSS(blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void qB(string name)
        {
            try
            {
                component.K.dW(new RSS(name));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void gR(string name, bool blnInArmor)
        {
            try
            {
                component.K.dW(new RSS(name, blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Same cloning as nB, but the RSS goes to dW.
        /// </summary>
        public void ty(byte[] bytes)
        {
            try
            {
                component.K.dW(new RSS(bytes != null ? (byte[]) bytes.Clone() : null));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void gf(byte[] bytes, bool blnInArmor)
        {
            try
            {
                component.K.dW(new RSS(bytes != null ? (byte[]) bytes.Clone() : null, blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void m(int encodingMode, string fingerprint, string pubKeyPassword, string privKeyPassword)
        {
            try
            {
                component.K.dW(new RSS(encodingMode, fingerprint, pubKeyPassword, privKeyPassword));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Five arguments with string keys go to dW; the four-argument L with a byte-array public
        /// key goes to YN.
        /// </summary>
        public void L(int encodingMode, string fingerprint, string pubKeyPassword, string privKeyPassword, bool blnInArmor)
        {
            try
            {
                component.K.dW(new RSS(encodingMode, fingerprint, pubKeyPassword, privKeyPassword, blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void B(int encodingMode, string fingerprint, string pubKeyPassword, byte[] privKey)
        {
            try
            {
                component.K.dW(new RSS(encodingMode, fingerprint, pubKeyPassword, privKey != null ? (byte[]) privKey.Clone() : null));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void O(int encodingMode, string fingerprint, string pubKeyPassword, byte[] privKey, bool blnInArmor)
        {
            try
            {
                component.K.dW(new RSS(encodingMode, fingerprint, pubKeyPassword, privKey != null ? (byte[]) privKey.Clone() : null, blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void yx(int encodingMode, byte[] pubKey, string privKeyPassword, string fingerprint)
        {
            try
            {
                component.K.dW(new RSS(encodingMode, pubKey != null ? (byte[]) pubKey.Clone() : null, privKeyPassword, fingerprint));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void S(int encodingMode, byte[] pubKey, string privKeyPassword, string fingerprint, bool blnInArmor)
        {
            try
            {
                component.K.dW(new RSS(encodingMode, pubKey != null ? (byte[]) pubKey.Clone() : null, privKeyPassword, fingerprint, blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void yy(int encodingMode, byte[] pubKey, string pubKeyPassword, byte[] privKey)
        {
            try
            {
                component.K.dW(new RSS(encodingMode, pubKey != null ? (byte[]) pubKey.Clone() : null, pubKeyPassword, privKey != null ? (byte[]) privKey.Clone() : null));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// With a byte-array public key and the armor flag this goes to dW, whereas a(int, string,
        /// string, byte[]) goes to YN.
        /// </summary>
        public void a(int encodingMode, byte[] pubKey, string pubKeyPassword, byte[] privKey, bool blnInArmor)
        {
            try
            {
                component.K.dW(new RSS(encodingMode, pubKey != null ? (byte[]) pubKey.Clone() : null, pubKeyPassword, privKey != null ? (byte[]) privKey.Clone() : null, blnInArmor));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Starts the bW() accessors, which repeat the mT() set member for member; for example tg,
        /// like Ot, reads S(), and tP, like Uy, clones into a().
        /// </summary>
        public string tO()
        {
            string result = (string) component.K.bW().DH();
            return result;
        }

        public byte[] tg()
        {
            byte[] result = (byte[]) component.K.bW().S();
            return result;
        }

        public void tP(byte[] keyData)
        {
            try
            {
                component.K.bW().a(keyData != null ? (byte[]) keyData.Clone() : null);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Slice into bW().a. K(int, string) is unrelated and writes an RwE in i().
        /// </summary>
        public void K(byte[] bytes, int offset, int length)
        {
            try
            {
                component.K.bW().a(TextByteUtil.S(bytes, offset, length));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void ta(string pubkey)
        {
            try
            {
                component.K.bW().a(TextByteUtil.HP(pubkey));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string tu()
        {
            string result = (string) component.K.bW().DR();
            return result;
        }

        public string tX()
        {
            string result = (string) component.K.bW().Dw();
            return result;
        }

        public void tL(string newValue)
        {
            try
            {
                component.K.bW().r(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string tw()
        {
            string result = (string) component.K.bW().Ac();
            return result;
        }

        public string tQ()
        {
            string result = (string) component.K.bW().DP();
            return result;
        }

        public string tE()
        {
            string result = (string) component.K.bW().DI();
            return result;
        }

        /// <summary>
        /// Reads the bool bW().Do(); gR(string, bool) is unrelated and installs an RSS through dW.
        /// </summary>
        public bool gR()
        {
            bool result = component.K.bW().Do();
            return result;
        }

        /// <summary>
        /// Reads bW().Dn(); gv(int, string) edits an RwE instead.
        /// </summary>
        public string gv()
        {
            string result = (string) component.K.bW().Dn();
            return result;
        }

        public string gn()
        {
            string result = (string) component.K.bW().Dl();
            return result;
        }

        public string gp()
        {
            string result = (string) component.K.bW().Dz();
            return result;
        }

        public void tC(string newValue)
        {
            try
            {
                component.K.bW().L(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public int gY()
        {
            int result = component.K.bW().AF();
            return result;
        }

        public string gd()
        {
            string result = (string) component.K.bW().AD();
            return result;
        }

        public string gO()
        {
            string result = (string) component.K.bW().AA();
            return result;
        }

        public byte[] gF()
        {
            byte[] result = (byte[]) component.K.bW().J();
            return result;
        }

        public void tm(byte[] newValue)
        {
            try
            {
                component.K.bW().O(newValue != null ? (byte[]) newValue.Clone() : null);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Slice into bW().O, matching what f does for mT().
        /// </summary>
        public void B(byte[] bytes, int offset, int length)
        {
            try
            {
                component.K.bW().O(TextByteUtil.S(bytes, offset, length));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void tB(string pubkey)
        {
            try
            {
                component.K.bW().O(TextByteUtil.HP(pubkey));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads bW().P(); gt(string, string) is unrelated and calls K.y with a keyset and
        /// passphrase.
        /// </summary>
        public string gt()
        {
            string result = (string) component.K.bW().P();
            return result;
        }

        public void Wy(string newValue)
        {
            try
            {
                component.K.bW().g(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Raw code from bW().Q() for gA(); gg(int, string) edits an RwE instead.
        /// </summary>
        public int gg()
        {
            int result = component.K.bW().Q();
            return result;
        }

        /// <summary>
        /// Same eighteen names as Os(), read from bW(); with no arguments it converts, while
        /// gA(int, string) writes an RwE.
        /// </summary>
        public string gA()
        {
            try
            {
                int error = gg();
                switch (error)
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
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                }
                throw new CodedException("The Enum value '" + error + "' is invalid.");
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void WP(int newValue)
        {
            try
            {
                component.K.bW().H(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Mirrors qP, but writes through WP to bW().H.
        /// </summary>
        public void Wa(string enumString)
        {
            try
            {
                if (enumString == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (enumString)
                {
                    case "USER":
                        WP(0);
                        break;
                    case "MACHINE":
                        WP(1);
                        break;
                    case "PFXFILE":
                        WP(2);
                        break;
                    case "PFXBLOB":
                        WP(3);
                        break;
                    case "JKSFILE":
                        WP(4);
                        break;
                    case "JKSBLOB":
                        WP(5);
                        break;
                    case "PEMKEY_FILE":
                        WP(6);
                        break;
                    case "PEMKEY_BLOB":
                        WP(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        WP(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        WP(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        WP(10);
                        break;
                    case "P7BFILE":
                        WP(11);
                        break;
                    case "P7BBLOB":
                        WP(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        WP(13);
                        break;
                    case "PPKFILE":
                        WP(14);
                        break;
                    case "PPKBLOB":
                        WP(15);
                        break;
                    case "XMLFILE":
                        WP(16);
                        break;
                    case "XMLBLOB":
                        WP(17);
                        break;
                    default:
                        throw new CodedException("The Enum string value '" + enumString + "' is invalid.");
                }
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string gj()
        {
            string result = (string) component.K.bW().DG();
            return result;
        }

        public void WL(string newValue)
        {
            try
            {
                component.K.bW().J(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads bW().Du(); gI(int, string) writes an RLj in EE() instead.
        /// </summary>
        public string gI()
        {
            string result = (string) component.K.bW().Du();
            return result;
        }

        public string gM()
        {
            string result = (string) component.K.bW().Au();
            return result;
        }

        public string gb()
        {
            string result = (string) component.K.bW().AX();
            return result;
        }

        public string gc()
        {
            string result = (string) component.K.bW().Ae();
            return result;
        }

        /// <summary>
        /// Reads bW().AK(); gl(string, string) appends a Rag instead.
        /// </summary>
        public string gl()
        {
            string result = (string) component.K.bW().AK();
            return result;
        }

        public void WC(string newValue)
        {
            try
            {
                component.K.bW().Z(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads the int bW().Aw(); gh(int, string) edits an RwE instead.
        /// </summary>
        public int gh()
        {
            int result = component.K.bW().Aw();
            return result;
        }

        /// <summary>
        /// Writes bW().HK; N().Wm, reached through yL, is unrelated.
        /// </summary>
        public void Wm(int newValue)
        {
            try
            {
                component.K.bW().HK(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string gu()
        {
            string result = (string) component.K.bW().Ay();
            return result;
        }

        /// <summary>
        /// Starts the mj() accessors, a third copy of the mT() set, each passing through mj() on
        /// every call.
        /// </summary>
        public string gk()
        {
            string result = (string) component.K.mj().DH();
            return result;
        }

        public byte[] gX()
        {
            byte[] result = (byte[]) component.K.mj().S();
            return result;
        }

        /// <summary>
        /// Clones keyData before mj().a, as Uy and tP do for mT() and bW().
        /// </summary>
        public void WB(byte[] keyData)
        {
            try
            {
                component.K.mj().a(keyData != null ? (byte[]) keyData.Clone() : null);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// u(byte[], int, int) sends a slice to mj().a, while u() with no arguments is the auth
        /// name converter.
        /// </summary>
        public void u(byte[] bytes, int offset, int length)
        {
            try
            {
                component.K.mj().a(TextByteUtil.S(bytes, offset, length));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// The string goes through TextByteUtil.HP into mj().a, as UP does for mT().
        /// </summary>
        public void ax(string pubkey)
        {
            try
            {
                component.K.mj().a(TextByteUtil.HP(pubkey));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string gw()
        {
            string result = (string) component.K.mj().DR();
            return result;
        }

        public string gQ()
        {
            string result = (string) component.K.mj().Dw();
            return result;
        }

        public void ay(string newValue)
        {
            try
            {
                component.K.mj().r(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string gE()
        {
            string result = (string) component.K.mj().Ac();
            return result;
        }

        public string gs()
        {
            string result = (string) component.K.mj().DP();
            return result;
        }

        public string gz()
        {
            string result = (string) component.K.mj().DI();
            return result;
        }

        public bool AR()
        {
            bool result = component.K.mj().Do();
            return result;
        }

        public string Av()
        {
            string result = (string) component.K.mj().Dn();
            return result;
        }

        public string An()
        {
            string result = (string) component.K.mj().Dl();
            return result;
        }

        public string Ap()
        {
            string result = (string) component.K.mj().Dz();
            return result;
        }

        public void ak(string newValue)
        {
            try
            {
                component.K.mj().L(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public int AY()
        {
            int result = component.K.mj().AF();
            return result;
        }

        public string Ad()
        {
            string result = (string) component.K.mj().AD();
            return result;
        }

        public string AO()
        {
            string result = (string) component.K.mj().AA();
            return result;
        }

        /// <summary>
        /// Returns mj().J() as bytes; mj().AF() is read by AY, not by this method.
        /// </summary>
        public byte[] AF()
        {
            byte[] result = (byte[]) component.K.mj().J();
            return result;
        }

        public void aF(byte[] newValue)
        {
            try
            {
                component.K.mj().O(newValue != null ? (byte[]) newValue.Clone() : null);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Slice into mj().O; the other a overloads install an RSS or write N().a.
        /// </summary>
        public void a(byte[] bytes, int offset, int length)
        {
            try
            {
                component.K.mj().O(TextByteUtil.S(bytes, offset, length));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void @as(string pubkey)
        {
            try
            {
                component.K.mj().O(TextByteUtil.HP(pubkey));
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string At()
        {
            string result = (string) component.K.mj().P();
            return result;
        }

        public void aP(string newValue)
        {
            try
            {
                component.K.mj().g(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public int Ag()
        {
            int result = component.K.mj().Q();
            return result;
        }

        /// <summary>
        /// Third copy of the eighteen-name table, for mj(); AO is the method that reads mj().AA().
        /// </summary>
        public string AA()
        {
            try
            {
                int error = Ag();
                switch (error)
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
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                }
                throw new CodedException("The Enum value '" + error + "' is invalid.");
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// No range check; aU only passes 0 to 17.
        /// </summary>
        public void an(int newValue)
        {
            try
            {
                component.K.mj().H(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Mirrors qP and Wa, but writes through an to mj().H.
        /// </summary>
        public void aU(string enumString)
        {
            try
            {
                if (enumString == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (enumString)
                {
                    case "USER":
                        an(0);
                        break;
                    case "MACHINE":
                        an(1);
                        break;
                    case "PFXFILE":
                        an(2);
                        break;
                    case "PFXBLOB":
                        an(3);
                        break;
                    case "JKSFILE":
                        an(4);
                        break;
                    case "JKSBLOB":
                        an(5);
                        break;
                    case "PEMKEY_FILE":
                        an(6);
                        break;
                    case "PEMKEY_BLOB":
                        an(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        an(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        an(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        an(10);
                        break;
                    case "P7BFILE":
                        an(11);
                        break;
                    case "P7BBLOB":
                        an(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        an(13);
                        break;
                    case "PPKFILE":
                        an(14);
                        break;
                    case "PPKBLOB":
                        an(15);
                        break;
                    case "XMLFILE":
                        an(16);
                        break;
                    case "XMLBLOB":
                        an(17);
                        break;
                    default:
                        throw new CodedException("The Enum string value '" + enumString + "' is invalid.");
                }
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string Aj()
        {
            string result = (string) component.K.mj().DG();
            return result;
        }

        public void aq(string newValue)
        {
            try
            {
                component.K.mj().J(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string AI()
        {
            string result = (string) component.K.mj().Du();
            return result;
        }

        public string AM()
        {
            string result = (string) component.K.mj().Au();
            return result;
        }

        public string Ab()
        {
            string result = (string) component.K.mj().AX();
            return result;
        }

        /// <summary>
        /// Reads mj().Ae(); mj().Ac() is read by gE.
        /// </summary>
        public string Ac()
        {
            string result = (string) component.K.mj().Ae();
            return result;
        }

        public string Al()
        {
            string result = (string) component.K.mj().AK();
            return result;
        }

        public void at(string newValue)
        {
            try
            {
                component.K.mj().Z(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public int Ah()
        {
            int result = component.K.mj().Aw();
            return result;
        }

        public void aW(int newValue)
        {
            try
            {
                component.K.mj().HK(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads mj().Ay(); mj().Au() is read by AM.
        /// </summary>
        public string Au()
        {
            string result = (string) component.K.mj().Ay();
            return result;
        }

        /// <summary>
        /// Casts K to RdS and reads H(); a failed cast throws InvalidCastException. Its neighbour
        /// aa writes K.de, which the constructor seeds with 60.
        /// </summary>
        public int Ak()
        {
            int result = ((RdS)component.K).H();
            return result;
        }

        public void aa(int newValue)
        {
            try
            {
                component.K.de(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Reads the bytes from K.EI(); mj().AX() is read by Ab instead.
        /// </summary>
        public byte[] AX()
        {
            byte[] result = (byte[]) component.K.EI();
            return result;
        }

        /// <summary>
        /// Reads the long K.Ef(); aj writes K.UE, seeded with 0, and mj().Aw() is read by Ah
        /// instead.
        /// </summary>
        public long Aw()
        {
            long result = component.K.Ef();
            return result;
        }

        public void aj(long newValue)
        {
            try
            {
                component.K.UE(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public string AQ()
        {
            string result = (string) component.K.Eb();
            return result;
        }

        /// <summary>
        /// Reads K.Kv(); ao writes K.Ym, seeded with an empty string.
        /// </summary>
        public string AE()
        {
            string result = (string) component.K.Kv();
            return result;
        }

        public void ao(string newValue)
        {
            try
            {
                component.K.Ym(newValue);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Calls K.v with a file and password; E adds a fingerprint and reaches K.y, and gb passes
        /// a certificate file to K.N.
        /// </summary>
        public void gx(string file, string password)
        {
            try
            {
                component.K.v(file, password);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void E(string file, string password, string fingerprint)
        {
            try
            {
                component.K.y(file, password, fingerprint);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void gb(string certFile, string password)
        {
            try
            {
                component.K.N(certFile, password);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// The call goes through a cast to ComponentCore. A failed cast throws InvalidCastException outside
        /// the catch, which only handles CodedException.
        /// </summary>
        public string aR(string filename)
        {
            string result;
            try
            {
                result = (string) ((ComponentCore)component.K).m(filename);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
            return result;
        }

        /// <summary>
        /// Runs K.tP(), taking no input from the wrapper.
        /// </summary>
        public void As()
        {
            try
            {
                component.K.tP();
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Passes the token to K.w(string), a different call from the reader K.w() behind Op.
        /// </summary>
        public void aL(string token)
        {
            try
            {
                component.K.w(token);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// result is assigned inside the try and returned after it, so a CodedException from i
        /// leaves no value and FpB is thrown instead. K.i(string) is distinct from K.i(), the RwE
        /// list.
        /// </summary>
        public string aI(string otp)
        {
            string result;
            try
            {
                result = (string) component.K.i(otp);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
            return result;
        }

        public void aG(string remoteFile)
        {
            try
            {
                component.K.B(remoteFile);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void Az()
        {
            try
            {
                component.K.bx();
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Returns what K.dX(key) gives, cast to string; dX() on the wrapper is an unrelated KK()
        /// reader.
        /// </summary>
        public string ah(string key)
        {
            string result;
            try
            {
                result = (string) component.K.dX(key);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
            return result;
        }

        public void aC(string userData)
        {
            try
            {
                component.K.H(userData);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// ad, ae and aV each pass an XML string unchanged to dm, dL and dS respectively.
        /// </summary>
        public void ad(string xml)
        {
            try
            {
                component.K.dm(xml);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void ae(string xml)
        {
            try
            {
                component.K.dL(xml);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void jv()
        {
            try
            {
                component.K.bp();
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Passes keyset and passphrase to K.y(string, string), a different overload from the
        /// three-argument K.y behind E.
        /// </summary>
        public void gt(string keyset, string xmlPassphrase)
        {
            try
            {
                component.K.y(keyset, xmlPassphrase);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        public void aV(string xml)
        {
            try
            {
                component.K.dS(xml);
            }
            catch (CodedException em)
            {
                CodedException inner = em;
                throw new FpB(inner);
            }
        }

        /// <summary>
        /// Relays the code and description unchanged; with no listener the callback is dropped. All
        /// sixteen relays follow this pattern, each with its own listener member.
        /// </summary>
        public virtual void UY(int code, string description)
        {
            if (this.listener != null)
            {
                this.listener.dq(code, description);
            }
        }

        /// <summary>
        /// Argument order is kept: text, code, detail go to kd as received, whereas IV passes the
        /// code first to kj.
        /// </summary>
        public virtual void IM(string text, int code, string detail)
        {
            if (this.listener != null)
            {
                this.listener.kd(text, code, detail);
            }
        }

        public virtual void Uk(int code, string description)
        {
            if (this.listener != null)
            {
                this.listener.dG(code, description);
            }
        }

        public virtual void Mb(int value)
        {
            if (this.listener != null)
            {
                this.listener.lln(value);
            }
        }

        public virtual void UW(int code, string description)
        {
            if (this.listener != null)
            {
                this.listener.dd(code, description);
            }
        }

        public virtual void Ut(string name, string value)
        {
            if (this.listener != null)
            {
                this.listener.dj(name, value);
            }
        }

        public virtual void IV(int code, string text, string detail)
        {
            if (this.listener != null)
            {
                this.listener.kj(code, text, detail);
            }
        }

        public virtual void Up(string name, string value)
        {
            if (this.listener != null)
            {
                this.listener.db(name, value);
            }
        }

        /// <summary>
        /// All ten values, the kind and nine strings, reach k in the same order.
        /// </summary>
        public virtual void Y(int kind, string text1, string text2, string text3, string text4, string text5, string text6, string text7, string text8, string text9)
        {
            if (this.listener != null)
            {
                this.listener.k(kind, text1, text2, text3, text4, text5, text6, text7, text8, text9);
            }
        }

        /// <summary>
        /// The flags array is passed on as the same object, so any element the listener changes is
        /// visible to the code that called UU.
        /// </summary>
        public virtual void UU(string text, bool[] flags)
        {
            if (this.listener != null)
            {
                this.listener.ds(text, flags);
            }
        }

        public virtual void q(string text1, string text2, string text3, string text4, string text5, bool flag)
        {
            if (this.listener != null)
            {
                this.listener.lt(text1, text2, text3, text4, text5, flag);
            }
        }

        /// <summary>
        /// data and flags are passed as the same objects, not copies, so listener writes to either
        /// array are seen by the caller.
        /// </summary>
        public virtual void j(byte[] data, string text1, string text2, string text3, bool[] flags)
        {
            if (this.listener != null)
            {
                this.listener.xn(data, text1, text2, text3, flags);
            }
        }

        public virtual void nU(string text)
        {
            if (this.listener != null)
            {
                this.listener.llo(text);
            }
        }

        public virtual void Mj(int value)
        {
            if (this.listener != null)
            {
                this.listener.llq(value);
            }
        }

        /// <summary>
        /// Same argument order as IM, forwarded to kb instead of kd.
        /// </summary>
        public virtual void IF(string text, int code, string detail)
        {
            if (this.listener != null)
            {
                this.listener.kb(text, code, detail);
            }
        }

        /// <summary>
        /// The long amount and the data array pass through as received; the array is not copied.
        /// </summary>
        public virtual void xk(int kind, long amount, int progress, byte[] data)
        {
            if (this.listener != null)
            {
                this.listener.es(kind, amount, progress, data);
            }
        }
    }
}

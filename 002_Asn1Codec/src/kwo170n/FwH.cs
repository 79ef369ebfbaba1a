/*
 * Exposes one component, held in core.x, through many small methods, and passes three callback
 * methods on to an optional Fwv target. The constructor stores the target, creates the component
 * with this object as both arguments, and then applies default settings. Most of the other methods
 * either set or read one value or run one action on the component. The same group of per-item
 * getters and setters is repeated for four sources: the objects returned by core.x.N() and
 * core.x.H(), and the items at an index in the lists from core.x.tS() and core.x.tO(). Dispose
 * releases the component and sets core.x to null. After that, any method that reaches core.x
 * fails.
 */
namespace kwo170n
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Wraps the component held in core.x. Almost every setter and action catches CodedException and rethrows
    /// it wrapped in FpO, so callers only need to handle FpO. Plain getters and the indexed list
    /// accessors are not wrapped, so any exception they throw reaches the caller unchanged.
    /// </summary>
    internal class FwH : Fdp, IDisposable
    {
        /// <summary>
        /// Receives the calls made to YI, YR and nW. While it is null, those calls have no effect.
        /// The constructor sets it, and v(Fwv) replaces it.
        /// </summary>
        private Fwv eventTarget;
        /// <summary>
        /// Holder whose x field is the component that nearly every method here calls. x stays null
        /// if creating the component throws CodedException in the constructor, and it is set back
        /// to null by Dispose.
        /// </summary>
        private ala core = new ala();

        /// <summary>
        /// Builds the object with no callback target. Calls to YI, YR and nW do nothing until
        /// v(Fwv) sets a target.
        /// </summary>
        public FwH() : this(null)
        {
        }

        public FwH(Fwv b)
        {
            this.core.x = null;
            this.eventTarget = null;
            // The target is assigned before the component is created and given this object. It is
            // therefore already in place for any call that reaches YI, YR or nW while the defaults
            // below are applied.
            this.eventTarget = b;
            // The defaults are applied in this order right after the component is created. If any
            // step throws CodedException, the exception is swallowed, so the object is still built and the
            // later defaults are not applied.
            try
            {
                // If this line throws CodedException, core.x stays null. Every later wrapper call
                // then fails with NullReferenceException when it reaches core.x, not with FpO.
                this.core.x = new FdT(this, this);
                this.core.x.ft(true);
                this.core.x.fP("3DES");
                this.core.x.fW(true);
                this.core.x.fh(false);
                this.core.x.PW("");
                this.core.x.PD(new byte[0]);
                this.core.x.fY("");
                this.core.x.Ph("");
                // This default sets the same value that wm(string) passes through fr, so a caller
                // can change it later with wm.
                this.core.x.fr("SHA256");
            }
            catch (CodedException)
            {
            }
        }

        /// <summary>
        /// A second call does nothing, because core.x is checked for null first. YI, YR, nW and
        /// v(Fwv) still work after disposal because they only use eventTarget. Every other method
        /// dereferences the null core.x.
        /// </summary>
        public void Dispose()
        {
            if (this.core.x != null)
            {
                this.core.x.Dispose();
                this.core.x = null;
            }
        }

        /// <summary>
        /// Passes the int and the string to the target's qc unchanged. It is virtual, so a subclass
        /// can replace the forwarding instead of setting a target.
        /// </summary>
        public virtual void YI(int b, string c)
        {
            if (this.eventTarget != null)
            {
                this.eventTarget.qc(b, c);
            }
        }

        /// <summary>
        /// Forwards all three strings, in the same order, to the target's YG. It does nothing when
        /// no target is set.
        /// </summary>
        public virtual void YR(string b, string c, string e)
        {
            if (this.eventTarget != null)
            {
                this.eventTarget.YG(b, c, e);
            }
        }

        /// <summary>
        /// Forwards both strings to the target's qI. The same null check as YI applies.
        /// </summary>
        public virtual void nW(string b, string c)
        {
            if (this.eventTarget != null)
            {
                this.eventTarget.qI(b, c);
            }
        }

        /// <summary>
        /// Can be called at any time, also after Dispose. Passing null stops forwarding and leaves
        /// the component untouched.
        /// </summary>
        public void v(Fwv b)
        {
            this.eventTarget = b;
        }

        public void E()
        {
            try
            {
                // The cast gives the null literal a type, so the call binds to the a overload that
                // takes an RSS. The component receives null where the other methods in this group
                // pass a new RSS.
                this.core.x.a((RSS) null);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// The methods from here to v(int, byte[], string, byte[], bool) each build one RSS from
        /// their arguments and pass it to the same a(RSS) call. They differ only in which RSS
        /// constructor they use.
        /// </summary>
        public void g()
        {
            try
            {
                this.core.x.a(new RSS());
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void P(bool b)
        {
            try
            {
                // The single bool goes to RSS(bool). The same constructor form appears again in vO
                // and Pm, for the tS() list and for Q.
                this.core.x.a(new RSS(b));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void w(string b)
        {
            try
            {
                this.core.x.a(new RSS(b));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void w(string b, bool c)
        {
            try
            {
                this.core.x.a(new RSS(b, c));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Q(byte[] b)
        {
            try
            {
                // The array is cloned before it goes into the RSS. Changes the caller makes to its
                // own array afterwards therefore don't reach the RSS. Null is passed on as null,
                // with no clone.
                this.core.x.a(new RSS((b != null) ? ((byte[])b.Clone()) : null));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Q(byte[] b, bool c)
        {
            try
            {
                this.core.x.a(new RSS((b != null) ? ((byte[])b.Clone()) : null, c));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// This is the four-argument form in which every argument is a string. The overloads after
        /// it replace the second argument, the fourth argument or both with byte arrays, and each
        /// shape also has a variant with a trailing bool.
        /// </summary>
        public void T(int b, string c, string e, string h)
        {
            try
            {
                this.core.x.a(new RSS(b, c, e, h));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Q(int b, string c, string e, string h, bool j)
        {
            try
            {
                this.core.x.a(new RSS(b, c, e, h, j));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void N(int b, string c, string e, byte[] h)
        {
            try
            {
                // Only the byte array argument is cloned. Strings are immutable in .NET, so they
                // need no copy.
                this.core.x.a(new RSS(b, c, e, (h != null) ? ((byte[])h.Clone()) : null));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void J(int b, string c, string e, byte[] h, bool j)
        {
            try
            {
                this.core.x.a(new RSS(b, c, e, (h != null) ? ((byte[])h.Clone()) : null, j));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void H(int b, byte[] c, string e, string h)
        {
            try
            {
                this.core.x.a(new RSS(b, (c != null) ? ((byte[])c.Clone()) : null, e, h));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void i(int b, byte[] c, string e, string h, bool j)
        {
            try
            {
                this.core.x.a(new RSS(b, (c != null) ? ((byte[])c.Clone()) : null, e, h, j));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void B(int b, byte[] c, string e, byte[] h)
        {
            try
            {
                // Each array is checked for null and cloned on its own, so one argument can be
                // null while the other is copied.
                this.core.x.a(new RSS(b, (c != null) ? ((byte[])c.Clone()) : null, e, (h != null) ? ((byte[])h.Clone()) : null));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void v(int b, byte[] c, string e, byte[] h, bool j)
        {
            try
            {
                this.core.x.a(new RSS(b, (c != null) ? ((byte[])c.Clone()) : null, e, (h != null) ? ((byte[])h.Clone()) : null, j));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string S()
        {
            // N() is called again on every get and set in this group, so no reference to the
            // object it returns is kept between calls.
            return this.core.x.N().DH();
        }

        public byte[] v()
        {
            // The as cast gives null, instead of throwing, when the value is not a byte array. No
            // copy is made here, so the caller gets whatever array S() returns.
            return (this.core.x.N().S() as byte[]);
        }

        public void N(byte[] b)
        {
            try
            {
                // This is the first of three ways to feed the same a call on N()'s object: a
                // cloned array, a slice from TextByteUtil.S, or the bytes of a string from
                // TextByteUtil.HP.
                this.core.x.N().a((b != null) ? ((byte[])b.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// TextByteUtil.S gets the buffer, start and count unchanged, so this method does no range checking
        /// of its own. Any range check happens inside TextByteUtil.S.
        /// </summary>
        public void S(byte[] b, int c, int e)
        {
            try
            {
                this.core.x.N().a(TextByteUtil.S(b, c, e));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// The string is turned into bytes by TextByteUtil.HP before it is stored. The stored value is the
        /// bytes, not the text.
        /// </summary>
        public void i(string b)
        {
            try
            {
                this.core.x.N().a(TextByteUtil.HP(b));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string L()
        {
            // Like every string getter here, it uses an as cast. A value that is not a string
            // comes back as null and not as an exception.
            return (this.core.x.N().DR() as string);
        }

        public string H()
        {
            return (this.core.x.N().Dw() as string);
        }

        public void f(string b)
        {
            try
            {
                // The string is passed on unchanged, and no null check is made here. Any check on
                // the value happens inside r.
                this.core.x.N().r(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string T()
        {
            return (this.core.x.N().Ac() as string);
        }

        public string w()
        {
            return (this.core.x.N().DP() as string);
        }

        public string a()
        {
            return (this.core.x.N().DI() as string);
        }

        /// <summary>
        /// The name Q also belongs to three setters above that pass an RSS to a. This overload
        /// takes no arguments and only reads Do on N()'s object.
        /// </summary>
        public bool Q()
        {
            return this.core.x.N().Do();
        }

        public string B()
        {
            return (this.core.x.N().Dn() as string);
        }

        public string O()
        {
            return (this.core.x.N().Dl() as string);
        }

        public string X()
        {
            return (this.core.x.N().Dz() as string);
        }

        public void K(string b)
        {
            try
            {
                this.core.x.N().L(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// The int is returned as it comes from AF, and no range check or name lookup is done on it
        /// here.
        /// </summary>
        public int C()
        {
            return this.core.x.N().AF();
        }

        public string i()
        {
            return (this.core.x.N().AD() as string);
        }

        public string u()
        {
            return (this.core.x.N().AA() as string);
        }

        /// <summary>
        /// Byte getter for J. Like v(), it casts with as and makes no copy.
        /// </summary>
        public byte[] Z()
        {
            return (this.core.x.N().J() as byte[]);
        }

        public void S(byte[] b)
        {
            try
            {
                // These three setters mirror the a setters above (clone, slice and text bytes),
                // but all three go to O on N()'s object.
                this.core.x.N().O((b != null) ? ((byte[])b.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void P(byte[] b, int c, int e)
        {
            try
            {
                // b is the buffer, c the start and e the count. All three go to TextByteUtil.S
                // unchanged.
                this.core.x.N().O(TextByteUtil.S(b, c, e));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void O(string b)
        {
            try
            {
                // The text is turned into bytes by TextByteUtil.HP before it reaches O, so O never
                // sees the string itself.
                this.core.x.N().O(TextByteUtil.HP(b));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string nE()
        {
            return (this.core.x.N().P() as string);
        }

        public void r(string b)
        {
            try
            {
                // Passes the string to g on N()'s object. The getter nE reads P on the same
                // object.
                this.core.x.N().g(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public int ng()
        {
            // Raw number read through Q on N()'s object. nS() turns this kind of number into a
            // name, and m(int) sets it.
            return this.core.x.N().Q();
        }

        /// <summary>
        /// Turns the numeric value from ng() into its name. Only 0 through 0x11 (18 values) have
        /// names. Any other value throws CodedException, which is rethrown as FpO like everything else. For
        /// example, 2 gives "PFXFILE" and 0x10 gives "XMLFILE".
        /// </summary>
        public string nS()
        {
            try
            {
                // ng() is called inside this try, so a CodedException from ng() itself is also
                // wrapped, even though ng() wraps nothing when it is called directly.
                int value = this.ng();
                // Each number from 0 to 17 has exactly one name here. The same numbers and names
                // are in the table in E(string) and again in Rw() and its table.
                switch (value)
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

                    default:
                        // For example, if ng() returns 18, the message is The Enum value '18' is
                        // invalid. It is thrown here and caught just below.
                        throw new CodedException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (CodedException exception)
            {
                // This catch also covers the throw in the default branch above, so an out-of-range
                // number becomes FpO just like a failure inside the component.
                throw new FpO(exception);
            }
        }

        public void m(int b)
        {
            try
            {
                // No range check is made here. Any int, including values outside 0 to 17, is
                // passed to H on N()'s object. If ng() later reports such a value, nS() throws for
                // it.
                this.core.x.N().H(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Does the reverse of nS(). Null is rejected before any lookup. An unknown name ends at
        /// the CodedException at the bottom, which then becomes FpO.
        /// </summary>
        public void E(string b)
        {
            try
            {
                if (b == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }
                // The input goes through ResultColumn.F first. Only a string result is looked up, so any
                // other result type falls through to the invalid-value error.
                object obj2 = ResultColumn.F<string>(b, 648, 'ʵ');
                if (obj2 is string)
                {
                    int num;
                    // The table is built on first use and stored in a static field, so every FwH
                    // instance shares it after that. Its starting capacity of 0x12 (18) equals the
                    // number of entries added.
                    if (StringSwitchTables.krf == null)
                    {
                        StringSwitchTables.krf = new Dictionary<string,int>(0x12) {
                            { "USER", 0 },
                            { "MACHINE", 1 },
                            { "PFXFILE", 2 },
                            { "PFXBLOB", 3 },
                            { "JKSFILE", 4 },
                            { "JKSBLOB", 5 },
                            { "PEMKEY_FILE", 6 },
                            { "PEMKEY_BLOB", 7 },
                            { "PUBLIC_KEY_FILE", 8 },
                            { "PUBLIC_KEY_BLOB", 9 },
                            { "SSHPUBLIC_KEY_BLOB", 10 },
                            { "P7BFILE", 11 },
                            { "P7BBLOB", 12 },
                            { "SSHPUBLIC_KEY_FILE", 13 },
                            { "PPKFILE", 14 },
                            { "PPKBLOB", 15 },
                            { "XMLFILE", 0x10 },
                            { "XMLBLOB", 0x11 }
                        };
                    }
                    // TryGetValue uses the dictionary's default string comparer, which compares
                    // ordinally and is case-sensitive. A lower-case name therefore misses unless
                    // ResultColumn.F has already changed its case.
                    if (StringSwitchTables.krf.TryGetValue((string) obj2, out num))
                    {
                        // Every case calls m with the same number it matched, so a hit works as
                        // m(num). For example, JKSBLOB gives 5, and m(5) passes 5 to H on N()'s
                        // object.
                        switch (num)
                        {
                            case 0:
                                this.m(0);
                                // Returning here skips the throw at the end. Only input that is
                                // not a string, or a name that is not in the table, reaches that
                                // throw.
                                return;

                            case 1:
                                this.m(1);
                                return;

                            case 2:
                                this.m(2);
                                return;

                            case 3:
                                this.m(3);
                                return;

                            case 4:
                                this.m(4);
                                return;

                            case 5:
                                this.m(5);
                                return;

                            case 6:
                                this.m(6);
                                return;

                            case 7:
                                this.m(7);
                                return;

                            case 8:
                                this.m(8);
                                return;

                            case 9:
                                this.m(9);
                                return;

                            case 10:
                                this.m(10);
                                return;

                            case 11:
                                this.m(11);
                                return;

                            case 12:
                                this.m(12);
                                return;

                            case 13:
                                this.m(13);
                                return;

                            case 14:
                                this.m(14);
                                return;

                            case 15:
                                this.m(15);
                                return;

                            case 0x10:
                                this.m(0x10);
                                return;

                            case 0x11:
                                this.m(0x11);
                                return;
                        }
                    }
                }
                // The message quotes the original input b, not the result of ResultColumn.F. That
                // matters if F returns a different string from the one it was given.
                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            }
            catch (CodedException exception)
            {
                // Wraps both the null-input error and the invalid-name error thrown above, so the
                // caller sees FpO for either one.
                throw new FpO(exception);
            }
        }

        public string nv()
        {
            return (this.core.x.N().DG() as string);
        }

        public void J(string b)
        {
            try
            {
                // Passes the string to J on N()'s object. The getter nv reads DG on the same
                // object.
                this.core.x.N().J(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string nL()
        {
            return (this.core.x.N().Du() as string);
        }

        public string nH()
        {
            return (this.core.x.N().Au() as string);
        }

        public string nT()
        {
            return (this.core.x.N().AX() as string);
        }

        public string nw()
        {
            return (this.core.x.N().Ae() as string);
        }

        public string na()
        {
            return (this.core.x.N().AK() as string);
        }

        public void B(string b)
        {
            try
            {
                // Passes the string to Z on N()'s object with no check here.
                this.core.x.N().Z(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public int nQ()
        {
            return this.core.x.N().Aw();
        }

        public void Z(int b)
        {
            try
            {
                // Any int goes to HK on N()'s object. nQ() reads the related number through Aw.
                this.core.x.N().HK(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string nB()
        {
            return (this.core.x.N().Ay() as string);
        }

        public bool nO()
        {
            // A plain getter with no try. A CodedException from S() is not wrapped.
            return this.core.x.S();
        }

        public void vt(bool b)
        {
            try
            {
                // Sets the flag through ft. The constructor sets it to true through the same
                // method.
                this.core.x.ft(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string nX()
        {
            return (this.core.x.tu() as string);
        }

        public void vv(string b)
        {
            try
            {
                // Passes the name to fP. The constructor's default goes through this same setter.
                this.core.x.fP(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public bool nC()
        {
            return this.core.x.tB();
        }

        public void vP(bool b)
        {
            try
            {
                // Passes the flag to fW. The constructor sets true through the same method.
                this.core.x.fW(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public bool ni()
        {
            return this.core.x.tP();
        }

        public void vU(bool b)
        {
            try
            {
                // Passes the flag to fh. The constructor sets false through the same method.
                this.core.x.fh(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string nu()
        {
            return (this.core.x.BC() as string);
        }

        public void vw(string b)
        {
            try
            {
                // Passes the string to PW. The constructor sets an empty string through the same
                // method.
                this.core.x.PW(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public byte[] nZ()
        {
            return (this.core.x.BH() as byte[]);
        }

        public void vQ(byte[] b)
        {
            try
            {
                // PD is also reached by B(byte[], int, int) with a slice and by vd(string) with
                // converted text. The constructor sets an empty array through PD.
                this.core.x.PD(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void B(byte[] b, int c, int e)
        {
            try
            {
                // Same slice rule as S(byte[], int, int): b, c and e go to TextByteUtil.S
                // unchanged, and the result goes to PD.
                this.core.x.PD(TextByteUtil.S(b, c, e));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void vd(string b)
        {
            try
            {
                // The string becomes bytes through Rij.T, with the component's bl() as the second
                // argument. bl() is read again on every call, not stored here. Rij.B with the same
                // bl() argument is used in the other direction by vc, Pi, Um and wi.
                this.core.x.PD(Rij.T(b, this.core.x.bl()));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void vh(int b)
        {
            // Removes by position with no try block. Any error the list raises for a bad index
            // reaches the caller unwrapped.
            this.core.x.tK().RemoveAt(b);
        }

        public void Ek()
        {
            this.core.x.tK().Clear();
        }

        public void En()
        {
            // Adds an RLj built with no arguments. C(string, string) below adds one built from two
            // strings.
            this.core.x.tK().Add(new RLj());
        }

        public void C(string b, string c)
        {
            this.core.x.tK().Add(new RLj(b, c));
        }

        public int EE()
        {
            // The count of the same tK() list that vN, N(int, string), vi and u(int, string) index
            // into.
            return this.core.x.tK().Count;
        }

        public string vN(int b)
        {
            // The item is cast to RLj. An item of another type fails the cast with
            // InvalidCastException, which is not wrapped.
            return ((RLj) this.core.x.tK()[b]).T();
        }

        /// <summary>
        /// Only CodedException from the element's setter is wrapped. A bad index or a failed cast escapes
        /// unwrapped.
        /// </summary>
        public void N(int b, string c)
        {
            try
            {
                ((RLj) this.core.x.tK()[b]).T(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string vi(int b)
        {
            // Reads v() of the RLj at index b. The matching setter is u(int, string), which calls
            // f.
            return ((RLj) this.core.x.tK()[b]).v();
        }

        public void u(int b, string c)
        {
            try
            {
                ((RLj) this.core.x.tK()[b]).f(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string ER()
        {
            return (this.core.x.ty() as string);
        }

        public void vl(string b)
        {
            try
            {
                // Passes the string to fY. The constructor sets an empty string through the same
                // method.
                this.core.x.fY(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string EF()
        {
            return (this.core.x.tf() as string);
        }

        public void vf(string b)
        {
            try
            {
                // Passes the string to fD. Unlike fY and Ph, this setter is not called in the
                // constructor.
                this.core.x.fD(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public bool Eg()
        {
            // Eg and Ed are plain bool reads from the component. This class has no setter that
            // calls the same component member as either of them.
            return this.core.x.tH();
        }

        public bool Ed()
        {
            return this.core.x.tC();
        }

        public string ES()
        {
            return (this.core.x.Bw() as string);
        }

        public void vK(string b)
        {
            try
            {
                // Passes the string to Ph. The constructor sets an empty string through the same
                // method.
                this.core.x.Ph(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public byte[] Ev()
        {
            return (this.core.x.BJ() as byte[]);
        }

        public int EL()
        {
            // This class offers only a count and per-index access for ta(). It has no add, remove
            // or clear for that list, unlike tK() and tS().
            return this.core.x.ta().Count;
        }

        public string vY(int b)
        {
            // The same RLj access as vN, but on the ta() list. The cast and indexing rules are the
            // same.
            return (((RLj) this.core.x.ta()[b]).T() as string);
        }

        public void K(int b, string c)
        {
            try
            {
                ((RLj) this.core.x.ta()[b]).T(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string vS(int b)
        {
            return (((RLj) this.core.x.ta()[b]).v() as string);
        }

        public void a(int b, string c)
        {
            try
            {
                ((RLj) this.core.x.ta()[b]).f(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string EH()
        {
            return (this.core.x.tN() as string);
        }

        public void vG(int b)
        {
            // tS() gets the full set of list edits: remove by index, clear, and one add for each
            // RSS constructor form used by the a(RSS) setters.
            this.core.x.tS().RemoveAt(b);
        }

        public void Ep()
        {
            this.core.x.tS().Clear();
        }

        public void ET()
        {
            // Unlike the a(RSS) and Q(RSS) setters, these add methods have no try block. A
            // CodedException from an RSS constructor or from Add reaches the caller as it is, not
            // as FpO.
            this.core.x.tS().Add(new RSS());
        }

        public void vO(bool b)
        {
            this.core.x.tS().Add(new RSS(b));
        }

        public void vA(string b)
        {
            this.core.x.tS().Add(new RSS(b));
        }

        public void D(string b, bool c)
        {
            this.core.x.tS().Add(new RSS(b, c));
        }

        public void vr(byte[] b)
        {
            // The array is cloned before the RSS is built, so the item added does not share the
            // caller's array. Null stays null.
            this.core.x.tS().Add(new RSS((b != null) ? ((byte[])b.Clone()) : null));
        }

        /// <summary>
        /// The name E is also used by E() and E(string) above, which do unrelated things. The
        /// argument types alone decide which one runs.
        /// </summary>
        public void E(byte[] b, bool c)
        {
            this.core.x.tS().Add(new RSS((b != null) ? ((byte[])b.Clone()) : null, c));
        }

        public void O(int b, string c, string e, string h)
        {
            this.core.x.tS().Add(new RSS(b, c, e, h));
        }

        public void L(int b, string c, string e, string h, bool j)
        {
            this.core.x.tS().Add(new RSS(b, c, e, h, j));
        }

        public void E(int b, string c, string e, byte[] h)
        {
            this.core.x.tS().Add(new RSS(b, c, e, (h != null) ? ((byte[])h.Clone()) : null));
        }

        public void O(int b, string c, string e, byte[] h, bool j)
        {
            this.core.x.tS().Add(new RSS(b, c, e, (h != null) ? ((byte[])h.Clone()) : null, j));
        }

        public void S(int b, byte[] c, string e, string h)
        {
            this.core.x.tS().Add(new RSS(b, (c != null) ? ((byte[])c.Clone()) : null, e, h));
        }

        public void S(int b, byte[] c, string e, string h, bool j)
        {
            this.core.x.tS().Add(new RSS(b, (c != null) ? ((byte[])c.Clone()) : null, e, h, j));
        }

        public void K(int b, byte[] c, string e, byte[] h)
        {
            // Both arrays are cloned, each with its own null check, as in B(int, byte[], string,
            // byte[]) above.
            this.core.x.tS().Add(new RSS(b, (c != null) ? ((byte[])c.Clone()) : null, e, (h != null) ? ((byte[])h.Clone()) : null));
        }

        public void a(int b, byte[] c, string e, byte[] h, bool j)
        {
            this.core.x.tS().Add(new RSS(b, (c != null) ? ((byte[])c.Clone()) : null, e, (h != null) ? ((byte[])h.Clone()) : null, j));
        }

        public int Ej()
        {
            return this.core.x.tS().Count;
        }

        public string vx(int b)
        {
            // The per-item getters and setters for tS() from here on use the same members as the
            // N() group, but on the RSS at index b.
            return (((RSS) this.core.x.tS()[b]).DH() as string);
        }

        public byte[] vm(int b)
        {
            return (((RSS) this.core.x.tS()[b]).S() as byte[]);
        }

        public string vc(int b)
        {
            try
            {
                // The conversion through Rij.B runs inside the try. That is why this getter is
                // wrapped while the plain byte getter vm is not.
                return (Rij.B(((RSS) this.core.x.tS()[b]).S(), this.core.x.bl()) as string);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void g(int b, byte[] c)
        {
            try
            {
                ((RSS) this.core.x.tS()[b]).a((c != null) ? ((byte[])c.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// b only picks the item. c, e and h are the buffer, start and count passed to
        /// TextByteUtil.S.
        /// </summary>
        public void r(int b, byte[] c, int e, int h)
        {
            try
            {
                ((RSS) this.core.x.tS()[b]).a(TextByteUtil.S(c, e, h));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void T(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tS()[b]).a(TextByteUtil.HP(c));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string vE(int b)
        {
            return (((RSS) this.core.x.tS()[b]).DR() as string);
        }

        public string vJ(int b)
        {
            return (((RSS) this.core.x.tS()[b]).Dw() as string);
        }

        public void O(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tS()[b]).r(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string vB(int b)
        {
            return (((RSS) this.core.x.tS()[b]).Ac() as string);
        }

        public string vZ(int b)
        {
            return (((RSS) this.core.x.tS()[b]).DP() as string);
        }

        public string Pt(int b)
        {
            return (((RSS) this.core.x.tS()[b]).DI() as string);
        }

        public bool Pv(int b)
        {
            // A bool read from the item's Do. It has no cast beyond the cast of the item to RSS.
            return ((RSS) this.core.x.tS()[b]).Do();
        }

        public string PP(int b)
        {
            return (((RSS) this.core.x.tS()[b]).Dn() as string);
        }

        public string PU(int b)
        {
            return (((RSS) this.core.x.tS()[b]).Dl() as string);
        }

        public string Pw(int b)
        {
            return (((RSS) this.core.x.tS()[b]).Dz() as string);
        }

        public void Z(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tS()[b]).L(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public int PQ(int b)
        {
            return ((RSS) this.core.x.tS()[b]).AF();
        }

        public string Pd(int b)
        {
            return (((RSS) this.core.x.tS()[b]).AD() as string);
        }

        public string Ph(int b)
        {
            return (((RSS) this.core.x.tS()[b]).AA() as string);
        }

        public byte[] PN(int b)
        {
            return (((RSS) this.core.x.tS()[b]).J() as byte[]);
        }

        public string Pi(int b)
        {
            try
            {
                // Converts the item's J bytes back to a string with Rij.B and bl(), just as vc
                // does for the S bytes.
                return (Rij.B(((RSS) this.core.x.tS()[b]).J(), this.core.x.bl()) as string);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Fw(int b, byte[] c)
        {
            try
            {
                ((RSS) this.core.x.tS()[b]).O((c != null) ? ((byte[])c.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void X(int b, byte[] c, int e, int h)
        {
            try
            {
                ((RSS) this.core.x.tS()[b]).O(TextByteUtil.S(c, e, h));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void FF(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tS()[b]).O(TextByteUtil.HP(c));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string Pl(int b)
        {
            return (((RSS) this.core.x.tS()[b]).P() as string);
        }

        public void FR(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tS()[b]).g(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public int Pf(int b)
        {
            // Raw number from the item's Q. This class has no name conversion like nS() for tS()
            // items, so callers get the number only.
            return ((RSS) this.core.x.tS()[b]).Q();
        }

        public void FQ(int b, int c)
        {
            // c is passed to the item's H without a range check here, as m(int) does for N()'s
            // object.
            try
            {
                ((RSS) this.core.x.tS()[b]).H(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string PK(int b)
        {
            return (((RSS) this.core.x.tS()[b]).DG() as string);
        }

        public void FC(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tS()[b]).J(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string PY(int b)
        {
            return (((RSS) this.core.x.tS()[b]).Du() as string);
        }

        public string PS(int b)
        {
            return (((RSS) this.core.x.tS()[b]).Au() as string);
        }

        public string PG(int b)
        {
            return (((RSS) this.core.x.tS()[b]).AX() as string);
        }

        public string PO(int b)
        {
            return (((RSS) this.core.x.tS()[b]).Ae() as string);
        }

        public string PA(int b)
        {
            return (((RSS) this.core.x.tS()[b]).AK() as string);
        }

        public void Fj(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tS()[b]).Z(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public int Pr(int b)
        {
            // Raw number from the item's Aw. Fh sets the matching value through HK.
            return ((RSS) this.core.x.tS()[b]).Aw();
        }

        public void Fh(int b, int c)
        {
            try
            {
                ((RSS) this.core.x.tS()[b]).HK(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string Px(int b)
        {
            return (((RSS) this.core.x.tS()[b]).Ay() as string);
        }

        public void Ew()
        {
            try
            {
                // Q receives an untyped null here, while E() casts its null to RSS before passing
                // it to a.
                this.core.x.Q(null);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void EY()
        {
            try
            {
                // The Q(RSS) group runs from Ew to Wt and uses the same RSS constructor forms as
                // the a(RSS) group. Each method is wrapped in a try.
                this.core.x.Q(new RSS());
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Pm(bool b)
        {
            try
            {
                this.core.x.Q(new RSS(b));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Pc(string b)
        {
            try
            {
                this.core.x.Q(new RSS(b));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void FY(string b, bool c)
        {
            try
            {
                this.core.x.Q(new RSS(b, c));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void PE(byte[] b)
        {
            try
            {
                this.core.x.Q(new RSS((b != null) ? ((byte[])b.Clone()) : null));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void FN(byte[] b, bool c)
        {
            try
            {
                this.core.x.Q(new RSS((b != null) ? ((byte[])b.Clone()) : null, c));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// The name v is also used by v(Fwv), v() and v(int, byte[], string, byte[], bool). This
        /// overload, with an int and three strings, passes its RSS to Q and not to a.
        /// </summary>
        public void v(int b, string c, string e, string h)
        {
            try
            {
                this.core.x.Q(new RSS(b, c, e, h));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void B(int b, string c, string e, string h, bool j)
        {
            try
            {
                this.core.x.Q(new RSS(b, c, e, h, j));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void L(int b, string c, string e, byte[] h)
        {
            try
            {
                this.core.x.Q(new RSS(b, c, e, (h != null) ? ((byte[])h.Clone()) : null));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void WQ(int b, string c, string e, byte[] h, bool j)
        {
            try
            {
                this.core.x.Q(new RSS(b, c, e, (h != null) ? ((byte[])h.Clone()) : null, j));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void NT(int b, byte[] c, string e, string h)
        {
            try
            {
                this.core.x.Q(new RSS(b, (c != null) ? ((byte[])c.Clone()) : null, e, h));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void WW(int b, byte[] c, string e, string h, bool j)
        {
            try
            {
                this.core.x.Q(new RSS(b, (c != null) ? ((byte[])c.Clone()) : null, e, h, j));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void NN(int b, byte[] c, string e, byte[] h)
        {
            try
            {
                this.core.x.Q(new RSS(b, (c != null) ? ((byte[])c.Clone()) : null, e, (h != null) ? ((byte[])h.Clone()) : null));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Wt(int b, byte[] c, string e, byte[] h, bool j)
        {
            try
            {
                this.core.x.Q(new RSS(b, (c != null) ? ((byte[])c.Clone()) : null, e, (h != null) ? ((byte[])h.Clone()) : null, j));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// The getters and setters from here to Ru mirror the N() group, but read through H() again
        /// on every call.
        /// </summary>
        public string Ea()
        {
            return (this.core.x.H().DH() as string);
        }

        public byte[] EQ()
        {
            return (this.core.x.H().S() as byte[]);
        }

        public void PJ(byte[] b)
        {
            try
            {
                // The array is cloned before it goes to a on H()'s object. Null stays null.
                this.core.x.H().a((b != null) ? ((byte[])b.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void X(byte[] b, int c, int e)
        {
            try
            {
                // Same slice rule as S(byte[], int, int), but the result goes to H()'s object.
                this.core.x.H().a(TextByteUtil.S(b, c, e));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void PB(string b)
        {
            try
            {
                // The text is converted by TextByteUtil.HP, and the bytes are stored on H()'s
                // object.
                this.core.x.H().a(TextByteUtil.HP(b));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string EB()
        {
            return (this.core.x.H().DR() as string);
        }

        public string EO()
        {
            return (this.core.x.H().Dw() as string);
        }

        public void PZ(string b)
        {
            try
            {
                this.core.x.H().r(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string EX()
        {
            return (this.core.x.H().Ac() as string);
        }

        public string EM()
        {
            return (this.core.x.H().DP() as string);
        }

        public string EC()
        {
            return (this.core.x.H().DI() as string);
        }

        public bool Ei()
        {
            return this.core.x.H().Do();
        }

        public string Eu()
        {
            return (this.core.x.H().Dn() as string);
        }

        public string EZ()
        {
            return (this.core.x.H().Dl() as string);
        }

        public string RE()
        {
            return (this.core.x.H().Dz() as string);
        }

        public void Uv(string b)
        {
            try
            {
                this.core.x.H().L(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public int Rg()
        {
            return this.core.x.H().AF();
        }

        public string RS()
        {
            return (this.core.x.H().AD() as string);
        }

        public string Rv()
        {
            return (this.core.x.H().AA() as string);
        }

        public byte[] RL()
        {
            return (this.core.x.H().J() as byte[]);
        }

        public void UP(byte[] b)
        {
            try
            {
                // Clones the array for O on H()'s object. D(byte[], int, int) and Uw(string) feed
                // the same O call with a slice or text bytes.
                this.core.x.H().O((b != null) ? ((byte[])b.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void D(byte[] b, int c, int e)
        {
            try
            {
                this.core.x.H().O(TextByteUtil.S(b, c, e));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Uw(string b)
        {
            try
            {
                this.core.x.H().O(TextByteUtil.HP(b));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string RH()
        {
            return (this.core.x.H().P() as string);
        }

        public void UQ(string b)
        {
            try
            {
                this.core.x.H().g(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Raw number from H()'s object. Rw() names it, and UN(int) sets it.
        /// </summary>
        public int RT()
        {
            return this.core.x.H().Q();
        }

        public string Rw()
        {
            try
            {
                // Uses the same number-to-name mapping as nS(). The two switches and the two
                // string tables must be changed together, or names for H() and N() will drift
                // apart.
                int value = this.RT();
                switch (value)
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

                    default:
                        // For example, if RT() returns -1, the message is The Enum value '-1' is
                        // invalid. It is wrapped just below.
                        throw new CodedException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void UN(int b)
        {
            try
            {
                // Any int goes to H on H()'s object, with no range check here.
                this.core.x.H().H(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// The same steps as E(string), but it uses its own static dictionary StringSwitchTables.krg and applies
        /// the result through UN.
        /// </summary>
        public void Ui(string b)
        {
            try
            {
                if (b == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }
                // Passes different arguments to ResultColumn.F than E(string) does. Only a string result
                // goes on to the lookup.
                object obj2 = ResultColumn.F<string>(b, 268, 'ı');
                // A result from ResultColumn.F that is not a string skips the lookup and ends at
                // the invalid-value throw.
                if (obj2 is string)
                {
                    int num;
                    // krg holds the same 18 pairs as krf but in its own static field, so each
                    // table is built on its own first use.
                    if (StringSwitchTables.krg == null)
                    {
                        StringSwitchTables.krg = new Dictionary<string,int>(0x12) {
                            { "USER", 0 },
                            { "MACHINE", 1 },
                            { "PFXFILE", 2 },
                            { "PFXBLOB", 3 },
                            { "JKSFILE", 4 },
                            { "JKSBLOB", 5 },
                            { "PEMKEY_FILE", 6 },
                            { "PEMKEY_BLOB", 7 },
                            { "PUBLIC_KEY_FILE", 8 },
                            { "PUBLIC_KEY_BLOB", 9 },
                            { "SSHPUBLIC_KEY_BLOB", 10 },
                            { "P7BFILE", 11 },
                            { "P7BBLOB", 12 },
                            { "SSHPUBLIC_KEY_FILE", 13 },
                            { "PPKFILE", 14 },
                            { "PPKBLOB", 15 },
                            { "XMLFILE", 0x10 },
                            { "XMLBLOB", 0x11 }
                        };
                    }
                    // Same ordinal, case-sensitive lookup as in E(string).
                    if (StringSwitchTables.krg.TryGetValue((string) obj2, out num))
                    {
                        // Each case passes its own number to UN. For example, SSHPUBLIC_KEY_FILE
                        // gives 13, and UN(13) passes 13 to H on H()'s object.
                        switch (num)
                        {
                            case 0:
                                this.UN(0);
                                return;

                            case 1:
                                this.UN(1);
                                return;

                            case 2:
                                this.UN(2);
                                return;

                            case 3:
                                this.UN(3);
                                return;

                            case 4:
                                this.UN(4);
                                return;

                            case 5:
                                this.UN(5);
                                return;

                            case 6:
                                this.UN(6);
                                return;

                            case 7:
                                this.UN(7);
                                return;

                            case 8:
                                this.UN(8);
                                return;

                            case 9:
                                this.UN(9);
                                return;

                            case 10:
                                this.UN(10);
                                return;

                            case 11:
                                this.UN(11);
                                return;

                            case 12:
                                this.UN(12);
                                return;

                            case 13:
                                this.UN(13);
                                return;

                            case 14:
                                this.UN(14);
                                return;

                            case 15:
                                this.UN(15);
                                return;

                            case 0x10:
                                this.UN(0x10);
                                return;

                            case 0x11:
                                this.UN(0x11);
                                return;
                        }
                    }
                }
                // Quotes the caller's original string b, not the result of ResultColumn.F.
                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string Ra()
        {
            return (this.core.x.H().DG() as string);
        }

        public void Uf(string b)
        {
            try
            {
                // Passes the string to J on H()'s object. Ra reads DG on the same object.
                this.core.x.H().J(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string RQ()
        {
            return (this.core.x.H().Du() as string);
        }

        public string RB()
        {
            return (this.core.x.H().Au() as string);
        }

        public string RO()
        {
            return (this.core.x.H().AX() as string);
        }

        public string RX()
        {
            return (this.core.x.H().Ae() as string);
        }

        public string RC()
        {
            return (this.core.x.H().AK() as string);
        }

        public void UK(string b)
        {
            try
            {
                this.core.x.H().Z(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public int Ri()
        {
            return this.core.x.H().Aw();
        }

        public void US(int b)
        {
            try
            {
                // Any int goes to HK on H()'s object. Ri reads Aw on the same object.
                this.core.x.H().HK(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string Ru()
        {
            return (this.core.x.H().Ay() as string);
        }

        public int RZ()
        {
            // This class offers only a count and per-index access for tO(). It has no add, remove
            // or clear for that list.
            return this.core.x.tO().Count;
        }

        public string UO(int b)
        {
            return (((RSS) this.core.x.tO()[b]).DH() as string);
        }

        public byte[] Ur(int b)
        {
            return (((RSS) this.core.x.tO()[b]).S() as byte[]);
        }

        public string Um(int b)
        {
            try
            {
                // Same conversion as vc, but on the tO() item at index b. The try covers both the
                // indexing and the conversion.
                return (Rij.B(((RSS) this.core.x.tO()[b]).S(), this.core.x.bl()) as string);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void FM(int b, byte[] c)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).a((c != null) ? ((byte[])c.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// b picks the tO() item. c, e and h are the buffer, start and count for TextByteUtil.S.
        /// </summary>
        public void NH(int b, byte[] c, int e, int h)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).a(TextByteUtil.S(c, e, h));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Fu(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).a(TextByteUtil.HP(c));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string UE(int b)
        {
            return (((RSS) this.core.x.tO()[b]).DR() as string);
        }

        public string UJ(int b)
        {
            return (((RSS) this.core.x.tO()[b]).Dw() as string);
        }

        public void FK(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).r(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string UB(int b)
        {
            return (((RSS) this.core.x.tO()[b]).Ac() as string);
        }

        public string UZ(int b)
        {
            return (((RSS) this.core.x.tO()[b]).DP() as string);
        }

        public string wt(int b)
        {
            return (((RSS) this.core.x.tO()[b]).DI() as string);
        }

        public bool wv(int b)
        {
            return ((RSS) this.core.x.tO()[b]).Do();
        }

        public string wP(int b)
        {
            return (((RSS) this.core.x.tO()[b]).Dn() as string);
        }

        public string wU(int b)
        {
            return (((RSS) this.core.x.tO()[b]).Dl() as string);
        }

        public string ww(int b)
        {
            return (((RSS) this.core.x.tO()[b]).Dz() as string);
        }

        public void Fa(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).L(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public int wQ(int b)
        {
            return ((RSS) this.core.x.tO()[b]).AF();
        }

        public string wd(int b)
        {
            return (((RSS) this.core.x.tO()[b]).AD() as string);
        }

        public string wh(int b)
        {
            return (((RSS) this.core.x.tO()[b]).AA() as string);
        }

        public byte[] wN(int b)
        {
            return (((RSS) this.core.x.tO()[b]).J() as byte[]);
        }

        public string wi(int b)
        {
            try
            {
                // Converts the tO() item's J bytes back to a string with Rij.B and bl(), as Pi
                // does for tS() items.
                return (Rij.B(((RSS) this.core.x.tO()[b]).J(), this.core.x.bl()) as string);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Fx(int b, byte[] c)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).O((c != null) ? ((byte[])c.Clone()) : null);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Np(int b, byte[] c, int e, int h)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).O(TextByteUtil.S(c, e, h));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void FV(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).O(TextByteUtil.HP(c));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string wl(int b)
        {
            return (((RSS) this.core.x.tO()[b]).P() as string);
        }

        public void Fs(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).g(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Raw number from the tO() item's Q. No name conversion is offered for tO() items.
        /// </summary>
        public int wf(int b)
        {
            return ((RSS) this.core.x.tO()[b]).Q();
        }

        /// <summary>
        /// c goes to the item's H without a range check here.
        /// </summary>
        public void FD(int b, int c)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).H(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string wK(int b)
        {
            return (((RSS) this.core.x.tO()[b]).DG() as string);
        }

        public void FI(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).J(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string wY(int b)
        {
            return (((RSS) this.core.x.tO()[b]).Du() as string);
        }

        public string wS(int b)
        {
            return (((RSS) this.core.x.tO()[b]).Au() as string);
        }

        public string wG(int b)
        {
            return (((RSS) this.core.x.tO()[b]).AX() as string);
        }

        public string wO(int b)
        {
            return (((RSS) this.core.x.tO()[b]).Ae() as string);
        }

        public string wA(int b)
        {
            return (((RSS) this.core.x.tO()[b]).AK() as string);
        }

        public void FE(int b, string c)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).Z(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public int wr(int b)
        {
            return ((RSS) this.core.x.tO()[b]).Aw();
        }

        public void Fb(int b, int c)
        {
            try
            {
                ((RSS) this.core.x.tO()[b]).HK(c);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string wx(int b)
        {
            return (((RSS) this.core.x.tO()[b]).Ay() as string);
        }

        public string FE()
        {
            // This FE takes no arguments and is separate from FE(int, string) above, which sets Z
            // on a tO() item.
            return (this.core.x.qu() as string);
        }

        public void wm(string b)
        {
            try
            {
                // Passes the name to fr. The constructor sets SHA256 through the same method.
                this.core.x.fr(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void wc(byte[] b)
        {
            try
            {
                // Calls the component's E with the array. This is a method of the component, not
                // one of this class's E overloads.
                this.core.x.E(b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public string wE(string b)
        {
            try
            {
                // The component's m(string), not this class's m(int). A result that is not a
                // string comes back as null, and a CodedException becomes FpO.
                return (this.core.x.m(b) as string);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Fg()
        {
            try
            {
                // Fg, FS, Fv, FL, FH, FT, Fw and Fa each make exactly one call to the component
                // with no arguments. They differ only in which component method they call.
                this.core.x.P();
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void FS()
        {
            try
            {
                this.core.x.y();
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Fv()
        {
            try
            {
                this.core.x.u();
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void FL()
        {
            try
            {
                this.core.x.Bq();
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void FH()
        {
            try
            {
                // Calls the component's a with no arguments, not the a(RSS) overload used by E()
                // and its group.
                this.core.x.a();
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// The Stream is cast to StreamWrapperBase. Any other Stream type throws InvalidCastException, and that
        /// is not caught or wrapped in FpO.
        /// </summary>
        public void wJ(Stream b)
        {
            try
            {
                this.core.x.P((StreamWrapperBase) b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Has the same cast rule as wJ. Only CodedException from the component is wrapped.
        /// </summary>
        public void wB(Stream b)
        {
            try
            {
                this.core.x.D((StreamWrapperBase) b);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void FT()
        {
            try
            {
                this.core.x.B();
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Fw()
        {
            try
            {
                // This Fw takes no arguments and is separate from Fw(int, byte[]), which sets O on
                // a tS() item.
                this.core.x.f();
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        public void Fa()
        {
            try
            {
                // This Fa takes no arguments and is separate from Fa(int, string), which sets L on
                // a tO() item.
                this.core.x.K();
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }
    }
}

namespace kwo170n
{
    /// <summary>
    /// Wraps the certificate component held in componentHolder.f. It forwards calls and turns the
    /// component's CodedException failures into FpB. It also passes the component's callbacks on to an
    /// optional ICertificateStoreEvents sink.
    /// </summary>
    internal class Eww: Ewj, System.IDisposable
    {
        #region Constructors
        private ICertificateStoreEvents eventSink;
        private FHF.e componentHolder;

        public Eww()
            : this(null)
        {
        }

        /// <summary>
        /// The sink may be null. Every event forwarder below checks for null, so events raised with
        /// no sink are dropped.
        /// </summary>
        public Eww(ICertificateStoreEvents sink)
        {
            componentHolder = new FHF.e();
            eventSink = sink;
            try
            {
                // This instance is passed as both RCL constructor arguments, so callbacks come
                // back into x, d, II, lA and nt below.
                componentHolder.f = new RCL(this, this);

                // Defaults are applied right after construction. "MY" is the Windows name of the
                // personal certificate store.
                componentHolder.f.K(TextByteUtil.HP("MY"));
                componentHolder.f.C(System.String.Empty);
                // Value 1 is the same store-type code that Fg maps to "MACHINE".
                componentHolder.f.O(1);

            }
            catch (CodedException ex)
            {
                // Unlike the other members, the constructor rethrows CodedException unwrapped, so callers of
                // new Eww see CodedException rather than FpB.
                throw; 
            } 
        }



        public void Dispose()
        {
            // The null check makes a second Dispose call a no-op.
            if (componentHolder.f != null)
            { 

                componentHolder.f.Dispose();
                // After Dispose, members that reach componentHolder.f fail with
                // NullReferenceException. That is not CodedException, so it is not wrapped in FpB.
                componentHolder.f = null;
            
            }
            
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Replaces the event sink. Passing null stops forwarding of later events.
        /// </summary>
        public void K(ICertificateStoreEvents sink)
        
        {
            eventSink = sink;
        
        }


        /// <summary>
        /// Passes null to E, unlike Q, which passes an RSS built with no arguments.
        /// </summary>
        public void w()
        {
            try
            {
                componentHolder.f.E(null);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Q()
        {            
            try
            {
                componentHolder.f.E(new RSS());

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void H(bool flag)
        {
            try
            {
                componentHolder.f.E(new RSS(flag));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void O(string value)
        {
            try
            {
                componentHolder.f.E(new RSS(value));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void f(string value, bool flag)
        {
            try
            {
                componentHolder.f.E(new RSS(value, flag));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void g(byte[] data)
        {
            
            try
            {
                // A null array is passed through as null rather than being given to ndF.T. The
                // same null guard is used in every byte[] overload below.
                componentHolder.f.E(new RSS(data != null ? (byte[])ndF.T<System.Array>(data, 'ʋ', 'ʱ') : null));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void P(byte[] data, bool flag)
        {

            try
            {
                componentHolder.f.E(new RSS(data != null ? (byte[])ndF.T<System.Array>(data, 'Ǔ', 'ǩ') : null, flag));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void f(int type, string first, string second, string third)
        {

            try
            {
                componentHolder.f.E(new RSS(type, first, second, third));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void w(int type, string first, string second, string third, bool flag)
        {
            try
            {
                componentHolder.f.E(new RSS(type, first, second, third, flag));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void K(int type, string first, string second, byte[] data)
        {
          
            try
            {
                componentHolder.f.E(new RSS(type, first, second, data != null ? (byte[])ndF.T<System.Array>(data, 'ȥ', 'ȟ') : null));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex); 
            }
        }

        public void F(int type, string first, string second, byte[] data, bool flag)
        {
            
            try
            {
                componentHolder.f.E(new RSS(type, first, second, data != null ? (byte[])ndF.T<System.Array>(data, 'ʪ', 'ʐ') : null, flag));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void E(int type, byte[] data, string first, string second)
        {
           
            try
            {
                componentHolder.f.E(new RSS(type, data != null ? (byte[])ndF.T<System.Array>(data, '͍', 'ͷ') : null, first, second));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Q(int type, byte[] data, string first, string second, bool flag)
        {
            
            try
            {
                componentHolder.f.E(new RSS(type, data != null ? (byte[])ndF.T<System.Array>(data, 'Δ', 'ή') : null, first, second, flag));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void w(int type, byte[] data, string first, byte[] secondData)
        {
            
            try
            {
                // Each array gets its own null guard, so either one may be null independently of
                // the other.
                componentHolder.f.E(new RSS(type, data != null ? (byte[])ndF.T<System.Array>(data, 'ƍ', 'Ʒ') : null, first, secondData != null ? (byte[])ndF.T<System.Array>(secondData, '͊', 'Ͱ') : null));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void C(int type, byte[] data, string first, byte[] secondData, bool flag)
        {           
            try
            {
                componentHolder.f.E(new RSS(type, data != null ? (byte[])ndF.T<System.Array>(data, ':', '\0') : null, first, secondData != null ? (byte[])ndF.T<System.Array>(secondData, '\u0382', 'θ') : null, flag));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// Getters on L() are not inside try/catch, so failures there surface as raw CodedException, not FpB.
        /// </summary>
        public string C()
        {
            return (string)componentHolder.f.L().DH();
        }

        public byte[] N()
        {
            return (byte[])componentHolder.f.L().S();
        }

        public void J(byte[] data)
        {
           
            try
            {
                componentHolder.f.L().a(data != null ? (byte[])ndF.T<System.Array>(data, 'ˉ', '˳') : null);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void S(byte[] data, int offset, int length)
        {
          
            try
            {
                // The offset/length overloads slice through TextByteUtil.S. The range is not checked here.
                componentHolder.f.L().a(TextByteUtil.S(data, offset, length));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void a(string value)
        {
            try
            {
                // The string overload converts through TextByteUtil.HP, the same conversion the constructor
                // uses for the store name.
                componentHolder.f.L().a(TextByteUtil.HP(value));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string u()
        {
            // The "as string" getters return null when the value is not a string. The direct-cast
            // getters throw InvalidCastException instead.
            return componentHolder.f.L().DR() as string;
        }

        public string K()
        {
            return (string)componentHolder.f.L().Dw();
        }

        public void i(string value)
        {
            try
            {
                componentHolder.f.L().r(value);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string a()
        {
            return componentHolder.f.L().Ac() as string;
        }

        public string D()
        {
            return (string)componentHolder.f.L().DP();
        }

        public string E()
        {
            return (string)componentHolder.f.L().DI();
        }

        public bool g()
        {
            return componentHolder.f.L().Do();
        }

        public string T()
        {
            return componentHolder.f.L().Dn() as string;
        }

        public string O()
        {
            return componentHolder.f.L().Dl() as string;
        }

        public string Z()
        {
            return componentHolder.f.L().Dz() as string;
        }

        public void D(string value)
        {
             try
            {
                componentHolder.f.L().L(value);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int Fw()
        {
            return componentHolder.f.L().AF();
        }

        public string FF()
        {
            return (string)componentHolder.f.L().AD();
        }

        public string FR()
        {
            return (string)componentHolder.f.L().AA();
        }

        public byte[] FQ()
        {
            return componentHolder.f.L().J() as byte[];
        }

        public void u(byte[] data)
        {
            try
            {
                componentHolder.f.L().O(data != null ? (byte[])ndF.T<System.Array>(data, 'Ť', 'Ş') : null);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void D(byte[] data, int offset, int length)
        {
            try
            {
                componentHolder.f.L().O(TextByteUtil.S(data, offset, length));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void P(string value)
        {
            try
            {
                componentHolder.f.L().O(TextByteUtil.HP(value));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string FC()
        {
            return (string)componentHolder.f.L().P();
        }

        public void r(string value)
        {
            try
            {
                componentHolder.f.L().g(value);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int Fj()
        {
            return componentHolder.f.L().Q();
        }

        /// <summary>
        /// Maps the store-type code from Fj to its name. The 18 names and their order must match
        /// the table in Z, and the default case throws for any other code.
        /// </summary>
        public string Fh()
        {
            try
            {
                int storeType = Fj();
                switch (storeType)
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
                    default:
                        // This is thrown inside the try, so an out-of-range code reaches callers
                        // as FpB.
                        throw new CodedException("The Enum value '" + ((int)storeType).ToString() + "' is invalid.");
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex); 
            }
        }

        public void L(int storeType)
        {
            try
            {
                componentHolder.f.L().H(storeType);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// Sets the store type from its name. Null, a name that normalizes to null, and a name not
        /// in the table all end in an FpB.
        /// </summary>
        public void Z(string name)
        {
            try
            {
                if (name == null)
                {
                    // The null check has to come before ndF.F and before the string concatenation
                    // in the error message.
                    throw new CodedException("The Enum string value can't be null.");
                }
                // The dictionary uses the default comparer, which is case-sensitive. A match
                // therefore depends on the form ndF.F returns, and "USER" matches only if
                // normalization produces exactly that text.
                string normalizedName = ndF.F<string>(name, '\u00f2', 'ɤ');
                if (normalizedName != null)
                {
                    // The table is built lazily and shared through the static StringSwitchTables.khy. No lock is
                    // taken, so two threads may both build it. Each builds identical contents, so
                    // whichever assignment wins gives the same result.
                    if (StringSwitchTables.khy == null)
                    {
                        // The capacity of 18 equals the number of entries. A new store type needs
                        // an entry here, a case in Fh, and a case in the switch below.
                        System.Collections.Generic.Dictionary<string, int> lookup = new System.Collections.Generic.Dictionary<string, int>(18);
                        lookup.Add("USER", 0);
                        lookup.Add("MACHINE", 1);
                        lookup.Add("PFXFILE", 2);
                        lookup.Add("PFXBLOB", 3);
                        lookup.Add("JKSFILE", 4);
                        lookup.Add("JKSBLOB", 5);
                        lookup.Add("PEMKEY_FILE", 6);
                        lookup.Add("PEMKEY_BLOB", 7);
                        lookup.Add("PUBLIC_KEY_FILE", 8);
                        lookup.Add("PUBLIC_KEY_BLOB", 9);
                        lookup.Add("SSHPUBLIC_KEY_BLOB", 10);
                        lookup.Add("P7BFILE", 11);
                        lookup.Add("P7BBLOB", 12);
                        lookup.Add("SSHPUBLIC_KEY_FILE", 13);
                        lookup.Add("PPKFILE", 14);
                        lookup.Add("PPKBLOB", 15);
                        lookup.Add("XMLFILE", 16);
                        lookup.Add("XMLBLOB", 17);
                        StringSwitchTables.khy = lookup;
                    }
                    int index;

                    // Example: "PFXFILE" finds 2, and case 2 calls L(2). Each value found is
                    // passed to L unchanged.
                    if (StringSwitchTables.khy.TryGetValue(normalizedName, out index))
                    {
                        switch (index)
                        {
                            case 0:
                                L(0);
                                break;
                            case 1:
                                L(1);
                                break;
                            case 2:
                                L(2);
                                break;
                            case 3:
                                L(3);
                                break;
                            case 4:
                                L(4);
                                break;
                            case 5:
                                L(5);
                                break;
                            case 6:
                                L(6);
                                break;
                            case 7:
                                L(7);
                                break;
                            case 8:
                                L(8);
                                break;
                            case 9:
                                L(9);
                                break;
                            case 10:
                                L(10);
                                break;
                            case 11:
                                L(11);
                                break;
                            case 12:
                                L(12);
                                break;
                            case 13:
                                L(13);
                                break;
                            case 14:
                                L(14);
                                break;
                            case 15:
                                L(15);
                                break;
                            case 16:
                                L(16);
                                break;
                            case 17:
                                L(17);
                                break;
                        }
                        // The return is needed. Without it, a valid name would fall through to the
                        // "invalid" throw.
                        return;
                    }
                }
                throw new CodedException("The Enum string value '" + name + "' is invalid.");
            
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string FY()
        {
            return componentHolder.f.L().DG() as string;
        }

        public void HK(string value)
        {
            try
            {
                componentHolder.f.L().J(value);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string FN()
        {
            return componentHolder.f.L().Du() as string;
        }

        public string FM()
        {
            return componentHolder.f.L().Au() as string;
        }

        public string Fu()
        {
            return componentHolder.f.L().AX() as string;
        }

        public string FK()
        {
            return componentHolder.f.L().Ae() as string;
        }

        public string Fa()
        {
            return componentHolder.f.L().AK() as string;
        }

        public void HH(string value)
        {
            try
            {
                componentHolder.f.L().Z(value);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int Fx()
        {
            return componentHolder.f.L().Aw();
        }

        public void Hc(int value)
        {
            try
            {
                componentHolder.f.L().HK(value);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string FV()
        {
            return (string)componentHolder.f.L().Ay();
        }

        /// <summary>
        /// HY, Fs and v act on the list returned by f.a(). HO, Hb, HV and He read from it by index,
        /// and no bounds check is made here.
        /// </summary>
        public void HY(int count)
        {
            RHn.j<System.Collections.ArrayList>(componentHolder.f.a(), count, 940, 'Υ');
           
        }

        public void Fs()
        {
            RXH.a<System.Collections.ArrayList>(componentHolder.f.a(), 826, 838);
                
        }

        public void v(string name, byte[] data, bool flag)
        {
            // Adds an entry to the end of the list, so its index equals the count FD reports just
            // before the call.
            componentHolder.f.a().Add(new RSg(name, data != null ? (byte[])ndF.T<System.Array>(data, 'ŷ', 'ō') : null, flag));
                
        }

        public int FD()
        {
            return aR.O<System.Collections.ArrayList>(componentHolder.f.a(), 'Ș', 'ɽ');
        }

        public bool HO(int index)
        {
            RSg item = (RSg)MM.E<System.Collections.ArrayList>(componentHolder.f.a(), index, 394, 388);
            return item.N();
        }

        public string Hb(int index)
        {
            RSg item = (RSg)MM.E<System.Collections.ArrayList>(componentHolder.f.a(), index, 694, 696);
            return (string)item.i();
        }

        public byte[] HV(int index)
        {
            RSg item = (RSg)MM.E<System.Collections.ArrayList>(componentHolder.f.a(), index, 413, 403);
            return item.C() as byte[];
        }

        public string He(int index)
        {
            try
            {
                RSg item = (RSg)MM.E<System.Collections.ArrayList>(componentHolder.f.a(), index, 199, 201);
                // Turns the entry's bytes into text with the component's f.bl() setting. HJ
                // converts the other way with the same setting, so the two round-trip only while
                // f.bl() stays the same.
                return Rij.B(item.C(), componentHolder.f.bl()) as string;
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public byte[] FI()
        {
            return (byte[])componentHolder.f.m();
            
        }

        public void Hg(byte[] data)
        {
            try
            {
                componentHolder.f.K(data);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void T(byte[] data, int offset, int length)
        {
            try
            {
                componentHolder.f.K(TextByteUtil.S(data, offset, length));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void HJ(string value)
        {
            try
            {
                // Converts with the current f.bl() value. Changing that setting between a set and
                // a read changes the text that comes back.
                componentHolder.f.K(Rij.T(value, componentHolder.f.bl()));

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string FE()
        {
            return componentHolder.f.B() as string;
        }

        public void Ha(string value)
        {
            try
            {
                componentHolder.f.C(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// Reads through f.C() but writes through f.O in Hx. The two must refer to the same
        /// store-type value for Fg and Ht to agree.
        /// </summary>
        public int Fb()
        {
            return componentHolder.f.C();
        }

        /// <summary>
        /// Same name table as Fh, but for the code from Fb. Keep the two tables in step.
        /// </summary>
        public string Fg()
        {
            try
            {
                int storeType = Fb();
                switch (storeType)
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
                    default:
                        throw new CodedException("The Enum value '" + System.Convert.ToString(storeType) + "' is invalid.");
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Hx(int storeType)
        {
            try
            {
                componentHolder.f.O(storeType);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// The same rules as Z apply, but the cache is StringSwitchTables.khz and the setter is Hx. The two caches
        /// are separate, so filling one does not fill the other.
        /// </summary>
        public void Ht(string name)
        {
            try
            {
                if (name == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }
                // The normalized value is used only for the lookup. The error message quotes the
                // caller's original string.
                string normalizedName = ndF.F<string>(name, '\u0103', 'Ľ');
                if (normalizedName != null)
                {
                    if (StringSwitchTables.khz == null)
                    {
                        System.Collections.Generic.Dictionary<string, int> lookup = new System.Collections.Generic.Dictionary<string, int>(18);
                        lookup.Add("USER", 0);
                        lookup.Add("MACHINE", 1);
                        lookup.Add("PFXFILE", 2);
                        lookup.Add("PFXBLOB", 3);
                        lookup.Add("JKSFILE", 4);
                        lookup.Add("JKSBLOB", 5);
                        lookup.Add("PEMKEY_FILE", 6);
                        lookup.Add("PEMKEY_BLOB", 7);
                        lookup.Add("PUBLIC_KEY_FILE", 8);
                        lookup.Add("PUBLIC_KEY_BLOB", 9);
                        lookup.Add("SSHPUBLIC_KEY_BLOB", 10);
                        lookup.Add("P7BFILE", 11);
                        lookup.Add("P7BBLOB", 12);
                        lookup.Add("SSHPUBLIC_KEY_FILE", 13);
                        lookup.Add("PPKFILE", 14);
                        lookup.Add("PPKBLOB", 15);
                        lookup.Add("XMLFILE", 16);
                        lookup.Add("XMLBLOB", 17);
                        StringSwitchTables.khz = lookup;
                    }
                    int index;

                    if (StringSwitchTables.khz.TryGetValue(normalizedName, out index))
                    {
                        switch (index)
                        {
                            case 0:
                                Hx(0);
                                break;
                            case 1:
                                Hx(1);
                                break;
                            case 2:
                                Hx(2);
                                break;
                            case 3:
                                Hx(3);
                                break;
                            case 4:
                                Hx(4);
                                break;
                            case 5:
                                Hx(5);
                                break;
                            case 6:
                                Hx(6);
                                break;
                            case 7:
                                Hx(7);
                                break;
                            case 8:
                                Hx(8);
                                break;
                            case 9:
                                Hx(9);
                                break;
                            case 10:
                                Hx(10);
                                break;
                            case 11:
                                Hx(11);
                                break;
                            case 12:
                                Hx(12);
                                break;
                            case 13:
                                Hx(13);
                                break;
                            case 14:
                                Hx(14);
                                break;
                            case 15:
                                Hx(15);
                                break;
                            case 16:
                                Hx(16);
                                break;
                            case 17:
                                Hx(17);
                                break;
                        }
                        // Skipping the throw below on success depends on this return.
                        return;
                    }
                }
                throw new CodedException("The Enum string value '" + name + "' is invalid.");
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string Hn(string name)
        {
            try
            {
                return (string)componentHolder.f.m(name);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void D(string name, int value)
        {
            try
            {
                componentHolder.f.a(name, value);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Hq(string value)
        {
           
            try
            {
                componentHolder.f.gA(value);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Fp()
        {
            
            try
            {
                componentHolder.f.yU();

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Hi(string value)
        {
            
            try
            {
                componentHolder.f.gp(value);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void E(string first, string second)
        {
            
            try
            {
                componentHolder.f.B(first, second);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string r(string first, string second)
        {
          
            try
            {
                return (string)componentHolder.f.X(first, second);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void X(string first, string second, string third)
        {
            try
            {
                componentHolder.f.P(first, second, third);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void a(byte[] data, string value)
        {
            try
            {
                componentHolder.f.C(data, value);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void K(string name, int value)
        {
            try
            {
                componentHolder.f.m(name, value);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string Fl()
        {
            try
            {
                return componentHolder.f.ya() as string;
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string FT()
        {
            try
            {
                return componentHolder.f.yq() as string;
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string FO()
        {
            try
            {
                return componentHolder.f.yj() as string;
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string FZ()
        {
            try
            {
                return (string)componentHolder.f.yo();
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void HD(string value)
        {
            try
            {
                componentHolder.f.gh(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string Hu(string name)
        {
           
            try
            {
                return componentHolder.f.gO(name) as string;
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Rw()
        {
            
            try
            {
                componentHolder.f.yt();

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void HP(string value)
        {
           
            try
            {
                componentHolder.f.gj(value);

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string RQ()
        {
            try
            {
                return (string)componentHolder.f.yI();
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// The result is null if the component returns anything other than a string.
        /// </summary>
        public string u(byte[] data, int count)
        {
            
            try
            {
                return componentHolder.f.D(data, count) as string;

            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// Forwarders from the component to the sink. They are virtual so a subclass can intercept
        /// events, and each one is a no-op when no sink is set.
        /// </summary>
        public virtual void x(byte[] data, string first, string second, string third, int fourth, int fifth)
        {
            if (eventSink != null) eventSink.le(data, first, second, third, fourth, fifth);

        }

        public virtual void d(byte[] data, string first, string second, string third, bool flag)
        {
            if (eventSink != null) eventSink.xA(data, first, second, third, flag);
        }

        /// <summary>
        /// Passes the code and message through unchanged. Nothing is thrown here, so reporting
        /// errors is left entirely to the sink.
        /// </summary>
        public virtual void II(int code, string message)
        {
            if (eventSink != null) eventSink.GA(code, message);
        }

        public virtual void lA(string first, int second, string third, int fourth)
        {
            if (eventSink != null) eventSink.eY(first, second, third, fourth);
        }

        public virtual void nt(string message)
        {
            if (eventSink != null) eventSink.lAY(message);
        }
        #endregion

    }
}

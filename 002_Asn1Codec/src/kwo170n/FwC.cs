/*
 * Wraps one engine object, created in the constructor and held in F.n, behind a flat set of public
 * methods, and passes notifications on to an optional IXmlEncryptionEvents listener held in F.u.
 * Almost every call follows the same path: its arguments are adapted (byte arrays through ndF.T,
 * slices through TextByteUtil.S, strings through TextByteUtil.HP), handed to F.n or to one of the
 * two sub-objects reached through g() and m(), and any CodedException raised on the way is
 * rethrown wrapped in FpO. Two parallel families of overloads build an RSS from their arguments
 * and pass it to F.n.D or to F.n.r. An ArrayList obtained from F.n.S() holds FnR entries, which
 * are read and written by index. Dispose releases F.n, and after that every member that touches
 * the engine fails on a null reference.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

namespace kwo170n
{
    /// <summary>
    /// Implements Fnn, FkO and IDisposable, and gives itself to the FnE constructor twice: once as
    /// a plain argument and once cast to FkO. The four virtual methods at the end are the only
    /// members that use the listener instead of the engine.
    /// </summary>
    internal class FwC : Fnn, FkO, IDisposable
    {
        /// <summary>
        /// Per-instance state with two parts: n, the engine every operation goes through, and u,
        /// the listener the forwarding methods call. Only the constructor, K(listener) and Dispose
        /// assign these fields.
        /// </summary>
        private RkF.W F;
        
        /// <summary>
        /// Creates an instance with no listener. The forwarding methods return without doing
        /// anything until K(listener) supplies one.
        /// </summary>
        public FwC() : this((IXmlEncryptionEvents) null)
        {
        }
        
        /// <summary>
        /// Builds the engine, then calls Vp with "3DES" and tP with false, which are the same calls
        /// KS and Kg make later. A CodedException from any of these steps is swallowed, so
        /// construction never fails with one. If the FnE constructor throws, n stays null and every
        /// later engine call fails with NullReferenceException. If Vp throws, the engine is kept
        /// but tP(false) never runs.
        /// </summary>
        public FwC(IXmlEncryptionEvents listener)
        {
            this.F = new RkF.W();
            this.F.n = null;
            this.F.u = null;
            this.F.u = listener;
            try
            {
                FwC self = this;
                // The engine receives this instance both as its first argument and viewed as FkO.
                FnE engine = new FnE(this, (FkO) this);
                self.F.n = engine;
                this.F.n.Vp("3DES");
                this.F.n.tP(false);
            }
            catch (CodedException)
            {
            }
        }
        
        /// <summary>
        /// Disposes the engine and clears n, so a second call stops at the null check and does
        /// nothing. Every other engine-facing member reads F.n without a check, so after this they
        /// throw NullReferenceException. None of their catch blocks handle it, because they catch
        /// only CodedException. K(listener) and the four forwarding methods keep working.
        /// </summary>
        public void Dispose()
        {
            if (this.F.n == null)
                return;
            this.F.n.Dispose();
            this.F.n = null;
        }
        
        /// <summary>
        /// Replaces the listener. Passing null silences the forwarding methods. The engine is not
        /// touched, so this still works after Dispose.
        /// </summary>
        public void K(IXmlEncryptionEvents listener)
        {
            this.F.u = listener;
        }
        
        /// <summary>
        /// Calls the engine's D with no RSS at all. This differs from y(), which passes an RSS
        /// built by the parameterless constructor, so the engine receives different values from the
        /// two. The D overloads from here through L(int, byte[], string, byte[], bool) differ only
        /// in which RSS constructor they call, and each rethrows a CodedException as FpO that
        /// carries the original.
        /// </summary>
        public void P()
        {
            try
            {
                this.F.n.D((RSS) null);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Passes an RSS from its parameterless constructor, which is not the same as the null that
        /// P() passes.
        /// </summary>
        public void y()
        {
            try
            {
                this.F.n.D(new RSS());
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// The flag is the RSS's only argument. Each D overload with a trailing bool mirrors the
        /// one without it: it passes the same values and adds the flag last.
        /// </summary>
        public void u(bool flag)
        {
            try
            {
                this.F.n.D(new RSS(flag));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// A null text is passed into the RSS as is, because nothing here checks it.
        /// </summary>
        public void X(string text)
        {
            try
            {
                this.F.n.D(new RSS(text));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        public void K(string text, bool flag)
        {
            try
            {
                this.F.n.D(new RSS(text, flag));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// A non-null array is first run through ndF.T with two fixed char arguments, and the
        /// result is cast back to byte[]. A null array skips that step and reaches the RSS as null.
        /// Every byte[] argument that goes into an RSS is handled this way, and each call site
        /// passes its own pair of chars.
        /// </summary>
        public void S(byte[] data)
        {
            try
            {
                this.F.n.D(new RSS(data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'ŕ', 'ů') : (byte[]) null));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        /// <summary>
        /// Handles the array the same way S(byte[]) does, and passes the flag as the RSS's second
        /// argument.
        /// </summary>
        public void m(byte[] data, bool flag)
        {
            try
            {
                this.F.n.D(new RSS(data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'Ʌ', 'ɿ') : (byte[]) null, flag));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Passes kind and the three strings to the RSS in the order given. Nothing checks kind
        /// here, so any int reaches the engine.
        /// </summary>
        public void f(int kind, string first, string second, string third)
        {
            try
            {
                this.F.n.D(new RSS(kind, first, second, third));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        /// <summary>
        /// Same as f(int, string, string, string), with the flag added as the last RSS argument.
        /// </summary>
        public void y(int kind, string first, string second, string third, bool flag)
        {
            try
            {
                this.F.n.D(new RSS(kind, first, second, third, flag));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// The two strings come before the array here, while E(...) and a(...) take the array right
        /// after kind. The argument order decides which RSS constructor is chosen.
        /// </summary>
        public void K(int kind, string first, string second, byte[] data)
        {
            try
            {
                this.F.n.D(new RSS(kind, first, second, data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'ǒ', 'Ǩ') : (byte[]) null));
            }
            catch (CodedException Ex)
            {
                CodedException obj = (CodedException) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Same as K(int, string, string, byte[]), with the flag added last. The array is adapted
        /// through ndF.T only when it is non-null.
        /// </summary>
        public void P(int kind, string first, string second, byte[] data, bool flag)
        {
            try
            {
                this.F.n.D(new RSS(kind, first, second, data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'Ŋ', 'Ű') : (byte[]) null, flag));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// The array comes right after kind and the two strings follow it. This order selects a
        /// different RSS constructor from K(int, string, string, byte[]).
        /// </summary>
        public void E(int kind, byte[] data, string first, string second)
        {
            try
            {
                this.F.n.D(new RSS(kind, data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'Ǎ', 'Ƿ') : (byte[]) null, first, second));
            }
            catch (CodedException Ex)
            {
                CodedException obj = (CodedException) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Same as E(...), with the flag added as the last RSS argument.
        /// </summary>
        public void a(int kind, byte[] data, string first, string second, bool flag)
        {
            try
            {
                this.F.n.D(new RSS(kind, data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'Ƅ', 'ƾ') : (byte[]) null, first, second, flag));
            }
            catch (CodedException Ex)
            {
                CodedException obj = (CodedException) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// The two arrays are adapted separately, each with its own char pair. Either one may be
        /// null without affecting how the other is handled.
        /// </summary>
        public void w(int kind, byte[] data, string text, byte[] extra)
        {
            try
            {
                this.F.n.D(new RSS(kind, data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'Ώ', 'ε') : (byte[]) null, text, extra != null ? (byte[]) ndF.T<System.Array>((System.Array) extra, '¹', '\u0083') : (byte[]) null));
            }
            catch (CodedException Ex)
            {
                CodedException obj = (CodedException) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Same as w(int, byte[], string, byte[]), with the flag added last.
        /// </summary>
        public void L(int kind, byte[] data, string text, byte[] extra, bool flag)
        {
            try
            {
                this.F.n.D(new RSS(kind, data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, '̝', '̧') : (byte[]) null, text, extra != null ? (byte[]) ndF.T<System.Array>((System.Array) extra, '̱', '̋') : (byte[]) null, flag));
            }
            catch (CodedException Ex)
            {
                CodedException obj = (CodedException) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Reads from the g() sub-object. The getters in this group catch nothing, so a
        /// CodedException from the engine reaches the caller unwrapped, unlike the setters. The
        /// value is converted with as, so a result that is not a string becomes null instead of
        /// throwing.
        /// </summary>
        public string J()
        {
            object obj = this.F.n.g().DH();
            return obj as string;
        }
        
        /// <summary>
        /// Uses as byte[], so an Array result that is not a byte[] comes back as null.
        /// </summary>
        public byte[] B()
        {
            Array array = this.F.n.g().S();
            return array as byte[];
        }
        
        /// <summary>
        /// Sends the adapted array to g().a. S(byte[], int, int) and g(string) feed the same target
        /// and differ only in how they produce the bytes. A null array reaches g().a as null.
        /// </summary>
        public void v(byte[] data)
        {
            try
            {
                this.F.n.g().a(data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, '\u0089', '³') : (byte[]) null);
            }
            catch (CodedException Ex)
            {
                CodedException obj = (CodedException) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Hands data, offset and length to TextByteUtil.S and sends its result to g().a. Any range
        /// checking of offset and length happens inside that helper, and its failures are wrapped
        /// in FpO only if they are CodedException.
        /// </summary>
        public void S(byte[] data, int offset, int length)
        {
            try
            {
                this.F.n.g().a(TextByteUtil.S(data, offset, length));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Converts the text with TextByteUtil.HP before sending it to g().a. The converted bytes
        /// do not go through ndF.T, unlike arrays that callers pass in directly.
        /// </summary>
        public void g(string text)
        {
            try
            {
                this.F.n.g().a(TextByteUtil.HP(text));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        /// <summary>
        /// Uses a direct string cast, so a non-string result throws InvalidCastException where the
        /// as-based getters would return null. A null result passes through as null.
        /// </summary>
        public string N()
        {
            IConvertible convertible = this.F.n.g().DR();
            return (string) convertible;
        }
        
        /// <summary>
        /// Direct string cast on the IComparable that g().Dw returns. A non-string value throws
        /// InvalidCastException, and this is not wrapped.
        /// </summary>
        public string C()
        {
            IComparable comparable = this.F.n.g().Dw();
            return (string) comparable;
        }
        
        /// <summary>
        /// Passes the value unchanged to g().r. Only a CodedException is wrapped in FpO.
        /// </summary>
        public void w(string value)
        {
            try
            {
                this.F.n.g().r(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Casts the IEnumerable from g().Ac directly to string, so any other enumerable throws
        /// InvalidCastException.
        /// </summary>
        public string H()
        {
            System.Collections.IEnumerable enumerable = this.F.n.g().Ac();
            return (string) enumerable;
        }
        
        /// <summary>
        /// Direct cast of g().DP's result. A null result comes back as null.
        /// </summary>
        public string T()
        {
            IComparable<string> iComparable = this.F.n.g().DP();
            return (string) iComparable;
        }
        
        /// <summary>
        /// Returns g().DI's result converted with as, so a non-string becomes null.
        /// </summary>
        public string v()
        {
            object obj = this.F.n.g().DI();
            return obj as string;
        }
        
        /// <summary>
        /// Returns g().Do unchanged. Nothing is caught, as with the other getters.
        /// </summary>
        public bool L()
        {
            bool result = this.F.n.g().Do();
            return result;
        }
        
        /// <summary>
        /// Converted with as, so a non-string result becomes null.
        /// </summary>
        public string PW()
        {
            IComparable<string> iComparable = this.F.n.g().Dn();
            return iComparable as string;
        }
        
        /// <summary>
        /// Direct string cast of g().Dl's result.
        /// </summary>
        public string PP()
        {
            IComparable<string> iComparable = this.F.n.g().Dl();
            return (string) iComparable;
        }
        
        /// <summary>
        /// Direct string cast of g().Dz's result.
        /// </summary>
        public string Pk()
        {
            IComparable<string> iComparable = this.F.n.g().Dz();
            return (string) iComparable;
        }
        
        /// <summary>
        /// Writes through g().L. Only a CodedException is wrapped in FpO.
        /// </summary>
        public void Q(string value)
        {
            try
            {
                this.F.n.g().L(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Returns the int from g().AF unchanged.
        /// </summary>
        public int Py()
        {
            int result = this.F.n.g().AF();
            return result;
        }
        
        /// <summary>
        /// Converted with as, so a non-string result becomes null.
        /// </summary>
        public string Po()
        {
            System.Collections.IEnumerable enumerable = this.F.n.g().AD();
            return enumerable as string;
        }
        
        /// <summary>
        /// Converted with as, so a non-string result becomes null.
        /// </summary>
        public string PJ()
        {
            IEquatable<string> equatable = this.F.n.g().AA();
            return equatable as string;
        }
        
        /// <summary>
        /// The (byte[]) cast throws on an array of another element type, while B() would return
        /// null in that case.
        /// </summary>
        public byte[] PB()
        {
            Array array = this.F.n.g().J();
            return (byte[]) array;
        }
        
        /// <summary>
        /// This is the second byte input of g(), written through O. This method, D(byte[], int,
        /// int) and C(string) feed O the same way that v(byte[]), S(byte[], int, int) and g(string)
        /// feed a.
        /// </summary>
        public void r(byte[] data)
        {
            try
            {
                this.F.n.g().O(data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, '°', '\u008A') : (byte[]) null);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Takes a slice from TextByteUtil.S and sends it to g().O. Range handling for offset and
        /// length belongs to that helper.
        /// </summary>
        public void D(byte[] data, int offset, int length)
        {
            try
            {
                this.F.n.g().O(TextByteUtil.S(data, offset, length));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        /// <summary>
        /// Converts the text with TextByteUtil.HP and sends it to g().O.
        /// </summary>
        public void C(string text)
        {
            try
            {
                this.F.n.g().O(TextByteUtil.HP(text));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        /// <summary>
        /// Converted with as, so a non-string result from g().P becomes null.
        /// </summary>
        public string Pe()
        {
            object obj = this.F.n.g().P();
            return obj as string;
        }
        
        /// <summary>
        /// Writes through g().g. Only a CodedException is wrapped in FpO.
        /// </summary>
        public void Z(string value)
        {
            try
            {
                this.F.n.g().g(value);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        /// <summary>
        /// Returns the raw int from g().Q. PU turns it into a name, and Ke writes a number back.
        /// </summary>
        public int PM()
        {
            int sourceType = this.F.n.g().Q();
            return sourceType;
        }
        
        /// <summary>
        /// Maps 0 to 17 to fixed names. For example, 2 gives "PFXFILE" and 13 gives
        /// "SSHPUBLIC_KEY_FILE". Any other value raises a CodedException, which the catch below
        /// turns into FpO, so callers get FpO both for engine errors and for unknown values. These
        /// names are the same keys that KK accepts.
        /// </summary>
        public string PU()
        {
            int sourceType;
            try
            {
                sourceType = this.PM();
                switch (sourceType)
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
                        // The message includes the number. For example, 18 produces "The Enum
                        // value '18' is invalid." before it is wrapped.
                        throw new CodedException("The Enum value '" + sourceType + "' is invalid.");
                }
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Writes the int to g().H as given. There is no 0 to 17 check here like the one KK
        /// applies, so any range rule belongs to g().H.
        /// </summary>
        public void Ke(int value)
        {
            try
            {
                this.F.n.g().H(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Turns a name into its number and stores it through Ke. The value first goes through
        /// ResultColumn.F with fixed arguments, and the lookup uses the result of that call. For
        /// example, if that call yields "PFXBLOB", the lookup finds 3 and Ke(3) runs. The
        /// dictionary uses the default string comparer, so the match is exact and case-sensitive.
        /// </summary>
        public void KK(string value)
        {
            try
            {
                // A null value is rejected before ResultColumn.F is called. The CodedException
                // raised here is still wrapped in FpO by the catch below.
                if (value == null)
                    throw new CodedException("The Enum string value can't be null.");
                ICloneable iCloneable = ResultColumn.F<string>(value, 964, 'Ϲ');
                if (iCloneable != null)
                {
                    // The table is built on first use and kept in the shared static
                    // StringSwitchTables.rm, so later calls on any instance reuse it. Its keys and
                    // numbers match PU's switch one for one.
                    if (StringSwitchTables.rm == null)
                    {
                        Dictionary<string, int> dictionary = new Dictionary<string, int>(18);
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
                        dictionary.Add("XMLFILE", 16);
                        dictionary.Add("XMLBLOB", 17);
                        StringSwitchTables.rm = dictionary;
                    }
                    int key;
                    // The lookup uses the converted value, while the invalid-value message below
                    // quotes the original one.
                    if (StringSwitchTables.rm.TryGetValue((string) iCloneable, out key))
                    {
                        // Every key from 0 to 17 leads to the Ke call with the same number.
                        switch (key)
                        {
                            case 0:
                                this.Ke(0);
                                return;
                            case 1:
                                this.Ke(1);
                                return;
                            case 2:
                                this.Ke(2);
                                return;
                            case 3:
                                this.Ke(3);
                                return;
                            case 4:
                                this.Ke(4);
                                return;
                            case 5:
                                this.Ke(5);
                                return;
                            case 6:
                                this.Ke(6);
                                return;
                            case 7:
                                this.Ke(7);
                                return;
                            case 8:
                                this.Ke(8);
                                return;
                            case 9:
                                this.Ke(9);
                                return;
                            case 10:
                                this.Ke(10);
                                return;
                            case 11:
                                this.Ke(11);
                                return;
                            case 12:
                                this.Ke(12);
                                return;
                            case 13:
                                this.Ke(13);
                                return;
                            case 14:
                                this.Ke(14);
                                return;
                            case 15:
                                this.Ke(15);
                                return;
                            case 16:
                                this.Ke(16);
                                return;
                            case 17:
                                this.Ke(17);
                                return;
                        }
                    }
                }
                // Reached when ResultColumn.F returns null or its result is not one of the 18
                // keys.
                throw new CodedException("The Enum string value '" + value + "' is invalid.");
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Direct string cast of g().DG's result.
        /// </summary>
        public string PN()
        {
            IEquatable<string> equatable = this.F.n.g().DG();
            return (string) equatable;
        }
        
        /// <summary>
        /// Writes through g().J. Only a CodedException is wrapped in FpO.
        /// </summary>
        public void Kj(string value)
        {
            try
            {
                this.F.n.g().J(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Direct string cast of the ICloneable from g().Du.
        /// </summary>
        public string PG()
        {
            ICloneable iCloneable = this.F.n.g().Du();
            return (string) iCloneable;
        }
        
        /// <summary>
        /// Converted with as, so a non-string result becomes null.
        /// </summary>
        public string PR()
        {
            ICloneable iCloneable = this.F.n.g().Au();
            return iCloneable as string;
        }
        
        /// <summary>
        /// Converted with as, so a non-string result becomes null.
        /// </summary>
        public string PC()
        {
            IComparable<string> iComparable = this.F.n.g().AX();
            return iComparable as string;
        }
        
        /// <summary>
        /// Direct string cast of g().Ae's result.
        /// </summary>
        public string Ps()
        {
            object obj = this.F.n.g().Ae();
            return (string) obj;
        }
        
        /// <summary>
        /// Direct string cast of g().AK's result.
        /// </summary>
        public string PH()
        {
            IComparable comparable = this.F.n.g().AK();
            return (string) comparable;
        }
        
        /// <summary>
        /// Writes through g().Z. Only a CodedException is wrapped in FpO.
        /// </summary>
        public void Ku(string value)
        {
            try
            {
                this.F.n.g().Z(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Returns the int from g().Aw unchanged.
        /// </summary>
        public int PA()
        {
            int result = this.F.n.g().Aw();
            return result;
        }
        
        /// <summary>
        /// Writes the int to g().HK as given, with no range check here.
        /// </summary>
        public void KF(int value)
        {
            try
            {
                this.F.n.g().HK(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Converted with as, so a non-string result becomes null.
        /// </summary>
        public string PT()
        {
            IComparable comparable = this.F.n.g().Ay();
            return comparable as string;
        }
        
        /// <summary>
        /// Hands the entry list from F.n.S(), the value and two fixed numbers to RHn.j. Nothing is
        /// caught, so any error reaches the caller unwrapped.
        /// </summary>
        public void Kd(int value)
        {
            RHn.j<System.Collections.ArrayList>(this.F.n.S(), value, 183, '¾');
        }
        
        /// <summary>
        /// Passes the entry list and two fixed numbers to RXH.a. Errors are not wrapped.
        /// </summary>
        public void PF()
        {
            RXH.a<System.Collections.ArrayList>(this.F.n.S(), 48, 76);
        }
        
        /// <summary>
        /// Gives ListAddProxy.R the entry list and a new FnR built with no arguments.
        /// </summary>
        public void PI()
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(this.F.n.S(), (object) new FnR(), 494, 397);
        }
        
        /// <summary>
        /// Works like PI, but builds the FnR from the four arguments in the order given.
        /// </summary>
        public void v(string first, string second, int number, string third)
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(this.F.n.S(), (object) new FnR(first, second, number, third), 984, 955);
        }
        
        /// <summary>
        /// Returns the int that aR.O gives for the entry list.
        /// </summary>
        public int Pq()
        {
            int count = aR.O<System.Collections.ArrayList>(this.F.n.S(), 'ǿ', 'ƚ');
            return count;
        }
        
        /// <summary>
        /// Fetches the entry at index through MM.E and casts it to FnR. An entry that is not an FnR
        /// throws InvalidCastException. Nothing is caught, so index errors also reach the caller
        /// unwrapped. All the index accessors below take this path and differ only in which FnR
        /// member they use.
        /// </summary>
        public string Ko(int index)
        {
            IConvertible convertible = ((FnR) MM.E<System.Collections.ArrayList>(this.F.n.S(), index, 564, 570)).S();
            return convertible as string;
        }
        
        /// <summary>
        /// Sets the entry's value through its f. Only a CodedException, from either the fetch or
        /// the set, is wrapped in FpO.
        /// </summary>
        public void f(int index, string value)
        {
            try
            {
                ((FnR) MM.E<System.Collections.ArrayList>(this.F.n.S(), index, 988, 978)).f(value);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Reads the entry's v and casts it directly to string.
        /// </summary>
        public string KY(int index)
        {
            IComparable comparable = ((FnR) MM.E<System.Collections.ArrayList>(this.F.n.S(), index, 461, 451)).v();
            return (string) comparable;
        }
        
        /// <summary>
        /// Sets through the entry's C, wrapping only a CodedException.
        /// </summary>
        public void C(int index, string value)
        {
            try
            {
                ((FnR) MM.E<System.Collections.ArrayList>(this.F.n.S(), index, 526, 512)).C(value);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Returns the entry's u as an int.
        /// </summary>
        public int KM(int index)
        {
            int result = ((FnR) MM.E<System.Collections.ArrayList>(this.F.n.S(), index, 774, 776)).u();
            return result;
        }
        
        /// <summary>
        /// Sets the entry's int through K, wrapping only a CodedException.
        /// </summary>
        public void S(int index, int value)
        {
            try
            {
                ((FnR) MM.E<System.Collections.ArrayList>(this.F.n.S(), index, 331, 325)).K(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Reads the entry's X and casts it directly to string.
        /// </summary>
        public string KX(int index)
        {
            IComparable comparable = ((FnR) MM.E<System.Collections.ArrayList>(this.F.n.S(), index, 832, 846)).X();
            return (string) comparable;
        }
        
        /// <summary>
        /// Sets through the entry's m, wrapping only a CodedException.
        /// </summary>
        public void v(int index, string value)
        {
            try
            {
                ((FnR) MM.E<System.Collections.ArrayList>(this.F.n.S(), index, 360, 358)).m(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Reads VI directly from the engine, not from g() or m(), and casts the result to string.
        /// </summary>
        public string Pv()
        {
            IConvertible convertible = this.F.n.VI();
            return (string) convertible;
        }
        
        /// <summary>
        /// Passes the value to Vp, the same call the constructor makes with "3DES".
        /// </summary>
        public void KS(string value)
        {
            try
            {
                this.F.n.Vp(value);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Views the engine as Fkv before calling L. If the engine is not an Fkv, the cast throws
        /// InvalidCastException.
        /// </summary>
        public string Pd()
        {
            ICloneable iCloneable = ((Fkv) this.F.n).L();
            return iCloneable as string;
        }
        
        /// <summary>
        /// Passes the value to the engine's i.
        /// </summary>
        public void Kh(string value)
        {
            try
            {
                this.F.n.i(value);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        /// <summary>
        /// Calls K on the engine viewed as Fkv and casts the result directly to string.
        /// </summary>
        public string Px()
        {
            object obj = ((Fkv) this.F.n).K();
            return (string) obj;
        }
        
        /// <summary>
        /// Passes the value to the engine's Q.
        /// </summary>
        public void Kv(string value)
        {
            try
            {
                this.F.n.Q(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Direct string cast of the engine's f() result.
        /// </summary>
        public string PL()
        {
            object obj = this.F.n.f();
            return (string) obj;
        }
        
        /// <summary>
        /// Passes the value to the engine's r(string), not to the r(RSS) that the second RSS family
        /// calls.
        /// </summary>
        public void Kl(string value)
        {
            try
            {
                this.F.n.r(value);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Direct string cast of the engine's B() result.
        /// </summary>
        public string Pz()
        {
            object obj = this.F.n.B();
            return (string) obj;
        }
        
        /// <summary>
        /// Calls y on the engine viewed as Fkv. Only a CodedException is wrapped.
        /// </summary>
        public void Kt(string value)
        {
            try
            {
                ((Fkv) this.F.n).y(value);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Reads D from the engine viewed as Fkv.
        /// </summary>
        public bool kP()
        {
            bool result = ((Fkv) this.F.n).D();
            return result;
        }
        
        /// <summary>
        /// Calls tP, the same method the constructor calls with false.
        /// </summary>
        public void Kg(bool value)
        {
            try
            {
                this.F.n.tP(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Start of the second RSS family. Its overloads handle arguments exactly like P() through
        /// L(int, byte[], string, byte[], bool), but they pass the RSS to the engine's r instead of
        /// D. Here null is passed, while kJ passes an empty RSS, so the engine receives different
        /// values from the two.
        /// </summary>
        public void ky()
        {
            try
            {
                this.F.n.r((RSS) null);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        public void kJ()
        {
            try
            {
                this.F.n.r(new RSS());
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// The flag is the RSS's only argument.
        /// </summary>
        public void KA(bool flag)
        {
            try
            {
                this.F.n.r(new RSS(flag));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// A null text reaches the RSS unchanged.
        /// </summary>
        public void Kn(string text)
        {
            try
            {
                this.F.n.r(new RSS(text));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        public void O(string text, bool flag)
        {
            try
            {
                this.F.n.r(new RSS(text, flag));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// A non-null array goes through ndF.T, and a null array reaches the RSS as null.
        /// </summary>
        public void Kw(byte[] data)
        {
            try
            {
                this.F.n.r(new RSS(data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, '̝', '̧') : (byte[]) null));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Adapts the array the same way Kw does, with the flag added as the second RSS argument.
        /// </summary>
        public void L(byte[] data, bool flag)
        {
            try
            {
                this.F.n.r(new RSS(data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'ί', 'Ε') : (byte[]) null, flag));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Passes kind and the three strings in the order given. Nothing checks kind here.
        /// </summary>
        public void u(int kind, string first, string second, string third)
        {
            try
            {
                this.F.n.r(new RSS(kind, first, second, third));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        public void C(int kind, string first, string second, string third, bool flag)
        {
            try
            {
                this.F.n.r(new RSS(kind, first, second, third, flag));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// The strings come before the array, which selects the same RSS constructor that K(int,
        /// string, string, byte[]) uses.
        /// </summary>
        public void Q(int kind, string first, string second, byte[] data)
        {
            try
            {
                this.F.n.r(new RSS(kind, first, second, data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'ĕ', 'į') : (byte[]) null));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        public void m(int kind, string first, string second, byte[] data, bool flag)
        {
            try
            {
                this.F.n.r(new RSS(kind, first, second, data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'ʍ', 'ʷ') : (byte[]) null, flag));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// The array comes right after kind, matching E(...) in the D family.
        /// </summary>
        public void g(int kind, byte[] data, string first, string second)
        {
            try
            {
                this.F.n.r(new RSS(kind, data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, '\u009E', '¤') : (byte[]) null, first, second));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        public void B(int kind, byte[] data, string first, string second, bool flag)
        {
            try
            {
                this.F.n.r(new RSS(kind, data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'Ϲ', 'σ') : (byte[]) null, first, second, flag));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// The two arrays are adapted separately, and either may be null.
        /// </summary>
        public void m(int kind, byte[] data, string text, byte[] extra)
        {
            try
            {
                this.F.n.r(new RSS(kind, data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'į', 'ĕ') : (byte[]) null, text, extra != null ? (byte[]) ndF.T<System.Array>((System.Array) extra, 'y', 'C') : (byte[]) null));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        public void yx(int kind, byte[] data, string text, byte[] extra, bool flag)
        {
            try
            {
                this.F.n.r(new RSS(kind, data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, '̀', 'ͺ') : (byte[]) null, text, extra != null ? (byte[]) ndF.T<System.Array>((System.Array) extra, '̷', '̍') : (byte[]) null, flag));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Reads from the m() sub-object. The members from here through yF mirror J through PT one
        /// for one, but they target m() instead of g(). As before, the getters catch nothing.
        /// </summary>
        public string kB()
        {
            IEnumerable<char> enumerable = this.F.n.m().DH();
            return enumerable as string;
        }
        
        /// <summary>
        /// The (byte[]) cast throws on an array of another element type.
        /// </summary>
        public byte[] kN()
        {
            Array array = this.F.n.m().S();
            return (byte[]) array;
        }
        
        /// <summary>
        /// First byte input of m(), written through a. A null array reaches it as null.
        /// </summary>
        public void KQ(byte[] data)
        {
            try
            {
                this.F.n.m().a(data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, '\u0095', '¯') : (byte[]) null);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        /// <summary>
        /// Slice from TextByteUtil.S, sent to m().a.
        /// </summary>
        public void v(byte[] data, int offset, int length)
        {
            try
            {
                this.F.n.m().a(TextByteUtil.S(data, offset, length));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Converts the text with TextByteUtil.HP and sends it to m().a.
        /// </summary>
        public void Kb(string text)
        {
            try
            {
                this.F.n.m().a(TextByteUtil.HP(text));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Converted with as, so a non-string result becomes null.
        /// </summary>
        public string kC()
        {
            ICloneable iCloneable = this.F.n.m().DR();
            return iCloneable as string;
        }
        
        public string kH()
        {
            IComparable comparable = this.F.n.m().Dw();
            return comparable as string;
        }
        
        /// <summary>
        /// Writes through m().r. Only a CodedException is wrapped.
        /// </summary>
        public void Kr(string value)
        {
            try
            {
                this.F.n.m().r(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Direct string cast of m().Ac's result.
        /// </summary>
        public string kT()
        {
            IComparable comparable = this.F.n.m().Ac();
            return (string) comparable;
        }
        
        public string kv()
        {
            IEnumerable<char> enumerable = this.F.n.m().DP();
            return (string) enumerable;
        }
        
        public string kL()
        {
            object obj = this.F.n.m().DI();
            return (string) obj;
        }
        
        /// <summary>
        /// Returns m().Do unchanged.
        /// </summary>
        public bool yW()
        {
            bool result = this.F.n.m().Do();
            return result;
        }
        
        public string yP()
        {
            System.Collections.IEnumerable enumerable = this.F.n.m().Dn();
            return enumerable as string;
        }
        
        public string yk()
        {
            IEnumerable<char> enumerable = this.F.n.m().Dl();
            return (string) enumerable;
        }
        
        public string yy()
        {
            ICloneable iCloneable = this.F.n.m().Dz();
            return (string) iCloneable;
        }
        
        /// <summary>
        /// Writes through m().L. Only a CodedException is wrapped.
        /// </summary>
        public void KI(string value)
        {
            try
            {
                this.F.n.m().L(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Returns the int from m().AF unchanged.
        /// </summary>
        public int yo()
        {
            int result = this.F.n.m().AF();
            return result;
        }
        
        public string yJ()
        {
            object obj = this.F.n.m().AD();
            return obj as string;
        }
        
        public string yB()
        {
            System.Collections.IEnumerable enumerable = this.F.n.m().AA();
            return enumerable as string;
        }
        
        /// <summary>
        /// Converted with as, so an array of another element type becomes null.
        /// </summary>
        public byte[] ye()
        {
            Array array = this.F.n.m().J();
            return array as byte[];
        }
        
        /// <summary>
        /// Second byte input of m(), written through O.
        /// </summary>
        public void Kp(byte[] data)
        {
            try
            {
                this.F.n.m().O(data != null ? (byte[]) ndF.T<System.Array>((System.Array) data, 'e', '_') : (byte[]) null);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Slice from TextByteUtil.S, sent to m().O.
        /// </summary>
        public void T(byte[] data, int offset, int length)
        {
            try
            {
                this.F.n.m().O(TextByteUtil.S(data, offset, length));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Converts the text with TextByteUtil.HP and sends it to m().O.
        /// </summary>
        public void KC(string text)
        {
            try
            {
                this.F.n.m().O(TextByteUtil.HP(text));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        public string yM()
        {
            ICloneable iCloneable = this.F.n.m().P();
            return iCloneable as string;
        }
        
        /// <summary>
        /// Writes through m().g. Only a CodedException is wrapped.
        /// </summary>
        public void KZ(string value)
        {
            try
            {
                this.F.n.m().g(value);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Returns the raw int from m().Q. yN turns it into a name, and jK writes a number back.
        /// </summary>
        public int yU()
        {
            int sourceType = this.F.n.m().Q();
            return sourceType;
        }
        
        /// <summary>
        /// Uses the same 0 to 17 mapping as PU, but reads the number from m() through yU. Unknown
        /// values end as FpO, just as in PU.
        /// </summary>
        public string yN()
        {
            int sourceType;
            try
            {
                sourceType = this.yU();
                switch (sourceType)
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
                        throw new CodedException("The Enum value '" + sourceType + "' is invalid.");
                }
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Writes the int to m().H as given, without the range check that ju applies.
        /// </summary>
        public void jK(int value)
        {
            try
            {
                this.F.n.m().H(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Works like KK, but has its own shared table, StringSwitchTables.rx, and calls
        /// ResultColumn.F with different fixed arguments. The number goes to jK, so this writes m()
        /// rather than g(). A null value is rejected first, and that rejection is also wrapped in
        /// FpO.
        /// </summary>
        public void ju(string value)
        {
            try
            {
                if (value == null)
                    throw new CodedException("The Enum string value can't be null.");
                IEquatable<string> equatable = ResultColumn.F<string>(value, 978, 'ϯ');
                if (equatable != null)
                {
                    // Built on first use and shared by every instance afterwards. Its keys and
                    // numbers match yN's switch.
                    if (StringSwitchTables.rx == null)
                    {
                        Dictionary<string, int> dictionary = new Dictionary<string, int>(18);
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
                        dictionary.Add("XMLFILE", 16);
                        dictionary.Add("XMLBLOB", 17);
                        StringSwitchTables.rx = dictionary;
                    }
                    int key;
                    // Converts with as string here, where KK uses a direct cast. For a string
                    // result, both produce the same key.
                    if (StringSwitchTables.rx.TryGetValue(equatable as string, out key))
                    {
                        switch (key)
                        {
                            case 0:
                                this.jK(0);
                                return;
                            case 1:
                                this.jK(1);
                                return;
                            case 2:
                                this.jK(2);
                                return;
                            case 3:
                                this.jK(3);
                                return;
                            case 4:
                                this.jK(4);
                                return;
                            case 5:
                                this.jK(5);
                                return;
                            case 6:
                                this.jK(6);
                                return;
                            case 7:
                                this.jK(7);
                                return;
                            case 8:
                                this.jK(8);
                                return;
                            case 9:
                                this.jK(9);
                                return;
                            case 10:
                                this.jK(10);
                                return;
                            case 11:
                                this.jK(11);
                                return;
                            case 12:
                                this.jK(12);
                                return;
                            case 13:
                                this.jK(13);
                                return;
                            case 14:
                                this.jK(14);
                                return;
                            case 15:
                                this.jK(15);
                                return;
                            case 16:
                                this.jK(16);
                                return;
                            case 17:
                                this.jK(17);
                                return;
                        }
                    }
                }
                // Reached when ResultColumn.F returns null or its result is not a key. The message
                // quotes the original value.
                throw new CodedException("The Enum string value '" + value + "' is invalid.");
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        public string yG()
        {
            object obj = this.F.n.m().DG();
            return obj as string;
        }
        
        /// <summary>
        /// Writes through m().J. Only a CodedException is wrapped.
        /// </summary>
        public void jX(string value)
        {
            try
            {
                this.F.n.m().J(value);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        public string yR()
        {
            IEnumerable<char> enumerable = this.F.n.m().Du();
            return (string) enumerable;
        }
        
        public string yC()
        {
            object obj = this.F.n.m().Au();
            return obj as string;
        }
        
        public string ys()
        {
            ICloneable iCloneable = this.F.n.m().AX();
            return iCloneable as string;
        }
        
        public string yH()
        {
            IComparable<string> iComparable = this.F.n.m().Ae();
            return (string) iComparable;
        }
        
        public string yA()
        {
            object obj = this.F.n.m().AK();
            return (string) obj;
        }
        
        /// <summary>
        /// Writes through m().Z. Only a CodedException is wrapped.
        /// </summary>
        public void jS(string value)
        {
            try
            {
                this.F.n.m().Z(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Returns the int from m().Aw unchanged.
        /// </summary>
        public int yT()
        {
            int result = this.F.n.m().Aw();
            return result;
        }
        
        /// <summary>
        /// Writes the int to m().HK as given.
        /// </summary>
        public void jv(int value)
        {
            try
            {
                this.F.n.m().HK(value);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        public string yF()
        {
            object obj = this.F.n.m().Ay();
            return obj as string;
        }
        
        /// <summary>
        /// Reads the engine's C() directly. Converting with as byte[] turns any result that is not
        /// a byte[] into null.
        /// </summary>
        public byte[] yI()
        {
            object data = this.F.n.C();
            return data as byte[];
        }
        
        /// <summary>
        /// Unlike the other byte[] setters, this passes the array to the engine's B without running
        /// it through ndF.T. Null and non-null arrays both reach B unchanged.
        /// </summary>
        public void jg(byte[] data)
        {
            try
            {
                this.F.n.B(data);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        /// <summary>
        /// Sends the slice from TextByteUtil.S to the same B that jg uses.
        /// </summary>
        public void X(byte[] data, int offset, int length)
        {
            try
            {
                this.F.n.B(TextByteUtil.S(data, offset, length));
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Converts the text with Rij.T, passing the engine's current bl() value as the second
        /// argument, and then sends the result to B. The engine is used twice here, first to read
        /// bl() and then to receive the bytes.
        /// </summary>
        public void jw(string text)
        {
            try
            {
                this.F.n.B(Rij.T(text, this.F.n.bl()));
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Calls m(text) on the engine viewed as ComponentCore and converts the result with as.
        /// Unlike the plain getters, this one wraps a CodedException in FpO.
        /// </summary>
        public string jQ(string text)
        {
            try
            {
                IEquatable<string> equatable = ((ComponentCore) this.F.n).m(text);
                return equatable as string;
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Runs the engine's O with no arguments, wrapping only a CodedException.
        /// </summary>
        public void yq()
        {
            try
            {
                this.F.n.O();
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Calls C on the engine viewed as FkY. A failed cast throws InvalidCastException, and this
        /// is not wrapped.
        /// </summary>
        public void yv()
        {
            try
            {
                ((FkY) this.F.n).C();
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        /// <summary>
        /// Runs the engine's K with no arguments.
        /// </summary>
        public void yd()
        {
            try
            {
                this.F.n.K();
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO(obj as CodedException);
            }
        }
        
        /// <summary>
        /// Runs the engine's Fx with no arguments.
        /// </summary>
        public void yx()
        {
            try
            {
                this.F.n.Fx();
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Casts the stream to StreamWrapperBase before passing it to the engine's P. A stream of
        /// any other type throws InvalidCastException, which is not wrapped. A null stream passes
        /// the cast and reaches P as null.
        /// </summary>
        public void jr(Stream stream)
        {
            try
            {
                this.F.n.P((StreamWrapperBase) stream);
            }
            catch (CodedException Ex)
            {
                CodedException error = Ex;
                throw new FpO(error);
            }
        }
        
        /// <summary>
        /// Same as jr, but calls the engine's u.
        /// </summary>
        public void jC(Stream stream)
        {
            try
            {
                this.F.n.u((StreamWrapperBase) stream);
            }
            catch (CodedException Ex)
            {
                object obj = (object) Ex;
                throw new FpO((CodedException) obj);
            }
        }
        
        /// <summary>
        /// Forwards to the listener's Yd with the arguments unchanged, and returns silently when no
        /// listener is set. Because u is read on each call, a listener set through K(listener)
        /// applies from the next call on. The method is virtual, so a subclass can intercept it.
        /// </summary>
        public virtual void RF(string first, int number, string second)
        {
            if (this.F.u == null)
                return;
            this.F.u.Yd(first, number, second);
        }
        
        /// <summary>
        /// Forwards to the listener's qp, or does nothing when no listener is set.
        /// </summary>
        public virtual void YI(int number, string text)
        {
            if (this.F.u == null)
                return;
            this.F.u.qp(number, text);
        }
        
        /// <summary>
        /// Forwards to the listener's ex. The flags array is passed by reference, so any change the
        /// listener makes to its elements is visible to whoever called xd.
        /// </summary>
        public virtual void xd(long amount, int first, int second, bool[] flags)
        {
            if (this.F.u == null)
                return;
            this.F.u.ex(amount, first, second, flags);
        }
        
        /// <summary>
        /// Forwards the text to the listener's zz, or does nothing when no listener is set.
        /// </summary>
        public virtual void VW(string text)
        {
            if (this.F.u == null)
                return;
            this.F.u.zz(text);
        }
    }
}

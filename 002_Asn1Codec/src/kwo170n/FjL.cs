using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;

namespace kwo170n
{
    /// <summary>
    /// Represents the CryptAPI class.
    /// </summary>
    internal class FjL : FEk, IDisposable
    {
        #region  Fields

        public const int jql = 0;

        public const int l = 1;

        public const int j = 2;

        public const int jqm = 3;

        public const int k = 4;

        public const int V = 5;

        public const int jqn = 6;

        public const int o = 7;

        public const int t = 8;

        public const int R = 9;

        public const int p = 10;

        public const int jqo = 11;

        public const int s = 12;

        #endregion  Fields


        private FBM.W state;

        /// <summary>
        /// Default constructor of the CryptAPI class.
        /// </summary>
        public FjL() : this(null)
        {
        }



        /// <summary>
        /// Initializes a new instance of the CryptAPI class with a CryptAPI listener.
        /// </summary>
        ///
        /// <param name="listener">
        /// A CryptAPI listener.
        /// </param>
        public FjL(FjS listener)
        {
            this.state = new FBM.W();

            // The holder and listener are cleared first, then the listener is stored, so a null
            // listener simply disables the event forwarding below.
            this.state.q = null as RZj;

            this.state.O = null as FjS;

            this.state.O = listener;

            // Setup failures of type CodedException are swallowed, so the object can be left with state.q
            // null or only partly set; later calls that use state.q will then fail.
            try
            {
                this.state.q = new RZj(this, this);

                // Defaults are applied in order: mode 0 (HS256), empty thumbprint, empty public
                // and private key bytes, empty key strings and the jks style flag off.
                this.state.q.S(0);

                this.state.q.m("");

                this.state.q.K(new byte[0]);

                this.state.q.v(new byte[0]);

                this.state.q.C("");

                this.state.q.f("");

                this.state.q.O(false);
            }
            catch (CodedException)
            {
            }
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public void Dispose()
        {
            // Dispose can be called more than once; after the first call state.q is null and
            // further calls do nothing.
            if (this.state.q != null)
            {
                this.state.q.Dispose();

                this.state.q = null as RZj;
            }
        }

        /// <summary>
        /// Sets a CryptAPI listener.
        /// </summary>
        ///
        /// <param name="listener">
        /// CryptAPI listener.
        /// </param>
        public void zF(FjS listener)
        {
            this.state.O = listener;
        }

        /// <summary>
        /// Returns the signature algorithm mode.
        /// </summary>
        public int v()
        {
            int result = this.state.q.S();

            return result;
        }

        /// <summary>
        /// Represents the String version for property EnumCryptAPIAlgorithm.
        /// </summary>
        public string X()
        {
            int value = 0;

            try
            {
                value = this.v();

                switch (value)
                {
                    case 0: return "HS256";

                    case 1: return "HS384";

                    case 2: return "HS512";

                    case 3: return "RS256";

                    case 4: return "RS384";

                    case 5: return "RS512";

                    case 6: return "ES256";

                    case 7: return "ES384";

                    case 8: return "ES512";

                    case 9: return "PS256";

                    case 10: return "PS384";

                    case 11: return "PS512";

                    case 12: return "NONE";

                    // Any mode outside 0 to 12 is reported as invalid; the names here must stay in
                    // the same order as the constants and the table in zz so a round trip from
                    // name to number and back gives the same name.
                    default: throw new CodedException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (CodedException exception)
            {
                // Library errors of type CodedException are rethrown wrapped in FpO, so callers only ever see
                // FpO from this method.
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Sets the signature algorithm mode. The default value is JWA_HS256.
        /// </summary>
        ///
        /// <param name="value">
        /// The signature algorithm mode to set.
        /// </param>
        public void zV(int value)
        {
            try
            {
                this.state.q.S(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Sets the signature algorithm mode from its name.
        /// </summary>
        ///
        /// <param name="value">
        /// The name of the signature algorithm.
        /// </param>
        public void zz(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                // The name is passed through ResultColumn.F before lookup, and only a string result is
                // accepted; any other result is reported as an invalid name rather than as a null.
                object obj = ResultColumn.F<string>(value, 805, '\u0318');

                if (!(obj is string)) {
                    throw new CodedException(
                      "The Enum string value '"
                      + value + "' is invalid.");
                }

                string member = (string)obj;

                // The name-to-number table is built once on first use and cached in a static
                // field, so later calls reuse it; building it is not locked, so two threads may
                // each build one and the last assignment wins, with identical contents.
                if (StringSwitchTables.kqv == null)
                {
                    var dictionary = new Dictionary<string, int>(13);

                    dictionary.Add("HS256", 0);

                    dictionary.Add("HS384", 1);

                    dictionary.Add("HS512", 2);

                    dictionary.Add("RS256", 3);

                    dictionary.Add("RS384", 4);

                    dictionary.Add("RS512", 5);

                    dictionary.Add("ES256", 6);

                    dictionary.Add("ES384", 7);

                    dictionary.Add("ES512", 8);

                    dictionary.Add("PS256", 9);

                    dictionary.Add("PS384", 10);

                    dictionary.Add("PS512", 11);

                    dictionary.Add("NONE", 12);

                    StringSwitchTables.kqv = dictionary;
                }

                int index;

                // Lookup is by the exact key text, so the name must match one of the thirteen
                // entries as stored, for example "RS256" maps to 3.
                if (StringSwitchTables.kqv.TryGetValue(member, out index))
                {
                    switch (index)
                    {
                        case 0: this.zV(0); return;

                        case 1: this.zV(1); return;

                        case 2: this.zV(2); return;

                        case 3: this.zV(3); return;

                        case 4: this.zV(4); return;

                        case 5: this.zV(5); return;

                        case 6: this.zV(6); return;

                        case 7: this.zV(7); return;

                        case 8: this.zV(8); return;

                        case 9: this.zV(9); return;

                        case 10: this.zV(10); return;

                        case 11: this.zV(11); return;

                        case 12: this.zV(12); return;
                    }
                }

                // Reached both when the name is not in the table and when the switch falls
                // through, so every unknown name ends here with the same message.
                throw new CodedException("The Enum string value '" + value
                  + "' is invalid.");
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Clears the key.
        /// </summary>
        public void T()
        {
            try
            {
                this.state.q.i(null);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Sets an empty key.
        /// </summary>
        public void L()
        {
            try
            {
                this.state.q.i(new RSS());
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Sets an empty key with the given flag.
        /// </summary>
        ///
        /// <param name="force">
        /// The flag passed to the key.
        /// </param>
        public void lAA(bool force)
        {
            try
            {
                this.state.q.i(new RSS(force));
            }
            catch (CodedException exception) {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Set a custom signature algorithm.
        /// </summary>
        ///
        /// <param name="algorithm">
        /// The custom signature algorithm.
        /// </param>
        public void lAl(string algorithm)
        {
            try
            {
                this.state.q.i(new RSS(algorithm));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Set a custom signature algorithm with the given flag.
        /// </summary>
        ///
        /// <param name="force">
        /// The flag passed to the key.
        /// </param>
        ///
        /// <param name="algorithm">
        /// The custom signature algorithm.
        /// </param>
        public void T(string algorithm, bool force)
        {
            try
            {
                this.state.q.i(new RSS(algorithm, force));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Set a key in byte array.
        /// </summary>
        ///
        /// <param name="key">
        /// The shared key.
        /// </param>
        public void lAx(byte[] key)
        {
            try
            {
                // The caller's array is cloned before it is handed on, so later changes by the
                // caller do not alter the stored key; a null array is passed on as null.
                this.state.q.i(new RSS((key != null ? (byte[])key.Clone() : null)));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Set a key in byte array with the given flag.
        /// </summary>
        ///
        /// <param name="force">
        /// The flag passed to the key.
        /// </param>
        ///
        /// <param name="key">
        /// The shared key.
        /// </param>
        public void B(byte[] key, bool force)
        {
            try
            {
                this.state.q.i(new RSS((key != null ? (byte[])key.Clone() : null), force));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Set a key from a certificate store.
        /// </summary>
        ///
        /// <param name="storeType">
        /// The certificate store type.
        /// </param>
        ///
        /// <param name="storeLocation">
        /// The certificate file location.
        /// </param>
        ///
        /// <param name="storePassword">
        /// The password of the store.
        /// </param>
        ///
        /// <param name="storeSubject">
        /// The store subject.
        /// </param>
        public void v(int storeType, string storeLocation, string storePassword, string storeSubject)
        {
            try
            {
                this.state.q.i(new RSS(storeType, storeLocation, storePassword, storeSubject));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Set a key from a certificate store with the given flag.
        /// </summary>
        ///
        /// <param name="storeType">
        /// The certificate store type.
        /// </param>
        ///
        /// <param name="storeLocation">
        /// The certificate file location.
        /// </param>
        ///
        /// <param name="storePassword">
        /// The password of the store.
        /// </param>
        ///
        /// <param name="storeSubject">
        /// The store subject.
        /// </param>
        ///
        /// <param name="force">
        /// The flag passed to the key.
        /// </param>
        public void f(int storeType, string storeLocation, string storePassword, string storeSubject,
          bool force)
        {
            try
            {
                this.state.q.i(new RSS(storeType, storeLocation, storePassword, storeSubject, force));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Set a key from a certificate store location and key bytes.
        /// </summary>
        ///
        /// <param name="storeType">
        /// The certificate store type.
        /// </param>
        ///
        /// <param name="storeLocation">
        /// The certificate file location.
        /// </param>
        ///
        /// <param name="storePassword">
        /// The password of the store.
        /// </param>
        ///
        /// <param name="key">
        /// The key bytes.
        /// </param>
        public void X(int storeType, string storeLocation, string storePassword, byte[] key)
        {
            try
            {
                this.state.q.i(new RSS(storeType, storeLocation, storePassword, (key != null ? (byte[])key.Clone() : null)));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Set a key from a certificate store location and key bytes with the given flag.
        /// </summary>
        ///
        /// <param name="storeType">
        /// The certificate store type.
        /// </param>
        ///
        /// <param name="storeLocation">
        /// The certificate file location.
        /// </param>
        ///
        /// <param name="storePassword">
        /// The password of the store.
        /// </param>
        ///
        /// <param name="key">
        /// The key bytes.
        /// </param>
        ///
        /// <param name="force">
        /// The flag passed to the key.
        /// </param>
        public void Q(int storeType, string storeLocation, string storePassword, byte[] key, bool force)
        {
            try
            {
                this.state.q.i(new RSS(storeType, storeLocation, storePassword, (key != null ? (byte[])key.Clone() : null), force));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Set the certificate from store data.
        /// </summary>
        ///
        /// <param name="storeType">
        /// The certificate store type.
        /// </param>
        ///
        /// <param name="storeData">
        /// The store data.
        /// </param>
        ///
        /// <param name="storePassword">
        /// The password of the store.
        /// </param>
        ///
        /// <param name="storeSubject">
        /// The store Subject.
        /// </param>
        public void T(int storeType, byte[] storeData, string storePassword, string storeSubject)
        {
            try
            {
                // The store data is cloned for the same reason as the key bytes; null stays null.
                this.state.q.i(new RSS(storeType, (storeData != null ? (byte[])storeData.Clone() : null),
                  storePassword, storeSubject));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Set the certificate from store data with the given flag.
        /// </summary>
        ///
        /// <param name="storeType">
        /// The certificate store type.
        /// </param>
        ///
        /// <param name="storeData">
        /// The store data.
        /// </param>
        ///
        /// <param name="storePassword">
        /// The password of the store.
        /// </param>
        ///
        /// <param name="storeSubject">
        /// The store Subject.
        /// </param>
        ///
        /// <param name="force">
        /// The flag passed to the key.
        /// </param>
        public void v(int storeType, byte[] storeData, string storePassword, string storeSubject, bool force)
        {
            try
            {
                this.state.q.i(new RSS(storeType, (storeData != null ? (byte[])storeData.Clone() : null),
                  storePassword, storeSubject, force));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Set the certificate in byte array.
        /// </summary>
        ///
        /// <param name="storeType">
        /// The certificate store type.
        /// </param>
        ///
        /// <param name="storeData">
        /// The store data.
        /// </param>
        ///
        /// <param name="storePassword">
        /// The password of the store.
        /// </param>
        ///
        /// <param name="key">
        /// The key bytes.
        /// </param>
        public void L(int storeType, byte[] storeData, string storePassword, byte[] key)
        {
            try
            {
                this.state.q.i(new RSS(storeType, (storeData != null ? (byte[])storeData.Clone() : null),
                  storePassword, (key != null ? (byte[])key.Clone() : null)));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Set the certificate in byte array with the given flag.
        /// </summary>
        ///
        /// <param name="storeType">
        /// The certificate store type.
        /// </param>
        ///
        /// <param name="storeData">
        /// The store data.
        /// </param>
        ///
        /// <param name="storePassword">
        /// The password of the store.
        /// </param>
        ///
        /// <param name="key">
        /// The key bytes.
        /// </param>
        ///
        /// <param name="force">
        /// The flag passed to the key.
        /// </param>
        public void N(int storeType, byte[] storeData, string storePassword, byte[] key, bool force)
        {
            try
            {
                this.state.q.i(new RSS(storeType, (storeData != null ? (byte[])storeData.Clone() : null),
                  storePassword, (key != null ? (byte[])key.Clone() : null), force));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Returns a key in string.
        /// </summary>
        public string P()
        {
            // Reads go straight through state.q.i(), so calling them after T() has cleared the
            // key, or after Dispose, fails with an exception that is not wrapped in FpO.
            object result = (string)this.state.q.i().DH();

            return result as string;
        }

        /// <summary>
        /// Returns a key in byte array.
        /// </summary>
        public byte[] D()
        {
            byte[] result = (byte[])this.state.q.i().S();

            return result;
        }

        /// <summary>
        /// Sets a key in byte[].
        /// </summary>
        ///
        /// <param name="value">
        /// Array of bytes.
        /// </param>
        public void lAe(byte[] value)
        {
            try
            {
                this.state.q.i().a((value != null ? (byte[])value.Clone() : null));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Sets a key from part of a byte[].
        /// </summary>
        ///
        /// <param name="value">
        /// Array of bytes.
        /// </param>
        ///
        /// <param name="index">
        /// The index of byte array.
        /// </param>
        ///
        /// <param name="length">
        /// The byte array length.
        /// </param>
        public void K(byte[] value, int index, int length)
        {
            try
            {
                // TextByteUtil.S takes the slice given by index and length; the range is checked there, not
                // here.
                this.state.q.i().a(TextByteUtil.S(value, index, length));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Sets a key from a string.
        /// </summary>
        ///
        /// <param name="value">
        /// String value.
        /// </param>
        public void lAc(string value)
        {
            try
            {
                this.state.q.i().a(TextByteUtil.HP(value));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [Out] Returns the certificate store type.
        /// </summary>
        public string f()
        {
            object result = (string)this.state.q.i().DR();

            return result as string;
        }

        /// <summary>
        /// [Out] Returns the certificate store location.
        /// </summary>
        public string a()
        {
            object result = (string)this.state.q.i().Dw();

            return result as string;
        }

        /// <summary>
        /// [In] Sets a store password.
        /// </summary>
        ///
        /// <param name="value">
        /// The store password.
        /// </param>
        public void lAI(string value)
        {
            try
            {
                this.state.q.i().r(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [Out] Returns the certificate store subject.
        /// </summary>
        public string i()
        {
            object result = (string)this.state.q.i().Ac();

            return result as string;
        }

        /// <summary>
        /// [Out] Returns the X509v3 serial number.
        /// </summary>
        public string g()
        {
            object result = (string)this.state.q.i().DP();

            return result as string;
        }

        /// <summary>
        /// [Out] Returns the key id.
        /// </summary>
        public string u()
        {
            object result = (string)this.state.q.i().DI();

            return result as string;
        }

        /// <summary>
        /// [Out] Returns the key id exists.
        /// </summary>
        public bool C()
        {
            bool result = this.state.q.i().Do();

            return result;
        }

        /// <summary>
        /// [Out] Returns the key thumbprint.
        /// </summary>
        public string Q()
        {
            object result = (string)this.state.q.i().Dn();

            return result as string;
        }

        /// <summary>
        /// [Out] Returns the public key n.
        /// </summary>
        public string w()
        {
            object result = (string)this.state.q.i().Dl();

            return result as string;
        }

        /// <summary>
        /// [Out] Returns a public key value.
        /// </summary>
        public string vY()
        {
            object result = (string)this.state.q.i().Dz();

            return result as string;
        }

        /// <summary>
        /// [In] Sets the key id.
        /// </summary>
        ///
        /// <param name="value">
        /// The key id.
        /// </param>
        public void lAR(string value)
        {
            try
            {
                this.state.q.i().L(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Returns the certificate store length.
        /// </summary>
        public int vv()
        {
            int result = this.state.q.i().AF();

            return result;
        }

        /// <summary>
        /// Returns the certificate store subject.
        /// </summary>
        public string vX()
        {
            object result = (string)this.state.q.i().AD();

            return result as string;
        }

        /// <summary>
        /// Returns the store thumbprint.
        /// </summary>
        public string vT()
        {
            object result = (string)this.state.q.i().AA();

            return result as string;
        }

        /// <summary>
        /// Returns an certificate in byte array.
        /// </summary>
        public byte[] vb()
        {
            byte[] result = (byte[])this.state.q.i().J();

            return result;
        }

        /// <summary>
        /// Sets an certificate in byte array.
        /// </summary>
        ///
        /// <param name="data">
        /// Array of bytes.
        /// </param>
        public void lAY(byte[] data)
        {
            try
            {
                this.state.q.i().O((data != null ? (byte[])data.Clone() : null));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Sets an certificate from part of a byte array.
        /// </summary>
        ///
        /// <param name="value">
        /// Array of bytes.
        /// </param>
        ///
        /// <param name="index">
        /// The index of byte array.
        /// </param>
        ///
        /// <param name="length">
        /// The byte array length.
        /// </param>
        public void H(byte[] value, int index, int length)
        {
            try
            {
                this.state.q.i().O(TextByteUtil.S(value, index, length));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Sets an certificate from a string.
        /// </summary>
        ///
        /// <param name="value">
        /// String value.
        /// </param>
        public void lAk(string value)
        {
            try
            {
                this.state.q.i().O(TextByteUtil.HP(value));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Returns the store thumbprint.
        /// </summary>
        public string vs()
        {
            object result = (string)this.state.q.i().P();

            return result as string;
        }

        /// <summary>
        /// Sets a privateKey in JSON representation.
        /// </summary>
        ///
        /// <param name="data">
        /// String value.
        /// </param>
        public void lAt(string data)
        {
            try
            {
                this.state.q.i().g(data);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Returns the store type.
        /// </summary>
        public int vn()
        {
            int result = this.state.q.i().Q();

            return result;
        }

        /// <summary>
        /// Returns the store type as string.
        /// </summary>
        public string vo()
        {
            int value = 0;

            try
            {
                value = this.vn();

                switch (value)
                {
                    case 0: return "USER";

                    case 1: return "MACHINE";

                    case 2: return "PFXFILE";

                    case 3: return "PFXBLOB";

                    case 4: return "JKSFILE";

                    case 5: return "JKSBLOB";

                    case 6: return "PEMKEY_FILE";

                    case 7: return "PEMKEY_BLOB";

                    case 8: return "PUBLIC_KEY_FILE";

                    case 9: return "PUBLIC_KEY_BLOB";

                    case 10: return "SSHPUBLIC_KEY_BLOB";

                    case 11: return "P7BFILE";

                    case 12: return "P7BBLOB";

                    case 13: return "SSHPUBLIC_KEY_FILE";

                    case 14: return "PPKFILE";

                    case 15: return "PPKBLOB";

                    case 16: return "XMLFILE";

                    case 17: return "XMLBLOB";

                    // Store types run from 0 to 17 and must stay in step with the table in lAW;
                    // any other number is reported as invalid.
                    default: throw new CodedException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Sets the store type.
        /// </summary>
        ///
        /// <param name="value">
        /// Store type
        /// </param>
        public void lAU(int value)
        {
            try
            {
                this.state.q.i().H(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Sets the store type from its name.
        /// </summary>
        ///
        /// <param name="value">
        /// The name of the store type.
        /// </param>
        public void lAW(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                // Works like zz for store types: the name goes through ResultColumn.F, and only a string
                // result is looked up in the cached eighteen-entry table.
                object obj = ResultColumn.F<string>(value, 558, '\u0213');

                if (obj is string) {
                    string member = (string)obj;

                    // The store type table is built once and cached in a static field, with the
                    // same unlocked first-use build as the algorithm table.
                    if (StringSwitchTables.kqw == null)
                    {
                        Dictionary<string, int> dictionary = new System.Collections.Generic.Dictionary<string, int>(18);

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

                        StringSwitchTables.kqw = dictionary;
                    }

                    int index;

                    if (StringSwitchTables.kqw.TryGetValue(member, out index))
                    {
                        switch (index)
                        {
                            case 0: this.lAU(0); return;

                            case 1: this.lAU(1); return;

                            case 2: this.lAU(2); return;

                            case 3: this.lAU(3); return;

                            case 4: this.lAU(4); return;

                            case 5: this.lAU(5); return;

                            case 6: this.lAU(6); return;

                            case 7: this.lAU(7); return;

                            case 8: this.lAU(8); return;

                            case 9: this.lAU(9); return;

                            case 10: this.lAU(10); return;

                            case 11: this.lAU(11); return;

                            case 12: this.lAU(12); return;

                            case 13: this.lAU(13); return;

                            case 14: this.lAU(14); return;

                            case 15: this.lAU(15); return;

                            case 16: this.lAU(16); return;

                            case 17: this.lAU(17); return;
                        }
                    }
                }

                // Reached for a non-string result, an unknown name or a switch fall-through, all
                // with the same message.
                throw new CodedException("The Enum string value '" + value
                  + "' is invalid.");
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Returns the store relatifpath.
        /// </summary>
        public string vj()
        {
            object result = (string)this.state.q.i().DG();

            return result as string;
        }

        /// <summary>
        /// Sets a store relatifpath.
        /// </summary>
        ///
        /// <param name="data">
        /// The store relatifpath
        /// </param>
        public void lAp(string data)
        {
            try
            {
                this.state.q.i().J(data);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [Out] Returns the store IssuerName.
        /// </summary>
        public string vk()
        {
            object result = (string)this.state.q.i().Du();

            return result as string;
        }

        /// <summary>
        /// Returns the store IssuerName.
        /// </summary>
        public string vR()
        {
            object result = (string)this.state.q.i().Au();

            return result as string;
        }

        /// <summary>
        /// Returns the store serialNumber.
        /// </summary>
        public string vL()
        {
            object result = (string)this.state.q.i().AX();

            return result as string;
        }

        /// <summary>
        /// Returns the store key.
        /// </summary>
        public string ve()
        {
            object result = (string)this.state.q.i().Ae();

            return result as string;
        }

        /// <summary>
        /// Returns the store certificate.
        /// </summary>
        public string vP()
        {
            object result = (string)this.state.q.i().AK();

            return result as string;
        }

        /// <summary>
        /// Sets a store certificate.
        /// </summary>
        ///
        /// <param name="value">
        /// The store certificate.
        /// </param>
        public void lAn(string value)
        {
            try
            {
                this.state.q.i().Z(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Returns the store keystorage.
        /// </summary>
        public int vh()
        {
            int result = this.state.q.i().Aw();

            return result;
        }

        /// <summary>
        /// Set the store keystorage.
        /// </summary>
        ///
        /// <param name="keyStorage">
        /// The store keystorage.
        /// </param>
        public void lAo(int keyStorage)
        {
            try
            {
                this.state.q.i().HK(keyStorage);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Returns the key ID hash.
        /// </summary>
        public string vD()
        {
            object result = (string)this.state.q.i().Ay();

            return result as string;
        }

        /// <summary>
        /// [In]Delete the element at a given index from the certificate store
        /// location.
        /// </summary>
        ///
        /// <param name="index">
        /// The Index of the element to be deleted.
        /// </param>
        public void lAq(int index)
        {
            // Index checks for the store location list are done by the helper; this method, unlike
            // most setters, does not wrap CodedException in FpO.
            RHn.j<ArrayList>(this.state.q.a(), index, 250, '\u00F3');
        }

        /// <summary>
        /// [In]Clear the list of certificate store location.
        /// </summary>
        public void vf()
        {
            RXH.a<ArrayList>(this.state.q.a(), 461, 433);
        }

        /// <summary>
        /// [In]Add one element to the certificate store location.
        /// </summary>
        public void va()
        {
            ListAddProxy.R<object, ArrayList>(this.state.q.a(), new RZS(), 196, 167);
        }

        /// <summary>
        /// [In]Add one element with subject and password to the certificate store location.
        /// </summary>
        ///
        /// <param name="storeSubject">
        /// The certificate subject.
        /// </param>
        ///
        /// <param name="storePassword">
        /// The certificate password.
        /// </param>
        public void L(string storeSubject, string storePassword)
        {
            ListAddProxy.R<object, ArrayList>(this.state.q.a(), new RZS(storeSubject, storePassword), 890, 793);
        }

        /// <summary>
        /// [In]Add one element to the certificate store location.
        /// </summary>
        ///
        /// <param name="storeSubject">
        /// The certificate subject.
        /// </param>
        ///
        /// <param name="storePassword">
        /// The certificate password.
        /// </param>
        ///
        /// <param name="storeVersion">
        /// The store type.
        /// </param>
        public void O(string storeSubject, string storePassword, int storeVersion)
        {
            ListAddProxy.R<object, ArrayList>(this.state.q.a(), new RZS(storeSubject, storePassword, storeVersion), 957, 990);
        }

        /// <summary>
        /// [Out]Return the number of certificate store location.
        /// </summary>
        public int vi()
        {
            int result = aR.O<ArrayList>(this.state.q.a(), '\u02FE', '\u029B');

            return result;
        }

        /// <summary>
        /// [Out]Return the keystorage store location.
        /// </summary>
        ///
        /// <param name="index">
        /// The index of the element to be return.
        /// </param>
        public int lAG(int index)
        {
            // Each element of the store location list is expected to be an RZS; any other object
            // in the list makes this cast throw.
            int result = ((RZS)MM.E<ArrayList>(this.state.q.a(), index, 767, 753)).B();

            return result;
        }

        /// <summary>
        /// [In]Sets the keystorage store location.
        /// </summary>
        ///
        /// <param name="index">
        /// The index of the element to be set.
        /// </param>
        ///
        /// <param name="value">
        /// The store location keystorage.
        /// </param>
        public void u(int index, int value)
        {
            try
            {
                ((RZS)MM.E<ArrayList>(this.state.q.a(), index, 277, 283)).f(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [Out]Return the store location certificate subject.
        /// </summary>
        ///
        /// <param name="index">
        /// The index of the element to be return.
        /// </param>
        public string lAd(int index)
        {
            object result = (string)((RZS)MM.E<ArrayList>(this.state.q.a(), index, 205, 195)).S();

            return result as string;
        }

        /// <summary>
        /// [In]Sets the store location certificate subject.
        /// </summary>
        ///
        /// <param name="index">
        /// The index of the element to be set.
        /// </param>
        ///
        /// <param name="value">
        /// The store location certificate subject.
        /// </param>
        public void v(int index, string value)
        {
            try
            {
                ((RZS)MM.E<ArrayList>(this.state.q.a(), index, 233, 231)).K(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [Out]Return a value of the store location.
        /// </summary>
        ///
        /// <param name="index">
        /// The index of the element to be return.
        /// </param>
        public string lAj(int index)
        {
            object result = (string)((RZS)MM.E<ArrayList>(this.state.q.a(), index, 1011, 1021)).P();

            return result as string;
        }

        /// <summary>
        /// [In]Sets a value of the store location.
        /// </summary>
        ///
        /// <param name="index">
        /// The index of the element to be set.
        /// </param>
        ///
        /// <param name="value">
        /// The value to set.
        /// </param>
        public void J(int index, string value)
        {
            try
            {
                ((RZS)MM.E<ArrayList>(this.state.q.a(), index, 480, 494)).m(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [Out]Returns the store thumbprint.
        /// </summary>
        public string vg()
        {
            object result = (string)this.state.q.r();

            return result as string;
        }

        /// <summary>
        /// [In]Sets the store thumbprint.
        /// </summary>
        ///
        /// <param name="value">
        /// The store thumbprint.
        /// </param>
        public void lAb(string value)
        {
            try
            {
                this.state.q.m(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [Out]Returns the store publicKey as array of bytes.
        /// </summary>
        public byte[] vM()
        {
            byte[] result = (byte[])this.state.q.f();

            return result;
        }

        /// <summary>
        /// [In]Sets the store publicKey from array of bytes.
        /// </summary>
        ///
        /// <param name="value">
        /// The store publicKey.
        /// </param>
        public void lAs(byte[] value)
        {
            try
            {
                // Unlike the other byte setters, this one stores the caller's array without
                // cloning it, so the caller's later changes can reach the stored value.
                this.state.q.K(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [In]Sets the store publicKey from array of bytes.
        /// </summary>
        ///
        /// <param name="value">
        /// The store publicKey.
        /// </param>
        ///
        /// <param name="index">
        /// The index of the publicKey array.
        /// </param>
        ///
        /// <param name="length">
        /// The length of the publicKey array.
        /// </param>
        public void g(byte[] value, int index, int length)
        {
            try
            {
                this.state.q.K(TextByteUtil.S(value, index, length));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [In]Sets the store publicKey from a string.
        /// </summary>
        ///
        /// <param name="value">
        /// The store publicKey value.
        /// </param>
        public void lAh(string value)
        {
            try
            {
                // The text is converted with Rij.T using the holder's own bl() value before it is
                // stored as the public key bytes.
                this.state.q.K(Rij.T(value, this.state.q.bl()));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [Out]Returns the store privateKey from array of bytes.
        /// </summary>
        public byte[] vu()
        {
            byte[] result = (byte[])this.state.q.E();

            return result;
        }

        /// <summary>
        /// [In]Sets the store privateKey from array of bytes.
        /// </summary>
        ///
        /// <param name="value">
        /// The store privateKey.
        /// </param>
        public void lAM(byte[] value)
        {
            try
            {
                // Stores the caller's array without cloning it, the same as lAs.
                this.state.q.v(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [In]Sets the store privateKey from array of bytes.
        /// </summary>
        ///
        /// <param name="value">
        /// The store privateKey.
        /// </param>
        ///
        /// <param name="index">
        /// The index of the privateKey array.
        /// </param>
        ///
        /// <param name="length">
        /// The length of the privateKey array.
        /// </param>
        public void J(byte[] value, int index, int length)
        {
            try
            {
                this.state.q.v(TextByteUtil.S(value, index, length));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [In]Sets the store privateKey from a string.
        /// </summary>
        ///
        /// <param name="value">
        /// The store privateKey value.
        /// </param>
        public void lAF(string value)
        {
            try
            {
                // The private key text is converted the same way as the public key text in lAh.
                this.state.q.v(Rij.T(value, this.state.q.bl()));
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [Out]Return the store keystorage.
        /// </summary>
        public string vC()
        {
            object result = (string)this.state.q.m();

            return result as string;
        }

        /// <summary>
        /// [In]Sets the store keystorage.
        /// </summary>
        ///
        /// <param name="value">
        /// The store keystorage.
        /// </param>
        public void lAV(string value)
        {
            try
            {
                this.state.q.C(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [Out]Return the string publicKey.
        /// </summary>
        public string vQ()
        {
            object result = (string)this.state.q.X();

            return result as string;
        }

        /// <summary>
        /// [In]Sets the string privateKey.
        /// </summary>
        ///
        /// <param name="value">
        /// The string privateKey.
        /// </param>
        public void lAz(string value)
        {
            try
            {
                this.state.q.f(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [Out]Return the byte publicKey.
        /// </summary>
        public byte[] vw()
        {
            byte[] result = (byte[])this.state.q.L();

            return result as byte[];
        }

        /// <summary>
        /// [Out]Return the store is jks style.
        /// </summary>
        public bool vz()
        {
            bool result = this.state.q.g();

            return result;
        }

        /// <summary>
        /// [In]Sets jks style.
        /// </summary>
        ///
        /// <param name="value">
        /// The jks style.
        /// </param>
        public void llA(bool value)
        {
            try
            {
                this.state.q.O(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [In]Sets the store using the specified search criteria.
        /// </summary>
        ///
        /// <param name="storeSubject">
        /// The store subject.
        /// </param>
        ///
        /// <param name="storePassword">
        /// The store password.
        /// </param>
        ///
        /// <param name="storeVersion">
        /// The store type.
        /// </param>
        public void a(string storeSubject, string storePassword, int storeVersion)
        {
            try
            {
                this.state.q.RM(storeSubject, storePassword, storeVersion);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [Out]Set a password for binary privateKey.
        /// </summary>
        ///
        /// <param name="value">
        /// The binary password
        /// </param>
        public string lll(string value)
        {
            object result = null;

            try
            {
                // The holder must also be an ComponentCore; if it is not, the cast throws
                // InvalidCastException, which is not wrapped in FpO.
                result = ((ComponentCore)this.state.q).m(value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }

            return result as string;
        }

        /// <summary>
        /// [In]Generate a new RSA privateKey store.
        /// </summary>
        public void XY()
        {
            try
            {
                this.state.q.Z();
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [In]Generate a new DSA privateKey store.
        /// </summary>
        public void Xv()
        {
            try
            {
                this.state.q.B();
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [In]Generate a new RSA privateKey store from a stream.
        /// </summary>
        ///
        /// <param name="value">
        /// The input stream.
        /// </param>
        public void llx(Stream value)
        {
            try
            {
                // The stream must be an StreamWrapperBase; any other Stream makes the cast throw
                // InvalidCastException, which is not wrapped in FpO.
                this.state.q.g((StreamWrapperBase)value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [In]Generate a new DSA privateKey store from a stream.
        /// </summary>
        ///
        /// <param name="value">
        /// The input stream.
        /// </param>
        public void lle(Stream value)
        {
            try
            {
                // Same rule as llx: only an StreamWrapperBase stream is accepted.
                this.state.q.B((StreamWrapperBase)value);
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [In]Open the current key store section.
        /// </summary>
        public void XX()
        {
            try
            {
                // Open and close are meant to be used as a pair around work on the current key
                // store section.
                this.state.q.H();
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// [In]Close the current key store section.
        /// </summary>
        public void XT()
        {
            try
            {
                this.state.q.w();
            }
            catch (CodedException exception)
            {
                throw new FpO(exception);
            }
        }

        /// <summary>
        /// Events are forwarded to the listener only when one is set; with no listener they are
        /// dropped silently.
        /// </summary>
        public virtual void ps(int x5c, string value)
        {
            if (this.state.O != null)
            {
                this.state.O.on(x5c, value);
            }
        }

        /// <summary>
        /// [In]Notify value on the start a new element on Jwks.
        /// </summary>
        ///
        /// <param name="key">
        /// The value of the kid of the key that you are about to start.
        /// </param>
        ///
        /// <param name="value">
        /// The value of the algo of the key that you are about to start.
        /// </param>
        ///
        /// <param name="index">
        /// The number of certificates in the x509 chain.
        /// </param>
        public virtual void Rz(string key, string value, int index)
        {
            if (this.state.O != null)
            {
                // The kid, algorithm and chain count are passed on unchanged to the listener.
                this.state.O.Yp(key, value, index);
            }
        }

        /// <summary>
        /// [In]Notify value on the end of a element on Jwks.
        /// </summary>
        ///
        /// <param name="key">
        /// The value of the kid of the key that you are about to end.
        /// </param>
        ///
        /// <param name="value">
        /// The value of the algo of the key that you are about to end.
        /// </param>
        public virtual void ph(string key, string value)
        {
            if (this.state.O != null)
            {
                this.state.O.oo(key, value);
            }
        }

    }

    /// <summary>
    /// Base listener with empty virtual handlers, so a subclass only needs to override the events
    /// it cares about.
    /// </summary>
    internal abstract class Fjp : FjH
    {
        /// <summary>
        /// [In]Notify value on the get a new element on Jwks.
        /// </summary>
        ///
        /// <param name="x5c">
        /// The number of certificates in the x509 chain.
        /// </param>
        ///
        /// <param name="value">
        /// The value of the x509 certificates in the x509 chain.
        /// </param>
        public virtual void oq(int x5c, string value)
        {
        }

        /// <summary>
        /// [In]Notify value on the get a new valid element on Jwks.
        /// </summary>
        ///
        /// <param name="kty">
        /// The kty of the key.
        /// </param>
        ///
        /// <param name="algo">
        /// The signature algorithm that should be used with this key.
        /// </param>
        ///
        /// <param name="use">
        /// The intended use of the key.
        /// </param>
        ///
        /// <param name="force">
        /// The JWA supported.
        /// </param>
        ///
        /// <param name="kid">
        /// The id of the key.
        /// </param>
        ///
        /// <param name="x5c_count">
        /// X5c c count
        /// </param>
        public virtual void lA(string kty, string algo, string use, bool force, string kid, int x5c_count)
        {
        }

        /// <summary>
        /// [In]Notify value on the get a new valid element on error Jwks.
        /// </summary>
        ///
        /// <param name="thumbprint">
        /// The value of the thumbprint of the key.
        /// </param>
        ///
        /// <param name="id">
        /// The ID of the key.
        /// </param>
        ///
        /// <param name="certificates">
        /// The certificates in the x509 chain.
        /// </param>
        public virtual void Yn(string thumbprint, string id, string[] certificates)
        {
        }

        /// <summary>
        /// [In]Notify value on the get a new valid element on Jwks.
        /// </summary>
        ///
        /// <param name="kty">
        /// The kty of the key.
        /// </param>
        ///
        /// <param name="algo">
        /// The signature algorithm that should be used with this key.
        /// </param>
        ///
        /// <param name="use">
        /// The intended use of the key.
        /// </param>
        ///
        /// <param name="crv">
        /// The crv parameter identifies the cryptographic curve used with the key.
        /// </param>
        ///
        /// <param name="n">
        /// Modulus A value.
        /// </param>
        ///
        /// <param name="e">
        /// Exponent value.
        /// </param>
        ///
        /// <param name="y">
        /// Y coordinate of the elliptic curve point.
        /// </param>
        ///
        /// <param name="x">
        /// X coordinate of the elliptic curve point.
        /// </param>
        public virtual void e(string kty, string algo, string use, string crv, string n, string e,
          int y, int x)
        {
        }

        /// <summary>
        /// [In]Notify value on the get signature.
        /// </summary>
        ///
        /// <param name="signature">
        /// The signature.
        /// </param>
        public virtual void zF(string signature)
        {
        }

        /// <summary>
        /// [In]Notify value on the get a new valid element on Jwks.
        /// </summary>
        ///
        /// <param name="kty">
        /// The kty of the key.
        /// </param>
        ///
        /// <param name="algo">
        /// The signature algorithm that should be used with this key.
        /// </param>
        ///
        /// <param name="use">
        /// The intended use of the key.
        /// </param>
        ///
        /// <param name="x5c_count">
        /// The number of certificates in the x509 chain.
        /// </param>
        ///
        /// <param name="k_Private_Key">
        /// The private key value.
        /// </param>
        ///
        /// <param name="id">
        /// The id of the key.
        /// </param>
        ///
        /// <param name="validate_throwing">
        /// The validation value.
        /// </param>
        ///
        /// <param name="thumbprint">
        /// The thumbprint of the key.
        /// </param>
        ///
        /// <param name="valid_days_left">
        /// The validity flag.
        /// </param>
        public virtual void Y(string kty, string algo, string use, int x5c_count, int k_Private_Key, string id, string validate_throwing, string thumbprint,
          bool valid_days_left)
        {
        }
    }
}

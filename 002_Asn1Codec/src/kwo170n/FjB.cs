using System;

namespace kwo170n {
    
    /// <summary>
    /// Wraps an KeyDerivationComponent worker and exposes its algorithm, key, salt and length settings. Worker
    /// failures of type CodedException are rethrown as FpO, so callers only ever see FpO from the setters.
    /// </summary>
    internal class FjB : FEn, IDisposable {
        
        /// <summary>
        /// HMACSHA1.
        ///             
        /// </summary>
        public const Int32 jqs = 0;
        
        /// <summary>
        /// HMACSHA224.
        ///             
        /// </summary>
        public const Int32 jqt = 1;
        
        /// <summary>
        /// HMACSHA256.
        ///             
        /// </summary>
        public const Int32 B = 2;
        
        /// <summary>
        /// HMACSHA384.
        ///             
        /// </summary>
        public const Int32 jqu = 3;
        
        /// <summary>
        /// HMACSHA512.
        ///             
        /// </summary>
        public const Int32 l = 4;
        
        /// <summary>
        /// HMACMD5.
        ///             
        /// </summary>
        public const Int32 jqv = 5;
        
        /// <summary>
        /// HMACRIPEMD160.
        ///             
        /// </summary>
        public const Int32 g = 6;
        
        /// <summary>
        /// SHA1.
        ///             
        /// </summary>
        public const Int32 jqw = 7;
        
        /// <summary>
        /// MD5.
        ///             
        /// </summary>
        public const Int32 n = 8;
        
        /// <summary>
        /// MD2.
        ///             
        /// </summary>
        public const Int32 m = 9;
        
        /// <summary>
        /// PBKDF1.
        ///             
        /// </summary>
        public const Int32 F = 0;
        
        /// <summary>
        /// PBKDF2.
        ///             
        /// </summary>
        public const Int32 s = 1;
        
        /// <summary>
        /// Holds the KeyDerivationComponent worker in h and the optional listener in a. h is null after Dispose or if
        /// construction failed, and any later call then throws a NullReferenceException rather than
        /// FpO.
        /// </summary>
        private Egu.d state;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public FjB() : 
                this(null) {
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="EventHandler">EventHandler.</param>
        public FjB(Fja EventHandler) {
            state.h = null;
            state.a = null;
            // The listener is stored before the worker is built, so messages the worker sends
            // during setup can already reach it.
            state.a = EventHandler;
	    
            // Defaults: algorithm jqs (0), a(10000), L(1024), empty key and salt, and derivation s
            // (PBKDF2). If any setter throws CodedException, the rest are skipped silently, leaving a partly
            // configured worker.
            try {
                state.h = new KeyDerivationComponent(this, this);
                state.h.y(FjB.jqs);
                state.h.a(10000);
                state.h.L(1024);
                // An empty array rather than null, so the getters return a zero-length key instead
                // of null before any key is set.
                state.h.C(new byte[0]);
                state.h.m(new byte[0]);
                state.h.P(FjB.s);
            }
            catch (CodedException) {
            }
        }
        
        /// <summary>
        /// Releases the underlying hash object.
        /// </summary>
        public void Dispose() {
            // The null check and reset make Dispose safe to call more than once.
            if (state.h != null) {
                state.h.Dispose();
                state.h = null;
            }
        }
        
        /// <summary>
        /// Set EventHandler.
        /// </summary>
        /// <param name="EventHandler">EventHandler.</param>
        public void P(Fja EventHandler) {
            // Passing null turns message forwarding off; pM checks for it.
            state.a = EventHandler;
        }
        
        /// <summary>
        /// HMAC get algorithm.
        /// </summary>
        /// <returns>
        /// Encryption algorithm.
        /// HMACSHA1: FjB.jqs
        /// HMACSHA224: FjB.jqt
        /// HMACSHA256: FjB.B
        /// HMACSHA384: FjB.jqu
        /// HMACSHA512: FjB.l
        /// HMACMD5: FjB.jqv
        /// HMACRIPEMD160: FjB.g
        /// SHA1: FjB.jqw
        /// MD5: FjB.n
        /// MD2: FjB.m
        /// </returns>
        public Int32 C() {
            // Reads straight from the worker with no wrapping, so this returns the stored number
            // even if it is outside 0..9.
            Int32 value = state.h.y();
            return value;
        }
        
        /// <summary>
        /// HMAC get algorithm.
        /// </summary>
        /// <returns>
        /// Encryption algorithm.
        /// FjB.jqs
        /// FjB.jqt
        /// FjB.B
        /// FjB.jqu
        /// FjB.l
        /// FjB.jqv
        /// FjB.g
        /// FjB.jqw
        /// FjB.n
        /// FjB.m
        /// </returns>
        public String Q() {
            String value;
            try {
                // The value is boxed so it can be put into the error text below.
                Object enumValue = this.C();
                switch ((Int32)enumValue) {
                    case FjB.jqs:
                        value = "HMACSHA1";
                        break;
                    case FjB.jqt:
                        value = "HMACSHA224";
                        break;
                    case FjB.B:
                        value = "HMACSHA256";
                        break;
                    case FjB.jqu:
                        value = "HMACSHA384";
                        break;
                    case FjB.l:
                        value = "HMACSHA512";
                        break;
                    case FjB.jqv:
                        value = "HMACMD5";
                        break;
                    case FjB.g:
                        value = "HMACRIPEMD160";
                        break;
                    case FjB.jqw:
                        value = "SHA1";
                        break;
                    case FjB.n:
                        value = "MD5";
                        break;
                    case FjB.m:
                        value = "MD2";
                        break;
                    default:
                        // Values outside 0..9 are reported as CodedException and then wrapped as FpO by the
                        // catch below.
                        throw new CodedException("The Enum value \'" + enumValue + "\' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
            return value;
        }
        
        /// <summary>
        /// HMAC set algorithm.
        /// </summary>
        /// <param name="enumValue">
        /// Encryption algorithm.
        /// HMACSHA1: FjB.jqs
        /// HMACSHA224: FjB.jqt
        /// HMACSHA256: FjB.B
        /// HMACSHA384: FjB.jqu
        /// HMACSHA512: FjB.l
        /// HMACMD5: FjB.jqv
        /// HMACRIPEMD160: FjB.g
        /// SHA1: FjB.jqw
        /// MD5: FjB.n
        /// MD2: FjB.m
        /// </param>
        public void u(Int32 enumValue) {
            try {
                // Range checking of the number is left to the worker; only CodedException failures are
                // translated.
                state.h.y(enumValue);
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC set algorithm.
        /// </summary>
        /// <param name="enumValue">
        /// Encryption algorithm.
        /// "HMACSHA1"
        /// "HMACSHA224"
        /// "HMACSHA256"
        /// "HMACSHA384"
        /// "HMACSHA512"
        /// "HMACMD5"
        /// "HMACRIPEMD160"
        /// "SHA1"
        /// "MD5"
        /// "MD2"
        /// </param>
        public void L(String enumValue) {
            try {
                // A null name is rejected up front, so it fails as FpO instead of with a lookup
                // exception.
                if (enumValue == null) {
                    throw new CodedException("The Enum string value can\'t be null.");
                }
                Object convertedValue = ResultColumn.F<System.String>(enumValue, 640, 'ʽ');
                if (convertedValue != null) {
                    // The name-to-index table is built once, lazily, and shared in a static field.
                    // It is not locked, so two first calls may each build one; the last assignment
                    // wins and both tables hold the same contents.
                    if (StringSwitchTables.kqx == null) {
                        System.Collections.Generic.Dictionary<System.String, Int32> dictionaryObject = new System.Collections.Generic.Dictionary<System.String, Int32>(10);
                        dictionaryObject.Add("HMACSHA1", 0);
                        dictionaryObject.Add("HMACSHA224", 1);
                        dictionaryObject.Add("HMACSHA256", 2);
                        dictionaryObject.Add("HMACSHA384", 3);
                        dictionaryObject.Add("HMACSHA512", 4);
                        dictionaryObject.Add("HMACMD5", 5);
                        dictionaryObject.Add("HMACRIPEMD160", 6);
                        dictionaryObject.Add("SHA1", 7);
                        dictionaryObject.Add("MD5", 8);
                        dictionaryObject.Add("MD2", 9);
                        StringSwitchTables.kqx = dictionaryObject;
                    }
                    Int32 index;
                    // Names not in the table, or a null result from the conversion, fall through
                    // to the invalid-value error.
                    if (StringSwitchTables.kqx.TryGetValue(((System.String)(convertedValue)), out index)) {
                        // The table index matches the constant's value, so "HMACSHA256" maps to 2,
                        // which is FjB.B.
                        switch (((Int32)(index))) {
                            case 0:
                                this.u(FjB.jqs);
                                return;
                            case 1:
                                this.u(FjB.jqt);
                                return;
                            case 2:
                                this.u(FjB.B);
                                return;
                            case 3:
                                this.u(FjB.jqu);
                                return;
                            case 4:
                                this.u(FjB.l);
                                return;
                            case 5:
                                this.u(FjB.jqv);
                                return;
                            case 6:
                                this.u(FjB.g);
                                return;
                            case 7:
                                this.u(FjB.jqw);
                                return;
                            case 8:
                                this.u(FjB.n);
                                return;
                            case 9:
                                this.u(FjB.m);
                                return;
                        }
                    }
                }
                throw new CodedException("The Enum string value \'" + enumValue + "\' is invalid.");
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// MD5/SHA1/... get block size.
        /// </summary>
        /// <returns>Block size in bytes.</returns>
        public Int32 N() {
            // Returns the value set by i(Int32). The constructor default is 10000.
            Int32 value = state.h.a();
            return value;
        }
        
        /// <summary>
        /// MD5/SHA1/... set block size.
        /// </summary>
        /// <param name="value">Block size in bytes.</param>
        public void i(Int32 value) {
            try {
                state.h.a(value);
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC key.
        /// The key computed by set key.
        /// </summary>
        /// <returns>
        /// HMAC key.
        /// </returns>
        public Byte[] i() {
            // Returns null if the worker's value is not a byte array, because of the "as" cast.
            Object value = state.h.B();
            return value as Byte[];
        }
        
        /// <summary>
        /// HMAC, SHA1, MD5, / RipeMD160 Encryption key length.
        /// </summary>
        /// <returns>
        /// Encryption key length.
        /// </returns>
        public Int32 w() {
            Int32 value = state.h.L();
            return value;
        }
        
        /// <summary>
        /// HMAC, SHA1, MD5, / RipeMD160 Encryption key length.
        /// </summary>
        /// <param name="value">
        /// Encryption key length.
        /// </param>
        public void r(Int32 value) {
            try {
                state.h.L(value);
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC, SHA1, MD5, PBKDF1/PBKDF2... get key.
        /// </summary>
        /// <returns>
        /// Key values.
        /// </returns>
        public Byte[] u() {
            Array value = state.h.C();
            return value as Byte[];
        }
        
        /// <summary>
        /// HMAC, SHA1, MD5, PBKDF1, PBKDF2... set key.
        /// </summary>
        /// <param name="key">Key values.</param>
        public void Q(Byte[] key) {
            try {
                state.h.C(key);
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC, SHA1, MD5, ... set key.
        /// </summary>
        /// <param name="key">Key values.</param>
        /// <param name="offset">Key offset.</param>
        /// <param name="count">Key length.</param>
        public void K(Byte[] key, Int32 offset, Int32 count) {
            try {
                // Only the count bytes starting at offset are used. For example, with offset 2 and
                // count 4 of a 10-byte array, bytes 2 to 5 become the key.
                state.h.C(TextByteUtil.S(key, offset, count));
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC, SHA1, MD5, PBKDF1, PBKDF2... set key.
        /// </summary>
        /// <param name="key">Key values.</param>
        public void y(String key) {
            try {
                // The string is turned into bytes using the worker's bl() setting, so the same
                // text can give different key bytes if that setting changes.
                state.h.C(Rij.T(key, state.h.bl()));
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC, PBKDF1, PBKDF2... get salt.
        /// </summary>
        /// <returns>String value computerd by salt.</returns>
        public Byte[] O() {
            Array value = state.h.m();
            return value as Byte[];
        }
        
        /// <summary>
        /// HMAC, PBKDF1, PBKDF2... set salt.
        /// </summary>
        /// <param name="value">Byte array values computerd by salt.</param>
        public void f(Byte[] value) {
            try {
                state.h.m(value);
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC, PBKDF1, PBKDF2... set salt.
        /// </summary>
        /// <param name="value">Byte array values computerd by salt.</param>
        /// <param name="offset">Byte array start index.</param>
        /// <param name="count">Array length.</param>
        public void H(Byte[] value, Int32 offset, Int32 count) {
            try {
                state.h.m(TextByteUtil.S(value, offset, count));
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC, PBKDF1, PBKDF2... set salt.
        /// </summary>
        /// <param name="salt">Salt value.</param>
        public void H(String salt) {
            try {
                // The same string-to-bytes conversion as the string key, using bl().
                state.h.m(Rij.T(salt, state.h.bl()));
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC, PBKDF1, PBKDF2... get algorithm.
        /// </summary>
        /// <returns>
        /// Encryption algorithm.
        /// PBKDF1: FjB.F
        /// PBKDF2: FjB.s
        /// </returns>
        public Int32 T() {
            // F and s are 0 and 1, the same numbers as jqs and jqt. The two settings are stored
            // separately and must not be mixed up.
            Int32 value = state.h.P();
            return value;
        }
        
        /// <summary>
        /// HMAC, PBKDF1, PBKDF2... get algorithm.
        /// </summary>
        /// <returns>
        /// Encryption algorithm.
        /// PBKDF1: FjB.F
        /// PBKDF2: FjB.s
        /// </returns>
        public String a() {
            String value;
            try {
                Object enumValue = this.T();
                switch ((Int32)enumValue) {
                    case FjB.F:
                        value = "PBKDF1";
                        break;
                    case FjB.s:
                        value = "PBKDF2";
                        break;
                    default:
                        // Only 0 and 1 are valid here; anything else becomes FpO.
                        throw new CodedException("The Enum value \'" + enumValue + "\' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
            return value;
        }
        
        /// <summary>
        /// HMAC, PBKDF1, PBKDF2... set algorithm.
        /// </summary>
        /// <param name="enumValue">
        /// Encryption algorithm.
        /// PBKDF1: FjB.F
        /// PBKDF2: FjB.s
        /// </param>
        public void E(Int32 enumValue) {
            try {
                state.h.P(enumValue);
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC, PBKDF1, PBKDF2... set algorithm.
        /// </summary>
        /// <param name="enumValue">
        /// Encryption algorithm.
        /// PBKDF1: "PBKDF1"
        /// PBKDF2: "PBKDF2"
        /// </param>
        public void a(String enumValue) {
            try {
                if (enumValue == null) {
                    throw new CodedException("The Enum string value can\'t be null.");
                }
                // Only a string result is compared, so a null or non-string conversion is rejected
                // as invalid.
                Object convertedValue = ResultColumn.F<System.String>(enumValue, 4, '9');
                if (convertedValue is System.String) {
                    if (FRC.F<System.String, System.String>(((System.String)(convertedValue)), "PBKDF1", 726, 751)) {
                        this.E(FjB.F);
                        return;
                    } else if (FRC.F<System.String, System.String>(((System.String)(convertedValue)), "PBKDF2", 814, 791)) {
                        this.E(FjB.s);
                        return;
                    }
                }
                throw new CodedException("The Enum string value \'" + enumValue + "\' is invalid.");
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// MD5, SHA1, HMAC... Compute string.
        /// </summary>
        /// <param name="value">String value.</param>
        /// <returns>String value computed by the input value.</returns>
        public String w(String value) {
            System.String returnValue;
            try {
                // Assumes the worker is also an ComponentCore. If it is not, the cast throws
                // InvalidCastException, which the catch does not translate.
                returnValue = (System.String)((ComponentCore)state.h).m(value);
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
            return returnValue;
        }
        
        /// <summary>
        /// HMAC, SHA1, MD5, PBKDF1, PBKDF2... Initialize encryption.
        /// </summary>
        public void D() {
            try {
                // Wraps the worker's yF step. Any CodedException failure from it surfaces as FpO.
                state.h.yF();
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC, SHA1, MD5, PBKDF1, PBKDF2... Close encryption.
        /// </summary>
        public void v() {
            try {
                state.h.yk();
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// Forwards a message to the event handler.
        /// </summary>
        /// <param name="lMessageType">Message type.</param>
        /// <param name="TableName">table name</param>
        public virtual void pM(Int32 lMessageType, System.String TableName) {
            // With no listener, messages are dropped silently.
            if (state.a != null) {
                state.a.ob(lMessageType, TableName);
            }
        }
    }
}

using System;

namespace kwo170n {
    
    /// <summary>
    /// Wraps an RZB worker for keyed hashing. CodedException failures from setters and compute calls are
    /// rethrown as FpO.
    /// </summary>
    internal class FjM : FEE, IDisposable {
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public FjM() : 
                this(null) {
        }

        private RZB hash;

        private IPoly1305Events handler;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="eventHandler">EventHandler.</param>
        public FjM(IPoly1305Events eventHandler) {
            handler = eventHandler;
            try {
                // Defaults: bit inversion on, the output format set to an empty string, and empty
                // arrays for both byte settings. An CodedException here is ignored, which can leave the later
                // defaults unset.
                hash = new RZB(this, this);
                hash.u(true);
                hash.B("");
                hash.T(new byte[0]);
                hash.L(new byte[0]);
            }
            catch (CodedException) {
            }
        }
        
        /// <summary>
        /// Releases the underlying hash object.
        /// </summary>
        public void Dispose() {
            // Safe to call again; later calls then fail with a NullReferenceException because hash
            // is null.
            if (hash != null) {
                hash.Dispose();
                hash = null;
            }
        }
        
        /// <summary>
        /// Set EventHandler.
        /// </summary>
        /// <param name="eventHandler">EventHandler.</param>
        public void L(IPoly1305Events eventHandler) {
            handler = eventHandler;
        }
        
        /// <summary>
        /// Invert bit order in every byte of output.
        /// Applies only to HashOutputSize = 0 and HashOutputSize = 1.
        /// Default value is: true.
        /// </summary>
        /// <returns>The inverse order of bits in every byte.</returns>
        public System.Boolean K() {
            System.Boolean value = hash.X();
            return value;
        }
        
        /// <summary>
        /// Invert bit order in every byte of output.
        /// Applies only to HashOutputSize = 0 and HashOutputSize = 1.
        /// Default value is: true.
        /// </summary>
        /// <param name="value">The inverse order of bits in every byte.</param>
        public void S(Boolean value) {
            try {
                hash.u(value);
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// Output formatting.
        /// " "[default]: raw output.
        /// "HEX": hexadecimal output.
        /// </summary>
        /// <returns>Output text format.</returns>
        public System.String u() {
            System.String returnValue;
            System.Object result;
            result = hash.D();
            // Returns null if the worker holds a non-string value.
            returnValue = result as System.String;
            return returnValue;
        }
        
        /// <summary>
        /// Output formatting.
        /// " "[default]: raw output.
        /// "HEX": hexadecimal output.
        /// </summary>
        /// <param name="value">Output text format.</param>
        public void X(System.String value) {
            try {
                hash.B(value);
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// Byte arrays to convert string into a hash, before hmac.
        /// </summary>
        /// <returns>Byte arrays.</returns>
        public Byte[] X() {
            System.Object value = hash.S();
            // Unlike the other getters, this is a hard cast, so a non-byte-array value throws
            // InvalidCastException instead of returning null.
            return ((Byte[])(value));
        }
        
        /// <summary>
        /// Set byte array to convert string into a hash, before hmac.
        /// </summary>
        /// <param name="value">Byte array.</param>
        public void m(Byte[] value) {
            try {
                hash.T(value);
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// Set byte array to convert string into a hash, before hmac.
        /// </summary>
        /// <param name="value">Byte array.</param>
        /// <param name="offset">Byte array start index.</param>
        /// <param name="count">Array length.</param>
        public void T(Byte[] value, Int32 offset, Int32 count) {
            try {
                // Only the slice from offset of length count is stored.
                hash.T(TextByteUtil.S(value, offset, count));
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// Set byte array to convert string into a hash, before hmac.
        /// </summary>
        /// <param name="value">Byte array.</param>
        public void P(String value) {
            try {
                // The text is encoded with the worker's bl() setting before being stored.
                hash.T(Rij.T(value, hash.bl()));
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// The final byte array which is resulted by joining the message with
        /// the key.
        /// </summary>
        /// <returns>Byte arrays.</returns>
        public Byte[] S() {
            System.Object value = hash.T();
            return value as Byte[];
        }
        
        /// <summary>
        /// Set the final byte array which is resulted by joining the message with
        /// the key.
        /// </summary>
        /// <param name="value">Byte array.</param>
        public void v(Byte[] value) {
            try {
                hash.L(value);
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// Set the final byte array which is resulted by joining the message with
        /// the key.
        /// </summary>
        /// <param name="value">Byte array.</param>
        /// <param name="offset">Byte array start index.</param>
        /// <param name="count">Array length.</param>
        public void B(Byte[] value, Int32 offset, Int32 count) {
            try {
                hash.L(TextByteUtil.S(value, offset, count));
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// Set the final byte array which is resulted by joining the message with
        /// the key.
        /// </summary>
        /// <param name="value">Byte array.</param>
        public void K(String value) {
            try {
                // The text is encoded with the worker's bl() setting before being stored.
                hash.L(Rij.T(value, hash.bl()));
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <returns>Byte array value.</returns>
        public Byte[] v() {
            System.Array value = hash.v();
            // A hard cast, which throws rather than returning null on a different array type.
            return ((Byte[])(value));
        }
        
        /// <summary>
        /// HMAC encrypt initialize.
        /// </summary>
        public void g() {
            try {
                hash.N();
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC compute byte array.
        /// </summary>
        /// <param name="value">Byte array value.</param>
        /// <param name="rawOutput">
        /// Raw output.
        /// true:  as raw input value.
        /// false: hexadecimal as String value.
        /// </param>
        /// <returns>Byte array computed.</returns>
        public Byte[] K(Byte[] value, System.Boolean rawOutput) {
            System.Array returnValue;
            System.Object error;
            try {
                returnValue = hash.y(value, rawOutput);
            } catch (CodedException ex) {
                error = ex;
                // The exception is stored in an object only to be cast back; the effect is the
                // same as wrapping ex directly.
                throw new FpO((CodedException)error);
            }
            return ((Byte[])(returnValue));
        }
        
        /// <summary>
        /// HMAC compute string.
        /// </summary>
        /// <param name="value">String value.</param>
        /// <returns>String value computed.</returns>
        public System.String T(System.String value) {
            System.String returnValue;
            System.Exception ex;
            System.Object result;
            try {
                result = hash.m(value);
            } catch (CodedException ex1) {
                ex = ex1;
                throw new FpO((CodedException)(ex));
            }
            // A non-string result comes back as null instead of throwing.
            returnValue = result as System.String;
            return returnValue;
        }
        
        /// <summary>
        /// HMAC encrypt finalize.
        /// </summary>
        public void w() {
            try {
                hash.L();
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// HMAC compute stream.
        /// </summary>
        /// <param name="value">Stream value.</param>
        public void u(System.IO.Stream value) {
            try {
                // The stream must actually be an StreamWrapperBase; any other Stream throws
                // InvalidCastException, which is not translated to FpO.
                hash.v((StreamWrapperBase)value);
            } catch (CodedException ex) {
                throw new FpO(ex);
            }
        }
        
        /// <summary>
        /// Forwards a message to the event handler.
        /// </summary>
        /// <param name="lMessageType">Message type.</param>
        /// <param name="TableName">tableName.</param>
        public virtual void pF(Int32 lMessageType, System.String TableName) {
            if (handler != null) {
                handler.os(lMessageType, TableName);
            }
        }
        
        /// <summary>
        /// Forwards a progress message to the event handler.
        /// </summary>
        /// <param name="lMessageType">lMessageType.</param>
        /// <param name="lSentBytes">lSentBytes.</param>
        public virtual void pV(Int64 lMessageType, Int32 lSentBytes) {
            // With no listener, progress messages are dropped silently.
            if (handler != null) {
                handler.oh(lMessageType, lSentBytes);
            }
        }

        internal sealed class U {

            internal System.Boolean K;

            internal System.Boolean H;

            internal System.Boolean c;

            internal System.Boolean Y;

            internal System.Boolean O;

            internal System.Boolean b;

            internal System.Boolean V;

            internal System.Boolean e;

            internal System.Boolean g;

            internal System.Boolean J;

            internal System.Boolean a;

            internal U() {
            }
        }
    }
}

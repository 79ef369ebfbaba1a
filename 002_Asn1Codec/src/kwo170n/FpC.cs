/*
 * Each instance wraps one RuB engine. The constructor builds it and pushes a default for every
 * setting. Callers then set modes, key material and an input or output target, run Encrypt,
 * Decrypt or the block methods, and read values back through getters. Setters and operations
 * convert CodedException into FpO, while getters call the engine with no catch, so its exceptions
 * pass through unchanged. Callbacks go through pU and pW to whatever listener listenerHolder.t
 * holds at that moment. Dispose drops the engine, after which engine-backed calls throw
 * NullReferenceException.
 */
using System;
using System.Data.Common;
using System.IO;

namespace kwo170n
{
    /// <summary>
    /// Facade over the RuB engine that maps numeric and named cipher and padding modes, routes key,
    /// IV, data, files and streams to the engine, and rethrows engine CodedException errors as FpO. It passes
    /// itself to the engine twice, so engine callbacks arrive in pU and pW.
    /// </summary>
    internal class SymmetricCipher : ISymmetricCipher, IEngineListener, IDisposable
    {
        /// <summary>
        /// Cipher mode codes used by the constructor default and by GetCipherModeName and
        /// SetCipherModeName, which spell O8OFB and O8CFB as "8OFB" and "8CFB"; GCM takes code 6,
        /// which the other cipher class leaves unused.
        /// </summary>
        public const int CBC      = 0x00;
        public const int ECB      = 0x01;
        public const int OFB      = 0x02;
        public const int CFB      = 0x03;
        public const int CTS      = 0x04;
        public const int O8OFB    = 0x05;
        public const int GCM      = 0x06;
        public const int O8CFB    = 0x07;

        /// <summary>
        /// Padding mode codes; 0 (PKCS7) is the default the constructor applies through
        /// engine.a(0), the same call SetPaddingMode uses.
        /// </summary>
        public const int PKCS7    = 0x00;
        public const int ZEROS    = 0x01;
        public const int NONE     = 0x02;
        public const int ANSIX923 = 0x03;
        public const int ISO10126 = 0x04;

        /// <summary>
        /// Stays null if the RuB constructor throws the CodedException that the constructor
        /// swallows, and is set back to null by Dispose.
        /// </summary>
        private RuB engine = null;
        /// <summary>
        /// Mutable holder whose t field is read on every pU and pW call, so a listener installed
        /// later still receives events.
        /// </summary>
        private nOM.w listenerHolder = null;

        /// <summary>
        /// Starts with no listener, so engine events are dropped until SetListener supplies one.
        /// </summary>
        public SymmetricCipher() : this((FpX) null)
        {
        }

        public SymmetricCipher(FpX listener)
        {
            // The holder is created before the engine, so a callback raised while the engine is
            // being built finds a holder rather than a null field.
            listenerHolder = new nOM.w();
            engine = null;
            listenerHolder.t = listener;

            // A CodedException anywhere in this block is swallowed: construction completes, the
            // remaining defaults are skipped, and the engine keeps whatever state it had reached.
            try
            {
                engine = new RuB(this, this);

                // Defaults go through the same engine calls the setters use: mode 0 (CBC), empty
                // input file, input data, IV and key, empty key password and output file,
                // overwrite off, padding 0 (PKCS7), hex off.
                engine.J(0);
                engine.r("");
                engine.P(new byte[] { });
                engine.K(new byte[] { });
                engine.H(new byte[] { });
                engine.Hb("");
                engine.L("");
                engine.HH(false);
                engine.a(0);
                engine.HK(false);
            }
            catch (CodedException)
            {
            }
        }

        /// <summary>
        /// A second call finds engine null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (!(engine == null))
            {
                engine.Dispose();
                engine = null;
            }
        }
        
        /// <summary>
        /// Only the holder's content changes; the engine keeps calling pU and pW on this object, so
        /// the new listener applies from the next callback.
        /// </summary>
        public void SetListener(FpX listener)
        {
            this.listenerHolder.t = listener;
        }

        public int GetCipherMode()
        {
            // Not wrapped, so an engine CodedException surfaces as is, and after Dispose this
            // throws NullReferenceException.
            return engine.f();
        }

        public string GetCipherModeName()
        {
            try
            {
                int mode = GetCipherMode();

                // Example: a mode of 5 returns "8OFB"; a mode of 9 matches no case and ends as FpO
                // carrying 9 in its message.
                switch (mode)
                {
                    case CBC: return "CBC";
                    case ECB: return "ECB";
                    case OFB: return "OFB";
                    case CFB: return "CFB";
                    case CTS: return "CTS";
                    case O8OFB: return "8OFB";
                    case GCM: return "GCM";
                    case O8CFB: return "8CFB";
                    // An unmapped mode becomes an CodedException so the catch below wraps it the same way as
                    // engine errors.
                    default: throw new CodedException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public void SetCipherMode(int mode)
        {
            try
            {
                // No range check here; any int reaches the engine, and only a CodedException it
                // raises becomes FpO.
                engine.J(mode);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public void SetCipherModeName(string value)
        {
            try
            {
                // Null is rejected with the same exception type as an unknown name, so both end up
                // as FpO.
                if (value == null) {
                    throw new CodedException("The Enum string value can't be null.");
                }

                // ResultColumn.F turns the constant arguments into the comparison value; the result goes
                // through "as string", so a non-string result matches no case and counts as
                // invalid.
                object normalized = ResultColumn.F<string>(value, 19, '.');

                switch (normalized as string)
                {
                    // Each match goes through SetCipherMode, so engine rejections come out of that
                    // call already converted to FpO.
                    case "CBC": SetCipherMode(CBC); break;
                    case "ECB": SetCipherMode(ECB); break;
                    case "OFB": SetCipherMode(OFB); break;
                    case "CFB": SetCipherMode(CFB); break;
                    case "CTS": SetCipherMode(CTS); break;
                    case "8OFB": SetCipherMode(O8OFB); break;
                    case "GCM": SetCipherMode(GCM); break;
                    case "8CFB": SetCipherMode(O8CFB); break;
                    // The message quotes the caller's original string, not the normalized one.
                    default: throw new CodedException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public string GetInputFile()
        {
            // The as cast yields null when the engine value is not a string, where a direct cast
            // would throw.
            object value = engine.pJ();
            return (value as string);
        }

        public void SetInputFile(string value)
        {
            try
            {
                engine.r(value);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public byte[] GetInputData()
        {
            // The direct cast throws InvalidCastException for a value that is neither a byte array
            // nor null.
            return (byte[]) (object) engine.pC();
        }

        public void SetInputData(byte[] value)
        {
            try
            {
                engine.P(value);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public void SetInputData(byte[] value, int offset, int length)
        {
            try
            {
                // The engine receives whatever TextByteUtil.S builds from the three arguments; a
                // CodedException from that call is wrapped as well.
                engine.P(TextByteUtil.S(value, offset, length));
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public void SetInputText(string value)
        {
            try
            {
                // engine.bl() is read on each call and passed to Rij.T with the text, so the bytes
                // sent depend on engine state at call time, not at construction.
                engine.P(Rij.T(value, engine.bl()));
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public byte[] GetIV()
        {
            // Direct cast: null passes through, and any other non-byte[] value throws
            // InvalidCastException.
            object value = engine.r();
            return (byte[]) value;
        }

        public void SetIV(byte[] value)
        {
            try
            {
                engine.K(value);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public void SetIV(byte[] value, int offset, int length)
        {
            try
            {
                engine.K(TextByteUtil.S(value, offset, length));
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public void SetIVText(string value)
        {
            try
            {
                // Same conversion as SetInputText, with the result sent to the IV call.
                engine.K(Rij.T(value, engine.bl()));
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public byte[] GetKey()
        {
            return (byte[]) (object) engine.C();
        }

        public void SetKey(byte[] value)
        {
            try
            {
                engine.H(value);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public void SetKey(byte[] value, int offset, int length)
        {
            try
            {
                engine.H(TextByteUtil.S(value, offset, length));
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public void SetKeyText(string value)
        {
            try
            {
                // Same conversion as SetInputText, with the result sent to the key call.
                engine.H(Rij.T(value, engine.bl()));
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public string GetKeyPassword()
        {
            object value = engine.Yf();
            return (value as string);
        }

        public void SetKeyPassword(string value)
        {
            try
            {
                engine.Hb(value);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public string GetOutputFile()
        {
            object value = engine.pf();
            // Unlike GetInputFile, this casts directly, so a non-string value throws
            // InvalidCastException instead of returning null.
            return (string) value;
        }

        public void SetOutputFile(string value)
        {
            try
            {
                engine.L(value);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public byte[] GetOutputData()
        {
            object value = engine.pH();
            // The as cast turns a non-byte[] engine value into null.
            return (value as byte[]);
        }

        public bool GetOverwrite()
        {
            return engine.Yr();
        }

        public void SetOverwrite(bool value)
        {
            try
            {
                engine.HH(value);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public int GetPaddingMode()
        {
            // Unwrapped read like the other getters; GetPaddingModeName builds on it.
            return engine.Q();
        }

        public string GetPaddingModeName()
        {
            try
            {
                int mode = GetPaddingMode();

                // Example: 3 returns "ANSIX923"; 5 or any negative value matches no case and ends
                // as FpO.
                switch (mode)
                {
                    case PKCS7: return "PKCS7";
                    case ZEROS: return "ZEROS";
                    case NONE: return "NONE";
                    case ANSIX923: return "ANSIX923";
                    case ISO10126: return "ISO10126";
                    default: throw new CodedException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (CodedException e)
            {
                throw new FpO(e);
            }
        }

        public void SetPaddingMode(int mode)
        {
            try
            {
                engine.a(mode);
            }
            catch (CodedException e)
            {
                throw new FpO(e);
            }
        }

        public void SetPaddingModeName(string value)
        {
            try
            {
                if (value == null) {
                    throw new CodedException("The Enum string value can't be null.");
                }

                // Padding names are normalized by the same ResultColumn.F call with different constant
                // arguments than the cipher mode names.
                object normalized = ResultColumn.F<string>(value, 884, '\u0349');

                // The padding switch compares against the normalized result, and the error below
                // still quotes the raw input.
                switch (normalized as string)
                {
                    case "PKCS7": SetPaddingMode(PKCS7); break;
                    case "ZEROS": SetPaddingMode(ZEROS); break;
                    case "NONE": SetPaddingMode(NONE); break;
                    case "ANSIX923": SetPaddingMode(ANSIX923); break;
                    case "ISO10126": SetPaddingMode(ISO10126); break;
                    default: throw new CodedException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public bool GetUseHex()
        {
            return engine.pZ();
        }

        public void SetUseHex(bool value)
        {
            try
            {
                engine.HK(value);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public string Config(string setting)
        {
            object result = null;

            try
            {
                // The setting string goes to the engine unchanged; both a null result and a
                // non-string result come back as null.
                result = this.engine.m(setting);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }

            return result as string;
        }

        public void Decrypt()
        {
            try
            {
                // Takes no arguments and works on whatever the setters last pushed to the engine.
                engine.dZ();
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public byte[] DecryptBlock(byte[] data, bool lastBlock)
        {
            object result;

            try
            {
                // lastBlock is forwarded unchanged; the cast below lets null through but throws
                // InvalidCastException for any other non-byte[] result.
                result = this.engine.u(data, lastBlock);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }

            return (byte[]) result;
        }

        public void Encrypt()
        {
            try
            {
                engine.dQ();
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public byte[] EncryptBlock(byte[] data, bool lastBlock)
        {
            object result;

            try
            {
                // Same shape as DecryptBlock, calling engine.y instead of engine.u.
                result = this.engine.y(data, lastBlock);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }

            return (byte[]) result;
        }

        public void Reset()
        {
            try
            {
                engine.Fb();
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public void SetInputStream(Stream stream)
        {
            try
            {
                // The cast to StreamWrapperBase throws InvalidCastException for any Stream that is not an StreamWrapperBase,
                // and that exception is not wrapped in FpO.
                engine.Hi((StreamWrapperBase) stream);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public void SetOutputStream(Stream stream)
        {
            try
            {
                // Same StreamWrapperBase cast rule as SetInputStream, with the same unwrapped
                // InvalidCastException.
                engine.HD((StreamWrapperBase) stream);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public virtual void pU(int code, string description)
        {
            // With no listener the event is dropped; code and description go to nG unchanged.
            if (!(listenerHolder.t == null)) listenerHolder.t.nG(code, description);
        }

        public virtual void pW(long bytesProcessed, int percentDone)
        {
            // Progress values go to nd unchanged; nothing here limits percentDone to 0 through
            // 100.
            if (!(listenerHolder.t == null)) listenerHolder.t.nd(bytesProcessed, percentDone);
        }
    }

    /// <summary>
    /// The empty virtual callbacks let a subclass override only what it needs; the protected
    /// constructor allows creation only through a subclass.
    /// </summary>
    internal abstract class BasicSymmetricCipherListener : IBasicSymmetricCipherListener
    {
        public virtual void nj(int code, string description)
        {
        }

        public virtual void nb(long bytesProcessed, int percentDone)
        {
        }

        protected BasicSymmetricCipherListener()
        {
        }

        /*** Static Methods ***/

        internal static long ConvertToInt64<T0, T1>(T0 value, T1 provider, char checkA, short checkB) where T0 : class where T1 : System.IFormatProvider
        {
            // value must be a string at run time, or the cast through object throws
            // InvalidCastException. A null string converts to 0 under Convert.ToInt64. Example:
            // "42" gives 42, while "4.2" throws FormatException.
            long result = 0;

            // Converts [T0] to Long.

            result = Convert.ToInt64((string) (object) value, provider);

            return result;
        }

        /*** Internal Classes ***/
        internal sealed class Pair
        {
            /// <summary>
            /// Both fields start null and are assigned directly by the code that uses the Pair.
            /// </summary>
            internal FpS First;
            internal GrowableByteBuffer Second;

            internal Pair()
            {
            }
        }
    }
}

/*
 * Uses the same facade shape as SymmetricCipher, but over an RuO engine and without a GCM mode.
 * The constructor builds the engine with this object as both arguments and pushes defaults.
 * Callers then configure, run Encrypt, Decrypt or the block methods, and read results through
 * getters. Setters and operations convert CodedException into FpO, while getters do not catch. The
 * listener sits in a plain field that pU and pW read on each callback. The file also holds a
 * DbParameter direction helper, a nested holder, and the empty-callback ListenerAdapter.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace kwo170n
{
    internal class BasicSymmetricCipher : IBasicSymmetricCipher, IEngineListener, IDisposable
    {
        /// <summary>
        /// Code 6 has no constant here, so O8CFB keeps 7, and an engine mode of 6 has no name in
        /// this class.
        /// </summary>
        public const int CBC   = 0x00;
        public const int ECB   = 0x01;
        public const int OFB   = 0x02;
        public const int CFB   = 0x03;
        public const int CTS   = 0x04;
        public const int O8OFB = 0x05;
        public const int O8CFB = 0x07;

        /// <summary>
        /// Same padding codes as SymmetricCipher; the constructor's a(0) picks PKCS7.
        /// </summary>
        public const int PKCS7    = 0x00;
        public const int ZEROS    = 0x01;
        public const int NONE     = 0x02;
        public const int ANSIX923 = 0x03;
        public const int ISO10126 = 0x04;

        /// <summary>
        /// Null after Dispose, or when the RuO constructor throws the CodedException that the
        /// constructor swallows.
        /// </summary>
        private RuO engine = null;
        /// <summary>
        /// Read on every pU and pW call; null means events are dropped.
        /// </summary>
        private IBasicSymmetricCipherListener listener = null;

        /// <summary>
        /// No listener until SetListener is called, so early events are dropped.
        /// </summary>
        public BasicSymmetricCipher() : this((IBasicSymmetricCipherListener) null)
        {
        }

        public BasicSymmetricCipher(IBasicSymmetricCipherListener listener)
        {
            // Assigned before the engine exists, so a callback raised during engine construction
            // already sees it.
            this.listener = listener;

            // A CodedException here is swallowed: the remaining defaults are skipped and the
            // engine keeps whatever state it reached.
            try
            {
                engine = new RuO(this, this);

                // Defaults go through the setters' own engine calls: CBC, empty file names, data,
                // IV, key and password, overwrite and hex off, PKCS7 padding.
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

        public void Dispose()
        {
            // A second call finds engine null and does nothing.
            if (!(engine == null))
            {
                engine.Dispose();
                engine = null;
            }
        }

        /*** Methods ***/

        public void SetListener(IBasicSymmetricCipherListener listener)
        {
            // Takes effect from the next pU or pW call; the engine itself is not touched.
            this.listener = listener;
        }

        public int GetCipherMode()
        {
            // Unwrapped: an engine CodedException surfaces as is, and after Dispose this throws
            // NullReferenceException.
            return engine.f();
        }

        public string GetCipherModeName()
        {
            try 
            {
                int mode = GetCipherMode();

                // Example: 7 returns "8CFB"; 6, which SymmetricCipher names GCM, falls to the
                // default and ends as FpO.
                switch (mode)
                {
                    case CBC: return "CBC";
                    case ECB: return "ECB";
                    case OFB: return "OFB";
                    case CFB: return "CFB";
                    case CTS: return "CTS";
                    case O8OFB: return "8OFB";
                    case O8CFB: return "8CFB";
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
                // No range check; only a CodedException from the engine becomes FpO.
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

                // The normalizing arguments differ from those in SymmetricCipher, so each class
                // compares against its own ResultColumn.F result.
                object normalized = ResultColumn.F<string>(value, 370, '\u014F');

                // "GCM" has no case here, so it reaches the default like any unknown name.
                switch (normalized as string)
                {
                    case "CBC": SetCipherMode(CBC); break;
                    case "ECB": SetCipherMode(ECB); break;
                    case "OFB": SetCipherMode(OFB); break;
                    case "CFB": SetCipherMode(CFB); break;
                    case "CTS": SetCipherMode(CTS); break;
                    case "8OFB": SetCipherMode(O8OFB); break;
                    case "8CFB": SetCipherMode(O8CFB); break;
                    // The message quotes the caller's original value rather than the normalized
                    // one.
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
            object value = engine.pJ();
            // The as cast yields null for a non-string engine value.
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
            object value = engine.pC();
            // The as cast yields null for a non-byte[] value, where SymmetricCipher.GetInputData
            // casts directly and throws.
            return (value as byte[]);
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
                // The engine receives whatever TextByteUtil.S builds from the three arguments.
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
                // engine.bl() is read per call, so the bytes Rij.T produces depend on engine state
                // at call time.
                engine.P(Rij.T(value, engine.bl()));
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public byte[] GetIV()
        {
            // Direct cast: null passes through, and a non-byte[] value throws
            // InvalidCastException.
            return (byte[]) (object) engine.r();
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
                engine.K(Rij.T(value, engine.bl()));
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public byte[] GetKey()
        {
            object value = engine.C();
            // Unlike SymmetricCipher.GetKey, which casts directly, this returns null for a
            // non-byte[] value.
            return (value as byte[]);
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
                // Same Rij.T conversion as SetInputText, sent to the key call.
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
            // The as cast here returns null, while SymmetricCipher.GetOutputFile casts directly
            // and can throw.
            return (value as string);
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
            // Direct cast, the reverse of SymmetricCipher.GetOutputData: a non-byte[] value throws
            // InvalidCastException.
            return (byte[]) value;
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
            // Unwrapped read; GetPaddingModeName builds on it.
            return engine.Q();
        }

        public string GetPaddingModeName()
        {
            try 
            {
                int mode = GetPaddingMode();

                // Example: 4 returns "ISO10126"; 5 matches no case and ends as FpO.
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
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public void SetPaddingMode(int mode)
        {
            try
            {
                engine.a(mode);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public void SetPaddingModeName(string value)
        {
            try
            {
                if (value == null) {
                    throw new CodedException("The Enum string value can't be null.");
                }

                // Padding names are normalized through ResultColumn.F with this class's own constant
                // arguments.
                object normalized = ResultColumn.F<string>(value, 996, '\u03D9');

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
                // The setting goes to the engine unchanged; a null or non-string result comes back
                // as null.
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
                // The direct cast below lets null through but throws InvalidCastException for any
                // other non-byte[] result.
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
                result = this.engine.y(data, lastBlock);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }

            // Unlike DecryptBlock's direct cast, a non-byte[] result becomes null here instead of
            // throwing.
            return result as byte[];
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
                // Streams that are not StreamWrapperBase throw InvalidCastException outside the FpO wrapping.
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
                // Same StreamWrapperBase cast rule as SetInputStream.
                engine.HD((StreamWrapperBase) stream);
            }
            catch (CodedException error)
            {
                throw new FpO(error);
            }
        }

        public virtual void pU(int code, string description)
        {
            // With no listener the event is dropped; code and description go to nj unchanged.
            if (!(listener == null)) listener.nj(code, description);
        }

        public virtual void pW(long bytesProcessed, int percentDone)
        {
            // Progress values go to nb unchanged, with no range check on percentDone.
            if (!(listener == null)) listener.nb(bytesProcessed, percentDone);
        }

        /*** Static Internal Methods ***/
        internal static void SetDirection<T0>(T0 parameter, ParameterDirection direction, int checkA, int checkB) where T0 : DbParameter
        {
            // The generic constraint admits any DbParameter subclass; only this one property is
            // assigned.
            parameter.Direction = direction;
        }

        /*** Internal Classes ***/
        internal sealed class Entry
        {
            /// <summary>
            /// Both fields start null and are assigned directly by the code that uses the Entry.
            /// </summary>
            internal byte[] Data;
            internal ObjectVector Item;

            internal Entry()
            {
            }
        }
    }

    /// <summary>
    /// No-op base for the ICast5Events callbacks.
    /// </summary>
    internal abstract class ListenerAdapter : ICast5Events
    {
        public virtual void ns(int code, string message)
        {
        }

        public virtual void nh(long count, int value)
        {
        }

        /// <summary>
        /// Protected, so only a subclass can create an instance and override ns or nh.
        /// </summary>
        protected ListenerAdapter()
        {
        }
    }
}

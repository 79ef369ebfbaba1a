using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace kwo170n
{
    #region CLASS - CryptographyProviderService

    /// <summary>
    /// Same wrapper as CryptographyProvider, built on RZX. The listener is held in a plain field,
    /// and there are no block transform methods.
    /// </summary>
    internal class CryptographyProviderService : FEF, FnT, IDisposable
    {
        #region Fields & Properties

        public const int ModeCBC=0;
        public const int ModeECB=1;
        public const int ModeOFB=2;
        public const int ModeCFB=3;
        public const int ModeCTS=4;
        public const int Mode8OFB=5;
        public const int Mode8CFB=7;

        public const int PaddingPKCS7=0;
        public const int PaddingZeros=1;
        public const int PaddingNone=2;
        public const int PaddingANSIX923=3;
        public const int PaddingISO10126=4;

        private RZX engine=null;
        /// <summary>
        /// Null means progress callbacks are silently dropped.
        /// </summary>
        private FjZ events=null;

        #endregion

        #region Constructors
        public CryptographyProviderService() : this(null)
        {
        }

        /// <summary>
        /// events is assigned before the engine is built, so callbacks made during construction can
        /// already reach the listener. A failure in construction is swallowed, the same as in the
        /// stub.
        /// </summary>
        public CryptographyProviderService(FjZ crypt)
        {
            events=crypt;

            try
            {
                // If this constructor throws, engine stays null, and every later call throws
                // NullReferenceException.
                engine=new RZX(this, this);

                engine.J(ModeCBC);
                engine.r("");
                engine.P(new byte[0]);
                engine.K(new byte[0]);
                engine.H(new byte[0]);
                engine.Hb("");
                engine.L("");
                engine.HH(false);
                engine.a(PaddingPKCS7);
                engine.HK(false);
            }
            catch (RjR)
            {
            }
        }

        /// <summary>
        /// Safe to call more than once. After the first call, every other member throws
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if (engine!=null) { engine.Dispose(); engine=null; }
        }

        #endregion

        #region Implementations

        #region Events

        /// <summary>
        /// Null detaches the listener.
        /// </summary>
        public void SetEvents(FjZ crypt)
        {
            events=crypt;
        }

        #endregion

        #region Cryptography

        #region Mode

        /// <summary>
        /// Not wrapped, so engine exceptions pass through unchanged.
        /// </summary>
        public int Mode()
        {
            int m=engine.f();
            return m;
        }

        /// <summary>
        /// Mode 6 and other unknown codes raise RjR, which is rethrown as FpO.
        /// </summary>
        public string ModeString()
        {
            int m=0;

            try
            {
                m=Mode();
                switch (m) {
                    case ModeCBC: return "CBC";
                    case ModeECB: return "ECB";
                    case ModeOFB: return "OFB";
                    case ModeCFB: return "CFB";
                    case ModeCTS: return "CTS";
                    case Mode8OFB: return "8OFB";
                    case Mode8CFB: return "8CFB";
                    default: throw new RjR("The Enum value '" + m + "' is invalid.");
                }
            }
            catch(RjR e) { throw new FpO(e); }
        }

        public void SetMode(int value)
        {
            try
            {
                engine.J(value);
            }
            catch(RjR e) { throw new FpO(e); }
        }

        /// <summary>
        /// The table is kept in FOS.kqz, separate from the stub's FOS.kqy, so the two classes never
        /// share one.
        /// </summary>
        public void SetModeString(string value)
        {
            try
            {
                if (value==null)
                    throw new RjR("The Enum string value can't be null.");

                // Only a string result is looked up. Anything else leads to the invalid-value
                // error.
                object svalue=EdE.F<string>(value, 894, '̓');

                if (svalue is string) {
                    if (FOS.kqz==null)
                    {
                        Dictionary<string, int> IEnumAssignments=new Dictionary<string, int>(7);
                        IEnumAssignments.Add("CBC", ModeCBC);
                        IEnumAssignments.Add("ECB", ModeECB);
                        IEnumAssignments.Add("OFB", ModeOFB);
                        IEnumAssignments.Add("CFB", ModeCFB);
                        IEnumAssignments.Add("CTS", ModeCTS);
                        IEnumAssignments.Add("8OFB", Mode8OFB);
                        IEnumAssignments.Add("8CFB", Mode8CFB);
                        FOS.kqz=IEnumAssignments;
                    }

                    int iValue=0;
                    // The lookup is exact and case-sensitive with the default comparer.
                    if (FOS.kqz.TryGetValue((string)svalue, out iValue))
                    {
                        switch (iValue)
                        {
                            case ModeCBC: SetMode(ModeCBC); return;
                            case ModeECB: SetMode(ModeECB); return;
                            case ModeOFB: SetMode(ModeOFB); return;
                            case ModeCFB: SetMode(ModeCFB); return;
                            case ModeCTS: SetMode(ModeCTS); return;
                            case Mode8OFB: SetMode(Mode8OFB); return;
                            case Mode8CFB: SetMode(Mode8CFB); return;
                        }
                    }
                }

                throw new RjR("The Enum string value '" + value + "' is invalid.");
            }
            catch (RjR e) { throw new FpO(e); }
        }
        #endregion   

        #region Key

        public string Key()
        {
            string m=engine.pJ() as string;
            return m;
        }

        public void SetKey(string value)
        {
            try
            {
                engine.r(value);
            }
            catch(RjR e) { throw new FpO(e); }
        }

        /// <summary>
        /// Uses as, so a value that is not byte[] becomes null. The stub's version throws in that
        /// case.
        /// </summary>
        public byte[] KeyBin()
        {
            object val=engine.pC();
            return val as byte[];
        }

        public void SetKeyBin(byte[] value)
        {
            try
            {
                engine.P(value);
            }
            catch(RjR e) { throw new FpO(e); }
        }

        /// <summary>
        /// Rjk.S picks the offset and len slice before the engine sees it.
        /// </summary>
        public void SetKeyBinAt(byte[] value, int offset, int len)
        {
            try
            {
                engine.P(Rjk.S(value, offset, len));
            }
            catch(RjR e) { throw new FpO(e); }
        }

        /// <summary>
        /// Converted by Rij.T using engine.bl(), then stored as the binary key.
        /// </summary>
        public void SetKeyString(string value)
        {
            try
            {
                engine.P(Rij.T(value, engine.bl()));
            }
            catch(RjR e) { throw new FpO(e); }
        }

        #endregion  

        #region IV

        /// <summary>
        /// Returns null rather than throwing when the value is not byte[].
        /// </summary>
        public byte[] IV()
        {
            object val=engine.r();
            return val as byte[];
        }

        public void SetIV(byte[] value)
        {
            try
            {
                engine.K(value);
            }
            catch(RjR e) { throw new FpO(e); }
        }

        public void SetIVat(byte[] value, int offset, int len)
        {
            try
            {
                engine.K(Rjk.S(value, offset, len));
            }
            catch(RjR e) { throw new FpO(e); }
        }

        public void SetIVString(string value)
        {
            try
            {
                engine.K(Rij.T(value, engine.bl()));
            }
            catch(RjR e) { throw new FpO(e); }
        }

        #endregion  

        #region Text

        /// <summary>
        /// Hard cast here, unlike the stub's Text, which uses as.
        /// </summary>
        public byte[] Text()
        {
            object val=engine.C();
            return (byte[])val;
        }

        public void SetText(byte[] value)
        {
            try
            {
                engine.H(value);
            }
            catch(RjR e) { throw new FpO(e); }
        }

        public void SetTextAt(byte[] value, int offset, int len)
        {
            try
            {
                engine.H(Rjk.S(value, offset, len));
            }
            catch(RjR e) { throw new FpO(e); }
        }

        public void SetTextString(string value)
        {
            try
            {
                engine.H(Rij.T(value, engine.bl()));
            }
            catch(RjR e) { throw new FpO(e); }
        }

        /// <summary>
        /// Returns null for a value that is not a string. The stub's version throws instead.
        /// </summary>
        public string TextString()
        {
            object val=engine.Yf();
            return val as string;
        }

        public void SetTextBase64String(string value)
        {
            try
            {
                engine.Hb(value);
            }
            catch(RjR e) { throw new FpO(e); }
        }

        #endregion

        #region Previous                

        public string PreviousTextString()
        {
            object val=engine.pf();
            return val as string;
        }

        public void SetPreviousTextString(string value)
        {
            try
            {
                engine.L(value);
            }
            catch(RjR e) { throw new FpO(e); }
        }

        #endregion  

        #region Output

        /// <summary>
        /// Returns null for a value that is not byte[].
        /// </summary>
        public byte[] Output()
        {
            object val=engine.pH();
            return val as byte[];
        }

        #endregion        

        #region Committed

        public bool Committed()
        {
            return engine.Yr();
        }

        public void SetCommitted(bool value)
        {
            try
            {
                engine.HH(value);
            }
            catch(RjR e) { throw new FpO(e); }
        }

        #endregion        

        #region Padding

        public int Padding()
        {
            int m=engine.Q();
            return m;
        }

        /// <summary>
        /// An unknown code raises RjR, which is rethrown as FpO.
        /// </summary>
        public string PaddingString()
        {
            int m=0;

            try
            {
                m=Padding();
                switch (m) {
                    case PaddingPKCS7: return "PKCS7";
                    case PaddingZeros: return "ZEROS";
                    case PaddingNone: return "NONE";
                    case PaddingANSIX923: return "ANSIX923";
                    case PaddingISO10126: return "ISO10126";
                    default: throw new RjR("The Enum value '" + m + "' is invalid.");
                }
            }
            catch(RjR e) { throw new FpO(e); }
        }

        public void SetPadding(int value)
        {
            try
            {
                engine.a(value);
            }
            catch(RjR e) { throw new FpO(e); }
        }

        /// <summary>
        /// Tries each padding name through FRC.F in turn. The first match sets the padding, and no
        /// match ends in FpO.
        /// </summary>
        public void SetPaddingString(string value)
        {
            try
            {
                if (value==null)
                    throw new RjR("The Enum string value can't be null.");

                object svalue=EdE.F<string>(value, 620, 'ɑ');

                if (svalue is string)
                {
                    if (FRC.F<string, string>((string)svalue, "PKCS7", 57, 0)) { SetPadding(PaddingPKCS7); return; }
                    else if (FRC.F<string, string>((string)svalue, "ZEROS", 617, 592)) { SetPadding(PaddingZeros); return; }
                    else if (FRC.F<string, string>((string)svalue, "NONE", 172, 149)) { SetPadding(PaddingNone); return; }
                    else if (FRC.F<string, string>((string)svalue, "ANSIX923", 30, 39)) { SetPadding(PaddingANSIX923); return; }
                    else if (FRC.F<string, string>((string)svalue, "ISO10126", 1021, 964)) { SetPadding(PaddingISO10126); return; }
                }

                throw new RjR("The Enum string value '" + value + "' is invalid.");
            }
            catch(RjR e) { throw new FpO(e); }
        }

        #endregion

        #region Zeroize-on-dispose

        public bool ZeroizeOnDispose()
        {
            bool val=engine.pZ();
            return val;
        }

        public void SetZeroizeOnDispose(bool value)
        {
            try
            {
                engine.HK(value);
            }
            catch(RjR e) { throw new FpO(e); }
        }

        #endregion        
        #endregion     

        #region Hashing / HMAC

        /// <summary>
        /// Only RjR is wrapped. A result that is not a string gives null.
        /// </summary>
        public string HMAC(string param)
        {
            object val=null;

            try
            {
                val = engine.m(param);
            }
            catch(RjR e) { throw new FpO(e); }

            return val as string;
        }

        #region Hashing

        public void HashInit()
        {
            try
            {
                engine.dZ();
            }
            catch(RjR e) { throw new FpO(e); }
        }

        public void HashUpdate()
        {
            try
            {
                engine.dQ();
            }
            catch(RjR e) { throw new FpO(e); }
        }

        public void HashFinal()
        {
            try
            {
                engine.Fb();
            }
            catch(RjR e) { throw new FpO(e); }
        }

        #endregion        
        #endregion              

        #region Data Transfer / Streaming

        /// <summary>
        /// The stream must be an RdX. Any other type throws InvalidCastException, which is not
        /// wrapped.
        /// </summary>
        public void TransferTo(Stream stream)
        {
            try
            {
                engine.Hi((RdX)stream);
            }
            catch(RjR e) { throw new FpO(e); }
        }

        /// <summary>
        /// Same RdX requirement as TransferTo.
        /// </summary>
        public void TransferFrom(Stream stream)
        {
            try
            {
                engine.HD((RdX)stream);
            }
            catch(RjR e) { throw new FpO(e); }
        }

        #endregion        

        #region Events
        /// <summary>
        /// Forwarded only when a listener is attached.
        /// </summary>
        public virtual void pU(int progress, string msg)
        {
            if (this.events!=null) { this.events.oV(progress, msg); }
        }

        public virtual void pW(long progress, int pct)
        {
            if (this.events!=null) { this.events.oz(progress, pct); }
        }

        #endregion

        #endregion
    }

    #endregion
    
	#region CLASS - CryptographyServiceEvents

	/// <summary>
	/// Listener base class with empty default handlers.
	/// </summary>
	internal abstract class CryptographyServiceEvents : FwE
	{
        #region Implementations

        #region Events

        public virtual void qA(int progress, string msg)
        {
        }

        public virtual void ql(long progress, int pct)
        {
        }
        #endregion
        #endregion

        #region Constructors
        protected CryptographyServiceEvents()
        {
        }
        #endregion

        #region Types
        [StructLayout(LayoutKind.Auto)]
        internal struct PendingNotification
        {
            internal EF Source;
            internal bool Raised;
            internal CX Context;
        }
        #endregion
	}
	#endregion
}

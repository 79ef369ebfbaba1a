/*
 * Wraps an RZO engine behind the same mode, key, IV, text, padding and flag accessors as
 * CryptographyProviderService, converting each CodedException from a setter into FpO. Unlike that
 * class, the constructor lets a setup failure escape as FpO, and the listener is kept in d.k
 * rather than in a field of its own. TransformBlock and InverseTransformBlock pass data blocks
 * through the engine's u and y, along with a last-block flag. Engine notifications arrive at pU
 * and pW and are forwarded to d.k.oM and d.k.oF only while d.k is non-null. CryptographyEvents
 * supplies empty oV and oz callbacks, the two members CryptographyProviderService calls on its
 * ICryptographyEvents listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace kwo170n
{
    #region CLASS - CryptographyProvider

    internal partial class CryptographyProvider : ICryptographyProvider, IEngineListener, IDisposable
    {
        #region Fields & Properties

        /// <summary>
        /// Same seven mode codes as CryptographyProviderService, with no constant for 6.
        /// </summary>
        public const int ModeCBC=0;
        public const int ModeECB=1;
        public const int ModeOFB=2;
        public const int ModeCFB=3;
        public const int ModeCTS=4;
        public const int Mode8OFB=5;
        public const int Mode8CFB=7;

        /// <summary>
        /// Padding codes 0 to 4, shared by PaddingString and SetPaddingString.
        /// </summary>
        public const int PaddingPKCS7=0;
        public const int PaddingZeros=1;
        public const int PaddingNone=2;
        public const int PaddingANSIX923=3;
        public const int PaddingISO10126=4;

        /// <summary>
        /// This is null again after Dispose. Any later member call then throws
        /// NullReferenceException, which is not wrapped in FpO.
        /// </summary>
        private RZO engine=null;

        #endregion

        #region Constructors
        public CryptographyProvider() : this(null)
        {
        }

        public CryptographyProvider(ICryptographyProviderEvents crypt) : base()
        {
            // The listener lives in d.k, which SetEvents replaces and pU and pW read.
            d=new Fgj.h();
            engine=null;
            d.k=crypt;

            try
            {
                // Once this line succeeds, engine is assigned. A failure here or in a later setter
                // is rethrown as FpO, so no half-configured object is returned.
                engine=new RZO(this, this);

                // Defaults use the engine calls behind the public setters: J for CBC mode, r for
                // an empty key string, and P, K and H for empty binary key, IV and text. Hb and L
                // give empty base64 and previous text, HH turns commit off, a sets PKCS7 padding
                // and HK turns zeroize off.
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
            catch (CodedException e)
            {
                throw new FpO(e);
            }
        }

        public void Dispose()
        {
            // Safe to call twice, because the second call finds engine null and does nothing.
            if (engine!=null) { engine.Dispose(); engine=null; }        
        }

        #endregion

        #region Public Methods

        #region Events

        /// <summary>
        /// Replaces the listener. Null stops pU and pW from forwarding.
        /// </summary>
        public void SetEvents(ICryptographyProviderEvents crypt)
        {
            d.k=crypt;
        }

        #endregion

        #region Cryptography

        #region Mode

        public int Mode()
        {
            // Read from engine.f() with no try block, so any engine exception reaches the caller
            // unconverted.
            int m=engine.f();
            return m;
        }

        /// <summary>
        /// Maps the engine's mode code to its name. An unknown code raises CodedException, which is rethrown
        /// as FpO.
        /// </summary>
        public string ModeString()
        {
            int m=0;
            
            try
            {
                m=Mode();
                // For example, f() returning 7 gives "8CFB", while 6 falls to the default case.
                switch (m) {
                    case ModeCBC: return "CBC";
                    case ModeECB: return "ECB";
                    case ModeOFB: return "OFB";
                    case ModeCFB: return "CFB";
                    case ModeCTS: return "CTS";
                    case Mode8OFB: return "8OFB";
                    case Mode8CFB: return "8CFB";
                    // Caught by this method's own catch and rethrown as FpO.
                    default: throw new CodedException("The Enum value '" + m + "' is invalid.");
                }       
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        public void SetMode(int value)
        {
            try
            {
                // No range check is made here, so the engine decides whether an unlisted code is
                // accepted.
                engine.J(value);
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        public void SetModeString(string value)
        {
            try
            {
                // Null is rejected before ResultColumn.F is called, and the caller gets this
                // message inside FpO.
                if (value==null)
                    throw new CodedException("The Enum string value can't be null.");

                // Only a string result from ResultColumn.F is looked up. Any other result falls through to
                // the invalid-value error.
                IEquatable<string> svalue=ResultColumn.F<string>(value, 708, '˹');

                if (svalue is string) {
                    // The name table is built on first use and shared through StringSwitchTables.kqy. If two
                    // threads race here, each builds identical contents, so whichever assignment
                    // wins gives the same result.
                    if (StringSwitchTables.kqy==null)
                    {
                        Dictionary<string, int> IEnumAssignments=new Dictionary<string, int>(7);
                        IEnumAssignments.Add("CBC", ModeCBC);
                        IEnumAssignments.Add("ECB", ModeECB);
                        IEnumAssignments.Add("OFB", ModeOFB);
                        IEnumAssignments.Add("CFB", ModeCFB);
                        IEnumAssignments.Add("CTS", ModeCTS);
                        IEnumAssignments.Add("8OFB", Mode8OFB);
                        IEnumAssignments.Add("8CFB", Mode8CFB);
                        StringSwitchTables.kqy=IEnumAssignments;
                    }

                    int iValue=0;
                    // Dictionary lookup uses the default comparer, so it is exact and
                    // case-sensitive against the value ResultColumn.F returned.
                    if (StringSwitchTables.kqy.TryGetValue((string)svalue, out iValue))
                    {
                        switch (iValue)
                        {
                            // A matched name is set through SetMode, so engine failures are
                            // converted to FpO there.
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
                
                // Reached for a non-string result or an unknown name. The message quotes the
                // caller's original value.
                throw new CodedException("The Enum string value '" + value + "' is invalid.");
            }
            catch (CodedException e) { throw new FpO(e); }
        }
        #endregion     

        #region Key

        public string Key()
        {
            // The "as string" makes a non-string result come back as null rather than throw.
            string m=engine.pJ() as string;
            return m;
        }

        public void SetKey(string value)
        {
            try
            {
                engine.r(value);
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        public byte[] KeyBin()
        {
            // This is a hard cast, so a result that is not a byte array throws
            // InvalidCastException, which is not converted.
            byte[] val=(byte[])engine.pC();
            return val;
        }

        public void SetKeyBin(byte[] value)
        {
            try
            {
                engine.P(value);
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        /// <summary>
        /// Only the slice of value selected by offset and len, as returned by TextByteUtil.S, reaches the
        /// engine.
        /// </summary>
        public void SetKeyBinAt(byte[] value, int offset, int len)
        {
            try
            {   
                // Only CodedException is converted. Other exception types from TextByteUtil.S
                // reach the caller as they are.
                engine.P(TextByteUtil.S(value, offset, len));
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        public void SetKeyString(string value)
        {
            try
            {
                // Rij.T converts the string using engine.bl(), read at the time of the call. The
                // bytes go to the same P slot as SetKeyBin.
                engine.P(Rij.T(value, engine.bl()));
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        #endregion  

        #region IV

        public byte[] IV()
        {
            // The parameterless r() is the IV getter. The r(string) call in SetKey is a different
            // overload, so the two must not be confused when editing.
            byte[] val=(byte[])engine.r();
            return val;
        }

        public void SetIV(byte[] value)
        {
            try
            {
                engine.K(value);
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        public void SetIVat(byte[] value, int offset, int len)
        {
            try
            {
                engine.K(TextByteUtil.S(value, offset, len));
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        public void SetIVString(string value)
        {
            try
            {
                // Converted with Rij.T and engine.bl() as in SetKeyString, but stored as the IV
                // through K.
                engine.K(Rij.T(value, engine.bl()));
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        #endregion

        #region Text
        public byte[] Text()
        {
            // Unlike KeyBin and IV, this uses "as", so a result that is not a byte array gives
            // null instead of throwing.
            object val = engine.C();
            return val as byte[];
        }

        public void SetText(byte[] value)
        {
            try
            {
                engine.H(value);
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        public void SetTextAt(byte[] value, int offset, int len)
        {
            try
            {
                engine.H(TextByteUtil.S(value, offset, len));
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        public void SetTextString(string value)
        {
            try
            {
                // Converted with Rij.T and engine.bl(), then stored in the text slot through H.
                engine.H(Rij.T(value, engine.bl()));
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        public string TextString()
        {
            // This is a hard cast, so null passes through and any other non-string result throws
            // InvalidCastException.
            object val = engine.Yf();
            return (string)val;
        }

        public void SetTextBase64String(string value)
        {
            try
            {
                engine.Hb(value);
            }
            catch(CodedException e) { throw new FpO(e); }
        }
        #endregion

        #region Previous                
        public string PreviousTextString()
        {
            // Read from engine.pf() and hard-cast like TextString. The setter below writes through
            // L.
            object val=engine.pf();
            return (string)val;
        }

        public void SetPreviousTextString(string value)
        {
            try
            {
                engine.L(value);
            }
            catch(CodedException e) { throw new FpO(e); }
        }
        #endregion  

        #region Output
        public byte[] Output()
        {
            // Has no setter in this class, and the hard cast throws InvalidCastException for a
            // result that is not a byte array.
            byte[] val = (byte[])engine.pH();
            return val;
        }        
        #endregion        

        #region Committed

        public bool Committed()
        {
            // Read from Yr(). SetCommitted writes the same flag through HH.
            return engine.Yr();
        }

        public void SetCommitted(bool value)
        {
            try
            {
                engine.HH(value);
            }
            catch(CodedException e) { throw new FpO(e); }
        }
        #endregion        

        #region Padding
        public int Padding()
        {
            // Read from engine.Q() with no range check, so PaddingString is where unknown codes
            // are rejected.
            int m=engine.Q();
            return m;
        }

        /// <summary>
        /// Reverse of SetPaddingString. An unknown code raises CodedException, which is rethrown as FpO.
        /// </summary>
        public string PaddingString()
        {
            int m=0;
            
            try
            {
                // For example, Q() returning 1 gives "ZEROS".
                m=Padding();
                switch (m) {
                    case PaddingPKCS7: return "PKCS7";
                    case PaddingZeros: return "ZEROS";
                    case PaddingNone: return "NONE";
                    case PaddingANSIX923: return "ANSIX923";
                    case PaddingISO10126: return "ISO10126";
                    default: throw new CodedException("The Enum value '" + m + "' is invalid.");
                }       
            }
            catch(CodedException e) { throw new FpO(e); }
        }
        
        public void SetPadding(int value)
        {
            try
            {
                // No range check is made here, so the engine decides whether a code outside 0 to 4
                // is accepted.
                engine.a(value);
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        public void SetPaddingString(string value)
        {
            try
            {
                if (value==null)
                    throw new CodedException("The Enum string value can't be null.");

                // Only a string result from ResultColumn.F goes on to the comparisons below.
                IEquatable<string> svalue=ResultColumn.F<string>(value, 758, 'ˋ');

                if (svalue is string)
                {
                    // The names are tested in order PKCS7, ZEROS, NONE, ANSIX923, ISO10126, and
                    // the first FRC.F that returns true sets the padding and returns.
                    if (FRC.F<string, string>((string)svalue, "PKCS7", 1007, 982)) { SetPadding(PaddingPKCS7); return; }
                    else if (FRC.F<string, string>((string)svalue, "ZEROS", 627, 586)) { SetPadding(PaddingZeros); return; }
                    else if (FRC.F<string, string>((string)svalue, "NONE", 662, 687)) { SetPadding(PaddingNone); return; }
                    else if (FRC.F<string, string>((string)svalue, "ANSIX923", 644, 701)) { SetPadding(PaddingANSIX923); return; }
                    else if (FRC.F<string, string>((string)svalue, "ISO10126", 522, 563)) { SetPadding(PaddingISO10126); return; }
                }

                // Reached for a non-string result or when no name matches. The message quotes the
                // caller's original value.
                throw new CodedException("The Enum string value '" + value + "' is invalid.");
            }
            catch(CodedException e) { throw new FpO(e); }
        }
        #endregion

        #region Zeroize-on-dispose
        public bool ZeroizeOnDispose()
        {
            // Read from pZ(). SetZeroizeOnDispose writes the same flag through HK.
            bool val=engine.pZ();
            return val;
        }

        public void SetZeroizeOnDispose(bool value)
        {
            try
            {
                engine.HK(value);
            }
            catch(CodedException e) { throw new FpO(e); }
        }
        #endregion        

        #endregion     


        #region Hashing / HMAC

        /// <summary>
        /// Wraps only CodedException. The hard cast on return can still throw InvalidCastException.
        /// </summary>
        public string HMAC(string param)
        {
            object val=null;

            try
            {
                val = engine.m(param);
            }
            catch(CodedException e) { throw new FpO(e); }

            return (string)val;
        }

        #region Hashing

        public void HashInit()
        {
            try
            {
                // HashInit, HashUpdate and HashFinal call dZ, dQ and Fb. No state here records
                // their order, so any required sequence is enforced only by the engine.
                engine.dZ();
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        public byte[] TransformBlock(byte[] data, bool lastBlock)
        {
            object val=null;

            try
            {
                // The lastBlock flag is passed unchanged to engine.u together with the data.
                val = engine.u(data, lastBlock);
            }
            catch(CodedException e) { throw new FpO(e); }

            // Uses "as", so a result that is not a byte array gives null, while
            // InverseTransformBlock's hard cast would throw.
            return val as byte[];
        }

        public void HashUpdate()
        {
            try
            {
                engine.dQ();
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        public byte[] InverseTransformBlock(byte[] data, bool lastBlock)
        {
            object val=null;

            try
            {
                val = engine.y(data, lastBlock);
            }
            catch(CodedException e) { throw new FpO(e); }

            // This is a hard cast, so a result that is not a byte array throws
            // InvalidCastException, which is not converted to FpO.
            return (byte[])val;
        }

        public void HashFinal()
        {
            try
            {
                engine.Fb();
            }
            catch(CodedException e) { throw new FpO(e); }
        }
        #endregion        
        
        #endregion 
                       

        #region Data Transfer / Streaming

        /// <summary>
        /// The stream must actually be an StreamWrapperBase. Any other Stream throws InvalidCastException before
        /// the engine is reached, and that exception is not wrapped.
        /// </summary>
        public void TransferTo(Stream stream)
        {
            try
            {
                engine.Hi((StreamWrapperBase)stream);
            }
            catch(CodedException e) { throw new FpO(e); }
        }

        /// <summary>
        /// Same StreamWrapperBase requirement as TransferTo.
        /// </summary>
        public void TransferFrom(Stream stream)
        {
            try
            {
                engine.HD((StreamWrapperBase)stream);
            }
            catch(CodedException e) { throw new FpO(e); }
        }
        #endregion        

        #region Events

        /// <summary>
        /// Virtual, so a subclass can intercept status messages. Otherwise they reach d.k.oM only
        /// when a listener is set.
        /// </summary>
        public virtual void pU(int progress, string msg)
        {
            if (d.k!=null) { d.k.oM(progress, msg); }
        }

        /// <summary>
        /// Forwards progress to d.k.oF when a listener is set, and does nothing otherwise.
        /// </summary>
        public virtual void pW(long progress, int pct)
        {
            if (d.k!=null) { d.k.oF(progress, pct); }
        }
        #endregion        
        #endregion
    }
    
    #endregion
    
	#region CLASS - CryptographyEvents

	/// <summary>
	/// Empty virtual oV and oz let a subclass override only the callback it needs. These are the
	/// members CryptographyProviderService's NotifyStatus and NotifyProgress call on their
	/// listener.
	/// </summary>
	internal abstract class CryptographyEvents : ICryptographyEvents
	{
        #region Events

        public virtual void oV(int progress, string msg)
        {
        }

        public virtual void oz(long progress, int pct)
        {
        }

        #endregion

        #region Constructors
        protected CryptographyEvents()
        {
        }
        #endregion
	}
	#endregion
}

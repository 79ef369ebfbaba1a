/*
 * Wraps a CipherBlock2048 engine behind named accessors for mode, key, IV, text, previous text,
 * output, a commit flag, padding and a zeroize flag. Each setter converts an OpmlException into
 * CryptoWrapperException, while most getters call the engine with no try block. Mode and padding
 * are stored as integer codes. Their string forms are mapped by switch statements on the way out,
 * and on the way in they go through ResultColumn.F and a name lookup before reaching the integer
 * setter. Engine notifications reach NotifyStatus and NotifyProgress, which pass them on to the
 * events field only while it is non-null. CryptographyServiceEvents is an abstract base whose two
 * callbacks do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Asn1Codec;

namespace kwo170n
{
    #region CLASS - CryptographyProviderService

    /// <summary>
    /// Same wrapper as CryptographyProvider, built on CipherBlock2048 (RC4). The listener is held in a plain field,
    /// and there are no block transform methods.
    /// </summary>
    internal class CryptographyProviderService : ICryptographyProviderService, IBlockCipher2, IDisposable
    {
        #region Fields & Properties

        /// <summary>
        /// The seven mode codes that ModeString and SetModeString understand. No constant uses 6,
        /// so an engine holding 6 makes ModeString throw.
        /// </summary>
        public const int ModeCBC=0;
        public const int ModeECB=1;
        public const int ModeOFB=2;
        public const int ModeCFB=3;
        public const int ModeCTS=4;
        public const int Mode8OFB=5;
        public const int Mode8CFB=7;

        /// <summary>
        /// Padding codes 0 to 4, mapped to names by PaddingString and back by SetPaddingString.
        /// </summary>
        public const int PaddingPKCS7=0;
        public const int PaddingZeros=1;
        public const int PaddingNone=2;
        public const int PaddingANSIX923=3;
        public const int PaddingISO10126=4;

        /// <summary>
        /// Set in the constructor and set to null by Dispose. No accessor checks it for null, so a
        /// call after Dispose throws NullReferenceException, which no catch here converts.
        /// </summary>
        private CipherBlock2048 engine=null;
        /// <summary>
        /// Listener for NotifyStatus and NotifyProgress. While it is null, notifications are
        /// dropped.
        /// </summary>
        private ICryptographyEvents events=null;

        #endregion

        #region Constructors
        /// <summary>
        /// Same as passing a null listener. Notifications are dropped until SetEvents supplies one.
        /// </summary>
        public CryptographyProviderService() : this(null)
        {
        }

        public CryptographyProviderService(ICryptographyEvents crypt)
        {
            events=crypt;

            // An OpmlException anywhere in this block is caught and discarded, so construction
            // never fails with it. Defaults after the failing call stay unset, and if the
            // CipherBlock2048 constructor itself throws, engine stays null.
            try
            {
                engine=new CipherBlock2048(this, this);

                // Defaults go through the same engine calls the public setters use: CBC mode, an
                // empty key string, binary key, IV and text, empty base64 text and previous text,
                // commit off, PKCS7 padding and zeroize off.
                engine.SetCipherMode(ModeCBC);
                engine.ParseInteger("");
                engine.SetKeyMaterial(new byte[0]);
                engine.SetResult(new byte[0]);
                engine.SetKey(new byte[0]);
                engine.SetSalt("");
                engine.QueryProperty("");
                engine.SetOverwrite(false);
                engine.SetPaddingIndex(PaddingPKCS7);
                engine.SetBufferedMode(false);
            }
            catch (OpmlException)
            {
            }
        }

        /// <summary>
        /// Safe to call twice, because the second call finds engine null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (engine!=null) { engine.Dispose(); engine=null; }
        }

        #endregion

        #region Implementations

        #region Events

        /// <summary>
        /// Replaces the listener. Passing null stops forwarding from NotifyStatus and
        /// NotifyProgress.
        /// </summary>
        public void SetEvents(ICryptographyEvents crypt)
        {
            events=crypt;
        }

        #endregion

        #region Cryptography

        #region Mode

        public int Mode()
        {
            // The mode code is read from engine.ThrowPendingErrors(). With no try block here, any
            // exception it raises reaches the caller unconverted.
            return engine.ThrowPendingErrors();
        }

        /// <summary>
        /// Mode 6 and other unknown codes raise OpmlException, which is rethrown as CryptoWrapperException.
        /// </summary>
        public string ModeString()
        {
            int m=0;

            try
            {
                m=Mode();
                // For example, an engine code of 4 returns "CTS", and 5 returns "8OFB".
                switch (m) {
                    case ModeCBC: return "CBC";
                    case ModeECB: return "ECB";
                    case ModeOFB: return "OFB";
                    case ModeCFB: return "CFB";
                    case ModeCTS: return "CTS";
                    case Mode8OFB: return "8OFB";
                    case Mode8CFB: return "8CFB";
                    // Caught by this method's own catch, so the caller receives a
                    // CryptoWrapperException that wraps this message.
                    default: throw new OpmlException("The Enum value '" + m + "' is invalid.");
                }
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        public void SetMode(int value)
        {
            try
            {
                // No range check is made here, so whether a code such as 6 is accepted is up to
                // the engine.
                engine.SetCipherMode(value);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        /// <summary>
        /// The table is kept in StringSwitchTables.kqz, separate from the stub's StringSwitchTables.kqy, so the two classes never
        /// share one.
        /// </summary>
        public void SetModeString(string value)
        {
            try
            {
                // A null value is rejected before ResultColumn.F is called, so the caller gets
                // this message wrapped in CryptoWrapperException.
                if (value==null)
                    throw new OpmlException("The Enum string value can't be null.");

                // Only a string result is looked up. Any other result falls through to the
                // invalid-value error below.
                object svalue=ResultColumn.F<string>(value, 894, '̓');

                if (svalue is string) {
                    // The name table is built on first use and shared through
                    // StringSwitchTables.kqz. Concurrent first calls each build identical
                    // contents, so whichever assignment lands last gives the same lookups.
                    if (StringSwitchTables.kqz==null)
                    {
                        Dictionary<string, int> IEnumAssignments=new Dictionary<string, int>(7);
                        IEnumAssignments.Add("CBC", ModeCBC);
                        IEnumAssignments.Add("ECB", ModeECB);
                        IEnumAssignments.Add("OFB", ModeOFB);
                        IEnumAssignments.Add("CFB", ModeCFB);
                        IEnumAssignments.Add("CTS", ModeCTS);
                        IEnumAssignments.Add("8OFB", Mode8OFB);
                        IEnumAssignments.Add("8CFB", Mode8CFB);
                        StringSwitchTables.kqz=IEnumAssignments;
                    }

                    int iValue=0;
                    // The default comparer makes this exact and case-sensitive, so "cbc" finds no
                    // entry and reaches the invalid-value error.
                    if (StringSwitchTables.kqz.TryGetValue((string)svalue, out iValue))
                    {
                        // A matched name is set through SetMode, so engine errors are converted
                        // there, and every matched case returns.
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

                // Reached for a non-string result or an unknown name. The message quotes the
                // caller's original value, not the one ResultColumn.F returned.
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch (OpmlException e) { throw new CryptoWrapperException(e); }
        }
        #endregion   

        #region Key

        public string Key()
        {
            // The key string is read back from engine.GetTimeout2(), the getter paired with the
            // ParseInteger call in SetKey.
            return engine.GetTimeout2();
        }

        public void SetKey(string value)
        {
            try
            {
                // The key string is passed to engine.ParseInteger. The constructor uses the same
                // call to set the empty default.
                engine.ParseInteger(value);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        public byte[] KeyBin()
        {
            // Read from GetKeyMaterial, which SetKeyBin, SetKeyBinAt and SetKeyString all write
            // through SetKeyMaterial.
            return engine.GetKeyMaterial();
        }

        public void SetKeyBin(byte[] value)
        {
            try
            {
                engine.SetKeyMaterial(value);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        /// <summary>
        /// TextByteUtil.S picks the offset and len slice before the engine sees it.
        /// </summary>
        public void SetKeyBinAt(byte[] value, int offset, int len)
        {
            try
            {
                // Only OpmlException is converted. Any other exception type from TextByteUtil.S or
                // the engine reaches the caller as it is.
                engine.SetKeyMaterial(TextByteUtil.S(value, offset, len));
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        /// <summary>
        /// Converted by TextBytes.GetBytes in engine.GetCharset(), then stored as the binary key.
        /// </summary>
        public void SetKeyString(string value)
        {
            try
            {
                // The charset is read from the engine at the time of the call, and the resulting
                // bytes go into the same slot as SetKeyBin.
                engine.SetKeyMaterial(TextBytes.GetBytes(value, engine.GetCharset()));
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        #endregion  

        #region IV

        public byte[] IV()
        {
            // The IV is read from engine.GetResult(), the counterpart of the SetResult calls in
            // the three IV setters.
            return engine.GetResult();
        }

        public void SetIV(byte[] value)
        {
            try
            {
                engine.SetResult(value);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        public void SetIVat(byte[] value, int offset, int len)
        {
            try
            {
                // Slices the array like SetKeyBinAt, but stores the result as the IV.
                engine.SetResult(TextByteUtil.S(value, offset, len));
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        public void SetIVString(string value)
        {
            try
            {
                // Encodes the string with the engine's charset, as SetKeyString does, and stores
                // the bytes as the IV.
                engine.SetResult(TextBytes.GetBytes(value, engine.GetCharset()));
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        #endregion  

        #region Text

        public byte[] Text()
        {
            // Text is held in the engine's GetKey/SetKey slot, which is separate from the key
            // accessors, since those use GetKeyMaterial and ParseInteger.
            return engine.GetKey();
        }

        public void SetText(byte[] value)
        {
            try
            {
                engine.SetKey(value);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        public void SetTextAt(byte[] value, int offset, int len)
        {
            try
            {
                engine.SetKey(TextByteUtil.S(value, offset, len));
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        public void SetTextString(string value)
        {
            try
            {
                // Encoded with the engine's charset and stored in the same slot as SetText.
                engine.SetKey(TextBytes.GetBytes(value, engine.GetCharset()));
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        public string TextString()
        {
            // Read from GetSalt, the getter paired with the SetSalt call in SetTextBase64String.
            return engine.GetSalt();
        }

        public void SetTextBase64String(string value)
        {
            try
            {
                engine.SetSalt(value);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        #endregion

        #region Previous                

        public string PreviousTextString()
        {
            // Read from GetOutputFileName. The setter below writes through QueryProperty.
            return engine.GetOutputFileName();
        }

        public void SetPreviousTextString(string value)
        {
            try
            {
                engine.QueryProperty(value);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        #endregion  

        #region Output

        public byte[] Output()
        {
            // Has no setter in this class. The bytes come from engine.GetIvBytes().
            return engine.GetIvBytes();
        }

        #endregion        

        #region Committed

        public bool Committed()
        {
            // The commit flag is held in the engine's overwrite setting and written by
            // SetCommitted through SetOverwrite.
            return engine.GetOverwrite();
        }

        public void SetCommitted(bool value)
        {
            try
            {
                engine.SetOverwrite(value);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        #endregion        

        #region Padding

        public int Padding()
        {
            // Returns the engine's padding index with no range check, so PaddingString is where
            // unknown codes are caught.
            return engine.GetPaddingIndex();
        }

        /// <summary>
        /// An unknown code raises OpmlException, which is rethrown as CryptoWrapperException.
        /// </summary>
        public string PaddingString()
        {
            int m=0;

            try
            {
                // For example, a code of 3 returns "ANSIX923".
                m=Padding();
                switch (m) {
                    case PaddingPKCS7: return "PKCS7";
                    case PaddingZeros: return "ZEROS";
                    case PaddingNone: return "NONE";
                    case PaddingANSIX923: return "ANSIX923";
                    case PaddingISO10126: return "ISO10126";
                    default: throw new OpmlException("The Enum value '" + m + "' is invalid.");
                }
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        public void SetPadding(int value)
        {
            try
            {
                // No range check is made here, so the engine decides whether a code outside 0 to 4
                // is accepted.
                engine.SetPaddingIndex(value);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        /// <summary>
        /// Tries each padding name through FRC.F in turn. The first match sets the padding, and no
        /// match ends in CryptoWrapperException.
        /// </summary>
        public void SetPaddingString(string value)
        {
            try
            {
                if (value==null)
                    throw new OpmlException("The Enum string value can't be null.");

                // As in SetModeString, only a string result from ResultColumn.F is tested against
                // the padding names.
                object svalue=ResultColumn.F<string>(value, 620, 'ɑ');

                if (svalue is string)
                {
                    if (FRC.F<string, string>((string)svalue, "PKCS7", 57, 0)) { SetPadding(PaddingPKCS7); return; }
                    else if (FRC.F<string, string>((string)svalue, "ZEROS", 617, 592)) { SetPadding(PaddingZeros); return; }
                    else if (FRC.F<string, string>((string)svalue, "NONE", 172, 149)) { SetPadding(PaddingNone); return; }
                    else if (FRC.F<string, string>((string)svalue, "ANSIX923", 30, 39)) { SetPadding(PaddingANSIX923); return; }
                    else if (FRC.F<string, string>((string)svalue, "ISO10126", 1021, 964)) { SetPadding(PaddingISO10126); return; }
                }

                // Reached for a non-string result or when no name matches. The message quotes the
                // caller's original value.
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        #endregion

        #region Zeroize-on-dispose

        public bool ZeroizeOnDispose()
        {
            // The zeroize flag is kept in the engine's buffered-mode setting, and
            // SetZeroizeOnDispose writes it through SetBufferedMode.
            return engine.GetBufferedMode();
        }

        public void SetZeroizeOnDispose(bool value)
        {
            try
            {
                engine.SetBufferedMode(value);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        #endregion        
        #endregion     

        #region Hashing / HMAC

        /// <summary>
        /// Only OpmlException is wrapped. A result that is not a string gives null.
        /// </summary>
        public string HMAC(string param)
        {
            object val=null;

            try
            {
                // The call is made through the SessionBase type and returns an object, which is
                // narrowed below.
                val = ((SessionBase)engine).QueryProperty(param);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }

            return val as string;
        }

        #region Hashing

        public void HashInit()
        {
            try
            {
                // HashInit, HashUpdate and HashFinal call DecryptStream, EncryptStream and
                // ResetSession. This class does not track their order, so any required sequence is
                // left to the engine.
                engine.DecryptStream();
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        public void HashUpdate()
        {
            try
            {
                engine.EncryptStream();
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        public void HashFinal()
        {
            try
            {
                engine.ResetSession();
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        #endregion        
        #endregion              

        #region Data Transfer / Streaming

        /// <summary>
        /// The stream is converted to a StreamAdapter (a new adapter over it), which is not
        /// wrapped.
        /// </summary>
        public void TransferTo(Stream stream)
        {
            try
            {
                // TransferTo sets the engine's input stream, and TransferFrom sets its output
                // target.
                engine.SetInputStream((StreamAdapter)stream);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        /// <summary>
        /// Converted like TransferTo.
        /// </summary>
        public void TransferFrom(Stream stream)
        {
            try
            {
                engine.SetOutputStreamTarget((StreamAdapter)stream);
            }
            catch(OpmlException e) { throw new CryptoWrapperException(e); }
        }

        #endregion        

        #region Events
        /// <summary>
        /// Virtual, so a subclass can intercept status messages. Otherwise they go to events.oV
        /// only when a listener is set.
        /// </summary>
        public virtual void NotifyStatus(int progress, string msg)
        {
            if (this.events!=null) { this.events.oV(progress, msg); }
        }

        /// <summary>
        /// Forwards progress to events.oz when a listener is set, and does nothing otherwise.
        /// </summary>
        public virtual void NotifyProgress(long progress, int pct)
        {
            if (this.events!=null) { this.events.oz(progress, pct); }
        }

        #endregion

        #endregion
    }

    #endregion
    
	#region CLASS - CryptographyServiceEvents

	/// <summary>
	/// Abstract base with empty virtual callbacks, so a subclass overrides only the ones it needs.
	/// The protected constructor allows creation only through a subclass.
	/// </summary>
	internal abstract class CryptographyServiceEvents : ICryptographyServiceEvents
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
        /// <summary>
        /// LayoutKind.Auto lets the runtime choose the field order, so this struct has no fixed
        /// memory layout for interop.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct PendingNotification
        {
            internal EF Source;
            internal bool Raised;
            internal XmlNamespaceDeclaration Context;
        }
        #endregion
	}
	#endregion
}

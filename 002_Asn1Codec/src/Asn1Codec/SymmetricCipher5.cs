/*
 * Wraps a FlagValue engine behind a public cipher API. Every setter forwards to one engine method
 * and rethrows any OpmlException as a CryptoWrapperException, while most getters return engine
 * values directly. Mode and padding can be set by number or by name: the name setters normalize
 * the text, map it to a number and route through the numeric setters, and the name getters map the
 * stored number back to text. The engine is handed this instance at construction, and NotifyStatus
 * and NotifyProgress forward to the observer held in the shared StateHolder. CipherLogBase routes
 * each IStoreEvents call to a differently named virtual hook that does nothing by default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MelmeTro;

namespace Asn1Codec
{
    public partial class SymmetricCipher5: CipherBase4, IBlockCipher2, IDisposable
    {
        /// <summary>
        /// Mode codes as the engine stores them. The values skip 6, so Cfb8Mode is 7, and
        /// GetModeName and SetModeName must keep that gap when a mode is added.
        /// </summary>
        public const int CbcMode = 0;

        public const int EcbMode = 1;

        public const int OfbMode = 2;

        public const int CfbMode = 3;

        public const int CtsMode = 4;

        public const int Ofb8Mode = 5;

        public const int Cfb8Mode = 7;

        /// <summary>
        /// Padding codes 0 through 4. GetPaddingName and SetPaddingName translate these to and from
        /// names, so all three must change together.
        /// </summary>
        public const int Pkcs7Padding = 0;

        public const int ZerosPadding = 1;

        public const int NonePadding = 2;

        public const int Ansix923Padding = 3;

        public const int Iso10126Padding = 4;

        /// <summary>
        /// Holds every cipher setting and does all the work; each public member reads or writes
        /// through it. It is set to null by Dispose.
        /// </summary>
        private FlagValue engine;

        /// <summary>
        /// Keeps the observer in a holder so SetObserver can replace it after construction. A null
        /// State means notifications are dropped.
        /// </summary>
        private UpdateCommandBase.StateHolder observerState;

        /// <summary>
        /// Chains with a null observer, so notifications are ignored until SetObserver is called.
        /// </summary>
        public SymmetricCipher5()
          : this((CipherNotifierBase)null)
        {
        }

        public SymmetricCipher5(CipherNotifierBase e)
        {
            observerState = new UpdateCommandBase.StateHolder();
            engine = null;
            object j = null;
            // State is first assigned null and then the caller's observer, so the net result is
            // that the observer is e.
            observerState.State = j as CipherNotifierBase;
            object n = e;
            observerState.State = (CipherNotifierBase)n;
            try
            {
                // The engine receives this instance for both of its constructor arguments.
                engine = new FlagValue(this, this);
                // Applies the same values the public setters would pass: mode 0 (CbcMode), empty
                // strings for the password, key text and encoding targets, empty arrays for the
                // key, IV and data targets, both flags false and padding 0 (Pkcs7Padding).
                engine.SetCipherMode(0);
                engine.ParseInteger("");
                engine.SetKeyMaterial(new byte[0]);
                engine.SetResult(new byte[0]);
                engine.SetKey(new byte[0]);
                engine.SetSalt("");
                engine.QueryProperty("");
                engine.SetOverwrite(false);
                engine.SetPaddingIndex(0);
                engine.SetBufferedMode(false);
            } catch (OpmlException)
            {
            }
        }

        public void Dispose()
        {
            // The null check makes a second Dispose call do nothing.
            bool e = engine == null;
            if (!e)
            {
                engine.Dispose();
                engine = null;
            }
        }

        public void SetObserver(CipherNotifierBase e)
        {
            SymmetricCipher5 n = this;
            object j = e;
            // The as cast passes null through, so SetObserver(null) turns notifications off.
            n.observerState.State = j as CipherNotifierBase;
        }

        public int GetMode()
        {
            // The code is returned unchanged. It is not limited to the constants, and GetModeName
            // rejects values it does not list.
            int e = engine.ThrowPendingErrors();
            return e;
        }

        public string GetModeName()
        {
            int e;
            object j;
            IEnumerable<char> n;
            try
            {
                e = GetMode();
                int o = e;
                // Example: a stored 7 gives "8CFB", and a stored 6, which has no constant, falls
                // to default.
                switch (o)
                {
                    case 0:
                        n = "CBC";
                        break;
                    case 1:
                        n = "ECB";
                        break;
                    case 2:
                        n = "OFB";
                        break;
                    case 3:
                        n = "CFB";
                        break;
                    case 4:
                        n = "CTS";
                        break;
                    case 5:
                        n = "8OFB";
                        break;
                    case 7:
                        n = "8CFB";
                        break;
                    default:
                        // This exception, like one raised inside GetMode, is caught below and
                        // rethrown as CryptoWrapperException, so callers only see the wrapper
                        // type.
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object) e, "' is invalid.", 'Ɏ', 'ɇ'));
                }
            } catch (OpmlException p)
            {
                j = p;
                throw new CryptoWrapperException((OpmlException) j);
            }
            return ((object) n) as string;
        }

        public void SetMode(int e)
        {
            try
            {
                // No range check is made here; whether e is accepted is up to
                // engine.SetCipherMode, and its OpmlException is wrapped.
                engine.SetCipherMode(e);
            } catch (OpmlException n)
            {
                Exception j = n;
                throw new CryptoWrapperException((object) j as OpmlException);
            }
        }

        public void SetModeName(string e)
        {
            object j;
            try
            {
                // Null is rejected before normalizing, with its own message.
                bool n = !(e == null);
                if (!n)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                // Only a string result from normalization is looked up; any other result falls
                // through to the invalid-value error below.
                ICloneable o = unauth_rst.NormalizeName<string>(e, 454, 400);
                if (((object) o) is string)
                {
                    int p;
                    // The lookup table is built on first use and kept in EnumCache.lkl for later
                    // calls.
                    if (EnumCache.lkl == null)
                    {
                        Dictionary<string, int> q = new Dictionary<string, int>(7);
                        q.Add("CBC", 0);
                        q.Add("ECB", 1);
                        q.Add("OFB", 2);
                        q.Add("CFB", 3);
                        q.Add("CTS", 4);
                        q.Add("8OFB", 5);
                        // Table values are positions, not mode codes: "8CFB" maps to 6 here, and
                        // the switch below turns 6 into mode 7.
                        q.Add("8CFB", 6);
                        EnumCache.lkl = q;
                    }
                    // Example: "8OFB" finds 5 and calls SetMode(5). An unknown name skips the
                    // switch and reaches the throw with the caller's original text.
                    if (EnumCache.lkl.TryGetValue((string) (object) o, out p))
                    {
                        switch (p)
                        {
                            case 0:
                                SetMode(0);
                                return;
                            case 1:
                                SetMode(1);
                                return;
                            case 2:
                                SetMode(2);
                                return;
                            case 3:
                                SetMode(3);
                                return;
                            case 4:
                                SetMode(4);
                                return;
                            case 5:
                                SetMode(5);
                                return;
                            case 6:
                                SetMode(7);
                                return;
                        }
                    }
                }
                throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", e, "' is invalid.", 'ǌ', 480));
            } catch (OpmlException t)
            {
                j = t;
                throw new CryptoWrapperException((OpmlException) j);
            }
        }

        public string GetKeyText()
        {
            return engine.GetTimeout2();
        }

        public void SetPassword(string e)
        {
            try
            {
                // The password string is passed through unchanged, and only OpmlException is
                // wrapped.
                engine.ParseInteger(e);
            } catch (OpmlException n)
            {
                object j = n;
                throw new CryptoWrapperException((OpmlException) j);
            }
        }

        public byte[] GetKey()
        {
            return engine.GetKeyMaterial();
        }

        public void SetKey(byte[] e)
        {
            try
            {
                engine.SetKeyMaterial(e);
            } catch (OpmlException n)
            {
                Exception j = n;
                throw new CryptoWrapperException((OpmlException) (object) j);
            }
        }

        /// <summary>
        /// The array and both integers go to BufferHelper.F, and its result is stored as the key.
        /// Exceptions other than OpmlException reach the caller unchanged.
        /// </summary>
        public void SetKey(byte[] e, int j, int n)
        {
            try
            {
                engine.SetKeyMaterial(BufferHelper.F(e, j, n));
            } catch (OpmlException p)
            {
                OpmlException o = p;
                throw new CryptoWrapperException(o);
            }
        }

        public void SetIvText(string e)
        {
            try
            {
                engine.SetKeyMaterial(TextBytes.F(e, engine.GetCharset()));
            } catch (OpmlException n)
            {
                Exception j = n;
                throw new CryptoWrapperException((OpmlException) (object) j);
            }
        }

        public byte[] GetIv()
        {
            return engine.GetResult();
        }

        public void SetIv(byte[] e)
        {
            try
            {
                engine.SetResult(e);
            } catch (OpmlException n)
            {
                object j = n;
                throw new CryptoWrapperException((OpmlException) j);
            }
        }

        public void SetIv(byte[] e, int j, int n)
        {
            try
            {
                // Same pattern as the SetKey overload with three arguments, but the result is
                // stored through SetResult, which GetIv reads.
                engine.SetResult(BufferHelper.F(e, j, n));
            } catch (OpmlException p)
            {
                Exception o = p;
                throw new CryptoWrapperException((OpmlException) o);
            }
        }

        public void SetIvFromText(string e)
        {
            try
            {
                // The text is converted with the charset the engine holds at the time of the call,
                // so a charset set later does not apply to this value.
                engine.SetResult(TextBytes.F(e, engine.GetCharset()));
            } catch (OpmlException n)
            {
                object j = n;
                throw new CryptoWrapperException((OpmlException) j);
            }
        }

        /// <summary>
        /// Returns what SetData, its overload and SetDataText store through engine.SetKey.
        /// </summary>
        public byte[] GetBlockData()
        {
            return engine.GetKey();
        }

        public void SetData(byte[] e)
        {
            try
            {
                engine.SetKey(e);
            } catch (OpmlException n)
            {
                object j = n;
                throw new CryptoWrapperException((OpmlException) j);
            }
        }

        public void SetData(byte[] e, int j, int n)
        {
            try
            {
                engine.SetKey(BufferHelper.F(e, j, n));
            } catch (OpmlException p)
            {
                OpmlException o = p;
                throw new CryptoWrapperException(o);
            }
        }

        public void SetDataText(string e)
        {
            try
            {
                // Uses the engine's current charset, like SetIvFromText.
                engine.SetKey(TextBytes.F(e, engine.GetCharset()));
            } catch (OpmlException n)
            {
                Exception j = n;
                throw new CryptoWrapperException((OpmlException) (object) j);
            }
        }

        public string GetKeyName()
        {
            return engine.GetSalt();
        }

        public void SetKeyText(string e)
        {
            try
            {
                engine.SetSalt(e);
            } catch (OpmlException n)
            {
                Exception j = n;
                throw new CryptoWrapperException((OpmlException) (object) j);
            }
        }

        public string GetText()
        {
            // The value is returned through an as cast, which gives null if it is not a string.
            IConvertible e = engine.GetOutputFileName();
            return ((object) e) as string;
        }

        public void SetEncodingName(string e)
        {
            try
            {
                engine.QueryProperty(e);
            } catch (OpmlException n)
            {
                object j = n;
                throw new CryptoWrapperException((OpmlException) j);
            }
        }

        public byte[] GetBytes()
        {
            return engine.GetIvBytes();
        }

        public bool IsEnabled()
        {
            return engine.GetOverwrite();
        }

        public void SetEnabled(bool e)
        {
            try
            {
                engine.SetOverwrite(e);
            } catch (OpmlException n)
            {
                Exception j = n;
                throw new CryptoWrapperException((OpmlException) (object) j);
            }
        }

        public int GetPadding()
        {
            return engine.GetPaddingIndex();
        }

        public string GetPaddingName()
        {
            int e;
            Exception j;
            object n;
            try
            {
                // Example: a stored 3 gives "ANSIX923". Any value outside 0 to 4 throws, and the
                // exception is wrapped below.
                e = GetPadding();
                int o = e;
                switch (o)
                {
                    case 0:
                        n = "PKCS7";
                        break;
                    case 1:
                        n = "ZEROS";
                        break;
                    case 2:
                        n = "NONE";
                        break;
                    case 3:
                        n = "ANSIX923";
                        break;
                    case 4:
                        n = "ISO10126";
                        break;
                    default:
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object) e, "' is invalid.", 'Ϗ', 'φ'));
                }
            } catch (OpmlException p)
            {
                j = p;
                throw new CryptoWrapperException((OpmlException) j);
            }
            return (string) n;
        }

        public void SetPadding(int e)
        {
            try
            {
                engine.SetPaddingIndex(e);
            } catch (OpmlException n)
            {
                object j = n;
                throw new CryptoWrapperException((OpmlException) j);
            }
        }

        public void SetPaddingName(string e)
        {
            object j;
            try
            {
                bool n = !(e == null);
                if (!n)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                // Comparisons use the normalized name, but the error message at the end quotes the
                // caller's original text.
                IEquatable<string> o = unauth_rst.NormalizeName<string>(e, 353, 311);
                if (((object) o) is string)
                {
                    // The checks run in a fixed order and stop at the first match, calling
                    // SetPadding with a code from 0 to 4.
                    if (unauth_rst.StringsEqual<string, string>((object) o as string, "PKCS7", 614, 536))
                    {
                        SetPadding(0);
                        return;
                    }
                    if (unauth_rst.StringsEqual<string, string>((object) o as string, "ZEROS", 488, 406))
                    {
                        SetPadding(1);
                        return;
                    }
                    if (unauth_rst.StringsEqual<string, string>((object) o as string, "NONE", 743, 665))
                    {
                        SetPadding(2);
                        return;
                    }
                    if (unauth_rst.StringsEqual<string, string>((string) o, "ANSIX923", 155, 229))
                    {
                        SetPadding(3);
                        return;
                    }
                    if (unauth_rst.StringsEqual<string, string>((object) o as string, "ISO10126", 551, 601))
                    {
                        SetPadding(4);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + e + "' is invalid.");
            } catch (OpmlException p)
            {
                j = p;
                throw new CryptoWrapperException((OpmlException) j);
            }
        }

        public bool GetFlag()
        {
            // Reads the same engine setting that SetFlag writes and the constructor sets to false.
            return engine.GetBufferedMode();
        }

        public void SetFlag(bool e)
        {
            try
            {
                engine.SetBufferedMode(e);
            } catch (OpmlException n)
            {
                Exception j = n;
                throw new CryptoWrapperException((OpmlException) (object) j);
            }
        }

        public string Transform(string e)
        {
            Exception j;
            object n;
            try
            {
                // The cast to SessionBase selects the QueryProperty reached through that type, and
                // its result is returned through an as cast, giving null if it is not a string.
                n = ((SessionBase) engine).QueryProperty(e);
            } catch (OpmlException o)
            {
                j = o;
                throw new CryptoWrapperException((OpmlException) (object) j);
            }
            return n as string;
        }

        public void Reset()
        {
            try
            {
                // Takes no arguments, so it works on whatever the engine already holds.
                engine.DecryptStream();
            } catch (OpmlException j)
            {
                Exception e = j;
                throw new CryptoWrapperException((OpmlException) (object) e);
            }
        }

        public byte[] DecryptBlock(byte[] e, bool j)
        {
            Exception n;
            Array o;
            try
            {
                // The bool is passed to engine.DecryptBytes unchanged, and the Array result is
                // returned through an as cast.
                o = engine.DecryptBytes(e, j);
            } catch (OpmlException p)
            {
                n = p;
                throw new CryptoWrapperException((OpmlException) (object) n);
            }
            return ((object) o) as byte[];
        }

        public void Finish()
        {
            try
            {
                // Takes no arguments, so it works on whatever the engine already holds.
                engine.EncryptStream();
            } catch (OpmlException j)
            {
                Exception e = j;
                throw new CryptoWrapperException((OpmlException) (object) e);
            }
        }

        public byte[] EncryptBlock(byte[] e, bool j)
        {
            object n;
            Array o;
            try
            {
                // The Array result is returned through a direct cast, so a result that is not a
                // byte[] throws InvalidCastException outside the try block.
                o = engine.EncryptBytes(e, j);
            } catch (OpmlException p)
            {
                n = p;
                throw new CryptoWrapperException((OpmlException) n);
            }
            return (byte[]) o;
        }

        public void Flush()
        {
            try
            {
                // Calls the engine's ResetSession, and only OpmlException is wrapped.
                engine.ResetSession();
            } catch (OpmlException j)
            {
                Exception e = j;
                throw new CryptoWrapperException((OpmlException) (object) e);
            }
        }

        public void LoadFromStream(Stream e)
        {
            try
            {
                // e must be a StreamAdapter. Any other Stream makes the cast throw
                // InvalidCastException, which is not an OpmlException and so is not wrapped.
                engine.SetInputStream((StreamAdapter) e);
            } catch (OpmlException n)
            {
                Exception j = n;
                throw new CryptoWrapperException((OpmlException) (object) j);
            }
        }

        public void SaveToStream(Stream e)
        {
            try
            {
                // Same rule as LoadFromStream: the Stream must be a StreamAdapter for the cast to
                // succeed.
                engine.SetOutputStreamTarget((StreamAdapter) e);
            } catch (OpmlException n)
            {
                Exception j = n;
                throw new CryptoWrapperException((OpmlException) (object) j);
            }
        }

        /// <summary>
        /// Forwards to the observer's OnError, and does nothing when no observer is set. It is
        /// virtual, so a subclass can intercept it.
        /// </summary>
        public virtual void NotifyStatus(int e, string j)
        {
            bool n = observerState.State == null;
            if (!n)
            {
                observerState.State.OnError(e, j);
            }
        }

        /// <summary>
        /// Forwards to the observer's OnProgress, with the same null check as NotifyStatus.
        /// </summary>
        public virtual void NotifyProgress(long e, int j)
        {
            bool n = observerState.State == null;
            if (!n)
            {
                observerState.State.OnProgress(e, j);
            }
        }
    }
    public abstract partial class CipherLogBase: IStoreEvents
    {
        /// <summary>
        /// Each interface event goes to a hook with a different name: OnStatus to OnWarning,
        /// OnError to OnStatus, OnTransfer to OnBlockProcessed, and OnLog to OnError. Subclasses
        /// override the hook names, not the interface names.
        /// </summary>
        void IStoreEvents.OnStatus(string name, int statusCode, string description) { this.OnWarning(name, statusCode, description); }
        void IStoreEvents.OnError(int errorCode, string description) { this.OnStatus(errorCode, description); }
        void IStoreEvents.OnTransfer(long bytesProcessed, int percentDone, int direction, bool[] cancel) { this.OnBlockProcessed(bytesProcessed, percentDone, direction, cancel); }
        void IStoreEvents.OnLog(string message) { this.OnError(message); }
        /// <summary>
        /// Empty by default, so each event is ignored unless a subclass overrides its hook.
        /// </summary>
        public virtual void OnWarning(string c, int d, string e)
        {
        }

        public virtual void OnStatus(int c, string d)
        {
        }

        /// <summary>
        /// The cancel array is passed by reference, so an override that writes to it changes the
        /// array seen by the caller of OnTransfer.
        /// </summary>
        public virtual void OnBlockProcessed(long c, int d, int e, bool[] f)
        {
        }

        public virtual void OnError(string c)
        {
        }

        /// <summary>
        /// Protected because the class is abstract; only subclasses construct it.
        /// </summary>
        protected CipherLogBase()
        {
        }

        /// <summary>
        /// Holds two internal references with no logic. The constructor leaves both at their
        /// default of null, so code that uses them must assign them first.
        /// </summary>
        internal sealed class CipherConfig
        {
            internal ApiServerConnectionBase Settings;

            internal TypedList<BatchItem> Observers;

            internal CipherConfig()
            {
            }
        }
    }
}

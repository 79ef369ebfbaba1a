/*
 * Provides the shared core of a session: a required lock object, character-set settings, error
 * slots and configuration handling. SetError stores at most one pending error under SyncRoot, and
 * ThrowPendingErrors later raises it and then the secondary error, one per call.
 * ApplyConfigProperty answers or stores security, crypto-provider, charset and GUI settings and
 * rejects unknown names, so derived classes handle their own names first and call it last. Dispose
 * and the finalizer both go through the virtual ReleaseResources. Ordinal string comparison and
 * lenient integer parsing helpers complete the class.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    //
    // Summary:
    //     Central base class for session objects.
    internal partial class SessionBase : IDisposable
    {

        /// <summary>
        /// Set by SetGuiAvailable overrides or directly by the GUIAvailable property; the base
        /// SetGuiAvailable does nothing.
        /// </summary>
        internal bool GuiAvailable;
        internal int WaitCount;
        internal int PendingCount;
        internal byte[] PendingBytes;
        internal int MatchStart;
        internal string LastMatch;
        internal int MatchLength;
        internal int ReadOffset;
        internal int WriteOffset;
        internal int MatchBufferLength;
        internal int MatchCount;
        internal XmlDeclaration ActiveMatcher;
        internal int BytesConsumed;
        internal ICryptoTransform CryptoTransform;
        internal int FramesSent;
        internal bool ReadCompleted;
        internal int BufferedCount;
        internal long ElapsedTicks;
        internal EcKeyMaterial InputSource;
        internal int ScanPosition;
        internal ByteBuffer3 ReadHandler;
        internal ByteBuffer3 WriteHandler;
        internal int ProcessedCount;
        internal BufferSet OutputSink;
        internal long StartTicks;
        internal bool IsClosed;
        internal int RetryCount;
        internal StreamAdapter ChildHandle;




        public void SetDisableSecurityChecks(bool value)
        {
            DisableSecurityChecks = value;
        }


        /// <summary>
        /// True when checks are disabled here or when platform security is not enabled.
        /// </summary>
        public bool IsSecurityBypassed()
        {
            return DisableSecurityChecks || !PlatformSecurityEnabled;
        }


        public bool Started = false;

        /// <summary>
        /// Holds the character-set name and mode behind SetCharset and SetTimeout.
        /// </summary>
        protected internal MimeHeaderEncoder Settings = new MimeHeaderEncoder(false);

        /// <summary>
        /// Error waiting to be raised by ThrowPendingErrors; SetError keeps only the first one.
        /// </summary>
        protected internal OpmlException PendingError = null;

        /// <summary>
        /// Raised only after PendingError has been raised and cleared.
        /// </summary>
        protected internal OpmlException SecondaryError = null;

        protected internal bool IsDisposed = false;

        protected internal object SyncRoot = null;

        protected internal bool DisableSecurityChecks = false;


        /// <summary>
        /// SetSyncRoot runs first, so a null lock object throws before anything else. The initial
        /// mode is 1 under code page 932 and 0 otherwise.
        /// </summary>
        protected internal SessionBase(object syncRoot)
        {
            SetSyncRoot(syncRoot);
            SetTimeout(DetectShiftJis());
        }


        /// <summary>
        /// On the finalizer path, errors from Dispose are swallowed.
        /// </summary>
        ~SessionBase()
        {
            try
            {
                Dispose();
            }
            catch
            {
            }
        }


        /// <summary>
        /// A second call passes false to ReleaseResources. IsDisposed is set and finalization
        /// suppressed in finally, so both happen even when ReleaseResources throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                ReleaseResources(!IsDisposed);
            }
            finally
            {
                IsDisposed = true;
                GC.SuppressFinalize(this);
            }
        }


        public virtual void ReleaseResources(bool disposing)
        {
        }


        /// <summary>
        /// An object used as synchronization object.
        /// </summary>
        public object GetSyncRoot()
        {
            return SyncRoot;
        }


        /// <summary>
        /// An object used as synchronization object.
        /// </summary>
        /// <param name="syncRoot">
        /// Customized synchronization object
        /// </param>
        public void SetSyncRoot(object syncRoot)
        {
            if (syncRoot == null)
            {
                throw new OpmlException(ConfigErrorCode,
                    "Synchronization object cannot be null.");
            }

            SyncRoot = syncRoot;
        }


        /// <summary>
        /// Returns 1 when the CodePage of BufferHelper.M() is 932, the Windows Shift JIS code page,
        /// and 0 otherwise. The constructor passes this result to SetTimeout.
        /// </summary>
        protected internal virtual int DetectShiftJis()
        {
            if (BufferHelper.M().CodePage == 932)
                return 1;

            return 0;
        }


        public virtual void SetGuiAvailable(bool value)
        {
        }


        public virtual bool IsGuiAvailable()
        {
            return false;
        }


        /// <summary>
        /// Stores the mode on Settings; the charsetmode property also reaches it.
        /// </summary>
        public virtual void SetTimeout(int value)
        {
            Settings.SetMode(value);
        }


        public virtual int GetTimeout2()
        {
            return Settings.GetMode();
        }


        public virtual void SetCharset(string value)
        {
            Settings.ParseValue(value);
        }


        public virtual string GetCharset()
        {
            return Settings.BuildHeaderValue();
        }


        /// <summary>
        /// Runs under the lock. Null clears the pending error; otherwise the first error wins, and
        /// later ones are dropped until it is cleared. Exceptions of other types are wrapped in
        /// OpmlException.
        /// </summary>
        public virtual void SetError(Exception e)
        {
            lock (SyncRoot)
            {
                if (e == null)
                {
                    PendingError = null;
                }
                else if (PendingError == null)
                {
                    PendingError = e is OpmlException ? (OpmlException)e : new OpmlException(e);
                }
            }
        }


        protected internal OpmlException GetError()
        {
            return PendingError;
        }


        /// <summary>
        /// Raises at most one error per call. PendingError goes first and is cleared in finally as
        /// it leaves, so a following call raises SecondaryError. With neither set, the method
        /// returns normally.
        /// </summary>
        protected internal void ThrowPendingErrors()
        {
            lock (SyncRoot)
            {
                if (PendingError != null)
                {
                    try
                    {
                        throw PendingError;
                    }
                    finally
                    {
                        PendingError = null;
                    }
                }

                if (SecondaryError != null)
                {
                    try
                    {
                        throw SecondaryError;
                    }
                    finally
                    {
                        SecondaryError = null;
                    }
                }
            }
        }


        public void SetSecondaryError(OpmlException e)
        {
            SecondaryError = e;
        }


        /// <summary>
        /// Central interface to all property settings.
        /// </summary>
        protected internal virtual string ApplyConfigProperty(IConfigReader property)
        {
            // Unknown names reach the final else and throw ConfigErrorCode with property.J() in
            // the message. Derived classes therefore check their own names before calling this.
            if (property.r("UsePlatformSecurityAPI"))
            {
                if (property.i())
                {
                    return "" + PlatformSecurityEnabled;
                }
                SetPlatformSecurityApi(property.a());
            }
            else if (property.r("UseInternalSecurityAPI") || property.r("UseManagedSecurityAPI"))
            {
                if (property.i())
                {
                    return "" + !PlatformSecurityEnabled;
                }
                SetPlatformSecurityApi(!property.a());
            }
            else if (property.r("UseFIPSCompliantAPI"))
            {
                if (property.i())
                {
                    return "" + FipsCompliant;
                }
                // The flag is stored and then passed to CryptoProviderBase2.SelectProvider.
                FipsCompliant = property.a();
                CryptoProviderBase2.SelectProvider(FipsCompliant);
            }
            else if (property.r("CryptoProvider"))
            {
                if (property.i())
                {
                    return CryptoProviderBase2.GetDefaultProvider().ProviderName();
                }
                CryptoProviderBase2.ApplyProvider(property.K());
            }
            else if (property.r("charset") || property.r("encoding"))
            {
                if (property.i())
                {
                    return GetCharset();
                }
                SetCharset(property.B());
            }
            else if (property.r("GUIAvailable"))
            {
                if (property.i())
                {
                    return "" + GuiAvailable;
                }
                // Writes the field directly, so the HttpContext check in
                // ScriptSession.SetGuiAvailable does not apply on this path.
                GuiAvailable = property.a();
            }
            else if (property.r("charsetmode"))
            {
                if (property.i())
                {
                    return "" + GetTimeout2();
                }
                SetTimeout(property.c());
            }
            else
            {
                throw new OpmlException(ConfigErrorCode, "Unknown config property name \"" + property.J() + "\".");
            }

            return EmptyText;
        }


        /// <summary>
        /// Goes through the virtual ApplyConfigProperty, so a derived class handles its names
        /// before these.
        /// </summary>
        public string QueryProperty(string name)
        {
            return ApplyConfigProperty(new IConfigReader(name));
        }


        /// <summary>
        /// A null error reports code 0 with "OK".
        /// </summary>
        public void ReportError(OpmlException e)
        {
            if (e != null)
                OnErrorReported(e.GetCode(), e.FormatMessage());
            else
                OnErrorReported(0, "OK");
        }


        public virtual void OnErrorReported(int code, string message)
        {
        }


        public int GetLength(string text)
        {
            return text.Length;
        }


        public virtual int CompareStrings(string first, string second)
        {
            return string.Compare(first, second, StringComparison.Ordinal);
        }


        /// <summary>
        /// Lowercases both strings with the current culture before the ordinal comparison.
        /// </summary>
        public virtual int CompareNormalized(string first, string second)
        {
            return CompareStrings(first.ToLower(), second.ToLower());
        }


        /// <summary>
        /// Both strings are lowercased, and each length is capped at maxLength before
        /// BufferHelper.o is applied. For example, lengths 5 and 2 with maxLength 3 become 3 and 2.
        /// </summary>
        public virtual int CompareIgnoreCaseLimited(string first, string second, int maxLength)
        {
            int firstLength = Math.Min(first.Length, maxLength);
            int secondLength = Math.Min(second.Length, maxLength);
            return CompareStrings(BufferHelper.o(first.ToLower(), 0, firstLength), BufferHelper.o(second.ToLower(), 0, secondLength));
        }


        /// <summary>
        /// Works like CompareIgnoreCaseLimited but keeps case.
        /// </summary>
        public virtual int CompareLimited(string first, string second, int maxLength)
        {
            int firstLength = Math.Min(first.Length, maxLength);
            int secondLength = Math.Min(second.Length, maxLength);
            return CompareStrings(BufferHelper.o(first, 0, firstLength), BufferHelper.o(second, 0, secondLength));
        }


        /// <summary>
        /// Null or empty text gives 0. One leading sign is skipped while digits are counted; for
        /// example, "-42x" gives start 1 and end 3. Start then moves back to 0 so the minus sign is
        /// kept, and BufferHelper.o(text, 0, 3) goes to int.Parse. Any exception during parsing
        /// gives 0.
        /// </summary>
        public int ParseInteger(string text)
        {
            if (text == null || text.Length == 0)
                return 0;

            int start = 0;
            if ('-' == text[0])
                start++;
            else if ('+' == text[0])
                start++;

            int end = start;
            while (end < text.Length && text[end] >= '0' && text[end] <= '9')
                end++;

            try
            {
                if ('-' == text[0])
                    start--;
                return int.Parse(BufferHelper.o(text, start, end));
            }
            catch (Exception)
            {
                return 0;
            }
        }


        /// <summary>
        /// Same as ParseInteger.
        /// </summary>
        public int ParseNumber(string text)
        {
            return ParseInteger(text);
        }


    }
}

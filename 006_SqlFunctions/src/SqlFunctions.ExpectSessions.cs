/*
 * Holds the state and settings of an expect-style session. SessionBase keeps process-wide platform
 * and line-ending statics, a required lock object, the first error raised on any thread, and a
 * text-property interface for configuration. ExpectSession adds timeout bookkeeping, owner-thread
 * tracking, optional GUI message pumping, and recording of traffic as expect/send script lines.
 * Configuration strings pass through ConfigureProperty into ApplyConfig; the derived override
 * handles its own names and passes the rest to the base. Errors stored by SetError or
 * InterruptWaiters are rethrown on the waiting thread by WaitAndPump. Recording needs
 * OpenRecordFile before any WriteCommand or WriteTclCommand call, and CloseRecordFile after.
 */
using System;

namespace SqlFunctions
{
    internal class SessionBase : System.IDisposable
    {
        /// <summary>
        /// Set only by the static constructor, from whether the type Mono.Runtime can be resolved.
        /// </summary>
        protected static bool IsMono;
        public static byte[] EmptyBytes;
        public static char[] EmptyChars;
        public static byte[] CarriageReturnBytes;
        public static byte[] LineFeedBytes;
        public static byte[] CrLfBytes;
        public static byte[] DoubleCrLfBytes;
        public static string NewLine;
        public static byte[] NewLineBytes;
        public static string Backslash;
        /// <summary>
        /// Starts true, but on Mono it follows IsWindowsPlatform, and SetPlatformSecurity refuses
        /// to turn it back on elsewhere.
        /// </summary>
        public static bool PlatformSecurityEnabled;
        public static bool FipsCompliant;
        public static bool IsMonoRuntime()
        {
            bool result = IsMono;
            return result;
        }
        public static bool IsWindowsPlatform()
        {
            // Any of the four Windows platform IDs counts, including WinCE and the older Win32S
            // and Win32Windows values.
            bool result = System.Environment.OSVersion.Platform == System.PlatformID.Win32NT || System.Environment.OSVersion.Platform == System.PlatformID.Win32S || System.Environment.OSVersion.Platform == System.PlatformID.Win32Windows || System.Environment.OSVersion.Platform == System.PlatformID.WinCE;
            return result;
        }
        public static void SetPlatformSecurity(bool enabled)
        {
            string message;
            // Turning the API off is always accepted; only a request to turn it on is checked
            // against the runtime.
            bool allowed = !enabled;
            if (!allowed)
            {
                message = "The 'UsePlatformSecurityAPI' functionality is unavailable in current platform.";
                // Enabling is refused only on Mono outside Windows. Mono on Linux with enabled
                // true throws 702 and leaves PlatformSecurityEnabled unchanged; the .NET runtime
                // or Mono on Windows passes.
                allowed = !IsMonoRuntime() || IsWindowsPlatform();
                if (!allowed)
                {
                    throw new AuthException(702, message);
                }
            }
            PlatformSecurityEnabled = enabled;
        }
        static SessionBase()
        {
            IsMono = false;
            EmptyBytes = new byte[0];
            EmptyChars = new char[0];
            CarriageReturnBytes = new byte[1];
            LineFeedBytes = new byte[1];
            CrLfBytes = new byte[2];
            DoubleCrLfBytes = new byte[4];
            PlatformSecurityEnabled = true;
            FipsCompliant = false;
            // Carriage return is 13 and line feed is 10, so CrLfBytes holds one CRLF pair and
            // DoubleCrLfBytes holds two.
            CarriageReturnBytes[0] = 13;
            LineFeedBytes[0] = 10;
            CrLfBytes[0] = 13;
            CrLfBytes[1] = 10;
            DoubleCrLfBytes[0] = 13;
            DoubleCrLfBytes[1] = 10;
            DoubleCrLfBytes[2] = 13;
            DoubleCrLfBytes[3] = 10;
            NewLine = "\r\n";
            NewLineBytes = ByteUtils.wy(NewLine);
            Backslash = "\\";
            // Any exception from this configuration read is swallowed so that the type can still
            // be initialised.
            try
            {
                System.Configuration.ConfigurationSettings.GetConfig("");
            }
            catch (System.Exception)
            {
            }
            bool notMono = System.Type.GetType("Mono.Runtime") == null;
            if (!notMono)
            {
                IsMono = true;
                // On Mono the platform security API stays enabled only on Windows, matching the
                // rule in SetPlatformSecurity.
                PlatformSecurityEnabled = IsWindowsPlatform();
            }
        }
        public void SetSuppressed(bool value)
        {
            IsSuppressed = value;
        }
        public bool IsSecurityBypassed()
        {
            // Security is bypassed when either this instance is suppressed or the process-wide
            // platform API is off.
            bool result = IsSuppressed || !PlatformSecurityEnabled;
            return result;
        }
        public bool IsReady = false;
        /// <summary>
        /// Created by a field initializer, so it exists before the constructor body calls
        /// SetCharsetMode on it.
        /// </summary>
        protected internal ConfigValues Options = new ConfigValues(false);
        /// <summary>
        /// Holds the first error recorded by SetError; later errors are dropped until this one is
        /// cleared or thrown.
        /// </summary>
        protected internal AuthException Error = null;
        protected internal AuthException PendingError = null;
        protected internal bool IsDisposed = false;
        /// <summary>
        /// Every lock in both classes is taken on this object, so it must be set before any locking
        /// member runs.
        /// </summary>
        protected internal object SyncRoot = null;
        protected internal bool IsSuppressed = false;
        protected internal SessionBase(object syncRoot)
        {
            // SetSyncRoot throws 202 on null, so every constructed session has a lock object to
            // enter.
            SetSyncRoot(syncRoot);
            // The initial charset mode comes from the process code page: 1 for code page 932 and 0
            // for every other page.
            SetCharsetMode(GetDoubleByteFlag());
        }
        ~SessionBase()
        {
            // A finalizer must not throw, so any failure while disposing from here is ignored.
            try
            {
                Dispose();
            }
            catch
            {
            }
        }
        public void Dispose()
        {
            try
            {
                // Only the first Dispose passes true; later calls, including the one from the
                // finalizer, pass false.
                DisposeCore(!IsDisposed);
            }
            finally
            {
                // Set in finally so the object counts as disposed even when DisposeCore throws,
                // and finalization is cancelled either way.
                IsDisposed = true;
                System.GC.SuppressFinalize(this);
            }
        }
        public virtual void DisposeCore(bool disposing)
        {
        }
        public void SetSyncRoot(object syncRoot)
        {
            bool isSet = syncRoot != null;
            if (!isSet)
            {
                throw new AuthException(202, "Synchronization object cannot be null.");
            }
            SyncRoot = syncRoot;
        }
        protected internal virtual int GetDoubleByteFlag()
        {
            int result;
            bool isDoubleByte = ByteUtils.W().CodePage == 932;
            if (isDoubleByte)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result;
        }
        public virtual void SetGuiAvailable(bool value)
        {
        }
        public virtual bool GetGuiAvailable()
        {
            bool result = false;
            return result;
        }
        public virtual void SetCharsetMode(int mode)
        {
            Options.E(mode);
        }
        public virtual int GetCharsetMode()
        {
            int result = Options.q();
            return result;
        }
        public virtual void SetEncoding(string encoding)
        {
            Options.R(encoding);
        }
        public virtual string GetEncoding()
        {
            string result = Options.y();
            return result;
        }
        public virtual void SetError(System.Exception error)
        {
            object syncRoot;
            // The lock object is copied to a local so that Exit releases the same object that was
            // entered, even if SetSyncRoot replaces SyncRoot meanwhile.
            System.Threading.Monitor.Enter(syncRoot = SyncRoot);
            try
            {
                // Null clears the stored error, but a non-null error is kept only when none is
                // stored, so the first failure wins. Non-AuthException errors are wrapped.
                if (error == null)
                {
                    Error = null;
                }
                else if (Error == null)
                {
                    Error = (error is AuthException) ? (AuthException)error : new AuthException(error);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
        protected internal AuthException GetError()
        {
            AuthException result = Error;
            return result;
        }
        protected internal void ThrowPendingError()
        {
            object syncRoot;
            System.Threading.Monitor.Enter(syncRoot = SyncRoot);
            try
            {
                // Error takes precedence: when it is set, it is thrown and cleared, and
                // PendingError stays stored for a later call.
                bool none = Error == null;
                if (!none)
                {
                    try
                    {
                        throw Error;
                    }
                    finally
                    {
                        // Cleared in finally so the throw consumes the error, and the same failure
                        // is not rethrown on the next wait.
                        Error = null;
                    }
                }
                none = PendingError == null;
                if (!none)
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
            }
            finally
            {
                // The outer finally releases the lock even while one of the stored errors
                // propagates.
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
        /// <summary>
        /// Each name supports two uses: a bare key returns the current value as text, and a key
        /// with a value applies it and returns an empty string. Unknown names throw 202.
        /// </summary>
        protected internal virtual string ApplyConfig(AttributeParser attribute)
        {
            if (attribute.NameEquals("UsePlatformSecurityAPI"))
            {
                if (attribute.IsBareKey())
                {
                    return PlatformSecurityEnabled.ToString();
                }
                SetPlatformSecurity(attribute.AsBool());
            }
            else if (attribute.NameEquals("UseInternalSecurityAPI") || attribute.NameEquals("UseManagedSecurityAPI"))
            {
                if (attribute.IsBareKey())
                {
                    return (!PlatformSecurityEnabled).ToString();
                }
                // These two names are the inverse of UsePlatformSecurityAPI; a true value disables
                // the platform API, and reading them returns the negated flag.
                SetPlatformSecurity(!attribute.AsBool());
            }
            else if (attribute.NameEquals("UseFIPSCompliantAPI"))
            {
                if (attribute.IsBareKey())
                {
                    return FipsCompliant.ToString();
                }
                FipsCompliant = attribute.AsBool();
                // The FIPS flag is stored and then also passed to the crypto provider selection.
                Asn1Codec.CryptoProviderBase2.SelectProvider(FipsCompliant);
            }
            else if (attribute.NameEquals("CryptoProvider"))
            {
                if (attribute.IsBareKey())
                {
                    return Asn1Codec.CryptoProviderBase2.GetDefaultProvider().ProviderName();
                }
                Asn1Codec.CryptoProviderBase2.ApplyProvider(attribute.GetValue());
            }
            else if (attribute.NameEquals("charset") || attribute.NameEquals("encoding"))
            {
                if (attribute.IsBareKey())
                {
                    return GetEncoding();
                }
                // The raw value is used here, while the boolean and integer properties go through
                // AsBool or AsInt.
                SetEncoding(attribute.GetRawValue());
            }
            else if (attribute.NameEquals("charsetmode"))
            {
                if (attribute.IsBareKey())
                {
                    return GetCharsetMode().ToString();
                }
                SetCharsetMode(attribute.AsInt());
            }
            else
            {
                throw new AuthException(202, "Unknown config property name \"" + attribute.GetName() + "\".");
            }
            return "";
        }
        public string ConfigureProperty(string property)
        {
            // The derived ApplyConfig override runs first, and names it does not know fall through
            // to the base version.
            string result = ApplyConfig(new AttributeParser(property));
            return result;
        }
        public void ReportResult(AuthException error)
        {
            bool success = error == null;
            if (!success)
            {
                // A null error reports code 0 with "OK"; otherwise the error's own code and
                // description are forwarded.
                OnResult(error.GetCode(), error.GetDescription());
            }
            else
            {
                OnResult(0, "OK");
            }
        }
        public virtual void OnResult(int code, string message)
        {
        }
        public int GetLength(string text)
        {
            int result = text.Length;
            return result;
        }
        public virtual int CompareOrdinal(string first, string second)
        {
            int result = string.Compare(first, second, System.StringComparison.Ordinal);
            return result;
        }
        public virtual int CompareIgnoreCase(string first, string second)
        {
            // Both strings are lowercased with the current culture before the ordinal comparison.
            int result = CompareOrdinal(first.ToLower(), second.ToLower());
            return result;
        }
        public virtual int ComparePrefixIgnoreCase(string first, string second, int length)
        {
            // Each side is cut to at most length characters: with length 3, "abcdef" gives 3 and
            // "ab" gives 2, so shorter strings are compared whole.
            int firstLength = System.Math.Min(first.Length, length);
            int secondLength = System.Math.Min(second.Length, length);
            int result = CompareOrdinal(ByteUtils.B(first.ToLower(), 0, firstLength), ByteUtils.B(second.ToLower(), 0, secondLength));
            return result;
        }
        public virtual int ComparePrefix(string first, string second, int length)
        {
            int firstLength = System.Math.Min(first.Length, length);
            int secondLength = System.Math.Min(second.Length, length);
            int result = CompareOrdinal(ByteUtils.B(first, 0, firstLength), ByteUtils.B(second, 0, secondLength));
            return result;
        }
    }
    /// <summary>
    /// Extends the base session with timeout tracking, owner-thread tracking, waits that can pump a
    /// WinForms message loop, and traffic recording. Several members hide base members of the same
    /// name (GetError, IsMonoRuntime, IsSecurityBypassed and ThrowPendingError), so what a call
    /// reaches depends on the static type of the reference.
    /// </summary>
    internal class ExpectSession : SessionBase
    {
        protected internal SyncEvent waitHandle = null;
        /// <summary>
        /// Counted in units of millisecondsPerUnit; zero means no timeout start is recorded.
        /// </summary>
        protected internal int timeout = 0;
        /// <summary>
        /// Zero means no timeout start is recorded; WaitForTimeout then waits in fixed 100 ms
        /// requests instead of computing a remaining time.
        /// </summary>
        protected internal long timeoutStartTicks = 0L;
        /// <summary>
        /// Backs the AbsoluteTimeout property; when true, UpdateTiming does not restart the timeout
        /// start.
        /// </summary>
        protected internal bool isMasterThreadFlag = false;
        /// <summary>
        /// Either 1000 (timeout counted in seconds) or 1 (milliseconds), switched by the
        /// TimeoutInMilliseconds property.
        /// </summary>
        protected internal int millisecondsPerUnit = 1000;
        protected internal int interval = 0;
        protected internal long intervalStartTicks = 0L;
        protected internal System.Threading.Thread ownerThread = null;
        /// <summary>
        /// Holds the previous owners pushed by SetOwnerThread, which GetError restores one at a
        /// time.
        /// </summary>
        private NodeList threadStack = new NodeList();
        protected internal bool synchronizeEventsFlag = false;
        private bool useMasterThread = true;
        private bool guiAvailable = false;
        private bool useCustomAwtEventQueue = true;
        private string recordFilePath = "";
        private FileWriter recordWriter = null;
        protected internal ByteBuilder recordBuffer = null;
        private string threadCulture = "";
        private string threadUiCulture = "";
        internal ExpectSession(object syncRoot) : base(syncRoot)
        {
            try
            {
                try
                {
                    // The GUI flag starts true when a SynchronizationContext is current. The
                    // return skips the fallback unless reading the context threw.
                    SetGuiAvailable(!(System.Threading.SynchronizationContext.Current == null));
                    return;
                }
                catch (System.Exception)
                {
                }
                // Reached only when the context check threw; it then uses DefaultGuiAvailable,
                // which is true.
                SetGuiAvailable(DefaultGuiAvailable);
            }
            catch (AuthException)
            {
            }
        }
        protected internal void SetUseMasterThread(bool value)
        {
            this.useMasterThread = value;
        }
        protected internal bool GetUseMasterThread()
        {
            bool result = this.useMasterThread;
            return result;
        }
        protected internal void SetSynchronizeEvents(bool value)
        {
            synchronizeEventsFlag = value;
        }
        protected internal bool GetSynchronizeEvents()
        {
            bool result = synchronizeEventsFlag;
            return result;
        }
        internal void ReleaseMasterThread()
        {
            bool disabled = !this.useMasterThread;
            if (!disabled)
            {
                // Changes the owner only when UseMasterThread is on.
                SetOwnerThread(HashtableUtils.q());
            }
        }
        internal void SetOwnerThread(System.Threading.Thread thread)
        {
            // Reassigning the current owner does nothing, so repeated calls with the same thread
            // push nothing onto threadStack.
            bool same = (object)this.ownerThread == (object)thread;
            if (!same)
            {
                // The previous owner, which may be null, is saved so GetError can restore it
                // later.
                threadStack.AddItem(this.ownerThread);
                this.ownerThread = thread;
            }
        }
        /// <summary>
        /// Hides the base GetError and returns nothing. It restores ownerThread from the entry at
        /// index C() - 1 of threadStack, then passes that index to threadStack.q. When C() is not
        /// positive, the owner becomes null.
        /// </summary>
        internal void GetError()
        {
            bool empty = threadStack.C() <= 0;
            if (!empty)
            {
                this.ownerThread = (System.Threading.Thread)threadStack.GetAt(threadStack.C() - 1);
                threadStack.q(threadStack.C() - 1);
            }
            else
            {
                this.ownerThread = null;
            }
        }
        public string GetThreadCulture()
        {
            string result = this.threadCulture;
            return result;
        }
        public void SetThreadCulture(string culture)
        {
            this.threadCulture = culture;
        }
        /// <summary>
        /// Hides the static base IsMonoRuntime with an instance method that returns the
        /// ThreadUICulture setting; calls through an ExpectSession reference reach this one.
        /// </summary>
        public string IsMonoRuntime()
        {
            string result = this.threadUiCulture;
            return result;
        }
        public void SetThreadUiCulture(string culture)
        {
            this.threadUiCulture = culture;
        }
        /// <summary>
        /// Handles the session-level names here; any other name goes to the base ApplyConfig, so a
        /// name unknown to both still throws 202.
        /// </summary>
        protected internal override string ApplyConfig(AttributeParser attribute)
        {
            if (attribute.NameEquals("AbsoluteTimeout"))
            {
                if (attribute.IsBareKey())
                {
                    return GetAbsoluteTimeout().ToString();
                }
                SetAbsoluteTimeout(attribute.AsBool());
            }
            else if (attribute.NameEquals("UseMasterThread"))
            {
                if (attribute.IsBareKey())
                {
                    return GetUseMasterThread().ToString();
                }
                SetUseMasterThread(attribute.AsBool());
            }
            else if (attribute.NameEquals("SynchronizeEvents"))
            {
                if (attribute.IsBareKey())
                {
                    return GetSynchronizeEvents().ToString();
                }
                SetSynchronizeEvents(attribute.AsBool());
            }
            else if (attribute.NameEquals("TimeoutInMilliseconds"))
            {
                if (attribute.IsBareKey())
                {
                    // Reads as true only while timeouts are counted in milliseconds.
                    return (millisecondsPerUnit == 1).ToString();
                }
                millisecondsPerUnit = attribute.AsBool() ? 1 : 1000;
            }
            else if (attribute.NameEquals("GuiAvailable"))
            {
                if (attribute.IsBareKey())
                {
                    return GetGuiAvailable().ToString();
                }
                SetGuiAvailable(attribute.AsBool());
            }
            else if (attribute.NameEquals("RecordToFile"))
            {
                if (attribute.IsBareKey())
                {
                    return GetRecordToFile();
                }
                SetRecordToFile(attribute.GetRawValue());
            }
            else if (attribute.NameEquals("RecordToString"))
            {
                if (attribute.IsBareKey())
                {
                    // Reading returns the recorded bytes through ByteUtils.R, or an empty string
                    // while recording to a string is off.
                    return recordBuffer == null ? "" : ByteUtils.R(recordBuffer.ToArray());
                }
                // Depending on ByteUtils.S(value, "on"), recordBuffer becomes a new empty
                // ByteBuilder, discarding earlier recorded text, or becomes null.
                if (ByteUtils.S(attribute.GetValue(), "on"))
                {
                    recordBuffer = new ByteBuilder();
                }
                else
                {
                    recordBuffer = null;
                }
            }
            else if (attribute.NameEquals("UseCustomAWTEventQueue"))
            {
                if (attribute.IsBareKey())
                {
                    return GetUseCustomAwtEventQueue().ToString();
                }
                SetUseCustomAwtEventQueue(attribute.AsBool());
            }
            else if (attribute.NameEquals("ThreadCulture"))
            {
                if (attribute.IsBareKey())
                {
                    return GetThreadCulture();
                }
                SetThreadCulture(attribute.GetRawValue());
            }
            else if (attribute.NameEquals("ThreadUICulture"))
            {
                if (attribute.IsBareKey())
                {
                    return IsMonoRuntime();
                }
                SetThreadUiCulture(attribute.GetRawValue());
            }
            else
            {
                return base.ApplyConfig(attribute);
            }
            return "";
        }
        public virtual void SetAbsoluteTimeout(bool value)
        {
            isMasterThreadFlag = value;
        }
        public virtual bool GetAbsoluteTimeout()
        {
            bool result = isMasterThreadFlag;
            return result;
        }
        public void SetRecordToFile(string path)
        {
            recordFilePath = path;
        }
        public string GetRecordToFile()
        {
            string result = recordFilePath;
            return result;
        }
        public virtual void SetTimeout(int value)
        {
            object syncRoot;
            System.Threading.Monitor.Enter(syncRoot = SyncRoot);
            try
            {
                timeout = value;
                // The new value is set while SyncRoot is held, and SyncRoot is then passed to
                // HashtableUtils.C.
                HashtableUtils.C(SyncRoot);
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
        /// <summary>
        /// Hides the base IsSecurityBypassed and returns the stored timeout instead of a bypass
        /// flag.
        /// </summary>
        public int IsSecurityBypassed()
        {
            int result = timeout;
            return result;
        }
        public bool GetUseCustomAwtEventQueue()
        {
            bool result = useCustomAwtEventQueue;
            return result;
        }
        public void SetUseCustomAwtEventQueue(bool value)
        {
            useCustomAwtEventQueue = value;
        }
        /// <summary>
        /// Hides the base ThrowPendingError and throws nothing. It resets timing and clears the
        /// stored Error before an operation, and it releases the master thread first when
        /// SynchronizeEvents is on. Members that need the throwing version call it through base.
        /// </summary>
        internal void ThrowPendingError()
        {
            object syncRoot;
            System.Threading.Monitor.Enter(syncRoot = SyncRoot);
            try
            {
                bool notSynchronized = !synchronizeEventsFlag;
                if (!notSynchronized)
                {
                    ReleaseMasterThread();
                }
                UpdateTimeoutStart();
                // Only Error is cleared; PendingError stays for the base ThrowPendingError.
                Error = null;
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
        internal virtual void UpdateTimeoutStart()
        {
            UpdateIntervalStart();
            // The interval start is refreshed first, then the timeout start is set from
            // ArrayUtils.J(), or left at zero when no timeout is set.
            timeoutStartTicks = timeout == 0 ? 0L : ArrayUtils.J();
        }
        internal virtual void UpdateIntervalStart()
        {
            intervalStartTicks = interval == 0 ? 0L : ArrayUtils.J();
        }
        public virtual void Interrupt()
        {
            InterruptWaiters();
        }
        internal virtual void InterruptWaiters()
        {
            object syncRoot;
            System.Threading.Monitor.Enter(syncRoot = SyncRoot);
            try
            {
                // SetError keeps an earlier error, so this 301 is recorded only when nothing is
                // pending. Monitor is reentrant, so the nested lock in SetError does not block.
                this.SetError(new AuthException(301, "Interrupted."));
                // SyncRoot is then passed to HashtableUtils.C, and a waiter's next
                // base.ThrowPendingError in WaitAndPump throws the stored error.
                HashtableUtils.C(SyncRoot);
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
        private object GetHttpContext()
        {
            System.Version version = System.Environment.Version;
            // The System.Web version is taken from the running runtime's major and minor numbers;
            // runtime 4.0 gives Version=4.0.0.0. When that assembly cannot be resolved, GetType
            // returns null and so does this method.
            string typeName = "System.Web.HttpContext, System.Web, Version=" + version.Major + "." + version.Minor + ".0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
            System.Type contextType = System.Type.GetType(typeName);
            if (contextType != null)
            {
                System.Reflection.PropertyInfo currentProperty = contextType.GetProperty("Current");
                if (currentProperty != null)
                {
                    // Current is static, so it is read with a null target, and the value is null
                    // outside a web request.
                    return currentProperty.GetValue(null, null);
                }
            }
            return null;
        }
        private object TryGetHttpContext()
        {
            try
            {
                return GetHttpContext();
            }
            catch
            {
                return null;
            }
        }
        public override void DisposeCore(bool disposing)
        {
            // Dispose passes true only on its first call, and the IsDisposed check also skips the
            // work once disposal is recorded. Waiters are interrupted at most once.
            bool skip = !disposing || IsDisposed;
            if (!skip)
            {
                InterruptWaiters();
            }
        }
        public override void SetGuiAvailable(bool value)
        {
            object syncRoot;
            System.Threading.Monitor.Enter(syncRoot = SyncRoot);
            try
            {
                guiAvailable = value;
                bool disabled = !value;
                if (!disabled)
                {
                    // A request to turn the GUI on is kept only when no web request context is
                    // found, so pages hosted in System.Web never pump WinForms messages.
                    guiAvailable = TryGetHttpContext() == null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
        public override bool GetGuiAvailable()
        {
            bool result = guiAvailable;
            return result;
        }
        public virtual void UpdateTiming(int value)
        {
            UpdateIntervalStart();
            // The interval start always restarts. The timeout start restarts only when
            // AbsoluteTimeout is off and a start was recorded, so activity extends a relative
            // timeout but not an absolute one.
            bool keep = isMasterThreadFlag || timeoutStartTicks == 0L;
            if (!keep)
            {
                UpdateTimeoutStart();
            }
        }
        public void WaitBriefly()
        {
            this.WaitAndPump(50);
        }
        internal void WaitForTimeout()
        {
            // With a recorded start, the wait is timeoutStartTicks + timeout × millisecondsPerUnit
            // - ArrayUtils.J(); a timeout of 5 in seconds adds 5000. A negative result makes
            // WaitAndPump throw 201. With no recorded start it asks for 100, which WaitAndPump
            // caps at 20.
            int remaining = timeoutStartTicks == 0L ? 100 : (int)(timeoutStartTicks + timeout * millisecondsPerUnit - ArrayUtils.J());
            this.WaitAndPump(remaining);
        }
        internal virtual void WaitAndPump(int milliseconds)
        {
            object syncRoot;
            System.Threading.Monitor.Enter(syncRoot = SyncRoot);
            try
            {
                // A negative budget means the deadline has already passed, so the call fails with
                // 201 before waiting.
                bool inTime = milliseconds >= 0;
                if (!inTime)
                {
                    throw new AuthException(201, "Timeout.");
                }
                // Stored errors are thrown before and after the wait, so an interrupt or failure
                // recorded by another thread surfaces on this one.
                base.ThrowPendingError();
                bool skip = !guiAvailable;
                if (!skip)
                {
                    // Messages are pumped only when the GUI flag is set and a WinForms message
                    // loop is running on this thread.
                    skip = !System.Windows.Forms.Application.MessageLoop;
                    if (!skip)
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                skip = milliseconds <= 0;
                if (!skip)
                {
                    // Each call waits in slices of at most 20: a request of 50 passes 20, a
                    // request of 7 passes 7, and zero skips the wait.
                    HashtableUtils.k(SyncRoot, milliseconds > 20 ? 20 : milliseconds);
                }
                base.ThrowPendingError();
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
        internal void OpenRecordFile()
        {
            // Any writer already open is closed first, so reopening never leaves two writers on
            // the file.
            CloseRecordFile();
            // An empty path turns file recording off, but the string buffer can still record.
            bool noFile = recordFilePath.Length <= 0;
            if (!noFile)
            {
                try
                {
                    recordWriter = new FileWriter(recordFilePath, true, System.IO.FileShare.ReadWrite);
                }
                catch (System.IO.IOException)
                {
                    // Only IOException is translated to 303; other exceptions from opening the
                    // file propagate unchanged.
                    throw new AuthException(303, "Error opening file to record.");
                }
            }
            bool noBuffer = recordBuffer == null;
            if (!noBuffer)
            {
                // Each new recording starts with an empty buffer.
                recordBuffer.Reset();
            }
        }
        internal void CloseRecordFile()
        {
            bool noWriter = recordWriter == null;
            if (!noWriter)
            {
                try
                {
                    try
                    {
                        // IOException from ML is ignored, and the finally still drops the writer
                        // so that later writes skip the file.
                        recordWriter.ML();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
                finally
                {
                    recordWriter = null;
                }
            }
        }
        internal void WriteRecord(byte[] data)
        {
            bool noWriter = recordWriter == null;
            if (!noWriter)
            {
                try
                {
                    recordWriter.MM(data);
                }
                catch (System.IO.IOException)
                {
                    // When the file write fails, the exception leaves before the buffer is
                    // appended, so the buffer misses that chunk.
                    throw new AuthException(304, "Error writing recorded data to file.");
                }
            }
            bool noBuffer = recordBuffer == null;
            if (!noBuffer)
            {
                recordBuffer.AppendBytes(data);
            }
        }
        internal void WriteCommand(int mode, byte[] data, int offset, int count)
        {
            WriteTclCommand(mode, data, offset, count, "");
        }
        internal void WriteTclCommand(int mode, byte[] data, int offset, int count, string suffix)
        {
            // Nothing is written when neither sink is active, or when there are no data bytes and
            // no suffix.
            bool nothingToWrite = (recordWriter == null && recordBuffer == null) || (count <= 0 && !(suffix.Length > 0));
            if (nothingToWrite)
            {
                return;
            }
            // Mode 0 starts an expect -exact line and mode 1 a send -nonewline line; any other
            // mode writes nothing at all.
            switch (mode)
            {
                case 0:
                    WriteRecord(ByteUtils.wy("\r\nexpect -exact \""));
                    break;
                case 1:
                    WriteRecord(ByteUtils.wy("\r\nsend -nonewline \""));
                    break;
                default:
                    return;
            }
            // The bytes from ByteUtils.q(data, offset, count), then the suffix bytes, go inside
            // the quotes. For data "ls" in mode 1 the output is CRLF, send -nonewline "ls", then
            // CRLF.
            WriteEscapedBytes(ByteUtils.q(data, offset, count));
            WriteEscapedBytes(ByteUtils.wU(suffix));
            WriteRecord(ByteUtils.wy("\"\r\n"));
        }
        internal void WriteEscapedBytes(byte[] data)
        {
            byte[] single = new byte[1];
            for (int index = 0; index < data.Length; index++)
            {
                char current = (char)data[index];
                // Only CR, LF and the characters from space up to 'z' are written as themselves;
                // every other byte is written as a three-digit octal escape.
                bool printable = current == '\n' || current == '\r' || (current >= ' ' && current <= 'z');
                if (!printable)
                {
                    int value = data[index];
                    // The byte is split into three octal digits: 200 gives 3, 1, 0 and is written
                    // as \310; 7 is written as \007; '|' (124) is written as \174.
                    string octal = "\\" + (value >> 6 & 7) + (value >> 3 & 7) + (value & 7);
                    WriteRecord(ByteUtils.wy(octal));
                }
                else
                {
                    // These characters are special inside the quoted script strings, so a
                    // backslash is written before each one.
                    if (current == '\\' || current == '$' || current == '"' || current == '{' || current == '}' || current == '[' || current == ']')
                    {
                        WriteRecord(ByteUtils.wy("\\"));
                    }
                    // The one-byte array is reused for every printable byte rather than allocating
                    // one per character.
                    single[0] = data[index];
                    WriteRecord(single);
                }
            }
        }
        /// <summary>
        /// Used by the constructor only when reading the current SynchronizationContext throws.
        /// </summary>
        private static bool DefaultGuiAvailable = true;
        internal static string[] Modes = new string[] { "CLIENT", "SERVER", "INFO" };
    }
}

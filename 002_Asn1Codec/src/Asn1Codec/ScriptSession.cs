/*
 * Extends the session base with the settings and waiting logic of a scripted session.
 * Configuration properties flow through ApplyConfigProperty into fields for timeouts,
 * master-thread use, GUI support, thread cultures and recording targets. Any other name falls back
 * to the base. Waits go through WaitForMilliseconds, which raises pending errors around each short
 * pause. WaitUntilDeadline derives the pause from DeadlineTicks, which GetSyncRoot restarts at the
 * start of an operation. Traffic can be recorded to a file, a byte builder or both, as expect and
 * send lines with escaped bytes; OpenRecordFile must run before WriteExpectOrSend has a file to
 * write to.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Asn1Codec
{
    internal class ScriptSession : SessionBase
    {

        /// <summary>
        /// Direction codes for WriteExpectOrSend: LogClient writes an expect line and LogServer a
        /// send line. LogInfo matches neither case, so nothing is written for it.
        /// </summary>
        internal const int LogClient = 0;
        internal const int LogServer = 1;
        internal const int LogInfo = 2;
        /// <summary>
        /// Role codes index RoleNames, so RoleNames[RoleServer] is "SERVER".
        /// </summary>
        internal const int RoleClient = 0;
        internal const int RoleServer = 1;
        internal const int RoleInfo = 2;
        /// <summary>
        /// Used by the constructor when probing the current synchronization context throws.
        /// </summary>
        private static bool DefaultGuiAvailable = true;
        internal static string[] RoleNames = new string[] { "CLIENT", "SERVER", "INFO" };

        protected internal SortedEntry ChildProcess = null;
        /// <summary>
        /// Deadline length in units scaled by TimeoutMilliseconds. A value of 0 means no deadline,
        /// and UpdateDeadline then keeps DeadlineTicks at 0.
        /// </summary>
        protected internal int TimeoutValue = 0;
        /// <summary>
        /// Holds the value of ArrayCopier2.x() taken when the deadline was last restarted. It is 0
        /// while no deadline is active, which WaitUntilDeadline treats as a fixed delay of 100.
        /// </summary>
        protected internal long DeadlineTicks = 0L;
        /// <summary>
        /// Set through the AbsoluteTimeout property; while it is true, RefreshDeadline does not
        /// restart the deadline.
        /// </summary>
        protected internal bool IsBlocking = false;
        /// <summary>
        /// Multiplier applied to TimeoutValue in WaitUntilDeadline: 1 when TimeoutInMilliseconds is
        /// on, 1000 otherwise.
        /// </summary>
        protected internal int TimeoutMilliseconds = 1000;
        /// <summary>
        /// When this is 0, UpdateLastActivity keeps LastActivityTicks at 0.
        /// </summary>
        protected internal int PollInterval = 0;
        protected internal long LastActivityTicks = 0L;
        protected internal Thread WorkerThread = null;
        /// <summary>
        /// Holds earlier WorkerThread values in push order; the last item is the one restored next.
        /// </summary>
        private EntryList threadStack = new EntryList();
        protected internal bool IsThreadHeld = false;
        private bool useCustomEventQueue;
        private string recordFileName;
        /// <summary>
        /// In-memory copy of the recording, present only while RecordToString is "on".
        /// </summary>
        protected internal ByteBuilder StringRecorder;
        /// <summary>
        /// One holder reused for several settings. IsSet is the master-thread flag and Calendar
        /// holds the open record file. FirstValue and SecondValue hold the thread culture and UI
        /// culture strings.
        /// </summary>
        private EvdeFen.Functions.DATEFROMPARTS.DateFromPartsState state = new EvdeFen.Functions.DATEFROMPARTS.DateFromPartsState();

        internal bool IsOpen;
        internal int ReadCount;
        internal string CommandLine;
        internal bool FileRecording;
        internal byte[] ReceivedBytes;
        internal string Prompt;
        internal ByteBuilder Recorder;
        internal int InputLength;
        internal int OutputLength;
        internal bool IsRecordingEnabled;
        internal bool IsEchoEnabled;
        internal string ExpectedPattern;
        internal bool IsEof;
        internal string LastOutput;
        internal int TimeoutCounter;
        internal bool IsRunning;
        internal bool IsReady;
        internal string SendBuffer;
        internal int ExpectCount;
        internal ByteBuilder OutputRecorder;
        internal bool IsLoggingEnabled;
        internal string Arguments;
        internal bool IsStopRequested;
        internal int RetryAttempts;
        internal bool IsInterrupted;
        internal AsyncCallback ReadCallback;
        internal JsonTreeReader EventDispatcher;
        internal string DisplayName;
        internal bool IsAsyncPending;
        internal int MatchIndex;
        internal int MatchEnd;
        internal bool HasMatched;
        internal bool IsPaused;
        internal int RemainingBytes;
        internal int ChunkCount;
        internal int MaxLength;
        internal long StartedTicks;
        internal int ProcessExitCode;
        internal int ReturnCode;
        internal bool IsTerminated;
        internal ObjectStack ProcessDescriptor;
        internal string LastLine;
        internal IntPtr Handle;
        internal bool IsInteractive;
        internal int RequestCount;
        internal object UserData;
        internal IBaseSink Interpreter;
        internal string Label;


        /// <summary>
        /// The base constructor has already stored syncRoot, which SetGuiAvailable locks on. GUI
        /// support is first set from whether a SynchronizationContext exists on the creating
        /// thread. If that throws, DefaultGuiAvailable is used instead, and an OpmlException from
        /// that fallback is ignored.
        /// </summary>
        internal ScriptSession(object syncRoot) : base(syncRoot)
        {
            state.IsSet = true;
            GuiAvailable = false;
            useCustomEventQueue = true;
            recordFileName = "";
            state.Calendar = null;
            StringRecorder = null;
            state.FirstValue = "";
            state.SecondValue = "";
            try
            {
                try
                {
                    SetGuiAvailable(SynchronizationContext.Current != null);
                    return;
                }
                catch (Exception)
                {
                }
                SetGuiAvailable(DefaultGuiAvailable);
            }
            catch (OpmlException)
            {
            }
        }


        protected internal void SetMasterThreadEnabled(bool value)
        {
            state.IsSet = value;
        }


        protected internal bool IsMasterThreadEnabled()
        {
            return state.IsSet;
        }


        protected internal void SetSynchronizeEvents(bool value)
        {
            IsThreadHeld = value;
        }


        protected internal bool AreEventsSynchronized()
        {
            return IsThreadHeld;
        }


        /// <summary>
        /// Does nothing unless UseMasterThread is on. Otherwise the thread from SocketHelper.P()
        /// becomes WorkerThread, and the previous one is saved on threadStack.
        /// </summary>
        internal void AcquireMasterThread()
        {
            if (state.IsSet)
            {
                SetWorkerThread(SocketHelper.P());
            }
        }


        /// <summary>
        /// Returns the current WorkerThread, hiding the base member of the same name.
        /// </summary>
        internal new Thread IsWindowsPlatform()
        {
            return WorkerThread;
        }


        /// <summary>
        /// Assigning the same thread again pushes nothing. Otherwise the old value, even null, is
        /// pushed so that ThrowPendingErrors in this class can restore it.
        /// </summary>
        internal void SetWorkerThread(Thread thread)
        {
            if (WorkerThread != thread)
            {
                threadStack.AddItem(WorkerThread);
                WorkerThread = thread;
            }
        }


        /// <summary>
        /// Undoes the latest SetWorkerThread change by popping threadStack; with an empty stack
        /// WorkerThread becomes null. This hides the base ThrowPendingErrors, so code that needs
        /// the error check calls base.ThrowPendingErrors explicitly, as WaitForMilliseconds does.
        /// </summary>
        internal new void ThrowPendingErrors()
        {
            if (threadStack.GetCount() > 0)
            {
                WorkerThread = (Thread)threadStack.GetItem(threadStack.GetCount() - 1);
                threadStack.RemoveAtIndex(threadStack.GetCount() - 1);
            }
            else
            {
                WorkerThread = null;
            }
        }


        public string GetThreadCulture()
        {
            return state.FirstValue;
        }


        public void SetThreadCulture(string value)
        {
            state.FirstValue = value;
        }


        public string GetThreadUICulture()
        {
            return state.SecondValue;
        }


        public void SetThreadUICulture(string value)
        {
            state.SecondValue = value;
        }


        /// <summary>
        /// Handles the session-level property names and passes any other name to the base. In each
        /// branch, when property.i() is true the current setting comes back as a string. Otherwise
        /// a new value is read from the property and stored, and the method then returns EmptyText.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader property)
        {
            if (property.r("AbsoluteTimeout"))
            {
                if (property.i())
                {
                    return "" + IsAbsoluteTimeout();
                }
                SetAbsoluteTimeout(property.a());
            }
            else if (property.r("UseMasterThread"))
            {
                if (property.i())
                {
                    return "" + IsMasterThreadEnabled();
                }
                SetMasterThreadEnabled(property.a());
            }
            else if (property.r("SynchronizeEvents"))
            {
                if (property.i())
                {
                    return "" + AreEventsSynchronized();
                }
                SetSynchronizeEvents(property.a());
            }
            else if (property.r("TimeoutInMilliseconds"))
            {
                if (property.i())
                {
                    // Reports true only when the multiplier is 1. Setting it picks 1 or 1000, so
                    // TimeoutValue 3 counts as 3 or 3000 in WaitUntilDeadline.
                    return "" + (TimeoutMilliseconds == 1);
                }
                TimeoutMilliseconds = property.a() ? 1 : 1000;
            }
            else if (property.r("GuiAvailable"))
            {
                if (property.i())
                {
                    return "" + IsGuiAvailable();
                }
                SetGuiAvailable(property.a());
            }
            else if (property.r("RecordToFile"))
            {
                if (property.i())
                {
                    return GetRecordFile();
                }
                SetRecordFile(property.B());
            }
            else if (property.r("RecordToString"))
            {
                if (property.i())
                {
                    return StringRecorder == null ? "" : BufferHelper.Us(StringRecorder.ToArray());
                }
                // Any value other than exactly "on" discards the recorder. "on" starts a fresh
                // empty one, dropping whatever was recorded before.
                if (BufferHelper.EqualsOrdinal(property.K(), "on"))
                    StringRecorder = new ByteBuilder();
                else
                    StringRecorder = null;
            }
            else if (property.r("UseCustomAWTEventQueue"))
            {
                if (property.i())
                {
                    // Resolves to this class's bool GetTimeout2, which hides the base int version
                    // used for charsetmode.
                    return "" + GetTimeout2();
                }
                SetUseCustomEventQueue(property.a());
            }
            else if (property.r("ThreadCulture"))
            {
                if (property.i())
                {
                    return GetThreadCulture();
                }
                SetThreadCulture(property.B());
            }
            else if (property.r("ThreadUICulture"))
            {
                if (property.i())
                {
                    return GetThreadUICulture();
                }
                SetThreadUICulture(property.B());
            }
            else
            {
                return base.ApplyConfigProperty(property);
            }

            return EmptyText;
        }


        public virtual void SetAbsoluteTimeout(bool value)
        {
            IsBlocking = value;
        }


        public virtual bool IsAbsoluteTimeout()
        {
            return IsBlocking;
        }


        public void SetRecordFile(string fileName)
        {
            recordFileName = fileName;
        }


        public string GetRecordFile()
        {
            return recordFileName;
        }


        /// <summary>
        /// Changes the deadline length under the lock. The running deadline is only restarted by
        /// UpdateDeadline.
        /// </summary>
        public virtual void SetTimeoutValue(int value)
        {
            lock (SyncRoot)
            {
                TimeoutValue = value;
                SocketHelper.J(SyncRoot);
            }
        }


        public new int IsRunningOnMono()
        {
            return TimeoutValue;
        }


        /// <summary>
        /// Restarts the activity mark right away with the new interval, so setting 0 clears
        /// LastActivityTicks.
        /// </summary>
        public void SetPollInterval(int value)
        {
            PollInterval = value;
            UpdateLastActivity();
        }


        public int GetPollInterval()
        {
            return PollInterval;
        }


        public new bool GetTimeout2()
        {
            return useCustomEventQueue;
        }


        public void SetUseCustomEventQueue(bool value)
        {
            useCustomEventQueue = value;
        }


        /// <summary>
        /// Prepares a new operation under the lock. It takes the master thread if SynchronizeEvents
        /// is on, restarts the deadline and activity marks, and clears PendingError while leaving
        /// SecondaryError in place.
        /// </summary>
        internal new void GetSyncRoot()
        {
            lock (SyncRoot)
            {
                if (IsThreadHeld)
                {
                    AcquireMasterThread();
                }
                UpdateDeadline();
                PendingError = null;
            }
        }


        /// <summary>
        /// Refreshes LastActivityTicks first. With TimeoutValue 0, DeadlineTicks becomes 0, which
        /// turns off the countdown in WaitUntilDeadline.
        /// </summary>
        internal virtual void UpdateDeadline()
        {
            UpdateLastActivity();
            DeadlineTicks = TimeoutValue == 0 ? 0L : ArrayCopier2.x();
        }


        internal virtual void UpdateLastActivity()
        {
            LastActivityTicks = PollInterval == 0 ? 0L : ArrayCopier2.x();
        }


        public virtual void Interrupt()
        {
            RaiseInterrupted();
        }


        /// <summary>
        /// SetError keeps only the first error, so if another error is already pending the
        /// interruption is not recorded.
        /// </summary>
        internal virtual void RaiseInterrupted()
        {
            lock (SyncRoot)
            {
                SetError(new OpmlException(InterruptedErrorCode, "Interrupted."));
                SocketHelper.J(SyncRoot);
            }
        }


        /// <summary>
        /// Builds the assembly-qualified name of System.Web.HttpContext from the running CLR's
        /// major and minor version; for example, 4.0 gives Version=4.0.0.0. It then reads the
        /// type's static Current property. Null means the type did not load, has no Current
        /// property, or no context is current.
        /// </summary>
        private object GetHttpContext()
        {
            Version version = Environment.Version;
            string typeName = string.Concat(new object[]
            {
                "System.Web.HttpContext, System.Web, Version=",
                version.Major,
                ".",
                version.Minor,
                ".0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"
            });
            Type contextType = Type.GetType(typeName);
            if (contextType != null)
            {
                PropertyInfo currentProperty = contextType.GetProperty("Current");
                if (currentProperty != null)
                {
                    return currentProperty.GetValue(null, null);
                }
            }
            return null;
        }


        /// <summary>
        /// Any exception from loading or reflection is treated as no context.
        /// </summary>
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


        /// <summary>
        /// Only a first explicit disposal records the interruption, because SessionBase.Dispose
        /// passes false once IsDisposed is set.
        /// </summary>
        public override void ReleaseResources(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                RaiseInterrupted();
            }
        }


        /// <summary>
        /// A request to enable GUI support is kept only when no HttpContext is current, so inside a
        /// web request GuiAvailable stays false. A value of false is stored as given.
        /// </summary>
        public override void SetGuiAvailable(bool value)
        {
            lock (SyncRoot)
            {
                GuiAvailable = value;
                if (value)
                {
                    GuiAvailable = TryGetHttpContext() == null;
                }
            }
        }


        public override bool IsGuiAvailable()
        {
            return GuiAvailable;
        }


        /// <summary>
        /// Always refreshes the activity mark. The deadline is restarted only when AbsoluteTimeout
        /// is off and a deadline is running, so an absolute timeout keeps counting from its
        /// original start.
        /// </summary>
        public virtual void RefreshDeadline(int milliseconds)
        {
            UpdateLastActivity();
            if (!IsBlocking && DeadlineTicks != 0L)
            {
                UpdateDeadline();
            }
        }


        /// <summary>
        /// Passes 50, which WaitForMilliseconds cuts to 20 when handing it to SocketHelper.x.
        /// </summary>
        public void WaitBriefly()
        {
            WaitForMilliseconds(50);
        }


        /// <summary>
        /// Remaining time is DeadlineTicks plus TimeoutValue times TimeoutMilliseconds, minus
        /// ArrayCopier2.x() now. For example, TimeoutValue 5 with multiplier 1000 gives
        /// DeadlineTicks + 5000 - now; once that drops below 0, WaitForMilliseconds throws the
        /// timeout error. With no deadline the delay is a fixed 100.
        /// </summary>
        internal void WaitUntilDeadline()
        {
            int delay = DeadlineTicks == 0L ? 100 : (int)(DeadlineTicks + TimeoutValue * TimeoutMilliseconds - ArrayCopier2.x());
            WaitForMilliseconds(delay);
        }


        /// <summary>
        /// Runs under the lock. A negative value throws the Timeout error, and pending errors are
        /// raised both before and after the wait. Windows Forms messages are pumped when GUI
        /// support is on and a message loop is running. The amount passed to SocketHelper.x is
        /// capped at 20, so 100 becomes 20, and 0 skips that call.
        /// </summary>
        internal virtual void WaitForMilliseconds(int milliseconds)
        {
            lock (SyncRoot)
            {
                if (milliseconds < 0)
                {
                    throw new OpmlException(TimeoutErrorCode, "Timeout.");
                }
                base.ThrowPendingErrors();
                if (GuiAvailable && Application.MessageLoop)
                {
                    Application.DoEvents();
                }
                if (milliseconds > 0)
                {
                    SocketHelper.x(SyncRoot, milliseconds > 20 ? 20 : milliseconds);
                }
                base.ThrowPendingErrors();
            }
        }


        /// <summary>
        /// Any previous file is closed first so only one stream is open at a time. An empty
        /// recordFileName records to no file, and an IOException while opening becomes a
        /// RecordFileErrorCode error. The string recorder, if present, is emptied.
        /// </summary>
        internal void OpenRecordFile()
        {
            CloseRecordFile();
            if (recordFileName.Length > 0)
            {
                try
                {
                    state.Calendar = new FileOutputStream(recordFileName, true, FileShare.ReadWrite);
                }
                catch (IOException)
                {
                    throw new OpmlException(RecordFileErrorCode, "Error opening file to record.");
                }
            }
            if (StringRecorder != null)
            {
                StringRecorder.Reset();
            }
        }


        /// <summary>
        /// Close failures are ignored, and the field is cleared in finally so later writes skip the
        /// file even after a failed close.
        /// </summary>
        internal void CloseRecordFile()
        {
            if (state.Calendar != null)
            {
                try
                {
                    try
                    {
                        state.Calendar.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
                finally
                {
                    state.Calendar = null;
                }
            }
        }


        /// <summary>
        /// Data goes to the file and to the string recorder whenever each one exists. An
        /// IOException on the file write becomes a RecordWriteErrorCode error before the string
        /// recorder sees the data.
        /// </summary>
        internal void WriteRecordBytes(byte[] data)
        {
            if (state.Calendar != null)
            {
                try
                {
                    state.Calendar.WriteBytes(data);
                }
                catch (IOException)
                {
                    throw new OpmlException(RecordWriteErrorCode, "Error writing recorded data to file.");
                }
            }
            if (StringRecorder != null)
            {
                StringRecorder.Append(data);
            }
        }


        internal void SendBytes(int direction, byte[] data)
        {
            SendBytesRange(direction, data, 0, data.Length);
        }


        internal void SendBytesRange(int direction, byte[] data, int offset, int length)
        {
            WriteExpectOrSend(direction, data, offset, length, "");
        }


        /// <summary>
        /// Returns early when there is nowhere to record, or when both the byte range and the
        /// suffix are empty. Otherwise the range, then the ASCII suffix, are escaped inside one
        /// quoted line; for example, LogServer with "ab$" writes send -nonewline "ab\$" between
        /// CRLF pairs.
        /// </summary>
        internal void WriteExpectOrSend(int direction, byte[] data, int offset, int length, string suffix)
        {
            if ((state.Calendar == null && StringRecorder == null) || (length <= 0 && !(suffix.Length > 0)))
                return;

            switch (direction)
            {
                case LogClient:
                    WriteRecordBytes(BufferHelper.Ux("\r\nexpect -exact \""));
                    WriteEscapedBytes(BufferHelper.F(data, offset, length));
                    WriteEscapedBytes(BufferHelper.ToAsciiBytes(suffix));
                    WriteRecordBytes(BufferHelper.Ux("\"\r\n"));
                    break;
                case LogServer:
                    WriteRecordBytes(BufferHelper.Ux("\r\nsend -nonewline \""));
                    WriteEscapedBytes(BufferHelper.F(data, offset, length));
                    WriteEscapedBytes(BufferHelper.ToAsciiBytes(suffix));
                    WriteRecordBytes(BufferHelper.Ux("\"\r\n"));
                    break;
            }
        }


        /// <summary>
        /// Carriage return, line feed and bytes from space to 'z' are copied, with a backslash
        /// placed before \, $, ", [ and ]. Every other byte becomes a backslash and three octal
        /// digits. For example, 126 gives \176 (126&gt;&gt;6 is 1, (126&gt;&gt;3)&amp;7 is 7,
        /// 126&amp;7 is 6), and a tab, 9, gives \011.
        /// </summary>
        internal void WriteEscapedBytes(byte[] data)
        {
            byte[] single = new byte[1];
            for (int index = 0; index < data.Length; index++)
            {
                char current = (char)data[index];
                bool printable = current == '\n' || current == '\r' || (current >= ' ' && current <= 'z');
                if (!printable)
                {
                    int value = data[index];
                    WriteRecordBytes(BufferHelper.Ux(string.Concat("\\", value >> 6 & 7, value >> 3 & 7, value & 7)));
                }
                else
                {
                    if (current == '\\' || current == '$' || current == '"' || current == '{' ||
                        current == '}' || current == '[' || current == ']')
                    {
                        WriteRecordBytes(BufferHelper.Ux("\\"));
                    }
                    single[0] = data[index];
                    WriteRecordBytes(single);
                }
            }
        }
    }
}

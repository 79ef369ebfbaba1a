using System;
using System.Threading;


namespace SqlFunctions
{
    /// <summary> A shared log keyed by its file, buffering messages for a background file writer
    /// or passing them to a listener.
    /// </summary>
    internal class LogChannel
    {

        private LogChannel(string pKey, string pFilename)
        {
            mLogBuffer = new ObjectList();

            mKey = pKey;
            mFilename = pFilename;
            mCurrentLogLevel = 0;
            mMaximumLogFileSize = 0;
            mReferenceCount = 0;
            mSinkFile = null;
            this.mSinkSnapshotThread = null;
            mIsSinkEvent = pFilename != null && pFilename.ToUpper().StartsWith("SINKEVENT://");
        }


        /// <summary>
        /// Once set, WriteEntry skips the level filter and the timestamp, and passes each message
        /// with its level to the listener's SetTimeout.
        /// </summary>
        public void SetListener(IDelayPolicy pMessageSink)
        {
            mMessageSink = pMessageSink;
        }


        /// <summary> Return the key of this Log </summary>
        public string GetKey()
        {
            return mKey;
        }


        /// <summary> Gets a specific log file connection defined by the pKey string holding
        /// the file name.  If the file has been accessed before
        /// the cached version is returned.
        /// </summary>
        public static LogChannel Acquire(string pKey, int pLogLevel, string pvMaximumLogFileSize)
        {
            LogChannel rLog = null;

            lock (mLogFiles)
            {
                string tKey = pKey;
                if (null != tKey)
                {
                    if (!tKey.StartsWith("SINKEVENT://"))
                        tKey = new FileHandle(tKey).GetPath();
                }

                // A null or empty key returns null without registering anything.
                if (null != tKey && tKey.Length > 0)
                {
                    string instanceKey = tKey.ToUpper();

                    if (mLogFiles.ContainsKey(instanceKey))
                    {
                        rLog = (LogChannel) mLogFiles.GetValue(instanceKey);
                        // A further Acquire of an open file adds a reference and can only raise
                        // the level: levels 2 then 5 leave 5, and 5 then 2 also leave 5; the size
                        // argument is ignored here.
                        rLog.mReferenceCount++;
                        if (pLogLevel > rLog.mCurrentLogLevel)
                            rLog.mCurrentLogLevel = pLogLevel;
                    }
                    else
                    {
                        rLog = new LogChannel(instanceKey, tKey);
                        rLog.mCurrentLogLevel = pLogLevel;
                        // The maximum size is parsed once, when the channel is created.
                        rLog.mMaximumLogFileSize = Utilities.ParseByteSize(pvMaximumLogFileSize);
                        rLog.mReferenceCount = 1;
                        mLogFiles.a(instanceKey, rLog);
                    }
                }
            }
            return rLog;
        }


        /// <summary> Returns the cached log for the file, or an unregistered one if none is open. </summary>
        public static LogChannel Find(string pKey)
        {
            LogChannel rLog = null;

            lock (mLogFiles)
            {
                string tKey = pKey;
                if (null != tKey)
                {
                    if (!tKey.StartsWith("SINKEVENT://"))
                        tKey = new FileHandle(tKey).GetPath();
                }

                if (null != tKey && tKey.Length > 0)
                {
                    string instanceKey = tKey.ToUpper();

                    if (mLogFiles.ContainsKey(instanceKey))
                    {
                        rLog = (LogChannel) mLogFiles.GetValue(instanceKey);
                    }
                    else
                    {
                        // On a miss, the channel is built but not stored, with level 0 and no
                        // references.
                        rLog = new LogChannel(instanceKey, tKey);
                    }
                }
            }
            return rLog;
        }


        /// <summary> Send a message to the log. </summary>
        public void LogMessage(int pLogLevel, string pMessage)
        {
            WriteEntry(pLogLevel, pMessage, null, true);
        }


        /// <summary> Send a formatted message to the log. </summary>
        public void LogFormatted(int pLevel, string pType, string[] pParamList)
        {
            WriteEntry(pLevel, pType, pParamList, true);
        }


        public void WriteEntry(int pLevel, string pType, string[] pParamList, bool pDate)
        {
            // Nothing happens when the channel has no file name or the message is null.
            if (!Utilities.IsNullOrEmpty(mFilename) && null != pType)
            {
                // Without a listener, level -1 always passes and any level above the current one
                // is dropped; with current level 3, level 4 is dropped and level 3 is kept.
                if (null == mMessageSink && pLevel != - 1 && pLevel > mCurrentLogLevel)
                    return;

                string tMessage = pType;
                if (null != pParamList && pParamList.Length > 0)
                    tMessage = Utilities.FormatWith(pType, pParamList);

                TextBuilder tLogMessage = new TextBuilder();
                // The timestamp is local time with milliseconds and UTC offset, and is added only
                // when no listener is set.
                if (pDate && null == mMessageSink)
                {
                    // Write the current timestamp
                    string tTime = System.DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
                    // Keep any leading tabs, linefeeds, or carriage returns ahead of the timestamp.
                    int i = 0;
                    for (; i < tMessage.Length; i++)
                    {
                        char tNext = tMessage[i];
                        if (tNext == '\r' || tNext == '\n' || tNext == '\t')
                            tLogMessage.TO(tNext);
                        else
                            break;
                    }
                    tLogMessage.TO(tTime).TO("\t").TO(pLevel).TO("\t").TO(StringUtil.u(tMessage, i));
                }
                else
                {
                    tLogMessage.TO(tMessage);
                }

                if (null != mMessageSink)
                {
                    mMessageSink.SetTimeout(tLogMessage.ToString(), pLevel);
                }

                if (!mIsSinkEvent)
                {
                    // At most 25000 lines wait in the buffer, and any further lines are only
                    // counted. When there is room again, a notice with that count is logged first,
                    // at the same level. The counter is zeroed before that call, so the nested
                    // WriteEntry does not recurse again.
                    if (mLogBuffer.GetCount() < 25000)
                    {
                        if (mLogMessageDrops > 0)
                        {
                            string tDropped = "Dropped " + mLogMessageDrops + " messages due to exceeding the maximum log messages size.";
                            mLogMessageDrops = 0;
                            LogMessage(pLevel, tDropped);
                        }
                        Enqueue(tLogMessage.ToString());
                    }
                    else
                    {
                        mLogMessageDrops++;
                    }
                }
            }
        }


        /// <summary> Tells the file writer to stop once its buffer is written. </summary>
        private void StopSink()
        {
            if (null != mSinkFile)
            {
                // Taken under the buffer lock, the same lock the writer holds when it checks its
                // stop flag after each batch.
                lock (mLogBuffer)
                {
                    mSinkFile.Stop();
                }
            }
        }


        private void Enqueue(string pMessage)
        {
            // Adding, starting and pulsing happen under one lock, so a writer in Monitor.Wait on
            // the buffer wakes with the new line already present.
            lock (mLogBuffer)
            {
                mLogBuffer.Add(pMessage);
                StartSink();
                Notify(mLogBuffer);
            }
        }


        private void StartSink()
        {
            // Each channel reuses one LogFileWriter and replaces only the thread once it has
            // ended, for example after the writer has seen two seconds without input.
            if (null == mSinkFile)
            {
                mSinkFile = new LogFileWriter(mFilename, mMaximumLogFileSize, mLogBuffer);
            }

            if (null == mSinkSnapshotThread || !mSinkSnapshotThread.IsAlive)
            {
                this.mSinkSnapshotThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.mSinkFile.Run));
                this.mSinkSnapshotThread.Start();
            }
        }


        public void WaitForWorker()
        {
            // Spins until the writer thread ends, and returns at once if no thread was ever
            // started.
            if (this.mSinkSnapshotThread != null)
            {
                while (this.mSinkSnapshotThread.IsAlive == true)
                {
                }
            }
        }


        private static void Notify(Object pBuf)
        {
            // Monitor.PulseAll requires the caller to hold the lock on pBuf, which Enqueue does.
            System.Threading.Monitor.PulseAll(pBuf);
        }


        /// <summary> Delete from the global list so this file can be opened once again.
        /// </summary>
        public static void Release(string pLogKey)
        {
            lock (mLogFiles)
            {
                // The key must match the registry's upper-cased form, as GetKey returns it; other
                // spellings find nothing.
                if (!Utilities.IsNullOrEmpty(pLogKey) && mLogFiles.ContainsKey(pLogKey))
                {
                    LogChannel tLog = (LogChannel)mLogFiles.GetValue(pLogKey);
                    tLog.mReferenceCount--;

                    // The last release stops the writer, waits for its thread and removes the
                    // entry, all under the registry lock. Other Acquire, Find and Release calls
                    // wait meanwhile, and a later Acquire gets a fresh channel.
                    if (tLog != null && tLog.mReferenceCount == 0)
                    {
                        tLog.StopSink();
                        tLog.WaitForWorker();

                        if (mLogFiles.ContainsKey(pLogKey))
                            mLogFiles.TakeValue(pLogKey);
                    }
                }
            }
        }


        /// <summary>
        /// Shared by all channels; its lock guards lookups, reference counts and removal.
        /// </summary>
        private static ExtraInfoMap mLogFiles = new ExtraInfoMap();
        private ObjectList mLogBuffer;
        private string mKey;
        private string mFilename;
        /// <summary>
        /// Lines refused while the buffer was full, reported and reset by the next accepted entry.
        /// </summary>
        private long mLogMessageDrops = 0;
        private int mCurrentLogLevel;
        /// <summary>
        /// Raised by Acquire and lowered by Release; zero triggers shutdown and removal.
        /// </summary>
        private int mReferenceCount;
        private long mMaximumLogFileSize;
        private LogFileWriter mSinkFile;
        private System.Threading.Thread mSinkSnapshotThread;
        private IDelayPolicy mMessageSink;
        private bool mIsSinkEvent;
    }
}

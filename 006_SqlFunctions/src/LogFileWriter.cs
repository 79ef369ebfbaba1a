/*
 * Drains a shared list of log lines to a UTF-8 file on a background thread that runs Run. Each
 * pass copies and empties the buffer under its lock, then writes the copy outside it. A flush
 * happens at the end of each batch or after 512000 bytes, and the file is rolled over to a backup
 * when it reaches its size limit. When the buffer is empty the thread waits up to 100 ms for a
 * pulse. It ends after two seconds with no input, or one pass after Stop, and always closes the
 * file on the way out.
 */
using System;
using System.IO;



namespace SqlFunctions
{
    /// <summary> Writes buffered log lines to a file on a background thread and rolls the
    /// file over when it reaches its maximum size.
    /// </summary>
    internal sealed class LogFileWriter
    {
        private ObjectList mBuffer;
        private string mFilename;
        /// <summary>
        /// Size limit given by the channel; zero or less turns rollover off, and mSinkRollMaxBuffer
        /// compares it directly with byte counts.
        /// </summary>
        private long mMaxFileSizeKB;
        /// <summary>
        /// File size as last read from disk, refreshed on open, flush and close.
        /// </summary>
        private long mMaxFileSizeBytes;
        /// <summary>
        /// UTF-8 bytes written since the last flush.
        /// </summary>
        private long mMaxFileBytesWritten;
        /// <summary>
        /// Set by Stop, and also set when Run finishes or finds no file name.
        /// </summary>
        private bool mContinueSink;
        private TextWriter mWriter = null;

        public LogFileWriter(string pFilename, long pMaxFileSizeKB, ObjectList pBuffer)
        {
            this.mFilename = pFilename;
            mMaxFileSizeKB = pMaxFileSizeKB;
            mBuffer = pBuffer;
            mMaxFileSizeBytes = 0;
            mMaxFileBytesWritten = 0;
            mContinueSink = false;
        }

        public void Run()
        {
            mContinueSink = false;

            // With no file name, Run returns at once and marks itself stopped.
            if (Utilities.IsNullOrEmpty(this.mFilename))
            {
                mContinueSink = true;
            }
            else
            {
                try
                {
                    mLogFileSink();
                    bool canExit = false;
                    long tTimeCheck = reset() + 2000;

                    while (true)
                    {
                        // A stop seen at the start of a pass takes effect only after that pass
                        // writes its batch, so lines queued before Stop are still written.
                        if (mContinueSink)
                        {
                            canExit = true;
                        }

                        ObjectList tBuffer;
                        lock (mBuffer)
                        {
                            // The copy lets file writes happen outside the buffer lock, so Enqueue
                            // is not blocked during disk I/O.
                            tBuffer = (ObjectList) mBuffer.Clone();
                            mBuffer.Clear();
                        }

                        // Exit for idleness needs both an empty batch and a passed deadline: lines
                        // at time 0 set the deadline to 2000 ms, and the first empty pass after
                        // that ends the loop.
                        int tBufferedSize = tBuffer.GetCount();

                        // Leave once nothing has arrived for a while
                        if (reset() > tTimeCheck && tBufferedSize == 0)
                        {
                            break;
                        }

                        // Only the last line of each batch requests a flush.
                        for (int i = 0; i < tBufferedSize; i++)
                        {
                            // write from local copy
                            mLogFileWrite((string)tBuffer.PeekAt(i), i == tBufferedSize - 1);
                        }

                        lock (mBuffer)
                        {
                            if (mContinueSink && canExit)
                            {
                                break;
                            }
                            else if (tBufferedSize == 0)
                            {
                                // Monitor.Wait releases the buffer lock for up to 100 ms, or until
                                // Enqueue pulses it.
                                pause(mBuffer, 100);
                            }
                            else
                            {
                                // A non-empty batch moves the idle deadline two seconds ahead.
                                tTimeCheck = reset() + 2000;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    try
                    {
                        // Reached after the loop ends or any exception; the file is closed and the
                        // writer marked stopped.
                        mLogFileClose();
                        mContinueSink = true;
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        public void Stop()
        {
            mContinueSink = true;
        }


        /// <summary> opens the actual file for logging. </summary>
        private void mLogFileSink()
        {
            // The lock is static, so all writers in the process serialize their file operations on
            // it.
            lock (mSinkFileLock)
            {
                if (null == mWriter)
                {
                    // Opens file in append mode by the TextWriter
                    mWriter = new StreamWriter(this.mFilename, true, System.Text.Encoding.UTF8);
                    // The existing size of the appended file is the starting point for rollover
                    // checks.
                    mMaxFileSizeBytes = new FileHandle(this.mFilename).GetSize();
                    mMaxFileBytesWritten = 0;
                }
            }
        }


        private void mLogFileWrite(string pMessage, bool pFlush)
        {
            lock (mSinkFileLock)
            {
                if (null != mWriter && null != pMessage)
                {
                    // Rollover is checked before each line, so one line can carry the file past
                    // the limit and the next line goes to a fresh file.
                    mSinkRollMaxBuffer();
                    mWriter.WriteLine(pMessage);

                    mMaxFileBytesWritten += Utilities.GetUtf8Bytes(pMessage).Length;
                    // After a flush the on-disk size is reread and the counter zeroed, so the same
                    // bytes are not counted twice.
                    if (pFlush || mMaxFileBytesWritten > 512000)
                    {
                        this.mWriter.Flush();
                        mMaxFileBytesWritten = 0;
                        mMaxFileSizeBytes = new FileHandle(this.mFilename).GetSize();
                    }
                }
            }
        }


        private void mLogFileClose()
        {
            lock (mSinkFileLock)
            {
                if (null != mWriter)
                    mWriter.Close();

                mMaxFileSizeBytes = new FileHandle(this.mFilename).GetSize();
                mMaxFileBytesWritten = 0;
                this.mWriter = null;
            }
        }


        /// <summary> Rolls the log file over if necessary.
        /// Precondition: Must hold monitor on mSinkFileLock.
        /// </summary>
        private void mSinkRollMaxBuffer()
        {
            if (mMaxFileSizeKB <= 0)
                return;

            // With a limit of 1000, 900 bytes on disk and 150 written since the last flush, 1050
            // >= 1000, so the file is closed, backed up and reopened with its size reread.
            if (mMaxFileBytesWritten + mMaxFileSizeBytes >= mMaxFileSizeKB)
            {
                mLogFileClose();
                Utilities.BackupFile(this.mFilename);
                mLogFileSink();
            }
        }


        /// <summary> This method will TimeOut automatically after the specified timeout. </summary>
        private static void pause(object pBuffer, int pTimeout)
        {
            // Must be called with the lock on pBuffer held, as Run does.
            System.Threading.Monitor.Wait(pBuffer, pTimeout);
        }


        private static long reset()
        {
            // Divides by 10000 ticks per millisecond; only differences between results are used,
            // as deadlines.
            long milli = (System.DateTime.Now.Ticks - 621355968000000000L) / 10000;
            return milli;
        }


        private static object mSinkFileLock = new object();
    }
}

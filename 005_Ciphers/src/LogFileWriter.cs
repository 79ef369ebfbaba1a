/*
 * Drains a shared queue of log lines into a file on a background thread, appending in UTF-8. Run
 * copies the queue under its lock, clears it, and writes the lines outside the lock, flushing
 * after the last one. When the queue was empty, it waits up to 100 ms for a Pulse. The loop ends
 * after 2000 ms with nothing queued, or after one full drain following Stop, and the writer is
 * then closed.
 */
using System;
using System.IO;
using System.Threading;

namespace Ciphers {
  internal sealed class LogFileWriter {
    private const int MAX_SCHUNK = 2000;
    private const int MAX_LOG_SIZE = 512000;

    private ObjectList m_stringSink;
    private String m_strFile;
    private long m_lMaxLogSize;
    private long m_lFileSize;
    private long m_lBytesWritten;
    private StreamWriter m_sw;
    private bool m_bFinished;

    public LogFileWriter(string filepath, long lMaxLogSize, ObjectList sl) {
      m_sw = null;
      m_strFile = filepath;
      m_lMaxLogSize = lMaxLogSize;
      m_stringSink = sl;
      m_lFileSize = 0;
      m_lBytesWritten = 0;
      m_bFinished = false;
    }

    public void Run() {
      m_bFinished = false;

      if (ExpressionEvaluator.IsNullOrEmpty(m_strFile)) {
        m_bFinished = true;
        return;
      }

      try {
        OpenWriter();
        bool bQuited = false;
        // Idle deadline in milliseconds, pushed forward each time a batch is written.
        long lTime = Now() + MAX_SCHUNK;

        while (true) {
          // bQuited is set only at the start of a pass, so after Stop the queue is drained once
          // more before the return below.
          if (m_bFinished == true) {
            bQuited = true;
          }

          ObjectList sl;

          lock (m_stringSink) {
            sl = (ObjectList)m_stringSink.Clone();
            m_stringSink.Clear();
          }

          int iSize = sl.GetCount();
          if (Now() > lTime && iSize == 0)
            break;

          for (int i = 0; i < iSize; i++) {
            String output = (String)sl.Get(i);

            WriteMessage(output, i == iSize - 1);
          }

          lock (m_stringSink) {
            if (m_bFinished == true && bQuited) return;

            if (iSize == 0) {
              // Monitor.Wait needs this lock held; it releases the lock while waiting so Output
              // can add lines.
              WaitForSignal(m_stringSink, 100);
            } else {
              lTime = Now() + MAX_SCHUNK;
            }
          }
        }
      } catch (Exception) {
      } finally {
        try {
          CloseWriter();

          m_bFinished = true;
        } catch (Exception) { }
      }
    }

    public void Stop() {
      m_bFinished = true;
    }

    public bool IsStopped() {
      return m_bFinished;
    }

    private void OpenWriter() {
      // m_static is shared by all instances, so only one writer opens, writes or closes a file at
      // a time.
      lock (m_static) {
        if (m_sw == null) {
          m_sw = new StreamWriter(m_strFile, true, System.Text.Encoding.UTF8);
          m_lFileSize = new Asn1Codec.FileItem(m_strFile).Size;
          m_lBytesWritten = 0;
        }
      }
    }

    private void WriteMessage(String msg, bool flushIn) {
      lock (m_static) {
        if (m_sw != null && msg != null) {
          CheckFileSize();

          m_sw.WriteLine(msg);

          m_lBytesWritten += ExpressionEvaluator.ToBytes(msg).Length;

          // Flushes at the end of each batch or after more than 512000 unflushed bytes, then
          // reloads the file size so size tracking restarts from disk.
          bool flush = flushIn || m_lBytesWritten > MAX_LOG_SIZE;

          if (flush) {
            m_sw.Flush();
            m_lBytesWritten = 0;
            m_lFileSize = new Asn1Codec.FileItem(m_strFile).Size;
          }
        }
      }
    }

    private void CloseWriter() {
      lock (m_static) {
        if (m_sw != null) {
          m_sw.Close();
        }

        m_lFileSize = new Asn1Codec.FileItem(m_strFile).Size;
        m_lBytesWritten = 0;
        m_sw = null;
      }
    }

    private void CheckFileSize() {
      if (m_lMaxLogSize <= 0) return;

      // The on-disk size plus the unflushed bytes estimates the file size. At the limit the file
      // is deleted and reopened empty, so earlier lines are lost; a limit of zero or less turns
      // this off.
      if ((m_lBytesWritten + m_lFileSize) >= m_lMaxLogSize) {
        CloseWriter();

        ExpressionEvaluator.DeleteFile(m_strFile);

        OpenWriter();
      }
    }

    // Util functions
    private static void WaitForSignal(object o, int iTimeout) {
      Monitor.Wait(o, iTimeout);
    }

    private static long Now() {
      // Milliseconds since the Unix epoch; only differences between calls are used.
      return (DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000;
    }

    private static object m_static = new Object();
  }
}

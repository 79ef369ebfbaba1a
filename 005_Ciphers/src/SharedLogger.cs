/*
 * Keeps one logger per log file path, shared and reference-counted across callers through a static
 * table. Acquire and Find look loggers up by the upper-cased normalized path, and Release drops a
 * reference and shuts the logger down at zero. Emit filters and formats a message and hands it to
 * an optional ILogSink. It then queues the message on a list that a LogFileWriter drains on its
 * own thread, which Output starts on demand and restarts after it has exited.
 */
using System;
using System.Threading;

namespace Ciphers {
  internal class SharedLogger {
    public const string SinkEventPrefix = "SINKEVENT://";
    private const int MaxQueuedMessages = 25000;
    private const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzzz";

    private int m_iLevel;
    private LogFileWriter m_lTh;
    private Thread m_th;
    private ObjectList m_stringSink;
    private string m_name;
    private string m_filepath;
    private long m_lDroppedMessages = 0;
    private long m_lMaxLogSize = 0;
    private int m_iReferences = 0;
    private bool m_bSinkEvent;
    private ILogSink m_listener;

    private SharedLogger(string name, string filepath) {
      m_lDroppedMessages = 0;
      m_stringSink = new ObjectList();
      m_name = name;
      m_filepath = filepath;
      m_iLevel = 0;
      m_lMaxLogSize = 0;
      m_iReferences = 0;
      m_lTh = null;
      this.m_th = null;
      m_bSinkEvent = filepath != null && filepath.ToUpper().StartsWith(SinkEventPrefix);
    }

    public void SetListener(ILogSink listener) {
      m_listener = listener;
    }

    public string GetName() {
      return m_name;
    }

    public string GetPath() {
      return m_filepath;
    }

    public int GetPriority() {
      return m_iLevel;
    }

    // Log methods
    public void Write(int iLevel, string msg) {
      Emit(iLevel, msg, null, true);
    }

    public void WriteArgs(int iLevel, string msg, string[] saArgs) {
      Emit(iLevel, msg, saArgs, true);
    }

    public void Emit(int iLevel, string msg, string[] saArgs, bool bAddDateInfo) {
      if (ExpressionEvaluator.IsNullOrEmpty(m_filepath) || msg == null) {
        return;
      }

      // Messages above the logger's level are dropped unless a listener is set; level -1 always
      // passes.
      if (m_listener == null && iLevel != -1 && iLevel > m_iLevel) {
        return;
      }

      String outMsg = msg;
      if (saArgs != null && saArgs.Length > 0)
        outMsg = ExpressionEvaluator.FormatMessage(msg, saArgs);

      TextBuilder stringList = new TextBuilder();
      // Leading CR, LF and tab characters are kept in front of the timestamp, so "\nhello" at
      // level 2 becomes a newline followed by the timestamp, a tab, 2, a tab and hello. With a
      // listener, the message is passed without this prefix.
      if (bAddDateInfo && m_listener == null) {
        DateTime timestamp = DateTime.Now.ToUniversalTime();
        string formatted = timestamp.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture);

        int i = 0;
        for (; i < outMsg.Length; i++) {
          char ch = outMsg[i];

          if (ch == '\r' || ch == '\n' || ch == '\t')
            stringList.AppendChar(ch);
          else
            break;
        }

        stringList.AppendString(formatted).AppendString("\t").AppendObject(iLevel).AppendString("\t").AppendString((i > 0 ? outMsg.Substring(i) : outMsg));
      } else {
        stringList.AppendString(outMsg);
      }

      if (m_listener != null) {
        m_listener.Write(stringList.ToString(), iLevel);
      }

      if (!m_bSinkEvent) {
        // The queue is capped at 25000 lines; overflow is only counted, and the count is written
        // as a note ahead of the next line that fits. The counter is reset before Write so the
        // note does not count itself.
        if (m_stringSink.GetCount() >= MaxQueuedMessages) {
          m_lDroppedMessages++;
        } else {
          if (m_lDroppedMessages > 0) {
            String msgDropped = "Dropped " + m_lDroppedMessages + " messages due to exceeding the maximum log messages size.";
            m_lDroppedMessages = 0;

            this.Write(iLevel, msgDropped);
          }

          Output(stringList.ToString());
        }
      }
    }

    public bool IsIdle() {
      lock (m_stringSink) {
        // Idle means nothing is queued and there is either no writer or a writer that has stopped.
        bool bWritten = m_stringSink == null || m_lTh == null || m_lTh.IsStopped();

        return m_stringSink.GetCount() == 0 && bWritten;
      }
    }

    public void WaitForWorker() {
      if (this.m_th != null) {
        // Spins without sleeping until the writer thread exits, which happens after Stop or after
        // 2000 ms without messages.
        while (this.m_th.IsAlive) {
        }
      }
    }

    private void StopWriter() {
      if (m_lTh != null) {
        lock (m_stringSink) {
          m_lTh.Stop();
        }
      }
    }

    private void Output(string msg) {
      lock (m_stringSink) {
        m_stringSink.Add(msg);

        SetupBackgroundThread();

        // Pulse needs the lock held; it wakes the writer if it is waiting for lines.
        Signal(m_stringSink);
      }
    }

    private void SetupBackgroundThread() {
      if (m_lTh == null) m_lTh = new LogFileWriter(m_filepath, m_lMaxLogSize, m_stringSink);

      // The same LogFileWriter is reused, and a new thread runs it whenever the previous one has
      // exited, for example after the idle timeout.
      if (this.m_th == null || !this.m_th.IsAlive) {
        this.m_th = new Thread(new ThreadStart(m_lTh.Run));
        this.m_th.Start();
      }
    }

    private static void Signal(object o) {
      Monitor.Pulse(o);
    }

    // static

    private static ArgumentTable s_loggers = new ArgumentTable();

    public static SharedLogger Acquire(string filepath, int iLevel, string maxLogSize) {
      lock (s_loggers) {
        SharedLogger logger = null;
        string path = filepath;

        // Null and sink-event paths, matched case-sensitively here, keep their form; all other
        // paths are normalized.
        if (!(path == null || path.StartsWith(SinkEventPrefix))) {
          path = new Asn1Codec.FileItem(filepath).GetPathOrDefault();
        }

        if (path != null && path.Length > 0) {
          // Upper-casing makes paths that differ only in case share one logger.
          string key = path.ToUpper();

          if (s_loggers.Contains(key)) {
            logger = (SharedLogger)s_loggers[key];
            int iNewLevel = logger.m_iReferences + 1;
            logger.m_iReferences = iNewLevel;

            // A shared logger keeps the most verbose level any caller asked for.
            if (iLevel > logger.m_iLevel) {
              logger.m_iLevel = iLevel;
            }
          } else {
            logger = new SharedLogger(key, path);
            logger.m_iLevel = iLevel;
            logger.m_lMaxLogSize = ExpressionEvaluator.ParseSize(maxLogSize);
            logger.m_iReferences = 1;
            s_loggers.Add(key, logger);
          }
        }

        return logger;
      }
    }

    public static SharedLogger Find(string filepath) {
      lock (s_loggers) {
        SharedLogger logger = null;
        string path = filepath;

        if (!(path == null || path.StartsWith(SinkEventPrefix))) {
          path = new Asn1Codec.FileItem(filepath).GetPathOrDefault();
        }

        if (path != null && path.Length > 0) {
          string key = path.ToUpper();

          if (s_loggers.Contains(key)) {
            logger = (SharedLogger)s_loggers[key];
          } else {
            // An unknown path yields a new logger that is not registered, with level 0 and no
            // references.
            logger = new SharedLogger(key, path);
          }
        }

        return logger;
      }
    }

    public static void Release(string filepath) {
      lock (s_loggers) {
        // The argument is used as the key unchanged, so it must be the upper-cased normalized
        // form, as GetName returns it.
        if (!ExpressionEvaluator.IsNullOrEmpty(filepath) && s_loggers.Contains(filepath)) {
          SharedLogger l = (SharedLogger)s_loggers[filepath];
          int iNewLevel = l.m_iReferences - 1;
          l.m_iReferences = iNewLevel;

          // Shut down the logger, and remove it so the log file can be reopened if necessary.
          if (l != null && l.m_iReferences == 0) {
            l.StopWriter();
            // Waits for the writer thread to finish its final drain while still holding the table
            // lock.
            l.WaitForWorker();

            if (s_loggers.Contains(filepath)) {
              s_loggers.Remove(filepath);
            }
          }
        }
      }
    }
  }
}

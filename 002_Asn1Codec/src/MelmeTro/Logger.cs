/*
 * Keeps one Logger per log destination in a static table with reference counts, and hands
 * formatted messages to a LogWriter running on its own thread. GetLogger resolves the URI, takes
 * the table key from ResultColumn.F, and creates or reuses the entry; FreeLogger releases it and,
 * at the last release, stops the writer and waits for its thread. Log filters by level, adds a
 * timestamp, passes the text to an optional ILogSource sink and otherwise appends it to
 * m_alLogEntryRecords, which LogWriter.Run empties under the same lock.
 */
namespace MelmeTro {

using System;
using kwo170n;
using System.Threading; 
using System.Collections; 
using System.Text;

internal class Logger 
{
	public const string LogEventSinkUriPrefix = "SINKEVENT://";
	private const string LogDateFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzzz";

	#region Constructors


	private Logger(string sCategory, string sUri)
	{
		m_lDroppedLogCount = 0L;
		m_alLogEntryRecords = new ArrayList();
		m_sCategory = sCategory;
		m_sUri = sUri;
		m_nLogLevel = 0;
		m_nRefCount = 0;
		m_lLogFileMaxSize = 0L;
		m_oLogWriter = null;
		m_oLoggerThread = null;
		// When true, Log stops after the sink step, so nothing is queued for the file writer.
		m_bSinkLogEvents = (null != sUri) && Fwa.K<string, string>(ResultColumn.F<string>(sUri, 270, 'ĳ'), LogEventSinkUriPrefix, 'Ǉ', 388);
	} 

	#endregion


	#region Instance methods

	public void SetLogEventSink(Asn1Codec.ILogSource iLogEventSink)
	{
		this.m_iLogEventSink = iLogEventSink;
	} 

	public string GetCategory()
	{
		return m_sCategory;
	}

	public string GetUri()
	{
		return m_sUri;
	}

	public int GetLogLevel()
	{
		return m_nLogLevel;
	} 

	/// <summary>
	/// Each call for an existing key adds one reference and can only raise the level: an entry at
	/// level 2 moves to 5 for a request of 5 but stays at 2 for a request of 1. A new entry starts
	/// with one reference and the size limit from ParseByteSize(sLogFileExtension); a null or empty
	/// resolved URI returns null.
	/// </summary>
	public static MelmeTro.Logger GetLogger(string sUri, int nLogLevel, string sLogFileExtension)
	{
		MelmeTro.Logger oLogger = null;
		lock (Logger.m_types)
		{
			string sUri2 = sUri;
			if (!(sUri == null || Fwa.K<string, string>(sUri, LogEventSinkUriPrefix, '̩', 874)))
			{
				sUri2 = new Asn1Codec.FileItem(sUri).GetPathOrDefault();
			}
			if (sUri2 != null && sUri2.Length > 0)
			{
				string text = ResultColumn.F<string>(sUri2, 498, 'Ǐ');
				if (Logger.m_types.Contains(text))
				{
					oLogger = (MelmeTro.Logger)Logger.m_types[text];
					MelmeTro.Logger logger = oLogger;
					int nRefCount = logger.m_nRefCount + 1;
					logger.m_nRefCount = nRefCount;
					if (nLogLevel > oLogger.m_nLogLevel)
					{
						oLogger.m_nLogLevel = nLogLevel;
					}
				}
				else
				{
					oLogger = new MelmeTro.Logger(text, sUri2);
					oLogger.m_nLogLevel = nLogLevel;
					oLogger.m_lLogFileMaxSize = SqlFunctions.Utilities.ParseByteSize(sLogFileExtension);
					oLogger.m_nRefCount = 1;
					Logger.m_types[text] = oLogger;
				}
			}
		}
		return oLogger;
	}

	/// <summary>
	/// Unlike the overload above, this one neither counts a reference nor stores a new logger in
	/// m_types, so an unknown key yields a fresh logger with level 0 and a size limit of 0 on each
	/// call.
	/// </summary>
	public static MelmeTro.Logger GetLogger(string sUri)
	{
		MelmeTro.Logger oLogger = null;
		lock (Logger.m_types)
		{
			string sUri2 = sUri;
			if (!(sUri == null || Fwa.K<string, string>(sUri, LogEventSinkUriPrefix, 'p', 51)))
			{
				sUri2 = new Asn1Codec.FileItem(sUri).GetPathOrDefault();
			}
			if (sUri2 != null && sUri2.Length > 0)
			{
				string text = ResultColumn.F<string>(sUri2, 506, 'Ǉ');
				if (Logger.m_types.Contains(text))
				{
					oLogger = (MelmeTro.Logger)Logger.m_types[text];
				}
				else
				{
					oLogger = new MelmeTro.Logger(text, sUri2);
				}
			}
		}
		return oLogger;
	}

	public static void FreeLogger(string sCategory)
	{
		lock (Logger.m_types)
		{
			if (!StringTools.jd(sCategory) && Logger.m_types.Contains(sCategory))
			{
				MelmeTro.Logger logger = (MelmeTro.Logger)Logger.m_types[sCategory];
				MelmeTro.Logger logger2 = logger;
				int nRefCount = logger2.m_nRefCount - 1;
				logger2.m_nRefCount = nRefCount;
				// At zero references the writer is stopped and its thread joined while m_types
				// stays locked, so other GetLogger and FreeLogger calls wait until the writer
				// thread ends.
				if (logger != null && logger.m_nRefCount == 0)
				{
					logger.StopLogWriter();
					logger.WaitWriterThreadStop();
					if (Logger.m_types.Contains(sCategory))
					{
						Logger.m_types.Remove(sCategory);
					}
				}
			}
		}
	}

	public void WaitWriterThreadStop()
	{
		if (m_oLoggerThread != null)
		{
			while (!m_oLoggerThread.Join(1000))
			{
			}
		}
	} 

	// Overloaded methods to log errors

	public void Info(int nLogLevel, string sMessage)
	{
		this.Log(nLogLevel, sMessage, (string[])null, true);
	}

	public void Info(int nLogLevel, string sMessage, string[] sArgs)
	{
		this.Log(nLogLevel, sMessage, sArgs, true);
	}

	public void Log(int nLogLevel, string sMessage, string[] sArgs, bool bAppendDate)
	{
		if (StringTools.jd(m_sUri) || null == sMessage)
		{
			return;
		}
		// Without a sink, level -1 always passes and other messages need a level no higher than
		// m_nLogLevel (for a level 3 logger, 3 passes and 4 is dropped); with a sink, every level
		// passes.
		if (m_iLogEventSink == null && nLogLevel != -1 && nLogLevel > m_nLogLevel)
		{
			return;
		}
		string sMessage2 = sMessage;
		if (sArgs != null && sArgs.Length > 0)
		{
			sMessage2 = Asn1Codec.StringUtil.FM(sMessage, sArgs);
		}
		StringBuilder sbData = new StringBuilder();
		if (bAppendDate && null == m_iLogEventSink)
		{
			string text = DateTime.Now.ToString(LogDateFormat);
			int i;
			// Leading \r, \n and \t characters stay in front of the timestamp: for "\n\tDone" at
			// level 2, the line is "\n\t", the date, a tab, 2, a tab, then Ek.n(sMessage2, 2).
			for (i = 0; i < sMessage2.Length; i++)
			{
				char c = sMessage2[i];
				if (c != '\r' && c != '\n' && c != '\t')
				{
					break;
				}
				sbData.Append(c);
			}
			sbData.Append(text).Append("\t").Append(nLogLevel).Append("\t").Append(Ek.n(sMessage2, i));
		}
		else
		{
			sbData.Append(sMessage2);
		}
		if (m_iLogEventSink != null)
		{
			m_iLogEventSink.Log(sbData.ToString(), nLogLevel);
		}
		if (m_bSinkLogEvents)
		{
			return;
		}
		// The cap is checked against the live count without taking the list's lock; messages over
		// the cap are only counted.
		if (m_alLogEntryRecords.Count >= MaxLogQueueRecords)
		{
			m_lDroppedLogCount += 1L;
			return;
		}
		if (m_lDroppedLogCount > 0)
		{
			string sMessage3 = "Dropped " + m_lDroppedLogCount + " messages due to exceeding the maximum log messages size.";
			// Reset before Info, which calls Log again, so that call does not report the same
			// dropped count a second time.
			m_lDroppedLogCount = 0L;
			Info(nLogLevel, sMessage3);
		}
		AddLogEntryRecord(sbData.ToString());
	}

	public bool IsLogWriterDone()
	{
		lock (m_alLogEntryRecords)
		{
			bool flag = m_alLogEntryRecords == null || m_oLogWriter == null || m_oLogWriter.IsDone();
			return m_alLogEntryRecords.Count == 0 && flag;
		}
	} 

	private void StopLogWriter()
	{
		if (m_oLogWriter != null)
		{
			lock (m_alLogEntryRecords)
			{
				m_oLogWriter.Shutdown();
			}
		}
	}

	private void StartLogWriter()
	{
		if (m_oLogWriter == null)
		{
			m_oLogWriter = new MelmeTro.LogWriter(m_sUri, m_lLogFileMaxSize, m_alLogEntryRecords);
		}
		// LogWriter.Run returns after about two seconds without records, so a later message starts
		// a new thread on the same LogWriter.
		if (m_oLoggerThread == null || !m_oLoggerThread.IsAlive)
		{
			m_oLoggerThread = new Thread(m_oLogWriter.Run);
            m_oLoggerThread.Start();
		}
	} 

	private void AddLogEntryRecord(string item)
	{
		lock (m_alLogEntryRecords)
		{
			ArrayList alLogEntryRecords = m_alLogEntryRecords;
			alLogEntryRecords.Add(item);
			StartLogWriter();
			// Monitor.PulseAll requires holding the list's monitor, which the surrounding lock
			// provides; the pulse wakes LogWriter.Run from its Monitor.Wait.
			FlushLoggerQueue(m_alLogEntryRecords);
		}
	}

	private static void FlushLoggerQueue(object oLogEntryRecords)
	{
		Monitor.PulseAll(oLogEntryRecords);
	}

	#endregion


	#region Fields

	private ArrayList m_alLogEntryRecords;
	private int m_nRefCount;
	private string m_sCategory;
	private string m_sUri;
	private int m_nLogLevel;
	private long m_lLogFileMaxSize;
	private long m_lDroppedLogCount;

	private Thread m_oLoggerThread;
	private LogWriter m_oLogWriter;
    private Asn1Codec.ILogSource m_iLogEventSink;
    private bool m_bSinkLogEvents;

	private static Hashtable m_types = new Hashtable();
	private const int MaxLogQueueRecords = 25000;

	#endregion
} 
}

namespace MelmeTro { 

using System;
using kwo170n;
using System.IO; 
using System.Text;
using System.Threading; 
using System.Collections;

  /// <summary>
  /// This runs on its own thread and drains a queue it shares with Logger. The queue object is also
  /// the monitor both sides lock and pulse.
  /// </summary>
  internal sealed class LogWriter 
  {

  #region Constructors

	
	public LogWriter(string sUri, long lLogFileMaxSize, ArrayList alLogQueue)
	{
		m_tWriter = null;
		m_sUri = sUri;
		m_lLogFileMaxSize = lLogFileMaxSize;
		m_alLogQueue = alLogQueue;
		m_lLogFileBaseSize = 0L;
		m_lCurrentLogFileSize = 0L;
		m_bAbortThread = false;
	} 
	
	#endregion


	#region  Instance methods

	// Main thread processing method

	public void Run()
	{
		this.m_bAbortThread = false;
		if (StringTools.jd(m_sUri))
		{
			m_bAbortThread = true;
			return;
		}
		try
		{
			OpenFile();
			bool bRunLoop = false;
            // Idle deadline: the loop ends once 2000 ms pass with no records. Each non-empty batch
            // pushes the deadline forward.
            long num = GetCurrentTimeMillies() + c_dwFFLUSH_INTERVAL_RECORDS; // stop after 2 sec without records

			while (true)
			{
				// After shutdown is requested, one more pass drains whatever is still queued
				// before the return under the lock below.
				if (m_bAbortThread)
				{
					bRunLoop = true;
				}
                ArrayList alRecords;
                lock (m_alLogQueue)
                {
                    // The batch is copied and the queue cleared under the lock, so file writes
                    // happen without blocking callers of Log.
                    alRecords = (ArrayList)m_alLogQueue.Clone();
                    m_alLogQueue.Clear();
                }
                int num2 = alRecords.Count;
                if (GetCurrentTimeMillies() > num && num2 == 0)
				{
					break;
				}
				for (int index = 0; index < num2; index++)
				{
                    // Only the last record of a batch requests a flush.
                    WriteLine((string)alRecords[index], index == num2 - 1);
                }
				lock (m_alLogQueue)
				{
					if (m_bAbortThread && bRunLoop)
					{
						return;
					}
					if (num2 == 0)
					{
						// A pulse from AddLogEntryRecord ends the wait early. Otherwise the loop
						// polls every 100 ms.
						WaitForRecords(m_alLogQueue, 100);
					}
					else
					{
						num = GetCurrentTimeMillies() + c_dwFFLUSH_INTERVAL_RECORDS;
					}
				}
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			try
			{
				CloseFile();
				m_bAbortThread = true;
			}
			catch (Exception)
			{
			}
		}
	} 

	// Shuts down the thread by setting abort flag to "true" value
	public void Shutdown()
	{
		m_bAbortThread = true;
	}

	// Check if thread has terminated its work
	public bool IsDone()
	{
		return m_bAbortThread;
	} 
	#endregion


	#region Static utility methods

	private static void WaitForRecords(object oLogQueue, int nMillis)
	{
        Monitor.Wait(oLogQueue, nMillis);
	} 
	
	// Opens the log file for appending
	private void OpenFile()
	{
		// m_oLogFileLock is static, so all LogWriter instances serialize their file operations on
		// one lock.
		lock (m_oLogFileLock)
		{
			if (m_tWriter == null)
			{
				m_tWriter = new StreamWriter(m_sUri, true, Encoding.UTF8);
				m_lLogFileBaseSize = new Asn1Codec.FileItem(m_sUri).Size;
				m_lCurrentLogFileSize = 0L;
			}
		}
	}

	private void WriteLine(string sLogMessage, bool bFlush)
	{
		lock (m_oLogFileLock)
		{
			if (!(m_tWriter == null || sLogMessage == null))
			{
				LimitLogSize();
				m_tWriter.Write(sLogMessage);
				// This counts bytes written since the last flush. The flush below resets it and
				// re-reads the on-disk size into the base.
				m_lCurrentLogFileSize += (long)StringTools.ur(sLogMessage).Length;
				// flush at the end of a batch or once enough data is pending
				if (bFlush || m_lCurrentLogFileSize > c_dwLogFileMaxSize)
				{
					m_tWriter.Flush();
					m_lCurrentLogFileSize = 0L;
					m_lLogFileBaseSize = new Asn1Codec.FileItem(m_sUri).Size;
				}
			}
		}
	}

	private void CloseFile()
	{
		lock (m_oLogFileLock)
		{
			if (m_tWriter != null)
			{
				m_tWriter.Close();
			}
			m_lLogFileBaseSize = new Asn1Codec.FileItem(m_sUri).Size;
			m_lCurrentLogFileSize = 0L;
			this.m_tWriter = null;
		}
	}

	// Starts a new log file if the current one exceeds the allocated max size
	private void LimitLogSize()
	{
		if (m_lLogFileMaxSize <= 0L)
		{ 
		}
		else
		{
			// A max size of 0 or less disables restarting. Example: max 1,000,000, base 999,000,
			// pending 1,500 gives 1,000,500 ≥ max, so the file is closed, passed to StringTools.Q and
			// reopened.
			if (m_lCurrentLogFileSize + m_lLogFileBaseSize >= m_lLogFileMaxSize)
			{
				CloseFile();
                SqlFunctions.Utilities.BackupFile(m_sUri);
                OpenFile();
            }
		}
	} 
	
	private static long GetCurrentTimeMillies()
	{
		// 621355968000000000 is the tick count of 1970-01-01. The result is in milliseconds (10000
		// ticks each) of local time, because DateTime.Now is used. It is only compared with
		// itself, for deadlines.
		return (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
    }
	#endregion


	#region Fields

	private StreamWriter m_tWriter;
	private long m_lLogFileMaxSize;
	private long m_lLogFileBaseSize;
	private long m_lCurrentLogFileSize;
	private bool m_bAbortThread;


	ArrayList m_alLogQueue;
	string m_sUri;
	private static object m_oLogFileLock = new object();
	/// <summary>
	/// Pending-data threshold of 512,000 bytes that forces a flush mid-batch.
	/// </summary>
	private const int c_dwLogFileMaxSize = 500*1024;
	
	private const int c_dwFFLUSH_INTERVAL_RECORDS = 2000;

	#endregion
} 
}

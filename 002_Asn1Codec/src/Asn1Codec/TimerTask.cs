using System;
using System.Security.Cryptography.X509Certificates;
using System.Timers;

using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// A helper class for the [url] and the operations
	/// to manipulate (Get/Start/Stop) it.
	/// </summary>

	sealed class TimerTask
	{
		//	Internal data structure
		//	interval is millisecond in Timer
		private int    intervalMs;	//	Timer.Interval = intervalMs;
		private string sslAcceptCert;
		private string enginePath;
		private string engineConfig;
		private string url;
		private string logFile;
		private int    timeout;
		private int    runCount;

		private Timer timer;

		public string GetUrl()
		{
			return url;
		}

		public int GetIntervalMs()
		{
			return intervalMs;
		}

		public void ChangeInterval(int c)
		{
			intervalMs = c;

			if (timer == null)
				return;

			timer.Enabled = false;
			timer.Interval = intervalMs;
			timer.Enabled = true;
		}

		public string GetLogFile()
		{
			return logFile;
		}

		public void SetLogFile(string c)
		{
			logFile = c;
		}

		public int GetTimeout()
		{
			return timeout;
		}

		public void SetTimeout(int c)
		{
			timeout = c;
		}

		public string GetSslAcceptCert()
		{
			return sslAcceptCert;
		}

		public void SetSslAcceptCert(string c)
		{
			sslAcceptCert = c;
		}

		public int GetRunCount()
		{
			return runCount;
		}

		public void SetRunCount(int c)
		{
			runCount = c;
		}

		internal TimerTask(string taskUrl, string path, string config)
			: this(taskUrl, 100, 60, TimerHelper.AcceptAllCertMode, -1, path, config)
		{
		}

		internal TimerTask(string taskUrl, int interval, int taskTimeout, string certMode, int count, string path, string config)
			: this(taskUrl, interval, taskTimeout, certMode, count, null, path, config)
		{
		}

		internal TimerTask(string taskUrl, int interval, int taskTimeout, string certMode, int count, string file, string path, string config)
		{
			url = null;
			logFile = null;
			intervalMs = 60 * 1000;		//	1 minute
			timeout = 60;			//	60 seconds
			sslAcceptCert = TimerHelper.AcceptAllCertMode;
			runCount = -1;			//	forever

			enginePath = "";
			engineConfig = "";

			timer = null;

			if (TimerHelper.IsNullOrEmpty(taskUrl))
			{
				throw new MIRORELException(
					"timer", "Url should not be empty or null.");
			}

			if(interval <= 0)
			{
				throw new MIRORELException(
					"timer", "Interval should be greater than zero.");
			}
		
			if(taskTimeout <= 0)
			{
				throw new MIRORELException(
					"timer", "Timeout should be greater than zero.");
			}

			url	  = taskUrl;
			intervalMs	  = interval;
			timeout = taskTimeout;
			sslAcceptCert	  = TimerHelper.IsNullOrEmpty(certMode) ? TimerHelper.AcceptAllCertMode : certMode;
			runCount = count;
			logFile = file;
			enginePath	  = path;
			engineConfig	  = config;
		}

		public static void StartTimer(TimerTask c)
		{
			if(c == null)
				return;

			lock (c)
			{
				if (c.timer != null)
					return;

				c.timer = new Timer();
				c.timer.Interval = c.intervalMs;
				c.timer.Enabled = true;
                c.timer.Elapsed += new ElapsedEventHandler(c.OnTimerElapsed);					//	call back when time interval reaches
			}
		}

		public static void StopTimer(TimerTask c)
		{
			if(c == null)
				return;

			lock (c)
			{
				if (c.timer == null)
					return;

				c.timer.Enabled = false;
				c.timer.Dispose();
				c.timer = null;
			}
		}

		public void OnTimerElapsed(object c, ElapsedEventArgs d)
		{
			object timeElapsed;

			if (runCount == 0)
			{
				TimerHelper.RemoveTimer(url);
				return;
			}

			if (runCount > 0)
				runCount--;

			timer.Enabled = false;

			timeElapsed = "";
			try
			{	
				object scheduler = new MIRORELEngine(enginePath, engineConfig);

				(scheduler as MIRORELEngine).Call(url);

				timeElapsed = TimerHelper.GetNowTimestamp().ToString() + "  "
					+ url + "\t\tSuccess";
			}
			catch (Exception Ex)
			{
				timeElapsed = TimerHelper.GetNowTimestamp().ToString() + "  "
					+ url + "\t\t" + Ex.Message;
			}
			finally
			{
				try
				{
					if (!TimerHelper.IsNullOrEmpty(logFile))
					{
						if (!TimerHelper.IsValidRequest(logFile))							//	create path at first time
							TimerHelper.AppendToFile("\t\tDatetime\t\t\t\tUrl\t\t\tStatus", logFile);

						TimerHelper.AppendToFile((timeElapsed as string), logFile);
					}
				}
				catch(Exception)
				{
					//	ignore
				}

				timer.Enabled = true;	
			}
		}
	}
}

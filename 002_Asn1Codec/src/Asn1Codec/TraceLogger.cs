using System;

namespace Asn1Codec
{
	/// <summary>
	/// Programmatic log interface.
	/// </summary>
	public class TraceLogger
	{
		const string TimestampFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzzz";

		/// <summary>
		/// the default log file name
		/// </summary>
		public static string DefaultSource = null;

		/// <summary>
		/// the default log directory
		/// </summary>
		public static string DefaultCategory = null;

		/// <summary>
		/// the verbosity
		/// </summary>
		public static int DefaultLevel = 0;

		static object syncRoot = new object();

		internal static void Log(string connId, string logMsg, int verbosity, string logFile, string logDir, int maxVerbosity, string timeFormat)
		{
			// A maxVerbosity of -1 means the static DefaultLevel is used; messages above the limit
			// are dropped.
			var variMaxVb = maxVerbosity != -1 ? maxVerbosity : DefaultLevel;

			// An empty log file turns logging off; a null log file falls back to DefaultSource.
			if(StringUtil.IsNullOrEmpty(logFile != null ? logFile : DefaultSource))
			{
				return;
			}

			if(verbosity > variMaxVb)
			{
				return;
			}
			
			System.DateTime dt = DistinguishedNameWrapper.GetCurrentTime(0, '\0');
			String timePromo;
			timePromo = dt.ToString(TimestampFormat);
			// Tab-separated line: timestamp, verbosity, connection tag, message.
			logMsg = StringUtil.Format("{0}\t{1}\t{2}\t{3}", new String[] {timePromo, "" + verbosity, "[Connection: " + connId + "]", logMsg});

			WriteToFile(logFile != null ? logFile : DefaultSource, logMsg, logDir != null ? logDir : DefaultCategory, timeFormat);
		}

		private static void WriteToFile(string logFile, String logMsg, string logDir, string timeFormat)
		{
			string path = "";

			if(PrintTagHandler.ResolveFlag<string>(logFile, 0, 0))
			{
				path = logFile;
			}
			else
			{
				path = StringUtil.Combine(logDir, logFile);
			}
			// The file is prepared before the lock is taken, so this step is not serialized.
			StringUtil.PrepareFile(path, timeFormat);

			try
			{
			 // Appends are serialized across threads with one lock shared by every log file.
			 lock (syncRoot) {
			   StringUtil.AppendText(logMsg, path);
			 }
			}
			catch(MelmeTro.MIRORELException)
			{
			}
		}
	}
}

namespace Asn1Codec
{
	/// <summary>
	/// The connection's logger: writes to the log channel ApiServerConnectionBase acquired (by its
	/// key) the messages at or below the verbosity (level -1 always), and releases the channel
	/// when the log is closed.
	/// </summary>
	internal sealed class ConnectionLogger : EvdeFen.Sql.ILogger
	{
		private string key;

		private int verbosity;

		public ConnectionLogger(string key, int verbosity)
		{
			this.key = key;
			this.verbosity = verbosity;
		}

		public void Log(int messageLevel, string prefix, string message)
		{
			Log(messageLevel, prefix, message, null);
		}

		public void Log(int messageLevel, string prefix, string message, string[] args)
		{
			if (key == null || (messageLevel != -1 && messageLevel > verbosity))
			{
				return;
			}
			LogChannel channel = LogChannel.Find(key);
			if (channel != null)
			{
				channel.LogFormat(messageLevel, prefix + message, args);
			}
		}

		public void CloseLog()
		{
			if (key != null)
			{
				LogChannel.Release(key);
				key = null;
			}
		}
	}
}

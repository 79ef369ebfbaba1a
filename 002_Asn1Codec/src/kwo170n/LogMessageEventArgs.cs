using System;

namespace kwo170n
{
	/// <summary>
	/// This class contains an individual message that will be logged into the log file
	/// </summary>
	internal sealed class LogMessageEventArgs : System.EventArgs
	{
		/// <summary>
		/// The message to log.
		/// </summary>
		public string S;

		/// <summary>
		/// the level of this message
		/// </summary>
		public int M;

		/// <summary>
		/// Initializes an instance of the LogEventArgs class
		/// </summary>
		/// <param name="message"></param>
		/// <param name="level">the message level. Use int for speed and simplicity as number of levels is likely to be small</param>
		public LogMessageEventArgs(string message, int level)
		{
			// S holds the message text and M its level; smaller or larger values carry no fixed
			// meaning here.
			this.S = message;
			this.M = level;
		}
	}
}

/*
 * Holds a log message and its numeric severity as event data.
 */
using System;

namespace Asn1Codec
{
	sealed class LogEventArgs : EventArgs
	{
		public string Message;
		public int Severity;
		
		public LogEventArgs(string connId, int verbosity)
		{
			this.Message = connId;
			this.Severity = verbosity;
		}
	}
}

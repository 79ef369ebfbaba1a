namespace Asn1Codec
{
	/// <summary>
	/// The events of the self-host's web server (GatewayClient): errors, log lines and the status of
	/// each answer go to the owner given at construction, where the owner is an IServerEventSink.
	/// </summary>
	internal abstract class ByteLookupTablesB
	{
		private IServerEventSink sink;

		/// <summary>The highest level of log line sent (1 errors, 2 information, 3 detail).</summary>
		protected int LogLevel = 1;

		protected ByteLookupTablesB(object owner)
		{
			sink = owner as IServerEventSink;
		}

		/// <summary>Reports an error, with its code and description, to the owner.</summary>
		public void ReportMessage(int code, string description)
		{
			if (sink != null)
			{
				sink.OnMessageReceived(code, description);
			}
		}

		/// <summary>Sends a log line of the given level to the owner when LogLevel reaches it.</summary>
		public void G(int level, string message)
		{
			if (sink != null && level <= LogLevel)
			{
				sink.OnArrayReceived(level, new string[] { message });
			}
		}

		/// <summary>An answer's status was set: logged at level 3 with the request line.</summary>
		public void OnStatusSent(nsoftware.core.CHTTPContextWrapper context, int code, string description)
		{
			G(3, context.GetHttpMethod() + " " + context.GetRawUrl() + " " + code + " " + description);
		}
	}
}

namespace Asn1Codec
{
	/// <summary>
	/// The events of the self-host's web server (GatewayClient): errors, log lines and the status of
	/// each answer go to the owner given at construction, where the owner is an IServerEventSink.
	/// </summary>
	internal abstract class ByteLookupTablesB : IGatewayEventSink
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

		/// <summary>The SSH gateway's server sent its host key: the owner may accept it (accept[0]).</summary>
		public void D(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (sink != null)
			{
				sink.OnBlockReceived(hostKey, fingerprint, keyAlgorithm, certSubject, certIssuer, status, accept);
			}
		}

		/// <summary>A status line of the SSH gateway's session.</summary>
		public void Uw(string message)
		{
			if (sink != null)
			{
				sink.OnTextNotified(message);
			}
		}

		/// <summary>The SSH server asks keyboard-interactive questions: the owner may fill the responses.</summary>
		public void y(string name, string instructions, string prompt, string[] responses, bool echo)
		{
			if (sink != null)
			{
				sink.OnRecordReceived(name, instructions, prompt, responses, echo);
			}
		}

		/// <summary>The SSH gateway reconnects (host, port, retry, remaining, most retries, interval, ...): the owner may cancel (cancel[0]).</summary>
		public void p(string host, int port, int retry, int remaining, int maxRetries, int interval, int type, int remotePort, bool[] cancel)
		{
			if (sink != null)
			{
				sink.OnRangeReceived(host, port, retry, remaining, maxRetries, interval, type, remotePort, cancel);
			}
		}

		/// <summary>The SSH gateway connected (code 0) or failed to.</summary>
		public void pv(int code, string description)
		{
			if (sink != null)
			{
				sink.OnTextReceived(code, description);
			}
		}

		/// <summary>A step of the SSH gateway's connection.</summary>
		public void DT(string connectionEvent, int code, string description)
		{
			if (sink != null)
			{
				sink.OnNamedValueReceived(connectionEvent, code, description);
			}
		}

		/// <summary>The SSH gateway disconnected.</summary>
		public void pD(int code, string description)
		{
			if (sink != null)
			{
				sink.OnCodeReceived(code, description);
			}
		}

		void IGatewayEventSink.OnError(int code, string message) { pv(code, message); }
		void IGatewayEventSink.OnArray(int code, string[] values) { foreach (string value in values) G(code, value); }
		void IGatewayEventSink.OnBlock(byte[] data, string name, string value, string type, string encoding, string extra, bool[] cancel) { D(data, name, value, type, encoding, extra, cancel); }
		void IGatewayEventSink.OnText(string text) { Uw(text); }
		void IGatewayEventSink.OnRecord(string name, string value, string type, string[] values, bool flag) { y(name, value, type, values, flag); }
		void IGatewayEventSink.OnRange(string name, int value1, int value2, int value3, int value4, int value5, int value6, int value7, bool[] cancel) { p(name, value1, value2, value3, value4, value5, value6, value7, cancel); }
		void IGatewayEventSink.OnCode(int code, string text) { pD(code, text); }
		void IGatewayEventSink.OnNamedValue(string name, int code, string value) { DT(name, code, value); }
		void IGatewayEventSink.OnMessage(int code, string message) { ReportMessage(code, message); }

		/// <summary>The site's application domain unloads (relayed from there by CHTTPServerRef).</summary>
		internal abstract void m(object sender, System.EventArgs e);

		/// <summary>An answer's status was set: logged at level 3 with the request line.</summary>
		public void OnStatusSent(nsoftware.core.CHTTPContextWrapper context, int code, string description)
		{
			G(3, context.GetHttpMethod() + " " + context.GetRawUrl() + " " + code + " " + description);
		}
	}
}

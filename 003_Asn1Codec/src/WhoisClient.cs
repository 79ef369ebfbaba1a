/*
 * Runs a two-step lookup over the port-43 line protocol. An optional referral query finds the
 * registrar's server, then the domain is queried there and every received line is collected. The
 * single state in record.Count marks the client busy during a lookup, and the setters for the
 * server and the registrar refuse changes while it is set. When the owner implements IEventSinkA
 * it becomes record.Source and receives the connection, message and report events.
 */
using System;

namespace Asn1Codec
{
	internal sealed class WhoisClient : SocketTransfer
	{
		public const int RegistrarErrorCode = 125;

		public const int BusyErrorCode = 531;

		private const int WhoisPort = 43;

		private const int StateIdle = 0;

		private const int StateBusy = 1;

		private string server;

		private TextBuilder response;

		private FileStreamCodec.SourceRecord record;

		public WhoisClient(object owner, object context) : base(owner, context)
		{
			record = new FileStreamCodec.SourceRecord();
			record.Count = StateIdle;
			record.Name = "";
			server = "whois.internic.net";
			response = new TextBuilder();
			record.Source = null;
			if (owner is IEventSinkA)
			{
				record.Source = (IEventSinkA) owner;
			}

			// A PgpException while setting the port or line mode is swallowed, so the constructor
			// still completes.
			try
			{
				ConnectToPort(WhoisPort);
				SetLineMode(true);
			}
			catch (PgpException)
			{
			}
		}

		public override void ResetState()
		{
			record.Count = StateIdle;
			record.Name = "";
			server = "whois.internic.net";
			response = new TextBuilder();
		}

		public bool GetBacklog()
		{
			return record.Count == StateIdle;
		}

		/// <exception cref="PgpException"></exception>
		public void SetSourcePath(string domain)
		{
			// A null domain does nothing, and an empty one only closes the connection.
			if (domain == null)
			{
				return;
			}

			if (domain.Length == 0)
			{
				Close();
				return;
			}

			// The busy check and the switch to StateBusy happen under the same lock, so two
			// concurrent calls cannot both start a lookup.
			lock (SyncRoot)
			{
				if (record.Count != StateIdle)
				{
					throw new PgpException(BusyErrorCode, "Busy performing current action.");
				}

				ReadOutputBytes();
				record.Count = StateBusy;
				LastQuery = domain;
			}

			try
			{
				// A registrar already set through WriteString skips the referral step.
				if (record.Name.Length == 0)
				{
					SetRemoteHost(server);
					lock (SyncRoot)
					{
						SetConnected(true, true);
					}

					SendBytes(TextCodec3.EncodeDefault("domain " + domain + "\r\n"));
					// Reads lines until one contains "whois server:" in any case, using that
					// offset on the original text. The host starts after any spaces or tabs and
					// ends at the next space, tab or end of text, because running past the end
					// throws and is caught. For "Whois Server:  reg", start lands on "r" and end
					// on the text length.
					while (record.Name.Length == 0)
					{
						Flush();
						int start = ResponseText.ToLower().IndexOf("whois server:");
						int end = 0;
						if (start != -1)
						{
							try
							{
								start = start + "whois server:".Length;
								while (ResponseText[start] == ' ' || ResponseText[start] == '\t')
								{
									start++;
								}
							}
							catch (Exception)
							{
							}

							try
							{
								end = start;
								while (ResponseText[end] != ' ' && !(ResponseText[end] == '\t'))
								{
									end++;
								}
							}
							catch (Exception)
							{
							}

							record.Name = TextCodec3.SubstringRange(ResponseText, start, end);
						}
					}

					lock (SyncRoot)
					{
						SetConnected(false, true);
					}
				}

				response.SetLength(0);
				SetRemoteHost(record.Name);
				ReceiveAll();
				SendBytes(TextCodec3.EncodeDefault(domain + "\r\n"));
				try
				{
					// Each line is appended with CRLF until the server closes the link. A
					// closed-connection error ends the loop normally, while any other code is
					// rethrown.
					while (IsConnected2())
					{
						Flush();
						response.Append(ResponseText).Append("\r\n");
					}
				}
				catch (PgpException ee)
				{
					if (ee.GetCode() != ConnectionClosedCode)
					{
						throw ee;
					}
				}
			}
			finally
			{
				// Runs on success and failure alike and returns the client to StateIdle, so later
				// calls are not rejected as busy.
				lock (SyncRoot)
				{
					try
					{
						SetConnected(false, true);
					}
					catch (PgpException)
					{
					}

					record.Count = StateIdle;
					ReleaseConnection();
				}

				// This is raised from finally, so when no registrar was found it replaces any
				// exception that ended the lookup.
				if (record.Name.Length == 0)
				{
					string message = "Can't find registrar server for domain. Please supply in the Server property.";
					throw new PgpException(RegistrarErrorCode, message);
				}
			}
		}

		public string GetResponse()
		{
			return response.ToText();
		}

		public string IsIndenting()
		{
			return record.Name;
		}

		public void WriteString(string value)
		{
			lock (SyncRoot)
			{
				if (record.Count != StateIdle)
				{
					throw new PgpException(BusyErrorCode, "Busy performing current action.");
				}

				record.Name = value != null ? value : "";
			}
		}

		public string GetSignerCertificate()
		{
			return server;
		}

		public void SendText(string value)
		{
			lock (SyncRoot)
			{
				if (record.Count != StateIdle)
				{
					throw new PgpException(BusyErrorCode, "Busy performing current action.");
				}

				server = value != null ? value : "";
			}
		}

		public int GetPosition()
		{
			return GetRemotePort();
		}

		/// <exception cref="PgpException"></exception>
		public void ConnectToPort(int value)
		{
			SetRemotePort(value);
		}

		public override void OnConnected(int code, string text)
		{
			if (record.Source != null)
			{
				record.Source.FireConnected(code, text);
			}
		}

		public override void OnMessageEvent(string name, int code, string text, string detail)
		{
			if (record.Source != null)
			{
				record.Source.FireMessage(name, code, text);
			}
		}

		public override void OnDisconnected(int code, string text)
		{
			if (record.Source != null)
			{
				record.Source.FireDisconnected(code, text);
			}
		}

		public override void ReportMessage(int code, string text)
		{
			if (record.Source != null)
			{
				record.Source.FireReport(code, text);
			}
		}

		internal sealed class ResponseBuffers
		{
			internal UInt32[] offsets;

			internal byte[] payload;

			internal ResponseBuffers()
			{
			}
		}

		internal sealed class ListenerHolder
		{
			internal PpmdModel listenerInfo;

			internal ListenerHolder()
			{
			}
		}
	}
}

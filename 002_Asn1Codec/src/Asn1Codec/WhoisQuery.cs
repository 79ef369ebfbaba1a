/*
 * Looks up whois data for a domain name, often in two steps. If no server is set, it sends "domain
 * <name>" to the configured host (port 43) and reads replies until a "whois server:" label
 * appears, taking the token after it as the server. It then sends the bare name to that server and
 * collects every reply line in state.Entry, ending the read when the connection closes. The Level
 * field, read and set under SyncRoot, allows one lookup at a time, and SetServer and SetHost
 * refuse changes while a lookup is running. Connection events go to an optional IRecordBuffer
 * listener.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class WhoisQuery : FileTransferClient
	{
		public const int ErrorNoRegistrar = 125;

		/// <summary>
		/// Thrown when Lookup, SetServer or SetHost is called while a lookup is running.
		/// </summary>
		public const int ErrorBusy = 531;

		private const int WhoisPort = 43;

		private const int StateIdle = 0;

		private const int StateBusy = 1;

		private string server;
		
		private string host;
		
		private IRecordBuffer recordBuffer;
		
		/// <summary>
		/// Level is StateIdle or StateBusy; Entry holds the text of the last lookup.
		/// </summary>
		private SignedDataElement.SignerNode state;
		
		public WhoisQuery(object listener, object settings) : base(listener, settings)
		{
			state = new SignedDataElement.SignerNode();
			state.Level = StateIdle;
			server = "";
			this.host = "whois.internic.net";
			state.Entry = new TextBuilder2();
			recordBuffer = null;

			if (listener is IRecordBuffer)
			{
				recordBuffer = (IRecordBuffer)listener;
			}

			// Errors from setting the port or single-line mode are swallowed so construction still
			// succeeds.
			try
			{
				Open(WhoisPort);
				
				SetSingleLineMode(true);
			}
			catch (OpmlException)
			{
			}
		}
		
		public override void ResetState()
		{
			state.Level = StateIdle;
			server = "";
			
			this.host = "whois.internic.net";
			
			state.Entry = new TextBuilder2();
		}
		
		public bool AcquireMasterThread()
		{
			return state.Level == StateIdle;
		}
		
		/// <summary>
		/// A null name does nothing. An empty name interrupts (RaiseInterrupted) and returns without a query. Otherwise
		/// a lookup already running makes this throw ErrorBusy.
		/// </summary>
		public void Lookup(string domainName)
		{
			if (domainName == null)
			{
				return;
			}

			if (domainName.Length == 0)
			{
				RaiseInterrupted();
				
				return;
			}
			
			// The check and the switch to busy happen under one lock, so two threads cannot both
			// start a lookup.
			lock (SyncRoot)
			{
				if (state.Level != StateIdle)
				{
					throw new OpmlException(WhoisQuery.ErrorBusy, "Busy performing current action.");
				}
				
				this.ThrowPendingErrors();
				
				state.Level = StateBusy;
				
				domain = domainName;
			}
			
			try
			{
				// A server set beforehand through SetServer skips the registry step; a server
				// found here is kept for later lookups until ResetState or SetServer changes it.
				if (server.Length == 0)
				{
					SetRemoteHost(this.host);
					
					lock (SyncRoot)
					{
						this.ProcessConnection(true, true);
					}
					
					SendBytesIfAny(BufferHelper.Ux("domain " + domainName + "\r\n"));
					
					// Keeps receiving replies until one contains the label.
					while (server.Length == 0)
					{
						ReceiveUntilDone();
						
						// The text is lowercased only to find the label, so the label's case does
						// not matter, while the index is then used on the original text.
						int start = ResponseText.ToLower().IndexOf("whois server:");
						int end = 0;
						
						if (start != -1)
						{
							// Example: for "Whois Server: whois.example.net", start moves 13
							// characters past the label, the space loop moves it to the first 'w',
							// and end stops at the next space or tab.
							start += "whois server:".Length;
							
							try
							{
								// An index past the end of the text is caught and ignored; if the
								// end loop runs off the text, end is left at the text length.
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
								
								while (ResponseText[end] != ' ' && ResponseText[end] != '\t')
								{
									end++;
								}
							}
							catch (Exception)
							{
							}
							
							server = BufferHelper.o(ResponseText, start, end);
						}
					}
					
					lock (SyncRoot)
					{
						this.ProcessConnection(false, true);
					}
				}
				
				// Clears text from any earlier lookup before the answer from the second server is
				// collected.
				state.Entry.SetLength(0);
				
				SetRemoteHost(server);
				
				GetThreadUICulture();
				
				SendBytesIfAny(BufferHelper.Ux(domainName + "\r\n"));
				
				// A ConnectionClosedError ends the read loop as a normal finish; any other
				// OpmlException is rethrown.
				try
				{
					while (IsConnected())
					{
						ReceiveUntilDone();
						
						state.Entry.Append(ResponseText).Append("\r\n");
					}
				}
				catch (OpmlException ex)
				{
					if (ex.GetCode() != ProxySocket.ConnectionClosedError)
					{
						throw ex;
					}
				}
			}
			finally
			{
				// Cleanup always runs: errors from ProcessConnection are ignored, and the query
				// returns to idle so a new lookup can start.
				lock (SyncRoot)
				{
					try
					{
						this.ProcessConnection(false, true);
					}
					catch (OpmlException)
					{
					}
					
					state.Level = StateIdle;
					
					FinishConnectCleanup();
				}
				
				// Checked after cleanup; throwing here replaces any exception already on its way
				// out of the try block.
				if (server.Length == 0)
				{
					const string text = "Can't find registrar server for domain. Please supply in the Server property.";
					
					throw new OpmlException(ErrorNoRegistrar, text);
				}
			}
		}
		
		public string IsSslEnabled()
		{
			return state.Entry.ToText();
		}
		
		public string GetError()
		{
			return server;
		}
		
		/// <summary>
		/// Null becomes an empty string, which makes the next Lookup ask the host for the server
		/// again.
		/// </summary>
		public void SetServer(string value)
		{
			lock (SyncRoot)
			{
				if (state.Level != StateIdle)
				{
					throw new OpmlException(WhoisQuery.ErrorBusy, "Busy performing current action.");
				}
				
				server = ((value == null) ? "" : value);
			}
		}
		
		public string GetSessionObject()
		{
			return this.host;
		}
		
		public void SetHost(string value)
		{
			lock (SyncRoot)
			{
				if (state.Level != StateIdle)
				{
					throw new OpmlException(WhoisQuery.ErrorBusy, "Busy performing current action.");
				}

				this.host = ((value == null) ? "" : value);
			}
		}
		
		public int UpdateDeadline()
		{
			return GetRemotePort();
		}
		
		public void Open(int port)
		{
			SetRemotePort(port);
		}
		
		public override void RaiseConnectionError(int code, string description)
		{
			if (recordBuffer != null)
			{
				recordBuffer.WriteBufferTag(code, description);
			}
		}
		
		public override void RaiseStatus(string address, int port, string description, string extra)
		{
			if (recordBuffer != null)
			{
				recordBuffer.WriteBufferNamed(address, port, description);
			}
		}
		
		public override void RaiseClosed(int code, string description)
		{
			if (recordBuffer != null)
			{
				recordBuffer.WriteBufferKey(code, description);
			}
		}
		
		public override void OnErrorReported(int code, string description)
		{
			if (recordBuffer != null)
			{
				recordBuffer.WriteBufferValue(code, description);
			}
		}

		/// <summary>
		/// Hashes the stream from its current position to the end; selector and mask do not affect
		/// the result.
		/// </summary>
		internal static byte[] ComputeDigest<TAlgorithm, TStream>(TAlgorithm algorithm, TStream stream, char selector, short mask) where TAlgorithm : HashAlgorithm where TStream : Stream
		{
			return algorithm.ComputeHash(stream);
		}

		internal sealed class QueryState
		{
			internal int Index;
			internal string Name;
			internal bool Enabled;
			internal ObjectHashtable Items;
			internal TypedStack<ObjectStack2> Stacks;
			internal TypedStack<int> Depths;
			internal TypedHashtable<string, string> Values;

			internal QueryState()
			{
			}
		}

		/// <summary>
		/// LayoutKind.Auto lets the runtime choose the field order, so this struct must not be
		/// passed to native code that expects a fixed layout.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct ResponseBuffer
		{
			internal byte[] Data;
			internal string Text;
			internal int Offset;
			internal int Length;
			internal int Count;
			internal bool IsOpen;
			internal bool IsComplete;
			internal string Name;
			internal string Value;
			internal byte[] Extra;
			internal string Prefix;
			internal string Suffix;
			internal StreamAdapter Stream;
			internal bool IsBinary;
			internal bool IsSecure;
			internal long Total;
			internal int Mode;
			internal bool IsChunked;
			internal bool IsEof;
			internal bool IsPending;
			internal string Path;
			internal IMarkSink Sink;
			internal bool IsClosed;
		}
	}
}

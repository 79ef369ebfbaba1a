/*
 * Runs a WebSocket client on top of an HTTP-capable client base. It adds the upgrade headers to
 * the request, checks the server's 101 reply, then frames outgoing text, binary and stream data
 * and parses incoming frames, answering pings and close frames and passing events to a
 * ConnectionListener owner. All methods share `state`: `state.offset` is the phase (0 handshaking,
 * 1 open, 2 closing, 3 closed), `state.source` buffers received bytes, `state.target` parses
 * frames, and `state.isActive` lets one send run at a time. Set the URL and subprotocol first,
 * then call ConnectUrl or Open(true); sends need phase 1, and Close runs the closing handshake.
 */
#pragma warning disable 109


using System;
using System.IO;
namespace Asn1Codec {
	/// <summary>Represents a WebSocket client.</summary>
	/// <exclude/>
	internal sealed class WebSocketClient : ClientBase { // internal class with all public member accessible from within the whole assembly
		/// <summary>
		/// Set only when the owner is a ConnectionListener; every notify method checks it for null,
		/// so with any other owner the events are dropped.
		/// </summary>
		private ConnectionListener listener;
		/// <summary>
		/// Picks the opcode for outgoing data. In SendBuffer2, 0 chooses text or binary through
		/// VerifyMask, 1 gives text, 2 gives binary and any other value is used as the opcode
		/// itself. In SendStreamInternal, 0 and 2 give binary and 1 gives text.
		/// </summary>
		private int mode;
		private string subprotocol;
		/// <summary>
		/// Defaults to 131072 and is passed to each frame built by SendBuffer2 and SendText. It
		/// also sizes the read buffer in SendStreamInternal, so each streamed chunk is at most this
		/// many bytes.
		/// </summary>
		private int maxFrameSize;
		/// <summary>
		/// Generated anew by each WriteHandshake and needed by IsHandshakeValid to check the
		/// server's Sec-WebSocket-Accept header.
		/// </summary>
		private string handshakeKey;
		private StreamAdapter messageSink;
		/// <summary>
		/// When false, a parsed frame is handled once IsComplete or GetDivFlag reports true; when
		/// true, handling waits for GetDivFlag.
		/// </summary>
		private bool bufferMessage;
		/// <summary>
		/// Cleared before each send and set only after SendFrame returns, so it reads 0 after a
		/// failed send; it counts payload bytes, not encoded frame bytes.
		/// </summary>
		private int bytesSent;
		/// <summary>
		/// `length` and `tag` hold the close code and reason reported on disconnect. `index` holds
		/// the code the user asked to close with, and -1 means none was set.
		/// </summary>
		private QueryResultEvaluation.EvaluationState state;
		/// <summary>
		/// The close description the user asked for; when empty, the standard reason for the close
		/// code is used.
		/// </summary>
		private string f;

		/// <exclude/>
		public WebSocketClient(object owner, object context) : base(owner, context)
		{
			listener = null;
			state.offset = 3;
			mode = 0;
			state.label = "";
			subprotocol = "";
			maxFrameSize = 131072;
			// The parser and buffer must exist before InitializeState, which calls Reset on them
			// instead of replacing them.
			state.target = new WebSocketFrame();
			state.source = new ByteBuilder();
			state.isActive = false;
			state.length = 1000;
			state.tag = WebSocketFrame.GetCloseReason(1000);
			state.index = -1;
			f = "";
			handshakeKey = "";
			messageSink = null;
			bufferMessage = false;
			bytesSent = 0;
			if (owner is ConnectionListener)
			{
				listener = (ConnectionListener)owner;
			}
			// Reapplies the same defaults and also configures the base client, so the constructor
			// and ResetConnection end in one state.
			InitializeState();
		}

		/// <summary>
		/// Shared by the constructor and ResetConnection; it keeps the existing parser and buffer
		/// objects and empties them.
		/// </summary>
		private void InitializeState()
		{
			state.offset = 3;
			mode = 0;
			state.label = "";
			subprotocol = "";
			maxFrameSize = 131072;
			state.target.Reset();
			state.source.Reset();
			state.isActive = false;
			state.length = 1000;
			state.tag = WebSocketFrame.GetCloseReason(1000);
			state.index = -1;
			f = "";
			handshakeKey = "";
			messageSink = null;
			bufferMessage = false;
			bytesSent = 0;
			// The same setter SetFollowRedirects uses, given 1.
			ic(1);
			base.h(true);
			gnh = (this.hY = "WS");
			this.hP = "WSS";
		}

		/// <exclude/>
		public bool IsConnected()
		{
			bool result;
			// While handshaking, the base check alone decides; in every later phase the link must
			// also be in phase 1, so a closing or closed socket reports false.
			if (state.offset == 0)
			{
				result = oG();
			}
			else
			{
				result = (oG() && state.offset == 1);
			}
			return result;
		}

		/// <exclude/> 
		public void Open(bool connect)
		{
			// Open(true) connects and handshakes; Open(false) closes only from phase 1 and does
			// nothing in any other phase.
			if (connect)
			{
				// Only an open connection blocks a new one; phases 0, 2 and 3 go ahead.
				if (state.offset == 1)
				{
					throw new OpmlException(104, "Already connected. If you want to reconnect, close the current connection first.");
				}
				bytesSent = 0;
				// Phase 0 makes RaiseDataReceived route incoming bytes to HTTP handling, or hold
				// them in `state.source`, during the handshake.
				state.offset = 0;
				ic(1);
				base.h(true);
				hU(1);
				int statusCode = HttpParser.r(hK(Qf()));
				object statusDescription = this.he(Qf());
				// 101 is the HTTP status for switching protocols; any other status ends in phase 3
				// with that status reported to the listener.
				if (statusCode == 101)
				{
					// A bad upgrade reply is reported with close code 1002 and answered with a
					// close frame. Phase 2 then waits for the peer's close frame or for the link
					// to drop.
					if (!IsHandshakeValid())
					{
						statusCode = 1002;
						statusDescription = WebSocketFrame.GetCloseReason(1002);
						this.OnErrorReported(4003, "Invalid handshake packet.");
						RaiseStatus("Websocket connection broken.", statusCode, statusDescription as string, "");
						SendFrame(WebSocketFrame.CreateClose(13, statusCode, statusDescription as string, true));
						state.offset = 2;
					}
					else
					{
						Y(false, (long)os());
						RaiseStatus("Websocket connection complete.", 0, "OK", "");
						NotifyClose(0, "OK");
						// Phase 1 must be set before the empty receive call, because that call
						// makes RaiseDataReceived parse any frame bytes already buffered during
						// the handshake. Phase 1 also lets RaiseDisconnectRequested fire
						// OnReadyToSend.
						state.offset = 1;
						this.RaiseDataReceived(SessionBase.EmptyBytes, false);
						// The same setter SetAcceptData uses, given true.
						cY(true);
						RaiseDisconnectRequested();
					}
				}
				else
				{
					state.offset = 3;
					RaiseStatus("Websocket connection broken.", statusCode, statusDescription as string, "");
				}
			}
			else if (state.offset == 1)
			{
				state.offset = 2;
				try
				{
					// Uses the user's DisconnectStatusCode when one is set, or 1000 otherwise,
					// then clears both user values so the next close starts from the defaults. For
					// example, index 4000 with an empty description sends 4000 with
					// GetCloseReason(4000).
					state.length = (state.index > -1) ? state.index : 1000;
					state.tag = IsEmpty(f) ? WebSocketFrame.GetCloseReason(state.length) : f;
					state.index = -1;
					f = "";
					try
					{
						SendFrame(WebSocketFrame.CreateClose(13, state.length, state.tag, true));
					}
					catch (OpmlException ex)
					{
						// A failed close send is rethrown with error code 4002.
						throw new OpmlException(4002, ex.FormatMessage());
					}
					// Blocks until the peer's close reply, handled in RaiseDataReceived, moves the
					// phase on, or the link drops. Errors recorded by SetError in the meantime are
					// thrown here.
					while (oG() && state.offset == 2)
					{
						WaitUntilDeadline();
						((SessionBase)this).ThrowPendingErrors();
					}
				}
				finally
				{
					// Ensures the phase ends at 3 even when sending or waiting throws.
					state.offset = 3;
				}
			}
		}

		/// <exclude/> 
		public int GetMode()
		{
			return mode;
		}

		/// <exclude/> 
		public void SetMode(int value)
		{
			mode = value;
		}

		/// <exclude/> 
		public override void SendBuffer2(byte[] data, int offset, int count)
		{
			// Null or empty data is ignored without error; any other data needs an open
			// connection.
			if (data != null && data.Length != 0)
			{
				if (state.offset != 1)
				{
					throw new OpmlException(1117, "Action impossible while not connected.");
				}
				int opcode = 2;
				switch (mode)
				{
				case 0:
					opcode = (WebSocketFrame.VerifyMask(data, offset, count) ? 1 : 2);
					break;
				case 1:
					opcode = 1;
					break;
				case 2:
					opcode = 2;
					break;
				default:
					opcode = mode;
					break;
				}
				bytesSent = 0;
				// 13 is the protocol version, as in the handshake header. SendFrame writes this
				// frame and then each child frame it holds.
				SendFrame(new WebSocketFrame(13, opcode, true, data, offset, count, maxFrameSize));
				bytesSent = count;
			}
		}

		/// <exclude/> 
		public string GetUrl()
		{
			return state.label;
		}

		/// <exclude/> 
		public void SetUrl(string value)
		{
			state.label = value;
		}

		/// <exclude/> 
		public string GetSubprotocol()
		{
			return subprotocol;
		}

		/// <exclude/> 
		public void SetSubprotocol(string value)
		{
			subprotocol = value;
		}

		/// <exclude/> 
		public int GetBytesSent()
		{
			return bytesSent;
		}

		/// <exclude/> 
		public void ConnectUrl(string url)
		{
			// Stores the URL through the base, then connects and handshakes.
			hR(url);
			Open(true);
		}

		/// <exclude/> 
		public void Close()
		{
			Open(false);
		}

		/// <exclude/> 
		public void SendText(string text)
		{
			// Empty or null text is ignored; the text is encoded by BufferHelper.UL, so bytesSent
			// counts encoded bytes, not characters.
			if (!IsEmpty(text))
			{
				if (state.offset != 1)
				{
					throw new OpmlException(1117, "Action impossible while not connected.");
				}
				bytesSent = 0;
				byte[] valueToSend = BufferHelper.UL(text);
				// Opcode 1 is a text frame, whatever the mode is.
				SendFrame(new WebSocketFrame(13, 1, true, valueToSend, 0, valueToSend.Length, maxFrameSize));
				bytesSent = valueToSend.Length;
			}
		}

		/// <exclude/> 
		public void SetMessageSink(StreamAdapter sink)
		{
			messageSink = sink;
		}

		/// <exclude/>  
		public void ResetConnection()
		{
			// The base is reset first and this client's defaults are applied on top.
			base.ResetState();
			InitializeState();
		}

		/// <exclude/>
		protected internal override string ApplyConfigProperty(IConfigReader property)
		{
			object result;
			// For each known name, when i() is true the current value is returned as text;
			// otherwise a new value is taken from the property. StatusLine, TransferredData and
			// URL have no write branch, so a write to them returns "". Unknown names go to the
			// base.
			if (property.r("StatusLine"))
			{
				if (property.i())
				{
					result = Qf();
					return result as string;
				}
			}
			else if (property.r("TransferredData"))
			{
				if (property.i())
				{
					result = BufferHelper.Us(Qo());
					return result as string;
				}
			}
			else if (property.r("MaxFrameSize"))
			{
				if (property.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", maxFrameSize, 986, 918);
					return result as string;
				}
				// The value is stored as given and is used at the next send or streamed read.
				maxFrameSize = property.c();
			}
			else if (property.r("DisconnectStatusCode"))
			{
				if (property.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", state.index, 545, 621);
					return result as string;
				}
				// Used once by the next Open(false), which then resets it to -1.
				state.index = property.c();
			}
			else if (property.r("DisconnectStatusDescription"))
			{
				if (property.i())
				{
					result = f;
					return result as string;
				}
				f = property.K();
			}
			else if (property.r("BufferMessage"))
			{
				if (property.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", bufferMessage, 149, 217);
					return result as string;
				}
				bufferMessage = property.a();
			}
			else if (property.r("URL"))
			{
				if (property.i())
				{
					result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", fQ(), 497, 'ǈ');
					return result as string;
				}
			}
			else
			{
				result = base.ApplyConfigProperty(property);
				return result as string;
			}
			result = "";
			return result as string;
		}

		/// <exclude/> 
		protected internal override void OnReset()
		{
		}

		/// <exclude/>
		protected internal override void WriteHandshake(TextBuilder2 request)
		{
			request.Append("Upgrade: websocket").Append("\r\n");
			request.Append("Connection: Upgrade").Append("\r\n");
			// Each handshake uses a fresh random 16-byte key, encoded by BufferHelper.J and kept
			// for IsHandshakeValid.
			handshakeKey = BufferHelper.J(CryptoHelper.GenerateRandomBytes(16));
			request.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Sec-WebSocket-Key: ", handshakeKey, 901, 'μ')).Append("\r\n");
			request.Append(ColumnVisitor.ConcatToString<object, object>("Sec-WebSocket-Version: ", 13, 806, 874)).Append("\r\n");
			if (!IsEmpty(subprotocol))
			{
				request.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Sec-WebSocket-Protocol: ", subprotocol, 624, 'ɉ')).Append("\r\n");
			}
			// An empty URL sends the literal Origin value "null".
			request.Append("Origin: " + (IsEmpty(state.label) ? "null" : state.label)).Append("\r\n");
		}

		/// <exclude/> 
		public override void RaiseDataReceived(byte[] data, bool appendLineBreak)
		{
			try
			{
				// Incoming bytes are handled by phase: phases 1 and 2 parse frames, phase 0 is the
				// handshake, and any other phase goes to the base.
				switch (state.offset)
				{
				case 1:
				case 2:
					// The buffer may hold part of a frame or several frames. Each pass parses from
					// its start and drops the consumed bytes. For example, if Parse consumes 6 of
					// 10 bytes, the remaining 4 are tried on the next pass, and the loop stops
					// when no bytes are consumed or none remain.
					state.source.Append(data);
					int consumed = 0;
					do
					{
						consumed = state.target.Parse(state.source.ToArray(), 0);
						state.source.RemoveRange(0, consumed);
						if (!state.target.GetDivFlag() && !state.target.IsComplete())
						{
							break;
						}
						if (state.target.GetDivFlag() || !bufferMessage)
						{
							switch (state.target.GetOpcode())
							{
							// A ping (opcode 9) is answered at once with a pong (opcode 10) that
							// carries the same payload.
							case 9:
								byte[] pingPayload = state.target.ContributorUri() as byte[];
								SendFrame(new WebSocketFrame(13, 10, true, pingPayload, 0, pingPayload.Length, -1));
								break;
							case 8:
								// In phase 2 this close frame answers our own close, so the stored
								// code and reason are reported and the link is ended.
								if (state.offset == 2)
								{
									Disconnect(state.length, state.tag);
									state.offset = 3;
									ProcessConnection(false, false);
								}
								else
								{
									// A close started by the peer. Its first two payload bytes
									// give the close code and the rest gives the reason; the
									// reason falls back to the standard one when empty.
									state.offset = 2;
									state.length = 1000;
									state.tag = WebSocketFrame.GetCloseReason(state.length);
									byte[] closePayload = state.target.ContributorUri();
									if (closePayload != null && closePayload.Length > 0)
									{
										state.length = (int)WebSocketFrame.ReadLength(closePayload, 0, 2);
										state.tag = BufferHelper.GG(closePayload, 2, closePayload.Length - 2);
										if (IsEmpty(state.tag))
										{
											state.tag = WebSocketFrame.GetCloseReason(state.length);
										}
									}
									try
									{
										// Replies with a normal 1000 close. A send failure is
										// swallowed because the connection is ended in the finally
										// block either way.
										SendFrame(WebSocketFrame.CreateClose(13, 1000, WebSocketFrame.GetCloseReason(1000), true));
									}
									catch (Exception)
									{
									}
									finally
									{
										Disconnect(state.length, state.tag);
										state.offset = 3;
										ProcessConnection(false, false);
									}
								}
								break;
							default:
							{
								object payload;
								if (state.target.GetDivFlag())
								{
									payload = state.target.ContributorUri();
								}
								else
								{
									payload = state.target.GetFrameBytes();
								}
								// Pong payloads (opcode 10) are not written to the sink but still
								// reach the listener. A sink failure is recorded by SetError and
								// does not stop delivery.
								if (state.target.GetOpcode() != 10)
								{
									try
									{
										if (messageSink != null)
										{
											messageSink.WriteBytes((byte[])payload);
										}
									}
									catch (Exception sinkError)
									{
										SetError(sinkError);
									}
								}
								byte[] payloadBytes = payload as byte[];
								// Frames with an empty payload are not reported.
								if (payloadBytes != null && payloadBytes.Length > 0)
								{
									NotifyDataReceived(state.target.GetOpcode(), payloadBytes, state.target.GetDivFlag());
								}
								break;
							}
							}
							// After GetDivFlag the parser is fully reset; otherwise only the
							// payload is cleared, so the parser keeps its state for the frames
							// that follow.
							if (state.target.GetDivFlag())
							{
								state.target.Reset();
							}
							else
							{
								state.target.ClearPayload();
							}
						}
					}
					while (consumed > 0 && state.source.GetLength() > 0);
					break;
				case 0:
					// When vk is 3, bytes that arrive during the handshake are held, with CRLF
					// added on request, and parsed once phase 1 is set.
					if (vk == 3)
					{
						state.source.Append(data);
						if (appendLineBreak)
						{
							state.source.Append(SessionBase.CrLfBytes);
						}
					}
					else
					{
						base.RaiseDataReceived(data, appendLineBreak);
					}
					break;
				default:
					base.RaiseDataReceived(data, appendLineBreak);
					break;
				}
			}
			catch (Exception ex)
			{
				// Errors never reach the caller; they are recorded through SetError and surface at
				// a later ThrowPendingErrors.
				SetError(ex as OpmlException ?? new OpmlException(ex));
			}
		}

		/// <exclude/> 
		public override void SendStreamInternal(StreamAdapter stream, bool closeStream)
		{
			if (state.offset != 1)
			{
				throw new OpmlException(1117, "Action impossible while not connected.");
			}
			try
			{
				try
				{
					// Streaming needs synchronized events unless IsRunningOnMono returns nonzero.
					if (!((ProxySocket)this).AreEventsSynchronized() && ((ScriptSession)this).IsRunningOnMono() == 0)
					{
						throw new OpmlException(702, "This operation cannot be performed in a non-blocking manner.");
					}
					byte[] buffer = new byte[maxFrameSize];
					int bytesRead = -1;
					int pendingLength = 0;
					WebSocketFrame frame = null;
					int opcode = 2;
					// A mode other than 0, 1 or 2 leaves the opcode at 2.
					switch (mode)
					{
					case 0:
					case 2:
						opcode = 2;
						break;
					case 1:
						opcode = mode;
						break;
					}
					bytesSent = 0;
					// Each chunk is held back one read so the last one can be marked final. The
					// first frame gets the data opcode and later ones get 0, a continuation. For
					// example, a 300000-byte stream read in full blocks gives 131072, 131072 and
					// 37856 bytes, sent as two non-final frames and one final frame, and bytesSent
					// ends at 300000.
					while ((bytesRead = stream.ReadBlock(buffer, 0, buffer.Length)) > 0)
					{
						object syncLock = SyncRoot;
						ItemForwarder.EnterLock<object>(syncLock, 'Ō', 292);
						try
						{
							if (frame != null)
							{
								frame.SetFinal(false);
								SendFrame(frame);
								bytesSent += pendingLength;
							}
							frame = new WebSocketFrame(13, opcode, true, buffer, 0, bytesRead, -1);
							pendingLength = bytesRead;
							opcode = 0;
						}
						finally
						{
							MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncLock, 102, 110);
						}
					}
					if (frame != null)
					{
						frame.SetFinal(true);
						SendFrame(frame);
						bytesSent += pendingLength;
					}
				}
				catch (IOException ex)
				{
					// Read errors from the stream are rethrown with error code 305.
					throw new OpmlException(305, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot read from stream: ", OpmlException.GetErrorText(ex), 891, '͂'));
				}
			}
			finally
			{
				try
				{
					// The stream is closed only when the caller asks, even after a failure, and
					// errors from closing it are ignored.
					if (closeStream && stream != null)
					{
						stream.Close();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// A missing Upgrade, Connection or Sec-WebSocket-Accept header fails the check. Each value
		/// must contain the expected text, where a negative result from StringIndexer.N means not
		/// found. The accept value must match the one derived from handshakeKey joined with the
		/// fixed GUID the WebSocket standard defines.
		/// </summary>
		private bool IsHandshakeValid()
		{
			TextAccumulator header = HeaderCollection.FindHeader(gnp, "Upgrade");
			if (header == null)
			{
				return false;
			}
			string value = MelmeTro.includes.infoModal_rst.GetPathPart<string>(header.GetValue(), 826, 781);
			if (StringIndexer.N<string, string>(value, "websocket", 158, 238) < 0)
			{
				return false;
			}
			header = HeaderCollection.FindHeader(gnp, "Connection");
			if (header == null)
			{
				return false;
			}
			value = MelmeTro.includes.infoModal_rst.GetPathPart<string>(header.GetValue(), 176, 135);
			if (StringIndexer.N<string, string>(value, "upgrade", 931, 979) < 0)
			{
				return false;
			}
			byte[] keyBytes = BufferHelper.Ux(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(handshakeKey, "258EAFA5-E914-47DA-95CA-C5AB0DC85B11", 742, '˟')) as byte[];
			byte[] acceptHash = BufferHelper.x(7, keyBytes) as byte[];
			header = HeaderCollection.FindHeader(gnp, "Sec-WebSocket-Accept");
			if (header == null)
			{
				return false;
			}
			value = MelmeTro.includes.infoModal_rst.GetPathPart<string>(header.GetValue(), 608, 599);
			string expected = MelmeTro.includes.infoModal_rst.GetPathPart<string>(BufferHelper.J(acceptHash), 314, 269);
			if (StringIndexer.N<string, string>(value, expected, 640, 752) < 0)
			{
				return false;
			}
			// A subprotocol answered by the server must occur in the lowercased requested list;
			// when it does, the server's raw value replaces the requested one.
			header = HeaderCollection.FindHeader(gnp, "Sec-WebSocket-Protocol");
			if (header != null)
			{
				value = MelmeTro.includes.infoModal_rst.GetPathPart<string>(header.GetValue(), 1022, 969);
				if (IsEmpty(subprotocol) || subprotocol.ToLower().IndexOf(value) < 0)
				{
					return false;
				}
				subprotocol = header.GetValue();
			}
			return true;
		}

		/// <summary>
		/// Null frames are ignored. The isActive flag is claimed under SyncRoot, with
		/// WaitUntilDeadline between tries, so one SendFrame call at a time writes. The lock itself
		/// is released between the frame and each child frame, so the flag is what keeps frames
		/// from interleaving.
		/// </summary>
		private void SendFrame(WebSocketFrame frame)
		{
			if (frame != null)
			{
				object syncLock = SyncRoot;
				bool acquired = false;
				while (!acquired)
				{
					ItemForwarder.EnterLock<object>(syncLock, 'Ɏ', 550);
					try
					{
						if (!state.isActive)
						{
							state.isActive = true;
							acquired = true;
						}
					}
					finally
					{
						MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncLock, 808, 800);
					}
					if (!acquired)
					{
						WaitUntilDeadline();
					}
				}
				try
				{
					syncLock = SyncRoot;
					ItemForwarder.EnterLock<object>(syncLock, '\u0381', 1001);
					try
					{
						try
						{
							WriteBuffer(frame.Encode(), 1, null);
						}
						catch (Exception ex)
						{
							// A write failure ends the connection before it is rethrown with error
							// code 4001.
							ProcessConnection(false, false);
							string message = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Error sending packet: ", OpmlException.GetErrorText(ex), 599, 'ɮ');
							throw new OpmlException(ex, 4001, message);
						}
					}
					finally
					{
						MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncLock, 790, 798);
					}
					for (int i = 0; i < frame.GetChildCount(); i++)
					{
						syncLock = SyncRoot;
						ItemForwarder.EnterLock<object>(syncLock, 'ˠ', 648);
						try
						{
							try
							{
								WriteBuffer(frame.GetChild(i).Encode(), 1, null);
							}
							catch (Exception ex)
							{
								ProcessConnection(false, false);
								string message = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Error sending packet: ", OpmlException.GetErrorText(ex), 183, '\u008E');
								throw new OpmlException(ex, 4001, message);
							}
						}
						finally
						{
							MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncLock, 569, 561);
						}
					}
				}
				finally
				{
					// Released even after a write failure, so later sends do not wait forever.
					state.isActive = false;
				}
			}
		}

		/// <exclude/> 
		public void NotifyClose(int code, string description)
		{
			if (listener != null)
			{
				// Called with 0 and "OK" when the handshake succeeds.
				listener.OnConnected(code, description);
			}
		}

		/// <exclude/>
		public override void RaiseStatus(string message, int code, string description, string detail)
		{
			if (listener != null)
			{
				listener.OnConnectionStatus(message, code, description);
			}
		}

		/// <exclude/>
		public void NotifyDataReceived(int opcode, byte[] data, bool isFinal)
		{
			if (listener != null)
			{
				listener.OnDataIn(opcode, data, isFinal);
			}
		}

		/// <exclude/> 
		public void Disconnect(int code, string description)
		{
			// Reports the status before OnDisconnected, so the listener sees both for one close.
			RaiseStatus("Websocket disconnected.", code, description, "");
			if (listener != null)
			{
				listener.OnDisconnected(code, description);
			}
		}

		/// <exclude/>
		public override void RaiseClosed(int code, string description)
		{
			// A drop while closing reports the stored close code; a drop while handshaking or open
			// reports 1001 (going away); an already closed link reports nothing. Every path ends
			// in phase 3.
			if (state.offset == 2)
			{
				Disconnect(state.length, state.tag);
			}
			else if (state.offset != 3)
			{
				Disconnect(1001, WebSocketFrame.GetCloseReason(1001));
			}
			state.offset = 3;
		}

		/// <exclude/>
		public override void OnErrorReported(int code, string description)
		{
			if (listener != null)
			{
				listener.OnError(code, description);
			}
		}

		/// <exclude/>
		public override void ReportPair(string name, string value)
		{
			if (listener != null)
			{
				listener.OnHeader(name, value);
			}
		}

		/// <exclude/> 
		public override void RaiseDisconnectRequested()
		{
			// The listener hears OnReadyToSend only while the connection is open.
			if (state.offset == 1)
			{
				if (listener != null)
				{
					listener.OnReadyToSend();
				}
			}
		}

		/// <exclude/>
		public override void ReportFlags(string name, bool[] flags)
		{
			if (listener != null)
			{
				listener.OnRedirect(name, flags);
			}
		}

		/// <exclude/>
		public override void ReportRecord(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			if (listener != null)
			{
				listener.OnSetCookie(first, second, third, fourth, fifth, flag);
			}
		}

		/// <summary>Connects to host (a name or address) with the handshake for url (its scheme, port, path and Host header).</summary>
		public void ConnectTo(string host, string url)
		{
			// The host override lasts only for this connect and is cleared even when the connect
			// throws.
			connectHost = host ?? "";
			try
			{
				ConnectUrl(url);
			}
			finally
			{
				connectHost = "";
			}
		}

		// The component's names for the client's members.
		public bool IsAcceptingData() { return IsReadEnabled(); }
		public void SetAcceptData(bool value) { cY(value); }
		public string GetAuthorization() { return fr(); }
		public void SetAuthorization(string value) { iJ(value); }
		public int GetAuthScheme() { return fh(); }
		public void SetAuthScheme(int value) { @if(value); }
		public EntryList GetCookies() { return QU(); }
		/// <summary>
		/// Both this setter and SendData send the bytes at once through SendBytes.
		/// </summary>
		public void SetDataToSend(byte[] data) { SendBytes(data); }
		public void SendData(byte[] data) { SendBytes(data); }
		public FirewallSettings GetFirewall() { return GetFirewallSettings(); }
		public void SetFirewall(FirewallSettings value) { SetFirewallSettings(value); }
		public int GetFollowRedirects() { return QJ(); }
		public void SetFollowRedirects(int value) { ic(value); }
		public string GetOtherHeaders() { return QP(); }
		public void SetOtherHeaders(string value) { iA(value); }
		public EntryList GetParsedHeaders() { return Qi(); }
		public string GetTransferredHeaders() { return QS(); }
		public string GetUser() { return fm(); }
		public void SetUser(string value) { iV(value); }
		public string GetPassword() { return fc(); }
		public void SetPassword(string value) { iL(value); }
		public AuthSettings GetProxy() { return fW(); }
		public void SetProxy(AuthSettings value) { hp(value); }
		/// <summary>The certificate a server's is accepted by (the socket's trusted one), the client's own, and the server's last.</summary>
		public CertificateHolder GetAcceptServerCert() { return GetClientCertificate(); }
		public void SetAcceptServerCert(CertificateHolder value) { SetClientCertificate(value); }
		public CertificateHolder GetClientCert() { return GetOwner(); }
		public void SetClientCert(CertificateHolder value) { SetOwner(value); }
		public CertificateHolder GetServerCert() { return GetCachedSslCertificate(); }

		/// <summary>
		/// Null and zero-length strings both count as empty.
		/// </summary>
		private static bool IsEmpty(string value)
		{
			return value == null || ValueHelper.MeasureStringLength<string>(value, 414, 395) <= 0;
		}
	}
}

/*
 * Implements the client side of a WebSocket connection on top of the Rdp base: jl adds the upgrade
 * headers, K(true) checks the reply with IsHandshakeValid and opens the connection, and K(false)
 * runs the close handshake. Outgoing text, buffers and streams are wrapped in RYM frames and
 * written by SendFrame, which lets only one sender through at a time using the sending flag.
 * Incoming bytes reach Yk, collect in receiveBuffer and are parsed frame by frame; pings are
 * answered, close frames end the connection, and other frames go to the binary handler and the
 * listener. The lifecycle value in state.S decides which path each call takes, and events are
 * forwarded to the RBk listener in state.R when one was passed as sender.
 */
using System;
using System.IO;

namespace kwo170n
{
	/// <summary>WebSocket connection implementation.</summary>
	internal sealed class RYX : Rdp
	{
		/// <summary>
		/// Values of state.S; K, Yk, YU and the send methods branch on them, and the class starts
		/// and resets to StateClosed.
		/// </summary>
		private const int StateConnecting = 0;
		private const int StateOpen = 1;
		private const int StateClosing = 2;
		private const int StateClosed = 3;

		/// <summary>
		/// Frame opcodes as used by the WebSocket protocol; YR also uses opcode 0, which marks a
		/// continuation frame of a streamed message.
		/// </summary>
		private const int OpcodeText = 1;
		private const int OpcodeBinary = 2;
		private const int OpcodeClose = 8;
		private const int OpcodePing = 9;
		private const int OpcodePong = 10;

		/// <summary>
		/// Protocol version written in the Sec-WebSocket-Version header and passed to every RYM
		/// frame built in this class.
		/// </summary>
		private const int WebSocketVersion = 13;

		/// <summary>The cross-domain request origin.</summary>
		private string origin;

		/// <summary>Sub-protocol name.</summary>
		private string subProtocol;

		/// <summary>WebSocket package parser.</summary>
		private RYM frame;

		/// <summary>Cache for not decoded received package.</summary>
		private ByteArrayBuilder receiveBuffer;

		/// <summary>True while a package is being sent.</summary>
		private bool sending;

		/// <summary>Binary messages handler.</summary>
		private StreamWrapperBase binaryHandler;

		/// <summary>Number of bytes of the last message actually sent.</summary>
		private int bytesSent;

		/// <summary>
		/// Shared connection state: S holds the lifecycle value, D the message type, A the maximum
		/// frame size (131072 by default, set through MaxFrameSize), k and c the close code and
		/// text reported on disconnect, j and W a pending close code and text set through
		/// parameters, v the handshake key, q the BufferMessage flag and R the listener.
		/// </summary>
		private RwE.Y state;

		/// <summary>Initializes new instance of <see cref="RYX"/> class.</summary>
		/// <param name="sender">Sender instance.</param>
		/// <param name="context">Context object.</param>
		public RYX(object sender, object context) : base(sender, context)
		{
			state.R = null;
			state.S = StateClosed;
			state.D = 0;
			origin = "";
			subProtocol = "";
			state.A = 131072;
			// The parser and buffer must exist before ResetDefaults runs, because it calls
			// frame.T() and receiveBuffer.y().
			frame = new RYM();
			receiveBuffer = new ByteArrayBuilder();
			sending = false;
			state.k = 1000;
			state.c = RYM.u(1000);
			state.j = -1;
			state.W = "";
			state.v = "";
			binaryHandler = null;
			state.q = false;
			bytesSent = 0;
			// Listener events are forwarded only when the sender is an RBk; otherwise state.R
			// stays null and the notification methods do nothing.
			if (sender is RBk)
			{
				state.R = (RBk)sender;
			}
			ResetDefaults();
		}

		/// <summary>Resets internal parameters to default.</summary>
		private void ResetDefaults()
		{
			// state.R is not touched, so a reset keeps the listener set by the constructor.
			state.S = StateClosed;
			state.D = 0;
			origin = "";
			subProtocol = "";
			state.A = 131072;
			frame.T();
			receiveBuffer.y();
			sending = false;
			state.k = 1000;
			state.c = RYM.u(1000);
			// -1 means no disconnect code was set; K(false) then falls back to 1000.
			state.j = -1;
			state.W = "";
			state.v = "";
			binaryHandler = null;
			state.q = false;
			bytesSent = 0;
			pJ(1);
			this.E(true);
			glb = "WS";
			gku = "WS";
			glc = "WSS";
		}

		/// <summary>Determines whether connection is established.</summary>
		/// <returns>True if connection is active, otherwise false.</returns>
		public bool N()
		{
			// During the handshake only the mI() result counts; afterwards the state must also be
			// open, so a closing connection reports false.
			if (state.S == StateConnecting)
			{
				return mI();
			}
			return mI() && state.S == StateOpen;
		}

		/// <summary>Connects or disconnects.</summary>
		/// <param name="connect">True - connects, otherwise - disconnect.</param>
		public void K(bool connect)
		{
			if (connect)
			{
				// Connecting while closing or closed is allowed; only an open connection is
				// rejected, with code 104.
				if (state.S == StateOpen)
				{
					throw new CodedException(104, "Already connected. If you want to reconnect, close the current connection first.");
				}
				bytesSent = 0;
				state.S = StateConnecting;
				pJ(1);
				this.E(true);
				bq(1);
				// Status code and text come from the status line returned by Ks(); for example a
				// 101 reply goes on to the header checks, while a 404 marks the connection closed
				// and raises a broken-connection status.
				int statusCode = FLY.y(br(Ks()));
				string statusText = bk(Ks()) as string;
				if (statusCode == 101)
				{
					// A 101 reply with bad headers is answered with a close frame carrying 1002,
					// and the state becomes closing so the peer's close reply, handled in Yk,
					// finishes the shutdown.
					if (!IsHandshakeValid())
					{
						statusCode = 1002;
						statusText = RYM.u(1002);
						YI(4003, "Invalid handshake packet.");
						lY("Websocket connection broken.", statusCode, statusText, "");
						SendFrame(RYM.f(WebSocketVersion, statusCode, statusText, true));
						state.S = StateClosing;
					}
					else
					{
						this.vp(false, this.gg());
						lY("Websocket connection complete.", 0, "OK", "");
						m(0, "OK");
						// State is set to open before bd(), which notifies the listener only when
						// the state is open.
						state.S = StateOpen;
						this.Yk(ComponentCore.gfr, false);
						Fh(true);
						bd();
					}
				}
				else
				{
					state.S = StateClosed;
					lY("Websocket connection broken.", statusCode, statusText, "");
				}
			}
			else
			{
				// Disconnecting anything other than an open connection returns without doing
				// anything.
				if (state.S != StateOpen)
				{
					return;
				}
				state.S = StateClosing;
				try
				{
					// Example: with DisconnectStatusCode set to 1001 and no description, k becomes
					// 1001 and c the text from RYM.u(1001); with nothing set, 1000 is used.
					state.k = state.j > -1 ? state.j : 1000;
					state.c = IsNullOrEmpty(state.W) ? RYM.u(state.k) : state.W;
					// The pending code and text are cleared so a later disconnect falls back to
					// the defaults again.
					state.j = -1;
					state.W = "";
					try
					{
						SendFrame(RYM.f(WebSocketVersion, state.k, state.c, true));
					}
					catch (CodedException error)
					{
						// Send failures are rethrown under code 4002 with the original message.
						throw new CodedException(4002, error.B());
					}
					// Waits for the peer's close frame: Yk sets the state to closed when it
					// arrives, which ends the loop, as does mI() returning false.
					while (mI() && state.S == StateClosing)
					{
						tK();
						((ComponentCore)this).B();
					}
				}
				finally
				{
					// Whatever happens, the connection is left closed.
					state.S = StateClosed;
				}
			}
		}

		/// <summary>Gets the current message type.</summary>
		/// <returns>The current message type.</returns>
		public int a()
		{
			return state.D;
		}

		/// <summary>Sets the current message type.</summary>
		/// <param name="messageType">The current message type.</param>
		public void u(int messageType)
		{
			// Value 1 forces text frames in cx and 2 binary, 0 lets cx detect the type, and any
			// other value is used as the opcode itself.
			state.D = messageType;
		}

		/// <summary>Sends buffer.</summary>
		/// <param name="buffer">The source buffer.</param>
		/// <param name="offset">Index of first element.</param>
		/// <param name="count">Elements count.</param>
		public override void cx(byte[] buffer, int offset, int count)
		{
			// Null or empty buffers are ignored without error, even when not connected.
			if (buffer == null || buffer.Length == 0)
			{
				return;
			}
			if (state.S != StateOpen)
			{
				throw new CodedException(RdL.e, "Action impossible while not connected.");
			}
			int opcode;
			switch (state.D)
			{
				case 0:
					// RYM.u checks the given range; a true result sends a text frame, otherwise
					// binary.
					opcode = RYM.u(buffer, offset, count) ? OpcodeText : OpcodeBinary;
					break;
				case 1:
					opcode = OpcodeText;
					break;
				case 2:
					opcode = OpcodeBinary;
					break;
				default:
					opcode = state.D;
					break;
			}

			// bytesSent is zeroed first so a failed send leaves D() at 0; it is set to count only
			// after SendFrame returns.
			bytesSent = 0;
			SendFrame(new RYM(WebSocketVersion, opcode, true, buffer, offset, count, state.A));
			bytesSent = count;
		}

		/// <summary>Gets the cross-domain request origin.</summary>
		/// <returns>The cross-domain request origin.</returns>
		public string X()
		{
			return origin;
		}

		/// <summary>Sets the cross-domain request origin.</summary>
		/// <param name="value">The cross-domain request origin.</param>
		public void X(string value)
		{
			origin = value;
		}

		/// <summary>Gets the sub-protocol.</summary>
		/// <returns>The sub-protocol.</returns>
		public string f()
		{
			return subProtocol;
		}

		/// <summary>Sets the sub-protocol.</summary>
		/// <param name="value">The sub-protocol.</param>
		public void S(string value)
		{
			subProtocol = value;
		}

		/// <summary>Gets the number of bytes of the last message actually sent.</summary>
		/// <returns>The number of bytes.</returns>
		public int D()
		{
			return bytesSent;
		}

		/// <summary>Connects to other side.</summary>
		/// <param name="url">Host URL in format: ws://host[:port] or wss://host[:port].</param>
		public void v(string url)
		{
			// bs stores the URL before K(true) opens the connection.
			bs(url);
			K(true);
		}

		/// <summary>Disconnects.</summary>
		public void v()
		{
			K(false);
		}

		/// <summary>Sends text message to other side.</summary>
		/// <param name="message">Message to be sent.</param>
		public void g(string message)
		{
			// A message that IsNullOrEmpty treats as empty is skipped before the state check, so
			// it does not throw when disconnected.
			if (IsNullOrEmpty(message))
			{
				return;
			}
			if (state.S != StateOpen)
			{
				throw new CodedException(RdL.e, "Action impossible while not connected.");
			}
			bytesSent = 0;
			// The text becomes bytes through TextByteUtil.HW and goes out as one final text frame
			// built with state.A.
			byte[] data = TextByteUtil.HW(message) as byte[];
			SendFrame(new RYM(WebSocketVersion, OpcodeText, true, data, 0, data.Length, state.A));
			bytesSent = data.Length;
		}

		/// <summary>Sets the object implementing IQueueHandler interface for binary message handling.</summary>
		/// <param name="handler">Binary messages handler.</param>
		public void w(StreamWrapperBase handler)
		{
			binaryHandler = handler;
		}

		/// <summary>Resets internal parameters to default.</summary>
		public void O()
		{
			// Base parameters are reset first, then this class's fields through ResetDefaults.
			base.bp();
			ResetDefaults();
		}

		/// <summary>Gets or sets parameter value.</summary>
		/// <param name="parameter">Parameter definition.</param>
		/// <returns>Value.</returns>
		protected internal override string dx(RTZ parameter)
		{
			// Each known name returns its value when parameter.a() is true and stores the new
			// value otherwise; StatusLine, TransferredData and URL accept no writes, and every
			// write ends by returning an empty string.
			if (parameter.y("StatusLine"))
			{
				if (parameter.a())
				{
					return Ks();
				}
			}
			else if (parameter.y("TransferredData"))
			{
				if (parameter.a())
				{
					return TextByteUtil.Hi(EI());
				}
			}
			else if (parameter.y("MaxFrameSize"))
			{
				if (parameter.a())
				{
					return ConcatProxy.K<object, object>("", state.A, '\u0095', 'ê');
				}
				// The new maximum applies to frames created afterwards by cx and g and to the read
				// buffer in YR.
				state.A = parameter.yx();
			}
			else if (parameter.y("DisconnectStatusCode"))
			{
				if (parameter.a())
				{
					return ConcatProxy.K<object, object>("", state.j, 'ȓ', 'ɬ');
				}
				// Used by the next K(false), which then resets it to -1.
				state.j = parameter.yx();
			}
			else if (parameter.y("DisconnectStatusDescription"))
			{
				if (parameter.a())
				{
					return state.W;
				}
				state.W = parameter.C() as string;
			}
			else if (parameter.y("BufferMessage"))
			{
				if (parameter.a())
				{
					return ConcatProxy.K<object, object>("", state.q, 'ƒ', 'ǭ');
				}
				// When true, Yk handles a frame only once frame.u() reports it, skipping frames
				// that only frame.L() reports.
				state.q = parameter.B();
			}
			else if (parameter.y("URL"))
			{
				if (parameter.a())
				{
					return TwoPartConcatProxy.B<string, string>("", lJ(), 'Ɋ', 602);
				}
			}
			else
			{
				return base.dx(parameter);
			}

			return "";
		}

		/// <summary>Gets additional client information.</summary>
		protected internal override void bb()
		{
		}

		/// <summary>Puts initiating message in buffer.</summary>
		/// <param name="request">Buffer.</param>
		protected internal override void jl(Riw request)
		{
			// Each header line is terminated with CRLF.
			request.Fz("Upgrade: websocket").Fz("\r\n");
			request.Fz("Connection: Upgrade").Fz("\r\n");
			// A fresh random 16-byte key is made for every handshake and kept in state.v so
			// IsHandshakeValid can check the Sec-WebSocket-Accept reply against it.
			state.v = TextByteUtil.L(EZd.yR(16));
			request.Fz(TwoPartConcatProxy.B<string, string>("Sec-WebSocket-Key: ", state.v, '»', 171)).Fz("\r\n");
			request.Fz(ConcatProxy.K<object, object>("Sec-WebSocket-Version: ", WebSocketVersion, 'λ', 'τ')).Fz("\r\n");
			// The protocol header is sent only when a sub-protocol was set; IsHandshakeValid
			// rejects a reply naming a protocol when none was requested.
			if (!IsNullOrEmpty(subProtocol))
			{
				request.Fz(TwoPartConcatProxy.B<string, string>("Sec-WebSocket-Protocol: ", subProtocol, 'w', 103)).Fz("\r\n");
			}

			// An unset origin is sent as the literal text null.
			request.Fz("Origin: " + (IsNullOrEmpty(origin) ? "null" : origin)).Fz("\r\n");
		}

		/// <summary>Asynchronous callback function used to asynchronous data receiving.</summary>
		/// <param name="data">Received bytes.</param>
		/// <param name="broken">Is broken connection.</param>
		public override void Yk(byte[] data, bool broken)
		{
			try
			{
				// Only open and closing connections parse frames; other states keep or pass on the
				// raw bytes.
				switch (state.S)
				{
					case StateOpen:
					case StateClosing:
						// New data is appended to leftover bytes from earlier calls, since a frame
						// can span several reads.
						receiveBuffer.m(data);
						int consumed;
						do
						{
							// The parser reads from the start of the buffer and the consumed bytes
							// are removed, so the next pass starts at the next frame.
							consumed = frame.B(receiveBuffer.D(), 0);
							receiveBuffer.w(0, consumed);
							// Neither flag set means the frame is incomplete; the remaining bytes
							// wait for more data.
							if (!(frame.u() || frame.L()))
							{
								break;
							}
							if (frame.u() || !state.q)
							{
								switch (frame.J())
								{
									case OpcodePing:
										byte[] pingData = frame.C() as byte[];
										// A ping is answered with a pong carrying the same
										// payload.
										SendFrame(new RYM(WebSocketVersion, OpcodePong, true, pingData, 0, pingData.Length, -1));
										break;
									case OpcodeClose:
										// In closing state this is the peer's reply to our close
										// frame, so the disconnect is reported with the code and
										// text stored by K(false).
										if (state.S == StateClosing)
										{
											this.g(state.k, state.c);
											state.S = StateClosed;
											v(false, false);
										}
										else
										{
											state.S = StateClosing;
											state.k = 1000;
											state.c = RYM.u(state.k);
											byte[] closeData = frame.C() as byte[];
											if (closeData != null && closeData.Length > 0)
											{
												// The first two payload bytes give the peer's close
												// code and the rest its text; a close frame with no
												// payload keeps 1000 and its default text.
												state.k = (int)RYM.P(closeData, 0, 2);
												state.c = TextByteUtil.SW(closeData, 2, closeData.Length - 2);
												if (IsNullOrEmpty(state.c))
												{
													state.c = RYM.u(state.k);
												}
											}

											try
											{
												// The reply uses 1000 whatever the peer sent; a send
												// failure is ignored, and the finally block still
												// reports the peer's code and closes.
												SendFrame(RYM.f(WebSocketVersion, 1000, RYM.u(1000), true));
											}
											catch (Exception)
											{
											}
											finally
											{
												this.g(state.k, state.c);
												state.S = StateClosed;
												v(false, false);
											}
										}

										break;
									default:
										byte[] message;
										// A frame reported complete by u() yields its data from
										// C(); otherwise the data comes from O().
										if (frame.u())
										{
											message = frame.C() as byte[];
										}
										else
										{
											message = frame.O() as byte[];
										}

										// Pong payloads are not given to the binary handler but
										// still reach the listener through a(); handler errors go
										// to dl without stopping parsing.
										if (frame.J() != OpcodePong)
										{
											try
											{
												if (binaryHandler != null)
												{
													binaryHandler.jY(message);
												}
											}
											catch (Exception error)
											{
												dl(error);
											}
										}

										// Empty messages are not forwarded to the listener.
										if (message != null && message.Length > 0)
										{
											this.a(frame.J(), message, frame.u());
										}

										break;
								}

								// After a complete frame the parser is reset with T(); otherwise
								// B() is called so parsing goes on with the rest of the message.
								if (frame.u())
								{
									frame.T();
								}
								else
								{
									frame.B();
								}
							}
						}
						while (consumed > 0 && receiveBuffer.X() > 0);
						break;
					case StateConnecting:
						// When Hj equals 3 the raw data is kept in receiveBuffer instead of going
						// to the base; on a broken connection ComponentCore.U is appended as well.
						if (this.Hj == 3)
						{
							receiveBuffer.m(data);
							if (broken)
							{
								receiveBuffer.m(ComponentCore.U);
							}
						}
						else
						{
							base.Yk(data, broken);
						}

						break;
					default:
						base.Yk(data, broken);
						break;
				}
			}
			catch (Exception error)
			{
				// Errors are reported through dl instead of thrown, with other exception types
				// wrapped in CodedException.
				dl(error is CodedException ? (CodedException)error : new CodedException(error));
			}
		}

		/// <summary>Writes from source stream into socket.</summary>
		/// <param name="source">Source stream.</param>
		/// <param name="closeSource">Is asynchronous write.</param>
		public override void YR(StreamWrapperBase source, bool closeSource)
		{
			if (state.S != StateOpen)
			{
				throw new CodedException(RdL.e, "Action impossible while not connected.");
			}

			try
			{
				try
				{
					// Throws unless ghv.Ml() is true or H() is nonzero.
					if (!(ghv.Ml() || ((RdS)this).H() != 0))
					{
						throw new CodedException(ComponentCore.r, "This operation cannot be performed in a non-blocking manner.");
					}

					// Each read fills at most state.A bytes, so each frame holds at most one
					// buffer.
					byte[] buffer = new byte[state.A];
					int read = -1;
					RYM pending = null;
					int pendingCount = 0;
					int opcode = OpcodeBinary;
					// Message type 1 streams text; 0, 2 and any other value stream binary.
					switch (state.D)
					{
						case 0:
						case 2:
							opcode = OpcodeBinary;
							break;
						case 1:
							opcode = state.D;
							break;
					}

					bytesSent = 0;
					// Each chunk is held back one round: when the next arrives, the held frame is
					// sent as non-final, and opcode 0 is used after the first frame. Example:
					// reads of 100, 100 and 20 bytes send two non-final frames and a final 20-byte
					// one, leaving bytesSent at 220.
					while ((read = source.cY(buffer, 0, buffer.Length)) > 0)
					{
						object syncRoot;
						Yd.w<object>(syncRoot = ((ComponentCore)this).A, 608, 599);
						try
						{
							if (pending != null)
							{
								pending.T(false);
								SendFrame(pending);
								bytesSent += pendingCount;
							}

							pending = new RYM(WebSocketVersion, opcode, true, buffer, 0, read, -1);
							pendingCount = read;
							opcode = 0;
						}
						finally
						{
							MonitorExitProxy.e<object>(syncRoot, 429, 'Ǚ');
						}
					}

					// The last held frame is sent as final; an empty stream sends nothing.
					if (pending != null)
					{
						pending.T(true);
						SendFrame(pending);
						bytesSent += pendingCount;
					}
				}
				catch (IOException error)
				{
					// IOExceptions from the stream are rethrown as code 305.
					throw new CodedException(305, TwoPartConcatProxy.B<string, string>("Cannot read from stream: ", CodedException.P(error), 'ĳ', 291));
				}
			}
			finally
			{
				try
				{
					// The source is closed only when closeSource is true; IOExceptions from
					// closing are ignored.
					if (closeSource && source != null)
					{
						source.bF();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>Checks the handshake response headers.</summary>
		/// <returns>True if the handshake response is valid.</returns>
		private bool IsHandshakeValid()
		{
			// Upgrade, Connection and Sec-WebSocket-Accept must all be present and pass their
			// checks; a missing header or a negative comparison result returns false.
			RLj header = RjM.C(base.y, "Upgrade") as RLj;
			if (header == null)
			{
				return false;
			}
			if (MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(header.v(), 115, 'T'), "websocket", 200, 130) < 0)
			{
				return false;
			}

			header = RjM.C(base.y, "Connection") as RLj;
			if (header == null)
			{
				return false;
			}
			if (MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(header.v(), 698, 'ʝ'), "upgrade", 184, 242) < 0)
			{
				return false;
			}

			// The expected accept value is built from the key sent in jl joined with a fixed
			// suffix, transformed by TextByteUtil.K and encoded with TextByteUtil.L before the
			// comparison.
			object accept = TextByteUtil.HP(TwoPartConcatProxy.B<string, string>(state.v, "258EAFA5-E914-47DA-95CA-C5AB0DC85B11", 'W', 71));
			accept = TextByteUtil.K(7, accept as byte[]);
			header = RjM.C(base.y, "Sec-WebSocket-Accept") as RLj;
			if (header == null)
			{
				return false;
			}
			if (MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(header.v(), 161, '\u0086'), Http2ConnectionState.T<string>(TextByteUtil.L((byte[])accept), 296, 'ď'), 985, 915) < 0)
			{
				return false;
			}

			header = RjM.C(base.y, "Sec-WebSocket-Protocol") as RLj;
			if (header != null)
			{
				string protocol = Http2ConnectionState.T<string>(header.v(), 691, 'ʔ');
				// A returned protocol is accepted only if one was requested and the lowercased
				// requested value contains it; the server's value then replaces subProtocol.
				if (IsNullOrEmpty(subProtocol) || subProtocol.ToLower().IndexOf(protocol) < 0)
				{
					return false;
				}

				subProtocol = header.v();
			}

			return true;
		}

		/// <summary>Sends package.</summary>
		/// <param name="packet">Package to be sent.</param>
		private void SendFrame(RYM packet)
		{
			// A null frame is ignored.
			if (packet == null)
			{
				return;
			}

			// While another send is running this call spins on tK() until the sending flag clears.
			while (sending)
			{
				tK();
			}

			object syncRoot;
			Yd.w<object>(syncRoot = ((ComponentCore)this).A, 786, 805);
			try
			{
				sending = true;
			}
			finally
			{
				MonitorExitProxy.e<object>(syncRoot, 162, 'Ö');
			}

			try
			{
				Yd.w<object>(syncRoot = ((ComponentCore)this).A, 754, 709);
				try
				{
					try
					{
						// The frame's own bytes from g() go out first, then each of its N() parts
						// from B(index), each in its own guarded block.
						this.O(packet.g(), 1);
					}
					catch (Exception error)
					{
						// A failed write drops the connection with v(false, false) and rethrows as
						// code 4001.
						v(false, false);
						throw new CodedException(error, 4001, TwoPartConcatProxy.B<string, string>("Error sending packet: ", CodedException.P(error), '.', 62));
					}
				}
				finally
				{
					MonitorExitProxy.e<object>(syncRoot, 783, 'ͻ');
				}

				for (int index = 0; index < packet.N(); index++)
				{
					Yd.w<object>(syncRoot = ((ComponentCore)this).A, 341, 354);
					try
					{
						try
						{
							this.O(packet.B(index).g(), 1);
						}
						catch (Exception error)
						{
							v(false, false);
							throw new CodedException(error, 4001, TwoPartConcatProxy.B<string, string>("Error sending packet: ", CodedException.P(error), '\u008E', 158));
						}
					}
					finally
					{
						MonitorExitProxy.e<object>(syncRoot, 302, 'Ś');
					}
				}
			}
			finally
			{
				// The flag is cleared even after a failure so later sends are not blocked.
				sending = false;
			}
		}

		/// <summary>Handles connected event.</summary>
		/// <param name="code">Message number.</param>
		/// <param name="text">Message.</param>
		public void m(int code, string text)
		{
			if (state.R != null)
			{
				state.R.Wo(code, text);
			}
		}

		/// <summary>Handles connection status event.</summary>
		/// <param name="message">Message.</param>
		/// <param name="code">Status code.</param>
		/// <param name="description">Additional information.</param>
		/// <param name="context">Context object.</param>
		public override void lY(string message, int code, string description, string context)
		{
			if (state.R != null)
			{
				state.R.Rn(message, code, description);
			}
		}

		/// <summary>Handles incoming data messages event.</summary>
		/// <param name="opcode">Message type.</param>
		/// <param name="data">Data array.</param>
		/// <param name="isFinal">Is final segment.</param>
		public void a(int opcode, byte[] data, bool isFinal)
		{
			if (state.R != null)
			{
				state.R.Ro(opcode, data, isFinal);
			}
		}

		/// <summary>Handles disconnect event.</summary>
		/// <param name="code">Status code.</param>
		/// <param name="description">Status description.</param>
		public void g(int code, string description)
		{
			// The status event is raised before the disconnect event, in that order.
			lY("Websocket disconnected.", code, description, "");
			if (state.R != null)
			{
				state.R.Wq(code, description);
			}
		}

		/// <summary>Handles disconnect event.</summary>
		/// <param name="code">Message number.</param>
		/// <param name="description">Message.</param>
		public override void YU(int code, string description)
		{
			// A closing connection reports the stored code; a drop while open or connecting
			// reports 1001; an already closed one raises nothing, so no second event follows the
			// close finished in Yk.
			if (state.S == StateClosing)
			{
				this.g(state.k, state.c);
			}
			else if (state.S != StateClosed)
			{
				this.g(1001, RYM.u(1001));
			}

			state.S = StateClosed;
		}

		/// <summary>Handles error event.</summary>
		/// <param name="code">Error code.</param>
		/// <param name="description">Error description.</param>
		public override void YI(int code, string description)
		{
			if (state.R != null)
			{
				state.R.WG(code, description);
			}
		}

		/// <summary>Handles debug event.</summary>
		/// <param name="direction">Message type.</param>
		/// <param name="message">Debug message.</param>
		public override void Yp(string direction, string message)
		{
			if (state.R != null)
			{
				state.R.Wd(direction, message);
			}
		}

		/// <summary>Handles ready-to-send event.</summary>
		public override void bd()
		{
			// Ready-to-send is reported only on an open connection.
			if (state.S == StateOpen && state.R != null)
			{
				state.R.FY();
			}
		}

		/// <summary>Handles service state event.</summary>
		/// <param name="message">Message.</param>
		/// <param name="states">Service state.</param>
		public override void Yn(string message, bool[] states)
		{
			if (state.R != null)
			{
				state.R.Wj(message, states);
			}
		}

		/// <summary>Handles scan dialog state event.</summary>
		/// <param name="message">Message.</param>
		/// <param name="language">Language.</param>
		/// <param name="name">Name.</param>
		/// <param name="valueKind">ValueKind.</param>
		/// <param name="buttons">Buttons.</param>
		/// <param name="isPassword">IsPassword.</param>
		public override void Y(string message, string language, string name, string valueKind, string buttons, bool isPassword)
		{
			if (state.R != null)
			{
				state.R.s(message, language, name, valueKind, buttons, isPassword);
			}
		}

		/// <summary>
		/// Treats null as empty, and also any string for which aR.h returns zero or less.
		/// </summary>
		private static bool IsNullOrEmpty(string value)
		{
			return value == null || !(aR.h<string>(value, 'Ɋ', 'ȯ') > 0);
		}
	}
}

using System;

namespace Asn1Codec {
	sealed class TelnetClient : SocketTransfer {
		#region Constants

		internal const int DefaultBufferSize = 4000;

		public const int OptionLimit = 191;

		public const int InvalidResponseCode = 4001;

		// Declare the escape byte as a constant. This is because we declare it as 255, 
		// and you have to explicitly cast it to a signed byte.
		private const byte IAC = 255;

		// Declare our do, dont, will, wont, start, and end constants.
		private const byte DO = 253;
		private const byte DONT = 254;
		private const byte WILL = 251;
		private const byte WONT = 252;
		private const byte SB = 250;
		private const byte SE = 240;

		// Declare our constants that are used for the state engine.
		private const int STATE_NORMAL = 1;
		private const int STATE_ESC = 2;
		private const int STATE_SB = 3;
		private const int STATE_SB_ESC = 4;
		private const int STATE_DO = 5;
		private const int STATE_DONT = 6;
		private const int STATE_WILL = 7;
		private const int STATE_WONT = 8;

		/// <summary>
		/// 23 is the standard Telnet port, which the session reset also uses.
		/// </summary>
		internal const int InitialOption = 23;

		internal const int MaxQueueLength = 992;

		#endregion

		#region Variables

		// Declare our internal variables. We use a variable to keep the state, and another
		// variable to keep the current sub-option.
		private Asn1UtcTimeReader.DecodedTag state;

		#endregion

		#region Construction
		public TelnetClient(object owner, object context) : base(owner, context) {
			// We set the current state to normal.
			state.Number = STATE_NORMAL;

			state.IsConstructed = false;

			// Create our buffer. We'll use this for incoming data.
			state.Class = new ByteBuffer3();

			state.Content = null;

			// Check incoming data handler.
			if (owner is IRequestHandler) {
				state.Content = (IRequestHandler) owner;
			}

			// Initialize our socket.
			ResetSession();
		}
		// This function is called when resetting a connection.
		public override void ResetState() {
			// Reset ourselves.
			ResetSession();
		}

		// This function resets a telnet socket.
		private void ResetSession() {
			// We set the current state to normal.
			state.Number = STATE_NORMAL;

			state.IsConstructed = false;

			// Create our buffer. We'll use this for incoming data.
			state.Class = new ByteBuffer3();

			try {
				SetRemotePort(23);
			}
			catch (PgpException) {
			}

			// The reset puts back the normal state, cooked mode and an empty buffer, so parsing a
			// new connection never resumes inside an old escape sequence.
			ExpectedCode = 23;
		}
		#endregion

		#region Send
		public void SendText(string host) {
			SetRemoteHost(host);
			SetConnection(true);
		}

		internal void GetBuffer() {
			ReadOutputBytes();
			ReleaseConnection();
		}

		internal override void OverrideProtocolVersion() {
			PO = GetConnectionState();

			// A connection state of zero is replaced by one, so the value stored here is never
			// zero.
			if (PO == 0) {
				PO = 1;
			}
		}

		public void SendBytes(byte[] data, int index, int length) {
			Send(data, index, length);
		}
		public void SendCommand(byte command, byte option) {
			// Create our buffer.
			System.Array buffer;

			// Initialize our buffer with default options.
			Object veA = new byte[3];
			((byte[])(veA))[0] = IAC;
			((byte[])(veA))[1] = command;
			(veA as byte[])[2] = option;
			buffer = (byte[])veA;

			// Send our buffer.
			SendData2((byte[]) (object)buffer);
		}

		public void SetOverwrite(bool raw) {
			state.IsConstructed = raw;
		}

		public bool GetBacklog() {
			return state.IsConstructed;
		}

		public void SendData2(byte[] data) {
			// Send the bytes.
			SendBytes(data, 0, data.Length);
		}

		public void SendEscapedByte(int value) {
			// Initialize our buffer.
			System.Array buffer = new byte[2];
			((byte[])(buffer))[0] = IAC;
			((byte[])(buffer))[1] = (byte) value;

			// Send our buffer.
			SendData2((object) buffer as byte[]);
		}

		public void SendDo(int option) {
			// Send our command.
			SendCommand(DO, (byte) option);
		}

		public void SetTypeOfService(int option) {
			// Send our command.
			SendCommand(DONT, (byte) option);
		}

		public void SendWill(int option) {
			// Send our command.
			SendCommand(WILL, (byte) option);
		}

		public void SendWont(int option) {
			// Send our command.
			SendCommand(WONT, (byte) option);
		}

		// This subnegotiates a string of bytes.
		public void SendBytes2(byte[] data) {
			// Subnegotiate.
			SendSubnegotiation(data, 0, data.Length);
		}

		// This function subnegotiates a string of bytes starting at the specified index.
		public void SendSubnegotiation(byte[] data, int index, int length) {
			// Create our buffer.
			System.Array startArgs;

			// Initialize our buffer.
			System.Array jroArg = new byte[2];
			((byte[])(jroArg))[0] = IAC;
			((byte[])(jroArg))[1] = SB;
			startArgs = (byte[])jroArg;

			// Send our buffer.
			SendData2((object) startArgs as byte[]);

			// Send the data.
			Send(data, index, length);

			// Initialize our buffer.
			jroArg = new byte[2];
			((byte[])(jroArg))[0] = IAC;
			((byte[])(jroArg))[1] = SE;
			System.Array sArgs = jroArg;

			// Send our buffer.
			SendData2((object) sArgs as byte[]);
		}
		#endregion

		#region On

		private void FlushData() {
			// Check if we have data.
			if (state.Class.j() > 0) {
				// We handle the data.
				OnDataReceived2(state.Class.r());

				// We clear the data.
				state.Class.O();
			}
		}
		#endregion

		#region Handling

		public override void OnReceived(byte[] data, bool first) {
			// Declare our variables.
			int i = 0;
			Byte c;

			// Go through each byte in the data.
			while (i < data.Length) {
				// Check if we're in raw mode.
				if (state.IsConstructed) {
					// Append the remaining data.
					state.Class.j(data, i, data.Length - i);

					// Handle the raw data.
					FlushData();

					// Exit from the loop.
					break;
				}

				// Get the current byte.
				c = data[i];

				// Switch the state.
				switch (state.Number) {
				case STATE_NORMAL:
					// Check if we have an escape character or not.
					if (c == IAC) {
						state.Number = STATE_ESC;
					}
					else {
						// Append the character to the stream.
						state.Class.u(c);
					}
					break;
				case STATE_ESC:
					// Check if the data is another escape character.
					if (c == IAC) {
						// Append the escape character to the stream.
						state.Class.u(IAC);

						// Switch the state to normal.
						state.Number = STATE_NORMAL;
					}
					else {
						// Handle the current output.
						FlushData();

						if (c == DO) {
							state.Number = STATE_DO;
						}
						else {
							if (c == DONT) {
								state.Number = STATE_DONT;
							}
							else {
								if (c == WILL) {
									state.Number = STATE_WILL;
								}
								else {
									if (c == WONT) {
										state.Number = STATE_WONT;
									}
									else {
										if (c == SB) {
											// The following data is sub-negotiation.
											state.Number = STATE_SB;
										}
										else {
											// We have a command that's not sub-negotiation. Handle it.
											OnCommandByte(c);
											state.Number = STATE_NORMAL;
										}
									}
								}
							}
						}
					}
					break;
				// An option byte always follows DO, DONT, WILL or WONT; after it is dispatched the
				// parser goes back to normal text.
				case STATE_DO:
					OnDoOption(c);
					state.Number = STATE_NORMAL;
					break;
				case STATE_DONT:
					OnDontOption(c);
					state.Number = STATE_NORMAL;
					break;
				case STATE_WILL:
					OnWillOption(c);
					state.Number = STATE_NORMAL;
					break;
				case STATE_WONT:
					OnWontOption(c);
					state.Number = STATE_NORMAL;
					break;
				// Subnegotiation bytes build up in the same buffer that normal text uses; that
				// buffer was flushed when IAC SB arrived.
				case STATE_SB:
					if (c == IAC) {
						// We're going to get an escape sequence.
						state.Number = STATE_SB_ESC;
					}
					else {
						state.Class.u(c);
					}
					break;
				case STATE_SB_ESC:
					if (c == IAC) {
						state.Class.u(IAC);

						state.Number = STATE_SB;
					}
					else {
						if (c == SE) {
							// Check if we have any data.
							if (state.Class.j() > 0) {
								// Handle the data.
								OnSubnegotiationEnd(state.Class.r());

								// Clear our data.
								state.Class.O();
							}

							// Go back to normal mode.
							state.Number = STATE_NORMAL;
						}
						else {
							// We do not support a sub-negotiation protocol.
							Y(new PgpException(InvalidResponseCode, "Invalid server response."));
							return;
						}
					}
					break;
				}

				// Increment i by one.
				i++;
			}

			// Check we have any socket data.
			if (state.Number != STATE_SB && state.Number != STATE_SB_ESC) {
				FlushData();
			}
		}

		// This function is called when a telnet command occurs.
		public void OnCommandByte(int command) {
			// HANDLER
			if (state.Content != null) {
				state.Content.M(command);
			}
		}
		public override void OnConnected(int code, string text) {
			// HANDLER
			if (state.Content != null) {
				state.Content.i(code, text);
			}
		}
		public override void OnMessageEvent(string text, int code, string detail, string extra) {
			// HANDLER
			if (state.Content != null) {
				state.Content.T(text, code, detail);
			}
		}
		public override void OnDisconnected(int code, string text) {
			// HANDLER
			if (state.Content != null) {
				state.Content.J(code, text);
			}
		}
		// This function is called for raw data output.
		public void OnDataReceived2(byte[] data) {
			// HANDLER
			if (state.Content != null) {
				state.Content.x(data);
			}
		}
		// This function is called when a telnet DO command occurs.
		public void OnDoOption(int option) {
			// HANDLER
			if (state.Content != null) {
				state.Content.y(option);
			}
		}
		// This function is called when a telnet DON'T command occurs.
		public void OnDontOption(int option) {
			// HANDLER
			if (state.Content != null) {
				state.Content.L(option);
			}
		}
		public override void ReportMessage(int code, string text) {
			// HANDLER
			if (state.Content != null) {
				state.Content.P(code, text);
			}
		}
		public override void OnConnectionClosed() {
			base.OnConnectionClosed();
			// HANDLER
			if (state.Content != null) {
				state.Content.h();
			}
		}
		// This function is called when a telnet subnegotiation has occurred.
		public void OnSubnegotiationEnd(byte[] data) {
			// HANDLER
			if (state.Content != null) {
				state.Content.U(data);
			}
		}
		// This function is called when a telnet WILL command occurs.
		public void OnWillOption(int option) {
			// HANDLER
			if (state.Content != null) {
				state.Content.p(option);
			}
		}
		// This function is called when a telnet WON'T command occurs.
		public void OnWontOption(int option) {
			// HANDLER
			if (state.Content != null) {
				state.Content.o(option);
			}
		}
		#endregion
	}
}

/*
 * Runs a client WebSocket connection on top of an HTTP-style base transport: it sends the upgrade
 * handshake, checks the server's reply, then frames outgoing data and parses incoming frames. A
 * shared state object holds the ready state (0 while handshaking, 1 once open, 2 while closing, 3
 * closed), close codes, the handshake key and the event sink, and most methods branch on that
 * state. Connect drives the handshake through the base request machinery, which calls
 * WriteHandshakeRequest. Received bytes flow through ReceiveData into a byte buffer and a frame
 * parser, and each parsed frame is either answered, treated as a close, or forwarded to an
 * optional stream and the sink. All outgoing frames pass through SendFrame, which lets only one
 * sender write at a time.
 */
using System;
using System.IO;

namespace Asn1Codec {

    internal sealed class WebSocketConnection : AtomFeedBase {
      /// <summary>
      /// 0 chooses text or binary per payload in Send, 1 forces text, 2 forces binary, and any
      /// other value is used as the opcode itself.
      /// </summary>
      private int messageType;
      /// <summary>
      /// Size limit passed to each outgoing data frame, and also the chunk size ReadFromStream
      /// reads from its source; defaults to 131072 and can be changed through the MaxFrameSize
      /// setting.
      /// </summary>
      private int maxFrameSize;
      /// <summary>
      /// Parser state for the frame being received; it lives across ReceiveData calls so a frame
      /// split over several reads is assembled in place.
      /// </summary>
      private WebSocketFrame frame;
      /// <summary>
      /// Bytes received but not yet consumed by the frame parser, including any that arrive during
      /// the handshake before the connection is open.
      /// </summary>
      private ByteBuffer3 receiveBuffer;
      /// <summary>
      /// Reason sent in our close frame, or taken from the peer's close frame, and reported when
      /// the disconnect is announced.
      /// </summary>
      private string closeReason;
      /// <summary>
      /// One-shot close reason set through DisconnectStatusDescription; the next close uses it and
      /// then clears it.
      /// </summary>
      private string disconnectDescription;
      
      /// <summary>
      /// The frame and buffer objects are created here before InitializeDefaults runs, because that
      /// method calls Reset and Clear on them and would fail on null. If the owner is not an
      /// IDataPipe the sink stays null and every Notify method does nothing.
      /// </summary>
      public WebSocketConnection(object owner, object settings) : base(owner, settings) {
        this.wsState = new CipherModeTransform.ConstantsHolderW();
        bool notSink;
        this.wsState.eventSink = default(IDataPipe);
        this.wsState.readyState = 3;
        this.messageType = 0;
        this.wsState.origin = "";
        this.wsState.protocol = "";
        this.maxFrameSize = 131072;
        this.frame = new WebSocketFrame();
        this.receiveBuffer = new ByteBuffer3();
        this.wsState.isSending = false;
        this.wsState.closeCode = 1000;
        this.closeReason = WebSocketFrame.GetStatusText(1000);
        this.wsState.disconnectCode = -1;
        this.disconnectDescription = "";
        this.wsState.handshakeKey = "";
        this.wsState.outputStream = (BufferedStreamBase)null;
        this.wsState.bufferMessage = false;
        this.wsState.sentCount = 0;
        notSink = !(owner is IDataPipe);
        if (!notSink) {
          WebSocketConnection connection = this;
          connection.wsState.eventSink = (IDataPipe)owner;
        }
        this.InitializeDefaults();
      }
      
      /// <summary>
      /// Restores every WebSocket field to its start value and sets the base transport to
      /// persistent mode with WS and WSS schemes; Reinitialize calls it after the base reset so a
      /// closed connection can be reused.
      /// </summary>
      private void InitializeDefaults() {
        this.wsState.readyState = 3;
        this.messageType = 0;
        this.wsState.origin = "";
        this.wsState.protocol = "";
        this.maxFrameSize = 131072;
        this.frame.Reset();
        this.receiveBuffer.Clear();
        this.wsState.isSending = false;
        this.wsState.closeCode = 1000;
        this.closeReason = WebSocketFrame.GetStatusText(1000);
        this.wsState.disconnectCode = -1;
        this.disconnectDescription = "";
        this.wsState.handshakeKey = "";
        this.wsState.outputStream = (BufferedStreamBase)null;
        this.wsState.bufferMessage = false;
        this.wsState.sentCount = 0;
        this.SetTransferMode(1);
        this.SetPersistent(true);
        this.ProtocolName = "WS";
        this.DefaultScheme = "WS";
        this.SecureScheme = "WSS";
      }
      
      /// <summary>
      /// While handshaking (state 0) only the socket has to be connected; in every other state the
      /// connection also has to be fully open (state 1).
      /// </summary>
      public bool IsOpen() {
        bool result;
        if (this.wsState.readyState == 0) {
          result = this.IsConnected2();
        } else {
          result = this.IsConnected2() && this.wsState.readyState == 1;
        }
        return result;
      }
      /// <summary>
      /// True opens the connection and false closes it. Opening throws 104 when already open, sets
      /// state 0, runs the request and needs status 101 plus a valid upgrade reply before moving to
      /// state 1. Any other status leaves the connection closed and reports the server's code and
      /// text. Closing does nothing unless the state is 1.
      /// </summary>
      public void SetConnectionState(bool connect) {
        int statusCode;
        string statusText;
        bool flag = !connect;
        if (!flag) {
          flag = !(this.wsState.readyState == 1);
          if (!flag) {
            throw new PgpException(104, "Already connected. If you want to reconnect, close the current connection first.");
          }
          this.wsState.sentCount = 0;
          this.wsState.readyState = 0;
          this.SetTransferMode(1);
          this.SetPersistent(true);
          this.PerformRequest(1);
          // The status line is read twice, once for the numeric code and once for its text, so
          // both can be reported if the upgrade is refused.
          statusCode = EntryAttributes.ParseInt(this.ExtractStatusCode(this.GetStatusLine()));
          statusText = this.ExtractStatusText(this.GetStatusLine());
          flag = !(statusCode == 101);
          if (!flag) {
            flag = this.ValidateHandshakeResponse();
            if (!flag) {
              // A 101 reply with bad upgrade headers is reported as code 1002, and a close frame
              // carrying that code is sent to the server.
              statusCode = 1002;
              statusText = WebSocketFrame.GetStatusText(1002);
              this.NotifyError(4003, "Invalid handshake packet.");
              this.NotifyStatus("Websocket connection broken.", statusCode, statusText, "");
              this.SendFrame(WebSocketFrame.CreateFrame(13, statusCode, statusText, true));
              this.wsState.readyState = 2;
            } else {
              // Switches the base transport into data transfer before the state becomes 1, so
              // later reads reach the frame parser and not the HTTP reader.
              this.BeginTransfer(false, (long) this.GetMaxLineLength());
              this.NotifyStatus("Websocket connection complete.", 0, "OK", "");
              this.NotifyCloseStatus(0, "OK");
              this.wsState.readyState = 1;
              // Bytes that arrived right after the handshake headers were stored while the state
              // was 0; calling ReceiveData with an empty array now that the state is 1 parses
              // those stored bytes as frames.
              this.ReceiveData(BufferDefaults.EmptyData, false);
              this.SetSocksEnabled(true);
              this.NotifyOpened();
            }
          } else {
            this.wsState.readyState = 3;
            this.NotifyStatus("Websocket connection broken.", statusCode, statusText, "");
          }
        } else {
          flag = this.wsState.readyState == 1;
          if (flag) {
            this.wsState.readyState = 2;
            try {
              // A disconnect code of -1 means none was set, so 1000 is used. For example,
              // DisconnectStatusCode 1001 with an empty description closes with 1001 and the
              // standard text for 1001; the reset below means the next close goes back to 1000.
              this.wsState.closeCode = this.wsState.disconnectCode > -1 ? this.wsState.disconnectCode : 1000;
              this.closeReason = IsEmpty(this.disconnectDescription) ? WebSocketFrame.GetStatusText(this.wsState.closeCode) : this.disconnectDescription;
              this.wsState.disconnectCode = -1;
              this.disconnectDescription = "";
              try {
                this.SendFrame(WebSocketFrame.CreateFrame(13, this.wsState.closeCode, this.closeReason, true));
              } catch (PgpException ex) {
                // Wraps a failure to send the close frame in error 4002; the finally block still
                // marks the connection closed.
                throw new PgpException(4002, ex.GetDescription());
              }
              // After sending our close frame the method keeps pumping the session until the
              // peer's close reply moves the state to 3 in ReceiveData or the socket drops, so
              // Disconnect returns only after the close exchange ends.
              while (this.IsConnected2() && this.wsState.readyState == 2) {
                this.StartSession();
                ((BufferDefaults) this).IsFlagSet();
              }
            }
            finally {
              this.wsState.readyState = 3;
            }
          }
        }
      }
      public int GetMessageType() {
        int result;
        result = this.messageType;
        return result;
      }
      public void SetMessageType(int value) {
        this.messageType = value;
      }
      /// <summary>
      /// A null or empty array is ignored without error. In auto mode (messageType 0), a range for
      /// which BytesEqual reports true goes out as text (opcode 1) and any other range as binary
      /// (opcode 2).
      /// </summary>
      public override void Send(byte[] data, int offset, int count) {
        int opcode;
        bool flag = data != null && data.Length != 0;
        if (!flag) {
        } else {
          flag = this.wsState.readyState == 1;
          if (!flag) {
            throw new PgpException(FirewallClient.NotConnectedError, "Action impossible while not connected.");
          }
          opcode = 2;
          int type = this.messageType;
          switch (type) {
            case 0:
            flag = !WebSocketFrame.BytesEqual(data, offset, count);
            if (!flag) {
              opcode = 1;
            } else {
              opcode = 2;
            }
            break;
            case 1:
            opcode = 1;
            break;
            case 2:
            opcode = 2;
            break;
            default:
            opcode = this.messageType;
            break;
          }
          // sentCount is zeroed before the send and set to count only after it, so it reads 0 when
          // SendFrame throws.
          this.wsState.sentCount = 0;
          this.SendFrame(new WebSocketFrame(13, opcode, true, data, offset, count, this.maxFrameSize));
          this.wsState.sentCount = count;
        }
      }
      public string GetOrigin() {
        string result;
        result = (string) this.wsState.origin;
        return result;
      }
      public void SetOrigin(string value) {
        this.wsState.origin = value;
      }
      public string GetProtocol() {
        string result;
        result = this.wsState.protocol;
        return result;
      }
      public void SetProtocol(string value) {
        this.wsState.protocol = value;
      }
      public int GetSentCount() {
        int result;
        result = this.wsState.sentCount;
        return result;
      }
      /// <summary>
      /// Stores the URL for the base request and then runs the full handshake; the method returns
      /// only after it has succeeded or failed.
      /// </summary>
      public void Connect(string url) {
        this.SetUrl(url);
        this.SetConnectionState(true);
      }
      public void Disconnect() {
        this.SetConnectionState(false);
      }
      /// <summary>
      /// A null or empty string is ignored. Otherwise the text goes out as one text frame (opcode
      /// 1), and sentCount is the encoded byte length, not the character count.
      /// </summary>
      public void SendText(string text) {
        byte[] data;
        bool flag = !IsEmpty(text);
        if (!flag) {
        } else {
          flag = this.wsState.readyState == 1;
          if (!flag) {
            throw new PgpException(FirewallClient.NotConnectedError, "Action impossible while not connected.");
          }
          this.wsState.sentCount = 0;
          data = TextCodec3.EncodeUtf8Bytes(text);
          this.SendFrame(new WebSocketFrame(13, 1, true, data, 0, data.Length, this.maxFrameSize));
          this.wsState.sentCount = data.Length;
        }
      }
      /// <summary>
      /// Incoming data payloads are also written to this stream when it is not null; pong payloads
      /// are not written.
      /// </summary>
      public void SetStream(BufferedStreamBase stream) {
        this.wsState.outputStream = stream;
      }
      public void Reinitialize() {
        base.ResetState();
        this.InitializeDefaults();
      }
      /// <summary>
      /// Handles named settings. StatusLine, TransferredData and URL are read-only, so a set on
      /// them does nothing and returns "". MaxFrameSize, DisconnectStatusCode,
      /// DisconnectStatusDescription and BufferMessage can be read and written. Any other name goes
      /// to the base class.
      /// </summary>
      protected internal override string ProcessHeader(ConfigEntry2 setting) {
        string result;
        bool flag = !setting.NameEquals("StatusLine");
        if (!flag) {
          flag = !setting.IsGet();
          if (!flag) {
            result = this.GetStatusLine();
          } else {
            result = "";
          }
        } else {
          flag = !setting.NameEquals("TransferredData");
          if (!flag) {
            flag = !setting.IsGet();
            if (!flag) {
              result = TextCodec3.DecodeDefaultText(this.GetTransferredData());
            } else {
              result = "";
            }
          } else {
            flag = !setting.NameEquals("MaxFrameSize");
            if (!flag) {
              flag = !setting.IsGet();
              if (!flag) {
                result = "" + this.maxFrameSize;
              } else {
                this.maxFrameSize = setting.GetInt();
                result = "";
              }
            } else {
              flag = !setting.NameEquals("DisconnectStatusCode");
              if (!flag) {
                flag = !setting.IsGet();
                if (!flag) {
                  result = "" + this.wsState.disconnectCode;
                } else {
                  this.wsState.disconnectCode = setting.GetInt();
                  result = "";
                }
              } else {
                flag = !setting.NameEquals("DisconnectStatusDescription");
                if (!flag) {
                  flag = !setting.IsGet();
                  if (!flag) {
                    result = (string) this.disconnectDescription;
                  } else {
                    this.disconnectDescription = setting.GetString();
                    result = "";
                  }
                } else {
                  flag = !setting.NameEquals("BufferMessage");
                  if (!flag) {
                    flag = !setting.IsGet();
                    if (!flag) {
                      result = "" + this.wsState.bufferMessage;
                    } else {
                      this.wsState.bufferMessage = setting.GetBool();
                      result = "";
                    }
                  } else {
                    flag = !setting.NameEquals("URL");
                    if (!flag) {
                      flag = !setting.IsGet();
                      if (!flag) {
                        result = "" + this.GetUrl();
                      } else {
                        result = "";
                      }
                    } else {
                      result = base.ProcessHeader(setting);
                    }
                  }
                }
              }
            }
          }
        }
        return (string) result;
      }
      protected internal override void OnBeforeHandshake() {
      }
      /// <summary>
      /// Adds the upgrade headers to the request. A new 16-byte random key is made for each
      /// handshake and kept in handshakeKey, because ValidateHandshakeResponse needs that same key
      /// to check the server's Sec-WebSocket-Accept value.
      /// </summary>
      protected internal override void WriteHandshakeRequest(TextBuilder request) {
        bool noProtocol;
        request.Append("Upgrade: websocket").Append("\r\n");
        request.Append("Connection: Upgrade").Append("\r\n");
        this.wsState.handshakeKey = TextCodec3.DecodeUtf8Text(CryptoBridge.GenerateRandomBytes(16));
        request.Append("Sec-WebSocket-Key: " + this.wsState.handshakeKey).Append("\r\n");
        request.Append("Sec-WebSocket-Version: " + 13).Append("\r\n");
        noProtocol = IsEmpty(this.wsState.protocol);
        if (!noProtocol) {
          request.Append("Sec-WebSocket-Protocol: " + this.wsState.protocol).Append("\r\n");
        }
        // An empty origin is sent as the literal value null and not left out.
        request.Append("Origin: " + (IsEmpty(this.wsState.origin) ? "null" : (string) this.wsState.origin)).Append("\r\n");
      }
      
      /// <summary>
      /// Open and closing states parse frames; the handshake state buffers raw bytes; every other
      /// case goes to the base HTTP handling. Exceptions are not thrown to the caller but passed to
      /// ReportError, and any that are not PgpException are wrapped first.
      /// </summary>
      public override void ReceiveData(byte[] data, bool endOfData) {
        int consumed;
        byte[] payload;
        byte[] closeData;
        bool flag;
        try {
          switch (this.wsState.readyState) {
            case 1:
            case 2:
            this.receiveBuffer.Append(data);
            consumed = 0;
            do {
              // Parse reads from the start of the buffer and returns how many bytes it used; those
              // bytes are removed right away so the next pass starts at the next unread frame.
              consumed = this.frame.Parse(this.receiveBuffer.GetBytes(), 0);
              this.receiveBuffer.RemoveRange(0, consumed);
              // Stops when the parser has neither a complete frame nor a partial result to
              // deliver, which means more bytes are needed.
              flag = this.frame.IsComplete() || this.frame.GetTag();
              if (!flag) {
                break;
              }
              // With BufferMessage on, an incomplete frame is not delivered; its bytes build up in
              // the parser until the frame is complete.
              flag = !this.frame.IsComplete() && this.wsState.bufferMessage;
              if (!flag) {
                int opcode = this.frame.GetOpcode();
                switch (opcode) {
                  case 9:
                  payload = this.frame.ToBytes();
                  // A ping (opcode 9) is answered with a pong (opcode 10) that echoes the same
                  // payload.
                  this.SendFrame(new WebSocketFrame(13, 10, true, payload, 0, payload.Length, -1));
                  break;
                  case 8:
                  // If we started the close (state 2), this close frame is the peer's reply:
                  // report our own code and reason and shut the socket. Otherwise the peer started
                  // the close, and we read its code, reply, and shut down.
                  flag = !(this.wsState.readyState == 2);
                  if (!flag) {
                    this.NotifyDisconnected(this.wsState.closeCode, this.closeReason);
                    this.wsState.readyState = 3;
                    this.CloseConnection(false, false);
                  } else {
                    this.wsState.readyState = 2;
                    this.wsState.closeCode = 1000;
                    this.closeReason = WebSocketFrame.GetStatusText(this.wsState.closeCode);
                    closeData = this.frame.ToBytes();
                    flag = closeData == null || !(closeData.Length > 0);
                    if (!flag) {
                      // The first two payload bytes form the close code, big-endian. For example,
                      // 0x03 0xE8 gives 3*256+232 = 1000. The remaining bytes become the reason,
                      // and an empty reason is replaced by the standard text for that code.
                      this.wsState.closeCode = (int) WebSocketFrame.ReadBigEndian(closeData, 0, 2);
                      this.closeReason = TextCodec3.DecodeUnicodeRange(closeData, 2, closeData.Length - 2);
                      flag = !IsEmpty(this.closeReason);
                      if (!flag) {
                        this.closeReason = WebSocketFrame.GetStatusText(this.wsState.closeCode);
                      }
                    }
                    try {
                      try {
                        // Errors while sending the reply close frame are ignored, so the
                        // disconnect is still reported and the socket still closed in the finally
                        // block.
                        this.SendFrame(WebSocketFrame.CreateFrame(13, 1000, WebSocketFrame.GetStatusText(1000), true));
                      }
                      catch (Exception) {
                      }
                    }
                    finally {
                      this.NotifyDisconnected(this.wsState.closeCode, this.closeReason);
                      this.wsState.readyState = 3;
                      this.CloseConnection(false, false);
                    }
                  }
                  break;
                  default:
                  payload = null;
                  flag = !this.frame.IsComplete();
                  if (!flag) {
                    payload = this.frame.ToBytes();
                  } else {
                    // A partial frame is delivered with the shallow payload form, and a complete
                    // frame with the full payload.
                    payload = this.frame.ToBytesShallow();
                  }
                  flag = this.frame.GetOpcode() == 10;
                  if (!flag) {
                    try {
                      flag = this.wsState.outputStream == null;
                      if (!flag) {
                        this.wsState.outputStream.Write(payload);
                      }
                    }
                    catch (Exception ex) {
                      this.ReportError(ex);
                    }
                  }
                  flag = payload == null || !(payload.Length > 0);
                  if (!flag) {
                    // The sink receives the opcode, the payload and whether the frame is complete,
                    // so callers can rebuild a fragmented message; empty payloads are not
                    // reported.
                    this.NotifyMessage(this.frame.GetOpcode(), payload, this.frame.IsComplete());
                  }
                  break;
                }
                // A complete frame resets the parser for the next frame. A partial one only clears
                // its payload chain, so the bytes already delivered are not sent again while the
                // frame header state is kept.
                flag = !this.frame.IsComplete();
                if (!flag) {
                  this.frame.Reset();
                } else {
                  this.frame.ClearPayloadChain();
                }
              }
              // The loop goes on only while the last pass used bytes and some remain; a pass that
              // uses nothing waits for more data.
              flag = consumed > 0 && this.receiveBuffer.GetLength() > 0;
            } while (flag);
            break;
            case 0:
            flag = !(this.TransferState == 3);
            if (!flag) {
              this.receiveBuffer.Append(data);
              flag = !endOfData;
              if (!flag) {
                this.receiveBuffer.Append(BufferDefaults.EndMarker);
              }
            } else {
              base.ReceiveData(data, endOfData);
            }
            break;
            default:
            base.ReceiveData(data, endOfData);
            break;
          }
        }
        catch (Exception ex) {
          this.ReportError(ex is PgpException ? (PgpException) ex : new PgpException(ex));
        }
      }
      
      /// <summary>
      /// Sends the whole stream as one fragmented message. Each chunk read is held back as a
      /// pending frame and sent only when the next read succeeds, so the last chunk can be marked
      /// final. For example, 300000 bytes read in full 131072-byte chunks give frames of 131072
      /// (data opcode, not final), 131072 (opcode 0, not final) and 37856 (opcode 0, final), and
      /// sentCount ends at 300000.
      /// </summary>
      public override void ReadFromStream(BufferedStreamBase source, bool closeSource) {
        byte[] buffer;
        int read;
        WebSocketFrame pending;
        int pendingLength;
        int opcode;
        bool flag = this.wsState.readyState == 1;
        if (!flag) {
          throw new PgpException(FirewallClient.NotConnectedError, "Action impossible while not connected.");
        }
        try {
          // The method blocks on reads, so it is refused when the environment does not allow
          // blocking and the IsConnected check returns 0.
          flag = SocketEnvironment.IsBlockingAllowed() || ((CodecBase) this).IsConnected() != 0;
          if (!flag) {
            throw new PgpException(BufferDefaults.NonBlockingError, "This operation cannot be performed in a non-blocking manner.");
          }
          buffer = new byte[this.maxFrameSize];
          read = -1;
          pending = null;
          pendingLength = 0;
          opcode = 2;
          int type = this.messageType;
          switch (type) {
            case 0:
            case 2:
            opcode = 2;
            break;
            case 1:
            // Only messageType 1 gives a text first frame; auto and binary both start as binary
            // here, and any other value keeps the default of 2.
            opcode = this.messageType;
            break;
          }
          this.wsState.sentCount = 0;
          while ((read = source.ReadRange(buffer, 0, buffer.Length)) > 0) {
            lock (this.syncRoot) {
              flag = pending == null;
              if (!flag) {
                pending.SetFinal(false);
                this.SendFrame(pending);
                this.wsState.sentCount = this.wsState.sentCount + pendingLength;
              }
              pending = new WebSocketFrame(13, opcode, true, buffer, 0, read, -1);
              pendingLength = read;
              // Every frame after the first uses opcode 0, which marks it as a continuation of the
              // same message.
              opcode = 0;
            }
          }
          flag = pending == null;
          if (!flag) {
            pending.SetFinal(true);
            this.SendFrame(pending);
            this.wsState.sentCount = this.wsState.sentCount + pendingLength;
          }
        }
        catch (IOException ex) {
          // Read failures become error 305, and the finally block still closes the source if
          // closeSource was set.
          throw new PgpException(305, "Cannot read from stream: " + PgpException.Describe(ex));
        }
        finally {
          try {
            flag = !closeSource || source == null;
            if (!flag) {
              source.Close();
            }
          }
          catch (IOException) {
          }
        }
      }
      
      /// <summary>
      /// Accepts the reply only if Upgrade contains websocket and Connection contains upgrade, with
      /// both checks ignoring case. Sec-WebSocket-Accept must also contain the hash of our
      /// handshakeKey joined with the fixed GUID string. If the server names a protocol, we must
      /// have asked for one that contains it; we then adopt the server's exact value.
      /// </summary>
      private bool ValidateHandshakeResponse() {
        bool valid;
        ConnectionBase header = HeaderParser.FindEntry(this.responseHeaders, "Upgrade");
        string value;
        byte[] acceptHash;
        bool accepted;
        bool found = !((object) header as TokenBuilder == null);
        if (!found) {
          valid = false;
        } else {
          value = FileServer.ToLowerText<string>(((TokenBuilder)(object) header).GetValue(), 1012, 'ϸ');
          found = value.IndexOf("websocket") >= 0;
          if (!found) {
            valid = false;
          } else {
            header = HeaderParser.FindEntry(this.responseHeaders, "Connection");
            found = !((object) header as TokenBuilder == null);
            if (!found) {
              valid = false;
            } else {
              value = FileServer.ToLowerText<string>(((TokenBuilder)(object) header).GetValue(), 528, 'Ȝ');
              found = value.IndexOf("upgrade") >= 0;
              if (!found) {
                valid = false;
              } else {
                // The fixed string is joined to the key before hashing, so the result depends on
                // the key sent in this handshake, and a reply from an earlier handshake will not
                // match.
                acceptHash = TextCodec3.EncodeDefault(this.wsState.handshakeKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
                acceptHash = TextCodec3.HashBytes(7, acceptHash);
                header = HeaderParser.FindEntry(this.responseHeaders, "Sec-WebSocket-Accept");
                found = !((object) header as TokenBuilder == null);
                if (!found) {
                  valid = false;
                } else {
                  value = FileServer.ToLowerText<string>(((TokenBuilder)(object) header).GetValue(), 765, '˱');
                  found = value.IndexOf(FileServer.ToLowerText<string>(TextCodec3.DecodeUtf8Text(acceptHash), 9, '\u0005')) >= 0;
                  if (!found) {
                    valid = false;
                  } else {
                    valid = true;
                    header = HeaderParser.FindEntry(this.responseHeaders, "Sec-WebSocket-Protocol");
                    found = (object) header as TokenBuilder == null;
                    if (!found) {
                      value = FileServer.ToLowerText<string>(((TokenBuilder)(object) header).GetValue(), 583, 'ɋ');
                      // An empty requested protocol rejects any protocol the server returns. The
                      // check is a substring test on the requested list, so a requested "chat,
                      // superchat" accepts a returned "chat".
                      accepted = !IsEmpty(this.wsState.protocol) && !(FileServer.ToLowerText<string>(this.wsState.protocol, 827, '̷').IndexOf(value) < 0);
                      if (!accepted) {
                        valid = false;
                      } else {
                        this.wsState.protocol = (string) ((TokenBuilder)(object) header).GetValue();
                      }
                    }
                  }
                }
              }
            }
          }
        }
        return valid;
      }
      
      /// <summary>
      /// A null frame is ignored. Other callers wait, pumping the session, while a send is in
      /// progress. The frame is written first and then each child frame in order. If a write fails
      /// the socket is closed and error 4001 is thrown, and the finally block always clears
      /// isSending.
      /// </summary>
      private void SendFrame(WebSocketFrame packet) {
        string message;
        int index;
        bool flag = !(packet == null);
        if (!flag) {
        } else {
          while (this.wsState.isSending) {
            this.StartSession();
          }
          lock (this.syncRoot) {
            this.wsState.isSending = true;
          }
          try {
            lock (this.syncRoot) {
              try {
                this.WriteData(packet.EncodeFrame(), 1);
              }
              catch (Exception ex) {
                this.CloseConnection(false, false);
                message = "Error sending packet: " + PgpException.Describe(ex);
                throw new PgpException(ex, 4001, message);
              }
            }
            for (index = 0; index < packet.GetChildCount(); index++) {
              lock (this.syncRoot) {
                try {
                  this.WriteData(packet.GetChild(index).EncodeFrame(), 1);
                }
                catch (Exception ex) {
                  this.CloseConnection(false, false);
                  message = "Error sending packet: " + PgpException.Describe(ex);
                  throw new PgpException(ex, 4001, message);
                }
              }
            }
          }
          finally {
            this.wsState.isSending = false;
          }
        }
      }
      
      /// <summary>
      /// Forwards the close status to the sink's connected event; SetConnectionState calls it with
      /// 0 and OK once the handshake succeeds.
      /// </summary>
      public void NotifyCloseStatus(int code, string description) {
        bool noSink = this.wsState.eventSink == null;
        if (!noSink) {
          this.wsState.eventSink.FireConnected(code, description);
        }
      }
      public override void NotifyStatus(string connectionEvent, int code, string description, string extra) {
        bool noSink = this.wsState.eventSink == null;
        if (!noSink) {
          this.wsState.eventSink.FireConnectionStatus(connectionEvent, code, description);
        }
      }
      public void NotifyMessage(int opcode, byte[] payload, bool isComplete) {
        bool noSink = this.wsState.eventSink == null;
        if (!noSink) {
          this.wsState.eventSink.FireDataIn(opcode, payload, isComplete);
        }
      }
      /// <summary>
      /// Every disconnect is reported twice: first as a status event with the text Websocket
      /// disconnected., then as the disconnected event.
      /// </summary>
      public void NotifyDisconnected(int code, string description) {
        this.NotifyStatus("Websocket disconnected.", code, description, "");
        bool noSink = this.wsState.eventSink == null;
        if (!noSink) {
          this.wsState.eventSink.FireDisconnected(code, description);
        }
      }
      /// <summary>
      /// Runs when the underlying connection closes. If we were closing, our own code and reason
      /// are reported. If the connection was open or still handshaking, the close was unexpected
      /// and is reported as 1001. If it was already closed, nothing is reported again. The state
      /// always ends at 3.
      /// </summary>
      public override void HandleClose(int code, string description) {
        bool flag = !(this.wsState.readyState == 2);
        if (!flag) {
          this.NotifyDisconnected(this.wsState.closeCode, this.closeReason);
        } else {
          flag = this.wsState.readyState == 3;
          if (!flag) {
            this.NotifyDisconnected(1001, WebSocketFrame.GetStatusText(1001));
          }
        }
        this.wsState.readyState = 3;
      }
      public override void NotifyError(int code, string description) {
        bool noSink = this.wsState.eventSink == null;
        if (!noSink) {
          this.wsState.eventSink.FireError(code, description);
        }
      }
      public override void NotifyInfo(string field, string value) {
        bool noSink = this.wsState.eventSink == null;
        if (!noSink) {
          this.wsState.eventSink.FireHeader(field, value);
        }
      }
      /// <summary>
      /// The ready-to-send event fires only when the state is 1, so a call during the handshake or
      /// while closing does nothing.
      /// </summary>
      public override void NotifyOpened() {
        bool flag = this.wsState.readyState == 1;
        if (!flag) {
        } else {
          flag = this.wsState.eventSink == null;
          if (!flag) {
            this.wsState.eventSink.FireReadyToSend();
          }
        }
      }
      public override void NotifyParams(string value, bool[] accept) {
        bool noSink = this.wsState.eventSink == null;
        if (!noSink) {
          this.wsState.eventSink.FireParams(value, accept);
        }
      }
      public override void NotifyRequest(string first, string second, string third, string fourth, string fifth, bool flag) {
        bool noSink = this.wsState.eventSink == null;
        if (!noSink) {
          this.wsState.eventSink.FireRequest(first, second, third, fourth, fifth, flag);
        }
      }
      /// <summary>
      /// Treats null and zero-length strings alike as empty.
      /// </summary>
      private static bool IsEmpty(string value) {
        bool result = value == null || !(StringLengthHelper.LengthOf<string>(value, 19, 48) > 0);
        return result;
      }
      
      /// <summary>
      /// Holds socket settings as fields only; it has no behaviour, and its constructor leaves
      /// every field at its default.
      /// </summary>
      internal sealed class SocketOptions {
        internal object state;
        internal System.Net.IPAddress remoteAddress;
        internal System.Net.IPAddress localAddress;
        internal string host;
        internal bool isSecure;
        internal int port;
        internal bool isBlocking;
        internal bool keepAlive;
        internal bool noDelay;
        internal System.Threading.WaitCallback connectCallback;
        internal System.Threading.WaitCallback receiveCallback;
        internal SocketOptions() {
        }
      }
      
    }
    
}

/*
 * Runs the data connection of a file session for one command at a time. The owning session is
 * stored in the entry record, and most events are forwarded to it. SetState records the command
 * and picks raw or line mode. Code 2 sends the source stream from the connection handler. Codes 1
 * and 3 hand received bytes to the owner or write them to a target stream. Codes 4 to 6 turn
 * received text into directory lines. An optional deflate codec compresses outgoing blocks and
 * decompresses incoming ones. The entry's size counts bytes in both directions, starting from
 * SetOffset.
 */
using System;
using System.IO;
using System.Net.Sockets;


namespace Asn1Codec
{
	internal sealed partial class LocalFileTransfer : SocketServer
	{
		private int			_lastCommand;
		private MelmeTro.FileOps.ListDir.EntryRecord _entry;


		public LocalFileTransfer(FtpSession server, Object socket) : base(socket)
		{
			_entry.owner = null;
			_entry.size = 0;

			_lastCommand = 0;

			_entry.info = null;

			Context			= null;
			IsDisposed2		= false;
			Options			= null;
			_entry.path		= null;
			IsStarted		= false;
			TimeoutMs		= 1;

			_entry.owner	= server;

			// Line mode is the starting state. SetState and SetProgress change it.
			SetSingleLineMode(true);
			SetSendBufferSize(SessionBase.DefaultBufferSize);
		}


		public void IsWindowsPlatform()
		{
			// Copies the owner's SSL, event and host settings before connecting. IsDisposed2 is
			// then set so that RaiseConnectionError waits until ThrowPendingErrors clears it.
			SetReuseSslSession(_entry.owner.GetBuffer());
			if (_entry.owner.IsReusePiSslSession())
			{
				SetSessionObject(_entry.owner.GetSessionObject());
			}

			SetSynchronizeEvents(_entry.owner.GetResponseText());

			if (!BufferHelper.IsNullOrEmpty(((ProxySocket)_entry.owner).localHost))
			{
				SetLocalHost(_entry.owner.GetLocalHost());
			}

			SetReadEnabled(false);

			IsDisposed2 = true;
			ProcessConnection(true, false);
		}


		public override void Activate(bool initialCreation)
		{
			SetReuseSslSession(_entry.owner.GetBuffer());
			if (_entry.owner.IsReusePiSslSession())
			{
				SetSessionObject(_entry.owner.GetSessionObject());
			}

			SetSynchronizeEvents(_entry.owner.GetResponseText());
			// Unlike IsWindowsPlatform, this copies the local host even when the owner's is empty.
			SetLocalHost(_entry.owner.GetLocalHost());
			SetReadEnabled(false);

			if (initialCreation)
			{
				IsDisposed2 = true;
			}

			base.Activate(initialCreation);
		}


		public void ThrowPendingErrors()
		{
			// Clearing this flag ends the wait loop at the start of RaiseConnectionError.
			IsDisposed2 = false;
		}


		public override void SetTimeoutValue(int timeout)
		{
			base.SetTimeoutValue(timeout);
		}


		public void SetStream(StreamAdapter transferSource)
		{
			_entry.info = transferSource;
		}


		public void SetSource(StreamAdapter target)
		{
			Context = target;
		}


		public void SetOffset(long localFileSize)
		{
			_entry.size = localFileSize;
		}


		public override void SetError(Exception exception)
		{
			if (exception != null)
			{
				_entry.owner.SetError(exception);
			}
		}


		public int AcquireMasterThread()
		{
			return _lastCommand;
		}


		/// <summary>
		/// Codes 1–3 switch to raw bytes with no line terminator. Codes 4–6 switch to line mode
		/// with CRLF. Any other code is recorded but leaves the mode unchanged.
		/// </summary>
		public void SetState(int command)
		{
			_lastCommand = command;
			switch (command)
			{
			case 1:
			case 2:
			case 3:
				SetSingleLineMode(false);
				SetSendPayload(SessionBase.EmptyBytes);
				break;
			case 4:
			case 5:
			case 6:
				SetSendPayload(SessionBase.CrLfBytes);
				SetSingleLineMode(true);
				break;
			}
		}


		public void SetProgress(bool compress, int level)
		{
			if (compress)
			{
				Options = new DeflateCodec();
				// The level is scaled from 0–9 to 0–6 and truncated, e.g. 9 gives 6 and 5 gives
				// 3.33, so 3.
				Options.SetCompressionLevel((int)(level / 9d * 6d));
				SetSingleLineMode(false);
				SetSendPayload(SessionBase.EmptyBytes);

				// Clears any partial line that an earlier compressed listing left in
				// CoreProcessor.
				_entry.path = null;
			}
			else if (Options != null)
			{
				Options.CloseStreams();
				Options = null;
			}
		}


		public bool IsAbsoluteTimeout()
		{
			return IsStarted;
		}


		public void SetAbsoluteTimeout(bool next)
		{
			IsStarted = next;
		}


		public int UpdateDeadline()
		{
			return TimeoutMs;
		}


		public void SetRetryCount(int value)
		{
			TimeoutMs = value;
		}


		/// <summary>
		/// Without a codec, each received chunk goes to the owner whole as one line. With a codec,
		/// the chunk is split on CRLF first.
		/// </summary>
		private void CoreProcessor(byte[] token, int command)
		{
			String text = ((SessionBase)_entry.owner).Settings.x(token);
			if (Options != null)
			{
				// Lines may arrive split across packets; the incomplete tail is kept for the next call
				string[] lines = BufferHelper.hh(text, "\r\n");
				for (int i = 0; i < lines.Length; i++)
				{
					if (i == lines.Length - 1 && !text.EndsWith("\r\n", StringComparison.Ordinal))
					{
						_entry.path = (i == 0 && _entry.path != null) ? _entry.path + lines[i] : lines[i];
						continue;
					}
					else if (i == 0 && _entry.path != null)
					{
						lines[i] = _entry.path + lines[i];
						_entry.path = null;
					}
					_entry.owner.ParseDirLine(lines[i], command);
				}
				return;
			}
			_entry.owner.ParseDirLine(text, command);
		}


		protected internal override bool HasFreeSlot()
		{
			return (!IsConnected());
		}


		protected internal override bool AcceptClient(Socket accepted)
		{
			string address = SocketHelper.P(accepted);
			// Uses the owner's remote host instead of the peer's address only when all three
			// checks pass and the owner reuses its SSL session. Otherwise the accepted socket's
			// own address is used.
			if (MelmeTro.unauth_rst.StringsEqual(address, _entry.owner.GetSocketInfo(), 828, 833)
				&& !MelmeTro.unauth_rst.StringsEqual(address, _entry.owner.GetRemoteHost(), 103, 26)
				&& _entry.owner.IsReusePiSslSession())
			{
				SetRemoteHost(_entry.owner.GetRemoteHost());
			}
			else
			{
				SetRemoteHost(address);
			}

			SetRemotePort(SocketHelper.z(accepted));
			// Any earlier socket is stopped before the accepted one is attached.
			StopInternal(false);
			AttachSocket(accepted);

			ProcessConnection(true, false);

			return true;
		}


		public override void RaiseConnectionError(int handle, String reason)
		{
			// Blocks while IsDisposed2 is set, until ThrowPendingErrors clears it or the link
			// drops.
			while (IsDisposed2 && IsConnected())
			{
				WaitUntilDeadline();
			}

			if (!IsConnected())
			{
				if (handle != 0)
				{
					// Resets the command on a dropped link, but only for a nonzero handle.
					_lastCommand = 0;
				}
				return;
			}

			// In mode 2 the first call starts SSL and returns. handshakeStep becomes 2 so that a
			// later call goes on to the transfer.
			if (GetConnectionMode() == 2 && handshakeStep == 0)
			{
				handshakeStep = 2;
				StartSslWithTimeout(0);
				return;
			}

			if (_entry.owner == null)
			{
				return;
			}

			if (_lastCommand == 2)
			{
				try
				{
					_entry.owner.OnProgress(0);
					// An out buffer size of 0 falls back to the session default.
					byte[] buffer = new byte[GetOutBufferSize() == 0 ? SessionBase.DefaultBufferSize : GetOutBufferSize()];
					int read = 0;
					// TimeoutMs is counted in minutes here, and the deadline moves forward after
					// every block sent.
					DateValue deadline = new DateValue().AddMinutes(TimeoutMs);
					bool waiting;
					do
					{
						while ((read = _entry.info.ReadBlock(buffer, 0, buffer.Length)) > 0)
						{
							if (!IsConnected())
							{
								break;
							}

							if (Options != null)
							{
								// The compressed output goes to its own array, so the next read
								// still fills the buffer at its original size.
								byte[] compressed = Options.CompressRange(buffer, 0, read);
								WriteSized(compressed, 0, compressed.Length, 3);
							}
							else
							{
								WriteSized(buffer, 0, read, 3);
							}

							_entry.size += read;
							// When IsStarted is set, the owner gets -1 instead of a running total.
							_entry.owner.OnDataWritten(0, IsStarted ? -1L : _entry.size, SessionBase.EmptyBytes);
							deadline = new DateValue().AddMinutes(TimeoutMs);
						}

						// With IsStarted set, an empty read keeps polling until the deadline
						// passes instead of ending the upload.
						waiting = IsStarted && read <= 0 && deadline.CompareTo2(DateValue.CreateDefault()) > 0;
						if (waiting)
						{
							_entry.owner.WaitUntilDeadline();
						}
					} while (waiting);
				}
				catch (IOException e)
				{
					String message = "Could not read LocalFile: " + OpmlException.GetErrorText(e);
					_entry.owner.SetError(new OpmlException(303, message));
				}
				catch (Exception e)
				{
					_entry.owner.SetError(e);
				}
				finally
				{
					// The upload's finish is reported here with code 0. RaiseClosed skips its own
					// report for command 2 so that it is not sent twice.
					_entry.owner.OnFinished(0);
					ProcessConnection(false, false);
				}
				return;
			}

			_entry.owner.OnProgress(1);
			SetReadEnabled(true);
		}


		public override void RaiseClosed(int handle, String s)
		{
			// Other commands report completion here with code 1. Code 2 already reported it in
			// RaiseConnectionError.
			if (_lastCommand != 2)
			{
				_entry.owner.OnFinished(1);
			}

			if (Options != null)
			{
				Options.CloseStreams();
				Options = null;
			}

			// Resets the state, so each new transfer needs SetState again.
			_lastCommand = 0;
		}


		public override void RaiseDataReceived(byte[] buffer, bool eoln)
		{
			if (Options != null)
			{
				// Decompression comes first, so the size counts the expanded bytes.
				buffer = Options.DecompressBytes(buffer, 0, buffer.Length);
			}
			_entry.size += buffer.Length;
			switch (_lastCommand)
			{
				case 3:
					{
						try
						{
							// Context must have been set with SetSource before a code 3 transfer.
							Context.WriteRange(buffer, 0, buffer.Length);
							_entry.owner.OnDataWritten(1, _entry.size, SessionBase.EmptyBytes);
						}
						catch (IOException e)
						{
							String message = "Can't write to LocalFile: " + OpmlException.GetErrorText(e);
							throw new OpmlException(SessionBase.RecordWriteErrorCode, message);
						}
						break;
					}
				case 1:
					{
						_entry.owner.OnDataWritten(1, _entry.size, buffer);
						break;
					}
				case 4:
				case 5:
				case 6:
					{
						CoreProcessor(buffer, _lastCommand);
						break;
					}
			}
		}


		public override void OnErrorReported(int code, String sObj)
		{
			// Forwarded messages carry the "[DI] " prefix so the owner can tell them apart from
			// its own.
			_entry.owner.OnErrorReported(code, "[DI] " + sObj);
		}


		public override void RefreshDeadline(int code)
		{
			// The owner's deadline is refreshed before this connection's own.
			_entry.owner.RefreshDeadline(code);
			base.RefreshDeadline(code);
		}


		public override void WriteBase(String objInfo)
		{
			_entry.owner.WriteBase("[DI] " + objInfo);
		}


		internal sealed class TokenState
		{
			internal string text;
			internal int position;
			internal EvdeFen.Sql.SqlToken token;
			internal int length;

			internal TokenState()
			{
			}
		}
	}
}

/*
 * Runs one data transfer for an FtpSession owner. SetState picks what the connection does.
 * OnConnected streams data from reader to the peer when state is 2, and OnReceived writes incoming
 * bytes to FileWriter (state 3), hands raw bytes to the owner (state 1) or splits text into lines
 * (states 4 to 6). SetThrottle adds a DeflateWrapper that compresses outgoing data and
 * decompresses incoming data. GetHost or Activate copy the owner's settings before a connection is
 * made, the accept path takes one peer and then stops listening, and OnDisconnected drops the
 * compressor and resets state to 0.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace Asn1Codec
{
	internal sealed class FileServer : SocketListenerBase
	{
		private int state;

		private StreamAdapter reader;

		/// <summary>
		/// While true, OnConnected loops on BR for as long as the connection stays up; GetHost and
		/// Activate(true) set it, GetCompressionId clears it.
		/// </summary>
		private bool waitForDisconnect;

		private DeflateWrapper compressor;

		/// <summary>
		/// Minutes a transfer with IsComplete set keeps polling the reader after its last
		/// successful read; starts at 1 and is read and changed through GetHeaders and SetMode.
		/// </summary>
		private int idleMinutes;

		public FileServer(FtpSession owner, object context)
			: base(context)
		{
			Owner = null;
			BytesTransferred = 0L;
			state = 0;
			reader = null;
			FileWriter = null;
			waitForDisconnect = false;
			compressor = null;
			PendingLine = null;
			IsComplete = false;
			idleMinutes = 1;
			Owner = owner;
			gx(true);
			RK(65536);
		}

		public void GetHost()
		{
			gN(Owner.GetBuffer());
			if (Owner.IsReusePiSslSession())
			{
				m(Owner.l());
			}
			W(Owner.GetResponseText());
			// The local host is copied only when PemEncodingHelper.IsNullOrShort rejects the
			// owner's LocalHost; Activate copies it unconditionally.
			if (!PemEncodingHelper.IsNullOrShort(Owner.LocalHost))
			{
				SetLocalHost(Owner.GetLocalHost());
			}
			SetSocksEnabled(false);
			waitForDisconnect = true;
			O(true, false);
		}

		public override void Activate(bool activate)
		{
			gN(Owner.GetBuffer());
			if (Owner.IsReusePiSslSession())
			{
				m(Owner.l());
			}
			W(Owner.GetResponseText());
			SetLocalHost(Owner.GetLocalHost());
			SetSocksEnabled(false);
			// Unlike GetHost, the flag is raised only when activating, so deactivation leaves it
			// as last set.
			if (activate)
			{
				waitForDisconnect = true;
			}
			base.Activate(activate);
		}

		public void GetCompressionId()
		{
			waitForDisconnect = false;
		}

		public override void SetTimeout(int timeout)
		{
			base.SetTimeout(timeout);
		}

		public void SetReader(StreamAdapter stream)
		{
			reader = stream;
		}

		public void SetWriter(StreamAdapter stream)
		{
			FileWriter = stream;
		}

		public void SetBytesTransferred(long count)
		{
			BytesTransferred = count;
		}

		public override void ReportError(Exception error)
		{
			if (error != null)
			{
				Owner.ReportError(error);
			}
		}

		public int IsConnected()
		{
			int result = state;
			return result;
		}

		public void SetState(int newState)
		{
			state = newState;
			// States 1 to 3 apply SessionBase.v as the HTTP policy and 4 to 6 apply
			// SessionBase.apw; 0 and other values only change the stored state.
			switch (newState)
			{
			case 1:
			case 2:
			case 3:
				gx(false);
				SetHttpPolicy(SessionBase.v);
				break;
			case 4:
			case 5:
			case 6:
				SetHttpPolicy(SessionBase.apw);
				gx(true);
				break;
			}
		}

		public void SetThrottle(bool enabled, int level)
		{
			if (enabled)
			{
				compressor = new DeflateWrapper();
				// The 0 to 9 level is scaled to 0 to 6 and truncated: level 9 gives 6, level 5
				// gives 3.33 and so 3, level 1 gives 0.
				compressor.SetLevel((int)(((double)level / 9.0) * 6.0));
				gx(false);
				SetHttpPolicy(SessionBase.v);
				// Drops any partial line that DispatchLines was holding.
				PendingLine = null;
			}
			else if (compressor != null)
			{
				// Disabling closes and drops an existing compressor; disabling with none does
				// nothing.
				compressor.CloseStreams();
				compressor = null;
			}
		}

		public bool EndAllElements()
		{
			bool result = IsComplete;
			return result;
		}

		public void Shutdown(bool complete)
		{
			IsComplete = complete;
		}

		public int GetHeaders()
		{
			int result = idleMinutes;
			return result;
		}

		public void SetMode(int minutes)
		{
			idleMinutes = minutes;
		}

		/// <summary>
		/// Without a compressor the whole decoded block goes to the owner as one string; with one,
		/// the text is split on CRLF and each complete line is passed to Owner.N separately.
		/// </summary>
		private void DispatchLines(byte[] data, int mode)
		{
			string text = ((SessionBase)Owner).M.V(data) as string;
			if (compressor != null)
			{
				string[] array = PemEncodingHelper.SplitString(text, "\r\n");
				for (int i = 0; i < array.Length; i++)
				{
					// A final piece without a trailing CRLF is held back (after any piece held
					// before it) and prepended to the first line of the next block, so lines split
					// across packets arrive whole.
					if (i == 0 && PendingLine != null)
					{
						array[i] = AtomFeed.ConcatValues<string, string>(PendingLine, array[i], 780, 821);
						PendingLine = null;
					}
					if (i == array.Length - 1 && !Poly1305Mac.EndsWithText<string, string>(text, "\r\n", 'ƛ', 'Ƴ'))
					{
						PendingLine = array[i];
						continue;
					}
					Owner.N(array[i], mode);
				}
			}
			else
			{
				Owner.N(text, mode);
			}
		}

		protected internal override bool CanAcceptConnection()
		{
			// A new connection is refused while IsConnected2 reports a live one.
			bool result = !IsConnected2();
			return result;
		}

		protected internal override bool HandleConnection(Socket socket)
		{
			string remoteAddress = HashtableUtil.r(socket) as string;
			// When the peer address matches Owner.GetSocketStatus() but not Owner.GetRemoteHost(),
			// and IsReusePiSslSession is true, the owner's remote host is recorded in place of the
			// peer address.
			if (XmlName.AreEqual<string, string>(remoteAddress, Owner.GetSocketStatus(), 493, 410) && !XmlName.AreEqual<string, string>(remoteAddress, Owner.GetRemoteHost(), 236, 155) && Owner.IsReusePiSslSession())
			{
				SetRemoteHost(Owner.GetRemoteHost());
			}
			else
			{
				SetRemoteHost(remoteAddress);
			}
			SetRemotePort(HashtableUtil.j(socket));
			((SocketListenerBase)this).Shutdown(false);
			gh(socket);
			O(true, false);
			return true;
		}

		public override void OnConnected(int code, string description)
		{
			while (waitForDisconnect && IsConnected2())
			{
				BR();
			}
			if (!IsConnected2())
			{
				// A non-zero code resets state to 0; a clean close keeps the state.
				if (code != 0)
				{
					state = 0;
				}
				return;
			}
			if (GetConnectionState() == 2 && PS == 0)
			{
				// PS is set to 2 before starting SSL, so this branch runs only once per
				// connection.
				PS = 2;
				StartSsl(0);
				return;
			}
			if (Owner == null)
			{
				return;
			}
			if (state != 2)
			{
				// Every state except 2 only opens channel 1 here and leaves incoming data to
				// OnReceived.
				Owner.OpenMime(1);
				SetSocksEnabled(true);
				return;
			}
			try
			{
				Owner.OpenMime(0);
				// Buffer size follows GetOutBufferLimit, or 65536 when that is 0.
				byte[] array = new byte[(GetOutBufferLimit() != 0) ? GetOutBufferLimit() : 65536];
				int count = 0;
				DateValue deadline = new DateValue().AddMinutes(idleMinutes);
				bool flag;
				do
				{
					while ((count = reader.ReadRange(array, 0, array.Length)) > 0)
					{
						if (!IsConnected2())
						{
							break;
						}
						if (compressor != null)
						{
							byte[] compressed = compressor.CompressRange(array, 0, count);
							a(compressed, 0, compressed.Length, 3);
						}
						else
						{
							a(array, 0, count, 3);
						}
						BytesTransferred += count;
						// Progress is reported as -1 once IsComplete is set, otherwise as the
						// running count of bytes read before compression.
						Owner.NotifyBytes(0, IsComplete ? (-1L) : BytesTransferred, SessionBase.v);
						deadline = new DateValue().AddMinutes(idleMinutes);
					}
					// With IsComplete set, an empty read keeps the outer loop polling through
					// Owner.BR until idleMinutes pass since the last successful read. Without
					// IsComplete, or after a disconnect, the send ends.
					flag = IsComplete && count <= 0 && deadline.CompareDates(DateValue.Create()) > 0;
					if (flag)
					{
						Owner.BR();
					}
				}
				while (flag);
			}
			catch (IOException ex)
			{
				string message = AtomFeed.ConcatValues<string, string>("Could not read LocalFile: ", OpmlException.GetErrorText(ex), 93, 100);
				Owner.ReportError(new OpmlException(SessionBase.t, message));
			}
			catch (Exception ex)
			{
				Owner.ReportError(ex);
			}
			finally
			{
				// Channel 0 is closed after the state-2 send whether it finished or failed.
				Owner.CloseMime(0);
				O(false, false);
			}
		}

		public override void OnDisconnected(int code, string description)
		{
			if (state != 2)
			{
				// Channel 1 was opened in OnConnected for every state but 2; state 2 already
				// closed channel 0 there.
				Owner.CloseMime(1);
			}
			if (compressor != null)
			{
				compressor.CloseStreams();
				compressor = null;
			}
			state = 0;
		}

		public override void OnReceived(byte[] data, bool isLast)
		{
			if (compressor != null)
			{
				// Decompression happens before counting, so BytesTransferred counts decompressed
				// bytes.
				data = compressor.Decompress(data, 0, data.Length);
			}
			BytesTransferred += data.Length;
			switch (state)
			{
			case 3:
				try
				{
					FileWriter.WriteRange(data, 0, data.Length);
					Owner.NotifyBytes(1, BytesTransferred, SessionBase.v);
				}
				catch (IOException ex)
				{
					string message = AtomFeed.ConcatValues<string, string>("Can't write to LocalFile: ", OpmlException.GetErrorText(ex), 946, 907);
					// Write failures surface as OpmlException 304 to the caller of OnReceived.
					throw new OpmlException(304, message);
				}
				break;
			case 1:
				Owner.NotifyBytes(1, BytesTransferred, data);
				break;
			case 4:
			case 5:
			case 6:
				DispatchLines(data, state);
				break;
			}
		}

		public override void ReportMessage(int code, string message)
		{
			Owner.ReportMessage(code, AtomFeed.ConcatValues<string, string>("[DI] ", message, 431, 406));
		}

		public override void ReportProgress(int percent)
		{
			Owner.ReportProgress(percent);
			base.ReportProgress(percent);
		}

		public override void SetLinesFromText(string text)
		{
			Owner.SetLinesFromText(AtomFeed.ConcatValues<string, string>("[DI] ", text, 497, 456));
		}

		/// <summary>
		/// The value is cast to string, so any other class type throws InvalidCastException; check
		/// and mask do not affect the result.
		/// </summary>
		internal static string ToLowerText<T0>(T0 value, int check, char mask) where T0 : class
		{
			return ((string)(object)value).ToLower();
		}
	}
}

/*
 * Client for a line-based paging protocol that sends PAGE, message and SEND commands and checks
 * numeric reply codes. Public calls map to action codes that PerformAction runs one at a time: it
 * rejects a new action while currentAction is nonzero, runs connect, disconnect, send, reset or a
 * raw command, and clears currentAction in a finally block once an action has started. SetPassword
 * is the single exchange step, sending one line and reading replies until a final code. Log lines
 * and events go to the IDataChannel passed in, if any.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class SnppClient : FileTransferClient
	{
		public const int ErrorCodeInvalid = 321;

		public const int ErrorCodeConnection = 322;

		public const int ErrorCodeBusy = 323;

		public const int ErrorCodeMissingPager = 324;

		internal sealed class CertificateHolder
		{
			internal X509Certificate2 Certificate;
		}

		/// <summary>
		/// Values held in currentAction; 0 means idle, and PerformAction(0) closes instead of
		/// running an action.
		/// </summary>
		private const int ActionNone = 0;

		private const int ActionConnect = 1;

		private const int ActionDisconnect = 2;

		private const int ActionSend = 3;

		private const int ActionReset = 4;

		private const int ActionCommand = 5;

		/// <summary>
		/// First argument to WriteLog: 0 for sent lines, 1 for replies, 2 for status notes.
		/// </summary>
		private const int LogSent = 0;

		private const int LogReceived = 1;

		private const int LogInfo = 2;

		private const int DefaultPort = 444;

		private int currentAction;

		private string commandText;

		private string callId;

		private string loginId;

		private string pagerId;

		private IDataChannel channel;

		private StateHolder.WriterState messageState;

		public SnppClient(object aa, object ac) : base(aa, ac)
		{
			currentAction = 0;
			commandText = "";
			callId = "";
			loginId = "";
			messageState.T = "";
			pagerId = "";
			messageState.s = false;
			channel = null;
			// Logging and event forwarding stay off unless the handler object implements
			// IDataChannel.
			if (aa is IDataChannel)
			{
				channel = (IDataChannel)aa;
			}
			SetHttpPolicy(SessionBase.apw);
			gx(true);
			try
			{
				// A failure setting the default port 444 is ignored so construction still
				// completes.
				SetRemotePort(444);
			}
			catch (OpmlException)
			{
			}
			ResetFields();
		}

		public override void SetHandlers(object aa)
		{
			if (aa is IDataChannel)
			{
				channel = (IDataChannel)aa;
			}
			base.SetHandlers(aa);
		}

		protected internal override string ApplySetting(IConfigReader aa)
		{
			string result;
			// When aa.t() is true the current value is returned as text; otherwise the value read
			// from aa is stored and the result is empty.
			if (aa.X("SingleLineMessage"))
			{
				if (aa.t())
				{
					result = NumberBlock.JoinPair<object, object>(string.Empty, (object)messageState.s, 221, 152);
				}
				else
				{
					messageState.s = aa.u();
					result = "";
				}
			}
			else if (aa.X("LoginId"))
			{
				if (aa.t())
				{
					result = loginId;
				}
				else
				{
					loginId = aa.W();
					result = "";
				}
			}
			else
			{
				result = base.ApplySetting(aa);
			}
			return result;
		}

		/// <summary>
		/// Runs action 1, connecting and logging in if not already connected.
		/// </summary>
		public void GetPasswordString()
		{
			RunAction(1);
		}

		/// <summary>
		/// Runs action 2, sending QUIT and dropping the connection.
		/// </summary>
		public void GetCompressionLevel()
		{
			RunAction(2);
		}

		public override void ResetState()
		{
			RunAction(4);
		}

		/// <summary>
		/// Runs action 3, connecting if needed and then sending the page.
		/// </summary>
		public void GetOutputPath()
		{
			RunAction(3);
		}

		/// <summary>
		/// Sends one command line and reads replies until a final one; a null command skips the
		/// sent-line log, and Connect passes null first. Replies starting with '1', and '2' replies
		/// matching "214", keep the loop reading; other '2', '3', '8' and '9' replies return;
		/// anything else, or a reply failing the StringLengthHelper.J check, throws OpmlException
		/// 321 carrying the reply, e.g. for "550 ...".
		/// </summary>
		internal void SetPassword(string a)
		{
			if (a != null)
			{
				WriteLog(0, a);
			}
			SendCommand(a, "\r\n");
			bool flag = false;
			while (true)
			{
				WriteLog(1, ResponseText);
				if (StringLengthHelper.J(ResponseText, 101, 70) > 0)
				{
					switch (CryptoHelpers.GetCharAt(ResponseText, 0, 870, 845))
					{
					case '1':
						break;
					case '2':
						if (TripleDesHelper.MatchStrings(ResponseText, "214", 568, 523))
						{
							break;
						}
						return;
					case '3':
					case '8':
					case '9':
						return;
					default:
						flag = true;
						break;
					}
				}
				else
				{
					flag = true;
				}
				if (flag)
				{
					throw new OpmlException(321, MessageBuilder.M<string, string, string>("SNPP protocol error. ", ResponseText, ".", 397, 'Ǭ'));
				}
				Flush();
			}
		}

		private void SendPage()
		{
			if (StringLengthHelper.J(pagerId, 928, 899) == 0)
			{
				// Code 324 when no pager id was set.
				throw new OpmlException(ErrorCodeMissingPager, "Please specify a pagerId.");
			}
			SetPassword(AtomFeed.ConcatValues("PAGE ", pagerId, 5, 60));
			// Single-line mode sends MESS with the text; otherwise DATA is followed by the text
			// and a lone '.' line that ends it.
			if (messageState.s)
			{
				SetPassword(AtomFeed.ConcatValues("MESS ", messageState.T, 915, 938));
			}
			else
			{
				SetPassword("DATA");
				SetPassword(messageState.T + "\r\n.");
			}
			SetPassword("SEND");
		}

		/// <summary>
		/// loginId and the single-line flag survive a reset; only per-page fields are cleared.
		/// </summary>
		private void ResetFields()
		{
			pagerId = "";
			messageState.T = "";
			callId = "";
			commandText = "";
		}

		private void Connect()
		{
			if (!IsConnected2())
			{
				WriteLog(2, "Connecting to SNPP server.");
				ReceiveAll();
				try
				{
					SetPassword(null);
					// LOGI and CALL are sent only when their values are set, after the initial
					// SetPassword(null).
					if (StringLengthHelper.J(loginId, 28, 63) > 0)
					{
						SetPassword(AtomFeed.ConcatValues("LOGI ", loginId, 651, 690));
					}
					if (StringLengthHelper.J(callId, 758, 725) > 0)
					{
						SetPassword(AtomFeed.ConcatValues("CALL ", callId, 65, 120));
					}
				}
				catch (OpmlException ex)
				{
					// On failure a QUIT is attempted with its own errors ignored, and the original
					// exception is rethrown.
					try
					{
						ForceDisconnect();
					}
					catch (OpmlException)
					{
					}
					throw ex;
				}
			}
		}

		private void ForceDisconnect()
		{
			if (!IsConnected2())
			{
				return;
			}
			try
			{
				WriteLog(2, "Forcing disconnection from SNPP server.");
				SetPassword("QUIT");
			}
			finally
			{
				// The connection is marked closed even when QUIT throws.
				SetConnection(false);
			}
		}

		public bool IsIdle()
		{
			bool result = currentAction == 0;
			return result;
		}

		public void RunAction(int aa)
		{
			PerformAction(aa);
		}

		private void PerformAction(int aa)
		{
			if (aa == 0)
			{
				Close();
				return;
			}
			object syncRoot;
			HmacMd5.ReleaseResources(syncRoot = aqf, 232, 'Î');
			try
			{
				// Starting a second action while one runs fails with 323, e.g. SendText2 during a
				// send.
				if (currentAction != 0)
				{
					throw new OpmlException(323, "Busy performing current action.");
				}
				ReadOutputBytes();
				currentAction = aa;
			}
			finally
			{
				TimedLockHelper.ExitLock(syncRoot, 506, 'Ǵ');
			}
			try
			{
				switch (aa)
				{
				case 1:
					Connect();
					break;
				case 2:
					ForceDisconnect();
					break;
				case 3:
					Connect();
					SendPage();
					break;
				case 4:
					ResetFields();
					break;
				case 5:
					if (StringLengthHelper.J(commandText, 838, 869) > 0)
					{
						SetPassword(commandText);
					}
					break;
				}
			}
			finally
			{
				// Cleanup runs after every started action, failed ones included; when aqc.r() is
				// 201, O(false, false) is tried with errors ignored, and currentAction returns to
				// 0 so the next action is accepted.
				HmacMd5.ReleaseResources(syncRoot = aqf, 754, '˔');
				try
				{
					try
					{
						if (aqc != null)
						{
							if (aqc.r() == 201)
							{
								try
								{
									O(false, false);
								}
								catch (OpmlException)
								{
								}
							}
							((SessionBase)this).IsFlagSet();
						}
					}
					finally
					{
						currentAction = 0;
						ReleaseConnection();
					}
				}
				finally
				{
					Monitor.Exit(syncRoot);
				}
			}
		}

		public int GetState3()
		{
			int result = currentAction;
			return result;
		}

		public string GetLoginId()
		{
			// Returns the remote host, not loginId.
			string result = GetRemoteHost();
			return result;
		}

		public void SetComment(string aa)
		{
			try
			{
				SetRemoteHost(aa);
			}
			catch (OpmlException ex)
			{
				OpmlException ex2 = ex;
				throw ex2;
			}
		}

		public int GetReplyCode()
		{
			// Returns the remote port.
			int result = GetRemotePort();
			return result;
		}

		public void SetTimeout5(int aa)
		{
			SetRemotePort(aa);
		}

		public string GetPagerId()
		{
			string result = pagerId;
			return result;
		}

		public void SetPagerId(string aa)
		{
			// Null is stored as empty, so SendPage treats it as missing.
			pagerId = aa ?? "";
		}

		public string GetMessageText()
		{
			string result = messageState.T;
			return result;
		}

		public void SetMessageText(string aa)
		{
			messageState.T = aa ?? "";
		}

		public string GetCallId()
		{
			string result = callId;
			return result;
		}

		public void SetSourcePath(string aa)
		{
			// Stored in callId, which Connect sends as CALL.
			callId = aa ?? "";
		}

		public void SendText2(string aa)
		{
			commandText = aa ?? "";
			// Action 5 sends commandText only when it is non-empty.
			RunAction(5);
		}

		public override void OnMessageEvent(string aa, int ac, string ad, string ae)
		{
			if (channel != null)
			{
				// The fourth argument is not forwarded.
				channel.X(aa, ac, ad);
			}
		}

		public override void OnConnected(int aa, string ac)
		{
			// A nonzero code is passed to Y as OpmlException 322.
			if (aa == 0)
			{
				WriteLog(2, "Connected.");
			}
			else
			{
				Y(new OpmlException(322, "Error communicating with server."));
			}
		}

		public override void OnDisconnected(int aa, string ac)
		{
			if (aa == 0)
			{
				WriteLog(2, "Disconnected.");
			}
			else
			{
				Y(new OpmlException(322, "Error communicating with server."));
			}
		}

		public override void WriteLog(int aa, string ac)
		{
			if (channel != null)
			{
				channel.S(aa, ac);
			}
		}

		public override void ReportMessage(int aa, string ac)
		{
			if (channel != null)
			{
				channel.Y(aa, ac);
			}
		}

		internal static DateTime AddHoursTo(ref DateTime a, double aa, char ac, short ad)
		{
			// a is read but not modified despite ref; ac and ad are unused.
			DateTime result = a.AddHours(aa);
			return result;
		}
	}
}

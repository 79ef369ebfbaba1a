/*
 * Drives an SNPP paging session over the RdH connection. The public action methods all funnel into
 * Execute. Under the A lock, Execute refuses a second action while gjw is nonzero, records the
 * action code, runs connect, send, disconnect, reset or a raw command, and finally clears gjw.
 * Every command goes through v(string), which logs the line, sends it with Q and reads reply lines
 * until a final one, throwing error 321 on an unexpected reply. Diagnostics, traces and status go
 * to an RQQ owner when one is present.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Web;
using System.Web.SessionState;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace kwo170n
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class RwY : RdH
	{
		public const int hsn = 321;

		public const int t = 322;

		public const int q = 323;

		public const int B = 324;

		/// <summary>
		/// Action codes passed to O and Execute; Execute stores the running one in gjw, and 0 means
		/// idle.
		/// </summary>
		private const int ActionNone = 0;

		private const int ActionConnect = 1;

		private const int ActionDisconnect = 2;

		private const int ActionSend = 3;

		private const int ActionReset = 4;

		private const int ActionCommand = 5;

		/// <summary>
		/// Diagnostic types passed to YW: sent lines, received replies and status notes.
		/// </summary>
		private const int DiagnosticSent = 0;

		private const int DiagnosticReceived = 1;

		private const int DiagnosticInfo = 2;

		private const int DefaultPort = 444;

		/// <summary>
		/// Raw line stored by vR(string) and sent by action 5.
		/// </summary>
		private string pendingCommand;

		private string message;

		private bool singleLine;

		private QQ.y state;

		public RwY(object threadOwner, object messageQueue)
            : base(threadOwner, messageQueue)
		{
			this.state = new QQ.y();
			this.gjw = 0;
			this.pendingCommand = "";
			this.state.t = "";
			this.I = "";
			this.message = "";
			this.state.f = "";
			this.singleLine = false;
			this.state.P = null;
			// Only an RQQ owner receives diagnostics, traces and status; any other owner leaves
			// state.P null, and the forwarding methods then do nothing.
			if (threadOwner is RQQ)
			{
                this.state.P = (RQQ)threadOwner;
			}
			this.Fr(ComponentCore.U);
			this.WN(true);
			// A failure to set the default port is swallowed so construction still completes.
			try
			{
				this.FP(DefaultPort);
			}
			catch (CodedException)
			{
			}
			this.Reset();
		}

		public override void dp(object msgQueue)
		{
			if (msgQueue is RQQ)
			{
				this.state.P = (RQQ)msgQueue;
			}
			base.dp(msgQueue);
		}

		protected internal override string dx(RTZ request)
		{
			string result = "";
			// Each property is read when request.a() is true and written otherwise; all other
			// names go to the base class.
			if (request.y("SingleLineMessage"))
			{
				if (request.a())
				{
					result = Conversions.ToString(this.singleLine);
				}
				else
				{
					this.singleLine = request.B();
				}
			}
			else if (request.y("LoginId"))
			{
				if (request.a())
				{
					result = this.I;
				}
				else
				{
					this.I = request.C();
				}
			}
			else
			{
				result = base.dx(request);
			}
			return result;
		}

		public void v()
		{
			this.O(1);
		}

		public void O()
		{
			this.O(2);
		}

		public override void bp()
		{
			this.O(4);
		}

		public void g()
		{
			this.O(3);
		}

		/// <summary>
		/// Sends one command and reads replies until a final one; with a null line nothing is
		/// logged as sent, which Connect uses right after base.v(). A reply starting with 1, or
		/// with 214, keeps the loop going after bj. Any other 2 reply, or one starting with 3, 8 or
		/// 9, returns. An empty reply or any other first character throws 321. For example, "214
		/// help" followed by "250 OK" returns on the second line.
		/// </summary>
		internal void v(string line)
		{
			if (line != null)
			{
				this.YW(0, line);
			}
			this.Q(line, "\r\n");
			while (true)
			{
				this.YW(1, this.b);
				bool failed = false;
				if (Operators.CompareString(this.b, "", false) > 0)
				{
					switch (this.b[0])
					{
					case '1':
						break;
					case '2':
						if (Operators.CompareString(Strings.Left(this.b, 3), "214", false) != 0)
						{
							return;
						}
						break;
					case '3':
					case '8':
					case '9':
						return;
					default:
						failed = true;
						break;
					}
				}
				else
				{
					failed = true;
				}
				if (failed)
				{
					throw new CodedException(321, "SNPP protocol error. " + this.b + ".");
				}
			    this.bj();
			}
		}

		private void SendPage()
		{
			// A pager id is required before any command is sent.
			if (Operators.CompareString(this.state.f, "", false) == 0)
			{
				throw new CodedException(B, "Please specify a pagerId.");
			}
			this.v("PAGE " + this.state.f);
			// With singleLine set, the text goes in one MESS command; otherwise DATA is followed
			// by the text and a line holding only ".", which closes the multi-line block.
			if (this.singleLine)
			{
				this.v("MESS " + this.message);
			}
			else
			{
				this.v("DATA");
				this.v(this.message + "\r\n.");
			}
			this.v("SEND");
		}

		private void Reset()
		{
			this.state.f = "";
			this.message = "";
			this.state.t = "";
			this.pendingCommand = "";
		}

		private void Connect()
		{
			// Connects only when mI reports no open connection, so a send on an open session
			// reuses it.
			if (!this.mI())
			{
				this.YW(2, "Connecting to SNPP server.");
				base.v();
				try
				{
					this.v((string)null);
					// LOGI and CALL are sent only when a login id or caller id was set.
					if (Operators.CompareString(this.I, "", false) > 0)
					{
						this.v("LOGI " + this.I);
					}
					if (Operators.CompareString(this.state.t, "", false) > 0)
					{
						this.v("CALL " + this.state.t);
					}
				}
				catch (CodedException ex)
				{
					// Errors from Disconnect are swallowed so that the original failure is the one
					// rethrown.
					try
					{
						this.Disconnect();
					}
					catch (CodedException)
					{
					}
					throw ex;
				}
			}
		}

        private void Disconnect()
        {
            checked
            {
                if (this.mI())
                {
                    try
                    {
                        this.YW(2, "Forcing disconnection from SNPP server.");
                        this.v("QUIT");
                    }
                    finally
                    {
                        // The finally still closes via Ft(false) when QUIT fails.
                        this.Ft(false);
                    }
                }
            }
        }

		public bool E()
		{
			bool Q;
			
				// True when no action is running.
				Q = this.gjw == 0;
			return Q;
		}

		public void O(int actionCode)
		{
			this.Execute(actionCode);
		}

		private void Execute(int actionCode)
		{
			// Action 0 calls be directly, skipping the lock and the busy check.
			if (actionCode == 0)
			{
				this.be();
				return;
			}
			// Under the A lock only one action may run; a second call while gjw is set throws 323,
			// so a concurrent action is refused, not queued.
			object syncRoot = ((ComponentCore)this).A;
			System.Threading.Monitor.Enter(syncRoot);
			try
			{
				if (this.gjw != 0)
				{
					throw new CodedException(323, "Busy performing current action.");
				}
				base.u();
				this.gjw = actionCode;
			}
			finally
			{
				System.Threading.Monitor.Exit(syncRoot);
			}
			try
			{
				// Action 3 connects first when needed, then sends the page.
				switch (actionCode)
				{
				case 3:
					this.Connect();
					this.SendPage();
					break;
				case 1:
					this.Connect();
					break;
				case 2:
					this.Disconnect();
					break;
				case 4:
					this.Reset();
					break;
				case 5:
					if (Operators.CompareString(this.pendingCommand, "", false) > 0)
					{
						this.v(this.pendingCommand);
					}
					break;
				}
			}
			finally
			{
				// Cleanup runs under the lock whatever the action did. When gga.T() returns 201,
				// v(false, false) is tried with its errors ignored, and B is called. gjw is always
				// reset to 0 before bN, so a failed action never leaves the component busy.
				syncRoot = ((ComponentCore)this).A;
				System.Threading.Monitor.Enter(syncRoot);
				try
				{
					try
					{
						if (this.gga != null)
						{
							if (this.gga.T() == 201)
							{
								try
								{
									this.v(false, false);
								}
								catch (CodedException)
								{
								}
							}
							((ComponentCore)this).B();
						}
					}
					finally
					{
						this.gjw = 0;
						this.bN();
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}

		public int vR()
		{
			int _gjw = this.gjw;
			return _gjw;
			
		}

		public string vv()
		{
			object methodResult =this.mV();
			return ((string)methodResult);
		}

		public void u(string value)
		{
			try
			{
				this.Fk(value);
			}
			catch (CodedException ex)
			{
				throw ex;
			}
		}

		public int vn()
		{
			int _int = this.mK();
			return _int;
			
		}

		public void X(int value)
		{
			this.FP(value);
		}

		public string vp()
		{
			object _pagerId = this.state.f;
			return ((string)_pagerId);
			
		}

		public void w(string value)
		{
			// Setters turn null into an empty string so the empty-string checks in SendPage and
			// Connect hold.
			this.state.f = (value != null) ? value : "";
		}
		public string vY()
		{
			object _message = this.message;
			return (_message as string);
		}

		public void Q(string value)
		{
			this.message = ((value != null) ? value : "");
		}

		public string vd()
		{
			object _callerId = this.state.t;
			return ((string)_callerId);
			
		}

		public void E(string value)
		{
			this.state.t = (value != null) ? value : "";
		}

		public void vR(string value)
		{
			// Stores the line and runs it at once as action 5; an empty line is not sent.
			this.pendingCommand = ((value != null) ? value : "");
			this.Execute(5);
		}

		public override void lY(string vnIpAddress, int port, string status, string responseData)
		{
			if (this.state.P != null)
			{
				this.state.P.RA(vnIpAddress, port, status);
			}
		}

		public override void YY(int statusCode, string statusMessage)
		{
			checked
			{
				// A nonzero status is reported through B as error 322 instead of being thrown
				// here.
				if (statusCode == 0)
				{
					this.YW(2, "Connected.");
				}
				else
				{
					((ComponentCore)this).B(new CodedException(322, "Error communicating with server."));
				}
			}
		}

		public override void YU(int statusCode, string statusMessage)
		{
			checked
			{
				if (statusCode == 0)
				{
					this.YW(2, "Disconnected.");
				}
				else
				{
					((ComponentCore)this).B(new CodedException(322, "Error communicating with server."));
				}
			}
		}

		public override void YW(int diagnosticType, string diagnosticData)
		{
			if (this.state.P != null)
			{
				this.state.P.Ud(diagnosticType, diagnosticData);
			}
		}

		public override void YI(int traceType, string traceData)
		{
			if (this.state.P != null)
			{
				this.state.P.UG(traceType, traceData);
			}
		}
	}
}

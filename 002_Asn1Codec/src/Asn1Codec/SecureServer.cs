/*
 * Accepts incoming sockets, wraps each one in a connection object and tracks it by a string ID in
 * the Connections table. It also routes per-connection calls and events between those objects and
 * optional sinks. AcceptClient filters a socket through IsAllowedClient and RaiseAuthenticating,
 * copies the server's settings onto a new connection, registers it under SyncRoot and runs it on
 * the thread pool. Connections report back through RemoveConnection, CloseConnection and the Raise
 * methods, which forward to the sinks taken from the constructor's first argument. Shutdown in
 * IsWindowsPlatform relies on that reporting: it waits on PendingClients and Connections, which
 * only those callbacks update.
 */
namespace Asn1Codec
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Net.Sockets;
	using System.Threading;
	using System.Globalization;

	internal class SecureServer: SocketServer
	{
		public const int InvalidConnectionCode = 126;
		public const int ReplyCode = 105;
		public const int StatusCode = 108;

		/// <summary>
		/// Cap checked by HasFreeSlot and set through SetMaxConnections or the "MaxConnections"
		/// property; it is separate from the base MaxConnections, which AcceptClient passes to each
		/// connection's SetTimeoutValue.
		/// </summary>
		protected internal int MaxConnections2 = 100000;
		 /// <summary>
		 /// Set while IsWindowsPlatform runs so that a second concurrent call returns at once.
		 /// </summary>
		 private bool closing = false;
		 protected internal bool isActive = false;
		 protected internal IByteSink listener = null;
		 protected internal EntryCache ioDispatcher = new EntryCache();
		 private int preferredDHGroupBits = 1024;
		/// <summary>
		/// Keys are the string IDs built in AcceptClient, values are ProxySocket instances; writes
		/// and removals take SyncRoot.
		/// </summary>
		public Hashtable Connections = new Hashtable();
		/// <summary>
		/// Receives an ID when RemoveConnection is called with code 0; IsWindowsPlatform waits
		/// until it holds as many entries as Connections.
		/// </summary>
		public EntryList PendingClients = new EntryList();

		private byte[] hostKey = SessionBase.EmptyBytes;
		private int maxLineLength = 2048;
		private SecureServerHolders.ConnectionSettings n;
		 private IPackageSink packageSink = null;

		 internal OAuthClient protocolHandler = null;

		 /// <summary>
		 /// n must exist before Reset, which writes n.J and n.y; n.f and Port are set only here, so
		 /// Reset leaves the allowed-client list and port unchanged.
		 /// </summary>
		 public SecureServer(object q, object h):base(q, h)
		{
			n = new SecureServerHolders.ConnectionSettings();
			n.J = false;
			MaxConnections = 0;
			n.y = 0;
			Port = 0;
			n.f = "*";

			if (q is IPackageSink)
			{
				packageSink = (IPackageSink) q;
			}

			Reset();

			if (q is IByteSink)
			{
				listener = (IByteSink) q;
				// Only when q is an IByteSink are client mode and connection mode 3 applied; an
				// OpmlException from the mode change is swallowed so construction still completes.
				SetSslClientMode(false);
				try
				{
					SetConnectionMode(3);
				}
				catch(OpmlException)
				{
				}
			}
		}

		public override void ResetState()
		{
			Reset();		
		}

		/// <summary>
		/// Restores limits, tables and flags to their defaults; buffer sizes are reset only when
		/// Defaults.GetRoot() returns 6 or more.
		/// </summary>
		private void Reset()
		{
			MaxConnections2 = 100000;
			closing = false;
			isActive = false;
			ioDispatcher = new EntryCache();
			preferredDHGroupBits = 1024;
			Connections = new Hashtable();
			PendingClients = new EntryList();
			hostKey = SessionBase.EmptyBytes;
			n.J = false;
			MaxConnections = 0;
			n.y = 0;
			maxLineLength = 2048;
			SetTimeoutValue(0);
			if (Defaults.GetRoot() >= 6)
			{
				SetInBufferSize(SessionBase.DefaultBufferSize);
				SetOutBufferSize(16384);
			}
			base.GuiAvailable = false;
			this.UseIPv4Socket = true;
		}

		public override void ReleaseResources(bool q)
		{
			// Runs the full shutdown only for a dispose call (q true) on an object not yet
			// disposed, before the base releases its resources.
			if ((q == true) && (IsDisposed == false))
				IsWindowsPlatform();
			base.ReleaseResources(q);
		}

		public void SendText(object q, string h)
		{
			GetConnection(q).SendFile(h);
		}

		public void SendResponse(object q, StreamAdapter h)
		{
			GetConnection(q).SetDataStream(h);
		}

		public void SendBytes(object q, byte[] h)
		{
			GetConnection(q).SendBytesIfAny(h);
		}

		public void SendPacket(object q, StreamAdapter h)
		{
			GetConnection(q).SendStream(h);
		}

		public void SendLines(object q, string h)
		{
			// Appends CRLF, so SendLines(id, "OK") sends the bytes of "OK\r\n".
			GetConnection(q).SendBytesIfAny(Settings.TextToBytes(h + "\r\n"));
		}

		public void Abort(object q)
		{
			GetConnection(q).StartConnection(false);
		}

		public void SetThreadUICulture(string q)
		{
			GetConnection(q).RaiseInterrupted();
		}

		public void Stop()
		{
			IsWindowsPlatform();
		}

		/// <summary>
		/// Shuts down in three steps: deactivate under SyncRoot, then wait for every connection to
		/// report, then close each and wait for the table to empty. The waits run outside the lock,
		/// so connection threads can still take SyncRoot in RemoveConnection and CloseConnection.
		/// </summary>
		public virtual void IsWindowsPlatform()
		{
			lock(SyncRoot){

				// only allow one serversocket close at a time
				if (closing == true) return;
				closing = true;
				try
				{
					Activate(false);
				}
				catch(OpmlException)
				{
				}
			}

			try
			{
				// With 3 connections and 1 pending ID the loop keeps waiting; it exits once each
				// connection has called RemoveConnection with code 0 or left the table.
				while (PendingClients.GetCount() < Connections.Count)
				{
					WaitUntilDeadline();
				}

				// Iterates a copy because ProcessConnection can remove entries, and enumerating a
				// Hashtable that changes underneath throws; ContainsKey skips IDs already gone.
				Hashtable clients = (Hashtable) Connections.Clone();
				foreach (object hclient in clients.Keys)
				{
					if (Connections.ContainsKey(hclient) == true)
					{
						GetConnection(hclient).ProcessConnection(false, false);
					}
				}

				while (Connections.Count > 0)
				{
					WaitUntilDeadline();
				}
				PendingClients.Clear();
			}

			finally
			{
				// Cleared even when a wait or close throws, so a later Stop can run again.
				closing = false;		
			}
		}

		public void BeginConnection(object q)
		{
			ProxySocket hconnection = GetConnection(q);
			hconnection.StartSslWithTimeout(((ScriptSession)hconnection).IsRunningOnMono());
		}

		public void Drop(object q)
		{
			GetConnection(q).ResetHandshake();
		}

		public override void SetEnabled(bool q)
		{
			isActive = q;
		}

		public override bool IsEnabled()
		{
			return isActive;
		}

		/// <summary>
		/// For each known name, when q.i() is true the current value comes back as a string;
		/// otherwise a value from q is stored and "" is returned. Unknown names go to the base
		/// class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader q)
		{
			if (q.r("MaxConnections"))
			{
				// "MaxConnections" reads and writes MaxConnections2, the cap used by HasFreeSlot.
				if (q.i())
					return "" + GetSessionObject();
				else
					SetMaxConnections(q.c());
			}
			else if (q.r("MaxLineLength") || q.r("DefaultMaxLineLength"))
			{
				// Both names map to the same maxLineLength field.
				if (q.i())
					return "" + UpdateDeadline();
				else
					SetMaxLineLength(q.c());
			}
			else if (q.r("PreferredDHGroupBits"))
			{
				if (q.i())
					return "" + preferredDHGroupBits;
				else
					preferredDHGroupBits = q.c();
			}
			else if (q.r("SSLProvider"))
			{
				if (q.i())
					return "" + GetLabel();
				else
					SetLabel(q.K());
			}
			else if (q.r("SSLCipherStrength"))
			{
				if (q.i())
					return "" + GetPriority();
				else
					SetPriority(q.c());
			}
			else if (q.r("SSLEnabledProtocols"))
			{
				if (q.i())
					return "" + GetWeight();
				else
					SetWeight(q.c());
			}
			else if (q.r("SSLEnabledCipherSuites"))
			{
				if (q.i())
					return GetSslCipherSuites();
				else
					SetSslCipherSuites(q.B());
			}
			else if (q.r("SSLSecurityFlags"))
			{
				if (q.i())
					return "" + GetRank();
				else
					SetRank(q.c());
			}
			else if (q.r("SSLClientMode"))
			{
				if (q.i())
					return "" + IsVisible();
				else
					SetSslClientMode(q.a());
			}
			else if (q.r("KeepAlive"))
			{
				if (q.i())
					return "" + IsTcpKeepAlive();
				else
					SetTcpKeepAlive(q.a());
			}
			else if (q.r("Linger"))
			{
				if (q.i())
					return "" + IsLinger();
				else
					SetLinger(q.a());
			}
			else if (q.r("DefaultConnectionTimeout"))
			{
				if (q.i())
					return "" + GetAuthHeader();
				else
					SetConnectionTimeout(q.c());
			}
			else if (q.r("AllowedClients"))
			{
				// Stores the raw comma-separated list that IsAllowedClient parses on each accept.
				if (q.i())
					return GetAllowedClients();
				else
					ParseNumber(q.K());
			}
			else
				return base.ApplyConfigProperty(q);
			return "";
		}

		public byte[] GetConnectTimeout()
		{
			return hostKey;
		}

		public void SetHostKey(byte[] q)
		{
			hostKey = q;
		}

		public bool ThrowPendingErrors()
		{
			return n.J;
		}

		public void BooleanToDigit(bool q)
		{
			n.J = q;
		}

		public string GetAllowedClients()
		{
			return n.f;
		}

		public void ParseNumber(string q)
		{
			n.f = q;			
		}

		public int GetThreadUICulture()
		{
			return MaxConnections;
		}

		public virtual void SetSessionLimit(int q)
		{
			MaxConnections = q;
			// The socket flag turns on only for a positive limit; 0 or a negative value turns it
			// off.
			socketImpl.SetFlagC((q > 0));
		}

		public int GetAuthHeader()
		{
			return n.y;
		}

		public void SetConnectionTimeout(int q)
		{
			n.y = q;			
		}

		public int GetPort()
		{
			return this.Port;
		}

		public virtual void SetPort(int q)
		{
			this.Port = q;
		}

		public int UpdateDeadline()
		{
			return maxLineLength;
		}

		public void SetMaxLineLength(int q)
		{
			maxLineLength = q;
		}

		protected internal override bool HasFreeSlot()
		{
			// With the default cap of 100000, a 100000th live connection makes this return false.
			return (Connections.Count < MaxConnections2);
		}

		protected internal override bool AcceptClient(System.Net.Sockets.Socket q)
		{
			// A one-element array lets the package sink overwrite the allow decision; its starting
			// value comes from IsAllowedClient.
			bool[] haccept = new bool[1];
			haccept[0] = IsAllowedClient(SocketHelper.P(q));
			RaiseAuthenticating(SocketHelper.P(q), SocketHelper.z(q), haccept);

			if (haccept[0])
			{
				// The ID is the socket's hash code as text; the same string is the key for every
				// later call that takes a connection ID.
				string hid = "" + q.GetHashCode();
				ProxySocket hconnection = CreateConnection(q, hid);

				hconnection.SetReuseConnection(false);
				hconnection.SetTimeoutValue(GetThreadUICulture());
				hconnection.IntToString(GetAuthHeader());
				hconnection.SetSendPayload(GetConnectTimeout());
				hconnection.SetSingleLineMode(ThrowPendingErrors());
				hconnection.SetSendBufferSize(UpdateDeadline());
				hconnection.SetLinger(IsLinger());
				hconnection.SetTcpNoDelay(IsTcpNoDelay());
				hconnection.SetKeepAliveInterval(GetKeepAliveInterval());
				hconnection.SetKeepAliveTime(GetKeepAliveTime());
				hconnection.SetTcpKeepAlive(IsTcpKeepAlive());
				hconnection.SetOutBufferSize(GetOutBufferSize());
				hconnection.SetInBufferSize(GetInBufferSize());
				hconnection.SetMaintainConnection(IsMaintainConnection());
				hconnection.SetMaxTransferRate(GetMaxTransferRate());
				hconnection.SetTimeout(((SessionBase)this).GetTimeout2());
				hconnection.SetCharset(GetCharset());
				hconnection.SetThreadCulture(((ScriptSession)this).GetThreadCulture());
				((ScriptSession)hconnection).SetThreadUICulture(((ScriptSession)this).GetThreadUICulture());
				hconnection.SetBlocking(((ProxySocket)this).AreEventsSynchronized());
				hconnection.SetDisableSecurityChecks(DisableSecurityChecks);
				hconnection.SetLabel(GetLabel());
				hconnection.SetPriority(GetPriority());
				hconnection.SetSslCipherSuites(GetSslCipherSuites());
				hconnection.SetWeight(GetWeight());
				hconnection.SetTls12SupportedGroups(IsMasterThreadEnabled());
				hconnection.SetTls13SupportedGroups(((ProxySocket)this).IsSecurityBypassed());
				hconnection.SetRecordFile(GetTls13KeyShareGroups());
				hconnection.SetThreadUICulture(AcquireMasterThread());
				hconnection.SetRank(GetRank());
				hconnection.SetReuseSslSession(IsReuseSslSession());
				hconnection.SetConnectionMode(GetConnectionMode());
				hconnection.SetLabel(GetLabel());
				hconnection.SetSslClientMode(false);
				hconnection.SetOwner(GetOwner());
				hconnection.SetEnabled(IsEnabled());
				hconnection.CopySslSettings(this);
				hconnection.SetSslRenegotiation(IsSslRenegotiation());
				// maxPacketSize receives preferredDHGroupBits, and SetPollInterval below receives
				// the server's Port value.
				hconnection.maxPacketSize = preferredDHGroupBits;
				((ScriptSession)hconnection).SetPollInterval(GetPort());

				// Registration happens before the work item is queued, so the connection thread
				// and GetConnection can already find the ID.
				lock(SyncRoot){
					Connections[hid] = hconnection;
				}

				ThreadPool.QueueUserWorkItem(new WaitCallback(RunConnectionThread), hconnection);
			}
			return haccept[0];
		}

		/// <summary>
		/// Applies the server's culture names to the pool thread; an invalid name throws and is
		/// ignored, so the thread keeps its current culture. The connection then runs while holding
		/// its own sync root.
		/// </summary>
		protected internal virtual void RunConnectionThread(object hparam)
		{
			try
			{
				if (!BufferHelper.IsNullOrEmpty(((ScriptSession)this).GetThreadCulture()))
					Thread.CurrentThread.CurrentCulture = new CultureInfo(((ScriptSession)this).GetThreadCulture());
				if (!BufferHelper.IsNullOrEmpty(((ScriptSession)this).GetThreadUICulture()))
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(((ScriptSession)this).GetThreadUICulture());
			}
			catch {}
			SocketClient hconnection = (SocketClient) hparam;
			 object hethread = hconnection.GetSyncRoot();
			lock(hethread){
					hconnection.ProcessConnection(true, false);
			}
		}

		protected internal virtual ProxySocket CreateConnection(System.Net.Sockets.Socket q, string h)
		{
			SocketClient connection = new SocketClient(this, q, SyncRoot, h);
			// Every connection receives the same ioDispatcher; Reset replaces it only for
			// connections created afterwards.
			connection.SetCredentials(ioDispatcher);
			return connection;
		}

		public void SetMaxConnections(int q)
		{
			lock(SyncRoot){
					MaxConnections2 = q;
					}
		}

		public int GetSessionObject()
		{
			lock(SyncRoot){
						return MaxConnections2;
					}
		}

		public Hashtable GetError()
		{
			return Connections;
		}

		/// <summary>
		/// Reads under SyncRoot and throws OpmlException with code 126 for an unknown ID.
		/// </summary>
		protected internal ProxySocket GetConnection(object q)
		{
			object oconnection = null;
			 object hethread = SyncRoot;
			lock(hethread){
						oconnection = Connections[q];
						}			

			if (oconnection == null)
			{
				throw new OpmlException(InvalidConnectionCode, "Invalid connectionID.");
			}

			return (ProxySocket) oconnection;
		}

		public bool IsValidHostName(string q)
		{
			if (q.Contains(":")) return false;
			for(int i=0;i<q.Length;++i)
			{
				if (q[i] >= 'a' && q[i] <= 'z' ||
					q[i] >= 'A' && q[i] <= 'Z' ||
					q[i] == '-')
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A null, "*" or blank list admits everyone. Otherwise each trimmed comma-separated entry
		/// is first matched against q with WildcardMatcher.MatchPattern. For entries that pass
		/// IsValidHostName, each string from SocketHelper.Q(entry) is also compared with q; the
		/// first hit admits.
		/// </summary>
		public bool IsAllowedClient(string q)
		{
			if (n.f != null &&
				!n.f.Equals("*") &&
				!n.f.Trim().Equals(""))
			{
				foreach (string hclient in BufferHelper.hh(n.f, ","))
				{
					string hcurrent = hclient.Trim();
					if (WildcardMatcher.MatchPattern(q, hcurrent))
					{
						return true;
					}
					if (IsValidHostName(hcurrent))
					{
						foreach (string hitem in SocketHelper.Q(hcurrent))
						{
							if (hitem.ToString().Equals(q))
							{
								return true;
							}
						}
					}
				}
				return false;
			}
			else
			{
				return true;
			}
		}

		protected internal virtual void RaiseAuthenticating(string q, int h, bool[] temp)
		{
			if (packageSink != null)
			{
				packageSink.WritePackageFlags(q, h, temp);
			}
		}

		/// <summary>
		/// Code 0 marks the ID as pending and keeps it in Connections; any other code removes it
		/// after the closed event. Unknown IDs are ignored.
		/// </summary>
		public void RemoveConnection(object q, int h, string f)
		{
			if (Connections.ContainsKey(q) == true)
			{
				if (h == 0)
				{
					PendingClients.Add(q);
				}
				RaiseClosed((string) q, h, f);
				lock(SyncRoot){
					if (h != 0 && Connections.ContainsKey(q) == true)
					{
						Connections.Remove(q);
					}
				}
			}
		}

		protected internal virtual void RaiseClosed(string q, int h, string d)
		{
			if (packageSink != null)
			{
				packageSink.WritePackageNamed(q, h, d);
			}
		}

		public void Write(object q, byte[] h, bool x)
		{
			RaiseData((string) q, h, x);
		}

		protected internal virtual void RaiseData(string q, byte[] h, bool x)
		{
			if (packageSink != null)
			{
				packageSink.WritePackageBytes(q, h, x);
			}
		}

		/// <summary>
		/// Raises the disconnecting event first, then drops the ID from both PendingClients and
		/// Connections in one locked step.
		/// </summary>
		public void CloseConnection(object q, int h, string f)
		{
			if (Connections.ContainsKey(q) == true)
			{
				RaiseDisconnecting((string) q, h, f);
				 object hethread = SyncRoot;
				lock(hethread){
							if (PendingClients.Contains(q))
							{
								PendingClients.RemoveItemIfPresent(q);
							}
							Connections.Remove(q);
						}
			}
		}

		protected internal virtual void RaiseDisconnecting(string q, int h, string f)
		{
			if (packageSink != null)
			{
				packageSink.WritePackageEntry(q, h, f);
			}
		}

		public void LogoutConnection(object q)
		{
			RaiseLogout((string) q);
		}

		public virtual void RaiseLogout(string q)
		{
			if (packageSink != null)
			{
				packageSink.WritePackageText(q);
			}
		}

		public void SendError2(object q, int h, string f)
		{
			RaiseError((string) q, h, f);
		}

		protected internal virtual void RaiseError(string q, int h, string f)
		{
			if (packageSink != null)
			{
				// The message is prefixed with the ID, so ID "7" and text "timeout" become "7:
				// timeout".
				packageSink.WritePackageSpan(q, h, q + ": " + f);
			}
		}

		public override void OnErrorReported(int q, string h)
		{
			// Server-level errors use "0" as the connection ID.
			RaiseError("0", q, h);
		}

		public virtual void NotifyListener(object q, string h)
		{
			if (listener != null)
			{
				listener.WriteBytePair((string) q, h);
			}
		}

		public virtual void NotifyListenerData(object q, byte[] h, string f, string b, string t, bool[] temp)
		{
			if (listener != null)
			{
				listener.WriteByteRecord((string) q, h, f, b, t, temp);				
			}
		}

		/// <summary>
		/// After the base wait, a snapshot of the table is walked, and only connections with a
		/// positive poll interval get the same wait.
		/// </summary>
		internal override void WaitForMilliseconds(int q)
		{
			base.WaitForMilliseconds(q);

			Hashtable tempValues = (Hashtable) Connections.Clone();
			foreach (object tempKey in tempValues.Keys)
			{
				IBaseSink hconn = (ProxySocket) tempValues[tempKey];
				if((hconn is ProxySocket) && ((ProxySocket)hconn).GetPollInterval() > 0)
				{	
					((ProxySocket)hconn).WaitForMilliseconds(q);
				}
			}
		}
	}
}

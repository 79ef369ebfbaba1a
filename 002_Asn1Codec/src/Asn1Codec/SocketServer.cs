/*
 * Runs a TCP listening socket on its own thread and hands each accepted connection to the
 * subclass. Activate(true) resolves the bind address, then creates, configures and binds the
 * socket, stepping through portRange when a bind fails. It then starts the listener thread and
 * blocks until that thread sets IsListening. GetTimeout2 accepts clients and, under SyncRoot, asks
 * HasFreeSlot and AcceptClient whether to keep each one, closing it otherwise. StopInternal clears
 * IsListening and closes the socket to break the blocking Accept; the thread then clears the
 * socket and ListenThread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;




namespace Asn1Codec
{
	internal abstract class SocketServer : ProxySocket
	{
		public Thread ListenThread = null;

		protected internal bool ShareLocalPort = true;

		protected internal int Backlog = 0;

		protected internal bool IsListening = false,
							   UseRemoteHost = false,
							   UseIPv4Socket = false;

		private string portRange = "";

		/// <summary>The listening socket (N) and whether its listener thread runs in the background (E).</summary>
		private ListenerState gzt = new ListenerState();

		private sealed class ListenerState
		{
			internal Socket N;
			internal bool E;
		}

		private int currentPort = -1;

		internal StreamAdapter Context = null;

		internal bool IsDisposed2 = false;

		internal DeflateCodec Options = null;

		internal bool IsStarted = false;

		internal int TimeoutMs = 0;

		internal int MaxConnections = 0;

		internal int Port = 0;

		/// <summary>
		/// Checked under SyncRoot for each accepted socket; false makes the listener report the
		/// shortage and close the client at once.
		/// </summary>
		protected internal abstract bool HasFreeSlot();

		/// <summary>
		/// Called under SyncRoot only after HasFreeSlot succeeds. Returning false or throwing makes
		/// the listener shut down and close p, and a throw is also reported and passed to SetError.
		/// </summary>
		protected internal abstract bool AcceptClient(Socket p);

		internal SocketServer(object ac, object ad) : base(ac, ad)
		{
			gzt.N = null;
			gzt.E = false;
		}

		internal SocketServer(object ac) : this(null, ac)
		{
		}

		/// <summary>
		/// When ac.i() is true, each branch returns the current setting as text; otherwise it
		/// stores ac.a() into the setting. ServerSocketHandle is answered only when ac.i() is true
		/// and gives an empty string without an open socket; names no branch matches go to the base
		/// class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader ac)
		{
			
			if (ac.r("BindExclusively"))
			{
				if (ac.i())
   					return "" + GetSessionObject();
				SetShareLocalPort(ac.a());
			}
			
			else if (ac.r("ShareLocalPort"))
			{
				if (ac.i())
					return GetSessionObject() ? "false" : "true";
				SetShareLocalPort(!ac.a());
			}
			
			else if (ac.r("ServerSocketHandle") && ac.i())
			{
				if (gzt.N != null && IntPtr.Zero != gzt.N.Handle)
					return "" + gzt.N.Handle.ToInt64();
				return "";
			}
			
			else if (ac.r("UseBackgroundThread"))
			{
				if (ac.i())
					return "" + gzt.E;
				gzt.E = ac.a();
			}
			
			else
				return base.ApplyConfigProperty(ac);
			
			return "";
		}

		public override void SetLocalPort(int ac)
		{
			lock (SyncRoot)
			{
				if (IsListening)
					throw new OpmlException(106, "Cannot change LocalPort when Listening is true.");
				base.SetLocalPort(ac);
			}
		}

		public override void SetLocalHost(string ac)
		{
			lock (SyncRoot)
			{
				if (IsListening)
					throw new OpmlException(107, "Cannot change LocalHost when Listening is true.");
				base.localHost = ac;
				socketImpl.SetText(BufferHelper.U(ac));
			}
		}

		public override int GetLocalPort()
		{
			lock (SyncRoot)
			{
				// While listening, the bound socket is passed to SocketHelper.N instead of
				// returning the configured port.
				return IsListening ? SocketHelper.N(gzt.N) : base.GetLocalPort();
			}
		}

		public override string GetLocalHost()
		{
			lock (SyncRoot)
			{
				if (IsListening)
					return SocketHelper.g(gzt.N);
				
				if (null != base.localHost && 0 < base.localHost.Length)
					return base.localHost;
				
				// With no configured host, UseRemoteHost substitutes IsWindowsPlatform's text; an
				// empty result makes Activate bind to the wildcard address.
				if (UseRemoteHost)
					return IsWindowsPlatform();
				
				return "";
			}
		}

		protected internal virtual string IsWindowsPlatform()
		{
			return "" + (SocketHelper.i());
		}

		public void SetBacklog(int ac)
		{
			// Negative values become 0, and a backlog of 0 makes Activate call Listen with 50.
			Backlog = 0 < ac ? ac : 0;
		}

		public int IsSecurityBypassed()
		{
			return Backlog;
		}

		public void SetShareLocalPort(bool ac)
		{
			ShareLocalPort = ac;
		}

		public bool GetSessionObject()
		{
			return ShareLocalPort;
		}

		public string GetThreadCulture()
		{
			return "" + (portRange);
		}

		public void ParseInteger(string ac)
		{
			// Resetting currentPort to -1 makes the next Activate start from the first port of the
			// new range. Null is stored as an empty range, which turns range stepping off.
			currentPort = -1;
			portRange = ac == null ? "" : ac;
		}

		public bool IsAbsoluteTimeout()
		{
			return IsListening;
		}

		public virtual void Activate(bool ac)
		{
			if (ac)
			{
				// A server that is already listening is stopped, and its thread waited for, before
				// the socket is rebuilt.
				if (IsListening)
					AreEventsSynchronized();
				UpdateEffectiveMode();
				
				// Modes 0 and 1 need a non-null GetOwner() and a cipher suite check before any
				// socket is created.
				if (GetConnectionMode() == 1 || GetConnectionMode() == 0)
				{
					
					if (null == GetOwner())
						throw new OpmlException(282, "A valid certificate is required before the server can be activated.");
					ValidateCipherSuites(((SessionBase)this).IsSecurityBypassed(), GetSslCipherSuites());
				}
				
				IPAddress address = null;
				
				string localHost1 = GetLocalHost();
				
				int localPort1 = GetLocalPort();
				
				//-------------------------------------------------------
				//"Creating server-side TCP socket."
				//-------------------------------------------------------
				Exception exception = null;
				try
				{
					// The default is the wildcard address of the family IsIPv6Enabled picks. A
					// non-empty host replaces it with a parsed literal or, failing that, a DNS
					// lookup that takes the first entry of that family, else the first entry.
					address = IsIPv6Enabled() ? IPAddress.IPv6Any : IPAddress.Any;
					
					if (0 < localHost1.Length)
					{
						if (!IPAddress.TryParse("" + (localHost1), out address))
						{
							IPHostEntry ipHostEntry = Dns.GetHostEntry(localHost1);
							
							if (null != ipHostEntry && 0 < ipHostEntry.AddressList.Length)
							{
								address = ipHostEntry.AddressList[0];
								
								for (int i = 0; i < ipHostEntry.AddressList.Length; i++)
								{
									if (ipHostEntry.AddressList[i].AddressFamily == (IsIPv6Enabled() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
									{
										address = ipHostEntry.AddressList[i];
										break;
									}
								}
							}
						}
					}
					
					gzt.N = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				}
				catch (Exception Ex)
				{
					gzt.N = null;
					exception = Ex;
				}
				
				try
				{
					// This second attempt runs only when the first left no socket, no host was
					// configured and UseIPv4Socket is set; its exception replaces the earlier one
					// in the error text.
					if (null == gzt.N && (localHost1 == null || localHost1.Length == 0) && UseIPv4Socket)
					{
						address = IpAddressResolver.GetLocalHostAddress();
						gzt.N = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					}
				}
				catch (Exception Ex)
				{
					gzt.N = null;
					exception = Ex;
				}
				
				if (null == gzt.N)
				{
					object errorMessage = "Could not create server socket";
					
					if (null != exception)
					{
						errorMessage = System.String.Format("{0}: {1}", errorMessage as System.Object, OpmlException.GetErrorText(exception));
					}
					else
					{
						errorMessage = System.String.Format("{0}.", errorMessage as System.Object);
					}
					
					// Only a SocketException supplies its native code; any other cause, or none,
					// throws with code 0.
					throw new OpmlException((exception is SocketException) != false ? OpmlException.GetErrorCode(exception) : 0x00000000, errorMessage as System.String);
				}
				
				//-------------------------------------------------------
				//"Configuring server-side TCP socket."
				//-------------------------------------------------------
				try
				{
					// When GetSendQuota() is 2, an IPv6 socket is also opened to IPv4 traffic; a
					// platform that refuses the option is ignored.
					if (address.AddressFamily == AddressFamily.InterNetworkV6 && GetSendQuota() == 2)
					{
						try
						{
							gzt.N.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
						}
						catch (Exception)
						{
						}
					}
					
					// ExclusiveAddressUse is left untouched when the Mono runtime type can be
					// found.
					if (null == Type.GetType("Mono.Runtime", false))
					{
						gzt.N.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, (ShareLocalPort == true) ? 1 : 0);
					}
					
					bool _reuseAddress = (1 == (int)gzt.N.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress));
					
					if (_reuseAddress == ShareLocalPort)
					{
						gzt.N.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, (ShareLocalPort == true) ? 0 : 1);
					}
				}
				catch (Exception ex)
				{
					gzt.N = null;
					string errorMessage = "Could not configure server socket: " + OpmlException.GetErrorText(ex);
					
					
					if (ex is SocketException) {
						throw new OpmlException(OpmlException.GetErrorCode(ex), errorMessage);
					}
					else
					{
						throw new OpmlException(0, errorMessage);
					}
				}
				
				// With a port range, the configured LocalPort is ignored. The first Activate uses
				// the first range port, and later ones reuse the port last bound.
				if (portRange != null && 0 < portRange.Length)
				{
					if (currentPort == -1) { currentPort = NextPortInRange(portRange, currentPort); }
					
					localPort1 = currentPort;
				}
				
				//-------------------------------------------------------
				//"Binding server-side TCP socket."
				//-------------------------------------------------------
				while (true)
				{
					try
					{
						gzt.N.Bind(new IPEndPoint(address, localPort1));
						gzt.N.Listen(Backlog == 0 ? 50 : Backlog);
						currentPort = localPort1;
						break;
					}
					catch (Exception Ex)
					{
						var nativeerrorcode = OpmlException.GetErrorCode(Ex);
						
						string errorMessage = "Could not bind server socket: " + OpmlException.GetErrorText(Ex);
						
						// A failed bind moves to the next range port and is reported through
						// OnErrorReported without throwing. Only when no range is set, or
						// NextPortInRange returns -1, is the socket dropped and the error thrown.
						if (portRange != null && 0 < portRange.Length && -1 != (currentPort = NextPortInRange(portRange, currentPort)))
						{
							localPort1 = currentPort;
							OnErrorReported(nativeerrorcode, errorMessage);
							continue;
						}
						
						gzt.N = null;
						
						throw new OpmlException(nativeerrorcode, errorMessage);
					}
				}
				
				//-------------------------------------------------------
				//Start listener thread
				//-------------------------------------------------------
				try
				{
					ListenThread = new Thread(new ThreadStart(GetTimeout2));
					// The background flag comes from the UseBackgroundThread setting.
					ListenThread.IsBackground = gzt.E;
					ListenThread.Start();
					
					// Activate returns only once GetTimeout2 has set IsListening on the new
					// thread.
					while (!IsListening)
					{
						WaitUntilDeadline();
					}
				}
				catch (OpmlException ex)
				{
					// If starting throws an OpmlException, the server is stopped and waited for
					// before the exception is rethrown.
					AreEventsSynchronized();
					throw ex;
				}
			}
			else
			{
				if (IsListening)
					AreEventsSynchronized();
			}
		}

		/// <summary>
		/// Returns the next candidate port above ad, or -1. Each non-empty element that
		/// BufferHelper.Y yields for ac and "," is passed to Y again with "-" and read as a start
		/// and optional end. A start above ad is returned at once; otherwise an end above ad yields
		/// ad + 1. For a part [5000, 5002], ad -1 gives 5000, ad 5000 gives 5001, and ad 5002 moves
		/// on, so a later part [6000] gives 6000. Unparseable parts are skipped.
		/// </summary>
		private static int NextPortInRange(string ac, int ad)
		{
			object af = BufferHelper.Y(ac, ",", true);
			
			for (int i = 0; i < (af as string[]).Length; i++)
			{
				if (0 == ((string[])af)[i].Length)
					continue;
				
				object ae = BufferHelper.Y(((string[])af)[i], "-", true);
				
				int start = 0, end = 0;
				
				try
				{
					if (0 < (ae as string[]).Length)
					{
						if ((start = int.Parse((ae as String[])[0])) > ad)
							return start;
					}
					
					if (1 < (ae as String[]).Length)
					{
						if (ad < (end = int.Parse(((string[])ae)[1])))
							return ad + 1;
					}
					else if (start == ad)
					{
						continue;
					}
				}
				catch (Exception)
				{
				}
			}
			
			return -1;
		}

		protected internal void AreEventsSynchronized()
		{
			StopInternal(true);
		}

		/// <summary>
		/// Clearing IsListening makes the listener loop stop, and closing the socket breaks its
		/// blocking Accept. With ac true the call waits until the listener thread clears
		/// ListenThread; with false it returns at once. With nothing listening and no thread, it
		/// returns immediately.
		/// </summary>
		protected internal virtual void StopInternal(bool ac)
		{
			lock (SyncRoot)
			{
				if (false == IsListening && null == ListenThread)
					return;
				
				IsListening = false;
				
				if (null != gzt.N)
				{
					try
					{
						gzt.N.Shutdown(SocketShutdown.Receive);
					}
					catch (Exception)
					{
					}
					
					try
					{
						gzt.N.Close();
					}
					catch (IOException)
					{
					}
				}
				
				SocketHelper.J(SyncRoot);
				
				if (ac)
				{
					while (null != ListenThread)
					{
						WaitUntilDeadline();
					}
				}
			}
		}

		protected internal virtual void GetTimeout2()
		{
			// Setting IsListening here releases the wait in Activate.
			IsListening = true;
			
			while (IsListening)
			{
				lock (SyncRoot)
				{
					// Rechecked under SyncRoot so that a stop made since the loop test ends the
					// loop before another Accept.
					if (!IsListening)
						break;
				}
				
				try
				{
					// Blocks until a client arrives. The keep-or-close decision then runs while
					// SyncRoot is held, so stops and local host or port changes wait for it.
					Socket client = gzt.N.Accept();
					
					lock (SyncRoot)
					{
						if (!HasFreeSlot())
						{
							OnErrorReported(0, "Out of connection slots.");
							
							try
							{
								client.Shutdown(SocketShutdown.Both);
							}
							catch (Exception)
							{
							}
							try
							{
								client.Close();
							}
							catch (Exception)
							{
							}
						}
						else
						{
							try
							{
								if (!AcceptClient(client))
								{
									try
									{
										client.Shutdown(SocketShutdown.Both);
									}
									catch (Exception)
									{
									}
									try
									{
										client.Close();
									}
									catch (Exception)
									{
									}
								}
							}
							catch (Exception Ex)
							{
								try
								{
									client.Shutdown(SocketShutdown.Both);
								}
								catch (Exception)
								{
								}
								try
								{
									client.Close();
								}
								catch (Exception)
								{
								}
								
								string errorMessage = "Listening error: " + OpmlException.GetErrorText(Ex);
								
								OnErrorReported(0, errorMessage);
								
								SetError(Ex);
							}
						}
					}
				}
				catch (SocketException)
				{
				}
				catch (IOException)
				{
				}
				catch (Exception Ex)
				{
					// SocketException and IOException, such as those from closing the listening
					// socket during a stop, are dropped silently. Any other error is reported and
					// the loop goes on while IsListening holds.
					OnErrorReported(0, OpmlException.GetErrorText(Ex));
				}
			}
			
			
			lock (SyncRoot)
			{
				gzt.N = null;
				SocketHelper.J(SyncRoot);
			}
			// Clearing ListenThread last is what a waiting StopInternal(true) looks for.
			ListenThread = null;
		}




	}
}

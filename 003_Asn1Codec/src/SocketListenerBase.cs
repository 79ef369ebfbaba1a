using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;


namespace Asn1Codec
{
	internal abstract class SocketListenerBase : FirewallClient
	{
		public Thread ListenThread;

		/// <summary>
		/// True sets ExclusiveAddressUse and clears ReuseAddress at Activate; false does the
		/// reverse.
		/// </summary>
		protected internal bool ExclusiveBind;

		protected internal int BacklogSize;

		/// <summary>
		/// Set true only by the listen thread when it starts and cleared by Shutdown; Activate
		/// waits for it to become true.
		/// </summary>
		protected internal bool IsListening;

		protected internal bool UseDefaultAddress;

		protected internal bool AllowFallback;

		/// <summary>
		/// The port last bound from the range, or -1 before any. It persists across Activate calls,
		/// so a restart reuses it; SetPath resets it.
		/// </summary>
		private int currentPort;

		private StateHolder.WriterState portSettings;

		/// <summary>
		/// These fields hold per-transfer state that FileServer reads and writes.
		/// </summary>
		internal FtpSession Owner;

		internal long BytesTransferred;

		internal StreamAdapter FileWriter;

		internal string PendingLine;

		internal bool IsComplete;

		internal int Mode;

		internal bool Enabled;

		protected internal abstract bool CanAcceptConnection();

		protected internal abstract bool HandleConnection(Socket socket);

		internal SocketListenerBase(object context, object owner)
			: base(context, owner)
		{
			ListenThread = null;
			I = null;
			ExclusiveBind = true;
			BacklogSize = 0;
			IsListening = false;
			UseDefaultAddress = false;
			AllowFallback = false;
			portSettings.T = "";
			this.currentPort = -1;
			portSettings.s = false;
		}

		internal SocketListenerBase(object owner)
			: this((object)null, owner)
		{
		}

		protected internal override string ApplySetting(IConfigReader setting)
		{
			string result;
			if (setting.X("BindExclusively"))
			{
				if (setting.t())
				{
					result = NumberBlock.ToStringValue<object, object>("", (object)GetSignerCertificate(), 122, 63) as string;
				}
				else
				{
					SetSocketBlocking(setting.u());
					result = "";
				}
			}
			else if (setting.X("ShareLocalPort"))
			{
				if (setting.t())
				{
					result = (GetSignerCertificate() ? "false" : "true");
				}
				else
				{
					SetSocketBlocking(!setting.u());
					result = "";
				}
			}
			else if (setting.X("ServerSocketHandle") && setting.t())
			{
				result = ((I != null && KeyRing2.CompareHandles(AdapterDetails.GetSocketHandle<Socket>(I, '˴', 'ʤ'), IntPtr.Zero, 'ˤ', 738)) ? AdapterDetails.GetSocketHandle<Socket>(I, 'ɒ', 'Ȃ').ToString() : "");
			}
			else if (setting.X("UseBackgroundThread"))
			{
				if (setting.t())
				{
					result = NumberBlock.ToStringValue<object, object>("", (object)portSettings.s, 797, 856) as string;
				}
				else
				{
					portSettings.s = setting.u();
					result = "";
				}
			}
			else
			{
				result = base.ApplySetting(setting);
			}
			return result;
		}

		public override void SetLocalPort(int port)
		{
			object lockObject;
			HmacMd5.ReleaseResources(lockObject = this.aqf, 474, 'Ǽ');
			try
			{
				// Port and host cannot change while listening; the setters throw OpmlException 106
				// or 107.
				bool flag = IsListening;
				if (flag)
				{
					throw new OpmlException(106, "Cannot change LocalPort when Listening is true.");
				}
				base.SetLocalPort(port);
			}
			finally
			{
				TimedLockHelper.ExitLock(lockObject, 353, 'ů');
			}
		}

		public override void SetLocalHost(string host)
		{
			object lockObject;
			HmacMd5.ReleaseResources(lockObject = this.aqf, 967, 'ϡ');
			try
			{
				bool flag = IsListening;
				if (flag)
				{
					throw new OpmlException(107, "Cannot change LocalHost when Listening is true.");
				}
				LocalHost = host;
				SocketEnvironment.sM(PemEncodingHelper.NullToEmptyText(host));
			}
			finally
			{
				TimedLockHelper.ExitLock(lockObject, 710, 'ˈ');
			}
		}

		public override int GetLocalPort()
		{
			int result;
			object lockObject;
			HmacMd5.ReleaseResources(lockObject = this.aqf, 281, 'Ŀ');
			try
			{
				result = (IsListening ? HashtableUtil.G(I) : base.GetLocalPort());
			}
			finally
			{
				TimedLockHelper.ExitLock(lockObject, 462, 'ǀ');
			}
			return result;
		}

		public override string GetLocalHost()
		{
			string result;
			object lockObject;
			HmacMd5.ReleaseResources(lockObject = this.aqf, 976, '϶');
			try
			{
				string text = LocalHost;
				// Precedence is: the listening socket, then a non-empty LocalHost, then
				// GetQuoteChar only if UseDefaultAddress is set, and otherwise an empty string.
				if (IsListening)
				{
					result = HashtableUtil.u(I);
				}
				else if (text != null && text.Length > 0)
				{
					result = LocalHost;
				}
				else if (UseDefaultAddress)
				{
					result = GetQuoteChar();
				}
				else
				{
					result = "";
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			return result;
		}

		protected internal virtual string GetQuoteChar()
		{
			return HashtableUtil.i() as string;
		}

		public void SetBacklog(int backlog)
		{
			// Zero or negative values are stored as 0, which Activate turns into a listen backlog
			// of 50; SetBacklog(-5) and SetBacklog(0) both end up at 50.
			BacklogSize = ((backlog > 0) ? backlog : 0);
		}

		public int GetBacklog2()
		{
			int result = BacklogSize;
			return result;
		}

		public void SetSocketBlocking(bool exclusive)
		{
			ExclusiveBind = exclusive;
		}

		public bool GetSignerCertificate()
		{
			bool result = ExclusiveBind;
			return result;
		}

		public string IsIndenting()
		{
			string result = portSettings.T;
			return result;
		}

		public void SetPath(string portRange)
		{
			// A new range restarts port selection at its start; null is stored as an empty string,
			// which turns range handling off.
			this.currentPort = -1;
			portSettings.T = ((portRange != null) ? portRange : "");
		}

		public bool GetHeaders()
		{
			bool result = IsListening;
			return result;
		}

		public virtual void Activate(bool activate)
		{
			if (activate)
			{
				if (IsListening)
				{
					// Activating while already listening first stops and waits for the old thread,
					// so Activate(true) restarts the listener.
					Stop();
				}
				OverrideProtocolVersion();
				// In connection states 0 and 1, activation throws unless Dw() returns non-null.
				if (GetConnectionState() == 1 || GetConnectionState() == 0)
				{
					if (Dw() == null)
					{
						throw new OpmlException(FirewallClient.c, "A valid certificate is required before the server can be activated.");
					}
					K(((SessionBase)this).GetHeaders(), GetSslAlgorithmList());
				}
				IPAddress iPAddress = null;
				string localHost = GetLocalHost();
				int port = GetLocalPort();
				Exception error = null;
				try
				{
					// Without a LocalHost, the socket binds to the any-address of the family
					// IsIpv6Enabled picks. A LocalHost that TryParseAddress rejects is resolved
					// instead, and the first resolved address of that family wins, else the first
					// address of any family.
					iPAddress = ((!IsIpv6Enabled()) ? IPAddress.Any : IPAddress.IPv6Any);
					if (localHost != null && localHost.Length > 0)
					{
						bool needsLookup = !CertificateStore.TryParseAddress<string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(localHost, 'U', 124), ref iPAddress, 565, 'ȳ');
						object hostEntry = (needsLookup ? HostResolver.ResolveHost<string>(localHost, 716, 762) : null);
						if (hostEntry is IPHostEntry && InputStreamAdapter.B((IPHostEntry)hostEntry, 'ā', 368).Length > 0)
						{
							iPAddress = InputStreamAdapter.B((IPHostEntry)hostEntry, 'ϟ', 942)[0];
							for (int i = 0; i < InputStreamAdapter.B((IPHostEntry)hostEntry, 'ǡ', 400).Length; i++)
							{
								if (IntKeyTransform.GetAddressFamily(InputStreamAdapter.B((IPHostEntry)hostEntry, 'ϝ', 940)[i], '˕', 750) == (IsIpv6Enabled() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
								{
									iPAddress = InputStreamAdapter.B((IPHostEntry)hostEntry, 'Ǉ', 438)[i];
									break;
								}
							}
						}
					}
					I = new Socket(IntKeyTransform.GetAddressFamily(iPAddress, 'ǐ', 491), SocketType.Stream, ProtocolType.Tcp);
				}
				catch (Exception ex)
				{
					I = null;
					error = ex;
				}
				try
				{
					// Fallback is tried only when the first socket could not be made, no LocalHost
					// was given and AllowFallback is set.
					if (I == null && (localHost == null || localHost.Length == 0) && AllowFallback)
					{
						iPAddress = IpAddressParser.K();
						I = new Socket(IntKeyTransform.GetAddressFamily(iPAddress, 'Ā', 315), SocketType.Stream, ProtocolType.Tcp);
					}
				}
				catch (Exception ex)
				{
					I = null;
					error = ex;
				}
				if (I == null)
				{
					string message = "Could not create server socket";
					if (error != null)
					{
						message = MessageBuilder.M<string, string, string>(message, ": ", OpmlException.GetErrorText(error), 907, 'Ϫ');
					}
					else
					{
						message = AtomFeed.ConcatValues<string, string>(message, ".", 490, 467);
					}
					// Only a SocketException passes its error code on; other failures use 0.
					throw new OpmlException((error is SocketException) ? OpmlException.GetErrorCode(error) : 0, message);
				}
				try
				{
					try
					{
						// For an IPv6 address with GetOutBufferSize() equal to 2, IPv6Only is
						// turned off so the socket also accepts IPv4; a failure here is ignored.
						if (IntKeyTransform.GetAddressFamily(iPAddress, ']', 102) == AddressFamily.InterNetworkV6 && GetOutBufferSize() == 2)
						{
							XxteaAlgorithm.E(I, SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false, 685, 712);
						}
					}
					catch (Exception)
					{
					}
					// ExclusiveAddressUse is skipped when the Mono.Runtime type can be found, that
					// is, under Mono.
					object monoRuntime = AdapterDetails.ResolveType<string>("Mono.Runtime", false, 857, 878);
					if (monoRuntime == null)
					{
						ZipEntry.h(I, SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, ExclusiveBind ? 1 : 0, 762, 656);
					}
					// ReuseAddress is kept opposite to ExclusiveBind and is written only when it
					// currently equals ExclusiveBind.
					bool reuseAddress = (int)Asn1UtcTimeReader.GetSocketOptionValue(I, SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 11, 'F') == 1;
					if (reuseAddress == ExclusiveBind)
					{
						ZipEntry.h(I, SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, (!ExclusiveBind) ? 1 : 0, 178, 216);
					}
				}
				catch (Exception ex)
				{
					I = null;
					string text = AtomFeed.ConcatValues<string, string>("Could not configure server socket: ", OpmlException.GetErrorText(ex), 1004, 981);
					throw new OpmlException((ex is SocketException) ? OpmlException.GetErrorCode(ex) : 0, text);
				}
				if (portSettings.T != null && portSettings.T.Length > 0)
				{
					// With a range, the first Activate starts at the range's first port; later
					// calls reuse currentPort.
					if (this.currentPort == -1)
					{
						this.currentPort = NextPort(portSettings.T, this.currentPort);
					}
					port = this.currentPort;
				}
				// A failed bind or listen with a range moves on to the next port and reports the
				// error as a message. With bounds 2000 and 2001 and port 2000 busy, the second
				// pass tries 2001; if that also fails, NextPort returns -1 and the error is
				// thrown.
				while (true)
				{
					try
					{
						TripleFieldSequence.BindEndpoint<Socket, EndPoint>(I, new IPEndPoint(iPAddress, port), 485, 446);
						Asn1IPAddressReader.StartListening(I, (BacklogSize == 0) ? 50 : BacklogSize, 'Ǯ', 434);
						// currentPort changes only after both bind and listen succeed.
						this.currentPort = port;
						break;
					}
					catch (Exception ex)
					{
						int errorCode = OpmlException.GetErrorCode(ex);
						string message = AtomFeed.ConcatValues<string, string>("Could not bind server socket: ", OpmlException.GetErrorText(ex), 670, 679);
						if (portSettings.T == null || portSettings.T.Length == 0 || (this.currentPort = NextPort(portSettings.T, this.currentPort)) == -1)
						{
							I = null;
							throw new OpmlException(errorCode, message);
						}
						port = this.currentPort;
						ReportMessage(errorCode, message);
					}
				}
				try
				{
					ListenThread = new Thread(new ThreadStart(GetOutputPath));
					// IsBackground follows UseBackgroundThread. Activate then spins on BR until
					// the new thread sets IsListening, so it returns only once the accept loop is
					// running.
					ListenThread.IsBackground = portSettings.s;
					ListenThread.Start();
					while (!IsListening)
					{
						BR();
					}
				}
				catch (OpmlException)
				{
					// An OpmlException while starting stops the listener before it is rethrown.
					Stop();
					throw;
				}
			}
			else if (IsListening)
			{
				Stop();
			}
		}

		/// <summary>
		/// Returns the first candidate found, scanning the comma pieces in order: a piece's low
		/// bound if it is above lastPort, else lastPort + 1 if lastPort is below its high bound.
		/// With bounds 1000 and 1002, lastPort -1 gives 1000, 1000 gives 1001 and 1002 gives -1.
		/// Pieces that throw while being read are skipped, and -1 means the range is used up.
		/// </summary>
		private static int NextPort(string portRange, int lastPort)
		{
			string[] array = PemEncodingHelper.V(portRange, ",", true);
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].Length == 0)
				{
					continue;
				}
				string[] bounds = PemEncodingHelper.V(array[i], "-", true);
				int low = 0;
				int high = 0;
				try
				{
					if (bounds.Length > 0)
					{
						low = KeyStoreEntry.LookupTableIndex(bounds[0], 'ʪ', 735);
						if (low > lastPort)
						{
							return low;
						}
					}
					if (bounds.Length > 1)
					{
						high = KeyStoreEntry.LookupTableIndex(bounds[1], 'ǭ', 408);
						if (lastPort < high)
						{
							return lastPort + 1;
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return -1;
		}

		protected internal void Stop()
		{
			Shutdown(true);
		}

		protected internal virtual void Shutdown(bool wait)
		{
			object lockObject;
			HmacMd5.ReleaseResources(lockObject = this.aqf, 968, 'Ϯ');
			try
			{
				// Returns at once when there is neither a listener nor a thread, so a second Stop
				// does nothing.
				if (!IsListening && ListenThread == null)
				{
					return;
				}
				IsListening = false;
				if (I != null)
				{
					try
					{
						QX.A(I, SocketShutdown.Receive, 749, 715);
					}
					catch (Exception)
					{
					}
					try
					{
						TextStream.CloseSocket(I, 390, 497);
					}
					catch (IOException)
					{
					}
				}
				HashtableUtil.K(this.aqf);
				// With wait false the caller returns before the thread ends;
				// FileServer.HandleConnection relies on this from the listen thread itself.
				if (!wait)
				{
					return;
				}
				// Waits for GetOutputPath to set ListenThread to null at its end.
				while (ListenThread != null)
				{
					BR();
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}

		protected internal virtual void GetOutputPath()
		{
			// Setting this first is what releases the wait in Activate.
			IsListening = true;
			while (IsListening)
			{
				object lockObject;
				HmacMd5.ReleaseResources(lockObject = this.aqf, 980, 'ϲ');
				try
				{
					// The flag is rechecked under the lock on each pass, so a Shutdown between
					// passes ends the loop before another accept.
					if (!IsListening)
					{
						break;
					}
				}
				finally
				{
					TimedLockHelper.ExitLock(lockObject, 23, '\u0019');
				}
				try
				{
					// An accept that fails, for example after Shutdown closes I, lands in the
					// outer catches. SocketException and IOException are dropped silently, other
					// exceptions are reported as a message, and the loop then rechecks
					// IsListening.
					IDisposable disposable = CertificateChoice.AcceptSocket(I, 410, 471);
					HmacMd5.ReleaseResources(lockObject = this.aqf, 274, 'Ĵ');
					try
					{
						// A refused connection gets a message and is shut down and closed;
						// HandleConnection never sees it.
						if (!CanAcceptConnection())
						{
							ReportMessage(0, "Out of connection slots.");
							try
							{
								QX.A(disposable as Socket, SocketShutdown.Both, 270, 296);
							}
							catch (Exception)
							{
							}
							try
							{
								TextStream.CloseSocket(disposable as Socket, 710, 689);
							}
							catch (Exception)
							{
							}
						}
						else
						{
							try
							{
								// A false result or an exception from HandleConnection also closes
								// the socket; an exception is reported as a message and through
								// ReportError as well.
								if (!HandleConnection((Socket)disposable))
								{
									try
									{
										QX.A(disposable as Socket, SocketShutdown.Both, 421, 387);
									}
									catch (Exception)
									{
									}
									try
									{
										TextStream.CloseSocket((Socket)disposable, 660, 739);
									}
									catch (Exception)
									{
									}
								}
							}
							catch (Exception ex)
							{
								try
								{
									QX.A((Socket)disposable, SocketShutdown.Both, 940, 906);
								}
								catch (Exception)
								{
								}
								try
								{
									TextStream.CloseSocket((Socket)disposable, 1000, 927);
								}
								catch (Exception)
								{
								}
								string message = AtomFeed.ConcatValues<string, string>("Listening error: ", OpmlException.GetErrorText(ex), 56, 1);
								ReportMessage(0, message);
								ReportError(ex);
							}
						}
					}
					finally
					{
						TimedLockHelper.ExitLock(lockObject, 631, 'ɹ');
					}
				}
				catch (SocketException)
				{
				}
				catch (IOException)
				{
				}
				catch (Exception ex)
				{
					ReportMessage(0, OpmlException.GetErrorText(ex));
				}
			}
			object exitLock;
			Monitor.Enter(exitLock = this.aqf);
			try
			{
				I = null;
				HashtableUtil.K(this.aqf);
			}
			finally
			{
				Monitor.Exit(exitLock);
			}
			// Cleared last, after I; Shutdown(true) spins until it sees this null.
			ListenThread = null;
		}
	}
}

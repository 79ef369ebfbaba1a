using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Asn1Codec
{
	/// <summary>
	/// The internal TLS handler of the TCP control. The framework's SslStream runs the handshake and
	/// the records over the bytes the connection hands in (WriteHandshakeData) and sends out through
	/// the sink. SslStream pulls its input, so it runs on a thread of its own; whatever that thread
	/// has to tell the connection or the control is run on the connection's thread while it waits in
	/// StartHandshake or WriteHandshakeData, so the connection sees the calls in order, as from the
	/// platform handler. SslStream picks the signature algorithms, groups and cipher suites itself
	/// and offers no ALPN, so those settings are kept but not sent.
	/// </summary>
	internal sealed class HandshakeSession : EmptyByteArrays, IProtocolHandler
	{
		private const int SslProtocolMask = 48 | 192 | 768 | 3072;

		private bool clientMode;
		private int securityFlags;
		private string tls12SignatureAlgorithms = "";
		private string signatureSchemes = "";
		private string groups = "";
		private string alpnProtocols = "";
		private bool allowWeakDhKeys;
		private int minimumDhKeyBits;
		private string caFiles = "";

		private string cipherFilter = "*";
		private string expectedHostName = "";
		private bool requestClientCertificate;
		private CertificateHolder certificate;
		private CacheEntry2 session;
		private int enabledVersions;
		private bool renegotiationAllowed;
		private bool fullChain;
		private bool allowRenegotiation;
		private AlertSinkBase alertSink;
		private ApplicationSinkBase sink;

		private SslStream ssl;
		private Thread worker;
		// The connection's thread while it runs what the TLS side asks for (null when none does).
		private Thread pumping;
		private readonly object gate = new object();
		private byte[] inbound = new byte[0];
		private bool inputClosed;
		private bool waitingForInput;
		private bool workerDone;
		private bool handshakeDone;
		private bool peerClosed;
		private int plainSize;
		private readonly Queue<Call> calls = new Queue<Call>();
		private readonly MemoryStream plain = new MemoryStream();

		public HandshakeSession(bool clientMode, int securityFlags) : base(new object())
		{
			this.clientMode = clientMode;
			this.securityFlags = securityFlags;
		}

		/// <summary>The TLS 1.2 signature algorithms, e.g. "sha256-rsa,sha256-dsa".</summary>
		public void T(string value)
		{
			tls12SignatureAlgorithms = value ?? "";
		}

		/// <summary>The TLS 1.3 signature schemes, e.g. "rsa_pkcs1_sha256".</summary>
		public void i(string value)
		{
			signatureSchemes = value ?? "";
		}

		/// <summary>The key exchange groups, e.g. "ffdhe_2048,ffdhe_3072".</summary>
		public void Y(string value)
		{
			groups = value ?? "";
		}

		/// <summary>The application protocols offered (ALPN).</summary>
		public void g(string value)
		{
			alpnProtocols = value ?? "";
		}

		public void SetVerifyPeer(bool value)
		{
			allowWeakDhKeys = value;
		}

		public void K(int bits)
		{
			minimumDhKeyBits = bits;
		}

		/// <summary>The CA bundles, separated by ';'; the first one that exists completes an unknown chain.</summary>
		public void r(string files)
		{
			caFiles = files ?? "";
		}

		/// <summary>
		/// The application protocol the peer chose. SslStream of .NET Framework offers no ALPN, so
		/// none is chosen.
		/// </summary>
		public string T()
		{
			return "";
		}

		public void SetCipherFilter(string filter)
		{
			cipherFilter = filter ?? "*";
		}

		public void SetExpectedHostName(string hostName)
		{
			expectedHostName = hostName ?? "";
		}

		public void SetVerifyFlag(bool verify)
		{
			requestClientCertificate = verify;
		}

		public void SetCertificate(Certificate value)
		{
			certificate = value;
		}

		/// <summary>The TCP client's certificate (ProxySocket's, through TlsConnection).</summary>
		internal void SetCertificateHolder(CertificateHolder value)
		{
			certificate = value;
		}

		public void SetClientCertificate(object value)
		{
			session = value as CacheEntry2;
		}

		public object GetClientCertificate()
		{
			return session;
		}

		public object GetNullState()
		{
			return ssl;
		}

		public void SetEnabledVersions(int versions)
		{
			enabledVersions = versions;
		}

		/// <summary>SslStream asks for a client certificate itself (requestClientCertificate); no store is kept.</summary>
		public void SetCertificateRequest(SessionStore store)
		{
		}

		public void SetRenegotiationAllowed(bool allowed)
		{
			renegotiationAllowed = allowed;
		}

		public void SetClientCertRequested(bool requested)
		{
			fullChain = requested;
		}

		public void SetAlertSink(AlertSinkBase value)
		{
			alertSink = value;
		}

		public void SetAllowRenegotiation(bool allow)
		{
			allowRenegotiation = allow;
		}

		public void StartHandshake(ApplicationSinkBase value)
		{
			sink = value;
			ssl = new SslStream(new Wire(this), false, ValidateServer);
			worker = new Thread(Run);
			worker.IsBackground = true;
			Log("Starting secure channel handshake.");
			WaitForWorker(worker.Start);
			DeliverPlain();
		}

		public void WriteHandshakeData(byte[] buffer, int offset, int size)
		{
			WaitForWorker(delegate
			{
				lock (gate)
				{
					if (size == 0)
					{
						// No bytes: the peer disconnected.
						inputClosed = true;
					}
					else
					{
						byte[] joined = new byte[inbound.Length + size];
						Array.Copy(inbound, joined, inbound.Length);
						Array.Copy(buffer, offset, joined, inbound.Length, size);
						inbound = joined;
					}
					Monitor.PulseAll(gate);
				}
			});
			DeliverPlain();
		}

		public bool HasPendingData()
		{
			lock (gate)
			{
				return plain.Length > 0;
			}
		}

		public int ReadDecrypted(byte[] buffer, int offset, int size)
		{
			lock (gate)
			{
				byte[] data = plain.ToArray();
				int count = Math.Min(Math.Min(size, buffer.Length - offset), data.Length);
				Array.Copy(data, 0, buffer, offset, count);
				plain.SetLength(0);
				plain.Write(data, count, data.Length - count);
				return count;
			}
		}

		public void WriteApplicationData(byte[] buffer, int offset, int size, int sendType)
		{
			if (!handshakeDone)
			{
				// As with the platform handler, writing during the handshake reports
				// WSAEWOULDBLOCK so the caller retries later instead of sending plaintext.
				throw new System.Net.Sockets.SocketException(10035);
			}
			try
			{
				plainSize = size;
				RunPumped(() => ssl.WriteAsync(buffer, offset, size));
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(ex, 283, ex.Message);
			}
			if (sendType == 2)
			{
				byte[] sent = new byte[size];
				Array.Copy(buffer, offset, sent, 0, size);
				sink.NotifyStatus(sent);
			}
			else if (sendType == 3)
			{
				sink.NotifyStatus(null);
			}
		}

		public void CloseSession()
		{
			try
			{
				if (handshakeDone && !peerClosed)
				{
					// Sends close_notify.
					RunPumped(() => ssl.ShutdownAsync());
				}
			}
			catch (Exception)
			{
			}
			lock (gate)
			{
				inputClosed = true;
				Monitor.PulseAll(gate);
			}
		}

		private void Run()
		{
			MimeCodecException failure = null;
			try
			{
				SslProtocols protocols = (SslProtocols)(enabledVersions & SslProtocolMask);
				if (clientMode)
				{
					// The control's own certificate (SSLCert, with its private key) goes to a server that asks for one.
					X509CertificateCollection own = certificate == null || certificate.ToPlatform() == null ? null : new X509CertificateCollection(new X509Certificate[] { certificate.ToPlatform() });
					ssl.AuthenticateAsClient(expectedHostName, own, protocols, false);
				}
				else
				{
					ssl.AuthenticateAsServer(certificate.ToPlatform(), requestClientCertificate, protocols, false);
				}
				session = new CacheEntry2(expectedHostName, ssl.SslProtocol, ssl.CipherAlgorithm);
				handshakeDone = true;
			}
			catch (Exception ex)
			{
				failure = ex as MimeCodecException ?? new MimeCodecException(ex, 273, "SSL handshake failed: " + ex.Message);
				SetError(failure);
			}
			RunOnConnection(delegate
			{
				if (failure == null)
				{
					Log("Secure channel established: " + ssl.SslProtocol + ", " + ssl.CipherAlgorithm + " " + ssl.CipherStrength + " bits.");
				}
				else
				{
					Log(failure.GetErrorMessage());
					sink.HandleError(failure);
				}
				TcpProxyControl control = (object)alertSink as TcpProxyControl;
				if (control != null)
				{
					control.OnSslHandshakeComplete(failure);
				}
				else if (alertSink is TlsConnection)
				{
					((TlsConnection)alertSink).OnHandshakeComplete(failure);
				}
				sink.OnIdle();
			});
			if (failure == null)
			{
				byte[] buffer = new byte[16384];
				try
				{
					int count;
					while ((count = ssl.Read(buffer, 0, buffer.Length)) > 0)
					{
						lock (gate)
						{
							plain.Write(buffer, 0, count);
						}
					}
				}
				catch (Exception)
				{
				}
				peerClosed = true;
			}
			lock (gate)
			{
				workerDone = true;
				Monitor.PulseAll(gate);
			}
		}

		/// <summary>Hands the decrypted bytes to the connection; what it does not take stays pending.</summary>
		private void DeliverPlain()
		{
			byte[] data;
			lock (gate)
			{
				data = plain.ToArray();
			}
			if (data.Length > 0 && sink != null)
			{
				int taken = sink.AppendBytes(data, 0, data.Length);
				lock (gate)
				{
					byte[] rest = plain.ToArray();
					plain.SetLength(0);
					plain.Write(rest, taken, rest.Length - taken);
				}
			}
			bool drained;
			lock (gate)
			{
				drained = workerDone && peerClosed && plain.Length == 0;
			}
			if (drained && sink != null)
			{
				sink.ResetConnection(true);
			}
		}

		/// <summary>
		/// Runs what the TLS thread asks for until that thread waits for input or ends.
		/// </summary>
		private void WaitForWorker(ThreadStart start)
		{
			Thread before;
			lock (gate)
			{
				before = pumping;
				pumping = Thread.CurrentThread;
			}
			try
			{
				// What wakes the TLS thread starts only once this thread takes its calls.
				start();
				lock (gate)
				{
					while (true)
					{
						RunCalls();
						if (workerDone || (waitingForInput && inbound.Length == 0 && !inputClosed))
						{
							return;
						}
						Monitor.Wait(gate);
					}
				}
			}
			finally
			{
				lock (gate)
				{
					pumping = before;
				}
			}
		}

		/// <summary>
		/// Waits for a write of the TLS stream (which the framework may run on a pool thread) while
		/// running what it asks of the connection.
		/// </summary>
		private void RunPumped(Func<System.Threading.Tasks.Task> start)
		{
			Thread before;
			lock (gate)
			{
				before = pumping;
				pumping = Thread.CurrentThread;
			}
			System.Threading.Tasks.Task task = null;
			try
			{
				task = start();
				lock (gate)
				{
					while (true)
					{
						RunCalls();
						if (task.IsCompleted)
						{
							break;
						}
						Monitor.Wait(gate, 10);
					}
				}
			}
			finally
			{
				lock (gate)
				{
					pumping = before;
				}
			}
			task.GetAwaiter().GetResult();
		}

		/// <summary>Runs the queued calls; the caller holds the gate.</summary>
		private void RunCalls()
		{
			while (calls.Count > 0)
			{
				Call call = calls.Dequeue();
				Monitor.Exit(gate);
				try
				{
					call.Action();
				}
				catch (Exception ex)
				{
					call.Error = ex;
				}
				finally
				{
					Monitor.Enter(gate);
				}
				call.Done = true;
				Monitor.PulseAll(gate);
			}
		}

		/// <summary>
		/// Runs the action on the connection's thread when the connection waits for the TLS side
		/// and the call comes from another thread (the TLS thread, or a pool thread the framework's
		/// TLS stream writes on); otherwise runs it at once.
		/// </summary>
		private void RunOnConnection(ThreadStart action)
		{
			Call call = new Call();
			call.Action = action;
			lock (gate)
			{
				if (pumping == null || pumping == Thread.CurrentThread)
				{
					call = null;
				}
				else
				{
					calls.Enqueue(call);
					Monitor.PulseAll(gate);
					while (!call.Done)
					{
						Monitor.Wait(gate);
					}
				}
			}
			if (call == null)
			{
				action();
				return;
			}
			if (call.Error != null)
			{
				throw new IOException(call.Error.Message, call.Error);
			}
		}

		private void Log(string message)
		{
			if (alertSink != null)
			{
				alertSink.AddCookies(message);
			}
		}

		/// <summary>
		/// The chain is checked by the system, completed from the CA bundle when the system does not
		/// know its root; the control then decides (Authorize), as it does for the platform handler.
		/// </summary>
		private bool ValidateServer(object sender, X509Certificate presented, X509Chain chain, SslPolicyErrors errors)
		{
			if (presented == null)
			{
				return !clientMode && !requestClientCertificate;
			}
			X509Certificate2 server = new X509Certificate2(presented);
			if (errors == SslPolicyErrors.RemoteCertificateChainErrors && ChainsToBundle(server))
			{
				errors = SslPolicyErrors.None;
			}
			bool[] accept = new bool[] { errors == SslPolicyErrors.None };
			string status = errors == SslPolicyErrors.None ? "OK" : errors.ToString();
			RunOnConnection(delegate
			{
				if (alertSink != null)
				{
					alertSink.Authorize(server.RawData, server.Subject, server.Issuer, status, accept);
				}
			});
			if (!accept[0])
			{
				Log("Server certificate verification failed. Aborting connection...");
			}
			return accept[0];
		}

		private bool ChainsToBundle(X509Certificate2 server)
		{
			foreach (string file in caFiles.Split(';'))
			{
				if (file.Length == 0 || !File.Exists(file))
				{
					continue;
				}
				X509Certificate2Collection roots = new X509Certificate2Collection();
				string text = File.ReadAllText(file);
				const string begin = "-----BEGIN CERTIFICATE-----", end = "-----END CERTIFICATE-----";
				for (int at = text.IndexOf(begin); at >= 0; at = text.IndexOf(begin, at + begin.Length))
				{
					int stop = text.IndexOf(end, at);
					if (stop < 0)
					{
						break;
					}
					string body = text.Substring(at + begin.Length, stop - at - begin.Length);
					roots.Add(new X509Certificate2(Convert.FromBase64String(body.Replace("\r", "").Replace("\n", ""))));
				}
				X509Chain chain = new X509Chain();
				chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
				chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
				chain.ChainPolicy.ExtraStore.AddRange(roots);
				if (!chain.Build(server))
				{
					return false;
				}
				X509Certificate2 root = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
				foreach (X509Certificate2 known in roots)
				{
					if (known.Thumbprint == root.Thumbprint)
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}

		private sealed class Call
		{
			internal ThreadStart Action;
			internal bool Done;
			internal Exception Error;
		}

		/// <summary>The raw side of the TLS stream: reads what the connection handed in, writes to the sink.</summary>
		private sealed class Wire : Stream
		{
			private readonly HandshakeSession owner;

			internal Wire(HandshakeSession owner)
			{
				this.owner = owner;
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				lock (owner.gate)
				{
					while (owner.inbound.Length == 0 && !owner.inputClosed)
					{
						owner.waitingForInput = true;
						Monitor.PulseAll(owner.gate);
						Monitor.Wait(owner.gate);
					}
					owner.waitingForInput = false;
					int taken = Math.Min(count, owner.inbound.Length);
					Array.Copy(owner.inbound, 0, buffer, offset, taken);
					byte[] rest = new byte[owner.inbound.Length - taken];
					Array.Copy(owner.inbound, taken, rest, 0, rest.Length);
					owner.inbound = rest;
					return taken;
				}
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				byte[] data = new byte[count];
				Array.Copy(buffer, offset, data, 0, count);
				int size = owner.handshakeDone ? owner.plainSize : count;
				owner.RunOnConnection(delegate
				{
					owner.sink.SendWithStatus(data, 0, count, 1, size);
				});
			}

			public override void Flush()
			{
			}

			public override bool CanRead { get { return true; } }
			public override bool CanWrite { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
		}
	}
}

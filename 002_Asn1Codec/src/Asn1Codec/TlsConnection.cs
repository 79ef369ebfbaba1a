using System;

namespace Asn1Codec
{
	/// <summary>
	/// The internal TLS handler of the TCP client ProxySocket (its reader on the socket, as
	/// SslChannel is for the platform TLS). It runs the TCP control's internal handler,
	/// HandshakeSession, on the framework's SslStream: the socket's calls go to the handler, and
	/// the handler's calls to its sinks come back to the socket (IBufferStream) and to the client
	/// (IBaseSink, and OnSslHandshakeComplete when the handshake ends). The TLS 1.2 group list and
	/// the key share groups are kept but not sent, as SslStream picks them itself.
	/// </summary>
	internal sealed class TlsConnection : IStreamReader, AlertSinkBase, ApplicationSinkBase
	{
		private readonly HandshakeSession session;
		private IBufferStream socket;
		private IBaseSink client;
		private string groupList = "";
		private string keyShareGroups = "";
		internal OpmlException lastError;

		public TlsConnection(bool clientMode, int securityFlags)
		{
			session = new HandshakeSession(clientMode, securityFlags);
			session.SetAlertSink(this);
		}

		public void SetCipherSuites(string signatureAlgorithms)
		{
			session.T(signatureAlgorithms);
		}

		public void SetGroupList(string groups)
		{
			groupList = groups ?? "";
		}

		public void SetSignatureSchemes(string schemes)
		{
			session.i(schemes);
		}

		public void SetPreferredGroups(string groups)
		{
			session.Y(groups);
		}

		public void SetOfferedCiphers(string groups)
		{
			keyShareGroups = groups ?? "";
		}

		public void SetAlpnList(string protocols)
		{
			session.g(protocols);
		}

		public void SetAllowWeakKeys(bool allow)
		{
			session.SetVerifyPeer(allow);
		}

		public void SetMinDhKeyBits(int bits)
		{
			session.K(bits);
		}

		public void SetCertificateStorePath(string files)
		{
			session.r(files);
		}

		public string GetSelectedAlpn()
		{
			return session.T();
		}

		/// <summary>Called by the handler when the handshake has ended, with its error or null.</summary>
		internal void OnHandshakeComplete(MimeCodecException failure)
		{
			if (failure != null)
			{
				lastError = ToOpml(failure);
			}
			ProxySocket owner = client as ProxySocket;
			if (owner != null)
			{
				owner.OnSslHandshakeComplete(failure == null ? null : lastError);
			}
		}

		private static OpmlException ToOpml(MimeCodecException error)
		{
			return new OpmlException(error, error.GetErrorCode(), error.GetErrorMessage());
		}

		// IStreamReader: the socket's side.

		public bool IsEndOfStream()
		{
			return session.HasPendingData();
		}

		public int ReadBytes(byte[] buffer, int offset, int size)
		{
			return session.ReadDecrypted(buffer, offset, size);
		}

		public void ReadBlock(byte[] buffer, int offset, int size)
		{
			try
			{
				session.WriteHandshakeData(buffer, offset, size);
			}
			catch (MimeCodecException ex)
			{
				throw ToOpml(ex);
			}
		}

		public void ReadBlockAt(byte[] buffer, int offset, int size, int sendType)
		{
			try
			{
				session.WriteApplicationData(buffer, offset, size, sendType);
			}
			catch (MimeCodecException ex)
			{
				throw ToOpml(ex);
			}
		}

		public object ReadObject()
		{
			return session.GetClientCertificate();
		}

		public object ReadValue()
		{
			return session.GetNullState();
		}

		public void SetBufferStream(IBufferStream stream)
		{
			socket = stream;
			try
			{
				session.StartHandshake(this);
			}
			catch (MimeCodecException ex)
			{
				throw ToOpml(ex);
			}
		}

		public void SetName(string filter)
		{
			session.SetCipherFilter(filter);
		}

		public void SetLabel(string hostName)
		{
			session.SetExpectedHostName(hostName);
		}

		public void SetFlag(bool verify)
		{
			session.SetVerifyFlag(verify);
		}

		public void SetOwner(CertificateHolder certificate)
		{
			session.SetCertificateHolder(certificate);
		}

		public void SetObject(object cached)
		{
			session.SetClientCertificate(cached);
		}

		public void SetPosition(int versions)
		{
			session.SetEnabledVersions(versions);
		}

		/// <summary>SslStream asks for a client certificate itself; the handler keeps no store.</summary>
		public void SetCursor(EntryCache store)
		{
			session.SetCertificateRequest(null);
		}

		public void SetFlagEnabled(bool allowed)
		{
			session.SetRenegotiationAllowed(allowed);
		}

		public void SetFlagVisible(bool requested)
		{
			session.SetClientCertRequested(requested);
		}

		public void SetSink(IBaseSink sink)
		{
			client = sink;
		}

		public void Rewind()
		{
			try
			{
				session.CloseSession();
			}
			catch (MimeCodecException ex)
			{
				throw ToOpml(ex);
			}
		}

		public void SetFlagStrict(bool allow)
		{
			session.SetAllowRenegotiation(allow);
		}

		// AlertSinkBase: the handler's messages to the client.

		public void AddCookies(string message)
		{
			if (client != null)
			{
				client.WriteBase(message);
			}
		}

		public void Authorize(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			if (client != null)
			{
				client.WriteBaseBinary(certificate, subject, issuer, status, accept);
			}
		}

		// ApplicationSinkBase: the handler's calls to the socket.

		public int AppendBytes(byte[] buffer, int offset, int count)
		{
			return socket.ReadBuffer(buffer, offset, count);
		}

		public void SendWithStatus(byte[] buffer, int offset, int count, int size, int status)
		{
			socket.WriteBuffer(buffer, offset, count, size, status);
		}

		public void NotifyStatus(byte[] buffer)
		{
			socket.SetBuffer(buffer);
		}

		public void HandleError(MimeCodecException error)
		{
			lastError = ToOpml(error);
			socket.SetSink(lastError);
		}

		public void OnIdle()
		{
			socket.Flush();
		}

		public void ResetConnection(bool force)
		{
			socket.SetFinal(force);
		}

		public void WaitForPeer()
		{
			socket.Close();
		}
	}
}

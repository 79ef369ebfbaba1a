using System;

namespace Asn1Codec
{
	/// <summary>
	/// The listener's certificate and its SSH gateway settings (ServerListener sets them). They are kept as
	/// settings; the gateway session itself (ServerEventForwarder on ServerEventBase, over 003
	/// SshClientSession) is started and stopped in GatewayClient.SshSession.cs.
	/// </summary>
	internal sealed partial class GatewayClient
	{
		/// <summary>The HTTPS certificate's store.</summary>
		internal void Sk(string store)
		{
			Sq("SSLCertStore=" + store);
		}

		/// <summary>The HTTPS certificate's subject.</summary>
		internal void Sa(string subject)
		{
			Sq("SSLCertSubject=" + subject);
		}

		/// <summary>The HTTPS certificate store's password.</summary>
		internal void SW(string password)
		{
			Sq("SSLCertPassword=" + password);
		}

		/// <summary>The SSH server's host.</summary>
		internal void SU(string host)
		{
			Sq("SSHHost=" + host);
		}

		/// <summary>The SSH server's port.</summary>
		internal void St(int port)
		{
			Sq("SSHPort=" + port);
		}

		/// <summary>The SSH user.</summary>
		internal void SF(string user)
		{
			Sq("SSHUser=" + user);
		}

		/// <summary>The SSH authentication mode (1 multi-factor, 2 password, 3 public key, 4 keyboard-interactive).</summary>
		internal void Yq(int mode)
		{
			Sq("SSHAuthMode=" + mode);
		}

		/// <summary>The SSH client certificate: store type, store, its password, subject.</summary>
		internal void q(int storeType, string store, string password, string subject)
		{
			Sq("SSHCertStoreType=" + storeType);
			Sq("SSHCertStore=" + store);
			Sq("SSHCertPassword=" + password);
			Sq("SSHCertSubject=" + subject);
		}

		/// <summary>The SSH password.</summary>
		internal void SV(string password)
		{
			Sq("SSHPassword=" + password);
		}

		/// <summary>The port the SSH server forwards to this listener.</summary>
		internal void i(int remotePort)
		{
			Sq("SSHRemotePort=" + remotePort);
		}

		/// <summary>Disconnects the gateway, if its session is connected.</summary>
		internal void eP()
		{
			bool stopped = false;
			StopSshSession(ref stopped);
			if (!stopped)
			{
				G(3, "SSH gateway: not connected.");
			}
		}

		/// <summary>Connects the gateway to the SSH host (SSHHost, SSHPort) and asks it to forward SSHRemotePort here.</summary>
		internal void ew()
		{
			bool started = false;
			StartSshSession(ref started);
			if (!started)
			{
				throw new NotSupportedException("The SSH gateway to " + Sq("SSHHost") + ":" + Sq("SSHPort") + " can't be started: its session (ServerEventBase over SshClientSession) is not built.");
			}
		}

		/// <summary>Starts the SSH session (GatewayClient.SshSession.cs, built with the session's classes).</summary>
		partial void StartSshSession(ref bool started);

		/// <summary>Stops the SSH session (GatewayClient.SshSession.cs).</summary>
		partial void StopSshSession(ref bool stopped);
	}
}

using System;
using System.Collections.Generic;

namespace Asn1Codec
{
	/// <summary>
	/// The SSH gateway's session: ew logs on to SSHHost:SSHPort as SSHUser (SSHAuthMode: 1 password and
	/// certificate, 2 password, 3 public key, 4 keyboard-interactive), asks the server to forward
	/// SSHRemotePort and relays what comes to the port this server listens on; eP closes it. The
	/// session's own settings given to Sq go to it by name.
	/// </summary>
	internal sealed partial class GatewayClient
	{
		/// <summary>The web server's and the gateway's settings, which GatewayClient keeps; every other one is the session's.</summary>
		private static readonly HashSet<string> GatewaySettings = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"SSLCertStore", "SSLCertSubject", "SSLCertPassword", "SSHHost", "SSHPort", "SSHUser", "SSHAuthMode",
			"SSHCertStoreType", "SSHCertStore", "SSHCertPassword", "SSHCertSubject", "SSHPassword", "SSHRemotePort",
			"SSHTimeout", "PlainPort", "ServerSoftware", "VirtualFiles", "EnableKeepAlive", "RequestClientCert", "HitServer"
		};

		private ServerEventForwarder sshSession;

		partial void StartSshSession(ref bool started)
		{
			ServerEventForwarder session = new ServerEventForwarder(this, this, this);
			foreach (KeyValuePair<string, string> setting in settings)
			{
				if (!GatewaySettings.Contains(setting.Key))
				{
					session.QueryProperty(setting.Key + "=" + setting.Value);
				}
			}
			int timeout;
			if (int.TryParse(Setting("SSHTimeout"), out timeout))
			{
				session.SetTimeoutValue(timeout);
			}
			session.SetUserName(Setting("SSHUser") ?? "");
			session.SetPassword(Setting("SSHPassword") ?? "");
			int mode;
			if (int.TryParse(Setting("SSHAuthMode"), out mode))
			{
				session.SetSessionMode(mode);
			}
			if (!string.IsNullOrEmpty(Setting("SSHCertStore")))
			{
				int storeType;
				int.TryParse(Setting("SSHCertStoreType"), out storeType);
				session.SetCertificate(new Certificate(storeType, Setting("SSHCertStore"), Setting("SSHCertPassword") ?? "", Setting("SSHCertSubject") ?? ""));
			}
			int remotePort;
			int.TryParse(Setting("SSHRemotePort"), out remotePort);
			session.SetRemoteForward("", remotePort);
			session.SetLocalTarget("127.0.0.1", port);
			int sshPort;
			if (!int.TryParse(Setting("SSHPort"), out sshPort) || sshPort == 0)
			{
				sshPort = 22;
			}
			session.SendTerminalRequest(Setting("SSHHost"), sshPort);
			session.StartForwarding();
			sshSession = session;
			G(2, "SSH gateway: " + Setting("SSHHost") + ":" + sshPort + " forwards its port " + session.GetRemoteForwardPort() + " here.");
			started = true;
		}

		partial void StopSshSession(ref bool stopped)
		{
			if (sshSession == null)
			{
				return;
			}
			try
			{
				sshSession.StopForwarding();
			}
			finally
			{
				// Connect() is the session's disconnect (Connect(false)).
				sshSession.Connect();
				sshSession = null;
			}
			stopped = true;
		}
	}
}

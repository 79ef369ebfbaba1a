/*
 * Configures and starts an HTTP listener through the GatewayClient held in W.M, reading ports,
 * certificates, authentication and keep-alive settings from an XmlConfig. It can also bring up an
 * SSH-based cloud gateway on the same client. The client is built with this object, so its
 * callbacks reach the handlers below, which mostly log. OnBlockReceived accepts a host key only
 * when it matches serverFingerprint, which Start stores before the gateway connects. Stop reverses
 * Start and resets listening and gatewayStarted, while TestSshConnection uses its own client and
 * HostKeyVerifier and does not touch this instance's state.
 */
using System;
using System.IO;
using System.Windows.Forms;


namespace Asn1Codec {
  public partial class ServerListener : ZalroRex.IListener, IServerEventSink {

    private const string PasswordAuthMode = "Password";
    private const string PublicKeyAuthMode = "Public Key";
    private const string MultiFactorAuthMode = "Multi-Factor";
    private const string KeyboardInteractiveAuthMode = "Keyboard-Interactive";
    private bool listening;
    private bool gatewayStarted;
    private string serverFingerprint;
    /// <summary>
    /// Holds the client in its M field; the constructor fills it, and every later call goes through
    /// W.M.
    /// </summary>
    private Block8KeyedTransform.PlaceholderCw W;

    public ServerListener() {
      this.W = new Block8KeyedTransform.PlaceholderCw();
      this.W.M = null;
      listening = false;
      gatewayStarted = false;
      serverFingerprint = null;
      // The client is given this listener, which implements IServerEventSink.
      this.W.M = new GatewayClient(this);
    }

    public bool IsAvailable {
      get {
        bool result = true;
        return result;
      }
    }

    public bool IsListening {
      get {
        bool result = listening;
        return result;
      }
    }

    /// <summary>
    /// Returns true once the HTTP part is configured, even when the optional gateway fails. It
    /// returns false after any other failure, which also runs Stop. silent suppresses message boxes
    /// but not logging.
    /// </summary>
    public bool Start(bool silent) {
      try {
        ZalroRex.XmlConfig config = new ZalroRex.XmlConfig();
        string plainPort = config.GetValue("plainport");
        if (plainPort == null) {
          plainPort = "" + ApiServerConfig.GetDefaultPort();
        }
        string sslPort = config.GetValue("sslport");
        if (sslPort == null) {
          sslPort = "" + ApiServerConfig.GetAlternatePort();
        }
        string maxConnections = config.GetValue("maxconnections");
        if (maxConnections == null) {
          maxConnections = "25";
        }
        // Plain HTTP is on unless useplain holds something other than true, while SSL is off
        // unless usessl says true. Keep-alive works like plain and is on when its setting is
        // missing or empty.
        bool usePlain = (config.GetValue("useplain") == null) || ("true".Equals(config.GetValue("useplain").ToLower()));
        bool useSsl = (config.GetValue("usessl") != null) && ("true".Equals(config.GetValue("usessl").ToLower()));
        string authType = config.GetValue("authtype");
        string certStore = config.GetValue("sslcertstore");
        string certSubject = config.GetValue("sslcertsubject");
        string certPassword = config.GetValue("sslcertpassword");
        bool keepAlive = string.IsNullOrEmpty(config.GetValue("enablekeepalive")) || ("true".Equals(config.GetValue("enablekeepalive").ToLower()));
        // Certificate settings are applied only when store, subject and password are all present;
        // otherwise none of them is passed.
        if (certStore != null && certSubject != null && certPassword != null) {
          W.M.Sk(certStore);
          W.M.Sa(certSubject);
          W.M.SW(certPassword);
        }
        bool requestClientCert = (config.GetValue("requestclientcert") != null) && ("true".Equals(config.GetValue("requestclientcert").ToLower()));
        W.M.Sq("RequestClientCert=" + requestClientCert);
        string appDir = TripleDesCore.GetPathPart<FileSystemInfo>(DirectoryFactory.v<DirectoryInfo>(SourceReadStream.GetParentDirectory<string>(AssemblyProvider.T<System.Reflection.Assembly>(EncryptionWriter.ResolveAssembly<Type>(typeof(ServerListener), 57, 41), 744, 674), 817, 878), '\u01E2', '\u01A9'), 494, 453);
        // A failing check throws here. The outer catch turns that into Stop, a log entry and a
        // false result.
        if (!ExtensionChecks.F<string>(appDir, 24, 'U')) {
          throw new Exception("Fatal Error: Invalid application directory" + appDir + ".  Server cannot be started.");
        }
        string virtualPath = "";
        if (config.GetValue("virtualpath") != null) {
          virtualPath = config.GetValue("virtualpath");
        }
        W.M.C(appDir);
        W.M.Sr(virtualPath);
        W.M.G(SshCertificateStore.LookupTableIndex<string>(maxConnections, '\u02C2', 695));
        // Any authtype except windows, in any letter case, uses the first value. windows uses the
        // second value unless windowsauthscheme is set, in which case that setting goes through
        // the same helper as the ports.
        if (string.IsNullOrEmpty(authType) || !"windows".Equals(authType.ToLower())) {
          W.M.S(32768);
        } else {
          int authScheme = 32772;
          string windowsAuthScheme = config.GetValue("windowsauthscheme");
          if (!string.IsNullOrEmpty(windowsAuthScheme)) {
            authScheme = SshCertificateStore.LookupTableIndex<string>(windowsAuthScheme, '\u03C1', 948);
          }
          W.M.S(authScheme);
        }
        // Port 0 and PlainPort=0 are set first. Plain then sets its port, and SSL, applied last,
        // overrides it and sends the plain port separately: with both on, plainport 8080 and
        // sslport 8443, V receives 8443 and PlainPort=8080 is sent.
        W.M.V(0);
        W.M.Sq("PlainPort=0");
        if (usePlain) {
          W.M.Sl(false);
          W.M.V(SshCertificateStore.LookupTableIndex<string>(plainPort, '\u0310', 869));
        }
        if (useSsl) {
          W.M.Sl(true);
          W.M.V(SshCertificateStore.LookupTableIndex<string>(sslPort, '\u02A1', 724));
          if (usePlain) {
            W.M.Sq("PlainPort=" + plainPort);
          }
        }
        W.M.Sq("EnableKeepAlive=" + keepAlive);
        W.M.t(3);
        W.M.Sq("HitServer=true");
        W.M.Sq("ServerSoftware=EvdeFen Web Server");
        W.M.Sq("VirtualFiles=~/port/");
        W.M.ec();
        TraceLog.WriteInfo("HTTP listener started.");
        // Reset before the attempt so that a gateway failure leaves it false and Stop skips the
        // gateway shutdown.
        this.gatewayStarted = false;
        // The key is spelled EnableSSHGatway. Only true or false, in any case, count, and anything
        // else, including a missing key, leaves the gateway off.
        if (ReadBool(config, "EnableSSHGatway", false)) {
          try {
            W.M.SU(config.GetValue("SSHHost"));
            W.M.St(ReadInt(config, "SSHPort", 22));
            W.M.SF(config.GetValue("SSHUser"));
            string authMode = config.GetValue("SSHAuthMode");
            bool usePassword = false;
            bool useCert = false;
            // Public Key uses a certificate only, Keyboard-Interactive uses a password only, and
            // Multi-Factor uses both. Any other value, including none, uses a password.
            if ("Public Key".Equals(authMode, System.StringComparison.InvariantCultureIgnoreCase)) {
              useCert = true;
              W.M.Yq(3);
            } else {
              if ("Keyboard-Interactive".Equals(authMode, System.StringComparison.InvariantCultureIgnoreCase)) {
                usePassword = true;
                W.M.Yq(4);
              } else {
                if ("Multi-Factor".Equals(authMode, System.StringComparison.InvariantCultureIgnoreCase)) {
                  usePassword = true;
                  useCert = true;
                  W.M.Yq(1);
                } else {
                  usePassword = true;
                  W.M.Yq(2);
                }
              }
            }
            string clientCertStore = config.GetValue("SSHClientCertStore");
            string clientCertSubject = config.GetValue("SSHClientCertSubject");
            // A certificate is loaded only for modes that use one and only when the store setting
            // is non-empty; a missing subject becomes an empty string.
            if (useCert && !string.IsNullOrEmpty(clientCertStore)) {
              if (clientCertSubject == null) {
                clientCertSubject = "";
              }
              W.M.q(ReadInt(config, "SSHClientCertStoreType", 0), clientCertStore, config.GetValue("SSHClientCertPassword"), clientCertSubject);
            }
            if (usePassword) {
              W.M.SV(config.GetValue("SSHPassword"));
            }
            W.M.i(ReadInt(config, "SSHRemotePort", 0));
            // Stored before the connection starts so that OnBlockReceived can compare the host key
            // the server presents against it.
            serverFingerprint = config.GetValue("SSHServerFingerprint");
            W.M.Sq("SSHTimeout=15");
            W.M.Sq("DefaultChannelIdleTimeout=60");
            W.M.Sq("SSHKeepAliveInterval=60");
            W.M.Sq("AutoReconnect=2");
            W.M.Sq("MaxRetryCount=0");
            W.M.Sq("RetryInterval=15");
            W.M.eP();
            string[] keys = config.ListKeys();
            // Settings whose key starts with ssh:, in any case, are forwarded with the prefix
            // removed and the value in quotes, so ssh:Foo with value 1 becomes Foo="1".
            for (int index = 0; keys != null && index < keys.Length; index++) {
              string key = keys[index];
              if (key != null && config.GetValue(key) != null && key.ToLower().StartsWith("ssh:")) {
                W.M.Sq(key.Substring(4) + "=\"" + config.GetValue(key) + "\"");
              }
            }
            W.M.ew();
            this.gatewayStarted = true;
            TraceLog.WriteInfo("Cloud Gateway started.");
          } catch (Exception ex) {
            // Gateway errors are handled here, so the HTTP listener keeps running and Start still
            // returns true, with gatewayStarted left false.
            TraceLog.WriteException("Cloud Gateway - Error starting gateway.", ex);
            if (!silent) {
              MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
          }
        }
        listening = true;
        return true;
      } catch (Exception ex) {
        // Stop runs first so a partly configured listener is shut down. The following try swallows
        // any failure of logging or the message box, so false is still returned.
        Stop();
        try {
          TraceLog.WriteException("HTTP listener - Error starting listener.", ex);
          if (!silent) {
            MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
          }
        } catch (Exception) {
        }
        return false;
      }
    }

    /// <summary>
    /// Each shutdown step has its own catch that only logs, so listening is cleared and the stop is
    /// logged even when the client throws. The gateway part runs only if Start set gatewayStarted.
    /// </summary>
    public void Stop() {
      try {
        if (W.M != null) {
          W.M.ex();
        }
      } catch {
        TraceLog.WriteInfo("Error stopping listener.");
      }
      listening = false;
      TraceLog.WriteInfo("HTTP listener stopped.");
      if (gatewayStarted) {
        try {
          if (W.M != null) {
            W.M.eP();
          }
        } catch {
          TraceLog.WriteInfo("Error stopping cloud gateway.");
        }
        gatewayStarted = false;
        TraceLog.WriteInfo("Cloud gateway stopped.");
      }
    }

    private bool IsSupported() {
      bool result = true;
      return result;
    }

    /// <summary>
    /// Builds a separate client whose event sink is a HostKeyVerifier, maps authmode the same way
    /// Start does, and forwards ssh: keys from the given config. Unlike Start, a certificate is
    /// used whenever certStore is not null, even if it is empty. The result is the fingerprint the
    /// verifier last saw, or null if it was never asked.
    /// </summary>
    public static string TestSshConnection(string hostname, int port, string user, string authmode, string password, int certStoreType, string certStore, string certSubject, string certPassword, string serverFingerprint, ZalroRex.XmlConfig ssh) {
      HostKeyVerifier verifier = new HostKeyVerifier() { Fingerprint = serverFingerprint, Host = hostname };
      GatewayClient client = new GatewayClient(verifier);
      client.SU(hostname);
      client.St(port);
      client.SF(user);
      bool authpw = false;
      bool useCert = false;
      if ("Public Key".Equals(authmode, StringComparison.InvariantCultureIgnoreCase)) {
        useCert = true;
        client.Yq(3);
      } else {
        if ("Keyboard-Interactive".Equals(authmode, StringComparison.InvariantCultureIgnoreCase)) {
          authpw = true;
          client.Yq(4);
        } else {
          if ("Multi-Factor".Equals(authmode, StringComparison.InvariantCultureIgnoreCase)) {
            authpw = true;
            useCert = true;
            client.Yq(1);
          } else {
            authpw = true;
            client.Yq(2);
          }
        }
      }
      if (useCert && certStore != null) {
        if (certSubject == null) {
          certSubject = "";
        }
        client.q(certStoreType, certStore, certPassword, certSubject);
      }
      if (authpw) {
        client.SV(password);
      }
      client.Sq("SSHTimeout=5");
      string[] keys = ssh.ListKeys();
      for (int index = 0; keys != null && index < keys.Length; index++) {
        string key = keys[index];
        if (key != null && ssh.GetValue(key) != null && key.ToLower().StartsWith("ssh:")) {
          client.Sq(key.Substring(4) + "=\"" + ssh.GetValue(key) + "\"");
        }
      }
      client.Sq("TestSSHConnection");
      return verifier.AcceptedKey;
    }

    /// <summary>
    /// Only true or false, ignoring case, are read; null or any other text, such as yes, returns
    /// defValue.
    /// </summary>
    private static bool ReadBool(ZalroRex.XmlConfig ssh, string key, bool defValue) {
      string value = ssh.GetValue(key);
      bool result;
      if ("true".Equals(value, StringComparison.InvariantCultureIgnoreCase)) {
        result = true;
      } else {
        if ("false".Equals(value, StringComparison.InvariantCultureIgnoreCase)) {
          result = false;
        } else {
          result = defValue;
        }
      }
      return result;
    }

    /// <summary>
    /// A missing value, or one the parser rejects with any exception, yields defValue, so abc with
    /// default 22 gives 22.
    /// </summary>
    private static int ReadInt(ZalroRex.XmlConfig ssh, string key, int defValue) {
      string value = ssh.GetValue(key);
      int result;
      try {
        if (value != null) {
          result = ElementFinder.ParseInt<string>(value, 705, 645);
        } else {
          result = defValue;
        }
      } catch {
        result = defValue;
      }
      return result;
    }

    #region Event handlers

    public void OnMessageReceived(int code, string description) {
      TraceLog.WriteErrorFormat("Internal server error (Code: {0}, Description: {1}).", new object[] { code, description });
    }

    /// <summary>
    /// Code 1 logs as an error, 3 as verbose, and 2 or any other code as info. Only messages[0] is
    /// used, so the array must have at least one element.
    /// </summary>
    public void OnArrayReceived(int code, string[] messages) {
      switch (code) {
        case 1:
          TraceLog.WriteErrorFormat("Internal server error {0}.", new object[] { messages[0] });
          break;
        case 3:
          TraceLog.WriteVerbose(messages[0]);
          break;
        case 2:
        default:
          TraceLog.WriteInfo(messages[0]);
          break;
      }
    }

    public void OnTextReceived(int code, string description) {
      // Code 0 is logged as connected and every other code as a failed connection.
      if (code == 0) {
        TraceLog.WriteInfoFormat("Cloud Gateway: Connected (Code: {0}, Description: {1}).", new object[] { code, description });
      } else {
        TraceLog.WriteInfoFormat("Cloud Gateway: Connection failed (Code: {0}, Description: {1}).", new object[] { code, description });
      }
    }

    public void OnNamedValueReceived(string eventName, int code, string description) {
      TraceLog.WriteVerboseFormat("Cloud Gateway: Connection status (Event: {0}, Code: {1}, Description: {2}).", new object[] { eventName, code, description });
    }

    public void OnListReceived(string[] values) {
      TraceLog.WriteVerbose("Cloud Gateway: Attempting custom authentication.");
    }

    public void OnCodeReceived(int code, string description) {
      TraceLog.WriteInfoFormat("Cloud Gateway: Disconnected (Code: {0}, Description: {1}).", new object[] { code, description });
    }

    public void OnRecordReceived(string name, string instructions, string prompt, string[] responses, bool echo)
    {
      TraceLog.WriteVerbose("Cloud Gateway: Attempting keyboard interactive authentication.");
    }

    public void OnRangeReceived(string host, int port, int retry, int remaining, int maxRetries, int interval, int type, int remotePort, bool[] cancel)
    {
      TraceLog.WriteVerboseFormat("Cloud Gateway: Reconnect attempt (Host: {0}, Port: {1}, Retry: {2}, Remaining: {3}, Max Retries: {4}, Interval: {5}, Type: {6}, Remote Port: {7}, Cancel: {8}).", new object[] { host, port, retry, remaining, maxRetries, interval, type, remotePort, cancel });
    }

    /// <summary>
    /// Sets accept[0] to true only when the presented fingerprint equals serverFingerprint,
    /// ignoring case. It never sets it to false, so a true already there stays.
    /// </summary>
    public void OnBlockReceived(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept)
    {
      TraceLog.WriteInfoFormat("Cloud Gateway: Server authentication (Fingerprint: {0}, Key Algorithm: {1}).", new object[] { fingerprint, keyAlgorithm });
      if (string.Equals(fingerprint, serverFingerprint, StringComparison.InvariantCultureIgnoreCase)) {
        accept[0] = true;
        TraceLog.WriteInfo("Cloud Gateway: Server fingerprint is trusted.");
      }
    }

    public void OnTextNotified(string message) {
      if (message != null) {
        // Each newline gets a tab after it so that multi-line status text stays indented under its
        // log entry.
        TraceLog.WriteVerboseValue("Cloud Gateway: Status ({0}).", message.Replace("\n", "\n\t"));
      }
    }

    #endregion
    /// <summary>
    /// Event sink for TestSshConnection that decides host-key acceptance. A key already accepted
    /// stays accepted, a fingerprint equal to Fingerprint ignoring case is accepted, and otherwise
    /// the user is asked through a Yes/No box naming Host. AcceptedKey records the last fingerprint
    /// seen whether or not it was accepted, and the other handlers ignore their events.
    /// </summary>
    private sealed class HostKeyVerifier : IServerEventSink {
      public void OnBlockReceived(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept)
      {
        if (!accept[0]) {
          accept[0] = string.Equals(fingerprint, Fingerprint, StringComparison.InvariantCultureIgnoreCase);
        }
        if (!accept[0]) {
          DialogResult answer = MessageBox.Show(string.Format("The authenticity of host '{0}' cannot be established.\r\nThe server's fingerprint is:\r\n\r\n{1}\r\n\r\nDo you want to continue connecting?", Host, fingerprint), "Unknown Host Key", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
          if (DialogResult.Yes == answer) {
            accept[0] = true;
          }
        }
        // Set regardless of the answer, so TestSshConnection still returns a declined key.
        AcceptedKey = fingerprint;
      }
      public void OnMessageReceived(int code, string description) {
      }
      public void OnArrayReceived(int code, string[] messages) {
      }
      public void OnTextReceived(int code, string description) {
      }
      public void OnNamedValueReceived(string eventName, int code, string description) {
      }
      public void OnListReceived(string[] values) {
      }
      public void OnCodeReceived(int code, string description) {
      }

      public void OnRecordReceived(string name, string instructions, string prompt, string[] responses, bool echo) {
      }

      public void OnRangeReceived(string host, int port, int retry, int remaining, int maxRetries, int interval, int type, int remotePort, bool[] cancel)
      {
      }

      public void OnTextNotified(string message) {
        if (message != null) {
          TraceLog.WriteVerboseValue("Cloud Gateway: Status ({0}).", message.Replace("\n", "\n\t"));
        }
      }
      /// <summary>
      /// Host and Fingerprint are filled by the object initializer in TestSshConnection.
      /// </summary>
      public string Host = null;
      public string Fingerprint = null;
      public string AcceptedKey = null;
    }

  }

}

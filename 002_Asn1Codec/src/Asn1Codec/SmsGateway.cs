using System;
using System.Collections;

namespace Asn1Codec
{
	using MelmeTro;

	using MelmeTro.includes;

	public class SmsGateway : IQuerySink, IBaseSink, IDisposable
	{

		public const int ProxyNone = 0;

		public const int ProxyTunnel = 1;

		public const int ProxySocks4 = 2;

		public const int ProxySocks5 = 3;

		public const int ProtocolSmpp = 0;

		public const int ProtocolCimd2 = 1;

		public const int ServiceDefault = 0;

		public const int ServiceCmt = 1;

		public const int ServiceCpt = 2;

		public const int ServiceVmn = 3;

		public const int ServiceVma = 4;

		public const int ServiceWap = 5;

		public const int ServiceUssd = 6;

		public const int ServiceCbs = 7;

		public const int Version50 = 0;

		public const int Version34 = 1;

		public const int Version33 = 2;

		public const int PriorityLow = 0;

		public const int PriorityNormal = 1;

		public const int PriorityHigh = 2;

		public const int PriorityUrgent = 3;

		private kwo170n.SmppClient client;
		private MaskGenAlgorithm2.Parameters sinkHolder;

		public SmsGateway() : this(null)
		{
		}

		public SmsGateway(Asn1Value messageHandler)
		{

			sinkHolder = new MaskGenAlgorithm2.Parameters();
			client = null;
			sinkHolder.Value = null as Asn1Value;
			sinkHolder.Value = messageHandler;

			try
			{
				client = new kwo170n.SmppClient(this, this);
				client.HK("");
				client.Hc(1);
				client.g("");
				client.Hs(0);
				client.HH("");
				client.Hq("");
				client.HY(0);
				client.a(2775);
				client.J("");
				client.P(1);
				client.SetConnectionMode(3);
				client.HO("");
				client.SetTimeoutValue(60);
				client.O("");
			}
			catch (OpmlException)
			{
			}

		}

		public void Dispose()
		{
			if (client != null)
			{
				client.Dispose();
				client = null;
			}

		}

		public void SetSink(Asn1Value messageHandler)
		{
			sinkHolder.Value = messageHandler;
		}

		public bool IsOpen()
		{
			return client.IsConnected();
		}

		public void Open()
		{
			try
			{
				client.SetFirewallSettings(null);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void OpenDefault()
		{
			try
			{
				client.SetFirewallSettings(new FirewallSettings());
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public bool IsProxyEnabled()
		{
			return client.GetFirewallSettings().GetAutoDetect();
		}

		public void SetProxyEnabled(bool val)
		{
			try
			{
				client.GetFirewallSettings().SetAutoDetect(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetProxyType()
		{
			return client.GetFirewallSettings().GetFirewallType();
		}

		public string GetProxyTypeName()
		{
			string returnValue = Convert.ToString(null);
			int xint = Convert.ToInt32(0);
			try
			{

				xint = GetProxyType();
				switch (xint)
				{

					case 0:
						returnValue = "NONE";
						break;

					case 1:
						returnValue = "TUNNEL";
						break;

					case 2:
						returnValue = "SOCKS4";
						break;

					case 3:
						returnValue = "SOCKS5";
						break;
					default:
						throw new OpmlException("The Enum value '" + xint + "' is invalid.");

				}

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return returnValue;
		}

		public void SetProxyType(int val)
		{
			try
			{
				client.GetFirewallSettings().SetFirewallType(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetProxyTypeName(string val)
		{
			try
			{

				if (val == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (unauth_rst.NormalizeName<string>(val, 433, 487))
				{

					case "NONE":
						SetProxyType(0);
						break;

					case "TUNNEL":
						SetProxyType(1);
						break;

					case "SOCKS4":
						SetProxyType(2);
						break;

					case "SOCKS5":
						SetProxyType(3);
						break;

					default:
						throw new OpmlException("The Enum string value '" + val + "' is invalid.");

				}


			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetProxyHost()
		{
			return client.GetFirewallSettings().GetHost();
		}

		public void SetProxyHost(string val)
		{
			try
			{
				client.GetFirewallSettings().SetHost(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetProxyUser()
		{
			return client.GetFirewallSettings().GetPassword2();
		}

		public void SetProxyUser(string val)
		{
			try
			{
				client.GetFirewallSettings().SetPassword(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetProxyPort()
		{
			return client.GetFirewallSettings().GetRoot();
		}

		public void SetProxyPort(int val)
		{
			try
			{
				client.GetFirewallSettings().SetPort(val);

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetProxyPassword()
		{
			return client.GetFirewallSettings().GetUser();
		}

		public void SetProxyPassword(string val)
		{
			try
			{
				client.GetFirewallSettings().SetUser(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public bool IsSecure()
		{
			return client.T();
		}

		public string GetSessionId()
		{
			return client.GetLocalHost();
		}

		public void SetSessionId(string val)
		{
			try
			{
				client.SetLocalHost(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetCertName()
		{
			return client.r();
		}

		public void SetCertName(string val)
		{
			try
			{
				client.HK(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetCertData()
		{
			return client.Bx();
		}

		public int GetMessagePriority()
		{
			return client.BB();
		}

		public string GetMessagePriorityName()
		{
			string returnValue = Convert.ToString(null);
			int xint = Convert.ToInt32(0);
			try
			{

				xint = GetMessagePriority();
				switch (xint)
				{

					case 0:
						returnValue = "MESSAGE_PRIORITY_LOW";
						break;

					case 1:
						returnValue = "MESSAGE_PRIORITY_NORMAL";
						break;

					case 2:
						returnValue = "MESSAGE_PRIORITY_HIGH";
						break;

					case 3:
						returnValue = "MESSAGE_PRIORITY_URGENT";
						break;
					default:
						throw new OpmlException("The Enum value '" + xint + "' is invalid.");

				}

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return returnValue;
		}

		public void SetMessagePriority(int val)
		{
			try
			{
				client.Hc(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetMessagePriorityName(string val)
		{
			try
			{

				if (val == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (unauth_rst.NormalizeName<string>(val, 183, 225))
				{

					case "MESSAGE_PRIORITY_LOW":
						SetMessagePriority(0);
						break;

					case "MESSAGE_PRIORITY_NORMAL":
						SetMessagePriority(1);
						break;

					case "MESSAGE_PRIORITY_HIGH":
						SetMessagePriority(2);
						break;

					case "MESSAGE_PRIORITY_URGENT":
						SetMessagePriority(3);
						break;

					default:
						throw new OpmlException("The Enum string value '" + val + "' is invalid.");

				}


			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetPassword()
		{
			return client.L();
		}

		public void SetPassword(string val)
		{
			try
			{
				client.g(val);

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetProtocol()
		{

			return client.xg();

		}

		public string GetProtocolName()
		{

			string returnValue = Convert.ToString(null);
			int xint = Convert.ToInt32(0);
			try
			{

				xint = GetProtocol();
				switch (xint)
				{

					case 0:
						returnValue = "SMPP";
						break;

					case 1:
						returnValue = "CIMD2";
						break;
					default:
						throw new OpmlException("The Enum value '" + xint + "' is invalid.");

				}

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return returnValue;

		}

		public void SetProtocol(int val)
		{
			try
			{
				client.Hs(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetProtocolName(string val)
		{
			try
			{

				if (val == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (unauth_rst.NormalizeName<string>(val, 573, 619))
				{

					case "SMPP":
						SetProtocol(0);
						break;

					case "CIMD2":
						SetProtocol(1);
						break;

					default:
						throw new OpmlException("The Enum string value '" + val + "' is invalid.");

				}


			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void RemoveRecipientAt(int alertServiceIndex)
		{

			signup_rst.RemoveEntryAt<ArrayList>(client.Bu(), alertServiceIndex, '\u020F', 544);
		}

		public void ClearRecipients()
		{

			TableInfoCollection.ClearList<ArrayList>(client.Bu(), 180, 147);
		}

		public void AddEmptyRecipient()
		{

			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(client.Bu(), new SmsRecipient(), 753, '\u02E7');
		}

		public void AddRecipient(string messageTag)
		{

			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(client.Bu(), new SmsRecipient(messageTag), 451, '\u01D5');
		}

		public void AddRecipientWithId(string messageTag, int serviceType)
		{

			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(client.Bu(), new SmsRecipient(messageTag, serviceType), 410, '\u018C');
		}

		public int GetRecipientCount()
		{

			return ColumnVisitor.CountItems<ArrayList>(client.Bu(), 'X', '7');

		}

		public string GetRecipient(int messageTagIndex)
		{
			object str = FileAttachment.GetListItem<ArrayList>(client.Bu(), messageTagIndex, '\u0332', 855);
			return ((SmsRecipient)str).g();
		}

		public void SetRecipient(int messageTagIndex, string val)
		{
			try
			{
				((SmsRecipient)FileAttachment.GetListItem<ArrayList>(client.Bu(), messageTagIndex, '\u0289', 748)).r(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetRecipientId(int messageTagIndex)
		{
			return ((SmsRecipient)FileAttachment.GetListItem<ArrayList>(client.Bu(), messageTagIndex, '\u00AC', 201)).h();
		}

		public void SetRecipientId(int messageTagIndex, int val)
		{
			try
			{
				((SmsRecipient)FileAttachment.GetListItem<ArrayList>(client.Bu(), messageTagIndex, '\u008E', 235)).F(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetMessageText()
		{
			return client.BT();
		}

		public void SetMessageText(string val)
		{
			try
			{
				client.HH(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetMessageBody()
		{
			return client.BN();
		}

		public void SetMessageBody(string val)
		{
			try
			{
				client.Hq(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetMessageEncoding()
		{
			return client.BL();
		}

		public string GetServiceName()
		{

			string returnValue = Convert.ToString(null);
			int xint = Convert.ToInt32(0);
			try
			{

				xint = GetMessageEncoding();
				switch (xint)
				{

					case 0:
						returnValue = "SERVICE_DEFAULT";
						break;

					case 1:
						returnValue = "SERVICE_CMT";
						break;

					case 2:
						returnValue = "SERVICE_CPT";
						break;

					case 3:
						returnValue = "SERVICE_VMN";
						break;

					case 4:
						returnValue = "SERVICE_VMA";
						break;

					case 5:
						returnValue = "SERVICE_WAP";
						break;

					case 6:
						returnValue = "SERVICE_USSD";
						break;

					case 7:
						returnValue = "SERVICE_CBS";
						break;
					default:
						throw new OpmlException("The Enum value '" + xint + "' is invalid.");

				}

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return returnValue;
		}

		public void SetService(int val)
		{
			try
			{
				client.HY(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetServiceName(string val)
		{
			try
			{

				if (val == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (unauth_rst.NormalizeName<string>(val, 340, 258))
				{

					case "SERVICE_DEFAULT":
						SetService(0);
						break;

					case "SERVICE_CMT":
						SetService(1);
						break;

					case "SERVICE_CPT":
						SetService(2);
						break;

					case "SERVICE_VMN":
						SetService(3);
						break;

					case "SERVICE_VMA":
						SetService(4);
						break;

					case "SERVICE_WAP":
						SetService(5);
						break;

					case "SERVICE_USSD":
						SetService(6);
						break;

					case "SERVICE_CBS":
						SetService(7);
						break;

					default:
						throw new OpmlException("The Enum string value '" + val + "' is invalid.");

				}


			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetServiceRetries()
		{

			return client.v();

		}

		public void SetServiceRetries(int val)
		{
			try
			{
				client.a(val);

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetServiceHost()
		{

			return client.u();

		}

		public void SetServiceHost(string val)
		{
			try
			{
				client.J(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetVersion()
		{
			return client.O();
		}

		public string GetVersionName()
		{
			string returnValue = Convert.ToString(null);
			int xint = Convert.ToInt32(0);
			try
			{

				xint = GetVersion();
				switch (xint)
				{

					case 0:
						returnValue = "VERSION_50";
						break;

					case 1:
						returnValue = "VERSION_34";
						break;

					case 2:
						returnValue = "VERSION_33";
						break;
					default:
						throw new OpmlException("The Enum value '" + xint + "' is invalid.");

				}

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return returnValue;
		}

		public void SetVersion(int val)
		{
			try
			{
				client.P(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetVersionName(string val)
		{
			try
			{

				if (val == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (unauth_rst.NormalizeName<string>(val, 769, 855))
				{

					case "VERSION_50":
						this.SetVersion(0);
						break;

					case "VERSION_34":
						this.SetVersion(1);
						break;

					case "VERSION_33":
						this.SetVersion(2);
						break;

					default:
						throw new OpmlException("The Enum string value '" + val + "' is invalid.");

				}


			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void ClearKey()
		{
			try
			{
				client.SetClientCertificate(null);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetDefaultKey()
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder());
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyFlag(bool attemptGssAuthentication)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyName(string kerberosSPN)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(kerberosSPN));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyNameAndFlag(string kerberosSPN, bool attemptGssAuthentication)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(kerberosSPN, attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyBlob(byte[] kerberosKeytabBlob)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(kerberosKeytabBlob != null ? ((byte[])((Array)kerberosKeytabBlob).Clone()) : null));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyBlob(byte[] kerberosKeytabBlob, bool attemptGssAuthentication)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(kerberosKeytabBlob != null ? ((byte[])((Array)kerberosKeytabBlob).Clone()) : null, attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyFromStore(int val, string server, string port, string kerberosSPN)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(val, server, port, kerberosSPN));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyFromStore(int val, string server, string port, string kerberosSPN, bool attemptGssAuthentication)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(val, server, port, kerberosSPN, attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyFromStore(int val, string server, string port, byte[] kerberosKeytabBlob)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(val, server, port, kerberosKeytabBlob != null ? ((byte[])((Array)kerberosKeytabBlob).Clone()) : null));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyFromStore(int val, string server, string port, byte[] kerberosKeytabBlob, bool attemptGssAuthentication)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(val, server, port, kerberosKeytabBlob != null ? ((byte[])((Array)kerberosKeytabBlob).Clone()) : null, attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyFromStore(int val, byte[] server, string port, string kerberosSPN)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(val, server != null ? ((byte[])((Array)server).Clone()) : null, port, kerberosSPN));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyFromStore(int val, byte[] server, string port, string kerberosSPN, bool attemptGssAuthentication)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(val, server != null ? ((byte[])((Array)server).Clone()) : null, port, kerberosSPN, attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyFromStore(int val, byte[] server, string port, byte[] kerberosKeytabBlob)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(val, server != null ? ((byte[])((Array)server).Clone()) : null, port, kerberosKeytabBlob != null ? ((byte[])((Array)kerberosKeytabBlob).Clone()) : null));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyFromStore(int val, byte[] server, string port, byte[] kerberosKeytabBlob, bool attemptGssAuthentication)
		{
			try
			{
				client.SetClientCertificate(new CertificateHolder(val, server != null ? ((byte[])((Array)server).Clone()) : null, port, kerberosKeytabBlob != null ? ((byte[])((Array)kerberosKeytabBlob).Clone()) : null, attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetKeyCertEffectiveDate()
		{
			return client.GetClientCertificate().Wc();
		}

		public byte[] GetKeyCertEncoded()
		{
			return client.GetClientCertificate().P();
		}

		public void SetKeyCertEncoded(byte[] val)
		{
			try
			{
				client.GetClientCertificate().K(val != null ? ((byte[])((Array)val).Clone()) : null);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyCertEncoded(byte[] val, int start, int count)
		{
			try
			{
				client.GetClientCertificate().K(BufferHelper.F(val, start, count));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyCertEncodedText(string val)
		{
			try
			{
				client.GetClientCertificate().K(BufferHelper.Ux(val));

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetKeyCertExpirationDate()
		{
			string returnValue = client.GetClientCertificate().Wo() as string;
			return returnValue;
		}

		public string GetKeyCertExtendedKeyUsage()
		{
			return client.GetClientCertificate().WB();
		}

		public void SetKeyCertExtendedKeyUsage(string val)
		{
			try
			{
				client.GetClientCertificate().l(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetKeyCertFingerprint()
		{
			return client.GetClientCertificate().Tg();
		}

		public string GetKeyCertIssuer()
		{
			return client.GetClientCertificate().WP();
		}

		public string GetKeyCertPrivateKey()
		{
			return client.GetClientCertificate().TQ();
		}

		public bool IsKeyCertPrivateKeyAvailable()
		{
			return client.GetClientCertificate().Wz();
		}

		public string GetKeyCertPrivateKeyContainer()
		{
			return client.GetClientCertificate().WF();
		}

		public string GetKeyCertPublicKey()
		{
			return client.GetClientCertificate().TW();
		}

		public string GetKeyCertPublicKeyAlgorithm()
		{
			return client.GetClientCertificate().TB();
		}

		public void SetKeyCertPublicKeyAlgorithm(string val)
		{
			try
			{
				client.GetClientCertificate().J(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetKeyCertPublicKeyLength()
		{
			return client.GetClientCertificate().Tm();
		}

		public string GetKeyCertSerialNumber()
		{
			return client.GetClientCertificate().Ta();
		}

		public string GetKeyCertSignatureAlgorithm()
		{
			return client.GetClientCertificate().Tc();
		}

		public byte[] GetKeyCertStore()
		{
			return client.GetClientCertificate().c();
		}

		public void SetKeyCertStore(byte[] val)
		{
			try
			{
				client.GetClientCertificate().c(val != null ? ((byte[])((Array)val).Clone()) : null);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyCertStore(byte[] val, int start, int count)
		{
			try
			{
				client.GetClientCertificate().c(BufferHelper.F(val, start, count));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyCertStoreText(string val)
		{
			try
			{
				client.GetClientCertificate().c(BufferHelper.Ux(val));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetKeyCertStorePassword()
		{
			return client.GetClientCertificate().o();
		}

		public void SetKeyCertStorePassword(string val)
		{
			try
			{
				client.GetClientCertificate().F(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetKeyCertStoreType()
		{
			return client.GetClientCertificate().r();
		}

		public string GetKeyCertStoreTypeName()
		{

			string returnValue = Convert.ToString(null);
			int xint = Convert.ToInt32(0);
			try
			{

				xint = GetKeyCertStoreType();
				switch (xint)
				{

					case 0:
						returnValue = "USER";
						break;

					case 1:
						returnValue = "MACHINE";
						break;

					case 2:
						returnValue = "PFXFILE";
						break;

					case 3:
						returnValue = "PFXBLOB";
						break;

					case 4:
						returnValue = "JKSFILE";
						break;

					case 5:
						returnValue = "JKSBLOB";
						break;

					case 6:
						returnValue = "PEMKEY_FILE";
						break;

					case 7:
						returnValue = "PEMKEY_BLOB";
						break;

					case 8:
						returnValue = "PUBLIC_KEY_FILE";
						break;

					case 9:
						returnValue = "PUBLIC_KEY_BLOB";
						break;

					case 10:
						returnValue = "SSHPUBLIC_KEY_BLOB";
						break;

					case 11:
						returnValue = "P7BFILE";
						break;

					case 12:
						returnValue = "P7BBLOB";
						break;

					case 13:
						returnValue = "SSHPUBLIC_KEY_FILE";
						break;

					case 14:
						returnValue = "PPKFILE";
						break;

					case 15:
						returnValue = "PPKBLOB";
						break;

					case 16:
						returnValue = "XMLFILE";
						break;

					case 17:
						returnValue = "XMLBLOB";
						break;
					default:
						throw new OpmlException("The Enum value '" + xint + "' is invalid.");

				}

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return returnValue;

		}

		public void SetKeyCertStoreType(int val)
		{
			try
			{
				client.GetClientCertificate().a(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetKeyCertStoreTypeName(string val)
		{
			try
			{

				if (val == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (unauth_rst.NormalizeName<string>(val, 767, 681))
				{

					case "USER":
						this.SetKeyCertStoreType(0);
						break;

					case "MACHINE":
						this.SetKeyCertStoreType(1);
						break;

					case "PFXFILE":
						this.SetKeyCertStoreType(2);
						break;

					case "PFXBLOB":
						this.SetKeyCertStoreType(3);
						break;

					case "JKSFILE":
						this.SetKeyCertStoreType(4);
						break;

					case "JKSBLOB":
						this.SetKeyCertStoreType(5);
						break;

					case "PEMKEY_FILE":
						this.SetKeyCertStoreType(6);
						break;

					case "PEMKEY_BLOB":
						this.SetKeyCertStoreType(7);
						break;

					case "PUBLIC_KEY_FILE":
						this.SetKeyCertStoreType(8);
						break;

					case "PUBLIC_KEY_BLOB":
						this.SetKeyCertStoreType(9);
						break;

					case "SSHPUBLIC_KEY_BLOB":
						this.SetKeyCertStoreType(10);
						break;

					case "P7BFILE":
						this.SetKeyCertStoreType(11);
						break;

					case "P7BBLOB":
						this.SetKeyCertStoreType(12);
						break;

					case "SSHPUBLIC_KEY_FILE":
						this.SetKeyCertStoreType(13);
						break;

					case "PPKFILE":
						this.SetKeyCertStoreType(14);
						break;

					case "PPKBLOB":
						this.SetKeyCertStoreType(15);
						break;

					case "XMLFILE":
						this.SetKeyCertStoreType(16);
						break;

					case "XMLBLOB":
						this.SetKeyCertStoreType(17);
						break;

					default:
						throw new OpmlException("The Enum string value '" + val + "' is invalid.");

				}


			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetKeyCertSubject()
		{
			return client.GetClientCertificate().Wx();
		}

		public void SetKeyCertSubject(string val)
		{
			try
			{
				client.GetClientCertificate().Y(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetKeyCertSubjectAltNames()
		{
			return client.GetClientCertificate().WT();
		}

		public string GetKeyCertThumbprintMd5()
		{
			return client.GetClientCertificate().TE();
		}

		public string GetKeyCertThumbprintSha1()
		{
			return client.GetClientCertificate().TD();
		}

		public string GetKeyCertThumbprintSha256()
		{
			return client.GetClientCertificate().To();
		}

		public string GetKeyCertUsage()
		{
			return client.GetClientCertificate().Tr();
		}

		public void SetKeyCertUsage(string val)
		{
			try
			{
				client.GetClientCertificate().o(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetKeyCertUsageFlags()
		{
			return client.GetClientCertificate().TH();
		}

		public void SetKeyCertUsageFlags(int val)
		{
			try
			{
				client.GetClientCertificate().P(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetKeyCertVersion()
		{
			return client.GetClientCertificate().Tu();
		}

		public void ClearAcceptedCert()
		{
			try
			{
				client.SetOwner(null);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetDefaultAcceptedCert()
		{
			try
			{
				client.SetOwner(new CertificateHolder());
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertFlag(bool attemptGssAuthentication)
		{
			try
			{
				client.SetOwner(new CertificateHolder(attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertName(string kerberosSPN)
		{
			try
			{
				client.SetOwner(new CertificateHolder(kerberosSPN));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertNameAndFlag(string kerberosSPN, bool attemptGssAuthentication)
		{
			try
			{
				client.SetOwner(new CertificateHolder(kerberosSPN, attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertBlob(byte[] kerberosKeytabBlob)
		{
			try
			{
				client.SetOwner(new CertificateHolder(kerberosKeytabBlob != null ? ((byte[])((Array)kerberosKeytabBlob).Clone()) : null));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertBlob(byte[] kerberosKeytabBlob, bool attemptGssAuthentication)
		{
			try
			{
				client.SetOwner(new CertificateHolder(kerberosKeytabBlob != null ? ((byte[])((Array)kerberosKeytabBlob).Clone()) : null, attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertFromStore(int val, string server, string port, string kerberosSPN)
		{
			try
			{
				client.SetOwner(new CertificateHolder(val, server, port, kerberosSPN));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertFromStore(int val, string server, string port, string kerberosSPN, bool attemptGssAuthentication)
		{
			try
			{
				client.SetOwner(new CertificateHolder(val, server, port, kerberosSPN, attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertFromStore(int val, string server, string port, byte[] kerberosKeytabBlob)
		{
			try
			{
				client.SetOwner(new CertificateHolder(val, server, port, kerberosKeytabBlob != null ? ((byte[])((Array)kerberosKeytabBlob).Clone()) : null));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertFromStore(int val, string server, string port, byte[] kerberosKeytabBlob, bool attemptGssAuthentication)
		{
			try
			{
				client.SetOwner(new CertificateHolder(val, server, port, kerberosKeytabBlob != null ? ((byte[])((Array)kerberosKeytabBlob).Clone()) : null, attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertFromStore(int val, byte[] server, string port, string kerberosSPN)
		{
			try
			{
				client.SetOwner(new CertificateHolder(val, server != null ? ((byte[])((Array)server).Clone()) : null, port, kerberosSPN));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertFromStore(int val, byte[] server, string port, string kerberosSPN, bool attemptGssAuthentication)
		{
			try
			{
				client.SetOwner(new CertificateHolder(val, server != null ? ((byte[])((Array)server).Clone()) : null, port, kerberosSPN, attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertFromStore(int val, byte[] server, string port, byte[] kerberosKeytabBlob)
		{
			try
			{
				client.SetOwner(new CertificateHolder(val, server != null ? ((byte[])((Array)server).Clone()) : null, port, kerberosKeytabBlob != null ? ((byte[])((Array)kerberosKeytabBlob).Clone()) : null));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertFromStore(int val, byte[] server, string port, byte[] kerberosKeytabBlob, bool attemptGssAuthentication)
		{
			try
			{
				client.SetOwner(new CertificateHolder(val, server != null ? ((byte[])((Array)server).Clone()) : null, port, kerberosKeytabBlob != null ? ((byte[])((Array)kerberosKeytabBlob).Clone()) : null, attemptGssAuthentication));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetAcceptedCertEffectiveDate()
		{
			return client.GetOwner().Wc();
		}

		public byte[] GetAcceptedCertEncoded()
		{
			return client.GetOwner().P();
		}

		public void SetAcceptedCertEncoded(byte[] val)
		{
			try
			{
				client.GetOwner().K(val != null ? ((byte[])((Array)val).Clone()) : null);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertEncoded(byte[] val, int start, int count)
		{
			try
			{
				client.GetOwner().K(BufferHelper.F(val, start, count));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertEncodedText(string val)
		{
			try
			{
				client.GetOwner().K(BufferHelper.Ux(val));

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetAcceptedCertExpirationDate()
		{
			string returnValue = client.GetOwner().Wo() as string;
			return returnValue;
		}

		public string GetAcceptedCertExtendedKeyUsage()
		{
			return client.GetOwner().WB();
		}

		public void SetAcceptedCertExtendedKeyUsage(string val)
		{
			try
			{
				client.GetOwner().l(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetAcceptedCertFingerprint()
		{
			return client.GetOwner().Tg();
		}

		public string GetAcceptedCertIssuer()
		{
			return client.GetOwner().WP();
		}

		public string GetAcceptedCertPrivateKey()
		{
			return client.GetOwner().TQ();
		}

		public bool IsAcceptedCertPrivateKeyAvailable()
		{
			return client.GetOwner().Wz();
		}

		public string GetAcceptedCertPrivateKeyContainer()
		{
			return client.GetOwner().WF();
		}

		public string GetAcceptedCertPublicKey()
		{
			return client.GetOwner().TW();
		}

		public string GetAcceptedCertPublicKeyAlgorithm()
		{
			return client.GetOwner().TB();
		}

		public void SetAcceptedCertPublicKeyAlgorithm(string val)
		{
			try
			{
				client.GetOwner().J(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetAcceptedCertPublicKeyLength()
		{
			return client.GetOwner().Tm();
		}

		public string GetAcceptedCertSerialNumber()
		{
			return client.GetOwner().Ta();
		}

		public string GetAcceptedCertSignatureAlgorithm()
		{
			return client.GetOwner().Tc();
		}

		public byte[] GetAcceptedCertStore()
		{
			return client.GetOwner().c();
		}

		public void SetAcceptedCertStore(byte[] val)
		{
			try
			{
				client.GetOwner().c(val != null ? ((byte[])((Array)val).Clone()) : null);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertStore(byte[] val, int start, int count)
		{
			try
			{
				client.GetOwner().c(BufferHelper.F(val, start, count));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertStoreText(string val)
		{
			try
			{
				client.GetOwner().c(BufferHelper.Ux(val));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetAcceptedCertStorePassword()
		{
			return client.GetOwner().o();
		}

		public void SetAcceptedCertStorePassword(string val)
		{
			try
			{
				client.GetOwner().F(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetAcceptedCertStoreType()
		{
			return client.GetOwner().r();
		}

		public string GetAcceptedCertStoreTypeName()
		{

			string returnValue = Convert.ToString(null);
			int xint = Convert.ToInt32(0);
			try
			{

				xint = GetAcceptedCertStoreType();
				switch (xint)
				{

					case 0:
						returnValue = "USER";
						break;

					case 1:
						returnValue = "MACHINE";
						break;

					case 2:
						returnValue = "PFXFILE";
						break;

					case 3:
						returnValue = "PFXBLOB";
						break;

					case 4:
						returnValue = "JKSFILE";
						break;

					case 5:
						returnValue = "JKSBLOB";
						break;

					case 6:
						returnValue = "PEMKEY_FILE";
						break;

					case 7:
						returnValue = "PEMKEY_BLOB";
						break;

					case 8:
						returnValue = "PUBLIC_KEY_FILE";
						break;

					case 9:
						returnValue = "PUBLIC_KEY_BLOB";
						break;

					case 10:
						returnValue = "SSHPUBLIC_KEY_BLOB";
						break;

					case 11:
						returnValue = "P7BFILE";
						break;

					case 12:
						returnValue = "P7BBLOB";
						break;

					case 13:
						returnValue = "SSHPUBLIC_KEY_FILE";
						break;

					case 14:
						returnValue = "PPKFILE";
						break;

					case 15:
						returnValue = "PPKBLOB";
						break;

					case 16:
						returnValue = "XMLFILE";
						break;

					case 17:
						returnValue = "XMLBLOB";
						break;
					default:
						throw new OpmlException("The Enum value '" + xint + "' is invalid.");

				}

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return returnValue;
		}

		public void SetAcceptedCertStoreType(int val)
		{
			try
			{
				client.GetOwner().a(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetAcceptedCertStoreTypeName(string val)
		{
			try
			{

				if (val == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (unauth_rst.NormalizeName<string>(val, 474, 396))
				{

					case "USER":
						this.SetAcceptedCertStoreType(0);
						break;

					case "MACHINE":
						this.SetAcceptedCertStoreType(1);
						break;

					case "PFXFILE":
						this.SetAcceptedCertStoreType(2);
						break;

					case "PFXBLOB":
						this.SetAcceptedCertStoreType(3);
						break;

					case "JKSFILE":
						this.SetAcceptedCertStoreType(4);
						break;

					case "JKSBLOB":
						this.SetAcceptedCertStoreType(5);
						break;

					case "PEMKEY_FILE":
						this.SetAcceptedCertStoreType(6);
						break;

					case "PEMKEY_BLOB":
						this.SetAcceptedCertStoreType(7);
						break;

					case "PUBLIC_KEY_FILE":
						this.SetAcceptedCertStoreType(8);
						break;

					case "PUBLIC_KEY_BLOB":
						this.SetAcceptedCertStoreType(9);
						break;

					case "SSHPUBLIC_KEY_BLOB":
						this.SetAcceptedCertStoreType(10);
						break;

					case "P7BFILE":
						this.SetAcceptedCertStoreType(11);
						break;

					case "P7BBLOB":
						this.SetAcceptedCertStoreType(12);
						break;

					case "SSHPUBLIC_KEY_FILE":
						this.SetAcceptedCertStoreType(13);
						break;

					case "PPKFILE":
						this.SetAcceptedCertStoreType(14);
						break;

					case "PPKBLOB":
						this.SetAcceptedCertStoreType(15);
						break;

					case "XMLFILE":
						this.SetAcceptedCertStoreType(16);
						break;

					case "XMLBLOB":
						this.SetAcceptedCertStoreType(17);
						break;

					default:
						throw new OpmlException("The Enum string value '" + val + "' is invalid.");

				}


			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetAcceptedCertSubject()
		{
			return client.GetOwner().Wx();
		}

		public void SetAcceptedCertSubject(string val)
		{
			try
			{
				client.GetOwner().Y(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetAcceptedCertSubjectAltNames()
		{
			return client.GetOwner().WT();
		}

		public string GetAcceptedCertThumbprintMd5()
		{
			return client.GetOwner().TE();
		}

		public string GetAcceptedCertThumbprintSha1()
		{
			return client.GetOwner().TD();
		}

		public string GetAcceptedCertThumbprintSha256()
		{
			return client.GetOwner().To();
		}

		public string GetAcceptedCertUsage()
		{
			return client.GetOwner().Tr();
		}

		public void SetAcceptedCertUsage(string val)
		{
			try
			{
				client.GetOwner().o(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetAcceptedCertUsageFlags()
		{
			return client.GetOwner().TH();
		}

		public void SetAcceptedCertUsageFlags(int val)
		{
			try
			{
				client.GetOwner().P(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetAcceptedCertVersion()
		{
			return client.GetOwner().Tu();
		}

		public bool IsSslEnabled()
		{

			return client.IsModeActive();

		}

		public void SetSslEnabled(bool val)
		{
			try
			{
				client.SetModeActive(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetServerCertEffectiveDate()
		{
			return client.GetCachedSslCertificate().Wc();
		}

		public byte[] GetServerCertEncoded()
		{
			return client.GetCachedSslCertificate().P();
		}

		public void SetServerCertEncoded(byte[] val)
		{
			try
			{
				client.GetCachedSslCertificate().K(val != null ? ((byte[])((Array)val).Clone()) : null);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetServerCertEncoded(byte[] val, int start, int count)
		{
			try
			{
				client.GetCachedSslCertificate().K(BufferHelper.F(val, start, count));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetServerCertEncodedText(string val)
		{
			try
			{
				client.GetCachedSslCertificate().K(BufferHelper.Ux(val));

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetServerCertExpirationDate()
		{
			string returnValue = client.GetCachedSslCertificate().Wo() as string;
			return returnValue;
		}

		public string GetServerCertExtendedKeyUsage()
		{
			return client.GetCachedSslCertificate().WB();
		}

		public void SetServerCertExtendedKeyUsage(string val)
		{
			try
			{
				client.GetCachedSslCertificate().l(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetServerCertFingerprint()
		{
			return client.GetCachedSslCertificate().Tg();
		}

		public string GetServerCertIssuer()
		{
			return client.GetCachedSslCertificate().WP();
		}

		public string GetServerCertPrivateKey()
		{
			return client.GetCachedSslCertificate().TQ();
		}

		public bool IsServerCertPrivateKeyAvailable()
		{
			return client.GetCachedSslCertificate().Wz();
		}

		public string GetServerCertPrivateKeyContainer()
		{
			return client.GetCachedSslCertificate().WF();
		}

		public string GetServerCertPublicKey()
		{
			return client.GetCachedSslCertificate().TW();
		}

		public string GetServerCertPublicKeyAlgorithm()
		{
			return client.GetCachedSslCertificate().TB();
		}

		public void SetServerCertPublicKeyAlgorithm(string val)
		{
			try
			{
				client.GetCachedSslCertificate().J(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetServerCertPublicKeyLength()
		{
			return client.GetCachedSslCertificate().Tm();
		}

		public string GetServerCertSerialNumber()
		{
			return client.GetCachedSslCertificate().Ta();
		}

		public string GetServerCertSignatureAlgorithm()
		{
			return client.GetCachedSslCertificate().Tc();
		}

		public byte[] GetServerCertStore()
		{
			return client.GetCachedSslCertificate().c();
		}

		public void SetServerCertStore(byte[] val)
		{
			try
			{
				client.GetCachedSslCertificate().c(val != null ? ((byte[])((Array)val).Clone()) : null);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetServerCertStore(byte[] val, int start, int count)
		{
			try
			{
				client.GetCachedSslCertificate().c(BufferHelper.F(val, start, count));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetServerCertStoreText(string val)
		{
			try
			{
				client.GetCachedSslCertificate().c(BufferHelper.Ux(val));
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetServerCertStorePassword()
		{
			return client.GetCachedSslCertificate().o();
		}

		public void SetServerCertStorePassword(string val)
		{
			try
			{
				client.GetCachedSslCertificate().F(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetServerCertStoreType()
		{
			return client.GetCachedSslCertificate().r();
		}

		public string GetServerCertStoreTypeName()
		{

			string returnValue = Convert.ToString(null);
			int xint = Convert.ToInt32(0);
			try
			{

				xint = GetServerCertStoreType();
				switch (xint)
				{

					case 0:
						returnValue = "USER";
						break;

					case 1:
						returnValue = "MACHINE";
						break;

					case 2:
						returnValue = "PFXFILE";
						break;

					case 3:
						returnValue = "PFXBLOB";
						break;

					case 4:
						returnValue = "JKSFILE";
						break;

					case 5:
						returnValue = "JKSBLOB";
						break;

					case 6:
						returnValue = "PEMKEY_FILE";
						break;

					case 7:
						returnValue = "PEMKEY_BLOB";
						break;

					case 8:
						returnValue = "PUBLIC_KEY_FILE";
						break;

					case 9:
						returnValue = "PUBLIC_KEY_BLOB";
						break;

					case 10:
						returnValue = "SSHPUBLIC_KEY_BLOB";
						break;

					case 11:
						returnValue = "P7BFILE";
						break;

					case 12:
						returnValue = "P7BBLOB";
						break;

					case 13:
						returnValue = "SSHPUBLIC_KEY_FILE";
						break;

					case 14:
						returnValue = "PPKFILE";
						break;

					case 15:
						returnValue = "PPKBLOB";
						break;

					case 16:
						returnValue = "XMLFILE";
						break;

					case 17:
						returnValue = "XMLBLOB";
						break;
					default:
						throw new OpmlException("The Enum value '" + xint + "' is invalid.");

				}

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return returnValue;
		}

		public void SetServerCertStoreType(int val)
		{
			try
			{
				client.GetCachedSslCertificate().a(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetServerCertStoreTypeName(string val)
		{
			try
			{

				if (val == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (unauth_rst.NormalizeName<string>(val, 415, 457))
				{

					case "USER":
						this.SetServerCertStoreType(0);
						break;

					case "MACHINE":
						this.SetServerCertStoreType(1);
						break;

					case "PFXFILE":
						this.SetServerCertStoreType(2);
						break;

					case "PFXBLOB":
						this.SetServerCertStoreType(3);
						break;

					case "JKSFILE":
						this.SetServerCertStoreType(4);
						break;

					case "JKSBLOB":
						this.SetServerCertStoreType(5);
						break;

					case "PEMKEY_FILE":
						this.SetServerCertStoreType(6);
						break;

					case "PEMKEY_BLOB":
						this.SetServerCertStoreType(7);
						break;

					case "PUBLIC_KEY_FILE":
						this.SetServerCertStoreType(8);
						break;

					case "PUBLIC_KEY_BLOB":
						this.SetServerCertStoreType(9);
						break;

					case "SSHPUBLIC_KEY_BLOB":
						this.SetServerCertStoreType(10);
						break;

					case "P7BFILE":
						this.SetServerCertStoreType(11);
						break;

					case "P7BBLOB":
						this.SetServerCertStoreType(12);
						break;

					case "SSHPUBLIC_KEY_FILE":
						this.SetServerCertStoreType(13);
						break;

					case "PPKFILE":
						this.SetServerCertStoreType(14);
						break;

					case "PPKBLOB":
						this.SetServerCertStoreType(15);
						break;

					case "XMLFILE":
						this.SetServerCertStoreType(16);
						break;

					case "XMLBLOB":
						this.SetServerCertStoreType(17);
						break;

					default:
						throw new OpmlException("The Enum string value '" + val + "' is invalid.");

				}


			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetServerCertSubject()
		{
			return client.GetCachedSslCertificate().Wx();
		}

		public void SetServerCertSubject(string val)
		{
			try
			{
				client.GetCachedSslCertificate().Y(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetServerCertSubjectAltNames()
		{
			return client.GetCachedSslCertificate().WT();
		}

		public string GetServerCertThumbprintMd5()
		{
			return client.GetCachedSslCertificate().TE();
		}

		public string GetServerCertThumbprintSha1()
		{
			return client.GetCachedSslCertificate().TD();
		}

		public string GetServerCertThumbprintSha256()
		{
			return client.GetCachedSslCertificate().To();
		}

		public string GetServerCertUsage()
		{
			return client.GetCachedSslCertificate().Tr();
		}

		public void SetServerCertUsage(string val)
		{
			try
			{
				client.GetCachedSslCertificate().o(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetServerCertUsageFlags()
		{
			return client.GetCachedSslCertificate().TH();
		}

		public void SetServerCertUsageFlags(int val)
		{
			try
			{
				client.GetCachedSslCertificate().P(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetServerCertVersion()
		{
			return client.GetCachedSslCertificate().Tu();
		}

		public int GetSslStartMode()
		{

			return client.GetConnectionMode();

		}

		public string GetSslStartModeName()
		{

			string returnValue = Convert.ToString(null);
			int xint = Convert.ToInt32(0);
			try
			{

				xint = GetSslStartMode();
				switch (xint)
				{

					case 0:
						returnValue = "AUTOMATIC";
						break;

					case 1:
						returnValue = "IMPLICIT";
						break;

					case 2:
						returnValue = "EXPLICIT";
						break;

					case 3:
						returnValue = "NONE";
						break;
					default:
						throw new OpmlException("The Enum value '" + xint + "' is invalid.");

				}

			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return returnValue;
		}

		public void SetSslStartMode(int val)
		{
			try
			{
				client.SetConnectionMode(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SetSslStartModeName(string val)
		{
			try
			{

				if (val == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (unauth_rst.NormalizeName<string>(val, 886, 800))
				{

					case "AUTOMATIC":
						SetSslStartMode(0);
						break;

					case "IMPLICIT":
						SetSslStartMode(1);
						break;

					case "EXPLICIT":
						SetSslStartMode(2);
						break;

					case "NONE":
						SetSslStartMode(3);
						break;

					default:
						throw new OpmlException("The Enum string value '" + val + "' is invalid.");

				}


			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetSystemType()
		{

			return client.Bd();

		}

		public void SetSystemType(string val)
		{
			try
			{
				client.HO(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public int GetTimeout()
		{

			return ((ScriptSession)client).IsRunningOnMono();

		}

		public void SetTimeout(int val)
		{
			try
			{
				client.SetTimeoutValue(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string GetUserId()
		{

			return client.B();

		}

		public void SetUserId(string val)
		{
			try
			{
				client.O(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void AddTypedRecipient(int alertServiceIndex, string val)
		{
			try
			{
				client.T(alertServiceIndex, val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void CancelMessage(string val)
		{
			try
			{
				client.cg(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void SendEnquireLink()
		{
			try
			{
				client.Lx();
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void QueryMessageStatus(string val)
		{
			try
			{
				client.cO(val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public string Config(string value)
		{

			object retVal = null;
			try
			{

				retVal = client.QueryProperty(value);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return retVal as string;

		}

		public void Connect(string key, string value)
		{
			try
			{
				client.B(key, value);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void Disconnect()
		{
			try
			{
				client.LB();
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void DoEvents()
		{
			try
			{
				client.WaitBriefly();
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void Interrupt()
		{
			try
			{
				client.Interrupt();
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void ReplaceMessage(string key, string value)
		{
			try
			{
				client.C(key, value);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public void Reset()
		{
			try
			{
				client.ResetState();
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

		}

		public byte[] SendCommand(int logIndexCode, byte[] val)
		{

			object retVal = null;
			try
			{

				retVal = client.L(logIndexCode, val);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return retVal as byte[];

		}

		public string SendData(byte[] value)
		{

			object retVal = null;
			try
			{

				retVal = client.cK(value);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return retVal as string;

		}

		public string SendMessage(string value)
		{

			object retVal = null;
			try
			{

				retVal = client.HM(value);
			}
			catch (OpmlException ex)
			{

				throw new AgentWrapperException(ex);
			}

			return retVal as string;

		}

		public virtual void WriteQueryTag(int connId, string val)
		{
			if (sinkHolder.Value != null)
			{
				sinkHolder.Value.OnStatusChanged(connId, val);
			}

		}

		public virtual void WriteQueryNamed(string key, int oid, string val)
		{
			if (sinkHolder.Value != null)
			{
				sinkHolder.Value.OnErrorReported(key, oid, val);
			}

		}

		public virtual void WriteQueryKey(int connId, string val)
		{
			if (sinkHolder.Value != null)
			{
				sinkHolder.Value.OnWarningRaised(connId, val);
			}

		}

		public virtual void WriteQueryValue(int connId, string val)
		{
			if (sinkHolder.Value != null)
			{
				sinkHolder.Value.OnInfoReported(connId, val);
			}

		}

		public virtual void WriteQueryRecord(string bootstrapHost, string username, string password, string filters, int pageSize, int connectionTimeout, int timeout, string serviceIdentity, int[] encryptedFields)
		{
			if (sinkHolder.Value != null)
			{
				sinkHolder.Value.OnSessionStarted(bootstrapHost, username, password, filters, pageSize, connectionTimeout, timeout, serviceIdentity, encryptedFields);
			}

		}

		public virtual void WriteQuerySpan(string command, int affectedRows, int id, string message)
		{
			if (sinkHolder.Value != null)
			{
				sinkHolder.Value.OnRequestCompleted(command, affectedRows, id, message);
			}

		}

		public virtual void WriteQueryBlock(int connId, byte[] message, int respLength, int type, string name, string command, int oid)
		{
			if (sinkHolder.Value != null)
			{
				sinkHolder.Value.OnDataReceived(connId, message, respLength, type, name, command, oid);
			}

		}

		public virtual void FlushQuery()
		{
			if (sinkHolder.Value != null)
			{
				sinkHolder.Value.OnReset();
			}

		}

		public virtual void WriteBaseBinary(byte[] data, string username, string password, string locale, bool[] cancel)
		{
			if (sinkHolder.Value != null)
			{
				sinkHolder.Value.OnFileReceived(data, username, password, locale, cancel);
			}

		}

		public virtual void WriteBase(string message)
		{
			if (sinkHolder.Value != null)
			{
				sinkHolder.Value.OnMessageReceived(message);
			}

		}
	}

}

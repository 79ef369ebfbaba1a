using System;
using System.Reflection;

namespace APIServerAPI
{
	class ConfigurableServerConnection : APIServerAPI.ServerEventSink, IDisposable
	{
		private APIServerAPI.ConfigurableServerConnectionAPI m_pSC;
		private ListenerReference m_thisLocal;
		
		public ConfigurableServerConnection() : this(null)
		{
		}
		
		public ConfigurableServerConnection(APIServerAPI.IAPIServerListener pTarget)
		{
			m_thisLocal = new ListenerReference();
			m_pSC = null;

			m_thisLocal.Target = pTarget;

			try
			{
				m_pSC = new APIServerAPI.ConfigurableServerConnectionAPI(this, this);
			}
			catch (ServerErrorException)
			{
			}
		}//End Constructor

		public void Dispose()
		{
			if ((m_pSC != null))
			{
				m_pSC.Dispose();
				m_pSC = null;
			}
		}//End Sub Dispose

		public void SetListener(APIServerAPI.IAPIServerListener pTarget)
		{
			m_thisLocal.Target = pTarget;
		}

		public void ServerConnect()
		{
			try
			{
				m_pSC.ServerConnect((APIServerAPI.ConnectionString)null);
			}
			catch (ServerErrorException ex)
			{
				throw new APIServerAPI.ServerFaultException(ex);
			}
		}//End Sub ServerConnect

		public void ServerConnect(string pszConnectString)
		{
			try
			{
				m_pSC.ServerConnect(new APIServerAPI.ConnectionString(pszConnectString));
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub ServerConnect

		public void ServerConnect(byte[] pbyConnectImage)
		{
			try
			{
				m_pSC.ServerConnect(new APIServerAPI.ConnectionString(pbyConnectImage != null ? ((byte[])((System.Array)pbyConnectImage).Clone()) : null));
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub ServerConnect

		public void ServerConnect(string pszPropertyName, string pszPropertyValue)
		{
			try
			{
				m_pSC.ServerConnect(new APIServerAPI.ConnectionString(pszPropertyName, pszPropertyValue));
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub ServerConnect

		public void ServerConnect(string pszClientClassName, string pszClientClassVersion, string pszPropertyName, string pszPropertyValue)
		{
			try
			{
				m_pSC.ServerConnect(new APIServerAPI.ConnectionString(pszClientClassName, pszClientClassVersion, pszPropertyName, pszPropertyValue));
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub ServerConnect

		public void ServerConnect(byte[] pbyConnectImage, string pszPropertyName)
		{
			try
			{
				m_pSC.ServerConnect(new APIServerAPI.ConnectionString(pbyConnectImage != null ? ((byte[])((System.Array)pbyConnectImage).Clone()) : null, pszPropertyName));

			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub ServerConnect

		public string GetServerName()
		{
			IComparable<string> pszResults = m_pSC.GetSettings().GetServerName();
			return (string)pszResults;
		}//End Function GetServerName

		public byte[] GetFullConnectString()
		{
			object pbyResults = m_pSC.GetSettings().GetFullConnectString();
			return (byte[])pbyResults;
		}//End Function GetFullConnectString

		public void SetFullConnectString(byte[] pbyConnectString)
		{
			try
			{
				m_pSC.GetSettings().SetFullConnectString((pbyConnectString != null) ? ((byte[])((System.Array)pbyConnectString).Clone()) : null);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetFullConnectString

		public void SetFullConnectString(byte[] pbyConnectString, int nOffset, int nLength)
		{
			try
			{
				m_pSC.GetSettings().SetFullConnectString(ByteArrayHelper.Copy(pbyConnectString, nOffset, nLength));
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetFullConnectString

		public void SetFullConnectString(string pszFullConnectString)
		{
			try
			{
				m_pSC.GetSettings().SetFullConnectString(ByteArrayHelper.FromString(pszFullConnectString));
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetFullConnectString

		public string GetServerLocation()
		{
			IEquatable<string> res = m_pSC.GetSettings().GetServerLocation();
			return res as string;
		}//End Function GetServerLocation

		public string GetServerVersion()
		{
			IEquatable<string> pszResults = m_pSC.GetSettings().GetServerVersion();
			return pszResults as string;
		}//End Function GetServerVersion

		public string GetProductName()
		{
			object pszResults = m_pSC.GetSettings().GetProductName();
			return pszResults as string;
		}//End Function GetProductName

		public string GetServerUrl()
		{
			IEquatable<string> pszResults = m_pSC.GetSettings().GetServerUrl();
			return pszResults as string;
		}//End Function GetServerUrl

		public string GetLicenseString()
		{
			string pszResults = m_pSC.GetSettings().GetLicenseString();
			return pszResults;
		}//End Function GetLicenseString

		public void SetServerLocation(string pszServerLocation)
		{
			try
			{
				m_pSC.GetSettings().SetServerLocation(pszServerLocation);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetServerLocation

		public string GetDataDirectory()
		{
			string pszResults = m_pSC.GetSettings().GetDataDirectory();
			return pszResults;
		}//End Function GetDataDirectory

		public string GetLogDirectory()
		{
			string pszResults = m_pSC.GetSettings().GetLogDirectory();
			return pszResults;
		}//End Function GetLogDirectory

		public int GetServerAPIVersion()
		{
			int pnResults = m_pSC.GetSettings().GetApiVersion();
			return pnResults;
		}//End Function GetServerAPIVersion

		public bool IsSslEnabled()
		{
			bool pbResults = m_pSC.GetSettings().IsSslEnabled();
			return pbResults;
		}//End Function IsSslEnabled

		public string GetSslCertificate()
		{
			IComparable pszResults = m_pSC.GetSettings().GetSslCertificate();
			return pszResults as string;
		}//End Function GetSslCertificate

		public bool IsLoggingEnabled()
		{
			bool pbResults = m_pSC.GetSettings().IsLoggingEnabled();
			return pbResults;
		}//End Function IsLoggingEnabled

		public string GetLogLevel()
		{
			IComparable<string> pszResults = m_pSC.GetSettings().GetLogLevel();
			return pszResults as string;
		}//End Function GetLogLevel

		public int GetPort()
		{
			int pnResults = m_pSC.GetSettings().GetPort();
			return pnResults;
		}//End Function GetPort

		public string GetHostName()
		{
			string pszResults = m_pSC.GetSettings().GetHostName();
			return pszResults;
		}//End Function GetHostName

		public void SetHostName(string pszHostName)
		{
			try
			{
				m_pSC.GetSettings().SetHostName(pszHostName);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetHostName

		public string GetStatus()
		{
			string pszResults = m_pSC.GetStatus();
			return pszResults;
		}//End Function GetStatus

		public void SetDataDirectory(string pszDirectory)
		{
			try
			{
				m_pSC.SetDataDirectory(pszDirectory);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetDataDirectory

		public void SetLogDirectory(string pszDirectory)
		{
			try
			{
				m_pSC.SetLogDirectory(pszDirectory);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetLogDirectory

		public void SetPort(int nPort)
		{
			try
			{
				m_pSC.SetPort(nPort);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetPort

		public void SetSslCertificate(string pszCertificate)
		{
			try
			{
				m_pSC.SetSslCertificate(pszCertificate);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetSslCertificate

		public string GetProperty(string pszPropertyName)
		{
			string pszResults;
			try
			{
				pszResults = m_pSC.GetProperty(pszPropertyName);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
			return pszResults;
		}//End Function GetProperty

		public void SetProperty(string pszPropertyName, string pszPropertyValue)
		{
			try
			{
				m_pSC.SetProperty(pszPropertyName, pszPropertyValue);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetProperty

		public void RemoveProperty(string pszPropertyName)
		{
			try
			{
				m_pSC.RemoveProperty(pszPropertyName);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub RemoveProperty

		public void SetOption(string pszName, bool pbValue)
		{
			try
			{
				m_pSC.SetOption(pszName, pbValue);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetOption

		public void SetFlag(string pszName, bool pbValue)
		{
			try
			{
				m_pSC.SetFlag(pszName, pbValue);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetFlag

		public void SetCredential(string pszUser, string pszValue)
		{
			try
			{
				m_pSC.SetCredential(pszUser, pszValue);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetCredential

		public void ImportCertificate(byte[] pbyCertificate, string pszPassword)
		{
			try
			{
				m_pSC.ImportCertificate(pbyCertificate, pszPassword);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub ImportCertificate

		public string ExportSettings()
		{
			string pszResults;
			try
			{
				pszResults = m_pSC.ExportSettings();
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
			return pszResults;
		}//End Function ExportSettings

		public string GetConfigurationPath()
		{
			string pszResults;
			try
			{
				pszResults = m_pSC.GetConfigurationPath();
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
			return pszResults;
		}//End Function GetConfigurationPath

		public string GetLogFile()
		{
			string pszResults;
			try
			{
				pszResults = m_pSC.GetLogFile();
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
			return pszResults;
		}//End Function GetLogFile

		public void ImportSettings(string pszSettings)
		{
			try
			{
				m_pSC.ImportSettings(pszSettings);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub ImportSettings

		public void ResetSettings()
		{
			try
			{
				m_pSC.ResetSettings();
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub ResetSettings

		public string GetSetting(string pszName)
		{
			string pszResults;
			try
			{
				pszResults = m_pSC.GetSetting(pszName);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
			return pszResults;
		}//End Function GetSetting

		public void DeleteSetting(string pszName)
		{
			try
			{
				m_pSC.DeleteSetting(pszName);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub DeleteSetting

		public void SetSetting(string pszName, string pszValue)
		{
			try
			{
				m_pSC.SetSetting(pszName, pszValue);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Sub SetSetting

		public bool HasSetting(string pszName)
		{
			try
			{
				return m_pSC.HasSetting(pszName);
			}
			catch (ServerErrorException eX)
			{
				throw new APIServerAPI.ServerFaultException(eX);
			}
		}//End Function HasSetting

		public virtual void OnLogMessage(int nType, string pszMessage)
		{
			if (m_thisLocal.Target != null)
			{
				m_thisLocal.Target.OnLogMessage(nType, pszMessage);
			}
		}//End Sub OnLogMessage

		public virtual void onRestrictedFolderMap(string pszPlaceholder, string pszFolder, string pszLocalPath, bool pbMapSubObjects, string pszSSLCert, int pnBandwidthThreshold)
		{
			if (m_thisLocal.Target != null)
			{
				m_thisLocal.Target.onRestrictedFolderMap(pszPlaceholder, pszFolder, pszLocalPath, pbMapSubObjects, pszSSLCert, pnBandwidthThreshold);
			}
		}//End Sub onRestrictedFolderMap

		public virtual void onAllowedFolderMap(string pszURI, string pszLocalPath, string[] arPlaceholders)
		{
			if (m_thisLocal.Target != null)
			{
				m_thisLocal.Target.onAllowedFolderMap(pszURI, pszLocalPath, arPlaceholders);
			}
		}//End Sub onAllowedFolderMap

		public virtual void onPreferredPeerServer(string pszPeerName, string pszType, string pszAddress, string pszUser, string pszConnectString, string pszDescription, int nPort, int nFlags)
		{
			if (m_thisLocal.Target != null)
			{
				m_thisLocal.Target.onPreferredPeerServer(pszPeerName, pszType, pszAddress, pszUser, pszConnectString, pszDescription, nPort, nFlags);
			}
		}//End Sub onPreferredPeerServer

		public virtual void onBlockedIPAddr(string pszIPAddr)
		{
			if (m_thisLocal.Target != null)
			{
				m_thisLocal.Target.onBlockedIPAddr(pszIPAddr);
			}
		}//End Sub onBlockedIPAddr

		public virtual void onAccessEntry(string pszName, string pszResource, string pszUser, int nStatus, int nDuration, string pszAddress, string pszAgent, string pszMessage, bool pbError)
		{
			if (m_thisLocal.Target != null)
			{
				m_thisLocal.Target.onAccessEntry(pszName, pszResource, pszUser, nStatus, nDuration, pszAddress, pszAgent, pszMessage, pbError);
			}
		}//End Sub onAccessEntry

		internal sealed class PendingRequest
		{
			internal string Name;
			internal RequestState State;

			internal PendingRequest()
			{
			}
		}//End Class PendingRequest
	}//End Class ConfigurableServerConnection
}//End Namespace APIServerAPI

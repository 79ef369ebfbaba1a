namespace APIServerAPI
{
	internal abstract class ServerSynchronous : APIServerAPI.ServerBase
	{
		public virtual void OnLogMessage(int nType, string pszMessage)
		{
		}//End Sub OnLogMessage

		public virtual void onAllowedFolderMap(string pszURI, string pszLocalPath, string[] arPlaceholders)
		{
		}//End Sub onAllowedFolderMap

		public virtual void onIPAddrRange(long lAddress, int nStartBits, int nEndBits, bool[] arBits)
		{
		}//End Sub onIPAddrRange

		public virtual void onAllowedFolderMap(string pszURI, string pszLocalPath)
		{
		}//End Sub onAllowedFolderMap

		public virtual void onPreferredPeerServerAdded(string pszPeerName, string pszConnectString, string pszOptions)
		{
		}//End Sub onPreferredPeerServerAdded

		public virtual void onBlockedIPAddr(string pszIPAddr)
		{
		}//End Sub onBlockedIPAddr

		public virtual void onServerStatus(string pszStatus, int nCode)
		{
		}//End Sub onServerStatus

		protected ServerSynchronous()
		{
		}//End Constructor
	}//End Class ServerSynchronous
}//End Namespace APIServerAPI

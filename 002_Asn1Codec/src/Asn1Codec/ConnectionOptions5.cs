/*
 * Plain settings bag for one connection. Host, credentials, catalog, database, URL parts, realm,
 * domain and label start null, ConnectionId starts at -1 and TimeoutSeconds at 60. Off, Read and
 * Write are static mode values 0, 1 and 2.
 */
using System.IO ;
using System.Web ;
using MelmeTro ;

namespace Asn1Codec
{
	public class ConnectionOptions5
	{
		public int ConnectionId = -1;
		public string Host = null ;
		public string UserName = null ;
		public string Catalog = null ;
		public string Password = null ;
		public string Database = null ;
		public string Url = null ;
		public int TimeoutSeconds = 60 ;
		public string Scheme = null ;
		public string Token = null ;
		public string Path = null ;
		public string Query = null ;
		public string Fragment = null ;
		public string Realm = null ;
		public string Domain = null ;
		public string Label = null ;

		//-----------------------------------------------------
		public static int Off = 0 ;
		public static int Read = 1 ;
		public static int Write = 2 ;
	}
}

using System.Data.Common;
using EvdeFen.Sql;

namespace Asn1Codec
{
	internal sealed class ConnectionSettings7
	{

		public int SocketHandle = -1;

		public string UserName = null;

		public string ContentType = null;

		public string Host = null;

		public string Password = null;

		public string Domain = null;

		public string ProxyServer = null;

		public int TimeoutSeconds = 60;

		public string CustomHeader = null;

		public int RetryCount = 0;

		public string Url = null;

		public string Referer = null;

		public int ProxyPort = -1;

		public int LocalPort = -1;

		public bool UseSsl = false;

		public const int ModeRead = 0;

		public const int ModeWrite = 1;

		public const int ModeCreate = 4;

		public const int AccessRead = 0;

		public const int AccessWrite = 1;

		public const int AccessReadWrite = 2;

		public const int AccessAppend = 3;
	}
}

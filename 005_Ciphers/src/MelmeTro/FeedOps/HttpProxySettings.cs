using System.Security.Cryptography;

namespace MelmeTro.FeedOps
{
	/// <summary>
	/// To hang on to exsiting httpproxy settings to be overwritten in feed:get.
	/// </summary>
	public class HttpProxySettings
	{
		 public string server;
		 public string port;
		 public string user;
		 public string password;
		 public string type;
		 public string auto;
		 public string auth;
		 public string ssl;

		/// <summary>
		/// Nested state type not referenced by the operations in this file.
		/// </summary>
		internal sealed class CryptoState
		{
			internal ICryptoTransform transform;
			internal int offset;
		}
	}
}

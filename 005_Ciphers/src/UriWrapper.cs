/*
 * Wraps a System.Uri parsed once in the constructor and exposes its parts through small accessors
 * that mostly forward to helper methods. A string that is not an absolute URI makes the
 * constructor throw UriFormatException. GetDefaultPort maps a scheme to its usual port. The two
 * static generic helpers just read a socket's remote end point or set a DbParameter's
 * SourceVersion.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Net;
using System.Net.Sockets;

namespace Ciphers
{
	internal class UriWrapper
	{
		private Uri uri;

		public UriWrapper(string uri)
		{
			this.uri = new Uri(uri);
		}

		public string ToAbsoluteString()
		{
			return uri.AbsoluteUri;
		}

		public string Host()
		{
			object value = ConfigKeys.GetUriPart(uri, 588, 623);
			return (string)value;
		}

		public string Authority()
		{
			return ConfigKeys.GetUriPart(uri, 30, 59);
		}

		public int Port()
		{
			return UriPortEncoder.GetUriPort(uri, 'ì', 249);
		}

		/// <summary>
		/// http gives 80, https 443, ftp 21 and ssh 22; any other scheme gives -1.
		/// </summary>
		private int GetDefaultPort()
		{
			string scheme = Scheme();
			if (ObjectStack.AreStringsEqual(scheme, "http", 624, 526))
			{
				return 80;
			}
			else if (ObjectStack.AreStringsEqual(scheme, "https", 1022, 896))
			{
				return 443;
			}
			else if (ObjectStack.AreStringsEqual(scheme, "ftp", 495, 401))
			{
				return 21;
			}
			else if (ObjectStack.AreStringsEqual(scheme, "ssh", 513, 639))
			{
				return 22;
			}
			return -1;
		}

		public string Scheme()
		{
			return (string)RenderKeyword.GetUriScheme(uri, 55, 'd');
		}

		public bool IsAbsolute()
		{
			return JsonWriter.IsDefaultPortValue(uri, 493, 471);
		}

		internal static EndPoint GetRemoteEndPoint<T0>(T0 socket, int code, short marker) where T0 : Socket
		{
			return socket.RemoteEndPoint;
		}

		internal static void SetSourceVersion<T0>(T0 parameter, DataRowVersion version, short code, short marker) where T0 : DbParameter
		{
			parameter.SourceVersion = version;
		}
	}
}

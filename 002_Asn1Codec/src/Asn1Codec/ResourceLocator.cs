/*
 * Holds the parts of a resource address. The host, fragment and password go in the inherited
 * KeyBase fields x, c and I; the path, scheme and secure flag are its own fields; and the query
 * sits inside a FtpSession.ScratchHolder. The six-argument constructor passes false for secure.
 * The parameterless constructor sets every part to empty and secure to false.
 */
using System;
using System.Threading;

namespace Asn1Codec
{
	internal sealed class ResourceLocator : KeyBase
	{
		private FtpSession.ScratchHolder queryHolder = new FtpSession.ScratchHolder();

		private string path;

		private string scheme;

		private bool secure;

		public ResourceLocator(string scheme, string fragment, string host, string path, string query, string password, bool secure)
		{
			base.x = host;
			this.path = path;
			this.queryHolder.Payload = query;
			base.c = fragment;
			base.I = password;
			this.scheme = scheme;
			this.secure = secure;
		}

		public ResourceLocator(string scheme, string fragment, string host, string path, string query, string password) : this(scheme, fragment, host, path, query, password, false)
		{
		}

		public ResourceLocator()
		{
			base.x = "";
			this.path = "";
			this.queryHolder.Payload = "";
			base.c = "";
			base.I = "";
			this.scheme = "";
			this.secure = false;
		}

		public string GetHost()
		{
			return base.x;
		}

		public string GetPath()
		{
			return this.path;
		}

		public string GetQuery()
		{
			return this.queryHolder.Payload;
		}

		public string GetFragment()
		{
			return base.c;
		}

		public string GetPassword()
		{
			return base.I;
		}

		public string GetScheme()
		{
			return this.scheme;
		}

		public bool IsSecure()
		{
			return this.secure;
		}

		public override object Clone()
		{
			// Unlike DavProperty.Clone, this does not replace the query holder, so a clone and its
			// source share one ScratchHolder.
			return base.MemberwiseClone();
		}

		internal static string ExtractScheme<T0>(T0 builder, int firstKey, char secondKey) where T0 : UriBuilder
		{
			object result = null;
			// Scheme is read only when the keys XOR to 77; otherwise null is returned.
			if ((firstKey ^ secondKey) - 77 == 0)
			{
				result = builder.Scheme;
			}
			return result as string;
		}

		internal sealed class CallbackState
		{
			internal byte Mode;

			internal bool IsReady;

			internal int Retries;

			internal WaitCallback Callback;

			internal bool IsCompleted;
		}
	}
}

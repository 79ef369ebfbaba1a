/*
 * Parses a URL once with System.Uri and answers questions about its path, scheme and port. A
 * malformed or relative URL throws in the constructor.
 */
using System;

namespace kwo170n
{
	internal class UrlInfo
	{
		public UrlInfo(string url)
		{
			this.data.parsedUri = new Uri(url);
		}

		public string GetAbsolutePath()
		{
			return this.data.parsedUri.AbsolutePath;
		}

		public string GetAbsoluteUri()
		{
			return this.data.parsedUri.AbsoluteUri;
		}

		public string GetLocalPath()
		{
			return this.data.parsedUri.LocalPath;
		}

		public int GetPort()
		{
			return this.data.parsedUri.Port;
		}

		/// <summary>
		/// Maps the scheme, ignoring case, to 80, 443, 21 or 22, and returns -1 for any other
		/// scheme.
		/// </summary>
		private int GetDefaultPort()
		{
			string scheme = this.GetScheme();
			int num = -1;
			if (string.Compare(scheme, "http", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				num = 80;
			}
			else if (string.Compare(scheme, "https", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				num = 443;
			}
			else if (string.Compare(scheme, "ftp", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				num = 21;
			}
			else if (string.Compare(scheme, "ssh", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				num = 22;
			}
			return num;
		}

		public string GetScheme()
		{
			string result = this.data.parsedUri.Scheme;
			return result;
		}

		public bool IsDefaultPort()
		{
			return this.data.parsedUri.IsDefaultPort;
		}

		private RjM.T data;
	}
}

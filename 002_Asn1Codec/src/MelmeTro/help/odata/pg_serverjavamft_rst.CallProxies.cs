using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using MelmeTro;

namespace MelmeTro.help.odata
{
	internal sealed partial class pg_serverjavamft_rst
	{
		/// <summary>
		/// Both arguments are ignored, and every call returns a new SHA1 instance that the caller
		/// owns and must dispose.
		/// </summary>
		internal static System.Security.Cryptography.SHA1 CreateSha1(short key1, short key2) {
			return System.Security.Cryptography.SHA1.Create();
		}
	}
}

using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection.Emit;
using System.Resources;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;
using System;

namespace Ciphers
{
	internal static partial class NativeHelpers
	{
		internal static int QuerySecurityAttribute<T>(T handle, ref IntPtr attributes, int check, char key) where T : nsoftware.Sys.Internal.Public.SecHandle
		{
			// The call goes through only when key XOR check equals 4; any other pair returns check
			// itself unchanged, so a caller cannot tell that return from a real status code.
			int errorCode = (key ^ check) - 4;
			if (errorCode != 0)
				return check;
			return nsoftware.Sys.Internal.Public.SSLSockFilter.QueryContextAttributes(handle, ref attributes);
		}
		internal static string SliceString<T>(T text, int start, short check, short key) where T : class
		{
			// Slicing runs only when key XOR check equals 107; otherwise null comes back.
			int errorCode = (key ^ check) - 107;
			if (errorCode != 0)
				return null;
			// Substring throws if start is negative or past the end of text.
			return ((string)(object)text).Substring(start);
		}
	}
}

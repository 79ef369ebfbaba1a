using System;
using System.Net.Sockets;
using System.IO;

namespace Ciphers
{
	internal sealed partial class ResourcePath
	{
	internal static void SetCookieValue<T0, T1>(T0 cookie, T1 value, int key1, int key2) where T1 : class
	{
		((System.Web.HttpCookie)(object)cookie).Value = (string)(object)value;
	}
		internal static string ResolveIssuer(nint handle, int seed, char key)
	{
		return (object)nsoftware.Sys.Internal.Public.CertLib.GetIssuer(handle) as string;
	}
	/// <summary>
	/// A non-string argument becomes null, and long.TryParse then returns false.
	/// </summary>
	internal static bool TryParseLong<T0>(T0 text, ref long value, short seed, int key) where T0 : class
	{
		return long.TryParse(text as string, out value);
	}
}
}

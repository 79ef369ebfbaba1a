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
	}
}

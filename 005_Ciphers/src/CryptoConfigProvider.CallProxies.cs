using System.Collections;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Security;
using System.Web;
using System.Xml.XPath;
using System;

namespace Ciphers
{
	internal sealed partial class CryptoConfigProvider
	{
		internal static bool Signal<T0>(T0 handle, int key1, int key2) where T0 : System.Threading.EventWaitHandle
		{
			return handle.Set();
		}
	}
}

using MelmeTro;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.IO;
using System.Management;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Windows.Forms;
using System;

namespace Ciphers
{
	internal sealed partial class TeaBlockCipher
	{
		internal static object T<T0, T1>(T1 cache, T0 key, int key1, int key2) where T0 : class
		{
			return ((System.Web.Caching.Cache)(object)cache).Get((string)(object)key);
		}
	}
}

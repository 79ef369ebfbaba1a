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
			/// <summary>
		/// Writes the text only when key XOR check equals 87; otherwise does nothing.
		/// </summary>
		internal static void WriteText<T0, T1> (T1 writer, T0 text, char key, char check) where T0 : class where T1 : TextWriter
		{
			if (((key ^ check) - 87) != 0) {
				return;
			}
			writer.Write ((string)(object)text);
		}
}
}

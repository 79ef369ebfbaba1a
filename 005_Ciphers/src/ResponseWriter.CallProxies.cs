using System;
using System.IO;
using System.Net.Sockets;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class ResponseWriter
	{
		internal static bool IsWhiteSpaceChar(char c, int key1, int key2)
		{
			return char.IsWhiteSpace(c);
		}
	}
}

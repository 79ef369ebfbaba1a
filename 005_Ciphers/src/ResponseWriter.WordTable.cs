using System;
using System.IO;
using System.Net.Sockets;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class ResponseWriter
	{
		internal sealed class WordTable
		{
			internal uint[] Words;
		}
	}
}

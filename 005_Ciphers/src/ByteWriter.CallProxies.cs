using System.IO;
using System.Net;
using System.Security.Cryptography;
using System;

namespace Ciphers
{
	internal abstract partial class ByteWriter
	{
        internal static void H<T0>(T0 stream, byte value, int key1, int key2) where T0 : System.IO.Stream
        {
            stream.WriteByte(value);
        }
	}
}

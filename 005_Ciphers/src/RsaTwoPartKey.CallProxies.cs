using PacketBuffer = Asn1Codec.PacketBuffer;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
	internal sealed partial class RsaTwoPartKey
	{
    internal static string[] FindFiles(string path, string pattern, int key1, int key2)
    {
        return System.IO.Directory.GetFiles(path, pattern);
    }
	}
}

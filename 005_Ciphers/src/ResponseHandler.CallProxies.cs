using System;
using System.IO;
using System.Runtime.InteropServices;
using MelmeTro.FileOps;
using MelmeTro.BeldeVio;

namespace Ciphers
{
	internal sealed partial class ResponseHandler
	{
    [StructLayout(LayoutKind.Auto)]
    internal struct ResponseRecord {
      internal string Name;
      internal string Value, Label;
    }

    internal static long GetFileLength<T0>(T0 info, int key1, int key2)
    {
        return ((System.IO.FileInfo)(object)info).Length;
    }
	}
}

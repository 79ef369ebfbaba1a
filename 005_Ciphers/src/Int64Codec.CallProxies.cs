using Certificate = Asn1Codec.Certificate;
using PacketBuffer = Asn1Codec.PacketBuffer;
using System.Collections;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Security.Cryptography;
using System;

namespace Ciphers
{
	internal sealed partial class Int64Codec
	{
		internal static int GetQueueCount<T>(T t, char c, char n) where T : Queue
		{
			return t.Count;
		}
	}
}

using System.Collections;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Security.Cryptography;
using System;

namespace Ciphers
{
	internal sealed partial class BufferedInt64Codec
	{
		internal static double ParseDouble<T>(T text, short c, char n) where T : class
		{
			return double.Parse((string)(object)text);
		}
	}
}

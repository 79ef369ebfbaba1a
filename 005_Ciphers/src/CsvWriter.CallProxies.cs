using MelmeTro;
using System;
using System.Collections;

namespace Ciphers {
    internal sealed partial class CsvWriter {
		internal static string TransformValue<T0>(T0 text, int key1, int key2) where T0 : class
		{
			return ((string)(object)text).ToLower();
		}
    }
}

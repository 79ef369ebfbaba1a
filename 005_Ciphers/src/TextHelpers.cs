/*
 * Static helpers each return a framework value (executing assembly, newline, full path, trimmed
 * text) only when the XOR of their two numeric arguments hits a fixed constant, and null
 * otherwise.
 */
using System;
using System.IO;
using System.Reflection;

namespace Ciphers
{
	internal sealed class TextHelpers
	{
		public bool IsLocked = false;

		public TextHelpers()
		{
		}

		internal static Assembly GetExecutingAssembly(short seed, short key)
		{
			if ((key ^ seed) - 19 != 0)
			{
				return null;
			}
			return Assembly.GetExecutingAssembly();
		}

		internal static string GetNewLine(char seed, short key)
		{
			if ((key ^ seed) - 64 != 0)
			{
				return null;
			}
			return Environment.NewLine;
		}

		internal static string GetFullName<T0>(T0 info, char seed, short key) where T0 : FileSystemInfo
		{
			if ((seed ^ key) - 55 != 0)
			{
				return null;
			}
			return info.FullName;
		}

		/// <summary>
		/// A difference of 0 trims the start and 1 trims the end. Any other difference returns
		/// null. text must be a string, or the cast throws.
		/// </summary>
		internal static string TrimText<T0>(T0 text, char[] trimChars, short seed, int key) where T0 : class
		{
			switch ((key ^ seed) - 82)
			{
			case 0:
				return ((string)(object)text).TrimStart(trimChars);
			case 1:
				return ((string)(object)text).TrimEnd(trimChars);
			default:
				return null;
			}
		}
	}
}

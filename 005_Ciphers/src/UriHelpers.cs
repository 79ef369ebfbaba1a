/*
 * Static string helpers, one that rewrites square brackets and one that returns a Uri's host.
 */
using MelmeTro;
using System;

namespace Ciphers
{
	internal sealed class UriHelpers
	{
		/// <summary>
		/// Scans adjacent character pairs: a doubled bracket becomes one bracket at the outer level
		/// and stays doubled when nested, and a lone bracket gets a backslash; e.g. a[[b]]c gives
		/// a[b]c and [x gives \[x, with depth counting open [[ pairs.
		/// </summary>
		internal static string EscapeBrackets(string value)
		{
			int index = 1;
			int depth = 0;
			string result = "";
			while (index < value.Length)
			{
				char previous = value[index - 1];
				char current = value[index];
				if (previous == '[')
				{
					if (current == '[')
					{
						result += '[';
						index++;
						if (depth++ != 0)
						{
							result += '[';
						}
					}
					else
					{
						result += "\\[";
					}
				}
				else if (previous == ']')
				{
					if (current == ']')
					{
						result += ']';
						index++;
						if (depth-- != 1)
						{
							result += ']';
						}
					}
					else
					{
						result += "\\]";
					}
				}
				else
				{
					result += previous;
				}
				index++;
			}
			// The last character is added as is only when the loop stops exactly on it; after a
			// pair at the end, index is past Length and nothing more is added, and empty input
			// returns empty.
			if (index == value.Length)
			{
				result += value[value.Length - 1];
			}
			return result;
		}

		internal static string GetHost<T0>(T0 uri, char seed1, char seed2) where T0 : Uri
		{
			return uri.Host;
		}
	}
}

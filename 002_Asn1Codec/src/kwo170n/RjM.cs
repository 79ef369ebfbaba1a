/*
 * Parses header text into an ObjectVector of RLj name/value entries, joining folded lines (a CRLF
 * followed by space or tab) and finding the name/value colon outside double quotes. An instance
 * keeps the raw text in data.x and the parsed list in data.y. Setting text with u does not
 * reparse, so D must follow before r, X or S see the new headers. The static helpers split a
 * single line, serialize a list back to text, look entries up by name and unfold text.
 */
namespace kwo170n;

using System;
using System.Runtime.InteropServices;

internal sealed class RjM
{
	private ajw data;

	private static bool IsSpaceOrTab(char character)
	{
		bool result = character == ' ' || character == '\t';
		return result;
	}

	internal RjM()
	{
		data = new ajw();
		data.x = string.Empty;
		data.y = new ObjectVector();
	}

	internal RjM(string text)
	{
		data = new ajw();
		data.x = string.Empty;
		data.y = new ObjectVector();
		u(text);
		D();
	}

	public void u(string text)
	{
		data.x = text;
	}

	public int r()
	{
		int count = data.y.v();
		return count;
	}

	public string X(int index)
	{
		string name = ((RLj)data.y.i(index)).T() as string;
		return name;
	}

	public string S(int index)
	{
		string value = ((RLj)data.y.i(index)).v() as string;
		return value;
	}

	public void D()
	{
		w(data.y, (string)data.x);
	}

	internal static string v(string header)
	{
		int index;
		string name;
		// Name is the text before the first colon, or the whole line when there is none. For
		// example, "Host: a" gives "Host". A folded continuation line has no name.
		if (header == null || header.Length == 0 || IsSpaceOrTab(header[0]))
		{
			name = string.Empty;
		}
		else
		{
			index = header.IndexOf(':');
			if (index == -1)
			{
				index = header.Length;
			}

			name = header.Substring(0, index);
		}

		return name;
	}

	internal static string g(string header)
	{
		int index;
		string value;
		if (header == null || header.Length == 0 || IsSpaceOrTab(header[0]))
		{
			// A null header gives an empty value; a folded line keeps its whole text.
			value = header == null ? string.Empty : header.Substring(0);
		}
		else
		{
			index = header.IndexOf(':');
			// Exactly one space after the colon is skipped. So "Host: a" and "Host:a" both give
			// "a", while "Host:  a" gives " a".
			if (index != -1 && index + 1 < header.Length && header[index + 1] == ' ')
			{
				value = header.Substring(index + 2);
			}
			else
			{
				index = header.IndexOf(':');
				if (index == -1)
				{
					value = string.Empty;
				}
				else
				{
					value = header.Substring(index + 1);
				}
			}
		}

		return value;
	}

	public static void w(ObjectVector headers, string text)
	{
		f(headers, text, null);
	}

	public static void f(ObjectVector headers, string text, string[] errors)
	{
		headers.Clear();
		if (text == null)
		{
			return;
		}

		int position;
		int lineEnd;
		int start;
		int index;
		bool inQuotes;
		char character;
		string line;
		string name;
		string value;
		position = 0;
		while (position < text.Length)
		{
			line = string.Empty;
			// Builds one logical line, keeping the inner CRLF. For example, "A: 1\r\n 2\r\nB: 3"
			// yields "A: 1\r\n 2" and then "B: 3".
			while (position < text.Length)
			{
				lineEnd = text.IndexOf("\r\n", position);
				if (lineEnd == -1)
				{
					start = position;
					position = text.Length;
					line = line + text.Substring(start);
					break;
				}

				line = line + text.Substring(position, lineEnd - position);
				position = lineEnd + 2;
				if (position == text.Length || !IsSpaceOrTab(text[position]))
				{
					break;
				}

				line = line + "\r\n";
			}

			// Empty logical lines, such as those from consecutive CRLFs, are skipped.
			if (line.Length == 0)
			{
				continue;
			}

			index = 0;
			inQuotes = false;
			// Quotes toggle a flag, so a colon inside "..." does not end the name. In "\"a:b\": c"
			// the name is "\"a:b\"".
			while (index < line.Length)
			{
				character = line[index];
				if (character == '"')
				{
					inQuotes = !inQuotes;
				}

				if (character == ':' && !inQuotes)
				{
					break;
				}

				index++;
			}

			// A line with no unquoted colon is dropped. The message goes to errors[0] only when an
			// array is supplied, overwriting any earlier message.
			if (index >= line.Length)
			{
				if (errors != null)
				{
					errors[0] = "Invalid header line '" + line + "'.";
				}
			}
			else
			{
				// index++ steps past the colon. Then leading spaces and tabs of the value are
				// skipped before trimming.
				name = line.Substring(0, index++).Trim();
				while (index < line.Length && IsSpaceOrTab(line[index]))
				{
					index++;
				}

				value = line.Substring(index).Trim();
				// A line starting with a colon has an empty name; its value goes to the header
				// returned by headers.g(), or, with no header yet, to a header of its own.
				if (name.Length == 0 && headers.v() > 0)
				{
					((RLj)headers.g()).Q(value);
				}
				else
				{
					headers.u(new RLj(name, value));
				}
			}
		}
	}

	/// <summary>
	/// Each entry becomes "Name: value\r\n". A nameless entry becomes " value\r\n", which f would
	/// read back as a folded continuation of the previous line.
	/// </summary>
	public static string w(ObjectVector headers)
	{
		string result = string.Empty;
		for (int index = 0; index < headers.v(); index++)
		{
			RLj header = (RLj)headers.i(index);
			if (header.T().Length > 0)
			{
				result = result + header.T() + ":";
			}

			result = result + " " + header.v() + "\r\n";
		}

		return result;
	}

	public static bool Q(ObjectVector headers, string name)
	{
		for (int index = 0; index < headers.v(); index++)
		{
			RLj header = (RLj)headers.i(index);
			if (header.w(name))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the first entry whose w(name) matches, or null for a null list or no match.
	/// </summary>
	public static RLj C(ObjectVector headers, string name)
	{
		if (headers != null)
		{
			for (int index = 0; index < headers.v(); index++)
			{
				RLj header = (RLj)headers.i(index);
				if (header.w(name))
				{
					return header;
				}
			}
		}

		return null;
	}

	public static string N(ObjectVector headers, string name)
	{
		// An absent header yields an empty string rather than null.
		object header = C(headers, name);
		object value;
		if (header as RLj != null)
		{
			value = (header as RLj).v();
		}
		else
		{
			value = string.Empty;
		}

		return value as string;
	}

	public static string Q(string text)
	{
		string result = string.Empty;
		int position = 0;
		int lineEnd;
		// Removes a CRLF only when a space or tab follows it, and drops a trailing CRLF. For
		// example, "a\r\n b\r\nc" becomes "a b\r\nc".
		while (position < text.Length)
		{
			lineEnd = text.IndexOf("\r\n", position);
			if (lineEnd < 0)
			{
				result = result + text.Substring(position);
				position = text.Length;
			}
			else
			{
				result = result + text.Substring(position, lineEnd - position);
				position = lineEnd + 2;
				if (position < text.Length && !IsSpaceOrTab(text[position]))
				{
					result = result + "\r\n";
				}
			}
		}

		return result;
	}

	[StructLayout(LayoutKind.Auto)]
	internal struct T
	{
		internal Uri parsedUri;
	}
}

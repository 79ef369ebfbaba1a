/*
 * Splits a segment-style path into steps and hands them out one at a time through NextSegment and
 * HasMore, which JsonXPathReader.ResolvePath passes to PathNode.Select; IsComplexPath decides
 * whether a path is in segment style at all.
 */
using System;
using SqlFunctions;
namespace SqlFunctions
{
	internal sealed class XPathSegments
	{
		public void LoadPath(string path)
		{
			segments = Split(path);
			index = 0;
		}

		public string NextSegment()
		{
			if (segments == null || !HasMore())
			{
				return null;
			}
			return (string)segments.f(index++);
		}

		public bool HasMore()
		{
			return segments != null && index < segments.C();
		}

		/// <summary>
		/// A leading "$" or a quoted bracket pair means segment style, and a leading "/" means
		/// slash style. Otherwise it depends on a dot followed by something other than '.' or '/':
		/// "a.b" is segment style, while "./x" and "a..b" are not.
		/// </summary>
		public static bool IsComplexPath(string path)
		{
			if (ByteUtils.wk(path))
			{
				return false;
			}
			if (path[0] == '$')
			{
				return true;
			}
			if (path[0] == '/')
			{
				return false;
			}
			if (path.IndexOf("['") >= 0 && path.IndexOf("']") > 0)
			{
				return true;
			}
			int dot = path.IndexOf('.');
			return dot > 0 && path.Length > dot + 1 && path[dot + 1] != '.' && path[dot + 1] != '/';
		}

		/// <summary>
		/// Dots and '[' end the pending step. A ']' after a quote takes the range from two past '['
		/// up to the quote, leaving out the brackets and quotes; any other ']' keeps the whole
		/// bracket. A second consecutive dot adds ".." as a step of its own.
		/// </summary>
		private static NodeList Split(string path)
		{
			NodeList result = new NodeList();
			int start = 0;
			int length = path.Length;
			char previous = '0';
			for (int index = 0; index < length; index++)
			{
				char ch = path[index];
				switch (ch)
				{
					case '.':
						if (previous == '.')
						{
							result.Add("..");
						}
						else if (index - start > 0)
						{
							result.Add(ByteUtils.B(path, start, index));
						}
						start = index + 1;
						break;
					case '[':
						if (index - start > 0)
						{
							result.Add(ByteUtils.B(path, start, index));
						}
						start = index;
						break;
					case ']':
						if (previous == '\'')
						{
							result.Add(ByteUtils.B(path, start + 2, index - 1));
						}
						else
						{
							result.Add(ByteUtils.B(path, start, index + 1));
						}
						start = index + 1;
						break;
				}
				previous = ch;
			}
			if (start < length)
			{
				result.Add(ByteUtils.V(path, start));
			}
			return result;
		}

		private NodeList segments = null;
		private int index = 0;
	}
}

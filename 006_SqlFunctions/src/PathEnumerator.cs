/*
 * Splits a path string into segments once per SetPath call, then hands them out in order through a
 * position cursor. Until SetPath runs, HasNext is false and NextSegment returns null.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
	internal sealed class PathEnumerator
	{
		public void SetPath(string path)
		{
			segments = SplitPath(path);
			this.position = 0;
		}

		public string NextSegment()
		{
			// Returns null once the segments run out; otherwise the position is post-incremented
			// so the next call moves on.
			return (!(segments != null) || !this.HasNext()) ? null : ((string)this.segments.PeekAt(this.position++));
		}

		public bool HasNext()
		{
			return segments != null && this.position < this.segments.GetCount();
		}

		private static ObjectList SplitPath(string path)
		{
			ObjectList list = new ObjectList();
			int start = 0;
			int length = path.Length;
			// '0' only means no previous character yet; it matches none of the cases.
			char previous = '0';
			if (length > 0)
			{
				for (int i = 0; i < length; i++)
				{
					char current = path[i];
					switch (current)
					{
					case '.':
						// A dot straight after another dot adds a ".." segment.
						if (previous == '.')
						{
							list.Add("..");
						}
						else if (i - start > 0)
						{
							list.Add(ByteConverter.o(path, start, i));
						}
						start = i + 1;
						break;
					case '[':
						if (i - start > 0)
						{
							list.Add(ByteConverter.o(path, start, i));
						}
						// Start stays on the '[' itself, so the bracket is passed on with the
						// segment.
						start = i;
						break;
					case '\\':
						break;
					case ']':
						// For a['b'], start is 1 and i is 6, so 3 and 5 are passed, dropping the
						// bracket and quote on each side.
						if (previous == '\'')
						{
							list.Add(ByteConverter.o(path, start + 2, i - 1));
						}
						else
						{
							list.Add(ByteConverter.o(path, start, i + 1));
						}
						start = i + 1;
						break;
					}
					previous = current;
				}
				// Picks up any text after the last separator.
				if (start < length)
				{
					list.Add(ByteConverter.V(path, start));
				}
			}
			return list;
		}

		private ObjectList segments = null;

		private int position = 0;
	}
}

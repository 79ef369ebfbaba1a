/*
 * Splits a path string into segments and hands them out one at a time. SetPath parses the string
 * with ParsePath into the list T and sets the read position f to 0. HasNext and Next then walk T,
 * and Next returns null once T is used up or before any path is set. IsValidPath is a separate
 * static check that the cursor itself does not call.
 */
using System.Collections;

namespace Ciphers
{
	internal sealed class PathCursor
	{
		private PathState state = new PathState();

		public void Reset()
		{
			ArrayListHelper.f<ArrayList>(this.state.T, 203, 192);
			PathCursor rv = this;
			int num = 0;
			rv.state.f = num;
		}

		public void SetPath(string path)
		{
			PathCursor rv = this;
			object obj = PathCursor.ParsePath(path);
			rv.state.T = (ObjectList)obj;
			PathCursor rv2 = this;
			int num = 0;
			rv2.state.f = num;
		}

		public string Next()
		{
			object obj;
			if (this.state.T == null || !this.HasNext())
			{
				obj = null;
			}
			else
			{
				ObjectList T = this.state.T;
				PathCursor rv = this;
				int f;
				int num = (f = this.state.f) + 1;
				rv.state.f = num;
				obj = T.Get(f);
			}
			return (string)obj;
		}

		public bool HasNext()
		{
			bool flag = this.state.T != null && this.state.f < this.state.T.GetCount();
			return flag;
		}

		public static bool IsValidPath(string path)
		{
			// Accepts a path that starts with '$' and rejects one that starts with '/'. Otherwise
			// it tests for the "['" and "']" markers, and finally accepts a dot found past index 0
			// that is followed by a character other than '.' or '/'.
			bool flag = Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(path);
			bool flag2;
			if (flag)
			{
				flag2 = false;
			}
			else
			{
				flag = KeyParser.GetCharAt<string>(path, 0, 944, 'ζ') == '$';
				if (flag)
				{
					flag2 = true;
				}
				else
				{
					flag = KeyParser.GetCharAt<string>(path, 0, 480, 'Ǧ') == '/';
					if (flag)
					{
						flag2 = false;
					}
					else
					{
						flag = CatchKeyword.CompareText<string, string>(path, "['", 342, 354) >= 0 && CatchKeyword.CompareText<string, string>(path, "']", 588, 632) > 0;
						if (flag)
						{
							flag2 = true;
						}
						else
						{
							int num = DotIndexFinder.f<string>(path, '.', 993, 903);
							flag = num > 0 && AtomFeedWriter3.GetStringLength<string>(path, '\u0097', 235) > num + 1 && KeyParser.GetCharAt<string>(path, num + 1, 726, 'ː') != '.' && path[num + 1] != '/';
							if (flag)
							{
								flag2 = true;
							}
							else
							{
								flag2 = false;
							}
						}
					}
				}
			}
			return flag2;
		}

		private static ObjectList ParsePath(string path)
		{
			object obj = new ObjectList();
			// num marks where the pending segment starts, and c holds the previous character. c
			// starts as '0', so the first character is never treated as following a '.' or a
			// quote.
			int num = 0;
			int num2 = AtomFeedWriter3.GetStringLength<string>(path, '̱', 845);
			bool flag = num2 <= 0;
			ArrayList arrayList;
			if (flag)
			{
				arrayList = (ObjectList)obj;
			}
			else
			{
				char c = '0';
				int num3 = 0;
				while (num3 < num2)
				{
					char c2 = KeyParser.GetCharAt<string>(path, num3, 596, 'ɒ');
					char c3 = c2;
					switch (c3)
					{
					// A second dot in a row emits "..", and otherwise any pending text is emitted.
					// Either way the next segment starts after the dot, so "a..b" gives "a", "..",
					// "b".
					case '.':
						flag = c == '.';
						if (flag)
						{
							FinallyElement.AppendItem<object, ArrayList>((ObjectList)obj, "..", 355, 'Ħ');
						}
						else
						{
							flag = num3 - num > 0;
							if (flag)
							{
								FinallyElement.AppendItem<object, ArrayList>(obj as ObjectList, Asn1Codec.PemEncodingHelper.SubstringRange(path, num, num3), 95, '\u001a');
							}
						}
						num = num3 + 1;
						break;
					case '[':
						flag = num3 - num > 0;
						if (flag)
						{
							FinallyElement.AppendItem<object, ArrayList>(obj as ObjectList, Asn1Codec.PemEncodingHelper.SubstringRange(path, num, num3), 509, 'Ƹ');
						}
						// The start stays on the '[', so the bracket belongs to the next segment.
						num = num3;
						break;
					case '\\':
						break;
					case ']':
						// After a quote, num + 2 skips the bracket and opening quote, and num3 - 1
						// stops before the closing quote, so ['book'] yields book. Other brackets,
						// such as [0], are kept whole.
						flag = c == '\'';
						if (flag)
						{
							FinallyElement.AppendItem<object, ArrayList>(obj as ObjectList, Asn1Codec.PemEncodingHelper.SubstringRange(path, num + 2, num3 - 1), 474, 'Ɵ');
						}
						else
						{
							FinallyElement.AppendItem<object, ArrayList>((ObjectList)obj, Asn1Codec.PemEncodingHelper.SubstringRange(path, num, num3 + 1), 361, 'Ĭ');
						}
						num = num3 + 1;
						break;
					}
					c = c2;
					num3++;
				}
				// Text after the last separator becomes the final segment.
				flag = num < num2;
				if (flag)
				{
					(obj as ObjectList).Add(Asn1Codec.PemEncodingHelper.SubstringFrom(path, num));
				}
				arrayList = obj as ObjectList;
			}
			return (ObjectList)arrayList;
		}
	
		/// <summary>The parts of the path (T) and the read position (f).</summary>
		private sealed class PathState
		{
			internal ObjectList T;
			internal int f;
		}
	}
}

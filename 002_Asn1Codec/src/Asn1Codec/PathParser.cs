/*
 * Splits a path such as a.b['c'] into segments and hands them out one at a time, with position
 * counting the segments already returned. NextSegment gives null until SetPath has been called.
 * IsValidPath is a separate static check of a path's outward form.
 */
namespace Asn1Codec {
    class PathParser
	{
		private EntryList segments;
		private ProviderLimits.ValueHolder position;

		public PathParser()
		{
			position = new ProviderLimits.ValueHolder();
			segments = null;
			position.Value = 0;
		}

		public void Reset()
		{
			TableInfoCollection.ClearList<System.Collections.ArrayList>(segments, 296, 271);
			position.Value = 0;
		}

		public void SetPath(string c)
		{
			segments = Split(c);
			position.Value = 0;
		}

		public string NextSegment()
		{
			// Returns null once the segments run out; otherwise returns the segment at position
			// and then advances it.
			return segments == null || !HasNext() ? (string)null : (string)segments.PeekItem(position.Value++);
		}

		public bool HasNext()
		{
			return segments != null && position.Value < segments.GetCount();
		}

        public static bool IsValidPath (string c) {
			if (BufferHelper.IsNullOrEmpty(c))
				return false;
			if (ColumnVisitor.ReadCharAt<string>(c, 0, 'î', '\u0081') == '$')
				return true;
			if (ColumnVisitor.ReadCharAt<string>(c, 0, 'ɯ', 'Ȁ') == '/')
				return false;
			if (StringIndexer.N<string, string>(c, "['", 787, 867) >= 0 && StringIndexer.N<string, string>(c, "']", 160, 208) > 0)
				return true;
			int n = ResponseState.FindCharIndex<string>(c, '.', '\u008F', '³');
			// Accepts a dot found after the first character that has at least one more character
			// after it, other than '.' or '/': "a.b" passes, while ".b" and "a./b" fail.
			return n > 0 && ValueHelper.MeasureStringLength<string>(c, 102, 115) > n + 1 && ColumnVisitor.ReadCharAt<string>(c, n + 1, 'ɛ', 'ȴ') != '.' && c[n + 1] != '/';
		}

        private static EntryList Split (string c) {
			EntryList e = new EntryList();
			int f = 0;
			int h = ValueHelper.MeasureStringLength<string>(c, 581, 592);
			// Holds the previous character; starting at '0' keeps a leading dot from being taken
			// as a double dot.
			char k = '0';
			if (h > 0) {
				for (int n = 0; n < h; n++) {
					char j = ColumnVisitor.ReadCharAt<string>(c, n, 'ƿ', 'ǐ');
					switch (j) {
					case '.':
						if (k == '.')
							EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(e, "..", 319, 'ĩ');
						else if (n - f > 0)
							EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(e, BufferHelper.o(c, f, n), 434, 'Ƥ');
						f = n + 1;
						break;
					case '[':
						if (n - f > 0)
							EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(e, BufferHelper.o(c, f, n), 500, 'Ǣ');
						// Unlike the '.' case, f stays on the '[' itself, so the bracket starts
						// the next segment.
						f = n;
						break;
					case ']':
						// If the character before ']' is a quote, the bounds become f+2 and n-1
						// instead of f and n+1.
						if (k == '\'')
							EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(e, BufferHelper.o(c, f + 2, n - 1), 690, 'ʤ');
						else
							EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(e, BufferHelper.o(c, f, n + 1), 171, '½');
						f = n + 1;
						break;
					}
					k = j;
				}
				// Any text after the last delimiter becomes the final segment.
				if (f < h)
					e.Add((object) BufferHelper.Substring2(c, f));
			}
			return e;
		}
	}
}

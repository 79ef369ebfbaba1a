/*
 * Holds the HPACK (RFC 7541) static header table as a list of name/value HeaderFields. Index 0 is
 * an empty placeholder, and indices 1 to 61 match the standard's numbering. The constructor
 * creates the list and then fills it, so lookups see the full table as soon as construction ends.
 * IndexOf finds an exact name-and-value entry and IndexOfName the first entry with a given name;
 * both skip the placeholder and return -1 when nothing matches.
 */
using System.Collections;
namespace kwo170n
{
	internal sealed class StaticHeaderTable
	{
		private Http2ConnectionState.k table;

		internal StaticHeaderTable()
		{
			this.table = new Http2ConnectionState.k();
			// The list must be assigned before Initialize runs, since every add writes into
			// table.e.
			this.table.e = new ObjectVector();
			this.Initialize();
		}

		public void Initialize()
		{
			RXH.a<ArrayList>(this.table.e, 529, 621);
			// This placeholder puts the first real entry at index 1, matching HPACK's 1-based
			// static indices. Lookups start at 1, so they never return it.
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("", ""), 110, 13);
			// An empty value here makes the entry useful mostly by name: IndexOf matches it only
			// when the searched value is also empty.
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":authority", ""), 105, 10);
			// Repeated names with different values, such as :method GET at 2 and POST at 3, let
			// IndexOf pick an exact pair, while IndexOfName returns the lower index.
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":method", "GET"), 316, 351);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":method", "POST"), 754, 657);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":path", "/"), 471, 436);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":path", "/index.html"), 663, 756);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":scheme", "http"), 1019, 920);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":scheme", "https"), 504, 411);
			// Status codes occupy 8 to 14 in the order 200, 204, 206, 304, 400, 404, 500, so
			// (":status", "404") is found at 13.
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":status", "200"), 368, 275);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":status", "204"), 739, 640);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":status", "206"), 480, 387);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":status", "304"), 344, 315);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":status", "400"), 818, 849);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":status", "404"), 912, 1011);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField(":status", "500"), 319, 348);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("accept-charset", ""), 680, 715);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("accept-encoding", "gzip, deflate"), 739, 640);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("accept-language", ""), 264, 363);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("accept-ranges", ""), 400, 499);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("accept", ""), 926, 1021);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("access-control-allow-origin", ""), 1017, 922);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("age", ""), 370, 273);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("allow", ""), 957, 990);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("authorization", ""), 318, 349);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("cache-control", ""), 594, 561);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("content-disposition", ""), 541, 638);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("content-encoding", ""), 368, 275);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("content-language", ""), 322, 289);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("content-length", ""), 622, 525);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("content-location", ""), 305, 338);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("content-range", ""), 739, 640);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("content-type", ""), 170, 201);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("cookie", ""), 209, 178);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("date", ""), 317, 350);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("etag", ""), 912, 1011);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("expect", ""), 974, 941);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("expires", ""), 496, 403);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("from", ""), 686, 717);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("host", ""), 669, 766);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("if-match", ""), 440, 475);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("if-modified-since", ""), 25, 122);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("if-none-match", ""), 618, 521);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("if-range", ""), 580, 551);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("if-unmodified-since", ""), 686, 717);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("last-modified", ""), 153, 250);
			ListAddProxy.R<object, ArrayList>(this.table.e, new HeaderField("link", ""), 44, 79);
			// From here entries are added by calling Add directly on the list. Order still
			// matters, because each position is the entry's HPACK index, ending with
			// www-authenticate at 61.
			this.table.e.Add(new HeaderField("location", ""));
			this.table.e.Add(new HeaderField("max-forwards", ""));
			this.table.e.Add(new HeaderField("proxy-authenticate", ""));
			this.table.e.Add(new HeaderField("proxy-authorization", ""));
			this.table.e.Add(new HeaderField("range", ""));
			this.table.e.Add(new HeaderField("referer", ""));
			this.table.e.Add(new HeaderField("refresh", ""));
			this.table.e.Add(new HeaderField("retry-after", ""));
			this.table.e.Add(new HeaderField("server", ""));
			this.table.e.Add(new HeaderField("set-cookie", ""));
			this.table.e.Add(new HeaderField("strict-transport-security", ""));
			this.table.e.Add(new HeaderField("transfer-encoding", ""));
			this.table.e.Add(new HeaderField("user-agent", ""));
			this.table.e.Add(new HeaderField("vary", ""));
			this.table.e.Add(new HeaderField("via", ""));
			this.table.e.Add(new HeaderField("www-authenticate", ""));
		}

		/// <summary>
		/// Index 0 returns the empty placeholder; valid HPACK static indices are 1 to 61.
		/// </summary>
		public HeaderField GetEntry(int index)
		{
			return (HeaderField)this.table.e.r(index);
		}

		/// <summary>
		/// A new HeaderField is built from the two strings, so no HeaderField held by a caller is
		/// linked to the table afterwards.
		/// </summary>
		public void SetEntry(int index, string name, string value)
		{
			this.table.e.Yq(index, new HeaderField(name, value));
		}

		/// <summary>
		/// Scans upward from index 1 and returns the first position whose name and value both
		/// satisfy StringEqualsProxy.Q against field, or -1 if none does. For example, (":path",
		/// "/index.html") gives 5 and (":path", "/x") gives -1.
		/// </summary>
		public int IndexOf(HeaderField field)
		{
			int result = 1;
			int result2;
			while (true)
			{
				if (result >= this.table.e.v())
				{
					result2 = -1;
					break;
				}
				if (StringEqualsProxy.Q<string, string>(((HeaderField)this.table.e.r(result)).GetName(), field.GetName(), 869, 863) && StringEqualsProxy.Q<string, string>(((HeaderField)this.table.e.r(result)).GetValue(), field.GetValue(), 425, 403))
				{
					result2 = result;
					break;
				}
				result++;
			}
			return result2;
		}

		/// <summary>
		/// Returns the lowest index whose name matches, ignoring values: ":scheme" gives 6 (http)
		/// rather than 7, and an unknown name leaves num at -1.
		/// </summary>
		public int IndexOfName(string name)
		{
			int num = -1;
			int num2 = 1;
			int result;
			while (true)
			{
				if (num2 >= this.table.e.v())
				{
					result = num;
					break;
				}
				if (StringEqualsProxy.Q<string, string>(((HeaderField)this.table.e.r(num2)).GetName(), name, 875, 849))
				{
					num = num2;
					result = num;
					break;
				}
				num2++;
			}
			return result;
		}
	}
}

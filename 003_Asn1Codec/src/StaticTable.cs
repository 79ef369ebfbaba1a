using System.Collections;
using System.IO;
using nsoftware.Sys.Internal.Public;
namespace Asn1Codec
{
	/// <summary>
	/// The predefined header table. A name and value pair is referenced by its position in this
	/// list.
	/// </summary>
	internal sealed class StaticTable
	{
		private EntryList entries = new EntryList();

		internal StaticTable()
		{
			Populate();
		}

		public void Populate()
		{
			// The list is cleared first so that calling Populate again rebuilds the same 62
			// entries instead of appending to them.
			TableInfoCollection.ClearArrayList<ArrayList>(entries, 864, 771);
			// Slot 0 is a blank placeholder so that the real entries start at index 1. Both
			// searches below skip it.
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("", ""), 'ɧ', 631);
			// Entries 1 to 61 must stay in this exact order because their positions are the
			// indexes shared with the peer. Inserting, removing or reordering an entry shifts
			// every index after it.
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":authority", ""), 'ζ', 934);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":method", "GET"), 'γ', 931);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":method", "POST"), 'ː', 704);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":path", "/"), 'Ĕ', 260);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":path", "/index.html"), 'έ', 957);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":scheme", "http"), 'b', 114);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":scheme", "https"), 'ϖ', 966);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":status", "200"), 'Ã', 211);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":status", "204"), 'ņ', 342);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":status", "206"), 'Ϥ', 1012);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":status", "304"), 'ƞ', 398);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":status", "400"), 'ȃ', 531);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":status", "404"), '\u0360', 880);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField(":status", "500"), 'ʻ', 683);
			// An empty value marks an entry that only gives a header name, such as
			// "accept-charset" at index 15.
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("accept-charset", ""), 'À', 208);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("accept-encoding", "gzip, deflate"), 'D', 84);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("accept-language", ""), 'Ƅ', 404);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("accept-ranges", ""), 'O', 95);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("accept", ""), 'C', 83);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("access-control-allow-origin", ""), 'ĕ', 261);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("age", ""), '\u0348', 856);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("allow", ""), '\u000C', 28);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("authorization", ""), '\u0315', 773);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("cache-control", ""), 'Ɣ', 388);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("content-disposition", ""), 'Ō', 348);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("content-encoding", ""), 'Ő', 320);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("content-language", ""), 'Ƣ', 434);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("content-length", ""), '\u0358', 840);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("content-location", ""), 'ξ', 942);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("content-range", ""), '\u031D', 781);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("content-type", ""), '[', 75);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("cookie", ""), 'Ϊ', 954);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("date", ""), 'ɤ', 628);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("etag", ""), 'đ', 257);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("expect", ""), 'ω', 985);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("expires", ""), '\u0383', 915);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("from", ""), 'ˊ', 730);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("host", ""), '\u001E', 14);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("if-match", ""), 'ŀ', 336);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("if-modified-since", ""), 'Ƀ', 595);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("if-none-match", ""), 'ǎ', 478);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, new HeaderField("if-range", ""), 'Ǒ', 449);
			entries.Add(new HeaderField("if-unmodified-since", ""));
			entries.Add(new HeaderField("last-modified", ""));
			entries.Add(new HeaderField("link", ""));
			entries.Add(new HeaderField("location", ""));
			entries.Add(new HeaderField("max-forwards", ""));
			entries.Add(new HeaderField("proxy-authenticate", ""));
			entries.Add(new HeaderField("proxy-authorization", ""));
			entries.Add(new HeaderField("range", ""));
			entries.Add(new HeaderField("referer", ""));
			entries.Add(new HeaderField("refresh", ""));
			entries.Add(new HeaderField("retry-after", ""));
			entries.Add(new HeaderField("server", ""));
			entries.Add(new HeaderField("set-cookie", ""));
			entries.Add(new HeaderField("strict-transport-security", ""));
			entries.Add(new HeaderField("transfer-encoding", ""));
			entries.Add(new HeaderField("user-agent", ""));
			entries.Add(new HeaderField("vary", ""));
			entries.Add(new HeaderField("via", ""));
			entries.Add(new HeaderField("www-authenticate", ""));
		}

		public HeaderField GetEntry(int index)
		{
			object entry = (HeaderField) entries.GetItemAt(index);
			return (HeaderField) (entry as HeaderField);
		}

		/// <summary>
		/// Inserting shifts every later entry up by one, which changes the index that both searches
		/// return for those entries.
		/// </summary>
		public void InsertEntry(int index, string name, string value)
		{
			entries.InsertAt(index, new HeaderField(name, value));
		}

		/// <summary>
		/// Returns the first index whose name and value both match, or -1 if none does. For
		/// example, ":method" with "POST" gives 3.
		/// </summary>
		public int FindIndex(HeaderField field)
		{
			for (int i = 1; i < entries.ItemCount(); i++)
			{
				bool flag = XmlName.AreEqual<string, string>(((HeaderField) entries.GetItemAt(i)).GetName(), field.GetName(), 597, 546) && XmlName.AreEqual<string, string>(((HeaderField) entries.GetItemAt(i)).GetValue(), field.GetValue(), 1011, 900);
				if (flag)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the lowest index with this name, whatever its value. For example, ":status"
		/// gives 8, the entry for "200".
		/// </summary>
		public int FindNameIndex(string name)
		{
			int result = -1;
			for (int i = 1; i < entries.ItemCount(); i++)
			{
				bool flag = XmlName.AreEqual<string, string>(((HeaderField) entries.GetItemAt(i)).GetName(), name, 627, 516);
				if (flag)
				{
					result = i;
					break;
				}
			}
			return result;
		}

		internal static long SeekStream<T>(T stream, long offset, SeekOrigin origin, short key1, short key2) where T : Stream
		{
			long result = stream.Seek(offset, origin);
			return result;
		}

		internal static void SetCallbackNumber<T1, T2>(T1 parameters, T2 callbackNumber, char key1, int key2) where T1 : RASDIALPARAMS where T2 : class
		{
            ((RASDIALPARAMS) parameters).szCallbackNumber = (string) (object) callbackNumber;
		}
	}
}

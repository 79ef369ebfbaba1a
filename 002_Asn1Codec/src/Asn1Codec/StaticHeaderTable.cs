/*
 * Keeps the fixed list of HTTP/2 header name/value pairs used for HPACK indexing, and looks
 * entries up by position, by exact pair or by name. The list lives in table.owner. The constructor
 * creates it and then calls Populate, which resets it and adds a blank placeholder followed by the
 * 61 pairs in HPACK static-table order. Because of the placeholder, a pair's list position equals
 * its HPACK index, and both search methods start at 1 and return -1 when nothing matches.
 * InsertField can add entries at any position, which shifts the later ones.
 */
using System.Collections;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed partial class StaticHeaderTable
	{
		/// <summary>
		/// Only its owner field is used here. It holds the EntryList of HeaderField objects that
		/// every method reads.
		/// </summary>
		private MapDirective.MapTarget table;

		internal StaticHeaderTable()
		{
			this.table = new MapDirective.MapTarget();
			// The list must be attached to table.owner before Populate runs, since Populate and
			// every lookup go through that field.
			ArrayList arrayList = new EntryList();
			this.table.owner = (EntryList)arrayList;
			this.Populate();
		}

		/// <summary>
		/// Public, so it can be called again. The list is cleared first, which drops any fields
		/// added by InsertField and restores the original order.
		/// </summary>
		public void Populate()
		{
			TableInfoCollection.ClearList<ArrayList>(this.table.owner, 205, 234);
			// Slot 0 is an empty placeholder so that real entries start at index 1. Both searches
			// skip it.
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("", ""), 703, 'ʩ');
			// For pairs with an empty value, IndexOf matches only when the searched value is empty
			// too. IndexOfName matches them by name whatever the value.
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":authority", ""), 16, '\u0006');
			// Names repeat with different values, for example :method at 2 and 3. The order of
			// these calls fixes which index each pair gets.
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":method", "GET"), 497, 'ǧ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":method", "POST"), 918, '\u0380');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":path", "/"), 413, 'Ƌ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":path", "/index.html"), 336, 'ņ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":scheme", "http"), 521, 'ȟ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":scheme", "https"), 679, 'ʱ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":status", "200"), 462, 'ǘ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":status", "204"), 150, '\u0080');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":status", "206"), 628, 'ɢ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":status", "304"), 349, 'ŋ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":status", "400"), 290, 'Ĵ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":status", "404"), 751, '˹');
			// Index 14 (:status 500) is the last pseudo-header. Regular header names follow from
			// 15, starting with accept-charset.
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField(":status", "500"), 68, 'R');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("accept-charset", ""), 384, 'Ɩ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("accept-encoding", "gzip, deflate"), 686, 'ʸ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("accept-language", ""), 883, 'ͥ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("accept-ranges", ""), 1, '\u0017');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("accept", ""), 22, '\0');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("access-control-allow-origin", ""), 429, 'ƻ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("age", ""), 55, '!');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("allow", ""), 687, 'ʹ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("authorization", ""), 534, 'Ȁ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("cache-control", ""), 396, 'ƚ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("content-disposition", ""), 788, '̂');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("content-encoding", ""), 605, 'ɋ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("content-language", ""), 662, 'ʀ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("content-length", ""), 25, '\u000F');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("content-location", ""), 113, 'g');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("content-range", ""), 714, '˜');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("content-type", ""), 516, 'Ȓ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("cookie", ""), 765, '˫');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("date", ""), 540, 'Ȋ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("etag", ""), 248, 'î');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("expect", ""), 173, '»');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("expires", ""), 348, 'Ŋ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("from", ""), 876, 'ͺ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("host", ""), 402, 'Ƅ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("if-match", ""), 297, 'Ŀ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("if-modified-since", ""), 47, '9');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("if-none-match", ""), 690, 'ʤ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("if-range", ""), 968, 'Ϟ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("if-unmodified-since", ""), 386, 'Ɣ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("last-modified", ""), 598, 'ɀ');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.table.owner, new HeaderField("link", ""), 382, 'Ũ');
			// The remaining 16 entries are added with ArrayList.Add directly. The last one,
			// www-authenticate, lands at index 61.
			this.table.owner.Add(new HeaderField("location", ""));
			this.table.owner.Add(new HeaderField("max-forwards", ""));
			this.table.owner.Add(new HeaderField("proxy-authenticate", ""));
			this.table.owner.Add(new HeaderField("proxy-authorization", ""));
			this.table.owner.Add(new HeaderField("range", ""));
			this.table.owner.Add(new HeaderField("referer", ""));
			this.table.owner.Add(new HeaderField("refresh", ""));
			this.table.owner.Add(new HeaderField("retry-after", ""));
			this.table.owner.Add(new HeaderField("server", ""));
			this.table.owner.Add(new HeaderField("set-cookie", ""));
			this.table.owner.Add(new HeaderField("strict-transport-security", ""));
			this.table.owner.Add(new HeaderField("transfer-encoding", ""));
			this.table.owner.Add(new HeaderField("user-agent", ""));
			this.table.owner.Add(new HeaderField("vary", ""));
			this.table.owner.Add(new HeaderField("via", ""));
			this.table.owner.Add(new HeaderField("www-authenticate", ""));
		}

		/// <summary>
		/// Index 0 returns the placeholder. No range check is done here.
		/// </summary>
		public HeaderField GetField(int i_Index)
		{
			return (HeaderField)this.table.owner.PeekItem(i_Index);
		}

		/// <summary>
		/// Every entry at or after i_Index moves up by one, so positions no longer equal the fixed
		/// indexes until Populate runs again.
		/// </summary>
		public void InsertField(int i_Index, string name, string value)
		{
			this.table.owner.InsertEntry(i_Index, new HeaderField(name, value));
		}

		/// <summary>
		/// Linear scan from 1 that returns the first index whose name and value both match. For
		/// example, (:method, POST) gives 3 and (:method, PUT) gives -1.
		/// </summary>
		public int IndexOf(HeaderField field)
		{
			for (int num = 1; num < this.table.owner.GetCount(); num++)
			{
				HeaderField entry = (HeaderField)this.table.owner.PeekItem(num);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(entry.GetName(), field.GetName(), 644, 761) && MelmeTro.unauth_rst.StringsEqual<string, string>(entry.GetValue(), field.GetValue(), 632, 517))
				{
					return num;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the lowest index with the given name, whatever its value. For example, :status
		/// gives 8, the 200 entry, not one of the later status codes.
		/// </summary>
		public int IndexOfName(string name)
		{
			for (int num = 1; num < this.table.owner.GetCount(); num++)
			{
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(((HeaderField)this.table.owner.PeekItem(num)).GetName(), name, 456, 437))
				{
					return num;
				}
			}
			return -1;
		}

		/// <summary>
		/// Plain holder of three fields with no behavior of its own.
		/// </summary>
		internal sealed class Entry
		{
			internal DiagnosticLogger Source;

			internal string Label;

			internal CatalogPath Target;

			internal Entry()
			{
			}
		}
	}
}

/*
 * Small helpers for parsing listing lines and cookie-style parameter strings, plus plain value
 * holders. FileInfoParser splits a header string into field names in its constructor, then maps
 * the tokens of each data line onto those names by position through ApplyAttributes.
 * Cookie2.ParseCookies scans name=value pairs, merges split "*0"/"*" parameters and
 * percent-decodes extended values before returning them. TokenBuilder accumulates a space-joined
 * string and matches a filter case-insensitively. FileEntry and CookieRecord only store fields and
 * copy themselves with MemberwiseClone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using nsoftware.core;
using nsoftware.Sys.Internal.Public;
namespace Asn1Codec
{
	/// <summary>
	/// The tokens of the constructor string become field names, and each call to ApplyAttributes
	/// assigns the tokens of a data line to those names by position.
	/// </summary>
	internal sealed class FileInfoParser
	{
		private bool valid;

		private long size;

		private string fileTime;

		/// <summary>
		/// Items holds the parsed field names, Prefix the raw string last given to Parse, and
		/// Suffix the file name taken from ApplyAttributes.
		/// </summary>
		private RandomAccessStream.StringSet fields;

		internal FileInfoParser(string a)
		{
			Array array = null;
			fields.Items = ((object)array) as string[];
			object obj = null;
			fields.Prefix = (string)obj;
			valid = false;
			size = 0L;
			fileTime = "";
			IComparable<string> string2 = "";
			fields.Suffix = ((object)string2) as string;
			// Parse runs after the defaults are set, so the parsed names and source string replace
			// the empty initial values.
			this.Parse(a);
		}

		public string GetSource()
		{
			object obj = fields.Prefix;
			return obj as string;
		}

		/// <summary>
		/// Splits a on spaces and semicolons, trims each token and keeps the tokens in order. The
		/// new array replaces any earlier names, so calling Parse again changes the column layout
		/// that later ApplyAttributes calls use.
		/// </summary>
		public void Parse(string a)
		{
			object obj = new EntryList();
			object obj2 = new LineReader2(a, " ;");
			while (((LineReader2)obj2).O())
			{
				IEnumerable<char> enumerable = ((LineReader2)obj2).P();
				enumerable = CHTTPContextWrapper.TrimString<string>((string)((object)enumerable), 'Κ', 947);
				DavLockEntry.AddAndGetIndex<ArrayList, object>(((object)obj) as EntryList, (string)((object)enumerable), ',', 60);
			}
			FileInfoParser parser = this;
			Array array = (string[])ListConverter.B<Type, ArrayList>(((object)obj) as EntryList, typeof(string), 'ƣ', 511);
			parser.fields.Items = (string[])array;
			FileInfoParser parser2 = this;
			IEnumerable<char> enumerable2 = a;
			parser2.fields.Prefix = (string)((object)enumerable2);
		}

		public bool IsValid()
		{
			bool result = valid;
			return result;
		}

		public long GetSize()
		{
			long result = size;
			return result;
		}

		public string GetFileTime()
		{
			ICloneable cloneable = fileTime;
			return ((object)cloneable) as string;
		}

		public string GetFileName()
		{
			IConvertible convertible = fields.Suffix;
			return (string)((object)convertible);
		}

		/// <summary>
		/// Pairs the n-th token with the n-th field name and stops when either list runs out, so
		/// extra tokens or extra names are ignored. Names are compared case-insensitively, and a
		/// token under an unknown name is skipped. Size and file name are overwritten on each call,
		/// but fileTime keeps growing across calls.
		/// </summary>
		public void ApplyAttributes(string a)
		{
			object obj = new LineReader2(a, " ;");
			int num = 0;
			while (num < fields.Items.Length && ((LineReader2)obj).O())
			{
				IComparable<string> comparable = ((LineReader2)obj).P();
				object obj2 = fields.Items[num];
				if (PemEncodingHelper.EqualsIgnoreCase((string)obj2, "filename"))
				{
					FileInfoParser parser = this;
					IEnumerable<char> enumerable = ((object)comparable) as string;
					parser.fields.Suffix = ((object)enumerable) as string;
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(obj2 as string, "filetime"))
				{
					// Several "filetime" columns are joined with one space: with names "filetime
					// filetime" and the line "Jan 05", fileTime becomes "Jan 05".
					if (StringLengthHelper.J<string>(fileTime, 503, 468) > 0)
					{
						fileTime = AtomFeed.ConcatValues<string, string>(fileTime, " ", 928, 921);
					}
					fileTime = AtomFeed.ConcatValues<string, string>(fileTime, (string)((object)comparable), 519, 574);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(obj2 as string, "filesize"))
				{
					size = ExponentPart.F<string>(((object)comparable) as string, 441, 'Ə');
				}
				num++;
			}
		}

		/// <summary>
		/// Only request and buffering are read; the remaining parameters have no effect.
		/// </summary>
		internal static void SetStreamBuffering<T0>(T0 request, bool buffering, int unused1, short unused2) where T0 : HttpWebRequest
		{
			request.AllowWriteStreamBuffering = buffering;
		}
	}

	/// <summary>
	/// Holds a filter string, which Matches compares case-insensitively, and a value string that
	/// the Append methods extend.
	/// </summary>
	internal sealed class TokenBuilder : ConnectionBase
	{
		private string filter;

		private HashSettings settings;

		internal static char[] CharTable;
		public TokenBuilder() : this("", "")
		{
		}
		public TokenBuilder(string z, string aa)
		{
			settings = new HashSettings();
			filter = "";
			IConvertible convertible = "";
			settings.M = ((object)convertible) as string;
			filter = z;
			IEnumerable enumerable = aa;
			settings.M = (string)((object)enumerable);
		}

		public void SetFilter(string z)
		{
			filter = z;
		}

		public string GetOsMajor()
		{
			IEnumerable<char> enumerable = filter;
			return ((object)enumerable) as string;
		}

		public void SetValue(string z)
		{
			TokenBuilder builder = this;
			object obj = z;
			builder.settings.M = (string)obj;
		}

		public string GetValue()
		{
			IEnumerable<char> enumerable = settings.M;
			return (string)((object)enumerable);
		}

		/// <summary>
		/// A space is inserted only when the value is already non-empty, so appending "a" and then
		/// "b" to "" gives "a b" with no leading space.
		/// </summary>
		public void AppendToken(string z)
		{
			if (StringLengthHelper.J<string>(settings.M, 721, 754) > 0)
			{
				TokenBuilder builder = this;
				object obj = AtomFeed.ConcatValues<string, string>(builder.settings.M, " ", 549, 540);
				builder.settings.M = obj as string;
			}
			TokenBuilder builder2 = this;
			IConvertible convertible = AtomFeed.ConcatValues<string, string>(builder2.settings.M, z, 991, 998);
			builder2.settings.M = ((object)convertible) as string;
		}

		/// <summary>
		/// Works like AppendToken, except that aa false joins without a space: appending "b" to "a"
		/// with aa false gives "ab".
		/// </summary>
		public void AppendSpaced(string z, bool aa)
		{
			if (StringLengthHelper.J<string>(settings.M, 356, 327) > 0 && aa)
			{
				TokenBuilder builder = this;
				object obj = AtomFeed.ConcatValues<string, string>(builder.settings.M, " ", 440, 385);
				builder.settings.M = obj as string;
			}
			TokenBuilder builder2 = this;
			IEnumerable<char> enumerable = AtomFeed.ConcatValues<string, string>(builder2.settings.M, z, 532, 557);
			builder2.settings.M = (string)((object)enumerable);
		}

		public bool Matches(string z)
		{
			bool result = PemEncodingHelper.EqualsIgnoreCase(z, filter);
			return result;
		}
	}

	/// <summary>
	/// Stores a name and a value (the value is kept in data.Name). Extended values also carry a
	/// charset in data.Value and a language; isEncoded marks values that still need
	/// percent-decoding.
	/// </summary>
	internal sealed class Cookie2
	{
		private const int NameState = 0;

		private const int ValueState = 1;

		private string name;

		private string language;

		private bool isEncoded;

		private AdapterConfig.RequestKey data;
		/// <summary>
		/// Returns d[f..g). With k, leading and trailing characters accepted by CharClassifier.j
		/// are dropped; with l, one double quote is removed from each end. When f equals g the
		/// result is "".
		/// </summary>
		private static string Trim(char[] d, int f, int g, bool k, bool l)
		{
			if (k)
			{
				while (f < d.Length && CharClassifier.j(d[f], 'ɕ', 557))
				{
					f++;
				}
				while (g > f && CharClassifier.j(d[g - 1], '|', 4))
				{
					g--;
				}
			}
			if (l && f < g && d[f] == '"')
			{
				f++;
			}
			if (l && f < g && d[g - 1] == '"')
			{
				g--;
			}
			return new string(d, f, g - f);
		}
		public static EntryList ParseCookieHeader(string d)
		{
			// In the header form, ';' separates the pairs.
			ArrayList result = Cookie2.ParseCookies(d, ';');
			return result as EntryList;
		}
		/// <summary>
		/// Percent-decodes d as ASCII/Latin-1 bytes into a buffer set up with charset f; every
		/// "%XY" becomes one byte and other bytes pass through. A '%' in the last two positions
		/// is kept as a literal byte.
		/// </summary>
		private static string DecodeExtended(string d, string f, string g)
		{
			Array array = PemEncodingHelper.EncodeAsciiOrLatin1Bytes(d);
			object obj = new ByteBuffer3();
			((ByteBuffer3)obj).f(f);
			for (int i = 0; i < ((byte[])array).Length; )
			{
				byte b = ((byte[])(object)array)[i++];
				if (b == 37 && i + 1 < ((byte[])array).Length)
				{
					b = StreamCodec.GetHexByteAt(((object)array) as byte[], i);
					i += 2;
				}
				((ByteBuffer3)obj).j((int)b);
			}
			ICloneable cloneable = ((ByteBuffer3)obj).a();
			return ((object)cloneable) as string;
		}
		/// <summary>
		/// Runs a two-state scanner over d. In the name state, '=' ends a name and ';' discards a
		/// pending name. In the value state, f ends the value unless it falls inside double quotes.
		/// A value that runs to the end of the input is still added. Null or empty d gives an empty
		/// list.
		/// </summary>
		public static EntryList ParseCookies(string d, char f)
		{
			IList list = new EntryList();
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			ICloneable cloneable = "";
			ICloneable cloneable2 = "";
			bool flag = false;
			object obj = new char[0];
			if (d != null && StringLengthHelper.J<string>(d, 567, 532) > 0)
			{
				obj = ReadWriteBuffer.ToCharBuffer<string>(d, 852, '͌');
			}
			num3 = (num2 = 0);
			while (num3 < ((char[])obj).Length)
			{
				char c = ((char[])obj)[num3];
				int num4 = num;
				switch (num4)
				{
				case 0:
					// A name with no '=', such as "secure;", is dropped because the name start
					// restarts here.
					if (c == ';')
					{
						num2 = num3 + 1;
					}
					else
					{
						if (c == '=')
						{
							cloneable = Cookie2.Trim((char[])obj, num2, num3, true, false);
							num2 = num3 + 1;
							num = 1;
						}
					}
					break;
				case 1:
					// Quote toggling lets f appear inside "..." without ending the value; Trim
					// strips the outer quotes later.
					if (c == '"')
					{
						flag = !flag;
					}
					else
					{
						if (c == f && !flag)
						{
							cloneable2 = Cookie2.Trim((char[])obj, num2, num3, true, true);
							((EntryList)list).AddItem(new Cookie2((string)((object)cloneable), (string)((object)cloneable2)));
							num2 = num3 + 1;
							num = 0;
						}
					}
					break;
				}
				num3++;
			}
			if (num == 1)
			{
				cloneable2 = Cookie2.Trim((char[])obj, num2, num3, true, true);
				((EntryList)list).AddItem(new Cookie2((string)((object)cloneable), (string)((object)cloneable2)));
			}
			// The second pass merges split parameters. A name containing "*0" opens a group whose
			// prefix runs through the '*'. Following entries that MatchStrings accepts against
			// that prefix have their values appended to the first entry and are then removed.
			string text = "";
			string text2 = "";
			string text3 = "";
			object obj2 = null;
			num3 = 0;
			while (num3 < ((EntryList)list).GetCount())
			{
				object obj3 = (Cookie2)((EntryList)list).GetItem(num3);
				cloneable = ((Cookie2)obj3).GetName();
				cloneable2 = ((Cookie2)obj3).GetValue();
				// num5 > 0 requires text before "*0". For "title*0*", text becomes "title*" and
				// the name becomes "title".
				int num5 = CHTTPContextWrapper.IndexOfString<string, string>((string)((object)cloneable), "*0", 548, 'ȏ');
				if (num5 > 0)
				{
					text = PemEncodingHelper.SubstringRange((string)((object)cloneable), 0, num5 + 1);
					obj2 = (Cookie2)obj3;
					((Cookie2)obj3).SetName(PemEncodingHelper.SubstringRange((string)((object)cloneable), 0, num5));
				}
				// A trailing '*' marks an extended value. When the value has the form
				// charset'language'rest with a non-empty charset, the charset goes to data.Value
				// and the language is kept: "utf-8'en'a%20b" leaves "a%20b" as the value.
				if (Poly1305Mac.EndsWithText<string, string>((string)((object)cloneable), "*", 'Ȥ', 'Ȍ'))
				{
					if (num5 < 0)
					{
						((Cookie2)obj3).SetName(PemEncodingHelper.SubstringRange((string)((object)cloneable), 0, StringLengthHelper.J<string>((string)((object)cloneable), 870, 837) - 1));
					}
					int num6 = BlockCipherTransform.IndexOfChar<string>((string)((object)cloneable2), '\'', 0, 540, 'Ȼ');
					int num7 = BlockCipherTransform.IndexOfChar<string>((string)((object)cloneable2), '\'', num6 + 1, 674, 'ʅ');
					if (num6 > 0 && num7 > num6)
					{
						text2 = PemEncodingHelper.SubstringRange((string)((object)cloneable2), 0, num6);
						text3 = PemEncodingHelper.SubstringRange((string)((object)cloneable2), num6 + 1, num7);
						cloneable2 = PemEncodingHelper.SubstringFrom((string)((object)cloneable2), num7 + 1);
						Cookie2 cookie = (Cookie2)obj3;
						IConvertible convertible = (string)((object)text2);
						cookie.data.Value = ((object)convertible) as string;
						((Cookie2)obj3).language = (string)((object)text3);
					}
					((Cookie2)obj3).isEncoded = true;
					ICloneable cloneable3 = cloneable2 as string;
					((Cookie2)obj3).SetValue((string)((object)cloneable3));
				}
				// Only entries without "*0" can continue a group. After a merge, the index is
				// decremented so the entry that moved into this slot is examined next. Otherwise
				// the group closes and this same entry is examined again with no group open.
				if (obj2 is Cookie2 && num5 < 0)
				{
					if (TripleDesHelper.MatchStrings<string, string>((string)((object)cloneable), text as string, 324, 375))
					{
						((Cookie2)obj2).SetValue(AtomFeed.ConcatValues<string, string>(((Cookie2)obj2).GetValue(), (string)((object)cloneable2), 448, 505));
						((EntryList)list).RemoveAtIndex(num3);
					}
					else
					{
						obj2 = null;
						text = "";
					}
					num3--;
				}
				num3++;
			}
			// Decoding runs after merging, so percent-escapes are decoded on the joined value of
			// all segments. Only entries whose isEncoded is set are decoded; for a merged group,
			// that is the flag of the first segment.
			num3 = 0;
			while (num3 < ((EntryList)list).GetCount())
			{
				object obj3 = (Cookie2)((EntryList)list).GetItem(num3);
				if (((Cookie2)obj3).isEncoded)
				{
					((Cookie2)obj3).Decode();
				}
				num3++;
			}
			object result = list;
			return (EntryList)result;
		}
		/// <summary>
		/// Linear search using case-insensitive name comparison.
		/// </summary>
		public static bool ContainsName(EntryList d, string f)
		{
			int num = 0;
			while (num < d.GetCount())
			{
				object obj = (Cookie2)d.GetItem(num);
				if (((Cookie2)obj).MatchesName(f))
				{
					return true;
				}
				num++;
			}
			return false;
		}
		/// <summary>
		/// The first matching entry wins. Returns "" when nothing matches, so a missing cookie and
		/// an empty value look the same to the caller.
		/// </summary>
		public static string FindValue(EntryList d, string f)
		{
			int num = 0;
			while (num < d.GetCount())
			{
				object obj = (Cookie2)d.GetItem(num);
				if ((obj as Cookie2).MatchesName(f))
				{
					return (string)(obj as Cookie2).GetValue();
				}
				num++;
			}
			return "";
		}
		/// <summary>
		/// d is the name and f the value; the value is stored in data.Name.
		/// </summary>
		public Cookie2(string d, string f)
		{
			name = "";
			IEquatable<string> equatable = "";
			data.Name = (string)((object)equatable);
			isEncoded = false;
			name = d;
			IEnumerable enumerable = f;
			data.Name = (object)enumerable as string;
		}

		public void SetName(string d)
		{
			name = d;
		}

		public string GetName()
		{
			IComparable<string> comparable = name;
			return (object)comparable as string;
		}

		public void SetValue(string d)
		{
			Cookie2 cookie = this;
			ICloneable cloneable = d;
			cookie.data.Name = (string)((object)cloneable);
		}

		public string GetValue()
		{
			IComparable comparable = data.Name;
			return (string)((object)comparable);
		}

		public bool MatchesName(string d)
		{
			bool result = PemEncodingHelper.EqualsIgnoreCase(d, name);
			return result;
		}

		/// <summary>
		/// Produces name="value", with the stored value placed between the quotes as it is.
		/// </summary>
		public override string ToString()
		{
			IComparable comparable = ErrorCodes3.JoinStrings<string, string, string, string>(name, "=\"", data.Name, "\"", 792, 893);
			return (object)comparable as string;
		}

		/// <summary>
		/// Replaces the value with its percent-decoded form, using the charset held in data.Value.
		/// </summary>
		private void Decode()
		{
			bool encoded = isEncoded;
			if (encoded)
			{
				Cookie2 cookie = this;
				IEnumerable<char> enumerable = Cookie2.DecodeExtended(data.Name, data.Value, language);
				cookie.data.Name = ((object)enumerable) as string;
			}
		}

		/// <summary>
		/// Only socket is read; the other parameters have no effect.
		/// </summary>
		internal static EndPoint GetLocalEndPoint<T0>(T0 socket, short unused1, char unused2) where T0 : Socket
		{
			return socket.LocalEndPoint;
		}
	}

	/// <summary>
	/// The constructor takes a name, size, time and directory flag. These are stored in Subject,
	/// info.Offset, info.Length and info.IsComplete, and the getters read them back.
	/// </summary>
	internal sealed class FileEntry : ConnectionBase
	{
		private PriorityFrame.PriorityFields info = new PriorityFrame.PriorityFields();
		public FileEntry(string z, long aa, long ab, bool ac)
		{
			Subject = z;
			FileEntry entry = this;
			long num = aa;
			entry.info.Offset = num;
			FileEntry entry2 = this;
			long num2 = ab;
			entry2.info.Length = num2;
			FileEntry entry3 = this;
			bool flag = ac;
			entry3.info.IsComplete = flag;
		}
		public FileEntry()
		{
			Subject = "";
			FileEntry entry = this;
			long num = 0L;
			entry.info.Offset = num;
			FileEntry entry2 = this;
			long num2 = 0L;
			entry2.info.Length = num2;
			FileEntry entry3 = this;
			bool flag = false;
			entry3.info.IsComplete = flag;
		}

		public string GetName()
		{
			IEnumerable enumerable = Subject;
			return ((object)enumerable) as string;
		}

		public long GetSize()
		{
			long m = info.Offset;
			return m;
		}

		public long GetTime()
		{
			long f = info.Length;
			return f;
		}

		public bool IsDirectory()
		{
			bool y = info.IsComplete;
			return y;
		}

		/// <summary>
		/// MemberwiseClone copies fields shallowly, so any reference-typed field is shared with the
		/// original.
		/// </summary>
		public override object Clone()
		{
			object result = MemberwiseClone();
			return result;
		}

		internal static TabPage GetSelectedPage<T0>(T0 tabs, char unused1, short unused2) where T0 : TabControl
		{
			return tabs.SelectedTab;
		}

		/// <summary>
		/// Forwards to NSSystem.QueryPerformanceCounter, which writes the reading into counter; the
		/// last two parameters are ignored.
		/// </summary>
		internal static bool ReadCounter(ref long counter, int unused1, char unused2)
		{
			return NSSystem.QueryPerformanceCounter(ref counter);
		}

		/// <summary>
		/// stream starts out null until a caller assigns it.
		/// </summary>
		internal sealed class StreamHolder
		{
			internal MemoryStream stream;

			internal StreamHolder()
			{
			}
		}
	}

	/// <summary>
	/// The fields are protected internal, so derived types can set them directly; the parameterless
	/// constructor makes all three empty strings.
	/// </summary>
	internal class CookieRecord : ConnectionBase
	{
		protected internal string name;

		protected internal string value;

		protected internal string domain;
		public CookieRecord() : this("", "", "")
		{
		}
		public CookieRecord(string z, string aa, string ab)
		{
			name = z;
			value = aa;
			domain = ab;
		}

		public string GetName()
		{
			ICloneable cloneable = name;
			return ((object)cloneable) as string;
		}

		public string GetValue()
		{
			IComparable comparable = value;
			return (string)((object)comparable);
		}

		public string GetDomain()
		{
			object obj = domain;
			return obj as string;
		}

		public void SetName(string z)
		{
			name = z;
		}

		public void SetValue(string z)
		{
			value = z;
		}

		public void SetDomain(string z)
		{
			domain = z;
		}

		/// <summary>
		/// The three fields declared here are strings, so the shallow copy keeps them independent
		/// of the original.
		/// </summary>
		public override object Clone()
		{
			object result = MemberwiseClone();
			return result;
		}
	}
}

/*
 * Static helpers used by the request pipeline for name and text conversion, URL and path
 * resolution, choosing a resource store, hashing, file reading, AppDb access and CORS handling.
 * OpenResource is the main dispatcher: it looks at a URL's scheme and extension and builds the
 * matching StoreBase, using ResolveFile and CombinePathWith to turn script paths into files under
 * the application root, and falls back to a session store. Path helpers prefer the ambient web
 * context from ContextHolder.Current() and otherwise fall back to the RequestContext's
 * output.Audience or its result stack. ParseEndpointCore is a small state machine that turns
 * endpoint text into a ParseState, and ApplyCorsHeaders checks origin and method before writing
 * response headers into the _httpheaders item. Shared static state includes the lazily built
 * mobile regexes, the DebugEnabled switch and the appDbUnavailable flag, which stops further AppDb
 * connection attempts after one failure.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using MelmeTro;
using dbops;
using MelmeTro.includes;
namespace Asn1Codec
{
	internal sealed class Utilities2
	{
		public const string OperationTypeName = "MIRORELOperation";
		public const string AppDbName = "AppDb";
		public const int NotFoundIndex = -1;
		public const int FirstIndex = 1;
		public const int ZeroIndex = 0;
		/// <summary>
		/// Wrapped in .* on both sides so a keyword anywhere in the user agent matches;
		/// IsMobileAgent is the only user.
		/// </summary>
		private const string MobileAgentPattern = ".*(android|avantgo|blackberry|blazer|compal|elaine|fennec|hiptop|iemobile|ip(hone|od|ad)|iris|kindle|lge |maemo|midp|mmp|opera m(ob|in)i|palm( os)?|phone|p(ixi|re)\\/|plucker|pocket|psp|symbian|treo|up\\.(browser|link)|vodafone|wap|windows (ce|phone)|xda|xiino).*";
		/// <summary>
		/// IsMobileAgent applies this only to the first six characters of the agent string, so it
		/// tests for a vendor prefix at the start.
		/// </summary>
		private const string MobilePrefixPattern = "(htc|lg|mot|nokia|samsun|sonyer|zte).*";

		/// <summary>
		/// Parser states for ParseEndpointCore, which only compares them for equality, so the four
		/// values must stay distinct.
		/// </summary>
		internal static int StateQuoted = 2;
		internal static int StateValueEnd = 1;
		internal static int StateStart = 3;
		internal static int StateInitial = 0;
		/// <summary>
		/// Output shapes for BuildOperationName: ModeLeft gives the dotted Ops form and ModeRight
		/// the lower-case colon form.
		/// </summary>
		internal static int ModeLeft = 0;
		internal static int ModeRight = 1;

		/// <summary>
		/// Gate for WriteDebugLog; while false, logging returns before any encoding or file work.
		/// </summary>
		public static bool DebugEnabled = false;

		internal static ObjectHashtable DefaultSettings = new ObjectHashtable();
		internal static ObjectStack2 EmptyList = new ObjectStack2();

		/// <summary>
		/// True for null and for any string whose measured length is not positive, so an empty
		/// string counts as empty.
		/// </summary>
		public static bool IsEmpty(string f)
		{
			return f == null || !(ValueHelper.MeasureStringLength<string>(f, 566, 547) > 0);
		}

		// True when the referer parses as an absolute address whose authority is the given host (the admin pages' check).
		internal static bool RefererMatchesHost(string referer, string host)
		{
			Uri uri;
			return Uri.TryCreate(referer, UriKind.Absolute, out uri) && string.Equals(uri.Authority, host, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// A null first argument equals only a null second argument; otherwise the comparison is
		/// ordinal and ignores case.
		/// </summary>
		public static bool IsSameText(string f, string j)
		{
			if (f == null)
			{
				return j == null;
			}
			return ByteConverter.EqualsOrdinalIgnoreCase(f, j);
		}

		public static bool StartsWithText(string f, string j)
		{
			return StringUtil.EqualsIgnoreCase(f, j);
		}

		public static string ToComparableText(string f)
		{
			return StringUtil.RD(f);
		}

		public static string ToCharSequence(string f)
		{
			return StringUtil.RJ(f);
		}

		public static string ToOperationName(string f)
		{
			return BuildOperationName(f, ModeLeft);
		}

		public static string ToServiceName(string f)
		{
			return BuildOperationName(f, ModeRight);
		}

		/// <summary>
		/// Splits a camel-case name at its first capital. Example: getItems has its first capital
		/// at index 3, so the prefix is Get after capitalising, ModeLeft yields GetOps.Items and
		/// ModeRight yields get:items. Returns null for null or empty input, for names containing a
		/// dot, for names starting with a capital, for names with no capital, and for any other
		/// mode value.
		/// </summary>
		internal static string BuildOperationName(string f, int j)
		{
			if (f == null || ValueHelper.MeasureStringLength<string>(f, 693, 672) == 0)
			{
				return null;
			}
			int k = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(f, '.', 408, 420);
			char[] l = CharArrays.ToCharArray<string>(f, 'ʙ', '˴');
			// Only a dotless name whose first character is not an upper-case ASCII letter gets
			// past this test; everything else returns null.
			if (!(k == -1 && (l[0] < 'A' || l[0] > 'Z')))
			{
				return null;
			}
			int n = -1;
			for (int p = 0; p < l.Length; p++)
			{
				char q = l[p];
				if (q >= 'A' && q <= 'Z')
				{
					n = p;
					break;
				}
			}
			// A name with no capital has no split point and is rejected.
			if (n == -1 || n == 0)
			{
				return null;
			}
			// Subtracting 32 turns an ASCII lower-case first letter into its capital, so the
			// prefix built from l below starts with a capital while the suffix is still read from
			// the unchanged f.
			l[0] = (char)(l[0] - 32);
			if (j == ModeLeft)
			{
				return MessageFormatter.Concat<string, string, string>(new string(l, 0, n), "Ops.", ByteConverter.SubstringFrom(f, n), '\u0383', 943);
			}
			if (j == ModeRight)
			{
				// Both halves are lower-cased here, so the capital added to l above is undone in
				// this mode.
				return string.Concat(NameValueAttribute.LowerCase<string>(new string(l, 0, n), 202, 213), ":", ByteConverter.SubstringFrom(f, n).ToLower());
			}
			return null;
		}

		/// <summary>
		/// Reverses the ModeLeft form of BuildOperationName for the last two dotted parts. Example:
		/// x.GetOps.Items has penultimate part GetOps, Ops at index 3, prefix Get lowered to get,
		/// giving getItems. When no part qualifies, f is returned unchanged apart from the
		/// formatter-namespace step below.
		/// </summary>
		public static string ToFormatterName(string f, int j)
		{
			string k = f;
			string[] l = ByteConverter.SplitOnSeparator(f, ".");
			if (l.Length > 1)
			{
				int n = StringIndexer.IndexOf<string, string>(l[l.Length - 2], "Ops", 838, 822);
				if (n != -1)
				{
					char[] p = CharArrays.ToCharArray<string>(Annotation.SliceText<string>(l[l.Length - 2], 0, n, 477, 'Ƈ'), 't', '\u0019');
					// The prefix before Ops needs at least two characters and a capital first
					// letter; adding 32 lowers that letter.
					if (!(p.Length <= 1 || p[0] < 'A' || p[0] > 'Z'))
					{
						p[0] = (char)(p[0] + 32);
						k = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(new string(p), l[l.Length - 1], 311, 'Ď');
					}
				}
			}
			int q;
			// Only for j of 2, 3 or 4: everything up to and including the MelmeTro.Formatters.
			// namespace is dropped and the remainder is lower-cased.
			if ((j == 2 || j == 3 || j == 4) && (q = StringIndexer.IndexOf<string, string>(k, "MelmeTro.Formatters.", 969, 953)) != -1)
			{
				k = ByteConverter.SubstringFrom(k, q + "MelmeTro.Formatters.".Length).ToLower();
			}
			return k;
		}

		public static string GetMemberNames(MelmeTro.MIRORELOperation f)
		{
			return StoreEntry.GetMemberName<System.Reflection.MemberInfo>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(f, 1015, 'ή'), 403, 'ƍ');
		}

		/// <summary>
		/// Appends a tab and f to the session's AuthToken, starting from an empty string when it is
		/// null, so the stored value begins with a tab. Null text or session does nothing.
		/// </summary>
		public static void AppendLine(string f, SessionOptions j)
		{
			if (f == null || j == null)
			{
				return;
			}
			if (j.AuthToken == null)
			{
				j.AuthToken = "";
			}
			j.AuthToken = MessageFormatter.Concat<string, string, string>(j.AuthToken, "\t", f, 'Λ', 951);
		}

		/// <summary>
		/// Substring search of the normalised f inside the normalised AuthToken; false when any
		/// input is null.
		/// </summary>
		internal static bool ContainsLine(string f, SessionOptions j)
		{
			if (f == null || j == null || j.AuthToken == null)
			{
				return false;
			}
			string k = MelmeTro.includes.infoModal_rst.GetPathPart<string>(j.AuthToken, 362, 349);
			return StringIndexer.IndexOf<string, string>(k, MelmeTro.includes.infoModal_rst.GetPathPart<string>(f, 148, 163), 649, 761) != -1;
		}

		/// <summary>
		/// Prefixes every character listed in j with the escape character k, and doubles k itself.
		/// Example: text a.b\ with j holding a dot and k a backslash yields a\.b\\. The loop reads
		/// f.Length, so f must not be null.
		/// </summary>
		internal static string ReplaceChars(string f, char[] j, char k)
		{
			string l = "";
			for (int n = 0; n < f.Length; n++)
			{
				char p = ColumnVisitor.ReadCharAt<string>(f, n, '˷', 'ʘ');
				if (p == k)
				{
					// The escape character is written here and again at the end of the iteration,
					// which doubles it.
					l = ColumnVisitor.ConcatToString<object, object>(l, k, 208, 156);
				}
				else
				{
					for (int q = 0; q < j.Length; q++)
					{
						if (p == j[q])
						{
							l = ColumnVisitor.ConcatToString<object, object>(l, k, 898, 974);
							// Stops after the first match so one escape character is added even if
							// j lists the same character twice.
							break;
						}
					}
				}
				l = ColumnVisitor.ConcatToString<object, object>(l, p, 693, 761);
			}
			return l;
		}

		/// <summary>
		/// Escapes text for XML: the five markup characters become entity references, tab, newline
		/// and carriage return pass through, and characters above 127 become decimal character
		/// references. A character of 256 or above that HasSurrogatePair accepts together with the
		/// next character is copied as a raw pair. Null input returns null.
		/// </summary>
		internal static string XmlEscape(string f)
		{
			if (f == null)
			{
				return null;
			}
			// Capacity starts at the input length; the builder grows when entities make the output
			// longer.
			TextBuilder j = new TextBuilder(ValueHelper.MeasureStringLength<string>(f, 996, 1009));
			for (int k = 0; k < f.Length; k++)
			{
				char l = ColumnVisitor.ReadCharAt<string>(f, k, '%', 'J');
				if (l > 127)
				{
					// The k < length - 1 test keeps the read of k + 1 inside the string, so a high
					// character in the last position always gets a numeric reference.
					if (l >= 256 && k < ValueHelper.MeasureStringLength<string>(f, 137, 156) - 1)
					{
						char n = ColumnVisitor.ReadCharAt<string>(f, k + 1, 'l', '\u0003');
						if (MelmeTro.help.odata.pg_serverjettymft_rst.HasSurrogatePair(l, n, 543, 517))
						{
							j.Append(l).Append(n);
							// Skips the second half of the pair, which was already appended.
							k++;
						}
						else
						{
							j.Append(MessageFormatter2.Concat<object, object, object>("&#", (int)l, ";", 'Ù', 'Ð'));
						}
					}
					else
					{
						j.Append(MessageFormatter2.Concat<object, object, object>("&#", (int)l, ";", 'ƴ', 'ƽ'));
					}
				}
				else if (l < ' ' && (l == '\t' || l == '\n' || l == '\r'))
				{
					j.Append(l);
				}
				else
				{
					switch (l)
					{
					case '<':
						j.Append("&lt;");
						break;
					case '>':
						j.Append("&gt;");
						break;
					case '\'':
						j.Append("&apos;");
						break;
					case '"':
						j.Append("&quot;");
						break;
					case '&':
						j.Append("&amp;");
						break;
					default:
						j.Append(l);
						break;
					}
				}
			}
			return j.ToString();
		}

		/// <summary>
		/// Null or empty input is returned as it is; only non-empty text goes through
		/// NormalizeName.
		/// </summary>
		public static string ToSafePath(string f)
		{
			if (IsEmpty(f))
			{
				return f;
			}
			return MelmeTro.unauth_rst.NormalizeName<string>(f, 458, 413);
		}

		/// <summary>
		/// Splits a URL of the form path?query into slots of k and attributes on j. k[0] receives
		/// the path, or the text between # and ? when a fragment precedes the query and k has two
		/// slots; k[1] receives that fragment text. Each query pair name=value becomes an attribute
		/// name# after transformation. Example: a.rsd?x=1&amp;y gives k[0] a.rsd and attributes x#
		/// with 1 and y# with an empty value.
		/// </summary>
		public static void ParseUrlArguments(string f, FeedElement j, string[] k)
		{
			if (k != null && k.Length > 0)
			{
				k[0] = f;
			}
			int n = ResponseState.FindCharIndex<string>(f, '?', 'ɗ', 'ɫ');
			int p = ResponseState.FindCharIndex<string>(f, '#', 'ψ', 'ϴ');
			// A fragment counts only when it appears before ? and has at least one character
			// before it; otherwise p is cleared so later steps ignore it.
			if (p != -1 && p + 1 < n)
			{
				string q = ByteConverter.Substring(f, p + 1, n);
				if (k != null && k.Length > 1)
				{
					k[1] = q;
				}
			}
			else
			{
				p = -1;
			}
			// Without a query, k[0] keeps the whole input set at the start.
			if (n == -1)
			{
				return;
			}
			if (k != null && k.Length > 0)
			{
				if (p != -1 && k.Length > 1)
				{
					k[0] = ByteConverter.Substring(f, p + 1, n);
				}
				else
				{
					k[0] = ByteConverter.Substring(f, 0, n);
				}
			}
			string l = ByteConverter.SubstringFrom(f, n + 1);
			string[] s = SqliteAdoDialect.SplitByChars<string>(l, new char[] { '&' }, 'O', 60);
			for (int ac = 0; ac < s.Length; ac++)
			{
				// The limit of 2 keeps any further = characters inside the value.
				string[] af = MelmeTro.help.odata.pg_op_dblisttables_rst.SplitText<string>(s[ac], new char[] { '=' }, 2, 'Ň', 332);
				string aj = PemEncodingHelper.TransformUtf8ToText(3, af[0]);
				string an = "";
				// Pairs whose name transforms to an empty string are skipped, so input such as =5
				// or && adds nothing.
				if (!MelmeTro.unauth_rst.StringsEqual<string, string>(aj, "", 647, 762))
				{
					if (af.Length > 1)
					{
						an = PemEncodingHelper.TransformDefaultToText(3, af[1]);
					}
					j.TrySetAttribute(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(aj, "#", 296, 'đ'), an);
				}
			}
		}

		/// <summary>
		/// Current time formatted as yyyy-MM-ddTHH:mm:ss with a zone offset.
		/// </summary>
		internal static string GetIsoTimestamp()
		{
			System.DateTime j = DistinguishedNameWrapper.GetCurrentTime(520, 'ɀ');
			return CertificateStoreManager.FormatTimestamp<string>(ref j, "yyyy-MM-dd'T'HH:mm:sszzz", 303, 'ğ');
		}

		/// <summary>
		/// Converts the stored time value to ticks with PathUtil.TimeToTicks and formats it the
		/// same way as GetIsoTimestamp.
		/// </summary>
		internal static string FormatTimestamp(long f)
		{
			long k = PathUtil.TimeToTicks(f);
			System.DateTime l = new System.DateTime(k);
			return CertificateStoreManager.FormatTimestamp<string>(ref l, "yyyy-MM-dd'T'HH:mm:sszzz", 750, '˞');
		}

		/// <summary>
		/// Builds name=value pairs joined by &amp;, sorting the names first so the output does not
		/// depend on the order in which attributes were added. Only the first value of each name is
		/// used, and both name and value pass through transform 3.
		/// </summary>
		internal static string BuildQueryString(FeedElement f)
		{
			TextBuilder j = new TextBuilder();
			ObjectStack2 k = f.SelectItems(null, false);
			MelmeTro.Formatters.sysdatetime.SortList<System.Collections.ArrayList>(k, 'ɞ', 603);
			for (int l = 0; l < k.GetCount(); l++)
			{
				string n = (string)k.GetAt(l);
				string p = f.FindFirstValue(n, false);
				if (l != 0)
				{
					j.Append('&');
				}
				j.Append(PemEncodingHelper.TransformUtf8Text(3, n));
				j.Append('=');
				j.Append(PemEncodingHelper.TransformUtf8Text(3, p));
			}
			return ValueHelper2.ConvertToString<object>(j, 'Ο', 956);
		}

		/// <summary>
		/// Dispatches with no request context, so CombinePathWith and the other OpenResource steps
		/// run without a context.
		/// </summary>
		public static StoreBase CreateStore(string f, string j)
		{
			return OpenResource((RequestContext)null, f, j);
		}

		/// <summary>
		/// Picks InlineScriptInvoker when the context's output settings allow redirects, else
		/// ScriptInvoker; a null context always gets ScriptInvoker.
		/// </summary>
		public static StoreBase CreateSessionStore(RequestContext f, string j)
		{
			if (f != null && f.GetOutputSettings().AllowRedirects)
			{
				return new InlineScriptInvoker(f, j);
			}
			return new ScriptInvoker(f, j);
		}

		/// <summary>
		/// Same choice as CreateSessionStore, with an extra third argument passed to the invoker.
		/// </summary>
		public static StoreBase CreateItemStore(RequestContext f, string j, string k)
		{
			if (f != null && f.GetOutputSettings().AllowRedirects)
			{
				return new InlineScriptInvoker(f, j, k);
			}
			return new ScriptInvoker(f, j, k);
		}

		public static StoreBase OpenResource(RequestContext f, string j, string k)
		{
			StoreBase l = null;
			if (!(k != null && ValueHelper.MeasureStringLength<string>(k, 198, 211) > 0))
			{
				throw new MelmeTro.MIRORELException("mirorel:url_check", "The URL was null or empty.");
			}
			int n = ResponseState.FindCharIndex<string>(k, '?', 'ŀ', 'ż');
			int p = ResponseState.FindCharIndex<string>(k, '#', '·', '\u008B');
			int q = p != -1 && p < n ? p : n;
			string s = MelmeTro.includes.infoModal_rst.GetPathPart<string>(k, 852, 867);
			if (q != -1)
			{
				s = ByteConverter.Substring(s, 0, n);
			}
			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(s, "http://", 876, 836) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(s, "https://", 369, 345))
			{
				l = new FeedFetcher(k);
			}
			else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(s, "rsbcache://local/", 997, 973))
			{
				l = new CachedFeedCall(k);
			}
			else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(s, "file://", 318, 278))
			{
				string ac = CombinePathWith(f, j, ByteConverter.Substring(k, ValueHelper.MeasureStringLength<string>("file://", 238, 251), s.Length));
				l = new FileFeedReader(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("file://", ac, 408, 'ơ'));
			}
			else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(s, "resource://", 54, 30))
			{
				if (AuthenticatedAesStream.CheckSuffix<string, string>(s, ".mirorel", 386, 445) || AuthenticatedAesStream.CheckSuffix<string, string>(s, ".rsd", 56, 7))
				{
					l = CreateSessionStore(f, k);
				}
				else
				{
					throw new MelmeTro.MIRORELException("mirorel:call", "Only .mirorel resources can be executed using a resource:// call.");
				}
			}
			else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(s, "compiled://", 511, 471) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(s, "template://", 807, 783) || AuthenticatedAesStream.CheckSuffix<string, string>(s, ".xlsx", 936, 919))
			{
				// Note the argument order: the URL goes in as the item path and the base path j as
				// the extra argument.
				l = CreateItemStore(f, k, j);
			}
			else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(s, "database://", 145, 185))
			{
				l = CreateSessionStore(f, k);
			}
			else if (AuthenticatedAesStream.CheckSuffix<string, string>(s, ".mirorel", 714, 757) || AuthenticatedAesStream.CheckSuffix<string, string>(s, ".rst", 833, 894) || AuthenticatedAesStream.CheckSuffix<string, string>(s, ".rsd", 821, 778) || AuthenticatedAesStream.CheckSuffix<string, string>(s, ".rsc", 737, 734) || AuthenticatedAesStream.CheckSuffix<string, string>(s, ".rse", 507, 452))
			{
				// Script files are first resolved through ResolveFile when there is a context. If
				// the name ends in .rst, the file name is not just .rst and the companion path
				// exists, a _master item is added that points at the original name and the
				// companion becomes the name to open. An existing resolved file opens as an item
				// store.
				string ac = CombinePathWith(f, j, k);
				if (f != null)
				{
					ProfileEntry ad = ResolveFile(f, ac);
					FileServiceRouter af = new FileServiceRouter(f);
					string aj = CombinePathWith(f, ad.Value, ".rst");
					// IO and MIRORELException failures during resolution are swallowed so the code
					// below can fall back to a session store.
					try
					{
						string an = af.GetFileName(ac);
						if (!(MelmeTro.unauth_rst.StringsEqual<string, string>(an, ".rst", 214, 171) || !af.FileExists(aj, null) || !AuthenticatedAesStream.CheckSuffix<string, string>(s, ".rst", 481, 478)))
						{
							FeedElement ap = f.GetOrAddItem("_master");
							f.output.Payload.Add("_master");
							ap.AssignAttribute("content", ad.Name);
							ad.Name = aj;
						}
						if (af.FileExists(ad.Name, ""))
						{
							l = CreateItemStore(f, ad.Name, ad.Value);
						}
					}
					catch (System.IO.IOException)
					{
					}
					catch (MelmeTro.MIRORELException)
					{
					}
				}
				// Reached when there is no context, the resolved file is missing or resolution
				// failed.
				if (l == null)
				{
					l = CreateSessionStore(f, ac);
				}
			}
			else
			{
				l = new OperationInvoker(k);
			}
			return l;
		}

		/// <summary>
		/// ToTableName result, then NormalizeValue only when that result is not null or empty.
		/// </summary>
		public static string ToMirorelName(string f)
		{
			string j = EvdeFen.Sql.ReNameTableAction.ToTableName<string>(f, 17, 82);
			if (!NameValidator.IsNullOrEmpty<string>(j, 16, '*'))
			{
				j = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(j, 584, 'ȩ');
			}
			return j;
		}

		/// <summary>
		/// Returns a ProfileEntry whose Name is the resolved path with the original query string
		/// reattached and whose Value is ToMirorelName of the path. Empty input returns an empty
		/// entry. When a default operation is configured, it is asked to locate the path and its
		/// answer replaces the path.
		/// </summary>
		public static ProfileEntry ResolveFile(RequestContext f, string j)
		{
			ProfileEntry k = new ProfileEntry();
			if (IsEmpty(j))
			{
				return k;
			}
			string l = j;
			string n = "";
			int p = ResponseState.FindCharIndex<string>(j, '?', 'Ι', 'Υ');
			if (p != -1)
			{
				l = ByteConverter.Substring(j, 0, p);
				n = ByteConverter.SubstringFrom(j, p);
			}
			try
			{
				FileServiceRouter q = new FileServiceRouter(f);
				// The default operation runs only when one is configured and the path either does
				// not exist or the router's ReadText for it returns dir.
				if (!(IsEmpty(MirorelRequestHandler.DefaultOperation) || q.FileExists(l, "") && !MelmeTro.unauth_rst.StringsEqual<string, string>(q.ReadText(l, ""), "dir", 358, 283)))
				{
					string s = l;
					if (!new FileItem(s).IsPathSet())
					{
						s = ResolveAppPath(f, s);
					}
					// Audience is normalised to forward slashes with a trailing slash so the
					// prefix test removes the whole root. Example: Audience C:\app and path
					// C:/app/x/y.rsd leave x/y.rsd.
					string ac = ItemCollector2.ReplaceText<string, string, string>(f.output.Audience, "\\", "/", 937, 993);
					if (!AuthenticatedAesStream.CheckSuffix<string, string>(ac, "/", 21, 42))
					{
						ac = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ac, "/", 646, 'ʿ');
					}
					s = ItemCollector2.ReplaceText<string, string, string>(s, "\\", "/", 680, 736);
					if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(s, ac, 675, 651))
					{
						s = ByteConverter.SubstringFrom(s, ValueHelper.MeasureStringLength<string>(ac, 521, 540));
					}
					if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(s, "~/", 794, 818))
					{
						s = ByteConverter.SubstringFrom(s, 2);
					}
					// The operation runs on a cloned context with a copied output whose Format is
					// cleared, so the lookup does not change the caller's output settings.
					RequestContext ad = f.CloneContext((DateBound)f.PopOperation(), f.source, f.inputBuffer);
					ad.output = SessionOptions.Clone(f.output);
					ad.output.Format = null;
					OperationContext af = new OperationContext(ad);
					MelmeTro.MIRORELItem aj = af.CreateItem();
					aj.SetAttr("path", s);
					HttpRequestWrapper an = ContextHolder.Current() == null ? null : ContextHolder.Current().GetRequest();
					if (an != null)
					{
						aj.SetAttr("apppath", an.GetPathInfo());
						aj.SetAttr("filepath", an.GetRequestPath());
					}
					MelmeTro.MIRORELItem[] ap = af.GetFeed(MirorelRequestHandler.DefaultOperation, aj);
					// Only a first result whose isfound attribute parses as true replaces the
					// path; otherwise the input path is kept.
					if (ap != null && ap.Length > 0 && StringUtil.ToBoolean(ap[0].GetAttr("isfound"), false))
					{
						l = ap[0].GetAttr("path");
					}
				}
			}
			catch (System.IO.IOException)
			{
			}
			k.Name = l + n;
			k.Value = ToMirorelName(l);
			return k;
		}

		/// <summary>
		/// Builds a URL from parts of the current request's URL; the port is added only for
		/// non-secure URLs. Any exception, or no web context, yields an empty string.
		/// </summary>
		public static string GetAppUrl()
		{
			string f = "";
			if (ContextHolder.Current() != null)
			{
				try
				{
					HttpRequestWrapper j = ContextHolder.Current().GetRequest();
					UriInfo k = new UriInfo(j.GetUrlPath());
					string l = k.IsSecure() ? "" : ColumnVisitor.ConcatToString<object, object>(":", k.GetPort(), 598, 538);
					string[] s = new string[5];
					s[0] = k.GetScheme();
					s[1] = "://";
					s[2] = k.GetUriString();
					s[3] = l;
					s[4] = k.GetHost();
					f = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(s, 1022, 995);
				}
				catch (System.Exception)
				{
				}
			}
			return f;
		}

		/// <summary>
		/// Same assembly as GetAppUrl but ends with the request's path info. GetRequest sits
		/// outside the try, so its failures are not caught.
		/// </summary>
		public static string GetAppUrlOrEmpty()
		{
			string f = "";
			if (ContextHolder.Current() != null)
			{
				HttpRequestWrapper j = ContextHolder.Current().GetRequest();
				try
				{
					UriInfo k = new UriInfo(j.GetUrlPath());
					string l = k.IsSecure() ? "" : ColumnVisitor.ConcatToString<object, object>(":", k.GetPort(), 530, 606);
					string[] s = new string[5];
					s[0] = k.GetScheme();
					s[1] = "://";
					s[2] = k.GetUriString();
					s[3] = l;
					s[4] = j.GetPathInfo();
					f = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(s, 981, 968);
				}
				catch (System.Exception)
				{
				}
			}
			return f;
		}

		/// <summary>
		/// Despite its name, returns the MIME type that the file service reports for f, or null
		/// when that call throws.
		/// </summary>
		public static string TryLoadSource(string f)
		{
			FileServiceRouter j = new FileServiceRouter(null);
			try
			{
				return ((FileService)j).GetMimeType(f);
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Two null arrays are equal, one null is not; otherwise lengths and then each byte are
		/// compared, stopping at the first difference.
		/// </summary>
		public static bool BytesEqual(byte[] f, byte[] j)
		{
			if (f == null && j == null)
			{
				return true;
			}
			if (f == null || j == null)
			{
				return false;
			}
			if (f.Length != j.Length)
			{
				return false;
			}
			for (int k = 0; k < f.Length; k++)
			{
				if (f[k] != j[k])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Encodes the string with EncodeWithSpecialCharset and hashes the bytes with the algorithm
		/// from CreateSha1; any failure is rethrown as a mirorelSignScript exception.
		/// </summary>
		public static byte[] ComputeSha256(string f)
		{
			byte[] j = PemEncodingHelper.EncodeWithSpecialCharset(f);
			try
			{
				System.Security.Cryptography.HashAlgorithm l = MelmeTro.help.odata.pg_serverjavamft_rst.CreateSha1(626, 593);
				return ReplaySocket.ComputeKeyedHash<System.Security.Cryptography.HashAlgorithm>(l, j, 240, 250);
			}
			catch (System.Exception)
			{
				throw new MelmeTro.MIRORELException("mirorelSignScript", "Could not compute hash.");
			}
		}

		/// <summary>
		/// Same hashing as ComputeSha256 for bytes that are already encoded.
		/// </summary>
		public static byte[] ComputeHashBytes(byte[] f)
		{
			try
			{
				System.Security.Cryptography.HashAlgorithm k = MelmeTro.help.odata.pg_serverjavamft_rst.CreateSha1(661, 694);
				return ReplaySocket.ComputeKeyedHash<System.Security.Cryptography.HashAlgorithm>(k, f, 808, 802);
			}
			catch (System.Exception)
			{
				throw new MelmeTro.MIRORELException("mirorelSignScript", "Could not compute hash.");
			}
		}

		/// <summary>
		/// k true means an empty charset, which ReadAllText treats as default decoding; false
		/// forces utf-8.
		/// </summary>
		public static string ReadText(MelmeTro.MIRORELContext f, string j, bool k)
		{
			return ReadAllText(f, j, k ? "" : "utf-8");
		}

		/// <summary>
		/// Reads the whole file through a FileServiceRouter bound to the context's source, or to
		/// null when f is null, in 10240-byte blocks. IO errors become a CRSBUtils exception naming
		/// the file. The stream is closed in finally and close errors are ignored. An empty charset
		/// decodes with the default decoder; any other charset uses strict decoding.
		/// </summary>
		public static string ReadAllText(MelmeTro.MIRORELContext f, string j, string k)
		{
			ByteBuffer6 l = new ByteBuffer6();
			System.IO.Stream n = null;
			try
			{
				RequestContext p = null;
				if (f != null)
				{
					// f must be an OperationContext; any other implementation makes this cast
					// throw.
					p = ((OperationContext)f).GetSource();
				}
				FileServiceRouter q = new FileServiceRouter(p);
				n = ((MelmeTro.MIRORELFileService)q).Open(j, "r", false);
				byte[] s = new byte[10240];
				int ac;
				// A read of zero ends the loop; only the count actually read is appended from the
				// shared buffer.
				while ((ac = StreamFileHelper.ReadBlock<System.IO.Stream>(n, s, 0, 10240, 218, 142)) > 0)
				{
					l.AppendRange(s, 0, ac);
				}
			}
			catch (System.IO.IOException ad)
			{
				throw new MelmeTro.MIRORELException("CRSBUtils", ParameterHandlerBase.ConcatStrings<string, string, string, string>("Could not read the file ", j, ". ", MimeCodecException.GetExceptionText(ad), 'ˋ', 738));
			}
			finally
			{
				try
				{
					if (n != null)
					{
						Guard.CloseStream<System.IO.Stream>(n, 106, 112);
					}
				}
				catch (System.Exception)
				{
				}
			}
			// IsEmpty treats null and empty alike, so both select default decoding.
			if (IsEmpty(k))
			{
				return PemEncodingHelper.DecodeDefault(l.ToArray());
			}
			return PemEncodingHelper.DecodeWithCharsetStrict(l.ToArray(), k);
		}

		public static string ReadFileText(MelmeTro.MIRORELContext f, string j)
		{
			return ReadText(f, j, false);
		}

		/// <summary>
		/// Hex of the hash of j followed by k, with text encoded through
		/// CryptoHelper2.SelectEncoding; f is not read.
		/// </summary>
		internal static string ComputeEtag(RequestContext f, string j, string k)
		{
			string l = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(j, k, 725, 'ˬ');
			System.Security.Cryptography.HashAlgorithm p = Md5HashException.CreateMd5Hasher('Ο', 1014);
			byte[] n = p.ComputeHash(CryptoHelper2.SelectEncoding('ő', 'ī').GetBytes(l));
			return HashToHex(n);
		}

		/// <summary>
		/// The etag is built from the path plus the file service's last-modified value. If that
		/// lookup throws, k stays empty and the etag depends on the path alone.
		/// </summary>
		internal static string GetFileEtag(RequestContext f, string j)
		{
			string k = "";
			MelmeTro.MIRORELFileService l = (MelmeTro.MIRORELFileService)f.GetService("file.service");
			try
			{
				k = ColumnVisitor.ConcatToString<object, object>(k, l.GetLastModified(j), 146, 222);
			}
			catch (System.Exception)
			{
			}
			return ComputeEtag(f, j, k);
		}

		/// <summary>
		/// Null or empty input returns null; other input returns its GetPathPart form.
		/// </summary>
		public static string GetInputValue(string f)
		{
			if (!NameValidator.IsNullOrEmpty<string>(f, 848, 'ͬ'))
			{
				return MelmeTro.includes.infoModal_rst.GetPathPart<string>(f, 759, 718);
			}
			return null;
		}

		public static string GetFileNameOnly(string f)
		{
			WebContext j = ContextHolder.Current();
			if (j != null && MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(f, "", 225, 201))
			{
				f = j.MapPath(f);
			}
			return MelmeTro.includes.infoModal_rst.GetPathPart<string>(f, 319, 263);
		}

		public static string ToUrlText(string f)
		{
			return MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(f, 840, '̩');
		}

		/// <summary>
		/// Any parse failure, including null input, yields 0, so a real 0 cannot be told apart from
		/// bad input.
		/// </summary>
		internal static int ParseIntOrZero(string f)
		{
			int j = 0;
			try
			{
				j = IntParser.Parse<string>(f, 'Ć', 313);
			}
			catch (System.Exception)
			{
			}
			return j;
		}

		/// <summary>
		/// Returns null unless the file name ends in .mirorel.
		/// </summary>
		public static string BuildMirorelPath(string f, string j)
		{
			string l = GetFileNameOnly(f);
			if (l != null && AuthenticatedAesStream.CheckSuffix<string, string>(l, ".mirorel", 707, 764))
			{
				return MessageFormatter.Concat<string, string, string>(ByteConverter.Substring(l, 0, ValueHelper.MeasureStringLength<string>(l, 1019, 1006) - 4), ".", j, 'ʓ', 703);
			}
			return null;
		}

		public static string ToTableName(string f)
		{
			return EvdeFen.Sql.ReNameTableAction.ToTableName<string>(f, 368, 311);
		}

		/// <summary>
		/// Removes everything from the first ? onward; text without ? is returned unchanged.
		/// </summary>
		public static string TrimAfterQuestion(string f)
		{
			int j = ResponseState.FindCharIndex<string>(f, '?', '̥', '̙');
			if (j != -1)
			{
				f = ByteConverter.Substring(f, 0, j);
			}
			return f;
		}

		/// <summary>
		/// Helpers over PemEncodingHelper transforms; the first argument picks the transform, and
		/// EncodeText and HashToHex both use 8.
		/// </summary>
		internal static string EncodeText(string f)
		{
			return PemEncodingHelper.TransformUtf8Text(8, f);
		}

		internal static string HashToHex(byte[] f)
		{
			return PemEncodingHelper.DecodeDefault(PemEncodingHelper.RunTransformAll(8, f));
		}

		internal static string DecodeText(string f)
		{
			return PemEncodingHelper.TransformUtf8Text(1, f);
		}

		internal static string DecodeLabel(string f)
		{
			return PemEncodingHelper.TransformUtf8ToText(1, f);
		}

		internal static byte[] DecodeBytes(string f)
		{
			return PemEncodingHelper.Base64DecodeToBytes(f);
		}

		public static string EncodeBytes(byte[] f)
		{
			return PemEncodingHelper.DecodeDefault(PemEncodingHelper.RunTransformAll(1, f));
		}

		public static byte[] ToBytesValue(byte[] f)
		{
			return PemEncodingHelper.RunTransform(1, f);
		}

		/// <summary>
		/// Lower-cases ASCII letters and keeps ASCII digits but returns null at the first other
		/// character. Example: Ab9 gives ab9, a-b gives null, and an empty string gives an empty
		/// string.
		/// </summary>
		public static string ToLowerLetters(string f)
		{
			if (f == null)
			{
				return null;
			}
			string j = "";
			for (int k = 0; k < ValueHelper.MeasureStringLength<string>(f, 830, 811); k++)
			{
				char l = ColumnVisitor.ReadCharAt<string>(f, k, 'Ξ', 'ϱ');
				if (l >= 'A' && l <= 'Z')
				{
					j = ColumnVisitor.ConcatToString<object, object>(j, (char)(l + 32), 896, 972);
				}
				else if (l >= 'a' && l <= 'z' || l >= '0' && l <= '9')
				{
					j = ColumnVisitor.ConcatToString<object, object>(j, l, 457, 389);
				}
				else
				{
					return null;
				}
			}
			return j;
		}

		/// <summary>
		/// Like ToLowerLetters, but an invalid first character becomes a and any later one becomes
		/// an underscore instead of failing. Example: -My Name gives amy_name.
		/// </summary>
		public static string ToSnakeName(string f)
		{
			if (f == null)
			{
				return null;
			}
			string j = "";
			for (int k = 0; k < f.Length; k++)
			{
				char l = ColumnVisitor.ReadCharAt<string>(f, k, 'ˀ', 'ʯ');
				if (l >= 'A' && l <= 'Z')
				{
					j = ColumnVisitor.ConcatToString<object, object>(j, (char)(l + 32), 896, 972);
				}
				else if (l >= 'a' && l <= 'z' || l >= '0' && l <= '9')
				{
					j = ColumnVisitor.ConcatToString<object, object>(j, l, 252, 176);
				}
				else if (k == 0)
				{
					j = ColumnVisitor.ConcatToString<object, object>(j, 'a', 720, 668);
				}
				else
				{
					j = ColumnVisitor.ConcatToString<object, object>(j, '_', 140, 192);
				}
			}
			return j;
		}

		/// <summary>
		/// True only when IntParser.Parse completes without throwing; the parsed value is
		/// discarded.
		/// </summary>
		internal static bool TryParseInt(string f)
		{
			bool j = false;
			try
			{
				IntParser.Parse<string>(f, 'ɖ', 617);
				j = true;
			}
			catch (System.Exception)
			{
			}
			return j;
		}

		/// <summary>
		/// Despite its name, returns true for a non-null string that is not equal to the empty
		/// string.
		/// </summary>
		internal static bool IsBlank(string f)
		{
			return !(f == null || MelmeTro.unauth_rst.StringsEqual<string, string>(f, "", 19, 110));
		}

		internal static ParseState ParseEndpoint(string f)
		{
			return ParseEndpointWith(f, false);
		}

		internal static ParseState ParseEndpointWith(string f, bool j)
		{
			return ParseEndpointCore(f, j);
		}

		/// <summary>
		/// Parses endpoint text of the form [target:]source[#number], with @ at the start selecting
		/// a verbatim mode. Example: Item:Name#2 without case preservation gives Target item,
		/// Source name, IsRequired true, Position 2 and Label item:name#2. Letters are lower-cased
		/// unless j is true or the @ mode is active. Any character not allowed in the current state
		/// makes the result null.
		/// </summary>
		internal static ParseState ParseEndpointCore(string f, bool j)
		{
			if (f == null || MelmeTro.unauth_rst.StringsEqual<string, string>(f, "", 981, 936))
			{
				return null;
			}
			// The buffer is as long as the input, which is enough because each step appends at
			// most one character.
			char[] k = new char[ValueHelper.MeasureStringLength<string>(f, 531, 518)];
			int l = 0;
			ParseState n = new ParseState();
			int p = StateInitial;
			for (int q = 0; q < ValueHelper.MeasureStringLength<string>(f, 114, 103); q++)
			{
				char s = ColumnVisitor.ReadCharAt<string>(f, q, 'ŧ', 'Ĉ');
				if (s >= 'a' && s <= 'z' || s == '_' || s == '-' || s == '@')
				{
					// A leading @ is consumed rather than buffered; the rest is parsed again at
					// the end, so @foo gives Source @foo.
					if (q == 0 && s == '@')
					{
						p = StateStart;
						n.IsOpen = true;
					}
					else
					{
						// After # only digits are allowed, so a letter here makes the text
						// invalid.
						if (p == StateQuoted)
						{
							return null;
						}
						k[l++] = s;
					}
				}
				else if (s >= 'A' && s <= 'Z')
				{
					if (p == StateQuoted)
					{
						return null;
					}
					if (p != StateStart)
					{
						k[l++] = (char)(j ? s : (ushort)(s + 32));
					}
					else
					{
						k[l++] = s;
					}
				}
				else if (s >= '0' && s <= '9')
				{
					k[l++] = s;
				}
				else if (s == ':')
				{
					// Only one colon is accepted; it stores the buffered text as Target, or null
					// when nothing preceded it, and moves to StateValueEnd.
					if (p == StateInitial || p == StateStart)
					{
						n.Target = l > 0 ? new string(k, 0, l) : null;
						l = 0;
						p = StateValueEnd;
					}
					else
					{
						return null;
					}
				}
				else if (s == '#')
				{
					if (p == StateStart)
					{
						k[l++] = s;
					}
					else
					{
						// A # needs a non-empty source before it and is not allowed after a *
						// marker or a second time.
						if (l == 0 || p == StateQuoted || n.IsReadOnly)
						{
							return null;
						}
						n.Source = new string(k, 0, l);
						n.IsRequired = true;
						l = 0;
						p = StateQuoted;
					}
				}
				else if (s == '*')
				{
					if (p == StateQuoted)
					{
						return null;
					}
					if (p != StateStart)
					{
						// A * outside @ mode marks the endpoint read-only but stays part of the
						// source text.
						n.IsReadOnly = true;
					}
					k[l++] = s;
				}
				else if (p == StateStart)
				{
					k[l++] = s;
				}
				else
				{
					return null;
				}
			}
			if (l > 0)
			{
				if (p == StateStart)
				{
					// The buffered text of @ mode is parsed again as an ordinary endpoint; if that
					// fails, the whole result is null.
					ParseState ac = ParseEndpoint(new string(k, 0, l));
					if (ac == null)
					{
						return null;
					}
					n.Source = ColumnVisitor.ConcatToString<object, object>('@', ac.Source, 978, 926);
				}
				else if (p == StateQuoted)
				{
					n.Caption = new string(k, 0, l);
					try
					{
						// The number after # must parse and be non-zero; a trailing # with nothing
						// after it leaves Caption null and is accepted.
						n.Position = IntParser.Parse<string>(n.Caption, 'ȸ', 519);
						if (n.Position == 0)
						{
							return null;
						}
					}
					catch (System.Exception)
					{
						return null;
					}
				}
				else
				{
					n.Source = new string(k, 0, l);
				}
			}
			// Text such as x: produces no source and is rejected here.
			if (n.Source == null)
			{
				return null;
			}
			n.Label = n.Target == null ? "" : MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(n.Target, ":", 248, 'Á');
			n.Label = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(n.Label, n.Source, 494, 'Ǘ');
			n.Label += n.Caption == null ? "" : "#" + n.Caption;
			return n;
		}

		/// <summary>
		/// Lower-cases ASCII letters and keeps ASCII digits and underscores; null, empty or any
		/// other character throws mirorel:name_check. Example: My_Item2 gives my_item2.
		/// </summary>
		internal static string ToItemName(string f)
		{
			TextBuilder j = new TextBuilder();
			if (f == null || MelmeTro.unauth_rst.StringsEqual<string, string>(f, "", 480, 413))
			{
				throw new MelmeTro.MIRORELException("mirorel:name_check", "The item name was null or empty.");
			}
			for (int k = 0; k < ValueHelper.MeasureStringLength<string>(f, 660, 641); k++)
			{
				char l = ColumnVisitor.ReadCharAt<string>(f, k, 'W', '8');
				if (l >= 'A' && l <= 'Z')
				{
					j.Append((char)(l + 32));
				}
				else if (l >= 'a' && l <= 'z' || l >= '0' && l <= '9' || l == '_')
				{
					j.Append(l);
				}
				else
				{
					throw new MelmeTro.MIRORELException("mirorel:name_check", MessageFormatter.Concat<string, string, string>("The item name '", f, "' is not a valid MelmeTro item name.", '̨', 772));
				}
			}
			return j.ToString();
		}

		/// <summary>
		/// Returns the names from FileItem.GetColumnNames for path f that match wildcard j, or an
		/// empty list when there are none.
		/// </summary>
		public static ObjectStack2 ListFiles(string f, string j)
		{
			ObjectStack2 k = new ObjectStack2();
			FileItem l = new FileItem(f);
			string[] n = l.GetColumnNames();
			if (n == null)
			{
				return k;
			}
			for (int p = 0; p < n.Length; p++)
			{
				string q = n[p];
				if (WildcardMatcher.MatchPattern(q, j))
				{
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(k, q, 483, 'ǵ');
				}
			}
			return k;
		}

		public static string ResolveAppPath(RequestContext f, string j)
		{
			string k = j;
			if (!(k != null && ValueHelper.MeasureStringLength<string>(k, 489, 508) > 0))
			{
				return "";
			}
			// A path starting with ~ is mapped by the web context when there is one, else combined
			// with the top of the context's result stack.
			if (ColumnVisitor.ReadCharAt<string>(k, 0, '\u0344', '̫') == '~')
			{
				WebContext l = ContextHolder.Current();
				if (l != null)
				{
					k = l.MapPath(k);
				}
				else if (f != null)
				{
					k = CombinePathWith(f, (string)f.resultStack.Peek(), k);
				}
			}
			else if (!(f == null || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(j, "", 940, 900) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(j, "", 507, 467)))
			{
				k = CombinePathWith(f, (string)f.resultStack.Peek(), k);
			}
			if (!(MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(j, "", 126, 86) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(j, "", 845, 869) || System.IO.Path.IsPathRooted(k)))
			{
				k = System.IO.Path.GetFullPath(k);
			}
			return k;
		}

		/// <summary>
		/// Turns an absolute path into one relative to the application root, taken from MapPath of
		/// ~ or from GetAppRoot. Example: root C:/app and path C:\app\x\y.rsd become x/y.rsd after
		/// the slashes are normalised, the root is removed and the leading slash is trimmed. When
		/// the root is empty, only the slashes are normalised.
		/// </summary>
		public static string ResolveFullPath(string f)
		{
			WebContext j = ContextHolder.Current();
			if (IsEmpty(f))
			{
				return f;
			}
			f = NormalizeSlashes(f);
			string k;
			if (j != null)
			{
				k = j.MapPath("~");
			}
			else
			{
				k = MelmeTro.MIRORELEngine.GetAppRoot();
			}
			if (!IsEmpty(k))
			{
				k = NormalizeSlashes(k);
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(f, k, 440, 400))
				{
					f = ByteConverter.SubstringFrom(f, ValueHelper.MeasureStringLength<string>(k, 433, 420));
				}
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(f, "/", 12, 36))
				{
					// A path that was just / becomes an empty string rather than being passed to
					// SubstringFrom.
					f = ValueHelper.MeasureStringLength<string>(f, 606, 587) > 1 ? ByteConverter.SubstringFrom(f, 1) : "";
				}
			}
			return f;
		}

		/// <summary>
		/// Same as CombinePathWith with no request context.
		/// </summary>
		public static string CombinePath(string f, string j)
		{
			return CombinePathWith((RequestContext)null, f, j);
		}

		/// <summary>
		/// Resolves k against base j. A null k gives null and an empty k gives j. A ~ path is
		/// mapped by the web context with any query string kept aside and reattached; without a web
		/// context, the context's Audience is used as the base, or returned alone for a bare ~.
		/// Otherwise Path.Combine is used, which returns k itself when k is rooted.
		/// </summary>
		public static string CombinePathWith(RequestContext f, string j, string k)
		{
			if (k == null)
			{
				return null;
			}
			if (ValueHelper.MeasureStringLength<string>(k, 445, 424) == 0)
			{
				return j;
			}
			string l = k;
			if (ColumnVisitor.ReadCharAt<string>(l, 0, '̷', '͘') == '~')
			{
				WebContext n = ContextHolder.Current();
				if (n != null)
				{
					string p = "";
					int q;
					if ((q = ResponseState.FindCharIndex<string>(l, '?', 'ϋ', 'Ϸ')) != -1)
					{
						p = ByteConverter.SubstringFrom(l, q);
						l = ByteConverter.Substring(l, 0, q);
					}
					l = n.MapPath(l);
					return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(l, p, 183, '\u008E');
				}
				if (f != null)
				{
					if (!(ValueHelper.MeasureStringLength<string>(k, 350, 331) > 1))
					{
						return f.output.Audience;
					}
					// Recurses with ~/ removed, so the remaining relative path goes through the
					// Path.Combine step against Audience.
					return CombinePathWith(f, f.output.Audience, ItemCollector2.ReplaceText<string, string, string>(k, "~/", "", 465, 409));
				}
			}
			// When ResolveFlag is true for k or the base is empty, k is returned without
			// combining.
			if (!(PrintTagHandler.ResolveFlag<string>(k, 917, 1010) || IsEmpty(j)))
			{
				l = System.IO.Path.Combine(j, k);
			}
			return l;
		}

		public static string NormalizeSlashes(string f)
		{
			return ItemCollector2.ReplaceText<string, string, string>(f, "\\", "/", 487, 431);
		}

		/// <summary>
		/// Builds xmlns declarations for the prefixes used by attribute names and records each in
		/// j, so a prefix is declared once even across calls that share the same table. The rss
		/// prefix is never declared here. With k true every prefix gets the fixed data-services
		/// namespace; otherwise the element's own mapping is used, with a placeholder namespace for
		/// unknown prefixes. Unprefixed names add one x declaration. Each declaration is preceded
		/// by a space.
		/// </summary>
		public static string BuildXmlNamespaces(FeedElement f, ObjectHashtable j, bool k)
		{
			string l = "";
			XmlNamespaceDeclaration n = new XmlNamespaceDeclaration();
			ObjectStack2 p = f.SelectItems(null, false);
			for (int q = 0; q < p.GetCount(); q++)
			{
				string s = (string)p.GetAt(q);
				int ac;
				if ((ac = ResponseState.FindCharIndex<string>(s, ':', '˟', 'ˣ')) != -1)
				{
					string ad = ByteConverter.Substring(s, 0, ac);
					if (!(MelmeTro.unauth_rst.StringsEqual<string, string>(ad, "rss", 573, 576) || j.Get(ad) != null))
					{
						string af;
						if (k)
						{
							af = "http://schemas.microsoft.com/ado/2007/08/dataservices";
						}
						else
						{
							af = f.LookupAttribute(ad);
						}
						if (af != null)
						{
							n.BuildDeclaration(ad, af);
							j.Put(ad, n.Declaration);
							l = MessageFormatter.Concat<string, string, string>(l, " ", n.Declaration, 'ˣ', 719);
						}
						else
						{
							j.Put(ad, MessageFormatter.Concat<string, string, string>("xmlns:", ad, "=\"http://ns.example/ops/v2/anonymous/\"", 'Č', 288));
							l = ParameterHandlerBase.ConcatStrings<string, string, string, string>(l, " xmlns:", ad, "=\"http://ns.example/ops/v2/anonymous/\"", '̬', 773);
						}
					}
				}
				else if (j.Get("x") == null)
				{
					j.Put("x", "xmlns:x=\"http://ns.example/ops/v2/anonymous/\"");
					l = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(l, " xmlns:x=\"http://ns.example/ops/v2/anonymous/\"", 544, 'ș');
				}
			}
			return l;
		}

		/// <summary>
		/// Splits f on any character of j, defaulting to space, comma and tab. Runs of separators
		/// yield no empty tokens. Tokens closed by a separator go through NormalizeValue, while the
		/// last token is only trimmed. Example: a, b gives a and b.
		/// </summary>
		public static ObjectStack2 SplitWords(string f, string j)
		{
			if (j == null)
			{
				j = " ,\t";
			}
			ObjectStack2 k = new ObjectStack2();
			string l = "";
			for (int n = 0; n < f.Length; n++)
			{
				char p = ColumnVisitor.ReadCharAt<string>(f, n, 'ü', '\u0093');
				int q;
				for (q = 0; q < ValueHelper.MeasureStringLength<string>(j, 855, 834); q++)
				{
					char s = ColumnVisitor.ReadCharAt<string>(j, q, 'ʞ', '˱');
					if (p == s)
					{
						if (!MelmeTro.unauth_rst.StringsEqual<string, string>(l, "", 451, 446))
						{
							EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(k, MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(l, 504, 'ƚ'), 55, '!');
							l = "";
						}
						break;
					}
				}
				// q reaching the separator count means no separator matched, so the character
				// belongs to the current token.
				if (q == ValueHelper.MeasureStringLength<string>(j, 748, 761))
				{
					l = ColumnVisitor.ConcatToString<object, object>(l, p, 201, 133);
				}
			}
			if (!l.Equals(""))
			{
				k.Add(l.Trim());
			}
			return k;
		}

		/// <summary>
		/// Sets the Content-Type header from the value in output.o. Nothing is set when the HTTP
		/// headers item is missing, when output.ProxyPassword is non-null, when output.o is null or
		/// when it matches none of the listed names.
		/// </summary>
		internal static void SetContentType(RequestContext f)
		{
			if (f.FindItem(HttpHeaderItem.HttpHeadersName) == null)
			{
				return;
			}
			if (f.output.ProxyPassword != null)
			{
				return;
			}
			string j = f.output.o;
			if (j == null)
			{
				return;
			}
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(j, "rss", 235, 150))
			{
				f.FindItem(HttpHeaderItem.HttpHeadersName).SetAttribute("Content-Type", "application/xml");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(j, "json", 998, 923) || MelmeTro.unauth_rst.StringsEqual<string, string>(j, "odata_json", 340, 297) || MelmeTro.unauth_rst.StringsEqual<string, string>(j, "dsdefault_json", 900, 1017) || MelmeTro.unauth_rst.StringsEqual<string, string>(j, "odata_action_json", 979, 942))
			{
				f.FindItem(HttpHeaderItem.HttpHeadersName).SetAttribute("Content-Type", "application/json;charset=utf-8");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(j, "jsonp", 769, 892))
			{
				f.FindItem(HttpHeaderItem.HttpHeadersName).SetAttribute("Content-Type", "application/javascript");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(j, "atom", 593, 556) || MelmeTro.unauth_rst.StringsEqual<string, string>(j, "odata", 319, 322) || MelmeTro.unauth_rst.StringsEqual<string, string>(j, "odata_action", 158, 227))
			{
				f.FindItem(HttpHeaderItem.HttpHeadersName).SetAttribute("Content-Type", "application/atom+xml");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(j, "html", 609, 540) || MelmeTro.unauth_rst.StringsEqual<string, string>(j, "phone", 968, 949) || MelmeTro.unauth_rst.StringsEqual<string, string>(j, "phoneinfo", 949, 968))
			{
				f.FindItem(HttpHeaderItem.HttpHeadersName).SetAttribute("Content-Type", "text/html");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(j, "csv", 842, 823))
			{
				f.FindItem(HttpHeaderItem.HttpHeadersName).SetAttribute("Content-Type", "application/vnd.ms-excel");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(j, "tsv", 282, 359))
			{
				f.FindItem(HttpHeaderItem.HttpHeadersName).SetAttribute("Content-Type", "text/tsv");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(j, "infoxml", 6, 123) || MelmeTro.unauth_rst.StringsEqual<string, string>(j, "dsmetadata", 384, 509) || MelmeTro.unauth_rst.StringsEqual<string, string>(j, "dsdefault", 922, 999))
			{
				f.FindItem(HttpHeaderItem.HttpHeadersName).SetAttribute("Content-Type", "application/xml");
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(j, "iqy", 28, 97))
			{
				f.FindItem(HttpHeaderItem.HttpHeadersName).SetAttribute("Content-Type", "application/force-download");
			}
			else if (j.Equals("wsdl"))
			{
				f.FindItem(HttpHeaderItem.HttpHeadersName).SetAttribute("Content-Type", "text/xml");
			}
			else if (j.Equals("soap"))
			{
				f.FindItem(HttpHeaderItem.HttpHeadersName).SetAttribute("Content-Type", "text/xml");
			}
		}

		/// <summary>
		/// Emits name=value for every value of every attribute selected by *, with &amp; between
		/// them; names and values pass through ToPlainString, and an empty value is replaced with a
		/// single space.
		/// </summary>
		internal static string BuildQueryText(FeedElement f)
		{
			ObjectStack2 j = f.SelectItems("*", true);
			TextBuilder k = new TextBuilder();
			for (int l = 0; l < j.GetCount(); l++)
			{
				if (l != 0)
				{
					k.Append("&");
				}
				string n = (string)j.GetAt(l);
				ObjectStack2 p = f.FindValues(n, true);
				for (int q = 0; q < p.GetCount(); q++)
				{
					if (q != 0)
					{
						k.Append("&");
					}
					k.Append(ToPlainString(n));
					string s = ToPlainString((string)p.GetAt(q));
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(s, "", 586, 567))
					{
						s = " ";
					}
					if (!MelmeTro.unauth_rst.StringsEqual<string, string>(s, "", 593, 556))
					{
						k.Append("=");
						k.Append(s);
					}
				}
			}
			return k.ToString();
		}

		/// <summary>
		/// Null or empty input is returned unchanged; other text goes through transform 3.
		/// </summary>
		public static string ToStringOrEmpty(string f)
		{
			if (!(f != null && ValueHelper.MeasureStringLength<string>(f, 73, 92) > 0))
			{
				return f;
			}
			return PemEncodingHelper.TransformDefaultToText(3, f);
		}

		public static string ToPlainString(string f)
		{
			if (!(f != null && ValueHelper.MeasureStringLength<string>(f, 87, 66) > 0))
			{
				return f;
			}
			return PemEncodingHelper.TransformLatin1Text(3, f);
		}

		/// <summary>
		/// Makes a name usable as a file name: the first backslash becomes a dot and each character
		/// in the reserved list becomes an underscore. Example: a\b\c gives a.b_c, since the later
		/// backslash is only caught by the list. Null or empty input gives an empty string.
		/// </summary>
		internal static string SanitizeFileName(string f)
		{
			char[] j = new char[]{'"', '/', '*', '<', '>', '?', '\\', '|'};
			int k = 0;
			if (f == null || MelmeTro.unauth_rst.StringsEqual<string, string>(f, "", 767, 642))
			{
				return "";
			}
			if ((k = StringIndexer.IndexOf<string, string>(f, "\\", 221, 173)) != -1)
			{
				f = MessageFormatter.Concat<string, string, string>(ByteConverter.Substring(f, 0, k), ".", ByteConverter.SubstringFrom(f, k + 1), 'Ͽ', 979);
			}
			string l = "";
			for (int p = 0; p < f.Length; p++)
			{
				int n;
				for (n = 0; n < j.Length; n++)
				{
					if (ColumnVisitor.ReadCharAt<string>(f, p, 'Ǥ', 'Ƌ') == j[n])
					{
						break;
					}
				}
				if (n != j.Length)
				{
					l = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(l, "_", 360, 'ő');
				}
				else
				{
					l = ColumnVisitor.ConcatToString<object, object>(l, ColumnVisitor.ReadCharAt<string>(f, p, 'Ǣ', 'ƍ'), 394, 454);
				}
			}
			return l;
		}

		/// <summary>
		/// Built on first use by IsMobileAgent and reused afterwards.
		/// </summary>
		private static System.Text.RegularExpressions.Regex mobileAgentRegex = null;

		private static System.Text.RegularExpressions.Regex mobilePrefixRegex = null;

		/// <summary>
		/// Compiles a new Regex from pattern f on every call; an invalid pattern throws from the
		/// Regex constructor.
		/// </summary>
		public static bool IsRegexMatch(string f, string j)
		{
			System.Text.RegularExpressions.Regex l = new System.Text.RegularExpressions.Regex(f);
			System.Text.RegularExpressions.Match n = ByteStream2.MatchPattern<System.Text.RegularExpressions.Regex, string>(l, j, 29, 125);
			return RdnSequenceElement.IsSuccess<System.Text.RegularExpressions.Group>(n, 377, 'İ');
		}

		/// <summary>
		/// Appends f and a newline to the file \debug.txt when DebugEnabled is set; open and write
		/// errors are swallowed and the stream is closed in finally.
		/// </summary>
		public static void WriteDebugLog(string f)
		{
			if (!DebugEnabled)
			{
				return;
			}
			byte[] j = PemEncodingHelper.EncodeDefault(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(f, "\n", 181, '\u008C'));
			OutputStream k = null;
			try
			{
				k = (OutputStream)(System.IO.Stream)new System.IO.FileStream("\\debug.txt", System.IO.FileMode.Append, System.IO.FileAccess.Write);
				k.Write(j, 0, j.Length);
			}
			catch (System.Exception)
			{
			}
			finally
			{
				if (k != null)
				{
					try
					{
						k.Close();
					}
					catch (System.Exception)
					{
					}
				}
			}
		}

		/**
		 * This function strips the starting part of objectname eg TABLE:test -> test
		 */
		public static string GetAfterColon(string f)
		{
			string j = f;
			int k = ResponseState.FindCharIndex<string>(f, ':', 'ͱ', '͍');
			// Only the first colon splits, and text without a colon is returned as is; for example
			// a:b:c gives b:c.
			if (k > -1)
			{
				j = ByteConverter.SubstringFrom(f, k + 1);
			}
			return j;
		}

		/// <summary>
		/// Parses the text between the first ( and the last ) into attributes on j. Quote
		/// characters are removed while their content is kept, unquoted spaces and tabs are
		/// dropped, and the text is split on commas. name=value pairs set attributes; bare values
		/// go to _defaultVALUE. Example: f(a = 'x y', 3) sets a to x y and _defaultVALUE to 3.
		/// Returns true only when the parentheses enclose at least one character, so f() returns
		/// false.
		/// </summary>
		public static bool ParseFunctionArgs(string f, FeedElement j)
		{
			bool k = false;
			if (f == null)
			{
				return false;
			}
			int l = ResponseState.FindCharIndex<string>(f, '(', 'ô', 'È');
			int n = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(f, ')', 593, 621);
			if (l != -1 && n != -1 && n > l + 1)
			{
				k = true;
				f = ByteConverter.Substring(f, l + 1, n);
				TextBuilder p = new TextBuilder();
				bool q = false;
				char s = '\'';
				for (int ac = 0; ac < ValueHelper.MeasureStringLength<string>(f, 866, 887); ac++)
				{
					char ad = ColumnVisitor.ReadCharAt<string>(f, ac, 'Ί', 'ϥ');
					// Inside quotes, characters are copied verbatim until the same quote character
					// closes them; an unclosed quote keeps the rest of the text.
					if (q)
					{
						if (ad == s)
						{
							q = false;
						}
						else
						{
							p.Append(ad);
						}
					}
					else if (ad == '\'' || ad == '"')
					{
						s = ad;
						q = true;
					}
					else if (ad != ' ' && ad != '\t')
					{
						p.Append(ad);
					}
				}
				string af = ValueHelper2.ConvertToString<object>(p, 'ǹ', 474);
				string[] aj;
				// Splitting happens after the quotes are removed, so a comma inside quotes still
				// separates values.
				if (ResponseState.FindCharIndex<string>(af, ',', 'ǽ', 'ǁ') > -1)
				{
					aj = StringUtil.SplitTrimmed(af, true, ',');
				}
				else
				{
					aj = new string[] { af };
				}
				for (int ac = 0; ac < aj.Length; ac++)
				{
					l = ResponseState.FindCharIndex<string>(aj[ac], '=', '\u0094', '¨');
					if (l != -1)
					{
						j.AssignAttribute(MelmeTro.includes.infoModal_rst.GetPathPart<string>(Annotation.SliceText<string>(aj[ac], 0, l, 975, 'Ε'), 415, 424), SyncStatusTable.SubstringFrom<string>(aj[ac], l + 1, 402, 415));
					}
					else
					{
						j.AssignAttribute("_defaultVALUE", aj[ac]);
					}
				}
			}
			return k;
		}

		/// <summary>
		/// Reads script file f and sets title, rss fields, description, methods, properties, url,
		/// info links, modification date and file name as outputs, then pushes one item. Phone
		/// mode, from output.o being phone or a mobile user agent, makes the info links use
		/// phoneinfo instead of infoxml. Any exception skips the rest silently, so no item is
		/// pushed.
		/// </summary>
		public static void SetOutputs(string f, MelmeTro.MIRORELContext j, bool k)
		{
			string l = f;
			RequestContext n = ((OperationContext)j).GetSource();
			bool p = false;
			try
			{
				string q = n.output.o;
				if (!IsEmpty(q))
				{
					p = MelmeTro.unauth_rst.StringsEqual<string, string>(q, "phone", 130, 255);
				}
				// The user-agent test runs only when the output format did not already select
				// phone mode; errors reading it leave phone mode off.
				if (!p)
				{
					p = IsMobileAgent(n.PeekItem().GetValue("data:useragent"));
				}
			}
			catch (System.Exception)
			{
			}
			string ac = n.output.Audience;
			string ad = GetAppUrlOrEmpty();
			if (AuthenticatedAesStream.CheckSuffix<string, string>(ad, "/", 323, 380))
			{
				ad = ByteConverter.Substring(ad, 0, ValueHelper.MeasureStringLength<string>(ad, 886, 867) - 1);
			}
			try
			{
				FileItem af = new FileItem(l);
				ScriptDocument aj = new ScriptDocument(l);
				aj.OpenScript();
				OperationInfo an = aj.RootKeyWord.GetInfo();
				if (an != null)
				{
					string ap = null;
					bool @as = false;
					for (int at = 0; at < an.inputs.GetCount(); at++)
					{
						CompileOptions av = (CompileOptions)an.inputs.GetAt(at);
						// rss:link points at the info page when any input's separator ends in * or
						// # or the input is verbose.
						if (AuthenticatedAesStream.CheckSuffix<string, string>(av.Separator, "*", 725, 746) || AuthenticatedAesStream.CheckSuffix<string, string>(av.Separator, "#", 889, 838) || av.Verbose)
						{
							@as = true;
							break;
						}
					}
					if (!IsEmpty(an.link))
					{
						ap = an.url;
					}
					else
					{
						// The URL is built only when the script path contains the application
						// root; the part after the root is appended to the application URL, and
						// when there is no such part the URL is empty.
						int aw = StringIndexer.IndexOf<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(l, 746, 733), MelmeTro.includes.infoModal_rst.GetPathPart<string>(ac, 66, 117), 512, 624);
						if (aw != -1)
						{
							ap = MessageFormatter.Concat<string, string, string>(ad, "/", ByteTransforms.DecodeString<string>(ByteConverter.SubstringFrom(l, ValueHelper.MeasureStringLength<string>(ac, 26, 15)), '\\', '/', 268, 'Ċ'), '\u009B', 183);
						}
						else
						{
							ap = "";
						}
					}
					j.SetOutput("title", an.title);
					j.SetOutput("rss:title", an.title);
					j.SetOutput("description", an.GetDescription());
					j.SetOutput("methods", an.methods);
					j.SetOutput("properties", an.properties);
					if (k)
					{
						j.SetOutput("infoxml", an.BuildInfoXml());
					}
					j.SetOutput("url", ap);
					j.SetOutput("mdate", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", FormatTimestamp(af.GetLastWriteTicks()), 127, 'F'));
					j.SetOutput("infourl", MessageFormatter.Concat<string, string, string>(ap, "?@", p ? "phoneinfo" : "infoxml", '\u0093', 191));
					j.SetOutput("filename", GetFileNameOnly(l));
					if (!MelmeTro.unauth_rst.StringsEqual<string, string>(an.title, "", 231, 154))
					{
						j.SetOutput("rss:title", an.title);
					}
					else
					{
						// Without a title, the RSS title falls back to the script's directory
						// name.
						j.SetOutput("rss:title", af.GetDirectoryName());
					}
					if (@as)
					{
						j.SetOutput("rss:link", string.Concat(ap, "?@", p ? "phoneinfo" : "infoxml"));
					}
					else
					{
						j.SetOutput("rss:link", ap);
					}
					j.PushItem();
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Parses a request body k into j, with the item parser when l is true and the plain feed
		/// parser otherwise. Parse errors are logged as InvalidPOSTData and processing continues.
		/// Null or empty bodies are ignored.
		/// </summary>
		public static void MapPostData(RequestContext f, FeedElement j, string k, bool l)
		{
			if (k == null || MelmeTro.unauth_rst.StringsEqual<string, string>(k, "", 119, 10))
			{
				return;
			}
			try
			{
				if (l)
				{
					new FeedItemParser().ParseFeedBody(j, k, f.PeekItem(), j.HasFlag());
				}
				else
				{
					new FeedParser().ParseFeed(j, k);
				}
			}
			catch (MelmeTro.MIRORELException n)
			{
				f.config.LogException("InvalidPOSTData", n);
			}
			try
			{
				ObjectStack2 p = j.FindMatchingItems("*");
				for (int q = 0; q < p.GetCount(); q++)
				{
					string s = (string)p.GetAt(q);
					string ac = s;
					string ad = "";
					int af = StringIndexer.IndexOf<string, string>(s, ":", 901, 1013);
					if (af > 0)
					{
						ac = ByteConverter.SubstringFrom(s, af + 1);
						ad = ByteConverter.Substring(s, 0, af);
					}
					string aj = (string)j.GetAttributeTable().Get(ad);
					// Attributes whose prefix maps to either OData data namespace, or whose prefix
					// is d or data, are moved to their local name. Example: d:Name with values
					// becomes Name with the same values.
					if (aj != null && (MelmeTro.unauth_rst.StringsEqual<string, string>(aj, "http://schemas.microsoft.com/ado/2007/08/dataservices", 584, 565) || MelmeTro.unauth_rst.StringsEqual<string, string>(aj, "http://docs.oasis-open.org/odata/ns/data", 408, 485)) || MelmeTro.unauth_rst.StringsEqual<string, string>(ad, "d", 196, 185) || MelmeTro.unauth_rst.StringsEqual<string, string>(ad, "data", 949, 968))
					{
						ObjectStack2 an = j.FindValues(s, false);
						j.RemoveAttribute(s);
						j.AssignAttributeValues(ac, an);
					}
				}
			}
			catch (MelmeTro.MIRORELException ap)
			{
				f.config.LogException("FailedToMapOdataProperties", ap);
			}
		}

		public static bool PathsMatch(string f, string j)
		{
			return WildcardMatcher.MatchPattern(f, j);
		}

		/// <summary>
		/// Both arguments are normalised with GetPathPart before the wildcard match.
		/// </summary>
		public static bool PathsMatchInfo(string f, string j)
		{
			return WildcardMatcher.MatchPattern(MelmeTro.includes.infoModal_rst.GetPathPart<string>(f, 128, 183), MelmeTro.includes.infoModal_rst.GetPathPart<string>(j, 232, 223));
		}

		/// <summary>
		/// Always returns false.
		/// </summary>
		public static bool IsDisabled()
		{
			return false;
		}

		/// <summary>
		/// Throws at the first of the five fixed inputs, or of the extra names in j, whose value is
		/// a non-empty string; non-string values are ignored.
		/// </summary>
		public static void CheckGaeUnsupported(MelmeTro.MIRORELContext f, string[] j)
		{
			string[] k = new string[5];
			k[0] = "cachefile";
			k[1] = "proxy_server";
			k[2] = "proxy_user";
			k[3] = "proxy_password";
			k[4] = "proxy_port";
			for (int l = 0; l < k.Length; l++)
			{
				object n = f.GetInput(k[l]);
				if (n is string && !MelmeTro.unauth_rst.StringsEqual<string, string>((string)n, "", 787, 878))
				{
					throw new MelmeTro.MIRORELException("", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(k[l], " doesn't support in GAE platform.", 67, 'z'));
				}
			}
			if (j != null)
			{
				for (int l = 0; l < j.Length; l++)
				{
					object n = f.GetInput(j[l]);
					if (n is string && !MelmeTro.unauth_rst.StringsEqual<string, string>((string)n, "", 598, 555))
					{
						throw new MelmeTro.MIRORELException("", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(j[l], " doesn't support in GAE platform.", 684, 'ʕ'));
					}
				}
			}
		}

		/// <summary>
		/// Tests the whole agent against the keyword pattern, then, for agents longer than six
		/// characters, tests the first six against the vendor prefixes. Example: nokia6300 matches
		/// through its first six characters nokia6, while an agent of exactly six characters is
		/// never prefix-checked.
		/// </summary>
		public static bool IsMobileAgent(string f)
		{
			if (IsEmpty(f))
			{
				return false;
			}
			if (mobileAgentRegex == null)
			{
				mobileAgentRegex = new System.Text.RegularExpressions.Regex(MobileAgentPattern, System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Compiled);
			}
			if (ColumnComparer.MatchesPattern<System.Text.RegularExpressions.Regex, string>(mobileAgentRegex, f, 136, 191))
			{
				return true;
			}
			if (ValueHelper.MeasureStringLength<string>(f, 693, 672) > 6)
			{
				if (mobilePrefixRegex == null)
				{
					mobilePrefixRegex = new System.Text.RegularExpressions.Regex(MobilePrefixPattern, System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Compiled);
				}
				f = ByteConverter.Substring(f, 0, 6);
				if (ColumnComparer.MatchesPattern<System.Text.RegularExpressions.Regex, string>(mobilePrefixRegex, f, 495, 472))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Set when opening AppDb fails; nothing in this class resets it, so later GetDbConnection
		/// calls return null without trying again.
		/// </summary>
		private static bool appDbUnavailable = false;

		public static string GetTypeName(object f)
		{
			return dbops.SQLiteDataAccess.SqliteModifier.GetNamespaceName<System.Type>(MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(f, 763, 'ʢ'), 926, 949);
		}

		public static ArrayListEnumerator GetBridge(ObjectHashtable f)
		{
			return f.GetKeyList();
		}

		/// <summary>
		/// The first failure rethrows the MIRORELException; later calls return null, which
		/// RunScriptQuery reports as a driver error.
		/// </summary>
		public static System.Data.Common.DbConnection GetDbConnection()
		{
			if (appDbUnavailable)
			{
				return null;
			}
			try
			{
				return OpenDbConnection("AppDb");
			}
			catch (MelmeTro.MIRORELException)
			{
				appDbUnavailable = true;
				throw;
			}
		}

		/// <summary>
		/// Looks up connection string f, requires a non-empty provider name and a provider factory,
		/// and returns null when either is missing. The returned connection has its connection
		/// string set but is not opened. Any exception becomes a DatabaseConnection exception.
		/// </summary>
		public static System.Data.Common.DbConnection OpenDbConnection(string f)
		{
			try
			{
				System.Configuration.ConnectionStringSettings k = ConfigReader2.GetConnectionString<string, System.Configuration.ConnectionStringSettingsCollection>(Rc2CipherHelper.GetConnectionStrings('Ì', 241), f, 922, 914) as System.Configuration.ConnectionStringSettings;
				if (!(k != null && !NameValidator.IsNullOrEmpty<string>(MelmeTro.Formatters.month.GetProviderNameText<System.Configuration.ConnectionStringSettings>(k, 817, 892), 848, 'ͪ')))
				{
					return null;
				}
				System.Data.Common.DbProviderFactory l = execmodel.UnionStatement.UnionSourceColumn.GetProviderFactory<string>(HeaderCollection.GetProviderName<System.Configuration.ConnectionStringSettings>(k, 'ϙ', 932), 'ȏ', 'ɣ');
				if (l == null)
				{
					return null;
				}
				System.Data.Common.DbConnection j = ConnectionFactoryHelper.CreateConnection<System.Data.Common.DbProviderFactory>(l, 'ϸ', 914) as System.Data.Common.DbConnection;
				j.ConnectionString = k.ConnectionString;
				return j;
			}
			catch (System.Exception n)
			{
				throw new MelmeTro.MIRORELException("DatabaseConnection", MimeCodecException.GetExceptionText(n));
			}
		}

		/// <summary>
		/// Opens the AppDb connection, looks up APP_SCRIPTS by name with parameter p1 and returns
		/// the script column of the first row, or null when no row matches. Errors and failures to
		/// close the connection are wrapped as databaseconn exceptions, and the reader and
		/// connection are closed in finally blocks.
		/// </summary>
		public static string RunScriptQuery(string f)
		{
			System.Data.Common.DbConnection j = GetDbConnection();
			if (j == null)
			{
				throw new MelmeTro.MIRORELException("databaseconn", "Unable to load the specified driver.");
			}
			try
			{
				TomorrowLiteralHandler.OpenConnection<System.Data.Common.DbConnection>(j, 482, 'Ʀ');
				System.Data.Common.DbCommand k = MelmeTro.help.odata.pg_RSBenum_rst.BuildDbCommand<System.Data.Common.DbConnection>(j, 756, 671);
				System.Data.Common.DbParameter l = DbParameterFactory.CreateDbParameter<System.Data.Common.DbCommand>(k, '×', 'Õ');
				VarPAggregate.SetParameterName<string, System.Data.Common.DbParameter>(l, "p1", 914, 1006);
				ColumnMetadataResolver.SetParameterValue<object, System.Data.Common.DbParameter>(l, f, '\u0084', 154);
				MelmeTro.Formatters.isnull.AddParameter<object, System.Data.Common.DbParameterCollection>(MelmeTro.help.odata.pg_datevalueformatters_rst.GetCommandParameters<System.Data.Common.DbCommand>(k, 'ǵ', 459), l, 375, 'ė');
				CompressionStream2.SetCommandText<string, System.Data.Common.DbCommand>(k, "SELECT * FROM APP_SCRIPTS WHERE name=@p1", 66, 51);
				System.Data.Common.DbDataReader n = AesKeyStrength2.ExecuteReader<System.Data.Common.DbCommand>(k, 902, 'ϐ');
				if (n != null)
				{
					try
					{
						if (DataReaderHelper.ReadNext<System.Data.Common.DbDataReader>(n, 'Ŝ', 341))
						{
							return ValueHelper2.ConvertToString<object>(BreakOutsideLoopException.LookupValue<System.Data.Common.DbDataReader, string>(n, "script", 882, 880), 'Ƅ', 423);
						}
					}
					finally
					{
						n.Close();
					}
				}
				return null;
			}
			catch (System.Exception ac)
			{
				throw new MelmeTro.MIRORELException("databaseconn", MimeCodecException.GetExceptionText(ac));
			}
			finally
			{
				try
				{
					j.Close();
				}
				catch (System.Exception ad)
				{
					throw new MelmeTro.MIRORELException("databaseconn", MimeCodecException.GetExceptionText(ad));
				}
			}
		}

		/// <summary>
		/// Applies CORS rules from item j to the current request. l[0] returns the status: 0 by
		/// default, 403 for a rejected origin and 405 for a rejected method, and these cases also
		/// log and throw. Requests without an Origin header skip validation and get no Allow-Origin
		/// header. Returns true only for an OPTIONS request, after switching output to
		/// raw_response_bytes so the preflight answer is sent without a body; other methods return
		/// false. l needs at least one element and a web context must exist.
		/// </summary>
		public static bool ApplyCorsHeaders(MelmeTro.MIRORELLanguageService f, MelmeTro.MIRORELItem j, OperationContext k, int[] l)
		{
			l[0] = 0;
			if (!StringUtil.ParseBool(j.GetAttr("EnableCORS"), false))
			{
				return false;
			}
			HttpRequestWrapper n = ContextHolder.Current().GetRequest();
			string p = n.GetHttpMethod();
			string q = n.GetHeader("Origin");
			string s = j.GetAttr("CORSAllowOrigin");
			string ac = j.GetAttr("CORSAllowMethods");
			string ad = null;
			string af = null;
			bool aj = StringUtil.ParseBool(j.GetAttr("CORSAllowAllDomains"), false);
			if (!StringUtil.IsNullOrEmpty(q))
			{
				// With CORSAllowAllDomains the request's own origin is echoed, not *.
				if (aj)
				{
					af = q;
				}
				else if (StringUtil.IsNullOrEmpty(s))
				{
					l[0] = 403;
					ad = "CORS Error: The 'Access-Control-Allow-Origin' is empty. Please check your CORS settings";
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(s, "*", 645, 760))
				{
					af = s;
				}
				else
				{
					// Configured origins are split on commas and compared ignoring case; the first
					// match is echoed back.
					string[] an = StringUtil.x(s, true, ',', true);
					for (int ap = 0; an != null && ap < an.Length; ap++)
					{
						if (StringUtil.EqualsIgnoreCase(q, an[ap]))
						{
							af = q;
							break;
						}
					}
					if (af == null)
					{
						l[0] = 403;
						ad = MessageFormatter.Concat<string, string, string>("CORS Error: 403 Forbidden. The 'Access-Control-Allow-Origin' does not contain the origin '", q, "'. Please check your CORS settings", 'ɇ', 619);
					}
				}
				if (!StringUtil.IsNullOrEmpty(ad))
				{
					((MelmeTro.MIRORELLogService)k.GetService("log.service")).LogError(ad);
					throw new MelmeTro.MIRORELException("CORS Error", ad);
				}
				// Checked only when CORSAllowMethods is set; an empty setting allows any method.
				if (!(StringUtil.IsNullOrEmpty(ac) || DsaSubjectKey.ContainsText(ac, p, 812, 843)))
				{
					l[0] = 405;
					string[] bd = new string[5];
					bd[0] = "CORS Error: The HTTP method '";
					bd[1] = p;
					bd[2] = "' is not allowed. The 'Access-Control-Allow-Methods' does not contain the method '";
					bd[3] = p;
					bd[4] = "'. Please check your CORS settings";
					ad = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(bd, 134, 155);
					((MelmeTro.MIRORELLogService)k.GetService("log.service")).LogError(ad);
					throw new MelmeTro.MIRORELException("CORS Error", ad);
				}
			}
			MelmeTro.MIRORELItem @as = f.GetItem("_httpheaders");
			string at = j.GetAttr("CORSAllowCredentials");
			if (!StringUtil.IsNullOrEmpty(af))
			{
				@as.SetAttr("Access-Control-Allow-Origin", af);
			}
			if (ByteConverter.EqualsOrdinalIgnoreCase(at, "true"))
			{
				@as.SetAttr("Access-Control-Allow-Credentials", "true");
			}
			if (!StringUtil.EqualsIgnoreCase(p, "options"))
			{
				return false;
			}
			if (!StringUtil.IsNullOrEmpty(j.GetAttr("CORSAllowMethods")))
			{
				@as.SetAttr("Access-Control-Allow-Methods", j.GetAttr("CORSAllowMethods"));
			}
			string av = n.GetHeader("Access-Control-Request-Headers");
			string aw = j.GetAttr("CORSAllowHeaders");
			// A * header setting echoes the requested headers. Otherwise the configured list is
			// sent after CheckAllowedHeaders logs any requested header missing from it.
			if (!(StringUtil.IsNullOrEmpty(aw) || !MelmeTro.unauth_rst.StringsEqual<string, string>(aw, "*", 39, 90) || av == null))
			{
				@as.SetAttr("Access-Control-Allow-Headers", av);
			}
			else
			{
				CheckAllowedHeaders(k, av, aw);
				@as.SetAttr("Access-Control-Allow-Headers", aw);
			}
			if (!StringUtil.IsNullOrEmpty(j.GetAttr("CORSMaxAge")))
			{
				@as.SetAttr("Access-Control-Max-Age", j.GetAttr("CORSMaxAge"));
				// Vary: Origin is added only together with Max-Age.
				@as.SetAttr("Vary", "Origin");
			}
			MelmeTro.MIRORELItem ax = f.GetItem("_context");
			if (StringUtil.EqualsIgnoreCase(p, "options"))
			{
				ax.SetAttr("settings:outputFormat", "raw_response_bytes");
				return true;
			}
			return false;
		}

		/// <summary>
		/// Logs a warning for the first requested header that has no match in the allowed list,
		/// after GetPathPart normalisation on both sides, and then stops. It never throws, and it
		/// returns early when either list splits to null.
		/// </summary>
		private static void CheckAllowedHeaders(MelmeTro.MIRORELContext f, string j, string k)
		{
			TypedHashtable<string, string> l = new TypedHashtable<string, string>();
			string[] n = StringUtil.SplitText(j, true, ",");
			string[] p = StringUtil.SplitText(k, true, ",");
			if (p == null || n == null)
			{
				return;
			}
			for (int aj = 0; aj < p.Length; aj++)
			{
				string q = p[aj];
				l.Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(q, 790, 801), q);
			}
			for (int aj = 0; aj < n.Length; aj++)
			{
				string s = n[aj];
				if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(l, MelmeTro.includes.infoModal_rst.GetPathPart<string>(s, 120, 79), 893, 834))
				{
					string[] an = new string[5];
					an[0] = "The header '";
					an[1] = s;
					an[2] = "' is not allowed. The 'Access-Control-Allow-Headers' list does not contain the header '";
					an[3] = s;
					an[4] = "'. Please check your CORS settings";
					string ac = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(an, 213, 200);
					((MelmeTro.MIRORELLogService)f.GetService("log.service")).Log("warning", ac);
					return;
				}
			}
		}

		/// <summary>
		/// Passes server:* to RemoveAttribute on a non-null element.
		/// </summary>
		public static void ApplyServerSetting(FeedElement f)
		{
			if (f != null)
			{
				f.RemoveAttribute("server:*");
			}
		}
	}
}

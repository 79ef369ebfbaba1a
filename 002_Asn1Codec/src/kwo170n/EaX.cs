/*
 * Shared base for the JSON stream, holding a stored exception d, the int stack y used by
 * subclasses, a charset fin and the flag k. Static helpers turn dotted, bracketed or $-prefixed
 * path notations into slash paths rooted at /json. L rebuilds a string map keyed by such paths,
 * with its capacity picked from fio.
 */
using System;

namespace kwo170n
{
	internal class EaX
	{
		public Exception d;

		internal int[] y;

		public EaX()
		{
		}

		/// <summary>
		/// Stored in fin, which EaM.a passes to its parser as the Charset option.
		/// </summary>
		public void C(string charset)
		{
			this.fin = charset;
		}

		/// <summary>
		/// Rethrows d: a ua is thrown unchanged, anything else is wrapped in a new ua carrying
		/// StringTools.FK's text. d itself is not cleared.
		/// </summary>
		public void T()
		{
			if (this.d != null)
			{
				if (this.d is ua)
				{
					throw this.d as ua;
				}
				throw new ua("JSON parsing error.", StringTools.FK(this.d));
			}
		}

		/// <summary>
		/// Input failing the aR.h check returns "". A failure in f is ignored, and the unconverted
		/// path is scanned instead.
		/// </summary>
		public static string Q(string path)
		{
			EF result = new EF(1024);
			EF bracket = new EF(1024);
			if (aR.h<string>(path, '\u0344', '\u0321') <= 0)
			{
				return "";
			}
			try
			{
				path = EaX.f(path, true);
			}
			catch (Exception)
			{
			}
			// Bracket text is buffered and flushed at ']'. Quoted text becomes a bare segment.
			// Text passing StringTools.Kg, or equal to "i" after Http2ConnectionState.T, keeps its
			// brackets; any other text is added bare.
			bool inBracket = false;
			for (int i = 0; i < path.Length; i++)
			{
				if (RBg.m<string>(path, i, '\u0174', '\u0178') == '[')
				{
					inBracket = true;
					bracket.j(0);
				}
				else if (RBg.m<string>(path, i, '\u0105', '\u0109') == ']')
				{
					inBracket = false;
					if (RBg.m<string>(path, i - 1, '\u0130', '\u013C') == '\'')
					{
						result.l(nXk.Y<object>(bracket, 753, '\u02BC'));
					}
					else if (StringTools.Kg(nXk.Y<object>(bracket, 683, '\u02E6')) || StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(nXk.Y<object>(bracket, 585, '\u0204'), 612, '\u0243'), "i", 371, 329))
					{
						result.l("[").l(nXk.Y<object>(bracket, 732, '\u0291')).l("]");
					}
					else
					{
						result.l(nXk.Y<object>(bracket, 119, ':'));
					}
					bracket.j(0);
				}
				else if (inBracket)
				{
					// A quote right after '[' or right before ']' is left out of the bracket text.
					if (RBg.m<string>(path, i, '\u03F9', '\u03F5') != '\'' || (RBg.m<string>(path, i - 1, '\u0301', '\u030D') != '[' && RBg.m<string>(path, i + 1, '\u009E', '\u0092') != ']'))
					{
						bracket.l(RBg.m<string>(path, i, '\u024E', '\u0242'));
					}
				}
				else if (RBg.m<string>(path, i, '\u028A', '\u0286') == '\\' || RBg.m<string>(path, i, '\u00B9', '\u00B5') == '.')
				{
					result.l("/");
				}
				else if (i <= 0 || RBg.m<string>(path, i, '\u0261', '\u026D') != '/' || RBg.m<string>(path, i - 1, 'C', 'O') != '/')
				{
					result.l(RBg.m<string>(path, i, '\u01AF', '\u01A3'));
				}
			}
			path = result.ToString();
			if (!path.StartsWith("/"))
			{
				path = "/" + path;
			}
			// The /json prefix check ignores case, so /JSON/a is kept as it is.
			if (!path.ToLower().StartsWith("/json"))
			{
				path = "/json" + path;
			}
			if (path.EndsWith("/"))
			{
				path = Ek.M(path, 0, path.Length - 1);
			}
			result.j(0);
			bracket.j(0);
			return path;
		}

		public nk N(nk map)
		{
			return this.L(map, this.k);
		}

		/// <summary>
		/// Builds a map keyed by normalized path; with convert set, each value is transformed by
		/// Http2ConnectionState.T.
		/// </summary>
		public nk L(nk map, bool convert)
		{
			if (map == null)
			{
				return new nk(1);
			}
			// Capacity is the first fio entry above twice the count, or twice the count if none is
			// larger. For example, 10 entries give 20, so 23 is chosen.
			int capacity = map.x() * 2;
			for (int i = 0; i < EaX.fio.Length; i++)
			{
				if (EaX.fio[i] > capacity)
				{
					capacity = EaX.fio[i];
					break;
				}
			}
			nk result = new nk(capacity);
			object enumerator = map.k();
			while ((enumerator as a).l())
			{
				string key = (string)(enumerator as a).A();
				string item = (string)map.K(key);
				string path = EaX.Q(key);
				result.R(path, convert ? Http2ConnectionState.T<string>(item, 1020, '\u03DB') : item);
			}
			return result;
		}

		public static string i(string path)
		{
			return EaX.f(path, false);
		}

		public static string f(string path, bool keepQuotedBrackets)
		{
			// Only input where StringIndexOfProxy.V reports '$' at index 0 is rewritten; other
			// paths come back unchanged. In the scanned part, quotes toggle inQuote and are
			// dropped, and dots outside quotes become a single '/'.
			if (StringIndexOfProxy.V<string>(path, '$', '\u0239', 628) != 0)
			{
				return path;
			}
			path = Ek.n(path, 1);
			EF result = new EF("/");
			bool inQuote = false;
			char previous = '/';
			for (int i = 0; i < path.Length; i++)
			{
				if (RBg.m<string>(path, i, '\u02A3', '\u02AF') == '.')
				{
					if (inQuote)
					{
						result.l(".");
					}
					else if (result[result.x - 1] != '/')
					{
						result.l("/");
					}
				}
				else if (RBg.m<string>(path, i, '\u0237', '\u023B') == '[')
				{
					// A bracket followed by a quote becomes '/' unless keepQuotedBrackets is set.
					// For example, for the scanned text .a['b'], false gives /a/b and true gives
					// /a[b].
					if (RBg.m<string>(path, i + 1, '\u01DA', '\u01D6') != '\'')
					{
						result.l("[");
					}
					else if (keepQuotedBrackets)
					{
						if (i > 1 && RBg.m<string>(path, i - 1, '\u03B5', '\u03B9') == ']')
						{
							result.l("/");
						}
						result.l("[");
					}
					else if (result[result.x - 1] != '/')
					{
						result.l("/");
					}
				}
				else if (RBg.m<string>(path, i, '\u00CE', '\u00C2') == '\'')
				{
					inQuote = !inQuote;
				}
				else if (RBg.m<string>(path, i, '\u013D', '\u0131') == ']')
				{
					if (previous != '\'' || keepQuotedBrackets)
					{
						result.l(']');
					}
				}
				else
				{
					result.l(RBg.m<string>(path, i, '\u023B', '\u0237'));
				}
				previous = path[i];
			}
			return result.ToString();
		}

		/// <summary>
		/// When text starts with '"' and the character at aR.h minus one is also '"', the result is
		/// cut with Ek.M from index 1; otherwise text is returned unchanged.
		/// </summary>
		public static string w(string text)
		{
			if (!StringTools.jd(text) && RBg.m<string>(text, 0, '\u0115', '\u0119') == '"')
			{
				int last = aR.h<string>(text, '\u03DC', '\u03B9') - 1;
				if (RBg.m<string>(text, last, '\u0284', '\u0288') == '"')
				{
					return Ek.M(text, 1, last);
				}
			}
			return text;
		}

		protected internal string fin = "utf-8";

		/// <summary>
		/// Default convert flag for L, used by N and by EaM.qz.
		/// </summary>
		protected internal bool k = true;

		internal static int[] fio = new int[]
		{
			11,
			23,
			31,
			43,
			61,
			83,
			101,
			127,
			149,
			163,
			181,
			211,
			233,
			251,
			271,
			293,
			313,
			347,
			373,
			401
		};
	}
}

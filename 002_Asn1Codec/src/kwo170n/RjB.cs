/*
 * Setting names arrive through dx and are turned into calls on this component or its parsers. Each
 * fetch stores the URL and request method, then hands the body to XML parsing, JSON parsing or
 * plain-text delivery. Before parsing, the held fields stringProcessingOptions and o are passed to
 * the chosen parser, so changing either affects only the next parse. bp must run only after both
 * parsers exist, because it clears them. Static helpers m and X return their computed value only
 * when the key check passes.
 */
using System.Collections;

namespace kwo170n
{
	/// <summary>
	/// Fetches a document, picks the XML parser (K) or the JSON parser from the content type, and
	/// reads from whichever parsed last. lastParsedXml records which one that is. Events reach the owner only
	/// when it implements RQT.
	/// </summary>
	internal sealed class RjB: Rdp, IXmlParseListener, RHZ
	{	
		protected internal const int w = 0;
		protected internal const int F = 1;
		protected internal const int R = 2;
		protected internal const int hoz = 3;
		/// <summary>
		/// The XML parser. A few accessors read it and L(bool) writes it whatever the mode.
		/// </summary>
		protected internal RYQ K;
		private Rpg jsonParser;
		/// <summary>
		/// Starts true, so before any parse the accessors read from the XML parser.
		/// </summary>
		protected internal bool lastParsedXml = true;
		private RQT events;
		/// <summary>
		/// Always within 0 to 3, because r rejects other values. bp resets it to 0.
		/// </summary>
		private int stringProcessingOptions = 0;
		/// <summary>
		/// When the owner is not an RQT, events stays null and every forwarding method below does
		/// nothing. An CodedException thrown by the bp reset is caught, so construction always completes.
		/// </summary>
		public RjB(object owner, object settings): base(owner, settings)
		{
			object error;
			bool flag = !(owner is RQT);
			if (!flag)
			{
				this.events = (RQT) owner;
			}
			// Both parsers are created before bp runs, because bp calls K.Fx and jsonParser.i and
			// would otherwise dereference null.
			this.K = new RYQ(this, ((ComponentCore) this).A);
			this.jsonParser = new Rpg(this, ((ComponentCore) this).A);
			try
			{
				this.bp();
			}
			catch (CodedException exception)
			{
				error = exception;
			}
		}
		public override void GV(bool disposing)
		{
			// Each parser is disposed only when non-null, and both are released before the base
			// component's own cleanup runs.
			bool flag = this.K == null;
			if (!flag)
			{
				this.K.Dispose();
			}
			flag = this.jsonParser == null;
			if (!flag)
			{
				this.jsonParser.Dispose();
			}
			base.GV(disposing);
		}
		/// <summary>
		/// Handles five setting names. When setting.a() is true the call is a get, which returns
		/// the current value. Otherwise it is a set, which applies setting's value and returns "".
		/// Any other name is passed to base.dx.
		/// </summary>
		protected internal override string dx(RTZ setting)
		{
			object result;
			bool flag = !setting.y("From");
			if (!flag)
			{
				flag = !setting.a();
				if (!flag)
				{
					result = TwoPartConcatProxy.B<string, string>("", this.Kc(), 'ɀ', 592);
					return (string) result;
				}
				this.pE(setting.m());
			}
			else
			{
				flag = !setting.y("CacheContent");
				if (!flag)
				{
					flag = !setting.a();
					if (!flag)
					{
						result = ConcatProxy.K<object, object>("", this.K.bf(), '˹', 'ʆ');
						return (string) result;
					}
					this.K.Du(setting.B());
				}
				else
				{
					flag = !setting.y("ParseJSON");
					if (!flag)
					{
						// ParseJSON only acts on a set, and a get falls through to "". A set
						// re-parses the body already fetched as JSON, whatever its content type.
						flag = setting.a();
						if (!flag)
						{
							this.ParseJson();
						}
					}
					else
					{
						flag = !setting.y("AttachedFile");
						if (!flag)
						{
							flag = !setting.a();
							if (!flag)
							{
								result = ((RdH) this).J();
								return (string) result;
							}
							this.L(setting.C());
						}
						else
						{
							flag = !setting.y("StringProcessingOptions");
							if (!flag)
							{
								flag = !setting.a();
								if (!flag)
								{
									result = ConcatProxy.K<object, object>("", this.L(), '̾', '́');
									return (string) result;
								}
								// Routed through r, so an out-of-range value throws code 202 and
								// the stored value is left unchanged.
								this.r(setting.yx());
							}
							else
							{
								return base.dx(setting);
							}
						}
					}
				}
			}
			result = "";
			return (string) result;
		}
		public override void bp()
		{
			// Restores defaults: o is emptied so no post-parse selection runs, options go to 0,
			// the method is set to 4, "text/xml" is passed to bz, and both parsers are cleared.
			this.UE(-1L);
			this.o = "";
			this.stringProcessingOptions = 0;
			this.bc(ComponentCore.gfr);
			this.bq(4);
			this.bz("text/xml");
			this.K.Fx();
			this.jsonParser.i();
		}
		public override void dF(string url)
		{
			// dF, dz and jA differ only in the method number they pass to Fetch: 1, 2 and 5.
			this.Fetch(url, 1);
		}
		public override void dz(string url)
		{
			this.Fetch(url, 2);
		}
		public override void jA(string url)
		{
			this.Fetch(url, 5);
		}
		/// <summary>
		/// An CodedException from setting the method is held in pending rather than thrown, so the body that
		/// did arrive is still parsed. A parse error is thrown only when nothing is pending.
		/// Otherwise the earlier pending error is thrown at the end and wins over the parse error.
		/// </summary>
		private void Fetch(string url, int method)
		{
			System.Exception pending = null;
			// The URL is stored before the method is set, so it is kept even when bq throws.
			this.bs(url);
			System.Exception error;
			try
			{
				this.bq(method);
			}
			catch (CodedException exception)
			{
				error = exception;
				pending = error as CodedException;
			}
			bool flag;
			try
			{
				// The "xml" test runs first. A type matching both "xml" and "json" is therefore
				// parsed as XML.
				flag = MelmeTro.OdataOps.DeleteTable.t<string, string>(this.KR(), "xml", 588, 518) < 0;
				if (!flag)
				{
					this.Q();
				}
				else
				{
					flag = MelmeTro.OdataOps.DeleteTable.t<string, string>(this.KR(), "json", 759, 701) < 0;
					if (!flag)
					{
						this.ParseJson();
					}
					else
					{
						// When neither test matches, the body is turned into text from EI() and
						// bl() and sent to the owner through jo. No parser runs and lastParsedXml
						// keeps its old value, so the accessors still read the previous parse.
						this.jo(TextByteUtil.BO(this.EI(), this.bl()));
					}
				}
			}
			catch (CodedException exception)
			{
				error = exception;
				flag = !(pending == null);
				if (!flag)
				{
					throw error;
				}
			}
			flag = pending as CodedException == null;
			if (!flag)
			{
				throw pending as CodedException;
			}
		}
		/// <summary>
		/// lastParsedXml is set first so the accessors read XML results even when this method throws. Options
		/// 0 and 1 map to mode 0, and options 2 and 3 map to mode 1.
		/// </summary>
		protected internal void Q()
		{
			this.lastParsedXml = true;
			// Clears the previous XML result before the new body is parsed.
			this.K.Fx();
			this.K.O(this.stringProcessingOptions <= 1 ? 0 : 1);
			this.K.DD(TextByteUtil.Hi(this.EI()));
			// A non-empty o is applied after parsing. When Xy accepts it, the parse ends with CodedException
			// code 0 carrying the parser's UE text.
			bool flag = aR.h<string>(this.o, '̤', '́') <= 0;
			if (!flag)
			{
				flag = !this.K.Xy(this.o);
				if (!flag)
				{
					this.K.XX(this.o);
					throw new CodedException(0, this.K.UE());
				}
			}
		}
		private void ParseJson()
		{
			this.lastParsedXml = false;
			// Unlike Q, the JSON parser receives all four option values unchanged rather than a
			// two-way mode.
			this.jsonParser.i();
			this.jsonParser.L(this.stringProcessingOptions);
			this.jsonParser.yt(TextByteUtil.Hi(this.EI()));
			bool flag = aR.h<string>(this.o, 'Ɉ', 'ȭ') <= 0;
			if (!flag)
			{
				// When o is non-empty and ys accepts it, the JSON path is selected and parsing
				// ends with code 0 carrying iE() text.
				flag = !this.jsonParser.ys(this.o);
				if (!flag)
				{
					this.jsonParser.yP(this.o);
					throw new CodedException(0, this.jsonParser.iE());
				}
			}
		}
		/// <summary>
		/// This is one of several accessors (T, O, B, Wi, WO) that have no JSON counterpart. In
		/// JSON mode they return "" or an empty ObjectVector instead of throwing.
		/// </summary>
		public string T(string path)
		{
			object result = this.lastParsedXml ? this.K.Dy(path) : "";
			return result as string;
		}
		public bool v(string path)
		{
			// The path test goes to whichever parser ran last.
			bool result = this.lastParsedXml ? this.K.De(path) : this.jsonParser.ys(path);
			return result;
		}
		public bool i()
		{
			// i and L(bool) use the XML parser only, even after a JSON parse.
			bool result = this.K.YJ();
			return result;
		}
		public void L(bool value)
		{
			this.K.Dv(value);
		}
		public bool v()
		{
			bool result = this.lastParsedXml ? this.K.YX() : this.jsonParser.C();
			return result;
		}
		public void P(bool value)
		{
			// Sets the flag on both parsers, so it holds whichever format is parsed next.
			this.K.DK(value);
			this.jsonParser.y(value);
		}
		public int L()
		{
			int result = this.stringProcessingOptions;
			return result;
		}
		/// <summary>
		/// Accepts 0 to 3 inclusive and rejects anything else with CodedException code 202. The stored value
		/// takes effect at the next parse, not on data already parsed.
		/// </summary>
		public void r(int value)
		{
			bool valid = value >= 0 && !(value > 3);
			if (!valid)
			{
				throw new CodedException(202, "StringProcessingOptions may be set to 0, 1, 2, or 3.");
			}
			this.stringProcessingOptions = value;
		}
		public ObjectVector O()
		{
			object result = this.lastParsedXml ? this.K.Yg() : new ObjectVector();
			return (ObjectVector) result;
		}
		/// <summary>
		/// In JSON mode this builds a new list on every call, one RaF per item from iJ(). Each RaF
		/// takes its name from item.u() and has empty other strings and empty child vectors, then
		/// FI receives item.D(). For example, three JSON items give three elements, and no items
		/// give an empty vector.
		/// </summary>
		public ObjectVector S()
		{
			object result;
			bool flag = !this.lastParsedXml;
			if (!flag)
			{
				result = this.K.bJ();
			}
			else
			{
				object items = this.jsonParser.iJ();
				object list = new ObjectVector();
				for (int index = 0; index < ((ObjectVector) items).v(); index++)
				{
					object item = (RpR) ((ObjectVector) items).r(index);
					object element = new RaF((RaF) null, "", ((RpR) item).u(), "", "", new ObjectVector(), new ObjectVector(), 0, 0);
					((RaF) element).FI(((RpR) item).D());
					ListAddProxy.R<object, ArrayList>((ObjectVector) list, (RaF) element, 376, 283);
				}
				result = (ObjectVector) list;
			}
			return (ObjectVector) result;
		}
		public string a()
		{
			object result = this.lastParsedXml ? this.K.pw() : this.jsonParser.ii();
			return (string) result;
		}
		public string B()
		{
			object result = this.lastParsedXml ? this.K.pi() : "";
			return result as string;
		}
		public string WQ()
		{
			object result = this.lastParsedXml ? this.K.pf() : this.jsonParser.iP();
			return result as string;
		}
		public string WJ()
		{
			object result = this.lastParsedXml ? this.K.Ug() : this.jsonParser.iH();
			return result as string;
		}
		public void E(string path)
		{
			// Selects the path in the active parser with the same calls Q and ParseJson use for o.
			bool flag = !this.lastParsedXml;
			if (!flag)
			{
				this.K.XX(path);
			}
			else
			{
				this.jsonParser.yP(path);
			}
		}
		public string Wi()
		{
			object result = this.lastParsedXml ? this.K.pJ() : "";
			return (string) result;
		}
		public string Wv()
		{
			object result = this.lastParsedXml ? this.K.pg() : this.jsonParser.it();
			return (string) result;
		}
		public string WL()
		{
			object result = this.lastParsedXml ? this.K.UE() : this.jsonParser.iE();
			return (string) result;
		}
		public ObjectVector WO()
		{
			object result = this.lastParsedXml ? this.K.bX() : new ObjectVector();
			return result as ObjectVector;
		}
		public string WS()
		{
			// o is read only during Q and ParseJson, so a value set here applies from the next
			// fetch or ParseJSON on.
			object result = this.o;
			return (string) result;
		}
		public void u(string value)
		{
			this.o = value;
		}
		/// <summary>
		/// Each callback below forwards its arguments to the matching RQT method and does nothing
		/// when events is null.
		/// </summary>
		public override void YY(int code, string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.tz(code, text);
			}
		}
		public override void ds(int code)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.Md(code);
			}
		}
		public override void lk(int kind, long count, int percent, byte[] data)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.xY(kind, count, percent, data);
			}
		}
		public override void dh(int code)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.Mn(code);
			}
		}
		public override void lY(string description, int code, string text, string extra)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				// The extra argument is dropped because the RQT call takes only three values.
				this.events.Ib(description, code, text);
			}
		}
		public override void Yn(string name, bool[] flags)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.Ux(name, flags);
			}
		}
		public override void YU(int code, string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.UA(code, text);
			}
		}
		public override void Yp(string name, string value)
		{
			// Yp and Y are also suppressed while gga is non-null.
			bool skip = this.events == null || gga != null;
			if (!skip)
			{
				this.events.Ul(name, value);
			}
		}
		public override void Y(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			bool skip = this.events == null || gga != null;
			if (!skip)
			{
				this.events.o(first, second, third, fourth, fifth, flag);
			}
		}
		public override void YI(int code, string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.Ue(code, text);
			}
		}
		public override void cI(string text, int code, string detail)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.Is(text, code, detail);
			}
		}
		public override void cR(int code, string text, string detail)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.Ih(code, text, detail);
			}
		}
		public void jo(string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.MU(text);
			}
		}
		public void jq(string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.MW(text);
			}
		}
		public void lU(string first, string second, string third, bool flag)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.xI(first, second, third, flag);
			}
		}
		public void sU(string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				// sU and sW reuse the four-argument events, with text in the second position,
				// empty strings elsewhere and false.
				this.events.xI("", text, "", false);
			}
		}
		public void jG(string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.Mp(text);
			}
		}
		public void YG(string name, string[] values)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.Uc(name, values);
			}
		}
		public void jd(string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.Mo(text);
			}
		}
		public void jj(string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.Mq(text);
			}
		}
		public void jb(string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.MG(text);
			}
		}
		public void Yd(string name, string value)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.UI(name, value);
			}
		}
		public void lW(string first, string second, string third, bool flag)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.xR(first, second, third, flag);
			}
		}
		public void sW(string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.xR("", text, "", false);
			}
		}
		public void Yj(string name, string value)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.UR(name, value);
			}
		}
		/// <summary>
		/// Returns either text.Substring(startIndex) or null. The choice is made in state 6 by
		/// ((check ^ key) - 51) ^ counter == 0, and the other state changes come from table
		/// entries. counter is 0 on the first test, so substring needs check ^ key == 51. text must
		/// be a string at run time, or the cast throws.
		/// </summary>
		internal static string m<T0>(T0 text, int startIndex, short key, int check) where T0:class
		{
			string result = null;
			int counter = 0;
			int state = 1;
			char[] table1 = npL.P;
			char[] table2 = Rgd.DG;
			char[] table3 = nBY.o;
			while (true)
			{
				switch (state)
				{
				case 0:
					result = ((string) (object) text).Substring(startIndex);
					state = 11;
					break;
				case 2:
					result = null;
					state = table1[78] - 60890;
					break;
				case 3:
				case 5:
					return result;
				case 4:
				case 11:
					counter++;
					state = (key * key + key) % 2 == 0 ? table3[26] - 23724 : table2[324] - 9015;
					break;
				case 6:
					// Each pass through state 6 also writes nnu.DF[88], so every call alters that
					// shared array.
					nnu.DF[88] = (char) ((uint) nnu.DF[88] * (uint) ndg.Dc[66] & 34u);
					state = ((check ^ key) - 51 ^ counter) == 0 ? 0 : 2;
					break;
				case 7:
					state = table2[186] - 33005;
					break;
				case 9:
					state = table1[78] - 60890;
					break;
				case 10:
					state = 6;
					break;
				case 1:
					counter = 0;
					state = 6;
					break;
				default:
					state = 1;
					break;
				}
			}
		}
		/// <summary>
		/// Returns Path.IsPathRooted(path) only when the state-3 test ((check ^ key) - 15) ^
		/// counter == 0 passes, and false otherwise. On the first test counter is 0, so the rooted
		/// check needs check ^ key == 15.
		/// </summary>
		internal static bool X<T0>(T0 path, short key, int check) where T0:class
		{
			bool result = false;
			int weight = 0;
			int counter = 0;
			int state = 2;
			byte[] table1 = Mj.Du;
			char[] table2 = ndg.Dc;
			byte[] table3 = execmodel.SourcePath.Q;
			char[] table4 = FYH.A;
			while (true)
			{
				switch (state)
				{
				case 0:
					counter++;
					weight = 47;
					state = 3905 > 781 - weight * 5 ? table3[142] - 161 : 9;
					break;
				case 1:
					state = 3905 > 781 - weight * 5 ? table3[142] - 161 : 9;
					break;
				case 2:
					counter = 0;
					state = 3;
					break;
				case 3:
					state = ((check ^ key) - 15 ^ counter) == 0 ? 11 : 8;
					break;
				case 4:
					return result;
				case 5:
					state = table4[37] - 46542;
					break;
				case 7:
				case 8:
					result = false;
					state = 0;
					break;
				case 9:
				case 10:
					state = 3;
					break;
				case 11:
					result = System.IO.Path.IsPathRooted((string) (object) path);
					state = table2[473] - 32308;
					break;
				default:
					state = table1[378] - 157;
					break;
				}
			}
		}
	}
}

/*
 * Turns XML text into rows of column values and hands them to a context and an optional sink.
 * Setup (L or a) builds a parser that calls back into this class, normalizes the column maps with
 * BC and records which element paths open rows, sub-rows or wildcard rows. B feeds the text, and K
 * closes the last row and runs FlushRows. The callbacks z and V keep plain and indexed element
 * paths in step through offset stacks, resolve each attribute or element text to a column, and
 * append it through SetValue and AddValue to the open row, the open sub-row or the pending values
 * that are applied to every row. Errors raised in callbacks are stored and rethrown by the next B,
 * K or O call, while BuildColumnIndex gives column keys their final names for FlushRows and O.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;


namespace kwo170n
{
	internal partial class Ewp : EwH
	{
			/// <summary>
			/// Primary map from a normalized element path or "path@attribute" key to a column name.
			/// L builds it through i, so it is the only map that can turn on attribute filters.
			/// </summary>
			private nk columnMap;
			private nk secondaryColumnMap;
			/// <summary>
			/// Column name to the values of mapped elements or attributes found outside any row;
			/// ApplyPendingValues adds them to every row of the batch.
			/// </summary>
			protected internal nn<string, T<string>> faq;
			/// <summary>
			/// Normalized paths whose elements open a row.
			/// </summary>
			private nF rowPaths;
			private nF subRowPaths;
			/// <summary>
			/// Map whose matches are joined into one string per column, using the separator in
			/// state.jnc, instead of becoming separate values.
			/// </summary>
			private nk joinedColumnMap;
			private int outputFormat;
			private string columnPrefix;
			private bool trackRepeatOrder;
			private bool emitRepeatElementName;
			private bool lowerCaseNames;
			private int batchSize;
			private bool keepBrackets;
			private bool emitParentRows;
			private bool preserveWhitespace;
			/// <summary>
			/// Column key to position in the row lists. A position is assigned the first time its
			/// key is seen and is shared by all rows, so a column keeps one position for the whole
			/// parse.
			/// </summary>
			protected internal nk fau;
			/// <summary>
			/// Finished rows waiting for FlushRows or O; each is a p of column values indexed
			/// through fau.
			/// </summary>
			protected internal p fav;
			/// <summary>
			/// Finished sub-rows of the open row, merged with it when the row closes.
			/// </summary>
			protected internal p faw;
			/// <summary>
			/// Values of the open row.
			/// </summary>
			protected internal p fax;
			/// <summary>
			/// Values of the open sub-row.
			/// </summary>
			protected internal p E;
			/// <summary>
			/// Text of the current element. It is cleared at every start and end tag, so at an end
			/// tag it holds only the text seen since the last tag.
			/// </summary>
			protected internal EF fay;
			/// <summary>
			/// Element path with "[n]" after each repeated sibling (n from 1), kept only while
			/// state.o is set.
			/// </summary>
			protected internal EF faz;
			/// <summary>
			/// Element path without indices, kept in all cases.
			/// </summary>
			protected internal EF fullElementPath;
			protected internal EF p;
			/// <summary>
			/// Per-depth lengths of faz, fullElementPath and p, saved at each start tag and indexed
			/// by state.h so that V can cut each path back; GrowStacks doubles them.
			/// </summary>
			protected internal int[] fbb;
			protected internal int[] fullElementPathOffsets;
			protected internal int[] fbd;
			/// <summary>
			/// Normalized joined-map keys whose original key held "[0]" after its start, mapped
			/// back to that original. Such paths match the joined map only through the indexed
			/// path.
			/// </summary>
			private nk explicitIndexPaths;
			/// <summary>
			/// Namespace prefix of the current element, set only when o is on and cleared at each
			/// end tag.
			/// </summary>
			protected internal string G;
			/// <summary>
			/// Path of the element that opened the current row; "/" means the whole document is one
			/// row.
			/// </summary>
			protected internal string fbe;
			/// <summary>
			/// Path of the element that opened the current sub-row.
			/// </summary>
			protected internal string w;
			protected internal string fbf;
			/// <summary>
			/// True while inside a row.
			/// </summary>
			protected internal bool W;
			/// <summary>
			/// True while inside a sub-row.
			/// </summary>
			protected internal bool fbg;
			/// <summary>
			/// Joined-map values gathered outside rows, inside a row and inside a sub-row. The row
			/// and sub-row sets are written when their element ends; h is added to every row by
			/// ApplyPendingValues.
			/// </summary>
			internal nn<string, EF> h;
			internal nn<string, EF> fbh;
			internal nn<string, EF> fbi;
			/// <summary>
			/// True while a mapped element's subtree is being serialized, through state.t or
			/// state.g, into one column value.
			/// </summary>
			private bool capturingFragment;
			/// <summary>
			/// Path relative to the root of the captured subtree; fbk holds its length at each
			/// level.
			/// </summary>
			private EF fragmentPath;
			protected internal T<int> fbk;
			/// <summary>
			/// P is the depth used for sibling counting, fbm the attribute count of the current
			/// element, and U the sibling index of the last element counted.
			/// </summary>
			protected internal int P;
			protected internal int fbm;
			protected internal int U;
			/// <summary>
			/// Keeps namespace prefixes in sibling keys, fragment paths and generated column names.
			/// </summary>
			protected internal bool o;
			/// <summary>
			/// This flag, the next two, and state.b, state.w and state.Q are computed in L. Maps
			/// and sub-row paths set after L therefore have no effect until L runs again.
			/// </summary>
			private bool hasColumnMap;
			private bool hasSecondaryColumnMap;
			private bool hasJoinedColumnMap;
			/// <summary>
			/// Set in i when a primary-map key's last segment holds "[@".
			/// </summary>
			private bool hasAttributeFilters;
			/// <summary>
			/// Context that creates items (Is, IM) and receives them through IF when there is no
			/// sink.
			/// </summary>
			protected internal IOperationContext fbo;
			/// <summary>
			/// Parser created in L with this object as its handler; B feeds it.
			/// </summary>
			internal FBa fbp;
			/// <summary>
			/// Optional sink that receives items per row (UG) or per batch (Ud).
			/// </summary>
			protected internal nwL fbq;
			/// <summary>
			/// Error caught in a parser callback. Later callbacks return early while it is set, and
			/// ThrowIfFailed rethrows it.
			/// </summary>
			protected internal Exception recordedError;
			/// <summary>
			/// Row positions that received a null value in the open row, with fbu set while any
			/// remain; see AddValue.
			/// </summary>
			internal T<int> fbt;
			internal bool fbu;
			/// <summary>
			/// Further settings and shared state, such as charset, separator, name character,
			/// wildcard paths and fragment writers.
			/// </summary>
			private FHd.j state;
			internal p fbw;
			internal EQF q;
			/// <summary>
			/// Sets the defaults: XML output, UTF-8, "," as the joined separator, "_" for path
			/// separators in names, indexed paths and generated columns on, and no batching. A
			/// state.h of -1 means no element is open. The context is checked only after the fields
			/// are set, and a null one throws ua.
			/// </summary>
			public Ewp(IOperationContext ab) : base()
			{
				this.state.e = "utf-8";
				this.faq = new nn<string, T<string>>();
				this.rowPaths = new nF();
				this.subRowPaths = new nF();
				this.state.K = new nF();
				this.state.jnc = ",";
				this.outputFormat = FormatXml;
				this.state.F = false;
				this.state.d = true;
				this.state.o = true;
				this.state.Y = '_';
				this.columnPrefix = null;
				this.trackRepeatOrder = false;
				this.emitRepeatElementName = false;
				this.state.M = "xml:repeatElementName";
				this.lowerCaseNames = true;
				this.batchSize = -1;
				this.keepBrackets = false;
				this.emitParentRows = true;
				this.state.X = false;
				this.preserveWhitespace = true;
				this.state.S = false;
				this.fau = new nk();
				this.fav = new p();
				this.faw = new p();
				this.fax = new p();
				this.E = new p();
				this.fay = new EF();
				this.faz = new EF(1024);
				this.fullElementPath = new EF(1024);
				this.p = new EF(1024);
				this.fbb = new int[64];
				this.fullElementPathOffsets = new int[64];
				this.fbd = new int[64];
				this.state.h = -1;
				this.explicitIndexPaths = new nk();
				this.G = "";
				this.state.v = "";
				this.W = false;
				this.fbg = false;
				this.h = new nn<string, EF>();
				this.fbh = new nn<string, EF>();
				this.fbi = new nn<string, EF>();
				this.state.l = "";
				this.capturingFragment = false;
				this.fragmentPath = new EF(1024);
				this.fbk = new T<int>();
				this.fbl = new ng<nk>();
				this.P = 0;
				this.fbm = 0;
				this.U = 0;
				this.o = false;
				this.state.A = "";
				this.state.n = new nk();
				this.state.w = false;
				this.state.Q = false;
				this.hasColumnMap = false;
				this.hasSecondaryColumnMap = false;
				this.state.b = false;
				this.hasJoinedColumnMap = false;
				this.hasAttributeFilters = false;
				this.state.r = false;
				this.state.I = new nk();
				this.fbs = null;
				this.fbt = new T<int>();
				this.fbu = false;
				if (ab == null)
				{
					throw new ua("MIRORELXmlBase", "The context must be specified for MIRORELXmlBase to create items.");
				}
				this.fbo = ab;
			}

			/// <summary>
			/// Parses the text as one whole-document row, with no column map and generated columns
			/// on.
			/// </summary>
			public void T(string ab)
			{
				S(ab, (nk) null, "/", true);
			}
			/// <summary>
			/// Parses the text with ac as the single row path.
			/// </summary>
			public void K(string ab, string ac)
			{
				S(ab, (nk) null, ac, true);
			}
			/// <summary>
			/// Wraps one row path in a list for D.
			/// </summary>
			public void S(string ab, nk ac, string ae, bool af)
			{
				ng<string> paths = new ng<string>();
				paths.Add(ae);
				D(ab, ac, paths, af);
			}
			/// <summary>
			/// Runs setup, parse and finish in the order they need: L builds the parser that B
			/// uses, and K must follow B to close the last row and flush.
			/// </summary>
			public void D(string ab, nk ac, ng<string> ae, bool af)
			{
				this.L(ac, ae, af);
				B(ab);
				K();
			}
			/// <summary>
			/// Setup only; an empty path gives an empty list, which L treats as the document root.
			/// </summary>
			public void a(nk ab, string ac, bool ae)
			{
				ng<string> paths = new ng<string>();
				if (ac.Length > 0)
				{
					paths.Add(ac);
				}
				this.L(ab, paths, ae);
			}
			/// <summary>
			/// Creates a fresh parser bound to this handler and passes it options as "Name=Value"
			/// strings. The charset and whitespace setting are read here, so BA must run first; v
			/// also updates a parser that already exists. ae decides whether unmapped content
			/// inside rows gets generated columns.
			/// </summary>
			public void L(nk ab, ng<string> ac, bool ae)
			{
				this.fbp = new FBa((EwH) this);
				this.fbp.g(false);
				this.fbp.D(false);
				this.fbp.VO("CacheContent=False");
				this.fbp.VO("Charset=" + this.state.e);
				this.fbp.VO("StringProcessingOptions=1");
				this.fbp.VO("DisableEvalEntityEvent=True");
				this.fbp.VO("PreserveWhitespace=" + this.preserveWhitespace);
				this.state.d = ae;
				this.columnMap = this.i(ab, (nk) null, true);
				// An empty list or a first path of "/" makes the whole document one row: W starts
				// true, and since no element path equals "/", only K closes that row.
				if (ac.h() == 0 || ac.Get(0) == "/")
				{
					this.rowPaths.Add("/");
					this.fbe = "/";
					this.W = true;
				}
				else
				{
					for (int index = 0; index < ac.h(); index++)
					{
						string path = ac.Get(index);
						if (path.EndsWith("/*"))
						{
							this.state.K.Add(path);
						}
						else
						{
							this.rowPaths.Add(this.BC(path));
						}
					}
				}
				// Drops the rows, sub-rows and cached items of a previous parse, and lets pending
				// values be applied again.
				this.fav.Clear();
				this.faw.Clear();
				this.fbs = null;
				this.state.r = false;
				this.state.w = this.subRowPaths.Count > 0;
				this.state.Q = this.state.K.Count > 0;
				this.hasColumnMap = this.columnMap != null && this.columnMap.Count > 0;
				this.hasSecondaryColumnMap = this.secondaryColumnMap != null && this.secondaryColumnMap.Count > 0;
				this.state.b = this.state.u != null && this.state.u.Count > 0;
				this.hasJoinedColumnMap = this.joinedColumnMap != null && this.joinedColumnMap.Count > 0;
			}
			/// <summary>
			/// Rethrows any stored callback error, then gives the text to the parser (y) and calls
			/// KI on it. Errors raised in callbacks during this call are only stored, so they
			/// surface at the next K or O.
			/// </summary>
			public void B(string ab)
			{
				ThrowIfFailed();
				this.fbp.y(ab);
				this.fbp.KI();
			}
			/// <summary>
			/// Closes a row still open when parsing stops, as in the whole-document case, by
			/// copying fax into a new row, then flushes.
			/// </summary>
			public void K()
			{
				ThrowIfFailed();
				if (this.fax.Count > 0)
				{
					p row = new p();
					row.AddRange(this.fax);
					this.fav.Add(row);
					this.fax.Clear();
				}
				FlushRows();
			}
			/// <summary>
			/// Sets state.F, which m() reads back. When it is set, FlushRows and O hand each row
			/// and the column index to the item as they are (Yp, Yo, Yn), and names skip
			/// StringTools.jM but may be lower-cased.
			/// </summary>
			public void L(bool ab)
			{
				this.state.F = ab;
			}
			public bool m()
			{
				return this.state.F;
			}
			/// <summary>
			/// Lower-casing applies only when m() is true.
			/// </summary>
			public void u(bool ab)
			{
				this.lowerCaseNames = ab;
			}
			public void v(bool ab)
			{
				this.preserveWhitespace = ab;
				if (this.fbp != null)
				{
					this.fbp.VO("PreserveWhitespace=" + ab);
				}
			}
			/// <summary>
			/// When set, AddValue keeps the first value of a column in a row and drops later ones
			/// instead of building a list.
			/// </summary>
			public void J(bool ab)
			{
				this.state.S = ab;
			}
			public void N(bool ab)
			{
				this.o = ab;
			}
			/// <summary>
			/// Turns indexed paths (faz) on or off. When off, repeated siblings share one path, and
			/// sibling counting runs only during fragment capture.
			/// </summary>
			public void C(bool ab)
			{
				this.state.o = ab;
			}
			/// <summary>
			/// Prefix added as "prefix:name" to final column names that contain no colon.
			/// </summary>
			public void O(string ab)
			{
				this.columnPrefix = ab;
			}
			/// <summary>
			/// Keeps "[" and "]" in generated names; otherwise "[" becomes the name character and
			/// "]" is dropped.
			/// </summary>
			public void K(bool ab)
			{
				this.keepBrackets = ab;
			}
			/// <summary>
			/// When set together with generated columns, an element that had child elements gets no
			/// generated column of its own.
			/// </summary>
			public void g(bool ab)
			{
				this.state.X = ab;
			}
			/// <summary>
			/// Sub-row paths must be added before L, which derives state.w from them.
			/// </summary>
			public void H(string ab)
			{
				this.subRowPaths.Add(this.BC(ab));
			}
			public void r(ng<string> ab)
			{
				for (int index = 0; index < ab.h(); index++)
				{
					this.subRowPaths.Add(this.BC(ab.Get(index)));
				}
			}
			/// <summary>
			/// The secondary map is checked only against the plain path at end tags.
			/// </summary>
			public void BT(nk ab)
			{
				this.secondaryColumnMap = this.BI(ab);
			}
			/// <summary>
			/// Fragment map, with keys matched as given against the full or wildcard path. The
			/// whole subtree of a matched element inside a row becomes one serialized value in the
			/// mapped column.
			/// </summary>
			public void BB(nk ab)
			{
				this.state.u = ab;
			}
			/// <summary>
			/// Normalizes the joined map and records in explicitIndexPaths the keys that used
			/// "[0]".
			/// </summary>
			public void Bx(nk ab)
			{
				this.joinedColumnMap = this.u(ab, this.explicitIndexPaths);
			}
			/// <summary>
			/// Compared case-insensitively with "xml" and "json"; any other value leaves the format
			/// unchanged.
			/// </summary>
			public void BL(string ab)
			{
				ab = ab.ToLower();
				if (ab == fam)
				{
					this.outputFormat = FormatXml;
				}
				else if (ab == x)
				{
					this.outputFormat = FormatJson;
				}
			}
			public void Bd(string ab)
			{
				this.state.jnc = ab;
			}
			/// <summary>
			/// Character that replaces "/" and "[" in generated names.
			/// </summary>
			public void Bu(char ab)
			{
				this.state.Y = ab;
			}
			/// <summary>
			/// When set, each resolved element value also writes an "xml:repeatElementOrder" value
			/// naming its column or mapped name.
			/// </summary>
			public void Bv(bool ab)
			{
				this.trackRepeatOrder = ab;
			}
			/// <summary>
			/// When false and sub-row paths exist, a row that has no sub-rows is not emitted.
			/// </summary>
			public void BJ(bool ab)
			{
				this.emitParentRows = ab;
			}
			public void BA(string ab)
			{
				this.state.e = ab;
			}
			public void BY(nwL ab)
			{
				this.fbq = ab;
			}
			/// <summary>
			/// A positive size flushes rows each time that many are held and clears them after each
			/// flush; with a sink as well, the rows go to it as one list per flush.
			/// </summary>
			public void Bq(int ab)
			{
				this.batchSize = ab;
			}
			/// <summary>
			/// Adds state.M ("xml:repeatElementName" by default), holding the local name of the
			/// element that opened the row.
			/// </summary>
			public void BN(bool ab)
			{
				this.emitRepeatElementName = ab;
			}
			/// <summary>
			/// Normalizes a path so that map keys and runtime paths compare equal. Worked:
			/// "ns:root\ns:item[0]/" becomes "/ns:root/ns:item[0]" after slash fixing, then loses
			/// "[0]", and each segment then loses the text up to its first colon, giving
			/// "/root/item". Empty segments from "//" are skipped, and other indices such as "[1]"
			/// stay.
			/// </summary>
			public string BC(string ab)
			{
				if (ab.Length <= 0)
				{
					return "";
				}
				ab = ab.Replace("\\", "/");
				if (!ab.StartsWith("/"))
				{
					ab = "/" + ab;
				}
				if (ab.EndsWith("/"))
				{
					ab = ab.Substring(0, ab.Length - 1);
				}
				ab = ab.Replace("[0]", "");
				string[] segments = ab.Split(new string[] { "/" }, StringSplitOptions.None);
				ab = "";
				for (int index = 0; index < segments.Length; index++)
				{
					string segment = segments[index];
					if (string.IsNullOrEmpty(segment))
					{
						continue;
					}
					int colon = segment.IndexOf(':');
					// Only the last segment can keep a "[...]" filter, with whitespace and
					// "&quot;" removed, e.g. "x:a/b[@k = &quot;v&quot;]" becomes "/a/b[@k=v]".
					if (index == segments.Length - 1 && segment.IndexOf('[') > 0)
					{
						int bracket = segment.IndexOf('[');
						colon = segment.IndexOf(':', 0, bracket);
						ab = ab + "/" + segment.Substring(colon + 1, bracket - (colon + 1));
						string filter = Regex.Replace(segment.Substring(bracket), "\\s+|&quot;", "");
						ab = ab + filter;
					}
					else
					{
						ab = ab + "/" + segment.Substring(colon + 1);
					}
				}
				return ab;
			}
			/// <summary>
			/// Normalizes a map without recording index paths or attribute filters.
			/// </summary>
			public nk BI(nk ab)
			{
				return this.u(ab, (nk) null);
			}
			public nk u(nk ab, nk ac)
			{
				return this.i(ab, ac, false);
			}
			/// <summary>
			/// Builds a new map with BC-normalized keys and the same values; null input gives an
			/// empty map. If two keys normalize alike, the one enumerated later wins. When ac is
			/// given, it maps a normalized key back to an original holding "[0]" after its start;
			/// ae lets a "[@" filter in the last segment turn on hasAttributeFilters.
			/// </summary>
			public nk i(nk ab, nk ac, bool ae)
			{
				nk result = new nk();
				if (ab == null)
				{
					return result;
				}
				foreach (object entry in ab.Keys)
				{
					string key = (string) entry;
					string column = (string) ab[key];
					string path = this.BC(key);
					result[path] = column;
					if (ac != null && key.IndexOf("[0]") > 0)
					{
						ac[path] = key;
					}
					if (ae && !this.hasAttributeFilters && path.Substring(path.LastIndexOf('/')).Contains("[@"))
					{
						this.hasAttributeFilters = true;
					}
				}
				return result;
			}
			/// <summary>
			/// Rethrows a stored ua as is and wraps any other exception in ua, with a message from
			/// StringTools.FK. The error stays stored, so later B, K and O calls throw it again.
			/// </summary>
			private void ThrowIfFailed()
			{
				if (this.recordedError != null)
				{
					if (this.recordedError is ua)
					{
						throw (ua) this.recordedError;
					}
					throw new ua("XML parsing error.", StringTools.FK(this.recordedError));
				}
			}
			/// <summary>
			/// Gives each column key a final name and returns state.I, which maps name to position.
			/// The name comes from the first map holding the key, in the order primary, secondary,
			/// fragment, joined, and is otherwise the key itself. state.I is only added to, and a
			/// name already present keeps its earliest position, so when two keys end with one
			/// name, only that position's values are emitted.
			/// </summary>
			private nk BuildColumnIndex()
			{
				foreach (object entry in this.fau.Keys)
				{
					string key = (string) entry;
					int position = (int) this.fau[key];
					string name;
					if (this.hasColumnMap && this.columnMap.ContainsKey(key))
					{
						name = (string) this.columnMap[key];
					}
					else if (this.hasSecondaryColumnMap && this.secondaryColumnMap.ContainsKey(key))
					{
						name = (string) this.secondaryColumnMap[key];
					}
					else if (this.state.b && this.state.u.ContainsKey(key))
					{
						name = (string) this.state.u[key];
					}
					else if (this.hasJoinedColumnMap && this.joinedColumnMap.ContainsKey(key))
					{
						name = (string) this.joinedColumnMap[key];
					}
					else
					{
						name = key;
					}
					// Names are passed through StringTools.jM unless m() is set; for names with "@", each
					// part is converted separately and the "@" is kept.
					if (!this.m())
					{
						if (name.IndexOf('@') > 0)
						{
							string[] parts = name.Split(new string[] { "@" }, StringSplitOptions.None);
							StringBuilder builder = new StringBuilder();
							for (int index = 0; index < parts.Length; index++)
							{
								builder.Append(StringTools.jM(parts[index]));
								if (index < parts.Length - 1)
								{
									builder.Append("@");
								}
							}
							name = builder.ToString();
						}
						else
						{
							name = StringTools.jM(name);
						}
					}
					if (!string.IsNullOrEmpty(this.columnPrefix) && name.IndexOf(':') < 0)
					{
						name = this.columnPrefix + ":" + name;
					}
					if (this.lowerCaseNames && this.m())
					{
						name = name.ToLower();
					}
					if (!this.state.I.ContainsKey(name))
					{
						this.state.I[name] = position;
					}
				}
				return this.state.I;
			}
			/// <summary>
			/// Adds every value collected outside rows (faq, plus the joined values in h) to each
			/// held row, once per batch: state.r blocks a second run until L or a batched flush
			/// resets it. Values go in through AddValue, so a row that already has that column gets
			/// a list.
			/// </summary>
			private void ApplyPendingValues()
			{
				if (this.state.r)
				{
					return;
				}
				for (int row = 0; row < this.fav.Count; row++)
				{
					foreach (object entry in this.faq.Keys)
					{
						string key = (string) entry;
						foreach (object value in this.faq.e(key))
						{
							this.AddValue((p) this.fav[row], key, (string) value);
						}
					}
					if (this.hasJoinedColumnMap)
					{
						foreach (object entry in this.h.Keys)
						{
							string key = (string) entry;
							this.AddValue((p) this.fav[row], key, this.h.e(key).ToString());
						}
					}
				}
				this.state.r = true;
			}
			/// <summary>
			/// Turns each held row into an item and delivers it. Without m(), a child item from IM
			/// receives, for each indexed column whose position lies within the row, a list (el) or
			/// a string (xz), and is attached with YW. Positions past the row's end are skipped,
			/// because rows made before a column first appeared are shorter.
			/// </summary>
			private void FlushRows()
			{
				bool batched = this.fbq != null && this.batchSize > 0;
				this.ApplyPendingValues();
				nk columns = this.BuildColumnIndex();
				if (batched)
				{
					this.fbs = new ng<IScriptItem>();
				}
				for (int row = 0; row < this.fav.Count; row++)
				{
					IScriptItem item;
					if (batched)
					{
						item = (IScriptItem) this.fbo.IM();
					}
					else
					{
						item = (IScriptItem) this.fbo.Is();
					}
					if (this.m())
					{
						item.Yp(true);
						item.Yo((p) this.fav[row]);
						item.Yn(columns);
					}
					else
					{
						IScriptItem child = (IScriptItem) this.fbo.IM();
						p values = (p) this.fav[row];
						int count = values.Count;
						foreach (object entry in columns.Keys)
						{
							string name = (string) entry;
							int position = (int) columns[name];
							if (position < count)
							{
								if (values[position] is p)
								{
									child.el(name, (p) values[position]);
								}
								else
								{
									child.xz(name, (string) values[position]);
								}
							}
						}
						item.YW(child);
					}
					// Delivery: with no sink the context's IF is called per row; with a sink but
					// no batching UG gets the context per row; with batching the items are
					// collected and given to Ud once.
					if (this.fbq == null)
					{
						this.fbo.IF();
					}
					else if (!batched)
					{
						this.fbq.UG(this.fbo);
					}
					else
					{
						this.fbs.Add(item);
					}
				}
				if (batched)
				{
					this.fbq.Ud(this.fbs);
				}
				// Clearing after each batch keeps fav to one batch and lets the next batch receive
				// the pending values. Without batching the rows stay, so O can build items from
				// them afterwards.
				if (this.batchSize > 0)
				{
					this.fav.Clear();
					this.state.r = false;
				}
			}
			/// <summary>
			/// Returns the cached items when a batched flush or an earlier call left some.
			/// Otherwise it closes any open row, builds one IM item per row with the values set on
			/// it directly (no child item), and caches the list. ApplyPendingValues does nothing
			/// here if K already ran, so pending values are not added twice.
			/// </summary>
			public ng<IScriptItem> O()
			{
				if (this.fbs != null && this.fbs.h() > 0)
				{
					return this.fbs;
				}
				ThrowIfFailed();
				if (this.fax.Count > 0)
				{
					p row = new p();
					row.AddRange(this.fax);
					this.fav.Add(row);
					this.fax.Clear();
				}
				this.ApplyPendingValues();
				nk columns = this.BuildColumnIndex();
				this.fbs = new ng<IScriptItem>();
				for (int row = 0; row < this.fav.Count; row++)
				{
					IScriptItem item = (IScriptItem) this.fbo.IM();
					if (this.m())
					{
						item.Yp(true);
						item.Yo((p) this.fav[row]);
						item.Yn(columns);
					}
					else
					{
						p values = (p) this.fav[row];
						int count = values.Count;
						foreach (object entry in columns.Keys)
						{
							string name = (string) entry;
							int position = (int) columns[name];
							if (position < count)
							{
								if (values[position] is p)
								{
									item.el(name, (p) values[position]);
								}
								else
								{
									item.xz(name, (string) values[position]);
								}
							}
						}
					}
					this.fbs.Add(item);
				}
				return this.fbs;
			}
			/// <summary>
			/// Number of rows held; after a batched flush, this counts only the rows since that
			/// flush.
			/// </summary>
			public int L()
			{
				return this.fav.Count;
			}
			/// <summary>
			/// Numbers repeated siblings and appends "[n]" to the indexed paths. fbl holds one
			/// name-to-count map per depth: a map is added when a new depth is reached, and maps
			/// deeper than the new element are cleared so that counts restart under each new
			/// parent. Worked: three &lt;item&gt; children of one parent get counts 0, 1 and 2, so
			/// their paths end "item", "item[1]" and "item[2]". Row and sub-row elements are not
			/// numbered, so every row's paths start alike.
			/// </summary>
			private void CountSibling(string ab)
			{
				this.P++;
				int depth = this.fbl.h();
				if (depth < this.P)
				{
					this.fbl.Add(new nk());
				}
				else if (this.P < depth)
				{
					for (int level = this.P; level < depth; level++)
					{
						this.fbl.Get(level).Clear();
					}
				}
				string current = this.state.o ? this.faz.ToString() : this.fullElementPath.ToString();
				if (current == this.fbe || this.subRowPaths.Contains(current))
				{
					this.U = 0;
				}
				else
				{
					if (this.o)
					{
						ab = this.G + ":" + ab;
					}
					int count = 0;
					nk siblings = this.fbl.Get(this.P - 1);
					if (siblings.ContainsKey(ab))
					{
						count = (int) siblings[ab];
						count++;
						siblings[ab] = count;
					}
					else
					{
						siblings[ab] = count;
					}
					this.U = count;
					if (this.U >= 1)
					{
						if (this.state.o)
						{
							this.faz.l("[").l(this.U).l("]");
						}
						if (this.capturingFragment)
						{
							this.fragmentPath.l("[").l(this.U).l("]");
						}
					}
				}
			}
			/// <summary>
			/// Builds a generated column name from the indexed path relative to the row root;
			/// inside a sub-row it uses the plain path instead. It then replaces "/", and "["
			/// unless keepBrackets is set, with state.Y and drops "." and "]". Worked: with row
			/// "/r/item" and path "/r/item/price[1]", "price[1]" becomes "price_1"; with root "/",
			/// "/a/b" becomes "a_b". At the row element itself, ab stays "/" and the name is "_".
			/// </summary>
			private string BuildColumnName(string ab)
			{
				if (this.fbg)
				{
					if (this.w.Length <= this.fullElementPath.x)
					{
						ab = this.fullElementPath.ToString().Substring(this.fbe.Length + (this.fbe == "/" ? 0 : 1));
					}
				}
				else if (this.W)
				{
					int rootLength = this.fbe.Length;
					if (rootLength == 1 && this.fbe == "/")
					{
						ab = this.state.o ? this.faz.ToString().Substring(rootLength) : this.fullElementPath.ToString().Substring(rootLength);
					}
					else if (rootLength < (this.state.o ? this.faz.x : this.fullElementPath.x))
					{
						ab = this.state.o ? this.faz.ToString().Substring(rootLength + 1) : this.fullElementPath.ToString().Substring(rootLength + 1);
					}
				}
				char[] chars = new char[ab.Length];
				int length = 0;
				for (int index = 0; index < ab.Length; index++)
				{
					char current = ab[index];
					if (current == '/' || (current == '[' && !this.keepBrackets))
					{
						chars[length] = this.state.Y;
						length++;
					}
					else if (current != '.' && (current != ']' || this.keepBrackets))
					{
						chars[length] = current;
						length++;
					}
				}
				return new string(chars, 0, length);
			}
			/// <summary>
			/// Character data is appended to the element text unless an error is stored; a failure
			/// is stored, not thrown.
			/// </summary>
			public void nx(string ab)
			{
				if (this.recordedError == null)
				{
					try
					{
						this.fay.l(ab);
					}
					catch (Exception ex)
					{
						this.recordedError = ex;
					}
				}
			}
			/// <summary>
			/// Start-tag callback. ac is the element name, with any prefix dropped; when o is set,
			/// ae supplies the prefix. It saves path lengths, extends the paths, numbers siblings,
			/// decides whether the element opens a row, sub-row or fragment capture, and then maps
			/// each attribute; exceptions are stored.
			/// </summary>
			public void z(string ab, string ac, string ae, bool af)
			{
				if (this.recordedError != null)
				{
					return;
				}
				// Grows the offset stacks before state.h would move past their last slot.
				if (this.state.h == this.fbb.Length - 1)
				{
					this.GrowStacks();
				}
				if (this.o)
				{
					int prefixEnd = ae.IndexOf(':');
					if (prefixEnd > 0)
					{
						this.G = ae.Substring(0, prefixEnd);
					}
				}
				int nameStart = ac.IndexOf(':');
				if (nameStart > 0)
				{
					ac = ac.Substring(nameStart + 1);
				}
				try
				{
					// Records the parent path (the child is not yet added), so that V skips a
					// generated column for elements that have children.
					if (this.state.X && this.state.d)
					{
						string current = this.state.o ? this.faz.ToString() : this.fullElementPath.ToString();
						if (!this.state.n.ContainsKey(current))
						{
							this.state.n[current] = "";
						}
					}
					string wildcard = "";
					if (this.state.Q)
					{
						wildcard = (this.state.o ? this.faz.ToString() : this.fullElementPath.ToString()) + "/*";
					}
					this.state.h++;
					this.fbm = this.fbp.KK();
					this.fullElementPathOffsets[this.state.h] = this.fullElementPath.x;
					this.fullElementPath.l("/").l(ac);
					if (this.state.o)
					{
						this.fbb[this.state.h] = this.faz.x;
						this.faz.l("/").l(ac);
					}
					if (this.state.Q)
					{
						this.fbd[this.state.h] = this.p.x;
						this.p.l("/").l(ac);
					}
					if (this.capturingFragment)
					{
						this.fbk.Add(this.fragmentPath.x);
						this.fragmentPath.l("/").l(this.o ? this.G + ":" : "").l(ac);
					}
					if (this.hasJoinedColumnMap)
					{
						this.state.v = this.state.o ? this.faz.ToString() : this.fullElementPath.ToString();
					}
					if (this.state.o || this.capturingFragment)
					{
						this.CountSibling(ac);
					}
					string path = this.fullElementPath.ToString();
					if (!this.W)
					{
						if (this.state.Q && this.state.K.Contains(wildcard))
						{
							this.fbf = wildcard;
							this.p.j(0);
							this.fbd = new int[this.fbb.Length];
							for (int level = 0; level <= this.state.h; level++)
							{
								this.fbd[level] = this.fbb[level];
							}
							this.p.l(wildcard);
							this.fbe = path;
							this.U = 0;
							this.W = true;
							this.state.A = ac;
						}
						else if (this.rowPaths.Contains(path) || (this.state.o && this.rowPaths.Contains(this.faz.ToString())))
						{
							this.W = true;
							this.state.A = ac;
							this.fbe = path;
							this.faz.j(0);
							this.faz.l(path);
							this.U = 0;
						}
					}
					if (this.state.w && this.subRowPaths.Contains(path))
					{
						this.fbg = true;
						this.w = path;
						this.U = 0;
					}
					// Starts a capture when a fragment-map key matches the full or wildcard path;
					// the writer for the output format is created once and reset on later
					// captures.
					if (this.state.b && !this.capturingFragment && this.W)
					{
						if (this.state.u.ContainsKey(path) || this.state.u.ContainsKey(this.p.ToString()))
						{
							this.capturingFragment = true;
							this.fragmentPath.j(0);
							this.fbk.Clear();
							this.fbk.Add(this.fragmentPath.x);
							this.fragmentPath.l("/").l(this.o ? this.G + ":" : "").l(ac);
							// CountSibling was skipped above when indexing is off and no capture
							// was running, so it is called here to keep P in step with the
							// decrement in V.
							if (!this.state.o)
							{
								this.CountSibling(ac);
							}
							if (this.outputFormat == FormatXml)
							{
								if (this.state.t == null)
								{
									this.state.t = new EQF();
								}
								else
								{
									this.state.t.w();
								}
								this.state.t.r(false);
							}
							else if (this.outputFormat == FormatJson)
							{
								if (this.state.g == null)
								{
									this.state.g = new EQk();
								}
								else
								{
									this.state.g.T();
								}
								this.state.g.Q(true);
							}
						}
					}
					// state.l keeps an attribute filter found on this element; V uses it to pick a
					// filtered map key.
					this.state.l = "";
					for (int index = 0; index < this.fbm; index++)
					{
						string column = null;
						string fullKey = (this.state.o ? this.faz.ToString() : path) + "@" + this.fbp.hf(index);
						string plainKey = path + "@" + this.fbp.hf(index);
						string joinedKey = this.hasJoinedColumnMap ? this.state.v + "@" + this.fbp.hf(index) : "";
						// Primary-map attribute: outside a row, the value goes to faq under the
						// column name, to be added to every row later; inside a row, the key
						// itself becomes the column.
						if (this.hasColumnMap && this.columnMap.ContainsKey(fullKey))
						{
							if (!this.W)
							{
								column = (string) this.columnMap[fullKey];
								if (!this.faq.ContainsKey(column))
								{
									this.faq.t(column, new T<string>());
								}
								this.faq.e(column).Add(this.fbp.hS(index));
								column = null;
							}
							else
							{
								column = fullKey;
							}
						}
						else if (this.hasColumnMap && this.fbg && this.columnMap.ContainsKey(path))
						{
							column = plainKey;
						}
						else if (this.hasJoinedColumnMap && (this.joinedColumnMap.ContainsKey(joinedKey) || (this.joinedColumnMap.ContainsKey(plainKey) && !this.explicitIndexPaths.ContainsKey(plainKey))))
						{
							// Joined-map attribute: when the indexed key has no non-empty entry,
							// the plain key is used instead. The value is appended with state.jnc
							// to the sub-row, row or outside accumulator, so two matches in one
							// row give "a,b".
							column = joinedKey;
							if (string.IsNullOrEmpty((string) this.joinedColumnMap[joinedKey]))
							{
								column = plainKey;
							}
							if (this.fbg)
							{
								if (this.fbi.ContainsKey(column))
								{
									this.fbi.e(column).l(this.state.jnc).l(this.fbp.hS(index));
								}
								else
								{
									this.fbi.t(column, new EF(this.fbp.hS(index)));
								}
							}
							else if (this.W)
							{
								if (this.fbh.ContainsKey(column))
								{
									this.fbh.e(column).l(this.state.jnc).l(this.fbp.hS(index));
								}
								else
								{
									this.fbh.t(column, new EF(this.fbp.hS(index)));
								}
							}
							else
							{
								if (this.h.ContainsKey(column))
								{
									this.h.e(column).l(this.state.jnc).l(this.fbp.hS(index));
								}
								else
								{
									this.h.t(column, new EF(this.fbp.hS(index)));
								}
							}
							column = null;
						}
						else if (this.state.d && this.W)
						{
							// Generated attribute columns are the element's generated name plus
							// "@" and the attribute name, e.g. "price_1@cur".
							column = this.BuildColumnName("/") + "@" + this.fbp.hf(index);
							if (this.o && !string.IsNullOrEmpty(this.G))
							{
								column = this.G + ":" + column;
							}
						}
						if (column != null)
						{
							if (this.capturingFragment)
							{
								// During capture, attributes go only into an XML fragment; JSON
								// output leaves them out.
								if (this.outputFormat == FormatXml)
								{
									this.WriteFragmentValue(this.fragmentPath.ToString() + "@" + this.fbp.hf(index), this.fbp.hS(index));
								}
							}
							else
							{
								this.SetValue(column, this.fbp.hS(index));
							}
						}
						if (this.hasAttributeFilters)
						{
							// Worked: <price cur="usd"> gives the filter "[@cur=usd]", which is
							// kept when the primary map holds the path with that filter, in the
							// form BC writes such keys.
							string filter = "[@" + this.fbp.hf(index) + "=" + this.fbp.hS(index) + "]";
							string filteredPath = (this.state.o ? this.faz.ToString() : path) + filter;
							string plainFilteredPath = path + filter;
							if (this.columnMap.ContainsKey(filteredPath) || this.columnMap.ContainsKey(plainFilteredPath))
							{
								this.state.l = filter;
							}
						}
					}
				}
				catch (Exception ex)
				{
					this.recordedError = ex;
				}
				// Element text is cleared at each start tag, so text before a child element is not
				// part of the parent's value.
				this.fay.j(0);
			}
			/// <summary>
			/// End-tag callback. It resolves the element's text to a column in this order: primary
			/// map on the indexed path, secondary map on the plain path, joined map, primary map
			/// inside a sub-row, primary map on the wildcard path, attribute-filtered key, then a
			/// generated name. It then closes a row or sub-row whose element ends, checks tag
			/// balance and cuts the paths back.
			/// </summary>
			public void V(string ab, string ac, string ae, bool af)
			{
				if (this.recordedError != null)
				{
					return;
				}
				if (this.state.o || this.capturingFragment)
				{
					// Matches the increments made through CountSibling in z.
					this.P--;
				}
				if (ac.IndexOf(':') > 0)
				{
					ac = ac.Substring(ac.IndexOf(':') + 1);
				}
				string path = this.fullElementPath.ToString();
				string current = this.state.o ? this.faz.ToString() : path;
				string order = "";
				try
				{
					string column = null;
					if (this.hasColumnMap && this.columnMap.ContainsKey(current))
					{
						column = this.RecordRepeatValue(this.columnMap, current);
						if (this.trackRepeatOrder)
						{
							order = (string) this.columnMap[current];
						}
					}
					else if (this.hasSecondaryColumnMap && this.secondaryColumnMap.ContainsKey(path))
					{
						column = this.RecordRepeatValue(this.secondaryColumnMap, path);
						if (this.trackRepeatOrder)
						{
							order = (string) this.secondaryColumnMap[path];
						}
					}
					else if (this.hasJoinedColumnMap && (this.joinedColumnMap.ContainsKey(this.state.v) || (this.joinedColumnMap.ContainsKey(path) && !this.explicitIndexPaths.ContainsKey(path))))
					{
						// Same joined handling as for attributes in z, keyed by state.v, which is
						// the indexed path when state.o is set.
						column = this.state.v;
						if (string.IsNullOrEmpty((string) this.joinedColumnMap[this.state.v]))
						{
							column = path;
						}
						if (this.fbg)
						{
							if (this.fbi.ContainsKey(column))
							{
								this.fbi.e(column).l(this.state.jnc).l(this.fay.ToString());
							}
							else
							{
								this.fbi.t(column, new EF(this.fay.ToString()));
							}
						}
						else if (this.W)
						{
							if (this.fbh.ContainsKey(column))
							{
								this.fbh.e(column).l(this.state.jnc).l(this.fay.ToString());
							}
							else
							{
								this.fbh.t(column, new EF(this.fay.ToString()));
							}
						}
						else
						{
							if (this.h.ContainsKey(column))
							{
								this.h.e(column).l(this.state.jnc).l(this.fay.ToString());
							}
							else
							{
								this.h.t(column, new EF(this.fay.ToString()));
							}
						}
						column = null;
					}
					else if (this.hasColumnMap && this.fbg && this.columnMap.ContainsKey(path))
					{
						column = path;
						if (this.trackRepeatOrder)
						{
							order = (string) this.columnMap[path];
						}
					}
					else if (this.hasColumnMap && this.W && !string.IsNullOrEmpty(this.fbf) && this.columnMap.ContainsKey(this.p.ToString()))
					{
						column = this.p.ToString();
						if (this.trackRepeatOrder)
						{
							order = (string) this.columnMap[this.p.ToString()];
						}
					}
					else if (this.hasAttributeFilters && (this.columnMap.ContainsKey(current + this.state.l) || this.columnMap.ContainsKey(path + this.state.l)))
					{
						// Each start tag resets state.l, so for an element without child elements
						// it holds that element's own filter.
						if (this.columnMap.ContainsKey(current + this.state.l))
						{
							column = this.RecordRepeatValue(this.columnMap, current + this.state.l);
							if (this.trackRepeatOrder)
							{
								order = (string) this.columnMap[current + this.state.l];
							}
						}
						else
						{
							column = this.RecordRepeatValue(this.columnMap, path + this.state.l);
							if (this.trackRepeatOrder)
							{
								order = (string) this.columnMap[path + this.state.l];
							}
						}
					}
					else if (this.state.d && this.W)
					{
						// Skipped for elements recorded in state.n, that is, elements that had
						// children while state.X was set.
						if (!(this.state.X && this.state.n.ContainsKey(current)))
						{
							column = this.BuildColumnName("/");
							if (this.fay.x > 0)
							{
								// Text-bearing repeated elements get their "[n]" converted to "_n"
								// by BuildColumnName; this cuts that suffix off, taken from the
								// element's own indexed path, e.g. "item_2" becomes "item", so
								// repeats share one column.
								int open = current.LastIndexOf('[');
								if (current.EndsWith("]") && open > current.LastIndexOf('/'))
								{
									column = column.Substring(0, column.Length - (current.Length - open - (this.keepBrackets ? 0 : 1)));
								}
							}
							if (this.o && !string.IsNullOrEmpty(this.G))
							{
								column = this.G + ":" + column;
							}
							if (this.trackRepeatOrder)
							{
								order = column;
							}
						}
					}
					// During capture the text goes into the fragment; the mapped column is filled
					// when the element that started the capture ends.
					if (this.capturingFragment)
					{
						this.WriteFragmentValue(this.fragmentPath.ToString(), this.fay.ToString());
					}
					else if (column != null)
					{
						this.SetValue(column, this.fay.ToString());
						if (this.trackRepeatOrder)
						{
							this.SetValue("xml:repeatElementOrder", order);
						}
					}
					// Row end: joined values are written, then either one row per sub-row is built
					// from this row merged with that sub-row, or this row itself is added.
					if (this.W && path == this.fbe)
					{
						foreach (object entry in this.fbh.Keys)
						{
							string key = (string) entry;
							this.SetValue(key, this.fbh.e(key).ToString());
						}
						this.fbh.Clear();
						this.W = false;
						if (this.faw.Count > 0)
						{
							if (this.emitRepeatElementName)
							{
								this.SetValue(this.state.M, this.state.A);
							}
							// Worked: row ["1"] with sub-rows [null, "a"] and [null, "b"] gives
							// ["1", "a"] and ["1", "b"]. Where both hold a value, the two become
							// one list, and a list taken from the row is copied first so that
							// merged rows never share it.
							for (int index = 0; index < this.faw.Count; index++)
							{
								p merged = new p();
								p subRow = (p) this.faw[index];
								merged.AddRange(this.fax);
								int count = subRow.Count;
								if (count > this.fax.Count)
								{
									merged.A(count);
								}
								for (int position = 0; position < count; position++)
								{
									if (merged[position] == null)
									{
										merged[position] = subRow[position];
									}
									else if (subRow[position] != null)
									{
										object existing = merged[position];
										if (existing is p)
										{
											p copy = new p();
											copy.AddRange((p) existing);
											merged[position] = copy;
											existing = copy;
											if (subRow[position] is p)
											{
												((p) existing).AddRange((p) subRow[position]);
											}
											else
											{
												((p) existing).Add((string) subRow[position]);
											}
										}
										else
										{
											p values = new p();
											values.Add((string) existing);
											if (subRow[position] is p)
											{
												values.AddRange((p) subRow[position]);
											}
											else
											{
												values.Add((string) subRow[position]);
											}
											merged[position] = values;
										}
									}
								}
								this.fav.Add(merged);
							}
							this.faw = new p();
						}
						else if (this.emitParentRows || !this.state.w)
						{
							if (string.IsNullOrEmpty(this.fbf) || this.fbe + "/*" != this.fbf)
							{
								if (this.emitRepeatElementName)
								{
									this.SetValue(this.state.M, this.state.A);
								}
								this.fav.Add(this.fax);
							}
						}
						// With a positive batch size, a flush happens once the row count reaches
						// it; FlushRows then clears the rows, so the count starts again at zero.
						if (this.batchSize > 0 && this.fav.Count >= this.batchSize)
						{
							this.FlushRows();
						}
						// A new list is needed because fav holds the old one by reference.
						this.fax = new p();
						this.fbt.Clear();
						this.fbu = false;
						if (!string.IsNullOrEmpty(this.fbf))
						{
							this.fbe = this.fbf.Substring(0, this.fbf.Length - 2);
						}
					}
					else if (this.fbg && path == this.w)
					{
						foreach (object entry in this.fbi.Keys)
						{
							string key = (string) entry;
							this.SetValue(key, this.fbi.e(key).ToString());
						}
						this.fbi.Clear();
						this.fbg = false;
						this.w = "";
						this.faw.Add(this.E);
						this.E = new p();
						this.fbt.Clear();
						this.fbu = false;
					}
				}
				catch (Exception ex)
				{
					this.recordedError = ex;
				}
				// Balance check: the last segment of the plain path must equal the local name. A
				// mismatch is stored as an error after the element has been handled, and the paths
				// are cut back either way.
				if (!this.fullElementPath.ToString().Substring(this.fullElementPathOffsets[this.state.h] + 1).Equals(ac))
				{
					this.recordedError = new ua("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: " + this.fullElementPath.ToString().Substring(this.fullElementPathOffsets[this.state.h] + 1));
				}
				this.fullElementPath.j(this.fullElementPathOffsets[this.state.h]);
				if (this.state.o)
				{
					this.faz.j(this.fbb[this.state.h]);
				}
				if (this.state.Q)
				{
					this.p.j(this.fbd[this.state.h]);
				}
				this.state.h = this.state.h - 1;
				// Pops the fragment path only while a capture is still running; when this end tag
				// finished the capture, the stack is reset at the next capture start.
				if (this.capturingFragment)
				{
					int last = this.fbk.Count - 1;
					if (last >= 0)
					{
						this.fragmentPath.j((int) this.fbk[last]);
						this.fbk.RemoveAt(last);
					}
				}
				if (this.hasJoinedColumnMap)
				{
					this.state.v = this.state.o ? this.faz.ToString() : this.fullElementPath.ToString();
				}
				this.G = "";
				this.fay.j(0);
			}
			/// <summary>
			/// Appends ac to the element text, like nx.
			/// </summary>
			public void Ie(string ab, string ac)
			{
				if (this.recordedError == null)
				{
					this.fay.l(ac);
				}
			}
			/// <summary>
			/// These callbacks are accepted and do nothing.
			/// </summary>
			public void nc(string ab)
			{
			}
			public void Il(int ab, string ac)
			{
			}
			public void Ix(string ab, string[] ac)
			{
			}
			public void nI(string ab)
			{
			}
			public void nR(string ab)
			{
			}
			public void nY(string ab)
			{
			}
			public void Ic(string ab, string ac)
			{
			}
			public void ne(string ab)
			{
			}
			public void nk(string ab)
			{
			}
			/// <summary>
			/// Exposes faq: the values found outside rows, keyed by column name.
			/// </summary>
			public nn<string, T<string>> i()
			{
				return this.faq;
			}
			/// <summary>
			/// Inside a row, returns the map key to use as the column key. Outside a row, stores
			/// the text in faq under the mapped column name and returns null, so V writes nothing
			/// to the row.
			/// </summary>
			private string RecordRepeatValue(nk ab, string ac)
			{
				if (this.W)
				{
					return ac;
				}
				string column = (string) ab[ac];
				if (!this.faq.ContainsKey(column))
				{
					this.faq.t(column, new T<string>());
				}
				this.faq.e(column).Add(this.fay.ToString());
				return null;
			}
			/// <summary>
			/// Sends a value to the open sub-row while fbg is set, otherwise to the open row.
			/// </summary>
			private void SetValue(string ab, string ac)
			{
				if (this.fbg)
				{
					this.AddValue(this.E, ab, ac);
				}
				else
				{
					this.AddValue(this.fax, ab, ac);
				}
			}
			/// <summary>
			/// Stores a value at the column's position; a key seen for the first time gets the
			/// current count of fau as its position. An empty slot takes the value, a list grows,
			/// and a string becomes a list of both unless state.S keeps the first. A null leaves
			/// the slot empty but is noted in fbt, so the next value becomes [null, value]. Worked:
			/// "5" then "6" give ["5", "6"].
			/// </summary>
			private void AddValue(p ab, string ac, string ae)
			{
				object stored = this.fau[ac];
				int index;
				if (stored == null)
				{
					index = this.fau.Count;
					this.fau[ac] = index;
				}
				else
				{
					index = (int) stored;
				}
				if (index >= ab.Count)
				{
					ab.A(index + 1);
				}
				object existing = ab[index];
				if (existing == null)
				{
					int pending = this.fbu ? this.fbt.IndexOf(index) : -1;
					if (pending >= 0)
					{
						p values = new p();
						values.Add(null);
						values.Add(ae);
						ab[index] = values;
						this.fbt.RemoveAt(pending);
						if (this.fbt.Count == 0)
						{
							this.fbu = false;
						}
					}
					else
					{
						ab[index] = ae;
						if (ae == null)
						{
							this.fbt.Add(index);
							this.fbu = true;
						}
					}
				}
				else if (existing is p)
				{
					((p) existing).Add(ae);
				}
				else if (!this.state.S)
				{
					p values = new p();
					values.Add((string) existing);
					values.Add(ae);
					ab[index] = values;
				}
			}
			private void WriteFragmentValue(string ab, string ac)
			{
				int bracket = ab.IndexOf('[', 1);
				int slash = ab.IndexOf('/', 1);
				int at = ab.IndexOf('@', 1);
				if (bracket > 0 && (slash < 0 || bracket < slash))
				{
					if (at > 0 && slash < 0)
					{
						ab = ab.Substring(0, bracket) + ab.Substring(at);
					}
					else
					{
						ab = ab.Substring(0, bracket) + (slash > 0 ? ab.Substring(slash) : "");
					}
				}
				if (this.outputFormat == FormatXml)
				{
					this.state.t.f(ab, ac);
				}
				else if (this.outputFormat == FormatJson)
				{
					this.state.g.T(ab, ac, EaQ<EaO>.I);
				}
				string current = this.fullElementPath.ToString();
				string wildcardPath = this.p.ToString();
				if (this.W && (this.state.u.ContainsKey(current) || this.state.u.ContainsKey(wildcardPath)) && at < 0)
				{
					if (this.outputFormat == FormatXml)
					{
						if (this.state.u.ContainsKey(current))
						{
							this.SetValue((string) this.state.u[current], this.state.t.ToString());
						}
						else
						{
							this.SetValue((string) this.state.u[wildcardPath], this.state.t.ToString());
						}
						this.state.t.w();
					}
					else if (this.outputFormat == FormatJson)
					{
						if (this.state.u.ContainsKey(current))
						{
							this.SetValue((string) this.state.u[current], this.state.g.ToString());
						}
						else
						{
							this.SetValue((string) this.state.u[wildcardPath], this.state.g.ToString());
						}
						this.state.g.T();
					}
					this.capturingFragment = false;
				}
			}
			/// <summary>
			/// Doubles the three offset stacks, e.g. from 64 to 128 slots, copying levels 0 through
			/// state.h.
			/// </summary>
			private void GrowStacks()
			{
				int size = this.fbb.Length * 2;
				int[] pathOffsets = new int[size];
				int[] fullPathOffsets = new int[size];
				int[] wildcardOffsets = new int[size];
				for (int level = 0; level <= this.state.h; level++)
				{
					pathOffsets[level] = this.fbb[level];
					fullPathOffsets[level] = this.fullElementPathOffsets[level];
					wildcardOffsets[level] = this.fbd[level];
				}
				this.fbb = pathOffsets;
				this.fullElementPathOffsets = fullPathOffsets;
				this.fbd = wildcardOffsets;
			}
			/// <summary>
			/// Returns the parser property named ab, read through VK, as a string.
			/// </summary>
			protected internal string BM(string ab)
			{
				object ac = fbp.VK(ab);
				return (string) ac;
			}
			/// <summary>
			/// Format names that BL compares with its lower-cased input.
			/// </summary>
			public static string fam = "xml";
			public static string x = "json";
			/// <summary>
			/// Format codes stored in outputFormat.
			/// </summary>
			private static int FormatXml = 0;
			private static int FormatJson = 1;
	}

}

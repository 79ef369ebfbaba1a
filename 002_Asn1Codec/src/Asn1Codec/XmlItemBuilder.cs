/*
 * Turns element events (StartElement, WriteText or WriteAttribute, EndElement) into rows of column
 * values, then into items of a MIRORELContext. ParseItems gives the order: InitializeWriter
 * normalizes the path tables and root paths and creates a DataClient bound to this object,
 * WriteDocument hands it the text, and FlushItems or GetItems turns rows into items. During
 * parsing, three path buffers track the current element, with per-depth start offsets used to cut
 * them back on each end tag. A record opens when an element matches a root path and closes at that
 * element's end tag; values reach row slots through StoreValue and AddValue. Exceptions raised
 * inside event handlers are kept in parseError and rethrown by the next WriteDocument, FlushItems
 * or GetItems call.
 */
using System;
using System.Collections;
using MelmeTro;

namespace Asn1Codec
{
	public class XmlItemBuilder : FieldLookup
	{
		/// <summary>
		/// Compared with the output mode string in SetOutputMode, after that string goes through
		/// GetPathPart.
		/// </summary>
		public static string XmlFormat = "xml";

		public static string JsonFormat = "json";

		/// <summary>
		/// The two values outputMode can hold; AddFragmentValue and the fragment setup in
		/// StartElement branch on them.
		/// </summary>
		private static int XmlMode = 0;

		private static int JsonMode = 1;

		/// <summary>
		/// Normalized element or attribute path mapped to an output column name. Built from the
		/// table passed to InitializeWriter.
		/// </summary>
		private ObjectHashtable pathMap;

		/// <summary>
		/// Values of mapped elements and attributes met outside any record, one list per column
		/// name. ApplyLookups copies every one of them into every row.
		/// </summary>
		protected internal TypedHashtable<string, TypedStack<string>> lookupTable;

		/// <summary>
		/// Normalized paths whose elements start a record. InitializeWriter puts "/" here when no
		/// root path, or "/" itself, is given.
		/// </summary>
		private SortableList rootPaths;

		/// <summary>
		/// Paths that open a repeating group (isRepeating). The group's values go to repeatedValues
		/// and become pending rows, which are merged into the enclosing record when it ends.
		/// </summary>
		private SortableList ignorePaths;

		/// <summary>
		/// Put between texts when the same key is met more than once in one of the three text maps,
		/// e.g. "a" then "b" gives "a,b".
		/// </summary>
		private string separator;

		/// <summary>
		/// Paths whose whole subtree is captured as one XML or JSON fragment and stored as a single
		/// value. Used as given, without NormalizePath.
		/// </summary>
		private ObjectHashtable fallbackTable;

		private int outputMode;

		/// <summary>
		/// When true, items receive the raw row plus the key index (SetValues and SetKeyIndex)
		/// rather than one attribute per column.
		/// </summary>
		private bool vectorMode;

		/// <summary>
		/// When true, xmlPathBuffer is kept. It holds sibling indexes such as "[1]", and it is the
		/// path used for lookups and column names instead of pathBuffer.
		/// </summary>
		private bool useLocalBuffer;

		/// <summary>
		/// Replaces '/' in column names, and also '[' unless emitEmpty is set, in BuildColumnName.
		/// </summary>
		private char escapeChar;

		/// <summary>
		/// When true, each value stored in EndElement is followed by a value under
		/// "xml:repeatElementOrder". That value is the mapped name, or the column name for
		/// automatic columns.
		/// </summary>
		private bool keepEmpty;

		/// <summary>
		/// Key under which the record's root element name is stored when options.HasSubjectUniqueId
		/// is set.
		/// </summary>
		private string repeatElementName;

		private bool normalizeKeys;

		/// <summary>
		/// Row count that triggers EmitItems while parsing. A value of -1 or 0 disables batching,
		/// so rows are emitted only by FlushItems.
		/// </summary>
		private int batchSize;

		/// <summary>
		/// In BuildColumnName, true keeps ']' and leaves '[' unescaped. It also changes how many
		/// characters the index trim in EndElement removes.
		/// </summary>
		private bool emitEmpty;

		/// <summary>
		/// Together with hasIgnorePaths, decides whether a record with no pending group rows still
		/// becomes a row.
		/// </summary>
		private bool emitEmptyElements;

		/// <summary>
		/// When true, AddValue drops a second value for a column that already holds a single
		/// string, rather than turning the slot into a list.
		/// </summary>
		private bool keepSingleChild;

		/// <summary>
		/// Column key to row position. A new key gets the next free position, so positions are
		/// stable across all rows of one parse.
		/// </summary>
		protected internal ObjectHashtable keyIndexTable;

		/// <summary>
		/// Finished rows. Each is an ObjectStack2 indexed by keyIndexTable position; a slot holds a
		/// string, null or a list of values.
		/// </summary>
		protected internal ObjectStack2 valueLists;

		/// <summary>
		/// Rows from finished repeating groups that wait for the end of their record, where they
		/// are merged with currentValues.
		/// </summary>
		protected internal ObjectStack2 pendingLists;

		/// <summary>
		/// Row being filled for the current record outside any repeating group.
		/// </summary>
		protected internal ObjectStack2 currentValues;

		/// <summary>
		/// Row being filled inside the current repeating group.
		/// </summary>
		protected internal ObjectStack2 repeatedValues;

		/// <summary>
		/// Text of the current element since its last start or end tag. Both StartElement and
		/// EndElement clear it.
		/// </summary>
		protected internal TextBuilder outputBuffer;

		/// <summary>
		/// Element path with sibling indexes added by TrackRepeat. Inside a record it is rebased to
		/// start at the record root's plain path.
		/// </summary>
		protected internal TextBuilder xmlPathBuffer;

		/// <summary>
		/// Plain element path, e.g. "/root/rec/item", with no indexes.
		/// </summary>
		protected internal TextBuilder pathBuffer;

		protected internal TextBuilder attrPathBuffer;

		/// <summary>
		/// Length of xmlPathBuffer before each depth's segment was appended. EndElement truncates
		/// back to it; the array starts at 64 entries and GrowStacks doubles it.
		/// </summary>
		protected internal int[] elementStartIndexes;

		/// <summary>
		/// Same as elementStartIndexes, for pathBuffer.
		/// </summary>
		protected internal int[] pathStartIndexes;

		/// <summary>
		/// Same as elementStartIndexes, for attrPathBuffer.
		/// </summary>
		protected internal int[] attrStartIndexes;

		/// <summary>
		/// Index of the current element in the start-offset arrays. It is -1 before the first start
		/// tag.
		/// </summary>
		private int depth;

		/// <summary>
		/// Prefix from the qualified name of the last start tag when useNamespaces is set. Cleared
		/// at every end tag.
		/// </summary>
		protected internal string namespacePrefix;

		/// <summary>
		/// Path of the element that opened the current record. Column names are taken relative to
		/// it.
		/// </summary>
		protected internal string currentPath;

		/// <summary>
		/// Plain path of the element that opened the current repeating group, or empty.
		/// </summary>
		protected internal string repeatPath;

		protected internal string lastPath;

		/// <summary>
		/// True while inside a record. Many branches in StartElement and EndElement route values by
		/// it.
		/// </summary>
		protected internal bool isInsideRepeat;

		/// <summary>
		/// True while inside a repeating group; StoreValue then writes to repeatedValues.
		/// </summary>
		protected internal bool isRepeating;

		/// <summary>
		/// Root-table texts met outside any record, joined per key. ApplyLookups adds them to every
		/// row.
		/// </summary>
		internal TypedHashtable<string, TextBuilder> elementTextMap;

		/// <summary>
		/// Root-table texts met inside a record; they are stored into currentValues when the record
		/// ends.
		/// </summary>
		internal TypedHashtable<string, TextBuilder> pendingTextMap;

		/// <summary>
		/// Root-table texts met inside a repeating group; they are stored into repeatedValues when
		/// the group ends.
		/// </summary>
		internal TypedHashtable<string, TextBuilder> repeatTextMap;

		private XmlDocumentBuilder xmlFragmentBuilder;

		private PathBuilder jsonFragmentBuilder;

		/// <summary>
		/// Path of the current element relative to the fragment being captured; AddFragmentValue
		/// uses it as the node path.
		/// </summary>
		private TextBuilder fragmentPath;

		/// <summary>
		/// Length of fragmentPath before each nested segment, so EndElement can cut it back.
		/// </summary>
		protected internal TypedStack<int> attrDepthStack;

		/// <summary>
		/// One table per nesting level mapping element name to the last sibling index given at that
		/// level.
		/// </summary>
		protected internal TypedList<ObjectHashtable> repeatCounters;

		protected internal int repeatDepth;

		/// <summary>
		/// Attribute count of the current start tag, read before the path buffers change.
		/// </summary>
		protected internal int lastIndex;

		/// <summary>
		/// Sibling index TrackRepeat assigned to the current element; 0 means first occurrence, and
		/// no suffix is added.
		/// </summary>
		protected internal int indexWithinRepeat;

		protected internal bool useNamespaces;

		/// <summary>
		/// Local name of the element that opened the current record. It is stored under
		/// repeatElementName when enabled.
		/// </summary>
		private string repeatElement;

		/// <summary>
		/// Paths of elements that received at least one child element. With options.HasExtensions,
		/// EndElement gives such elements no automatic column.
		/// </summary>
		private ObjectHashtable outputNodes;

		/// <summary>
		/// Cached emptiness checks of the path tables. InitializeWriter sets all of them except
		/// hasAttributeFilters, so tables set after InitializeWriter are not seen until it runs
		/// again.
		/// </summary>
		private bool hasIgnorePaths;

		private bool hasPathMap;

		private bool hasSourceTable;

		private bool hasFallbackTable;

		private bool hasRootTable;

		/// <summary>
		/// Set by FlattenTable when a pathMap key's last segment holds "[@". Only the constructor
		/// sets it back to false.
		/// </summary>
		private bool hasAttributeFilters;

		/// <summary>
		/// Output column name to row position, filled by BuildKeyIndex. It only gains entries, so
		/// names persist across batches.
		/// </summary>
		private ObjectHashtable keyIndex;

		protected internal MelmeTro.MIRORELContext itemContext;

		internal DataClient recordWriter;

		protected internal IItemContextReceiver itemSink;

		/// <summary>
		/// First exception caught in an event handler. Later events are ignored, and the next
		/// public parse or flush call rethrows it.
		/// </summary>
		protected internal Exception parseError;

		/// <summary>
		/// Items built by the last GetItems call or by the last batch sent to itemSink.
		/// </summary>
		internal TypedList<MelmeTro.MIRORELItem> parsedItems;

		/// <summary>
		/// Row positions where AddValue stored a null. The next value for such a position becomes a
		/// two-entry list, so the earlier empty occurrence is kept.
		/// </summary>
		internal TypedStack<int> repeatIndexStack;

		internal bool hasPendingIndex;

		/// <summary>
		/// Settings holder whose fields are reused here. Issuer is the charset, Validity holds the
		/// wildcard roots and HasSerial whether any exist. NotBefore and NotAfter are the source
		/// and root tables, with original "[0]" keys in AlgorithmPrefix. HasIssuerUniqueId enables
		/// automatic columns, HasValidity marks a fragment capture in progress, and HasVersion
		/// means lookups were already applied. PublicKeyText is the current path for root-table
		/// lookups, KeyUsage the current attribute filter, SubjectName the output name prefix.
		/// </summary>
		private CertificateSequence.CertificateFields options;

		internal ObjectStack2 pendingValues;

		/// <summary>
		/// Sets defaults: XML output, "," separator, '_' escape, automatic columns on and batching
		/// off. The context is required because every item is created from it.
		/// </summary>
		public XmlItemBuilder(MelmeTro.MIRORELContext f)
		{
			options = new CertificateSequence.CertificateFields();
			options.Issuer = "utf-8";
			lookupTable = new TypedHashtable<string, TypedStack<string>>();
			rootPaths = new SortableList();
			ignorePaths = new SortableList();
			options.Validity = new SortableList();
			separator = ",";
			outputMode = XmlMode;
			vectorMode = false;
			options.HasIssuerUniqueId = true;
			useLocalBuffer = true;
			escapeChar = '_';
			options.SubjectName = null;
			keepEmpty = false;
			options.HasSubjectUniqueId = false;
			repeatElementName = "xml:repeatElementName";
			normalizeKeys = true;
			batchSize = -1;
			emitEmpty = false;
			emitEmptyElements = true;
			options.HasExtensions = false;
			options.IsCritical = true;
			keepSingleChild = false;
			keyIndexTable = new ObjectHashtable();
			valueLists = new ObjectStack2();
			pendingLists = new ObjectStack2();
			currentValues = new ObjectStack2();
			repeatedValues = new ObjectStack2();
			outputBuffer = new TextBuilder();
			xmlPathBuffer = new TextBuilder(1024);
			pathBuffer = new TextBuilder(1024);
			attrPathBuffer = new TextBuilder(1024);
			elementStartIndexes = new int[64];
			pathStartIndexes = new int[64];
			attrStartIndexes = new int[64];
			depth = -1;
			options.AlgorithmPrefix = new ObjectHashtable();
			namespacePrefix = "";
			options.PublicKeyText = "";
			isInsideRepeat = false;
			isRepeating = false;
			elementTextMap = new TypedHashtable<string, TextBuilder>();
			pendingTextMap = new TypedHashtable<string, TextBuilder>();
			repeatTextMap = new TypedHashtable<string, TextBuilder>();
			options.KeyUsage = "";
			options.HasValidity = false;
			fragmentPath = new TextBuilder(1024);
			attrDepthStack = new TypedStack<int>();
			repeatCounters = new TypedList<ObjectHashtable>();
			repeatDepth = 0;
			lastIndex = 0;
			indexWithinRepeat = 0;
			useNamespaces = false;
			repeatElement = "";
			outputNodes = new ObjectHashtable();
			hasIgnorePaths = false;
			options.HasSerial = false;
			hasPathMap = false;
			hasSourceTable = false;
			hasFallbackTable = false;
			hasRootTable = false;
			hasAttributeFilters = false;
			options.HasVersion = false;
			keyIndex = new ObjectHashtable();
			parsedItems = null;
			repeatIndexStack = new TypedStack<int>();
			hasPendingIndex = false;
			// Checked after all fields are set, so a null context fails before any parse can
			// start.
			if ((object)f == null)
			{
				throw new MIRORELException("MIRORELXmlBase", "The context must be specified for MIRORELXmlBase to create items.");
			}
			itemContext = f;
		}

		/// <summary>
		/// Treats the whole document as one record starting at "/", with automatic columns enabled.
		/// </summary>
		public void ParseDocument(string f)
		{
			ParseText(f, null, "/", true);
		}

		/// <summary>
		/// Same as the one-argument overload, but with z as the single root path.
		/// </summary>
		public void ParseDocument(string f, string z)
		{
			ParseText(f, null, z, true);
		}

		public void ParseText(string f, ObjectHashtable z, string ac, bool ad)
		{
			TypedList<string> sC = new TypedList<string>();
			sC.Add(ac);
			ParseItems(f, z, sC, ad);
		}

		/// <summary>
		/// The three calls must run in this order: the writer and tables first, then the parse that
		/// fills rows, then the flush that turns rows into items.
		/// </summary>
		public void ParseItems(string f, ObjectHashtable z, TypedList<string> ac, bool ad)
		{
			InitializeWriter(z, ac, ad);
			WriteDocument(f);
			FlushItems();
		}

		/// <summary>
		/// Only prepares the writer and tables, without parsing. An empty z leaves the root list
		/// empty, which InitializeWriter treats as "/".
		/// </summary>
		public void ProcessPathTable(ObjectHashtable f, string z, bool ac)
		{
			TypedList<string> sC = new TypedList<string>();
			if (ValueHelper.MeasureStringLength<string>(z, 594, 583) > 0)
			{
				sC.Add(z);
			}
			InitializeWriter(f, sC, ac);
		}

		/// <summary>
		/// Must run before WriteDocument, since it creates recordWriter and the path tables. It
		/// also computes the has* flags from tables set before this call.
		/// </summary>
		public void InitializeWriter(ObjectHashtable f, TypedList<string> z, bool ac)
		{
			// The DataClient receives this object as its FieldLookup and a fixed set of option
			// strings. The charset comes from options.Issuer, and whitespace handling from
			// options.IsCritical.
			recordWriter = new DataClient((FieldLookup)this);
			recordWriter.SetActive(false);
			recordWriter.SetVisible(false);
			recordWriter.LookupEntry("CacheContent=False");
			recordWriter.LookupEntry(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Charset=", options.Issuer, 775, '̾'));
			recordWriter.LookupEntry("StringProcessingOptions=1");
			recordWriter.LookupEntry("DisableEvalEntityEvent=True");
			recordWriter.LookupEntry(ColumnVisitor.ConcatToString<object, object>("PreserveWhitespace=", (object)options.IsCritical, 988, 912));
			// The flag ac enables automatic columns for unmapped elements and attributes inside a
			// record, in EndElement and StartElement.
			options.HasIssuerUniqueId = ac;
			pathMap = FlattenTable(f, null, true);
			// Only the first entry is tested. An empty list, or "/" first, makes the document root
			// the only record, so isInsideRepeat starts true.
			if (z.GetCount() == 0 || MelmeTro.unauth_rst.StringsEqual<string, string>(z.Get(0), "/", 741, 664))
			{
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(rootPaths, "/", 273, 'ć');
				currentPath = "/";
				isInsideRepeat = true;
			}
			else
			{
				TypedEnumerator<string> enumerator = z.GetTypedEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						string current = enumerator.Current;
						if (AuthenticatedAesStream.CheckSuffix<string, string>(current, "/*", 667, 676))
						{
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(options.Validity, current, 176, '¦');
						}
						else
						{
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(rootPaths, NormalizePath(current), 114, 'd');
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			// Finished and pending rows are dropped. keyIndexTable and currentValues keep their
			// contents.
			TableInfoCollection.ClearList<ArrayList>(valueLists, 420, 387);
			TableInfoCollection.ClearList<ArrayList>(pendingLists, 523, 556);
			parsedItems = null;
			options.HasVersion = false;
			hasIgnorePaths = ignorePaths.CountItems() > 0;
			options.HasSerial = options.Validity.CountItems() > 0;
			hasPathMap = pathMap != null && pathMap.GetCount() > 0;
			hasSourceTable = options.NotBefore != null && options.NotBefore.GetCount() > 0;
			hasFallbackTable = fallbackTable != null && fallbackTable.GetCount() > 0;
			hasRootTable = options.NotAfter != null && options.NotAfter.GetCount() > 0;
		}

		/// <summary>
		/// Fails fast on an error left from an earlier parse, then hands the document text to
		/// recordWriter and commits it.
		/// </summary>
		public void WriteDocument(string f)
		{
			ThrowParseError();
			recordWriter.SetName(f);
			recordWriter.Commit();
		}

		/// <summary>
		/// Any values of an unfinished record are copied into a new row before currentValues is
		/// cleared, so the stored row keeps them.
		/// </summary>
		public void FlushItems()
		{
			ThrowParseError();
			if (currentValues.GetCount() > 0)
			{
				ObjectStack2 val = new ObjectStack2();
				val.AppendCollection(currentValues);
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(valueLists, val, 403, 'ƅ');
				TableInfoCollection.ClearList<ArrayList>(currentValues, 19, 52);
			}
			EmitItems();
		}

		public void SetVectorMode(bool f)
		{
			vectorMode = f;
		}

		public bool IsVectorMode()
		{
			return vectorMode;
		}

		public void SetNormalizeKeys(bool f)
		{
			normalizeKeys = f;
		}

		/// <summary>
		/// The setting is forwarded to recordWriter only if it already exists; otherwise
		/// InitializeWriter applies it.
		/// </summary>
		public void SetPreserveWhitespace(bool f)
		{
			options.IsCritical = f;
			if (recordWriter != null)
			{
				recordWriter.LookupEntry(ColumnVisitor.ConcatToString<object, object>("PreserveWhitespace=", (object)f, 989, 913));
			}
		}

		public void SetKeepSingleChild(bool f)
		{
			keepSingleChild = f;
		}

		public void SetUseNamespaces(bool f)
		{
			useNamespaces = f;
		}

		public void SetUseLocalBuffer(bool f)
		{
			useLocalBuffer = f;
		}

		/// <summary>
		/// BuildKeyIndex prepends this value and ":" to every output name that has no colon yet.
		/// </summary>
		public void SetXmlPrefix(string f)
		{
			options.SubjectName = f;
		}

		public void SetEmitEmpty(bool f)
		{
			emitEmpty = f;
		}

		/// <summary>
		/// Enables outputNodes tracking, which stops elements with child elements from getting
		/// automatic columns.
		/// </summary>
		public void SetOutputNodes(bool f)
		{
			options.HasExtensions = f;
		}

		/// <summary>
		/// Stored normalized, since StartElement and TrackRepeat compare it with the plain element
		/// path.
		/// </summary>
		public void AddIgnorePath(string f)
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(ignorePaths, NormalizePath(f), 902, 'ΐ');
		}

		public void AddIgnorePaths(TypedList<string> f)
		{
			TypedEnumerator<string> enumerator = f.GetTypedEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					string current = enumerator.Current;
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(ignorePaths, NormalizePath(current), 268, 'Ě');
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// Keys are normalized; EndElement looks the table up by the plain path.
		/// </summary>
		public void SetSourceTable(ObjectHashtable f)
		{
			options.NotBefore = ResolveTable(f);
		}

		public void SetFallbackTable(ObjectHashtable f)
		{
			fallbackTable = f;
		}

		/// <summary>
		/// Keys are normalized, and entries whose original key passes the check in FlattenTable are
		/// recorded in options.AlgorithmPrefix. Lookups use that record to skip matching by the
		/// plain path.
		/// </summary>
		public void SetRootTable(ObjectHashtable f)
		{
			options.NotAfter = ResolveValues(f, options.AlgorithmPrefix);
		}

		/// <summary>
		/// Any value other than the two format names leaves the current mode unchanged.
		/// </summary>
		public void SetOutputMode(string f)
		{
			f = MelmeTro.includes.infoModal_rst.GetPathPart<string>(f, 633, 590);
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(f, XmlFormat, 532, 617))
			{
				outputMode = XmlMode;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(f, JsonFormat, 404, 489))
			{
				outputMode = JsonMode;
			}
		}

		public void SetSeparator(string f)
		{
			separator = f;
		}

		public void SetEscapeChar(char f)
		{
			escapeChar = f;
		}

		public void SetKeepEmpty(bool f)
		{
			keepEmpty = f;
		}

		public void SetEmitEmptyElements(bool f)
		{
			emitEmptyElements = f;
		}

		public void SetNamespacePrefix(string f)
		{
			options.Issuer = f;
		}

		public void SetItemSink(IItemContextReceiver f)
		{
			itemSink = f;
		}

		public void SetBatchSize(int f)
		{
			batchSize = f;
		}

		/// <summary>
		/// When true, the local name of each record's root element is stored in the row under
		/// repeatElementName.
		/// </summary>
		public void SetSkipDuplicates(bool f)
		{
			options.HasSubjectUniqueId = f;
		}

		/// <summary>
		/// Gives paths one canonical form for table keys. Backslashes become '/', a leading '/' is
		/// ensured, one trailing '/' is cut, and every "[0]" is removed, so "x[0]" and "x" are the
		/// same key. Each segment then loses any namespace prefix before ':'. For "ns:item[0]\\"
		/// the first steps give "/ns:item", and the segment loop drops "ns:".
		/// </summary>
		public string NormalizePath(string f)
		{
			if (ValueHelper.MeasureStringLength<string>(f, 799, 778) == 0)
			{
				return string.Empty;
			}
			f = ItemCollector2.ReplaceText<string, string, string>(f, "\\", "/", 892, 820);
			if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(f, "/", 114, 90))
			{
				f = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("/", f, 682, 'ʓ');
			}
			if (AuthenticatedAesStream.CheckSuffix<string, string>(f, "/", 131, 188))
			{
				f = ByteConverter.Substring(f, 0, ValueHelper.MeasureStringLength<string>(f, 330, 351) - 1);
			}
			f = ItemCollector2.ReplaceText<string, string, string>(f, "[0]", "", 239, 167);
			string[] array = StringUtil.FA(f, "/");
			f = "";
			int num = 0;
			while (num < array.Length)
			{
				if (!StringUtil.aR(array[num]))
				{
					int num2 = ResponseState.FindCharIndex<string>(array[num], ':', '\u0084', '¸');
					string obj = array[num];
					// Only the last segment may keep a bracket part such as an attribute filter.
					// There the prefix is cut only before '[', and the bracket text is processed
					// separately and appended.
					if (num == array.Length - 1 && ResponseState.FindCharIndex<string>(array[num], '[', 'ψ', 'ϴ') > 0)
					{
						int num3 = ResponseState.FindCharIndex<string>(array[num], '[', '̙', '̥');
						num2 = obj.IndexOf(':', 0, num3);
						f = MessageFormatter.y<string, string, string>(f, "/", ByteConverter.Substring(obj, num2 + 1, num3), 'Ċ', 294);
						object filter = StringUtil.gR(ByteConverter.SubstringFrom(obj, num3), "\\s+|&quot;", "");
						f = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(f, filter as string, 128, '¹');
					}
					else
					{
						f = f + "/" + ByteConverter.Substring(obj, num2 + 1, obj.Length);
					}
				}
				num++;
			}
			return f;
		}

		public ObjectHashtable ResolveTable(ObjectHashtable f)
		{
			return ResolveValues(f, null);
		}

		public ObjectHashtable ResolveValues(ObjectHashtable f, ObjectHashtable z)
		{
			return FlattenTable(f, z, false);
		}

		/// <summary>
		/// Returns a new table keyed by normalized paths; a null input gives an empty table. Keys
		/// that normalize to the same path keep the value put last.
		/// </summary>
		public ObjectHashtable FlattenTable(ObjectHashtable f, ObjectHashtable z, bool ac)
		{
			ObjectHashtable result = new ObjectHashtable();
			if (f == null)
			{
				return result;
			}
			ArrayListEnumerator keys = f.GetKeyList();
			while (true)
			{
				if (!keys.HasNext())
				{
					return result;
				}
				string key = (string)keys.Next();
				string value = (string)f.Get(key);
				string s = NormalizePath(key);
				result.Put(s, value);
				// When z is given, it receives normalized path to original key, for keys that pass
				// this check.
				if (z != null && StringIndexer.N<string, string>(key, "[0]", 449, 433) > 0)
				{
					z.Put(s, key);
				}
				// Only pathMap is built with ac true. A last segment containing "[@" turns on the
				// attribute-filter lookups in StartElement and EndElement.
				if (ac && !hasAttributeFilters && DsaSubjectKey.ContainsText<string, string>(ByteConverter.SubstringFrom(s, MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(s, '/', 488, 468)), "[@", 498, 405))
				{
					hasAttributeFilters = true;
				}
			}
		}

		/// <summary>
		/// MIRORELException instances are rethrown as they are; any other exception is wrapped with
		/// a generic message.
		/// </summary>
		private void ThrowParseError()
		{
			if (parseError != null)
			{
				if (parseError is MIRORELException)
				{
					throw (MIRORELException)parseError;
				}
				throw new MIRORELException("XML parsing error.", StringUtil.cP(parseError));
			}
		}

		/// <summary>
		/// Maps each row position in keyIndexTable to an output name. The name comes from pathMap,
		/// then the source table, the fallback table, the root table, and finally the raw key.
		/// keyIndex keeps the first name set for each position, so earlier batches fix the names.
		/// </summary>
		private ObjectHashtable BuildKeyIndex()
		{
			ArrayListEnumerator enumerator = keyIndexTable.GetKeyList();
			while (enumerator.HasNext())
			{
				string s = (string)enumerator.Next();
				int value = (int)keyIndexTable.Get(s);
				string text;
				if (hasPathMap && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pathMap, s, 383, 320))
				{
					text = (string)pathMap.Get(s);
				}
				else if (hasSourceTable && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(options.NotBefore, s, 431, 400))
				{
					text = (string)options.NotBefore.Get(s);
				}
				else if (hasFallbackTable && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(fallbackTable, s, 307, 268))
				{
					text = (string)fallbackTable.Get(s);
				}
				else if (hasRootTable && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(options.NotAfter, s, 406, 425))
				{
					text = (string)options.NotAfter.Get(s);
				}
				else
				{
					text = s;
				}
				// Outside vector mode the name is split on "@". Each part goes through
				// StringUtil.aF and is rejoined, so the element and attribute parts are processed
				// separately.
				if (!IsVectorMode())
				{
					if (ResponseState.FindCharIndex<string>(text, '@', 'ƃ', 'ƿ') > 0)
					{
						string[] array = (string[])StringUtil.FA(text, "@");
						TextBuilder cS = new TextBuilder();
						for (int i = 0; i < array.Length; i++)
						{
							cS.Append(StringUtil.aF(array[i]));
							if (i < array.Length - 1)
							{
								cS.Append("@");
							}
						}
						text = ValueHelper2.ConvertToString<object>(cS, 'ϼ', 991);
					}
					else
					{
						text = StringUtil.aF(text);
					}
				}
				if (!StringUtil.aR(options.SubjectName) && ResponseState.FindCharIndex<string>(text, ':', 'Ī', 'Ė') < 0)
				{
					text = MessageFormatter.y<string, string, string>(options.SubjectName, ":", text, 'ʵ', 665);
				}
				if (normalizeKeys && IsVectorMode())
				{
					text = MelmeTro.includes.infoModal_rst.GetPathPart<string>(text, 816, 775);
				}
				// When two positions resolve to the same name, only the one enumerated first is
				// kept, and the other's values never reach an item.
				if (!keyIndex.ContainsKey(text))
				{
					keyIndex.Put(text, value);
				}
			}
			return keyIndex;
		}

		/// <summary>
		/// Adds the values collected outside any record to every finished row. For lookupTable
		/// {"title": ["A"]} and three rows, each row gets title A. options.HasVersion stops a
		/// second pass until EmitItems clears it after a batch.
		/// </summary>
		private void ApplyLookups()
		{
			if (options.HasVersion)
			{
				return;
			}
			int num = 0;
			while (true)
			{
				if (num >= valueLists.GetCount())
				{
					options.HasVersion = true;
					return;
				}
				ArrayListEnumerator enumerator = lookupTable.GetKeyList();
				while (enumerator.HasNext())
				{
					string key = (string)enumerator.Next();
					IEnumerator enumerator2 = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(lookupTable.Get2(key), 'ȥ', 546);
					try
					{
						while (enumerator2.MoveNext())
						{
							string value = (string)enumerator2.Current;
							// AddValue turns repeated keys into lists, so two values in one lookup
							// list give that row a two-entry list.
							AddValue((ObjectStack2)valueLists.ReadAt(num), key, value);
						}
					}
					finally
					{
						if (enumerator2 is IDisposable disposable)
						{
							disposable.Dispose();
						}
					}
				}
				// Root-table texts met outside records are treated the same way, one joined string
				// per key.
				if (hasRootTable)
				{
					ArrayListEnumerator enumerator3 = elementTextMap.GetKeyList();
					while (enumerator3.HasNext())
					{
						string key2 = (string)enumerator3.Next();
						AddValue((ObjectStack2)valueLists.ReadAt(num), key2, ValueHelper2.ConvertToString<object>(elementTextMap.Get2(key2), '3', 16));
					}
				}
				num++;
			}
		}

		/// <summary>
		/// Turns all rows into items in one of three ways. With no sink, each row is pushed through
		/// itemContext. With a sink but no batch size, each item goes to AddNewItem. With both,
		/// items are gathered and passed to ReceiveResults in one call.
		/// </summary>
		private void EmitItems()
		{
			bool num = itemSink != null && batchSize > 0;
			ApplyLookups();
			ObjectHashtable pE = BuildKeyIndex();
			if (num)
			{
				parsedItems = new TypedList<MelmeTro.MIRORELItem>();
			}
			// Rows can be shorter than the column count, since a column created after a row was
			// closed is never added to it. The index check below skips such columns.
			for (int i = 0; i < valueLists.GetCount(); i++)
			{
				MelmeTro.MIRORELItem miroRelItem;
				if (num)
				{
					miroRelItem = itemContext.CreateItem();
				}
				else
				{
					miroRelItem = itemContext.GetOutputItem();
				}
				if (IsVectorMode())
				{
					miroRelItem.UseVectorItem(true);
					miroRelItem.SetValues((ArrayList)valueLists.ReadAt(i));
					miroRelItem.SetKeyIndex(pE);
				}
				else
				{
					// A separate item is filled and then copied into the output item, so the
					// output item only receives the attributes of this row.
					MelmeTro.MIRORELItem miroRelItem2 = itemContext.CreateItem();
					ArrayListEnumerator enumerator = pE.GetKeyList();
					ObjectStack2 val = (ObjectStack2)valueLists.ReadAt(i);
					int num2 = val.GetCount();
					while (enumerator.HasNext())
					{
						string s = (string)enumerator.Next();
						int num3 = (int)pE.Get(s);
						if (num3 < num2)
						{
							if (val.ReadAt(num3) is ObjectStack2)
							{
								miroRelItem2.SetAttrValues(s, (ArrayList)val.ReadAt(num3));
							}
							else
							{
								miroRelItem2.SetAttr(s, (string)val.ReadAt(num3));
							}
						}
					}
					miroRelItem.CopyFrom(miroRelItem2);
				}
				if (itemSink == null)
				{
					itemContext.PushItem();
				}
				else if (!num)
				{
					itemSink.AddNewItem(itemContext);
				}
				else
				{
					parsedItems.Add(miroRelItem);
				}
			}
			if (num)
			{
				itemSink.ReceiveResults(parsedItems);
			}
			// In batch mode the emitted rows are dropped and lookups are marked for reapplying,
			// since the next batch starts with new rows.
			if (batchSize > 0)
			{
				TableInfoCollection.ClearList<ArrayList>(valueLists, 455, 480);
				options.HasVersion = false;
			}
		}

		/// <summary>
		/// Returns the cached items when present. Otherwise it builds new items from all rows
		/// without clearing them, so later calls return the same cached list.
		/// </summary>
		public TypedList<MelmeTro.MIRORELItem> GetItems()
		{
			if (parsedItems != null && parsedItems.GetCount() > 0)
			{
				return parsedItems;
			}
			ThrowParseError();
			// Same as FlushItems: an unfinished record becomes a row before items are built.
			if (currentValues.GetCount() > 0)
			{
				ObjectStack2 val = new ObjectStack2();
				val.AppendCollection(currentValues);
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(valueLists, val, 333, 'ś');
				TableInfoCollection.ClearList<ArrayList>(currentValues, 927, 952);
			}
			ApplyLookups();
			ObjectHashtable pE = BuildKeyIndex();
			parsedItems = new TypedList<MelmeTro.MIRORELItem>();
			for (int i = 0; i < valueLists.GetCount(); i++)
			{
				MelmeTro.MIRORELItem miroRelItem = itemContext.CreateItem();
				if (IsVectorMode())
				{
					miroRelItem.UseVectorItem(true);
					miroRelItem.SetValues((ArrayList)valueLists.ReadAt(i));
					miroRelItem.SetKeyIndex(pE);
				}
				else
				{
					ArrayListEnumerator enumerator = pE.GetKeyList();
					ObjectStack2 val2 = (ObjectStack2)valueLists.ReadAt(i);
					int num = val2.GetCount();
					while (enumerator.HasNext())
					{
						string s = (string)enumerator.Next();
						int num2 = (int)pE.Get(s);
						if (num2 < num)
						{
							if (val2.ReadAt(num2) is ObjectStack2)
							{
								miroRelItem.SetAttrValues(s, (ArrayList)val2.ReadAt(num2));
							}
							else
							{
								miroRelItem.SetAttr(s, val2.ReadAt(num2) as string);
							}
						}
					}
				}
				parsedItems.Add(miroRelItem);
			}
			return parsedItems;
		}

		/// <summary>
		/// Counts rows held now; after a batch emit this drops back to zero.
		/// </summary>
		public int GetRecordCount()
		{
			return valueLists.GetCount();
		}

		/// <summary>
		/// Gives an element its sibling index within its parent. For
		/// &lt;list&gt;&lt;item/&gt;&lt;item/&gt;&lt;/list&gt; inside a record, the first item gets
		/// 0 and no suffix. The second gets 1, and "[1]" is added to the path buffers. Entering a
		/// level clears the counters of all deeper levels, so a new parent's children count from 0
		/// again.
		/// </summary>
		private void TrackRepeat(string f)
		{
			repeatDepth++;
			int num = repeatCounters.GetCount();
			if (num < repeatDepth)
			{
				repeatCounters.Add(new ObjectHashtable());
			}
			else if (repeatDepth < num)
			{
				for (int i = repeatDepth; i < num; i++)
				{
					ConnectionObserver.ResetTable<Hashtable>(repeatCounters.Get(i), 854, 778);
				}
			}
			// The record root itself and repeating-group roots always get index 0, so their paths
			// stay plain and match the table keys.
			string text = ((!useLocalBuffer) ? pathBuffer.ToString() : xmlPathBuffer.ToString());
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(text, currentPath, 228, 153) || ResultSetAdapter.ProbeState<ArrayList, object>(ignorePaths, text, 16, 53))
			{
				indexWithinRepeat = 0;
				return;
			}
			// With namespaces on, the prefixed name is counted, so "a:item" and "b:item" get
			// separate indexes.
			if (useNamespaces)
			{
				f = MessageFormatter.y<string, string, string>(namespacePrefix, ":", f, '\u0014', 56);
			}
			int num2 = 0;
			ObjectHashtable hashtable = repeatCounters.Get(repeatDepth - 1);
			if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(hashtable, f, 859, 868))
			{
				num2 = (int)hashtable.Get(f);
				num2++;
				hashtable.Put(f, num2);
			}
			else
			{
				hashtable.Put(f, num2);
			}
			indexWithinRepeat = num2;
			if (indexWithinRepeat >= 1)
			{
				if (useLocalBuffer)
				{
					xmlPathBuffer.Append("[").Append((object)indexWithinRepeat).Append("]");
				}
				if (options.HasValidity)
				{
					fragmentPath.Append("[").Append((object)indexWithinRepeat).Append("]");
				}
			}
		}

		/// <summary>
		/// Builds an automatic column name from the path below the record root. With record root
		/// "/root/rec" and path "/root/rec/items/item[1]", the suffix is "items/item[1]", which
		/// gives "items_item_1". The record root's own element keeps the passed "/" and becomes
		/// "_".
		/// </summary>
		private string BuildColumnName(string f)
		{
			if (isRepeating)
			{
				if (ValueHelper.MeasureStringLength<string>(repeatPath, 448, 469) <= pathBuffer.Length)
				{
					// Inside a repeating group the suffix is still taken from pathBuffer relative
					// to currentPath. This happens only once pathBuffer is at least as long as
					// repeatPath.
					f = ByteConverter.SuffixOfBuilder(pathBuffer, ValueHelper.MeasureStringLength<string>(currentPath, 936, 957) + (MelmeTro.unauth_rst.StringsEqual<string, string>(currentPath, "/", 658, 751) ? 0 : 1));
				}
			}
			else if (isInsideRepeat)
			{
				int num = ValueHelper.MeasureStringLength<string>(currentPath, 643, 662);
				// A root of "/" has no separator after it, so the suffix starts at offset 1 rather
				// than length + 1.
				if (num == 1 && MelmeTro.unauth_rst.StringsEqual<string, string>(currentPath, "/", 658, 751))
				{
					f = ((!useLocalBuffer) ? ByteConverter.SuffixOfBuilder(pathBuffer, num) : ByteConverter.SuffixOfBuilder(xmlPathBuffer, num));
				}
				else
				{
					int num2 = ((!useLocalBuffer) ? pathBuffer.Length : xmlPathBuffer.Length);
					if (num < num2)
					{
						f = ((!useLocalBuffer) ? ByteConverter.SuffixOfBuilder(pathBuffer, num + 1) : ByteConverter.SuffixOfBuilder(xmlPathBuffer, num + 1));
					}
				}
			}
			char[] array = new char[ValueHelper.MeasureStringLength<string>(f, 502, 483)];
			int num3 = 0;
			for (int i = 0; i < f.Length; i++)
			{
				char c = ColumnVisitor.ReadCharAt<string>(f, i, 'ã', '\u008C');
				// '/' always becomes escapeChar and '.' is always dropped. '[' and ']' are handled
				// according to emitEmpty.
				if (c == '/' || (c == '[' && !emitEmpty))
				{
					array[num3] = escapeChar;
					num3++;
				}
				else if (c != '.' && (c != ']' || emitEmpty))
				{
					array[num3] = c;
					num3++;
				}
			}
			return new string(array, 0, num3);
		}

		/// <summary>
		/// Appends character data for the current element. After a stored error, all events are
		/// ignored.
		/// </summary>
		public void WriteText(string f)
		{
			if (parseError != null)
			{
				return;
			}
			try
			{
				outputBuffer.Append(f);
			}
			catch (Exception ex)
			{
				parseError = ex;
			}
		}

		/// <summary>
		/// Pushes the element onto every path buffer and assigns its sibling index. It decides
		/// whether a record, repeating group or fragment capture begins here, then routes each
		/// attribute value to a lookup list, text map, fragment or column.
		/// </summary>
		public void StartElement(string f, string localName, string qName, bool isEmpty)
		{
			if (parseError != null)
			{
				return;
			}
			// Grows before depth is incremented, so index depth + 1 always fits.
			if (depth == elementStartIndexes.Length - 1)
			{
				GrowStacks();
			}
			if (useNamespaces)
			{
				int num = ResponseState.FindCharIndex<string>(qName, ':', '˒', 'ˮ');
				if (num > 0)
				{
					namespacePrefix = ByteConverter.Substring(qName, 0, num);
				}
			}
			// Only the local part is used in paths; any prefix before ':' is removed.
			int num2 = ResponseState.FindCharIndex<string>(localName, ':', 'Ɩ', 'ƪ');
			if (num2 > 0)
			{
				localName = ByteConverter.SubstringFrom(localName, num2 + 1);
			}
			try
			{
				// Records the parent's path, since this element's segment is not appended yet. It
				// marks the parent as having a child element.
				if (options.HasExtensions && options.HasIssuerUniqueId)
				{
					string obj = ((!useLocalBuffer) ? ValueHelper2.ConvertToString<object>(pathBuffer, '\u0344', 871) : ValueHelper2.ConvertToString<object>(xmlPathBuffer, 'ġ', 258));
					if (!AttributeEncoder.ContainsItem<object, Hashtable>(outputNodes, obj, 106, '1'))
					{
						outputNodes.Put(obj, "");
					}
				}
				string text = "";
				if (options.HasSerial)
				{
					text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>((!useLocalBuffer) ? ValueHelper2.ConvertToString<object>(pathBuffer, 'Μ', 959) : ValueHelper2.ConvertToString<object>(xmlPathBuffer, 'ʽ', 670), "/*", 669, 'ʤ');
				}
				depth++;
				// recordWriter.GetSecondaryCount() is read before the pushes below, and the loop over attributes
				// later uses this count.
				lastIndex = recordWriter.GetSecondaryCount();
				pathStartIndexes[depth] = pathBuffer.Length;
				pathBuffer.Append("/").Append(localName);
				if (useLocalBuffer)
				{
					elementStartIndexes[depth] = xmlPathBuffer.Length;
					xmlPathBuffer.Append("/").Append(localName);
				}
				if (options.HasSerial)
				{
					attrStartIndexes[depth] = attrPathBuffer.Length;
					attrPathBuffer.Append("/").Append(localName);
				}
				if (options.HasValidity)
				{
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(attrDepthStack, (object)fragmentPath.Length, 502, 'Ǡ');
					fragmentPath.Append("/").Append(useNamespaces ? MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(namespacePrefix, ":", 0, '9') : "").Append(localName);
				}
				// The current path after the push, used for root-table lookups of this element and
				// its attributes.
				if (hasRootTable)
				{
					options.PublicKeyText = ((!useLocalBuffer) ? ValueHelper2.ConvertToString<object>(pathBuffer, 'ó', 208) : ValueHelper2.ConvertToString<object>(xmlPathBuffer, '²', 145));
				}
				// TrackRepeat runs here when indexes are kept or a fragment is already being
				// captured. A fragment that starts at this element calls it below instead.
				if (useLocalBuffer || options.HasValidity)
				{
					TrackRepeat(localName);
				}
				string obj2 = ValueHelper2.ConvertToString<object>(pathBuffer, 'Ɩ', 437);
				if (!isInsideRepeat && options.HasSerial && ResultSetAdapter.ProbeState<ArrayList, object>(options.Validity, text, 464, 501))
				{
					lastPath = text;
					attrPathBuffer.SetLength(0);
					attrStartIndexes = new int[elementStartIndexes.Length];
					for (int j = 0; j <= depth; j++)
					{
						attrStartIndexes[j] = elementStartIndexes[j];
					}
					attrPathBuffer.Append(text);
					currentPath = obj2;
					indexWithinRepeat = 0;
					isInsideRepeat = true;
					repeatElement = localName;
				}
				else if (!isInsideRepeat && (ResultSetAdapter.ProbeState<ArrayList, object>(rootPaths, obj2, 226, 199) || (useLocalBuffer && ResultSetAdapter.ProbeState<ArrayList, object>(rootPaths, ValueHelper2.ConvertToString<object>(xmlPathBuffer, 'Ţ', 321), 161, 132))))
				{
					isInsideRepeat = true;
					repeatElement = localName;
					currentPath = obj2;
					xmlPathBuffer.SetLength(0);
					xmlPathBuffer.Append(obj2);
					indexWithinRepeat = 0;
				}
				if (hasIgnorePaths && ResultSetAdapter.ProbeState<ArrayList, object>(ignorePaths, obj2, 86, 115))
				{
					isRepeating = true;
					repeatPath = obj2;
					indexWithinRepeat = 0;
				}
				// A record element whose path, or wildcard-relative path, is in fallbackTable
				// starts a fragment capture. fragmentPath restarts at this element, and the
				// builder for the output mode is created or reset.
				if (hasFallbackTable && !options.HasValidity && isInsideRepeat && (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(fallbackTable, obj2, 853, 874) || MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(fallbackTable, ValueHelper2.ConvertToString<object>(attrPathBuffer, '\u0382', 929), 243, 204)))
				{
					options.HasValidity = true;
					fragmentPath.SetLength(0);
					TableInfoCollection.ClearList<ArrayList>(attrDepthStack, 154, 189);
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(attrDepthStack, (object)fragmentPath.Length, 132, '\u0092');
					fragmentPath.Append("/").Append(useNamespaces ? MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(namespacePrefix, ":", 369, 'ň') : "").Append(localName);
					if (!useLocalBuffer)
					{
						TrackRepeat(localName);
					}
					if (outputMode == XmlMode)
					{
						if (xmlFragmentBuilder == null)
						{
							xmlFragmentBuilder = new XmlDocumentBuilder();
						}
						else
						{
							xmlFragmentBuilder.ResetDocument();
						}
						xmlFragmentBuilder.SetOmitHeader(false);
					}
					else if (outputMode == JsonMode)
					{
						if (jsonFragmentBuilder == null)
						{
							jsonFragmentBuilder = new PathBuilder();
						}
						else
						{
							jsonFragmentBuilder.Flush();
						}
						jsonFragmentBuilder.SetRowMode(true);
					}
				}
				// Cleared per element, so an attribute filter match from a previous element cannot
				// affect this element's end-tag lookup.
				options.KeyUsage = "";
				for (int k = 0; k < lastIndex; k++)
				{
					string obj3 = null;
					// Attribute key built from the indexed path when indexes are kept. obj5 uses
					// the plain path, and obj6 the root-table path.
					string obj4 = MessageFormatter.y<string, string, string>(useLocalBuffer ? ValueHelper2.ConvertToString<object>(xmlPathBuffer, 'ο', 924) : obj2, "@", recordWriter.GetSecondary(k), 'Ƌ', 423);
					string obj5 = MessageFormatter.y<string, string, string>(obj2, "@", recordWriter.GetSecondary(k), 'ǀ', 492);
					string obj6 = (hasRootTable ? MessageFormatter.y<string, string, string>(options.PublicKeyText, "@", recordWriter.GetSecondary(k), 'Ȱ', 540) : "");
					if (hasPathMap && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pathMap, obj4, 832, 895))
					{
						// Outside a record a mapped attribute value goes straight to lookupTable,
						// and obj3 stays null so no column is written. Inside, the indexed key
						// becomes the column.
						if (!isInsideRepeat)
						{
							obj3 = (string)pathMap.Get(obj4);
							if (!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(lookupTable, obj3, 471, 488))
							{
								lookupTable.Put(obj3, new TypedStack<string>());
							}
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(lookupTable.Get2(obj3), recordWriter.GetSecondaryChars(k), 648, 'ʞ');
							obj3 = null;
						}
						else
						{
							obj3 = obj4;
						}
					}
					else if (hasPathMap && isRepeating && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pathMap, obj2, 808, 791))
					{
						obj3 = obj5;
					}
					else if (hasRootTable && (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(options.NotAfter, obj6, 947, 908) || (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(options.NotAfter, obj5, 877, 850) && !MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(options.AlgorithmPrefix, obj5, 616, 599))))
					{
						obj3 = obj6;
						if (StringUtil.aR((string)options.NotAfter.Get(obj6)))
						{
							obj3 = obj5;
						}
						if (isRepeating)
						{
							if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(repeatTextMap, obj3, 288, 287))
							{
								repeatTextMap.Get2(obj3).Append(separator).Append(recordWriter.GetSecondaryChars(k));
							}
							else
							{
								repeatTextMap.Put(obj3, new TextBuilder(recordWriter.GetSecondaryChars(k)));
							}
						}
						else if (isInsideRepeat)
						{
							if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pendingTextMap, obj3, 1014, 969))
							{
								pendingTextMap.Get2(obj3).Append(separator).Append(recordWriter.GetSecondaryChars(k));
							}
							else
							{
								pendingTextMap.Put(obj3, new TextBuilder(recordWriter.GetSecondaryChars(k)));
							}
						}
						else if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(elementTextMap, obj3, 285, 290))
						{
							elementTextMap.Get2(obj3).Append(separator).Append(recordWriter.GetSecondaryChars(k));
						}
						else
						{
							elementTextMap.Put(obj3, new TextBuilder(recordWriter.GetSecondaryChars(k)));
						}
						obj3 = null;
					}
					else if (options.HasIssuerUniqueId && isInsideRepeat)
					{
						// Automatic attribute column, e.g. "items_item_1@id", with the namespace
						// prefix in front when one is set.
						obj3 = MessageFormatter.y<string, string, string>(BuildColumnName("/"), "@", recordWriter.GetSecondary(k), 'Υ', 905);
						if (useNamespaces && !StringUtil.aR(namespacePrefix))
						{
							obj3 = MessageFormatter.y<string, string, string>(namespacePrefix, ":", obj3, 'Ƞ', 524);
						}
					}
					if (obj3 != null)
					{
						// During a fragment capture the attribute goes into the fragment, and only
						// in XML mode, rather than into a column.
						if (options.HasValidity)
						{
							if (outputMode == XmlMode)
							{
								AddFragmentValue(MessageFormatter.y<string, string, string>(ValueHelper2.ConvertToString<object>(fragmentPath, 'ʌ', 687), "@", recordWriter.GetSecondary(k), 'Ě', 310), recordWriter.GetSecondaryChars(k));
							}
						}
						else
						{
							StoreValue(obj3, recordWriter.GetSecondaryChars(k));
						}
					}
					// Builds a filter such as "[@type=x]" from each attribute. If the element path
					// plus that filter is a pathMap key, the filter is kept in KeyUsage so
					// EndElement looks up that combined key.
					if (hasAttributeFilters)
					{
						string[] array = new string[5];
						array[0] = "[@";
						array[1] = recordWriter.GetSecondary(k);
						array[2] = "=";
						array[3] = recordWriter.GetSecondaryChars(k);
						array[4] = "]";
						string obj8 = string.Concat(array);
						obj4 = ((!useLocalBuffer) ? obj2 : xmlPathBuffer.ToString()) + obj8;
						obj5 = obj2 + obj8;
						if (pathMap.ContainsKey(obj4) || pathMap.ContainsKey(obj5))
						{
							options.KeyUsage = obj8;
						}
					}
				}
			}
			catch (Exception ex)
			{
				parseError = ex;
			}
			// Text before a child's start tag is dropped. For <a>x<b/>y</a>, a ends up with "y".
			outputBuffer.SetLength(0);
		}

		/// <summary>
		/// Stores the element's text under the first matching key and undoes the pushes made by
		/// StartElement. When the element is the record root or a repeating-group root, it also
		/// closes that record or group.
		/// </summary>
		public void EndElement(string f, string localName, string qName, bool isEmpty)
		{
			if (parseError != null)
			{
				return;
			}
			// Mirrors the repeatDepth increment done through TrackRepeat in StartElement.
			if (useLocalBuffer || options.HasValidity)
			{
				repeatDepth--;
			}
			if (ResponseState.FindCharIndex<string>(localName, ':', 'Ĕ', 'Ĩ') > 0)
			{
				localName = ByteConverter.SubstringFrom(localName, ResponseState.FindCharIndex<string>(localName, ':', 'ʔ', 'ʨ') + 1);
			}
			// text is the plain path; obj is the indexed path when indexes are kept.
			string text = ValueHelper2.ConvertToString<object>(pathBuffer, '˫', 712);
			string obj = ((!useLocalBuffer) ? text : ValueHelper2.ConvertToString<object>(xmlPathBuffer, 'p', 83));
			string order = "";
			try
			{
				string obj2 = null;
				// Lookups are tried in a fixed order, and the first match wins: pathMap, source
				// table, root table, repeating group, wildcard path, attribute filter, automatic
				// column.
				if (hasPathMap && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pathMap, obj, 703, 640))
				{
					// Outside a record the text goes to lookupTable and null comes back, so no
					// column is written here.
					obj2 = RegisterLookup(pathMap, obj);
					if (keepEmpty)
					{
						order = (string)pathMap.Get(obj);
					}
				}
				else if (hasSourceTable && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(options.NotBefore, text, 545, 542))
				{
					obj2 = RegisterLookup(options.NotBefore, text);
					if (keepEmpty)
					{
						order = (string)options.NotBefore.Get(text);
					}
				}
				else if (hasRootTable && (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(options.NotAfter, options.PublicKeyText, 674, 669) || (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(options.NotAfter, text, 64, 127) && !MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(options.AlgorithmPrefix, text, 796, 803))))
				{
					obj2 = options.PublicKeyText;
					if (StringUtil.aR((string)options.NotAfter.Get(options.PublicKeyText)))
					{
						obj2 = text;
					}
					if (isRepeating)
					{
						if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(repeatTextMap, obj2, 559, 528))
						{
							repeatTextMap.Get2(obj2).Append(separator).Append(ValueHelper2.ConvertToString<object>(outputBuffer, '̄', 807));
						}
						else
						{
							repeatTextMap.Put(obj2, new TextBuilder(ValueHelper2.ConvertToString<object>(outputBuffer, 'ɶ', 597)));
						}
					}
					else if (isInsideRepeat)
					{
						if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pendingTextMap, obj2, 1023, 960))
						{
							pendingTextMap.Get2(obj2).Append(separator).Append(ValueHelper2.ConvertToString<object>(outputBuffer, 'ȶ', 533));
						}
						else
						{
							pendingTextMap.Put(obj2, new TextBuilder(ValueHelper2.ConvertToString<object>(outputBuffer, 'ı', 274)));
						}
					}
					else if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(elementTextMap, obj2, 457, 502))
					{
						elementTextMap.Get2(obj2).Append(separator).Append(ValueHelper2.ConvertToString<object>(outputBuffer, 'Ņ', 358));
					}
					else
					{
						elementTextMap.Put(obj2, new TextBuilder(ValueHelper2.ConvertToString<object>(outputBuffer, '˽', 734)));
					}
					obj2 = null;
				}
				else if (hasPathMap && isRepeating && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pathMap, text, 448, 511))
				{
					obj2 = text;
					if (keepEmpty)
					{
						order = (string)pathMap.Get(text);
					}
				}
				else if (hasPathMap && isInsideRepeat && !StringUtil.aR(lastPath) && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pathMap, ValueHelper2.ConvertToString<object>(attrPathBuffer, 'N', 109), 801, 798))
				{
					obj2 = ValueHelper2.ConvertToString<object>(attrPathBuffer, '.', 13);
					if (keepEmpty)
					{
						order = (string)pathMap.Get(ValueHelper2.ConvertToString<object>(attrPathBuffer, 'Ŕ', 375));
					}
				}
				else if (hasAttributeFilters && (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pathMap, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(obj, options.KeyUsage, 440, 'Ɓ'), 315, 260) || MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pathMap, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(text, options.KeyUsage, 610, 'ɛ'), 930, 925)))
				{
					if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pathMap, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(obj, options.KeyUsage, 935, 'Ξ'), 327, 376))
					{
						obj2 = RegisterLookup(pathMap, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(obj, options.KeyUsage, 866, '͛'));
						if (keepEmpty)
						{
							order = (string)pathMap.Get(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(obj, options.KeyUsage, 205, 'ô'));
						}
					}
					else
					{
						obj2 = RegisterLookup(pathMap, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(text, options.KeyUsage, 329, 'Ű'));
						if (keepEmpty)
						{
							order = (string)pathMap.Get(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(text, options.KeyUsage, 241, 'È'));
						}
					}
				}
				else if (options.HasIssuerUniqueId && isInsideRepeat && !(options.HasExtensions && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(outputNodes, obj, 910, 945)))
				{
					obj2 = BuildColumnName("/");
					if (outputBuffer.Length > 0)
					{
						// The text "_n" is the escaped "[n]" that BuildColumnName leaves at the
						// end of a repeated element's column. It is cut off when the element has
						// text, so all occurrences write to one column. For example, "item_2"
						// becomes "item". The suffix is taken from the element's own path.
						int open = obj.LastIndexOf('[');
						if (obj.EndsWith("]") && open > obj.LastIndexOf('/'))
						{
							obj2 = ByteConverter.Substring(obj2, 0, ValueHelper.MeasureStringLength<string>(obj2, 495, 506) - (obj.Length - open - (emitEmpty ? 0 : 1)));
						}
					}
					if (useNamespaces && !StringUtil.aR(namespacePrefix))
					{
						obj2 = MessageFormatter.y<string, string, string>(namespacePrefix, ":", obj2, '͉', 869);
					}
					if (keepEmpty)
					{
						order = obj2;
					}
				}
				// During a fragment capture the text is added to the fragment, which may also end
				// the capture, rather than written to a column.
				if (options.HasValidity)
				{
					AddFragmentValue(ValueHelper2.ConvertToString<object>(fragmentPath, '̨', 779), ValueHelper2.ConvertToString<object>(outputBuffer, '\u0382', 929));
				}
				else if (obj2 != null)
				{
					StoreValue(obj2, ValueHelper2.ConvertToString<object>(outputBuffer, 'ΰ', 915));
					if (keepEmpty)
					{
						StoreValue("xml:repeatElementOrder", order);
					}
				}
				// The record root is closing. Root-table texts are written, then either every
				// pending group row is merged into its own output row, or currentValues itself
				// becomes the row.
				if (isInsideRepeat && MelmeTro.unauth_rst.StringsEqual<string, string>(text, currentPath, 767, 642))
				{
					ArrayListEnumerator enumerator = pendingTextMap.GetKeyList();
					while (enumerator.HasNext())
					{
						string value = (string)enumerator.Next();
						StoreValue(value, ValueHelper2.ConvertToString<object>(pendingTextMap.Get2(value), '˦', 709));
					}
					ConnectionObserver.ResetTable<Hashtable>(pendingTextMap, 36, 120);
					isInsideRepeat = false;
					if (pendingLists.GetCount() > 0)
					{
						if (options.HasSubjectUniqueId)
						{
							StoreValue(repeatElementName, repeatElement);
						}
						// Each pending row becomes a separate output row. Record values fill its
						// empty slots, and slots set on both sides become lists. Record [A, null]
						// with group row [null, X] gives [A, X]; record [A, null] with group row
						// [B, X] gives [[A, B], X].
						for (int i = 0; i < pendingLists.GetCount(); i++)
						{
							ObjectStack2 val2 = new ObjectStack2();
							ObjectStack2 val3 = (ObjectStack2)pendingLists.ReadAt(i);
							val2.AppendCollection(currentValues);
							int num = val3.GetCount();
							if (num > currentValues.GetCount())
							{
								val2.Resize(num);
							}
							for (int j = 0; j < num; j++)
							{
								if (val2.ReadAt(j) == null)
								{
									val2.PlaceItem(val3.ReadAt(j), j);
								}
								else
								{
									if (val3.ReadAt(j) == null)
									{
										continue;
									}
									object obj3 = val2.ReadAt(j);
									if (obj3 is ObjectStack2)
									{
										// Lists from currentValues are copied before appending, so
										// one group row's values do not leak into the next merged
										// row.
										ObjectStack2 copy = new ObjectStack2();
										copy.AppendCollection((ObjectStack2)obj3);
										val2.PlaceItem(copy, j);
										obj3 = copy;
										if (val3.ReadAt(j) is ObjectStack2)
										{
											((ObjectStack2)obj3).AppendCollection((ObjectStack2)val3.ReadAt(j));
										}
										else
										{
											EvdeFen.Functions.SIGN.AddToList<ArrayList, object>((ObjectStack2)obj3, (string)val3.ReadAt(j), 1007, 'Ϲ');
										}
									}
									else
									{
										ObjectStack2 val4 = new ObjectStack2();
										EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(val4, (string)obj3, 310, 'Ġ');
										if (val3.ReadAt(j) is ObjectStack2)
										{
											val4.AppendCollection((ObjectStack2)val3.ReadAt(j));
										}
										else
										{
											EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(val4, (string)val3.ReadAt(j), 914, '΄');
										}
										val2.PlaceItem(val4, j);
									}
								}
							}
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(valueLists, val2, 65, 'W');
						}
						pendingLists = new ObjectStack2();
					}
					else if (emitEmptyElements || !hasIgnorePaths)
					{
						if (StringUtil.aR(lastPath) || !MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(currentPath, "/*", 13, '4'), lastPath, 466, 431))
						{
							if (options.HasSubjectUniqueId)
							{
								StoreValue(repeatElementName, repeatElement);
							}
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(valueLists, currentValues, 955, 'έ');
						}
					}
					if (batchSize > 0 && valueLists.GetCount() >= batchSize)
					{
						EmitItems();
					}
					// A new list replaces currentValues, since the old one may now be held as a
					// stored row.
					currentValues = new ObjectStack2();
					TableInfoCollection.ClearList<ArrayList>(repeatIndexStack, 224, 199);
					hasPendingIndex = false;
					if (!StringUtil.aR(lastPath))
					{
						currentPath = ByteConverter.Substring(lastPath, 0, ValueHelper.MeasureStringLength<string>(lastPath, 33, 52) - 2);
					}
				}
				else if (isRepeating && MelmeTro.unauth_rst.StringsEqual<string, string>(text, repeatPath, 577, 572))
				{
					ArrayListEnumerator enumerator2 = repeatTextMap.GetKeyList();
					while (enumerator2.HasNext())
					{
						string value2 = (string)enumerator2.Next();
						StoreValue(value2, ValueHelper2.ConvertToString<object>(repeatTextMap.Get2(value2), 'ǟ', 508));
					}
					ConnectionObserver.ResetTable<Hashtable>(repeatTextMap, 346, 262);
					isRepeating = false;
					repeatPath = "";
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(pendingLists, repeatedValues, 284, 'Ċ');
					repeatedValues = new ObjectStack2();
					repeatIndexStack.Clear();
					hasPendingIndex = false;
				}
			}
			catch (Exception ex)
			{
				parseError = ex;
			}
			// The last pathBuffer segment must equal this local name. On a mismatch an error is
			// stored, but the buffers are still truncated.
			if (!ByteConverter.SuffixOfBuilder(pathBuffer, pathStartIndexes[depth] + 1).Equals(localName))
			{
				parseError = new MIRORELException("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: " + ByteConverter.SuffixOfBuilder(pathBuffer, pathStartIndexes[depth] + 1));
			}
			// Every buffer returns to its length before this element, removing its segment and any
			// index suffix.
			pathBuffer.SetLength(pathStartIndexes[depth]);
			if (useLocalBuffer)
			{
				xmlPathBuffer.SetLength(elementStartIndexes[depth]);
			}
			if (options.HasSerial)
			{
				attrPathBuffer.SetLength(attrStartIndexes[depth]);
			}
			depth--;
			// fragmentPath is cut back by one level only while a capture is active.
			if (options.HasValidity)
			{
				int num2 = attrDepthStack.GetCount() - 1;
				if (num2 >= 0)
				{
					fragmentPath.SetLength(attrDepthStack.ReadAt(num2));
					attrDepthStack.PopAt(num2);
				}
			}
			if (hasRootTable)
			{
				options.PublicKeyText = (!useLocalBuffer) ? pathBuffer.ToString() : xmlPathBuffer.ToString();
			}
			namespacePrefix = "";
			outputBuffer.SetLength(0);
		}

		/// <summary>
		/// Attribute-style values are appended to the element text buffer.
		/// </summary>
		public void WriteAttribute(string f, string z)
		{
			if (parseError != null)
			{
				return;
			}
			outputBuffer.Append(z);
		}

		/// <summary>
		/// These handlers do nothing; rows are built only from the element, text and attribute
		/// methods above.
		/// </summary>
		public void OnDocumentStart(string f)
		{
		}

		public void OnProcessingInstruction(int f, string z)
		{
		}

		public void OnDocumentType(string f, string[] z)
		{
		}

		public void OnEvdefenStart(string f)
		{
		}

		public void OnEvdefenEnd(string f)
		{
		}

		public void OnEntityReference(string f)
		{
		}

		public void OnWhitespace(string f, string z)
		{
		}

		public void OnComment(string f)
		{
		}

		public void OnDocumentEnd(string f)
		{
		}

		/// <summary>
		/// Returns the live table of values collected outside records, not a copy.
		/// </summary>
		public TypedHashtable<string, TypedStack<string>> GetDocumentTable()
		{
			return lookupTable;
		}

		/// <summary>
		/// Outside a record, adds the current text to lookupTable under the mapped name of z and
		/// returns null. Inside a record it returns z, to be used as the column key.
		/// </summary>
		private string RegisterLookup(ObjectHashtable f, string z)
		{
			if (!isInsideRepeat)
			{
				string key = (string)f.Get(z);
				if (!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(lookupTable, key, 304, 271))
				{
					lookupTable.Put(key, new TypedStack<string>());
				}
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(lookupTable.Get2(key), ValueHelper2.ConvertToString<object>(outputBuffer, 'ͭ', 846), 29, '\u000B');
				return null;
			}
			return z;
		}

		/// <summary>
		/// Values go to the repeating group's row while one is open, otherwise to the record's row.
		/// </summary>
		private void StoreValue(string f, string z)
		{
			if (isRepeating)
			{
				AddValue(repeatedValues, f, z);
			}
			else
			{
				AddValue(currentValues, f, z);
			}
		}

		/// <summary>
		/// Puts a value in the row slot for key z, creating a new position on first use. An empty
		/// slot takes the value. A slot holding a list gets it appended. A single string becomes
		/// the list [old, new], unless keepSingleChild drops the new value.
		/// </summary>
		private void AddValue(ObjectStack2 f, string z, string ac)
		{
			object obj = keyIndexTable.Get(z);
			int num;
			if (!(obj == null))
			{
				num = (int)obj;
			}
			else
			{
				num = keyIndexTable.GetCount();
				keyIndexTable.Put(z, num);
			}
			if (num >= f.GetCount())
			{
				f.Resize(num + 1);
			}
			object obj2 = f.ReadAt(num);
			if (obj2 == null)
			{
				// If this slot was earlier given a null, the new value is stored as [null, value],
				// keeping both occurrences, and the position is taken off the pending list.
				int num2 = (hasPendingIndex ? Frame.IndexOfItem<object, ArrayList>(repeatIndexStack, (object)num, 'ʁ', 739) : -1);
				if (num2 >= 0)
				{
					ObjectStack2 val = new ObjectStack2();
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(val, null, 757, 'ˣ');
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(val, ac, 775, '̑');
					f.PlaceItem(val, num);
					repeatIndexStack.PopAt(num2);
					if (repeatIndexStack.GetCount() == 0)
					{
						hasPendingIndex = false;
					}
				}
				else
				{
					f.PlaceItem(ac, num);
					// A null stored here is remembered, so the next value for this slot is added
					// as a second entry and does not overwrite it.
					if (ac == null)
					{
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(repeatIndexStack, (object)num, 960, 'ϖ');
						hasPendingIndex = true;
					}
				}
			}
			else if (obj2 is ObjectStack2)
			{
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>((ObjectStack2)obj2, ac, 322, 'Ŕ');
			}
			else if (!keepSingleChild)
			{
				ObjectStack2 val2 = new ObjectStack2();
				val2.Add(obj2 as string);
				val2.Add(ac);
				f.PlaceItem(val2, num);
			}
		}

		private void AddFragmentValue(string f, string z)
		{
			int num = OperationDispatcher.FindCharIndex<string>(f, '[', 1, 'ǝ', 498);
			int num2 = OperationDispatcher.FindCharIndex<string>(f, '/', 1, 'ţ', 332);
			int num3 = OperationDispatcher.FindCharIndex<string>(f, '@', 1, '\u000F', 32);
			if (num > 0 && (num2 < 0 || num < num2))
			{
				if (num3 > 0 && num2 < 0)
				{
					f = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ByteConverter.Substring(f, 0, num), ByteConverter.SubstringFrom(f, num3), 620, 'ɕ');
				}
				else
				{
					f = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ByteConverter.Substring(f, 0, num), (num2 > 0) ? ByteConverter.SubstringFrom(f, num2) : "", 802, '̛');
				}
			}
			if (outputMode == XmlMode)
			{
				xmlFragmentBuilder.AddPathValue(f, z);
			}
			else if (outputMode == JsonMode)
			{
				jsonFragmentBuilder.AddXPathNode(f, z, JsonNodeBase<JsonItem>.ValueText);
			}
			string obj = ValueHelper2.ConvertToString<object>(pathBuffer, 'ͮ', 845);
			string obj2 = ValueHelper2.ConvertToString<object>(attrPathBuffer, 'Ⱦ', 541);
			// The capture's root is found by its plain path or its wildcard path, and that key's
			// fallbackTable entry names the column that receives the serialized fragment.
			if (isInsideRepeat && (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(fallbackTable, obj, 1004, 979) || MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(fallbackTable, obj2, 609, 606)) && num3 < 0)
			{
				if (outputMode == XmlMode)
				{
					if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(fallbackTable, obj, 229, 218))
					{
						StoreValue((string)fallbackTable.Get(obj), ValueHelper2.ConvertToString<object>(xmlFragmentBuilder, '=', 30));
					}
					else
					{
						StoreValue((string)fallbackTable.Get(obj2), ValueHelper2.ConvertToString<object>(xmlFragmentBuilder, 'ū', 328));
					}
					xmlFragmentBuilder.ResetDocument();
				}
				else if (outputMode == JsonMode)
				{
					if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(fallbackTable, obj, 192, 255))
					{
						StoreValue((string)fallbackTable.Get(obj), jsonFragmentBuilder.ToString());
					}
					else
					{
						StoreValue((string)fallbackTable.Get(obj2), jsonFragmentBuilder.ToString());
					}
					jsonFragmentBuilder.Flush();
				}
				options.HasValidity = false;
			}
		}

		/// <summary>
		/// Doubles all three offset arrays, copying only indexes 0 through depth, which are the
		/// only ones in use.
		/// </summary>
		private void GrowStacks()
		{
			int num = elementStartIndexes.Length * 2;
			int[] array = new int[num];
			int[] array2 = new int[num];
			int[] array3 = new int[num];
			for (int i = 0; i <= depth; i++)
			{
				array[i] = elementStartIndexes[i];
				array2[i] = pathStartIndexes[i];
				array3[i] = attrStartIndexes[i];
			}
			elementStartIndexes = array;
			pathStartIndexes = array2;
			attrStartIndexes = array3;
		}

		/// <summary>
		/// Reads an entry from recordWriter, so InitializeWriter must have run first.
		/// </summary>
		protected internal string ReadAttributeValue(string f)
		{
			return recordWriter.LoadEntry(f);
		}
	}
}

/*
 * Turns a stream of JSON parser events into output items, either as path/value pairs or, in
 * JsonStreamFlatten, as a flattened key map. ApplyPathFilters must run first: it creates the
 * StackWriter and sorts the requested paths into exact key paths and wildcard parents.
 * StartDocument then feeds the text to StackWriter, which calls back FireStartElement,
 * FireCharacters and FireEndElement. The base class keeps the current slash path in NameBuffer and
 * sends values to ItemBuilder, which FlushItems turns into context items. Subclasses add an
 * index-aware path (PathBuffer), gathering of whole mapped subtrees (aggregateState) and
 * flattening (FlatBuffer, KeyBuffer); any exception in a handler is kept in parseError and
 * silences later events.
 */
using System;
using System.Collections;
using System.Security.Principal;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Security;
using System.Xml.Serialization;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Web.SessionState;
using System.Runtime.Remoting.Contexts;
using System.Xml.Schema;
using System.Web.UI;
namespace Asn1Codec {
	public class JsonStream : JsonDocument, IParserEventSink {
		/// <summary>
		/// Maps a path to a format string; set through SetElementMap, and when it has entries
		/// EmitValue sends matching values through AddValueWithFormat.
		/// </summary>
		protected internal ObjectHashtable ElementMap;
		/// <summary>
		/// When false, values whose path is not in ElementMap are dropped instead of added to the
		/// current item.
		/// </summary>
		protected internal bool CollectValues;
		/// <summary>
		/// Exact paths that open a new item when an object or array starts at them;
		/// ApplyPathFilters fills it with "/json" when no filter is given.
		/// </summary>
		protected internal SortableList KeyPaths;
		protected internal SortableList WildcardPaths;
		protected internal XmlPathWriter ItemBuilder;
		protected internal TextBuilder ValueBuffer;
		/// <summary>
		/// True until some text other than the literal null arrives; FireStartElement and
		/// FireEndElement set it back to true.
		/// </summary>
		protected internal bool ValueIsNull;
		/// <summary>
		/// Current slash path such as "/json/a/b"; PushName and PopName grow and shrink it one
		/// segment at a time.
		/// </summary>
		protected internal TextBuilder NameBuffer;
		/// <summary>
		/// Cached test for a non-empty ElementMap, so the event handlers skip map lookups when
		/// nothing is mapped.
		/// </summary>
		protected internal bool HasMapEntries;
		protected internal bool HasWildcardPaths;
		protected internal MelmeTro.MIRORELContext Context;
		protected internal JsonWriter3 StackWriter;
		protected internal IContextHandler ParentSink;
		protected internal bool InObject;
		protected internal bool InArray;
		/// <summary>
		/// Index of the top entry in offsetTable; -1 means no name has been pushed.
		/// </summary>
		private ProviderLimits.ValueHolder nameLevel;
		/// <summary>
		/// Offset stack for PathBuffer in JsonStreamIndexed, with nameDepth as its top index (-1
		/// when empty).
		/// </summary>
		internal int[] nameOffsets;
		internal int nameDepth;
		public JsonStream(MelmeTro.MIRORELContext context) {
			nameLevel = new ProviderLimits.ValueHolder();
			ElementMap = null;
			CollectValues = true;
			KeyPaths = new SortableList();
			WildcardPaths = new SortableList();
			ItemBuilder = new XmlPathWriter();
			ValueBuffer = new TextBuilder();
			ValueIsNull = true;
			NameBuffer = new TextBuilder(1024);
			offsetTable = new int[64];
			nameLevel.Value = -1;
			HasMapEntries = false;
			HasWildcardPaths = false;
			InObject = false;
			InArray = false;
			// The fields above are set before this check, but a null context still fails
			// construction, since FlushItems needs Context to get and push items.
			if (context == null) {
				throw new MelmeTro.MIRORELException("JsonStream", "The context must be specified for JsonStream to create items.");
			}
			Context = context;
		}
		public void OpenRoot(string json) {
			OpenPath(json, "/json");
		}
		public void OpenPath(string json, string path) {
			TypedList<string> paths = new TypedList<string>();
			// An empty path adds nothing, so the list stays empty and ApplyPathFilters falls back
			// to the "/json" root.
			if (ValueHelper.MeasureStringLength<string>(path, 965, 976) > 0) {
				paths.Add(path);
			}
			OpenWithFilters(json, paths);
		}
		/// <summary>
		/// Order matters: the filters create the StackWriter that StartDocument uses, and
		/// FinishDocument resets the builder once parsing is done.
		/// </summary>
		public void OpenWithFilters(string json, TypedList<string> paths) {
			ApplyPathFilters(paths);
			StartDocument(json);
			FinishDocument();
		}
		public void ConfigureFilter(string path) {
			TypedList<string> paths = new TypedList<string>();
			if (ValueHelper.MeasureStringLength<string>(path, 869, 880) > 0) {
				paths.Add(path);
			}
			ApplyPathFilters(paths);
		}
		/// <summary>
		/// Builds a new StackWriter whose events come back to this instance, so calling this again
		/// drops the previous writer; KeyPaths and WildcardPaths are not cleared, so repeated calls
		/// add to them.
		/// </summary>
		public virtual void ApplyPathFilters(TypedList<string> paths) {
			StackWriter = new JsonWriter3(this);
			StackWriter.SetAutoClose(false);
			StackWriter.LookupNamespace("CacheContent=False");
			StackWriter.LookupNamespace("TrackNameStackIndexes=True");
			StackWriter.LookupNamespace("FireEndElementBeforeStackUpdate=True");
			StackWriter.LookupNamespace(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Charset=", encoding, 931, 'Κ'));
			if (paths.GetCount() == 0) {
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(KeyPaths, "/json", 936, 'ξ');
			} else {
				using (TypedEnumerator<string> enumerator = paths.GetTypedEnumerator()) {
					while (enumerator.MoveNext()) {
						string path = ToJsonPath(enumerator.Current);
						if (AuthenticatedAesStream.CheckSuffix<string, string>(path, "/*", 572, 515)) {
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(WildcardPaths, ByteConverter.Substring(path, 0, ValueHelper.MeasureStringLength<string>(path, 883, 870) - 2), 385, 'Ɨ');
						} else {
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(KeyPaths, path, 918, '\u0380');
						}
					}
				}
			}
			ItemBuilder.Reset();
			StackWriter.LookupNamespace("FireEventsOnBrackets=True");
			// Both flags are recomputed here, so a map set before the filters is still noticed.
			HasMapEntries = ElementMap != null && ElementMap.GetCount() > 0;
			HasWildcardPaths = WildcardPaths != null && WildcardPaths.CountItems() > 0;
		}
		public void StartDocument(string json) {
			// Checked before parsing so a stored error from an earlier run is reported before new
			// text is handed to StackWriter.
			ThrowIfError();
			StackWriter.SetName(json);
			StackWriter.EndDocument();
		}
		public void FinishDocument() {
			ItemBuilder.Reset();
			ThrowIfError();
		}
		public virtual TypedHashtable<string, string> GetFlattenedMap() {
			throw new MelmeTro.MIRORELException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
		}
		public void SetParentSink(IContextHandler sink) {
			ParentSink = sink;
		}
		public virtual void SetElementMap(ObjectHashtable map) {
			// The map is copied through CopyNodes with useOriginalNames, but HasMapEntries is
			// judged from the map passed in.
			ElementMap = CopyNodes(map, useOriginalNames);
			HasMapEntries = map != null && map.GetCount() > 0;
		}
		public void SetCollectValues(bool collect) {
			CollectValues = collect;
		}
		public void SetItemFlag(bool enabled) {
			ItemBuilder.SetIndentEnabled(enabled);
		}
		public void SetItemIndex(int index) {
			ItemBuilder.SetBaseIndex(index);
		}
		public void AppendChar(char separator) {
			ItemBuilder.SetSeparator(separator);
		}
		public void AddItemName(string delimiter) {
			ItemBuilder.SetDelimiter(delimiter);
		}
		/// <summary>
		/// Text arriving in several pieces for one value is appended to ValueBuffer; it is cleared
		/// only when FireEndElement emits the value.
		/// </summary>
		public virtual void FireCharacters(string text) {
			if (parseError != null) {
				return;
			}
			try {
				// The literal null leaves ValueBuffer untouched and only marks the value as null,
				// so EmitValue passes null rather than text.
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(text, "null", 657, 748)) {
					ValueIsNull = true;
				} else {
					ValueBuffer.Append(StripQuotes(StringUtil.aQ(text)));
					ValueIsNull = false;
				}
			} catch (Exception ex) {
				parseError = ex;
			}
		}
		public virtual void FireStartElement(string name) {
			if (parseError != null) {
				return;
			}
			try {
				// Doubles offsetTable before PushName would write past the last slot; with 64
				// slots, growth happens when nameLevel reaches 63.
				if (nameLevel.Value == offsetTable.Length - 1) {
					GrowOffsets();
				}
				InObject = false;
				InArray = false;
				// Brackets only set InObject or InArray and push no name, so the path keeps naming
				// the member that holds the object or array.
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "{", 930, 991)) {
					InObject = true;
				} else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "[", 530, 623)) {
					InArray = true;
				} else {
					if (HasWildcardPaths && ResultSetAdapter.ProbeState<ArrayList, object>(WildcardPaths, ValueHelper2.ConvertToString<object>(NameBuffer, '˛', 760), 495, 458)) {
						ItemBuilder.PushPath(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ValueHelper2.ConvertToString<object>(NameBuffer, '̐', 819), "/*", 737, '˘'));
						name = "*";
					}
					PushName(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("/", name, 562, 'ȋ'));
				}
				// An object or array opening outside any item first sends finished items out; it
				// then opens a new item only if its path is an exact key path.
				if (InObject || InArray) {
					if (!ItemBuilder.HasParent()) {
						FlushItems();
					}
					string path = ValueHelper2.ConvertToString<object>(NameBuffer, 'ɱ', 594);
					if (ResultSetAdapter.ProbeState<ArrayList, object>(KeyPaths, path, 802, 775)) {
						ItemBuilder.PushPath(path);
					}
				}
				ValueIsNull = true;
			} catch (Exception ex) {
				parseError = ex;
			}
		}
		public virtual void FireEndElement(string name) {
			if (parseError != null) {
				return;
			}
			bool isArrayItem = false;
			// Position of the top StackWriter entry; 0 means the event closes the outermost
			// element.
			int position = StackWriter.GetPosition() - 1;
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "}", 988, 929) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, "]", 741, 664) || position == 0) {
				// A closing bracket at the same path as the open item completes that item in
				// ItemBuilder.
				if (ItemBuilder.HasParent() && MelmeTro.unauth_rst.StringsEqual<string, string>(ValueHelper2.ConvertToString<object>(NameBuffer, 'Ĳ', 273), ItemBuilder.GetCurrentName(), 667, 742)) {
					try {
						ItemBuilder.FlushCurrent();
					} catch (Exception ex) {
						parseError = ex;
					}
				}
				// At the outermost element every pending item is pushed and the root name removed.
				if (position == 0) {
					try {
						FlushItems();
						PopName();
					} catch (Exception ex) {
						parseError = ex;
					}
				}
			} else {
				if (StringUtil.aR(name)) {
					isArrayItem = true;
				}
				// A plain member at depth 0 or 1 has no item to receive a value, so only its name
				// is removed.
				if (!isArrayItem && (StackWriter.GetDepth() == 1 || StackWriter.GetDepth() == 0)) {
					PopName();
				} else {
					try {
						EmitValue(name);
					} catch (Exception ex) {
						parseError = ex;
					}
					ValueBuffer.SetLength(0);
					ValueIsNull = true;
					// The name is kept when isArrayItem is set and the entry at the top position
					// is "[", since that case pushed no name of its own.
					if (!(isArrayItem && StackWriter.ReadStringAt(position).Equals("["))) {
						PopName();
					}
				}
			}
		}
		public void FireError(int code, string message) {
		}
		public void FireIgnorableWhitespace(string text) {
		}
		public void FireJSON(string text) {
		}
		/// <summary>
		/// A mapped path wins over plain collection; a null value is passed as null so ItemBuilder
		/// can tell it from empty text.
		/// </summary>
		protected internal virtual void EmitValue(string name) {
			string path = ValueHelper2.ConvertToString<object>(NameBuffer, '\u0093', 176);
			if (HasMapEntries && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(ElementMap, path, 77, 114)) {
				ItemBuilder.AddValueWithFormat(path, (string)ElementMap.Get(path), ValueIsNull ? null : ValueHelper2.ConvertToString<object>(ValueBuffer, 'Ơ', 387));
			} else if (CollectValues && ItemBuilder.HasParent()) {
				ItemBuilder.AddValue(path, ValueIsNull ? null : ValueBuffer.ToString());
			}
		}
		/// <summary>
		/// Records where the segment starts before appending it; with NameBuffer "/json", pushing
		/// "/a" stores 5 and PopName cuts back to "/json".
		/// </summary>
		protected internal void PushName(string name) {
			nameLevel.Value++;
			offsetTable[nameLevel.Value] = NameBuffer.Length;
			NameBuffer.Append(name);
		}
		protected internal void PopName() {
			NameBuffer.SetLength(offsetTable[nameLevel.Value]);
			nameLevel.Value--;
		}
		/// <summary>
		/// Each loop builds one context item from the nodes ItemBuilder pops and its lookup, then
		/// hands it to the parent sink if one is set, else pushes it on the context.
		/// </summary>
		private void FlushItems() {
			while (ItemBuilder.HasPendingNodes()) {
				MelmeTro.MIRORELItem item = Context.GetOutputItem();
				item.UseVectorItem(true);
				item.SetValues((ArrayList)ItemBuilder.PopNodes());
				item.SetKeyIndex((Hashtable)ItemBuilder.GetLookup());
				if (ParentSink == null) {
					Context.PushItem();
				} else {
					ParentSink.Handle(Context);
				}
			}
		}
		/// <summary>
		/// Only entries 0 to nameLevel are live, so only those are copied into the array of twice
		/// the size.
		/// </summary>
		private void GrowOffsets() {
			int[] grown = new int[offsetTable.Length * 2];
			for (int i = 0; i <= nameLevel.Value; i++) {
				grown[i] = offsetTable[i];
			}
			offsetTable = grown;
		}
		/// <summary>
		/// Copied once from XmlPathWriter when the type is first used; changing them later affects
		/// only code that reads them.
		/// </summary>
		public static int DefaultItemFlags = XmlPathWriter.DefaultStartIndex;
		public static int DefaultItemOptions = XmlPathWriter.NamedMode;
	}
	/// <summary>
	/// Adds PathBuffer, a path that also carries array indexes, so ElementMap keys with brackets
	/// can match specific array elements.
	/// </summary>
	public class JsonStreamIndexed : JsonStream {
		protected internal bool HasOpenBracket;
		protected internal bool HasCloseBracket;
		protected internal TextBuilder PathBuffer;
		internal bool IsIndexed;
		public JsonStreamIndexed(MelmeTro.MIRORELContext context) : base(context) {
			HasOpenBracket = false;
			HasCloseBracket = false;
			PathBuffer = new TextBuilder();
			nameOffsets = new int[64];
			nameDepth = -1;
		}
		/// <summary>
		/// A key ending in "]", such as "/json/items[2]", turns on the per-index lookup; a key with
		/// "[" further in, such as "/json/items[0]/name", turns on lookup by full indexed path.
		/// </summary>
		public override void SetElementMap(ObjectHashtable map) {
			base.SetElementMap(map);
			if (HasMapEntries) {
				ArrayListEnumerator keys = ElementMap.GetKeyList();
				while (keys.HasNext()) {
					string key = (string)keys.Next();
					if (!HasCloseBracket && AuthenticatedAesStream.CheckSuffix<string, string>(key, "]", 924, 931)) {
						HasCloseBracket = true;
					}
					if (!HasOpenBracket && ResponseState.FindCharIndex<string>(key, '[', 'Ƌ', 'Ʒ') > 0) {
						HasOpenBracket = true;
					}
				}
			}
		}
		public override void FireStartElement(string name) {
			if (parseError != null) {
				return;
			}
			// The base handler runs first so NameBuffer, InObject and InArray already describe the
			// new element.
			base.FireStartElement(name);
			if (!ItemBuilder.HasParent()) {
				return;
			}
			try {
				// When PathBuffer is no longer than the current item name, the item has just
				// started, so the indexed path restarts from NameBuffer.
				if (PathBuffer.Length <= ValueHelper.MeasureStringLength<string>(ItemBuilder.GetCurrentName(), 448, 469)) {
					nameDepth = -1;
					PathBuffer.SetLength(0);
					PushSegment(ValueHelper2.ConvertToString<object>(NameBuffer, 'ʫ', 648));
				} else if (InArray || InObject) {
					int position = StackWriter.GetPosition() - 2;
					// Inside an array the segment is built from the bracket strings and the
					// integer stored at that stack position; other brackets push an empty segment
					// so pops stay balanced.
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(StackWriter.ReadStringAt(position), "[", 560, 589)) {
						PushSegment(MessageFormatter2.r<object, object, object>("[", StackWriter.ReadIntAt(position), "]", 'Ͷ', 'Ϳ'));
					} else {
						PushSegment("");
					}
				} else {
					PushSegment(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("/", name, 488, 'Ǒ'));
				}
			} catch (Exception ex) {
				parseError = ex;
			}
		}
		public override void FireEndElement(string name) {
			if (parseError != null) {
				return;
			}
			try {
				base.FireEndElement(name);
				// PopSegment is skipped under the same StringUtil.aR test that sets isArrayItem in
				// the base class.
				if (!StringUtil.aR(name)) {
					PopSegment();
				}
			} catch (Exception ex) {
				parseError = ex;
			}
		}
		/// <summary>
		/// An exact per-index match does not return, so the same value can also be added under a
		/// matching indexed path or as a plain value.
		/// </summary>
		protected internal override void EmitValue(string name) {
			if (HasCloseBracket) {
				int position = StackWriter.GetPosition() - 1;
				string key = ColumnLookup.a(new object[] { ValueHelper2.ConvertToString<object>(PathBuffer, '̴', 791), "[", StackWriter.ReadIntAt(position), "]" }, '΅', 908);
				if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(ElementMap, key, 877, 850)) {
					ItemBuilder.AddValueWithFormat(key, (string)ElementMap.Get(key), ValueIsNull ? null : ValueHelper2.ConvertToString<object>(ValueBuffer, 'ɴ', 599));
				}
			}
			if (HasOpenBracket) {
				string path = ValueHelper2.ConvertToString<object>(PathBuffer, 'ļ', 287);
				if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(ElementMap, path, 1014, 969)) {
					ItemBuilder.AddValueWithFormat(path, (string)ElementMap.Get(path), ValueIsNull ? null : ValueHelper2.ConvertToString<object>(ValueBuffer, 'ā', 290));
					// A match on the full indexed path returns, so the value is not added a second
					// time below.
					return;
				}
			}
			// Collected values are keyed by the indexed path; the base map lookup runs only when
			// no item is collecting.
			if (CollectValues && ItemBuilder.HasParent()) {
				ItemBuilder.AddValue(ValueHelper2.ConvertToString<object>(PathBuffer, 'Ά', 933), ValueIsNull ? null : ValueBuffer.ToString());
			} else if (HasMapEntries) {
				base.EmitValue(name);
			}
		}
		private void PushSegment(string segment) {
			// Same offset-stack scheme as PushName, but over PathBuffer and nameOffsets.
			nameDepth++;
			nameOffsets[nameDepth] = PathBuffer.Length;
			PathBuffer.Append(segment);
		}
		private void PopSegment() {
			// The guard makes an extra pop harmless once the stack is empty.
			if (nameDepth >= 0) {
				PathBuffer.SetLength(nameOffsets[nameDepth]);
				nameDepth--;
			}
		}
	}
	/// <summary>
	/// Gathers the whole object or array found at a mapped path in aggregateState, then adds it as
	/// one formatted value when the bracket closes.
	/// </summary>
	public class JsonStreamAggregates : JsonStreamIndexed {
		/// <summary>
		/// Mapped keys not yet met; once all are met, IsIndexed is turned off and the per-element
		/// path checks stop.
		/// </summary>
		private ObjectHashtable pendingKeys;
		private TextBuilder aggregateText;
		internal bool hasAggregates;
		private ClauseScopedModifier.ModifierState aggregateState;
		public JsonStreamAggregates(MelmeTro.MIRORELContext context) : base(context) {
			aggregateState = new ClauseScopedModifier.ModifierState();
			IsIndexed = true;
			pendingKeys = null;
			aggregateState.State = new JsonWriter();
			aggregateText = new TextBuilder();
			hasAggregates = false;
		}
		public void SetAggregateOption(bool enabled) {
			aggregateState.State.SetTrackingEnabled(enabled);
		}
		public override void SetElementMap(ObjectHashtable map) {
			base.SetElementMap(map);
			if (HasMapEntries) {
				// Every map key is copied as pending with an empty value; IsIndexed then says
				// whether there is anything to watch for.
				pendingKeys = new ObjectHashtable(ElementMap.GetCount());
				ArrayListEnumerator keys = (ArrayListEnumerator)ElementMap.GetKeyList();
				while (keys.HasNext()) {
					pendingKeys.Put((string)keys.Next(), "");
				}
				IsIndexed = true;
			} else {
				IsIndexed = false;
			}
		}
		public override void FireCharacters(string text) {
			if (parseError != null) {
				return;
			}
			base.FireCharacters(text);
			try {
				// Raw text is kept only while a subtree is being gathered; FireEndElement clears
				// it after every end event.
				if (!aggregateState.State.IsEmpty()) {
					aggregateText.Append(text);
				}
			} catch (Exception ex) {
				parseError = ex;
			}
		}
		public override void FireStartElement(string name) {
			if (parseError != null) {
				return;
			}
			base.FireStartElement(name);
			if (!ItemBuilder.HasParent()) {
				return;
			}
			try {
				if (IsIndexed) {
					if (InArray || InObject) {
						string path = ValueHelper2.ConvertToString<object>(NameBuffer, 'ȕ', 566);
						if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(ElementMap, path, 291, 284)) {
							// A mapped path is pushed only if it is not already on top, so
							// re-entering the same path does not stack it twice; pending-key
							// tracking stops from then on.
							if (aggregateState.State.IsEmpty() || !MelmeTro.unauth_rst.StringsEqual<string, string>(aggregateState.State.GetTopName(), path, 827, 838)) {
								aggregateState.State.Push(path);
								pendingKeys = null;
							}
						}
						if (HasOpenBracket) {
							string indexedPath = ValueHelper2.ConvertToString<object>(PathBuffer, 'ʥ', 646);
							if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(ElementMap, indexedPath, 956, 899)) {
								if (aggregateState.State.IsEmpty() || !MelmeTro.unauth_rst.StringsEqual<string, string>(aggregateState.State.GetTopName(), indexedPath, 590, 563)) {
									aggregateState.State.Push(indexedPath);
									pendingKeys = null;
								}
							}
						}
					}
					// While gathering, each nested bracket is recorded using the StackWriter entry
					// two below the top.
					if (!aggregateState.State.IsEmpty()) {
						if (InArray) {
							aggregateState.State.BeginAll(StackWriter.ReadStringAt(StackWriter.GetPosition() - 2));
						} else if (InObject) {
							aggregateState.State.PushAll(StackWriter.ReadStringAt(StackWriter.GetPosition() - 2));
						}
					}
				}
			} catch (Exception ex) {
				parseError = ex;
			}
		}
		public override void FireEndElement(string name) {
			if (parseError != null) {
				return;
			}
			try {
				if (!aggregateState.State.IsEmpty()) {
					// Closing "]" or "}" ends the gathered level; if that leaves the top entry
					// open, its value is added with the map's format and the entry is popped.
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "]", 373, 264)) {
						aggregateState.State.EndAll();
						if (aggregateState.State.IsTopOpen()) {
							ItemBuilder.AddValueWithFormat(aggregateState.State.GetTopName(), (string)ElementMap.Get(aggregateState.State.GetTopName()), aggregateState.State.GetTopValue());
							aggregateState.State.Pop();
						}
					} else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "}", 855, 810)) {
						aggregateState.State.PopAll();
						if (aggregateState.State.IsTopOpen()) {
							ItemBuilder.AddValueWithFormat(aggregateState.State.GetTopName(), (string)ElementMap.Get(aggregateState.State.GetTopName()), aggregateState.State.GetTopValue());
							aggregateState.State.Pop();
						}
					} else if (StringUtil.aR(name) || !(StackWriter.GetDepth() == 0 || StackWriter.GetDepth() == 1)) {
						if (!aggregateState.State.IsTopOpen()) {
							aggregateState.State.AddAllProperties(name, ValueHelper2.ConvertToString<object>(aggregateText, 'Ǉ', 484));
							hasAggregates = true;
						}
					}
				}
				base.FireEndElement(name);
			} catch (Exception ex) {
				parseError = ex;
			} finally {
				// Cleared in finally so text from one value never leaks into the next, even after
				// an error.
				aggregateText.SetLength(0);
			}
		}
		protected internal override void EmitValue(string name) {
			// Once aggregates exist, isArrayItem-style events check only the per-index key and
			// skip the base emit, since the gathered value covers the rest.
			if (hasAggregates && StringUtil.aR(name)) {
				if (HasCloseBracket) {
					int position = StackWriter.GetPosition() - 1;
					string key = ColumnLookup.a(new object[] { ValueHelper2.ConvertToString<object>(PathBuffer, 'ǉ', 490), "[", StackWriter.ReadIntAt(position), "]" }, '͌', 837);
					if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(ElementMap, key, 406, 425)) {
						ItemBuilder.AddValueWithFormat(key, (string)ElementMap.Get(key), ValueIsNull ? null : ValueHelper2.ConvertToString<object>(ValueBuffer, 'ʸ', 667));
					}
				}
			} else {
				if (IsIndexed && pendingKeys != null) {
					string path = ValueHelper2.ConvertToString<object>(NameBuffer, 'Β', 945);
					if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pendingKeys, path, 906, 949)) {
						pendingKeys.RemoveAndReturn(path);
					}
					if (HasOpenBracket) {
						string indexedPath = ValueHelper2.ConvertToString<object>(PathBuffer, 'ɐ', 627);
						if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(pendingKeys, indexedPath, 855, 872)) {
							pendingKeys.RemoveAndReturn(indexedPath);
						}
					}
					// After the last pending key is seen, pendingKeys becomes null and IsIndexed
					// false, so later elements skip the mapped-path checks.
					if (pendingKeys.GetCount() == 0) {
						pendingKeys = null;
						IsIndexed = false;
					}
				}
				base.EmitValue(name);
			}
		}
	}
	/// <summary>
	/// Writes values into a flat key map read back through GetFlattenedMap; FlattenDepth limits how
	/// many array indexes become keys, and FlattenArrays chooses whether objects are gathered
	/// whole.
	/// </summary>
	public class JsonStreamFlatten : JsonStream {
		protected internal int FlattenDepth;
		protected internal bool FlattenArrays;
		protected internal JsonWriter FlatBuffer;
		protected internal TextBuilder ValueText;
		protected internal TextBuilder KeyBuffer;
		private int keyDepth;
		private CommandHandlerBase.IndexTable keyOffsets;
		public JsonStreamFlatten(MelmeTro.MIRORELContext context) : base(context) {
			keyOffsets = new CommandHandlerBase.IndexTable();
			FlattenDepth = 0;
			FlattenArrays = true;
			FlatBuffer = new JsonWriter();
			ValueText = new TextBuilder();
			KeyBuffer = new TextBuilder();
			keyOffsets.Indexes = new int[64];
			keyDepth = -1;
			// Empty values are skipped, so the flat map holds only entries with content.
			ItemBuilder.SetSkipEmpty(true);
		}
		public override TypedHashtable<string, string> GetFlattenedMap() {
			return ItemBuilder.GetAttributes();
		}
		public void SetFlattenDepth(int depth) {
			FlattenDepth = depth;
		}
		public void SetFlattenArrays(bool flatten) {
			FlattenArrays = flatten;
		}
		public void SetFlatOptions(bool enabled) {
			FlatBuffer.SetTrackingEnabled(enabled);
		}
		public override void SetElementMap(ObjectHashtable map) {
			// Flattening builds its own keys, so an element map is refused.
			throw new MelmeTro.MIRORELException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
		}
		public override void FireCharacters(string text) {
			base.FireCharacters(text);
			try {
				if (!FlatBuffer.IsEmpty()) {
					ValueText.Append(text);
				}
			} catch (Exception ex) {
				parseError = ex;
			}
		}
		public override void FireStartElement(string name) {
			if (parseError != null) {
				return;
			}
			base.FireStartElement(name);
			if (!ItemBuilder.HasParent()) {
				return;
			}
			try {
				if (FlatBuffer.IsEmpty()) {
					// With FlattenArrays off, an object below the current item is gathered whole
					// in FlatBuffer, and its contents are not turned into separate keys.
					if (InObject && !FlattenArrays) {
						if (NameBuffer.Length > ValueHelper.MeasureStringLength<string>(ItemBuilder.GetCurrentName(), 633, 620)) {
							FlatBuffer.Push(ValueHelper2.ConvertToString<object>(NameBuffer, 'ȷ', 532));
						}
					} else if (InArray) {
						if (NameBuffer.Length > ValueHelper.MeasureStringLength<string>(ItemBuilder.GetCurrentName(), 404, 385)) {
							FlatBuffer.Push(ValueHelper2.ConvertToString<object>(NameBuffer, '̼', 799));
							// Array keys are built only when FlattenDepth is not zero.
							if (HasFlattenDepth()) {
								PushKey(ValueHelper2.ConvertToString<object>(NameBuffer, '͟', 892));
							}
						}
					}
				} else if (KeyBuffer.Length > 0) {
					if (InArray || InObject) {
						int position = StackWriter.GetPosition() - 2;
						// An element whose index is past the depth limit clears KeyBuffer, so no
						// keys are made for it.
						if (WithinDepth(StackWriter.ReadIntAt(position))) {
							if (MelmeTro.unauth_rst.StringsEqual<string, string>(StackWriter.ReadStringAt(position), "[", 114, 15)) {
								PushKey(MessageFormatter2.r<object, object, object>("[", StackWriter.ReadIntAt(position), "]", 'ʣ', 'ʪ'));
							} else {
								PushKey("");
							}
							// Only the first two gathered levels get a key pushed; deeper
							// structure stays inside the gathered value.
							if (FlatBuffer.GetDepth() < 2) {
								if (InObject && !FlattenArrays) {
									FlatBuffer.Push(ValueHelper2.ConvertToString<object>(KeyBuffer, '\u00A0', 131));
								} else if (InArray && HasFlattenDepth()) {
									FlatBuffer.Push(ValueHelper2.ConvertToString<object>(KeyBuffer, 'ũ', 330));
								}
							}
						} else {
							keyDepth = -1;
							KeyBuffer.SetLength(0);
						}
					} else {
						PushKey(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("/", name, 239, 'Ö'));
					}
				}
				if (!FlatBuffer.IsEmpty()) {
					if (InArray) {
						FlatBuffer.BeginAll(StackWriter.ReadStringAt(StackWriter.GetPosition() - 2));
					} else if (InObject) {
						FlatBuffer.PushAll(StackWriter.ReadStringAt(StackWriter.GetPosition() - 2));
					}
				}
			} catch (Exception ex) {
				parseError = ex;
			}
		}
		public override void FireEndElement(string name) {
			try {
				if (!FlatBuffer.IsEmpty()) {
					bool isArrayItem = StringUtil.aR(name);
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "]", 132, 249)) {
						FlatBuffer.EndAll();
						if (FlatBuffer.IsTopOpen()) {
							EmitEntry(FlatBuffer.GetTopName(), FlatBuffer.GetTopValue());
							FlatBuffer.Pop();
						}
					} else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "}", 968, 949)) {
						FlatBuffer.PopAll();
						if (FlatBuffer.IsTopOpen()) {
							EmitEntry(FlatBuffer.GetTopName(), FlatBuffer.GetTopValue());
							FlatBuffer.Pop();
						}
					} else if (isArrayItem || !(StackWriter.GetDepth() == 0 || StackWriter.GetDepth() == 1)) {
						// With FlattenDepth 2, indexes 0 and 1 get keys from KeyBuffer plus the
						// index, while index 2 is passed over.
						if (FlatBuffer.GetDepth() < 2 && KeyBuffer.Length > 0) {
							if (isArrayItem) {
								int index = StackWriter.ReadIntAt(StackWriter.GetPosition() - 1);
								if (WithinDepth(index)) {
									EmitEntry(ColumnLookup.a(new object[] { ValueHelper2.ConvertToString<object>(KeyBuffer, '̺', 793), "[", index, "]" }, 'ă', 266), ValueIsNull ? null : ValueHelper2.ConvertToString<object>(ValueBuffer, '£', 128));
								}
							} else {
								EmitEntry(ValueHelper2.ConvertToString<object>(KeyBuffer, 'Ǣ', 449), ValueIsNull ? null : ValueHelper2.ConvertToString<object>(ValueBuffer, 'Ƿ', 468));
							}
						}
						if (!FlatBuffer.IsTopOpen()) {
							FlatBuffer.AddAllProperties(name, ValueHelper2.ConvertToString<object>(ValueText, 'ƶ', 405));
						}
					}
					// Array items pushed no key, so only other elements pop one.
					if (!isArrayItem) {
						PopKey();
					}
				}
				base.FireEndElement(name);
			} catch (Exception ex) {
				parseError = ex;
			} finally {
				ValueText.SetLength(0);
			}
		}
		/// <summary>
		/// Only values outside a gathered subtree go straight to the item, keyed by NameBuffer.
		/// </summary>
		protected internal override void EmitValue(string name) {
			if (ItemBuilder.HasParent() && FlatBuffer.IsEmpty()) {
				ItemBuilder.AddValue(ValueHelper2.ConvertToString<object>(NameBuffer, 'ţ', 320), ValueIsNull ? null : ValueHelper2.ConvertToString<object>(ValueBuffer, 'Ƴ', 400));
			}
		}
		/// <summary>
		/// Single point through which every flattened pair reaches ItemBuilder.
		/// </summary>
		protected internal virtual void EmitEntry(string key, string value) {
			ItemBuilder.AddValue(key, value);
		}
		private bool HasFlattenDepth() {
			return FlattenDepth != 0;
		}
		private bool WithinDepth(int index) {
			// A negative FlattenDepth allows every index; otherwise only indexes below it are
			// kept.
			return FlattenDepth < 0 || index < FlattenDepth;
		}
		/// <summary>
		/// Same offset-stack scheme as PushName, here over KeyBuffer and keyOffsets.
		/// </summary>
		private void PushKey(string key) {
			keyDepth++;
			keyOffsets.Indexes[keyDepth] = KeyBuffer.Length;
			KeyBuffer.Append(key);
		}
		private void PopKey() {
			if (keyDepth >= 0) {
				KeyBuffer.SetLength(keyOffsets.Indexes[keyDepth]);
				keyDepth--;
			}
		}
	}
}

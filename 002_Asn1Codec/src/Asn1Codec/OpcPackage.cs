/*
 * Reads an Open Packaging Conventions zip package. It opens the archive and loads the content-type
 * map, the root relationships and the core, extended and custom property parts. Callers then pick
 * a part by name to read or replace its bytes, parse it as XML or load its relationships.
 * OpenPackage must run first, since every entry read goes through the archive held in state. Entry
 * bytes arrive through OnDataWritten, which copies them into a buffer during ReadEntryBytes and
 * relays them to the handler otherwise, while the other callbacks forward archive and XML events
 * to the optional handler.
 */
namespace Asn1Codec {
	using System;
	using MelmeTro;
	using System.IO;
	using System.Collections;
	internal sealed class OpcPackage : ScriptSession, IArchiveCallback2, ZipFileOptions, IPathSink {
		public const string RootRelsPath = "/_rels/.rels";
		public const string ContentTypesPath = "/[Content_Types].xml";
		public const int ErrorPartNotFound = 268;
		public const int ErrorEmptyPartData = 269;
		private string packagePath;
		private EntryList properties;
		private string partName;
		private XmlParser parser;
		/// <summary>
		/// Shared holder for the archive, the relationship and content-type lists, the current
		/// part's bytes, the handler, the extraction buffer and the normalization flag.
		/// </summary>
		private PackageState state;

		/// <summary>
		/// A handler that does not implement IDocumentEventSink is ignored, and every
		/// notification then becomes a no-op.
		/// </summary>
		public OpcPackage(object handler, object owner) : base(owner) {
			state = new PackageState();
			partName = "";
			// PartData is kept non-null: SetPartData, OpenPackage and ClosePackage also reset it
			// to the empty array.
			state.PartData = SessionBase.EmptyBytes;
			parser = null;
			state.Handler = null;
			state.NormalizePartNames = true;
			if (handler is IDocumentEventSink) {
				state.Handler = (IDocumentEventSink) handler;
			}

			// This parser serves the current part only; the property, content-type and
			// relationship readers each create their own.
			parser = new XmlParser(this, this);
			parser.SetBuildDomFlag(true);
		}

		/// <summary>
		/// Returns the path set by SetPackagePath, which OpenPackage hands to the archive.
		/// </summary>
		public string IsRunningOnMono() {
			return packagePath;
		}

		public void SetPackagePath(string path) {
			packagePath = path;
		}

		/// <summary>
		/// Returns the relationships from the last OpenPackage, CreatePackage or
		/// LoadPartRelationships call.
		/// </summary>
		public EntryList IsWindowsPlatform() {
			return state.Relationships;
		}

		public EntryList IsSecurityBypassed() {
			return properties;
		}

		public EntryList GetSyncRoot() {
			return state.ContentTypes;
		}

		public string GetTimeout2() {
			return partName;
		}

		public void SetCurrentPartName(string name) {
			partName = name;
			if (partName == null) {
				partName = "";
			}
		}

		public byte[] GetError() {
			return state.PartData;
		}

		public void SetPartData(byte[] data) {
			state.PartData = data;
			if (state.PartData == null) {
				state.PartData = SessionBase.EmptyBytes;
			}
		}

		public bool ThrowPendingErrors() {
			return parser.GetBuildDomFlag();
		}

		public void SetArchiveFlag(bool value) {
			parser.SetBuildDomFlag(value);
		}

		/// <summary>
		/// These members read the state of the parser used by LoadPartStream. AddArchiveEntry runs
		/// the same XPath check that ReadRelationships performs before reading a parser's current
		/// node.
		/// </summary>
		public EntryList GetArchiveEntries() {
			return XPathNode.ToNamespaces(parser.GetNamespaceList());
		}

		public bool IsArchiveClosed() {
			return parser.GetDocumentFlag();
		}

		public void SetArchiveMode(bool value) {
			parser.SetDocumentFlag(value);
		}

		public EntryList UpdateDeadline() {
			return XPathNode.ToAttributes(parser.GetCurrentNodes());
		}

		public EntryList AcquireMasterThread() {
			return XPathNode.FromParsed(parser.GetChildNodes());
		}

		public string GetArchiveName() {
			return parser.GetNodeValueText();
		}

		public string GetRecordFile() {
			return parser.GetNodeValueText();
		}

		public string GetArchiveAlias() {
			return parser.GetNodeLabel();
		}

		public string GetArchiveTitle() {
			return parser.GetCurrentName();
		}

		public void AddArchiveEntry(string xpath) {
			parser.CheckXPath(xpath);
		}

		public string IsMasterThreadEnabled() {
			return parser.GetNodeInfo();
		}

		public string GetArchiveSource() {
			return parser.GetNodeQName();
		}

		public string GetArchiveKey() {
			return parser.GetNodeNamespace();
		}

		public bool IsNormalizationEnabled() {
			return state.NormalizePartNames;
		}

		public void SetNormalizationEnabled(bool value) {
			state.NormalizePartNames = value;
		}

		/// <summary>
		/// Order matters here. Content types load before relationships because ReadRelationships
		/// looks up each target's content type, and properties load last because LoadProperties
		/// walks the root relationships. Any IOException is rethrown wrapped in OpmlException.
		/// </summary>
		public void OpenPackage() {
			try {
				state.Archive = new ZipArchiveWriter(this, this);
				state.Archive.SetArchivePath(packagePath);
				state.Archive.Initialize();
				partName = "";
				state.PartData = SessionBase.EmptyBytes;
				LoadContentTypes();
				state.Relationships = ReadRelationships(RootRelsPath);
				LoadProperties();
			} catch (IOException ex) {
				throw new OpmlException(ex);
			}
		}

		/// <summary>
		/// Only the archive, the parser document and the current part are reset. Relationships,
		/// content types and properties stay until they are reloaded or InitializeEmptyPackage
		/// clears them.
		/// </summary>
		public void ClosePackage() {
			if (state.Archive != null) {
				state.Archive.Reset();
				state.Archive = null;
			}

			parser.ResetDocument();
			partName = "";
			state.PartData = SessionBase.EmptyBytes;
		}

		/// <summary>
		/// Starting from the root relationships, this walks every target's own .rels file
		/// depth-first into one flat list. A target already in the list is not walked a second
		/// time.
		/// </summary>
		public void CreatePackage() {
			try {
				// Replaces the current relationship list; entry reads still need the archive
				// opened by OpenPackage.
				state.Relationships = new EntryList();
				CollectRelationships(RootRelsPath, state.Relationships);
			} catch (IOException ex) {
				throw new OpmlException(ex);
			}
		}

		public void LoadPartRelationships() {
			if (partName == null) {
				partName = "";
			}

			// One leading separator is removed and stays removed from partName. Example:
			// "/word/document.xml" becomes "word/document.xml", whose relationships are read from
			// "word/_rels/document.xml.rels".
			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(partName, "/", 861, 885) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(partName, "\\", 889, 849)) {
				partName = BufferHelper.Substring2(partName, 1);
			}

			try {
				if (ValueHelper.MeasureStringLength<string>(partName, 485, 496) > 0) {
					string parent = GetParentPart(partName);
					string lastSegment = GetLastSegment(partName);
					state.Relationships = ReadRelationships(ParameterHandlerBase.ConcatStrings<string, string, string, string>(parent, "/_rels/", lastSegment, ".rels", 'Ǻ', 467));
				} else {
					// An empty part name selects the package-level relationships.
					state.Relationships = ReadRelationships(RootRelsPath);
				}
			} catch (IOException ex) {
				throw new OpmlException(ex);
			}
		}

		public void LoadPartStream() {
			// The parser is reset first, so it is left empty when no part name is set.
			parser.ResetDocument();
			StreamAdapter stream = null;
			try {
				if (ValueHelper.MeasureStringLength<string>(partName, 683, 702) > 0) {
					stream = OpenEntry(partName);
					parser.ParseStream(stream);
				}
			} finally {
				if (stream != null) {
					try {
						stream.Close();
					} catch (IOException) {
					}
				}
			}
		}

		public string GetPropertyValue(string name, string namespaceUri) {
			DocumentProperty property = FindProperty(name, namespaceUri);
			// A missing property yields "" rather than null.
			if (property == null) {
				return "";
			}

			return property.GetSerializedValue();
		}

		public string GetPartContentType() {
			return LookupContentType(partName);
		}

		public void ReadPartData() {
			// The name is normalized before lookup, so "word/../docProps/core.xml" becomes
			// "/docProps/core.xml" and is read as entry "docProps/core.xml".
			string entryName = NormalizePartName(partName);
			byte[] data = ReadEntryBytes(entryName);
			// PartData is stored before the null check, so a missing part leaves PartData empty
			// when the exception is thrown.
			SetPartData(data);
			if (data == null) {
				throw new OpmlException(ErrorPartNotFound, MessageFormatter.FormatMessage<string, string, string>("Part \"", partName, "\" was not found or it's stored in interleaved format.", '\u009A', 182));
			}
		}

		public void ReplacePartData() {
			if (state.PartData == null || state.PartData.Length == 0) {
				throw new OpmlException(ErrorEmptyPartData, "PartData is null or empty. Can't replace a part with no content.");
			}

			// Only one leading slash is removed here; otherwise the name is matched as written.
			string entryName = TrimLeadingSlash(partName);
			TarHeader entry = FindEntry(entryName);
			if (entry == null) {
				throw new OpmlException(ErrorPartNotFound, MessageFormatter.FormatMessage<string, string, string>("Part \"", partName, "\" was not found or it's stored in interleaved format.", 'ͷ', 859));
			}

			// The new bytes go to a temporary file, and the entry is pointed at that file's path
			// before the archive updates the entry.
			FileNode tempFile = WriteTempFile(state.PartData);
			entry.SetPath(tempFile.GetRawPath());
			state.Archive.SetPlatformSecurityApi(true);
			state.Archive.UpdateEntries(entryName);
		}

		public string FindRelationshipTarget(string relationshipType) {
			// Searches the current relationship list in order and returns the first target whose
			// type matches, or "" when none does.
			for (int i = 0; i < state.Relationships.GetCount(); i++) {
				Relationship relationship = (Relationship) state.Relationships.PeekItem(i);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(relationshipType, relationship.GetType(), 576, 573)) {
					return relationship.GetTarget();
				}
			}

			return "";
		}

		public void InitializeEmptyPackage() {
			// Leaves empty lists rather than nulls, so FindProperty, LookupContentType and
			// FindRelationshipTarget work without an open archive.
			ClosePackage();
			packagePath = "";
			state.Relationships = new EntryList();
			properties = new EntryList();
			state.ContentTypes = new EntryList();
			state.NormalizePartNames = true;
		}

		protected internal override string ApplyConfigProperty(IConfigReader config) {
			// When config.i() is true, the current setting is returned as text; otherwise
			// config.a() supplies the new value.
			if (config.IsProperty("normalizePartName")) {
				if (config.i()) {
					return ColumnVisitor.ConcatToString<object, object>("", (object) IsNormalizationEnabled(), 332, 256);
				}

				SetNormalizationEnabled(config.a());
			} else if (config.IsProperty("RelationshipIsExternal")) {
				// This property is read-only. The index from config.Q() selects an entry of the
				// current relationships, and a write falls through to return "".
				int index = config.Q();
				if (config.i()) {
					Relationship relationship = (Relationship) IsWindowsPlatform().PeekItem(index);
					return ColumnVisitor.ConcatToString<object, object>("", (object) relationship.IsExternal(), 805, 873);
				}
			} else {
				return base.ApplyConfigProperty(config);
			}

			return "";
		}

		private static string NormalizePartName(string name) {
			// Both slash kinds separate segments. Empty and "." segments are dropped, and ".."
			// removes the last kept segment, doing nothing at the root. Example: segments a, b,
			// .., c, ., d.xml yield "/a/c/d.xml", segments .., x yield "/x", and an empty name
			// yields "".
			string[] segments = SqliteAdoDialect.SplitByChars<string>(name, new char[] { '\\', '/' }, '˨', 667);
			EntryList parts = new EntryList();
			for (int i = 0; i < segments.Length; i++) {
				string segment = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(segments[i], 289, 'Ń');
				if (BufferHelper.IsNullOrEmpty(segment)) {
					continue;
				}

				if (MelmeTro.unauth_rst.StringsEqual<string, string>(segment, ".", 196, 185)) {
					continue;
				}

				if (MelmeTro.unauth_rst.StringsEqual<string, string>(segment, "..", 681, 724)) {
					if (parts.GetCount() > 0) {
						parts.RemoveAtIndex(parts.GetCount() - 1);
					}
				} else {
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(parts, segment, 57, '/');
				}
			}

			TextBuilder2 builder = new TextBuilder2();
			for (int i = 0; i < parts.GetCount(); i++) {
				builder.Append('/').Append(ValueHelper2.ConvertToString<object>(parts.GetItem(i), 'ʣ', 640));
			}

			return builder.ToText();
		}

		private FileNode WriteTempFile(byte[] data) {
			StreamAdapter stream = null;
			try {
				// The temporary file holds the replacement bytes; the caller keeps its path, and
				// this method does not delete it.
				FileNode tempFile = FileNode.CreateFromArgs("zoxftemp", null);
				stream = new FileOutputStream(tempFile.GetRawPath());
				stream.WriteBytes(data);
				stream.Flush();
				return tempFile;
			} catch (IOException ex) {
				throw new OpmlException(ex);
			} finally {
				if (stream != null) {
					try {
						stream.Close();
					} catch (IOException) {
					}
				}
			}
		}

		private DocumentProperty FindProperty(string name, string namespaceUri) {
			// The first property whose name matches ordinally and whose stored value equals
			// namespaceUri wins. Custom properties have an empty stored value.
			for (int i = 0; i < properties.GetCount(); i++) {
				DocumentProperty property = (DocumentProperty) properties.PeekItem(i);
				if (BufferHelper.EqualsOrdinal(name, property.GetName()) && MelmeTro.unauth_rst.StringsEqual<string, string>(property.GetStoredValue(), namespaceUri, 372, 265)) {
					return property;
				}
			}

			return null;
		}

		private string LookupContentType(string name) {
			// A dot at index 0, or no dot at all, gives an empty extension.
			int dot = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(name, '.', 159, 163);
			string extension = "";
			if (dot > 0) {
				extension = BufferHelper.Substring2(name, dot + 1);
			}

			string contentType = "";
			for (int i = 0; i < state.ContentTypes.GetCount(); i++) {
				ContentTypes entry = (ContentTypes) state.ContentTypes.PeekItem(i);
				// Default entries compare by extension until one matches. Override entries are
				// checked throughout and compare the full name, so a matching override beats any
				// default and ends the search. Example: with Default "xml" and Override
				// "/word/document.xml", the name "/word/document.xml" gets the override's type.
				if (ValueHelper.MeasureStringLength<string>(contentType, 132, 145) == 0 && !entry.GetIsOverride()) {
					if (BufferHelper.EqualsOrdinal(extension, entry.GetPartKey())) {
						contentType = entry.GetContentType();
					}
				} else if (entry.GetIsOverride() && BufferHelper.EqualsOrdinal(name, entry.GetPartKey())) {
					contentType = entry.GetContentType();
					break;
				}
			}

			return contentType;
		}

		private void LoadProperties() {
			properties = new EntryList();
			for (int i = 0; i < state.Relationships.GetCount(); i++) {
				Relationship relationship = (Relationship) state.Relationships.PeekItem(i);
				// Only core, extended and custom property relationships are loaded.
				if (IsPropertiesRelationship(relationship)) {
					LoadPropertyPart(relationship);
				}
			}
		}

		private bool IsPropertiesRelationship(Relationship relationship) {
			return MelmeTro.unauth_rst.StringsEqual<string, string>(relationship.GetType(), "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties", 547, 606) || MelmeTro.unauth_rst.StringsEqual<string, string>(relationship.GetType(), "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties", 690, 719) || MelmeTro.unauth_rst.StringsEqual<string, string>(relationship.GetType(), "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties", 610, 543);
		}

		private void LoadPropertyPart(Relationship relationship) {
			StreamAdapter stream = OpenEntry(relationship.GetTarget());
			// A target missing from the archive is skipped.
			if (stream != null) {
				try {
					XmlParser reader = new XmlParser(null, new object());
					reader.SetBuildDomFlag(true);
					reader.ParseStream(stream);
					// Each child of the root element becomes one DocumentProperty.
					for (XPathNode node = XPathNode.FromParsed(reader.rootNode, null).GetFirstChild(); node != null; node = node.GetNextSibling()) {
						EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(properties, new DocumentProperty(node), 300, 'ĺ');
					}
				} finally {
					try {
						stream.Close();
					} catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// The child .rels path is built the same way as in LoadPartRelationships. A target without
		/// a folder yields "/_rels/" followed by its own name and ".rels".
		/// </summary>
		private void CollectRelationships(string relsPath, EntryList target) {
			EntryList found = ReadRelationships(relsPath);
			for (int i = 0; i < found.GetCount(); i++) {
				Relationship relationship = (Relationship) found.PeekItem(i);
				bool seen = false;
				for (int j = 0; j < target.GetCount(); j++) {
					// Duplicates are detected by ordinal comparison of targets before the
					// relationship is added.
					if (BufferHelper.EqualsOrdinal(relationship.GetTarget(), ((Relationship) target.PeekItem(j)).GetTarget())) {
						seen = true;
						break;
					}
				}

				// A repeated target is still appended, but its own relationships are not walked
				// again, which stops a cycle from recursing forever.
				EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(target, relationship, 705, '˗');
				if (seen) {
					continue;
				}

				string parent = GetParentPart(relationship.GetTarget());
				string lastSegment = GetLastSegment(relationship.GetTarget());
				// A target with no .rels entry returns an empty list, which ends that branch.
				CollectRelationships(ParameterHandlerBase.ConcatStrings<string, string, string, string>(parent, "/_rels/", lastSegment, ".rels", 'ƴ', 413), target);
			}
		}

		private EntryList ReadRelationships(string relsPath) {
			EntryList relationships = new EntryList();
			StreamAdapter stream = OpenEntry(relsPath);
			// A missing .rels entry yields an empty list rather than an error.
			if (stream == null) {
				return relationships;
			}

			try {
				XmlParser reader = new XmlParser(null, new object());
				reader.SetBuildDomFlag(true);
				reader.ParseStream(stream);
				reader.CheckXPath("/Relationships");
				// The base path is everything before "_rels", made to start with "/". Example:
				// "word/_rels/document.xml.rels" gives "/word/", and "/_rels/.rels" gives "/".
				int relsIndex = StringIndexer.IndexOf<string, string>(relsPath, "_rels", 597, 549);
				string basePath = BufferHelper.SubstringRange(relsPath, 0, relsIndex);
				if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(basePath, "/", 392, 416)) {
					basePath = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("/", basePath, 69, '|');
				}

				for (XPathNode node = XPathNode.FromParsed(reader.currentNode, null).GetFirstChild(); node != null; node = node.GetNextSibling()) {
					Relationship relationship = new Relationship(node, basePath);
					// External targets are never normalized; internal ones are normalized only
					// while the normalization flag is set.
					if (IsNormalizationEnabled() && !relationship.IsExternal()) {
						relationship.SetTarget(NormalizePartName(relationship.GetTarget()));
					}

					// This step needs content types loaded first; the target's content type is
					// stored through SetLocalId.
					relationship.SetLocalId(LookupContentType(relationship.GetTarget()));
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(relationships, relationship, 465, 'Ǉ');
				}

				return relationships;
			} finally {
				stream.Close();
			}
		}

		private void LoadContentTypes() {
			// A package without the content-types entry ends with an empty list, so every
			// content-type lookup returns "".
			state.ContentTypes = new EntryList();
			StreamAdapter stream = OpenEntry(ContentTypesPath);
			if (stream != null) {
				try {
					XmlParser reader = new XmlParser(null, new object());
					reader.SetBuildDomFlag(true);
					reader.ParseStream(stream);
					for (XPathNode node = XPathNode.FromParsed(reader.rootNode, null).GetFirstChild(); node != null; node = node.GetNextSibling()) {
						EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.ContentTypes, new ContentTypes(node), 867, '͵');
					}
				} finally {
					try {
						stream.Close();
					} catch (IOException) {
					}
				}
			}
		}

		private byte[] ReadEntryBytes(string name) {
			// Cleared so that only a write failure from this extraction is rethrown.
			PendingError = null;
			string entryName = FindEntryName(name);
			if (entryName == null) {
				return null;
			}

			state.Archive.SetStreaming(true);
			state.Archive.SetPlatformSecurityApi(false);
			// While OutputBuffer is set, OnDataWritten copies extracted bytes here instead of
			// passing them to the handler.
			state.OutputBuffer = new StreamBuffer();
			try {
				state.Archive.ExtractTo(entryName);
				return state.OutputBuffer.ToBytes();
			} finally {
				try {
					state.OutputBuffer.Close();
				} catch (IOException) {
				}

				// Cleared before any rethrow, so later archive output goes back to the handler. A
				// recorded write error replaces the return value.
				state.OutputBuffer = null;
				if (PendingError != null) {
					throw PendingError;
				}
			}
		}

		private StreamAdapter OpenEntry(string name) {
			// The whole entry is read into memory and wrapped as a stream; null means there is no
			// such entry.
			byte[] data = ReadEntryBytes(name);
			if (data != null) {
				return new ByteStream2(data);
			} else {
				return null;
			}
		}

		private string FindEntryName(string name) {
			string entryName = TrimLeadingSlash(name);
			// Entry names are compared without the leading slash that part names carry.
			if (EntryExists(entryName)) {
				return entryName;
			} else {
				return null;
			}
		}

		private string TrimLeadingSlash(string name) {
			string result = name;
			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(result, "/", 288, 264)) {
				result = BufferHelper.Substring2(result, 1);
			}

			return result;
		}

		private TarHeader FindEntry(string name) {
			EntryList entries = state.Archive.GetEntries();
			for (int i = 0; i < entries.GetCount(); i++) {
				TarHeader entry = (TarHeader) entries.PeekItem(i);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, entry.GetName(), 922, 999)) {
					return entry;
				}
			}

			return null;
		}

		private bool EntryExists(string name) {
			return FindEntry(name) != null;
		}

		private string GetParentPart(string path) {
			int slash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(path, '/', 865, 861);
			// Returns the text before the last slash only when that slash is past index 0. So
			// "/a.xml" and "a.xml" both give "", and "a/b/c.xml" gives "a/b".
			if (slash > 0) {
				return BufferHelper.SubstringRange(path, 0, slash);
			} else {
				return "";
			}
		}

		private string GetLastSegment(string path) {
			int slash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(path, '/', 80, 108);
			// Returns everything after the last slash, or the whole path when there is no slash.
			if (slash >= 0) {
				return BufferHelper.SubstringRange(path, slash + 1, ValueHelper.MeasureStringLength<string>(path, 414, 395));
			} else {
				return path;
			}
		}

		public void NotifyEntries(int count, string[] names) {
		}

		public void OnFlagsRead(int value, bool[] flags) {
			if (state.Handler != null) {
				state.Handler.OnFlagsRead(value, flags);
			}
		}

		public void OnCountRead(int count) {
			if (state.Handler != null) {
				state.Handler.OnCountRead(count);
			}
		}

		public void OnEntryStarted(string description, int errorCode, int index, string fileName, bool[] ignore) {
			// Archive entry events reach the handler as errors, with " File: " and the file name
			// appended to the description.
			if (state.Handler != null) {
				state.Handler.OnError(errorCode, MessageFormatter.FormatMessage<string, string, string>(description, " File: ", fileName, '̀', 876));
			}
		}

		public void OnNamesRead(string[] names, bool[] flags) {
			if (state.Handler != null) {
				state.Handler.OnNamesRead(names, flags);
			}
		}

		public void OnDataWritten(byte[] data, string entryName, long offset, int length) {
			// During ReadEntryBytes the data is buffered, and a write failure is kept in
			// PendingError to be rethrown there; otherwise the data goes to the handler.
			if (state.OutputBuffer != null) {
				try {
					state.OutputBuffer.WriteBytes(data);
				} catch (IOException ex) {
					PendingError = new OpmlException(ex);
				}
			} else if (state.Handler != null) {
				state.Handler.OnDataWritten(data, entryName, offset, length);
			}
		}

		public override void OnErrorReported(int code, string message) {
			if (state.Handler != null) {
				state.Handler.OnError(code, message);
			}
		}

		/// <summary>
		/// This method and the later Write* methods relay XML events to the handler under the
		/// handler's own names, for example WritePathTriple to OnStartElement and WritePathQuoted
		/// to OnJson.
		/// </summary>
		public void WriteText(string text) {
			if (state.Handler != null) {
				state.Handler.OnCharacters(text);
			}
		}

		public void WritePathPart(string text) {
			if (state.Handler != null) {
				state.Handler.OnComment(text);
			}
		}

		public void WritePathFlagged(string first, string second, string third, bool flag) {
			if (state.Handler != null) {
				state.Handler.OnEndElement(first, second, third, flag);
			}
		}

		public void WritePathRoot(string text) {
			if (state.Handler != null) {
				state.Handler.OnEndPrefixMapping(text);
			}
		}

		public void WritePathList(string text, string[] values) {
			if (state.Handler != null) {
				state.Handler.OnEntity(text, values);
			}
		}

		public void WriteRaw(string text) {
			if (state.Handler != null) {
				state.Handler.OnIgnorableWhitespace(text);
			}
		}

		public void WritePathQuoted(string text) {
			if (state.Handler != null) {
				state.Handler.OnJson(text);
			}
		}

		public void WritePathMarked(string text) {
			if (state.Handler != null) {
				state.Handler.OnMeta(text);
			}
		}

		/// <summary>
		/// Forwards the pair to the handler when one is set.
		/// </summary>
		public void WritePathPair(string first, string second) {
			if (state.Handler != null) {
				state.Handler.OnProcessingInstruction(first, second);
			}
		}

		public void WritePathTriple(string first, string second, string third, bool flag) {
			if (state.Handler != null) {
				state.Handler.OnStartElement(first, second, third, flag);
			}
		}

		public void WritePathText(string first, string second) {
			if (state.Handler != null) {
				state.Handler.OnStartPrefixMapping(first, second);
			}
		}
	}
}

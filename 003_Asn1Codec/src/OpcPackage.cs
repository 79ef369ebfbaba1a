/*
 * Reads and updates an Open Packaging Conventions package stored in an archive that
 * ProgressReporter opens and extracts. SetFilePath must come before Open. Open loads the
 * content-type table, the root relationships and the property parts, in that order, because each
 * step reads what the earlier one built. Part bytes come from extracting an archive entry: while
 * state.Output is set, OnChunk collects the entry's chunks into it, and any other time chunks go
 * to the optional listener. The current part name and data and a DOM-building MarkupParser live in
 * state. The callback methods at the end pass archive and parser events on to the listener.
 */
using System;
using System.IO;
namespace Asn1Codec
{
    /// <summary>
    /// Serves as the event sink for its own MarkupParser and ProgressReporter, and keeps the
    /// package tables that Open builds.
    /// </summary>
    internal sealed class OpcPackage : CodecBase, IArrayDispatcher, IBatchWriter, IPathHandler
    {
        public const string RootRelsPath = "/_rels/.rels";
        public const string ContentTypesPath = "/[Content_Types].xml";
        /// <summary>
        /// PgpException code thrown by ReadPartData and WritePartData when the archive has no entry
        /// for the part; those calls write the same number as a literal.
        /// </summary>
        public const int PartNotFoundErrorCode = 268;
        /// <summary>
        /// PgpException code thrown by WritePartData when PartData is empty.
        /// </summary>
        public const int EmptyPartErrorCode = 269;
        /// <summary>
        /// Created by Open and set to null by Close2; ReadPartBytes, FindEntry and WritePartData
        /// use it without a null check, so Open must run before any part access.
        /// </summary>
        private ProgressReporter archive;
        /// <summary>
        /// Filled by Open, but LoadPartRelationships and CreateEmptyPackage replace it; SetPassword
        /// and the RelationshipIsExternal setting search whatever list it holds at the time.
        /// </summary>
        private NamespaceList rootRelationships;
        private NamespaceList properties;
        private NamespaceList contentTypes;
        /// <summary>
        /// Null unless the constructor argument implements IRecordFormatter; every forwarding
        /// callback checks for null first, so with no listener the events are dropped.
        /// </summary>
        private IRecordFormatter listener;
        /// <summary>
        /// When true, ReadRelationships runs NormalizePath on each non-external target; it starts
        /// true and Reset sets it back to true.
        /// </summary>
        private bool normalizeNames;
        /// <summary>
        /// Output is non-null only while ReadPartBytes is extracting an entry, and that is what
        /// sends OnChunk data into the part buffer rather than to the listener.
        /// </summary>
        private EncodingStream.PackageState state;
        public OpcPackage(object listenerObject, object owner) : base(owner)
        {
            // The name and data start as empty values rather than null, so later Length and
            // StartsWith calls on them do not throw.
            state.PartName = "";
            state.PartData = BufferDefaults.EmptyBytes;
            state.Parser = null;
            listener = null;
            normalizeNames = true;
            if (listenerObject is IRecordFormatter)
            {
                listener = (IRecordFormatter)listenerObject;
            }
            // The package is handed to the parser as both of its callback targets, and DOM
            // building is switched on so parsed nodes can be walked afterwards.
            state.Parser = new MarkupParser(this, this);
            state.Parser.SetBuildDom(true);
        }
        /// <summary>
        /// Returns the archive path that SetFilePath stored and Open reads.
        /// </summary>
        public string EndAllElements()
        {
            return state.FilePath;
        }
        public void SetFilePath(string path)
        {
            state.FilePath = path;
        }
        public NamespaceList GetRootRelationships()
        {
            return rootRelationships;
        }
        public NamespaceList IsFlagSet()
        {
            return properties;
        }
        public NamespaceList GetContentTypes()
        {
            return contentTypes;
        }
        public string GetPartName()
        {
            return state.PartName;
        }
        /// <summary>
        /// A null name is stored as "", which lets LoadPartRelationships, ReloadPartStream and
        /// GetPartContentType read it without null checks.
        /// </summary>
        public void SetComment(string partName)
        {
            state.PartName = partName;
            if (state.PartName == null)
            {
                state.PartName = "";
            }
        }
        public byte[] GetQuoteChar()
        {
            return state.PartData;
        }
        /// <summary>
        /// A null array is stored as the shared empty array, so GetQuoteChar never returns null and
        /// WritePartData treats the data as empty.
        /// </summary>
        public void SetPartData(byte[] data)
        {
            state.PartData = data;
            if (state.PartData == null)
            {
                state.PartData = BufferDefaults.EmptyBytes;
            }
        }
        /// <summary>
        /// Reports the parser's DOM-building flag; SetReadOnly below sets that same flag.
        /// </summary>
        public bool IsReadOnly()
        {
            return state.Parser.IsBuildingDom();
        }
        public void SetReadOnly(bool value)
        {
            state.Parser.SetBuildDom(value);
        }
        public NamespaceList GetHeaders()
        {
            object namespaces = state.Parser.GetNamespaceList();
            return (NamespaceList)namespaces;
        }
        public bool GetPasswordString()
        {
            return state.Parser.IsUnbalancedAllowed();
        }
        public void SetAllowNulls(bool value)
        {
            state.Parser.SetUnbalancedAllowed(value);
        }
        /// <summary>
        /// These accessors pass parser queries through; because they use "as", a result of another
        /// type comes back as null rather than throwing.
        /// </summary>
        public NamespaceList IsIndenting()
        {
            return state.Parser.GetNodeList() as NamespaceList;
        }
        public NamespaceList GetPartsSnapshot()
        {
            return state.Parser.GetChildNodes() as NamespaceList;
        }
        public string ReadTextContent()
        {
            return state.Parser.GetNodePrefix() as string;
        }
        public string ReadTextContentChars()
        {
            return state.Parser.GetNodePrefix() as string;
        }
        public string GetDisplayValue()
        {
            return state.Parser.GetNodeContent() as string;
        }
        public string GetHeaderValue()
        {
            return state.Parser.GetCurrentXPath() as string;
        }
        public void SetRootElement(string xpath)
        {
            state.Parser.ValidateXPath(xpath);
        }
        public string GetNamespaceUri()
        {
            return state.Parser.GetNodeKey() as string;
        }
        public string GetLocalName()
        {
            return state.Parser.GetNodeText() as string;
        }
        public string GetSourceName()
        {
            return state.Parser.GetNodeAttributes() as string;
        }
        public bool GetNormalizeNames()
        {
            return normalizeNames;
        }
        public void SetNormalizeNames(bool value)
        {
            normalizeNames = value;
        }
        /// <summary>
        /// The order is fixed: content types first, because ReadRelationships tags each
        /// relationship with a type from that table, and root relationships next, because
        /// LoadProperties walks them to find the property parts.
        /// </summary>
        public void Open()
        {
            try
            {
                archive = new ProgressReporter(this, this);
                archive.SetArchiveFile(state.FilePath);
                archive.OpenArchive();
                // Clears any part selected before this open so that no old name or data is carried
                // over into the new archive.
                state.PartName = "";
                state.PartData = BufferDefaults.EmptyBytes;
                LoadContentTypes();
                rootRelationships = ReadRelationships(RootRelsPath);
                LoadProperties();
            }
            catch (IOException ex)
            {
                // Only IOException is wrapped; other exceptions from opening or parsing pass
                // through unchanged.
                throw new PgpException(ex);
            }
        }
        /// <summary>
        /// Can be called when no archive is open, because the archive is only closed when it is
        /// non-null; the parser and current part are cleared in either case.
        /// </summary>
        public void Close2()
        {
            if (archive != null)
            {
                archive.CloseArchive();
                archive = null;
            }
            state.Parser.FinishNode();
            state.PartName = "";
            state.PartData = BufferDefaults.EmptyBytes;
        }
        /// <summary>
        /// Needs an open archive, since reading the relationship parts goes through it. Replaces
        /// rootRelationships with a flat list of every relationship reached by following each
        /// target's own .rels part outward from the root.
        /// </summary>
        public void CreateEmptyPackage()
        {
            try
            {
                rootRelationships = new NamespaceList();
                CollectRelationships(RootRelsPath, rootRelationships);
            }
            catch (IOException ex)
            {
                throw new PgpException(ex);
            }
        }
        /// <summary>
        /// Strips one leading slash or backslash from the stored part name itself, then loads that
        /// part's .rels file into rootRelationships. For example, "/word/document.xml" becomes
        /// "word/document.xml", which has directory "word" and file name "document.xml", so the
        /// path read is "word/_rels/document.xml.rels". An empty name reads the package-level
        /// "/_rels/.rels".
        /// </summary>
        public void LoadPartRelationships()
        {
            if (state.PartName == null)
            {
                state.PartName = "";
            }
            if (state.PartName.StartsWith("/", StringComparison.Ordinal) || state.PartName.StartsWith("\\", StringComparison.Ordinal))
            {
                state.PartName = state.PartName.Substring(1);
            }
            try
            {
                if (state.PartName.Length > 0)
                {
                    string directory = GetDirectory(state.PartName);
                    string fileName = GetFileName(state.PartName);
                    rootRelationships = ReadRelationships(directory +
                        "/_rels/" + fileName + ".rels");
                }
                else
                {
                    rootRelationships = ReadRelationships("/_rels/.rels");
                }
            }
            catch (IOException ex)
            {
                throw new PgpException(ex);
            }
        }
        /// <summary>
        /// FinishNode runs first so that the DOM of the previous part is dropped even when the name
        /// is empty and nothing new is parsed.
        /// </summary>
        public void ReloadPartStream()
        {
            state.Parser.FinishNode();
            BufferedStreamBase stream = null;
            try
            {
                if (state.PartName.Length > 0)
                {
                    stream = OpenPartStream(state.PartName);
                    state.Parser.ParseStream(stream);
                }
            }
            finally
            {
                if (stream != null)
                {
                    // An error while closing is ignored, so it cannot hide an exception thrown by
                    // the parse.
                    try
                    {
                        stream.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Returns the key of the first property whose name matches case-insensitively and whose
        /// stored text matches pid, or "" if none does.
        /// </summary>
        public string GetRelationshipTarget(string name, string pid)
        {
            DocumentProperties property = FindProperty(name, pid);
            string key = "";
            if (property != null)
            {
                key = property.GetKey();
            }
            return key;
        }
        public string GetPartContentType()
        {
            return LookupContentType(state.PartName);
        }
        /// <summary>
        /// The name is normalized before the lookup. For example, "word\\.\\document.xml" is looked
        /// up as "/word/document.xml".
        /// </summary>
        public void ReadPartData()
        {
            string normalizedName = NormalizePath(state.PartName);
            byte[] data = ReadPartBytes(normalizedName);
            // The data is stored before the null check, so after a failed lookup PartData is the
            // empty array rather than the previous part's bytes.
            SetPartData(data);
            if (data == null)
            {
                throw new PgpException(268, "Part \"" + state.PartName +
                    "\" was not found or it's stored in interleaved format.");
            }
        }
        /// <summary>
        /// Unlike ReadPartData, the entry name here comes only from stripping one leading "/", with
        /// no normalization. The new bytes go to a temporary file, the matching entry is pointed at
        /// that file, and the archive rewrites that entry with verification turned on.
        /// </summary>
        public void WritePartData()
        {
            bool hasData = state.PartData != null && state.PartData.Length != 0;
            if (!hasData)
            {
                throw new PgpException(269, "PartData is null or empty. Can't replace a part with no content.");
            }
            string entryName = ToEntryName(state.PartName);
            TarEntry entry = FindEntry(entryName);
            if (entry == null)
            {
                throw new PgpException(268, "Part \"" + state.PartName +
                    "\" was not found or it's stored in interleaved format.");
            }
            ByteEncoder tempFile = WriteTempFile(state.PartData);
            entry.SetFullPath(tempFile.GetPath());
            archive.SetVerifying(true);
            archive.UpdateEntry(entryName);
        }
        /// <summary>
        /// Returns the target of the first relationship in the current rootRelationships whose type
        /// matches, or "" when none does.
        /// </summary>
        public string SetPassword(string relationshipType)
        {
            for (int i = 0; i < rootRelationships.ItemCount(); i++)
            {
                Relationship relationship = (Relationship)rootRelationships.GetItemAt(i);
                if (XmlName.AreEqual<string, string>(relationshipType, relationship.GetRelationshipType(), 47, 88))
                {
                    return relationship.GetTarget();
                }
            }
            return "";
        }
        public void Reset()
        {
            // Close2 runs first, so the archive and the current part are released before the
            // tables are replaced with empty lists.
            Close2();
            state.FilePath = "";
            rootRelationships = new NamespaceList();
            properties = new NamespaceList();
            contentTypes = new NamespaceList();
            normalizeNames = true;
        }
        /// <summary>
        /// "normalizePartName" returns the flag as text ("True" or "False") when queried and
        /// otherwise sets it. "RelationshipIsExternal" is answered only for queries, using the
        /// setting's index into the root relationships; setting it does nothing. Any other name
        /// goes to the base class. Settings that are not queries return "".
        /// </summary>
        protected internal override string ApplySetting(ConfigEntry2 setting)
        {
            if (setting.HasName("normalizePartName"))
            {
                if (setting.IsQuery())
                {
                    return "" + GetNormalizeNames();
                }
                SetNormalizeNames(setting.GetBoolValue());
            }
            else if (setting.HasName("RelationshipIsExternal"))
            {
                int index = setting.GetIndex();
                if (setting.IsQuery())
                {
                    return "" + ((Relationship)GetRootRelationships().GetItemAt(index)).IsExternal();
                }
            }
            else
            {
                return base.ApplySetting(setting);
            }
            return "";
        }
        /// <summary>
        /// Rebuilds a path from its segments, treating both separators alike. Segments are trimmed,
        /// those rejected by TextCodec3.IsNullOrShort are skipped, "." is skipped, and ".." drops
        /// the last kept segment. Each kept segment gets a '/' in front, so
        /// "/word/../media/./a.png" becomes "/media/a.png".
        /// </summary>
        private static string NormalizePath(string path)
        {
            string[] segments = path.Split(new char[2] { '\\', '/' });
            NamespaceList parts = new NamespaceList();
            for (int i = 0; i < segments.Length; i++)
            {
                string segment = segments[i].Trim();
                if (TextCodec3.IsNullOrShort(segment))
                {
                    continue;
                }
                if (XmlName.AreEqual<string, string>(segment, ".", 466, 421))
                {
                    continue;
                }
                if (XmlName.AreEqual<string, string>(segment, "..", 237, 154))
                {
                    parts.RemoveAtIndex(parts.ItemCount() - 1);
                }
                else
                {
                    parts.Add(segment);
                }
            }
            TextBuilder result = new TextBuilder();
            for (int i = 0; i < parts.ItemCount(); i++)
            {
                result.Append('/').Append(PrimaryChannel.ConvertToString<object>(parts.GetItem(i), 694, '˽'));
            }
            return result.ToText();
        }
        /// <summary>
        /// Writes the bytes to a new temporary file and returns that file's handle. The file is
        /// closed in finally, with close errors ignored, and write errors are wrapped in
        /// PgpException.
        /// </summary>
        private ByteEncoder WriteTempFile(byte[] data)
        {
            BufferedStreamBase output = null;
            try
            {
                ByteEncoder tempFile = ByteEncoder.CreateTemp("zoxftemp", null);
                output = new FileDataSink(tempFile.GetPath());
                output.Write(data);
                output.Flush();
                return tempFile;
            }
            catch (IOException ex)
            {
                throw new PgpException(ex);
            }
            finally
            {
                if (output != null)
                {
                    try
                    {
                        output.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Linear search: the name must match case-insensitively, and XmlName.AreEqual must accept
        /// the stored text against pid.
        /// </summary>
        private DocumentProperties FindProperty(string name, string pid)
        {
            for (int i = 0; i < properties.ItemCount(); i++)
            {
                DocumentProperties property = (DocumentProperties)properties.GetItemAt(i);
                if (TextCodec3.EqualsIgnoreCase(name, property.GetName()) && XmlName.AreEqual<string, string>(property.GetStoredText(), pid, 260, 371))
                {
                    return property;
                }
            }
            return null;
        }
        /// <summary>
        /// The extension is the text after the last '.', and only when that dot is past index 0. A
        /// matching Override returns at once, whatever its position in the table. A Default that
        /// matches the extension is only remembered, and only the first such one. For
        /// "/word/document.xml", with a Default for "xml" and an Override for "/word/document.xml",
        /// the Override's type is returned.
        /// </summary>
        private string LookupContentType(string partName)
        {
            int dot = CharFinder.LastIndexOfChar<string>(partName, '.', 1007, 'δ');
            string extension = "";
            if (dot > 0)
            {
                extension = partName.Substring(dot + 1);
            }
            string contentType = "";
            for (int i = 0; i < contentTypes.ItemCount(); i++)
            {
                ContentTypeEntry entry = (ContentTypeEntry)contentTypes.GetItemAt(i);
                if (string.IsNullOrEmpty(contentType) && !entry.IsOverride())
                {
                    if (TextCodec3.EqualsIgnoreCase(extension, entry.GetPartOrExtension()))
                    {
                        contentType = entry.GetContentType();
                    }
                }
                else if (entry.IsOverride())
                {
                    if (TextCodec3.EqualsIgnoreCase(partName, entry.GetPartOrExtension()))
                    {
                        return entry.GetContentType();
                    }
                }
            }
            return contentType;
        }
        /// <summary>
        /// Rebuilds the properties list from scratch using only the parts targeted by core,
        /// extended or custom property relationships, so rootRelationships must already be loaded.
        /// </summary>
        private void LoadProperties()
        {
            properties = new NamespaceList();
            for (int i = 0; i < rootRelationships.ItemCount(); i++)
            {
                Relationship relationship = (Relationship)rootRelationships.GetItemAt(i);
                if (IsPropertiesRelationship(relationship))
                {
                    LoadPropertyPart(relationship);
                }
            }
        }
        private bool IsPropertiesRelationship(Relationship relationship)
        {
            // The same three relationship-type URIs appear as constants in PropertyNamespaces.
            bool result = XmlName.AreEqual<string, string>(relationship.GetRelationshipType(), "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties", 765, 650) || XmlName.AreEqual<string, string>(relationship.GetRelationshipType(), "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties", 151, 224) || XmlName.AreEqual<string, string>(relationship.GetRelationshipType(), "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties", 283, 364);
            return result;
        }
        /// <summary>
        /// A target with no archive entry is skipped. Otherwise each child of the parsed root
        /// element becomes one DocumentProperties, added in document order.
        /// </summary>
        private void LoadPropertyPart(Relationship relationship)
        {
            BufferedStreamBase stream = OpenPartStream(relationship.GetTarget());
            if (stream != null)
            {
                try
                {
                    MarkupParser parser = new MarkupParser(null, new object());
                    parser.SetBuildDom(true);
                    parser.ParseStream(stream);
                    for (XmlElement node = parser.currentNode.GetFirstChild(); node != null; node = node.GetNextSibling())
                    {
                        properties.Add(new DocumentProperties(node));
                    }
                }
                finally
                {
                    try
                    {
                        stream.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Depth-first: each relationship is added before the relationships found in its own .rels
        /// file. Target "/word/document.xml" leads to "/word/_rels/document.xml.rels". Recursion
        /// stops at a .rels file that is missing, because that read returns an empty list.
        /// </summary>
        private void CollectRelationships(string relsPath, NamespaceList target)
        {
            NamespaceList relationships = ReadRelationships(relsPath);
            for (int i = 0; i < relationships.ItemCount(); i++)
            {
                Relationship relationship = (Relationship)relationships.GetItemAt(i);
                target.Add(relationship);
                string directory = GetDirectory(relationship.GetTarget());
                string fileName = GetFileName(relationship.GetTarget());
                CollectRelationships(directory + "/_rels/" + fileName + ".rels", target);
            }
        }
        /// <summary>
        /// Returns an empty list when the .rels part is missing. The base path is everything before
        /// "_rels", with a leading "/" added if needed: "/_rels/.rels" gives "/", and
        /// "word/_rels/document.xml.rels" gives "/word/". Each Relationship is built with that base
        /// path. The content type for its tag is looked up, so contentTypes should be loaded before
        /// this runs.
        /// </summary>
        private NamespaceList ReadRelationships(string relsPath)
        {
            NamespaceList relationships = new NamespaceList();
            BufferedStreamBase stream = OpenPartStream(relsPath);
            if (stream == null)
            {
                return relationships;
            }
            try
            {
                MarkupParser parser = new MarkupParser(null, new object());
                parser.SetBuildDom(true);
                parser.ParseStream(stream);
                parser.ValidateXPath("/Relationships");
                int relsIndex = relsPath.IndexOf("_rels", StringComparison.Ordinal);
                string basePath = relsPath.Substring(0, relsIndex);
                if (!basePath.StartsWith("/", StringComparison.Ordinal))
                {
                    basePath = "/" + basePath;
                }
                for (XmlElement node = parser.contextNode.GetFirstChild(); node != null; node = node.GetNextSibling())
                {
                    Relationship relationship = new Relationship(node, basePath);
                    if (GetNormalizeNames() && !relationship.IsExternal())
                    {
                        relationship.SetTarget(NormalizePath(relationship.GetTarget()));
                    }
                    relationship.SetTag(LookupContentType(relationship.GetTarget()));
                    relationships.Add(relationship);
                }
                return relationships;
            }
            finally
            {
                // Unlike the other readers, a close failure here is not caught, so it propagates
                // to the caller.
                stream.Close();
            }
        }
        /// <summary>
        /// A package with no "/[Content_Types].xml" entry leaves the table empty. Otherwise each
        /// child of the parsed root becomes one ContentTypeEntry.
        /// </summary>
        private void LoadContentTypes()
        {
            contentTypes = new NamespaceList();
            BufferedStreamBase stream = OpenPartStream("/[Content_Types].xml");
            if (stream != null)
            {
                try
                {
                    MarkupParser parser = new MarkupParser(null, new object());
                    parser.SetBuildDom(true);
                    parser.ParseStream(stream);
                    for (XmlElement node = parser.currentNode.GetFirstChild(); node != null; node = node.GetNextSibling())
                    {
                        contentTypes.Add(new ContentTypeEntry(node));
                    }
                }
                finally
                {
                    try
                    {
                        stream.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Returns null when the archive has no matching entry. Otherwise it extracts the entry
        /// while state.Output is set, so the chunks reported through OnChunk are gathered here
        /// rather than forwarded to the listener.
        /// </summary>
        private byte[] ReadPartBytes(string partName)
        {
            // pendingError is cleared up front, so an error recorded by an earlier extraction is
            // not thrown here.
            pendingError = null;
            string entryName = FindEntryName(partName);
            byte[] result;
            if (entryName == null)
            {
                result = null;
            }
            else
            {
                ((BufferDefaults)archive).SetFileHashAlgorithm("WriteToProgressEvent=true");
                archive.SetVerifying(false);
                state.Output = new StreamHelper();
                try
                {
                    archive.ExtractEntry(entryName);
                    result = state.Output.ToByteArray();
                }
                finally
                {
                    try
                    {
                        state.Output.Close();
                    }
                    catch (IOException)
                    {
                    }
                    // Output is cleared so later chunk events go back to the listener. A write
                    // error that OnChunk recorded during extraction is only thrown now, after
                    // cleanup, and it takes the place of any exception ExtractEntry threw.
                    state.Output = null;
                    if (pendingError != null)
                    {
                        throw pendingError;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Loads the whole part into memory and wraps it in a stream; returns null when the part is
        /// missing, and callers test for that.
        /// </summary>
        private BufferedStreamBase OpenPartStream(string partName)
        {
            byte[] data = ReadPartBytes(partName);
            if (data != null)
            {
                return new MemoryBackedStream(data);
            }
            return null;
        }
        private string FindEntryName(string partName)
        {
            string entryName = ToEntryName(partName);
            if (HasEntry(entryName))
            {
                return entryName;
            }
            return null;
        }
        /// <summary>
        /// Removes only one leading "/", so "/[Content_Types].xml" becomes "[Content_Types].xml".
        /// </summary>
        private string ToEntryName(string partName)
        {
            string entryName = partName;
            if (entryName.IndexOf("/") == 0)
            {
                entryName = entryName.Remove(0, 1);
            }
            return entryName;
        }
        /// <summary>
        /// Scans the archive's entry list in order and returns the first entry whose GetDnTag value
        /// matches; returns null when none matches.
        /// </summary>
        private TarEntry FindEntry(string entryName)
        {
            NamespaceList entries = archive.GetEntries() as NamespaceList;
            for (int i = 0; i < entries.ItemCount(); i++)
            {
                TarEntry entry = (TarEntry)entries.GetItemAt(i);
                if (XmlName.AreEqual<string, string>(entryName, entry.GetDnTag(), 181, 194))
                {
                    return entry;
                }
            }
            return null;
        }
        private bool HasEntry(string entryName)
        {
            return FindEntry(entryName) != null;
        }
        /// <summary>
        /// Because the test is slash &gt; 0, a slash at index 0 counts as no directory: "/a.xml"
        /// gives "", while "/word/document.xml" gives "/word".
        /// </summary>
        private string GetDirectory(string path)
        {
            int slash = CharFinder.LastIndexOfChar<string>(path, '/', 188, 'ç');
            if (slash > 0)
            {
                return path.Substring(0, slash);
            }
            return "";
        }
        /// <summary>
        /// Uses the same slash &gt; 0 test: "/word/document.xml" gives "document.xml", but "/a.xml"
        /// and "a.xml" both give "".
        /// </summary>
        private string GetFileName(string path)
        {
            int slash = CharFinder.LastIndexOfChar<string>(path, '/', 729, 'ʂ');
            if (slash > 0)
            {
                return path.Substring(slash + 1);
            }
            return "";
        }
        public void HandleIgnoredEvent(int code, string[] values) {}
        /// <summary>
        /// These callbacks, from the archive and the parser, forward to the listener when one is
        /// set and otherwise do nothing.
        /// </summary>
        public void OnCount(int count, bool[] cancel)
        {
            if (listener != null)
            {
                listener.OnCount(count, cancel);
            }
        }
        public void OnIndex(int index)
        {
            if (listener != null)
            {
                listener.OnIndex(index);
            }
        }
        /// <summary>
        /// The file name is added to the end of the message text; the level and cancel arguments
        /// are not passed on.
        /// </summary>
        public void OnEntry(string message, int code, int level, string fileName, bool[] cancel)
        {
            if (listener != null)
            {
                listener.OnMessage(code, message + " File: " + fileName);
            }
        }
        public void OnNames(string[] names, bool[] cancel)
        {
            if (listener != null)
            {
                listener.OnNames(names, cancel);
            }
        }
        /// <summary>
        /// While ReadPartBytes has set Output, chunks are buffered there and a write failure is
        /// stored for it to throw later. At any other time they are forwarded to the listener.
        /// </summary>
        public void OnChunk(byte[] data, string name, long position, int percent)
        {
            if (state.Output != null)
            {
                try
                {
                    state.Output.Write(data);
                }
                catch (IOException ex)
                {
                    pendingError = new PgpException(ex);
                }
            }
            else if (listener != null)
            {
                listener.OnChunk(data, name, position, percent);
            }
        }
        public override void ReportMessage(int code, string message)
        {
            if (listener != null)
            {
                listener.OnMessage(code, message);
            }
        }
        public void ForwardEntity(string text)
        {
            if (listener != null)
            {
                listener.OnEntity(text);
            }
        }
        public void WriteAttribute(string text)
        {
            if (listener != null)
            {
                listener.OnAttribute(text);
            }
        }
        public void WriteStartElement(string prefix, string localName, string qualifiedName, bool isEmpty)
        {
            if (listener != null)
            {
                listener.OnStartElement(prefix, localName, qualifiedName, isEmpty);
            }
        }
        public void WriteEvdeFen(string text)
        {
            if (listener != null)
            {
                listener.OnEvdeFen(text);
            }
        }
        public void WriteArray(string name, string[] values)
        {
            if (listener != null)
            {
                listener.OnArray(name, values);
            }
        }
        public void ForwardComment(string text)
        {
            if (listener != null)
            {
                listener.OnForwardedComment(text);
            }
        }
        public void WriteComment(string text)
        {
            if (listener != null)
            {
                listener.OnComment(text);
            }
        }
        public void AddProcessingInstruction(string text)
        {
            if (listener != null)
            {
                listener.OnProcessingInstruction(text);
            }
        }
        public void WriteDeclaration(string name, string value)
        {
            if (listener != null)
            {
                WriteDeclaration(name, value);
            }
        }
        public void WriteEntity(string prefix, string localName, string qualifiedName, bool isEmpty)
        {
            if (listener != null)
            {
                listener.OnEntityDeclaration(prefix, localName, qualifiedName, isEmpty);
            }
        }
        public void WriteAttributeValue(string name, string value)
        {
            if (listener != null)
            {
                listener.OnAttributeValue(name, value);
            }
        }
    }
}

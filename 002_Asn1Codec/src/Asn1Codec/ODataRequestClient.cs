using System;
using System.Collections;
using MelmeTro;
using MelmeTro.Formatters;
using EvdeFen.Functions;

namespace Asn1Codec {
	internal sealed partial class ODataRequestClient : ClientBase {
		public const int ErrorInvalidIndex = 432;
		public const int ErrorServiceRootMissing = 901;
		public const int ErrorServerResponse = 902;
		public const int ErrorSchemaLookup = 903;
		public const int ErrorInvalidFormatValue = 905;
		public const int ErrorReserved = 906;
		public const int VersionV2 = 0;
		public const int VersionV3 = 1;
		public const int VersionV4 = 2;
		public const int VersionAuto = 3;
		public const int FormatJson = 0;
		public const int FormatAtom = 1;
		public const int NameAndEmailFormatFirst = 0;
		public const int NameAndEmailFormatSecond = 1;
		public const int NameAndEmailFormatThird = 2;
		public const string AtomNamespace = "http://www.w3.org/2005/Atom";
		public const string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
		public const string DataServicesMetadataNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
		public const string DataServicesSchemeNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
		public const string ODataDataNamespace = "http://docs.oasis-open.org/odata/ns/data";
		public const string ODataMetadataNamespace = "http://docs.oasis-open.org/odata/ns/metadata";
		public const string ODataSchemeNamespace = "http://docs.oasis-open.org/odata/ns/scheme";
		private string serviceRoot;
		private string resourcePath;
		private string filter;
		private string orderBy;
		private string select;
		private string skip;
		private string top;
		private int entitySetIndex;
		private int complexPropertyIndex;
		private int complexTypeIndex;
		private AtomFeed dataCache;
		private int entryIndex;
		private EntryList entries;
		private XmlParser xmlParser;
		private JsonTreeReader jsonReader;
		private EntryList entitySets;
		private EntryList complexTypes;
		private int entityCount;
		private int requestFormat;
		private bool encodeResourcePath;
		private IBatchSink eventSink;
		private string queryString;
		private int propertyIndex;
		private int navigationPropertyIndex;
		private int nameAndEmailFormat;
		private EntryList entityTypes;
		private ODataEntry emptyEntry;
		private string extraHeaders;
		private int configuredVersion;
		private int odataVersion;
		private string skipToken;

		/// <summary>
		///    Initializes a new instance of the <c>ODataRequestClient</c> class.
		///    <para>Both arguments are passed to the base class. When the first argument is an event sink,
		///    it receives the entities, schema details and request events of this client.</para>
		/// </summary>
		public ODataRequestClient(object owner, object context) : base(owner, context) {
			eventSink = null;
			serviceRoot = "";
			resourcePath = "";
			queryString = "";
			filter = "";
			orderBy = "";
			select = "";
			skip = "";
			top = "";
			skipToken = "";
			entitySetIndex = 0;
			propertyIndex = 0;
			complexPropertyIndex = 0;
			navigationPropertyIndex = 0;
			complexTypeIndex = 0;
			dataCache = new AtomFeed();
			entryIndex = 0;
			entries = new EntryList();
			nameAndEmailFormat = 0;
			entitySets = new EntryList();
			entityTypes = new EntryList();
			complexTypes = new EntryList();
			emptyEntry = new ODataEntry();
			entityCount = 0;
			extraHeaders = "";
			configuredVersion = 3;
			odataVersion = 3;
			requestFormat = 0;
			encodeResourcePath = true;
			if (owner is IBatchSink) {
				eventSink = (IBatchSink)owner;
			}
			xmlParser = new XmlParser(null, context);
			jsonReader = new JsonTreeReader(null, context);
			ResetDefaults();
		}

		public override void ReleaseResources(bool disposing) {
			if (xmlParser != null) {
				xmlParser.Dispose();
			}
			if (jsonReader != null) {
				jsonReader.Dispose();
			}
			base.ReleaseResources(disposing);
		}

		/// <summary>
		///    Sets the additional headers sent with each request.
		/// </summary>
		public void SetExtraHeaders(string value) {
			extraHeaders = FileTransferClient.SetCharset(value);
		}

		/// <exclude/>
		/// <summary>
		///    Gets the additional headers sent with each request.
		/// </summary>
		public string GetQueryFilter() {
			return extraHeaders;
		}

		/// <exclude/>
		/// <summary>
		///    Gets the number of found entities in last GET operation.
		/// </summary>
		public int GetEntityCount() {
			return entityCount;
		}

		/// <exclude/>
		/// <summary>
		///    Gets whether the resource path is encoded before it is sent.
		/// </summary>
		public bool GetEncodeResourcePath() {
			return encodeResourcePath;
		}

		/// <summary>
		///    Sets whether the resource path is encoded before it is sent.
		/// </summary>
		public void SetEncodeResourcePath(bool value) {
			encodeResourcePath = value;
		}

		/// <exclude/>
		/// <summary>
		///    Sets the skip token retrieved from the next link of a large collection.
		/// </summary>
		public void SetSkipToken(string value) {
			skipToken = value;
		}

		/// <exclude/>
		/// <summary>
		///    Gets the skip token retrieved from the next link of a large collection.
		/// </summary>
		public string GetSkipToken() {
			return skipToken;
		}

		/// <exclude/>
		/// <summary>
		///    Gets the data cache.
		/// </summary>
		public AtomFeed GetDataCache() {
			return dataCache;
		}

		/// <exclude/>
		/// <summary>
		///    Sets the data cache.
		/// </summary>
		public void SetDataCache(AtomFeed value) {
			dataCache = value;
		}

		/// <summary>
		///    Gets the id of the current entry.
		/// </summary>
		public string GetEntryId() {
			return GetCurrentEntry().GetIdentity();
		}

		/// <summary>
		///    Sets the id of the current entry.
		/// </summary>
		public void SetEntryId(string value) {
			GetCurrentEntry().SetId(value);
		}

		/// <summary>
		///    Gets the value of the current entry in the configured name and email format.
		/// </summary>
		public string GetEntryValue() {
			return GetCurrentEntry().GetRelatedValue(nameAndEmailFormat);
		}

		/// <summary>
		///    Sets the value of the current entry in the configured name and email format.
		/// </summary>
		public void SetEntryValue(string value) {
			GetCurrentEntry().SetValueByKind(nameAndEmailFormat, value);
		}

		/// <summary>
		///    Gets the number of entries.
		/// </summary>
		public int GetEntryCount() {
			return entries.GetCount();
		}

		/// <summary>
		///    Gets the ETag of the current entry.
		///    When set, it is sent in the If-Match header of update and delete requests.
		/// </summary>
		public string GetETag() {
			return GetCurrentEntry().GetEditLink();
		}

		/// <summary>
		///    Sets the ETag of the current entry.
		/// </summary>
		public void SetETag(string value) {
			GetCurrentEntry().GetTypeCode(value);
		}

		/// <summary>
		///    Gets the current query result position. Starts with 0 and going to length of record collection -
		/// 1.
		/// </summary>
		public int GetEntryIndex() {
			return entryIndex;
		}

		/// <summary>
		///    Sets the current query result position. Starts with 0 and going to length of record collection -
		/// 1. The value -1 clears the records.
		/// </summary>
		public void SetEntryIndex(int index) {
			if (index == -1) {
				entryIndex = 0;
				TableInfoCollection.ClearList<System.Collections.ArrayList>(entries, 809, 782);
				emptyEntry = new ODataEntry();
			} else {
				// Index -1 above clears the list. Any other value must point at an existing entry,
				// so an empty list rejects everything except -1.
				if (index < 0 || index >= GetEntryCount()) {
					throw new OpmlException(432, "Invalid index (out of bounds).");
				}
				SelectEntry(index);
			}
		}

		private void SelectEntry(int index) {
			entryIndex = index;
			// Selecting an entry also retargets resourcePath to that entry's node, so the requests
			// that follow address the selected entity.
			resourcePath = GetCurrentEntry().GetNode();
		}

		private ODataEntry GetCurrentEntry() {
			if (entryIndex >= 0 && entryIndex < GetEntryCount()) {
				return (ODataEntry)entries.PeekItem(entryIndex);
			}
			return emptyEntry;
		}

		/// <exclude/>
		/// <summary>
		///    Gets the links of the current entry.
		/// </summary>
		public EntryList GetEntryLinks() {
			return GetCurrentEntry().GetLinks();
		}

		/// <exclude/>
		/// <summary>
		///    Gets the properties of the current entry.
		/// </summary>
		public EntryList GetEntryProperties() {
			return GetCurrentEntry().GetProperties();
		}

		/// <exclude/>
		/// <summary>
		///    Gets the summary of the current entry.
		/// </summary>
		public string GetEntrySummary() {
			return GetCurrentEntry().GetSummary();
		}

		/// <exclude/>
		/// <summary>
		///    Sets the summary of the current entry.
		/// </summary>
		public void SetEntrySummary(string value) {
			GetCurrentEntry().SetSummary(value);
		}

		/// <summary>
		///    Gets the title of the current entry.
		/// </summary>
		public string GetEntryTitle() {
			return GetCurrentEntry().GetTitleText();
		}

		/// <summary>
		///    Sets the title of the current entry.
		/// </summary>
		public void SetEntryTitle(string value) {
			GetCurrentEntry().SetTitle(value);
		}

		/// <exclude/>
		/// <summary>
		///    Gets the type name of the current entry.
		/// </summary>
		public string GetEntryTypeName() {
			return GetCurrentEntry().ContributorUri();
		}

		/// <exclude/>
		/// <summary>
		///    Sets the type name of the current entry.
		/// </summary>
		public void SetEntryTypeName(string value) {
			GetCurrentEntry().SetCategoryTerm(value);
		}

		/// <summary>
		///    Gets the updated value of the current entry.
		/// </summary>
		public string GetEntryUpdated() {
			return GetCurrentEntry().GetUpdated();
		}

		/// <exclude/>
		/// <summary>
		///    Gets the root of the current entry.
		/// </summary>
		public string GetEntryRoot() {
			return GetCurrentEntry().GetRoot();
		}

		/// <exclude/>
		/// <summary>
		///    Loads the current entry from XML.
		/// </summary>
		public void LoadEntryXml(string value) {
			GetCurrentEntry().LoadFromXml(value);
		}

		/// <exclude/>
		/// <summary>
		///    Gets the additional query string appended to each request.
		/// </summary>
		public string GetServiceRootUri() {
			return queryString;
		}

		/// <exclude/>
		/// <summary>
		///    Sets the additional query string appended to each request.
		/// </summary>
		public void SetQueryString(string value) {
			queryString = value;
		}

		/// <exclude/>
		/// <summary>
		///    Gets the $filter query option.
		/// </summary>
		public string GetFilter() {
			return filter;
		}

		/// <exclude/>
		/// <summary>
		///    Sets the $filter query option.
		/// </summary>
		public void SetFilter(string value) {
			filter = value;
		}

		/// <exclude/>
		/// <summary>
		///    Gets the $orderby query option.
		/// </summary>
		public string GetOrderBy() {
			return orderBy;
		}

		/// <exclude/>
		/// <summary>
		///    Sets the $orderby query option.
		/// </summary>
		public void SetOrderBy(string value) {
			orderBy = value;
		}

		/// <exclude/>
		/// <summary>
		///    Gets the $select query option.
		/// </summary>
		public string GetSelect() {
			return select;
		}

		/// <exclude/>
		/// <summary>
		///    Sets the $select query option.
		/// </summary>
		public void SetSelect(string value) {
			select = value;
		}

		/// <exclude/>
		/// <summary>
		///    Gets the $skip query option.
		/// </summary>
		public string GetSkip() {
			return skip;
		}

		/// <exclude/>
		/// <summary>
		///    Sets the $skip query option.
		/// </summary>
		public void SetSkip(string value) {
			skip = value;
		}

		/// <exclude/>
		/// <summary>
		///    Gets the $top query option.
		/// </summary>
		public string GetTop() {
			return top;
		}

		/// <exclude/>
		/// <summary>
		///    Sets the $top query option.
		/// </summary>
		public void SetTop(string value) {
			top = value;
		}

		/// <exclude/>
		/// <summary>
		///    Gets the resource path of the currently selected item.
		/// </summary>
		public string GetResourcePath() {
			return resourcePath;
		}

		/// <exclude/>
		/// <summary>
		///    Sets the resource path of the currently selected item.
		/// </summary>
		public void SetResourcePath(string value) {
			resourcePath = value;
		}

		/// <summary>
		///    Gets the configured OData version.
		/// </summary>
		public int GetODataVersion() {
			return configuredVersion;
		}

		/// <summary>
		///    Sets the OData version.
		/// </summary>
		public void SetODataVersion(int value) {
			configuredVersion = value;
			odataVersion = value;
		}

		/// <summary>
		///    Gets the current navigation property of the current entity type.
		/// </summary>
		public AssociationProperty GetNavigationProperty() {
			if (navigationPropertyIndex >= 0 && navigationPropertyIndex < GetNavigationPropertyCount()) {
				return (AssociationProperty)GetCurrentEntityType().ContributorUri().PeekItem(navigationPropertyIndex);
			}
			return null;
		}

		/// <summary>
		///    Gets the number of navigation properties of the current entity type.
		/// </summary>
		public int GetNavigationPropertyCount() {
			EntityTypeWithNavigation entityType = GetCurrentEntityType();
			if (entityType == null) {
				return 0;
			}
			return entityType.ContributorUri().GetCount();
		}

		/// <summary>
		///    Gets the index of the current navigation property.
		/// </summary>
		public int GetNavigationPropertyIndex() {
			return navigationPropertyIndex;
		}

		/// <summary>
		///    Sets the index of the current navigation property.
		/// </summary>
		public void SetNavigationPropertyIndex(int index) {
			if (index < 0 || index >= GetNavigationPropertyCount()) {
				throw new OpmlException(432, "Invalid index (out of bounds).");
			}
			SelectNavigationProperty(index);
		}

		private void SelectNavigationProperty(int index) {
			navigationPropertyIndex = index;
		}

		/// <summary>
		///    Gets the current entity set.
		/// </summary>
		public EntitySetInfo GetEntitySet() {
			if (entitySetIndex >= 0 && entitySetIndex < GetEntitySetCount()) {
				return (EntitySetInfo)entitySets.PeekItem(entitySetIndex);
			}
			return null;
		}

		private EntityTypeWithNavigation GetCurrentEntityType() {
			EntitySetInfo entitySet = GetEntitySet();
			if (entitySet == null) {
				return null;
			}
			// The entity type is looked up by qualified name on every call. A set whose type is
			// missing throws 903 here, and also from count getters such as GetPropertyCount.
			int index = FindSchemaIndex(entityTypes, entitySet.GetEntityType(), true);
			if (index < 0) {
				throw new OpmlException(903, MessageFormatter.FormatMessage<string, string, string>("Cannot find entity type: ", entitySet.GetEntityType(), ".", '\u0088', 164));
			}
			return (EntityTypeWithNavigation)entityTypes.PeekItem(index);
		}

		/// <summary>
		///    Gets the number of entity sets in the schema.
		/// </summary>
		public int GetEntitySetCount() {
			return entitySets.GetCount();
		}

		/// <summary>
		///    Gets the index of the current entity set.
		/// </summary>
		public int GetEntitySetIndex() {
			return entitySetIndex;
		}

		/// <summary>
		///    Sets the index of the current entity set.
		/// </summary>
		public void SetEntitySetIndex(int index) {
			if (index < 0 || index >= GetEntitySetCount()) {
				throw new OpmlException(432, "Invalid index (out of bounds).");
			}
			SelectEntitySetAt(index);
		}

		private void SelectEntitySetAt(int index) {
			entitySetIndex = index;
			SelectPropertyAt(0);
			EntityTypeWithNavigation entityType = GetCurrentEntityType();
			if (entityType != null) {
				for (int i = 0; i < entityType.GetLongDescription().GetCount(); i++) {
					EdmProperty property = (EdmProperty)GetCurrentEntityType().GetLongDescription().PeekItem(i);
					FireProperty(property.GetName(), property.GetTypeName(), property.GetPassword());
				}
			}
			SelectNavigationProperty(0);
		}

		/// <summary>
		///    Gets the key names of the current entity type.
		/// </summary>
		public string[] GetKeyNames() {
			EntityTypeWithNavigation entityType = GetCurrentEntityType();
			if (entityType == null) {
				return null;
			}
			return entityType.GetKeys();
		}

		/// <summary>
		///    Gets the current property of the current entity type.
		/// </summary>
		public EdmProperty GetProperty() {
			if (propertyIndex >= 0 && propertyIndex < GetPropertyCount()) {
				return (EdmProperty)GetCurrentEntityType().GetLongDescription().PeekItem(propertyIndex);
			}
			return null;
		}

		/// <summary>
		///    Gets the number of properties of the current entity type.
		/// </summary>
		public int GetPropertyCount() {
			EntityTypeWithNavigation entityType = GetCurrentEntityType();
			if (entityType == null) {
				return 0;
			}
			return entityType.GetLongDescription().GetCount();
		}

		/// <summary>
		///    Gets the index of the current property that is going to be used to generate resource path.
		/// </summary>
		public int GetPropertyIndex() {
			return propertyIndex;
		}

		/// <summary>
		///    Sets the index of the current property that is going to be used to generate resource path.
		/// </summary>
		public void SetPropertyIndex(int index) {
			if (index < 0 || index >= GetPropertyCount()) {
				throw new OpmlException(432, "Invalid index (out of bounds).");
			}
			SelectPropertyAt(index);
		}

		private void SelectPropertyAt(int index) {
			if (index >= 0 && index < GetPropertyCount()) {
				propertyIndex = index;
				// complexTypeIndex becomes -1 when the property's type is not a complex type, and
				// GetCurrentComplexType then returns null.
				complexTypeIndex = FindSchemaIndex(complexTypes, GetProperty().GetTypeName(), true);
				SelectComplexProperty(0);
			} else {
				propertyIndex = 0;
			}
		}

		/// <exclude/>
		/// <summary>
		///    Gets the current complex type.
		/// </summary>
		public EntityType GetCurrentComplexType() {
			if (complexTypeIndex >= 0 && complexTypeIndex < complexTypes.GetCount()) {
				return (EntityType)complexTypes.PeekItem(complexTypeIndex);
			}
			return null;
		}

		/// <summary>
		///    Gets current complex type property schema if exist.
		/// </summary>
		public EdmProperty GetCurrentProperty() {
			EntityType complexType = GetCurrentComplexType();
			if (complexType == null) {
				return null;
			}
			if (complexPropertyIndex >= 0 && complexPropertyIndex < complexType.GetLongDescription().GetCount()) {
				return (EdmProperty)complexType.GetLongDescription().PeekItem(complexPropertyIndex);
			}
			return null;
		}

		/// <summary>
		///    Gets count of current complex properties.
		/// </summary>
		public int GetComplexPropertyCount() {
			EntityType complexType = GetCurrentComplexType();
			if (complexType == null) {
				return 0;
			}
			return complexType.GetLongDescription().GetCount();
		}

		/// <summary>
		///    Gets current complex property that is going to be used to generate resource path.
		/// </summary>
		public int GetComplexPropertyIndex() {
			return complexPropertyIndex;
		}

		/// <summary>
		///    Sets current complex property that is going to be used to generate resource path.
		/// </summary>
		public void SetComplexPropertyIndex(int index) {
			if (index < 0 || index >= GetComplexPropertyCount()) {
				throw new OpmlException(432, "Invalid index (out of bounds).");
			}
			SelectComplexProperty(index);
		}

		private void SelectComplexProperty(int index) {
			complexPropertyIndex = index;
		}

		/// <summary>
		///    Gets the service root URI.
		/// </summary>
		public string GetCurrentResourceName() {
			return serviceRoot;
		}

		/// <summary>
		///    Sets the service root URI.
		/// </summary>
		public void SetServiceRoot(string value) {
			serviceRoot = value;
		}

		/// <exclude/>
		/// <summary>
		///    Gets the name and email format.
		/// </summary>
		private int GetNameAndEmailFormat() {
			return nameAndEmailFormat;
		}

		/// <exclude/>
		/// <summary>
		///    Sets the name and email format.
		/// </summary>
		private void SetNameAndEmailFormat(int value) {
			if (value < 0 || value > 2) {
				throw new OpmlException(905, "NameAndEmailFormat must be between 0 and 2.");
			}
			nameAndEmailFormat = value;
		}

		/// <summary>
		/// Clears the schema, the entries and both parsers, restores the defaults, and sets the
		/// version back to automatic detection (3).
		/// </summary>
		private void ResetDefaults() {
			TableInfoCollection.ClearList<System.Collections.ArrayList>(entitySets, 908, 939);
			TableInfoCollection.ClearList<System.Collections.ArrayList>(entityTypes, 36, 3);
			TableInfoCollection.ClearList<System.Collections.ArrayList>(complexTypes, 218, 253);
			entitySetIndex = 0;
			propertyIndex = 0;
			complexPropertyIndex = 0;
			navigationPropertyIndex = 0;
			complexTypeIndex = 0;
			extraHeaders = "";
			dataCache = new AtomFeed();
			emptyEntry = new ODataEntry();
			entryIndex = 0;
			TableInfoCollection.ClearList<System.Collections.ArrayList>(entries, 498, 469);
			xmlParser.ResetDocument();
			jsonReader.IsAbsoluteTimeout();
			entityCount = 0;
			encodeResourcePath = true;
			SetODataVersion(3);
			a();
		}

		private string CombinePath(string root, string path, bool encode) {
			if (IsNullOrEmpty(path)) {
				return root;
			}
			if (IsNullOrEmpty(root)) {
				return path;
			}
			if (encode) {
				path = z(path, false);
			}
			return MessageFormatter.FormatMessage<string, string, string>(root, Asn1Codec.AuthenticatedAesStream.CheckSuffix<string, string>(root, "/", 131, 188) ? "" : "/", path, '?', 19);
		}

		private string AppendQuery(string url, string query) {
			if (IsNullOrEmpty(query)) {
				return url;
			}
			return MessageFormatter.FormatMessage<string, string, string>(url, StringIndexer.N<string, string>(url, "?", 223, 175) < 0 ? "?" : "&", query, 'Ƴ', 415);
		}

		private void SendRequest(int method, string url, string body) {
			if (IsNullOrEmpty(body)) {
				SendRequestBytes(method, url, SessionBase.EmptyBytes);
			} else {
				SendRequestBytes(method, url, ((SessionBase)this).Settings.h(body));
			}
		}

		private void SendRequestBytes(int method, string url, byte[] body) {
			OpmlException error = null;
			ic(1);
			hR(url);
			hd(body);
			// Extra headers are appended after whatever headers the caller has already staged, so
			// headers added earlier in the same call are kept.
			if (ValueHelper.MeasureStringLength<string>(GetQueryFilter(), 599, 578) > 0) {
				iA(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(QP(), GetQueryFilter(), 812, '̕'));
			}
			try {
				hU(method);
			} catch (OpmlException ex) {
				error = ex;
			}
			// Clears the per-request headers set above so that If-Match, version headers and extra
			// headers never leak into the next request.
			iA("");
			byte[] response = Qo();
			string text;
			// The response bytes are read only after the request has been attempted, even if it
			// failed, because the failure branch below needs the body text to build its message.
			if (ByteBuilder.StartsWith(response, Utf8Preamble)) {
				text = ((SessionBase)this).Settings.DecodeBytes(response, Utf8Preamble.Length, response.Length - Utf8Preamble.Length);
			} else {
				text = ((SessionBase)this).Settings.x(response);
			}
			if (error != null) {
				// The raw transport error is rethrown when the body is empty, or when it carries
				// code 151 with a status starting with "4". In every other failure the response
				// text becomes the message of a 902 error, so the server's own error body reaches
				// the caller.
				if (IsNullOrEmpty(text) || (error.GetCode() == 151 && MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(hK(Qf()), "4", 375, 351))) {
					throw error;
				}
				throw new OpmlException(902, text);
			}
			if (!IsNullOrEmpty(text)) {
				// The JSON parser is chosen only when the reply's content type is exactly
				// "application/json". Anything else, including Atom and metadata documents, goes
				// to the XML parser.
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(fa(), "application/json", 524, 625)) {
					TextAccumulator contentType = HeaderCollection.FindHeader(Qi(), "Content-Type") as TextAccumulator;
					ParseJson(text, contentType.GetValue());
				} else {
					ParseXml(text);
				}
			}
		}

		private void ParseJson(string json, string contentType) {
			jsonReader.IsAbsoluteTimeout();
			jsonReader.SetSynchronizeEvents(true);
			jsonReader.SetBuildTree(true);
			jsonReader.AppendText(json);
			jsonReader.ValidatePath("/");
			int metadataLevel = ODataEntry.ParseMetadataLevel(contentType);
			if (jsonReader.TryMoveTo("/json/@odata.context")) {
				string context = jsonReader.GetNodeValueText();
				if (jsonReader.TryMoveTo("/json/value")) {
					// Only a value node at position 1 is treated as a collection. Each top-level
					// child of /json is then walked, so a nextLink that appears after the value
					// array is still picked up.
					if (jsonReader.GetNodeIndex() == 1) {
						TableInfoCollection.ClearList<System.Collections.ArrayList>(entries, 735, 760);
						int index = 1;
						while (jsonReader.TryMoveTo(MessageFormatter2.r<object, object, object>("/json/[", index++, "]", 'ſ', 'Ŷ'))) {
							string name = jsonReader.GetCurrentNodeText();
							if (EqualsIgnoreCase("value", name)) {
								int position = 1;
								string path = "[1]";
								while (jsonReader.TryMoveTo(path)) {
									// Entry paths are 1-based ("/json/value/[1]/",
									// "/json/value/[2]/" and so on), built from the list count
									// before each add. FindEntryByPath depends on this exact
									// prefix.
									ODataEntry entry = new ODataEntry(jsonReader.CurrentNode, position, jsonReader.GetCurrentNodeRaw(), MessageFormatter2.r<object, object, object>("/json/value/[", entries.GetCount() + 1, "]/", 'ǋ', 'ǂ'), metadataLevel, context, resourcePath);
									EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(entries, entry, 495, 'ǹ');
									ReportEntry(entry);
									// After the first element the reader is positioned inside the
									// array, so the next sibling is reached through a relative
									// path: "../[2]", "../[3]" and so on.
									path = MessageFormatter2.r<object, object, object>("../[", ++position, "]", 'έ', 'Τ');
								}
							} else if (EqualsIgnoreCase("@odata.nextLink", name)) {
								string nextLink = jsonReader.GetNodeValueText();
								// The skip token is everything after "$skiptoken=" up to the end
								// of the link. For "...?$skiptoken=42&x=1" that gives "42&x=1",
								// because the slice is not cut at the next '&'.
								int start = StringIndexer.N<string, string>(nextLink, "$skiptoken=", 130, 242);
								if (start >= 0) {
									start += ValueHelper.MeasureStringLength<string>("$skiptoken=", 845, 856);
									skipToken = BufferHelper.o(nextLink, start, ValueHelper.MeasureStringLength<string>(nextLink, 318, 299));
								}
							}
						}
					}
					// Runs even when no entries were parsed. SelectEntry(0) then sets resourcePath
					// from emptyEntry, because GetCurrentEntry falls back to it when the list is
					// empty.
					SelectEntry(0);
				} else {
					// A context without a value array is a single-entity reply. The list is
					// replaced by that one entry, and its @odata.etag is kept for later If-Match
					// headers.
					TableInfoCollection.ClearList<System.Collections.ArrayList>(entries, 624, 599);
					jsonReader.ValidatePath("/json");
					ODataEntry entry = new ODataEntry(jsonReader.ContainerNode, 1, jsonReader.GetCurrentNodeRaw(), "/json/", metadataLevel, context, resourcePath);
					if (jsonReader.TryMoveTo("/json/@odata.etag")) {
						string etag = jsonReader.GetNodeValueText();
						if (!IsNullOrEmpty(etag)) {
							entry.GetTypeCode(etag);
						}
					}
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(entries, entry, 884, '͢');
					ReportEntry(entry);
					SelectEntry(0);
				}
			} else if (jsonReader.TryMoveTo("/json/error")) {
				string message = "";
				if (jsonReader.TryMoveTo("/json/error/code")) {
					message = MessageFormatter.FormatMessage<string, string, string>(message, "Code: ", jsonReader.GetNodeValueText(), 'ư', 412);
				}
				if (jsonReader.TryMoveTo("/json/error/message") && !IsNullOrEmpty(jsonReader.GetNodeValueText())) {
					if (!IsNullOrEmpty(message)) {
						message = string.Concat(message, ", ");
					}
					message = string.Concat(message, "Message: ", jsonReader.GetNodeValueText());
				}
				// Thrown even when both code and message are absent, in which case the 902 error
				// carries an empty message.
				throw new OpmlException(902, message);
			}
		}

		private void ParseXml(string xml) {
			xmlParser.ResetDocument();
			xmlParser.SetDocumentFlag(false);
			xmlParser.SetBuildDomFlag(true);
			xmlParser.ParseElement(xml, true);
			xmlParser.CheckXPath("/");
			string rootName = xmlParser.GetNodeKey();
			XPathNode root = XPathNode.FromParsed(xmlParser.rootNode, null);
			// The root name is compared without regard to case. edmx loads the schema, feed
			// replaces the entry list, entry replaces it with a single entry, and error throws.
			// Any other root is ignored and leaves the current state untouched.
			if (EqualsIgnoreCase(rootName, "edmx")) {
				LoadSchema();
			} else if (EqualsIgnoreCase(rootName, "feed")) {
				TableInfoCollection.ClearList<System.Collections.ArrayList>(entries, 384, 423);
				xmlParser.CheckXPath("/feed");
				dataCache.SetRoot(root);
				XPathNode node = root.GetFirstChild();
				int position = 0;
				while (node != null) {
					if (EqualsIgnoreCase("entry", node.GetFullName())) {
						// XML entry paths are 1-based, as in "/feed/entry[1]", while the position
						// argument counts every child node of the feed, not just entries.
						ODataEntry entry = new ODataEntry(node, root, position, "", MessageFormatter2.r<object, object, object>("/feed/entry[", entries.GetCount() + 1, "]", '!', '('));
						EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(entries, entry, 951, 'Ρ');
						ReportEntry(entry);
					} else if (EqualsIgnoreCase("link", node.GetFullName()) && node.HasAttribute("rel", "next")) {
						for (int i = 0; i < node.attributes.GetCount(); i++) {
							NamedValue attribute = (NamedValue)node.attributes.PeekItem(i);
							if (EqualsIgnoreCase(attribute.GetName(), "href")) {
								string href = attribute.GetValue();
								int start = StringIndexer.N<string, string>(href, "$skiptoken=", 143, 255);
								if (start >= 0) {
									start += ValueHelper.MeasureStringLength<string>("$skiptoken=", 712, 733);
									skipToken = BufferHelper.o(href, start, ValueHelper.MeasureStringLength<string>(href, 150, 131));
								}
								break;
							}
						}
					} else if (EqualsIgnoreCase("count", node.GetFullName())) {
						try {
							// A count value that cannot be parsed leaves entityCount at 0 rather
							// than failing the whole feed.
							entityCount = int.Parse(xmlParser.GetNodeContent());
						} catch (System.Exception) {
							entityCount = 0;
						}
					}
					position++;
					node = node.GetNextSibling();
				}
				SelectEntry(0);
			} else if (EqualsIgnoreCase(rootName, "entry")) {
				TableInfoCollection.ClearList<System.Collections.ArrayList>(entries, 37, 2);
				xmlParser.CheckXPath("/entry");
				ODataEntry entry = new ODataEntry(root, root, 0, "", "/entry");
				// An etag attribute on the entry element takes precedence. The response's ETag
				// header is used only as a fallback.
				string etag = xmlParser.FindAttribute("etag");
				if (IsNullOrEmpty(etag)) {
					etag = FindETagHeader();
				}
				if (!IsNullOrEmpty(etag)) {
					entry.GetTypeCode(etag);
				}
				EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(entries, entry, 831, '̩');
				ReportEntry(entry);
				SelectEntry(0);
			} else if (EqualsIgnoreCase(rootName, "error")) {
				string message = "";
				if (xmlParser.HasXPathNode("/error/code") && !IsNullOrEmpty(xmlParser.GetNodeContent())) {
					message = MessageFormatter.FormatMessage<string, string, string>(message, "Code: ", xmlParser.GetNodeContent(), 'ʃ', 687);
				}
				if (xmlParser.HasXPathNode("/error/message") && !IsNullOrEmpty(xmlParser.GetNodeContent())) {
					if (!IsNullOrEmpty(message)) {
						message = string.Concat(message, ", ");
					}
					message = string.Concat(message, "Message: ", xmlParser.GetNodeContent());
				}
				throw new OpmlException(902, message);
			}
		}

		private string FindETagHeader() {
			for (int i = 0; i < Qi().GetCount(); i++) {
				TextAccumulator header = (TextAccumulator)Qi().GetItem(i);
				if (EqualsIgnoreCase(header.GetName(), "etag")) {
					return header.GetValue();
				}
			}
			return "";
		}

		private static int GetSchemaVersion(string namespaceUri, string version) {
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(namespaceUri, "http://docs.oasis-open.org/odata/ns/edmx", 560, 589) && MelmeTro.unauth_rst.StringsEqual<string, string>(version, "4.0", 352, SessionBase.ReadErrorCode)) {
				return 2;
			}
			return 1;
		}

		private void LoadSchema() {
			TableInfoCollection.ClearList<System.Collections.ArrayList>(entitySets, 978, 1013);
			TableInfoCollection.ClearList<System.Collections.ArrayList>(entityTypes, 567, 528);
			TableInfoCollection.ClearList<System.Collections.ArrayList>(complexTypes, 622, 585);
			EntryList associations = new EntryList();
			complexPropertyIndex = 0;
			navigationPropertyIndex = 0;
			complexTypeIndex = 0;
			propertyIndex = 0;
			entitySetIndex = 0;
			xmlParser.CheckXPath("/Edmx");
			// GetSchemaVersion returns 2 only for the v4 edmx namespace together with Version
			// "4.0", and 1 otherwise. Association resolution below runs only for the older form.
			int version = GetSchemaVersion(xmlParser.GetNodeData(), xmlParser.FindAttribute("Version"));
			xmlParser.CheckXPath("/Edmx/DataServices");
			// Schema elements and their children are addressed by 1-based XPath indexes. The outer
			// loop stops at the first index that does not match.
			for (int schema = 1; xmlParser.SelectNode(MessageFormatter2.r<object, object, object>("/Edmx/DataServices/Schema[", schema, "]", 'Ɍ', 'Ʌ')); schema++) {
				string schemaNamespace = xmlParser.FindAttribute("Namespace");
				int childCount = xmlParser.GetNodeCount();
				for (int child = 1; child <= childCount; child++) {
					string childPath = ColumnLookup.a(new object[] { "/Edmx/DataServices/Schema[", schema, "]/[", child, "]" }, 'Ș', 529);
					// CheckXPath moves the parser's current node to this child. Each constructor
					// below reads its data from that position, so the move must come before the
					// type check.
					xmlParser.CheckXPath(childPath);
					if (EqualsIgnoreCase(xmlParser.GetNodeKey(), "EntityContainer")) {
						for (int set = 1; xmlParser.SelectNode(ColumnLookup.a(new object[] { childPath, "/EntitySet[", set, "]" }, 'ǃ', 458)); set++) {
							EntitySetInfo entitySet = new EntitySetInfo(schemaNamespace, xmlParser, version);
							SetEntityMetadata(entitySet.GetName());
							EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(entitySets, entitySet, 320, 'Ŗ');
						}
					} else if (EqualsIgnoreCase(xmlParser.GetNodeKey(), "EntityType")) {
						EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(entityTypes, new EntityTypeWithNavigation(schemaNamespace, xmlParser, version), 2, '\u0014');
					} else if (EqualsIgnoreCase(xmlParser.GetNodeKey(), "ComplexType")) {
						EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(complexTypes, new EntityType(schemaNamespace, xmlParser, version), 284, 'Ċ');
					} else if (version < 2 && EqualsIgnoreCase(xmlParser.GetNodeKey(), "Association")) {
						EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(associations, new AssociationType(schemaNamespace, xmlParser), 525, 'ț');
					}
				}
			}
			// Before v4, a navigation property names only a relationship and its roles. The end
			// details and multiplicities are copied here from the matching Association, which must
			// therefore be fully loaded first.
			if (version < 2) {
				for (int typeIndex = 0; typeIndex < entityTypes.GetCount(); typeIndex++) {
					EntityTypeWithNavigation entityType = (EntityTypeWithNavigation)entityTypes.PeekItem(typeIndex);
					for (int navigationIndex = 0; navigationIndex < entityType.ContributorUri().GetCount(); navigationIndex++) {
						AssociationProperty navigation = (AssociationProperty)entityType.ContributorUri().PeekItem(navigationIndex);
						int associationIndex = FindSchemaIndex(associations, navigation.GetRelationship(), true);
						if (associationIndex < 0) {
							throw new OpmlException(903, MessageFormatter.FormatMessage<string, string, string>("Cannot find relationship: ", navigation.GetRelationship(), ".", '̥', 777));
						}
						AssociationType association = (AssociationType)associations.PeekItem(associationIndex);
						navigation.SetLongDescription(association.GetLongDescription());
						navigation.SetSummary(association.GetSummary());
						AssociationEnd fromEnd = association.SetName(navigation.GetPassword());
						if (fromEnd == null) {
							throw new OpmlException(903, MessageFormatter.FormatMessage<string, string, string>("Cannot find from role: ", navigation.GetPassword(), ".", '\u001F', 51));
						}
						navigation.SetNameValue(fromEnd.GetLongDescription());
						navigation.SetRoleName(fromEnd.GetTypeName());
						navigation.SetFromMultiplicity(fromEnd.GetAnnotation());
						navigation.SetTypeValue(fromEnd.GetSummary());
						// A delete action of 0 means none is set on that end. The to-end is
						// applied second, so when both ends carry one, the to-end's action wins.
						if (fromEnd.GetDeleteAction() != 0) {
							navigation.SetOnDeleteAction(fromEnd.GetDeleteAction());
						}
						AssociationEnd toEnd = association.SetName(navigation.GetToRole());
						if (toEnd == null) {
							throw new OpmlException(903, MessageFormatter.FormatMessage<string, string, string>("Cannot find to role: ", navigation.GetToRole(), ".", '¦', 138));
						}
						navigation.SetFromRoleName(toEnd.GetLongDescription());
						navigation.SetToRoleName(toEnd.GetTypeName());
						navigation.SetToMultiplicity(toEnd.GetAnnotation());
						navigation.SetReferenceName(toEnd.GetSummary());
						if (toEnd.GetDeleteAction() != 0) {
							navigation.SetOnDeleteAction(toEnd.GetDeleteAction());
						}
					}
				}
			}
			// Selecting set 0 fires a property event for each property of its entity type. This
			// throws error 432 when the metadata defines no entity sets at all.
			SetEntitySetIndex(0);
		}

		private int FindSchemaIndex(EntryList items, string name, bool qualified) {
			if (IsNullOrEmpty(name)) {
				return -1;
			}
			for (int i = 0; i < items.GetCount(); i++) {
				SchemaElement item = (SchemaElement)items.PeekItem(i);
				// In qualified mode the candidate is compared as "Namespace.Name", for example
				// "NorthwindModel.Customer". In unqualified mode only the bare name is compared.
				// The comparison ignores case, and an empty name never matches.
				if (EqualsIgnoreCase(name, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(qualified ? MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(item.GetAnnotation(), ".", 944, 'Ή') : "", item.GetName(), 963, 'Ϻ'))) {
					return i;
				}
			}
			return -1;
		}

		private ODataEntry FindEntryByPath(string path) {
			if (IsNullOrEmpty(path)) {
				return null;
			}
			path = MelmeTro.includes.infoModal_rst.GetPathPart<string>(path, 874, 861);
			bool isJson = false;
			int start = StringIndexer.N<string, string>(path, "entry[", 5, 117);
			if (start < 0) {
				start = StringIndexer.N<string, string>(path, "/json/value/[", 94, 46);
				isJson = true;
			} else {
				isJson = false;
			}
			if (start >= 0) {
				int end = StringIndexer.N<string, string>(path, "]/", 708, 692);
				if (end != -1) {
					string indexText;
					if (isJson) {
						// 13 is the length of "/json/value/[" and 6 is the length of "entry[".
						// Both offsets skip the prefix to reach the index digits.
						indexText = BufferHelper.o(path, start + 13, end);
					} else {
						indexText = BufferHelper.o(path, start + 6, end);
					}
					int index = 0;
					try {
						index = IntParser.A<string>(indexText, '·', 952);
					} catch (System.Exception) {
						return null;
					}
					// The JSON index is used as a direct list position, but the XML index is
					// 1-based. For example, "/feed/entry[2]/..." maps to item 1.
					if (isJson && index >= 0 && index < GetEntryCount()) {
						return (ODataEntry)entries.PeekItem(index);
					}
					if (!isJson && index > 0 && index <= GetEntryCount()) {
						return (ODataEntry)entries.PeekItem(index - 1);
					}
					return null;
				}
			} else {
				if (StringIndexer.N<string, string>(path, "entry/", 894, 782) >= 0 || StringIndexer.N<string, string>(path, "json/", 657, 737) >= 0) {
					if (GetEntryCount() > 0) {
						return (ODataEntry)entries.PeekItem(0);
					}
					return emptyEntry;
				}
				// A path that has no entry or json marker and does not start with '/' is taken as
				// relative to the current entry.
				if (path[0] != '/') {
					return GetCurrentEntry();
				}
			}
			return null;
		}

		private string GetRelativePath(string path, ODataEntry entry) {
			if (IsNullOrEmpty(path)) {
				return "";
			}
			// For the entry type flagged here, the entry or json prefix is stripped, and the
			// remainder is the path inside the entry. For example, "/feed/entry[1]/title" gives
			// "title".
			if (entry != null && entry.GetCategoryScheme()) {
				int start = StringIndexer.N<string, string>(path, "entry[", 988, 940);
				if (start >= 0) {
					return BufferHelper.Substring2(path, XmlNamespaceDeclaration.E<string, string>(path, "]/", start, 741, 669) + 2);
				}
				if (StringIndexer.N<string, string>(path, "entry/", 160, 208) >= 0) {
					return BufferHelper.Substring2(path, 6);
				}
				if (StringIndexer.N<string, string>(path, "json/value/[", 203, 187) >= 0) {
					start = XmlNamespaceDeclaration.E<string, string>(path, "]/", 12, 944, 968);
					if (start >= 0) {
						return BufferHelper.Substring2(path, start + 2);
					}
					return "";
				}
				if (StringIndexer.N<string, string>(path, "json/", 535, 615) >= 0) {
					return BufferHelper.Substring2(path, 5);
				}
				return path;
			}
			// When the path contains "content/properties/", the cut starts there, so the returned
			// path keeps the content segment.
			int propertiesStart = StringIndexer.N<string, string>(path, "properties/", 284, 364);
			if (propertiesStart >= 0) {
				if (StringIndexer.N<string, string>(path, "content/properties/", 597, 549) >= 0) {
					propertiesStart = StringIndexer.N<string, string>(path, "content/properties/", 1004, 924);
				}
				return BufferHelper.Substring2(path, propertiesStart);
			}
			string prefix = null;
			if (entry != null && entry.GetProperties().GetCount() != 0) {
				EdmTypeInfo firstProperty = (EdmTypeInfo)entry.GetProperties().PeekItem(0);
				prefix = firstProperty.GetFacetValue();
			}
			// A bare property name is prefixed with the "…properties/" part of the first
			// property's path and then resolved again. The 11 is the length of "properties/". The
			// prefixed path contains "properties/", so the recursion ends after one step.
			if (prefix != null) {
				int index = prefix.IndexOf("properties/");
				path = string.Concat(BufferHelper.o(prefix, 0, index + 11), path);
				return GetRelativePath(path, entry);
			}
			return "";
		}

		/// <summary>
		/// Called for each OData-Version or DataServiceVersion response header. It switches the
		/// working version without touching configuredVersion, so GetODataVersion still reports
		/// what the caller set.
		/// </summary>
		private void UpdateVersion(string version) {
			if (BufferHelper.IsNullOrEmpty(version)) {
				return;
			}
			int newVersion = odataVersion;
			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(version, "4.0", 755, 731)) {
				newVersion = 2;
			} else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(version, "3.0", 987, 1011)) {
				newVersion = 1;
			} else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(version, "2.0", 408, 432)) {
				// 1.0 and 2.0 servers are both handled with the v2 headers.
				newVersion = 0;
			} else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(version, "1.0", 460, 484)) {
				newVersion = 0;
			} else if (BufferHelper.EqualsOrdinal(version, "auto")) {
				newVersion = 3;
			}
			if (newVersion != odataVersion) {
				ReportTriple(1, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Changing OData Version to ", version, 991, 'Ϧ'), "Info");
				odataVersion = newVersion;
			}
		}

		private void SetAcceptHeader() {
			// Atom is requested for v2 and v3 or when the Atom format is forced. Automatic
			// detection (3) with JSON asks for verbose JSON.
			if (odataVersion < 2 || requestFormat == 1) {
				@in("application/atom+xml,application/atomsvc+xml,application/xml");
			} else if (odataVersion == 2 && requestFormat == 0) {
				@in("application/json;odata.metadata=full");
			} else if (requestFormat == 0) {
				@in("application/json;odata=verbose");
			}
		}

		private void AddVersionHeaders() {
			switch (odataVersion) {
			case 2:
				AddHeader("OData-MaxVersion", "4.0");
				break;
			case 1:
				AddHeader("MinDataServiceVersion", "3.0");
				AddHeader("MaxDataServiceVersion", "3.0");
				break;
			case 0:
				AddHeader("MinDataServiceVersion", "2.0");
				AddHeader("MaxDataServiceVersion", "2.0");
				break;
			default:
				AddHeader("OData-MaxVersion", "4.0");
				AddHeader("MaxDataServiceVersion", "3.0");
				break;
			}
		}

		private void AddHeader(string name, string value) {
			// A header the caller already supplied, in staged or extra headers, is never
			// overridden.
			if (!HasHeader(name)) {
				iA(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { name, ": ", value, "\r\n", QP() }, 346, 327));
			}
		}

		private bool UseJson() {
			return odataVersion == 2 && requestFormat == 0;
		}

		/// <summary>
		///    Posts an entity based on the values of the data cache.
		/// </summary>
		public void SendGetRequest() {
			// With automatic version detection, metadata is fetched first. Its response headers
			// then switch odataVersion before the body format is chosen.
			if (odataVersion == 3) {
				LoadMetadata();
			}
			ODataEntry entry = GetCurrentEntry();
			string url = serviceRoot;
			url = CombinePath(url, resourcePath, GetEncodeResourcePath());
			url = AppendQuery(url, queryString);
			SetAcceptHeader();
			AddVersionHeaders();
			if (UseJson()) {
				hs("application/json");
				// Method 2 is the POST code used by SendCustomRequest. The entry is serialized as
				// JSON only for v4 with JSON format, and as an Atom entry otherwise.
				SendRequestBytes(2, url, entry.SerializeProperties());
			} else {
				hs("application/atom+xml");
				SendRequestBytes(2, url, entry.WriteEntry(XPathNode.ToNamespaces(xmlParser.GetNamespaceList()), false, odataVersion));
			}
		}

		/// <summary>
		///    Makes a request to the remote OData endpoint with the given method, URL and body.
		/// </summary>
		public void SendCustomRequest(string method, string url, string body) {
			if (IsNullOrEmpty(method)) {
				method = "GET";
			}
			method = MelmeTro.unauth_rst.NormalizeName<string>(method, 625, 551);
			int action = 1;
			if (EqualsIgnoreCase(method, "GET")) {
				action = 1;
			} else if (EqualsIgnoreCase(method, "DELETE")) {
				action = 6;
			} else if (EqualsIgnoreCase(method, "HEAD")) {
				action = 3;
			} else if (EqualsIgnoreCase(method, "POST")) {
				action = 2;
			} else if (EqualsIgnoreCase(method, "PUT")) {
				action = 5;
			} else if (EqualsIgnoreCase(method, "MERGE")) {
				// MERGE is sent as a custom verb over the PUT action code.
				@is(method);
				action = 5;
			} else {
				@is(method);
			}
			SendRequest(action, url, body);
		}

		/// <summary>
		///    Deletes an entity.
		/// </summary>
		public void SendDeleteRequest() {
			if (!IsNullOrEmpty(GetETag()) && !HasHeader("If-Match")) {
				iA(ParameterHandlerBase.ConcatStrings<string, string, string, string>("If-Match:", GetETag(), "\r\n", QP(), 'Ȍ', 549));
			}
			string url = serviceRoot;
			url = CombinePath(url, resourcePath, GetEncodeResourcePath());
			url = AppendQuery(url, queryString);
			SendRequest(6, url, "");
			// The entry is dropped locally only after the request returns without error. If the
			// last entry was removed, the index moves back one. When the list becomes empty, -1
			// clears the records.
			entries.RemoveAtIndex(entryIndex);
			if (entryIndex >= entries.GetCount()) {
				SetEntryIndex(entries.GetCount() - 1);
			}
		}

		private bool HasHeader(string name) {
			string headers = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(QP(), extraHeaders, 883, '͊');
			if (IsNullOrEmpty(headers)) {
				return false;
			}
			headers = MelmeTro.includes.infoModal_rst.GetPathPart<string>(headers, 371, 324);
			// Header names are matched as substrings of the combined header text after both pass
			// through GetPathPart.
			return headers.IndexOf(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 314, 269)) >= 0;
		}

		/// <summary>
		///    Gets the value of an QueryResult attribute using XPath.
		///    It can be used in conjunction with Query to navigate to a requested resource and then read any
		///    value from that request.
		/// </summary>
		public string GetXPathValue(string xpath) {
			ODataEntry entry = FindEntryByPath(xpath);
			string relativePath = GetRelativePath(xpath, entry);
			if (entry == null || IsNullOrEmpty(relativePath)) {
				throw new OpmlException(207, "Invalid xPath, please check if xPath is correct.");
			}
			return entry.SetAuthorUri(relativePath);
		}

		/// <summary>
		///    Sets a value of a QueryResult attribute using XPath.
		///    It can be used in conjunction with Query to navigate to a requested resource and then change any
		///    value from that request.
		/// </summary>
		public void SetXPathValue(string xpath, string value) {
			ODataEntry entry = FindEntryByPath(xpath);
			string relativePath = GetRelativePath(xpath, entry);
			if (entry == null || IsNullOrEmpty(relativePath)) {
				throw new OpmlException(207, "Invalid xPath, please check if xPath is correct.");
			}
			entry.SetPath(relativePath, value);
		}

		/// <summary>
		///    Reads the schema of the connected OData Source or specified path.
		/// </summary>
		public void LoadMetadata() {
			if (IsNullOrEmpty(serviceRoot)) {
				throw new OpmlException(901, "The ServiceRootURI must be set before get schema.");
			}
			string url = serviceRoot;
			// A root that already contains "$metadata" is used as it is.
			if (StringIndexer.N<string, string>(url, "$metadata", 359, 279) < 0) {
				url = CombinePath(url, "$metadata", false);
			}
			SendRequest(1, url, "");
		}

		/// <summary>
		///    Reads entities using the resource path and the configured query options.
		/// </summary>
		public void SendActionRequest() {
			if (IsNullOrEmpty(serviceRoot)) {
				throw new OpmlException(901, "The ServiceRootURI must be set before do action.");
			}
			string url = serviceRoot;
			url = CombinePath(url, resourcePath, GetEncodeResourcePath());
			url = AppendQuery(url, queryString);
			if (!IsNullOrEmpty(filter)) {
				// Query options are added in a fixed order after the caller's query string.
				// AppendQuery chooses '?' or '&' depending on whether the URL already has a query.
				url = AppendQuery(url, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("$filter=", z(filter, true), 874, '͓'));
			}
			if (!IsNullOrEmpty(orderBy)) {
				url = AppendQuery(url, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("$orderby=", z(orderBy, true), 641, 'ʸ'));
			}
			if (!IsNullOrEmpty(select)) {
				url = AppendQuery(url, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("$select=", z(select, true), 8, '1'));
			}
			if (!IsNullOrEmpty(skip)) {
				url = AppendQuery(url, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("$skip=", z(skip, true), 785, '̨'));
			}
			if (!IsNullOrEmpty(top)) {
				url = AppendQuery(url, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("$top=", z(top, true), 222, 'ç'));
			}
			if (!IsNullOrEmpty(skipToken)) {
				url = AppendQuery(url, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("$skiptoken=", z(skipToken, true), 773, '̼'));
			}
			SetAcceptHeader();
			AddVersionHeaders();
			SendRequest(1, url, "");
		}

		/// <summary>
		///    Resets the connection's inputs to their default values.
		/// </summary>
		public override void ResetState() {
			ResetDefaults();
		}

		/// <summary>
		///    Selects the entity set with the given name.
		/// </summary>
		public void SelectEntitySet(string name) {
			int index = FindSchemaIndex(entitySets, name, false);
			if (index < 0) {
				throw new OpmlException(432, MessageFormatter.FormatMessage<string, string, string>("Could not find schema entity: ", name, ".", 'ī', 263));
			}
			SetEntitySetIndex(index);
		}

		/// <summary>
		///    Selects the property with the given name in the entity type of the current entity set.
		/// </summary>
		public void SelectProperty(string name) {
			EntityTypeWithNavigation entityType = GetCurrentEntityType();
			if (entityType == null) {
				throw new OpmlException(432, MessageFormatter.FormatMessage<string, string, string>("Could not find schema property: ", name, ".", 'ϼ', 976));
			}
			int index = FindSchemaIndex(entityType.GetLongDescription(), name, false);
			if (index < 0) {
				throw new OpmlException(432, MessageFormatter.FormatMessage<string, string, string>("Could not find schema property: ", name, ".", 'ˡ', 717));
			}
			SetPropertyIndex(index);
		}

		/// <summary>
		///    Selects the specified complex type.
		/// </summary>
		public void SelectComplexType(string name) {
			int index = FindSchemaIndex(complexTypes, name, false);
			if (index < 0) {
				throw new OpmlException(432, MessageFormatter.FormatMessage<string, string, string>("Could not find schema complex type: ", name, ".", 'ξ', 914));
			}
			complexTypeIndex = index;
			// This throws 432 when the chosen complex type has no properties.
			SetComplexPropertyIndex(0);
		}

		/// <summary>
		///    Updates the entity at the edit link location with the defined data in the data cache.
		/// </summary>
		public void SendPutRequest() {
			ODataEntry entry = GetCurrentEntry();
			if (!IsNullOrEmpty(GetETag()) && !HasHeader("If-Match")) {
				iA(ParameterHandlerBase.ConcatStrings<string, string, string, string>("If-Match:", GetETag(), "\r\n", QP(), 'ʩ', 640));
			}
			string url = serviceRoot;
			url = CombinePath(url, resourcePath, GetEncodeResourcePath());
			url = AppendQuery(url, queryString);
			SetAcceptHeader();
			AddVersionHeaders();
			if (UseJson()) {
				hs("application/json");
				SendRequestBytes(5, url, entry.SerializeProperties());
			} else {
				hs("application/atom+xml");
				SendRequestBytes(5, url, entry.WriteEntry(XPathNode.ToNamespaces(xmlParser.GetNamespaceList()), false, odataVersion));
			}
		}

		/// <summary>
		///    Updates a single property of the entity currently in focus.
		/// </summary>
		public void UpdateProperty(string name, string value) {
			byte[] body;
			bool updateCache = true;
			string methodOverride = "";
			if (odataVersion == 3) {
				LoadMetadata();
			}
			if (UseJson()) {
				int kind;
				// The JSON value kind is taken from the last parsed response. A name that is not
				// found there is sent with kind 2, and the local cache is not updated afterwards.
				if (jsonReader.TryMoveTo(name)) {
					kind = jsonReader.GetNodeIndex();
				} else {
					kind = 2;
					updateCache = false;
				}
				string typeName = GetEntryTypeName();
				// @odata.type must start with '#'. For example, "NS.Customer" becomes
				// "#NS.Customer".
				if (!BufferHelper.IsNullOrEmpty(typeName) && ColumnVisitor.ReadCharAt<string>(typeName, 0, 'ƍ', 'Ǣ') != '#') {
					typeName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("#", typeName, 355, 'Ś');
				}
				EntryList values = new EntryList();
				if (!BufferHelper.IsNullOrEmpty(typeName)) {
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(values, new JsonEntry("@odata.type", typeName, 2), 563, 'ȥ');
				}
				EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(values, new JsonEntry(name, value, kind), 868, 'Ͳ');
				JsonWriter2 jsonWriter = new JsonWriter2();
				body = jsonWriter.Serialize(values);
				methodOverride = "PATCH";
				hs("application/json");
			} else {
				// In XML mode the name must be an XPath into the last parsed response. The element
				// found there is re-emitted with its namespaces and attributes, and its text is
				// replaced by the new value.
				xmlParser.CheckXPath(name);
				XPathNode node = XPathNode.FromParsed(xmlParser.currentNode, null);
				IndentingXmlWriter xmlWriter = new IndentingXmlWriter(null, SyncRoot);
				xmlWriter.ToCharSequence(" ");
				xmlWriter.WriteStartDocument("1.0", true, true);
				xmlWriter.WriteStartAttribute(node.GetFullName(), node.GetLocalName());
				for (int i = 0; i < xmlParser.GetNamespaceList().GetCount(); i++) {
					NamespaceDeclaration declaration = (NamespaceDeclaration)XPathNode.ToNamespaces(xmlParser.GetNamespaceList()).PeekItem(i);
					string attributeName = "xmlns";
					if (!IsNullOrEmpty(declaration.GetPrefixName())) {
						attributeName = MessageFormatter.FormatMessage<string, string, string>(attributeName, ":", declaration.GetPrefixName(), 'Ű', 348);
					}
					xmlWriter.WriteOrReplaceAttribute(attributeName, "", declaration.GetNamespaceUri());
				}
				for (int i = 0; i < node.attributes.GetCount(); i++) {
					NamedValue attribute = (NamedValue)node.attributes.GetItem(i);
					string attributeName = attribute.ContributorUri();
					if (!IsNullOrEmpty(attributeName)) {
						attributeName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(attributeName, ":", 117, 'L');
					}
					attributeName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(attributeName, attribute.GetName(), 537, 'Ƞ');
					xmlWriter.WriteOrReplaceAttribute(attributeName, attribute.GetContext(), attribute.GetValue());
				}
				xmlWriter.WriteString(value);
				xmlWriter.WriteEndAttribute();
				body = xmlWriter.GetBytes();
				hs("application/xml");
			}
			if (!IsNullOrEmpty(GetETag()) && !HasHeader("If-Match")) {
				iA(ParameterHandlerBase.ConcatStrings<string, string, string, string>("If-Match:", GetETag(), "\r\n", QP(), 'ǫ', 450));
			}
			string url = serviceRoot;
			url = CombinePath(url, resourcePath, GetEncodeResourcePath());
			url = AppendQuery(url, queryString);
			// JSON updates go out as PATCH over the PUT action code. The override is cleared in
			// finally so that a failed request does not turn later PUTs into PATCH.
			if (!BufferHelper.IsNullOrEmpty(methodOverride)) {
				@is(methodOverride);
			}
			try {
				SendRequestBytes(5, url, body);
			} finally {
				if (!BufferHelper.IsNullOrEmpty(methodOverride)) {
					@is("");
				}
			}
			if (updateCache) {
				SetXPathValue(name, value);
			}
			// An ETag returned by the update replaces the stored one, so the next update or delete
			// matches the new version.
			string etag = FindETagHeader();
			if (!IsNullOrEmpty(etag)) {
				SetETag(etag);
			}
		}

		/// <summary>
		///    Gets a boolean value indicating whether the last parsed response contains the specified node.
		/// </summary>
		public bool IsSupportedVersion(string path) {
			return xmlParser.HasXPathNode(path);
		}

		protected internal override string ApplyConfigProperty(IConfigReader config) {
			if (config.r("TransferredHeaders")) {
				if (config.i()) {
					return QS();
				}
			} else if ((config.r("ReadFile") || config.r("ReadJSONFile")) && !config.i()) {
				ByteBuilder content = new ByteBuilder();
				StreamAdapter stream = null;
				try {
					try {
						// The file is read in 16 KB blocks. An IOException becomes error 305, and
						// a failure while closing is ignored.
						stream = (StreamAdapter)(System.IO.Stream)new ChunkedStream((System.IO.Stream)(StreamAdapter)new FileStreamReader(config.K()));
						byte[] buffer = new byte[16384];
						int count;
						while ((count = stream.ReadBlock(buffer, 0, buffer.Length)) > 0) {
							content.AppendSegment(buffer, 0, count);
						}
					} catch (System.IO.IOException) {
						throw new OpmlException(305, MessageFormatter.FormatMessage<string, string, string>("Can't read file \"", config.K(), "\".", '\0', 44));
					}
				} finally {
					if (stream != null) {
						try {
							stream.Close();
						} catch (System.IO.IOException) {
						}
					}
				}
				if (config.r("ReadJSONFile")) {
					ParseJson(content.ToRawString(), "");
				} else {
					ParseXml(content.ToRawString());
				}
			} else if (config.r("NameAndEmailFormat")) {
				if (config.i()) {
					return ColumnVisitor.ConcatToString<object, object>("", GetNameAndEmailFormat(), 952, 1012);
				}
				// Values outside 0–2 are rejected with error 905.
				SetNameAndEmailFormat(config.c());
			} else if (config.r("GenerateEntryXML") && config.i()) {
				return BufferHelper.Us(GetCurrentEntry().WriteEntry(XPathNode.ToNamespaces(xmlParser.GetNamespaceList()), true, odataVersion));
			} else if (config.r("EncodeResourcePath")) {
				if (config.i()) {
					return ColumnVisitor.ConcatToString<object, object>("", GetEncodeResourcePath(), 600, 532);
				}
				SetEncodeResourcePath(config.a());
			} else if (config.r("RequestFormat")) {
				if (config.i()) {
					return ColumnVisitor.ConcatToString<object, object>("", requestFormat, 50, 126);
				}
				requestFormat = config.c();
			} else {
				return base.ApplyConfigProperty(config);
			}
			return "";
		}

		/// <exclude/>
		public void SetEntityMetadata(string name) {
			if (eventSink != null) {
				eventSink.WriteBatchText(name);
			}
		}

		private void ReportEntry(ODataEntry entry) {
			FireEntry(entry.GetIdentity(), entry.GetTitleText(), entry.GetSummary(), entry.GetEditLink());
		}

		/// <exclude/>
		public void FireEntry(string id, string title, string summary, string etag) {
			if (eventSink != null) {
				eventSink.WriteBatchQuad(id, title, summary, etag);
			}
		}

		/// <exclude/>
		public void FireProperty(string name, string typeName, bool flag) {
			if (eventSink != null) {
				eventSink.WriteBatchFlagged(name, typeName, flag);
			}
		}

		/// <exclude/>
		public override void RaiseConnectionError(int code, string text) {
			if (eventSink != null) {
				eventSink.WriteBatchTag(code, text);
			}
		}

		/// <exclude/>
		public override void RaiseClosed(int code, string text) {
			base.RaiseClosed(code, text);
			if (eventSink != null) {
				eventSink.WriteBatchKey(code, text);
			}
		}

		/// <exclude/>
		public override void ReportPair(string name, string value) {
			if (BufferHelper.EqualsOrdinal(name, "OData-Version") || BufferHelper.EqualsOrdinal(name, "DataServiceVersion")) {
				UpdateVersion(value);
			}
			if (eventSink != null) {
				eventSink.WriteBatchPair(name, value);
			}
		}

		/// <exclude/>
		public override void ReportRecord(string first, string second, string third, string fourth, string fifth, bool flag) {
			if (eventSink != null) {
				eventSink.WriteBatchRecord(first, second, third, fourth, fifth, flag);
			}
		}

		/// <exclude/>
		public override void OnFinished(int direction) {
			if (direction == 1 && eventSink != null) {
				eventSink.WriteBatchNumber(direction);
			}
		}

		/// <exclude/>
		public override void OnDataWritten(int direction, long position, byte[] data) {
			if (direction == 1 && eventSink != null) {
				eventSink.WriteBatchBlock(direction, position, Segments[direction].S(position), data);
			}
		}

		/// <exclude/>
		public override void OnProgress(int direction) {
			if (direction == 1 && eventSink != null) {
				eventSink.WriteBatchCount(direction);
			}
		}

		/// <exclude/>
		public override void OnErrorReported(int code, string text) {
			if (eventSink != null) {
				eventSink.WriteBatchValue(code, text);
			}
		}

		/// <exclude/>
		public override void RaiseStatus(string text, int level, string type, string detail) {
			if (eventSink != null) {
				eventSink.WriteBatchNamed(text, level, type);
			}
		}

		/// <exclude/>
		public override void ReportTriple(int level, string text, string type) {
			if (eventSink != null) {
				eventSink.WriteBatchRange(level, text, type);
			}
		}

		/// <summary>
		/// UTF-8 byte order mark (EF BB BF). A response that starts with it is decoded from offset
		/// 3, so the mark never reaches the JSON or XML parser as a leading character.
		/// </summary>
		private static byte[] Utf8Preamble = new byte[] {
			239, 187, 191
		};
	}
}

/*
 * Writes query results as an Atom XML feed, or as one standalone entry when entry format is
 * requested, and sets the response status code from the request method. WriteHeaders must run
 * first: it reads the annotation source into fields that every later call reads, including title,
 * base URI, selected properties, property map, key columns and top limit. WriteEntry writes the
 * feed header on the first row through startFeed, then builds each entry with buildEntry,
 * appendOrderKey and ProcessCol in EntryBuffer. EndResponse writes the footer with an optional
 * next-page link and flushes. KeyBuffer and KeyPredicate are rebuilt for each row, and
 * SetResponseStatus also reads KeyBuffer for the POST Location header.
 */
using System;
using System.Globalization;

using MelmeTro;

namespace Ciphers {

  #region Atom

  internal class FeedWriter : ResponseWriterBase
  {
    #region Private Variables
    /// <summary>
    /// Annotation name whose value becomes BaseUri in WriteHeaders.
    /// </summary>
    private const string EDIT_MEDIA_LINK = "odata:link";
    /// <summary>
    /// Describes the response being written; if still null when WriteHeaders runs, it is taken from
    /// context.PeekItem().
    /// </summary>
    protected internal AnnotationSource Source = null;
    /// <summary>
    /// In entry format this holds the XML declaration followed by the single entry, and
    /// WriteFeedFooter writes it out.
    /// </summary>
    private string singleEntry = "";
    /// <summary>
    /// Prefix for xml:base, entry ids, edit links and the POST Location header; stays "" unless
    /// odata:title is present.
    /// </summary>
    protected internal string BaseUri = "";
    protected internal string FeedTitle = "";
    protected internal bool IsEntryFormat = false;
    /// <summary>
    /// Keyed by the transformed select name, with the original name as the value; empty means no
    /// select list was given, and "*" selects every column.
    /// </summary>
    protected internal ArgumentTable SelectedProperties = new ArgumentTable();

    /// <summary>
    /// Parenthesised key segment for the current row, e.g. "(7)" or "('abc')"; appendOrderKey
    /// rebuilds it for each row.
    /// </summary>
    protected internal TextBuilder KeyBuffer = new TextBuilder();
    /// <summary>
    /// Raw key values of the current row joined by commas, used as the entry title.
    /// </summary>
    internal string KeyPredicate = "";

    /// <summary>
    /// Transformed column name mapped to a PropertyMapping that holds the output alias and type;
    /// filled only when a projection exists and ProjectAll is false.
    /// </summary>
    protected internal ArgumentTable PropertyMap = new ArgumentTable();
    /// <summary>
    /// Key column names in declared order; a prefix up to the first colon is stripped at the end of
    /// WriteHeaders.
    /// </summary>
    private TypedList<string> keyColumns = new TypedList<string>();

    /// <summary>
    /// Counts entries since the last flush; reset after each periodic flush.
    /// </summary>
    protected internal int EntryCount = 0;
    /// <summary>
    /// One-based running row number, incremented before the key is built, and used as the key when
    /// a row has no key value.
    /// </summary>
    protected internal int EntryIndex = 0;
    /// <summary>
    /// Value of odata:top, or -1 when absent; 0 suppresses every entry body.
    /// </summary>
    protected internal int TopLimit = -1;

    /// <summary>
    /// Ensures the status code is applied only once, by whichever of a flush or an error body comes
    /// first.
    /// </summary>
    protected internal bool PrologueWritten = false;
    /// <summary>
    /// True only when there is no select list and HasAllProperties accepts the projection; columns
    /// are then taken from each row's own names.
    /// </summary>
    protected internal bool ProjectAll = false;
    internal static char[] Separators;
    private DateTimeProvider.WriterOptions options = new DateTimeProvider.WriterOptions();
    internal string EntryTypeName;
    internal char Delimiter;
    internal string Suffix;
    internal ObjectList PendingEntries;
    internal bool HasMore;
    #endregion Private Variables

    public FeedWriter()
    {
      // In entry format IsBatch later marks that the single allowed entry has been captured.
      IsBatch = false;
      options.Method = null;
      EntryBuffer = new TextBuilder();
      options.NamespaceAttributes = new TextBuilder();
    }

    #region Protected Methods
    /// <summary>
    /// If no row started the feed, the header is written here so that an empty feed still gets a
    /// header before its footer.
    /// </summary>
    public override void EndResponse(FeedContext context){
      if (!(IsCommitted || IsEntryFormat)) startFeed(context, null);
      WriteFeedFooter(context);
    }

    public override void WriteHeaders(FeedContext context)
    {
      base.WriteHeaders(context);
      // FormatAsEntry switches the writer to single-entry output, which skips the feed header and
      // uses singleEntry.
      if (StringUtil.HasEntry("FormatAsEntry", context.OutputOptions)) IsEntryFormat = true;
      if (Source == null) Source = context.PeekItem();
      // The method stored here is compared with post, put, patch, merge and delete in
      // SetResponseStatus.
      options.Method = Source.GetString("");

      // A session pushed on the node stack takes priority, and popping it consumes it; otherwise
      // the projection is looked up by the _opname annotation.
      if (context.OutputOptions.NodeStack.Size() > 0) {
        ODataSessionInfo session = (ODataSessionInfo)context.OutputOptions.NodeStack.Pop();
        if (session != null) Projection = session.GetOperation();
      }
      else {
        string opName = Source.Lookup("_opname", false);
        if (opName != null) Projection = (OperationInfo)context.OutputOptions.Parameters.Get(opName);
      }

      if (Source != null && Source.GetString("odata:title") != null) {
        FeedTitle = Source.GetString("odata:title");
        BaseUri = Source.GetString(EDIT_MEDIA_LINK);
        if (BaseUri == null) BaseUri = "";
        // When ".rsc" is found, BaseUri is cut just after those four characters and a slash is
        // appended, e.g. "h/a.rsc/x?y" becomes "h/a.rsc/".
        int rscIndex = CatchKeyword.CompareText<string, string>(BaseUri, ".rsc", 452, 496);
        if (rscIndex > -1) BaseUri = ByteConverter.Substring(BaseUri, 0, rscIndex + 4) + "/";
        string userInfo = RestrictRule.ExtractUserInfo(ConfigurationStore.GetCurrent());
        // Non-empty user info is appended as "@info/" after the base.
        if (!ExpressionEvaluator.IsEmpty(userInfo)) BaseUri = BaseUri + "@" + userInfo + "/";
      }

      // The namespace declarations are built once here, and buildEntry appends them to each entry
      // tag in entry format.
      if (IsEntryFormat && options.NamespaceAttributes != null) {
        options.NamespaceAttributes.AppendString(" xmlns:d=\"").AppendString(GetDataNamespaceUri()).AppendString("\"");
        options.NamespaceAttributes.AppendString(" xmlns=\"").AppendString("http://www.w3.org/2005/Atom").AppendString("\"");
        options.NamespaceAttributes.AppendString(" xmlns:m=\"").AppendString(GetMetadataNamespaceUri()).AppendString("\"");
        options.NamespaceAttributes.AppendString(" xmlns:info=\"").AppendString("http://www.melmetro.com/ns?BeldeVio/v2/").AppendString("\"");
        options.NamespaceAttributes.AppendString(" xml:base=\"").AppendString(StringUtil.EscapeXml(BaseUri)).AppendString("\"");
      }

      string select = Source.Lookup("odata:select", true);
      if (!StringUtil.IsNullOrEmpty(select)) {
        // Each selected name is keyed by its mapped alias when GetNamespacePrefix yields one, and
        // otherwise by the raw name.
        string[] names = ExpressionEvaluator.Split(select, true);
        for (int i = 0; i < names.Length; i++) {
          string name = GetNamespacePrefix(CsvWriter.TransformValue<string>(names[i], 319, 293));
          if (StringUtil.IsNullOrEmpty(name)) name = names[i];
          SelectedProperties.Put(CsvWriter.TransformValue<string>(name, 451, 473), names[i]);
        }
      }

      ProjectAll = SelectedProperties.Count <= 0 && HasAllProperties(Projection);
      // With a projection, each attribute maps a column to its alias (defaulting to the column
      // name) and type; Recursive attributes become key columns. Without one, the key columns come
      // from the odata:key values, read with indexes starting at 1.
      if (Projection != null && !ProjectAll) {
        for (int i = 0; i < Projection.Attributes.GetCount(); i++) {
          BuildOptions attribute = (BuildOptions)Projection.Attributes.Get(i);
          string name = attribute.Separator;
          string alias = attribute.Encoding;
          if (ExpressionEvaluator.IsEmpty(alias)) alias = name;
          PropertyMap.Put(CsvWriter.TransformValue<string>(name, 515, 537), new PropertyMapping(alias, attribute.Filter));
          if (attribute.Recursive) keyColumns.Add(name);
        }
      }
      else if (Source.GetCount("odata:key") > 0) {
        int keyCount = Source.GetCount("odata:key");
        for (int i = 1; i <= keyCount; i++) {
          keyColumns.Add(Source.GetAt("odata:key", i));
        }
      }

      // A key such as "ns:id" is reduced to "id" by storing the text after the first colon at
      // position i.
      for (int i = 0; i < keyColumns.GetCount(); i++) {
        string key = keyColumns.PeekAt(i);
        if (key != null && key.IndexOf(':') > -1) {
          keyColumns.InsertCheckedTyped(ByteConverter.SubstringFromIndex(key, key.IndexOf(':') + 1), i);
        }
      }
      TopLimit = ExpressionEvaluator.ToInt32(Source.GetString("odata:top"), -1);
    }

    /// <summary>
    /// The feed header is written at most once, here or in EndResponse; entry format never writes
    /// it.
    /// </summary>
    public override void WriteEntry(FeedContext context, AnnotationSource row){
      if (!(IsCommitted || IsEntryFormat)) startFeed(context, row);
      if (TopLimit != 0) WriteEntryBody(context, row);
    }

    /// <summary>
    /// Builds KeyBuffer and KeyPredicate for a row. A single string key "x" gives "('x')". Keys id
    /// (int) = 5 and name (string) = "x" give "(5,name='x')" and the predicate "5,x", because only
    /// string-typed keys get a "name=" prefix when there are several keys. Untyped keys are treated
    /// as strings. With no keys, both use EntryIndex, e.g. "(3)".
    /// </summary>
    protected internal void appendOrderKey(AnnotationSource row)
    {
      KeyBuffer.SetLength(0);
      KeyBuffer.AppendString("(");

      /* Determine order */
      KeyPredicate = "";
      int keyCnt = 0;
      for (int i = 0; i < keyColumns.GetCount(); i++)
      {
        if (keyColumns.PeekAt(i) != null) keyCnt++;
      }
      if (keyCnt > 0)
      {
        for (int i = 0; i < keyColumns.GetCount(); i++) /* Preserve user specified sequence */
        {
          string key = keyColumns.PeekAt(i);
          if (key != null)
          {
            string value = row.GetString(key);
            if (value == null)
            {
              // A missing key value falls back to the row number, so every entry still gets an id.
              value = string.Concat("", EntryIndex);
            }
            if (!StringUtil.IsNullOrEmpty(KeyPredicate))
            {
              KeyPredicate = KeyPredicate + ",";
              KeyBuffer.AppendString(",");
            }
            KeyPredicate = KeyPredicate + value;
            string type = GetPropertyType(CsvWriter.TransformValue<string>(key, 977, 971));
            if (StringUtil.IsNullOrEmpty(type) || ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(type, 198, 220), "string", 583, 569))
            {
              if (keyCnt > 1) { KeyBuffer.AppendString(key).AppendString("="); }
              KeyBuffer.AppendString("'" + StringUtil.EscapeXml(value) + "'");
            }
            else
            {
              KeyBuffer.AppendString(value);
            }
          }
        }
      }
      else
      {
        KeyPredicate = string.Concat("", EntryIndex);
        KeyBuffer.AppendString(KeyPredicate);
      }
      KeyBuffer.AppendString(")");
    }
    #endregion Protected Methods

    #region Protected Methods That Helps Building URL And Metadata
    /// <summary>
    /// Maps the declared column type to an EDM type name, choosing the pre-v4 or v4 constant by
    /// ServiceVersion. A missing, empty or "string" type, and any unrecognised type, gives the
    /// string type.
    /// </summary>
    protected internal string GetEdmType(string colName)
    {
      string _type = GetPropertyType(colName);
      if (_type == null || ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(_type, 539, 513), "string", 0, 126)) {
        return ServiceVersion < VersionFour ? EdmString : StringTypeName;
      }
      _type = CsvWriter.TransformValue<string>(_type, 809, 819);
      // In v4 "date" maps to the date type; below v4 it falls through and maps to the datetime
      // type.
      if (ServiceVersion >= VersionFour) {
        if (ObjectStack.AreStringsEqual<string, string>(_type, "date", 284, 354)) {
          return DateTypeName;
        }
      }
      if (    ObjectStack.AreStringsEqual<string, string>(_type, "datetime", 789, 875)
          ||  ObjectStack.AreStringsEqual<string, string>(_type, "date", 533, 619)) {
        return (ServiceVersion < VersionFour) ? EdmDateTime : DateTimeOffsetTypeName;
      }
      if (  ObjectStack.AreStringsEqual<string, string>(_type, "int", 990, 928)
        ||  ObjectStack.AreStringsEqual<string, string>(_type, "integer", 455, 441)) {
        return (ServiceVersion < VersionFour) ? EdmInt32 : Int32TypeName;
      }
      if (  ObjectStack.AreStringsEqual<string, string>(_type, "bool", 82, 44)
        ||  ObjectStack.AreStringsEqual<string, string>(_type, "boolean", 854, 808)) {
        return (ServiceVersion < VersionFour) ? EdmBoolean : BooleanTypeName;
      }
      if (ObjectStack.AreStringsEqual<string, string>(_type, "double", 354, 284)) {
        return (ServiceVersion < VersionFour) ? EdmDouble : DoubleTypeName;
      }
      if (ObjectStack.AreStringsEqual<string, string>(_type, "decimal", 209, 175)) {
        return (ServiceVersion < VersionFour) ? EdmDecimal : DecimalTypeName;
      }
      if (  ObjectStack.AreStringsEqual<string, string>(_type, "binary", 453, 443)
        ||  ObjectStack.AreStringsEqual<string, string>(_type, "base64binary", 1000, 918)
        ||  ObjectStack.AreStringsEqual<string, string>(_type, "hexbinary", 101, 27)) {
        return (ServiceVersion < VersionFour) ? EdmBinary : BinaryTypeName;
      }
      if (_type.Equals("guid")) {
        return (ServiceVersion < VersionFour) ? EdmGuid : GuidTypeName;
      }
      return (ServiceVersion < VersionFour) ? EdmString : StringTypeName;
    }

    /// <summary>
    /// The status is applied before the first flush only; later flushes go straight to the base
    /// class.
    /// </summary>
    protected internal override void FlushResponse(FeedContext context){
      if (!PrologueWritten) {
        ApplyStatus(context);
        PrologueWritten = true;
      }
      base.FlushResponse(context);
    }

    protected internal void ApplyStatus(FeedContext context){
      SetResponseStatus(context, false);
    }

    /// <summary>
    /// Errors set 400 unless the host response already carries a status of at least
    /// BadRequestStatus. POST sets 201 and a Location of BaseUri + FeedTitle + the last row's key
    /// segment. PUT, PATCH and MERGE set 200 with a body or 204 without one, and only in v4. DELETE
    /// sets 204. Any other method leaves the status alone.
    /// </summary>
    protected internal virtual void SetResponseStatus(FeedContext context, bool isError){
      if (isError) {
        object current = ConfigurationStore.GetCurrent();
        if (!(current is IServiceHost) || ((IServiceHost)current).GetResponse().GetStatusCode() < BadRequestStatus) {
          context.GetItemByName("_response").SetValue("statuscode", "400");
        }
      }
      else if (ExpressionEvaluator.EqualsIgnoreCase(options.Method, "post")) {
        if (context.GetItemByName("") != null) {
          if (KeyBuffer != null && KeyBuffer.Length > 0) {
            context.GetItemByName("").SetValue("Location", BaseUri + FeedTitle + KeyBuffer.ToString());
          }
          context.GetItemByName("_response").SetValue("statuscode", "201");
        }
      }
      else if (  ExpressionEvaluator.EqualsIgnoreCase(options.Method, "put")
              || ExpressionEvaluator.EqualsIgnoreCase(options.Method, "patch")
              || ExpressionEvaluator.EqualsIgnoreCase(options.Method, "merge")) {
        if (context.GetItemByName("") != null && ServiceVersion == VersionFour) {
          if (OutputWriter != null && OutputWriter.Length > 0) {
            context.GetItemByName("_response").SetValue("statuscode", "200");
          }
          else {
            context.GetItemByName("_response").SetValue("statuscode", "204");
          }
        }
      }
      else if (ExpressionEvaluator.EqualsIgnoreCase(options.Method, "delete")) {
        if (context.GetItemByName("") != null) {
          context.GetItemByName("_response").SetValue("statuscode", "204");
        }
      }
    }

    protected internal override void WriteErrorBody(FeedContext context, MIRORELException error){
      try {
        // Any failure while setting the status is swallowed so that the error body is still
        // written.
        if (!PrologueWritten) {
          SetResponseStatus(context, true);
          PrologueWritten = true;
        }
      }
      catch (Exception) {
      }
      base.WriteErrorBody(context, error);
      // Setting entry format afterwards stops EndResponse from starting a feed and stops the
      // footer from writing a closing feed tag.
      IsEntryFormat = true;
    }

    protected internal virtual void WriteFeedHeader(FeedContext context, AnnotationSource row){
      OutputWriter.AppendString("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
      OutputWriter.AppendString("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
      OutputWriter.AppendString("xml:base=\"" + StringUtil.EscapeXml(BaseUri) + "\" ");
      OutputWriter.AppendString("xmlns:m=\"" + GetMetadataNamespaceUri() + "\" ");
      OutputWriter.AppendString("xmlns:info=\"http://www.melmetro.com/ns?BeldeVio/v2/\" ");
      OutputWriter.AppendString("").AppendString(GetDataNamespaceUri()).AppendString("\"");
      OutputWriter.AppendString(">\r\n");
      OutputWriter.AppendString(Indent + "<title type=\"text\">");
      OutputWriter.AppendString(FeedTitle);
      OutputWriter.AppendString("</title>\r\n");
      OutputWriter.AppendString(string.Concat(Indent, "<id>", StringUtil.EscapeXml(BaseUri), FeedTitle, "/</id>\r\n"));
      OutputWriter.AppendString(Indent + "<updated>");
      // The updated element uses the atom:updated annotation and otherwise falls back to a
      // generated timestamp.
      string updated = Source.Lookup("atom:updated", true);
      if (updated == null) {
        OutputWriter.AppendString(StringUtil.GetTimestamp());
      }
      else {
        OutputWriter.AppendString(updated);
      }
      OutputWriter.AppendString("</updated>\r\n");
      if (Projection != null) OutputWriter.AppendString(Projection.BuildInfoXml());
      OutputWriter.AppendString(string.Concat(Indent, "<link rel=\"self\" title=\"", FeedTitle, "\" href=\"", FeedTitle, "\" />\r\n"));

      // A count element is written only for inlinecount=allpages below v4, or for a true
      // odata:count in v4; the value is return_count, or "0" when that is missing.
      string count = "";
      string returnCount = Source.Lookup("odata:return_count", true);
      if (ServiceVersion < VersionFour) {
        string inlineCount = Source.Lookup("odata:inlinecount", true);
        if (ExpressionEvaluator.EqualsIgnoreCase(inlineCount, "allpages")) count = "<m:count>" + ((returnCount == null) ? "0" : returnCount) + "</m:count>";
      }
      else {
        if (ExpressionEvaluator.ToBoolean(Source.Lookup("odata:count", true), false)) count = "<m:count>" + ((returnCount == null) ? "0" : returnCount) + "</m:count>";
      }
      if (!ExpressionEvaluator.IsEmpty(count)) { OutputWriter.AppendString(Indent + count); }
    }

    /// <summary>
    /// In entry format only one row is allowed: the first is captured in singleEntry, and a second
    /// marks a server fault and throws. In feed format the output is flushed once EntryCount passes
    /// 150, i.e. after every 151 entries.
    /// </summary>
    protected internal virtual void WriteEntryBody(FeedContext context, AnnotationSource row){
      EntryIndex++;
      if (IsEntryFormat) {
        if (!IsBatch) {
          singleEntry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
          singleEntry = singleEntry + buildEntry(context, row);
          IsBatch = true;
        }
        else {
          IsServerFault = true;
          throw new MIRORELException("mirorel:dataservices", "Multiple entries found for key-based query.");
        }
      }
      else {
        OutputWriter.AppendString(buildEntry(context, row));
        EntryCount++;
        if (EntryCount > 150) { FlushResponse(context); EntryCount = 0; }
      }
    }

    /// <summary>
    /// The next link has "&amp;" escaped as "&amp;amp;" for XML. In entry format nothing is written
    /// when no entry was captured.
    /// </summary>
    protected internal virtual void WriteFeedFooter(FeedContext context){
      if (!IsEntryFormat) {
        string nextUrl = buildPageUrl(context);
        if (nextUrl != null) {
          OutputWriter.AppendString("<link rel=\"next\" href=\"").AppendString(nextUrl.Replace("&", "&amp;")).AppendString("\" />\r\n");
        }
        OutputWriter.AppendString("</feed>\r\n");
        FlushResponse(context);
      }
      else if (IsBatch) {
        OutputWriter.AppendString(singleEntry);
        FlushResponse(context);
      }
    }

    /// <summary>
    /// Returns a next-page URL only when server paging is on and this page is full. For example,
    /// with paging size 10, skip 20 and count 10, it returns a URL with $skip=30. Otherwise it
    /// returns null.
    /// </summary>
    protected internal string buildPageUrl(FeedContext context){
      int limitBy = ExpressionEvaluator.ToInt32(context.PeekItem().Lookup("odata:serverpagingsize", true), 0);
      if (limitBy > 0) {
        int skip = ExpressionEvaluator.ToInt32(context.PeekItem().Lookup("odata:skip", true), 0);
        int count = ExpressionEvaluator.ToInt32(context.PeekItem().Lookup("prov:count", true), 0);
        if (count >= limitBy) {
          return buildQueryUrl("$skip", string.Concat(skip + count, ""));
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the output alias of a mapped column, or "" when the column is not in PropertyMap.
    /// </summary>
    protected internal string GetNamespacePrefix(string colName)
    {
      if (!StringUtil.IsNullOrEmpty(colName) && PropertyMap.ContainsKey(colName)) {
        PropertyMapping map = (PropertyMapping)PropertyMap.Get(colName);
        return map.Name;
      }
      return "";
    }

    /// <summary>
    /// Returns the declared type of a mapped column, or "" when it is unmapped, which callers treat
    /// as string.
    /// </summary>
    protected internal string GetPropertyType(string colName)
    {
      if (!StringUtil.IsNullOrEmpty(colName) && PropertyMap.ContainsKey(colName)) {
        PropertyMapping map = (PropertyMapping)PropertyMap.Get(colName);
        return map.Type;
      }
      return "";
    }
    #endregion Protected Methods That Helps Building URL And Metadata

    #region Private Methods
    private void startFeed(FeedContext context, AnnotationSource row){
      // IsCommitted is set before the header is written, so a failing header is not attempted
      // again; header errors go to HandleError.
      IsCommitted = true;
      try {
        WriteFeedHeader(context, row);
      }
      catch (MIRORELException ex) {
        HandleError(context, ex);
      }
    }

    private string buildQueryUrl(string name, string value){
      TextBuilder url = new TextBuilder();
      // If the parameter name occurs in the escaped feed URL, the text around it is kept and the
      // existing parameter is dropped. Then "?" or the "&;" separator is added, followed by
      // name=value.
      string current = StringUtil.EscapeXml(BaseUri) + StringUtil.EscapeXml(FeedTitle);
      int start = CatchKeyword.CompareText<string, string>(current, name, 914, 934);
      if (start > 0) {
        int end = SignedDataSequence.FindIndex<string, string>(current, "&;", start + 1, 'ȣ', 517);
        url.AppendString(ByteConverter.Substring(current, 0, start - 1));
        if (end > start) url.AppendString(ByteConverter.SubstringFromIndex(current, end));
      }
      else {
        url.AppendString(current);
      }
      if (url.ToString().IndexOf('?') > -1) url.AppendString("&;");
      else url.AppendString("?");
      url.AppendString(name).AppendString("=").AppendString(value);
      return url.ToString();
    }

    private string buildEntry(FeedContext context, AnnotationSource row){
      EntryBuffer.SetLength(0);
      // The key is built first because the title, id and edit link of the entry all use it.
      appendOrderKey(row);
      if (IsEntryFormat) {
        EntryBuffer.AppendString("<entry");
        EntryBuffer.AppendString(options.NamespaceAttributes.ToString());
        EntryBuffer.AppendString(">\n");
      }
      else {
        EntryBuffer.AppendString("<entry>\n");
      }
      EntryBuffer.AppendString("<title>").AppendString(KeyPredicate).AppendString("</title>");
      EntryBuffer.AppendString("<id>").AppendString(StringUtil.EscapeXml(BaseUri) + StringUtil.EscapeXml(FeedTitle) + KeyBuffer.ToString()).AppendString("</id>");
      if (ContainerName != null && ContainerName.Length > 0) {
        EntryBuffer.AppendString(string.Concat("<category term=\"", ContainerName, ".", FeedTitle, "\" scheme=\"")).AppendString(GetSchemeNamespaceUri()).AppendString("\" />");
      }

      // The edit link is written only when at least one key column has a non-empty value in this
      // row.
      bool hasKey = false;
      for (int i = 0; i < keyColumns.GetCount() && !hasKey; i++) {
        hasKey = !StringUtil.IsNullOrEmpty(keyColumns.PeekAt(i)) && !StringUtil.IsNullOrEmpty(row.GetString(keyColumns.PeekAt(i)));
      }
      if (hasKey) {
        EntryBuffer.AppendString("<link rel=\"edit\" title=\"").AppendString(FeedTitle).AppendString("\" href=\"").AppendString(FeedTitle).AppendString(KeyBuffer.ToString()).AppendString("\"/>");
      }
      EntryBuffer.AppendString("<content type=\"application/xml\">\n").AppendString("\t\t<m:properties>\n");

      ListEnumerator cols;
      // Columns come from the row itself when projecting all; otherwise they come from the mapped
      // columns. With a select list, a column is written only for "*" or when its transformed
      // alias was selected.
      if (ProjectAll) cols = row.GetNames(null).CreateEnumerator();
      else cols = PropertyMap.GetKeys();
      while (cols.HasNext()) {
        string colName = (string)cols.Next();
        if (SelectedProperties.Count > 0) {
          string mapped = CsvWriter.TransformValue<string>(GetNamespacePrefix(colName), 256, 282);
          if (SelectedProperties.ContainsKey("*")) {
            ProcessCol(row, colName);
          }
          else if (SelectedProperties.ContainsKey(mapped)) {
            ProcessCol(row, colName);
          }
        }
        else {
          ProcessCol(row, colName);
        }
      }
      EntryBuffer.AppendString("\t\t</m:properties>\n");
      EntryBuffer.AppendString("</content>\n");
      EntryBuffer.AppendString("</entry>");
      return EntryBuffer.ToString();
    }

    /// <summary>
    /// Reads the value by column name, then by alias. An empty value on a non-string type is
    /// treated as null and written as a self-closing element with m:null="true". Other values are
    /// formatted by FormatValue2 and XML-escaped.
    /// </summary>
    private void ProcessCol(AnnotationSource row, string colName){
      string val = row.GetString(colName);
      if (val == null) val = row.GetString(GetNamespacePrefix(colName));
      string type = GetEdmType(colName);
      if (!ProjectAll) colName = GetNamespacePrefix(colName);
      EntryBuffer.AppendString("<d:").AppendString(colName);
      if (!StringUtil.IsNullOrEmpty(type)) {
        if (ObjectStack.AreStringsEqual<string, string>("", val, 488, 406)
          && !ObjectStack.AreStringsEqual<string, string>(type, ServiceVersion < VersionFour ? EdmString : StringTypeName, 676, 730)) {
          val = null;
        }
        EntryBuffer.AppendString(" m:type=\"").AppendString(type).AppendString("\"");
        if (val == null) {
          EntryBuffer.AppendString(" m:null=\"true\"");
        }
        else {
          val = FormatValue2(val, type, ServiceVersion);
        }
      }
      if (val == null) {
        EntryBuffer.AppendString("/>");
      }
      else {
        EntryBuffer.AppendString(">").AppendString(StringUtil.EscapeXml(val)).AppendString("</d:").AppendString(colName).AppendString(">");
      }
    }
    #endregion Private Methods

    /// <summary>
    /// Datetime and date values are parsed and reformatted, using "yyyy-MM-dd" for the date type.
    /// Booleans are normalised to "true" or "false", and an unparseable value gives "false". Other
    /// types are returned unchanged.
    /// </summary>
    public static string FormatValue2(string value, string type, double version)
    {
      if (  ObjectStack.AreStringsEqual<string, string>(type, version < VersionFour ? EdmDateTime : DateTimeOffsetTypeName, 152, 230)
        ||  ObjectStack.AreStringsEqual<string, string>(type, DateTypeName, 901, 1019)) {
        ClockService date = ClockService.Parse(value, false, CultureInfo.InvariantCulture);
        value = date.Format(ObjectStack.AreStringsEqual<string, string>(type, DateTypeName, 285, 355) ? "yyyy-MM-dd" : DateTimeFormat);
      }
      else if (ObjectStack.AreStringsEqual<string, string>(type, version < VersionFour ? EdmBoolean : BooleanTypeName, 450, 444)) {
        value = ExpressionEvaluator.ToBoolean(value, false) ? "true" : "false";
      }
      return value;
    }

    /// <summary>
    /// Holds a column's output alias in Name and its declared type, taken from the attribute's
    /// Filter, in Type.
    /// </summary>
    protected internal sealed class PropertyMapping
    {
      public string Name;
      public string Type;
      public PropertyMapping(string name, string type)
      {
        Name = name;
        Type = type;
      }
    }
  }

  #endregion Atom
}

/*
 * Writes the same results as JSON, overriding the header, entry and footer output while reusing
 * FeedWriter's WriteHeaders parsing, key building, property map and paging URL. The shape depends
 * on ServiceVersion. From v3 up, entries go in a "value" array with a metadata or context URL and
 * an optional count. v2 uses a "results" array followed by __next and __count. v1 writes the array
 * directly inside braces. A JSONP callback, when it passes GetCallbackName, wraps the output. tCnt
 * drives the commas between entries, and tableOnly suppresses the footer after an error.
 */
using System;

using MelmeTro;

namespace Ciphers
{
  #region Public Class
  internal class JsonFeedWriter : FeedWriter
  {
    #region Public variables
    public static string MetadataKey = "__metadata";
    public static string UriKey = "uri";
    public static string TypeKey = "type";
    #endregion Public variables

    #region Private variables

    /// <summary>
    /// Number of entries written so far; every entry after the first is preceded by a comma.
    /// </summary>
    private int tCnt = 0;
    /// <summary>
    /// BaseUri plus FeedTitle; below v3, writeLink joins it with each row's key segment to form the
    /// __metadata uri.
    /// </summary>
    private string tableSelfLink = null;
    /// <summary>
    /// Set by WriteErrorBody, which makes WriteFeedFooter return at once.
    /// </summary>
    private bool tableOnly = false;
    #endregion Private variables

    public JsonFeedWriter()
    {
      EntryTypeName = null;
    }

    #region Protected Methods
    public override void WriteHeaders(FeedContext context)
    {
      base.WriteHeaders(context);
      // Used as the __metadata type of each entry below v3.
      EntryTypeName = ContainerName + "." + ElementName;
      tableSelfLink = BaseUri + FeedTitle;
    }
    protected internal override bool IsJsonFormat()
    {
      bool ret = true;
      return ret;
    }
    protected internal override void WriteErrorBody(FeedContext context, MIRORELException rx)
    {
      base.WriteErrorBody(context, rx);
      tableOnly = true;
    }
    protected internal override void WriteFeedHeader(FeedContext context, AnnotationSource row)
    {
      // The callback opening is written only when the name passes GetCallbackName; WriteFeedFooter
      // closes it under the same check.
      string coll = GetCallbackName(Source.Lookup("odata:callback", true));
      if (!StringUtil.IsNullOrEmpty(coll)) OutputWriter.AppendString(coll).AppendString("(");

      if (ServiceVersion >= VersionThree){
        if (ServiceVersion >= VersionFour){
          OutputWriter.AppendString("{\"@odata.context\":\"");
        }
        else OutputWriter.AppendString("{\"odata.metadata\":\"");
        OutputWriter.AppendString(BaseUri).AppendString("$metadata#").AppendString(FeedTitle).AppendString("\",");

        string Coun = "";
        string count = Source.Lookup("odata:return_count", true);
        if (ServiceVersion < VersionFour){
          string inlineCount = Source.Lookup("odata:inlinecount", true);
          if (ExpressionEvaluator.EqualsIgnoreCase(inlineCount, "allpages")) Coun = "\"odata.count\":" + ((count == null) ? "0" : count) + ",";
        }
        else {
          if (ExpressionEvaluator.ToBoolean(Source.Lookup("odata:count", true), false)) Coun = "\"@odata.count\":" + ((count == null) ? "0" : count) + ",";
        }
        if (!ExpressionEvaluator.IsEmpty(Coun)){ OutputWriter.AppendString(Coun); }
        OutputWriter.AppendString("\"value\":[");
      }
      else {
        if (ServiceVersion == VersionOne){
          OutputWriter.AppendString("{\r\n");
          OutputWriter.AppendString("");
        }
        else {
          OutputWriter.AppendString("{\r\n");
          OutputWriter.AppendString("");
          OutputWriter.AppendString("\"results\": ");
        }
        OutputWriter.AppendString("[");
      }
    }

    /// <summary>
    /// The row number is advanced and the key is built before anything is written, because
    /// writeLink reads KeyBuffer. From v3 up, a separator is written only between properties, or
    /// after the context line in entry format. Below v3, __metadata comes first, so every property
    /// is preceded by a separator.
    /// </summary>
    protected internal override void WriteEntryBody(FeedContext context, AnnotationSource row)
    {
      EntryIndex++;
      appendOrderKey(row);
      if (IsEntryFormat){
        string jsonpCallback = GetCallbackName(Source.Lookup("odata:callback", true));
        if (!StringUtil.IsNullOrEmpty(jsonpCallback)) OutputWriter.AppendString(jsonpCallback).AppendString("(");
      }

      if (this.tCnt > 0) OutputWriter.AppendString(", ");
      OutputWriter.AppendString("{");

      if (IsEntryFormat){
        if (ServiceVersion >= VersionThree){
          if (ServiceVersion >= VersionFour){
            OutputWriter.AppendString("\"@odata.context\":\"").AppendString(BaseUri).AppendString("$metadata#").AppendString(FeedTitle).AppendString("/$entity\"");
          }
          else { OutputWriter.AppendString("\"odata.metadata\":\"").AppendString(BaseUri).AppendString("$metadata#").AppendString(FeedTitle).AppendString("/@Element\""); }
          WriteSeparator();
        }
        else OutputWriter.AppendString("");
      }

      if (ServiceVersion < VersionThree){ writeLink(tableSelfLink, EntryTypeName); }

      bool propertyBuilt = false;
      ListEnumerator cols;
      if (ProjectAll) cols = row.GetNameList(null, false).CreateEnumerator();
      else cols = PropertyMap.GetKeys();

      while (cols.HasNext())
      {
        string columnName = (string)cols.Next();
        string mapped = CsvWriter.TransformValue<string>(GetNamespacePrefix(columnName), 822, 812);
        if (SelectedProperties.Count() <= 0 || SelectedProperties.ContainsKey("*") || SelectedProperties.ContainsKey(mapped)){
          string val = row.GetString(columnName);
          if (val == null) val = row.GetString(mapped);
          if (ServiceVersion < VersionThree || propertyBuilt) WriteSeparator();
          string type = GetPropertyType(columnName);
          if (!ProjectAll) columnName = GetNamespacePrefix(columnName);
          WriteTypedProperty(columnName, type, val);
          propertyBuilt = true;
        }
      }
      if (IsEntryFormat && ServiceVersion <= VersionTwo) OutputWriter.AppendString("}");
      OutputWriter.AppendString("}");
      EntryCount++;
      // Flushes after every 151 entries, as in the Atom writer.
      if (EntryCount > 150){ FlushResponse(context); EntryCount = 0; }
      tCnt++;
    }

    /// <summary>
    /// From v3 up, the array closes with "]}", or with a nextLink when buildPageUrl returns one. v2
    /// takes __next from odata:nexturl, then falls back to the paging URL. __count comes from
    /// odata:count, then from return_count, and is written as a string. The JSONP closing ");"
    /// follows in every case.
    /// </summary>
    protected internal override void WriteFeedFooter(FeedContext context)
    {
      if (tableOnly) return;
      if (!IsEntryFormat){
        string pagedUrl = null;
        if (ServiceVersion >= VersionThree){
          pagedUrl = buildPageUrl(context);
          if (StringUtil.IsNullOrEmpty(pagedUrl)) OutputWriter.AppendString("]}");
          else {
            OutputWriter.AppendString("],\r\n");
            if (ServiceVersion >= VersionFour) OutputWriter.AppendString("\"@odata.nextLink\":\"");
            else OutputWriter.AppendString("\"odata.nextLink\":\"");
            OutputWriter.AppendString(pagedUrl).AppendString("\"\r\n}");
          }
        }
        else {
          OutputWriter.AppendString("\r\n]");

          if (ServiceVersion == VersionOne) OutputWriter.AppendString("}");
          else {
            pagedUrl = context.PeekItem().GetString("odata:nexturl");
            if (StringUtil.IsNullOrEmpty(pagedUrl)) pagedUrl = buildPageUrl(context);
            if (!StringUtil.IsNullOrEmpty(pagedUrl)) OutputWriter.AppendString(",\r\n\"__next\": \"").AppendString(pagedUrl).AppendString("\"");
            string Coun = Source.Lookup("odata:count", true);
            if (StringUtil.IsNullOrEmpty(Coun)) Coun = Source.Lookup("odata:return_count", true);
            if (!StringUtil.IsNullOrEmpty(Coun)) OutputWriter.AppendString(",\r\n\"__count\": \"").AppendString(Coun).AppendString("\"");

            OutputWriter.AppendString("\r\n}\r\n");

            OutputWriter.AppendString("}");
          }
        }
      }
      string coll = GetCallbackName(Source.Lookup("odata:callback", true));
      if (!StringUtil.IsNullOrEmpty(coll)) OutputWriter.AppendString(");");
      FlushResponse(context);
    }

    /// <summary>
    /// Returns null or empty input as it is, and returns null when any character is not a letter,
    /// digit, '_', '$' or '.'. For example, "app.cb" is kept and "cb()" is rejected, so no wrapper
    /// is written.
    /// </summary>
    private static string GetCallbackName(string callback){
      if (StringUtil.IsNullOrEmpty(callback)) return callback;
      foreach (char c in callback){
        if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.')) return null;
      }
      return callback;
    }

    /// <summary>
    /// Writes the __metadata object with a uri (the given URI plus the current key segment) and a
    /// type, each only when it is non-null.
    /// </summary>
    private void writeLink(string uri, string title){
      OutputWriter.AppendString("\r\n\"").AppendString(MetadataKey).AppendString("\": {\r\n");
      if (uri != null)
        OutputWriter.AppendString("\"").AppendString(UriKey).AppendString("\": \"").AppendString(uri).AppendString(KeyBuffer.ToString()).AppendString("\"");
      if (title != null){
        if (uri != null) WriteSeparator();
        OutputWriter.AppendString("\"").AppendString(TypeKey).AppendString("\": \"").AppendString(title).AppendString("\"\r\n");
      }
      OutputWriter.AppendString("}");
    }
#endregion Protected Methods
  }
#endregion Public Class
}

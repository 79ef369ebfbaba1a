using System;
using MelmeTro;

namespace Asn1Codec
{
internal sealed class FeedItemParser
{
public FeedItemParser()
{
}

private void ReadProperties(FeedElement item, PathNode3 node, FeedElement attributes, bool keepNames)
{
    ObjectStack2 children = node.GetDotNetVersionLabel();
    for (int index = 0; index < children.GetCount(); index++)
    {
        PathNode3 child = (PathNode3)children.GetAt(index);
        string name = child.GetName();
        if (!keepNames && !StringUtil.aR(name))
        {
            name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 148, 163);
        }
        if (ByteConverter.EqualsOrdinalIgnoreCase(name, MetadataKey))
        {
            continue;
        }
        if (child.ChildCount() > 0)
        {
            continue;
        }
        string value = ConvertDateValue(child.GetText());
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "@odata.type", 604, 545))
        {
            name = "odata:type";
        }
        else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "@odata.context", 495, 402))
        {
            name = "odata:context";
        }
        else if (AuthenticatedAesStream.CheckSuffix<string, string>(name, "@odata.type", 836, 891))
        {
            continue;
        }
        item.SetAttributeValue(name, value);
        if (StringIndexer.N<string, string>(name, ":", 210, 162) < 0 && StringUtil.rP("null", child.GetText()))
        {
            attributes.SetAttribute(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("null:", name, 928, 'Ι'), "true");
        }
    }
}

public void ParseFeed(FeedElement item, string text, FeedElement attributes)
{
    ParseFeedBody(item, text, attributes, false);
}

public void ParseFeedBody(FeedElement item, string text, FeedElement attributes, bool keepNames)
{
    try
    {
        JsonTextReader reader = new JsonTextReader(null, new object());
        reader.SetUseCustomAwtEventQueue(true);
        reader.AppendText(text);
        PathNode3 root = reader.FindNode("/");
        if (ByteConverter.EqualsOrdinalIgnoreCase(root.GetName(), "json"))
        {
            ReadProperties(item, root, attributes, keepNames);
        }
    }
    catch (Exception)
    {
        throw new MelmeTro.MIRORELException("mirorel:feed_parser", "MelmeTro feed parser could not parse an item in the feed.");
    }
}

private static string ConvertDateValue(string value)
{
    if (value != null)
    {
        if (ValueHelper.MeasureStringLength<string>(value, 430, 443) > 1)
        {
            char first = ColumnVisitor.ReadCharAt<string>(value, 0, '\'', 'H');
            char last = ColumnVisitor.ReadCharAt<string>(value, ValueHelper.MeasureStringLength<string>(value, 366, 379) - 1, 'Ǡ', 'Ə');
            if (first == '"' && last == '"')
            {
                value = ByteConverter.Substring(value, 1, ValueHelper.MeasureStringLength<string>(value, 754, 743) - 1);
            }
        }
        int start = StringIndexer.N<string, string>(value, DatePrefix, 340, 292);
        if (start > -1)
        {
            int end = ResponseState.FindCharIndex<string>(value, ')', 'ɾ', 'ɂ');
            if (end > start)
            {
                value = ByteConverter.Substring(value, start + ValueHelper.MeasureStringLength<string>(DatePrefix, 414, 395), end);
                long ticks = UnixEpochTicks;
                try
                {
                    ticks += PemEncodingHelper.ParseLong(value) * 10000L;
                }
                catch (Exception)
                {
                }
                value = new FlexDate(ticks).ToString();
            }
        }
    }
    return value;
}

private static string MetadataKey = "__metadata";

private static long UnixEpochTicks = 621355968000000000L;

private static string DatePrefix = "/Date(";
}

internal abstract class ODataResponseWriter : FeedStage, DateBound
{
  
/// <summary>The Atom Syndication Format namespace</summary>
protected internal const string AtomNamespace = "http://www.w3.org/2005/Atom";
/// <summary>
/// Data namespace used up to OData V3.
/// </summary>
protected internal const string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
/// <summary>The OData V4 data namespace</summary>
protected internal const string ODataDataNamespace = "http://docs.oasis-open.org/odata/ns/data";
/// <summary>The OData metadata namespace used up to V3</summary>
protected internal const string DataServicesMetadataNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
/// <summary>The OData V4 metadata namespace</summary>
protected internal const string ODataMetadataNamespace = "http://docs.oasis-open.org/odata/ns/metadata";
/// <summary>The Atom Publishing Protocol namespace</summary>
protected internal const string AppNamespace = "http://www.w3.org/2007/app";
/// <summary>
/// The OData scheme namespace used up to V3.
/// </summary> 
protected internal const string DataServicesSchemeNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
/// <summary>
/// The OData V4 scheme namespace.
/// </summary> 
protected internal const string ODataSchemeNamespace = "http://docs.oasis-open.org/odata/ns/scheme";

protected internal const int InternalServerErrorCode = 500;
protected internal const int BadRequestCode = 400;
protected internal const int NoContentCode = 204;
protected internal const int OkCode = 200;
  

///<summary>
/// The query attribute that holds the entity set name.
///</summary>
protected internal const string TitleAnnotation = "odata:title";
  
protected internal const string ContainerAnnotation = "odata:container";
  
///<summary>
/// The date time pattern for MelmeTro.
///</summary>
	
  
  protected internal const string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.ffffzzz";
  

///<summary>
/// The date pattern for MelmeTro.
///</summary>
	
  
  protected internal const string DateFormat = "yyyy-MM-dd";
  
  internal TextBuilder ResponseBuffer;
  
  internal TextBuilder ResponseWriter;
  
  internal FeedElement HeaderCollection;
  
  internal string ResponseNote;
  
  /// <summary>
/// Always concludes the response document to make sure it is a valid Atom document
/// </summary>
public abstract void CompleteWriting(
			RequestContext context);
  /// <summary>An INTERNAL method that writes an Atom feed or entry to the response body as a
/// string.</summary>
public abstract void WriteEntry(
			RequestContext context, FeedElement entry);
  /// <summary> Writes the response headers and resolves the current operation.</summary>
public virtual void SetResponseHeaders(
			RequestContext context)
{
    this.NegotiateVersion(context);
    if (context.FindItem("") != null)
    {
        context.FindItem("").SetAttribute("X-Powered-By", "EvdeFen API Server");
    }
    if (context.FindItem("") != null)
    {
        context.FindItem("").SetAttribute("Content-Type", this.ResolveContentType(context));
        // Send back the correct protocol version header.
        if (!StringUtil.aR(ServiceVersionString) && !MelmeTro.unauth_rst.StringsEqual<string, string>(ServiceVersionString, "4.0", 347, 294))
        {
            context.FindItem("").SetAttribute("DataServiceVersion", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ServiceVersionString, ";", 20, '-'));
        }
        else
        {
            context.FindItem("").SetAttribute("OData-Version", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ServiceVersionString, ";", 798, '̧'));
        }
    }
    // Grab tags from query.
    FeedElement query = context.GetCurrentItem();
    EntitySetName = query.GetValue(TitleAnnotation);
    DatabaseName = query.GetValue(ContainerAnnotation);
    if (context.output.V.E() > 0)
    {
        KeywordBase entity = (KeywordBase)context.output.V.o();
        if (entity != null)
        {
            this.CurrentOperation = entity.x();
        }
    }
    else
    {
        //in the case of a stored proc, we have a _opname parameter in place of the field map
        string operationName = query.ResolveValue("_opname", false);
        if (operationName != null)
        {
            this.CurrentOperation = (OperationInfo)context.output.Operations.Get(operationName);
        }
    }
}
  
/// <summary>
/// Sends an error response to the client after setting the status code.
/// </summary>
public virtual void WriteError(
			RequestContext context, MelmeTro.MIRORELException error)
{
    WebContext web = ContextHolder.J();
    if (web != null)
    {
        try
        {
            if (web.GetResponse().GetStatusCode() < 400)
            {
                if (IsServerError)
                {
                    web.GetResponse().SetStatusCode(500);
                }
                else
                {
                    web.GetResponse().SetStatusCode(400);
                }
            }
        }
        catch (Exception)
        {
        }
    }
    this.WriteErrorBody(context, error);
}
  
/// <summary>
/// Whether the response is written as JSON.
/// </summary>
protected internal virtual bool IsJsonFormat()
{
    return false;
}
  
protected internal virtual string ResolveContentType(
			RequestContext context)
{
    return this.IsJsonFormat() ? "application/json;charset=utf-8" : "application/atom+xml;charset=utf-8";
}
  ///<summary>
/// Getter that returns the namespace to use for the OData Metadata in an xml feed.
///</summary>
protected internal string GetMetadataNamespace()
{
    return this.ODataVersion <= Version3 ? "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata" : "http://docs.oasis-open.org/odata/ns/metadata";
}
  ///<summary>
/// Getter that returns the namespace to use for the OData data in an xml feed.
///</summary>
protected internal string GetDataNamespace()
{
    return this.ODataVersion <= Version3 ? "http://schemas.microsoft.com/ado/2007/08/dataservices" : ODataDataNamespace;
}
  ///<summary>
/// Getter that returns the namespace to use for the OData schema in an xml feed.
///</summary>
protected internal string GetSchemeNamespace()
{
    return this.ODataVersion <= Version3 ? "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme" : ODataResponseWriter.ODataSchemeNamespace;
}
  ///<summary>
/// Getter that returns the element name used for imported operations in the metadata.
///</summary>
protected internal string GetImportElementName()
{
    return this.ODataVersion <= Version3 ? "FunctionImport" : "ActionImport";
}
  /// <summary> Writes out the bytebuffer to the response.</summary>
protected internal virtual void FlushResponse(
			RequestContext context)
{
    try
    {
        OutputStream target = this.OutputStream;
        // Get buffer bytes.
        byte[] bytes = PemEncodingHelper.EncodeWithSpecialCharset(ValueHelper2.ConvertToString<object>(OutputBuffer, '͜', 895));
        if (target == null && context.source != null)
        {
            target = context.source;
        }
        // Write the bytes.
        if (target != null)
        {
            if (bytes != null && bytes.Length > 0)
            {
                target.u(bytes);
            }
            target.X();
        }
        OutputBuffer.SetLength(0);
    }
    catch (Exception ex)
    {
        throw new MelmeTro.MIRORELException("mirorel:ds_response", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Unable to write an ATOM feed to the response stream.The write failed because of the following error.", MimeCodecException.GetExceptionText(ex), 87, 'n'));
    }
}
  /// <summary>
/// Sends an error response to the client.
/// </summary>
protected internal virtual void WriteErrorBody(
			RequestContext context, MelmeTro.MIRORELException error)
{
    try
    {
        if (this.IsJsonFormat())
        {
            string code = StringEscaper.EscapeString(QuotedPrintableDecoder.e<MelmeTro.MIRORELException>(error, '͝', 778));
            string message = StringEscaper.EscapeString(IdentifierFormatter.GetExceptionMessage<MelmeTro.MIRORELException>(error, 'Ÿ', 382));
            OutputBuffer.Append("{\r\n");
            if (this.ODataVersion == Version3)
            {
                OutputBuffer.Append("\"odata.error\": {\r\n");
            }
            else
            {
                OutputBuffer.Append("\"error\": {\r\n");
            }
            this.WriteStringProperty("code", code);
            this.WriteSeparator();
            if (this.ODataVersion >= Version4)
            {
                this.WriteStringProperty("message", message);
            }
            else
            {
                OutputBuffer.Append("\"message\": {\r\n");
                this.WriteStringProperty("lang", "en-US");
                this.WriteSeparator();
                this.WriteStringProperty("value", message);
                OutputBuffer.Append("\r\n}");
            }
            OutputBuffer.Append("\r\n}");
            OutputBuffer.Append("\r\n}");
        }
        else
        {
            context.FindItem("").SetAttribute("Content-Type", "application/xml");
            OutputBuffer.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            OutputBuffer.Append(MessageFormatter.y<string, string, string>("<error xmlns=\"", this.GetMetadataNamespace(), "\">\r\n", 'ƻ', 407));
            OutputBuffer.Append("<code>").Append(Utilities2.XmlEscape(QuotedPrintableDecoder.e<MelmeTro.MIRORELException>(error, 'Ě', 333))).Append("</code>\r\n");
            OutputBuffer.Append("<message");
            if (this.ODataVersion <= Version3)
            {
                OutputBuffer.Append(" xml:lang=\"en-US\"");
            }
            OutputBuffer.Append(">").Append(Utilities2.XmlEscape(IdentifierFormatter.GetExceptionMessage<MelmeTro.MIRORELException>(error, '\u0381', 903))).Append("</message>\r\n");
            OutputBuffer.Append("</error>");
        }
        this.FlushResponse(context);
    }
    catch (Exception)
    {
    }
}
  ///
/// Writes out an odata comma and space.
///
protected internal void WriteSeparator()
{
    OutputBuffer.Append(", ");
}
  ///
/// Writes out an odata json property.
///
protected internal void WriteStringProperty(
			string name, string value)
{
    this.WriteProperty(name, "string", value);
}
  ///
/// Writes out an odata json property with a type.
///
protected internal void WriteProperty(
			string name, string type, string value)
{
    if (Utilities2.IsEmpty(type))
    {
        type = "string";
    }
    type = MelmeTro.includes.infoModal_rst.GetPathPart<string>(type, 645, 690);
    if (name != null)
    {
        OutputBuffer.Append("\"").Append(name).Append("\": ");
        if (MelmeTro.unauth_rst.StringsEqual<string, string>("", value, 609, 540) && !MelmeTro.unauth_rst.StringsEqual<string, string>(type, "string", 895, 770))
        {
            value = null;
        }
        if (value == null)
        {
            OutputBuffer.Append("null");
        }
        else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "datetime", 668, 737) || MelmeTro.unauth_rst.StringsEqual<string, string>(type, "date", 210, 175))
        {
            OutputBuffer.Append("\"").Append(FormatODataValue(value, type, this.ODataVersion)).Append("\"");
        }
        else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "int", 272, 365) || MelmeTro.unauth_rst.StringsEqual<string, string>(type, "int16", 168, 213) || MelmeTro.unauth_rst.StringsEqual<string, string>(type, "int32", 747, 662) || MelmeTro.unauth_rst.StringsEqual<string, string>(type, "int64", 756, 649) || MelmeTro.unauth_rst.StringsEqual<string, string>(type, "integer", 579, 574) || MelmeTro.unauth_rst.StringsEqual<string, string>(type, "long", 60, 65))
        {
            OutputBuffer.Append(value);
        }
        else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "bool", 519, 634) || MelmeTro.unauth_rst.StringsEqual<string, string>(type, "boolean", 284, 353))
        {
            value = StringUtil.rg(value, false) ? "true" : "false";
            OutputBuffer.Append(value);
        }
        else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "decimal", 603, 550))
        {
            OutputBuffer.Append(StringEscaper.EscapeString(value));
        }
        else if (type.Equals("binary") || type.Equals("base64binary") || type.Equals("hexbinary"))
        {
            OutputBuffer.Append("\"").Append(value).Append("\"");
        }
        else
        {
            OutputBuffer.Append("\"").Append(StringEscaper.EscapeString(value)).Append("\"");
        }
    }
}
  
/// <summary>
/// This method parses the user defined headers used to set the maximum supported version as well as the server's version.
/// </summary>
public void NegotiateVersion(
			RequestContext context)
{
    FeedElement headers = context.FindItem("");
    if (!StringUtil.aR(context.GetCurrentItem().ResolveValue("odata:defaultversion", true)))
    {
        this.ODataVersion = this.ParseVersion(context.GetCurrentItem().ResolveValue("odata:defaultversion", true), Version4);
    }
    if (headers != null)
    {
        if (!StringUtil.aR(headers.GetValue("OData-MaxVersion")))
        {
            this.ODataVersion = this.ParseVersion(headers.GetValue("OData-MaxVersion"), this.ODataVersion);
        }
        else if (!StringUtil.aR(headers.GetValue("MaxDataServiceVersion")))
        {
            this.ODataVersion = this.ParseVersion(headers.GetValue("MaxDataServiceVersion"), this.ODataVersion);
        }
        else if (!StringUtil.aR(headers.GetValue("OData-Version")))
        {
            this.ODataVersion = this.ParseVersion(headers.GetValue("OData-Version"), this.ODataVersion);
        }
        else if (!StringUtil.aR(headers.GetValue("DataServiceVersion")))
        {
            this.ODataVersion = this.ParseVersion(headers.GetValue("DataServiceVersion"), this.ODataVersion);
        }
    }
    if (this.ODataVersion >= Version4)
    {
        ServiceVersionString = "4.0";
    }
    else if (this.ODataVersion >= Version3)
    {
        ServiceVersionString = "3.0";
    }
    else if (this.ODataVersion >= Version2)
    {
        ServiceVersionString = "2.0";
    }
    else
    {
        ServiceVersionString = "1.0";
    }
}
  
/// <summary>
/// Returns true if the operation outputs all columns (*).
/// </summary>
public static bool HasWildcardProjection(
			OperationInfo operation)
{
    if (operation == null)
    {
        return false;
    }
    for (int index = 0; index < operation.outputs.GetCount(); index++)
    {
        CompileOptions output = (CompileOptions)operation.outputs.ReadAt(index);
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(output.Separator, "*", 67, 62))
        {
            return true;
        }
    }
    return false;
}
  
/// <summary>
/// Conversion function for converting an MelmeTro DateTime to various protocol versions supported by this server.
/// </summary>
public static string FormatODataValue(
			string value, string type, double version)
{
    string result;
    if (version <= Version2)
    {
        long milliseconds = 0L;
        try
        {
            FlexDate date = FlexDate.TryParse(value);
            milliseconds = (date.GetTicks() - UnixEpochTicks) / 10000L;
        }
        catch (Exception)
        {
        }
        result = MessageFormatter2.r<object, object, object>("\\/Date(", milliseconds, ")\\/", 'ʍ', 'ʄ');
    }
    else if (version >= Version3)
    {
        try
        {
            FlexDate date = FlexDate.ParseCulture(value, false, RsaEncryptedKey.s(839, 'ͱ'));
            result = date.FormatWith(version >= Version4 && MelmeTro.unauth_rst.StringsEqual<string, string>(type, "date", 595, 558) ? DateFormat : DateTimeFormat);
        }
        catch (Exception)
        {
            result = value;
        }
    }
    else
    {
        result = value;
    }
    return result;
}
private double ParseVersion(string text, double fallback)
{
    double version;
    if (MelmeTro.unauth_rst.StringsEqual<string, string>("1.0;NetFx", text, 274, 367) || MelmeTro.unauth_rst.StringsEqual<string, string>("2.0;NetFx", text, 693, 712) || MelmeTro.unauth_rst.StringsEqual<string, string>("3.0;NetFx", text, 912, 1005))
    {
        version = 3d;
    }
    else if (MelmeTro.unauth_rst.StringsEqual<string, string>("3.0;", text, 81, 44))
    {
        version = 3d;
    }
    else if (MelmeTro.unauth_rst.StringsEqual<string, string>("2.0;", text, 979, 942))
    {
        version = 2d;
    }
    else
    {
        version = StringUtil.ToDouble(text, fallback);
    }
    return version;
}
public OutputStream OutputStream = null;
/// <summary>
/// The protocol version
/// </summary>
protected internal double ODataVersion = Version4;
protected internal string ServiceVersionString = "";
/// <summary>
/// The memory stream used to store this response's content.
/// </summary>
protected internal TextBuilder OutputBuffer = new TextBuilder();
protected internal bool IsStarted = false;
protected internal bool IsServerError = false;
protected internal string DatabaseName = "MelmeTroDB";
protected internal string EntitySetName = "";
/// <summary>
/// The table currently being streamed.
/// </summary>
protected internal OperationInfo CurrentOperation = null;
  ///
/// Constructor.
///
protected ODataResponseWriter()
{
}
  ///<summary>
/// OData Protocol Version 1
///</summary>
public static double Version1 = 1d;
  ///<summary>
/// OData Protocol Version 2
///</summary>
public static double Version2 = 2d;
  ///<summary>
/// OData Protocol Version 3
///</summary>
public static double Version3 = 3d;
  ///<summary>
/// OData Protocol Version 4
///</summary>
public static double Version4 = 4d;
  ///<summary> The schema String type.</summary>
protected internal static string EdmString = "Edm.String";
  ///<summary> The schema datetime type.</summary>
protected internal static string EdmDateTime = "Edm.DateTime";
  ///<summary> The schema int32 type.</summary>
protected internal static string EdmInt32 = "Edm.Int32";
  ///<summary> The schema boolean type.</summary>
protected internal static string EdmBoolean = "Edm.Boolean";
  ///<summary> The schema double type.</summary>
protected internal static string EdmDouble = "Edm.Double";
  ///<summary> The schema decimal type.</summary>
protected internal static string EdmDecimal = "Edm.Decimal";
  ///<summary> The schema binary type.</summary>
protected internal static string EdmBinary = "Edm.Binary";
  ///<summary> The schema guid type.</summary>
protected internal static string EdmGuid = "Edm.Guid";
  ///<summary> The schema String type.</summary>
protected internal static string TypeNameString = "String";
  ///<summary> The schema datetime type.</summary>
protected internal static string TypeNameDateTimeOffset = "DateTimeOffset";
  ///<summary> The schema date type.</summary>
protected internal static string TypeNameDate = "Date";
  ///<summary> The schema int32 type.</summary>
protected internal static string TypeNameInt32 = "Int32";
  ///<summary> The schema boolean type.</summary>
protected internal static string TypeNameBoolean = "Boolean";
  ///<summary> The schema double type.</summary>
protected internal static string TypeNameDouble = "Double";
  ///<summary> The schema decimal type.</summary>
protected internal static string TypeNameDecimal = "Decimal";
  ///<summary> The schema binary type.</summary>
protected internal static string TypeNameBinary = "Binary";
  ///<summary> The schema guid type.</summary>
protected internal static string TypeNameGuid = "Guid";
protected internal static string IndentUnit = "  ";
protected internal static string DoubleIndent = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(IndentUnit, IndentUnit, 415, 'Ʀ');
protected internal static string TripleIndent = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(DoubleIndent, IndentUnit, 521, 'Ȱ');
protected internal static string QuadIndent = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(TripleIndent, IndentUnit, 406, 'Ư');
protected internal static string FiveIndent = string.Concat(QuadIndent, IndentUnit);
private static long UnixEpochTicks = 621355968000000000L;
}

internal sealed class AtomFeedWriter4 : ODataResponseWriter
{
  /// <summary> Always concludes the response document to make sure it is a valid Atom document
 /// 
 /// </summary>
 public override void CompleteWriting(
			 RequestContext context)
 {
     if (this.HasWrittenPrologue)
     {
         this.GetSchemeNamespace();
     }
     if (!(CurrentOperation != null && CurrentOperation.outputs.GetCount() > 0))
     {
         this.SetStatusCode(204);
     }
     this.FlushResponse(context);
 }
  /// <summary>
 /// Writes an entry value.
 /// </summary>
 public override void WriteEntry(
			 RequestContext context, FeedElement entry)
 {
     if (!this.HasWrittenPrologue)
     {
         this.WriteFeedPrologue();
         this.HasWrittenPrologue = true;
     }
     this.WriteEntryBody(entry);
     EntryCount++;
     if (EntryCount > 150)
     {
         this.FlushResponse(context);
         EntryCount = 0;
     }
 }
  protected internal void WriteFeedPrologue()
 {
     OutputBuffer.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
     OutputBuffer.Append(MessageFormatter.y<string, string, string>("<", EntitySetName, " xmlns=\"http://www.w3.org/2005/Atom\" ", 'ä', 200));
     OutputBuffer.Append(MessageFormatter.y<string, string, string>("xmlns:m=\"", this.GetMetadataNamespace(), "\" >\r\n", '\u0084', 168));
 }
  
/// <summary> Write the odata representation of an entry using the current operation's outputs.
/// 
/// </summary>
protected internal void WriteEntryBody(
			FeedElement entry)
 {
     string[] typeParts = new string[5];
     typeParts[0] = "\"";
     typeParts[1] = DatabaseName;
     typeParts[2] = ".";
     typeParts[3] = EntitySetName;
     typeParts[4] = "Output\"";
     string typeName = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(typeParts, 677, 696);
     // open tag
     OutputBuffer.Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>(ODataResponseWriter.IndentUnit, "<element m:type=", typeName, ">\r\n", 'ɥ', 588));
     
     if (ODataResponseWriter.HasWildcardProjection(CurrentOperation))
     {
        ObjectStack2 names = entry.SelectItems("*", false);
        for (int index = 0; index < names.GetCount(); index++)
        {
            string name = (string)names.ReadAt(index);
            if (AuthenticatedAesStream.CheckSuffix<string, string>(name, "@type", 749, 722))
            {
                continue;
            }
            string value = entry.GetValue(name);
            if (value != null)
            {
                // Regular property for output.
                OutputBuffer.Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>(ODataResponseWriter.DoubleIndent, "<", name, ">", 'I', 96));
                OutputBuffer.Append(Utilities2.XmlEscape(value));
                OutputBuffer.Append(MessageFormatter.y<string, string, string>("</", name, ">\r\n", '§', 139));
            }
            else
            {
                // Null property for output.
                OutputBuffer.Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>(ODataResponseWriter.DoubleIndent, "<", name, " m:null=\"true\"/>\r\n", 'v', 95));
            }
        }
     }
     else
     {
        for (int index = 0; index < CurrentOperation.outputs.GetCount(); index++)
        {
            CompileOptions output = (CompileOptions)CurrentOperation.outputs.ReadAt(index);
            string name = output.Separator;
            string value = entry.GetValue(name);
            if (value != null)
            {
                // Regular property for output.
                OutputBuffer.Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>(ODataResponseWriter.DoubleIndent, "<", name, ">", 'ǌ', 485));
                OutputBuffer.Append(Utilities2.XmlEscape(value));
                OutputBuffer.Append(MessageFormatter.y<string, string, string>("</", name, ">\r\n", 'Í', 225));
            }
            else
            {
               // Null property for output.
               OutputBuffer.Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>(ODataResponseWriter.DoubleIndent, "<", name, " m:null=\"true\"/>\r\n", '*', 3));
            }
        }
     }

     // all done close tag
     OutputBuffer.Append(ODataResponseWriter.IndentUnit + "</element>\r\n");
 }
/// <summary> Writes any ending xml tags</summary>
protected internal new void GetSchemeNamespace()
{
    OutputBuffer.Append(MessageFormatter.y<string, string, string>("</", EntitySetName, ">", 'Ζ', 954));
}
/// <summary>
/// Internal method for setting the response status code.
/// </summary>
protected internal void SetStatusCode(
			int code)
{
    WebContext web = ContextHolder.J();
    if (web != null)
    {
        if (web.GetResponse().GetStatusCode() < 400)
        {
            web.GetResponse().SetStatusCode(code);
        }
    }
}
  protected internal bool HasWrittenPrologue = false;
protected internal int EntryCount = 0;
public AtomFeedWriter4()
{
}
}
}

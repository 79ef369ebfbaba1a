/*
 * Builds a Business Data Catalog model XML document for one OData entity and writes it, encoded to
 * bytes, to the feed's content stream. The feed framework's CompleteWriting call runs BuildSchema.
 * BuildSchema reads the table annotations, resolves the operation whose attributes become the
 * entity's columns, looks for an auth token in the request, and then writes the LobSystem,
 * instance, entity and method elements in a fixed order. All method writers share the output
 * buffer, the settings map, the key-column table and the entry, so keyColumns must be filled
 * before any writer runs. Failures become a short "mirorel:ecode/emessage" text response.
 */
using System;
using MelmeTro;

namespace Ciphers {
internal sealed partial class BdcModelBuilder : IFeedHandler, IMetadataHandler {
  /// <summary>
  /// The principal placed in every AccessControlEntry; it receives each right in Rights at every
  /// level where an access control list is written.
  /// </summary>
  private const string Principal = "STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string";
  /// <summary>
  /// One Right element is written per entry, in this order.
  /// </summary>
  private static readonly string[] Rights = new string[] { "Edit", "Execute", "SelectableInClients", "SetPermissions" };
  /// <summary>
  /// Set from context.PeekItem() on the first BuildSchema call and kept afterwards.
  /// WriteReadAllMethod reads odata:limit from it, so that writer relies on BuildSchema having set
  /// it.
  /// </summary>
  private AnnotationSource annotations;
  /// <summary>
  /// The shared buffer every writer appends to. FlushOutput replaces it after writing, and
  /// WriteErrorResponse replaces it before writing, so a half-built model is dropped when an error
  /// is reported.
  /// </summary>
  private TextBuilder output;
  /// <summary>
  /// Filled by ParseSharePointSettings with lowercased names. That is why the lookups use lowercase
  /// keys such as "authmode" and "comparisoncolumn".
  /// </summary>
  private KeyValueMap<string,string> settings;
  /// <summary>
  /// Holds the columns whose Recursive flag is set, stored under their Separator name. Identifiers,
  /// key filters and key parameters all iterate this table.
  /// </summary>
  private ArgumentTable keyColumns;
  private CachedEntry entry;
  
  /// <summary>
  /// Left empty: SetResponseHeaders forwards here, so nothing is done when the request starts.
  /// </summary>
  public void OnRequestStarted(FeedContext context) {
  }
  
  /// <summary>
  /// Discards anything already buffered and sends a plain text body. For example, ECode "X1" with
  /// message "bad" gives "mirorel:ecode::X1,mirorel:emessage::bad". A failure inside FlushOutput
  /// propagates from here as a new MIRORELException.
  /// </summary>
  public void WriteErrorResponse(FeedContext context, MelmeTro.MIRORELException error) {
    output = new TextBuilder();
    output.AppendString("mirorel:ecode::" + error.ECode).AppendString(",");
    output.AppendString("mirorel:emessage::" + error.EMessage);
    FlushOutput(context);
  }
  
  /// <summary>
  /// Runs once the feed is complete; it writes the whole model and flushes it, or sends an error
  /// response if a writer throws a MIRORELException.
  /// </summary>
  public void BuildSchema(FeedContext context) {
    if ((annotations == null))
      annotations = context.PeekItem();
    // The title annotation is required. When ExpressionEvaluator.ld holds for it, the method
    // throws before anything is written.
    if (ExpressionEvaluator.ld(annotations.H("odata:title")))
      throw new MelmeTro.MIRORELException("GetSharePointSchema", "The table must have a table name.");
    entry.Key = annotations.H("odata:title");
    // The download name is the entity key plus ".ect", so title "Orders" gives "Orders.ect";
    // "EvdeFen.ect" is kept when the key fails the ld check.
    string fileName = "EvdeFen.ect";
    if (!ExpressionEvaluator.ld(entry.Key))
      fileName = entry.Key + ".ect";
    // The attachment header is set only when GetItemByName returns an item.
    if ((context.GetItemByName("") != null))
      context.GetItemByName("").kT("Content-Disposition", "attachment; filename=" + fileName);
    // The operation comes from the top of the output NodeStack when it is non-empty; otherwise it
    // is looked up in Parameters by the "_opname" annotation. The column loops below read
    // entry.Lookup.Attributes, so one of these branches has to set it.
    if ((context.OutputOptions.NodeStack.Size() > 0)) {
      ODataSessionInfo session = (ODataSessionInfo)context.OutputOptions.NodeStack.Peek();
      if ((session != null))
        entry.Lookup = session.Y() as OperationInfo;
    }
    else
    {
      string operationName = annotations.fd("_opname", false);
      if ((operationName != null))
        entry.Lookup = (OperationInfo)context.OutputOptions.Parameters.x(operationName);
    }
    
    string title = "";
    string link = "";
    string appName = "";
    string connectionSettingsKey = "odataconnectionsettingsid";
    string applicationIdKey = "targetapplicationid";
    string authModeKey = "authmode";
    // Token sources are tried in order: request item EvdeFenAuthToken, header MelmeTroAuthToken,
    // request item "@" plus AuthToken, then an "@" segment of the URL path. The first non-null
    // value wins.
    IServiceHost host = (IServiceHost)ConfigurationStore.E();
    string token = host.GetRequest().GetItem(Asn1Codec.AuthFieldNames.EvdeFenAuthToken) as string;
    if ((token == null))
      token = host.GetRequest().GetHeader(Asn1Codec.AuthFieldNames.MelmeTroAuthToken) as string;
    if ((token == null))
      token = host.GetRequest().GetItem("@" + Asn1Codec.AuthFieldNames.AuthToken) as string;
    if ((token == null))
      token = GetTokenFromPath(host.GetRequest());
    if ((annotations != null))
    {
      title = annotations.H("odata:title");
      appName = annotations.H("odata:appname");
      // Settings are parsed here, before any of the writers below read them.
      if (!ExpressionEvaluator.ld(annotations.H("odata:sharepoint")))
        ParseSharePointSettings(annotations.H("odata:sharepoint"));
      
      // Everything after the last "api.rsc/" is dropped, and then "@token/" is appended. For
      // example, "x/api.rsc/Orders" with token "abc" becomes "x/api.rsc/@abc/". The metadata URL
      // then adds "$metadata", and the service URL uses the link as it is.
      if (!ExpressionEvaluator.ld(annotations.H("odata:link")))
      {
        link = annotations.H("odata:link");
        int index = link.LastIndexOf("api.rsc/");
        if ((index > -1))
          link = ByteConverter.Substring(link, 0, index) + "api.rsc/";
        
        if (!ExpressionEvaluator.ld(token))
          link = link + "@" + token + "/";
        
      }
      
    }
    
    output.AppendString("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
    output.AppendString("<Model xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" Name=\"" + appName + " OData Schema\" xmlns=\"http://schemas.microsoft.com/windows/2007/BusinessDataCatalog\">\r\n");
    output.AppendString("  <LobSystems>\r\n");
    output.AppendString("    <LobSystem Name=\"").AppendString(appName).AppendString("\" Type=\"OData\">\r\n");
    output.AppendString("      <Properties>\r\n");
    // The connection settings id is written only when the odataconnectionsettingsid setting
    // exists.
    if (settings.ContainsKey(connectionSettingsKey))
      output.AppendString("              <Property Name=\"ODataConnectionSettingsId\" Type=\"System.String\">" + settings.I(connectionSettingsKey) + "</Property>\r\n");
    
    output.AppendString("        <Property Name=\"ODataServiceMetadataUrl\" Type=\"System.String\">").AppendString(link + "$metadata").AppendString("</Property>\r\n");
    // The auth mode falls back to PassThrough. The same setting and default are used again for the
    // instance's ODataServiceAuthenticationMode.
    if (settings.ContainsKey(authModeKey))
      output.AppendString("       <Property Name=\"ODataServiceMetadataAuthenticationMode\" Type=\"System.String\">" + settings.I(authModeKey) + "</Property>\r\n");
    else
      output.AppendString("       <Property Name=\"ODataServiceMetadataAuthenticationMode\" Type=\"System.String\">PassThrough</Property>\r\n");
    output.AppendString("        <Property Name=\"ODataServicesVersion\" Type=\"System.String\">2.0</Property>\r\n");
    output.AppendString("        <Property Name=\"AllowInsecureTokenExchange\" Type=\"System.Boolean\">true</Property>\r\n");
    output.AppendString("      </Properties>\r\n");
    // This access control list is repeated at the entity, at each method and at each method
    // instance, each time with its own indentation.
    WriteAccessControlList("      ");
    output.AppendString("      <LobSystemInstances>\r\n");
    // The instance is named from the app name and the title joined by a space, for example "Shop
    // Orders".
    output.AppendString("        <LobSystemInstance Name=\"" + appName + " " + title + "\"> \r\n");
    output.AppendString("         <Properties>\r\n");
    // Both single sign-on properties are written only when a targetapplicationid setting exists.
    if (settings.ContainsKey(applicationIdKey))
    {
      output.AppendString("          <Property Name=\"SsoApplicationId\" Type=\"System.String\">" + settings.I(applicationIdKey) + "</Property>\r\n");
      output.AppendString("          <Property Name=\"SsoProviderImplementation\" Type=\"System.String\">Microsoft.Office.SecureStoreService.Server.SecureStoreProvider, Microsoft.Office.SecureStoreService, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c</Property>\r\n");
    }
    
    output.AppendString("          <Property Name=\"ODataServiceUrl\" Type=\"System.String\">" + link + "</Property>\r\n");
    if (settings.ContainsKey(authModeKey))
    {
      output.AppendString("          <Property Name=\"ODataServiceAuthenticationMode\" Type=\"System.String\">" + settings.I(authModeKey) + "</Property>\r\n");
    }
    else
    {
      output.AppendString("          <Property Name=\"ODataServiceAuthenticationMode\" Type=\"System.String\">PassThrough</Property>\r\n");
    }
    
    output.AppendString("          <Property Name=\"ODataFormat\" Type=\"System.String\">application/atom+xml</Property>\r\n");
    output.AppendString("          <Property Name=\"HttpHeaderSetAcceptLanguage\" Type=\"System.Boolean\">true</Property>\r\n");
    output.AppendString("          <Property Name=\"AllowInsecureTokenExchange\" Type=\"System.Boolean\">true</Property>\r\n");
    output.AppendString("         </Properties>\r\n");
    output.AppendString("        </LobSystemInstance>\r\n");
    output.AppendString("      </LobSystemInstances>\r\n");
    output.AppendString("      <Entities>\r\n");
    // The entity name and display name are the title, and its namespace matches the model name
    // "appName OData Schema".
    output.AppendString("        <Entity Name=\"" + title + "\" DefaultDisplayName=\"" + title + "\" Namespace=\"" + appName + " OData Schema\" Version=\"1.0.0.0\" EstimatedInstanceCount=\"2000\">\r\n");
    output.AppendString("          <Properties>\r\n");
    output.AppendString("            <Property Name=\"ExcludeFromOfflineClientForList\" Type=\"System.String\">false</Property>\r\n");
    output.AppendString("          </Properties>\r\n");
    WriteAccessControlList("          ");
    
    try
    {
      // Key columns are collected before any method is written, because the identifiers, the key
      // filters and the key parameters all read keyColumns.
      for (int index = 0; (index < entry.Lookup.Attributes.Y()); index++)
      {
        BuildOptions column = (BuildOptions)entry.Lookup.Attributes.l(index);
        if (column.Recursive)
          keyColumns.K(column.Separator, column);
        
      }
      
      // The order is required: WriteCreateMethod opens Identifiers and Methods, and
      // WriteDeleteMethod closes Methods and every outer element up to Model. A MIRORELException
      // from any writer reaches the catch below, which replaces the partial XML with an error
      // response.
      WriteCreateMethod();
      WriteReadSpecificMethod();
      WriteReadAllMethod();
      WriteUpdateMethod();
      WriteDeleteMethod();
      FlushOutput(context);
    }
    catch (MelmeTro.MIRORELException ex)
    {
      WriteErrorResponse(context, ex);
    }
    
  }
  
  private string GetTokenFromPath(RequestReader reader) {
    string token = null;
    string fullPath = (string)reader.GetUrlPath();
    string basePath = (string)reader.GetApplicationPath();
    string rest = ByteConverter.SubstringFromIndex(fullPath, basePath.Length);
    if ((rest.Length > 1))
    {
      string[] parts = (string[])ByteConverter.SplitByString(rest, "/");
      foreach (string part in parts)
      {
        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(part, "@", 32, 81) && (part.Length > 1))
        {
          token = ByteConverter.SubstringFromIndex(part, 1);
          break;
        }
        
      }
      
    }
    
    return token;
  }
  
  /// <summary>
  /// Each comma-separated part is split at its last colon and stored as a lowercased name with its
  /// setting. For example, "AuthMode:Windows,ComparisonColumn:Status" stores authmode=Windows and
  /// comparisoncolumn=Status, and "a:b:c" stores "a:b"="c". Parts without a colon are skipped, as
  /// are parts whose name or setting fails the ld check.
  /// </summary>
  private void ParseSharePointSettings(string value) {
    string[] parts = (string[])ExpressionEvaluator.uE(value, true, ",");
    for (int index = 0; (index < parts.Length); index++) {
      int colon = parts[index].LastIndexOf(":");
      if (colon < 0)
        continue;
      string name = parts[index].Substring(0, colon);
      string setting = parts[index].Substring(colon + 1);
      if ((!ExpressionEvaluator.ld(name) && !ExpressionEvaluator.ld(setting)))
      {
        settings.I(name.ToLower(), setting);
      }
      
    }
    
  }
  
  /// <summary>
  /// Left empty: WriteEntry forwards here, so individual feed entries have no effect on the model.
  /// </summary>
  public void ApplyAnnotations(FeedContext context, AnnotationSource item) {
  }
  
  /// <summary>
  /// The indent is prefixed to every line, with two more spaces for each nesting level, so the list
  /// lines up with the element that encloses it.
  /// </summary>
  private void WriteAccessControlList(string indent) {
    output.AppendString(indent + "<AccessControlList>\r\n");
    output.AppendString(indent + "  <AccessControlEntry Principal=\"" + Principal + "\">\r\n");
    foreach (string right in Rights)
      output.AppendString(indent + "    <Right BdcRight=\"" + right + "\" />\r\n");
    output.AppendString(indent + "  </AccessControlEntry>\r\n");
    output.AppendString(indent + "</AccessControlList>\r\n");
  }
  
  private string BuildKeyFilter() {
    string filter = "";
    ListEnumerator keys = (ListEnumerator)keyColumns.F();
    while (keys.HasNext()) {
      string name = (string)keys.Next();
      if (filter.Length > 0)
        filter = filter + ", ";
      filter = filter + name + "='@" + name + "'";
    }
    return filter;
  }
  
  /// <summary>
  /// tagEnd closes each TypeDescriptor element, so callers choose the exact self-closing form.
  /// </summary>
  private void WriteKeyParameters(string tagEnd) {
    ListEnumerator keys = (ListEnumerator)keyColumns.F();
    while (keys.HasNext()) {
      string name = (string)keys.Next();
      output.AppendString("                <Parameter Name=\"@" + name + "\" Direction=\"In\">\r\n");
      output.AppendString("                  <TypeDescriptor Name=\"" + name + "\" DefaultDisplayName=\"" + name + "\" TypeName=\"" + GetClrTypeName((BuildOptions)keyColumns.x(name)) + "\" IdentifierName=\"" + name + tagEnd);
      output.AppendString("                </Parameter>\r\n");
    }
  }
  
  private void WriteReadAllMethod() {
    string collection = entry.Key + "s";
    string limitName = "Limit" + collection;
    string url = entry.Key + "?$top=@Limit" + collection;
    string limit = "500";
    string columnKey = "comparisoncolumn";
    string operationKey = "comparisonoperation";
    string valueKey = "comparisonvalue";
    string operation = "";
    string column = "";
    string defaultValue = "";
    bool hasComparison = false;
    if (!ExpressionEvaluator.ld(annotations.H("odata:limit")))
      limit = annotations.H("odata:limit");
    
    if (settings.ContainsKey(valueKey))
      defaultValue = settings.I(valueKey);
    
    // A comparison column adds the comparison filter and "/?$filter=@Comparison" to the URL, but
    // it also requires comparisonoperation. Without it, the exception is turned into an error
    // response by BuildSchema.
    if (settings.ContainsKey(columnKey))
    {
      if (!settings.ContainsKey(operationKey))
        throw new MelmeTro.MIRORELException("GetSharePointSchema", "ComparisonOperation is required.");
      
      operation = settings.I(operationKey);
      column = settings.I(columnKey);
      url = url + "/?$filter=@Comparison";
      hasComparison = true;
    }
    
    output.AppendString("            <Method Name=\"ReadAll").AppendString(entry.Key).AppendString("\" DefaultDisplayName=\"Read All ").AppendString(entry.Key).AppendString("\" IsStatic=\"false\">\r\n");
    output.AppendString("              <Properties>\r\n");
    output.AppendString("                <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/").AppendString(url).AppendString("</Property>\r\n");
    output.AppendString("              </Properties>\r\n");
    WriteAccessControlList("              ");
    output.AppendString("              <FilterDescriptors>\r\n");
    output.AppendString("                <FilterDescriptor Name=\"LimitFilter\" DefaultDisplayName=\"LimitFilter\" Type=\"Limit\"/>\r\n");
    if (hasComparison)
    {
      output.AppendString("                <FilterDescriptor Name=\"ComparisonFilter\" DefaultDisplayName=\"ComparisonFilter\" Type=\"Comparison\" FilterField=\"" + column + "\">\r\n");
      output.AppendString("                  <Properties>\r\n");
      output.AppendString("                    <Property Name=\"Comparator\" Type=\"System.String\">Equals</Property>\r\n");
      output.AppendString("                  </Properties>\r\n");
      output.AppendString("                </FilterDescriptor>\r\n");
    }
    output.AppendString("              </FilterDescriptors>\r\n");
    output.AppendString("              <Parameters>\r\n");
    output.AppendString("                <Parameter Name=\"@" + limitName + "\" Direction=\"In\">\r\n");
    output.AppendString("                  <TypeDescriptor Name=\"" + limitName + "\" DefaultDisplayName=\"" + limitName + "\" TypeName=\"System.Int32\" AssociatedFilter=\"LimitFilter\">\r\n");
    output.AppendString("                    <Properties>\r\n");
    output.AppendString("                      <Property Name=\"LogicalOperatorWithPrevious\" Type=\"System.String\">None</Property>\r\n");
    output.AppendString("                      <Property Name=\"Order\" Type=\"System.String\">0</Property>\r\n");
    output.AppendString("                    </Properties>\r\n");
    output.AppendString("                    <DefaultValues>\r\n");
    output.AppendString("                      <DefaultValue MethodInstanceName=\"ReadAll" + entry.Key + "\" Type=\"System.Int32\">" + limit + "</DefaultValue>\r\n");
    output.AppendString("                    </DefaultValues>\r\n");
    output.AppendString("                  </TypeDescriptor>\r\n");
    output.AppendString("                </Parameter>\r\n");
    if (hasComparison)
    {
      output.AppendString("                <Parameter Name=\"@Comparison\" Direction=\"In\">\r\n");
      output.AppendString("                  <TypeDescriptor Name=\"Comparison\" DefaultDisplayName=\"Comparison\" TypeName=\"System.String\" AssociatedFilter=\"ComparisonFilter\">\r\n");
      output.AppendString("                    <Properties>\r\n");
      // Matches is tried against each symbol in the listed order, and the first that holds sets
      // the OData operator. When none holds, "eq" stays.
      string odataOperator = "eq";
      if (Matches(operation, "="))
        odataOperator = "eq";
      else if (Matches(operation, "!="))
        odataOperator = "ne";
      else if (Matches(operation, ">"))
        odataOperator = "gt";
      else if (Matches(operation, ">="))
        odataOperator = "ge";
      else if (Matches(operation, "<"))
        odataOperator = "lt";
      else if (Matches(operation, "<="))
        odataOperator = "le";
      // With column Status and operator ne, for example, this writes "Status ne '@Comparison'".
      output.AppendString("                      <Property Name=\"ODataFilterUrl\" Type=\"System.String\">" + column + " " + odataOperator + " '@Comparison'</Property>\r\n");
      output.AppendString("                      <Property Name=\"LogicalOperatorWithPrevious\" Type=\"System.String\">And</Property>\r\n");
      output.AppendString("                      <Property Name=\"Order\" Type=\"System.String\">0</Property>\r\n");
      output.AppendString("                    </Properties>\r\n");
      output.AppendString("                    <DefaultValues>\r\n");
      // The default comparison value is the comparisonvalue setting, or empty when that setting is
      // absent.
      output.AppendString("                      <DefaultValue MethodInstanceName=\"ReadAll" + entry.Key + "\" Type=\"System.String\">" + defaultValue + "</DefaultValue>\r\n");
      output.AppendString("                    </DefaultValues>\r\n");
      output.AppendString("                  </TypeDescriptor>\r\n");
      output.AppendString("                </Parameter>\r\n");
    }
    // The Finder returns a collection whose element descriptor holds one child descriptor per
    // operation attribute.
    output.AppendString("                <Parameter Name=\"@" + collection + "\" Direction=\"Return\">\r\n");
    output.AppendString("                  <TypeDescriptor Name=\"" + collection + "\" DefaultDisplayName=\"" + collection + "\" TypeName=\"Microsoft.BusinessData.Runtime.IDynamicTypeEnumerator\"  IsCollection=\"true\">\r\n");
    output.AppendString("                    <TypeDescriptors>\r\n");
    output.AppendString("                      <TypeDescriptor Name=\"" + entry.Key + "\" DefaultDisplayName=\"" + entry.Key + "\" TypeName=\"Microsoft.BusinessData.Runtime.DynamicType\">\r\n");
    output.AppendString("                        <TypeDescriptors>\r\n");
    WriteTypeDescriptors();
    output.AppendString("                        </TypeDescriptors>\r\n");
    output.AppendString("                      </TypeDescriptor>\r\n");
    output.AppendString("                    </TypeDescriptors>\r\n");
    output.AppendString("                  </TypeDescriptor>\r\n");
    output.AppendString("                </Parameter>\r\n");
    output.AppendString("              </Parameters>\r\n");
    output.AppendString("              <MethodInstances>\r\n");
    // ReadAll is the default Finder, and its return path points at the collection descriptor named
    // above.
    output.AppendString("                <MethodInstance Name=\"ReadAll" + entry.Key + "\" Type=\"Finder\" Default=\"true\" ReturnParameterName=\"@" + collection + "\" ReturnTypeDescriptorPath=\"" + collection + "\">\r\n");
    WriteAccessControlList("                  ");
    output.AppendString("                </MethodInstance>\r\n");
    output.AppendString("              </MethodInstances>\r\n");
    output.AppendString("            </Method>\r\n");
  }
  
  /// <summary>
  /// Must be the last writer, because after its own Method it closes Methods, Entity, Entities,
  /// LobSystem, LobSystems and Model.
  /// </summary>
  private void WriteDeleteMethod() {
    output.AppendString("            <Method Name=\"Delete").AppendString(entry.Key).AppendString("\" DefaultDisplayName=\"Delete ").AppendString(entry.Key).AppendString("\" IsStatic=\"false\">\r\n");
    output.AppendString("              <Properties>\r\n");
    string filter = BuildKeyFilter();
    output.AppendString("                <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/").AppendString(entry.Key).AppendString("(" + filter + ")</Property>\r\n");
    output.AppendString("              </Properties>\r\n");
    WriteAccessControlList("              ");
    output.AppendString("              <Parameters>\r\n");
    // Delete takes only the key columns as inputs and returns nothing.
    WriteKeyParameters("\" />\r\n");
    output.AppendString("              </Parameters>\r\n");
    output.AppendString("              <MethodInstances>\r\n");
    output.AppendString("                <MethodInstance Name=\"Delete" + entry.Key + "\" Type=\"Deleter\">\r\n");
    WriteAccessControlList("                  ");
    output.AppendString("                </MethodInstance>\r\n");
    output.AppendString("              </MethodInstances>\r\n");
    output.AppendString("            </Method>\r\n");
    output.AppendString("          </Methods>\r\n");
    output.AppendString("        </Entity>\r\n");
    output.AppendString("      </Entities>\r\n");
    output.AppendString("    </LobSystem>\r\n");
    output.AppendString("  </LobSystems>\r\n");
    output.AppendString("</Model>\r\n");
  }
  
  /// <summary>
  /// Every attribute becomes an input, each flagged with UpdaterField, and the key filter addresses
  /// the row being updated.
  /// </summary>
  private void WriteUpdateMethod() {
    string field = "UpdaterField";
    output.AppendString("            <Method Name=\"Update").AppendString(entry.Key).AppendString("\" DefaultDisplayName=\"Update ").AppendString(entry.Key).AppendString("\" IsStatic=\"false\">\r\n");
    output.AppendString("              <Properties>\r\n");
    string filter = BuildKeyFilter();
    output.AppendString("                <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/").AppendString(entry.Key).AppendString("(" + filter + ")</Property>\r\n");
    output.AppendString("              </Properties>\r\n");
    WriteAccessControlList("              ");
    output.AppendString("              <Parameters>\r\n");
    WriteInputParameters(field);
    output.AppendString("              </Parameters>\r\n");
    output.AppendString("              <MethodInstances>\r\n");
    output.AppendString("                <MethodInstance Name=\"Update" + entry.Key + "\" Type=\"Updater\">\r\n");
    WriteAccessControlList("                  ");
    output.AppendString("                </MethodInstance>\r\n");
    output.AppendString("              </MethodInstances>\r\n");
    output.AppendString("            </Method>\r\n");
  }
  
  /// <summary>
  /// Reads one row by its key filter and returns a single DynamicType with the same child
  /// descriptors as ReadAll.
  /// </summary>
  private void WriteReadSpecificMethod() {
    output.AppendString("            <Method Name=\"ReadSpecific").AppendString(entry.Key).AppendString("\" DefaultDisplayName=\"Read Specific ").AppendString(entry.Key).AppendString("\" IsStatic=\"false\">\r\n");
    string filter = BuildKeyFilter();
    output.AppendString("              <Properties>\r\n");
    output.AppendString("                <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/").AppendString(entry.Key).AppendString("(" + filter + ")</Property>\r\n");
    output.AppendString("              </Properties>\r\n");
    WriteAccessControlList("              ");
    output.AppendString("              <Parameters>\r\n");
    WriteKeyParameters("\"/>\r\n");
    output.AppendString("                <Parameter Name=\"@" + entry.Key + "\" Direction=\"Return\">\r\n");
    output.AppendString("                  <TypeDescriptor Name=\"" + entry.Key + "\" DefaultDisplayName=\"" + entry.Key + "\" TypeName=\"Microsoft.BusinessData.Runtime.DynamicType\">\r\n");
    output.AppendString("                    <TypeDescriptors>\r\n");
    WriteTypeDescriptors();
    output.AppendString("                    </TypeDescriptors>\r\n");
    output.AppendString("                  </TypeDescriptor>\r\n");
    output.AppendString("                </Parameter>\r\n");
    output.AppendString("              </Parameters>\r\n");
    output.AppendString("              <MethodInstances>\r\n");
    output.AppendString("                <MethodInstance Name=\"ReadSpecific" + entry.Key + "\" Type=\"SpecificFinder\" Default=\"true\" ReturnParameterName=\"@" + entry.Key + "\" ReturnTypeDescriptorPath=\"" + entry.Key + "\">\r\n");
    WriteAccessControlList("                  ");
    output.AppendString("                </MethodInstance>\r\n");
    output.AppendString("              </MethodInstances>\r\n");
    output.AppendString("            </Method>\r\n");
  }
  
  /// <summary>
  /// Must run first among the writers: it writes the Identifiers block and opens the Methods
  /// element that WriteDeleteMethod closes.
  /// </summary>
  private void WriteCreateMethod() {
    string name = "Create" + entry.Key;
    string field = "CreatorField";
    output.AppendString("          <Identifiers>\r\n");
    ListEnumerator keys = (ListEnumerator)keyColumns.F();
    while (keys.HasNext()) {
      string key = (string)keys.Next();
      // One Identifier is written per key column, typed by the same mapping used for its
      // parameters and descriptors.
      output.AppendString("            <Identifier Name=\"" + key + "\" TypeName=\"" + GetClrTypeName((BuildOptions)keyColumns.x(key)) + "\" />\r\n");
    }
    
    output.AppendString("          </Identifiers>\r\n");
    output.AppendString("          <Methods>\r\n");
    output.AppendString("            <Method Name=\"Create").AppendString(entry.Key).AppendString("\" DefaultDisplayName=\"Create ").AppendString(entry.Key).AppendString("\" IsStatic=\"false\">\r\n");
    output.AppendString("              <Properties>\r\n");
    // Creation posts to the entity set URL without a key segment.
    output.AppendString("                <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/").AppendString(entry.Key).AppendString("</Property>\r\n");
    output.AppendString("              </Properties>\r\n");
    WriteAccessControlList("              ");
    output.AppendString("              <Parameters>\r\n");
    WriteInputParameters(field);
    output.AppendString("                <Parameter Name=\"@").AppendString(name).AppendString("\" Direction=\"Return\">\r\n");
    output.AppendString("                  <TypeDescriptor Name=\"").AppendString(name).AppendString("\" DefaultDisplayName=\"").AppendString(name).AppendString("\" TypeName=\"Microsoft.BusinessData.Runtime.DynamicType\">\r\n");
    output.AppendString("                    <TypeDescriptors>\r\n");
    WriteTypeDescriptors();
    output.AppendString("                    </TypeDescriptors>\r\n");
    output.AppendString("                  </TypeDescriptor>\r\n");
    output.AppendString("                </Parameter>\r\n");
    output.AppendString("              </Parameters>\r\n");
    output.AppendString("              <MethodInstances>\r\n");
    output.AppendString("                <MethodInstance Name=\"").AppendString(name).AppendString("\" Type=\"Creator\" ReturnParameterName=\"@").AppendString(name).AppendString("\" ReturnTypeDescriptorPath=\"").AppendString(name).AppendString("\">\r\n");
    WriteAccessControlList("                  ");
    output.AppendString("                </MethodInstance>\r\n");
    output.AppendString("              </MethodInstances>\r\n");
    output.AppendString("            </Method>\r\n");
  }
  
  /// <summary>
  /// Writes one In parameter per operation attribute, with field set to "CreatorField" or
  /// "UpdaterField". Key columns also get IdentifierName, and date types get UTC normalization. For
  /// example, a key column Id of type int with CreatorField gives TypeName="System.Int32"
  /// IdentifierName="Id" CreatorField="true".
  /// </summary>
  private void WriteInputParameters(string field) {
    for (int index = 0; (index < entry.Lookup.Attributes.Y()); index++) {
      BuildOptions column = (BuildOptions)entry.Lookup.Attributes.x(index);
      string typeName = GetClrTypeName(column);
      output.AppendString("                <Parameter Name=\"@").AppendString(column.Separator).AppendString("\" Direction=\"In\">\r\n");
      output.AppendString("                  <TypeDescriptor Name=\"").AppendString(column.Separator).AppendString("\" DefaultDisplayName=\"").AppendString(column.Separator).AppendString("\" TypeName=\"").AppendString(typeName).AppendString("\" ").AppendString(column.Recursive ? "IdentifierName=\"" + column.Separator + "\" " : "").AppendString(field).AppendString("=\"true\">\r\n");
      if (IsDateType(column.Filter))
      {
        output.AppendString("                    <Interpretation>\r\n");
        output.AppendString("                      <NormalizeDateTime LobDateTimeMode=\"UTC\"/>\r\n");
        output.AppendString("                    </Interpretation>\r\n");
      }
      output.AppendString("                  </TypeDescriptor>\r\n");
      output.AppendString("                </Parameter>\r\n");
    }
    
  }
  
  /// <summary>
  /// The date check comes first, so date columns get only the Interpretation block. Other key
  /// columns get IdentifierName and ReadOnly="true", and the remaining columns get a bare
  /// descriptor.
  /// </summary>
  private void WriteTypeDescriptors() {
    for (int index = 0; (index < entry.Lookup.Attributes.Y()); index++) {
      BuildOptions column = (BuildOptions)entry.Lookup.Attributes.x(index);
      string typeName = GetClrTypeName(column);
      if (IsDateType(column.Filter)) {
        output.AppendString("                      <TypeDescriptor Name=\"").AppendString(column.Separator).AppendString("\"").AppendString(" DefaultDisplayName=\"").AppendString(column.Separator).AppendString("\" TypeName=\"").AppendString(typeName).AppendString("\">\r\n");
        output.AppendString("                        <Interpretation>\r\n");
        output.AppendString("                          <NormalizeDateTime LobDateTimeMode=\"UTC\"/>\r\n");
        output.AppendString("                        </Interpretation>\r\n");
        output.AppendString("                      </TypeDescriptor>\r\n");
      }
      else {
        if (column.Recursive)
          output.AppendString("                      <TypeDescriptor Name=\"").AppendString(column.Separator).AppendString("\" DefaultDisplayName=\"").AppendString(column.Separator).AppendString("\" TypeName=\"").AppendString(typeName).AppendString("\" IdentifierName=\"").AppendString(column.Separator).AppendString("\" ReadOnly=\"true\"").AppendString(" ></TypeDescriptor>\r\n");
        else
          output.AppendString("                      <TypeDescriptor Name=\"").AppendString(column.Separator).AppendString("\" DefaultDisplayName=\"").AppendString(column.Separator).AppendString("\" TypeName=\"").AppendString(typeName).AppendString("\"></TypeDescriptor>\r\n");
      }
      
    }
    
  }
  
  /// <summary>
  /// Encodes the whole buffer, writes it to Content and calls X when Content is non-null, then
  /// starts a fresh buffer. When Content is null, the text is dropped. Any exception is rethrown as
  /// a MIRORELException with code "mirorel:console_repsonse" and the original message.
  /// </summary>
  private void FlushOutput(FeedContext context) {
    try {
      byte[] data = Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(output.ToString());
      if ((context.Content != null)) {
        context.Content.fT(data);
        context.Content.X();
      }
      
      output = new TextBuilder();
    }
    catch (System.Exception ex) {
      throw new MelmeTro.MIRORELException("mirorel:console_repsonse", "Unable to write ect to the response.The write failed because of the following error." + CodecException.GetMessage(ex));
    }
    
  }
  
  /// <summary>
  /// Every type-name and operator comparison in this class goes through this helper.
  /// </summary>
  private static bool Matches(string value, string text) {
    return ObjectStack.AreStringsEqual<string, string>(value, text, 516, 634);
  }
  
  /// <summary>
  /// Only the values "datetime" and "date" count as date types.
  /// </summary>
  private static bool IsDateType(string typeName) {
    return Matches(typeName, "datetime") || Matches(typeName, "date");
  }
  
  /// <summary>
  /// Lowercases Filter and maps it to a CLR type name. For example, "Integer" gives System.Int32,
  /// "BOOL" gives System.Boolean, and any unrecognized value gives System.String. A Filter that
  /// fails the ld check is kept unchanged. Non-key columns with Cache set and a non-string type are
  /// then wrapped: "decimal" becomes "System.Nullable`1[System.Decimal]", while a key column of
  /// that type stays "System.Decimal".
  /// </summary>
  private string GetClrTypeName(BuildOptions column) {
    string typeName = column.Filter;
    if (!ExpressionEvaluator.ld(typeName))
    {
      typeName = typeName.ToLower();
      if ((Matches(typeName, "int") || Matches(typeName, "integer")))
        typeName = "System.Int32";
      else
        if (Matches(typeName, "long"))
        typeName = "System.Int64";
      else
        if (Matches(typeName, "decimal"))
        typeName = "System.Decimal";
      else
        if ((Matches(typeName, "boolean") || Matches(typeName, "bool")))
        typeName = "System.Boolean";
      else
        if (Matches(typeName, "double"))
        typeName = "System.Double";
      else
        if (IsDateType(typeName))
        typeName = "System.DateTime";
      else
        typeName = "System.String";
      
    }
    
    if ((!column.Recursive && column.Cache && !typeName.Equals("System.String")))
      typeName = "System.Nullable`1[" + typeName + "]";
    
    return typeName;
  }
  
  /// <summary>
  /// Starts with an empty key, no operation and no annotations; BuildSchema fills these in before
  /// any writer runs.
  /// </summary>
  public BdcModelBuilder() {
    entry = new CachedEntry();
    annotations = null;
    output = new TextBuilder();
    settings = new KeyValueMap<string,string>();
    entry.Lookup = null;
    keyColumns = new ArgumentTable();
    entry.Key = "";
  }
  void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
  {
    ApplyAnnotations(context, item);
  }

  void IFeedHandler.SetResponseHeaders(FeedContext context)
  {
    OnRequestStarted(context);
  }

  void IFeedHandler.WriteError(FeedContext context, MelmeTro.MIRORELException exception)
  {
    WriteErrorResponse(context, exception);
  }

  /// <summary>
  /// The model is built only when the feed framework reports that writing is complete.
  /// </summary>
  void IFeedHandler.CompleteWriting(FeedContext context)
  {
    BuildSchema(context);
  }
  
  /// <summary>The entity the model is built for: its name and the operation that reads it.</summary>
  private sealed class CachedEntry {
    /// <summary>
    /// Set from odata:title; it is the base of every method name, URL, parameter name and the
    /// download file name.
    /// </summary>
    internal string Key;
    /// <summary>
    /// Each column loop reads this operation's Attributes by index.
    /// </summary>
    internal OperationInfo Lookup;
  }
}
}

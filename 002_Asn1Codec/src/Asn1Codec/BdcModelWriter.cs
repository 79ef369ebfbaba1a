/*
 * Builds a Business Data Catalog model XML document that describes one OData entity, and sends it
 * to the response as a download. CompleteWriting is the entry point. It reads the current item's
 * odata:* values, resolves an auth token and picks the attribute list held in context.Sorter. It
 * then writes the document top-down into the shared builder through the Write*Method helpers.
 * Those helpers must run in the order Create, ReadSpecific, ReadAll, Update, Delete, because
 * Create opens the Identifiers and Methods elements and Delete closes every element up to Model.
 * Flush encodes and sends the builder and then starts a fresh one; a MIRORELException raised while
 * writing the methods replaces the partial model with a short error text.
 */
namespace Asn1Codec
{
    using System;
    using MelmeTro;


    internal sealed partial class BdcModelWriter : FeedStage, DateBound
    {
        /// <summary>
        /// Holds the whole response text. CompleteWriting and the Write* helpers append to it in
        /// document order, WriteError replaces it with a new one, and Flush sends it and then
        /// resets it after a successful write.
        /// </summary>
        private TextBuilder builder;

        /// <summary>
        /// State shared by every helper: Zone is the item from c.GetCurrentItem(), Lookup holds the
        /// lowercased key:value settings from ParseSettings, Sorter supplies the attributes that
        /// become fields, Unit holds the identifier attributes keyed by Separator, and Label is the
        /// entity name. Only the constructor creates this object, and no method here clears it.
        /// </summary>
        private EvdeFen.Functions.LDWEEK.WeekContext context;

        public void SetResponseHeaders(RequestContext c)
        {
        }

        /// <summary>
        /// Starts a new builder, so anything already built is discarded and the response carries
        /// only the error text. For example, error code 5 with message x gives
        /// "mirorel:ecode::5,mirorel:emessage::x". The text is flushed at once; if Flush fails, its
        /// MIRORELException goes to the caller.
        /// </summary>
        public void WriteError(RequestContext c, MIRORELException e)
        {
            this.builder = new TextBuilder();
            builder.Append(String.Format("mirorel:ecode::{0}", e.ErrorCode)).Append(",");
            this.builder.Append("mirorel:emessage::" + e.Message);
            this.Flush(c);
        }

        public void CompleteWriting(RequestContext c)
        {
            // Zone is taken from the request only while it still holds the constructor's null, so
            // a Zone set earlier is reused.
            if (context.Zone == null)
            {
                context.Zone = c.GetCurrentItem();
            }
            // A blank odata:title stops the method before anything is appended. This throw sits
            // outside the try block below, so it is not turned into an error response here and
            // reaches the caller.
            if (String.IsNullOrWhiteSpace(context.Zone.Y("odata:title")))
            {
                throw new MIRORELException("GetSharePointSchema", "The table must have a table name.");
            }
            this.context.Label = context.Zone.Y("odata:title");
            // The download name follows the entity label, for example Label "Order" gives
            // "Order.ect".
            string fileName = "EvdeFen.ect";
            if (!String.IsNullOrWhiteSpace(context.Label))
            {
                fileName = String.Format("{0}.ect", context.Label);
            }
            // The Content-Disposition value is passed through AG only when FindItem("") returns an
            // item; otherwise no attachment file name is set.
            if (c.FindItem("") != null)
            {
                c.FindItem("").AG("Content-Disposition", String.Format("attachment; filename={0}", fileName));
            }
            // Chooses where the attributes come from. When c.output.V.E() is above zero, the
            // object from c.output.V.o() is cast to KeywordBase and its GetInfo() becomes Sorter.
            // Otherwise the operation named by the item's _opname value is looked up in
            // c.output.Operations. The attribute loop further down dereferences Sorter, so one of
            // these branches has to set it.
            if (c.output.V.E() > 0)
            {
                KeywordBase keyword = (KeywordBase)c.output.V.o();
                if (keyword != null)
                {
                    context.Sorter = keyword.GetInfo();
                }
            }
            else
            {
                string opName = context.Zone.nt("_opname", false);
                if (opName != null)
                {
                    context.Sorter = (OperationInfo)c.output.Operations.Get(opName);
                }
            }

            string title = "";
            string link = "";
            string appName = "";
            // These keys are written in lowercase because ParseSettings lowercases every key it
            // stores in Lookup.
            string connectionSettingsKey = "odataconnectionsettingsid";
            string applicationIdKey = "targetapplicationid";
            string authModeKey = "authmode";
            // The token is searched for in four places, and the first non-null value wins: the
            // EvdeFenAuthToken form value, the MelmeTroAuthToken header, the form value named "@"
            // plus AuthToken, and finally an "@" segment in the request path. An empty but
            // non-null value ends the search, but it is not appended to the link below.
            WebContext web = ContextHolder.J();
            string token = web.GetRequest().GetFormValue(AuthFieldNames.EvdeFenAuthToken);
            if (token == null)
            {
                token = web.GetRequest().GetHeader(AuthFieldNames.MelmeTroAuthToken);
            }
            if (token == null)
            {
                token = web.GetRequest().GetFormValue("@" + AuthFieldNames.AuthToken);
            }
            if (token == null)
            {
                token = this.GetTokenFromPath(web.GetRequest());
            }
            if (context.Zone != null)
            {
                title = context.Zone.Y("odata:title");
                appName = context.Zone.Y("odata:appname");
                // The odata:sharepoint value is a comma-separated key:value list. Parsing it fills
                // Lookup, which later decides the connection settings id, the authentication mode,
                // the secure-store application id and the ReadAll comparison filter.
                if (!String.IsNullOrWhiteSpace(context.Zone.Y("odata:sharepoint")))
                {
                    string settings = context.Zone.Y("odata:sharepoint");
                    this.ParseSettings(settings);
                }
                if (!String.IsNullOrWhiteSpace(context.Zone.Y("odata:link")))
                {
                    link = context.Zone.Y("odata:link");
                    // Everything after the first "api.rsc/" (ordinal match) is cut off, so
                    // "…/api.rsc/Order" becomes "…/api.rsc/"; a link without that marker is kept
                    // whole. With token t1 the result is "…/api.rsc/@t1/", the same "@" segment
                    // form that GetTokenFromPath reads back.
                    int index = link.IndexOf("api.rsc/", StringComparison.Ordinal);
                    if (index > -1)
                    {
                        link = link.Substring(0, index) + "api.rsc/";
                    }
                    if (!String.IsNullOrWhiteSpace(token))
                    {
                        link = link + "@" + token + "/";
                    }
                }
            }
            // From here the document is written top-down. Each later Append must match the nesting
            // already opened, and the helpers called in the try block assume the Entity element is
            // open.
            builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
            builder.Append(String.Format("<Model xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" Name=\"{0} OData Schema\" xmlns=\"http://schemas.microsoft.com/windows/2007/BusinessDataCatalog\">\r\n", appName));
            builder.Append("  <LobSystems>\r\n");
            builder.Append("    <LobSystem Name=\"").Append(appName).Append("\" Type=\"OData\">\r\n");
            builder.Append("      <Properties>\r\n");
            // Optional settings add a Property only when their key is in Lookup. The
            // authentication mode falls back to PassThrough, both here for the metadata endpoint
            // and again below for the service instance.
            if (context.Lookup.ContainsKey(connectionSettingsKey))
            {
                builder.Append(String.Format("              <Property Name=\"ODataConnectionSettingsId\" Type=\"System.String\">{0}</Property>\r\n", context.Lookup.Get2(connectionSettingsKey)));
            }
            // The metadata URL is the trimmed link followed by "$metadata"; when odata:link is
            // blank, link stays empty and the value is just "$metadata".
            builder.Append("        <Property Name=\"ODataServiceMetadataUrl\" Type=\"System.String\">").Append(link + "$metadata").Append("</Property>\r\n");
            if (context.Lookup.ContainsKey(authModeKey))
            {
                builder.Append(String.Format("       <Property Name=\"ODataServiceMetadataAuthenticationMode\" Type=\"System.String\">{0}</Property>\r\n", context.Lookup.Get2(authModeKey)));
            }
            else
            {
				builder.Append("       <Property Name=\"ODataServiceMetadataAuthenticationMode\" Type=\"System.String\">PassThrough</Property>\r\n");
			}   
            builder.Append("        <Property Name=\"ODataServicesVersion\" Type=\"System.String\">2.0</Property>\r\n");
            builder.Append("        <Property Name=\"AllowInsecureTokenExchange\" Type=\"System.Boolean\">true</Property>\r\n");
            builder.Append("      </Properties>\r\n");
            builder.Append("      <AccessControlList>\r\n");
            builder.Append("        <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">\r\n");
            builder.Append("          <Right BdcRight=\"Edit\" />\r\n");
            builder.Append("          <Right BdcRight=\"Execute\" />\r\n");
            builder.Append("          <Right BdcRight=\"SelectableInClients\" />\r\n");
            builder.Append("          <Right BdcRight=\"SetPermissions\" />\r\n");
            builder.Append("        </AccessControlEntry>\r\n");
            builder.Append("      </AccessControlList>\r\n");
            builder.Append("      <LobSystemInstances>\r\n");
            // The instance name joins appName and title with a space, for example "Shop" and
            // "Order" give "Shop Order".
            this.builder.Append(String.Concat(new string[5]
            {
                "        <LobSystemInstance Name=\"",
                appName,
                " ",
                title,
                "\"> \r\n"
            }));
            builder.Append("         <Properties>\r\n");
            // The secure-store application id and provider are written as a pair, and only when
            // targetapplicationid was given in the settings.
            if (context.Lookup.ContainsKey(applicationIdKey))
            {
                builder.Append(String.Format("          <Property Name=\"SsoApplicationId\" Type=\"System.String\">{0}</Property>\r\n", context.Lookup.Get2(applicationIdKey)));
                builder.Append("          <Property Name=\"SsoProviderImplementation\" Type=\"System.String\">Microsoft.Office.SecureStoreService.Server.SecureStoreProvider, Microsoft.Office.SecureStoreService, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c</Property>\r\n");
            }
            // The service URL is the same trimmed, token-extended link used for metadata, without
            // the "$metadata" suffix.
            builder.Append(String.Format("          <Property Name=\"ODataServiceUrl\" Type=\"System.String\">{0}</Property>\r\n", link));
            if (context.Lookup.ContainsKey(authModeKey))
            {
                builder.Append(String.Format("          <Property Name=\"ODataServiceAuthenticationMode\" Type=\"System.String\">{0}</Property>\r\n", context.Lookup.Get2(authModeKey)));
            }
            else
            {                
				builder.Append("          <Property Name=\"ODataServiceAuthenticationMode\" Type=\"System.String\">PassThrough</Property>\r\n");
			}
            builder.Append("          <Property Name=\"ODataFormat\" Type=\"System.String\">application/atom+xml</Property>\r\n");
            builder.Append("          <Property Name=\"HttpHeaderSetAcceptLanguage\" Type=\"System.Boolean\">true</Property>\r\n");
            builder.Append("          <Property Name=\"AllowInsecureTokenExchange\" Type=\"System.Boolean\">true</Property>\r\n");            
            builder.Append("         </Properties>\r\n");
            builder.Append("        </LobSystemInstance>\r\n");
            builder.Append("      </LobSystemInstances>\r\n");
            builder.Append("      <Entities>\r\n");
            // The entity uses title for both its name and display name. Its namespace repeats the
            // model name, appName plus " OData Schema".
            this.builder.Append(String.Concat(new string[7]
            {
                "        <Entity Name=\"",
                title,
                "\" DefaultDisplayName=\"",
                title,
                "\" Namespace=\"",
                appName,
                " OData Schema\" Version=\"1.0.0.0\" EstimatedInstanceCount=\"2000\">\r\n"
            }));
            builder.Append("          <Properties>\r\n");
            builder.Append("            <Property Name=\"ExcludeFromOfflineClientForList\" Type=\"System.String\">false</Property>\r\n");
            builder.Append("          </Properties>\r\n");
            builder.Append("          <AccessControlList>\r\n");
            builder.Append("            <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">\r\n");
            builder.Append("              <Right BdcRight=\"Edit\" />\r\n");
            builder.Append("              <Right BdcRight=\"Execute\" />\r\n");
            builder.Append("              <Right BdcRight=\"SelectableInClients\" />\r\n");
            builder.Append("              <Right BdcRight=\"SetPermissions\" />\r\n");
            builder.Append("            </AccessControlEntry>\r\n");
            builder.Append("          </AccessControlList>\r\n");
            // Only MIRORELException is caught. The helpers' own checks, such as a comparison
            // column given without an operation, therefore become an error response, while any
            // other exception propagates to the caller.
            try
            {
                int i;
                // Every attribute flagged IncludeHidden is treated as an entity identifier and
                // stored in Unit under its Separator. The Create, ReadSpecific, Update and Delete
                // helpers read Unit for the Identifiers list, the key predicates and the key
                // parameters, so Unit must be filled before they run.
                for (i = 0; i < context.Sorter.attributes.GetCount(); i = i + 1)
                {
                    CompileOptions attribute = (CompileOptions)context.Sorter.attributes.GetAt(i);
                    if (attribute.IncludeHidden)
                    {
                        context.Unit.Put(attribute.Separator, attribute);
                    }
                }
                // The call order is fixed by the XML nesting. WriteCreateMethod opens Identifiers
                // and Methods, the next three add Method elements, and WriteDeleteMethod closes
                // Methods through Model.
                this.WriteCreateMethod();
                this.WriteReadSpecificMethod();
                this.WriteReadAllMethod();
                this.WriteUpdateMethod();
                this.WriteDeleteMethod();
                // Flush runs only after all five helpers succeed, so a failure sends the error
                // text instead of a half-written model.
                this.Flush(c);
            }
            catch (MIRORELException ex)
            {
                this.WriteError(c, ex);
            }
        }


        private string GetTokenFromPath(HttpRequestWrapper c)
        {
            string token = null;
            string requestUri = c.GetRequestUri();
            string filePath = c.GetFilePath();
            string path = ByteConverter.SubstringFrom(requestUri, filePath.Length);
            if (path.Length > 1)
            {
                string[] parts = path.Split(new string[1] { "/" }, System.StringSplitOptions.None);
                int index = 0;
                while (index < parts.Length)
                {
                    string part = parts[index];
                    // A segment that is a lone "@" is skipped, so an empty token is never
                    // returned.
                    if (part.StartsWith("@", StringComparison.Ordinal) && part.Length > 1)
                    {
                        token = part.Substring(1);
                        break;
                    }
                    index = index + 1;
                }
            }
            return token;
        }

        /// <summary>
        /// Splits c on commas and stores each key:value entry in context.Lookup. For example,
        /// "authmode:Windows,targetapplicationid:App1" yields two entries.
        /// </summary>
        private void ParseSettings(string c)
        {
            string[] parts = c.Split(new string[1] { "," }, System.StringSplitOptions.None);
            int index = 0;
            while (index < parts.Length)
            {
                // Only the first colon separates key from value, so "authmode:a:b" stores "a:b".
                // Entries without any colon are skipped.
                int separator = parts[index].IndexOf(":");
                if (separator < 0)
                {
                    index = index + 1;
                    continue;
                }
                string key = parts[index].Substring(0, separator);
                string value = parts[index].Substring(separator + 1);
                // Entries with a blank key or value are dropped. Nothing is trimmed, so in "a:1,
                // b:2" the second key is stored as " b" and does not match a lookup for "b".
                if (!String.IsNullOrWhiteSpace(key) && !String.IsNullOrWhiteSpace(value))
                {
                    // Lowercasing the key lets "AuthMode" and "authmode" reach the same entry,
                    // while the value keeps its case.
                    context.Lookup.Put(key.ToLower(), value);
                }
                index = index + 1;
            }
        }

        public void WriteEntry(RequestContext c, FeedElement e)
        {
        }

        private void WriteReadAllMethod()
        {
            string collectionName = context.Label + "s";
            string limitName = "Limit" + collectionName;
            string entityUrl = String.Format("{0}?$top=@Limit{1}", context.Label, collectionName);
            string limit = "500";
            string comparisonColumnKey = "comparisoncolumn";
            string comparisonOperationKey = "comparisonoperation";
            string comparisonValueKey = "comparisonvalue";
            string operation = "";
            string column = "";
            string comparisonValue = "";
            bool hasComparison = false;
            if (!String.IsNullOrWhiteSpace(context.Zone.Y("odata:limit")))
            {
                limit = context.Zone.Y("odata:limit");
            }
            // The comparison value is read even without a column, but it is only written when
            // hasComparison is set; without it the default value is empty.
            if (context.Lookup.ContainsKey(comparisonValueKey))
            {
                comparisonValue = context.Lookup.Get2(comparisonValueKey);
            }
            if (context.Lookup.ContainsKey(comparisonColumnKey))
            {
                // A column given without an operation throws here. CompleteWriting catches this
                // and sends the error text instead of the model.
                if (!context.Lookup.ContainsKey(comparisonOperationKey))
                {
                    throw new MIRORELException("GetSharePointSchema", "ComparisonOperation is required.");
                }
                operation = context.Lookup.Get2(comparisonOperationKey);
                column = context.Lookup.Get2(comparisonColumnKey);
                entityUrl = entityUrl + "/?$filter=@Comparison";
                hasComparison = true;
            }
            this.builder.Append("            <Method Name=\"ReadAll").Append(context.Label).Append("\" DefaultDisplayName=\"Read All ").Append(context.Label).Append("\" IsStatic=\"false\">\r\n");
            this.builder.Append("              <Properties>\r\n");
            this.builder.Append("                <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/").Append(entityUrl).Append("</Property>\r\n");
            this.builder.Append("              </Properties>\r\n");
            this.builder.Append("              <AccessControlList>\r\n");
            this.builder.Append("                <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">\r\n");
            this.builder.Append("                  <Right BdcRight=\"Edit\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"Execute\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"SelectableInClients\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"SetPermissions\" />\r\n");
            this.builder.Append("                </AccessControlEntry>\r\n");
            this.builder.Append("              </AccessControlList>\r\n");
            this.builder.Append("              <FilterDescriptors>\r\n");
            this.builder.Append("                <FilterDescriptor Name=\"LimitFilter\" DefaultDisplayName=\"LimitFilter\" Type=\"Limit\"/>\r\n");
            if (hasComparison)
            {
                // The descriptor's Comparator is always written as Equals; the chosen operator
                // appears only in the ODataFilterUrl property below.
                this.builder.Append(String.Format("                <FilterDescriptor Name=\"ComparisonFilter\" DefaultDisplayName=\"ComparisonFilter\" Type=\"Comparison\" FilterField=\"{0}\">\r\n", column));
                this.builder.Append("                  <Properties>\r\n");
                this.builder.Append("                    <Property Name=\"Comparator\" Type=\"System.String\">Equals</Property>\r\n");
                this.builder.Append("                  </Properties>\r\n");
                this.builder.Append("                </FilterDescriptor>\r\n");
            }
            this.builder.Append("              </FilterDescriptors>\r\n");
            this.builder.Append("              <Parameters>\r\n");
            this.builder.Append(String.Format("                <Parameter Name=\"@{0}\" Direction=\"In\">\r\n", limitName));
            this.builder.Append(String.Concat(new string[5]
            {
                "                  <TypeDescriptor Name=\"",
                limitName,
                "\" DefaultDisplayName=\"",
                limitName,
                "\" TypeName=\"System.Int32\" AssociatedFilter=\"LimitFilter\">\r\n"
            }));
            this.builder.Append("                    <Properties>\r\n");
            this.builder.Append("                      <Property Name=\"LogicalOperatorWithPrevious\" Type=\"System.String\">None</Property>\r\n");
            this.builder.Append("                      <Property Name=\"Order\" Type=\"System.String\">0</Property>\r\n");
            this.builder.Append("                    </Properties>\r\n");
            this.builder.Append("                    <DefaultValues>\r\n");
            this.builder.Append(String.Concat(new string[5]
            {
                "                      <DefaultValue MethodInstanceName=\"ReadAll",
                context.Label,
                "\" Type=\"System.Int32\">",
                limit,
                "</DefaultValue>\r\n"
            }));
            this.builder.Append("                    </DefaultValues>\r\n");
            this.builder.Append("                  </TypeDescriptor>\r\n");
            this.builder.Append("                </Parameter>\r\n");
            if (hasComparison)
            {
                this.builder.Append("                <Parameter Name=\"@Comparison\" Direction=\"In\">\r\n");
                this.builder.Append("                  <TypeDescriptor Name=\"Comparison\" DefaultDisplayName=\"Comparison\" TypeName=\"System.String\" AssociatedFilter=\"ComparisonFilter\">\r\n");
                this.builder.Append("                    <Properties>\r\n");
                // Maps the operation symbol to an OData operator: "=" to eq, "!=" to ne, ">" to
                // gt, ">=" to ge, "<" to lt, "<=" to le. Any other text, including an empty one,
                // falls back to eq. For example, column Price with ">=" gives "Price ge
                // '@Comparison'". Matching is exact and ordinal, so a symbol with spaces around it
                // also ends up as eq.
                if (operation.Equals("="))
                {
                    this.builder.Append(String.Format("                      <Property Name=\"ODataFilterUrl\" Type=\"System.String\">{0} eq '@Comparison'</Property>\r\n", column));
                }
                else
                {
                    if (operation.Equals("!="))
                    {
                        this.builder.Append(String.Format("                      <Property Name=\"ODataFilterUrl\" Type=\"System.String\">{0} ne '@Comparison'</Property>\r\n", column));
                    }
                    else
                    {
                        if (operation.Equals(">"))
                        {
                            this.builder.Append(String.Format("                      <Property Name=\"ODataFilterUrl\" Type=\"System.String\">{0} gt '@Comparison'</Property>\r\n", column));
                        }
                        else
                        {
                            if (operation.Equals(">="))
                            {
                                this.builder.Append(String.Format("                      <Property Name=\"ODataFilterUrl\" Type=\"System.String\">{0} ge '@Comparison'</Property>\r\n", column));
                            }
                            else
                            {
                                if (operation.Equals("<"))
                                {
                                    this.builder.Append(String.Format("                      <Property Name=\"ODataFilterUrl\" Type=\"System.String\">{0} lt '@Comparison'</Property>\r\n", column));
                                }
                                else
                                {
                                    if (operation.Equals("<="))
                                    {
                                        this.builder.Append(String.Format("                      <Property Name=\"ODataFilterUrl\" Type=\"System.String\">{0} le '@Comparison'</Property>\r\n", column));
                                    }
                                    else
                                    {
                                        this.builder.Append(String.Format("                      <Property Name=\"ODataFilterUrl\" Type=\"System.String\">{0} eq '@Comparison'</Property>\r\n", column));
                                    }
                                }
                            }
                        }
                    }
                }
                // And joins this filter to the limit filter, whose own entry above uses None
                // because it comes first at the same Order.
                this.builder.Append("                      <Property Name=\"LogicalOperatorWithPrevious\" Type=\"System.String\">And</Property>\r\n");
                this.builder.Append("                      <Property Name=\"Order\" Type=\"System.String\">0</Property>\r\n");
                this.builder.Append("                    </Properties>\r\n");
                this.builder.Append("                    <DefaultValues>\r\n");
                this.builder.Append(String.Concat(new string[5]
                {
                    "                      <DefaultValue MethodInstanceName=\"ReadAll",
                    context.Label,
                    "\" Type=\"System.String\">",
                    comparisonValue,
                    "</DefaultValue>\r\n"
                }));
                this.builder.Append("                    </DefaultValues>\r\n");
                this.builder.Append("                  </TypeDescriptor>\r\n");
                this.builder.Append("                </Parameter>\r\n");
            }
            // The return parameter is a collection whose single element type is a DynamicType
            // named after Label, with one child descriptor per attribute from
            // WriteTypeDescriptors.
            this.builder.Append(String.Format("                <Parameter Name=\"@{0}\" Direction=\"Return\">\r\n", collectionName));
            this.builder.Append(String.Concat(new string[5]
            {
                "                  <TypeDescriptor Name=\"",
                collectionName,
                "\" DefaultDisplayName=\"",
                collectionName,
                "\" TypeName=\"Microsoft.BusinessData.Runtime.IDynamicTypeEnumerator\"  IsCollection=\"true\">\r\n"
            }));
            this.builder.Append("                    <TypeDescriptors>\r\n");
            this.builder.Append(String.Concat(new string[5]
            {
                "                      <TypeDescriptor Name=\"",
                context.Label,
                "\" DefaultDisplayName=\"",
                context.Label,
                "\" TypeName=\"Microsoft.BusinessData.Runtime.DynamicType\">\r\n"
            }));
            this.builder.Append("                        <TypeDescriptors>\r\n");
            this.WriteTypeDescriptors();
            this.builder.Append("                        </TypeDescriptors>\r\n");
            this.builder.Append("                      </TypeDescriptor>\r\n");
            this.builder.Append("                    </TypeDescriptors>\r\n");
            this.builder.Append("                  </TypeDescriptor>\r\n");
            this.builder.Append("                </Parameter>\r\n");
            this.builder.Append("              </Parameters>\r\n");
            this.builder.Append("              <MethodInstances>\r\n");
            // The Finder instance is marked Default, and its return path names the collection
            // descriptor written above, for example "Orders".
            this.builder.Append(String.Concat(new string[7]
            {
                "                <MethodInstance Name=\"ReadAll",
                context.Label,
                "\" Type=\"Finder\" Default=\"true\" ReturnParameterName=\"@",
                collectionName,
                "\" ReturnTypeDescriptorPath=\"",
                collectionName,
                "\">\r\n"
            }));
            this.builder.Append("                  <AccessControlList>\r\n");
            this.builder.Append("                    <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">\r\n");
            this.builder.Append("                      <Right BdcRight=\"Edit\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"Execute\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"SelectableInClients\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"SetPermissions\" />\r\n");
            this.builder.Append("                    </AccessControlEntry>\r\n");
            this.builder.Append("                  </AccessControlList>\r\n");
            this.builder.Append("                </MethodInstance>\r\n");
            this.builder.Append("              </MethodInstances>\r\n");
            this.builder.Append("            </Method>\r\n");
        }

        private void WriteDeleteMethod()
        {
            this.builder.Append("            <Method Name=\"Delete").Append(context.Label).Append("\" DefaultDisplayName=\"Delete ").Append(context.Label).Append("\" IsStatic=\"false\">\r\n");
            this.builder.Append("              <Properties>\r\n");
            string keyPredicate = "";
            ArrayListEnumerator keys = context.Unit.GetKeyList();
            while (keys.HasNext())
            {
                string name = (string)keys.Next();
                // A separator is added before every key except the first, so a single key Id gives
                // "Id='@Id'" with no trailing comma.
                if (keyPredicate.Length > 0)
                {
                    keyPredicate = keyPredicate + ", ";
                }
                keyPredicate = String.Concat(new string[5]
                {
                    keyPredicate,
                    name,
                    "='@",
                    name,
                    "'"
                });
            }
            this.builder.Append("                <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/").Append(context.Label).Append(String.Format("({0})</Property>\r\n", keyPredicate));
            this.builder.Append("              </Properties>\r\n");
            this.builder.Append("              <AccessControlList>\r\n");
            this.builder.Append("                <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">\r\n");
            this.builder.Append("                  <Right BdcRight=\"Edit\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"Execute\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"SelectableInClients\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"SetPermissions\" />\r\n");
            this.builder.Append("                </AccessControlEntry>\r\n");
            this.builder.Append("              </AccessControlList>\r\n");
            this.builder.Append("              <Parameters>\r\n");
            keys = context.Unit.GetKeyList();
            while (keys.HasNext())
            {
                string name = (string)keys.Next();
                // Each identifier becomes an In parameter named like its placeholder in the URL
                // ("@Id"). Its TypeDescriptor carries IdentifierName and the type that GetTypeName
                // derives from the Unit entry.
                this.builder.Append(String.Format("                <Parameter Name=\"@{0}\" Direction=\"In\">\r\n", name));
                this.builder.Append(String.Concat(new string[9]
                {
                    "                  <TypeDescriptor Name=\"",
                    name,
                    "\" DefaultDisplayName=\"",
                    name,
                    "\" TypeName=\"",
                    this.GetTypeName((CompileOptions)context.Unit.Get(name)),
                    "\" IdentifierName=\"",
                    name,
                    "\" />\r\n"
                }));
                this.builder.Append("                </Parameter>\r\n");
            }
            this.builder.Append("              </Parameters>\r\n");
            this.builder.Append("              <MethodInstances>\r\n");
            this.builder.Append(String.Format("                <MethodInstance Name=\"Delete{0}\" Type=\"Deleter\">\r\n", context.Label));
            this.builder.Append("                  <AccessControlList>\r\n");
            this.builder.Append("                    <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">\r\n");
            this.builder.Append("                      <Right BdcRight=\"Edit\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"Execute\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"SelectableInClients\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"SetPermissions\" />\r\n");
            this.builder.Append("                    </AccessControlEntry>\r\n");
            this.builder.Append("                  </AccessControlList>\r\n");
            this.builder.Append("                </MethodInstance>\r\n");
            this.builder.Append("              </MethodInstances>\r\n");
            this.builder.Append("            </Method>\r\n");
            // These closing tags end elements opened by WriteCreateMethod and CompleteWriting;
            // moving or dropping any of them leaves the document unbalanced.
            this.builder.Append("          </Methods>\r\n");
            this.builder.Append("        </Entity>\r\n");
            this.builder.Append("      </Entities>\r\n");
            this.builder.Append("    </LobSystem>\r\n");
            this.builder.Append("  </LobSystems>\r\n");
            this.builder.Append("</Model>\r\n");
        }

        /// <summary>
        /// Writes the Updater method. It addresses one row with the same key predicate as Delete
        /// and ReadSpecific, and takes every attribute as an In parameter; it has no return
        /// parameter.
        /// </summary>
        private void WriteUpdateMethod()
        {
            string fieldFlag = "UpdaterField";
            this.builder.Append("            <Method Name=\"Update").Append(context.Label).Append("\" DefaultDisplayName=\"Update ").Append(context.Label).Append("\" IsStatic=\"false\">\r\n");
            this.builder.Append("              <Properties>\r\n");
            string keyPredicate = "";
            ArrayListEnumerator keys = context.Unit.GetKeyList();
            while (keys.HasNext())
            {
                string name = (string)keys.Next();
                if (keyPredicate.Length > 0)
                {
                    keyPredicate = keyPredicate + ", ";
                }
                keyPredicate = String.Concat(new string[5]
                {
                    keyPredicate,
                    name,
                    "='@",
                    name,
                    "'"
                });
            }
            this.builder.Append("                <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/").Append(context.Label).Append(String.Format("({0})</Property>\r\n", keyPredicate));
            this.builder.Append("              </Properties>\r\n");
            this.builder.Append("              <AccessControlList>\r\n");
            this.builder.Append("                <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">\r\n");
            this.builder.Append("                  <Right BdcRight=\"Edit\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"Execute\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"SelectableInClients\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"SetPermissions\" />\r\n");
            this.builder.Append("                </AccessControlEntry>\r\n");
            this.builder.Append("              </AccessControlList>\r\n");
            this.builder.Append("              <Parameters>\r\n");
            // Every attribute, identifiers included, becomes an In parameter flagged
            // UpdaterField="true".
            this.WriteParameters(fieldFlag);
            this.builder.Append("              </Parameters>\r\n");
            this.builder.Append("              <MethodInstances>\r\n");
            this.builder.Append(String.Format("                <MethodInstance Name=\"Update{0}\" Type=\"Updater\">\r\n", context.Label));
            this.builder.Append("                  <AccessControlList>\r\n");
            this.builder.Append("                    <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">\r\n");
            this.builder.Append("                      <Right BdcRight=\"Edit\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"Execute\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"SelectableInClients\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"SetPermissions\" />\r\n");
            this.builder.Append("                    </AccessControlEntry>\r\n");
            this.builder.Append("                  </AccessControlList>\r\n");
            this.builder.Append("                </MethodInstance>\r\n");
            this.builder.Append("              </MethodInstances>\r\n");
            this.builder.Append("            </Method>\r\n");
        }

        /// <summary>
        /// Writes the SpecificFinder method. It takes one In parameter per identifier in Unit and
        /// returns a single DynamicType named after Label, whose child descriptors come from
        /// WriteTypeDescriptors.
        /// </summary>
        private void WriteReadSpecificMethod()
        {
            this.builder.Append("            <Method Name=\"ReadSpecific").Append(context.Label).Append("\" DefaultDisplayName=\"Read Specific ").Append(context.Label).Append("\" IsStatic=\"false\">\r\n");
            string keyPredicate = "";
            ArrayListEnumerator keys = context.Unit.GetKeyList();
            while (keys.HasNext())
            {
                string name = (string)keys.Next();
                if (keyPredicate.Length > 0)
                {
                    keyPredicate = keyPredicate + ", ";
                }
                keyPredicate = String.Concat(new string[5]
                {
                    keyPredicate,
                    name,
                    "='@",
                    name,
                    "'"
                });
            }
            this.builder.Append("              <Properties>\r\n");
            this.builder.Append("                <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/").Append(context.Label).Append(String.Format("({0})</Property>\r\n", keyPredicate));
            this.builder.Append("              </Properties>\r\n");
            // The same four rights for authenticated users are repeated at every level: LobSystem,
            // Entity, Method and MethodInstance.
            this.builder.Append("              <AccessControlList>\r\n");
            this.builder.Append("                <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">\r\n");
            this.builder.Append("                  <Right BdcRight=\"Edit\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"Execute\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"SelectableInClients\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"SetPermissions\" />\r\n");
            this.builder.Append("                </AccessControlEntry>\r\n");
            this.builder.Append("              </AccessControlList>\r\n");
            this.builder.Append("              <Parameters>\r\n");
            keys = context.Unit.GetKeyList();
            while (keys.HasNext())
            {
                string name = (string)keys.Next();
                this.builder.Append(String.Format("                <Parameter Name=\"@{0}\" Direction=\"In\">\r\n", name));
                this.builder.Append(String.Concat(new string[9]
                {
                    "                  <TypeDescriptor Name=\"",
                    name,
                    "\" DefaultDisplayName=\"",
                    name,
                    "\" TypeName=\"",
                    this.GetTypeName((CompileOptions)context.Unit.Get(name)),
                    "\" IdentifierName=\"",
                    name,
                    "\"/>\r\n"
                }));
                this.builder.Append("                </Parameter>\r\n");
            }
            this.builder.Append(String.Format("                <Parameter Name=\"@{0}\" Direction=\"Return\">\r\n", context.Label));
            this.builder.Append(String.Concat(new string[5]
            {
                "                  <TypeDescriptor Name=\"",
                context.Label,
                "\" DefaultDisplayName=\"",
                context.Label,
                "\" TypeName=\"Microsoft.BusinessData.Runtime.DynamicType\">\r\n"
            }));
            this.builder.Append("                    <TypeDescriptors>\r\n");
            this.WriteTypeDescriptors();
            this.builder.Append("                    </TypeDescriptors>\r\n");
            this.builder.Append("                  </TypeDescriptor>\r\n");
            this.builder.Append("                </Parameter>\r\n");
            this.builder.Append("              </Parameters>\r\n");
            this.builder.Append("              <MethodInstances>\r\n");
            // The instance is marked Default, and its return path points at the descriptor named
            // Label that was written just above.
            this.builder.Append(String.Concat(new string[7]
            {
                "                <MethodInstance Name=\"ReadSpecific",
                context.Label,
                "\" Type=\"SpecificFinder\" Default=\"true\" ReturnParameterName=\"@",
                context.Label,
                "\" ReturnTypeDescriptorPath=\"",
                context.Label,
                "\">\r\n"
            }));
            this.builder.Append("                  <AccessControlList>\r\n");
            this.builder.Append("                    <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">\r\n");
            this.builder.Append("                      <Right BdcRight=\"Edit\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"Execute\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"SelectableInClients\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"SetPermissions\" />\r\n");
            this.builder.Append("                    </AccessControlEntry>\r\n");
            this.builder.Append("                  </AccessControlList>\r\n");
            this.builder.Append("                </MethodInstance>\r\n");
            this.builder.Append("              </MethodInstances>\r\n");
            this.builder.Append("            </Method>\r\n");
        }

        /// <summary>
        /// Besides the Creator method, this writes the entity's Identifiers list (one Identifier
        /// per Unit key) and opens the Methods element. It must therefore be the first helper
        /// called, and WriteDeleteMethod relies on it to open what it later closes.
        /// </summary>
        private void WriteCreateMethod()
        {
            string createName = "Create" + context.Label;
            string fieldFlag = "CreatorField";
            this.builder.Append("          <Identifiers>\r\n");
            ArrayListEnumerator keys = context.Unit.GetKeyList();
            while (keys.HasNext())
            {
                string name = (string)keys.Next();
                this.builder.Append(String.Concat(new string[5]
                {
                    "            <Identifier Name=\"",
                    name,
                    "\" TypeName=\"",
                    this.GetTypeName((CompileOptions)context.Unit.Get(name)),
                    "\" />\r\n"
                }));
            }
            this.builder.Append("          </Identifiers>\r\n");
            this.builder.Append("          <Methods>\r\n");
            this.builder.Append("            <Method Name=\"Create").Append(context.Label).Append("\" DefaultDisplayName=\"Create ").Append(context.Label).Append("\" IsStatic=\"false\">\r\n");
            this.builder.Append("              <Properties>\r\n");
            this.builder.Append("                <Property Name=\"ODataEntityUrl\" Type=\"System.String\">/").Append(context.Label).Append("</Property>\r\n");
            this.builder.Append("              </Properties>\r\n");
            this.builder.Append("              <AccessControlList>\r\n");
            this.builder.Append("                <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">\r\n");
            this.builder.Append("                  <Right BdcRight=\"Edit\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"Execute\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"SelectableInClients\" />\r\n");
            this.builder.Append("                  <Right BdcRight=\"SetPermissions\" />\r\n");
            this.builder.Append("                </AccessControlEntry>\r\n");
            this.builder.Append("              </AccessControlList>\r\n");
            this.builder.Append("              <Parameters>\r\n");
            // Every attribute becomes an In parameter flagged CreatorField="true". The return
            // parameter and instance reuse createName, for example "CreateOrder".
            this.WriteParameters(fieldFlag);
            this.builder.Append("                <Parameter Name=\"@").Append(createName).Append("\" Direction=\"Return\">\r\n");
            this.builder.Append("                  <TypeDescriptor Name=\"").Append(createName).Append("\" DefaultDisplayName=\"").Append(createName).Append("\" TypeName=\"Microsoft.BusinessData.Runtime.DynamicType\">\r\n");
            this.builder.Append("                    <TypeDescriptors>\r\n");
            this.WriteTypeDescriptors();
            this.builder.Append("                    </TypeDescriptors>\r\n");
            this.builder.Append("                  </TypeDescriptor>\r\n");
            this.builder.Append("                </Parameter>\r\n");
            this.builder.Append("              </Parameters>\r\n");
            this.builder.Append("              <MethodInstances>\r\n");
            this.builder.Append("                <MethodInstance Name=\"").Append(createName).Append("\" Type=\"Creator\" ReturnParameterName=\"@").Append(createName).Append("\" ReturnTypeDescriptorPath=\"").Append(createName).Append("\">\r\n");
            this.builder.Append("                  <AccessControlList>\r\n");
            this.builder.Append("                    <AccessControlEntry Principal=\"STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string\">\r\n");
            this.builder.Append("                      <Right BdcRight=\"Edit\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"Execute\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"SelectableInClients\" />\r\n");
            this.builder.Append("                      <Right BdcRight=\"SetPermissions\" />\r\n");
            this.builder.Append("                    </AccessControlEntry>\r\n");
            this.builder.Append("                  </AccessControlList>\r\n");
            this.builder.Append("                </MethodInstance>\r\n");
            this.builder.Append("              </MethodInstances>\r\n");
            this.builder.Append("            </Method>\r\n");
        }

        /// <summary>
        /// Writes one In parameter per attribute, in Sorter's order. c is the flag attribute
        /// written with value true, such as "CreatorField". Identifier attributes also get
        /// IdentifierName. For example, Separator Id with type System.Int32 and flag UpdaterField
        /// gives TypeDescriptor Name="Id" DefaultDisplayName="Id" TypeName="System.Int32"
        /// IdentifierName="Id" UpdaterField="true".
        /// </summary>
        private void WriteParameters(string c)
        {
            int index = 0;
            while (index < context.Sorter.attributes.GetCount())
            {
                CompileOptions attribute = (CompileOptions)context.Sorter.attributes.GetAt(index);
                string typeName = this.GetTypeName(attribute);
                this.builder.Append("                <Parameter Name=\"@").Append(attribute.Separator).Append("\" Direction=\"In\">\r\n");
                this.builder.Append("                  <TypeDescriptor Name=\"").Append(attribute.Separator).Append("\" DefaultDisplayName=\"").Append(attribute.Separator).Append("\" TypeName=\"").Append(typeName).Append("\" ").Append(attribute.IncludeHidden ? String.Format("IdentifierName=\"{0}\" ", attribute.Separator) : "").Append(c).Append("=\"true\">\r\n");
                // Date fields get UTC normalization. This check compares Filter case-sensitively,
                // while GetTypeName lowercases it, so a Filter of "DateTime" gets System.DateTime
                // but no Interpretation element.
                if (attribute.Filter == "datetime" || attribute.Filter == "date")
                {
                    this.builder.Append("                    <Interpretation>\r\n");
                    this.builder.Append("                      <NormalizeDateTime LobDateTimeMode=\"UTC\"/>\r\n");
                    this.builder.Append("                    </Interpretation>\r\n");
                }
                this.builder.Append("                  </TypeDescriptor>\r\n");
                this.builder.Append("                </Parameter>\r\n");
                index = index + 1;
            }
        }

        /// <summary>
        /// Writes one child TypeDescriptor per attribute for the return types of Create,
        /// ReadSpecific and ReadAll. Date fields get UTC normalization; other identifiers get
        /// IdentifierName and ReadOnly="true". The date branch is checked first, so a date
        /// identifier is written without IdentifierName.
        /// </summary>
        private void WriteTypeDescriptors()
        {
            int index = 0;
            while (index < context.Sorter.attributes.GetCount())
            {
                CompileOptions attribute = (CompileOptions)context.Sorter.attributes.GetAt(index);
                string typeName = this.GetTypeName(attribute);
                if (attribute.Filter == "datetime" || attribute.Filter == "date")
                {
                    this.builder.Append("                      <TypeDescriptor Name=\"").Append(attribute.Separator).Append("\"").Append(" DefaultDisplayName=\"").Append(attribute.Separator).Append("\" TypeName=\"").Append(typeName).Append("\">\r\n");
                    this.builder.Append("                        <Interpretation>\r\n");
                    this.builder.Append("                          <NormalizeDateTime LobDateTimeMode=\"UTC\"/>\r\n");
                    this.builder.Append("                        </Interpretation>\r\n");
                    this.builder.Append("                      </TypeDescriptor>\r\n");
                }
                else
                {
                    if (attribute.IncludeHidden)
                    {
                        this.builder.Append("                      <TypeDescriptor Name=\"").Append(attribute.Separator).Append("\" DefaultDisplayName=\"").Append(attribute.Separator).Append("\" TypeName=\"").Append(typeName).Append("\" IdentifierName=\"").Append(attribute.Separator).Append("\" ReadOnly=\"true\"").Append(" ></TypeDescriptor>\r\n");
                    }
                    else
                    {
                        this.builder.Append("                      <TypeDescriptor Name=\"").Append(attribute.Separator).Append("\" DefaultDisplayName=\"").Append(attribute.Separator).Append("\" TypeName=\"").Append(typeName).Append("\"></TypeDescriptor>\r\n");
                    }
                }
                index = index + 1;
            }
        }

        /// <summary>
        /// Encodes the builder text with PemEncodingHelper.EncodeWithSpecialCharset, then passes
        /// the bytes to c.source.u and calls c.source.X. Both calls happen only when c.source is
        /// set; when it is null, nothing is sent but the builder is still reset.
        /// </summary>
        private void Flush(RequestContext c)
        {
            try
            {
                byte[] bytes = PemEncodingHelper.EncodeWithSpecialCharset(this.builder.ToString());
                if (c.source != null)
                {
                    c.source.u(bytes);
                    c.source.X();
                }
                // Resetting here lets the next write start from an empty document. If encoding or
                // writing throws first, the builder keeps its text.
                this.builder = new TextBuilder();
            }
            catch (Exception ex)
            {
                // Any failure, of any exception type, is wrapped in a MIRORELException that
                // carries the text from MimeCodecException.GetExceptionText.
                throw new MIRORELException("mirorel:console_repsonse", "Unable to write ect to the response.The write failed because of the following error." + MimeCodecException.GetExceptionText(ex));
            }
        }

        /// <summary>
        /// Maps the attribute's Filter, compared in lowercase, to a CLR type name. Unknown names
        /// become System.String, and a blank Filter skips the mapping. For example, "Integer" gives
        /// System.Int32 and "date" gives System.DateTime.
        /// </summary>
        private string GetTypeName(CompileOptions c)
        {
            string typeName = c.Filter;
            if (!String.IsNullOrWhiteSpace(typeName))
            {
                switch (typeName.ToLower())
                {
                    case "int":
                    case "integer":
                        typeName = "System.Int32";
                        break;
                    case "long":
                        typeName = "System.Int64";
                        break;
                    case "decimal":
                        typeName = "System.Decimal";
                        break;
                    case "boolean":
                    case "bool":
                        typeName = "System.Boolean";
                        break;
                    case "double":
                        typeName = "System.Double";
                        break;
                    case "datetime":
                    case "date":
                        typeName = "System.DateTime";
                        break;
                    default:
                        typeName = "System.String";
                        break;
                }
            }
            // Non-identifier attributes that are IsActive get a nullable wrapper unless they are
            // strings. For example, System.Int32 becomes "System.Nullable`1[System.Int32]", while
            // identifiers keep the plain type.
            if (!c.IncludeHidden && c.IsActive && !typeName.Equals("System.String"))
            {
                typeName = "System.Nullable`1[" + typeName + "]";
            }
            return typeName;
        }

        /// <summary>
        /// Starts with no Zone, no Sorter, an empty Label and empty Lookup and Unit tables.
        /// CompleteWriting fills Zone and Sorter before any helper reads them.
        /// </summary>
        public BdcModelWriter()
        {
            this.context = new EvdeFen.Functions.LDWEEK.WeekContext();
            context.Zone = null;
            this.builder = new TextBuilder();
            context.Lookup = new TypedHashtable<string, string>();
            context.Sorter = null;
            context.Unit = new ObjectHashtable();
            context.Label = "";
        }
    }
}

/*
 * Writes an OData $metadata (EDMX) document whose XML form depends on the writer's ODataVersion,
 * and turns alias keywords into operation calls or generated code. MetadataWriter writes the
 * document header lazily, on the first WriteEntry or CompleteWriting call, and headerState makes
 * sure it is written only once. Each entry becomes an EntityType, ComplexType or Action
 * definition, which goes straight into OutputBuffer. The matching EntitySet, Singleton or import
 * lines are collected in ResponseNote and written only when CompleteWriting builds the
 * EntityContainer and closes the Schema and Edmx elements. AliasKeyword holds an alias name and a
 * table of keyword templates. At run time it renders the templates into a new item and runs the
 * named operation on it; at compile time it writes an equivalent constructor call through a
 * DefaultCodeBuilder.
 */
namespace Asn1Codec {

    /// <summary>
    /// Metadata Provider. The $metadata endpoint exposes a entity data model (EDM) that provides an
    /// abstract view of the data exposed by an OData service. This allows code up the stack the
    /// opportunity to know what entity types the server exposed, what the entity types look like,
    /// what operations can be done on the entity types, where those entity types will be provided in
    /// the URI space of the service and how the links between the entity types are depicted.
    /// </summary>
    internal sealed partial class MetadataWriter : ODataResponseWriter {
        public OutputStream Context;
        internal MelmeTro.MIRORELException LastError;
        /// <summary>
        /// IsEnabled records whether BeginDocument has already run. The constructor sets it to
        /// false, and BeginDocument sets it to true before writing anything, so each writer emits
        /// the Edmx header at most once.
        /// </summary>
        private execmodel.Debug.AssertState headerState;

        /// <summary>
        /// Closes the document. If no entry was written, the header is written first, so an empty
        /// model still yields a complete Edmx skeleton with an empty EntityContainer. The container
        /// body is ResponseNote, so it comes after every EntityType, ComplexType and Action
        /// definition already in OutputBuffer.
        /// </summary>
        public override void CompleteWriting(RequestContext request) {
            if (!headerState.IsEnabled) {
                this.BeginDocument(request);
            }
            OutputBuffer.Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>(ODataResponseWriter.TripleIndent, "<EntityContainer Name=\"", DatabaseName, "\"", 'ɐ', 633));
            // The m:IsDefaultEntityContainer attribute is written only below Version4, because the
            // m prefix is declared only in the pre-4 headers that BeginDocument writes.
            if (this.ODataVersion < ODataResponseWriter.Version4) {
                OutputBuffer.Append(" m:IsDefaultEntityContainer=\"true\"");
            }
            OutputBuffer.Append(">\r\n");
            OutputBuffer.Append(ResponseNote);
            OutputBuffer.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ODataResponseWriter.TripleIndent, "</EntityContainer>\r\n", 708, '˽'));
            OutputBuffer.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ODataResponseWriter.DoubleIndent, "</Schema>\r\n", 512, 'ȹ'));
            OutputBuffer.Append(ODataResponseWriter.IndentUnit + "</edmx:DataServices>\r\n</edmx:Edmx>\r\n");
            // The whole container and the closing tags are flushed together, as the last step of
            // the document.
            this.FlushResponse(request);
        }

        /// <summary>
        /// The "odata:type" value chooses the output shape. "action" goes to WriteAction.
        /// "singleton" becomes a Singleton only when ODataVersion is above Version3. Any other
        /// value, including a missing type or a singleton for an older version, is written as an
        /// EntitySet.
        /// </summary>
        public override void WriteEntry(RequestContext request, FeedElement element) {
            if (!headerState.IsEnabled) {
                this.BeginDocument(request);
            }
            string type = element.Y("odata:type");
            if (type != null && MelmeTro.unauth_rst.StringsEqual<string, string>(type, "action", 920, 997)) {
                this.WriteAction(request, element);
            } else if (type != null && MelmeTro.unauth_rst.StringsEqual<string, string>(type, "singleton", 744, 661) && this.ODataVersion > ODataResponseWriter.Version3) {
                WriteEntitySet(request, element, true);
            } else {
                WriteEntitySet(request, element, false);
            }
        }

        protected internal override void WriteErrorBody(RequestContext request, MelmeTro.MIRORELException error) {
            object context = ContextHolder.J();
            ((WebContext)context).GetResponse().XD();
        }

        /// <summary>
        /// Process a container for metadata
        /// </summary>
        private void BeginDocument(RequestContext request) {
            // The flag is set before the try block. If building the header throws, the error goes
            // to WriteError, and later calls do not try to write the header again.
            headerState.IsEnabled = true;
            try {
                // HeaderCollection is taken from the request only when it is still null, so a
                // value set earlier is kept.
                if (HeaderCollection == null) {
                    HeaderCollection = request.GetCurrentItem();
                }
                // The XML UTF-8 content type is passed along only when the lookup for the empty
                // name returns something.
                if (request.FindItem("") != null) {
                    request.FindItem("").AG("Content-Type", "application/xml;charset=utf-8");
                }
                // A null or zero-length DatabaseName falls back to "MelmeTroDB". That name becomes
                // the Schema namespace and the prefix of every qualified name, for example
                // "MelmeTroDB.Orders".
                if (!(DatabaseName != null && ValueHelper.MeasureStringLength<string>(DatabaseName, 67, 86) > 0)) {
                    DatabaseName = "MelmeTroDB";
                }
                // There are three header forms. Version4 and above uses the OASIS 4.0 namespaces.
                // Exactly Version3 declares DataServiceVersion 3.0. Any other value gets the 2.0
                // form with standalone="yes" and deeper indentation.
                if (this.ODataVersion >= ODataResponseWriter.Version4) {
                    OutputBuffer.Append(MessageFormatter.y<string, string, string>("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<edmx:Edmx Version=\"4.0\" xmlns:edmx=\"http://docs.oasis-open.org/odata/ns/edmx\">\r\n  <edmx:DataServices>\r\n    <Schema Namespace=\"", DatabaseName, "\" xmlns=\"http://docs.oasis-open.org/odata/ns/edm\">\r\n", 'ˆ', 746));
                } else if (this.ODataVersion == ODataResponseWriter.Version3) {
                    OutputBuffer.Append(MessageFormatter.y<string, string, string>("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n  <edmx:DataServices m:DataServiceVersion=\"3.0\" m:MaxDataServiceVersion=\"3.0\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n    <Schema Namespace=\"", DatabaseName, "\" xmlns=\"http://schemas.microsoft.com/ado/2009/11/edm\">\r\n", 'ǃ', 495));
                } else {
                    OutputBuffer.Append(MessageFormatter.y<string, string, string>("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n    <edmx:DataServices xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" m:DataServiceVersion=\"2.0\">\r\n        <Schema Namespace=\"", DatabaseName, "\" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" xmlns=\"http://schemas.microsoft.com/ado/2007/05/edm\">\r\n", 'Ϩ', 964));
                }
            } catch (MelmeTro.MIRORELException ex) {
                WriteError(request, ex);
            }
        }

        /// <summary>
        /// Turns one column's type string into a single Property line. Key columns are always
        /// non-nullable, whatever isNullable says. size becomes MaxLength for string and binary
        /// types. The branches are tested in order, so the order matters: "int64" must be tested
        /// before "int", or an int64 column would be written as Edm.Int32.
        /// </summary>
        private string BuildProperty(string name, string dataType, string size, string isKey, string isNullable) {
            // An empty size is written as MaxLength="Max" instead of an empty attribute.
            string maxLength = Utilities2.IsEmpty(size) ? "Max" : size;
            string nullable = MelmeTro.includes.infoModal_rst.GetPathPart<string>(isNullable, 718, 761);
            // A key value of "true" overrides the nullability given for the column.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(isKey, 835, 884), "true", 90, 39)) {
                nullable = "false";
            }
            string property = MessageFormatter.y<string, string, string>("\t<Property Name=\"", name, "\" Type=\"", 'ʣ', 655);
            string type = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(dataType, 321, 374), 663, '˵');
            // Only an exact "date" maps to Edm.Date, and only from Version4 on. Before Version4
            // the same column falls through to the next branch.
            if (this.ODataVersion >= ODataResponseWriter.Version4 && MelmeTro.unauth_rst.StringsEqual<string, string>(type, "date", 406, 491)) {
                property = ParameterHandlerBase.ConcatStrings<string, string, string, string>(property, "Edm.Date\" Nullable=\"", nullable, "\"", 'ƽ', 404);
            } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(type, "date", 339, 379) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(type, "datetime", 391, 431)) {
                property = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(property, "Edm.DateTime", 2, ';');
                if (this.ODataVersion >= ODataResponseWriter.Version4) {
                    property = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(property, "Offset", 605, 'ɤ');
                }
                property = ParameterHandlerBase.ConcatStrings<string, string, string, string>(property, "\" Nullable=\"", nullable, "\"", 'Ë', 226);
            } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "time", 944, 973)) {
                property = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(property, "Edm.Time", 144, '©');
                if (this.ODataVersion >= ODataResponseWriter.Version4) {
                    property = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(property, "OfDay", 210, 'ë');
                }
                property = ParameterHandlerBase.ConcatStrings<string, string, string, string>(property, "\" Nullable=\"", nullable, "\"", 'Ƥ', 397);
            } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(type, "int64", 236, 196) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(type, "long", 453, 493)) {
                property = ParameterHandlerBase.ConcatStrings<string, string, string, string>(property, "Edm.Int64\" Nullable=\"", nullable, "\"", 'Ž', 340);
            } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(type, "int", 385, 425) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(type, "integer", 833, 873)) {
                property = ParameterHandlerBase.ConcatStrings<string, string, string, string>(property, "Edm.Int32\" Nullable=\"", nullable, "\"", 'ţ', 330);
            } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(type, "double", 542, 566)) {
                property = ParameterHandlerBase.ConcatStrings<string, string, string, string>(property, "Edm.Double\" Nullable=\"", nullable, "\"", 'Ͽ', 982);
            } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(type, "bool", 659, 699) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(type, "boolean", 448, 488)) {
                property = ParameterHandlerBase.ConcatStrings<string, string, string, string>(property, "Edm.Boolean\" Nullable=\"", nullable, "\"", '¥', 140);
            } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(type, "decimal", 716, 740)) {
                property = ParameterHandlerBase.ConcatStrings<string, string, string, string>(property, "Edm.Decimal\" Nullable=\"", nullable, "\"", '\u0004', 45);
            } else if (AuthenticatedAesStream.CheckSuffix<string, string>(type, "binary", 5, 58)) {
                property = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { property, "Edm.Binary\" Nullable=\"", nullable, "\" MaxLength=\"", maxLength, "\" " }, 480, 509);
                if (this.ODataVersion < ODataResponseWriter.Version4) {
                    property = property + "FixedLength=\"false\" ";
                }
            } else if (type.EndsWith("guid")) {
                property = property + "Edm.Guid\" Nullable=\"" + nullable + "\"";
            } else {
                property = string.Concat(new string[] { property, "Edm.String\" Nullable=\"", nullable, "\" MaxLength=\"", maxLength, "\" " });
                if (this.ODataVersion < ODataResponseWriter.Version4) {
                    property = property + "FixedLength=\"false\" ";
                }
            }
            // Every branch leaves the tag open, so it is closed once here as a self-closing
            // element.
            property = property + "/>\r\n";
            return property;
        }

        /// <summary>
        /// Reads parallel column lists from the element (names, key flags, nullability, data types
        /// and sizes) using the same index i. Each list therefore needs at least as many entries as
        /// odata:cname. An element without a column-name list produces nothing, not even its
        /// container entry.
        /// </summary>
        private void WriteEntitySet(RequestContext request, FeedElement element, bool isSingleton) {
            ObjectStack2 columnNames = element.nE("odata:cname", false);
            string tableName = element.Y("odata:table");
            string entityType = "";
            string keys = "";
            string properties = "";
            if (columnNames != null) {
                // The container line is held in ResponseNote until CompleteWriting. For table
                // "Orders" in database "Shop", it reads <EntitySet Name="Orders"
                // EntityType="Shop.Orders" />; a singleton uses the Type attribute instead.
                ResponseNote = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] {
                    ResponseNote,
                    ODataResponseWriter.QuadIndent,
                    "<",
                    isSingleton ? "Singleton" : "EntitySet",
                    " Name=\"",
                    tableName,
                    "\" ",
                    isSingleton ? "Type" : "EntityType",
                    "=\"",
                    DatabaseName,
                    ".",
                    tableName,
                    "\" />\r\n"
                }, 690, 687);
                for (int i = 0; i < columnNames.GetCount(); i++) {
                    // Both the PropertyRef and the Property use the column name returned by
                    // Utilities2.GetAfterColon.
                    string columnName = Utilities2.GetAfterColon((string)columnNames.ReadAt(i));
                    string isKey = (string)element.nE("odata:iskey", false).GetAt(i);
                    string isNullable = (string)element.nE("odata:isnullable", false).GetAt(i);
                    string dataType = (string)element.nE("odata:cdatatype", false).GetAt(i);
                    string size = (string)element.nE("odata:csize", false).GetAt(i);
                    // Only key flags of "true" add a PropertyRef. A composite key therefore lists
                    // its columns in column order.
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(isKey, 483, 468), "true", 510, 387)) {
                        keys = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { keys, ODataResponseWriter.FiveIndent, "<PropertyRef Name=\"", columnName, "\" />\r\n" }, 231, 250);
                    }
                    properties = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(properties, BuildProperty(columnName, dataType, size, isKey, isNullable), 828, '̅');
                }
                // The Key block always comes before the properties. A table with no key column
                // still gets an empty Key element.
                entityType = ParameterHandlerBase.ConcatStrings<string, string, string, string>(ODataResponseWriter.TripleIndent, "<EntityType Name=\"", tableName, "\">\r\n", 'ω', 992);
                entityType = MessageFormatter.y<string, string, string>(entityType, ODataResponseWriter.QuadIndent, "<Key>\r\n", ',', 0);
                entityType = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(entityType, keys, 114, 'K');
                entityType = entityType + ODataResponseWriter.QuadIndent + "</Key>\r\n";
                entityType = entityType + properties;
                entityType = entityType + ODataResponseWriter.TripleIndent + "</EntityType>\r\n";
                // The EntityType is written and flushed at once, ahead of the container that holds
                // its set entry.
                OutputBuffer.Append(entityType);
                this.FlushResponse(request);
            }
        }

        /// <summary>
        /// Parameters with mode "input" become Edm.String Parameter elements. Parameters with mode
        /// "output" are collected and become Edm.String properties of a ComplexType named after the
        /// action plus "Output". Parameters with any other mode are dropped.
        /// </summary>
        private void WriteAction(RequestContext request, FeedElement element) {
            ObjectStack2 parameterNames = element.nE("odata:pname", false);
            string actionName = element.Y("odata:action");
            if (parameterNames != null) {
                ObjectStack2 outputNames = new ObjectStack2();
                TextBuilder parameters = new TextBuilder();
                for (int i = 0; i < parameterNames.GetCount(); i++) {
                    string parameterName = (string)parameterNames.ReadAt(i);
                    string required = (string)element.nE("odata:prequired", false).GetAt(i);
                    string mode = (string)element.nE("odata:pmode", false).GetAt(i);
                    if (ByteConverter.EqualsOrdinalIgnoreCase(mode, "input")) {
                        parameters.Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>(ODataResponseWriter.FiveIndent, "<Parameter Name=\"", parameterName, "\" Type=\"Edm.String\" ", 'Ù', 240));
                        // Mode="In" is written only below version 4.
                        if (this.ODataVersion < 4d) {
                            parameters.Append("Mode=\"In\" ");
                        }
                        // Only a required value of "true" adds Nullable="false". A null value
                        // leaves nullability unstated.
                        if (required != null && ByteConverter.EqualsOrdinalIgnoreCase(required, "true")) {
                            parameters.Append("Nullable=\"false\" ");
                        }
                        parameters.Append("/>\r\n");
                    } else if (ByteConverter.EqualsOrdinalIgnoreCase(mode, "output")) {
                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(outputNames, parameterName, 23, '\u0001');
                    }
                }
                // The ComplexType is written only when at least one output exists. It goes
                // straight into OutputBuffer, so it lands in the Schema before the container.
                if (outputNames.GetCount() > 0) {
                    TextBuilder complexType = new TextBuilder(ParameterHandlerBase.ConcatStrings<string, string, string, string>(ODataResponseWriter.QuadIndent, "<ComplexType Name=\"", actionName, "Output\">\r\n", 'ΐ', 953));
                    for (int i = 0; i < outputNames.GetCount(); i++) {
                        complexType.Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>(ODataResponseWriter.FiveIndent, "<Property Name=\"", (string)outputNames.ReadAt(i), "\" Type=\"Edm.String\"/>\r\n", 'ϕ', 1020));
                    }
                    complexType.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ODataResponseWriter.QuadIndent, "</ComplexType>\r\n", 444, 'ƅ'));
                    OutputBuffer.Append(ValueHelper2.ConvertToString<object>(complexType, '̸', 795));
                }
                // Below version 4, the whole import, including its parameters, goes into
                // ResponseNote. For action "GetStock" in "Shop" with outputs, the import gets
                // ReturnType="Collection(Shop.GetStockOutput)".
                if (this.ODataVersion < 4d) {
                    ResponseNote = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { ResponseNote, ODataResponseWriter.QuadIndent, "<", this.GetImportElementName(), " Name=\"", actionName, "\" " }, 389, 408);
                    if (outputNames.GetCount() > 0) {
                        ResponseNote = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { ResponseNote, "ReturnType=\"Collection(", DatabaseName, ".", actionName, "Output)\"" }, 787, 782);
                    }
                    ResponseNote = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ResponseNote, ">\r\n", 367, 'Ŗ');
                    ResponseNote = MessageFormatter.y<string, string, string>(ResponseNote, ODataResponseWriter.FiveIndent, ValueHelper2.ConvertToString<object>(parameters, '˥', 710), 'ń', 360);
                    ResponseNote = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { ResponseNote, ODataResponseWriter.QuadIndent, "</", this.GetImportElementName(), ">\r\n" }, 855, 842);
                } else {
                    ResponseNote = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] {
                        ResponseNote,
                        ODataResponseWriter.QuadIndent,
                        "<",
                        this.GetImportElementName(),
                        " Name=\"",
                        actionName,
                        "\" Action=\"",
                        DatabaseName,
                        ".",
                        actionName,
                        "\" />\r\n"
                    }, 256, 285);
                    TextBuilder action = new TextBuilder();
                    action.Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>(ODataResponseWriter.QuadIndent, "<Action Name=\"", actionName, "\" IsBound=\"false\">\r\n", 'F', 111));
                    action.Append(ValueHelper2.ConvertToString<object>(parameters, 'Ʉ', 615));
                    if (outputNames.GetCount() > 0) {
                        action.Append(string.Concat(new string[] { ODataResponseWriter.FiveIndent, "<ReturnType Type=\"Collection(", DatabaseName, ".", actionName, "Output)\" />\r\n" }));
                    }
                    action.Append(ODataResponseWriter.QuadIndent + "</Action>\r\n");
                    OutputBuffer.Append(action.ToString());
                }
            }
        }

        /// <summary>
        /// ResponseNote starts empty, so the first container line is appended to "".
        /// </summary>
        public MetadataWriter() {
            headerState = new execmodel.Debug.AssertState();
            headerState.IsEnabled = false;
            Context = null;
            HeaderCollection = null;
            ResponseNote = "";
        }

        /// <summary>
        /// Returns the parameter's declared type only when salt XOR key equals 61. Any other pair
        /// yields the type of ReplicateCommand.
        /// </summary>
        internal static System.Type ResolveParameterType<T0>(T0 parameter, int key, char salt) where T0 : System.Reflection.ParameterInfo {
            if ((salt ^ key) == 61) {
                return parameter.ParameterType;
            }
            return typeof(ReplicateCommand);
        }
    }

    internal sealed partial class AliasKeyword : ElementBase {
        /// <summary>
        /// Running the alias calls Emit, and compiling it writes code through WriteNode.
        /// </summary>
        void ElementBase.Execute(RequestContext request) { this.Emit(request); }
        void ElementBase.Compile(CodeBuilder builder) { this.WriteNode(builder); }
        /// <summary>
        /// List of keywords and their values.
        /// </summary>
        protected internal TypedHashtable<string, FormatParser> Keywords;
        /// <summary>
        /// Name of the alias.
        /// </summary>
        protected internal string AliasName;
        /// <summary>
        /// Only the node constructor assigns Value. Emit reads its flags, and every FormatParser
        /// receives it.
        /// </summary>
        private PathNode2.Holder nodeHolder;

        public AliasKeyword(PathNode2 node) {
            this.nodeHolder = new PathNode2.Holder();
            Keywords = new TypedHashtable<string, FormatParser>();
            this.AliasName = "";
            this.nodeHolder.Value = node;
            this.AliasName = (string)MirorelRequestHandler.GetDefaultStore().J(this.nodeHolder.Value.GetNamespaceValue());
            try {
                // Each condition entry on the node becomes one keyword template. A parse failure
                // is rethrown as a SourceSyntaxException named "mirorel:" plus the alias name,
                // carrying the node.
                ArrayListEnumerator entries = node.conditions.CreateCursor();
                while (entries.HasNext()) {
                    SettingEntry entry = (SettingEntry)entries.Next();
                    string key = entry.GetKey();
                    string value = entry.GetValue();
                    Keywords.Put(key, new FormatParser(value, this.nodeHolder.Value));
                }
            } catch (MelmeTro.MIRORELException ex) {
                throw new SourceSyntaxException(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("mirorel:", this.AliasName, 879, '͖'), MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Unable to parse keyword: ", IdentifierFormatter.GetExceptionMessage<MelmeTro.MIRORELException>(ex, 'ǌ', 458), 192, 'ù'), this.nodeHolder.Value);
            }
        }

        /// <summary>
        /// The array is read as alternating key and template entries, so it needs an even length.
        /// For example, ("size", "10", "mode", "x") gives two keywords.
        /// </summary>
        public AliasKeyword(string aliasName, params string[] keywordPairs) {
            this.nodeHolder = new PathNode2.Holder();
            Keywords = new TypedHashtable<string, FormatParser>();
            this.AliasName = "";
            this.AliasName = aliasName;
            if (keywordPairs != null && keywordPairs.Length > 0) {
                for (int i = 0; i < keywordPairs.Length; i += 2) {
                    Keywords.Put(keywordPairs[i], new FormatParser(keywordPairs[i + 1], this.nodeHolder.Value));
                }
            }
        }

        /// <summary>
        /// The executor is notified and the depth is set from the node's flags before the keywords
        /// are rendered.
        /// </summary>
        public void Emit(RequestContext request) {
            request.NotifyExecutor();
            request.SetDepth(this.nodeHolder.Value.flags);
            WriteKeywords(this, request);
        }

        /// <summary>
        /// Every keyword template is rendered against the current request and stored under its key
        /// on a new item. The operation named by AliasName then runs with that item.
        /// </summary>
        public static void WriteKeywords(AliasKeyword alias, RequestContext request) {
            object resultItem = request.PeekResultItem();
            object item = request.CreateItem();
            ArrayListEnumerator keys = StringUtil.Fl<string, FormatParser>(alias.Keywords);
            while (keys.HasNext()) {
                string key = (string)keys.Next();
                FormatParser value = alias.Keywords.Get2(key);
                ((FeedElement)item).AG(key, value.Render(request));
            }
            ((FeedElement)item).yk(resultItem as FeedElement);
            request.RunOperation(alias.AliasName, item as FeedElement, null, null, null);
        }

        /// <summary>
        /// Writes the alias as code when the builder supports it.
        /// </summary>
        /// <param name="builder">Instance of <see cref="T:Asn1Codec.CodeBuilder"/> that receives the code.</param>
        public void WriteNode(CodeBuilder builder) {
            // Only a DefaultCodeBuilder can compile an alias. Any other builder gets
            // ThrowUnsupported with "mirorel:alias".
            if (builder is DefaultCodeBuilder) {
                WriteAliasCall((DefaultCodeBuilder)builder);
            } else {
                builder.ThrowUnsupported("mirorel:alias");
            }
        }

        private void WriteAliasCall(DefaultCodeBuilder builder) {
            // The array holds the alias name followed by key and value pairs, so two keywords need
            // 5 slots. The values are the templates' string forms, not rendered results.
            object[] arguments = new object[Keywords.GetCount() * 2 + 1];
            arguments[0] = this.AliasName;
            int index = 1;
            ArrayListEnumerator keys = StringUtil.Fl<string, FormatParser>(Keywords);
            while (keys.HasNext()) {
                string key = (string)keys.Next();
                string value = ValueHelper2.ConvertToString<object>(Keywords.Get2(key), 'ŕ', 374);
                arguments[index++] = key;
                arguments[index++] = value;
            }
            // The generated statement has the form MIRORELAliasKeyWord.Exec(new
            // MIRORELAliasKeyWord(...), context).
            builder.Write("MIRORELAliasKeyWord.Exec(");
            builder.WriteConstructorCall("MIRORELAliasKeyWord", arguments).Write(", ");
            builder.WriteContextVariable().Write(")").EndStatement();
        }

        /// <summary>
        /// Suspends layout only when salt XOR key equals 76; any other pair does nothing.
        /// </summary>
        internal static void SuspendControl<T0>(T0 control, short key, char salt) where T0 : System.Windows.Forms.Control {
            if ((salt ^ key) == 76) {
                control.SuspendLayout();
            }
        }
    }
}

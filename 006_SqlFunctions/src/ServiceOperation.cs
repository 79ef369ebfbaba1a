/*
 * Holds the metadata of one service operation: descriptive settings, input, output and
 * data-attribute definitions, and namespace prefixes. It turns that metadata into help text, info
 * rows, XML, JSON, a spreadsheet web query, a gadget module and a mobile form, and into checked
 * argument items for a call. LoadMetadata parses a markup document with this object as the
 * handler, so OnElement fills the lists and fields that the builders read afterwards; until that
 * parse runs, all lists are empty. HandleInfoRequest picks one output from the request's response
 * code, while BuildItemInfo and BuildResultItem gather call arguments, and CollectInputs applies
 * the required, default, allowed-value and content checks for each input. A non-empty Attributes
 * list switches most outputs from the input/output layout to a data-attribute layout.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Implements IMarkupHandler so that the MarkupReader created in LoadMetadata can call back
    /// into OnElement and the empty callbacks while it parses; the same object is passed to the
    /// reader twice.
    /// </summary>
    internal sealed class ServiceOperation : IMarkupHandler
    {
        /// <summary>
        /// Input definitions, one QueryOptions per input element, in document order. The class
        /// reuses QueryOptions fields with these meanings: Alias is the name, Prefix the
        /// description, Distinct required, Schema the default (null when none), Where the type,
        /// Attributes the allowed values, OrderBy the style, GroupBy the source, Suffix the group,
        /// ShowHidden key, Having properties, Sort other, Top alias and MaxDepth the per-input
        /// validate flag.
        /// </summary>
        internal ObjectList Inputs = null;

        /// <summary>
        /// Output definitions from output elements; only Alias, Prefix, Where, Suffix, Filter
        /// (column size), Sort, Top and the other-prefixed Children extras are filled for these.
        /// </summary>
        internal ObjectList Outputs = null;
        /// <summary>
        /// Data attribute definitions from attr elements. While this list holds any entry, the
        /// usage text, FillInfoNode and BuildInfoXml describe these instead of the
        /// namespace/input/output layout, and BuildItemInfo reads call values for them. In addition
        /// to the input mapping, ForceReload holds readonly, Enabled normalized, Strict isnullable,
        /// Filter column size, Format scale and Label reference.
        /// </summary>
        public ObjectList Attributes = null;
        /// <summary>
        /// Option names in lower case mapped to their values, built by ParseCompileOptions from the
        /// compileoptions attribute of the info element. It stays null until such an attribute is
        /// parsed, and GetCompileOption tests for that before any lookup.
        /// </summary>
        private TypedHashtable<string, string> compileOptions;
        /// <summary>
        /// Passed with each entry's Alias to StringHelpers2.EqualsIgnoreCase when HandleInfoRequest
        /// emits data, input and output rows; an entry for which that call returns false is skipped
        /// and produces no row.
        /// </summary>
        internal string Wildcard = "*";

        /// <summary>
        /// Namespace prefixes and their URIs from ns elements, kept as two parallel lists.
        /// OnElement appends to both in the same step, and every reader fetches NamespaceUris at
        /// the index of the prefix, so the two lists must always be changed together.
        /// </summary>
        internal ObjectList NamespacePrefixes = null;
        internal ObjectList NamespaceUris = null;

        /// <summary>
        /// Title, Description and the other descriptive strings below are copied from attributes of
        /// the info element. TreatAs and Url start as null rather than empty, so the builders test
        /// them with IsNullOrEmpty or a null check before use.
        /// </summary>
        public string Title = "";
        internal string Link = "";
        /// <summary>
        /// Set once by the constructor; GetDisplayName returns it except in the single case where
        /// Title takes over.
        /// </summary>
        internal string OperationName = "";
        internal string Keywords = "";
        /// <summary>
        /// Stays empty until BuildResultItem stores the first declared namespace prefix here, so
        /// GetDefaultPrefix returns an empty string before that call.
        /// </summary>
        internal string DefaultPrefix = "";
        public string Description = "";
        internal string Style = "";
        internal string TreatAs = null;
        internal string Url = null;
        /// <summary>
        /// Comma-separated method list. OnElement never sets it; SetMethods overwrites it only with
        /// a non-empty value, and BuildJsonInfo splits it on commas into a JSON array.
        /// </summary>
        internal string Methods = "";

        internal string Properties = "";

        /// <summary>
        /// Chooses which rows the default branch of HandleInfoRequest emits. Data rows appear
        /// whatever its value; ModeNone also emits the summary, input, namespace and output rows,
        /// ModeInput the input rows, ModeNamespace the namespace rows and ModeOutput the output
        /// rows, the namespace and output rows only while Attributes is empty.
        /// </summary>
        internal int ResultKind = 0;

        /// <summary>
        /// Read from the strict attribute of the info element; in this class only
        /// BuildMirorelInfoXml reads it, writing strict="true" when it is set.
        /// </summary>
        internal bool Strict = false;
        /// <summary>
        /// Three-state flag from the validate attribute: -1 means the metadata did not set it, 1
        /// means the text true in any case, and 0 any other text. IsValidationOn interprets it.
        /// </summary>
        internal int Validate = -1;
        /// <summary>
        /// Consulted only when a validate setting is -1; nothing in this class assigns it, so its
        /// value comes from outside.
        /// </summary>
        internal bool ValidateDefault = false;
        /// <summary>
        /// Turns a three-state setting into yes or no: -1 defers to ValidateDefault, 1 is on and
        /// any other value is off. For example, Validate = 0 with ValidateDefault = true gives
        /// false, because an explicit value in the metadata wins over the default. Callers OR the
        /// operation's Validate with the input's MaxDepth, so if either one is on, IsSafeInput runs
        /// on the value.
        /// </summary>
        private bool IsValidationOn(int s)
        {
            bool value = s == -1 ? this.ValidateDefault : s == 1;

            return value;
        }
        /// <summary>
        /// When true, the default branch of HandleInfoRequest replaces the operation description
        /// with the MetaNotes sentences.
        /// </summary>
        public bool ShowNotes = false;

        /// <summary>
        /// Connection and the two restriction strings are copied from the info element and echoed
        /// in info rows and in BuildMirorelInfoXml; the class itself does not act on them.
        /// </summary>
        public string Connection = "";
        public string RestrictUser = "";
        public string RestrictRole = "";

        /// <summary>
        /// Extra info-element attributes in the other prefix, keyed by their lower-cased local
        /// name; the summary row emits each entry as other:&lt;key&gt;.
        /// </summary>
        public ExtraInfoMap OtherMeta = new ExtraInfoMap();

        /// <summary>
        /// Set by LoadMetadata. OnElement reads the current node's attributes through it, so
        /// OnElement works only during a parse that LoadMetadata started.
        /// </summary>
        private MarkupReader reader = null;

        /// <summary>
        /// Creates the five lists empty so every builder can count them even when no metadata has
        /// been loaded; the scalar settings keep their field defaults and compileOptions stays
        /// null.
        /// </summary>
        public ServiceOperation(string operationName)
        {
            this.Inputs = new ObjectList();
            Outputs = new ObjectList();
            Attributes = new ObjectList();
            this.NamespacePrefixes = new ObjectList();
            NamespaceUris = new ObjectList();
            OperationName = operationName;
        }

        public string GetOperationName() 
        {
            string value = OperationName;
            return value;
        }

        /// <summary>
        /// Returns Title only when Title is non-empty and OperationName is exactly
        /// MIRORELOperation, compared case-sensitively; in every other case it returns the
        /// operation name. The result names the worksheet and the download file, fills rss:title
        /// when there is no title, and appears in every validation error message.
        /// </summary>
        private string GetDisplayName() 
        {
            string value; 
            if (!StringHelpers2.IsNullOrEmpty(this.Title) && OperationName.Equals("MIRORELOperation")) {
                value = this.Title;
            }
            else {
                value = OperationName;
            }
            return value;
        }

        /// <summary>
        /// Builds one spreadsheet row of two String cells, name then value. Both pass through
        /// EncodeXml so that markup characters in metadata or data values keep the workbook
        /// well-formed.
        /// </summary>
        private TextBuilder BuildCellRow(string name, string value)
        {
            TextBuilder row = new TextBuilder();
            row.TO("\n   <Row ss:AutoFitHeight='0'>");
            row.TO("\n    <Cell><Data ss:Type='String'>" + StringHelpers2.EncodeXml(name) + "</Data></Cell>");
            row.TO("\n    <Cell><Data ss:Type='String'>" + StringHelpers2.EncodeXml(value) + "</Data></Cell>");
            row.TO("\n   </Row>");
            return row;
        }

        /// <summary>
        /// Builds the plain-text help returned for the infocon code. A header block gives name,
        /// description and methods. When Attributes is empty, required inputs, optional inputs and
        /// outputs follow; otherwise a single data-attribute section follows. Each section heading
        /// is written only when that section has at least one entry.
        /// </summary>
        private string BuildUsageText()
        {
            string value = "";
            bool flag1 = false;
            bool flag2 = false;

            string hs="";
            string he="";

            value += "\n\n Usage Info \n";
            value += "-------------\n\n";
            value += " " + FormatLabel("Name") + this.GetDisplayName() + "\n";
            value += " " + FormatLabel("Description") + (this.Description) + "\n";
            value += " " + FormatLabel("Methods") + this.Methods + "\n";

            // Inputs are split in one pass: Distinct (required) entries go to hs and set flag2,
            // the others to he and set flag1. Required inputs are therefore printed before
            // optional ones whatever their order in the metadata.
            if (this.Attributes.GetCount() == 0)
            {
                for (int index = 0; index < this.Inputs.GetCount(); ++index)
                {
                    QueryOptions attributeItem = (QueryOptions)this.Inputs.GetAt(index);

                    if (attributeItem.Distinct)
                    {
                        flag2 = true;
                        hs += this.FormatAttribute(attributeItem);
                    }
                    else {

                        flag1 = true; he += this.FormatAttribute(attributeItem);

                    }
                }
                if (flag2) {
                    value += "\n Required Input Attributes ";
                    value += "\n---------------------------\n\n"; value += hs;
                    
                }

                if (flag1) {
                    value += "\n Optional Input Attributes ";
                    value += "\n---------------------------\n\n"; value += he;
                }

                // The Output Attributes heading is added on the first iteration only, so an
                // operation with no outputs gets no heading at all.
                for (int index = 0; index < this.Outputs.GetCount(); ++index)
                {
                    if (index == 0) {
                        value += "\n Output Attributes ";
                        value += "\n-------------------\n\n";
                    }

                    QueryOptions attributeItem = (QueryOptions)this.Outputs.GetAt(index);

                    value += this.FormatAttribute(attributeItem);

                }
            }
            else {

                // In data-attribute mode inputs and outputs are not listed; every attribute goes
                // under one heading, written on the first iteration.
                for (int index = 0; index < this.Attributes.GetCount(); ++index)
                {
                    if (index == 0) {
                        value += "\n Data Attributes ";
                        value += "\n-------------------\n\n";
                    }

                    QueryOptions attributeItem = (QueryOptions)this.Attributes.GetAt(index);

                    value += this.FormatAttribute(attributeItem);
                }
            }
            return value;
        }

        /// <summary>
        /// Builds an XML Spreadsheet workbook. Column 1 lists parameter names and column 2 their
        /// values, and a web query posts those cells to the current service URL with requestSuffix
        /// appended and refreshes when the file is opened. Parameters come first from the values
        /// currently held by dataTable, then from inputs not already listed.
        /// </summary>
        private string BuildExcelWorkbook(AttributeItem dataTable, string requestSuffix)
        {
            ObjectList names = new ObjectList();

            ObjectList values = new ObjectList();

            string webPostString;

            // Sets the width of the named result range. With no outputs defined it falls back to
            // 10 columns.
            int noOfCol = this.Outputs.GetCount();

            if (0 == noOfCol) noOfCol = 10;

            // The query URL is the current base URL with requestSuffix as its query string, for
            // example ?@html or ?@html-x as chosen by HandleInfoRequest.
            string connString = StringHelpers2.GetCurrentBaseUrl() + "?" + requestSuffix;

            webPostString = "";
            bool isFirst = true;

            // Every attribute name of the data table except those starting with @ yields one row
            // per value it holds, so a name with two values gives two rows with the same name.
            ObjectList tCols = dataTable.GetAttrValues("*");

            for (int i = 0; i < tCols.GetCount(); i++)
            {

                string name = (string)tCols.GetAt(i);

                if (name.StartsWith("@"))
                {
                    continue;
                }

                ObjectList vals = dataTable.FindValues(name, true);
                for (int j = 0; j < vals.GetCount(); j++)
                {
                    names.Add(name);
                    values.Add((string)vals.GetAt(j));
                    if (!isFirst)
                    {
                        webPostString += "&amp;";
                    }
                    string encodedName = StringHelpers2.EncodeXml(name);
                    // Each value adds a post-string entry of the form name=["nameN","name"], where
                    // N counts that name's values from 1. The quotes and the separating ampersand
                    // are written as XML entities because the whole string is placed inside an XML
                    // element.
                    webPostString += encodedName + "=[&quot;" + encodedName + (j + 1) + "&quot;,&quot;" + encodedName + "&quot;]";
                    isFirst = false;
                }
            }

            // Inputs follow the table values. An input is skipped when ParseUri rejects its alias
            // or reports it nested or complete, when it is optional and has no default, or when
            // its alias is already listed from the table. A required input without a default gets
            // an empty value cell.
            for (int i = 0; i < this.Inputs.GetCount(); i++)
            {
                QueryOptions attributeItem = (QueryOptions)this.Inputs.GetAt(i);
                ParseState attr = StringHelpers2.ParseUri(attributeItem.Alias);

                if (attr == null || attr.IsNested || attr.IsComplete)
                {
                    continue;
                }

                if (!attributeItem.Distinct && attributeItem.Schema == null)
                {
                    continue;
                }

                if (names.Contains(attributeItem.Alias))
                {
                    continue;
                }

                names.Add(attributeItem.Alias);
                values.Add(attributeItem.Schema == null ? "" : attributeItem.Schema);
                if (!isFirst)
                {
                    webPostString += "&amp;";
                }
                string encodedAlias = StringHelpers2.EncodeXml(attributeItem.Alias);
                webPostString += encodedAlias + "=[&quot;" + encodedAlias + "&quot;,&quot;" + encodedAlias + "&quot;]";
                isFirst = false;
            }

            // The result range starts four rows below the last parameter row. With 3 parameters
            // the header is row 1, the parameters fill rows 2 to 4, and the range is row 7,
            // columns 1 to noOfCol.
            int rowCount = names.GetCount() + 4;

            TextBuilder returnDoc = new TextBuilder();
            returnDoc.TO("\n<?xml version='1.0'?>");
            returnDoc.TO("\n<?mso-application progid='Excel.Sheet'?>");
            returnDoc.TO("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'");
            returnDoc.TO("\n xmlns:o='urn:schemas-microsoft-com:office:office'");
            returnDoc.TO("\n xmlns:x='urn:schemas-microsoft-com:office:excel'");
            returnDoc.TO("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");
            returnDoc.TO("");
            returnDoc.TO("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
            returnDoc.TO("\n  <Author>MelmeTro Excel Generator</Author>");
            returnDoc.TO("\n  <LastAuthor>MelmeTro Excel Generator</LastAuthor>");
            returnDoc.TO("\n  <Created>" + StringHelpers2.GetTimestamp() + "</Created>");
            returnDoc.TO("\n  <Company>MelmeTro</Company>");
            returnDoc.TO("\n  <Version>12.00</Version>");
            returnDoc.TO("\n </DocumentProperties>");
            returnDoc.TO("\n <Styles>");
            returnDoc.TO("\n  <Style ss:ID='s82'>");
            returnDoc.TO("\n   <Borders>");
            returnDoc.TO("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
            returnDoc.TO("\n   </Borders>");
            returnDoc.TO("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
            returnDoc.TO("\n  </Style>");
            returnDoc.TO("\n  <Style ss:ID='s83'>");
            returnDoc.TO("\n   <Borders>");
            returnDoc.TO("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
            returnDoc.TO("\n   </Borders>");
            returnDoc.TO("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
            returnDoc.TO("\n  </Style>");
            returnDoc.TO("\n </Styles>");
            returnDoc.TO("\n");
            // The worksheet is named with the display name, and the named range and the parameter
            // formulas refer to the sheet by that same name, so all three must stay in step.
            returnDoc.TO("\n <Worksheet ss:Name='" + GetDisplayName() + "'>");
            returnDoc.TO("\n  <Names>");
            returnDoc.TO("\n   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='=" + GetDisplayName() + "!R" + rowCount + "C1:R" + rowCount + "C" + noOfCol + "'/>");
            returnDoc.TO("\n  </Names>");
            // The table's size attributes are fixed at 40 columns and 80 rows and do not change
            // with the number of parameters.
            returnDoc.TO("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");

            for (int i = 0; i < names.GetCount(); i++)
            {
                // The header row is written just before the first parameter, so an empty parameter
                // list produces no header. It holds two text cells and 25 empty styled cells, 27
                // cells in all.
                if (i == 0)
                {
                    returnDoc.TO("\n   <Row ss:AutoFitHeight='0'>");
                    returnDoc.TO("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
                    returnDoc.TO("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");
                    for (int j = 0; j < 25; j++)
                    {
                        returnDoc.TO("\n    <Cell ss:StyleID='s83'/>");
                    }
                    returnDoc.TO("\n   </Row>");
                }

                returnDoc.TO(BuildCellRow((string)names.GetAt(i), (string)values.GetAt(i)));
            }

            returnDoc.TO("\n  </Table>");
            returnDoc.TO("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
            returnDoc.TO("\n   <RefreshOnFileOpen/>");
            returnDoc.TO("\n   <Name>MelmeTro_Result_Range</Name>");
            returnDoc.TO("\n   <AutoFormatFont/>");
            returnDoc.TO("\n   <AutoFormatPattern/>");
            returnDoc.TO("\n   <QuerySource>");
            returnDoc.TO("\n    <QueryType>Web</QueryType>");
            returnDoc.TO("\n    <EnableRedirections/>");
            returnDoc.TO("\n    <RefreshedInXl9/>");
            returnDoc.TO("\n    <URLString x:HRef='" + connString + "'/>");
            returnDoc.TO("\n    <WebPostString>" + webPostString + "</WebPostString>");
            returnDoc.TO("\n    <HTMLTables>");
            returnDoc.TO("\n     <Number>1</Number>");
            returnDoc.TO("\n    </HTMLTables>");
            returnDoc.TO("\n    <VersionLastEdit>3</VersionLastEdit>");
            returnDoc.TO("\n    <VersionLastRefresh>3</VersionLastRefresh>");

            // Adds one QueryTable parameter per listed name. Each is named by the encoded name
            // followed by its 1-based position in the whole list, and bound by formula to column 2
            // of row i+2, the row where BuildCellRow placed that value after the header.
            for (int i = 0; i < names.GetCount(); i++)
            {
                string name = (string)names.GetAt(i);
                returnDoc.TO("\n    <Parameter>");
                returnDoc.TO("\n     <Name>" + StringHelpers2.EncodeXml(name) + (i + 1) + "</Name>");
                returnDoc.TO("\n     <SQLType>Character</SQLType>");
                returnDoc.TO("\n     <ParameterType>Formula</ParameterType>");
                returnDoc.TO("\n     <Formula>" + GetDisplayName() + "!R" + (i + 2) + "C2</Formula>");
                returnDoc.TO("\n     <NonDefaultName/>");
                returnDoc.TO("\n     <RefreshOnChange/>");
                returnDoc.TO("\n    </Parameter>");
            }

            returnDoc.TO("\n   </QuerySource>");
            returnDoc.TO("\n  </QueryTable>");
            returnDoc.TO("\n </Worksheet>");
            returnDoc.TO("\n</Workbook>");

            string returnString = returnDoc.ToString();
            return returnString;
        }

        private string BuildPhonePage()
        {
            TextBuilder str = new TextBuilder();

            // The display-name fallback applies only when Title is null; an empty Title is used as
            // it is.
            string operation = this.Title;

            if (operation == null)
            {
                operation = this.GetDisplayName();
            }

            str.TO(MobilePageRenderer.BuildHeader(operation));
            str.TO("<div data-role=\"page\">\n" + "  <div data-role=\"header\">\n");
            str.TO("    <h1>" + operation + "</h1>\n");
            str.TO("  </div>\n");

            str.TO("  <p>" + this.Description + "</p>\n");

            TextBuilder sb1 = new TextBuilder();

            TextBuilder sb2 = new TextBuilder();

            for (int i = 0; i < this.Inputs.GetCount(); i++)
            {
                QueryOptions attributeItem = (QueryOptions)this.Inputs.GetAt(i);
                // Uses the same rule as the workbook: aliases that ParseUri rejects or reports
                // nested or complete get no form field.
                ParseState attr = StringHelpers2.ParseUri(attributeItem.Alias);

                if (attr == null || attr.IsNested || attr.IsComplete)
                {
                    continue;
                }
                // The field id is "id" plus the input's index in Inputs, so ids stay unique even
                // when some inputs are skipped. Style, default, description and allowed values go
                // to BuildFormField as well.
                string s = MobilePageRenderer.BuildFormField(attributeItem.Alias, "id" + i, attributeItem.OrderBy, attributeItem.Schema, attributeItem.Prefix, attributeItem.Attributes);
                if (attributeItem.Distinct)
                {
                    sb1.TO(s);
                }
                else
                {
                    sb2.TO(s);
                }
            }

            str.TO("  <form action=\"" + StringHelpers2.GetCurrentBaseUrl() + "?@phone" + "\" method=\"post\">\n");
            // A section is written only when its builder's W() is above zero, so an operation
            // without optional inputs has no collapsible block.
            if (sb1.W() > 0)
            {
                str.TO("    <h3>Required Parameters</h3>\n");
                str.TO(sb1);
            }
            if (sb2.W() > 0)
            {
                str.TO("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n" + "      <h3>Optional Parameters</h3>\n");
                str.TO(sb2);
                str.TO("</div>\n");
            }

            str.TO("    <div data-role=\"fieldcontain\">\n" + "      <button type=\"submit\" data-theme=\"a\">Submit</button>\n" + "    </div>\n" + "  </form>\n");

            str.TO(MobilePageRenderer.BuildFooter());

            string returnStr = str.ToString();

            return returnStr;
        }

        /// <summary>
        /// Parses the metadata named by fileName with this object as the handler, keeping the
        /// reader in the reader field for OnElement. A null or empty argument returns at once and
        /// leaves all current metadata as it is.
        /// </summary>
        public void LoadMetadata(string fileName)
        {
            if (StringHelpers2.IsNullOrEmpty(fileName)) return;

            // Only the input, output and attribute lists are reset. Namespace lists and scalar
            // settings are not, so a second load appends to the namespace lists and keeps any
            // earlier setting that the new document does not overwrite.
            this.Inputs = new ObjectList();
            Outputs = new ObjectList();
            Attributes = new ObjectList();

            try
            {
                this.reader = new MarkupReader(this, this);
                // Namespace awareness is switched on before parsing, so that OnElement can tell
                // prefixed attributes such as other:x apart by GetPrefix and match names by their
                // local part.
                reader.SetNamespaceAware(true);
                reader.ParseText(fileName);
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Chooses an output by comparing request.response.s with fixed codes; each generated text
        /// is converted with ByteConverter.y and stored in request.response.j. Any other code,
        /// including null, falls to the last branch, which fills the request's root item and passes
        /// metadata rows through ProcessWithCurrentHandler instead of setting a text body.
        /// </summary>
        public void HandleInfoRequest(RequestContext request) 
        {
            if (request.response.s != null && request.response.s.Equals("infocon"))
            {
                string s = this.BuildUsageText();
                request.response.j = ByteConverter.y(s);
            }
            else if (request.response.s != null && request.response.s.Equals("wsdl"))
            {
                // The WSDL is generated by WsdlGenerator from this operation and the request's
                // current output item.
                string wsdl = new WsdlGenerator().BuildWsdl(this, request.PeekOutput());
                request.response.j = ByteConverter.y(wsdl);
            }
            else if (request.response.s != null && request.response.s.Equals("googlegadgetinfo"))
            {
                string gadgetInfo = this.BuildGadgetXml();
                // The XML content type is set only when the request has an item under the empty
                // key.
                if (request.GetItem("") != null)
                {
                    request.GetItem("").SetAttr("Content-Type", "application/xml");
                }
                request.response.j = ByteConverter.y(gadgetInfo);
            }
            else if (request.response.s != null && request.response.s.Equals("iqy"))
            {
                string rangeType = "@html";
                // A trace entry ex_non_rss switches the web query suffix from @html to @html-x;
                // BuildExcelWorkbook appends the suffix to the query URL.
                if (StringHelpers2.ContainsTrace("ex_non_rss", request.response))
                {
                    rangeType = "@html-x";
                }
                string output = this.BuildExcelWorkbook(request.PeekOutput(), rangeType);
                if (request.GetItem("") != null)
                {
                    request.GetItem("").SetAttr("Content-Type", "application/vnd.ms-excel");
                    // The download file name is the display name followed by .xml.
                    request.GetItem("").SetAttr("Content-Disposition", "attachment; filename="+this.GetDisplayName()+".xml");
                }
                request.response.j = ByteConverter.y(output);
            }
            else if (request.response.s != null && request.response.s.Equals("infoxml"))
            {
                string infoXml = this.BuildInfoXml();
                request.response.j = ByteConverter.y(infoXml);
            }
            else if (request.response.s != null && request.response.s.Equals("info-j"))
            {
                request.GetItem("").SetAttr("Content-Type", "application/json;charset=utf-8");
                string infoJson = this.BuildJsonInfo();
                request.response.j = ByteConverter.y(infoJson);
            }
            else if (request.response.s != null && request.response.s.Equals("phoneinfo"))
            {
                string rangeType = this.BuildPhonePage();
                request.response.j = ByteConverter.y(rangeType);
            }
            else
            {
                string name = "";
                string desc = "";
                // The row name is Title when it is non-empty, else the display name. The
                // description is Description when it is non-empty, else a sentence naming the
                // operation.
                if (this.Title != null && !this.Title.Equals(""))
                {
                    name = this.Title;
                }
                else
                {
                    name = this.GetDisplayName();
                }
                if (this.Description != null && !this.Description.Equals(""))
                {
                    desc = this.Description;
                }
                else
                {
                    desc = "Usage information for the operation " + this.GetDisplayName() + ".";
                }

                // With ShowNotes on, the description becomes the three MetaNotes sentences, each
                // followed by a space, whatever Description held.
                if (ShowNotes)
                {
                    desc = "";
                    for (int i=0;i<MetaNotes.Length;i++)
                        desc += MetaNotes[i] + " ";
                }

                // The root item receives the title, description and every operation-level setting,
                // so these are available even when ResultKind suppresses the summary row.
                AttributeItem root = request.m();
                root.SetAttr("rss:title", name);
                root.SetAttr("rss:description", desc);
                root.SetAttr("info:methods", this.Methods);
                root.SetAttr("info:keywords", this.Keywords);
                root.SetAttr("info:url", this.Url);
                root.SetAttr("info:treatas", this.TreatAs);
                root.SetAttr("info:properties", this.Properties);
                root.SetAttr("info:connection", Connection);
                root.SetAttr("info:restrictuser", this.RestrictUser);
                root.SetAttr("info:restrictrole", RestrictRole);

                AttributeItem info = request.PeekMeta();
                // The info prefix mapping is registered on the meta item before any info:
                // attribute is set on it.
                info.AddMapping("info", "http://www.melmetro.com/ns?BeldeVio/v2/info");

                // Only ModeNone emits the summary row. It carries the same settings as the root
                // item, plus every OtherMeta entry as an other:<key> attribute.
                if (this.ResultKind == ModeNone)
                {
                    info.SetAttr("info:type", "summary");
                    info.SetAttr("info:name", name);
                    info.SetAttr("info:title", name);
                    info.SetAttr("info:description", desc);
                    info.SetAttr("info:methods", this.Methods);
                    info.SetAttr("info:keywords", this.Keywords);
                    info.SetAttr("info:url", this.Url);
                    info.SetAttr("info:treatas", this.TreatAs);
                    info.SetAttr("info:properties", this.Properties);
                    info.SetAttr("info:connection", Connection);
                    info.SetAttr("info:restrictuser", this.RestrictUser);
                    info.SetAttr("info:restrictrole", this.RestrictRole);

                    var keysen = OtherMeta.q();
                    while (keysen.HasMore())
                    {
                        var key = (string)keysen.NextItem();
                        var value = (string)OtherMeta.l(key);
                        info.SetAttr("other:" + key, value);
                    }

                    request.ProcessWithCurrentHandler(info);
                }

                // Collects the aliases already reported as data rows, so that an input with the
                // same alias is not reported again as an input row.
                var processedAttrNames = new ObjectList();

                if (this.Attributes.GetCount() != 0)
                {
                    for (var i = 0; i < this.Attributes.GetCount(); i++)
                    {
                        // One info item is reused for every row. ClearAttr("*") before each row
                        // keeps values of the previous row, such as a default or other: extras,
                        // out of the next one.
                        info.ClearAttr("*");
                        var attr = (QueryOptions)this.Attributes.GetAt(i);
                        if (!StringHelpers2.EqualsIgnoreCase(attr.Alias, this.Wildcard))
                        {
                            continue;
                        }

                        info.SetAttr("info:type", "data");
                        info.SetAttr("info:name", attr.Alias);
                        processedAttrNames.Add(attr.Alias);
                        info.SetAttr("info:datatype", attr.Where);
                        info.SetAttr("info:description", attr.Prefix);
                        info.SetAttr("info:required", attr.Distinct ? "true" : "false");
                        // Booleans joined to an empty string come out as True or False, while
                        // info:required is written as lower-case true or false; consumers must
                        // accept both forms.
                        info.SetAttr("info:iskey", "" + attr.ShowHidden);
                        info.SetAttr("info:isreadonly", "" + attr.ForceReload);
                        info.SetAttr("info:normalized", "" + attr.Enabled);
                        info.SetAttr("info:isnullable", "" + attr.Strict);
                        info.SetAttr("info:properties", attr.Having);
                        info.SetAttr("info:columnsize", attr.Filter);
                        info.SetAttr("info:other", attr.Sort);
                        info.SetAttr("info:alias", attr.Top);
                        info.SetAttr("info:scale", attr.Format);
                        info.SetAttr("info:references", attr.Label);

                        // info:value holds the allowed values only when there are any.
                        // info:default is set explicitly to null when no default exists, so the
                        // row always carries that attribute in some state.
                        if (attr.Attributes != null && attr.Attributes.GetCount() > 0)
                        {
                            info.ReplaceAttrValues("info:value", attr.Attributes);
                        }
                        if (attr.Schema != null)
                        {
                            info.SetAttr("info:default", attr.Schema);
                        }
                        else
                        {
                            info.SetAttr("info:default", null);
                        }
                        // Each other-prefixed attribute of the definition, kept in Children,
                        // becomes an other:<key> attribute on the row.
                        var otherKeys = attr.Children.q();
                        while (otherKeys.HasMore())
                        {
                            var key = (string)otherKeys.NextItem();
                            var value = (string)attr.Children.l(key);
                            info.SetAttr("other:" + key, value);
                        }

                        request.ProcessWithCurrentHandler(info);
                    }
                }

                // Input rows are emitted for ModeNone and ModeInput; inputs whose alias already
                // appeared as a data row are skipped.
                if (this.ResultKind == ModeNone || this.ResultKind == ModeInput)
                {
                    for (var i = 0; i < this.Inputs.GetCount(); i++)
                    {
                        info.ClearAttr("*");
                        var attr = (QueryOptions)this.Inputs.GetAt(i);
                        if (!StringHelpers2.EqualsIgnoreCase(attr.Alias, this.Wildcard) || processedAttrNames.Contains(attr.Alias))
                        {
                            continue;
                        }

                        info.SetAttr("info:type", "input");
                        info.SetAttr("info:name", attr.Alias);
                        info.SetAttr("info:datatype", attr.Where);
                        info.SetAttr("info:description", attr.Prefix);
                        info.SetAttr("info:required", attr.Distinct ? "true" : "false");
                        // A missing group is written as an empty string rather than null.
                        info.SetAttr("info:group", attr.Suffix == null ? "" : attr.Suffix);
                        info.SetAttr("info:source", attr.GroupBy);
                        info.SetAttr("info:style", attr.OrderBy);
                        info.SetAttr("info:other", attr.Sort);
                        info.SetAttr("info:alias", attr.Top);

                        if (attr.Attributes != null && attr.Attributes.GetCount() > 0)
                        {
                            info.ReplaceAttrValues("info:value", attr.Attributes);
                        }
                        if (attr.Schema != null)
                        {
                            info.SetAttr("info:default", attr.Schema);
                        }
                        else
                        {
                            info.SetAttr("info:default", null);
                        }
                        var otherKeys = attr.Children.q();
                        while (otherKeys.HasMore())
                        {
                            var key = (string)otherKeys.NextItem();
                            var value = (string)attr.Children.l(key);
                            info.SetAttr("other:" + key, value);
                        }

                        request.ProcessWithCurrentHandler(info);
                    }
                }

                // Namespace and output rows exist only in the input/output layout, that is while
                // no data attributes are defined.
                if (this.Attributes.GetCount() == 0)
                {
                    if (this.ResultKind == ModeNone || this.ResultKind == ModeNamespace)
                    {
                        for (var i = 0; i < this.NamespacePrefixes.GetCount(); i++)
                        {
                            info.ClearAttr("*");
                            var nsPrefix = (string)this.NamespacePrefixes.GetAt(i);
                            // The URI is taken from the parallel list at the same index as the
                            // prefix.
                            var ns = (string)NamespaceUris.GetAt(i);

                            info.SetAttr("info:prefix", nsPrefix);
                            info.SetAttr("info:namespace", ns);
                            info.SetAttr("info:type", "namespace");
                            request.ProcessWithCurrentHandler(info);
                        }
                    }

                    if (this.ResultKind == ModeNone || this.ResultKind == ModeOutput)
                    {
                        for (var i = 0; i < this.Outputs.GetCount(); i++)
                        {
                            int p;
                            info.ClearAttr("*");
                            var attr = (QueryOptions)this.Outputs.GetAt(i);
                            if (!StringHelpers2.EqualsIgnoreCase(attr.Alias, this.Wildcard))
                            {
                                continue;
                            }

                            // The output alias is split at its first colon into prefix and local
                            // name; without a colon, the first declared prefix is used if there is
                            // one. For example, geo:lat gives info:name geo:lat, and lat with
                            // declared prefixes [x] gives x:lat. With neither, the name stays
                            // bare.
                            string ns = "";
                            string attrName = attr.Alias;
                            if ((p = attrName.IndexOf(':')) != -1)
                            {
                                ns = StringUtil.h(attrName, 0, p);
                                attrName = StringUtil.u(attrName, p + 1);
                            }
                            else if (this.NamespacePrefixes.GetCount() > 0)
                            {
                                ns = (string)this.NamespacePrefixes.GetAt(0);
                            }

                            info.SetAttr("info:type", "output");
                            info.SetAttr("info:name", (ns.Length == 0 ? "" : ns + ":") + attrName);
                            info.SetAttr("info:datatype", attr.Where);
                            info.SetAttr("info:description", attr.Prefix);
                            info.SetAttr("info:columnsize", attr.Filter);
                            info.SetAttr("info:other", attr.Sort);
                            info.SetAttr("info:alias", attr.Top);

                            // When a prefix is known, info:ns is the URI of the first declared
                            // prefix equal to it. If the loop ends without a match, p equals the
                            // prefix count and a fixed anonymous namespace is used instead.
                            // Outputs without any prefix get no info:ns.
                            if (!StringHelpers2.IsNullOrEmpty(ns))
                            {
                                for (p = 0; p < this.NamespacePrefixes.GetCount(); p++)
                                {
                                    if (ns.Equals((string)this.NamespacePrefixes.GetAt(p)))
                                    {
                                        info.SetAttr("info:ns", (string)NamespaceUris.GetAt(p));
                                        break;
                                    }
                                }
                                if (p == this.NamespacePrefixes.GetCount())
                                {
                                    info.SetAttr("info:ns", "http://www.melmetro.com/ns?BeldeVio/v2/anonymous/");
                                }
                            }

                            var otherKeys = attr.Children.q();
                            while (otherKeys.HasMore())
                            {
                                var key = (string)otherKeys.NextItem();
                                var value = (string)attr.Children.l(key);
                                info.SetAttr("other:" + key, value);
                            }

                            request.ProcessWithCurrentHandler(info);
                        }
                    }
                }
            }
        }

        private string BuildGadgetXml()
        {
            String height = "600";
            String width = "800";
            String author = "MelmeTro Gadget Generator";
            String authorEmail = "info@melmetro.com";
            String scrolling = "true";
            String icon = "http://melmetro.com/favicon.ico";
            String titleUrl = "http://www.melmetro.com";

            var gadgetInfo = "";

            var infoServletPath = StringHelpers2.GetCurrentBaseUrl();
            infoServletPath += "?@igoogle";

            gadgetInfo += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
            gadgetInfo += "\n\t<Module>";

            gadgetInfo += "\n\t\t<ModulePrefs title=\"" + this.Title + "\"";
            gadgetInfo += "\n\t\t\t title_url=\"" + titleUrl + "\"";
            gadgetInfo += "\n\t\t\t height=\"" + height + "\"";
            gadgetInfo += "\n\t\t\t width=\"" + width + "\"";
            gadgetInfo += "\n\t\t\t author=\"" + author + "\"";
            gadgetInfo += "\n\t\t\t author_email=\"" + authorEmail + "\"";
            gadgetInfo += "\n\t\t\t scrolling=\"" + scrolling + "\">";

            gadgetInfo += "\n\t\t\t<Icon>" + icon + "</Icon>";
            gadgetInfo += "\n\t\t</ModulePrefs>";

            // Every input is listed, nested or complete ones included. An input with allowed
            // values gets datatype enum and one EnumValue child per value; any other input is a
            // string with a self-closing element. required is true only for Distinct inputs.
            for (int i = 0; i < Inputs.GetCount(); i++)
            {
                var attribueItem = (QueryOptions)this.Inputs.GetAt(i);

                String displayType = "string";
                String isRequired = "false";
                var displayTypeEnum = "";
                if (attribueItem.Distinct) isRequired = "true";
                if (attribueItem.Attributes != null && attribueItem.Attributes.GetCount() > 0)
                {
                    for (int j = 0; j < attribueItem.Attributes.GetCount(); j++)
                    {
                        displayTypeEnum = displayTypeEnum + "\n\t\t\t<EnumValue value=\"" + attribueItem.Attributes.GetAt(j) + "\"/>";
                        displayType = "enum";
                    }
                }
                gadgetInfo = gadgetInfo + "\n\t\t<UserPref name=\"" + attribueItem.Alias + "\" display_name=\""+attribueItem.Prefix+"\"";
                gadgetInfo = gadgetInfo + " datatype=\"" + displayType + "\"";
                // A null default gives an empty default_value, because C# string concatenation
                // treats null as an empty string.
                gadgetInfo = gadgetInfo + " default_value=\"" + attribueItem.Schema + "\"";
                gadgetInfo = gadgetInfo + " required=\"" + isRequired;
                if (displayTypeEnum.Length > 0)
                {
                    gadgetInfo = gadgetInfo + "\">" + displayTypeEnum + "\n\t\t</UserPref>";
                }
                else gadgetInfo += "\"/>";

            }

            gadgetInfo = gadgetInfo + "\n\t\t<Content preferred_width=\"" + width + "\"" + " preferred_height=\"" + height + "\" type=\"url\"" + " href=\"" + infoServletPath + "\"/>";

            gadgetInfo += "\n\t</Module>";

            return gadgetInfo;
        }

        /// <summary>
        /// The text, end-of-element and remaining callbacks below have empty bodies because
        /// OnElement reads everything it needs from element attributes.
        /// </summary>
        public void OnText(string elementName) { }

        public void OnElementEnd(String key)
        {
        }

        /// <summary>
        /// Called by MarkupReader for each element. key selects info, input, attr, ns or output,
        /// and any other key is ignored. Attribute local names are lower-cased and tested in a
        /// fixed order where the first match wins, mostly by prefix, so desc and description both
        /// set the description, and the order of the branches decides which field a name lands in.
        /// </summary>
        public void OnElement(string infoDocName, string key, string value, bool isNewEntry)
        {
            XmlElementNode dom = reader.CurrentNode;

            // The info element sets the operation's own fields. An attribute in the other prefix
            // reaches OtherMeta only when its local name matched no branch above it, so
            // other:title would still set Title; the prefix is compared here without lower-casing.
            if (key.Equals("info"))
            {
                for (int i = 0; i < dom.Attributes.GetCount(); i++)
                {
                    XmlAttributeNode attribs = (XmlAttributeNode)dom.Attributes.GetAt(i);
                    String trueName = attribs.GetLocalName().ToLower();
                    String trueValue = attribs.GetValue();

                    if (trueName.StartsWith("desc"))
                    {
                        this.Description = trueValue;
                    }
                    else if (trueName.StartsWith("url"))
                    {
                        this.Url = trueValue;
                    }
                    else if (trueName.StartsWith("title"))
                    {
                        this.Title = trueValue;
                    }
                    else if (trueName.StartsWith("style"))
                    {
                        this.Style = trueValue;
                    }
                    else if (trueName.Equals("link"))
                    {
                        this.Link = trueValue;
                    }
                    else if (StringUtil.n(trueName, "strict"))
                    {
                        string s = trueValue;
                        // Only the text true, in any letter case, counts as true; yes, 1 or any
                        // other text gives false. The same rule is used for every boolean
                        // attribute below.
                        this.Strict = s.ToLower().Equals("true");
                    }
                    else if (StringUtil.n(trueName, "treatas"))
                    {
                        this.TreatAs = trueValue;
                    }
                    else if (StringUtil.n(trueName, "keywords"))
                    {
                        this.Keywords = trueValue;
                    }
                    else if (trueName.StartsWith("prop"))
                    {
                        this.Properties = trueValue;
                    }
                    else if (StringUtil.n(trueName, "validate"))
                    {
                        string s = trueValue;
                        this.Validate = s.ToLower().Equals("true") ? 1 : 0;
                    }
                    else if (StringUtil.n(trueName, "compileoptions"))
                    {
                        // A later compileoptions attribute replaces the whole option map rather
                        // than merging into it.
                        compileOptions = ParseCompileOptions(trueValue);
                    }
                    else if (StringUtil.n(trueName, "connection"))
                    {
                        Connection = trueValue;
                    }
                    else if (StringUtil.n(trueName, "restrictuser"))
                    {
                        this.RestrictUser = trueValue;
                    }
                    else if (StringUtil.n(trueName, "restrictrole"))
                    {
                        RestrictRole = trueValue;
                    }
                    else if (attribs.GetPrefix().Equals("other"))
                    {
                        OtherMeta.a(trueName, trueValue);
                    }
                }
            }
            else if (key.Equals("input"))
            {
                // Builds one input definition. The other prefix is tested first, so prefixed
                // attributes always go to Children and never set a named field.
                var attributeItem = new QueryOptions();
                for (var i = 0; i < dom.Attributes.GetCount(); i++)
                {
                    var attribs = (XmlAttributeNode)dom.Attributes.GetAt(i);

                    String trueName = attribs.GetLocalName().ToLower();
                    String trueValue = attribs.GetValue();
                    string attrType = attribs.GetPrefix().ToLower();

                    if (attrType.Equals("other"))
                    {
                        attributeItem.Children.a(trueName, trueValue);
                    }
                    else if (trueName.StartsWith("desc"))
                    {
                        attributeItem.Prefix = trueValue;
                    }
                    else if (trueName.StartsWith("nam"))
                    {
                        // Any local name beginning with nam, such as name, sets the alias; output
                        // elements require the exact name instead.
                        attributeItem.Alias = trueValue;
                    }
                    else if (trueName.StartsWith("req"))
                    {
                        var s = trueValue;
                        attributeItem.Distinct = s.ToLower().Equals("true");
                    }
                    else if (trueName.StartsWith("def"))
                    {
                        attributeItem.Schema = trueValue;
                    }
                    else if (trueName.StartsWith("type"))
                    {
                        attributeItem.Where = trueValue;
                    }
                    else if (trueName.StartsWith("value"))
                    {
                        var s = trueValue;
                        // The value list is split on commas and each entry is then trimmed in
                        // place with Overwrite, so "a, b ,c" becomes the three entries a, b and c.
                        attributeItem.Attributes = StringHelpers2.SplitTokens(s, ",");
                        for (var i1 = 0; i1 < attributeItem.Attributes.GetCount(); i1++)
                        {
                            var s1 = (string)attributeItem.Attributes.GetAt(i1);
                            attributeItem.Attributes.Overwrite(s1.Trim(), i1);
                        }
                    }
                    else if (trueName.StartsWith("style"))
                    {
                        attributeItem.OrderBy = trueValue;
                    }
                    else if (trueName.Equals("source") || trueName.Equals("src"))
                    {
                        // The source is kept only when ParseUri returns a simple name, neither
                        // nested nor complete, and then its ParentName replaces the raw text.
                        // Otherwise the source is set to null, which CollectInputs treats as
                        // having no source.
                        attributeItem.GroupBy = trueValue;
                        var attr = StringHelpers2.ParseUri(attributeItem.GroupBy);
                        if (attr != null && !attr.IsNested && !attr.IsComplete)
                        {
                            attributeItem.GroupBy = attr.ParentName;
                        }
                        else
                        {
                            attributeItem.GroupBy = null;
                        }
                    }
                    else if (trueName.Equals("group"))
                    {
                        attributeItem.Suffix = trueValue;
                    }
                    else if (trueName.StartsWith("key"))
                    {
                        var s = trueValue;
                        attributeItem.ShowHidden = s.ToLower().Equals("true");
                    }
                    else if (trueName.StartsWith("prop"))
                    {
                        attributeItem.Having = trueValue;
                    }
                    else if (trueName.StartsWith("other"))
                    {
                        attributeItem.Sort = trueValue;
                    }
                    else if (trueName.StartsWith("alias"))
                    {
                        attributeItem.Top = trueValue;
                    }
                    else if (trueName.StartsWith("validate"))
                    {
                        var s = trueValue;
                        // Stored as 1 or 0; IsValidationOn reads it together with the operation's
                        // Validate.
                        attributeItem.MaxDepth = s.ToLower().Equals("true") ? 1 : 0;
                    }
                }
                // Definitions are appended in document order; a repeated name gives a second entry
                // and is not merged with the first.
                this.Inputs.AddItem(attributeItem);
            }
            else if (key.Equals("attr"))
            {
                // Builds one data attribute definition. It accepts readonly, normalized,
                // isnullable, columnsize, scale and reference in addition to the input names, but
                // has no source or group.
                var attributeItem = new QueryOptions();
                for (var i = 0; i < dom.Attributes.GetCount(); i++)
                {
                    var attribs = (XmlAttributeNode)dom.Attributes.GetAt(i);
                    String trueName = attribs.GetLocalName().ToLower();
                    string attrType = attribs.GetPrefix().ToLower();
                    String trueValue = attribs.GetValue();

                    if (attrType.Equals("other"))
                    {
                        attributeItem.Children.a(trueName, trueValue);
                    }
                    else if (trueName.StartsWith("desc"))
                    {
                        attributeItem.Prefix = trueValue;
                    }
                    else if (trueName.StartsWith("nam"))
                    {
                        attributeItem.Alias = trueValue;
                    }
                    else if (trueName.StartsWith("style"))
                    {
                        attributeItem.OrderBy = trueValue;
                    }
                    else if (trueName.StartsWith("req"))
                    {
                        var s = trueValue;
                        attributeItem.Distinct = s.ToLower().Equals("true");
                    }
                    else if (trueName.StartsWith("def"))
                    {
                        attributeItem.Schema = trueValue;
                    }
                    else if (trueName.StartsWith("type"))
                    {
                        attributeItem.Where = trueValue;
                    }
                    else if (trueName.StartsWith("value"))
                    {
                        var s = trueValue;
                        attributeItem.Attributes = StringHelpers2.SplitTokens(s, ",");
                        for (var i1 = 0; i1 < attributeItem.Attributes.GetCount(); i1++)
                        {
                            var s1 = (string)attributeItem.Attributes.GetAt(i1);
                            attributeItem.Attributes.Overwrite(s1.Trim(), i1);
                        }
                    }
                    else if (trueName.StartsWith("key"))
                    {
                        string s = trueValue;
                        attributeItem.ShowHidden = s.ToLower().Equals("true");
                    }
                    else if (trueName.StartsWith("readonly"))
                    {
                        string s = trueValue;
                        attributeItem.ForceReload = s.ToLower().Equals("true");
                    }
                    else if (trueName.StartsWith("normalized"))
                    {
                        string s = trueValue;
                        attributeItem.Enabled = s.ToLower().Equals("true");
                    }
                    else if (trueName.StartsWith("isnullable"))
                    {
                        string s = trueValue;
                        attributeItem.Strict = s.ToLower().Equals("true");
                    }
                    else if (trueName.StartsWith("prop"))
                    {
                        attributeItem.Having = trueValue;
                    }
                    else if (StringUtil.n(trueName, "columnsize"))
                    {
                        attributeItem.Filter = trueValue;
                    }
                    else if (StringUtil.n(trueName, "decimaldigits") || StringUtil.n(trueName, "numericscale") || StringUtil.n(trueName, "scale"))
                    {
                        attributeItem.Format = trueValue;
                    }
                    else if (trueName.StartsWith("other"))
                    {
                        attributeItem.Sort = trueValue;
                    }
                    else if (trueName.StartsWith("alias"))
                    {
                        attributeItem.Top = trueValue;
                    }
                    else if (trueName.StartsWith("reference"))
                    {
                        attributeItem.Label = trueValue;
                    }
                    else if (trueName.StartsWith("validate"))
                    {
                        var s = trueValue;
                        attributeItem.MaxDepth = s.ToLower().Equals("true") ? 1 : 0;
                    }
                }
                this.Attributes.AddItem(attributeItem);
            }
            else if (key.Equals("ns"))
            {
                // The ns element accepts any local name starting with pref, so both pref and
                // prefix work, and any starting with name for the URI. Only declarations with a
                // prefix are kept; the URI may still be null.
                var nsItem = new NamespaceDeclaration();
                for (var i = 0; i < dom.Attributes.GetCount(); i++)
                {
                    var attribs = (XmlAttributeNode)dom.Attributes.GetAt(i);

                    String trueName = attribs.GetLocalName().ToLower();
                    String trueValue = attribs.GetValue();

                    if (trueName.StartsWith("pref"))
                    {
                        nsItem.Prefix = trueValue;
                    }
                    else if (trueName.StartsWith("name"))
                    {
                        nsItem.Uri = trueValue;
                    }
                }
                nsItem.Create(nsItem.Prefix, nsItem.Uri);
                if (nsItem.Prefix != null)
                {
                    this.NamespacePrefixes.AddItem(nsItem.Prefix);
                    this.NamespaceUris.AddItem(nsItem.Uri);
                }
            }
            else if (key.Equals("output"))
            {
                // Builds one output definition; the name must be exactly name, and the group must
                // be exactly group.
                var attributeItem = new QueryOptions();
                for (var i = 0; i < dom.Attributes.GetCount(); i++)
                {
                    var attribs = (XmlAttributeNode)dom.Attributes.GetAt(i);
                    String trueName = attribs.GetLocalName().ToLower();
                    string attrType = attribs.GetPrefix().ToLower();
                    String trueValue = attribs.GetValue();

                    if (attrType.Equals("other"))
                    {
                        attributeItem.Children.a(trueName, trueValue);
                    }
                    else if (trueName.StartsWith("desc"))
                    {
                        attributeItem.Prefix = trueValue;
                    }
                    else if (trueName.Equals("name"))
                    {
                        attributeItem.Alias = trueValue;
                    }
                    else if (trueName.StartsWith("type"))
                    {
                        attributeItem.Where = trueValue;
                    }
                    else if (trueName.Equals("group"))
                    {
                        attributeItem.Suffix = trueValue;
                    }
                    else if (StringUtil.n(trueName, "columnsize"))
                    {
                        attributeItem.Filter = trueValue;
                    }
                    else if (trueName.StartsWith("other"))
                    {
                        attributeItem.Sort = trueValue;
                    }
                    else if (trueName.StartsWith("alias"))
                    {
                        attributeItem.Top = trueValue;
                    }
                }
                this.Outputs.AddItem(attributeItem);
            }
        }

        public void OnDocumentStart(String name) { }

        public void OnNumber(Int32 type, String fileName) { }

        public void OnEnumeration(String docName, String[] customKeyOrder) { }

        public void OnEntity(String docName) { }

        public void OnInstruction(string name) { }

        public void OnWhitespace(string elementName) { }

        public void OnProcessingInstruction(string key, string value) { }

        public void OnUnknownElement(string docName, string key, string value, bool isNewRow) { }

        public void OnAttributeNamed(string key, string value) { }

        /// <summary>
        /// Formats one definition as help text: the padded alias label with the description, then
        /// an Allowed Values line when there are any, and a Default line when the default is not
        /// null. For alias id with values a and b, the second line is a blank padded label followed
        /// by  Allowed Values : a, b.
        /// </summary>
        private string FormatAttribute(QueryOptions ao)
        {
            string s = "";

            s += " " + FormatLabel(ao.Alias) + ao.Prefix + "\n";

            if (ao.Attributes != null && ao.Attributes.GetCount() > 0)
            {
                s += " " + FormatLabel("") + " Allowed Values : ";

                for (var i = 0; i < ao.Attributes.GetCount(); i++)
                {
                    if (i != 0) s += ", ";
                    s += (string)ao.Attributes.GetAt(i);
                }

                s += "\n";
            }

            if (ao.Schema != null)
            {
                s += " " + FormatLabel("") + " Default : " + ao.Schema + "\n";
            }
            return s;
        }

        /// <summary>
        /// Left-aligns the label in a 20-character field and appends " : "; for example Name
        /// becomes Name plus 16 spaces and then " : ". Longer labels are not cut, so their colon
        /// shifts to the right.
        /// </summary>
        private string FormatLabel(String poo) 
        {
            string value = String.Format ("{0,-20}", (poo)) + " : ";
            return value;
        }

        public string GetDefaultPrefix() 
        {
            string value = this.DefaultPrefix;
            return value;
        }

        public string GetDescription() 
        {
            string value = this.Description;
            return value;
        }

        /// <summary>
        /// Gathers the call values for the data attributes into a new info item, then adds the
        /// inputs through CollectInputs and sets the title, description and link on the request's
        /// argument item. Values may come from POST data, path info or opInfoItem. An invalid name,
        /// a repeated value, a value outside the allowed list or a failed content check throws.
        /// </summary>
        public AttributeItem BuildItemInfo(AttributeItem opInfoItem, RequestContext request)
        {
            AttributeItem arguments = request.m();
            // The _postdata item is fetched or created on the request and flagged before any POST
            // body is applied to it.
            AttributeItem postData = request.GetOrAddItem("_postdata");
            postData.SetFlag(true);
            AttributeItem pathInfoItem = new AttributeItem ("pathinfo_item");
            // Parses the odata:path argument into pathInfoItem; a true result adds a FormatAsEntry
            // trace to the response.
            var hasPI = StringHelpers2.ParseCallArguments(arguments.FindFirstValue("odata:path", false), pathInfoItem);
            if (hasPI)
            {
                StringHelpers2.AppendTrace("FormatAsEntry", request.response);
            }
            bool isJson = false;
            // POST data is looked up as odata:postdata, then atom:postdata, then json:postdata;
            // only the last sets isJson, and the first one found wins.
            String pd = arguments.FindFirstValue("odata:postdata", false); //POST data
            if (pd == null) pd = arguments.FindFirstValue("atom:postdata", false); //POST data
            if (pd == null)
            {
                pd = arguments.FindFirstValue("json:postdata", false); //POST data
                isJson = pd != null;
            }
            if (pd != null)
            {
                StringHelpers2.ApplyPostData(request, postData, pd, isJson);
                // Server parameters are stripped from the applied POST data before it is used as a
                // value source.
                StringHelpers2.RemoveServerParameters(postData);
                StringHelpers2.AppendTrace("FormatAsEntry", request.response);
            }

            var operationInputsInfoItem = new AttributeItem("info_item");
            var processedAttrNames = new ObjectList();
            for (var i = 0; i < Attributes.GetCount(); i++)
            {
                var attr = (QueryOptions)this.Attributes.GetAt(i);
                // Spaces are removed from the alias before ParseUri; a null result means the name
                // cannot be used and the call fails at once.
                var realColName = StringHelpers2.ParseUri(attr.Alias.Replace(" ", ""));
                if (realColName == null)
                {
                    throw new NamedException("mirorel:info_check", "Info could not be processed. An invalid attribute name '" + attr.Alias + "' was used.");
                }
                // Key attributes, marked by ShowHidden, are recorded by ParentName for the default
                // path-value step after the loop.
                if (attr.ShowHidden)
                {
                    processedAttrNames.Add(realColName.ParentName);
                }
                if (!realColName.IsNested && !realColName.IsComplete)
                {
                    // For a simple name the value is searched in order: POST data by the alias (or
                    // by Top when it is set), POST data by ParentName, POST data by ElementValue,
                    // then opInfoItem by ParentName and by ElementValue.
                    var r = postData.FindFirstValue(StringHelpers2.IsNullOrEmpty(attr.Top) ? attr.Alias : attr.Top, false);
                    if (r == null)
                    {
                        r = postData.FindFirstValue(realColName.ParentName, false);
                    }
                    if (r == null)
                    {
                        r = postData.FindFirstValue(realColName.ElementValue, false);
                    }
                    // A path-info value for this name is copied into the arguments as
                    // odatapath:<ParentName>, whether or not a value was found elsewhere.
                    if (pathInfoItem.GetAttrValue(realColName.ParentName) != null)
                    {
                        arguments.ReplaceAttr("odatapath:" + realColName.ParentName, pathInfoItem.GetAttrValue(realColName.ParentName));
                    }

                    // More than one value for the name in opInfoItem throws, even when POST data
                    // already supplied the value.
                    var colValCount = opInfoItem.CountAttrValues(realColName.ParentName, true);
                    if (colValCount > 1)
                    {
                        throw new NamedException("mirorel:info_check", "The data table " + this.GetDisplayName() + " expects a single value for the attribute '" + attr.Alias + "'. More than one value was provided.");
                    }

                    if (r == null)
                    {
                        r = opInfoItem.GetAttrValue(realColName.ParentName);
                    }
                    if (r == null)
                    {
                        r = opInfoItem.GetAttrValue(realColName.ElementValue);
                    }
                    if (r != null)
                    {
                        // With an allowed list, vs collects the entries scanned so far; on a match
                        // the loop breaks early, so vi equals the count only for a value that is
                        // not listed. For allowed a, b, c and value d, vi ends at 3 and the
                        // message lists a, b, c.
                        if (attr.Attributes != null && attr.Attributes.GetCount() > 0)
                        {
                            var vi = 0;
                            var vs = "";
                            for (vi = 0; vi < attr.Attributes.GetCount(); vi++)
                            {
                                if (vi != 0)
                                {
                                    vs += ", ";
                                }
                                vs = vs + (string)attr.Attributes.GetAt(vi);
                                if (r.Equals((string)attr.Attributes.GetAt(vi)))
                                {
                                    break;
                                }
                            }
                            if (vi == attr.Attributes.GetCount())
                            {
                                throw new NamedException("mirorel:info_check", "The data table " + this.GetDisplayName() + " expects one of the following as a value for the attribute '" + attr.Alias + "'. The eligible values are: " + vs);
                            }
                        }
                        // The content check runs when either the operation or this attribute has
                        // validation on.
                        if (IsValidationOn(Validate) || IsValidationOn(attr.MaxDepth))
                        {
                            if (!IsSafeInput(r))
                            {
                                throw LocalizedMessages.CreateError("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", attr.Alias, this.GetDisplayName());
                            }
                        }
                    }
                    // The name is written even when no value was found, so the result then holds
                    // null for it.
                    operationInputsInfoItem.ReplaceAttr(realColName.ParentName, r);
                }
                else if (realColName.IsNested)
                {
                    // Nested names take every value of ElementValue from opInfoItem, check each
                    // against the allowed list and the content rule, and write the whole list.
                    var vals = opInfoItem.FindValues(realColName.ElementValue, true);
                    if (vals != null)
                    {
                        for (var j = 0; j < vals.GetCount(); j++)
                        {
                            String r = (String)vals.PeekAt(j);
                            if (attr.Attributes != null && attr.Attributes.GetCount() > 0)
                            {
                                var vi = 0;
                                var vs = "";
                                for (vi = 0; vi < attr.Attributes.GetCount(); vi++)
                                {
                                    if (vi != 0)
                                    {
                                        vs += ", ";
                                    }
                                    vs = vs + (String)attr.Attributes.GetAt(vi);
                                    if (r.Equals((String)attr.Attributes.GetAt(vi)))
                                    {
                                        break;
                                    }
                                }
                                if (vi == attr.Attributes.GetCount())
                                {
                                    throw new NamedException("mirorel:info_check", "The operation " + this.GetDisplayName() + " expects one of the following as a value for the attribute '" + attr.Alias + "'. The eligible values are: " + vs);
                                }
                            }
                            if (IsValidationOn(Validate) || IsValidationOn(attr.MaxDepth))
                            { // If array, check each entry in it!
                                if (!IsSafeInput(r))
                                {
                                    throw LocalizedMessages.CreateError("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", attr.Alias, this.GetDisplayName());
                                }
                            }
                        }
                    }
                    operationInputsInfoItem.ReplaceAttrValues(realColName.ElementValue, vals);
                }
                else
                {
                    // Names that ParseUri reports as complete are not accepted as data attributes.
                    throw new NamedException("mirorel:info_check", "Info could not be processed. An invalid attribute name '" + attr.Alias + "' was used.");
                }
            }
            // When exactly one key attribute exists, no value was found for it, and the path
            // carries a _defaultVALUE, that value becomes odatapath:<key> in the arguments.
            if (processedAttrNames.GetCount() == 1 &&
                operationInputsInfoItem.GetAttrValue((string)processedAttrNames.GetAt(0)) == null &&
                pathInfoItem.FindFirstValue("_defaultVALUE", false) != null)
            {
                arguments.ReplaceAttr("odatapath:" + processedAttrNames.GetAt(0), pathInfoItem.FindFirstValue("_defaultVALUE", false));
            }
            // Inputs are added from opInfoItem; docName is null here, so source-based lookups in
            // CollectInputs are skipped.
            this.CollectInputs(request, operationInputsInfoItem, opInfoItem, null);

            // The rows@next and iterator@key values of opInfoItem are carried over only when the
            // inputs did not already supply them.
            String rn = "rows@next";
            String nextRows = opInfoItem.FindFirstValue(rn, true);
            if (nextRows != null && operationInputsInfoItem.FindFirstValue(rn, false) == null)
            {
                operationInputsInfoItem.ReplaceAttr(rn, nextRows);
            }
            String ik = "iterator@key";
            String itKey = opInfoItem.FindFirstValue(ik, true);
            if (itKey != null && operationInputsInfoItem.FindFirstValue(ik, false) == null)
            {
                operationInputsInfoItem.ReplaceAttr(ik, itKey);
            }
            // The argument item gets _opname, rss:title (Title, else display name),
            // rss:description, and an rss:link only if it has none; that link is Link, else the
            // base URL with ?@html.
            arguments.ReplaceAttr("_opname", this.GetDisplayName());

            // Populate the title, description, and link in the entry and info items!
            if (this.Title.Length > 0)
            {
                arguments.SetAttr("rss:title", this.Title);
            }
            else
            {
                arguments.SetAttr("rss:title", this.GetDisplayName());
            }
            arguments.SetAttr("rss:description", this.Description);
            if (arguments.GetAttrCount("rss:link") == 0)
            {
                if (this.Link.Length > 0)
                {
                    arguments.SetAttr("rss:link", this.Link);
                }
                else
                {
                    String moreInfoLink = StringHelpers2.GetCurrentBaseUrl() + "?@html";
                    if (moreInfoLink.Length > 0)
                        arguments.SetAttr("rss:link", moreInfoLink);
                }
            }

            return operationInputsInfoItem;
        }

       
        /// <summary>
        /// Fills gj from entryItem for every input and applies the required, allowed-value and
        /// content checks. Simple names take a single value, else the source setting, else the
        /// default. Nested names take all values of ElementValue, and complete names take every
        /// attribute that ResolveAttrValues matches. ij is passed in by both callers.
        /// </summary>
        private void CollectInputs(RequestContext ij, AttributeItem gj, AttributeItem entryItem, String docName)
        {
            for (int i = 0; i < this.Inputs.GetCount(); i++)
            {
                var attributeItem = (QueryOptions)this.Inputs.GetAt(i);
                String keyName = attributeItem.Alias.Replace(" ", "");
                ParseState realColName = StringHelpers2.ParseUri(keyName);
                if (realColName == null)
                {
                    throw LocalizedMessages.CreateError("mirorel:info_check", "The inputs could not be processed. An invalid attribute name '{0}' was used.", attributeItem.Alias);
                }
                if (!realColName.IsNested && !realColName.IsComplete)
                {
                    bool found = false;
                    String colValue = null;
                    if (colValue == null)
                    {
                        // Exactly one value is accepted and checked. Two or more throw. None falls
                        // through to the source and default steps below.
                        int ic = entryItem.CountAttrValues(realColName.ElementValue, true);
                        if (ic == 1)
                        {
                            found = true;
                            colValue = entryItem.GetAttrValue(realColName.ElementValue);
                            if (attributeItem.Attributes != null && attributeItem.Attributes.GetCount() > 0)
                            {
                                var vi = 0;
                                var vs = "";
                                for (vi = 0; vi < attributeItem.Attributes.GetCount(); vi++)
                                {
                                    if (vi != 0)
                                    {
                                        vs += ", ";
                                    }
                                    vs = vs + (string)attributeItem.Attributes.GetAt(vi);
                                    if (colValue.Equals((string)attributeItem.Attributes.GetAt(vi)))
                                    {
                                        break;
                                    }
                                }
                                if (vi == attributeItem.Attributes.GetCount())
                                {
                                    throw LocalizedMessages.CreateError("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", this.GetDisplayName(), attributeItem.Alias, vs);
                                }
                            }
                            if (IsValidationOn(Validate) || IsValidationOn(attributeItem.MaxDepth))
                            {
                                if (!IsSafeInput(colValue))
                                {
                                    throw LocalizedMessages.CreateError("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", attributeItem.Alias, this.GetDisplayName());
                                }
                            }
                        }
                        else
                        if (ic > 1)
                        {
                            throw LocalizedMessages.CreateError("mirorel:info_check", "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", GetDisplayName(), attributeItem.Alias);
                        }
                    }
                    // The source setting is read only when docName is given, by loading a
                    // ProfileLoader for that document and asking for the source key.
                    if (!found && !StringHelpers2.IsNullOrEmpty(attributeItem.GroupBy))
                    {
                        String v = null;
                        if (v == null && docName != null)
                        {
                            var xpath = new ProfileLoader(docName);
                            v = xpath.GetSetting(attributeItem.GroupBy);
                        }
                        if (v != null)
                        {
                            colValue = v;
                            found = true;
                        }
                    }
                    // A default fills in only when neither the entry nor the source gave a value,
                    // and it is not checked against the allowed list or the content rule.
                    if (!found && attributeItem.Schema != null)
                    {
                        colValue = attributeItem.Schema;
                        found = true;
                    }
                    // A required input still without a value throws. An optional one without a
                    // value is simply left out of gj.
                    if (attributeItem.Distinct && !found)
                    {
                        throw LocalizedMessages.CreateError("mirorel:info_check", "The attribute {0} is required by {1}.", attributeItem.Alias, this.GetDisplayName());
                    }
                    if (found)
                    {
                        gj.ReplaceAttr(realColName.ElementValue, colValue);
                    }
                }
                else if (realColName.IsNested)
                {
                    // A required nested input with no values throws. Otherwise every value is
                    // checked, and the list, possibly null, replaces the target's values.
                    ObjectList vals = entryItem.FindValues(realColName.ElementValue, true);
                    if (attributeItem.Distinct && (vals == null || vals.GetCount() == 0))
                    {
                        throw LocalizedMessages.CreateError("mirorel:info_check", "The attribute {0} is required by {1}.", attributeItem.Alias, this.GetDisplayName());
                    }
                    if (vals != null)
                    {
                        for (int j = 0; j < vals.GetCount(); j++)
                        {
                            String colValue = (String)vals.PeekAt(j);
                            if (attributeItem.Attributes != null && attributeItem.Attributes.GetCount() > 0)
                            {
                                var vi = 0;
                                var vs = "";
                                for (vi = 0; vi < attributeItem.Attributes.GetCount(); vi++)
                                {
                                    if (vi != 0)
                                    {
                                        vs += ", ";
                                    }
                                    vs = vs + (string)attributeItem.Attributes.GetAt(vi);
                                    if (colValue.Equals((string)attributeItem.Attributes.GetAt(vi)))
                                    {
                                        break;
                                    }
                                }
                                if (vi == attributeItem.Attributes.GetCount())
                                {
                                    throw LocalizedMessages.CreateError("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", this.GetDisplayName(), attributeItem.Alias, vs);
                                }
                            }
                            if (IsValidationOn(Validate) || IsValidationOn(attributeItem.MaxDepth))
                            {
                                if (!IsSafeInput(colValue))
                                {
                                    throw LocalizedMessages.CreateError("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", attributeItem.Alias, this.GetDisplayName());
                                }
                            }
                        }
                    }
                    gj.ReplaceAttrValues(realColName.ElementValue, vals);
                }
                else
                {
                    // For complete names, every matching attribute of the entry is copied with its
                    // values; a required input needs at least one match.
                    ObjectList matches = entryItem.ResolveAttrValues(attributeItem.Alias, true);
                    if (attributeItem.Distinct && matches.GetCount() == 0)
                    {
                        throw LocalizedMessages.CreateError("mirorel:info_check", "At least one attribute matching {0} is required to call the operation {1}.", attributeItem.Alias, this.GetDisplayName());
                    }
                    for (int k = 0; k < matches.GetCount(); k++)
                    {
                        String matchName = (String)matches.GetAt(k);
                        ObjectList vals = entryItem.FindValues(matchName, true);
                        if (vals != null)
                        {
                            for (int j = 0; j < vals.GetCount(); j++)
                            {
                                String colValue = (String)vals.PeekAt(j);
                                if (attributeItem.Attributes != null && attributeItem.Attributes.GetCount() > 0)
                                {
                                    var vi = 0;
                                    var vs = "";
                                    for (vi = 0; vi < attributeItem.Attributes.GetCount(); vi++)
                                    {
                                        // In this branch the allowed values in the message are
                                        // separated by newlines instead of commas.
                                        vs = vs + (string)attributeItem.Attributes.GetAt(vi) + "\n";
                                        if (colValue.Equals((string)attributeItem.Attributes.GetAt(vi)))
                                        {
                                            break;
                                        }
                                    }
                                    if (vi == attributeItem.Attributes.GetCount())
                                    {
                                        throw LocalizedMessages.CreateError("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", this.GetDisplayName(), attributeItem.Alias, vs);
                                    }
                                }
                                if (IsValidationOn(Validate) || IsValidationOn(attributeItem.MaxDepth))
                                {
                                    if (!IsSafeInput(colValue))
                                    {
                                        throw LocalizedMessages.CreateError("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", matchName, this.GetDisplayName());
                                    }
                                }
                            }
                        }
                        gj.ReplaceAttrValues(matchName, vals);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the checked input item for a call from gj. The source settings are read from the
        /// document named by response.X, and the request's argument and meta items get the
        /// operation name, title, description, link, treatas and namespace mappings.
        /// </summary>
        public AttributeItem BuildResultItem(AttributeItem gj, RequestContext request)
        {
            AttributeItem entryItem = request.PeekMeta();
            AttributeItem opInfoItem = request.m();
            String docName = request.response.X;

            var operationInputsInfoItem = new AttributeItem("info_item");
            // Unlike BuildItemInfo, a document name is passed here, so inputs with a source can
            // take their value from its settings.
            this.CollectInputs(request, operationInputsInfoItem, gj, docName);
            opInfoItem.ReplaceAttr("_opname", this.GetDisplayName());

            if (this.Title.Length > 0)
            {
                opInfoItem.SetAttr("rss:title", this.Title);
            }
            else
            {
                opInfoItem.SetAttr("rss:title", this.GetDisplayName());
            }
            opInfoItem.SetAttr("rss:description", this.Description);
            if (opInfoItem.GetAttrCount("rss:link") == 0)
            {
                if (this.Link.Length > 0)
                {
                    opInfoItem.SetAttr("rss:link", this.Link);
                }
                else
                {
                    String moreInfoLink = StringHelpers2.GetCurrentBaseUrl() + "?@html";
                    if (moreInfoLink.Length > 0)
                        opInfoItem.SetAttr("rss:link", moreInfoLink);
                }
            }
            // rss:treatas is added only when the item has none and TreatAs is not null.
            if (opInfoItem.GetAttrCount("rss:treatas") == 0 && this.TreatAs != null)
            {
                opInfoItem.SetAttr("rss:treatas", this.TreatAs);
            }
            // Every declared prefix is mapped on the meta item. The first one is also added as a
            // value there and stored in DefaultPrefix for GetDefaultPrefix.
            for (var i = 0; i >= 0 && i < this.NamespacePrefixes.GetCount(); i++)
            {
                var k = (string)this.NamespacePrefixes.GetAt(i);
                var val = (string)NamespaceUris.GetAt(i);
                entryItem.AddMapping(k, val);
                if (i == 0) // save the first namespace for later use
                {
                    entryItem.AddValue(k); DefaultPrefix = k;
                }
            }
            return operationInputsInfoItem;
        }

        /// <summary>
        /// Writes the operation's metadata into infoItem as parallel value lists, so entry i of
        /// each info:input@... list describes the same input. Operation name, title, description
        /// and methods are always written, followed by either the namespace, input and output lists
        /// or the attribute lists.
        /// </summary>
        public void FillInfoNode(AttributeItem infoItem) 
        {
            infoItem.ReplaceAttr ( "info:operation",OperationName);
            infoItem.ReplaceAttr ("info:operation@title",Title);
            infoItem.ReplaceAttr ("info:operation@description",Description);
            infoItem.ReplaceAttr ("info:operation@methods",Methods);

            if (this.Attributes.GetCount() == 0)
            {
                var nsPrefixes = new ObjectList();
                var nsValues = new ObjectList();
                for (int i = 0; i < this.NamespacePrefixes.GetCount(); i++)
                {
                    var nsPrefix = (string)this.NamespacePrefixes.GetAt(i);
                    var ns = (string)NamespaceUris.GetAt(i);
                    nsPrefixes.Add(nsPrefix);
                    nsValues.Add(ns);
                }
                infoItem.ReplaceAttrValues("info:prefix", nsPrefixes);
                infoItem.ReplaceAttrValues ("info:prefix@ns",nsValues);

                var namesl = new ObjectList();
                var descriptionsl = new ObjectList();
                var defaultsl = new ObjectList();
                var sourcesl = new ObjectList();
                var stylesl = new ObjectList();
                var groupsl = new ObjectList();
                var typesl = new ObjectList();
                var othersl = new ObjectList();
                var aliasl = new ObjectList();
                var keysl = new ObjectList();
                var allowedValuesl = new ObjectList();
                var requiredl = new ObjectList();
                var nullDefaultl = new ObjectList();

                for (var i = 0; i < this.Inputs.GetCount(); i++)
                {
                    var attr = (QueryOptions)this.Inputs.GetAt(i);
                    namesl.Add(attr.Alias);
                    descriptionsl.Add(attr.Prefix);
                    // A null default is written as an empty string with nulldefault true, which
                    // keeps it distinct from a default that is really empty (nulldefault false).
                    if (attr.Schema == null)
                    {
                        defaultsl.Add("");
                        nullDefaultl.Add("true");
                    }
                    else
                    {
                        defaultsl.Add(attr.Schema);
                        nullDefaultl.Add("false");
                    }
                    sourcesl.Add(attr.GroupBy);
                    stylesl.Add(attr.OrderBy);
                    groupsl.Add(attr.Suffix);
                    typesl.Add(attr.Where);
                    othersl.Add(attr.Sort);
                    aliasl.Add(attr.Top);
                    // key is written as lower-case true or false, while required below comes from
                    // bool concatenation and reads True or False.
                    keysl.Add(attr.ShowHidden?"true":"false");
                    var allowedValues = "";
                    if (attr.Attributes != null && attr.Attributes.GetCount() > 0)
                    {
                        for (var j = 0; j < attr.Attributes.GetCount(); j++)
                        {
                            if (j != 0) allowedValues += ",";
                            allowedValues += (string)attr.Attributes.GetAt(j);
                        }
                    }
                    allowedValuesl.Add(allowedValues);
                    requiredl.Add("" + attr.Distinct);
                }

                infoItem.ReplaceAttrValues ("info:input@name", namesl);
                infoItem.ReplaceAttrValues ("info:input@description", descriptionsl);
                infoItem.ReplaceAttrValues ("info:input@default", defaultsl);
                infoItem.ReplaceAttrValues ("info:input@nulldefault", nullDefaultl);
                infoItem.ReplaceAttrValues("info:input@source", sourcesl);
                infoItem.ReplaceAttrValues("info:input@style", stylesl);
                infoItem.ReplaceAttrValues("info:input@group", groupsl);
                infoItem.ReplaceAttrValues("info:input@ds:type", typesl);
                infoItem.ReplaceAttrValues ("info:input@other", othersl);
                infoItem.ReplaceAttrValues ("info:input@alias", aliasl);
                infoItem.ReplaceAttrValues ("info:input@key", keysl);
                infoItem.ReplaceAttrValues ("info:input@required", requiredl);

                // The output lists reuse the variables with fresh lists so that input values do
                // not leak into them.
                namesl = new ObjectList();
                typesl = new ObjectList();
                descriptionsl = new ObjectList();
                othersl = new ObjectList();
                aliasl = new ObjectList();
                for (var i = 0; i < this.Outputs.GetCount(); i++)
                {
                    var attr = (QueryOptions)this.Outputs.GetAt(i);
                    namesl.Add(attr.Alias);
                    descriptionsl.Add(attr.Prefix);
                    typesl.Add(attr.Where);
                    othersl.Add(attr.Sort);
                    aliasl.Add(attr.Top);
                }
                infoItem.ReplaceAttrValues ("info:output", namesl);
                infoItem.ReplaceAttrValues ("info:output@description", descriptionsl);
                infoItem.ReplaceAttrValues ("info:output@datatype", typesl);
                infoItem.ReplaceAttrValues ("info:output@other", othersl);
                infoItem.ReplaceAttrValues ("info:output@alias", aliasl);
            }
            else
            {
                // In data-attribute mode only the attribute lists are written; namespaces, inputs
                // and outputs are not.
                var namesl = new ObjectList();
                var descriptionsl = new ObjectList();
                var stylesl = new ObjectList();
                var typesl = new ObjectList();
                var othersl = new ObjectList();
                var aliasl = new ObjectList();
                var keysl = new ObjectList();
                var readOnlyl = new ObjectList();

                for (var i = 0; i < Attributes.GetCount(); i++)
                {
                    var attr = (QueryOptions)this.Attributes.GetAt(i);
                    namesl.Add(attr.Alias);
                    descriptionsl.Add(attr.Prefix);
                    stylesl.Add(attr.OrderBy);
                    typesl.Add(attr.Where);
                    othersl.Add(attr.Sort);
                    aliasl.Add(attr.Top);
                    keysl.Add(attr.ShowHidden?"true":"false");
                    readOnlyl.Add(attr.ForceReload?"true":"false");
                }

                infoItem.ReplaceAttrValues ("info:attr@name", namesl);
                infoItem.ReplaceAttrValues ("info:attr@description", descriptionsl);
                infoItem.ReplaceAttrValues ("info:attr@style", stylesl);
                infoItem.ReplaceAttrValues ("info:attr@xs:type",typesl);
                infoItem.ReplaceAttrValues ("info:attr@other", othersl);
                infoItem.ReplaceAttrValues ("info:attr@alias", aliasl);
                infoItem.ReplaceAttrValues ("info:attr@key", keysl);
                infoItem.ReplaceAttrValues("info:attr@readonly", readOnlyl);
            }
        }

        /// <summary>
        /// Builds the info XML for the infoxml code: a root info element with title, methods and
        /// description, then either ns, input and output elements or attr elements. Optional
        /// attributes are written only when non-empty; required is written from bool concatenation
        /// as True or False.
        /// </summary>
        public String BuildInfoXml()
        {
            String xml = "";

            xml = "<info xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" ";
            xml += "xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ";
            xml = xml + "title=\"" + this.Title + "\"";
            xml = xml + " methods=\"" + this.Methods + "\"";
            xml = xml + " description=\"" + this.GetDescription() + "\">\n";

            if (this.Attributes.GetCount() == 0)
            {
                for (var i = 0; i < this.NamespacePrefixes.GetCount(); i++)
                {
                    String xN = (String)this.NamespacePrefixes.GetAt(i);
                    String n = (String)NamespaceUris.GetAt(i);
                    // The prefix is written as prefix=; OnElement matches any name starting with
                    // pref, so this form reads back as well.
                    xml += "<ns prefix=\"" + xN + "\" name=\"" + n + "\"/>\n";
                }

                for (var i = 0; i < this.Inputs.GetCount(); i++)
                {
                    var attr = (QueryOptions)this.Inputs.GetAt(i);
                    xml += "<input name=\"" + attr.Alias + "\" ";
                    xml += "description=\"" + StringHelpers2.EncodeXml(attr.Prefix) + "\" ";
                    if (!StringHelpers2.IsNullOrEmpty(attr.Schema))
                    {
                        xml += "default=\"" + StringHelpers2.EncodeXml(attr.Schema) + "\" ";
                    }
                    if (!StringHelpers2.IsNullOrEmpty(attr.GroupBy))
                    {
                        xml += "source=\"" + attr.GroupBy + "\" ";
                    }
                    if (!StringHelpers2.IsNullOrEmpty(attr.OrderBy))
                    {
                        xml += "style=\"" + attr.OrderBy + "\" ";
                    }
                    if (!StringHelpers2.IsNullOrEmpty(attr.Suffix))
                    {
                        xml += "group=\"" + attr.Suffix + "\" ";
                    }
                    if (!StringHelpers2.IsNullOrEmpty(attr.Where))
                    {
                        xml += "xs:type=\"" + attr.Where + "\" ";
                    }
                    if (!StringHelpers2.IsNullOrEmpty(attr.Sort))
                    {
                        xml += "other=\"" + attr.Sort + "\" ";
                    }
                    if (!StringHelpers2.IsNullOrEmpty(attr.Top))
                    {
                        xml += "alias=\"" + attr.Top + "\" ";
                    }
                    if (attr.ShowHidden)
                    {
                        xml += "key=\"true\" ";
                    }
                    if (attr.Attributes != null && attr.Attributes.GetCount() > 0)
                    {
                        xml += "values=\"";
                        for (var j = 0; j < attr.Attributes.GetCount(); j++)
                        {
                            if (j != 0) xml += ",";
                            xml += (String)attr.Attributes.GetAt(j);
                        }
                        xml += "\" ";
                    }
                    xml += "required=\"" + attr.Distinct + "\" ";
                    xml += "/>\n";
                }

                for (var i = 0; i < Outputs.GetCount(); i++)
                {
                    var attr = (QueryOptions)Outputs.GetAt(i);
                    xml = xml + "<output name=\"" + attr.Alias + "\" ";
                    if (!StringHelpers2.IsNullOrEmpty(attr.Where))
                    {
                        xml = xml + "xs:type=\"" + attr.Where + "\" ";
                    }
                    if (!StringHelpers2.IsNullOrEmpty(attr.Sort))
                    {
                        xml = xml + "other=\"" + attr.Sort + "\" ";
                    }
                    if (!StringHelpers2.IsNullOrEmpty(attr.Top))
                    {
                        xml = xml + "alias=\"" + attr.Top + "\" ";
                    }
                    xml = xml + "description=\"" + attr.Prefix + "\"/>\n";
                }
            }
            else
            {
                for (var i = 0; i < Attributes.GetCount(); i++)
                {
                    var attr = (QueryOptions)this.Attributes.GetAt(i);
                    xml = xml + "<attr name=\"" + StringHelpers2.EncodeXml(attr.Alias) + "\" ";
                    xml = xml + "description=\"" + StringHelpers2.EncodeXml(attr.Prefix) + "\" ";
                    if (!StringHelpers2.IsNullOrEmpty(attr.OrderBy))
                    {
                        xml = xml + "style=\"" + attr.OrderBy + "\" ";
                    }
                    if (!StringHelpers2.IsNullOrEmpty(attr.Where))
                    {
                        xml = xml + "xs:type=\"" + attr.Where + "\" ";
                    }
                    if (!StringHelpers2.IsNullOrEmpty(attr.Filter))
                    {
                        xml = xml + "columnsize=\"" + attr.Filter + "\" ";
                    }
                    if (!StringHelpers2.IsNullOrEmpty(attr.Sort))
                    {
                        xml = xml + "other=\"" + attr.Sort + "\" ";
                    }
                    if (!StringHelpers2.IsNullOrEmpty(attr.Top))
                    {
                        xml = xml + "alias=\"" + attr.Top + "\" ";
                    }
                    if (attr.ShowHidden)
                    {
                        xml += "key=\"true\" ";
                    }
                    if (attr.Attributes != null && attr.Attributes.GetCount() > 0)
                    {
                        xml += "values=\"";
                        for (var j = 0; j < attr.Attributes.GetCount(); j++)
                        {
                            if (j != 0) xml += ",";
                            xml += StringHelpers2.EncodeXml((string)attr.Attributes.GetAt(j));
                        }
                        xml += "\" ";
                    }
                    xml += "/>\n";
                }
            }
            xml += "</info>";

            return xml;
        }

        /// <summary>
        /// Builds the JSON description for the info-j code: name, description, the method list,
        /// then attrs, inputs and outputs arrays, with every string passed through
        /// StringEscaper.Escape. The three arrays are always present, possibly empty.
        /// </summary>
        public string BuildJsonInfo()
        {
            var jstr = "{\"name\":\"" + StringEscaper.Escape(Title) + "\",";
            jstr = jstr + "\"description\":\"" + StringEscaper.Escape(GetDescription()) + "\",";
            jstr += "\"methods\":[";
            // Methods is split on commas by ByteConverter.S, and each part becomes one array
            // entry.
            var methods = ByteConverter.S(Methods, ",", true, false);
            for (var i = 0; i < methods.Length; i++)
            {
                if (i > 0) jstr += ",";
                jstr = jstr + "\"" + StringEscaper.Escape(methods[i]) + "\"";
            }
            jstr += "],";

            jstr += "\"attrs\": [";
            for (var i = 0; i < Attributes.GetCount(); i++)
            {
                if (i > 0) jstr += ",";
                var attr = (QueryOptions)Attributes.GetAt(i);
                jstr = jstr + "{\"name\":\"" + StringEscaper.Escape(attr.Alias) + "\"";
                jstr = jstr + ",\"description\":\"" + StringEscaper.Escape(attr.Prefix) + "\"";
                jstr = jstr + ",\"alias\":\"" + StringEscaper.Escape(attr.Top) + "\"";
                jstr = jstr + ",\"key\":" + (attr.ShowHidden ? "true" : "false");
                jstr = jstr + ",\"type\":\"" + StringEscaper.Escape(attr.Where) + "\"";
                if (attr.Attributes != null && attr.Attributes.GetCount() > 0)
                {
                    jstr += ",\"values\": [";
                    for (var j = 0; j < attr.Attributes.GetCount(); j++)
                    {
                        if (j != 0) jstr += ",";
                        jstr = jstr + "\"" + StringEscaper.Escape((String)attr.Attributes.GetAt(j)) + "\"";
                    }
                    jstr += "]";
                }
                jstr += "}";
            }
            jstr += "],";

            jstr += "\"inputs\": [";
            for (var i = 0; i < this.Inputs.GetCount(); i++)
            {
                if (i > 0) jstr += ",";
                var attr = (QueryOptions)this.Inputs.GetAt(i);
                jstr = jstr + "{\"name\":\"" + StringEscaper.Escape(attr.Alias) + "\"";
                jstr = jstr + ",\"description\":\"" + StringEscaper.Escape(attr.Prefix) + "\"";
                jstr = jstr + ",\"default\":\"" + StringEscaper.Escape(attr.Schema) + "\"";
                jstr = jstr + ",\"source\":\"" + StringEscaper.Escape(attr.GroupBy) + "\"";
                jstr = jstr + ",\"alias\":\"" + StringEscaper.Escape(attr.Top) + "\"";
                jstr = jstr + ",\"key\":" + (attr.ShowHidden ? "true" : "false");
                // required is emitted as a quoted string, while key is a JSON boolean.
                jstr = jstr + ",\"required\":\"" + (attr.Distinct ? "true" : "false") + "\"";
                jstr = jstr + ",\"type\":\"" + StringEscaper.Escape(attr.Where) + "\"";
                if (attr.Attributes != null && attr.Attributes.GetCount() > 0)
                {
                    jstr += ",\"values\": [";
                    for (var j = 0; j < attr.Attributes.GetCount(); j++)
                    {
                        if (j != 0) jstr += ",";
                        jstr = jstr + "\"" + StringEscaper.Escape((String)attr.Attributes.GetAt(j)) + "\"";
                    }
                    jstr += "]";
                }
                jstr += "}";
            }
            jstr += "],";

            jstr += "\"outputs\": [";
            for (var i = 0; i < Outputs.GetCount(); i++)
            {
                if (i > 0) jstr += ",";
                var attr = (QueryOptions)Outputs.GetAt(i);
                jstr = jstr + "{\"name\":\"" + StringEscaper.Escape(attr.Alias) + "\"";
                jstr = jstr + ",\"description\":\"" + StringEscaper.Escape(attr.Prefix) + "\"";
                jstr = jstr + ",\"alias\":\"" + StringEscaper.Escape(attr.Top) + "\"";
                jstr = jstr + ",\"type\":\"" + StringEscaper.Escape(attr.Where) + "\"";
                jstr += "}";
            }
            jstr += "]";

            jstr += "}";

            return jstr;
        }
        /// <summary>
        /// Rebuilds the metadata as a mirorel:info document that uses the attribute names OnElement
        /// recognises. Operation settings are written only when set, and validate only when it is
        /// not -1. Then follow ns, input, attr and output elements in that order. Compile options
        /// and other-prefixed extras are not included.
        /// </summary>
        public string BuildMirorelInfoXml()
        {
            string xml = "";
            xml = "<mirorel:info ";
            if (!StringHelpers2.IsNullOrEmpty(this.Title))
            {
                xml = xml + "title=\"" + this.Title + "\" ";
            }
            if (!StringHelpers2.IsNullOrEmpty(this.Description))
            {
                xml = xml + "description=\"" + this.Description + "\" ";
            }
            if (!StringHelpers2.IsNullOrEmpty(this.Url))
            {
                xml = xml + "url=\"" + this.Url + "\" ";
            }
            if (!StringHelpers2.IsNullOrEmpty(this.Style))
            {
                xml = xml + "style=\"" + this.Style + "\" ";
            }
            if (!StringHelpers2.IsNullOrEmpty(this.Link))
            {
                xml = xml + "link=\"" + this.Link + "\" ";
            }
            if (this.Strict)
            {
                xml += "strict=\"true\" ";
            }
            if (!StringHelpers2.IsNullOrEmpty(this.TreatAs))
            {
                xml = xml + "treatas=\"" + this.TreatAs + "\" ";
            }
            if (!StringHelpers2.IsNullOrEmpty(this.Keywords))
            {
                xml = xml + "keywords=\"" + this.Keywords + "\" ";
            }
            if (!StringHelpers2.IsNullOrEmpty(this.Properties))
            {
                xml = xml + "properties=\"" + this.Properties + "\" ";
            }
            if (!StringHelpers2.IsNullOrEmpty(this.Connection))
            {
                xml = xml + "connection=\"" + Connection + "\" ";
            }
            if (!StringHelpers2.IsNullOrEmpty(this.RestrictUser))
            {
                xml = xml + "restrictuser=\"" + this.RestrictUser + "\" ";
            }
            if (!StringHelpers2.IsNullOrEmpty(this.RestrictRole))
            {
                xml = xml + "restrictrole=\"" + RestrictRole + "\" ";
            }
            // validate is written only when the metadata set it, so an unset -1 stays unset when
            // the text is read back.
            if (this.Validate != -1)
            {
                xml = xml + "validate=\"" + ((this.Validate == 1) ? "true" : "false") + "\" ";
            }

            xml += ">\n";

            for (var i = 0; i < this.NamespacePrefixes.GetCount(); i++)
            {
                String xN = (String)this.NamespacePrefixes.GetAt(i);
                String n = (String)NamespaceUris.GetAt(i);
                xml += "<ns pref=\"" + xN + "\" name=\"" + n + "\"/>\n";
            }

            for (var i = 0; i < this.Inputs.GetCount(); i++)
            {
                var attr = (QueryOptions)this.Inputs.GetAt(i);
                xml = xml + "<input name=\"" + attr.Alias + "\" ";
                xml = xml + "description=\"" + StringHelpers2.EncodeXml(attr.Prefix) + "\" ";
                if (!StringHelpers2.IsNullOrEmpty(attr.Schema))
                {
                    xml = xml + "default=\"" + StringHelpers2.EncodeXml(attr.Schema) + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.GroupBy))
                {
                    xml = xml + "source=\"" + attr.GroupBy + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.OrderBy))
                {
                    xml = xml + "style=\"" + attr.OrderBy + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Suffix))
                {
                    xml = xml + "group=\"" + attr.Suffix + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Where))
                {
                    xml = xml + "xs:type=\"" + attr.Where + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Sort))
                {
                    xml = xml + "other=\"" + attr.Sort + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Top))
                {
                    xml = xml + "alias=\"" + attr.Top + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Having))
                {
                    xml = xml + "properties=\"" + attr.Having + "\" ";
                }
                if (attr.ShowHidden)
                {
                    xml += "key=\"true\" ";
                }

                // The per-input validate flag follows the same rule, written only when MaxDepth is
                // not -1.
                if (attr.MaxDepth != -1)
                {
                    xml = xml + "validate=\"" + ((attr.MaxDepth == 1) ? "true" : "false") + "\" ";
                }

                if (attr.Attributes != null && attr.Attributes.GetCount() > 0)
                {
                    xml += "values=\"";
                    for (var j = 0; j < attr.Attributes.GetCount(); j++)
                    {
                        if (j != 0) xml += ",";
                        xml += ((String)attr.Attributes.GetAt(j));
                    }
                    xml += "\" ";
                }
                // required is written as True or False; OnElement lower-cases the value before
                // comparing, so both read back correctly.
                xml = xml + "required=\"" + (attr.Distinct ? "True" : "False") + "\" ";
                xml += "/>\n";
            }

            for (var i = 0; i < Attributes.GetCount(); i++)
            {
                var attr = (QueryOptions)this.Attributes.GetAt(i);
                xml = xml + "<attr name=\"" + StringHelpers2.EncodeXml(attr.Alias) + "\" ";
                xml = xml + "description=\"" + StringHelpers2.EncodeXml(attr.Prefix) + "\" ";
                if (!StringHelpers2.IsNullOrEmpty(attr.OrderBy))
                {
                    xml = xml + "style=\"" + attr.OrderBy + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Where))
                {
                    xml = xml + "xs:type=\"" + attr.Where + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Sort))
                {
                    xml = xml + "other=\"" + attr.Sort + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Top))
                {
                    xml = xml + "alias=\"" + attr.Top + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Having))
                {
                    xml = xml + "properties=\"" + attr.Having + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Filter))
                {
                    xml = xml + "columnsize=\"" + attr.Filter + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Format))
                {
                    xml = xml + "scale=\"" + attr.Format + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Label))
                {
                    xml = xml + "reference=\"" + attr.Label + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Schema))
                {
                    xml = xml + "default=\"" + StringHelpers2.EncodeXml(attr.Schema) + "\" ";
                }
                if (attr.ShowHidden)
                {
                    xml += "key=\"true\" ";
                }
                if (attr.ForceReload)
                {
                    xml += "readonly=\"true\" ";
                }
                if (attr.Attributes != null && attr.Attributes.GetCount() > 0)
                {
                    xml += "values=\"";
                    for (var j = 0; j < attr.Attributes.GetCount(); j++)
                    {
                        if (j != 0) xml += ",";
                        xml += ((String)StringHelpers2.EncodeXml((String)attr.Attributes.GetAt(j)));
                    }
                    xml += "\" ";
                }
                xml = xml + "required=\"" + (attr.Distinct ? "True" : "False") + "\" ";
                xml += "/>\n";
            }
            for (var i = 0; i < Outputs.GetCount(); i++)
            {
                var attr = (QueryOptions)Outputs.GetAt(i);
                xml = xml + "<output name=\"" + attr.Alias + "\" ";
                if (!StringHelpers2.IsNullOrEmpty(attr.Where))
                {
                    xml = xml + "xs:type=\"" + attr.Where + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Suffix))
                {
                    xml = xml + "group=\"" + attr.Suffix + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Filter))
                {
                    xml = xml + "columnsize=\"" + attr.Filter + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Sort))
                {
                    xml = xml + "other=\"" + attr.Sort + "\" ";
                }
                if (!StringHelpers2.IsNullOrEmpty(attr.Top))
                {
                    xml = xml + "alias=\"" + attr.Top + "\" ";
                }
                xml = xml + "description=\"" + attr.Prefix + "\"/>\n";
            }
            xml += "</mirorel:info>";
            return xml;
        }

        /// <summary>
        /// Parses a semicolon-separated list of key=value pairs into a map with lower-cased keys
        /// and trimmed parts. For "a=1; B = x ;c;d=" the result is a to 1, b to x and d to an empty
        /// string; c has no = and is dropped. Null or empty input returns null.
        /// </summary>
        private TypedHashtable<string, string> ParseCompileOptions(string q)
        {
            if (!StringHelpers2.IsNullOrEmpty(q))
            {
                TypedHashtable<String, String> opt = new TypedHashtable<String, String>();
                var d = StringUtil.t(q, ";");
                foreach (var s in d)
                {
                    if (StringHelpers2.IsNullOrEmpty(s))
                    {
                        continue;
                    }
                    String k = "";
                    String v = "";
                    int li = s.IndexOf('=');
                    if (li > -1)
                    {
                        k = StringUtil.h(s, 0, li).Trim();
                        if ((li + 1) < s.Length)
                        {
                            v = StringUtil.u(s, li + 1).Trim();
                        }
                        // Keys go through Replace, so a key that appears again in the same text is
                        // written through Replace a second time.
                        opt.Replace(k.ToLower(),v);
                    }
                }
                return opt;
            }
            return null;
        }

        /// <summary>
        /// Looks an option up by its lower-cased name. Returns null when no options were parsed,
        /// when the name is null or empty, or when the key is absent.
        /// </summary>
        public String GetCompileOption(String name)
        {
            if (this.compileOptions != null && !StringHelpers2.IsNullOrEmpty(name) &&
                this.compileOptions.ContainsKey(name.ToLower()))
            {
                return this.compileOptions.Get(name.ToLower());
            }
            return null;
        }

        /// <summary>
        /// Only a null lookup result falls back to defValue; an option stored with an empty value
        /// returns that empty string.
        /// </summary>
        public String GetCompileOptionOrDefault(String name, String defValue)
        {
            String v = GetCompileOption(name);
            return v == null ? defValue : v;
        }

        /// <summary>
        /// Ignores null or empty input, so an existing Methods value is never cleared through this
        /// method.
        /// </summary>
        public void SetMethods(string q)
        {
            if (q != null && !q.Equals(""))
            {
                this.Methods = q;
            }
        }

        public String GetMethods()
        {
            return this.Methods;
        }

        /// <summary>
        /// Returns false when the resolved value contains &lt;script or &lt;iframe. Values that are
        /// null or shorter than seven characters return true before StringHelpers2.Resolve is
        /// called; seven is the length of each of the two tags searched for.
        /// </summary>
        private static bool IsSafeInput(String value)
        {
            if (value == null || value.Length < 7)
            {
                return true;
            }
            if ((value = StringHelpers2.Resolve(value)).Contains("<script")
              || value.Contains("<iframe"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Values compared with ResultKind in HandleInfoRequest. ModeDefault equals ModeInput (1),
        /// and ModeNamespace is 3 while ModeOutput is 2.
        /// </summary>
        public static int ModeNone = 0;
        public static int ModeInput = 1;
        public static int ModeDefault = 1;
        public static int ModeNamespace = 3;
        public static int ModeOutput = 2;
        /// <summary>
        /// The three sentences that replace the description in the default info branch when
        /// ShowNotes is true, each followed by a space.
        /// </summary>
        private static string[] MetaNotes = new string[] { "This service does not define any meta-information (see the keyword mirorel:info in MIRORELScript guide).",
                                "Please encourage the administrator of this service to describe the API of this service.",
                                "Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools."};

    }
}

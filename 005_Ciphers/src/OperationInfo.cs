/*
 * Holds the metadata that describes one service operation and serves it in several output forms.
 * The metadata is its title, description, methods, input, output and data-attribute definitions,
 * and its namespace declarations. It is filled either from an annotation item by the second
 * constructor, or from markup text. For markup, SgmlParser calls back into FireEndElement once per
 * element. WriteResponse picks a renderer from the requested output format, such as console text,
 * WSDL, spreadsheet web query, XML, JSON, HTML form or feed rows. BuildResultItem, ApplyInputs and
 * BuildInfoItem check request values against the same Inputs and Attributes lists and copy
 * accepted values into a result item. Every path reads the shared BuildOptions lists, so loading
 * must finish before any response or validation call.
 */
namespace Ciphers
{
    using System;
    using System.Collections;
    using MelmeTro;
    using MelmeTro.BeldeVio;

    /// <summary>
    /// Each input, output or data attribute is stored as a BuildOptions whose fields are reused
    /// under other names. Separator is the name, Prefix the description, Target the default and
    /// Verbose the required flag. Filter is the data type, Directory the style, Suffix the group,
    /// RootPath the source and Footer the other text. Encoding is the alias, Recursive the key flag
    /// and Enabled the read-only flag. Strict is normalized, Cache is nullable, Extension holds
    /// properties, Header the column size, Namespace the scale and Assembly the reference. MaxDepth
    /// is the validate mode, Attributes the allowed-value list and Settings the "other:" entries.
    /// </summary>
    internal sealed class OperationInfo : ConnectionHandler
    {

        /// <summary>
        /// Set to 0 by the static constructor. When OperationType equals it, WriteResponse emits
        /// the summary row plus the input, namespace and output rows.
        /// </summary>
        public static int SummaryType;

        /// <summary>
        /// Set to 1 by the static constructor. It is the same value as SimpleType, so an operation
        /// typed as either one gets input rows in WriteResponse.
        /// </summary>
        public static int InputType;

        /// <summary>
        /// Set to 1 by the static constructor, the same value as InputType. No shown code compares
        /// against it by name.
        /// </summary>
        public static int SimpleType;

        /// <summary>
        /// Set to 3 by the static constructor. It selects namespace rows in WriteResponse, which
        /// are written only when Attributes is empty.
        /// </summary>
        public static int NamespaceType;

        /// <summary>
        /// Set to 2 by the static constructor. It selects output rows in WriteResponse, which are
        /// written only when Attributes is empty.
        /// </summary>
        public static int OutputType;

        /// <summary>
        /// Three fixed sentences set by the static constructor. When UseDefaultUsage is true,
        /// WriteResponse joins them, each followed by a space, and uses them in place of the
        /// description.
        /// </summary>
        private static string[] DefaultUsageLines;

        /// <summary>
        /// Pattern that each name is passed with to StringUtil.AreEqualNormalized before
        /// WriteResponse emits a data, input or output row. It starts as "*" and is changed only
        /// through SetNameFilter.
        /// </summary>
        internal string NameFilter;

        /// <summary>
        /// BuildOptions entries for request inputs, filled by LoadAttributes or FireEndElement. The
        /// list is replaced with an empty one at the start of each LoadFromText or LoadFromSource
        /// call.
        /// </summary>
        internal ObjectList Inputs;

        /// <summary>
        /// BuildOptions entries for result fields, filled by LoadAttributes or FireEndElement.
        /// Their count also sets the width of the result range in the spreadsheet query.
        /// </summary>
        internal ObjectList Outputs;

        /// <summary>
        /// BuildOptions entries for data-table attributes. When this list is non-empty, the
        /// console, XML and WriteInfo renderers switch to a data-attribute layout and skip inputs,
        /// outputs and namespaces.
        /// </summary>
        public ObjectList Attributes;

        /// <summary>
        /// Namespace prefixes, index-aligned with NamespaceUris: entry i of one list pairs with
        /// entry i of the other. FireEndElement adds to both lists together to keep that pairing.
        /// </summary>
        internal ObjectList NamespacePrefixes;

        /// <summary>
        /// URIs paired by index with NamespacePrefixes. Readers take ItemAt(index) from both lists
        /// with the same index, so the two must always have equal length.
        /// </summary>
        internal ObjectList NamespaceUris;

        /// <summary>
        /// Display title. GetDisplayName prefers it over OperationName only for one fixed
        /// placeholder operation name.
        /// </summary>
        public string Title;

        /// <summary>
        /// Link written to rss:link by BuildResultItem and BuildInfoItem when the item has none. An
        /// empty Link makes them build one from the request URL root.
        /// </summary>
        internal string Link;

        /// <summary>
        /// Name the operation is identified by. The string constructor takes it as given, and the
        /// AnnotationSource constructor throws when it is missing.
        /// </summary>
        internal string OperationName;

        internal string Keywords;

        /// <summary>
        /// Prefix of the first namespace declaration, recorded by BuildInfoItem. It stays empty
        /// until that method runs with at least one prefix.
        /// </summary>
        internal string LastPrefix;

        public string Description;

        internal string Style;

        /// <summary>
        /// Left null by both constructors. BuildInfoItem copies it to rss:treatas only when it is
        /// non-null and the item has no value yet.
        /// </summary>
        internal string TreatAs;

        /// <summary>
        /// Null until an info element supplies a url entry. WriteResponse passes it on as is, even
        /// when null.
        /// </summary>
        internal string Url;

        /// <summary>
        /// Method list text. BuildJsonInfo splits it on commas, and SetMethods ignores null or
        /// empty replacements.
        /// </summary>
        internal string Methods;

        internal string Properties;

        /// <summary>
        /// Row-selection code compared against the static type fields in WriteResponse. It starts
        /// at 0, which is SummaryType, so by default every row kind is emitted.
        /// </summary>
        internal int OperationType;

        internal bool IsStrict;

        /// <summary>
        /// Three-state validate flag. -1 means the value is taken from ValidateInputs, 1 means on,
        /// and any other value means off (see IsValidationEnabled). Markup sets it to 1 or 0.
        /// </summary>
        internal int ValidateMode;

        /// <summary>
        /// Fallback used by IsValidationEnabled when a validate mode is -1. It is changed only
        /// through SetValidateInputs.
        /// </summary>
        internal bool ValidateInputs;

        public string Connection;

        public string RestrictUser;

        public string RestrictRole;

        /// <summary>
        /// Extra key/value pairs from entries of the info element that have the "other" prefix.
        /// WriteResponse copies each one to the summary row under "other:" plus its key.
        /// </summary>
        public ArgumentTable ExtraInfo;

        /// <summary>
        /// When true, WriteResponse replaces the description with the joined DefaultUsageLines.
        /// </summary>
        public bool UseDefaultUsage;

        /// <summary>
        /// Created fresh by each LoadFromText or LoadFromSource call. FireEndElement reads its
        /// documentRoot, so that callback depends on this field being set first.
        /// </summary>
        private SgmlParser parser;

        /// <summary>
        /// Its Table holds the compile options parsed from an info entry. GetCompileOption reads
        /// that table, and the table stays null until such an entry is seen.
        /// </summary>
        private KeyDeriver.ParameterCache parameterCache;

        /// <summary>
        /// Creates an empty operation: five new lists, empty strings for text fields, null TreatAs
        /// and Url, and ValidateMode -1. Only OperationName comes from the argument.
        /// </summary>
        public OperationInfo(string name)
        :
                base()
        {
            this.parameterCache = new KeyDeriver.ParameterCache();
            this.NameFilter = "*";
            Inputs = null;
            Outputs = null;
            Attributes = null;
            NamespacePrefixes = null;
            NamespaceUris = null;
            this.Title = "";
            Link = "";
            OperationName = "";
            Keywords = "";
            LastPrefix = "";
            this.Description = "";
            this.Style = "";
            TreatAs = null;
            Url = null;
            Methods = "";
            this.Properties = "";
            this.OperationType = 0;
            this.IsStrict = false;
            // -1 makes IsValidationEnabled fall back to ValidateInputs until markup sets an
            // explicit mode.
            this.ValidateMode = -1;
            this.ValidateInputs = false;
            this.Connection = "";
            this.RestrictUser = "";
            this.RestrictRole = "";
            this.ExtraInfo = new ArgumentTable();
            this.UseDefaultUsage = false;
            this.parser = null;
            // The null assignments above are replaced here, so after construction every list
            // exists and is empty, and the renderers can call GetCount without null checks.
            Inputs = new ObjectList();
            Outputs = new ObjectList();
            Attributes = new ObjectList();
            NamespacePrefixes = new ObjectList();
            NamespaceUris = new ObjectList();
            // Stored without checks, so a null name reaches GetDisplayName and GetName unchanged.
            OperationName = name;
        }

        /// <summary>
        /// Rebuilds an operation from an annotation item in the layout that the info:operation keys
        /// describe. It reads the name, title, description and methods, then loads inputs, outputs
        /// and attributes from parallel lists. A missing operation name throws, and missing text
        /// fields become empty strings.
        /// </summary>
        public OperationInfo(AnnotationSource source)
        :
                base()
        {
            this.parameterCache = new KeyDeriver.ParameterCache();
            this.NameFilter = "*";
            Inputs = null;
            Outputs = null;
            Attributes = null;
            NamespacePrefixes = null;
            NamespaceUris = null;
            this.Title = "";
            Link = "";
            OperationName = "";
            Keywords = "";
            LastPrefix = "";
            this.Description = "";
            this.Style = "";
            TreatAs = null;
            Url = null;
            Methods = "";
            this.Properties = "";
            this.OperationType = 0;
            this.IsStrict = false;
            this.ValidateMode = -1;
            this.ValidateInputs = false;
            this.Connection = "";
            this.RestrictUser = "";
            this.RestrictRole = "";
            this.ExtraInfo = new ArgumentTable();
            this.UseDefaultUsage = false;
            this.parser = null;
            Inputs = new ObjectList();
            Outputs = new ObjectList();
            Attributes = new ObjectList();
            NamespacePrefixes = new ObjectList();
            NamespaceUris = new ObjectList();
            // The second argument to fd is false on every read here. A null result is handled by
            // the checks below.
            OperationName = source.fd("info:operation", false);
            this.Title = source.fd("info:operation@title", false);
            this.Description = source.fd("info:operation@description", false);
            Methods = source.fd("info:operation@methods", false);
            // Without an operation name the item is not an operation description, so construction
            // stops with an "info" error before any list is loaded.
            if ((this.OperationName == null))
            {
                throw new MelmeTro.MIRORELException("info", "Info was not found in the item specified.");
            }
            // Title, Description and Methods are made non-null here, so the renderers can
            // concatenate them.
            if ((this.Title == null))
            {
                this.Title = "";
            }
            if ((this.Description == null))
            {
                this.Description = "";
            }
            if ((Methods == null))
            {
                Methods = "";
            }
            // Each call fills a different list ("input" → Inputs, "output" → Outputs, "attr" →
            // Attributes). Each call reads a different prefix, so no list depends on another being
            // loaded first.
            this.LoadAttributes(source, "input");
            this.LoadAttributes(source, "output");
            this.LoadAttributes(source, "attr");
        }

        /// <summary>
        /// Sets the fallback that any validate mode of -1 defers to.
        /// </summary>
        public void SetValidateInputs(bool validate)
        {
            ValidateInputs = validate;
        }

        /// <summary>
        /// Resolves a tri-state mode. For example: mode -1 with ValidateInputs true → true, mode 1
        /// → true, mode 0 → false, mode 2 → false. Both the operation-level ValidateMode and the
        /// per-field MaxDepth go through here.
        /// </summary>
        private bool IsValidationEnabled(int mode)
        {
            bool enabled = ((mode == -1)
                        ? ValidateInputs
                        : (mode == 1));
            return enabled;
        }

        public string GetName()
        {
            string name = this.OperationName;
            return name;
        }

        /// <summary>
        /// Chooses the name shown in headings, sheet names, file names and error messages. The
        /// result is Title only when Title is non-empty and OperationName compares equal to the
        /// fixed placeholder literal; otherwise it is OperationName.
        /// </summary>
        private string GetDisplayName()
        {
            string name;
            // For example, OperationName "orders" with Title "Orders" yields "orders". The
            // placeholder name with Title "Orders" yields "Orders". The placeholder name with an
            // empty Title yields the placeholder.
            if ((StringUtil.IsNullOrEmpty(this.Title) || !ObjectStack.AreStringsEqual<string, string>(this.OperationName, "MIRORELOperation", 163, 221)))
            {
                name = this.OperationName;
            }
            else
            {
                name = this.Title;
            }
            return name;
        }

        /// <summary>
        /// Builds BuildOptions entries from parallel lists in an annotation item. Entry i gets the
        /// i-th element of each list, and only when that list exists and has more than i elements.
        /// Any unknown kind throws an internal_error.
        /// </summary>
        private void LoadAttributes(AnnotationSource source, string kind)
        {
            // The kind chooses both the key prefix and which of the three lists receives the new
            // entries.
            ObjectList target = null;
            string prefix = "info:input";
            if (ObjectStack.AreStringsEqual<string, string>(kind, "input", 216, 166))
            {
                prefix = "info:input";
                target = Inputs;
            }
            else
            {
                if (ObjectStack.AreStringsEqual<string, string>(kind, "output", 382, 256))
                {
                    prefix = "info:output";
                    target = this.Outputs;
                }
                else
                {
                    if (ObjectStack.AreStringsEqual<string, string>(kind, "attr", 708, 698))
                    {
                        prefix = "info:attr";
                        target = this.Attributes;
                    }
                    else
                    {
                        // Only "input", "output" and "attr" are accepted; the constructor passes
                        // exactly these three.
                        throw new MelmeTro.MIRORELException("internal_error", "Invalid Attr type specified in Info.");
                    }
                }
            }
            // The list under the bare prefix gives the names, and its length sets how many entries
            // are created. The other lists are optional and may be shorter.
            ObjectList names = (ObjectList)source.fW(prefix, false);
            ObjectList descriptions = (ObjectList)source.fW(prefix + "@description", false);
            ObjectList defaults = (ObjectList)source.fW(prefix + "@default", false);
            ObjectList nullDefaults = (ObjectList)source.fW(prefix + "@nulldefault", false);
            ObjectList values = (ObjectList)source.fW(prefix + "@value", false);
            ObjectList sources = (ObjectList)source.fW(prefix + "@source", false);
            ObjectList styles = (ObjectList)source.fW(prefix + "@style", false);
            ObjectList groups = (ObjectList)source.fW(prefix + "@group", false);
            ObjectList dataTypes = (ObjectList)source.fW(prefix + "@datatype", false);
            ObjectList others = (ObjectList)source.fW(prefix + "@other", false);
            ObjectList aliases = (ObjectList)source.fW(prefix + "@alias", false);
            ObjectList required = (ObjectList)source.fW(prefix + "@required", false);
            // For example, with names [a, b] and descriptions [x], entry a gets description x and
            // entry b keeps the BuildOptions default.
            for (int index = 0; (index < names.GetCount()); index = (index + 1))
            {
                BuildOptions attribute = new BuildOptions();
                // The name goes into Separator, which later code also parses as a route with
                // StringUtil.ParseRoute.
                attribute.Separator = ((string)(names.ItemAt(index)));
                if (((descriptions != null)
                            && (descriptions.GetCount() > index)))
                {
                    attribute.Prefix = ((string)(descriptions.ItemAt(index)));
                }
                if (((defaults != null)
                            && (defaults.GetCount() > index)))
                {
                    attribute.Target = ((string)(defaults.ItemAt(index)));
                }
                // The nulldefault list runs after the default list so that "true" can clear the
                // default just read. This lets WriteInfo encode a null default as an empty default
                // plus nulldefault "true".
                if (((nullDefaults != null)
                            && (nullDefaults.GetCount() > index)))
                {
                    // When the flag is not "true", the expression keeps the default already read.
                    attribute.Target = (ObjectStack.AreStringsEqual<string, string>((string)nullDefaults.ItemAt(index), "true", 34, 92)
                                ? null
                                : attribute.Target);
                }
                if (((sources != null)
                            && (sources.GetCount() > index)))
                {
                    attribute.RootPath = ((string)(sources.ItemAt(index)));
                }
                if (((styles != null)
                            && (styles.GetCount() > index)))
                {
                    attribute.Directory = ((string)(styles.ItemAt(index)));
                }
                if (((groups != null)
                            && (groups.GetCount() > index)))
                {
                    attribute.Suffix = ((string)(groups.ItemAt(index)));
                }
                if (((dataTypes != null)
                            && (dataTypes.GetCount() > index)))
                {
                    attribute.Filter = ((string)(dataTypes.ItemAt(index)));
                }
                if (((others != null)
                            && (others.GetCount() > index)))
                {
                    attribute.Footer = ((string)(others.ItemAt(index)));
                }
                if (((aliases != null)
                            && (aliases.GetCount() > index)))
                {
                    attribute.Encoding = ((string)(aliases.ItemAt(index)));
                }
                if (((required != null)
                            && (required.GetCount() > index)))
                {
                    // The required text goes through TransformValue before it is compared with
                    // "true", and only the result of that comparison is stored in Verbose.
                    attribute.Verbose = ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>((string)required.ItemAt(index), 576, 602), "true", 436, 458);
                }
                if (((values != null)
                            && (values.GetCount() > index)))
                {
                    string valueList = ((string)(values.ItemAt(index)));
                    // A comma-separated allowed-value list such as "red, green" is split into
                    // tokens. The loop then hands each token back trimmed, at the same index,
                    // through InsertChecked.
                    attribute.Attributes = StringUtil.SplitTokens(valueList, ",");
                    for (int valueIndex = 0; (valueIndex < attribute.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                    {
                        string value = ((string)(attribute.Attributes.ItemAt(valueIndex)));
                        attribute.Attributes.InsertChecked(value.Trim(), valueIndex);
                    }
                }
                // The entry is added even when only its name was present.
                target.Add(attribute);
            }
        }

        /// <summary>
        /// Returns one SpreadsheetML row with two string cells, the name and then the value.
        /// BuildExcelQuery appends one of these per parameter, so each value lands in column 2 of
        /// its row.
        /// </summary>
        private TextBuilder BuildExcelRow(string name, string value)
        {
            TextBuilder row = new TextBuilder();
            row.AppendString("\n   <Row ss:AutoFitHeight=\'0\'>");
            row.AppendString("\n    <Cell><Data ss:Type=\'String\'>" + name + "</Data></Cell>");
            row.AppendString("\n    <Cell><Data ss:Type=\'String\'>" + value + "</Data></Cell>");
            row.AppendString("\n   </Row>");
            return row;
        }

        /// <summary>
        /// Produces the plain-text usage page for the "infocon" format. It has a header block with
        /// name, description and methods, followed by attribute sections. Operations with data
        /// attributes list only those; others list required inputs, then optional inputs, then
        /// outputs.
        /// </summary>
        private string BuildConsoleInfo()
        {
            string text = "";
            bool hasOptional = false;
            bool hasRequired = false;
            string requiredText = "";
            string optionalText = "";
            // Built with repeated string concatenation, so the cost grows with the number of
            // fields.
            text = (text + "\n\n Usage Info \n");
            text = (text + "-------------\n\n");
            // PadLabel pads each label to 20 characters and appends " : ", so the values line up
            // in one column.
            text = (text + " " + PadLabel("Name") + GetDisplayName() + "\n");
            text = (text + " " + PadLabel("Description") + Description + "\n");
            text = (text + " " + PadLabel("Methods") + Methods + "\n");
            // A non-empty Attributes list takes the else branch, so inputs and outputs are not
            // printed for data operations.
            if ((Attributes.GetCount() == 0))
            {
                // Required and optional texts are collected separately, so required inputs print
                // first whatever their order in Inputs.
                for (int index = 0; (index < Inputs.GetCount()); index = (index + 1))
                {
                    BuildOptions input = ((BuildOptions)(Inputs.ItemAt(index)));
                    // Verbose holds the required flag, so false puts the input in the optional
                    // section.
                    if ((input.Verbose == false))
                    {
                        optionalText = (optionalText + FormatAttribute(input));
                        hasOptional = true;
                    }
                    else
                    {
                        hasRequired = true;
                        requiredText = (requiredText + FormatAttribute(input));
                    }
                }
                // A heading is printed only when its section has at least one input, so an
                // operation with no required inputs shows no empty "Required" block.
                if (hasRequired)
                {
                    text = (text + "\n Required Input Attributes ");
                    text = (text + "\n---------------------------\n\n");
                    text = (text + requiredText);
                }
                if (hasOptional)
                {
                    text = (text + "\n Optional Input Attributes ");
                    text = (text + "\n---------------------------\n\n");
                    text = (text + optionalText);
                }
                // The heading is added inside the loop at index 0, so it appears only when there
                // is at least one output.
                for (int index = 0; (index < this.Outputs.GetCount()); index = (index + 1))
                {
                    if ((index == 0))
                    {
                        text = (text + "\n Output Attributes ");
                        text = (text + "\n-------------------\n\n");
                    }
                    BuildOptions output = ((BuildOptions)(Outputs.ItemAt(index)));
                    text = (text + FormatAttribute(output));
                }
            }
            else
            {
                // The heading is likewise emitted only for the first attribute, so an empty list
                // prints no heading.
                for (int index = 0; (index < Attributes.GetCount()); index = (index + 1))
                {
                    if ((index == 0))
                    {
                        text = (text + "\n Data Attributes ");
                        text = (text + "\n-------------------\n\n");
                    }
                    BuildOptions attribute = ((BuildOptions)(this.Attributes.ItemAt(index)));
                    text = (text + FormatAttribute(attribute));
                }
            }
            return text;
        }

        /// <summary>
        /// Builds a SpreadsheetML workbook whose web query re-posts the current parameters to the
        /// request root with the given format selector. The parameter rows come from every non-"@"
        /// item in the source, then from the plain inputs that have a default or are required. Each
        /// row's value cell feeds a query parameter through a formula.
        /// </summary>
        private string BuildExcelQuery(AnnotationSource source, string format)
        {
            ObjectList names = new ObjectList();
            ObjectList values = new ObjectList();
            // The result range spans one column per output. When there are no outputs, 10 columns
            // are used instead.
            int rowCount = Outputs.GetCount();
            if ((rowCount == 0))
            {
                rowCount = 10;
            }
            // The format selector, "@html" or "@html-x" from WriteResponse, goes after "?" so the
            // query asks the service for an HTML table.
            string url = (StringUtil.GetRequestUrlRoot() + "?" + format);
            string postData = "";
            bool first = true;
            // Takes every item name from the current source through U("*"). The names are used as
            // they are returned.
            ObjectList itemNames = (ObjectList)source.U("*");

            for (int index = 0; (index < itemNames.GetCount()); index = (index + 1))
            {
                string name = ((string)(itemNames.ItemAt(index)));
                // Names matched against "@" by EvaluateStringCondition are skipped, so they become
                // neither rows nor post parameters.
                if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "@", 777, 888))
                {
                    continue;
                }
                // Every value of a multi-valued item becomes its own row and its own post
                // parameter.
                ObjectList itemValues = (ObjectList)source.fW(name, true);
                for (int valueIndex = 0; (valueIndex < itemValues.GetCount()); valueIndex = (valueIndex + 1))
                {
                    names.Add(name);
                    values.Add(((string)(itemValues.ItemAt(valueIndex))));
                    // The separator is written as "&amp;" because the post string is embedded in
                    // XML text and a bare ampersand would break the markup.
                    if ((first == false))
                    {
                        postData = (postData + "&amp;");
                    }
                    // Each pair has the form name=["nameN","name"], where N is the 1-based
                    // position of the value. For example, the second value of city gives
                    // city=["city2","city"].
                    postData = string.Concat(new object[] {
                                postData,
                                name,
                                "=[&quot;",
                                name,
                                (valueIndex + 1),
                                "&quot;,&quot;",
                                name,
                                "&quot;]"});
                    first = false;
                }
            }
            // Inputs not already collected from the source are added afterwards. This lets the
            // workbook prompt for defaulted or required parameters the caller did not send.
            for (int index = 0; (index < Inputs.GetCount()); index = (index + 1))
            {
                BuildOptions input = ((BuildOptions)(Inputs.ItemAt(index)));
                // ParseRoute decides the shape of the name. Only inputs whose state is neither
                // closed nor open qualify; any other shape, or a failed parse, skips the input.
                ParseState state = StringUtil.ParseRoute(input.Separator) as ParseState;
                // An input needs either the required flag or a non-null default. The ContainsItem
                // check stops a name already taken from the source from being added twice.
                if ((((state != null)
                            && ((state.IsClosed == false)
                            && (state.IsOpen == false)))
                            && (((input.Verbose == true)
                            || (input.Target != null))
                            && ((PatternFilter2.ContainsItem<System.Collections.ArrayList, object>(names, input.Separator, 669, 750) == false)))))
                {
                    // A name gets a row here even when its default is null; the null becomes an
                    // empty value cell.
                    names.Add(input.Separator);
                    values.Add(((input.Target == null)
                                ? ""
                                : input.Target));

                    if ((first == false))
                    {
                        postData = (postData + "&amp;");
                    }
                    postData = (postData + input.Separator + "=[&quot;" + input.Separator + "&quot;,&quot;" + input.Separator + "&quot;]");
                    first = false;
                }
            }
            // Places the result range below the parameter block. For example, 3 parameters give
            // startRow 7, so with 10 columns the range is R7C1:R7C10.
            int startRow = (names.GetCount() + 4);
            // A string builder is used because the workbook is built in many fragments, one per
            // parameter row and per query parameter.
            TextBuilder workbook = new TextBuilder();
            workbook.AppendString("\n<?xml version=\'1.0\'?>");
            workbook.AppendString("\n<?mso-application progid=\'Excel.Sheet\'?>");
            workbook.AppendString("\n<Workbook xmlns=\'urn:schemas-microsoft-com:office:spreadsheet\'");
            workbook.AppendString("\n xmlns:o=\'urn:schemas-microsoft-com:office:office\'");
            workbook.AppendString("\n xmlns:x=\'urn:schemas-microsoft-com:office:excel\'");
            workbook.AppendString("\n xmlns:ss=\'urn:schemas-microsoft-com:office:spreadsheet\'");
            workbook.AppendString("");
            workbook.AppendString("\n <DocumentProperties xmlns=\'urn:schemas-microsoft-com:office:office\'>");
            workbook.AppendString("\n  <Author>MelmeTro Excel Generator</Author>");
            workbook.AppendString("\n  <LastAuthor>MelmeTro Excel Generator</LastAuthor>");
            workbook.AppendString("\n  <Created>" + StringUtil.GetTimestamp() + "</Created>");
            workbook.AppendString("\n  <Company>MelmeTro</Company>");
            workbook.AppendString("\n  <Version>12.00</Version>");
            workbook.AppendString("\n </DocumentProperties>");
            workbook.AppendString("\n <Styles>");
            workbook.AppendString("\n  <Style ss:ID=\'s82\'>");
            workbook.AppendString("\n   <Borders>");
            workbook.AppendString("\n    <Border ss:Position=\'Bottom\' ss:LineStyle=\'Continuous\' ss:Weight=\'1\' />");
            workbook.AppendString("\n   </Borders>");
            workbook.AppendString("\n   <Font ss:FontName=\'Calibri\' x:Family=\'Swiss\' ss:Size=\'11\' ss:Color=\'#000000\' ss:Bold=\'1\'/>");
            workbook.AppendString("\n  </Style>");
            workbook.AppendString("\n  <Style ss:ID=\'s83\'>");
            workbook.AppendString("\n   <Borders>");
            workbook.AppendString("\n    <Border ss:Position=\'Bottom\' ss:LineStyle=\'Continuous\' ss:Weight=\'1\' />");
            workbook.AppendString("\n   </Borders>");
            workbook.AppendString("\n   <Font ss:FontName=\'Calibri\' x:Family=\'Swiss\' ss:Size=\'11\' ss:Color=\'#000000\' ss:Italic=\'1\'/>");
            workbook.AppendString("\n  </Style>");
            workbook.AppendString("\n </Styles>");
            workbook.AppendString("\n");
            // The worksheet is named after GetDisplayName, and the named range and formulas below
            // reference the same name. All three must stay in step.
            workbook.AppendString("\n <Worksheet ss:Name=\'" + GetDisplayName() + "\'>");
            workbook.AppendString("\n  <Names>");
            // The named range gives the query table the location where the refreshed results are
            // written.
            workbook.AppendString(string.Concat(new object[] {
                    "\n   <NamedRange ss:Name=\'MelmeTro_Result_Range\' ss:RefersTo=\'=",
                    GetDisplayName(),
                    "!R",
                    startRow,
                    "C1:R",
                    startRow,
                    "C",
                    rowCount,
                    "\'/>"}));
            workbook.AppendString("\n  </Names>");
            workbook.AppendString("\n  <Table ss:ExpandedColumnCount=\'40\' ss:ExpandedRowCount=\'80\' x:FullColumns=\'1\' x:FullRows=\'1\' ss:DefaultRowHeight=\'15\'>");
            // Row 1 is a header row written before the first parameter, so parameter i sits on row
            // i + 2. The formulas below depend on that numbering.
            for (int index = 0; (index < names.GetCount()); index = (index + 1))
            {
                // The header row is written only inside the loop, so a query with no parameters
                // has no header row at all.
                if ((index == 0))
                {
                    workbook.AppendString("\n   <Row ss:AutoFitHeight=\'0\'>");
                    workbook.AppendString("\n    <Cell ss:StyleID=\'s82\'><Data ss:Type=\'String\'>Input Parameters</Data></Cell>");
                    workbook.AppendString("\n    <Cell ss:StyleID=\'s83\'><Data ss:Type=\'String\'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");
                    for (int cell = 0; (cell < 25); cell = (cell + 1))
                    {
                        workbook.AppendString("\n    <Cell ss:StyleID=\'s83\'/>");
                    }
                    workbook.AppendString("\n   </Row>");
                }
                // names and values were appended in step, so index i of one list belongs to index
                // i of the other.
                workbook.AppendBuilder(this.BuildExcelRow((string)(names.ItemAt(index)), (string)(values.ItemAt(index))));
            }
            workbook.AppendString("\n  </Table>");
            // The query table refreshes when the file is opened and after any parameter change. It
            // reads HTML table number 1 from the response.
            workbook.AppendString("\n  <QueryTable xmlns=\'urn:schemas-microsoft-com:office:excel\'>");
            workbook.AppendString("\n   <RefreshOnFileOpen/>");
            workbook.AppendString("\n   <Name>MelmeTro_Result_Range</Name>");
            workbook.AppendString("\n   <AutoFormatFont/>");
            workbook.AppendString("\n   <AutoFormatPattern/>");
            workbook.AppendString("\n   <QuerySource>");
            workbook.AppendString("\n    <QueryType>Web</QueryType>");
            workbook.AppendString("\n    <EnableRedirections/>");
            workbook.AppendString("\n    <RefreshedInXl9/>");
            // The URL and the post string are inserted without further escaping, and the post
            // string was already built with entity escapes.
            workbook.AppendString("\n    <URLString x:HRef=\'" + url + "\'/>");
            workbook.AppendString("\n    <WebPostString>" + postData + "</WebPostString>");
            workbook.AppendString("\n    <HTMLTables>");
            workbook.AppendString("\n     <Number>1</Number>");
            workbook.AppendString("\n    </HTMLTables>");
            workbook.AppendString("\n    <VersionLastEdit>3</VersionLastEdit>");
            workbook.AppendString("\n    <VersionLastRefresh>3</VersionLastRefresh>");
            // One Parameter element per collected name, numbered with the same 1-based index used
            // for the post placeholders.
            for (int index = 0; (index < names.GetCount()); index = (index + 1))
            {
                string name = ((string)(names.ItemAt(index)));
                workbook.AppendString("\n    <Parameter>");
                // For example, the first parameter named city becomes city1, matching the
                // placeholder written for a first-position value.
                workbook.AppendString(string.Concat(new object[] {
                        "\n     <Name>",
                        name,
                        (index + 1),
                        "</Name>"}));
                workbook.AppendString("\n     <SQLType>Character</SQLType>");
                workbook.AppendString("\n     <ParameterType>Formula</ParameterType>");
                // Refers to column 2 of row index + 2. For example, parameter 0 reads R2C2, the
                // cell written by BuildExcelRow just below the header row.
                workbook.AppendString(string.Concat(new object[] {
                        "\n     <Formula>",
                        GetDisplayName(),
                        "!R",
                        (index + 2),
                        "C2</Formula>"}));
                workbook.AppendString("\n     <NonDefaultName/>");
                workbook.AppendString("\n     <RefreshOnChange/>");
                workbook.AppendString("\n    </Parameter>");
            }
            workbook.AppendString("\n   </QuerySource>");
            workbook.AppendString("\n  </QueryTable>");
            workbook.AppendString("\n </Worksheet>");
            workbook.AppendString("\n</Workbook>");
            return workbook.ToString();
        }

        /// <summary>
        /// Builds an HTML form page for the "phoneinfo" format. The page has a header with the
        /// title, the description, one field per plain input (required inputs shown directly,
        /// optional ones inside a collapsible block) and a submit button that posts to the request
        /// root.
        /// </summary>
        private string BuildPhoneInfo()
        {
            TextBuilder page = new TextBuilder();
            // Title is public and can be set to null after construction. In that case
            // GetDisplayName supplies the heading.
            string title = this.Title;
            if ((title == null))
            {
                title = GetDisplayName();
            }
            // The surrounding page markup comes from PageFeedWriter, so this method writes only
            // the body between header and footer.
            page.AppendString(PageFeedWriter.BuildPageHeader(title));
            page.AppendString("<div data-role=\"page\">\n  <div data-role=\"header\">\n");
            page.AppendString("    <h1>").AppendString(title).AppendString("</h1>\n");
            page.AppendString("  </div>\n");
            page.AppendString("  <p>").AppendString(Description).AppendString("</p>\n");
            TextBuilder requiredFields = new TextBuilder();
            TextBuilder optionalFields = new TextBuilder();
            // Fields are collected into two builders first, so required ones print ahead of
            // optional ones whatever their order in Inputs.
            for (int index = 0; (index < Inputs.GetCount()); index = (index + 1))
            {
                BuildOptions input = ((BuildOptions)(Inputs.ItemAt(index)));
                // Only inputs whose route is neither closed nor open become fields. The others,
                // including names ParseRoute rejects, are left out of the form.
                ParseState state = StringUtil.ParseRoute(input.Separator) as ParseState;
                if (((state != null)
                            && ((state.IsClosed == false)
                            && (state.IsOpen == false))))
                {
                    // The field id is "id" plus the position in Inputs, so the third input gets
                    // "id2". Style, default, description and allowed values are passed to the
                    // field builder.
                    string field = PageFeedWriter.BuildFormField(input.Separator, ("id" + index), input.Directory, input.Target, input.Prefix, input.Attributes);

                    if ((input.Verbose == true))
                    {
                        requiredFields.AppendString(field);
                    }
                    else
                    {
                        optionalFields.AppendString(field);
                    }
                }
            }
            page.AppendString("  <form action=\"").AppendString(StringUtil.GetRequestUrlRoot()).AppendString("\" method=\"post\">\n");
            // An empty builder suppresses its heading, so no empty "Required Parameters" section
            // appears.
            if ((requiredFields.Length > 0))
            {
                page.AppendString("    <h3>Required Parameters</h3>\n");
                page.AppendBuilder(requiredFields);
            }
            // Optional fields go inside a data-collapsible block that starts collapsed.
            if ((optionalFields.Length > 0))
            {
                page.AppendString("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
                page.AppendBuilder(optionalFields);
                page.AppendString("</div>\n");
            }
            page.AppendString("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");

            page.AppendString(PageFeedWriter.BuildPageFooter());
            return page.ToString();
        }

        /// <summary>
        /// Parses the given markup text into this operation, with FireEndElement doing the work
        /// once per element. Empty or null text returns at once and keeps the current lists.
        /// </summary>
        public void LoadFromText(string text)
        {
            bool empty = StringUtil.IsNullOrEmpty(text);
            if (empty)
            {
                return;
            }
            // Inputs, Outputs and Attributes are reset, but the namespace lists are not, so
            // declarations from earlier loads remain.
            Inputs = new ObjectList();
            Outputs = new ObjectList();
            Attributes = new ObjectList();
            // Any parse exception is swallowed. Entries already added by FireEndElement before the
            // failure stay in the lists.
            try
            {
                // The operation passes itself as both constructor arguments, which makes it the
                // target of the Fire* callbacks.
                parser = new SgmlParser(this, this);
                parser.SetStandalone(true);
                parser.WriteTextString(text);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Like LoadFromText, but first tries the argument as a file. If Asn1Codec.FileItem reports
        /// it accessible, it is read through ReadFromString and the method returns. Otherwise the
        /// argument is parsed as markup text.
        /// </summary>
        public void LoadFromSource(string source)
        {
            bool empty = StringUtil.IsNullOrEmpty(source);
            if (empty)
            {
                return;
            }
            // The same partial reset as LoadFromText: namespace lists carry over between loads.
            Inputs = new ObjectList();
            this.Outputs = new ObjectList();
            this.Attributes = new ObjectList();
            try
            {
                parser = new SgmlParser(this, this);
                parser.SetStandalone(true);
                // The inner try means that a failure while probing or reading the file falls
                // through to parsing the argument as text.
                try
                {
                    Asn1Codec.FileItem file = new Asn1Codec.FileItem(source);
                    if (file.IsAccessible())
                    {
                        // The return prevents the same content from being parsed a second time as
                        // text below.
                        parser.ReadFromString(source);
                        return;
                    }
                }
                catch (System.Exception)
                {
                }
                // Also reached when FileItem throws, so a string that is not a usable path is
                // treated as markup.
                parser.WriteTextString(source);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Writes this operation's metadata in the form named by OutputOptions.OutputFormat. Seven
        /// format names each produce a payload. Any other value, including null, emits metadata
        /// rows through the feed context. Each branch checks for null before comparing, so a null
        /// format always reaches the row branch.
        /// </summary>
        public void WriteResponse(FeedContext context)
        {
            // "infocon" gives the plain-text usage page, encoded as UTF-8.
            if (((context.OutputOptions.OutputFormat != null)
                        && ObjectStack.AreStringsEqual<string, string>(context.OutputOptions.OutputFormat, "infocon", 880, 782)))
            {
                string text = BuildConsoleInfo();
                context.OutputOptions.Payload = EncodingUtilities.EncodeUtf8(text);
            }
            else
            {
                // "wsdl" hands this operation and the current row to WsdlGenerator.
                if (((context.OutputOptions.OutputFormat != null)
                            && ObjectStack.AreStringsEqual<string, string>(context.OutputOptions.OutputFormat, "wsdl", 788, 874)))
                {
                    string wsdl = new WsdlGenerator().BuildWsdl(this, context.GetCurrentRow());
                    context.OutputOptions.Payload = EncodingUtilities.EncodeUtf8(wsdl);
                }
                else
                {
                    // "googlegadgetinfo" gives the gadget module XML and sets an XML content type
                    // when the item named "" exists.
                    if (((context.OutputOptions.OutputFormat != null)
                                && ObjectStack.AreStringsEqual<string, string>(context.OutputOptions.OutputFormat, "googlegadgetinfo", 210, 172)))
                    {
                        string gadget = this.BuildGadgetInfo();
                        // The header item may be missing, so it is looked up and null-checked
                        // before setting Content-Type.
                        if ((context.GetItemByName("") != null))
                        {
                            context.GetItemByName("").kT("Content-Type", "application/xml");
                        }
                        context.OutputOptions.Payload = EncodingUtilities.EncodeUtf8(gadget);
                    }
                    else
                    {
                        // "iqy" gives the spreadsheet workbook, served as an attachment named
                        // after GetDisplayName with a .xml extension.
                        if (((context.OutputOptions.OutputFormat != null)
                                    && ObjectStack.AreStringsEqual<string, string>(context.OutputOptions.OutputFormat, "iqy", 812, 850)))
                        {
                            string format = "@html";
                            // When OutputOptions has an ex_non_rss entry, the web query asks for
                            // "@html-x" instead of "@html".
                            if (StringUtil.HasEntry("ex_non_rss", context.OutputOptions))
                            {
                                format = "@html-x";
                            }
                            // The current row is the source of the parameter values placed in the
                            // workbook.
                            string query = this.BuildExcelQuery(context.GetCurrentRow(), format);

                            if ((context.GetItemByName("") != null))
                            {
                                context.GetItemByName("").kT("Content-Type", "application/vnd.ms-excel");
                                context.GetItemByName("").kT("Content-Disposition", ("attachment; filename=" + GetDisplayName() + ".xml"));
                            }
                            context.OutputOptions.Payload = EncodingUtilities.EncodeUtf8(query);
                        }
                        else
                        {
                            // "infoxml" gives BuildInfoXml's markup.
                            if (((context.OutputOptions.OutputFormat != null)
                                        && ObjectStack.AreStringsEqual<string, string>(context.OutputOptions.OutputFormat, "infoxml", 937, 983)))
                            {
                                string xml = this.BuildInfoXml();
                                context.OutputOptions.Payload = EncodingUtilities.EncodeUtf8(xml);
                            }
                            else
                            {
                                // "info-j" gives BuildJsonInfo's text. This branch sets the JSON
                                // content type on the "" item without a null check.
                                if (((context.OutputOptions.OutputFormat != null)
                                            && ObjectStack.AreStringsEqual<string, string>(context.OutputOptions.OutputFormat, "info-j", 694, 712)))
                                {
                                    context.GetItemByName("").kT("Content-Type", "application/json;charset=utf-8");
                                    string json = BuildJsonInfo();
                                    context.OutputOptions.Payload = EncodingUtilities.EncodeUtf8(json);
                                }
                                else
                                {
                                    // "phoneinfo" gives the HTML form page.
                                    if (((context.OutputOptions.OutputFormat != null)
                                                && ObjectStack.AreStringsEqual<string, string>(context.OutputOptions.OutputFormat, "phoneinfo", 523, 629)))
                                    {
                                        string page = this.BuildPhoneInfo();
                                        context.OutputOptions.Payload = EncodingUtilities.EncodeUtf8(page);
                                    }
                                    else
                                    {
                                        // Default branch: fills the current item with summary
                                        // fields, then emits metadata rows through
                                        // RunCurrentFunction, reusing one pending row for every
                                        // row.
                                        string title = "";
                                        string description = "";
                                        // A null or empty Title falls back to GetDisplayName.
                                        if (((this.Title != null)
                                                    && !ObjectStack.AreStringsEqual<string, string>(this.Title, "", 233, 151)))
                                        {
                                            title = this.Title;
                                        }
                                        else
                                        {
                                            title = GetDisplayName();
                                        }
                                        // A missing description becomes "Usage information for the
                                        // operation <name>."
                                        if (((Description != null)
                                                    && !ObjectStack.AreStringsEqual<string, string>(Description, "", 719, 689)))
                                        {
                                            description = Description;
                                        }
                                        else
                                        {
                                            description = ("Usage information for the operation " + GetDisplayName() + ".");
                                        }
                                        // UseDefaultUsage overrides any description, including one
                                        // just built by the fallback above.
                                        if ((UseDefaultUsage == true))
                                        {
                                            description = "";
                                            for (int index = 0; (index < DefaultUsageLines.Length); index = (index + 1))
                                            {
                                                description = (description + DefaultUsageLines[index] + " ");
                                            }
                                        }
                                        // These values go on the current item, separately from the
                                        // per-row values below.
                                        AnnotationSource item = context.GetCurrentItem();
                                        item.kT("rss:title", title);
                                        item.kT("rss:description", description);
                                        item.kT("info:methods", Methods);
                                        item.kT("info:keywords", Keywords);
                                        item.kT("info:url", Url);
                                        item.kT("info:treatas", TreatAs);
                                        item.kT("info:properties", Properties);
                                        item.kT("info:connection", Connection);
                                        item.kT("info:restrictuser", RestrictUser);
                                        item.kT("info:restrictrole", RestrictRole);
                                        // One pending row object is reused; each call to
                                        // RunCurrentFunction emits it with whatever fields are set
                                        // at that moment.
                                        AnnotationSource row = context.GetPendingRow();
                                        // Declares the "info" prefix on the row so the "info:"
                                        // field names below resolve.
                                        row.kk("info", "http://www.melmetro.com/ns?BeldeVio/v2/info");
                                        // Only the summary type gets a summary row. Its fields
                                        // repeat the item fields plus every ExtraInfo pair as
                                        // "other:<key>".
                                        if ((OperationType == SummaryType))
                                        {
                                            row.kT("info:type", "summary");
                                            row.kT("info:name", title);
                                            row.kT("info:title", title);
                                            row.kT("info:description", description);
                                            row.kT("info:methods", Methods);
                                            row.kT("info:keywords", Keywords);
                                            row.kT("info:url", Url);
                                            row.kT("info:treatas", TreatAs);
                                            row.kT("info:properties", Properties);
                                            row.kT("info:connection", Connection);
                                            row.kT("info:restrictuser", RestrictUser);
                                            row.kT("info:restrictrole", RestrictRole);
                                            ListEnumerator entries = (ListEnumerator)ExtraInfo.F();
                                            while (entries.HasNext())
                                            {
                                                string key = ((string)(entries.Next()));
                                                string value = ((string)(ExtraInfo.x(key)));
                                                row.kT(("other:" + key), value);
                                            }
                                            // The summary row is emitted before any vm("*") call,
                                            // unlike the rows that follow.
                                            context.RunCurrentFunction(row);
                                        }
                                        // Collects the names written as data rows so the input
                                        // loop can skip inputs with the same name.
                                        ObjectList dataNames = new ObjectList();
                                        // Data rows are written whenever attributes exist,
                                        // whatever OperationType is.
                                        if ((Attributes.GetCount() != 0))
                                        {
                                            for (int index = 0; (index < Attributes.GetCount()); index = (index + 1))
                                            {
                                                // vm("*") is called on the shared row before each
                                                // attribute, whether or not that attribute then
                                                // passes the name filter.
                                                row.vm("*");
                                                BuildOptions attribute = ((BuildOptions)(Attributes.ItemAt(index)));
                                                // Only attributes whose name matches NameFilter
                                                // under AreEqualNormalized produce a row. The
                                                // default filter is "*".
                                                if (StringUtil.AreEqualNormalized(attribute.Separator, NameFilter))
                                                {
                                                    row.kT("info:type", "data");
                                                    row.kT("info:name", attribute.Separator);
                                                    dataNames.Add(attribute.Separator);
                                                    row.kT("info:datatype", attribute.Filter);
                                                    row.kT("info:description", attribute.Prefix);
                                                    // The required flag becomes the text "true" or
                                                    // "false".
                                                    row.kT("info:required", ("" + ((attribute.Verbose == true)
                                                                ? "true"
                                                                : "false")));
                                                    // The boolean fields are converted with "" + value,
                                                    // which gives "True" or "False" text.
                                                    row.kT("info:iskey", ("" + attribute.Recursive));
                                                    row.kT("info:isreadonly", ("" + attribute.Enabled));
                                                    row.kT("info:normalized", ("" + attribute.Strict));
                                                    row.kT("info:isnullable", ("" + attribute.Cache));
                                                    row.kT("info:properties", attribute.Extension);
                                                    row.kT("info:columnsize", attribute.Header);
                                                    row.kT("info:other", attribute.Footer);
                                                    row.kT("info:alias", attribute.Encoding);
                                                    row.kT("info:scale", attribute.Namespace);
                                                    row.kT("info:references", attribute.Assembly);
                                                    // Allowed values are written as a list with kf, and
                                                    // only when at least one exists.
                                                    if (((attribute.Attributes != null)
                                                                && (attribute.Attributes.GetCount() > 0)))
                                                    {
                                                        row.kf("info:value", attribute.Attributes);
                                                    }
                                                    // The info:default field is always written: either
                                                    // the default or an explicit null.
                                                    if ((attribute.Target == null) == false)
                                                    {
                                                        row.kT("info:default", attribute.Target);
                                                    }
                                                    else
                                                    {
                                                        row.kT("info:default", (string)null);
                                                    }
                                                    // Each "other:" setting from the markup is written
                                                    // back under the same "other:" key.
                                                    ListEnumerator entries = (ListEnumerator)attribute.Settings.F();
                                                    while (entries.HasNext())
                                                    {
                                                        string key = ((string)(entries.Next()));
                                                        string value = ((string)(attribute.Settings.x(key)));
                                                        row.kT(("other:" + key), value);
                                                    }
                                                    context.RunCurrentFunction(row);
                                                }
                                            }
                                        }
                                        // Input rows appear for the summary type and for type 1,
                                        // which InputType and SimpleType share.
                                        if (((OperationType == SummaryType)
                                                    || (OperationType == InputType)))
                                        {
                                            for (int index = 0; (index < Inputs.GetCount()); index = (index + 1))
                                            {
                                                row.vm("*");
                                                BuildOptions input = ((BuildOptions)(Inputs.ItemAt(index)));
                                                // An input is skipped when its name is already in
                                                // dataNames, so a name defined as both a data
                                                // attribute and an input appears once, as data.
                                                if ((StringUtil.AreEqualNormalized(input.Separator, NameFilter)
                                                            && (PatternFilter2.ContainsItem<System.Collections.ArrayList, object>(dataNames, input.Separator, 471, 420) == false)))
                                                {
                                                    row.kT("info:type", "input");
                                                    row.kT("info:name", input.Separator);
                                                    row.kT("info:datatype", input.Filter);
                                                    row.kT("info:description", input.Prefix);
                                                    row.kT("info:required", ("" + ((input.Verbose == true)
                                                                ? "true"
                                                                : "false")));
                                                    row.kT("info:group", ("" + input.Suffix));
                                                    row.kT("info:source", input.RootPath);
                                                    row.kT("info:style", input.Directory);
                                                    row.kT("info:other", input.Footer);
                                                    row.kT("info:alias", input.Encoding);
                                                    if (((input.Attributes != null)
                                                                && (input.Attributes.GetCount() > 0)))
                                                    {
                                                        row.kf("info:value", input.Attributes);
                                                    }
                                                    if ((input.Target == null) == false)
                                                    {
                                                        row.kT("info:default", input.Target);
                                                    }
                                                    else
                                                    {
                                                        row.kT("info:default", (string)null);
                                                    }
                                                    ListEnumerator entries = (ListEnumerator)input.Settings.F();
                                                    while (entries.HasNext())
                                                    {
                                                        string key = ((string)(entries.Next()));
                                                        string value = ((string)(input.Settings.x(key)));
                                                        row.kT(("other:" + key), value);
                                                    }
                                                    context.RunCurrentFunction(row);
                                                }
                                            }
                                        }
                                        // Namespace and output rows are written only for
                                        // operations without data attributes.
                                        if ((Attributes.GetCount() == 0))
                                        {
                                            if (((OperationType == SummaryType)
                                                        || (OperationType == NamespaceType)))
                                            {
                                                // Prefix i and URI i are read from the two aligned
                                                // lists, so the lists must have equal length.
                                                for (int index = 0; (index < NamespacePrefixes.GetCount()); index = (index + 1))
                                                {
                                                    row.vm("*");
                                                    string prefix = ((string)(NamespacePrefixes.ItemAt(index)));
                                                    string uri = ((string)(NamespaceUris.ItemAt(index)));
                                                    row.kT("info:prefix", prefix);
                                                    row.kT("info:namespace", uri);
                                                    row.kT("info:type", "namespace");
                                                    context.RunCurrentFunction(row);
                                                }
                                            }
                                            // Output rows appear for the summary type and for
                                            // OutputType.
                                            if (((OperationType == SummaryType)
                                                        || (OperationType == OutputType)))
                                            {
                                                for (int index = 0; (index < Outputs.GetCount()); index = (index + 1))
                                                {
                                                    // Holds the position of ':' in the output name, or
                                                    // -1 when there is none.
                                                    int colon = 0;
                                                    row.vm("*");
                                                    BuildOptions output = ((BuildOptions)(Outputs.ItemAt(index)));
                                                    // Outputs whose name fails the NameFilter comparison
                                                    // are skipped, and no row is emitted for them.
                                                    if (StringUtil.AreEqualNormalized(output.Separator, NameFilter))
                                                    {
                                                        string prefix = "";
                                                        string localName = output.Separator;
                                                        // The qualified name is split at the colon when one
                                                        // is found. For example, "geo:lat" gives prefix
                                                        // "geo" and local name "lat".
                                                        colon = DotIndexFinder.f<string>(localName, ':', 1019, 925);
                                                        if (colon != -1)
                                                        {
                                                            prefix = ByteConverter.Substring(localName, 0, colon);
                                                            localName = ByteConverter.SubstringFromIndex(localName, (colon + 1));
                                                        }
                                                        else
                                                        {
                                                            // An unqualified name takes the first declared
                                                            // prefix, when any exists, so "lat" with prefixes
                                                            // [geo] is reported as "geo:lat".
                                                            if ((NamespacePrefixes.GetCount() > 0))
                                                            {
                                                                prefix = ((string)(NamespacePrefixes.ItemAt(0)));
                                                            }
                                                        }
                                                        row.kT("info:type", "output");
                                                        // An empty prefix leaves the name bare; otherwise
                                                        // the name is prefix + ":" + local name.
                                                        row.kT("info:name", (((AtomFeedWriter3.GetStringLength<string>(prefix, '\u039D', 993) == 0)
                                                                            ? ""
                                                                            : (prefix + ":"))
                                                                                + localName));
                                                        row.kT("info:datatype", output.Filter);
                                                        row.kT("info:description", output.Prefix);
                                                        row.kT("info:columnsize", output.Header);
                                                        row.kT("info:other", output.Footer);
                                                        row.kT("info:alias", output.Encoding);
                                                        // info:ns is written only for a non-empty prefix;
                                                        // bare names get no namespace field.
                                                        if ((StringUtil.IsNullOrEmpty(prefix) == false))
                                                        {
                                                            int nsIndex = 0;
                                                            // The loop stops at the first declared prefix that
                                                            // compares equal and writes its paired URI.
                                                            for (nsIndex = 0; (nsIndex < NamespacePrefixes.GetCount()); nsIndex = (nsIndex + 1))
                                                            {
                                                                if (ObjectStack.AreStringsEqual<string, string>(prefix, ((string)(NamespacePrefixes.ItemAt(nsIndex))), 523, 629))
                                                                {
                                                                    row.kT("info:ns", ((string)(NamespaceUris.ItemAt(nsIndex))));
                                                                    break;
                                                                }
                                                            }
                                                            // nsIndex equals the count only when the loop
                                                            // finished without a match. In that case a fixed
                                                            // anonymous namespace URI is written instead.
                                                            if ((nsIndex == NamespacePrefixes.GetCount()))
                                                            {
                                                                row.kT("info:ns", "http://www.melmetro.com/ns?BeldeVio/v2/anonymous/");
                                                            }
                                                        }
                                                        // Output "other:" settings are copied onto the row
                                                        // just like those of inputs and attributes.
                                                        ListEnumerator entries = (ListEnumerator)output.Settings.F();
                                                        while (entries.HasNext())
                                                        {
                                                            string key = ((string)(entries.Next()));
                                                            string value = ((string)(output.Settings.x(key)));
                                                            row.kT(("other:" + key), value);
                                                        }
                                                        context.RunCurrentFunction(row);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private string BuildGadgetInfo()
        {
            string height = "600";
            string width = "800";
            string author = "MelmeTro Gadget Generator";
            string authorEmail = "info@vendor.example";
            string scrolling = "true";
            string iconUrl = "http://www.vendor.example/favicon.ico";
            string titleUrl = "http://www.vendor.example";
            string gadget = "";
            // The content URL comes from the current request, so the generated module points back
            // at the service that served it.
            string contentUrl = StringUtil.GetRequestUrlRoot();
            contentUrl = contentUrl + "?@igoogle";
            gadget = gadget + "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
            gadget = gadget + "\n\t<Module>";
            gadget = gadget + "\n\t\t<ModulePrefs title=\"" + this.Title + "\"";
            gadget = gadget + "\n\t\t\t title_url=\"" + titleUrl + "\"";
            gadget = gadget + "\n\t\t\t height=\"" + height + "\"";
            gadget = gadget + "\n\t\t\t width=\"" + width + "\"";
            gadget = gadget + "\n\t\t\t author=\"" + author + "\"";
            gadget = gadget + "\n\t\t\t author_email=\"" + authorEmail + "\"";
            gadget = gadget + "\n\t\t\t scrolling=\"" + scrolling + "\">";
            gadget = gadget + "\n\t\t\t<Icon>" + iconUrl + "</Icon>";
            gadget = gadget + "\n\t\t</ModulePrefs>";
            // Every input becomes a preference, whatever its route shape, unlike the form and
            // spreadsheet builders.
            for (int index = 0; (index < Inputs.GetCount()); index = (index + 1))
            {
                BuildOptions input = ((BuildOptions)(Inputs.ItemAt(index)));
                string dataType = "string";
                string required = "false";
                string enumValues = "";
                // The required flag turns into the text "true"; otherwise the text stays "false".
                if ((input.Verbose == true))
                {
                    required = "true";
                }
                // A non-empty allowed-value list becomes EnumValue children and switches the data
                // type from "string" to "enum".
                if (((input.Attributes != null)
                            && (input.Attributes.GetCount() > 0)))
                {
                    for (int valueIndex = 0; (valueIndex < input.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                    {
                        enumValues = string.Concat(new object[] {
                                enumValues,
                                "\n\t\t\t<EnumValue value=\"",
                                input.Attributes.ItemAt(valueIndex),
                                "\"/>"});
                    }
                    dataType = "enum";
                }
                gadget = gadget + "\n\t\t<UserPref name=\"" + input.Separator + "\" display_name=\"" +
                                input.Prefix + "\"";
                gadget = gadget + " datatype=\"" + dataType + "\"";
                // The default is concatenated directly, so a null default writes an empty
                // attribute value.
                gadget = gadget + " default_value=\"" + input.Target + "\"";
                gadget = gadget + " required=\"" + required;
                // The required attribute's closing quote is written in each branch. The element
                // closes with a body when enum values exist, and self-closes otherwise.
                if ((AtomFeedWriter3.GetStringLength<string>(enumValues, '\u02F6', 650) > 0))
                {
                    gadget = gadget + "\">" + enumValues + "\n\t\t</UserPref>";
                }
                else
                {
                    gadget = gadget + "\"/>";
                }
            }
            // The content element reuses the module's width and height as preferred size.
            gadget = (gadget + "\n\t\t<Content preferred_width=\"" + width + "\" preferred_height=\"" +
                            height + "\" type=\"url\" href=\"" +
                            contentUrl + "\"/>");
            gadget = gadget + "\n\t</Module>";
            return gadget;
        }

        /// <summary>
        /// The parser calls this for text content. This class ignores it, since only FireEndElement
        /// reads anything.
        /// </summary>
        public void FireCharacters(string text)
        {
        }

        public void FireComment(string text)
        {
        }

        /// <summary>
        /// Parser callback run when an element ends. It reads the entries of the parser's
        /// documentRoot node and handles them by element name. "info" sets operation fields,
        /// "input", "attr" and "output" each add one BuildOptions, and "ns" adds a prefix/URI pair.
        /// Other element names are ignored.
        /// </summary>
        public void FireEndElement(string namespaceUri, string elementName, string qualifiedName, bool empty)
        {
            // Depends on parser being set, which LoadFromText and LoadFromSource do before any
            // text is parsed.
            FeedNode root = (FeedNode)(object)parser.documentRoot;
            string name;
            // In the info branch the first matching test wins, and the "continue" statements stop
            // later tests from also matching.
            if (ObjectStack.AreStringsEqual<string, string>(elementName, "info", 338, 300))
            {
                for (int index = 0; (index < root.entries.GetCount()); index = (index + 1))
                {
                    NamedValue entry = ((NamedValue)(root.entries.ItemAt(index)));
                    // The local name goes through TransformValue before matching, while the value
                    // is used as is.
                    name = CsvWriter.TransformValue<string>(entry.GetLocalName(), 591, 597);
                    string value = entry.GetContent();
                    // The tests use EvaluateStringCondition with short keys such as "desc" and
                    // "prop". The output branch further down uses name.StartsWith for the same
                    // keys.
                    if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "desc", 230, 151))
                    {
                        Description = value;
                        continue;
                    }
                    if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "url", 825, 840))
                    {
                        Url = value;
                        continue;
                    }
                    if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "title", 1, 112))
                    {
                        this.Title = value;
                        continue;
                    }
                    if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "style", 452, 437))
                    {
                        Style = value;
                        continue;
                    }
                    if (ObjectStack.AreStringsEqual<string, string>(name, "link", 931, 989))
                    {
                        Link = value;
                        continue;
                    }
                    // This test and several below use ByteConverter.EqualsIgnoreCase instead of
                    // the helpers used above.
                    if (ByteConverter.EqualsIgnoreCase(name, "strict"))
                    {
                        // Stores true only when the transformed value compares equal to "true".
                        // Any other value gives false.
                        IsStrict = ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 66, 88), "true", 472, 422);
                        continue;
                    }
                    if (ByteConverter.EqualsIgnoreCase(name, "treatas"))
                    {
                        TreatAs = value;
                        continue;
                    }
                    if (ByteConverter.EqualsIgnoreCase(name, "keywords"))
                    {
                        Keywords = value;
                        continue;
                    }
                    if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "prop", 854, 807))
                    {
                        Properties = value;
                        continue;
                    }
                    if (ByteConverter.EqualsIgnoreCase(name, "validate"))
                    {
                        // Maps the value to 1 for "true" and 0 for anything else, so markup can
                        // never restore the -1 fallback mode.
                        ValidateMode = (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 18, 8), "true", 204, 178) ? 1 : 0);
                        continue;
                    }
                    if (ByteConverter.EqualsIgnoreCase(name, "compileoptions"))
                    {
                        // The options text is parsed into a table once, here, and GetCompileOption
                        // later reads that table.
                        this.parameterCache.Table = ParseCompileOptions(value);
                        continue;
                    }
                    if (ByteConverter.EqualsIgnoreCase(name, "connection"))
                    {
                        Connection = value;
                        continue;
                    }
                    if (ByteConverter.EqualsIgnoreCase(name, "restrictuser"))
                    {
                        RestrictUser = value;
                        continue;
                    }
                    if (ByteConverter.EqualsIgnoreCase(name, "restrictrole"))
                    {
                        this.RestrictRole = value;
                        continue;
                    }
                    // The "other" prefix is tested last in this branch. An other-prefixed entry
                    // whose local name matches an earlier key sets that field instead of
                    // ExtraInfo.
                    if (ObjectStack.AreStringsEqual<string, string>(entry.GetPrefix(), "other", 593, 559))
                    {
                        ExtraInfo.K(name, value);
                        continue;
                    }
                }
            }
            else
            {
                // Input branch: one BuildOptions per input element. Here the "other" prefix is
                // tested first, so other-prefixed entries always go to Settings.
                if (ObjectStack.AreStringsEqual<string, string>(elementName, "input", 126, 0))
                {
                    // Starts from a fresh BuildOptions, so any field not named in the element
                    // keeps its BuildOptions default.
                    BuildOptions input = new BuildOptions();
                    for (int index = 0; (index < root.entries.GetCount()); index = (index + 1))
                    {
                        NamedValue entry = ((NamedValue)(root.entries.ItemAt(index)));
                        name = CsvWriter.TransformValue<string>(entry.GetLocalName(), 914, 904);
                        string value = entry.GetContent();
                        string prefix = CsvWriter.TransformValue<string>(entry.GetPrefix(), 848, 842);
                        // Entries with the "other" prefix are kept under their local name in
                        // Settings, and WriteResponse later re-emits them as "other:<name>".
                        if (ObjectStack.AreStringsEqual<string, string>(prefix, "other", 980, 938))
                        {
                            input.Settings.K(name, value);
                            continue;
                        }
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "desc", 19, 98))
                        {
                            input.Prefix = value;
                            continue;
                        }
                        // "nam" is the short key used for the name here; the output branch
                        // requires the full name "name".
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "nam", 1021, 908))
                        {
                            input.Separator = value;
                            continue;
                        }
                        // Required becomes true only for the value "true" after TransformValue.
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "req", 32, 81))
                        {
                            input.Verbose = ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 221, 199), "true", 612, 538);
                            continue;
                        }
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "def", 895, 782))
                        {
                            input.Target = value;
                            continue;
                        }
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "type", 812, 861))
                        {
                            input.Filter = value;
                            continue;
                        }
                        // Allowed values are split on commas. Each token is passed back at its
                        // index after ValidateTag.TrimText.
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "value", 439, 454))
                        {
                            input.Attributes = StringUtil.SplitTokens(value, ",");
                            for (int valueIndex = 0; (valueIndex < input.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                            {
                                string item = ((string)(input.Attributes.ItemAt(valueIndex)));
                                input.Attributes.InsertChecked(ValidateTag.TrimText<string>(item, 199, '\u00A4'), valueIndex);
                            }
                            continue;
                        }
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "style", 1000, 921))
                        {
                            input.Directory = value;
                            continue;
                        }
                        // Both "source" and "src" set the source path. It is then reduced to the
                        // route's Owner.
                        if (ObjectStack.AreStringsEqual<string, string>(name, "source", 341, 299) || ObjectStack.AreStringsEqual<string, string>(name, "src", 952, 966))
                        {
                            input.RootPath = value;
                            // A source whose route is neither closed nor open keeps only its Owner
                            // part. Any other shape clears RootPath to null, which disables the
                            // profile lookup in ApplyInputs.
                            ParseState state = StringUtil.ParseRoute(input.RootPath) as ParseState;
                            if (((state != null)
                                        && ((state.IsClosed == false)
                                        && (state.IsOpen == false))))
                            {
                                input.RootPath = state.Owner;
                            }
                            else
                            {
                                input.RootPath = null;
                            }
                            continue;
                        }
                        if (ObjectStack.AreStringsEqual<string, string>(name, "group", 98, 28))
                        {
                            input.Suffix = value;
                            continue;
                        }
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "key", 671, 750))
                        {
                            input.Recursive = ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 167, 189), "true", 823, 841);
                            continue;
                        }
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "prop", 38, 87))
                        {
                            input.Extension = value;
                            continue;
                        }
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "other", 328, 313))
                        {
                            input.Footer = value;
                            continue;
                        }
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "alias", 694, 711))
                        {
                            input.Encoding = value;
                            continue;
                        }
                        // Validate is stored in MaxDepth as 1 for "true" and 0 otherwise;
                        // IsValidationEnabled reads it as a mode.
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "validate", 634, 523))
                        {
                            input.MaxDepth = (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 896, 922), "true", 389, 507) ? 1 : 0);
                        }
                    }
                    // The input is added even without a name. A nameless input reaches ParseRoute
                    // later with a null Separator.
                    Inputs.AddItem(input);
                }
                else
                {
                    // Attribute branch: the same pattern as inputs, with extra data-table keys
                    // such as readonly, normalized, isnullable, columnsize, scale and reference.
                    if (ObjectStack.AreStringsEqual<string, string>(elementName, "attr", 220, 162))
                    {
                        BuildOptions attribute = new BuildOptions();
                        for (int index = 0; (index < root.entries.GetCount()); index = (index + 1))
                        {
                            NamedValue entry = ((NamedValue)(root.entries.ItemAt(index)));
                            name = CsvWriter.TransformValue<string>(entry.GetLocalName(), 410, 384);
                            string prefix = CsvWriter.TransformValue<string>(entry.GetPrefix(), 739, 761);
                            string value = entry.GetContent();
                            // "other"-prefixed entries go to Settings before any other test runs.
                            if (ObjectStack.AreStringsEqual<string, string>(prefix, "other", 858, 804))
                            {
                                attribute.Settings.K(name, value);
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "desc", 96, 17))
                            {
                                attribute.Prefix = value;
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "nam", 868, 789))
                            {
                                attribute.Separator = value;
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "style", 609, 528))
                            {
                                attribute.Directory = value;
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "req", 804, 853))
                            {
                                attribute.Verbose = ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 494, 500), "true", 525, 627);
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "def", 16, 97))
                            {
                                attribute.Target = value;
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "type", 831, 846))
                            {
                                attribute.Filter = value;
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "value", 328, 313))
                            {
                                attribute.Attributes = StringUtil.SplitTokens(value, ",");
                                for (int valueIndex = 0; (valueIndex < attribute.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                                {
                                    string item = ((string)(attribute.Attributes.ItemAt(valueIndex)));
                                    attribute.Attributes.InsertChecked(ValidateTag.TrimText<string>(item, 761, '\u029A'), valueIndex);
                                }
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "key", 955, 970))
                            {
                                attribute.Recursive = ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 916, 910), "true", 876, 786);
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "readonly", 720, 673))
                            {
                                attribute.Enabled = ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 441, 419), "true", 508, 386);
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "normalized", 826, 843))
                            {
                                attribute.Strict = ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 476, 454), "true", 719, 689);
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "isnullable", 123, 10))
                            {
                                attribute.Cache = ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 393, 403), "true", 201, 183);
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "prop", 875, 794))
                            {
                                attribute.Extension = value;
                                continue;
                            }
                            if (ByteConverter.EqualsIgnoreCase(name, "columnsize"))
                            {
                                attribute.Header = value;
                                continue;
                            }
                            // Three key spellings all store the scale in the Namespace field.
                            if (ByteConverter.EqualsIgnoreCase(name, "decimaldigits") || ByteConverter.EqualsIgnoreCase(name, "numericscale") || ByteConverter.EqualsIgnoreCase(name, "scale"))
                            {
                                attribute.Namespace = value;
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "other", 360, 281))
                            {
                                attribute.Footer = value;
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "alias", 521, 632))
                            {
                                attribute.Encoding = value;
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "reference", 695, 710))
                            {
                                attribute.Assembly = value;
                                continue;
                            }
                            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "validate", 220, 173))
                            {
                                attribute.MaxDepth = (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 214, 204), "true", 87, 41) ? 1 : 0);
                            }
                        }
                        // Adding any attribute switches most renderers into data-attribute mode.
                        this.Attributes.AddItem(attribute);
                    }
                    else
                    {
                        // Namespace branch: collects one prefix/URI pair from the element's
                        // entries.
                        if (ObjectStack.AreStringsEqual<string, string>(elementName, "ns", 614, 536))
                        {
                            XmlNamespaceDeclaration declaration = new XmlNamespaceDeclaration();
                            for (int index = 0; (index < root.entries.GetCount()); index = (index + 1))
                            {
                                NamedValue entry = ((NamedValue)(root.entries.ItemAt(index)));
                                name = CsvWriter.TransformValue<string>(entry.GetLocalName(), 858, 832);
                                string value = entry.GetContent();
                                // An entry matched against "pref" gives the prefix. An entry whose
                                // name starts with "name" gives the URI.
                                if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "pref", 646, 759))
                                {
                                    declaration.Prefix = value;
                                }
                                else
                                {
                                    if (name.StartsWith("name"))
                                    {
                                        declaration.Uri = value;
                                    }
                                }
                            }
                            // Both values are passed to BuildDeclaration, even when one of them is
                            // still null.
                            declaration.BuildDeclaration(declaration.Prefix, declaration.Uri);
                            // The pair is stored only when a prefix was found. Both lists are
                            // appended together, keeping them index-aligned even when the URI is
                            // null.
                            if ((declaration.Prefix != null))
                            {
                                NamespacePrefixes.AddItem(declaration.Prefix);
                                NamespaceUris.AddItem(declaration.Uri);
                            }
                        }
                        else
                        {
                            // Output branch: uses direct string methods, so its matching rules
                            // differ from the input and attribute branches.
                            if (elementName.Equals("output"))
                            {
                                BuildOptions output = new BuildOptions();
                                for (int index = 0; (index < root.entries.GetCount()); index = (index + 1))
                                {
                                    NamedValue entry = ((NamedValue)(root.entries.ItemAt(index)));
                                    // Lower-cases the name and prefix before matching. An entry
                                    // without a prefix would call ToLower on whatever GetPrefix
                                    // returns.
                                    name = entry.GetLocalName().ToLower();
                                    string prefix = entry.GetPrefix().ToLower();
                                    string value = entry.GetContent();
                                    // As for inputs, "other"-prefixed entries go to Settings
                                    // before any name test.
                                    if (prefix.Equals("other"))
                                    {
                                        output.Settings.K(name, value);
                                        continue;
                                    }
                                    if (name.StartsWith("desc"))
                                    {
                                        output.Prefix = value;
                                        continue;
                                    }
                                    // Only the exact name "name" sets the output name here.
                                    if (name.Equals("name"))
                                    {
                                        output.Separator = value;
                                        continue;
                                    }
                                    if (name.StartsWith("type"))
                                    {
                                        output.Filter = value;
                                        continue;
                                    }
                                    if (name.Equals("group"))
                                    {
                                        output.Suffix = value;
                                        continue;
                                    }
                                    if (ByteConverter.EqualsIgnoreCase(name, "columnsize"))
                                    {
                                        output.Header = value;
                                        continue;
                                    }
                                    if (name.StartsWith("other"))
                                    {
                                        output.Footer = value;
                                        continue;
                                    }
                                    if (name.StartsWith("alias"))
                                    {
                                        output.Encoding = value;
                                        continue;
                                    }
                                }
                                // Outputs are appended in markup order, which is the order every
                                // renderer lists them.
                                Outputs.AddItem(output);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This and the remaining Fire* handlers except FireEndElement are empty. Prefix mappings,
        /// errors, entities and processing instructions do not affect the operation.
        /// </summary>
        public void FireEndPrefixMapping(string prefix)
        {
        }

        public void FireError(int code, string message)
        {
        }

        public void FireEvalEntity(string entity, string[] value)
        {
        }

        public void FireIgnorableWhitespace(string text)
        {
        }

        public void FireMeta(string text)
        {
        }

        public void FirePI(string text)
        {
        }

        public void FireSpecialSection(string name, string text)
        {
        }

        /// <summary>
        /// Nothing happens at element start. Each element is handled as a whole when it ends.
        /// </summary>
        public void FireStartElement(string namespaceUri, string elementName, string qualifiedName, bool empty)
        {
        }

        public void FireStartPrefixMapping(string prefix, string uri)
        {
        }

        /// <summary>
        /// Formats one field for the console page: a padded name line with its description, an
        /// optional "Allowed Values" line and an optional "Default" line.
        /// </summary>
        private string FormatAttribute(BuildOptions attribute)
        {
            string text = "";
            // For example, name "city" with description "City" gives " city" padded to 20
            // characters, then " : City" and a newline.
            text = (text + " " + PadLabel(attribute.Separator) + attribute.Prefix + "\n");

            // Continuation lines pad an empty label, so their text lines up under the
            // descriptions.
            if (((attribute.Attributes != null)
                        && (attribute.Attributes.GetCount() > 0)))
            {
                text = text + " " + PadLabel("") + " Allowed Values : ";
                for (int index = 0; (index < attribute.Attributes.GetCount()); index = (index + 1))
                {
                    if ((index != 0))
                    {
                        text = (text + ", ");
                    }
                    text = (text + ((string)(attribute.Attributes.ItemAt(index))));
                }
                text = (text + "\n");
            }
            // Only a null default is left out. An empty-string default still prints a "Default :"
            // line.
            if ((attribute.Target != null))
            {
                text = text + " " + PadLabel("") + " Default : " + attribute.Target + "\n";
            }
            return text;
        }

        /// <summary>
        /// Left-aligns the label in a 20-character column and appends " : ". Labels longer than 20
        /// characters are not cut, so they push their values to the right.
        /// </summary>
        private string PadLabel(string label)
        {
            // For example, "Name" becomes "Name" plus 16 spaces, then " : ".
            string padded = (string.Format("{0,-20}", label) + " : ");
            return padded;
        }

        public string GetLastPrefix()
        {
            string prefix = LastPrefix;
            return prefix;
        }

        public string GetDescription()
        {
            string description = Description;
            return description;
        }

        /// <summary>
        /// Returns the list object itself, so changes a caller makes to it are visible to this
        /// operation.
        /// </summary>
        public ObjectList GetInputs()
        {
            ObjectList inputs = Inputs;
            return inputs;
        }

        public ObjectList GetNamespaceUris()
        {
            ObjectList uris = NamespaceUris;
            return uris;
        }

        public ObjectList GetOutputs()
        {
            ObjectList outputs = Outputs;
            return outputs;
        }

        public ObjectList GetNamespacePrefixes()
        {
            ObjectList prefixes = NamespacePrefixes;
            return prefixes;
        }

        /// <summary>
        /// Joins the source paths of all inputs, each preceded by a space. For example, sources
        /// "a", "" and "b" give " a b", because empty sources are skipped.
        /// </summary>
        public string JoinSources()
        {
            string sources = "";
            for (int index = 0; (index < Inputs.GetCount()); index = (index + 1))
            {
                // Reads through GetInputs().Get while the loop bound uses Inputs directly; both
                // refer to the same list.
                string source = ((BuildOptions)(GetInputs().Get(index))).RootPath;
                if ((ObjectStack.AreStringsEqual<string, string>(source, "", 710, 696) == false))
                {
                    sources = (sources + " " + source);
                }
            }
            return sources;
        }

        /// <summary>
        /// Validates one request against the data attributes and returns the accepted values as a
        /// new item. It also reads posted body data and path keys into the context, then runs
        /// ApplyInputs for any inputs and fills the current item's title, description and link. Bad
        /// attribute names, several values where one is expected, values outside the allowed list
        /// and validation failures all throw.
        /// </summary>
        public AnnotationSource BuildResultItem(AnnotationSource input, FeedContext context)
        {
            // The current item receives path keys, the operation name and rss fields, while the
            // values themselves go into the returned result.
            AnnotationSource item = context.GetCurrentItem();
            // Request body values are mapped into the "_postdata" item below, and the attribute
            // loop reads that item first.
            AnnotationSource postData = context.GetOrCreateItem("_postdata");
            postData.M(true);
            AnnotationSource pathInfo = new AnnotationSource("pathinfo_item");
            // Parses the "odata:path" text into pathInfo. A true result marks the request as
            // addressing a single entry, and adds FormatAsEntry to the output options.
            bool isEntry = StringUtil.ParseFunctionArgs(item.fd("odata:path", false), pathInfo);
            if ((isEntry == true))
            {
                StringUtil.AppendIndentedLine("FormatAsEntry", context.OutputOptions);
            }
            // Only body text found under "json:postdata" is marked as JSON for MapOdataProperties.
            bool isJson = false;
            // The body is looked up under odata, then atom, then json keys, and the first non-null
            // wins.
            string posted = item.fd("odata:postdata", false);
            if ((posted == null))
            {
                posted = item.fd("atom:postdata", false);
            }
            if ((posted == null))
            {
                posted = item.fd("json:postdata", false);
                isJson = (posted != null);
            }
            // Posted data also forces entry formatting and adds server headers to the postdata
            // item.
            if ((posted != null))
            {
                StringUtil.MapOdataProperties(context, postData, posted, isJson);
                StringUtil.AddServerHeader(postData);
                StringUtil.AppendIndentedLine("FormatAsEntry", context.OutputOptions);
            }
            // The result item is separate from the request input, so only values accepted by the
            // checks below are passed on.
            AnnotationSource result = new AnnotationSource("info_item");
            ObjectList keyNames = new ObjectList();

            // Each attribute is handled according to the route shape of its name.
            for (int index = 0; (index < Attributes.GetCount()); index = (index + 1))
            {
                BuildOptions attribute = ((BuildOptions)(Attributes.ItemAt(index)));
                // Spaces are removed before parsing, so "order id" and "orderid" give the same
                // route. A null parse result stops the whole request with an error.
                ParseState state = StringUtil.ParseRoute(attribute.Separator.Replace(" ", "")) as ParseState;
                if ((state == null))
                {
                    throw new MelmeTro.MIRORELException("mirorel:info_check", "Info could not be processed. An invalid attribute name \'" + attribute.Separator + "\' was used.");
                }
                // Key attributes are collected so that a single key can later take its value from
                // the path's default segment.
                if ((attribute.Recursive == true))
                {
                    keyNames.Add(state.Owner);
                }

                // Single-value attribute. The value is looked up in this order: postdata by alias
                // or name, postdata by Owner, postdata by Text, then request input by Owner, then
                // request input by Text.
                if (((state.IsClosed == false)
                            && (state.IsOpen == false)))
                {
                    // A non-empty alias takes the place of the attribute name for the first
                    // postdata lookup.
                    string value = postData.fd((StringUtil.IsNullOrEmpty(attribute.Encoding)
                                            ? attribute.Separator
                                            : attribute.Encoding), false);
                    if ((value == null))
                    {
                        value = postData.fd(state.Owner, false);
                    }
                    if ((value == null))
                    {
                        value = postData.fd(state.Text, false);
                    }
                    // A path key for this attribute is copied to the current item as
                    // "odatapath:<owner>".
                    if ((pathInfo.H(state.Owner) != null))
                    {
                        item.kf(("odatapath:" + state.Owner), pathInfo.H(state.Owner));
                    }
                    // The multiple-value check applies to the request input even when the value
                    // already came from postdata.
                    int count = input.fh(state.Owner, true);
                    if ((count > 1))
                    {
                        throw new MelmeTro.MIRORELException("mirorel:info_check", "The data table " + GetDisplayName() +
                                        " expects a single value for the attribute \'" + attribute.Separator +
                                        "\'. More than one value was provided.");
                    }
                    // Request input is read only when neither postdata lookup found anything.
                    if ((value == null))
                    {
                        value = input.H(state.Owner);
                    }
                    if ((value == null))
                    {
                        value = input.H(state.Text);
                    }
                    if ((value != null))
                    {
                        // A non-empty allowed-value list requires the value to match one of its
                        // entries exactly.
                        if (((attribute.Attributes != null)
                                    && (attribute.Attributes.GetCount() > 0)))
                        {
                            int valueIndex;
                            string allowed = "";
                            // Scans the allowed values until one matches, building the "a, b, c"
                            // text used in the error message.
                            for (valueIndex = 0; (valueIndex < attribute.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                            {
                                if ((valueIndex != 0))
                                {
                                    allowed = (allowed + ", ");
                                }
                                allowed = (allowed + ((string)(attribute.Attributes.ItemAt(valueIndex))));
                                if (ObjectStack.AreStringsEqual<string, string>(value, ((string)(attribute.Attributes.ItemAt(valueIndex))), 190, 192))
                                {
                                    break;
                                }
                            }
                            // The index reaches the count only when no break happened. For
                            // example, allowed [a, b, c] and value "d" give index 3 and an error
                            // listing "a, b, c".
                            if ((valueIndex == attribute.Attributes.GetCount()))
                            {
                                throw new MelmeTro.MIRORELException("mirorel:info_check", "The data table " + GetDisplayName() +
                                                " expects one of the following as a value for the attribute \'" + attribute.Separator +
                                                "\'. The eligible values are: " + allowed);
                            }
                        }
                        // Validation runs when the operation's mode or the attribute's own mode
                        // resolves to on. A true result from IsSafeInput lets the value through.
                        if (((this.IsValidationEnabled(ValidateMode)
                                    || this.IsValidationEnabled(attribute.MaxDepth))
                                    && (IsSafeInput(value) == false)))
                        {
                            throw OperationInfoErrors.x("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { attribute.Separator, GetDisplayName() });
                        }
                    }
                    // Stored under the route Owner even when no value was found, in which case the
                    // stored value is null.
                    result.kf(state.Owner, value);
                }
                else
                {
                    // Closed route: every value of the multi-valued input is checked, and the
                    // whole list is stored under the route Text.
                    if ((state.IsClosed == true))
                    {
                        // Closed-route values come only from the request input, never from
                        // postdata.
                        ObjectList values = (ObjectList)input.fW(state.Text, true);
                        if ((values != null))
                        {
                            for (int itemIndex = 0; (itemIndex < values.GetCount()); itemIndex = (itemIndex + 1))
                            {
                                string value = ((string)(values.Get(itemIndex)));
                                if (((attribute.Attributes != null)
                                            && (attribute.Attributes.GetCount() > 0)))
                                {
                                    int valueIndex;
                                    string allowed = "";
                                    for (valueIndex = 0; (valueIndex < attribute.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                                    {
                                        if ((valueIndex != 0))
                                        {
                                            allowed = (allowed + ", ");
                                        }
                                        allowed = (allowed + ((string)(attribute.Attributes.ItemAt(valueIndex))));
                                        if (ObjectStack.AreStringsEqual<string, string>(value, ((string)(attribute.Attributes.ItemAt(valueIndex))), 662, 744))
                                        {
                                            break;
                                        }
                                    }
                                    if ((valueIndex == attribute.Attributes.GetCount()))
                                    {
                                        throw new MelmeTro.MIRORELException("mirorel:info_check", "The operation " + GetDisplayName() +
                                                        " expects one of the following as a value for the attribute \'" + attribute.Separator +
                                                        "\'. The eligible values are: " + allowed);
                                    }
                                }
                                if (((this.IsValidationEnabled(ValidateMode)
                                            || this.IsValidationEnabled(attribute.MaxDepth))
                                            && (IsSafeInput(value) == false)))
                                {
                                    throw OperationInfoErrors.x("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { attribute.Separator, GetDisplayName() });
                                }
                            }
                        }
                        // The list is stored even when it is null.
                        result.kf(state.Text, values);
                    }
                    else
                    {
                        // Open routes are not accepted for data attributes, so they throw with the
                        // same message as an unparsable name.
                        throw new MelmeTro.MIRORELException("mirorel:info_check", "Info could not be processed. An invalid attribute name \'" + attribute.Separator + "\' was used.");
                    }
                }

            }
            // With exactly one key attribute that received no value, the path's default segment
            // value is used as that key's odatapath entry.
            if (((keyNames.GetCount() == 1)
                        && ((result.H(((string)(keyNames.ItemAt(0)))) == null)
                        && (pathInfo.fd("_defaultVALUE", false) != null))))
            {
                item.kf(("odatapath:" + keyNames.ItemAt(0)), pathInfo.fd("_defaultVALUE", false));
            }
            // Inputs are applied with a null profile, so profile lookups are skipped and defaults
            // are the only fallback here.
            this.ApplyInputs(context, result, input, null);
            item.kf("_opname", GetDisplayName());
            // A non-empty Title wins; otherwise GetDisplayName is used as the rss title.
            if ((AtomFeedWriter3.GetStringLength<string>(Title, '\u03F9', 901) > 0))
            {
                item.kT("rss:title", Title);
            }
            else
            {
                item.kT("rss:title", GetDisplayName());
            }
            item.kT("rss:description", Description);
            // w("rss:link") returning 0 is taken as "no link yet", so a link set elsewhere is
            // kept.
            if ((item.w("rss:link") == 0))
            {
                if ((Link.Length > 0))
                {
                    item.kT("rss:link", Link);
                }
                else
                {
                    // The fallback link is the request URL root with the "@html" selector.
                    string link = (StringUtil.GetRequestUrlRoot() + "?@html");
                    if ((link.Length > 0))
                    {
                        item.kT("rss:link", link);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks each input against the request and writes accepted values into result.
        /// Single-value inputs fall back to a profile value, then to the default. Multi-valued and
        /// open-route inputs copy every matching value. Required inputs without a value throw, as
        /// do values outside the allowed list and values that fail validation.
        /// </summary>
        private void ApplyInputs(FeedContext context, AnnotationSource result, AnnotationSource input, string profile)
        {
            for (int index = 0; (index < Inputs.GetCount()); index = (index + 1))
            {
                BuildOptions attribute = ((BuildOptions)(this.Inputs.ItemAt(index)));
                // Spaces are stripped before ParseRoute, the same as in BuildResultItem.
                string name = attribute.Separator.Replace(" ", "");
                // A null result means the name has no usable route shape, and the request is
                // rejected.
                ParseState state = StringUtil.ParseRoute(name) as ParseState;
                if ((state == null))
                {
                    throw OperationInfoErrors.x("mirorel:info_check", "The inputs could not be processed. An invalid attribute name \'{0}\' was used.", new object[] { attribute.Separator });
                }
                // Single-value input. The precedence is one request value, then profile value,
                // then default, then error if required.
                if (((state.IsClosed == false)
                            && (state.IsOpen == false)))
                {
                    bool found = false;
                    string value = null;
                    // Counts the values under the route Text, so the branches can tell exactly one
                    // value from none or several.
                    int count = input.fh(state.Text, true);
                    // For example, count 1 uses the request value, count 2 throws, and count 0
                    // falls through to the fallbacks.
                    if ((count == 1))
                    {
                        found = true;
                        value = input.H(state.Text);
                        if (((attribute.Attributes != null)
                                    && (attribute.Attributes.GetCount() > 0)))
                        {
                            int valueIndex;
                            string allowed = "";
                            for (valueIndex = 0; (valueIndex < attribute.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                            {
                                if ((valueIndex != 0))
                                {
                                    allowed = (allowed + ", ");
                                }
                                allowed = (allowed + ((string)(attribute.Attributes.ItemAt(valueIndex))));
                                if (ObjectStack.AreStringsEqual<string, string>(value, ((string)(attribute.Attributes.ItemAt(valueIndex))), 489, 407))
                                {
                                    break;
                                }
                            }
                            if ((valueIndex == attribute.Attributes.GetCount()))
                            {
                                throw OperationInfoErrors.x("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}\'. The eligible values are: {2}.", new object[] { GetDisplayName(), attribute.Separator, allowed });
                            }
                        }
                        if (((this.IsValidationEnabled(ValidateMode)
                                    || this.IsValidationEnabled(attribute.MaxDepth))
                                    && (IsSafeInput(value) == false)))
                        {
                            throw OperationInfoErrors.x("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { attribute.Separator, GetDisplayName() });
                        }
                    }
                    else
                    {
                        // No request value at all is not an error yet; the fallbacks below may
                        // still supply one.
                        if ((count > 1))
                        {
                            throw OperationInfoErrors.x("mirorel:info_check", "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", new object[] { GetDisplayName(), attribute.Separator });
                        }
                    }
                    // A profile is consulted only when one was named and the input has a source
                    // path.
                    if (((found == false)
                                && (StringUtil.IsNullOrEmpty(attribute.RootPath) == false)))
                    {
                        string profileValue = null;
                        if ((profile != null))
                        {
                            // The profile store is opened per input, and the source path selects
                            // the value inside it.
                            GlobalProfileStore store = new GlobalProfileStore(profile);
                            profileValue = store.GetValue(attribute.RootPath);
                        }
                        if ((profileValue != null))
                        {
                            value = profileValue;
                            found = true;
                        }
                    }
                    // A non-null default applies only when neither request nor profile gave a
                    // value, and an empty-string default still counts as found.
                    if (((found == false)
                                && ((attribute.Target == null) == false)))
                    {
                        value = attribute.Target;
                        found = true;
                    }
                    // Required is checked after every fallback, so a required input with a default
                    // never fails.
                    if (((attribute.Verbose == true)
                                && (found == false)))
                    {
                        throw OperationInfoErrors.x("mirorel:info_check", "The attribute {0} is required by {1}.", new object[] { attribute.Separator, GetDisplayName() });
                    }
                    // Inputs that end with no value are left out of result, not stored as null.
                    if ((found == true))
                    {
                        result.kf(state.Text, value);
                    }
                }
                else
                {
                    // Closed route: all request values are taken as a list.
                    if ((state.IsClosed == true))
                    {
                        ObjectList values = (ObjectList)input.fW(state.Text, true);
                        // A required list input needs at least one value. Null and empty lists are
                        // both rejected.
                        if (((attribute.Verbose == true)
                                    && ((values == null)
                                    || (values.GetCount() == 0))))
                        {
                            throw OperationInfoErrors.x("mirorel:info_check", "The attribute {0} is required by {1}.", new object[] { attribute.Separator, GetDisplayName() });
                        }
                        if ((values != null))
                        {
                            for (int itemIndex = 0; (itemIndex < values.GetCount()); itemIndex = (itemIndex + 1))
                            {
                                string value = ((string)(values.Get(itemIndex)));
                                if (((attribute.Attributes != null)
                                            && (attribute.Attributes.GetCount() > 0)))
                                {
                                    int valueIndex;
                                    string allowed = "";
                                    for (valueIndex = 0; (valueIndex < attribute.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                                    {
                                        if ((valueIndex != 0))
                                        {
                                            allowed = (allowed + ", ");
                                        }
                                        allowed = (allowed + ((string)(attribute.Attributes.ItemAt(valueIndex))));
                                        if (ObjectStack.AreStringsEqual<string, string>(value, ((string)(attribute.Attributes.ItemAt(valueIndex))), 849, 815))
                                        {
                                            break;
                                        }
                                    }
                                    if ((valueIndex == attribute.Attributes.GetCount()))
                                    {
                                        throw OperationInfoErrors.x("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetDisplayName(), attribute.Separator, allowed });
                                    }
                                }
                                if (((this.IsValidationEnabled(ValidateMode)
                                            || this.IsValidationEnabled(attribute.MaxDepth))
                                            && (IsSafeInput(value) == false)))
                                {
                                    throw OperationInfoErrors.x("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { attribute.Separator, GetDisplayName() });
                                }
                            }
                        }
                        // The list is stored under Text even when it is null for an optional
                        // input.
                        result.kf(state.Text, values);
                    }
                    else
                    {
                        // Open route: fB returns the request names that match the pattern in
                        // Separator, and each match is handled as its own multi-valued entry.
                        ObjectList matches = (ObjectList)input.fB(attribute.Separator, true);
                        // A required pattern needs at least one matching name.
                        if (((attribute.Verbose == true)
                                    && (matches.GetCount() == 0)))
                        {
                            throw OperationInfoErrors.x("mirorel:info_check", "At least one attribute matching {0} is required to call the operation {1}.", new object[] { attribute.Separator, GetDisplayName() });
                        }
                        for (int matchIndex = 0; (matchIndex < matches.GetCount()); matchIndex = (matchIndex + 1))
                        {
                            string matchName = ((string)(matches.ItemAt(matchIndex)));
                            ObjectList values = (ObjectList)input.fW(matchName, true);
                            if ((values != null))
                            {
                                for (int itemIndex = 0; (itemIndex < values.GetCount()); itemIndex = (itemIndex + 1))
                                {
                                    string value = ((string)(values.Get(itemIndex)));
                                    if (((attribute.Attributes != null)
                                                && (attribute.Attributes.GetCount() > 0)))
                                    {
                                        int valueIndex;
                                        string allowed = "";
                                        for (valueIndex = 0; (valueIndex < attribute.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                                        {
                                            // In this branch the allowed-values text is joined
                                            // with newlines rather than commas.
                                            allowed = (allowed + ((string)(attribute.Attributes.ItemAt(valueIndex))) + "\n");
                                            if (ObjectStack.AreStringsEqual<string, string>(value, ((string)(attribute.Attributes.ItemAt(valueIndex))), 331, 309))
                                            {
                                                break;
                                            }
                                        }
                                        if ((valueIndex == attribute.Attributes.GetCount()))
                                        {
                                            throw OperationInfoErrors.x("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetDisplayName(), attribute.Separator, allowed });
                                        }
                                    }
                                    if (((this.IsValidationEnabled(ValidateMode)
                                                || this.IsValidationEnabled(attribute.MaxDepth))
                                                && (IsSafeInput(value) == false)))
                                    {
                                        throw OperationInfoErrors.x("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { matchName, GetDisplayName() });
                                    }
                                }
                            }
                            // Each matched name is stored under its own name, so one pattern input
                            // can add several result entries.
                            result.kf(matchName, values);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the result for a call to a non-data operation. It applies inputs with profile
        /// lookup enabled, fills the current item's title, description, link and treatas, and
        /// declares every namespace on the pending row. The first declared prefix is also marked on
        /// the row and kept in LastPrefix.
        /// </summary>
        public AnnotationSource BuildInfoItem(AnnotationSource input, FeedContext context)
        {
            AnnotationSource row = context.GetPendingRow();
            AnnotationSource item = context.GetCurrentItem();
            // The output options' Filename is passed as the profile name, which turns on the
            // profile fallback in ApplyInputs.
            string profile = context.OutputOptions.Filename;
            AnnotationSource result = new AnnotationSource("info_item");
            // Inputs are applied before any item fields are written, so an exception from
            // ApplyInputs leaves the item untouched.
            this.ApplyInputs(context, result, input, profile);
            item.kf("_opname", GetDisplayName());
            if ((AtomFeedWriter3.GetStringLength<string>(Title, '\u019A', 486) > 0))
            {
                item.kT("rss:title", Title);
            }
            else
            {
                item.kT("rss:title", GetDisplayName());
            }
            item.kT("rss:description", Description);
            // Unlike BuildResultItem, the fallback link here is the bare request root with no
            // format selector.
            if ((item.w("rss:link") == 0))
            {
                if ((AtomFeedWriter3.GetStringLength<string>(Link, '\u001C', 96) > 0))
                {
                    item.kT("rss:link", Link);
                }
                else
                {
                    string link = StringUtil.GetRequestUrlRoot();
                    if ((AtomFeedWriter3.GetStringLength<string>(link, '\u01F2', 398) > 0))
                    {
                        item.kT("rss:link", link);
                    }
                }
            }
            // treatas is copied only when the item has none and TreatAs is non-null.
            if (((item.w("rss:treatas") == 0)
                        && ((TreatAs == null) == false)))
            {
                item.kT("rss:treatas", TreatAs);
            }
            // Every declared prefix/URI pair is registered on the pending row.
            for (int index = 0; (index < NamespacePrefixes.GetCount()); index = (index + 1))
            {
                string prefix = ((string)(NamespacePrefixes.ItemAt(index)));
                string uri = ((string)(this.NamespaceUris.ItemAt(index)));
                row.kk(prefix, uri);
                // Only the first prefix is passed to row.j and stored in LastPrefix.
                if ((index == 0))
                {
                    row.j(prefix);
                    this.LastPrefix = prefix;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes this operation into an annotation item as parallel lists, the layout the
        /// AnnotationSource constructor reads back. Name, title, description and methods are always
        /// written. Then either namespace, input and output lists or attribute lists follow,
        /// depending on whether Attributes is empty.
        /// </summary>
        public void WriteInfo(AnnotationSource target)
        {
            target.kf("info:operation", this.OperationName);
            target.kf("info:operation@title", Title);
            target.kf("info:operation@description", Description);
            target.kf("info:operation@methods", Methods);
            // The two layouts are exclusive: a data operation writes no inputs, outputs or
            // namespaces.
            if ((Attributes.GetCount() == 0))
            {
                ObjectList prefixes = new ObjectList();
                ObjectList uris = new ObjectList();
                for (int index = 0; (index < NamespacePrefixes.GetCount()); index = (index + 1))
                {
                    prefixes.Add(((string)(NamespacePrefixes.ItemAt(index))));
                    uris.Add(((string)(this.NamespaceUris.ItemAt(index))));
                }
                target.kf("info:prefix", prefixes);
                target.kf("info:prefix@ns", uris);
                ObjectList names = new ObjectList();
                ObjectList descriptions = new ObjectList();
                ObjectList defaults = new ObjectList();
                ObjectList sources = new ObjectList();
                ObjectList styles = new ObjectList();
                ObjectList groups = new ObjectList();
                ObjectList dataTypes = new ObjectList();
                ObjectList others = new ObjectList();
                ObjectList aliases = new ObjectList();
                ObjectList keys = new ObjectList();
                ObjectList required = new ObjectList();
                ObjectList nullDefaults = new ObjectList();
                for (int index = 0; (index < Inputs.GetCount()); index = (index + 1))
                {
                    BuildOptions input = ((BuildOptions)(this.Inputs.ItemAt(index)));
                    names.Add(input.Separator);
                    descriptions.Add(input.Prefix);
                    // A null default is written as an empty default plus nulldefault "true". This
                    // is how the reader tells null apart from an empty string.
                    if ((input.Target == null))
                    {
                        defaults.Add("");
                        nullDefaults.Add("true");
                    }
                    else
                    {
                        defaults.Add(input.Target);
                        nullDefaults.Add("false");
                    }
                    sources.Add(input.RootPath);
                    styles.Add(input.Directory);
                    groups.Add(input.Suffix);
                    dataTypes.Add(input.Filter);
                    others.Add(input.Footer);
                    aliases.Add(input.Encoding);
                    // Key and required flags become text. Key is written as "true"/"false", while
                    // required uses the bool's own text, "True"/"False".
                    keys.Add(((input.Recursive == true)
                                        ? "true"
                                        : "false"));
                    // "" + Verbose gives "True" or "False", with a capital first letter.
                    required.Add(("" + input.Verbose));
                }
                target.kf("info:input@name", names);
                target.kf("info:input@description", descriptions);
                target.kf("info:input@default", defaults);
                target.kf("info:input@nulldefault", nullDefaults);
                target.kf("info:input@source", sources);
                target.kf("info:input@style", styles);
                target.kf("info:input@group", groups);
                target.kf("info:input@ds:type", dataTypes);
                target.kf("info:input@other", others);
                target.kf("info:input@alias", aliases);
                target.kf("info:input@key", keys);
                target.kf("info:input@required", required);
                // Fresh lists are created for outputs so that no input entries carry over into the
                // output keys.
                names = new ObjectList();
                dataTypes = new ObjectList();
                descriptions = new ObjectList();
                others = new ObjectList();
                aliases = new ObjectList();
                for (int index = 0; (index < Outputs.GetCount()); index = (index + 1))
                {
                    BuildOptions output = ((BuildOptions)(Outputs.ItemAt(index)));
                    names.Add(output.Separator);
                    descriptions.Add(output.Prefix);
                    dataTypes.Add(output.Filter);
                    others.Add(output.Footer);
                    aliases.Add(output.Encoding);
                }
                target.kf("info:output", names);
                target.kf("info:output@description", descriptions);
                target.kf("info:output@datatype", dataTypes);
                target.kf("info:output@other", others);
                target.kf("info:output@alias", aliases);
            }
            else
            {
                // Data operations write the attribute fields, including key and readonly flags as
                // "true"/"false".
                ObjectList names = new ObjectList();
                ObjectList descriptions = new ObjectList();
                ObjectList styles = new ObjectList();
                ObjectList dataTypes = new ObjectList();
                ObjectList others = new ObjectList();
                ObjectList aliases = new ObjectList();
                ObjectList keys = new ObjectList();
                ObjectList readOnly = new ObjectList();
                for (int index = 0; (index < Attributes.GetCount()); index = (index + 1))
                {
                    BuildOptions attribute = ((BuildOptions)(Attributes.ItemAt(index)));
                    names.Add(attribute.Separator);
                    descriptions.Add(attribute.Prefix);
                    styles.Add(attribute.Directory);
                    dataTypes.Add(attribute.Filter);
                    others.Add(attribute.Footer);
                    aliases.Add(attribute.Encoding);
                    keys.Add(((attribute.Recursive == true)
                                        ? "true"
                                        : "false"));
                    readOnly.Add(((attribute.Enabled == true)
                                        ? "true"
                                        : "false"));
                }
                target.kf("info:attr@name", names);
                target.kf("info:attr@description", descriptions);
                target.kf("info:attr@style", styles);
                target.kf("info:attr@xs:type", dataTypes);
                target.kf("info:attr@other", others);
                target.kf("info:attr@alias", aliases);
                target.kf("info:attr@key", keys);
                target.kf("info:attr@readonly", readOnly);
            }
        }

        /// <summary>
        /// Produces the info XML for the "infoxml" format: an info element with title, methods and
        /// description, then ns, input and output elements, or only attr elements for data
        /// operations. Optional attributes appear only when non-empty.
        /// </summary>
        public string BuildInfoXml()
        {
            string xml = "";
            // Starts the root element with two namespace declarations. The mirorel prefix is
            // declared here and the xs prefix is used by the type attributes below.
            xml = "<info xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" ";
            xml = xml + "xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ";
            xml = xml + "title=\"" + Title + "\"";
            xml = xml + " methods=\"" + Methods + "\"";
            xml = xml + " description=\"" + GetDescription() + "\">\n";
            // The same split as WriteInfo: attributes replace the other three element kinds.
            if ((Attributes.GetCount() == 0))
            {
                for (int index = 0; (index < NamespacePrefixes.GetCount()); index = (index + 1))
                {
                    string prefix = ((string)(NamespacePrefixes.ItemAt(index)));
                    string uri = ((string)(NamespaceUris.ItemAt(index)));
                    xml = xml + "<ns prefix=\"" + prefix + "\" name=\"" + uri + "\"/>\n";
                }
                for (int index = 0; (index < Inputs.GetCount()); index = (index + 1))
                {
                    BuildOptions input = ((BuildOptions)(Inputs.ItemAt(index)));
                    xml = xml + "<input name=\"" + input.Separator + "\" ";
                    xml = xml + "description=\"" + StringUtil.EscapeXml(input.Prefix) + "\" ";
                    // Description and default pass through EscapeXml, and most of the other text
                    // fields are inserted as they are.
                    if ((StringUtil.IsNullOrEmpty(input.Target) == false))
                    {
                        xml = xml + "default=\"" + StringUtil.EscapeXml(input.Target) + "\" ";
                    }
                    if ((StringUtil.IsNullOrEmpty(input.RootPath) == false))
                    {
                        xml = xml + "source=\"" + input.RootPath + "\" ";
                    }
                    if ((StringUtil.IsNullOrEmpty(input.Directory) == false))
                    {
                        xml = xml + "style=\"" + input.Directory + "\" ";
                    }
                    if ((StringUtil.IsNullOrEmpty(input.Suffix) == false))
                    {
                        xml = xml + "group=\"" + input.Suffix + "\" ";
                    }
                    if ((StringUtil.IsNullOrEmpty(input.Filter) == false))
                    {
                        xml = xml + "xs:type=\"" + input.Filter + "\" ";
                    }
                    if ((StringUtil.IsNullOrEmpty(input.Footer) == false))
                    {
                        xml = xml + "other=\"" + input.Footer + "\" ";
                    }
                    if ((StringUtil.IsNullOrEmpty(input.Encoding) == false))
                    {
                        xml = xml + "alias=\"" + input.Encoding + "\" ";
                    }
                    if ((input.Recursive == true))
                    {
                        xml = xml + "key=\"true\" ";
                    }
                    // Allowed values are joined with commas into one attribute, the same format
                    // FireEndElement splits again.
                    if (((input.Attributes != null)
                                && (input.Attributes.GetCount() > 0)))
                    {
                        xml = xml + "values=\"";
                        for (int valueIndex = 0; (valueIndex < input.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                        {
                            if ((valueIndex != 0))
                            {
                                xml = xml + ",";
                            }
                            xml = xml + ((string)(input.Attributes.ItemAt(valueIndex)));
                        }
                        xml = xml + "\" ";
                    }
                    // Required is always written, as "True" or "False".
                    xml = xml + "required=\"" + ((input.Verbose == true)
                                            ? "True"
                                            : "False") + "\" ";
                    xml = xml + "/>\n";
                }
                // Outputs write the description last, and it is always present.
                for (int index = 0; (index < Outputs.GetCount()); index = (index + 1))
                {
                    BuildOptions output = ((BuildOptions)(Outputs.ItemAt(index)));
                    xml = xml + "<output name=\"" + output.Separator + "\" ";
                    if ((StringUtil.IsNullOrEmpty(output.Filter) == false))
                    {
                        xml = xml + "xs:type=\"" + output.Filter + "\" ";
                    }
                    if ((StringUtil.IsNullOrEmpty(output.Footer) == false))
                    {
                        xml = xml + "other=\"" + output.Footer + "\" ";
                    }
                    if ((StringUtil.IsNullOrEmpty(output.Encoding) == false))
                    {
                        xml = xml + "alias=\"" + output.Encoding + "\" ";
                    }
                    xml = xml + "description=\"" + output.Prefix + "\"/>\n";
                }
            }
            else
            {
                // Attribute name, description and allowed values pass through EscapeXml in this
                // branch.
                for (int index = 0; (index < Attributes.GetCount()); index = (index + 1))
                {
                    BuildOptions attribute = ((BuildOptions)(Attributes.ItemAt(index)));
                    xml = xml + "<attr name=\"" + StringUtil.EscapeXml(attribute.Separator) + "\" ";
                    xml = xml + "description=\"" + StringUtil.EscapeXml(attribute.Prefix) + "\" ";
                    if ((StringUtil.IsNullOrEmpty(attribute.Directory) == false))
                    {
                        xml = xml + "style=\"" + attribute.Directory + "\" ";
                    }
                    if ((StringUtil.IsNullOrEmpty(attribute.Filter) == false))
                    {
                        xml = xml + "xs:type=\"" + attribute.Filter + "\" ";
                    }
                    if ((StringUtil.IsNullOrEmpty(attribute.Header) == false))
                    {
                        xml = xml + "columnsize=\"" + attribute.Header + "\" ";
                    }
                    if ((StringUtil.IsNullOrEmpty(attribute.Footer) == false))
                    {
                        xml = xml + "other=\"" + attribute.Footer + "\" ";
                    }
                    if ((StringUtil.IsNullOrEmpty(attribute.Encoding) == false))
                    {
                        xml = xml + "alias=\"" + attribute.Encoding + "\" ";
                    }
                    if ((attribute.Recursive == true))
                    {
                        xml = xml + "key=\"true\" ";
                    }
                    if (((attribute.Attributes != null)
                                && (attribute.Attributes.GetCount() > 0)))
                    {
                        xml = xml + "values=\"";
                        for (int valueIndex = 0; (valueIndex < attribute.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                        {
                            if ((valueIndex != 0))
                            {
                                xml = xml + ",";
                            }
                            xml = xml + StringUtil.EscapeXml((string)(attribute.Attributes.ItemAt(valueIndex)));
                        }
                        xml = xml + "\" ";
                    }
                    xml = xml + "/>\n";
                }
            }
            xml = xml + "</info>";
            return xml;
        }

        /// <summary>
        /// Produces JSON with name, description, methods, attrs, inputs and outputs. Every string
        /// field passes through StringEscaper.Escape. All three arrays are always present, and each
        /// may be empty.
        /// </summary>
        public string BuildJsonInfo()
        {
            string json = "{\"name\":\"" + StringEscaper.Escape(Title) + "\",";
            json = json + "\"description\":\"" + StringEscaper.Escape(GetDescription()) + "\",";
            json = json + "\"methods\":[";
            // Splits Methods on commas into the methods array. For example, "GET,POST" becomes
            // ["GET","POST"] when SplitString yields those two parts.
            string[] methods = Asn1Codec.PemEncodingHelper.SplitString(Methods, ",", true, false);
            for (int index = 0; (index < methods.Length); index = (index + 1))
            {
                if ((index > 0))
                {
                    json = json + ",";
                }
                json = json + "\"" + StringEscaper.Escape(methods[index]) + "\"";
            }
            json = json + "],";
            json = json + "\"attrs\": [";
            for (int index = 0; (index < Attributes.GetCount()); index = (index + 1))
            {
                if ((index > 0))
                {
                    json = json + ",";
                }
                BuildOptions attribute = ((BuildOptions)(Attributes.ItemAt(index)));
                json = json + "{\"name\":\"" + StringEscaper.Escape(attribute.Separator) + "\"";
                json = json + ",\"description\":\"" + StringEscaper.Escape(attribute.Prefix) + "\"";
                json = json + ",\"alias\":\"" + StringEscaper.Escape(attribute.Encoding) + "\"";
                // key is written as a bare JSON boolean.
                json = json + ",\"key\":" + ((attribute.Recursive == true)
                                        ? "true"
                                        : "false");
                json = json + ",\"type\":\"" + StringEscaper.Escape(attribute.Filter) + "\"";
                if (((attribute.Attributes != null)
                            && (attribute.Attributes.GetCount() > 0)))
                {
                    json = json + ",\"values\": [";
                    for (int valueIndex = 0; (valueIndex < attribute.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                    {
                        if ((valueIndex != 0))
                        {
                            json = json + ",";
                        }
                        json = json + "\"" + StringEscaper.Escape((string)(attribute.Attributes.ItemAt(valueIndex))) + "\"";
                    }
                    json = json + "]";
                }
                json = json + "}";
            }
            json = json + "],";
            json = json + "\"inputs\": [";
            for (int index = 0; (index < Inputs.GetCount()); index = (index + 1))
            {
                if ((index > 0))
                {
                    json = json + ",";
                }
                BuildOptions input = ((BuildOptions)(Inputs.ItemAt(index)));
                json = json + "{\"name\":\"" + StringEscaper.Escape(input.Separator) + "\"";
                json = json + ",\"description\":\"" + StringEscaper.Escape(input.Prefix) + "\"";
                // The default is escaped and quoted even when it is null, so the output depends on
                // how Escape handles null.
                json = json + ",\"default\":\"" + StringEscaper.Escape(input.Target) + "\"";
                json = json + ",\"source\":\"" + StringEscaper.Escape(input.RootPath) + "\"";
                json = json + ",\"alias\":\"" + StringEscaper.Escape(input.Encoding) + "\"";
                json = json + ",\"key\":" + ((input.Recursive == true)
                            ? "true"
                            : "false");
                // Required is a quoted string "true"/"false" rather than a JSON boolean, unlike
                // key.
                json = json + ",\"required\":\"" + ((input.Verbose == true)
                                                ? "true"
                                                : "false") + "\"";
                json = json + ",\"type\":\"" + StringEscaper.Escape(input.Filter) + "\"";
                if (((input.Attributes != null)
                            && (input.Attributes.GetCount() > 0)))
                {
                    json = json + ",\"values\": [";
                    for (int valueIndex = 0; (valueIndex < input.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                    {
                        if ((valueIndex != 0))
                        {
                            json = json + ",";
                        }
                        json = json + "\"" + StringEscaper.Escape((string)(input.Attributes.ItemAt(valueIndex))) + "\"";
                    }
                    json = json + "]";
                }
                json = json + "}";
            }
            json = json + "],";
            json = json + "\"outputs\": [";
            // Output objects carry only name, description, alias and type.
            for (int index = 0; (index < Outputs.GetCount()); index = (index + 1))
            {
                if ((index > 0))
                {
                    json = json + ",";
                }
                BuildOptions output = ((BuildOptions)(Outputs.ItemAt(index)));
                json = json + "{\"name\":\"" + StringEscaper.Escape(output.Separator) + "\"";
                json = json + ",\"description\":\"" + StringEscaper.Escape(output.Prefix) + "\"";
                json = json + ",\"alias\":\"" + StringEscaper.Escape(output.Encoding) + "\"";
                json = json + ",\"type\":\"" + StringEscaper.Escape(output.Filter) + "\"";
                json = json + "}";
            }
            json = json + "]";
            json = json + "}";
            return json;
        }

        /// <summary>
        /// Produces the full info markup, with every non-empty operation field and every list:
        /// namespaces, inputs, attributes and outputs. It writes the key names FireEndElement
        /// reads, including "pref" for namespace prefixes and "validate" for modes.
        /// </summary>
        public string BuildMirorelInfoXml()
        {
            string xml = "<mirorel:info ";
            // Each operation-level attribute is written only when set, so unset fields keep their
            // constructor defaults when the markup is read back.
            if ((StringUtil.IsNullOrEmpty(Title) == false))
            {
                xml = xml + "title=\"" + Title + "\" ";
            }
            if ((StringUtil.IsNullOrEmpty(Description) == false))
            {
                xml = xml + "description=\"" + Description + "\" ";
            }
            if ((StringUtil.IsNullOrEmpty(Url) == false))
            {
                xml = xml + "url=\"" + Url + "\" ";
            }
            if ((StringUtil.IsNullOrEmpty(Style) == false))
            {
                xml = xml + "style=\"" + Style + "\" ";
            }
            if ((StringUtil.IsNullOrEmpty(Link) == false))
            {
                xml = xml + "link=\"" + Link + "\" ";
            }
            if ((IsStrict != false))
            {
                xml = xml + "strict=\"true\" ";
            }
            if ((StringUtil.IsNullOrEmpty(TreatAs) == false))
            {
                xml = xml + "treatas=\"" + TreatAs + "\" ";
            }
            if ((StringUtil.IsNullOrEmpty(Keywords) == false))
            {
                xml = xml + "keywords=\"" + Keywords + "\" ";
            }
            if ((StringUtil.IsNullOrEmpty(Properties) == false))
            {
                xml = xml + "properties=\"" + Properties + "\" ";
            }
            if ((StringUtil.IsNullOrEmpty(Connection) == false))
            {
                xml = xml + "connection=\"" + Connection + "\" ";
            }
            if ((StringUtil.IsNullOrEmpty(RestrictUser) == false))
            {
                xml = xml + "restrictuser=\"" + RestrictUser + "\" ";
            }
            if ((StringUtil.IsNullOrEmpty(RestrictRole) == false))
            {
                xml = xml + "restrictrole=\"" + RestrictRole + "\" ";
            }
            // Validate is written only when it is not -1, so the fallback to ValidateInputs
            // survives a write and read cycle.
            if ((ValidateMode != -1))
            {
                xml = xml + "validate=\"" + (ValidateMode == 1 ? "true" : "false") + "\" ";
            }
            xml = xml + ">\n";
            // Namespace elements use "pref" and "name", which the ns branch of FireEndElement
            // matches.
            for (int index = 0; (index < NamespacePrefixes.GetCount()); index = (index + 1))
            {
                string prefix = ((string)(NamespacePrefixes.ItemAt(index)));
                string uri = ((string)(NamespaceUris.ItemAt(index)));
                xml = xml + "<ns pref=\"" + prefix + "\" name=\"" + uri + "\"/>\n";
            }
            for (int index = 0; (index < Inputs.GetCount()); index = (index + 1))
            {
                BuildOptions input = ((BuildOptions)(Inputs.ItemAt(index)));
                xml = xml + "<input name=\"" + input.Separator + "\" ";
                xml = xml + "description=\"" + StringUtil.EscapeXml(input.Prefix) + "\" ";
                if ((StringUtil.IsNullOrEmpty(input.Target) == false))
                {
                    xml = xml + "default=\"" + StringUtil.EscapeXml(input.Target) + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(input.RootPath) == false))
                {
                    xml = xml + "source=\"" + input.RootPath + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(input.Directory) == false))
                {
                    xml = xml + "style=\"" + input.Directory + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(input.Suffix) == false))
                {
                    xml = xml + "group=\"" + input.Suffix + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(input.Filter) == false))
                {
                    xml = xml + "xs:type=\"" + input.Filter + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(input.Footer) == false))
                {
                    xml = xml + "other=\"" + input.Footer + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(input.Encoding) == false))
                {
                    xml = xml + "alias=\"" + input.Encoding + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(input.Extension) == false))
                {
                    xml = xml + "properties=\"" + input.Extension + "\" ";
                }
                if ((input.Recursive == true))
                {
                    xml = xml + "key=\"true\" ";
                }
                // An input's validate mode is written only when MaxDepth is not -1, as "true" for
                // 1 and "false" for anything else.
                if ((input.MaxDepth != -1))
                {
                    xml = xml + "validate=\"" + (input.MaxDepth == 1 ? "true" : "false") + "\" ";
                }
                if (((input.Attributes != null)
                            && (input.Attributes.GetCount() > 0)))
                {
                    xml = xml + "values=\"";
                    for (int valueIndex = 0; (valueIndex < input.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                    {
                        if ((valueIndex != 0))
                        {
                            xml = xml + ",";
                        }
                        xml = xml + ((string)(input.Attributes.ItemAt(valueIndex)));
                    }
                    xml = xml + "\" ";
                }
                xml = xml + "required=\"" + ((input.Verbose == true)
                                        ? "True"
                                        : "False") + "\" ";
                xml = xml + "/>\n";
            }
            // Attributes are written together with inputs here, whereas BuildInfoXml writes one
            // kind or the other.
            for (int index = 0; (index < Attributes.GetCount()); index = (index + 1))
            {
                BuildOptions attribute = ((BuildOptions)(Attributes.ItemAt(index)));
                xml = xml + "<attr name=\"" + StringUtil.EscapeXml(attribute.Separator) + "\" ";
                xml = xml + "description=\"" + StringUtil.EscapeXml(attribute.Prefix) + "\" ";
                if ((StringUtil.IsNullOrEmpty(attribute.Directory) == false))
                {
                    xml = xml + "style=\"" + attribute.Directory + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(attribute.Filter) == false))
                {
                    xml = xml + "xs:type=\"" + attribute.Filter + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(attribute.Footer) == false))
                {
                    xml = xml + "other=\"" + attribute.Footer + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(attribute.Encoding) == false))
                {
                    xml = xml + "alias=\"" + attribute.Encoding + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(attribute.Extension) == false))
                {
                    xml = xml + "properties=\"" + attribute.Extension + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(attribute.Header) == false))
                {
                    xml = xml + "columnsize=\"" + attribute.Header + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(attribute.Namespace) == false))
                {
                    xml = xml + "scale=\"" + attribute.Namespace + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(attribute.Assembly) == false))
                {
                    xml = xml + "reference=\"" + attribute.Assembly + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(attribute.Target) == false))
                {
                    xml = xml + "default=\"" + StringUtil.EscapeXml(attribute.Target) + "\" ";
                }
                if ((attribute.Recursive == true))
                {
                    xml = xml + "key=\"true\" ";
                }
                if ((attribute.Enabled == true))
                {
                    xml = xml + "readonly=\"true\" ";
                }
                if (((attribute.Attributes != null)
                            && (attribute.Attributes.GetCount() > 0)))
                {
                    xml = xml + "values=\"";
                    for (int valueIndex = 0; (valueIndex < attribute.Attributes.GetCount()); valueIndex = (valueIndex + 1))
                    {
                        if ((valueIndex != 0))
                        {
                            xml = xml + ",";
                        }
                        xml = xml + StringUtil.EscapeXml((string)(attribute.Attributes.ItemAt(valueIndex)));
                    }
                    xml = xml + "\" ";
                }
                xml = xml + "required=\"" + ((attribute.Verbose == true)
                                        ? "True"
                                        : "False") + "\" ";
                xml = xml + "/>\n";
            }
            // Outputs add group and column size, which BuildInfoXml leaves out.
            for (int index = 0; (index < Outputs.GetCount()); index = (index + 1))
            {
                BuildOptions output = ((BuildOptions)(Outputs.ItemAt(index)));
                xml = xml + "<output name=\"" + output.Separator + "\" ";
                if ((StringUtil.IsNullOrEmpty(output.Filter) == false))
                {
                    xml = xml + "xs:type=\"" + output.Filter + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(output.Suffix) == false))
                {
                    xml = xml + "group=\"" + output.Suffix + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(output.Header) == false))
                {
                    xml = xml + "columnsize=\"" + output.Header + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(output.Footer) == false))
                {
                    xml = xml + "other=\"" + output.Footer + "\" ";
                }
                if ((StringUtil.IsNullOrEmpty(output.Encoding) == false))
                {
                    xml = xml + "alias=\"" + output.Encoding + "\" ";
                }
                xml = xml + "description=\"" + output.Prefix + "\"/>\n";
            }
            xml = xml + "</mirorel:info>";
            return xml;
        }

        /// <summary>
        /// Parses text of the form "key=value;key=value" into a map. Pairs are split on ";", empty
        /// pairs and pairs without "=" are skipped, keys are trimmed and transformed, and values
        /// are trimmed. Empty or null text returns null instead of an empty map.
        /// </summary>
        private KeyValueMap<string, string> ParseCompileOptions(string text)
        {
            if ((StringUtil.IsNullOrEmpty(text) == false))
            {
                KeyValueMap<string, string> options = new KeyValueMap<string, string>();
                // For example, "a=1; b = 2;;c" gives pairs "a=1", " b = 2", "", "c"; the empty
                // pair and "c" are dropped.
                string[] pairs = ByteConverter.SplitByString(text, ";");
                for (int index = 0; (index < pairs.Length); index = (index + 1))
                {
                    string pair = pairs[index];
                    if (StringUtil.IsNullOrEmpty(pair))
                    {
                        continue;
                    }
                    string key = "";
                    string value = "";
                    // Only the first "=" splits key from value, so "x=a=b" gives key "x" and value
                    // "a=b".
                    int equals = DotIndexFinder.f<string>(pair, '=', 0, 102);
                    if ((equals > -1))
                    {
                        key = ValidateTag.TrimText<string>(ByteConverter.Substring(pair, 0, equals), 38, 'E');
                        // When "=" is the last character the value stays "", so "a=" stores an
                        // empty value.
                        if ((((equals + 1)) < AtomFeedWriter3.GetStringLength<string>(pair, '\u01E4', 408)))
                        {
                            value = ValidateTag.TrimText<string>(ByteConverter.SubstringFromIndex(pair, (equals + 1)), 221, '\u00BE');
                        }
                        // The key goes through the same TransformValue as GetCompileOption's
                        // lookups, which is why look-ups match stored keys.
                        options.I(CsvWriter.TransformValue<string>(key, 913, 907), value);
                    }
                }
                return options;
            }
            // Null, not an empty map, is returned, so GetCompileOption returns null for every name
            // until options are set.
            return null;
        }

        /// <summary>
        /// Returns the compile option stored under name, or null when there is no table, the name
        /// is null or empty, or the key is absent.
        /// </summary>
        public string GetCompileOption(string name)
        {
            // The name is transformed the same way as the stored keys before the presence check.
            if (((this.parameterCache.Table != null)
                        && (StringUtil.IsNullOrEmpty(name) == false)
                        && RequestSettings.ContainsKeyOf<object, Hashtable>(this.parameterCache.Table, CsvWriter.TransformValue<string>(name, 318, 292), 793, '\u0361')))
            {
                string option = this.parameterCache.Table.I(CsvWriter.TransformValue<string>(name, 319, 293));
                return option;
            }
            return null;
        }

        /// <summary>
        /// A null option gives the default, and an empty-string option is returned as it is.
        /// </summary>
        public string GetOptionOrDefault(string name, string defaultValue)
        {
            string option = this.GetCompileOption(name);
            return ((option == null)
                            ? defaultValue
                            : option);
        }

        public void SetOperationType(int type)
        {
            this.OperationType = type;
        }

        /// <summary>
        /// The filter is used by WriteResponse's AreEqualNormalized checks. It is not checked for
        /// null here.
        /// </summary>
        public void SetNameFilter(string filter)
        {
            this.NameFilter = filter;
        }

        /// <summary>
        /// Null or empty text is ignored, so the methods loaded earlier are kept.
        /// </summary>
        public void SetMethods(string methods)
        {
            if (((methods != null)
                        && !ObjectStack.AreStringsEqual<string, string>(methods, "", 69, 59)))
            {
                Methods = methods;
            }
        }

        public string GetMethods()
        {
            string methods = Methods;
            return methods;
        }

        /// <summary>
        /// Screens one value for the validation checks. Null and values shorter than 7 characters
        /// return true. Longer values are passed through StringUtil.ReadText and return false when
        /// EvaluateStringCondition matches "&lt;script" or "&lt;iframe".
        /// </summary>
        private static bool IsSafeInput(string input)
        {
            bool safe;
            // Seven is the length of each marker string, so shorter input is never tested against
            // them.
            if (((input != null)
                        && (AtomFeedWriter3.GetStringLength<string>(input, '\u0394', 1000) >= 7)))
            {
                // The tests run on the ReadText form of the value, not on the raw text.
                input = StringUtil.ReadText(input);
                if (((!ZipEntryMetadata.EvaluateStringCondition<string, string>(input, "<script", 364, 284)
                            && !ZipEntryMetadata.EvaluateStringCondition<string, string>(input, "<iframe", 81, 33))))
                {
                    safe = true;
                }
                else
                {
                    safe = false;
                }
            }
            else
            {
                safe = true;
            }
            return safe;
        }

        /// <summary>
        /// Sets the type codes and the default usage text once per type. InputType and SimpleType
        /// both get 1, so code comparing against either accepts the same operations.
        /// </summary>
        static OperationInfo()
        {
            OperationInfo.SummaryType = 0;
            OperationInfo.InputType = 1;
            OperationInfo.SimpleType = 1;
            OperationInfo.NamespaceType = 3;
            OperationInfo.OutputType = 2;
            // The three lines are joined with trailing spaces by WriteResponse when
            // UseDefaultUsage is set.
            OperationInfo.DefaultUsageLines = new string[] {
                    "This service does not define any meta-information (see the keyword mirorel:info in MIRORELScript guide).",
                    "Please encourage the administrator of this service to describe the API of this service.",
                    "Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools."};
        }

    }
}

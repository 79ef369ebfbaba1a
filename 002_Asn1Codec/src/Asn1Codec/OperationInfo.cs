/*
 * Holds the meta-information of one service operation and turns it into documentation, client
 * descriptors and checked request parameters. Its state is a few strings, lists of CompileOptions
 * descriptors for inputs, outputs and data attributes, and index-aligned prefix and namespace
 * lists. The lists are filled in one of two ways. The FeedElement constructor fills them from a
 * feed tree through processInfoTree. LoadFromString and LoadFromSource fill them by running an
 * XmlParser with this object as sink, so that ReadInfoElement builds one descriptor per element.
 * WriteResponse renders the state in the format named by output.o, while BuildRequestItem and
 * BuildInfoItem check request values against the descriptors through MapInputs.
 */
using System;
using System.Collections;

using MelmeTro;

namespace Asn1Codec
{
// ---- OperationInfo class -----------
internal sealed partial class OperationInfo : IItemSink
{
    /// <summary>
    /// Mode values compared with outputMode in WriteResponse; they are assigned in the static
    /// constructor, not here. InputMode and DetailMode both receive 1, so setting either one
    /// selects the same branches. SummaryMode receives 0, which is also the initial value of
    /// outputMode, so a fresh instance writes the full summary set of rows.
    /// </summary>
    public static int SummaryMode;
    public static int InputMode;
    public static int DetailMode;
    public static int NamespaceMode;
    public static int OutputMode;

    /// <summary>
    /// Explanatory sentences set by the static constructor. When showUsage is true, WriteResponse
    /// joins them, each followed by a space, into the feed description in place of the operation's
    /// own description.
    /// </summary>
    private static string[] Usage_Lines;

    /// <summary>
    /// Key/value table built by ParseCompileOptions from the compileoptions entry of the info
    /// element. It stays null when that entry never appears, and LookupOption then returns null for
    /// every key.
    /// </summary>
    private TypedHashtable<string, string> st_CompileOptions;

    /// <summary>
    /// Name pattern handed to Utilities2.PathsMatchInfo for each parameter in WriteResponse;
    /// parameters whose name does not match it are left out of the feed rows. SetNameFilter
    /// replaces the default "*".
    /// </summary>
    internal string nameFilter = "*";

    /// <summary>
    /// inputs, outputs and attributes hold CompileOptions objects in declaration order. prefixes
    /// and namespaces hold strings that belong together by index: prefixes.GetAt(i) is paired with
    /// namespaces.GetAt(i) in every place the two are read, so they must always grow together.
    /// </summary>
    internal ObjectStack2 inputs = null;
    internal ObjectStack2 outputs = null;
    /// <summary>
    /// When attributes holds any entry, the usage text, BuildInfoXml and WriteInfoAttributes use
    /// only the data-attribute layout and leave inputs and outputs out. WriteResponse then also
    /// drops its namespace and output rows.
    /// </summary>
    public   ObjectStack2 attributes = null;
    internal ObjectStack2 prefixes = null;
    internal ObjectStack2 namespaces = null;

    public   string title = "";
    internal string link = "";
    internal string operationName = "";
    internal string keywords = "";
    internal string currentPrefix = "";
    public   string description = "";
    internal string style = "";
    /// <summary>
    /// treatAs and url start as null rather than empty, unlike the other strings. WriteResponse
    /// writes them onto the feed as they are, BuildInfoItem sets rss:treatas only when treatAs is
    /// not null, and BuildMirorelInfoXml omits either one while it is null or empty.
    /// </summary>
    internal string treatAs = null;
    internal string url = null;
    internal string methods = "";
    internal string properties = "";

    /// <summary>
    /// Selects which rows the default branch of WriteResponse emits, by comparison with the static
    /// mode values. The initial 0 equals SummaryMode, which gives the summary row plus the input,
    /// namespace and output rows.
    /// </summary>
    internal int  outputMode = 0;
    internal bool isStrict = false;

    // Validation
    internal int  validateMode = -1;
    /// <summary>
    /// Fallback used by ShouldValidate when a mode is -1, meaning no validate entry was read.
    /// validateMode itself becomes 1 or 0 only when the info element carries validate.
    /// </summary>
    internal bool defaultRequired = false;

    /// <summary>
    /// Access-related strings read from the info element. The code here only copies them into feed
    /// attributes in WriteResponse and into the output of BuildMirorelInfoXml.
    /// </summary>
    public string connection = "";
    public string restrictUser = "";
    public string restrictRole = "";

    // Extended Info
    public ObjectHashtable otherAttributes = new ObjectHashtable();

    /// <summary>
    /// Public switch read only by the default branch of WriteResponse. There it replaces the
    /// description with the joined Usage_Lines, even when the operation has a description of its
    /// own.
    /// </summary>
    public bool showUsage = false;

    /// <summary>
    /// Parser created by LoadFromString and LoadFromSource. ReadInfoElement reads xer.rootNode from
    /// it, so that callback only has a current element while one of those loads is running and xer
    /// is set.
    /// </summary>
    private XmlParser xer = null;

    /// <summary>
    /// Creates an empty description for the given operation name. All five lists start empty, and
    /// title, description and methods stay empty strings until a load or a setter fills them.
    /// </summary>
    public OperationInfo(string name)
    {
        inputs = new ObjectStack2();
        outputs = new ObjectStack2();
        attributes = new ObjectStack2();
        prefixes = new ObjectStack2();
        namespaces = new ObjectStack2();

        operationName = name;
    }

    /// <summary>
    /// Rebuilds a description from a feed tree, the form WriteInfoAttributes writes. The operation
    /// name is required, and its absence throws. An absent title, description or methods becomes an
    /// empty string, so later concatenations and Length checks see a string. The three parameter
    /// lists are then read by processInfoTree in the order input, output, attr. prefixes and
    /// namespaces are not read from the tree and stay empty.
    /// </summary>
    public OperationInfo(FeedElement informationTree)
    {
        inputs = new ObjectStack2();
        outputs = new ObjectStack2();
        attributes = new ObjectStack2();
        prefixes = new ObjectStack2();
        namespaces = new ObjectStack2();

        operationName = informationTree.ResolveValue("info:operation", false);
        title = informationTree.ResolveValue("info:operation@title", false);
        description = informationTree.ResolveValue("info:operation@description", false);
        methods = informationTree.ResolveValue("info:operation@methods", false);

        if (operationName == null)
        {
            // The operation name is the only value whose absence stops construction; the error is
            // raised before any parameter list is read.
            throw new MIRORELException("info", "Info was not found in the item specified.");
        }

        if (title == null)
        {
            title = "";
        }

        if (description == null)
        {
            description = "";
        }

        if (methods == null)
        {
            methods = "";
        }

        processInfoTree(informationTree, "input");
        processInfoTree(informationTree, "output");
        processInfoTree(informationTree, "attr");
    }

    public void SetDefaultRequired(bool value)
    {
        defaultRequired = value;
    }

    /// <summary>
    /// Resolves a three-state mode. A value of -1 defers to defaultRequired, 1 means validate, and
    /// any other value, such as 0, means do not validate. For example, validateMode -1 with
    /// defaultRequired true gives true, while a parameter Limit of 0 gives false whatever
    /// defaultRequired holds.
    /// </summary>
    private bool ShouldValidate(int mode)
    {
        return mode == -1 ? defaultRequired : mode == 1;
    }

    public string GetOperationName()
    {
        return operationName;
    }

    /// <summary>
    /// Returns title only for the literal operation name MIRORELOperation with a non-empty title;
    /// every other operation uses its operation name. For example, operation orders titled Order
    /// list yields orders, while MIRORELOperation titled Order list yields Order list.
    /// </summary>
    private string GetTitle()
    {
        return (!Utilities2.IsEmpty(title) && operationName == "MIRORELOperation") ? title : operationName;
    }

    /// <summary>
    /// Reads one parameter kind from the feed tree into its list. The type string picks both the
    /// tree key prefix and the target list. Any type other than input, output or attr throws an
    /// internal error before anything is read.
    /// </summary>
    private void processInfoTree(FeedElement informationTree, string type)
    {
        ObjectStack2 cfields = null;

        string input_type = "info:input";

        if (type == "input")
        {
            input_type = "info:input";
            cfields = inputs;
        }
        else if (type == "output")
        {
            input_type = "info:output";
            cfields = outputs;
        }
        else if (type == "attr")
        {
            input_type = "info:attr";
            cfields = attributes;
        }
        else
        {
            throw new MIRORELException("internal_error", "Invalid Attr type specified in Info.");
        }

        // Get everything, and populate the relevant param.
        ArrayList names = informationTree.FindValues(input_type, false);
        // Every list below is parallel to names: the value at index i belongs to the i-th name. A
        // list that is shorter than names, or absent, leaves the matching field at its
        // CompileOptions default for the later entries. For example, three names with one
        // description give only the first entry a Prefix.
        ArrayList descriptions = informationTree.FindValues(input_type + "@description", false);
        ArrayList defaults = informationTree.FindValues(input_type + "@default", false);
        ArrayList nulldefaults = informationTree.FindValues(input_type + "@nulldefault", false);
        ArrayList values = informationTree.FindValues(input_type + "@value", false);
        ArrayList sources = informationTree.FindValues(input_type + "@source", false);
        ArrayList styles = informationTree.FindValues(input_type + "@style", false);
        ArrayList groups = informationTree.FindValues(input_type + "@group", false);
        ArrayList datatypes = informationTree.FindValues(input_type + "@datatype", false);
        ArrayList other = informationTree.FindValues(input_type + "@other", false);
        ArrayList alias = informationTree.FindValues(input_type + "@alias", false);
        ArrayList required = informationTree.FindValues(input_type + "@required", false);

        for (int i = 0; i < ((ObjectStack2)names).GetCount(); i++)
        {
            CompileOptions param = new CompileOptions();

            // The tree's name values become Separator. The rest of this class treats Separator as
            // the parameter name when matching, rendering and parsing endpoints.
            param.Separator = (string)((ObjectStack2)names).GetAt(i);

            if (descriptions is ObjectStack2 && ((ObjectStack2)descriptions).GetCount() > i)
            {
                param.Prefix = (string)((ObjectStack2)descriptions).GetAt(i);
            }

            if (defaults is ObjectStack2 && ((ObjectStack2)defaults).GetCount() > i)
            {
                param.Pattern = (string)((ObjectStack2)defaults).GetAt(i);
            }

            if (nulldefaults is ObjectStack2 && ((ObjectStack2)nulldefaults).GetCount() > i)
            {
                // Runs after the default so that nulldefault "true" can override it: the parameter
                // then ends with a null Pattern even when a default string was also given.
                // WriteInfoAttributes uses this to carry a null default through the tree. Any
                // other nulldefault value keeps the default just read. This comparison is
                // case-sensitive, unlike the one for required.
                param.Pattern = (string)((ObjectStack2)nulldefaults).GetAt(i) == "true" ? null : param.Pattern; // To set a NULL default value.
            }

            if (sources != null && ((ObjectStack2)sources).GetCount() > i)
            {
                param.Owner = (string)((ObjectStack2)sources).GetAt(i);
            }

            if (styles is ObjectStack2 && ((ObjectStack2)styles).GetCount() > i)
            {
                param.Schema = (string)((ObjectStack2)styles).GetAt(i);
            }

            if (groups != null && ((ObjectStack2)groups).GetCount() > i)
            {
                param.Suffix = (string)((ObjectStack2)groups).GetAt(i);
            }

            if (datatypes is ObjectStack2 && ((ObjectStack2)datatypes).GetCount() > i)
            {
                param.Filter = (string)((ObjectStack2)datatypes).GetAt(i);
            }

            if (other is ObjectStack2 && ((ObjectStack2)other).GetCount() > i)
            {
                param.Header = (string)((ObjectStack2)other).GetAt(i);
            }

            if (alias is ObjectStack2 && ((ObjectStack2)alias).GetCount() > i)
            {
                param.Footer = (string)((ObjectStack2)alias).GetAt(i);
            }

            if (required != null && ((ObjectStack2)required).GetCount() > i)
            {
                // Lowercased before comparing, so "True" as written by WriteInfoAttributes and
                // "true" both mark the entry as required. Any other text means optional.
                param.Verbose = ((string)((ObjectStack2)required).GetAt(i)).ToLower() == "true";
            }

            if (values != null && ((ObjectStack2)values).GetCount() > i)
            {
                string valueList = (string)((ObjectStack2)values).GetAt(i);
                // The comma-separated value list is split, and each piece is trimmed in place, so
                // " red, green ,blue" becomes red, green and blue. These become the allowed values
                // checked in BuildRequestItem and MapInputs.
                param.Options = Utilities2.SplitWords(valueList, ",");
                for (int j = 0; j < param.Options.GetCount(); j++)
                {
                    string valu = (string)param.Options.GetAt(j);
                    param.Options.PlaceItem(valu.Trim(), j);
                }
            }

            // Entries are appended in name order, which keeps each list in the order the tree
            // stored it.
            cfields.Add(param);
        }
    }

    /// <summary>
    /// Builds one two-cell spreadsheet row holding a parameter name and its value. Both strings are
    /// placed into the markup exactly as given.
    /// </summary>
    private TextBuilder BuildExcelRow(string name, string text)
    {
        TextBuilder onData = new TextBuilder();

        onData.Append("\n   <Row ss:AutoFitHeight='0'>");
        onData.Append("\n    <Cell><Data ss:Type='String'>" + name + "</Data></Cell>");
        onData.Append("\n    <Cell><Data ss:Type='String'>" + text + "</Data></Cell>");
        onData.Append("\n   </Row>");

        return onData;
    }

    /// <summary>
    /// Produces the plain-text usage page for the infocon format. It starts with a header of name,
    /// description and methods, followed by parameter sections built by DescribeParameter. Each
    /// section header appears only when the section has at least one entry.
    /// </summary>
    private string BuildUsageText()
    {
        string s = "";
        bool hasOptionalAttr = false;
        bool hasRequiredAttr = false;
        string requiredText = "";
        string optionalText = "";

        s = s + "\n\n Usage Info \n";
        s = s + "-------------\n\n";

        s = s + " " + FormatLabel("Name") + GetTitle() + "\n";
        s = s + " " + FormatLabel("Description") + description + "\n";
        s = s + " " + FormatLabel("Methods") + methods + "\n";

        if (attributes.GetCount() == 0)
        {
            // Inputs are split in one pass by Verbose into a required text and an optional text.
            // This lets the required section print before the optional one, whatever order the
            // inputs were declared in.
            for (int i = 0; i < inputs.GetCount(); i++)
            {
                CompileOptions param = (CompileOptions)inputs.GetAt(i);

                if (!param.Verbose)
                {
                    optionalText = optionalText + DescribeParameter(param);
                    hasOptionalAttr = true;
                }
                else
                {
                    hasRequiredAttr = true;
                    requiredText = requiredText + DescribeParameter(param);
                }
            }

            //
            // Required Input Parameters
            //
            if (hasRequiredAttr)
            {
                s = s + "\n Required Input Attributes ";
                s = s + "\n---------------------------\n\n";
                s = s + requiredText;
            }

            //
            // Optional Input Parameters
            //
            if (hasOptionalAttr)
            {
                s = s + "\n Optional Input Attributes ";
                s = s + "\n---------------------------\n\n";
                s = s + optionalText;
            }

            for (int i = 0; i < outputs.GetCount(); i++)
            {
                // The Output Attributes header is emitted just before the first output, so an
                // operation with no outputs gets no empty section.
                if (i == 0)
                {
                    s = s + "\n Output Attributes ";
                    s = s + "\n-------------------\n\n";
                }
                CompileOptions param = (CompileOptions)outputs.GetAt(i);

                s = s + DescribeParameter(param);
            }
        }
        else
        {
            // With data attributes present, only they are listed; inputs and outputs do not appear
            // in the usage text.
            for (int i = 0; i < attributes.GetCount(); i++)
            {
                if (i == 0)
                {
                    s = s + "\n Data Attributes ";
                    s = s + "\n-------------------\n\n";
                }
                CompileOptions param = (CompileOptions)attributes.GetAt(i);

                s = s + DescribeParameter(param);
            }
        }

        return s;
    }

    /// <summary>
    /// Builds a spreadsheet XML workbook whose query table posts the current request's values back
    /// to the service. Names and values are gathered as pairs, and the post string refers to them.
    /// One row is written per pair, and one query parameter per row points at that row's value
    /// cell.
    /// </summary>
    private string BuildExcelQuery(FeedElement item, string format)
    {
        // names and values grow together, one pair per future row, so index i of each always
        // describes the same parameter.
        ArrayList names = new ObjectStack2();
        ArrayList values = new ObjectStack2();
        int columns = outputs.GetCount();

        // The result range is as wide as the number of declared outputs; with none, ten columns
        // are used.
        if (columns == 0)
        {
            columns = 10;
        }

        // The query targets the app URL with the chosen format, such as @html, as its query
        // string.
        string queryUrl = Utilities2.GetAppUrl() + "?" + format;
        string postString = "";
        bool first = true;

        ObjectStack2 keys = item.FindMatchingItems("*");

        for (int i = 0; i < keys.GetCount(); i++)
        {
            string name = (string)keys.GetAt(i);

            // Keys starting with @ are skipped, so they get neither a row nor a post entry.
            if (name.StartsWith("@"))
            {
                continue;
            }

            ArrayList itemValues = item.FindValues(name, true);

            // A multi-valued key gets one row per value. Its post entry is numbered by the value's
            // position within that key, so two values for city yield references to city1 and
            // city2.
            for (int v = 0; v < ((ObjectStack2)itemValues).GetCount(); v++)
            {
                names.Add(name);
                values.Add((string)((ObjectStack2)itemValues).GetAt(v));

                if (!first)
                {
                    // The separator is the escaped ampersand because postString is placed inside
                    // the WebPostString element of the XML document; the quotes around names are
                    // escaped for the same reason.
                    postString = postString + "&amp;";
                }

                postString = postString + name + "=[&quot;" + name + (v + 1) + "&quot;,&quot;" + name + "&quot;]";
                first = false;
            }
        }

        // Inputs are then added for anything the item did not supply. An input is skipped when
        // ParseEndpoint rejects its name or flags it IsRequired or IsReadOnly, when it is optional
        // without a default, or when its name is already in names. A required input without a
        // default gets an empty value cell.
        for (int i = 0; i < inputs.GetCount(); i++)
        {
            CompileOptions param = (CompileOptions)inputs.GetAt(i);
            ParseState info = Utilities2.ParseEndpoint(param.Separator);

            if (info == null || info.IsRequired || info.IsReadOnly)
            {
                continue;
            }

            if (!param.Verbose && param.Pattern == null)
            {
                continue;
            }

            if (names.Contains(param.Separator))
            {
                continue;
            }

            names.Add(param.Separator);
            values.Add(param.Pattern == null ? "" : param.Pattern);

            if (!first)
            {
                postString = postString + "&amp;";
            }

            postString = postString + param.Separator + "=[&quot;" + param.Separator + "&quot;,&quot;" + param.Separator + "&quot;]";
            first = false;
        }

        // Row 1 is the header and rows 2 to names.Count + 1 hold parameters, so the result range
        // starts two empty rows below the last parameter. With three parameters, they fill rows 2
        // to 4 and the query result is anchored at row 7.
        int lastRow = names.Count + 4;

        TextBuilder sb = new TextBuilder();
        sb.Append("\n<?xml version='1.0'?>");
        sb.Append("\n<?mso-application progid='Excel.Sheet'?>");
        sb.Append("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'");
        sb.Append("\n xmlns:o='urn:schemas-microsoft-com:office:office'");
        sb.Append("\n xmlns:x='urn:schemas-microsoft-com:office:excel'");
        sb.Append("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");
        sb.Append("");
        sb.Append("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
        sb.Append("\n  <Author>Service Excel Generator</Author>");
        sb.Append("\n  <LastAuthor>Service Excel Generator</LastAuthor>");
        sb.Append("\n  <Created>" + Utilities2.GetIsoTimestamp() + "</Created>");
        sb.Append("\n  <Company>Example Vendor</Company>");
        sb.Append("\n  <Version>12.00</Version>");
        sb.Append("\n </DocumentProperties>");
        sb.Append("\n <Styles>");
        sb.Append("\n  <Style ss:ID='s82'>");
        sb.Append("\n   <Borders>");
        sb.Append("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
        sb.Append("\n   </Borders>");
        sb.Append("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
        sb.Append("\n  </Style>");
        sb.Append("\n  <Style ss:ID='s83'>");
        sb.Append("\n   <Borders>");
        sb.Append("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
        sb.Append("\n   </Borders>");
        sb.Append("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
        sb.Append("\n  </Style>");
        sb.Append("\n </Styles>");
        sb.Append("\n");
        // The sheet name comes from GetTitle. The named range and every parameter formula refer to
        // the sheet by that same name, so all of them must be built from the same value.
        sb.Append("\n <Worksheet ss:Name='" + GetTitle() + "'>");
        sb.Append("\n  <Names>");
        sb.Append("\n   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='=" + GetTitle() + "!R" + lastRow + "C1:R" + lastRow + "C" + columns + "'/>");
        sb.Append("\n  </Names>");
        sb.Append("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");

        for (int i = 0; i < names.Count; i++)
        {
            // The header row is written only before the first parameter. With no parameters the
            // table stays empty, but the query table below is still emitted, with an empty post
            // string.
            if (i == 0)
            {
                sb.Append("\n   <Row ss:AutoFitHeight='0'>");
                sb.Append("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
                sb.Append("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");
                // Twenty-five extra empty cells carry the s83 style, so its bottom border runs on
                // past the two text cells of the header.
                for (int c = 0; c < 25; c++)
                {
                    sb.Append("\n    <Cell ss:StyleID='s83'/>");
                }
                sb.Append("\n   </Row>");
            }

            // Rows are written in the same order as the pairs were collected; the formulas below
            // depend on that order.
            sb.Append(BuildExcelRow((string)names[i], (string)values[i]));
        }

        sb.Append("\n  </Table>");
        sb.Append("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
        sb.Append("\n   <RefreshOnFileOpen/>");
        sb.Append("\n   <Name>MelmeTro_Result_Range</Name>");
        sb.Append("\n   <AutoFormatFont/>");
        sb.Append("\n   <AutoFormatPattern/>");
        sb.Append("\n   <QuerySource>");
        sb.Append("\n    <QueryType>Web</QueryType>");
        sb.Append("\n    <EnableRedirections/>");
        sb.Append("\n    <RefreshedInXl9/>");
        sb.Append("\n    <URLString x:HRef='" + queryUrl + "'/>");
        sb.Append("\n    <WebPostString>" + postString + "</WebPostString>");
        sb.Append("\n    <HTMLTables>");
        sb.Append("\n     <Number>1</Number>");
        sb.Append("\n    </HTMLTables>");
        sb.Append("\n    <VersionLastEdit>3</VersionLastEdit>");
        sb.Append("\n    <VersionLastRefresh>3</VersionLastRefresh>");

        for (int i = 0; i < names.Count; i++)
        {
            string name = (string)names[i];
            sb.Append("\n    <Parameter>");
            // Each query parameter is named with the row's name plus its 1-based position in
            // names. Its formula reads column 2 of row i + 2, which is the value cell written for
            // that same pair above.
            sb.Append("\n     <Name>" + name + (i + 1) + "</Name>");
            sb.Append("\n     <SQLType>Character</SQLType>");
            sb.Append("\n     <ParameterType>Formula</ParameterType>");
            sb.Append("\n     <Formula>" + GetTitle() + "!R" + (i + 2) + "C2</Formula>");
            sb.Append("\n     <NonDefaultName/>");
            sb.Append("\n     <RefreshOnChange/>");
            sb.Append("\n    </Parameter>");
        }

        sb.Append("\n   </QuerySource>");
        sb.Append("\n  </QueryTable>");
        sb.Append("\n </Worksheet>");
        sb.Append("\n</Workbook>");

        return sb.ToString();
    }

    private string BuildPhonePage()
    {
        TextBuilder sb = new TextBuilder();

        // Only a null title falls back to GetTitle; an empty title stays empty in the page header.
        string pageTitle = title;

        if (pageTitle == null)
        {
            pageTitle = GetTitle();
        }

        sb.Append(MobileHtmlFormatter.RenderPageHeader(pageTitle));
        sb.Append("<div data-role=\"page\">\n  <div data-role=\"header\">\n");
        sb.Append("    <h1>").Append(pageTitle).Append("</h1>\n");
        sb.Append("  </div>\n");
        sb.Append("  <p>").Append(description).Append("</p>\n");

        TextBuilder required = new TextBuilder();
        TextBuilder optional = new TextBuilder();

        for (int i = 0; i < inputs.GetCount(); i++)
        {
            CompileOptions p = (CompileOptions)inputs.GetAt(i);
            ParseState info = Utilities2.ParseEndpoint(p.Separator);

            if (info != null && !info.IsRequired && !info.IsReadOnly)
            {
                // The field id uses the input's index in inputs, so ids keep their positions even
                // when earlier inputs were excluded. For example, the result may be id0 and id2
                // with no id1.
                string val = MobileHtmlFormatter.RenderFormField(p.Separator, "id" + i, p.Schema, p.Pattern, p.Prefix, p.Options);
                if (p.Verbose)
                {
                    required.Append(val);
                }
                else
                {
                    optional.Append(val);
                }
            }
        }

        // The form posts back to the same app URL, marked with @phone.
        sb.Append("  <form action=\"").Append(Utilities2.GetAppUrl() + "?@phone").Append("\" method=\"post\">\n");

        // Each section is written only when it received a field, so a form may show nothing but
        // the submit button.
        if (required.Length > 0)
        {
            sb.Append("    <h3>Required Parameters</h3>\n");
            sb.Append(required);
        }
        if (optional.Length > 0)
        {
            sb.Append("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
            sb.Append(optional);
            sb.Append("</div>\n");
        }

        sb.Append("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");
        sb.Append(MobileHtmlFormatter.RenderPageFooter());
        return sb.ToString();
    }

    /// <summary>
    /// Loads the description from info XML text by running XmlParser with this object as both
    /// handler arguments, so that ReadInfoElement fills the lists. An empty argument returns with
    /// nothing changed. The three parameter lists are reset first, but prefixes, namespaces and the
    /// scalar fields are not, so a second load adds its namespaces to the earlier ones. Any
    /// exception is caught and ignored, which leaves whatever was collected up to that point.
    /// </summary>
    public void LoadFromString(string def)
    {
        if (Utilities2.IsEmpty(def))
            return;

        inputs = new ObjectStack2();
        outputs = new ObjectStack2();
        attributes = new ObjectStack2();

        try
        {
            xer = new XmlParser(this, this);

            // The DOM flag is turned on before the text is handed over; ReadInfoElement later
            // reads the current element's entries from xer.rootNode.
            xer.SetBuildDomFlag(true);

            xer.WriteName(def);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Uses the same reset and sink setup as LoadFromString, but first tries the argument as a
    /// file. When a FileItem for it reports IsAccessible, ParseNumber is given the path and the
    /// method returns. If the file check throws or the file is not accessible, control falls
    /// through to the WriteName call that LoadFromString uses, with the path string as its
    /// argument.
    /// </summary>
    public void LoadFromSource(string filePath)
    {
        if (Utilities2.IsEmpty(filePath))
            return;

        inputs = new ObjectStack2();
        outputs = new ObjectStack2();
        attributes = new ObjectStack2();

        try
        {
            xer = new XmlParser(this, this);

            xer.SetBuildDomFlag(true);

            try
            {
                FileItem owner = new FileItem(filePath);

                if (owner.IsAccessible())
                {
                    xer.ParseNumber(filePath);
                    return;
                }
            }
            catch (Exception) { }

            // Reached only when the file branch did not return, including when creating the
            // FileItem threw.
            xer.WriteName(filePath);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Renders this description for the caller. Each special output.o value builds one document,
    /// encodes it with PemEncodingHelper.EncodeDefault and stores it in output.M. Any other value,
    /// including null, takes the default branch, which instead writes attributes onto the context's
    /// feed elements and notifies one row per item.
    /// </summary>
    public void WriteResponse(RequestContext myContext)
    {
        if (myContext.output.o != null && myContext.output.o == "infocon")
        {
            string usage = BuildUsageText();

            myContext.output.M = PemEncodingHelper.EncodeDefault(usage);
        }
        else if (myContext.output.o != null && myContext.output.o == "wsdl")
        {
            // The WSDL text is built by WsdlBuilder from this description together with the
            // current result item.
            string soapAdapter = new WsdlBuilder().BuildWsdl(this, myContext.PeekResultItem());

            myContext.output.M = PemEncodingHelper.EncodeDefault(soapAdapter);
        }
        else if (myContext.output.o != null && myContext.output.o == "googlegadgetinfo")
        {
            string document = BuildGadgetXml();

            // The content type is set only when the context has an item under the empty name.
            if (myContext.FindItem("") != null)
            {
                myContext.FindItem("").SetAttribute("Content-Type", "application/xml");
            }
            myContext.output.M = PemEncodingHelper.EncodeDefault(document);
        }
        else if (myContext.output.o != null && myContext.output.o == "iqy")
        {
            string format = "@html";

            // A context line ex_non_rss switches the query target from @html to @html-x.
            if (Utilities2.ContainsLine("ex_non_rss", myContext.output))
                format = "@html-x";

            string doc = BuildExcelQuery(myContext.PeekResultItem(), format);

            if (myContext.FindItem("") != null)
            {
                myContext.FindItem("").SetAttribute("Content-Type", "application/vnd.ms-excel");
                // The download file name is GetTitle followed by .xml.
                myContext.FindItem("").SetAttribute("Content-Disposition", "attachment; filename=" + GetTitle() + ".xml");
            }
            myContext.output.M = PemEncodingHelper.EncodeDefault(doc);
        }
        else if (myContext.output.o != null && myContext.output.o == "infoxml")
        {
            string s = BuildInfoXml();
            myContext.output.M = PemEncodingHelper.EncodeDefault(s);
        }
        else if (myContext.output.o != null && myContext.output.o == "info-j")
        {
            myContext.FindItem("").SetAttribute("Content-Type", "application/json;charset=utf-8");
            string s = BuildJson();
            myContext.output.M = PemEncodingHelper.EncodeDefault(s);
        }
        else if (myContext.output.o != null && myContext.output.o == "phoneinfo")
        {
            string s = BuildPhonePage();
            myContext.output.M = PemEncodingHelper.EncodeDefault(s);
        }
        else
        {
            string dname = "";
            string desc = "";

            // Provide default title/description but overwrite if they are not null.
            if (title != null && title != "")
            {
                dname = title;
            }
            else
            {
                dname = GetTitle();
            }
            if (description != null && description != "")
            {
                desc = description;
            }
            else
            {
                // With no stored description, a sentence naming GetTitle is generated in its
                // place.
                desc = "Usage information for the operation " + GetTitle() + ".";
            }

            // showUsage takes precedence over both the stored and the generated description; the
            // joined lines end with a trailing space.
            if (showUsage)
            {
                desc = "";
                for (int i = 0; i < Usage_Lines.Length; i++)
                {
                    desc = desc + Usage_Lines[i] + " ";
                }
            }

            // Operation-level values go onto the current item, while each detail row is written
            // into the single source element. That element is cleared with RemoveAttribute("*")
            // before each fill and handed to NotifyOperation after it, so rows must be completed
            // one at a time in this order.
            FeedElement tree = myContext.PeekItem();

            tree.SetAttribute("rss:title", dname);
            tree.SetAttribute("rss:description", desc);
            tree.SetAttribute("info:methods", methods);
            tree.SetAttribute("info:keywords", keywords);
            tree.SetAttribute("info:url", url);
            tree.SetAttribute("info:treatas", treatAs);
            tree.SetAttribute("info:properties", properties);
            tree.SetAttribute("info:connection", connection);
            tree.SetAttribute("info:restrictuser", restrictUser);
            tree.SetAttribute("info:restrictrole", restrictRole);

            FeedElement infoElement = myContext.PeekSource();

            // The info prefix is registered on the source element before any info: attribute is
            // set on it.
            infoElement.AddAttributeEntry("info", "http://www.melmetro.com/ns?BeldeVio/v2/info");

            // The summary row is emitted only in SummaryMode. Besides the operation fields, it
            // carries every otherAttributes entry as an other: attribute.
            if (outputMode == SummaryMode)
            {
                infoElement.SetAttribute("info:type", "summary");
                infoElement.SetAttribute("info:name", dname);
                infoElement.SetAttribute("info:title", dname);
                infoElement.SetAttribute("info:description", desc);
                infoElement.SetAttribute("info:methods", methods);
                infoElement.SetAttribute("info:keywords", keywords);
                infoElement.SetAttribute("info:url", url);
                infoElement.SetAttribute("info:treatas", treatAs);
                infoElement.SetAttribute("info:properties", properties);
                infoElement.SetAttribute("info:connection", connection);
                infoElement.SetAttribute("info:restrictuser", restrictUser);
                infoElement.SetAttribute("info:restrictrole", restrictRole);

                ArrayListEnumerator charref = otherAttributes.GetKeyList();

                while (charref.HasNext())
                {
                    string onKey = (string)charref.Next();

                    string value = (string)otherAttributes.Get(onKey);

                    infoElement.SetAttribute("other:" + onKey, value);
                }

                // The summary row is notified before the data loop clears the element for its own
                // rows.
                myContext.NotifyOperation(infoElement);
            }

            // Collects the names of emitted data attributes. The input loop below then skips an
            // input of the same name instead of writing a second row for it.
            ArrayList dataParams = new ObjectStack2();

            // Data attribute rows are written in every output mode whenever attributes is
            // non-empty.
            if (attributes.GetCount() != 0)
            {
                for (int i = 0; i < attributes.GetCount(); i++)
                {
                    infoElement.RemoveAttribute("*");

                    CompileOptions param = (CompileOptions)attributes.GetAt(i);

                    if (!Utilities2.PathsMatchInfo(param.Separator, nameFilter))
                    {
                        continue;
                    }

                    infoElement.SetAttribute("info:type", "data");
                    infoElement.SetAttribute("info:name", param.Separator);
                    dataParams.Add(param.Separator);
                    infoElement.SetAttribute("info:datatype", param.Filter);
                    infoElement.SetAttribute("info:description", param.Prefix);
                    // info:required is spelled true or false here, whereas the four flags after it
                    // are bool concatenations and come out as True or False.
                    infoElement.SetAttribute("info:required", @"" + (param.Verbose ? "true" : "false"));
                    infoElement.SetAttribute("info:iskey", "" + param.IncludeHidden);
                    infoElement.SetAttribute("info:isreadonly", "" + param.IsRecursive);
                    infoElement.SetAttribute("info:normalized", "" + param.IsEnabled);
                    infoElement.SetAttribute("info:isnullable", "" + param.IsActive);
                    infoElement.SetAttribute("info:properties", param.Alias);
                    infoElement.SetAttribute("info:columnsize", param.Template);
                    infoElement.SetAttribute("info:other", param.Header);
                    infoElement.SetAttribute("info:alias", param.Footer);
                    infoElement.SetAttribute("info:scale", param.Root);
                    infoElement.SetAttribute("info:references", param.Label);

                    if (param.Options != null && param.Options.GetCount() > 0)
                    {
                        infoElement.AssignAttributeValues("info:value", param.Options);
                    }

                    // A null Pattern is still written, as an explicit null string, so SetAttribute
                    // is called for info:default in both cases.
                    if (param.Pattern != null)
                    {
                        infoElement.SetAttribute("info:default", param.Pattern);
                    }
                    else
                    {
                        infoElement.SetAttribute("info:default", (string)null);
                    }

                    // Context holds the other-prefixed entries gathered by ReadInfoElement; each
                    // is copied as other: plus its key.
                    ArrayListEnumerator b = param.Context.GetKeyList();

                    while (b.HasNext())
                    {
                        string key = (string)b.Next();
                        string value = (string)param.Context.Get(key);
                        infoElement.SetAttribute("other:" + key, value);
                    }

                    myContext.NotifyOperation(infoElement);
                }
            }

            // Input rows appear in SummaryMode and InputMode. DetailMode has the same value as
            // InputMode, so it also reaches this branch.
            if (outputMode == SummaryMode || outputMode == InputMode)
            {
                for (int i = 0; i < inputs.GetCount(); i++)
                {
                    infoElement.RemoveAttribute("*");

                    CompileOptions param = (CompileOptions)inputs.GetAt(i);

                    if (!Utilities2.PathsMatchInfo(param.Separator, nameFilter) || dataParams.Contains(param.Separator))
                    {
                        continue;
                    }

                    infoElement.SetAttribute("info:type", "input");
                    infoElement.SetAttribute("info:name", param.Separator);
                    infoElement.SetAttribute("info:datatype", param.Filter);
                    infoElement.SetAttribute("info:description", param.Prefix);
                    infoElement.SetAttribute("info:required", @"" + (param.Verbose ? "true" : "false"));
                    // The group is concatenated with an empty string, so a null Suffix is passed
                    // as an empty string rather than null.
                    infoElement.SetAttribute("info:group", @"" + param.Suffix);
                    infoElement.SetAttribute("info:source", param.Owner);
                    infoElement.SetAttribute("info:style", param.Schema);
                    infoElement.SetAttribute("info:other", param.Header);
                    infoElement.SetAttribute("info:alias", param.Footer);

                    if (param.Options != null && param.Options.GetCount() > 0)
                    {
                        infoElement.AssignAttributeValues("info:value", param.Options);
                    }

                    if (param.Pattern != null)
                    {
                        infoElement.SetAttribute("info:default", param.Pattern);
                    }
                    else
                    {
                        infoElement.SetAttribute("info:default", (string)null);
                    }

                    ArrayListEnumerator b = param.Context.GetKeyList();

                    while (b.HasNext())
                    {
                        string key = (string)b.Next();
                        string value = (string)param.Context.Get(key);
                        infoElement.SetAttribute("other:" + key, value);
                    }

                    myContext.NotifyOperation(infoElement);
                }
            }

            // Namespace and output rows exist only in the input/output layout, so both are skipped
            // when data attributes are defined.
            if (attributes.GetCount() == 0)
            {
                if (outputMode == SummaryMode || outputMode == NamespaceMode)
                {
                    for (int i = 0; i < prefixes.GetCount(); i++)
                    {
                        infoElement.RemoveAttribute("*");

                        string prefix = (string)prefixes.GetAt(i);
                        // Reads namespaces at the same index as prefixes. ReadInfoElement pushes
                        // the two together, so their counts match.
                        string namespaceURI = (string)namespaces.GetAt(i);

                        infoElement.SetAttribute("info:prefix", prefix);
                        infoElement.SetAttribute("info:namespace", namespaceURI);
                        infoElement.SetAttribute("info:type", "namespace");
                        myContext.NotifyOperation(infoElement);
                    }
                }

                if (outputMode == SummaryMode || outputMode == OutputMode)
                {
                    for (int i = 0; i < outputs.GetCount(); i++)
                    {
                        int index = 0;
                        infoElement.RemoveAttribute("*");

                        CompileOptions param = (CompileOptions)outputs.GetAt(i);

                        if (!Utilities2.PathsMatchInfo(param.Separator, nameFilter))
                        {
                            continue;
                        }

                        // Splits the output name at its first colon into a prefix and a local
                        // name; for example, geo:lat gives prefix geo and name lat. A name without
                        // a colon borrows the first declared prefix, if there is one. The name is
                        // then reassembled as prefix:local, or left bare when no prefix applies.
                        string prefix = "";
                        string output_type = param.Separator;
                        if ((index = output_type.IndexOf(':')) != -1)
                        {
                            prefix = ByteConverter.Substring(output_type, 0, index);
                            output_type = ByteConverter.SubstringFrom(output_type, index + 1);
                        }
                        else
                        {
                            if (prefixes.GetCount() > 0)
                                prefix = (string)prefixes.GetAt(0);
                        }

                        infoElement.SetAttribute("info:type", "output");
                        infoElement.SetAttribute("info:name", (prefix.Length == 0 ? "" : prefix + ":") + output_type);
                        infoElement.SetAttribute("info:datatype", param.Filter);
                        infoElement.SetAttribute("info:description", param.Prefix);
                        infoElement.SetAttribute("info:columnsize", param.Template);
                        infoElement.SetAttribute("info:other", param.Header);
                        infoElement.SetAttribute("info:alias", param.Footer);

                        // For a non-empty prefix, the matching declared namespace is looked up.
                        // The loop leaves index equal to the prefix count only when no prefix
                        // matched, and then a fixed anonymous namespace URI is written instead. An
                        // empty prefix gets no info:ns at all.
                        if (!Utilities2.IsEmpty(prefix))
                        {
                            for (index = 0; index < prefixes.GetCount(); index++)
                            {
                                if (prefix == (string)prefixes.GetAt(index))
                                {
                                    infoElement.SetAttribute("info:ns", (string)namespaces.GetAt(index));
                                    break;
                                }
                            }

                            if (index == prefixes.GetCount())
                                infoElement.SetAttribute("info:ns", "http://www.melmetro.com/ns?BeldeVio/v2/anonymous/");
                        }

                        ArrayListEnumerator b = param.Context.GetKeyList();

                        while (b.HasNext())
                        {
                            string key = (string)b.Next();
                            string value = (string)param.Context.Get(key);
                            infoElement.SetAttribute("other:" + key, value);
                        }

                        myContext.NotifyOperation(infoElement);
                    }
                }
            }
        }
    }

    private string BuildGadgetXml()
    {
        string height = "600";
        string width = "800";

        string developer = "Service Gadget Generator";

        string email = "info@vendor.example";

        string scrolling = "true";

        string icon = "http://vendor.example/favicon.ico";

        string titleUrl = "http://www.vendor.example";

        string gadget = "";

        string link = Utilities2.GetAppUrl();

        link = link + "?@igoogle";

        gadget = gadget + "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
        gadget = gadget + "\n\t<Module>";

        gadget = gadget + "\n\t\t<ModulePrefs title=\"" + title + "\"";
        gadget = gadget + "\n\t\t\t title_url=\"" + titleUrl + "\"";
        gadget = gadget + "\n\t\t\t height=\"" + height + "\"";
        gadget = gadget + "\n\t\t\t width=\"" + width + "\"";
        gadget = gadget + "\n\t\t\t author=\"" + developer + "\"";
        gadget = gadget + "\n\t\t\t author_email=\"" + email + "\"";
        gadget = gadget + "\n\t\t\t scrolling=\"" + scrolling + "\">";
        gadget = gadget + "\n\t\t\t<Icon>" + icon + "</Icon>";
        gadget = gadget + "\n\t\t</ModulePrefs>";

        for (int i = 0; i < inputs.GetCount(); i++)
        {
            CompileOptions param = (CompileOptions)inputs.GetAt(i);

            // Despite its name, values holds the datatype word written into the UserPref; it
            // switches to enum below.
            string values = "string";

            string required = "false";

            string enums = "";

            if (param.Verbose)
            {
                required = "true";
            }

            if (param.Options != null && param.Options.GetCount() > 0)
            {
                for (int i_attr = 0; i_attr < param.Options.GetCount(); i_attr++)
                {
                    // Each allowed value becomes an EnumValue child, collected first so the
                    // element can be closed correctly afterwards.
                    enums = enums + "\n\t\t\t<EnumValue value=\"" + param.Options.GetAt(i_attr) + "\"/>";
                }

                values = "enum";
            }

            gadget = gadget + "\n\t\t<UserPref name=\"" + param.Separator + "\" display_name=\"" + param.Prefix + "\"";

            gadget = gadget + " datatype=\"" + values + "\"";
            // A null Pattern concatenates as an empty string, which gives default_value="".
            gadget = gadget + " default_value=\"" + param.Pattern + "\"";
            // The closing quote of required is written by the branch below. It becomes "> followed
            // by the EnumValue children and a closing UserPref tag, or "/> for an empty element.
            gadget = gadget + " required=\"" + required;

            if (enums.Length > 0)
            {
                gadget = gadget + "\">" + enums + "\n\t\t</UserPref>";
            }
            else
            {
                gadget = gadget + "\"/>";
            }
        }

        // The content element reuses the same width and height as the module preferences and
        // points at the app URL with @igoogle.
        gadget = gadget + "\n\t\t<Content preferred_width=\"" + width + "\" preferred_height=\"" + height + "\" type=\"url\" href=\""
            + link + "\"/>";
        gadget = gadget + "\n\t</Module>";

        return gadget;
    }

    /// <summary>
    /// The other IItemSink callbacks are empty; this sink does its work only in ReadInfoElement.
    /// </summary>
    public void OnStartElement(string name)
    {
    }

    public void OnEndElement(string name)
    {
    }

    /// <summary>
    /// Called by the parser for each element. It reads the element's key/value entries from
    /// xer.rootNode.conditions and acts on the local names info, input, attr, ns and output,
    /// ignoring any other name. Keys are lowercased, and most are matched by prefix with
    /// StartsWith, so desc and description both set a description. Because of that, the else-if
    /// order decides which test wins when several prefixes fit one key.
    /// </summary>
    public void ReadInfoElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
    {
        PathNode2 node = xer.rootNode;

        if (localName == "info")
        {
            for (int i = 0; i < node.conditions.GetCount(); i++)
            {
                SettingEntry entry = (SettingEntry)node.conditions.GetAt(i);
                string key = entry.GetKey().ToLower();
                string value = entry.GetValue();

                // In the info branch the other-prefix test comes last and compares the result of
                // GetOperatingSystemMajor without lowercasing it. An entry therefore reaches
                // otherAttributes only when its key matched none of the named tests before it.
                if (key.StartsWith("desc"))
                {
                    description = value;
                }
                else if (key.StartsWith("url"))
                {
                    url = value;
                }
                else if (key.StartsWith("title"))
                {
                    title = value;
                }
                else if (key.StartsWith("style"))
                {
                    style = value;
                }
                else if (key == "link")
                {
                    link = value;
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "strict"))
                {
                    // strict, treatas, keywords, validate and the later whole names are compared
                    // with EqualsOrdinalIgnoreCase. Only the entire key matches them, unlike the
                    // StartsWith tests above.
                    isStrict = value.ToLower() == "true";
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "treatas"))
                {
                    treatAs = value;
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "keywords"))
                {
                    keywords = value;
                }
                else if (key.StartsWith("prop"))
                {
                    properties = value;
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "validate"))
                {
                    // Any validate text other than true in some casing, including an empty one,
                    // turns validation off with 0. Only an absent entry leaves -1, which defers to
                    // defaultRequired.
                    validateMode = value.ToLower() == "true" ? 1 : 0;
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "compileoptions"))
                {
                    // The whole compileoptions string is parsed into st_CompileOptions, replacing
                    // any table from an earlier info element.
                    st_CompileOptions = ParseCompileOptions(value);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "connection"))
                {
                    connection = value;
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "restrictuser"))
                {
                    restrictUser = value;
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "restrictrole"))
                {
                    restrictRole = value;
                }
                else if (entry.GetOperatingSystemMajor() == "other")
                {
                    otherAttributes.Put(key, value);
                }
            }
        }
        else if (localName == "input")
        {
            // Each input element yields one new descriptor, filled from its entries and pushed
            // onto inputs once all of them are read. Entries whose prefix is other go into Context
            // first, whatever their key, so they never set a named field.
            CompileOptions param = new CompileOptions();

            for (int i = 0; i < node.conditions.GetCount(); i++)
            {
                SettingEntry entry = (SettingEntry)node.conditions.GetAt(i);
                string key = entry.GetKey().ToLower();
                string value = entry.GetValue();
                // The prefix from GetOperatingSystemMajor is lowercased here, so Other and OTHER
                // both route to Context.
                string prefix = entry.GetOperatingSystemMajor().ToLower();

                if (prefix == "other")
                {
                    param.Context.Put(key, value);
                }
                else if (key.StartsWith("desc"))
                {
                    param.Prefix = value;
                }
                else if (key.StartsWith("nam"))
                {
                    // Any key beginning with nam, such as name, sets the parameter name.
                    param.Separator = value;
                }
                else if (key.StartsWith("req"))
                {
                    // Required is true only for true in any casing; the same rule applies to key
                    // below.
                    param.Verbose = value.ToLower() == "true";
                }
                else if (key.StartsWith("def"))
                {
                    param.Pattern = value;
                }
                else if (key.StartsWith("type"))
                {
                    param.Filter = value;
                }
                else if (key.StartsWith("value"))
                {
                    // Allowed values are split on commas and trimmed, exactly as processInfoTree
                    // does for the tree form.
                    param.Options = Utilities2.SplitWords(value, ",");
                    for (int j = 0; j < param.Options.GetCount(); j++)
                    {
                        string valu = (string)param.Options.GetAt(j);
                        param.Options.PlaceItem(valu.Trim(), j);
                    }
                }
                else if (key.StartsWith("style"))
                {
                    param.Schema = value;
                }
                else if (key == "source" || key == "src")
                {
                    // Only the exact keys source and src reach this test. The source is kept only
                    // as the Source of a ParseEndpoint result that is neither IsRequired nor
                    // IsReadOnly; any other source value ends as a null Owner.
                    param.Owner = value;
                    ParseState info = Utilities2.ParseEndpoint(param.Owner);
                    if (info != null && !info.IsRequired && !info.IsReadOnly)
                    {
                        param.Owner = info.Source;
                    }
                    else
                    {
                        param.Owner = null;
                    }
                }
                else if (key == "group")
                {
                    param.Suffix = value;
                }
                else if (key.StartsWith("key"))
                {
                    param.IncludeHidden = value.ToLower() == "true";
                }
                else if (key.StartsWith("prop"))
                {
                    param.Alias = value;
                }
                else if (key.StartsWith("other"))
                {
                    param.Header = value;
                }
                else if (key.StartsWith("alias"))
                {
                    param.Footer = value;
                }
                else if (key.StartsWith("validate"))
                {
                    // A validate entry on a parameter sets Limit to 1 for true and 0 otherwise.
                    // ShouldValidate later combines it with the operation-wide validateMode.
                    param.Limit = value.ToLower() == "true" ? 1 : 0;
                }
            }

            inputs.Push(param);
        }
        else if (localName == "attr")
        {
            // Data attribute elements follow the same scheme as inputs, with extra keys. Here
            // style is tested before req, and key, readonly, normalized and isnullable set their
            // boolean flags only for true in any casing.
            CompileOptions param = new CompileOptions();

            for (int i = 0; i < node.conditions.GetCount(); i++)
            {
                SettingEntry entry = (SettingEntry)node.conditions.GetAt(i);
                string key = entry.GetKey().ToLower();
                string prefix = entry.GetOperatingSystemMajor().ToLower();
                string value = entry.GetValue();

                if (prefix == "other")
                {
                    param.Context.Put(key, value);
                }
                else if (key.StartsWith("desc"))
                {
                    param.Prefix = value;
                }
                else if (key.StartsWith("nam"))
                {
                    param.Separator = value;
                }
                else if (key.StartsWith("style"))
                {
                    param.Schema = value;
                }
                else if (key.StartsWith("req"))
                {
                    param.Verbose = value.ToLower() == "true";
                }
                else if (key.StartsWith("def"))
                {
                    param.Pattern = value;
                }
                else if (key.StartsWith("type"))
                {
                    param.Filter = value;
                }
                else if (key.StartsWith("value"))
                {
                    param.Options = Utilities2.SplitWords(value, ",");
                    for (int j = 0; j < param.Options.GetCount(); j++)
                    {
                        string valu = (string)param.Options.GetAt(j);
                        param.Options.PlaceItem(valu.Trim(), j);
                    }
                }
                else if (key.StartsWith("key"))
                {
                    param.IncludeHidden = value.ToLower() == "true";
                }
                else if (key.StartsWith("readonly"))
                {
                    param.IsRecursive = value.ToLower() == "true";
                }
                else if (key.StartsWith("normalized"))
                {
                    param.IsEnabled = value.ToLower() == "true";
                }
                else if (key.StartsWith("isnullable"))
                {
                    param.IsActive = value.ToLower() == "true";
                }
                else if (key.StartsWith("prop"))
                {
                    param.Alias = value;
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "columnsize"))
                {
                    param.Template = value;
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "decimaldigits") || ByteConverter.EqualsOrdinalIgnoreCase(key, "numericscale") || ByteConverter.EqualsOrdinalIgnoreCase(key, "scale"))
                {
                    param.Root = value;
                }
                else if (key.StartsWith("other"))
                {
                    param.Header = value;
                }
                else if (key.StartsWith("alias"))
                {
                    param.Footer = value;
                }
                else if (key.StartsWith("reference"))
                {
                    param.Label = value;
                }
                else if (key.StartsWith("validate"))
                {
                    param.Limit = value.ToLower() == "true" ? 1 : 0;
                }
            }

            attributes.Push(param);
        }
        else if (localName == "ns")
        {
            // A namespace element is kept only when it supplies a prefix. The prefix and URI are
            // pushed together, so the two lists keep equal length, and a URI without a prefix is
            // dropped. BuildDeclaration is called with whatever values were read, including nulls.
            XmlNamespaceDeclaration decl = new XmlNamespaceDeclaration();

            for (int i = 0; i < node.conditions.GetCount(); i++)
            {
                SettingEntry entry = (SettingEntry)node.conditions.GetAt(i);
                string key = entry.GetKey().ToLower();
                string value = entry.GetValue();

                if (key.StartsWith("pref"))
                {
                    decl.Prefix = value;
                }
                else if (key.StartsWith("name"))
                {
                    decl.NamespaceUri = value;
                }
            }

            decl.BuildDeclaration(decl.Prefix, decl.NamespaceUri);

            if (decl.Prefix != null)
            {
                prefixes.Push(decl.Prefix);
                namespaces.Push(decl.NamespaceUri);
            }
        }
        else if (localName.Equals("output"))
        {
            // Output elements use exact matches for name and group, unlike input and attr, where
            // any key starting with nam sets the name. A key such as names is therefore ignored
            // here.
            CompileOptions param = new CompileOptions();

            for (int i = 0; i < node.conditions.GetCount(); i++)
            {
                SettingEntry entry = (SettingEntry)node.conditions.GetAt(i);
                string key = entry.GetKey().ToLower();
                string prefix = entry.GetOperatingSystemMajor().ToLower();
                string value = entry.GetValue();

                if (prefix.Equals("other"))
                {
                    param.Context.Put(key, value);
                }
                else if (key.StartsWith("desc"))
                {
                    param.Prefix = value;
                }
                else if (key.Equals("name"))
                {
                    param.Separator = value;
                }
                else if (key.StartsWith("type"))
                {
                    param.Filter = value;
                }
                else if (key.Equals("group"))
                {
                    param.Suffix = value;
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(key, "columnsize"))
                {
                    param.Template = value;
                }
                else if (key.StartsWith("other"))
                {
                    param.Header = value;
                }
                else if (key.StartsWith("alias"))
                {
                    param.Footer = value;
                }
            }

            outputs.Push(param);
        }
    }

    public void OnText(string text)
    {
    }

    public void OnIndexedValue(int index, string value)
    {
    }

    public void OnArrayValue(string name, string[] values)
    {
    }

    public void OnComment(string text)
    {
    }

    public void OnProcessingInstruction(string text)
    {
    }

    public void OnDocType(string text)
    {
    }

    public void OnNamespaceDeclaration(string prefix, string uri)
    {
    }

    public void OnStartAttribute(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
    {
    }

    public void OnEndAttribute(string localName, string qualifiedName)
    {
    }

    /// <summary>
    /// Formats one parameter for the usage text: the name padded by FormatLabel, then its
    /// description. Under a blank label of the same width follow an allowed-values line when
    /// options exist and a default line when Pattern is not null. For name color with options red
    /// and blue, the second line reads Allowed Values : red, blue.
    /// </summary>
    private string DescribeParameter(CompileOptions param)
    {
        string s = "";

        s = s + " " + FormatLabel(param.Separator) + param.Prefix + "\n";

        if (param.Options != null && param.Options.GetCount() > 0)
        {
            s = s + " " + FormatLabel("") + " Allowed Values : ";
            for (int i = 0; i < param.Options.GetCount(); i++)
            {
                if (i != 0)
                {
                    s = s + ", ";
                }
                s = s + (string)param.Options.GetAt(i);
            }
            s = s + "\n";
        }

        if (param.Pattern != null)
        {
            s = s + " " + FormatLabel("") + " Default : " + param.Pattern + "\n";
        }

        return s;
    }

    /// <summary>
    /// Left-aligns the label in a 20-character field and appends " : ". string.Format pads but
    /// never truncates, so a longer name pushes its text to the right. For example, Name becomes
    /// Name plus 16 spaces and the separator.
    /// </summary>
    private string FormatLabel(string label)
    {
        return string.Format("{0,-20}", label) + " : ";
    }

    public string GetCurrentPrefix()
    {
        return currentPrefix;
    }

    public string GetDescription()
    {
        return description;
    }

    public ObjectStack2 GetInputs()
    {
        return inputs;
    }

    public ObjectStack2 GetNamespaces()
    {
        return namespaces;
    }

    public ObjectStack2 GetOutputs()
    {
        return outputs;
    }

    public ObjectStack2 GetPrefixes()
    {
        return prefixes;
    }

    /// <summary>
    /// Concatenates the Owner of every input, each preceded by a space, so a non-empty result
    /// starts with a space. Inputs whose Owner is the empty string add nothing.
    /// </summary>
    public string JoinInputNames()
    {
        string s = "";

        for (int i = 0; i < inputs.GetCount(); i++)
        {
            string source = ((CompileOptions)GetInputs().ReadAt(i)).Owner;

            if (source != "")
            {
                s = s + " " + source;
            }
        }

        return s;
    }

    /// <summary>
    /// Builds the parameter item for a data request. Posted data is looked up first and mapped into
    /// the _postdata item. Every data attribute is then resolved, checked against its allowed
    /// values and the validation rule, and written into a new result item. MapInputs adds the
    /// inputs to the same item, and finally the current item gets the operation name, title,
    /// description and a link.
    /// </summary>
    public FeedElement BuildRequestItem(FeedElement object_schema, RequestContext myContext)
    {
        FeedElement tables = myContext.PeekItem();
        FeedElement postdata = myContext.GetOrAddItem("_postdata");
        // The _postdata item is fetched or created and flagged before any mapping writes into it.
        postdata.SetFlag(true);

        FeedElement schema_tables = new FeedElement("pathinfo_item");

        // Path arguments from odata:path are parsed into a scratch item. When ParseFunctionArgs
        // reports true, FormatAsEntry is appended to the output lines.
        if (Utilities2.ParseFunctionArgs(tables.ResolveValue("odata:path", false), schema_tables))
        {
            Utilities2.AppendLine("FormatAsEntry", myContext.output);
        }

        bool alt_txt = false;
        // Posted data is taken from the first of odata:postdata, atom:postdata and json:postdata
        // that exists. alt_txt is true only when the JSON key supplied it, and MapPostData
        // receives that flag.
        string value = tables.ResolveValue("odata:postdata", false);

        if (value == null)
        {
            value = tables.ResolveValue("atom:postdata", false);
        }

        if (value == null)
        {
            value = tables.ResolveValue("json:postdata", false);
            alt_txt = value != null;
        }

        if (value != null)
        {
            Utilities2.MapPostData(myContext, postdata, value, alt_txt);
            Utilities2.ApplyServerSetting(postdata);
            Utilities2.AppendLine("FormatAsEntry", myContext.output);
        }

        FeedElement attr_list_parameter = new FeedElement("info_item");

        ArrayList resource_path = new ObjectStack2();

        for (int i = 0; i < attributes.GetCount(); i++)
        {
            CompileOptions param = (CompileOptions)attributes.GetAt(i);
            // Spaces are removed from the attribute name before ParseEndpoint. A name it cannot
            // parse stops the whole request with an info_check error.
            ParseState alias = Utilities2.ParseEndpoint(param.Separator.Replace(" ", ""));

            if (alias == null)
            {
                throw new MIRORELException("mirorel:info_check",
                                "Info could not be processed. An invalid attribute name '"
                                    + param.Separator + "' was used.");
            }

            // Key attributes are collected by their Source so that a single key can later take a
            // default value from the path.
            if (param.IncludeHidden)
            {
                resource_path.Add(alias.Source);
            }

            if (!alias.IsRequired && !alias.IsReadOnly)
            {
                // For a plain attribute, the value is searched in this order: posted data under
                // the alias, or under the name when no alias is set; then posted data under the
                // endpoint's Source and Label; then the request schema under Source and Label. The
                // first non-null value wins.
                value = postdata.ResolveValue(Utilities2.IsEmpty(param.Footer) ? param.Separator : param.Footer, false);

                if (value == null)
                {
                    value = postdata.ResolveValue(alias.Source, false);
                }

                if (value == null)
                {
                    value = postdata.ResolveValue(alias.Label, false);
                }

                // A path argument for this Source is copied into the current item as odatapath:
                // plus the Source.
                if (schema_tables.GetValue(alias.Source) != null)
                {
                    tables.SetAttributeValue("odatapath:" + alias.Source, schema_tables.GetValue(alias.Source));
                }

                // Check # of values expected.
                int count = object_schema.CountAttributeValues(alias.Source, true);

                // The single-value check counts the request schema's values for the Source and
                // runs before any fallback. Two values there therefore fail the request even when
                // posted data already supplied one.
                if (count > 1)
                {
                    throw new MIRORELException("mirorel:info_check",
                            "The data table " + GetTitle() + " expects a single value for the attribute '"
                                + param.Separator + "'. More than one value was provided.");
                }

                if (value == null)
                {
                    // Request schema values are used only after every posted-data lookup came back
                    // null.
                    value = object_schema.GetValue(alias.Source);
                }

                if (value == null)
                {
                    value = object_schema.GetValue(alias.Label);
                }

                if (value != null)
                {
                    // The allowed-values loop builds the list for the error message while it
                    // searches, and stops at the first exact, case-sensitive match. Reaching the
                    // end means no match. With options a, b, c, the value b breaks at index 1 and
                    // passes, while d runs to index 3 and fails with the message listing a, b, c.
                    if (param.Options != null && param.Options.GetCount() > 0)
                    {
                        int i_attr = 0;
                        string valid_params = "";

                        for (i_attr = 0; i_attr < param.Options.GetCount(); i_attr++)
                        {
                            if (i_attr != 0)
                            {
                                valid_params = valid_params + ", ";
                            }

                            valid_params = valid_params + (string)param.Options.GetAt(i_attr);

                            if (value == (string)param.Options.GetAt(i_attr))
                            {
                                break;
                            }
                        }

                        if (i_attr == param.Options.GetCount())
                        {
                            throw new MIRORELException("mirorel:info_check", "The data table " + GetTitle() + " expects one of the following as a value for the attribute '"
                                                + param.Separator
                                                + "'. The eligible values are: " + valid_params);
                        }
                    }

                    // Content validation runs when either the operation-wide validateMode or the
                    // attribute's own Limit asks for it through ShouldValidate.
                    if (ShouldValidate(validateMode) || ShouldValidate(param.Limit))
                    {
                        if (!validate_param_string(value))
                        {
                            throw ErrorFactory.Y("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { param.Separator, GetTitle() });
                        }
                    }
                }

                // The value is passed to SetAttributeValue even when every lookup returned null.
                attr_list_parameter.SetAttributeValue(alias.Source, value);
            }
            else if (alias.IsRequired)
            {
                // For an IsRequired endpoint, every value under the Label is taken from the
                // request schema. Each value is checked like a single value, and the whole list is
                // then copied under the Label.
                ArrayList all_values = object_schema.FindValues(alias.Label, true);

                if (all_values != null)
                {
                    for (int i_v = 0; i_v < ((ObjectStack2)all_values).GetCount(); i_v++)
                    {
                        value = (string)((ObjectStack2)all_values).ReadAt(i_v);
                        if (param.Options != null && param.Options.GetCount() > 0)
                        {
                            int it_i = 0;
                            string valid_ps = "";

                            for (it_i = 0; it_i < param.Options.GetCount(); it_i++)
                            {
                                if (it_i != 0)
                                {
                                    valid_ps = valid_ps + ", ";
                                }
                                valid_ps = valid_ps + (string)param.Options.GetAt(it_i);

                                if (value == (string)param.Options.GetAt(it_i))
                                {
                                    break;
                                }
                            }

                            if (it_i == param.Options.GetCount())
                            {
                                throw new MIRORELException("mirorel:info_check", "The operation " + GetTitle() + " expects one of the following as a value for the attribute '"
                                                    + param.Separator
                                                    + "'. The eligible values are: " + valid_ps);
                            }
                        }

                        if (ShouldValidate(validateMode) || ShouldValidate(param.Limit))
                        {
                            if (!validate_param_string(value))
                            {
                                throw ErrorFactory.Y("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { param.Separator, GetTitle() });
                            }
                        }
                    }
                }
                attr_list_parameter.AssignAttributeValues(alias.Label, (ObjectStack2)all_values);
            }
            else
            {
                // An endpoint that is IsReadOnly without being IsRequired ends here and is
                // rejected as an invalid attribute name.
                throw new MIRORELException("mirorel:info_check",
                    "Info could not be processed. An invalid attribute name '" + param.Separator + "' was used.");
            }
        }

        // When there is exactly one key attribute, it received no value, and the path supplied a
        // _defaultVALUE, that default is written into the current item as the key's odatapath:
        // entry.
        if (resource_path.Count == 1 && attr_list_parameter.GetValue((string)((ObjectStack2)resource_path).GetAt(0)) == null && schema_tables.ResolveValue("_defaultVALUE", false) != null)
        {
            tables.SetAttributeValue("odatapath:" + ((ObjectStack2)resource_path).GetAt(0), schema_tables.ResolveValue("_defaultVALUE", false));
        }

        // Inputs are mapped into the same result with no profile, so the profile lookup in
        // MapInputs is skipped here.
        MapInputs(myContext, attr_list_parameter, object_schema, null);

        tables.SetAttributeValue("_opname", GetTitle());

        // A non-empty title is preferred for rss:title; otherwise GetTitle supplies it.
        if (title.Length > 0)
        {
            tables.SetAttribute("rss:title", title);
        }
        else
        {
            tables.SetAttribute("rss:title", GetTitle());
        }

        tables.SetAttribute("rss:description", description);

        // A link is added only when the item has none yet: the link read from the info element, or
        // else the app URL with @html.
        if (tables.CountValues("rss:link") == 0)
        {
            if (link.Length > 0)
            {
                tables.SetAttribute("rss:link", link);
            }
            else
            {
                string linkel = Utilities2.GetAppUrl() + "?@html";
                if (linkel.Length > 0)
                {
                    tables.SetAttribute("rss:link", linkel);
                }
            }
        }

        return attr_list_parameter;
    }

    // Filling data from the parameter.
    private void MapInputs(RequestContext myContext, FeedElement parameters, FeedElement tableSchema, string profile)
    {
        // Each input is resolved according to the kind of its parsed endpoint. A plain input takes
        // the single value under its Label in tableSchema, else a profile value for its Owner,
        // else its default, and a required one with none of these fails. For example, an input
        // with default Paris gives Paris when absent, Rome when the request carries Rome, and an
        // error when it carries two values. IsRequired endpoints copy all values, and the
        // remaining kind copies every item matching the name pattern.
        for (int i = 0; i < inputs.GetCount(); i++)
        {
            CompileOptions param = (CompileOptions)inputs.GetAt(i);
            // Spaces are stripped before the name is parsed, and a name that cannot be parsed
            // throws.
            ParseState alias = Utilities2.ParseEndpoint(param.Separator.Replace(" ", ""));

            if (alias == null)
            {
                throw ErrorFactory.Y("mirorel:info_check", "The inputs could not be processed. An invalid attribute name '{0}' was used.", new object[] { param.Separator });
            }

            if (!alias.IsRequired && !alias.IsReadOnly)
            {
                bool bSet = false;
                string value = null;

                int count = tableSchema.CountAttributeValues(alias.Label, true);

                // Values are counted before any is read: exactly one is used, more than one
                // throws, and zero falls through to the profile and default fallbacks.
                if (count == 1)
                {
                    bSet = true;
                    // The value read here is checked the same way as in BuildRequestItem: allowed
                    // options first, then content validation.
                    value = tableSchema.GetValue(alias.Label);

                    if (param.Options != null && param.Options.GetCount() > 0)
                    {
                        int i_attr = 0;
                        string valid_params = "";

                        for (i_attr = 0; i_attr < param.Options.GetCount(); i_attr++)
                        {
                            if (i_attr != 0)
                            {
                                valid_params = valid_params + ", ";
                            }
                            valid_params = valid_params + (string)param.Options.GetAt(i_attr);

                            if (value == (string)param.Options.GetAt(i_attr))
                            {
                                break;
                            }
                        }

                        if (i_attr == param.Options.GetCount())
                        {
                            throw ErrorFactory.Y("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", new object[] { GetTitle(), param.Separator, valid_params });
                        }
                    }

                    if (ShouldValidate(validateMode) || ShouldValidate(param.Limit))
                    {
                        if (!validate_param_string(value))
                        {
                            throw ErrorFactory.Y("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { param.Separator, GetTitle() });
                        }
                    }
                }
                else if (count > 1)
                {
                    throw ErrorFactory.Y("mirorel:info_check", "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", new object[] { GetTitle(), param.Separator });
                }

                // The profile is consulted only when no value was taken, the input declares an
                // Owner, and a profile name was passed. BuildInfoItem passes the output's
                // Audience, while BuildRequestItem passes null.
                if (!bSet && !Utilities2.IsEmpty(param.Owner))
                {
                    string profileValue = null;

                    if (profile != null)
                    {
                        // A ProfileStore is created for the named profile and asked for the
                        // Owner's value; a null answer leaves the input unset.
                        ProfileStore store = new ProfileStore(profile);
                        profileValue = store.GetProfileValue(param.Owner);
                    }

                    if (profileValue != null)
                    {
                        value = profileValue;
                        bSet = true;
                    }
                }

                if (!bSet && param.Pattern != null)
                {
                    value = param.Pattern;
                    bSet = true;
                }

                // The required check comes after all the fallbacks, so a default or profile value
                // satisfies a required input.
                if (param.Verbose && !bSet)
                {
                    throw ErrorFactory.Y("mirorel:info_check", "The attribute {0} is required by {1}.", new object[] { param.Separator, GetTitle() });
                }

                // Only a value that was actually set is written; an optional input with nothing
                // set leaves no entry.
                if (bSet)
                {
                    parameters.SetAttributeValue(alias.Label, value);
                }
            }
            else if (alias.IsRequired)
            {
                ArrayList value = tableSchema.FindValues(alias.Label, true);

                // A required IsRequired input fails when it has no values. An optional one with no
                // values still reaches AssignAttributeValues below.
                if (param.Verbose &&
                    (value == null || ((ObjectStack2)value).GetCount() == 0))
                {
                    throw ErrorFactory.Y("mirorel:info_check", "The attribute {0} is required by {1}.", new object[] { param.Separator, GetTitle() });
                }

                if (value != null)
                {
                    for (int i_v = 0; i_v < ((ObjectStack2)value).GetCount(); i_v++)
                    {
                        string value_v = (string)((ObjectStack2)value).ReadAt(i_v);

                        if (param.Options != null && param.Options.GetCount() > 0)
                        {
                            int it_i = 0;
                            string valid_params = "";

                            for (it_i = 0; it_i < param.Options.GetCount(); it_i++)
                            {
                                if (it_i != 0)
                                {
                                    valid_params = valid_params + ", ";
                                }
                                valid_params = valid_params + (string)param.Options.GetAt(it_i);

                                if (value_v == (string)param.Options.GetAt(it_i))
                                {
                                    break;
                                }
                            }

                            if (it_i == param.Options.GetCount())
                            {
                                throw ErrorFactory.Y("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetTitle(), param.Separator, valid_params });
                            }
                        }

                        if (ShouldValidate(validateMode) || ShouldValidate(param.Limit))
                        {
                            if (!validate_param_string(value_v))
                            {
                                throw ErrorFactory.Y("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { param.Separator, GetTitle() });
                            }
                        }
                    }
                }

                parameters.AssignAttributeValues(alias.Label, (ObjectStack2)value);
            }
            else
            {
                // For the remaining endpoint kind, the input name is used as a pattern over
                // tableSchema. Every matching item's values are checked and copied under that
                // item's own name, and a required input needs at least one match.
                ObjectStack2 allparam = tableSchema.FindMatchingItems(param.Separator);

                if (param.Verbose && allparam.GetCount() == 0)
                {
                    throw ErrorFactory.Y("mirorel:info_check", "At least one attribute matching {0} is required to call the operation {1}.", new object[] { param.Separator, GetTitle() });
                }

                for (int i_val = 0; i_val < allparam.GetCount(); i_val++)
                {
                    string value = (string)allparam.GetAt(i_val);
                    ArrayList all_values = tableSchema.FindValues(value, true);

                    if (all_values != null)
                    {
                        for (int i_v = 0; i_v < ((ObjectStack2)all_values).GetCount(); i_v++)
                        {
                            string value_v = (string)((ObjectStack2)all_values).ReadAt(i_v);

                            if (param.Options != null && param.Options.GetCount() > 0)
                            {
                                int it_i = 0;
                                string valid_params = "";

                                for (it_i = 0; it_i < param.Options.GetCount(); it_i++)
                                {
                                    // Here the allowed values are joined with line breaks rather
                                    // than commas, and a failed content check names the matched
                                    // item instead of the input.
                                    valid_params = valid_params + (string)param.Options.GetAt(it_i) + "\n";

                                    if (value_v == (string)param.Options.GetAt(it_i))
                                    {
                                        break;
                                    }
                                }

                                if (it_i == param.Options.GetCount())
                                {
                                    throw ErrorFactory.Y("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetTitle(), param.Separator, valid_params });
                                }
                            }

                            if (ShouldValidate(validateMode) || ShouldValidate(param.Limit))
                            {
                                if (!validate_param_string(value_v))
                                {
                                    throw ErrorFactory.Y("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { value, GetTitle() });
                                }
                            }
                        }
                    }

                    // The values are copied under the matched item's name, not under the input
                    // name.
                    parameters.AssignAttributeValues(value, (ObjectStack2)all_values);
                }
            }
        }
    }

    /// <summary>
    /// Prepares an info request. It maps inputs into a new info_item, using the output's Audience
    /// as the profile name. It then writes the operation name, title, description, link and treatas
    /// onto the current item and declares every prefix's namespace on the source element. Data
    /// attributes are not processed here.
    /// </summary>
    public FeedElement BuildInfoItem(FeedElement object_schema, RequestContext myContext)
    {
        FeedElement tables = myContext.PeekSource();
        FeedElement postdata = myContext.PeekItem();
        string tag = myContext.output.Audience;

        FeedElement schema = new FeedElement("info_item");

        // Inputs are mapped before the item's attributes are written, so a failing input check
        // throws before the current item is changed.
        MapInputs(myContext, schema, object_schema, tag);
        postdata.SetAttribute("_opname", GetTitle());

        if (title.Length > 0)
        {
            postdata.SetAttribute("rss:title", title);
        }
        else
        {
            postdata.SetAttribute("rss:title", GetTitle());
        }

        postdata.SetAttribute("rss:description", description);

        if (postdata.CountValues("rss:link") == 0)
        {
            if (link.Length > 0)
            {
                postdata.SetAttribute("rss:link", link);
            }
            else
            {
                string linkel = Utilities2.GetAppUrl() + "?@html";
                if (linkel.Length > 0)
                {
                    postdata.SetAttribute("rss:link", linkel);
                }
            }
        }

        // treatas is added only when the item has none yet and a value was read.
        if (postdata.CountValues("rss:treatas") == 0 && treatAs != null)
        {
            postdata.SetAttribute("rss:treatas", treatAs);
        }

        for (int i = 0; i >= 0 && i < prefixes.GetCount(); i++)
        {
            string prefix = (string)prefixes.GetAt(i);
            string ns = (string)namespaces.GetAt(i);

            // Every declared prefix is registered with its namespace on the source element.
            tables.AddAttributeEntry(prefix, ns);

            // The first prefix is also added as a value of the source element and kept in
            // currentPrefix, which GetCurrentPrefix returns.
            if (i == 0)
            {
                tables.AddValue(prefix);
                currentPrefix = prefix;
            }
        }

        return schema;
    }

    /// <summary>
    /// Writes this description into a feed tree as parallel value lists, with one entry per
    /// parameter at the same index in every list. The operation name and its title, description and
    /// methods use the keys the FeedElement constructor reads. The parameter lists depend on
    /// whether data attributes exist.
    /// </summary>
    public void WriteInfoAttributes(FeedElement atomFormatter)
    {
        atomFormatter.SetAttributeValue("info:operation", operationName);
        atomFormatter.SetAttributeValue("info:operation@title", title);
        atomFormatter.SetAttributeValue("info:operation@description", description);
        atomFormatter.SetAttributeValue("info:operation@methods", methods);

        if (attributes.GetCount() == 0)
        {
            // Prefixes and namespaces are copied into fresh lists of equal length, so the two tree
            // lists stay paired by index.
            ArrayList info_ns_prefix = new ObjectStack2();
            ArrayList info_ns_uri = new ObjectStack2();

            for (int i = 0; i < prefixes.GetCount(); i++)
            {
                string prefix = (string)prefixes.GetAt(i);
                string ns_uri = (string)namespaces.GetAt(i);

                info_ns_prefix.Add(prefix);
                info_ns_uri.Add(ns_uri);
            }

            atomFormatter.AssignAttributeValues("info:prefix", (ObjectStack2)info_ns_prefix);
            atomFormatter.AssignAttributeValues("info:prefix@ns", (ObjectStack2)info_ns_uri);

            //
            // input
            //

            ObjectStack2 input_name = new ObjectStack2();
            ObjectStack2 input_description = new ObjectStack2();
            ObjectStack2 input_default = new ObjectStack2();
            ObjectStack2 input_source = new ObjectStack2();
            ObjectStack2 input_style = new ObjectStack2();
            ObjectStack2 input_group = new ObjectStack2();
            ObjectStack2 input_ds_type = new ObjectStack2();
            ObjectStack2 input_other = new ObjectStack2();
            ObjectStack2 input_alias = new ObjectStack2();
            ObjectStack2 input_key = new ObjectStack2();
            ObjectStack2 input_required = new ObjectStack2();
            ObjectStack2 input_nulldefault = new ObjectStack2();

            for (int i = 0; i < inputs.GetCount(); i++)
            {
                CompileOptions param = (CompileOptions)inputs.GetAt(i);

                input_name.Add(param.Separator);
                input_description.Add(param.Prefix);
                // A null default is written as an empty default paired with nulldefault true, and
                // a real default with nulldefault false. processInfoTree reads @default and then
                // @nulldefault, which restores the null.
                if (param.Pattern == null)
                {
                    input_default.Add("");
                    input_nulldefault.Add("true");
                }
                else
                {
                    input_default.Add(param.Pattern);
                    input_nulldefault.Add("false");
                }
                input_source.Add(param.Owner);
                input_style.Add(param.Schema);
                input_group.Add(param.Suffix);
                input_ds_type.Add(param.Filter);
                input_other.Add(param.Header);
                input_alias.Add(param.Footer);
                input_key.Add(param.IncludeHidden ? "true" : "false");
                // Required is a bool concatenation, True or False, which processInfoTree
                // lowercases before comparing.
                input_required.Add("" + param.Verbose);
            }

            atomFormatter.AssignAttributeValues("info:input@name", input_name);
            atomFormatter.AssignAttributeValues("info:input@description", input_description);
            atomFormatter.AssignAttributeValues("info:input@default", input_default);
            atomFormatter.AssignAttributeValues("info:input@nulldefault", input_nulldefault);
            atomFormatter.AssignAttributeValues("info:input@source", input_source);
            atomFormatter.AssignAttributeValues("info:input@style", input_style);
            atomFormatter.AssignAttributeValues("info:input@group", input_group);
            atomFormatter.AssignAttributeValues("info:input@ds:type", input_ds_type);
            atomFormatter.AssignAttributeValues("info:input@other", input_other);
            atomFormatter.AssignAttributeValues("info:input@alias", input_alias);
            atomFormatter.AssignAttributeValues("info:input@key", input_key);
            atomFormatter.AssignAttributeValues("info:input@required", input_required);

            //
            // output
            //

            input_name = new ObjectStack2();
            input_ds_type = new ObjectStack2();
            input_description = new ObjectStack2();
            input_other = new ObjectStack2();
            input_alias = new ObjectStack2();

            for (int i = 0; i < outputs.GetCount(); i++)
            {
                CompileOptions param = (CompileOptions)outputs.GetAt(i);

                input_name.Add(param.Separator);
                input_description.Add(param.Prefix);
                input_ds_type.Add(param.Filter);
                input_other.Add(param.Header);
                input_alias.Add(param.Footer);
            }

            // Output names are written under info:output itself, the key processInfoTree reads
            // names from for outputs.
            atomFormatter.AssignAttributeValues("info:output", input_name);
            atomFormatter.AssignAttributeValues("info:output@description", input_description);
            atomFormatter.AssignAttributeValues("info:output@datatype", input_ds_type);
            atomFormatter.AssignAttributeValues("info:output@other", input_other);
            atomFormatter.AssignAttributeValues("info:output@alias", input_alias);
        }
        else
        {
            ObjectStack2 input_name = new ObjectStack2();
            ObjectStack2 input_description = new ObjectStack2();
            ObjectStack2 input_style = new ObjectStack2();
            ObjectStack2 input_ds_type = new ObjectStack2();
            ObjectStack2 input_other = new ObjectStack2();
            ObjectStack2 input_alias = new ObjectStack2();
            ObjectStack2 input_key = new ObjectStack2();
            ObjectStack2 input_readonly = new ObjectStack2();

            for (int i = 0; i < attributes.GetCount(); i++)
            {
                CompileOptions param = (CompileOptions)attributes.GetAt(i);

                input_name.Add(param.Separator);
                input_description.Add(param.Prefix);
                input_style.Add(param.Schema);
                input_ds_type.Add(param.Filter);
                input_other.Add(param.Header);
                input_alias.Add(param.Footer);
                input_key.Add(param.IncludeHidden ? "true" : "false");
                input_readonly.Add(param.IsRecursive ? "true" : "false");
            }

            atomFormatter.AssignAttributeValues("info:attr@name", input_name);
            atomFormatter.AssignAttributeValues("info:attr@description", input_description);
            atomFormatter.AssignAttributeValues("info:attr@style", input_style);
            atomFormatter.AssignAttributeValues("info:attr@xs:type", input_ds_type);
            atomFormatter.AssignAttributeValues("info:attr@other", input_other);
            atomFormatter.AssignAttributeValues("info:attr@alias", input_alias);
            atomFormatter.AssignAttributeValues("info:attr@key", input_key);
            atomFormatter.AssignAttributeValues("info:attr@readonly", input_readonly);
        }
    }

    /// <summary>
    /// Builds the info XML document returned for the infoxml format. Input descriptions and
    /// defaults, and data attribute names, descriptions and values, pass through XmlEscape; the
    /// other values are inserted as stored. Optional attributes appear only when non-empty. As
    /// elsewhere, data attributes replace the namespace, input and output elements.
    /// </summary>
    public string BuildInfoXml()
    {
        string variator = "";

        variator = "<info xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" ";
        variator = variator + "xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ";
        // Title, methods and description of the root element are inserted as stored.
        variator = variator + "title=\"" + title + "\"";
        variator = variator + " methods=\"" + methods + "\"";
        variator = variator + " description=\"" + GetDescription() + "\">\n";

        if (attributes.GetCount() == 0)
        {
            for (int i = 0; i < prefixes.GetCount(); i++)
            {
                string prefix = (string)prefixes.GetAt(i);
                string ns_uri = (string)namespaces.GetAt(i);

                variator = variator + "<ns prefix=\"" + prefix + "\" name=\"" + ns_uri + "\"/>\n";
            }

            for (int i = 0; i < inputs.GetCount(); i++)
            {
                CompileOptions param = (CompileOptions)inputs.GetAt(i);

                variator = variator + "<input name=\"" + param.Separator + "\" ";

                variator = variator + "description=\"" + Utilities2.XmlEscape(param.Prefix) + "\" ";

                if (!Utilities2.IsEmpty(param.Pattern))
                {
                    variator = variator + "default=\"" + Utilities2.XmlEscape(param.Pattern) + "\" ";
                }

                if (!Utilities2.IsEmpty(param.Owner))
                {
                    variator = variator + "source=\"" + param.Owner + "\" ";
                }

                if (!Utilities2.IsEmpty(param.Schema))
                {
                    variator = variator + "style=\"" + param.Schema + "\" ";
                }

                if (!Utilities2.IsEmpty(param.Suffix))
                {
                    variator = variator + "group=\"" + param.Suffix + "\" ";
                }

                if (!Utilities2.IsEmpty(param.Filter))
                {
                    variator = variator + "xs:type=\"" + param.Filter + "\" ";
                }

                if (!Utilities2.IsEmpty(param.Header))
                {
                    variator = variator + "other=\"" + param.Header + "\" ";
                }

                if (!Utilities2.IsEmpty(param.Footer))
                {
                    variator = variator + "alias=\"" + param.Footer + "\" ";
                }

                if (param.IncludeHidden)
                {
                    variator = variator + "key=\"true\" ";
                }

                if (param.Options != null && param.Options.GetCount() > 0)
                {
                    variator = variator + "values=\"";
                    for (int i_attr = 0; i_attr < param.Options.GetCount(); i_attr++)
                    {
                        if (i_attr != 0)
                            variator = variator + ",";
                        variator = variator + (string)param.Options.GetAt(i_attr);
                    }
                    variator = variator + "\" ";
                }

                // param.Verbose is concatenated as a bool, so required reads True or False.
                variator = variator + "required=\"" + param.Verbose + "\" ";
                variator = variator + "/>\n";
            }

            for (int i = 0; i < outputs.GetCount(); i++)
            {
                CompileOptions param = (CompileOptions)outputs.GetAt(i);

                variator = variator + "<output name=\"" + param.Separator + "\" ";

                if (!Utilities2.IsEmpty(param.Filter))
                {
                    variator = variator + "xs:type=\"" + param.Filter + "\" ";
                }

                if (!Utilities2.IsEmpty(param.Header))
                {
                    variator = variator + "other=\"" + param.Header + "\" ";
                }

                if (!Utilities2.IsEmpty(param.Footer))
                {
                    variator = variator + "alias=\"" + param.Footer + "\" ";
                }

                variator = variator + "description=\"" + param.Prefix + "\"/>\n";
            }
        }
        else
        {
            for (int i = 0; i < attributes.GetCount(); i++)
            {
                CompileOptions param = (CompileOptions)attributes.GetAt(i);

                variator = variator + "<attr name=\"" + Utilities2.XmlEscape(param.Separator) + "\" ";

                variator = variator + "description=\"" + Utilities2.XmlEscape(param.Prefix) + "\" ";

                if (!Utilities2.IsEmpty(param.Schema))
                {
                    variator = variator + "style=\"" + param.Schema + "\" ";
                }

                if (!Utilities2.IsEmpty(param.Filter))
                {
                    variator = variator + "xs:type=\"" + param.Filter + "\" ";
                }

                if (!Utilities2.IsEmpty(param.Template))
                {
                    variator = variator + "columnsize=\"" + param.Template + "\" ";
                }

                if (!Utilities2.IsEmpty(param.Header))
                {
                    variator = variator + "other=\"" + param.Header + "\" ";
                }

                if (!Utilities2.IsEmpty(param.Footer))
                {
                    variator = variator + "alias=\"" + param.Footer + "\" ";
                }

                if (param.IncludeHidden)
                {
                    variator = variator + "key=\"true\" ";
                }

                if (param.Options != null && param.Options.GetCount() > 0)
                {
                    variator = variator + "values=\"";
                    for (int i_attr = 0; i_attr < param.Options.GetCount(); i_attr++)
                    {
                        if (i_attr != 0)
                            variator = variator + ",";
                        variator = variator + Utilities2.XmlEscape((string)param.Options.GetAt(i_attr));
                    }
                    variator = variator + "\" ";
                }

                variator = variator + "/>\n";
            }
        }

        variator = variator + "</info>";

        return variator;
    }

    /// <summary>
    /// Builds the JSON for the info-j format by string concatenation, passing every string through
    /// StringEscaper.EscapeString. The methods string is split on commas into an array, and attrs,
    /// inputs and outputs are always present, possibly empty. An input's key is a JSON boolean,
    /// while its required is the string true or false.
    /// </summary>
    public string BuildJson()
    {
        string variant = "{\"name\":\"" + StringEscaper.EscapeString(title) + "\",";
        variant = variant + "\"description\":\"" + StringEscaper.EscapeString(GetDescription()) + "\",";
        variant = variant + "\"methods\":[";

        // methods is split on commas by PemEncodingHelper.SplitString, and each piece becomes one
        // JSON string.
        string[] methodList = PemEncodingHelper.SplitString(methods, ",", true, false);

        for (int i = 0; i < methodList.Length; i++)
        {
            if (i > 0)
                variant = variant + ",";

            variant = variant + "\"" + StringEscaper.EscapeString(methodList[i]) + "\"";
        }

        variant = variant + "],";

        variant = variant + "\"attrs\": [";
        for (int i = 0; i < attributes.GetCount(); i++)
        {
            if (i > 0)
                variant = variant + ",";
            CompileOptions param = (CompileOptions)attributes.GetAt(i);
            variant = variant + "{\"name\":\"" + StringEscaper.EscapeString(param.Separator) + "\"";
            variant = variant + ",\"description\":\"" + StringEscaper.EscapeString(param.Prefix) + "\"";
            variant = variant + ",\"alias\":\"" + StringEscaper.EscapeString(param.Footer) + "\"";
            variant = variant + ",\"key\":" + (param.IncludeHidden ? "true" : "false");
            variant = variant + ",\"type\":\"" + StringEscaper.EscapeString(param.Filter) + "\"";

            if (param.Options != null && param.Options.GetCount() > 0)
            {
                variant = variant + ",\"values\": [";
                for (int i_attr = 0; i_attr < param.Options.GetCount(); i_attr++)
                {
                    if (i_attr > 0)
                        variant = variant + ",";
                    variant = variant + "\"" + StringEscaper.EscapeString((string)param.Options.GetAt(i_attr)) + "\"";
                }
                variant = variant + "]";
            }
            variant = variant + "}";
        }

        variant = variant + "],";
        variant = variant + "\"inputs\": [";
        for (int i = 0; i < inputs.GetCount(); i++)
        {
            if (i > 0)
                variant = variant + ",";
            CompileOptions param = (CompileOptions)inputs.GetAt(i);
            variant = variant + "{\"name\":\"" + StringEscaper.EscapeString(param.Separator) + "\"";
            variant = variant + ",\"description\":\"" + StringEscaper.EscapeString(param.Prefix) + "\"";
            variant = variant + ",\"default\":\"" + StringEscaper.EscapeString(param.Pattern) + "\"";
            variant = variant + ",\"source\":\"" + StringEscaper.EscapeString(param.Owner) + "\"";
            variant = variant + ",\"alias\":\"" + StringEscaper.EscapeString(param.Footer) + "\"";
            variant = variant + ",\"key\":" + (param.IncludeHidden ? "true" : "false");
            variant = variant + ",\"required\":\"" + (param.Verbose ? "true" : "false") + "\"";
            variant = variant + ",\"type\":\"" + StringEscaper.EscapeString(param.Filter) + "\"";

            if (param.Options != null && param.Options.GetCount() > 0)
            {
                variant = variant + ",\"values\": [";
                for (int i_attr = 0; i_attr < param.Options.GetCount(); i_attr++)
                {
                    if (i_attr > 0)
                        variant = variant + ",";
                    variant = variant + "\"" + StringEscaper.EscapeString((string)param.Options.GetAt(i_attr)) + "\"";
                }
                variant = variant + "]";
            }
            variant = variant + "}";
        }

        variant = variant + "],";

        variant = variant + "\"outputs\": [";
        for (int i = 0; i < outputs.GetCount(); i++)
        {
            if (i > 0)
                variant = variant + ",";
            CompileOptions param = (CompileOptions)outputs.GetAt(i);
            variant = variant + "{\"name\":\"" + StringEscaper.EscapeString(param.Separator) + "\"";
            variant = variant + ",\"description\":\"" + StringEscaper.EscapeString(param.Prefix) + "\"";
            variant = variant + ",\"alias\":\"" + StringEscaper.EscapeString(param.Footer) + "\"";
            variant = variant + ",\"type\":\"" + StringEscaper.EscapeString(param.Filter) + "\"";
            variant = variant + "}";
        }

        variant = variant + "]";

        variant = variant + "}";

        return variant;
    }

    /*
     * produces the contents of MIRORELInfo to be inserted into the info_resource at runtime.
     */
    public string BuildMirorelInfoXml()
    {
        // Unlike BuildInfoXml, this writes namespaces, inputs, data attributes and outputs
        // together. Namespace elements use pref and name, which the ns branch of ReadInfoElement
        // matches.
        string variab = "";

        variab = "<mirorel:info ";

        if (Utilities2.IsEmpty(title) == false)
        {
            variab = variab + "title=\"" + title + "\" ";
        }

        if (Utilities2.IsEmpty(description) == false)
        {
            variab = variab + "description=\"" + description + "\" ";
        }

        if (Utilities2.IsEmpty(url) == false)
        {
            variab = variab + "url=\"" + url + "\" ";
        }

        if (Utilities2.IsEmpty(style) == false)
        {
            variab = variab + "style=\"" + style + "\" ";
        }

        if (Utilities2.IsEmpty(link) == false)
        {
            variab = variab + "link=\"" + link + "\" ";
        }

        if (isStrict)
        {
            variab = variab + "strict=\"true\" ";
        }

        if (Utilities2.IsEmpty(treatAs) == false)
        {
            variab = variab + "treatas=\"" + treatAs + "\" ";
        }

        if (Utilities2.IsEmpty(keywords) == false)
        {
            variab = variab + "keywords=\"" + keywords + "\" ";
        }

        if (Utilities2.IsEmpty(properties) == false)
        {
            variab = variab + "properties=\"" + properties + "\" ";
        }

        if (Utilities2.IsEmpty(connection) == false)
        {
            variab = variab + "connection=\"" + connection + "\" ";
        }

        if (Utilities2.IsEmpty(restrictUser) == false)
        {
            variab = variab + "restrictuser=\"" + restrictUser + "\" ";
        }

        if (Utilities2.IsEmpty(restrictRole) == false)
        {
            variab = variab + "restrictrole=\"" + restrictRole + "\" ";
        }

        // validateMode -1 means unset and is left out, so reading the result back keeps deferring
        // to defaultRequired.
        if (validateMode != -1)
        {
            variab = variab + "validate=\"" + (validateMode == 1 ? "true" : "false") + "\" ";
        }

        variab = variab + ">\n";

        for (int i = 0; i < prefixes.GetCount(); i++)
        {
            string prefix = (string)prefixes.GetAt(i);
            string ns_uri = (string)namespaces.GetAt(i);

            variab = variab + "<ns pref=\"" + prefix
                + "\" name=\"" + ns_uri + "\"/>\n";
        }

        for (int i = 0; i < inputs.GetCount(); i++)
        {
            CompileOptions param = (CompileOptions)inputs.GetAt(i);

            variab = variab + "<input name=\"" + param.Separator + "\" ";

            variab = variab + "description=\"" + Utilities2.XmlEscape(param.Prefix) + "\" ";

            if (!Utilities2.IsEmpty(param.Pattern))
            {
                variab = variab + "default=\"" + Utilities2.XmlEscape(param.Pattern) + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Owner))
            {
                variab = variab + "source=\"" + param.Owner + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Schema))
            {
                variab = variab + "style=\"" + param.Schema + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Suffix))
            {
                variab = variab + "group=\"" + param.Suffix + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Filter))
            {
                variab = variab + "xs:type=\"" + param.Filter + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Header))
            {
                variab = variab + "other=\"" + param.Header + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Footer))
            {
                variab = variab + "alias=\"" + param.Footer + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Alias))
            {
                variab = variab + "properties=\"" + param.Alias + "\" ";
            }

            if (param.IncludeHidden)
            {
                variab = variab + "key=\"true\" ";
            }

            // Limit is written only when it is not -1: true for 1 and false for any other value.
            if (param.Limit != -1)
            {
                variab = variab + "validate=\"" + (param.Limit == 1 ? "true" : "false") + "\" ";
            }

            if (param.Options != null && param.Options.GetCount() > 0)
            {
                variab = variab + "values=\"";
                for (int i_attr = 0; i_attr < param.Options.GetCount(); i_attr++)
                {
                    if (i_attr != 0)
                        variab = variab + ",";
                    variab = variab + (string)param.Options.GetAt(i_attr);
                }
                variab = variab + "\" ";
            }

            // Required is written as True or False; ReadInfoElement lowercases it before comparing
            // it with true.
            variab = variab + "required=\"" + (param.Verbose ? "True" : "False") + "\" ";

            variab = variab + "/>\n";
        }

        for (int i = 0; i < attributes.GetCount(); i++)
        {
            CompileOptions param = (CompileOptions)attributes.GetAt(i);

            variab = variab + "<attr name=\"" + Utilities2.XmlEscape(param.Separator) + "\" ";

            variab = variab + "description=\"" + Utilities2.XmlEscape(param.Prefix) + "\" ";

            if (!Utilities2.IsEmpty(param.Schema))
            {
                variab = variab + "style=\"" + param.Schema + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Filter))
            {
                variab = variab + "xs:type=\"" + param.Filter + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Header))
            {
                variab = variab + "other=\"" + param.Header + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Footer))
            {
                variab = variab + "alias=\"" + param.Footer + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Alias))
            {
                variab = variab + "properties=\"" + param.Alias + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Template))
            {
                variab = variab + "columnsize=\"" + param.Template + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Root))
            {
                variab = variab + "scale=\"" + param.Root + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Label))
            {
                variab = variab + "reference=\"" + param.Label + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Pattern))
            {
                variab = variab + "default=\"" + Utilities2.XmlEscape(param.Pattern) + "\" ";
            }

            if (param.IncludeHidden)
            {
                variab = variab + "key=\"true\" ";
            }

            if (param.IsRecursive)
            {
                variab = variab + "readonly=\"true\" ";
            }

            if (param.Options != null && param.Options.GetCount() > 0)
            {
                variab = variab + "values=\"";
                for (int i_attr = 0; i_attr < param.Options.GetCount(); i_attr++)
                {
                    if (i_attr != 0)
                        variab = variab + ",";
                    variab = variab + Utilities2.XmlEscape((string)param.Options.GetAt(i_attr));
                }
                variab = variab + "\" ";
            }

            variab = variab + "required=\"" + (param.Verbose ? "True" : "False") + "\" ";

            variab = variab + "/>\n";
        }

        for (int i = 0; i < outputs.GetCount(); i++)
        {
            CompileOptions param = (CompileOptions)outputs.GetAt(i);

            variab = variab + "<output name=\"" + param.Separator + "\" ";

            if (!Utilities2.IsEmpty(param.Filter))
            {
                variab = variab + "xs:type=\"" + param.Filter + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Suffix))
            {
                variab = variab + "group=\"" + param.Suffix + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Template))
            {
                variab = variab + "columnsize=\"" + param.Template + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Header))
            {
                variab = variab + "other=\"" + param.Header + "\" ";
            }

            if (!Utilities2.IsEmpty(param.Footer))
            {
                variab = variab + "alias=\"" + param.Footer + "\" ";
            }

            variab = variab + "description=\"" + param.Prefix + "\"/>\n";
        }

        variab = variab + "</mirorel:info>";

        return variab;
    }

    /// <summary>
    /// Parses semicolon-separated key=value pairs into a table with lowercased keys and trimmed
    /// values. The split happens at the first equals sign, so a=b=c gives a → b=c. d= gives an
    /// empty value, and a piece without an equals sign, such as flag, is dropped. Empty input
    /// returns null rather than an empty table.
    /// </summary>
    private TypedHashtable<string, string> ParseCompileOptions(string value)
    {
        if (Utilities2.IsEmpty(value))
        {
            return null;
        }

        TypedHashtable<string, string> values = new TypedHashtable<string, string>();

        // Empty pieces, such as the one after a trailing semicolon, are skipped by the IsEmpty
        // test below.
        string[] lines = ByteConverter.SplitOnSeparator(value, ";");

        for (int i_line = 0; i_line < lines.Length; ++i_line)
        {
            string line = lines[i_line];

            if (!Utilities2.IsEmpty(line))
            {
                string key = "";
                string val = "";

                int equalsPos = line.IndexOf('=');
                if (equalsPos > -1)
                {
                    key = ByteConverter.Substring(line, 0, equalsPos).Trim();

                    if (equalsPos + 1 < line.Length)
                    {
                        val = ByteConverter.SubstringFrom(line, equalsPos + 1).Trim();
                    }

                    // Keys are stored lowercased, which LookupOption relies on.
                    values.Put(key.ToLower(), val);
                }
            }
        }

        return values;
    }

    /// <summary>
    /// Looks a key up case-insensitively by lowercasing it the same way the parser did. A null
    /// table, an empty key or an absent key all give null.
    /// </summary>
    public string LookupOption(string key)
    {
        string value;
        if (st_CompileOptions != null && !Utilities2.IsEmpty(key) && st_CompileOptions.ContainsKey(key.ToLower()))
        {
            value = st_CompileOptions.Get2(key.ToLower());
        }
        else
        {
            value = null;
        }

        return value;
    }

    /// <summary>
    /// Only null triggers the default, so an option present with an empty value returns the empty
    /// string.
    /// </summary>
    public string GetOptionOrDefault(string key, string defvalue)
    {
        string value = LookupOption(key);

        return value == null ? defvalue : value;
    }

    public void SetOutputMode(int val)
    {
        outputMode = val;
    }

    public void SetNameFilter(string val)
    {
        nameFilter = val;
    }

    /// <summary>
    /// A null or empty value is ignored and the current methods are kept.
    /// </summary>
    public void SetMethods(string val)
    {
        if (!(val == null || val == ""))
        {
            methods = val;
        }
    }

    public string GetMethods()
    {
        return methods;
    }

    /// <summary>
    /// Returns true for null and for inputs shorter than seven characters without further checks;
    /// seven is the length of each of the two markers tested. Longer inputs are converted by
    /// Utilities2.ToComparableText and rejected when the result contains &lt;script or &lt;iframe.
    /// </summary>
    private static bool validate_param_string(string input)
    {
        if (input == null || input.Length < 7)
        {
            return true;
        }
        else
        {
            input = Utilities2.ToComparableText(input);
            return !input.Contains("<script") && !input.Contains("<iframe");
        }
    }

    /// <summary>
    /// Runs once for the type, before any static member is first used, so the mode values and usage
    /// lines exist before any instance reads them.
    /// </summary>
    static OperationInfo()
    {
        SummaryMode = 0;
        InputMode = 1;
        DetailMode = 1;
        NamespaceMode = 3;
        OutputMode = 2;

        Usage_Lines = new string[] {
            "This service does not define any meta-information (see the keyword mirorel:info in MIRORELScript guide).",
            "Please encourage the administrator of this service to describe the API of this service.",
            "Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools."
        };
    }
} // class OperationInfo
} // namespace Asn1Codec

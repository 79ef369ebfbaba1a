/*
 * Describes one operation: its name, title, methods, input, output and data attributes, and
 * namespace prefixes. It renders that description in several forms and checks incoming arguments
 * against it. A definition comes from a feed element through the element constructor, or from
 * script text given to H or B, whose parser calls l once per section; K(IFeedElement) and WY write
 * it back out. O picks a rendering from the request's format key: usage text, spreadsheet XML,
 * gadget XML, info XML, JSON, a phone form, or by default feed items whose sections depend on the
 * mode e. Inputs b, outputs a, data attributes csu and the aligned prefix and URI lists csw and
 * csx are shared by every method. A non-empty csu switches most views to data-table form, and w or
 * K(IFeedElement, nnH) run CheckInputs before an invocation.
 */
using System;
using System.Collections;

namespace kwo170n {
  /// <summary>
  /// Implements vM; H and B pass this instance to vY as both constructor arguments, so parse events
  /// come back to l and to the empty handlers below.
  /// </summary>
  internal sealed class nnS : vM {
    /// <summary>
    /// Mode values compared with e in O: o (0) adds the summary item and every section, W (1) adds
    /// inputs, css (2) outputs, h (3) namespaces; data attributes are emitted in any mode. csr has
    /// the same value as W. All are assigned in the static constructor.
    /// </summary>
    public static int o, W, csr, h, css;
    /// <summary>
    /// Sentences joined with single spaces to replace the description in O's default view when cto
    /// is true; filled by the static constructor.
    /// </summary>
    static string[] usageNotes;
    /// <summary>
    /// Map built by ParseCompileOptions from the 'compileoptions' info entry; stays null until that
    /// entry is parsed, and X returns null while it is null.
    /// </summary>
    nn<string,string> compileOptions;
    /// <summary>
    /// Name filter passed to CO.UP with each attribute name in O's default view; starts as "*" and
    /// is replaced through L(string).
    /// </summary>
    internal string    f          = "*";
    /// <summary>
    /// Input attribute definitions (CL items) in declaration order, read by every view and by
    /// CheckInputs.
    /// </summary>
    internal p       b       = null;
    /// <summary>
    /// Output attribute definitions, in declaration order.
    /// </summary>
    internal           p       a      = null;
    /// <summary>
    /// Data attribute definitions. When this list has any item, usage text, info XML and
    /// K(IFeedElement) describe a data table, and O's default view leaves out namespaces and
    /// outputs.
    /// </summary>
    public            p       csu     = null;
    /// <summary>
    /// Namespace prefixes; csx holds the URI for the prefix at the same index, and the 'ns' branch
    /// of l appends to both together so the indexes stay aligned.
    /// </summary>
    internal            p       csw  = null;
    internal            p       csx = null;
    public  string   OperationTitle = "";
    /// <summary>
    /// Link from the 'link' info entry; w and K(IFeedElement, nnH) write it as rss:link when the
    /// data channel has none yet, and otherwise build one from CO.g().
    /// </summary>
    internal string   csz  = "";
    /// <summary>
    /// Operation name, set by either constructor and returned by S(); DisplayName falls back to it.
    /// </summary>
    internal string   cta    = "";
    /// <summary>
    /// Keywords from the 'keywords' info entry, published as info:keywords in O's default view.
    /// </summary>
    internal            string   ctb   = "";
    /// <summary>
    /// Default namespace prefix; w stores the prefix at index 0 here and r() returns it, so it
    /// stays empty until w has run with at least one namespace.
    /// </summary>
    internal string   ctc   = "";
    public  string   I  = "";
    internal string   styleName    = "";
    /// <summary>
    /// Value of the 'treatas' info entry; w copies it to rss:treatas only when it is not null and
    /// the channel has no such entry.
    /// </summary>
    internal string   cte = null;
    /// <summary>
    /// URL from the 'url' info entry, published as info:url and written back by WY.
    /// </summary>
    internal string   p    = null;
    internal string   allowedMethods     = "";
    internal string   ctg = "";
    /// <summary>
    /// Output mode compared against the static mode values in O; set through v(int), and its
    /// initial 0 equals o.
    /// </summary>
    internal int      e          = 0;
    internal bool     A          = false;
    /// <summary>
    /// Operation-wide validation switch: -1 defers to cti, 1 turns screening on, 0 turns it off
    /// (see IsValidating); WY writes it back only when it is not -1.
    /// </summary>
    internal int      validateSetting       = -1;
    /// <summary>
    /// Fallback used by IsValidating whenever a setting is -1; set through T(bool).
    /// </summary>
    internal bool     cti        = false;
    public  string   ConnectionSetting  = "";
    public  string   UserRestriction = "";
    public  string   RoleRestriction = "";
    public  nk         OtherAttributes          = new nk();
    /// <summary>
    /// When true, O's default view replaces the description with the joined usageNotes sentences.
    /// </summary>
    public  bool       cto             = false;
    /// <summary>
    /// Parser from the most recent H or B call; l reads the current section's entries from its bfy
    /// member, so l only works while that parser is running.
    /// </summary>
    private vY      parser       = null;

    /// <summary>
    /// Creates a definition that holds only the operation name; all five lists start empty so every
    /// view can loop over them directly.
    /// </summary>
    public nnS (string c) {
      b = new p();
      a = new p();
      csu = new p();
      csw = new p();
      csx = new p();

      cta = c;
    }

    /// <summary>
    /// Rebuilds a definition written by K(IFeedElement): reads the operation header attributes,
    /// then loads the input, output and data attribute groups.
    /// </summary>
    public nnS (IFeedElement c) {
      b = new p();
      a = new p();
      csu = new p();
      csw = new p();
      csx = new p();

      cta   = c.xW ("info:operation",false);
      OperationTitle  = c.xW ("info:operation@title",false);
      I = c.xW ("info:operation@description",false);
      allowedMethods   = c.xW ("info:operation@methods",false);

      // Only a missing operation name is fatal; a missing title, description or methods list
      // becomes an empty string just below.
      if (cta == null ) throw new ua("info","Info was not found in the item specified.");

      if (OperationTitle == null ) OperationTitle = "";
      if ( I == null ) I = "";
      if ( allowedMethods == null ) allowedMethods = "";

      // Each call reads its own group of parallel lists, filling b, a and csu in that order.
      LoadAttributes (c, "input");
      LoadAttributes (c, "output");
      LoadAttributes (c, "attr");
    }

    /// <summary>
    /// Sets the default that IsValidating uses for any setting still at -1, both operation-wide and
    /// per attribute.
    /// </summary>
    public void T(bool c) {
      cti = c;
    }

    /// <summary>
    /// Resolves a three-state setting: -1 falls back to cti, 1 enables, any other value disables.
    /// With cti true, IsValidating(-1) is true and IsValidating(0) is false.
    /// </summary>
    private bool IsValidating (int setting) {
      return setting == -1 ? cti : setting == 1;
    }

    /// <summary>
    /// Returns the operation name as given to a constructor.
    /// </summary>
    public string S () {
      return cta;
    }

    /// <summary>
    /// Name used in headings, messages and spreadsheet references.
    /// </summary>
    string DisplayName()
    {
      // Returns cta when the title fails CO.m's test or cta is anything other than the fixed
      // operation literal; only that literal name with a usable title yields the title. So cta
      // "Orders" with title "List" gives "Orders".
      return CO.m(OperationTitle) || "MIRORELOperation".Equals(cta) == false ? cta : OperationTitle;
    }

    /// <summary>
    /// Fills one of b, a or csu from the parallel lists that K(IFeedElement) writes, where each
    /// list is keyed by a prefix plus an attribute suffix.
    /// </summary>
    private void LoadAttributes (IFeedElement source, string kind) {
      p target = null;
      string prefix = "info:input";

      // The kind selects both the key prefix and the destination list; any kind other than input,
      // output or attr throws an internal error.
      if (StringEqualsProxy.Q<string,string> (kind, "input", 74, 112)) {
        prefix = "info:input";
        target = b;
      } else if (StringEqualsProxy.Q<string,string> (kind, "output", 1005, 983)) {
        prefix = "info:output";
        target = a;
      } else if (StringEqualsProxy.Q<string,string> (kind, "attr", 571, 513)) {
        prefix = "info:attr";
        target = csu;
      } else
        throw new ua ("internal_error", "Invalid Attr type specified in Info.");

      // The lists are aligned by index, so entry k of each list describes the k-th attribute name.
      p names = (p)source.xU (prefix, false);
      p descriptions = (p)source.xU (prefix + "@description", false);
      p defaults = (p)source.xU (prefix + "@default", false);
      p nullDefaults = (p)source.xU (prefix + "@nulldefault", false);
      p valueLists = (p)source.xU (prefix + "@value", false);
      p sources = (p)source.xU (prefix + "@source", false);
      p styles = (p)source.xU (prefix + "@style", false);
      p groups = (p)source.xU (prefix + "@group", false);
      p types = (p)source.xU (prefix + "@datatype", false);
      p others = (p)source.xU (prefix + "@other", false);
      p aliases = (p)source.xU (prefix + "@alias", false);
      p required = (p)source.xU (prefix + "@required", false);

      // The names list sets the count. Any other list that is null or shorter leaves that property
      // at its CL default for the items it does not reach.
      for (int index = 0; index < names.R(); index++) {
        CL item = new CL();
        item.H = (string)names.e(index);

        if (descriptions != null && descriptions.R() > index) {
          item.i = (string)descriptions.e(index);
        }
        if (defaults != null && defaults.R() > index) {
          item.J = (string)defaults.e(index);
        }
        // A nulldefault of "true" overrides the default read just above and sets J to null, so the
        // attribute counts as having no default; any other value keeps J.
        if (nullDefaults != null && nullDefaults.R() > index) {
          item.J = StringEqualsProxy.Q<string,string> ((string)nullDefaults.e(index), "true", 171, 145) ? null : item.J;
        }
        if (sources != null && sources.R() > index) {
          item.E = (string)sources.e(index);
        }
        if (styles != null && styles.R() > index) {
          item.g = (string)styles.e(index);
        }
        if (groups != null && groups.R() > index) {
          item.P = (string)groups.e(index);
        }
        if (types != null && types.R() > index) {
          item.t = (string)types.e(index);
        }
        if (others != null && others.R() > index) {
          item.F = (string)others.e(index);
        }
        if (aliases != null && aliases.R() > index) {
          item.X = (string)aliases.e(index);
        }
        if (required != null && required.R() > index) {
          // Only "true", after Http2ConnectionState.T, marks the attribute as required; any other
          // text sets y to false.
          item.y = StringEqualsProxy.Q<string,string> (Http2ConnectionState.T<string> ((string)required.e(index), 96, 'G'), "true", 732, 742);
        }
        if (valueLists != null && valueLists.R() > index) {
          string valueList = (string)valueLists.e(index);
          // The allowed-values text is split on commas and each entry is trimmed in place, so "a,
          // b" becomes "a" and "b".
          item.cmy = CO.Ug (valueList, ",");

          for (int v = 0; v < item.cmy.R(); v ++) {
            string allowed = (string)item.cmy.e(v);
            item.cmy.E (allowed.Trim(), v);
          }
        }
        target.Add (item);
      }
    }

    /// <summary>
    /// Builds one spreadsheet row with two string cells; both the name and the value pass through
    /// CO.X before they are placed in the cells.
    /// </summary>
    private EF BuildExcelRow (string name, string value) {
      EF row = new EF();
      row.l ("\n   <Row ss:AutoFitHeight='0'>");
      row.l ("\n    <Cell><Data ss:Type='String'>" + CO.X(name) + "</Data></Cell>");
      row.l ("\n    <Cell><Data ss:Type='String'>" + CO.X(value) + "</Data></Cell>");
      row.l ("\n   </Row>");
      return row;
    }

    /// <summary>
    /// Builds the plain-text usage page for the "infocon" format: a header with name, description
    /// and methods, then the attribute sections.
    /// </summary>
    private string BuildUsageText () {
      string text = "";
      bool hasOptional = false, hasRequired = false;

      string requiredText = "";
      string optionalText = "";

      text = text + "\n\n Usage Info \n";
      text = text + "-------------\n\n";
      text = text + " " + PadLabel("Name") + DisplayName() + "\n";
      text = text + " " + PadLabel("Description") + I + "\n";
      text = text + " " + PadLabel("Methods") + allowedMethods + "\n";

      // Without data attributes the page lists required inputs, optional inputs and outputs; with
      // any data attribute, only the data attributes are listed.
      if (csu.R() == 0) {
        // A single pass sorts inputs into two buffers, so required ones print first and each group
        // keeps declaration order.
        for (int k = 0; k < b.R(); k++) {
          CL input = (CL) b.e (k);

          if (input.y == false) {
            optionalText = optionalText + FormatAttribute (input);
            hasOptional = true;
          } else {
            hasRequired = true;
            requiredText = requiredText + FormatAttribute (input);
          }
        }

        // A section heading is printed only when that group has at least one entry.
        if (hasRequired) {
          text = text + "\n Required Input Attributes ";
          text = text + "\n---------------------------\n\n";
          text = text + requiredText;
        }

        if (hasOptional) {
          text = text + "\n Optional Input Attributes ";
          text = text + "\n---------------------------\n\n";
          text = text + optionalText;
        }

        // The output heading is written just before the first output, so an operation with no
        // outputs gets no output section.
        for (int k = 0; k < this.a.R(); k++) {
          if (k == 0) {
            text = text + "\n Output Attributes ";
            text = text + "\n-------------------\n\n";
          }

          CL output = (CL) this.a.e(k);
          text = text + FormatAttribute (output);
        }
      } else {
        // Data attributes get the same per-attribute layout from FormatAttribute as inputs and
        // outputs.
        for (int k = 0; k < csu.R(); k++) {
          if (k == 0) {
            text = text + "\n Data Attributes ";
            text = text + "\n-------------------\n\n";
          }

          CL attr = (CL) csu.e(k);
          text = text + FormatAttribute (attr);
        }
      }

      return text;
    }

    /// <summary>
    /// Builds an XML spreadsheet with a parameter table and a web query. The query posts the listed
    /// parameters back to this service and loads the first HTML table of the reply into a named
    /// range. The table's rows come from the request element c and from inputs that have fixed or
    /// required values.
    /// </summary>
    private string BuildExcelWorkbook (IFeedElement c, string j) {
      p names = new p();
      p values = new p();
      int columns = this.a.R();

      // With no outputs the result range still spans 10 columns.
      if (columns == 0) columns = 10;

      // The query targets the current service address, with j (@html or @html-x, chosen in O) as
      // the query string.
      string url = CO.g() + "?" + j;
      string postString = "";
      bool first = true;

      // Every key of the request element is a candidate row, except those that Fwa.K matches
      // against "@".
      p keys = (p)c.m ("*");

      for (int k = 0; k < keys.R(); k ++) {
        string key = (string) keys.e(k);

        if (Fwa.K<string,string> (key, "@", 'ȉ', 586)) continue;

        // Each value of a key gets its own row and its own post entry, numbered from 1. A key q
        // with two values posts q=["q1","q"] and q=["q2","q"], written with entities.
        p itemValues = (p)c.xU (key, true);
        for (int v = 0; v < itemValues.R(); v ++) {
          names.Add (key);
          values.Add ((string)itemValues.e(v));
          // The entry separator and quotes are written as &amp; and &quot; because the post string
          // is placed as element text inside the XML.
          if (first == false) postString = postString + "&amp;";
          postString = postString + CO.X(key) + "=[&quot;" + CO.X(key) + (v + 1) + "&quot;,&quot;" + CO.X(key) + "&quot;]";
          first = false;
        }
      }

      // Then inputs the caller did not supply are added, so the sheet shows every value the query
      // will post.
      for (int k = 0; k < b.R(); k ++) {
        CL input = (CL) b.e(k);
        object field = CO.bR (input.H);

        // Only inputs whose name resolves to a CM with both f and P false become rows.
        if (!(field is CM && !((CM)field).f && !((CM)field).P)) continue;

        // An optional input without a default is skipped; a required input without a default gets
        // an empty value cell.
        if (input.y == false && input.J == null) continue;
        // Names already taken from the request are not repeated.
        if (names.Contains (input.H)) continue;

        names.Add (input.H);
        values.Add (input.J == null ? "" : input.J);

        if (first == false) postString = postString + "&amp;";
        postString = postString + CO.X(input.H) + "=[&quot;" + CO.X(input.H) + "&quot;,&quot;" + CO.X(input.H) + "&quot;]";
        first = false;
      }

      // Row 1 is the header and rows 2 to n+1 hold the parameters; the result range begins three
      // rows after the last one. With 3 names the values sit in rows 2 to 4 and results land in
      // row 7.
      int rowCount = names.R() + 4;
      EF workbook = new EF();

      workbook.l ("\n<?xml version='1.0'?>");
      workbook.l ("\n<?mso-application progid='Excel.Sheet'?>");
      workbook.l ("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'");
      workbook.l ("\n xmlns:o='urn:schemas-microsoft-com:office:office'");
      workbook.l ("\n xmlns:x='urn:schemas-microsoft-com:office:excel'");
      workbook.l ("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");
      workbook.l ("");
      workbook.l ("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
      workbook.l ("\n  <Author>MelmeTro Excel Generator</Author>");
      workbook.l ("\n  <LastAuthor>MelmeTro Excel Generator</LastAuthor>");
      workbook.l ("\n  <Created>" + CO.v() + "</Created>");
      workbook.l ("\n  <Company>MelmeTro</Company>");
      workbook.l ("\n  <Version>12.00</Version>");
      workbook.l ("\n </DocumentProperties>");
      workbook.l ("\n <Styles>");

      workbook.l ("\n  <Style ss:ID='s82'>");
      workbook.l ("\n   <Borders>");
      workbook.l ("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
      workbook.l ("\n   </Borders>");
      workbook.l ("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
      workbook.l ("\n  </Style>");

      workbook.l ("\n  <Style ss:ID='s83'>");
      workbook.l ("\n   <Borders>");
      workbook.l ("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
      workbook.l ("\n   </Borders>");
      workbook.l ("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
      workbook.l ("\n  </Style>");
      workbook.l ("\n </Styles>");
      workbook.l ("\n");
      workbook.l ("\n <Worksheet ss:Name='" + DisplayName() + "'>");

      workbook.l ("\n  <Names>");
      // The named range covers the single row rowCount, from column 1 to column 'columns'; the
      // QueryTable below refers to it by this name.
      workbook.l ("\n   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='=" + DisplayName() + "!R" + rowCount + "C1:R" + rowCount + "C" + columns + "'/>");
      workbook.l ("\n  </Names>");
      workbook.l ("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");

      // The header row is written only before the first parameter row, so a sheet without
      // parameters has no header; the 25 empty cells carry the header style across the sheet.
      for (int k = 0; k < names.R(); k ++) {
        if (k == 0) {
          workbook.l ("\n   <Row ss:AutoFitHeight='0'>");
          workbook.l ("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
          workbook.l ("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");
          for (int cell = 0; cell < 25; cell++) workbook.l ("\n    <Cell ss:StyleID='s83'/>");
          workbook.l ("\n   </Row>");
        }

        // Each parameter row holds the name in column 1 and the value in column 2, which is the
        // column the query formulas read.
        workbook.l (BuildExcelRow ((string)names.e(k), (string)values.e(k)));
      }

      workbook.l ("\n  </Table>");
      workbook.l ("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
      workbook.l ("\n   <RefreshOnFileOpen/>");
      workbook.l ("\n   <Name>MelmeTro_Result_Range</Name>");
      workbook.l ("\n   <AutoFormatFont/>");
      workbook.l ("\n   <AutoFormatPattern/>");
      workbook.l ("\n   <QuerySource>");
      workbook.l ("\n    <QueryType>Web</QueryType>");
      workbook.l ("\n    <EnableRedirections/>");
      workbook.l ("\n    <RefreshedInXl9/>");
      workbook.l ("\n    <URLString x:HRef='" + CO.X(url) + "'/>");
      workbook.l ("\n    <WebPostString>" + postString + "</WebPostString>");
      workbook.l ("\n    <HTMLTables>");
      workbook.l ("\n     <Number>1</Number>");
      workbook.l ("\n    </HTMLTables>");
      workbook.l ("\n    <VersionLastEdit>3</VersionLastEdit>");
      workbook.l ("\n    <VersionLastRefresh>3</VersionLastRefresh>");

      // One query parameter per row, in row order: the k-th parameter is named after its key plus
      // k+1 and reads column 2 of row k+2, the row just after the header offset.
      for (int k = 0; k < names.R(); k ++) {
        string key = (string)names.e(k);

        workbook.l ("\n    <Parameter>");
        workbook.l ("\n     <Name>" + CO.X(key) + (k + 1) + "</Name>");
        workbook.l ("\n     <SQLType>Character</SQLType>");
        workbook.l ("\n     <ParameterType>Formula</ParameterType>");
        workbook.l ("\n     <Formula>" + DisplayName() + "!R" + (k + 2) + "C2</Formula>");
        workbook.l ("\n     <NonDefaultName/>");
        workbook.l ("\n     <RefreshOnChange/>");
        workbook.l ("\n    </Parameter>");
      }

      workbook.l ("\n   </QuerySource>");
      workbook.l ("\n  </QueryTable>");
      workbook.l ("\n </Worksheet>");
      workbook.l ("\n</Workbook>");

      return workbook.ToString();
    }

    /// <summary>
    /// Builds the mobile form page for the "phoneinfo" format: a page header, the description, then
    /// a form that splits inputs into required and optional sections.
    /// </summary>
    private string BuildPhonePage()
    {
      EF page = new EF();
      string title = OperationTitle;

      // Falls back to DisplayName only when the title is null; an empty title is used as it is.
      if (title == null)
        title = DisplayName();

      page.l(nEp.O(title));
      page.l("<div data-role=\"page\">\n  <div data-role=\"header\">\n");
      page.l("    <h1>").l(title).l("</h1>\n");
      page.l("  </div>\n");
      page.l("  <p>").l(I).l("</p>\n");

      EF required = new EF();
      EF optional = new EF();

      for (int k = 0; k < b.R(); k++)
      {
        CL input = (CL)b.e(k);
        // Inputs whose field is missing or has f or P set get no form control.
        CM field = (CM)CO.bR(input.H);

        if (field == null || field.f || field.P)
          continue;

        // nEp.o builds one control from the input's name, a positional id (id0, id1, ...), style,
        // default, description and value list.
        object html = nEp.o
        (
          input.H,
          "id" + k,
          input.g,
          input.J,
          input.i,
          input.cmy
        );

        // Required inputs are shown openly; optional ones are collected for the collapsed block
        // below.
        if (input.y == true)
          required.l(html as string);
        else
          optional.l(html as string);
      }

      // The form posts back to the current service address with @phone as the query string.
      page.l("  <form action=\"").l(CO.g() + "?@phone").l("\" method=\"post\">\n");

      // Each section is written only when its buffer's x is positive; the optional inputs go
      // inside a collapsible block that starts collapsed.
      if (required.x > 0)
      {
        page.l("    <h3>Required Parameters</h3>\n");
        page.l(required);
      }

      if (optional.x > 0)
      {
        page.l("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
        page.l(optional);
        page.l("</div>\n");
      }

      page.l("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");
      // Closes the page with nEp.Q, matching the nEp.O header written at the top.
      page.l(nEp.Q());

      return page.ToString();
    }

    /// <summary>
    /// Parses a definition from script text with vY.aa; the parser calls l for each section it
    /// reads. The input, output and data lists are replaced first, but csw and csx are kept, so
    /// namespaces add to those already present. Text that CO.m accepts changes nothing.
    /// </summary>
    public void H (string c) {
      if (CO.m(c)) { return; }

      b = new p();
      a = new p();
      csu = new p();

      // Any exception from the parser is discarded, and the lists keep whatever was added before
      // it.
      try {
        parser = new vY (this,this);
        parser.@as (true);
        parser.aa (c);
      } catch (System.Exception) {
      }
    }

    /// <summary>
    /// Same as H, but first builds an L from the text: when its P() is true the text goes to
    /// parser.ai instead of aa.
    /// </summary>
    public void B (string c) {
      if (CO.m(c)) { return; }

      b = new p();
      a = new p();
      csu = new p();

      try {
        parser = new vY (this,this);
        parser.@as (true);
        // An exception while building or testing L falls through to aa; an exception from the
        // chosen parse is discarded, as in H.
        try {
          L script = new L (c);

          if (script.P()) {
            parser.ai (c);
            return;
          }
        } catch (System.Exception) { }
        parser.aa (c);
      } catch (System.Exception) {
      }
    }

    /// <summary>
    /// Writes the operation description into the response c in the form named by c.cty.cns; any
    /// unmatched or null format key gives the default feed view.
    /// </summary>
    public void O (nnH c) {
      // Each named format stores its complete text in c.cty.o through Su.hd; the default branch
      // instead adds entries to the feed elements of c.
      if (c.cty.cns != null && StringEqualsProxy.Q<string,string> (c.cty.cns, "infocon", 189, 135)) {
        string usage = BuildUsageText();
        c.cty.o = Su.hd (usage);
      } else
      if (c.cty.cns != null && StringEqualsProxy.Q<string,string> (c.cty.cns, "wsdl", 513, 571)) {
        // The WSDL text comes from nRY, which receives this definition and the request element.
        string wsdl = new nRY().S(this, c.bA());
        c.cty.o = Su.hd (wsdl);
      } else
      if (c.cty.cns != null && StringEqualsProxy.Q<string,string> (c.cty.cns, "googlegadgetinfo", 406, 428)) {
        string gadget = BuildGadgetXml();

        // The content type is set only when yx("") returns a header element.
        if (c.yx("") != null)
          c.yx("").xo ("Content-Type", "application/xml");
        c.cty.o = Su.hd (gadget);
      } else
      if (c.cty.cns != null && StringEqualsProxy.Q<string,string> (c.cty.cns, "iqy", 309, 271)) {
        // The spreadsheet's web query asks for @html, or @html-x when CO.K finds ex_non_rss on the
        // request state.
        string target = "@html";
        if (CO.K("ex_non_rss", c.cty)) {
          target = "@html-x";
        }
        string workbook = BuildExcelWorkbook (c.bA(), target);

        if (c.yx("") != null) {
          c.yx("").xo ("Content-Type", "application/vnd.ms-excel");
          // The download is offered as an attachment named after DisplayName with an .xml
          // extension.
          c.yx("").xo ("Content-Disposition", "attachment; filename=" + DisplayName() + ".xml");
        }
        c.cty.o = Su.hd (workbook);
      } else
      if (c.cty.cns != null && StringEqualsProxy.Q<string,string> (c.cty.cns, "infoxml", 493, 471)) {
        c.cty.o = Su.hd (WS());
      } else
      if (c.cty.cns != null && StringEqualsProxy.Q<string,string> (c.cty.cns, "info-j", 792, 802)) {
        c.yx("").xo ("Content-Type", "application/json;charset=utf-8");
        c.cty.o = Su.hd (WW());
      } else
      if (c.cty.cns != null && StringEqualsProxy.Q<string,string> (c.cty.cns, "phoneinfo", 794, 800)) {
        c.cty.o = Su.hd (BuildPhonePage());
      } else {
        // Default view: channel-level metadata, then one item per summary, data attribute, input,
        // namespace and output, as allowed by the mode e.
        string title = "";
        string description = "";

        // An empty or null title falls back to DisplayName, and an empty or null description
        // becomes a generated sentence that names the operation.
        if (OperationTitle == null || StringEqualsProxy.Q<string,string> (OperationTitle, "", 778, 816)) {
          title = DisplayName();
        } else {
          title = OperationTitle;
        }

        if (I == null || StringEqualsProxy.Q<string,string> (I, "", 546, 536)) {
          description = "Usage information for the operation " + DisplayName() + ".";
        } else {
          description = I;
        }

        // When cto is set, the usage notes replace whatever description was chosen above, each
        // followed by a space.
        if (cto == true) {
          description = "";

          for (int k = 0; k < usageNotes.Length; k ++) {
            description = description + usageNotes[k] + " ";
          }
        }

        // Channel metadata is written in every mode, before any items.
        IFeedElement channel = (IFeedElement) c.bb();
        channel.xo ("rss:title", title);
        channel.xo ("rss:description", description);
        channel.xo ("info:methods", allowedMethods);
        channel.xo ("info:keywords", ctb);
        channel.xo ("info:url", this.p);
        channel.xo ("info:treatas", cte);
        channel.xo ("info:properties", ctg);
        channel.xo ("info:connection", ConnectionSetting);
        channel.xo ("info:restrictuser", UserRestriction);
        channel.xo ("info:restrictrole", RoleRestriction);

        // One item element is reused for every entry: RW("*") is called on it before each new
        // entry, and c.yj adds it once filled.
        IFeedElement item = (IFeedElement) c.bm();
        item.xG ("info", "http://www.melmetro.com/ns?BeldeVio/v2/info");

        // The summary entry, including every OtherAttributes pair as other:key, is added only in
        // mode o.
        if (e == o) {
          item.xo ("info:type", "summary");
          item.xo ("info:name", title);
          item.xo ("info:title", title);
          item.xo ("info:description", description);
          item.xo ("info:methods", allowedMethods);
          item.xo ("info:keywords", ctb);
          item.xo ("info:url", this.p);
          item.xo ("info:treatas", cte);
          item.xo ("info:properties", ctg);
          item.xo ("info:connection", ConnectionSetting);
          item.xo ("info:restrictuser", UserRestriction);
          item.xo ("info:restrictrole", RoleRestriction);

          a other = (a) OtherAttributes.k();
          while (other.l()) {
            string key = (string) other.A();
            string value = (string) OtherAttributes.K (key);
            item.xo ("other:" + key, value);
          }
          c.yj (item);
        }

        // Names of data attributes emitted below; inputs with the same name are skipped later, so
        // a name is never described twice.
        p dataNames = new p();
        if (csu.R() != 0) {
          for (int k = 0; k < csu.R(); k ++) {
            item.RW ("*");
            CL attr = (CL) csu.e(k);

            // CO.UP checks each name against the filter f; names it rejects are left out.
            if (CO.UP (attr.H, f)) {
              item.xo ("info:type", "data");
              item.xo ("info:name", attr.H);
              dataNames.Add (attr.H);
              item.xo ("info:datatype", attr.t);
              item.xo ("info:description", attr.i);
              item.xo ("info:required", attr.y ? "true" : "false");
              item.xo ("info:iskey", "" + attr.cmz);
              item.xo ("info:isreadonly", "" + attr.cna);
              item.xo ("info:normalized", "" + attr.cnb);
              item.xo ("info:isnullable", "" + attr.f);
              item.xo ("info:properties", attr.l);
              item.xo ("info:columnsize", attr.k);
              item.xo ("info:other", attr.F);
              item.xo ("info:alias", attr.X);
              item.xo ("info:scale", attr.n);
              item.xo ("info:references", attr.D);

              if (attr.cmy != null && attr.cmy.R() > 0)
                item.xq ("info:value", attr.cmy);

              // info:default is always written, as null when there is no default, so every data
              // entry has the key.
              if (attr.J != null)
                item.xo ("info:default", attr.J);
              else
                item.xo ("info:default", (string) null);

              // Free-form pairs from the 'other' entries of the definition are published as
              // other:key.
              a other = (a) attr.A.k();
              while (other.l()) {
                string key = (string) other.A();
                string value = (string) attr.A.K (key);
                item.xo ("other:" + key, value);
              }
              c.yj (item);
            }
          }
        }

        // Inputs are described in modes o and W.
        if (e == o || e == W) {
          for (int k = 0; k < b.R(); k ++) {
            item.RW ("*");
            CL input = (CL) b.e(k);

            if (CO.UP (input.H, f) && !dataNames.Contains (input.H)) {
              item.xo ("info:type", "input");
              item.xo ("info:name", input.H);
              item.xo ("info:datatype", input.t);
              item.xo ("info:description", input.i);
              item.xo ("info:required", input.y ? "true" : "false");
              item.xo ("info:group", "" + input.P);
              item.xo ("info:source", input.E);
              item.xo ("info:style", input.g);
              item.xo ("info:other", input.F);
              item.xo ("info:alias", input.X);

              if (input.cmy != null && input.cmy.R() > 0)
                item.xq ("info:value", input.cmy);

              if (input.J != null)
                item.xo ("info:default", input.J);
              else
                item.xo ("info:default", (string) null);

              a other = (a) input.A.k();
              while (other.l()) {
                string key = (string) other.A();
                string value = (string) input.A.K (key);
                item.xo ("other:" + key, value);
              }
              c.yj (item);
            }
          }
        }

        // Namespaces and outputs are described only when the operation has no data attributes.
        if (csu.R() == 0) {
          if (e == o || e == h) {
            for (int k = 0; k < csw.R(); k ++) {
              item.RW ("*");
              // csw and csx share indexes, so entry k pairs prefix k with URI k.
              string prefix = (string) csw.e(k);
              string uri = (string) csx.e(k);
              item.xo ("info:prefix", prefix);
              item.xo ("info:namespace", uri);
              item.xo ("info:type", "namespace");
              c.yj (item);
            }
          }

          if (e == o || e == css) {
            for (int k = 0; k < this.a.R(); k ++) {
              int colon = 0;
              item.RW ("*");
              CL output = (CL) this.a.e(k);

              if (CO.UP (output.H, f)) {
                string prefix = "";
                string name = output.H;

                // A name with a colon is split into prefix and local name; a name without one
                // takes the first declared prefix, if any. With csw ["geo"], "lat" is published as
                // "geo:lat".
                if ((colon = StringIndexOfProxy.V<string> (name, ':', '̸', 885)) != -1) {
                  prefix = Ek.M (name, 0, colon);
                  name = Ek.n (name, colon + 1);
                } else if (csw.R() > 0) {
                  prefix = (string) csw.e(0);
                }

                item.xo ("info:type", "output");
                item.xo ("info:name", (prefix.Length == 0 ? "" : prefix + ":") + name);
                item.xo ("info:datatype", output.t);
                item.xo ("info:description", output.i);
                item.xo ("info:columnsize", output.k);
                item.xo ("info:other", output.F);
                item.xo ("info:alias", output.X);

                // When there is a prefix, the loop looks up its URI. n ends equal to csw.R() only
                // when no prefix matched, and then the fixed anonymous namespace is written
                // instead.
                if (CO.m (prefix) == false) {
                  int n;
                  for (n = 0; n < csw.R(); n ++) {
                    if (StringEqualsProxy.Q<string,string> (prefix, (string) csw.e(n), 245, 207)) {
                      item.xo ("info:ns", (string) csx.e(n));
                      break;
                    }
                  }

                  if (n == csw.R())
                    item.xo ("info:ns", "http://www.melmetro.com/ns?BeldeVio/v2/anonymous/");
                }

                a other = (a) output.A.k();
                while (other.l()) {
                  string key = (string) other.A();
                  string value = (string) output.A.K (key);
                  item.xo ("other:" + key, value);
                }
                c.yj (item);
              }
            }
          }
        }
      }
    }

    private string BuildGadgetXml () {
      string height = "600";
      string width = "800";
      string author = "MelmeTro Gadget Generator";
      string authorEmail = "info@melmetro.com";
      string scrolling = "true";
      string icon = "http://melmetro.com/favicon.ico";
      string titleUrl = "http://www.melmetro.com";
      string xml = "";
      string href = CO.g();

      href = href + "?@igoogle";
      xml = xml + "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
      xml = xml + "\n\t<Module>";
      xml = xml + "\n\t\t<ModulePrefs title=\"" + OperationTitle + "\"";
      xml = xml + "\n\t\t\t title_url=\"" + titleUrl + "\"";
      xml = xml + "\n\t\t\t height=\"" + height + "\"";
      xml = xml + "\n\t\t\t width=\"" + width + "\"";
      xml = xml + "\n\t\t\t author=\"" + author + "\"";
      xml = xml + "\n\t\t\t author_email=\"" + authorEmail + "\"";
      xml = xml + "\n\t\t\t scrolling=\"" + scrolling + "\">";
      xml = xml + "\n\t\t\t<Icon>" + icon + "</Icon>";
      xml = xml + "\n\t\t</ModulePrefs>";

      for (int k = 0; k < b.R (); k ++) {
        CL input = (CL) b.e (k);
        string datatype = "string";
        string required = "false";
        string enumValues = "";

        if (input.y == true)
          required = "true";

        // An input with a value list becomes an enum preference with one EnumValue per entry;
        // otherwise it is a string preference.
        if (input.cmy != null && input.cmy.R() > 0) {
          for (int v = 0; v < input.cmy.R(); v ++) {
            enumValues = enumValues + "\n\t\t\t<EnumValue value=\"" + input.cmy.e(v) + "\"/>";
          }

          datatype = "enum";
        }

        xml = xml + "\n\t\t<UserPref name=\"" + input.H + "\" display_name=\"" + input.i + "\"";
        xml = xml + " datatype=\"" + datatype + "\"";
        // A null default is written as an empty attribute value, because concatenating null gives
        // an empty string.
        xml = xml + " default_value=\"" + input.J + "\"";
        xml = xml + " required=\"" + required;
        if (enumValues.Length > 0)
          xml = xml + "\">" + enumValues + "\n\t\t</UserPref>";
        else
          xml = xml + "\"/>";
      }

      xml = xml + "\n\t\t<Content preferred_width=\"" + width + "\" preferred_height=\"" + height + "\" type=\"url\" href=\"" + href + "\"/>";
      xml = xml + "\n\t</Module>";

      return xml;
    }

    /// <summary>
    /// This handler and the other empty handlers below change no state here; only l acts on parse
    /// events.
    /// </summary>
    public void lk (string c) {
    }

    public void lt (string c) {
    }

    /// <summary>
    /// Parser callback for a completed section. j names the section (info, input, attr, ns or
    /// output), and its entries are read from the running parser's bfy list, each with name K(),
    /// value C() and kind f().
    /// </summary>
    public void l (string c, string j, string m, bool n) {
      vj list = (vj) parser.bfy;

      if (StringEqualsProxy.Q<string,string> (j, "info", 370, 328)) {
        for (int s = 0; s < list.B.R(); s++) {
          vH entry = (vH) list.B.e(s);
          // Entry names pass through Http2ConnectionState.T before any comparison, here and in the
          // input, attr and ns branches.
          string name = Http2ConnectionState.T<string> (entry.K(), 853, 'Ͳ');
          string value = entry.C() as string;

          // Tests run in order and the first match wins. An entry of kind 'other' goes into
          // OtherAttributes only when its name matched none of the known keys. 'strict' and
          // 'validate' hold only when the value is "true", which gives validateSetting 1 or 0.
          if (Fwa.K<string,string> (name, "desc", 'o', 44))
            I = value;
          else if (Fwa.K<string,string> (name, "url", '\u008E', 205))
            this.p = value;
          else if (Fwa.K<string,string> (name, "title", 'π', 899))
            OperationTitle = value;
          else if (Fwa.K<string,string> (name, "style", 'ϥ', 934))
            styleName = value;
          else if (StringEqualsProxy.Q<string,string> (name, "link", 995, 985))
            csz = value;
          else if (Ek.p (name, "strict"))
            A = StringEqualsProxy.Q<string,string> (Http2ConnectionState.T<string> (value, 927, 'θ'), "true", 914, 936);
          else if (Ek.p (name, "treatas"))
            cte = value;
          else if (Ek.p (name, "keywords"))
            ctb = value;
          else if (Fwa.K<string,string> (name, "prop", 'ƾ', 509))
            ctg = value;
          else if (Ek.p (name, "validate"))
            validateSetting = StringEqualsProxy.Q<string,string> (Http2ConnectionState.T<string> (value, 19, '4'), "true", 313, 259) ? 1 : 0;
          else if (Ek.p (name, "compileoptions"))
            compileOptions = ParseCompileOptions (value);
          else if (Ek.p (name, "connection"))
            ConnectionSetting = value;
          else if (Ek.p (name, "restrictuser"))
            UserRestriction = value;
          else if (Ek.p (name, "restrictrole"))
            RoleRestriction = value;
          else if (StringEqualsProxy.Q<string,string> (entry.f (), "other", 204, 246))
            OtherAttributes.R (name, value);
        }
      } else
      if (StringEqualsProxy.Q<string,string> (j, "input", 549, 543)) {
        // Each 'input' section creates exactly one CL, which is appended to b after all its
        // entries have been applied.
        CL item = new CL();

        for (int s = 0; s < list.B.R(); s++) {
          vH entry = (vH) list.B.e(s);
          string name = Http2ConnectionState.T<string> (entry.K(), 914, 'ε');
          string value = entry.C() as string;
          string kind = Http2ConnectionState.T<string> (entry.f(), 780, '̫');

          // Kind 'other' is tested first, so such entries always go to the item's A map whatever
          // their name; after that the first name match wins, and a later entry for the same
          // property overwrites an earlier one.
          if (StringEqualsProxy.Q<string,string> (kind, "other", 904, 946))
            item.A.R (name, value);
          else if (Fwa.K<string,string> (name, "desc", 'ʾ', 765))
            item.i = value;
          else if (Fwa.K<string,string> (name, "nam", 'ϥ', 934))
            item.H = value;
          else if (Fwa.K<string,string> (name, "req", 'ȍ', 590))
            item.y = StringEqualsProxy.Q<string,string> (Http2ConnectionState.T<string> (value, 835, 'ͤ'), "true", 935, 925);
          else if (Fwa.K<string,string> (name, "def", '¤', 231))
            item.J = value;
          else if (Fwa.K<string,string> (name, "type", '\u0011', 82))
            item.t = value;
          else if (Fwa.K<string,string> (name, "value", 'ɺ', 569))
          {
            // The allowed-values text is split on commas, and each entry is replaced by its SE.V
            // result at the same index.
            item.cmy = CO.Ug (value, ",");

            for (int v = 0; v < item.cmy.R(); v ++) {
              string allowed = (string) item.cmy.e(v);
              item.cmy.E (SE.V<string> (allowed, 617, 601), v);
            }
          } else if (Fwa.K<string,string> (name, "style", 'Ǉ', 388))
            item.g = value;
          else if (StringEqualsProxy.Q<string,string> (name, "source", 357, 351) ||
              StringEqualsProxy.Q<string,string> (name, "src", 107, 81))
          {
            // Both 'source' and 'src' set E, but only if CO.bR resolves it.
            item.E = value;
            CM field = (CM) CO.bR (item.E);

            // E keeps the resolved field's L only when the field is a CM with neither f nor P set;
            // otherwise E becomes null.
            if (field != null && field.f != true && field.P != true)
              item.E = field.L;
            else item.E = null;
          } else if (StringEqualsProxy.Q<string,string> (name, "group", 709, 767))
            item.P = value;
          else if (Fwa.K<string,string> (name, "key", 'č', 334))
            item.cmz = StringEqualsProxy.Q<string,string> (Http2ConnectionState.T<string> (value, 616, 'ɏ'), "true", 758, 716);
          else if (Fwa.K<string,string> (name, "prop", 'ϓ', 912))
            item.l = value;
          else if (Fwa.K<string,string> (name, "other", 'π', 899))
            item.F = value;
          else if (Fwa.K<string,string> (name, "alias", 'Ρ', 994))
            item.X = value;
          else if (Fwa.K<string,string> (name, "validate", 'ʉ', 714))
            item.v = StringEqualsProxy.Q<string,string> (Http2ConnectionState.T<string> (value, 152, '¿'), "true", 355, 345) ? 1 : 0;
        }

        b.l (item);
      } else
      if (StringEqualsProxy.Q<string,string> (j, "attr", 99, 89)) {
        CL item = new CL();

        for (int s = 0; s < list.B.R(); s++) {
          vH entry = (vH) list.B.e(s);
          string name = Http2ConnectionState.T<string> (entry.K(), 474, 'ǽ');
          string kind = Http2ConnectionState.T<string> (entry.f(), 7, ' ');
          string value = entry.C() as string;

          // The same precedence as inputs applies, and decimaldigits, numericscale and scale all
          // set n, so the last of them seen wins.
          if (StringEqualsProxy.Q<string,string> (kind, "other", 548, 542))
            item.A.R (name, value);
          else if (Fwa.K<string,string> (name, "desc", '͛', 792))
            item.i = value;
          else if (Fwa.K<string,string> (name, "nam", 'ˁ', 642))
            item.H = value;
          else if (Fwa.K<string,string> (name, "style", 'ϡ', 930))
            item.g = value;
          else if (Fwa.K<string,string> (name, "req", 'ƶ', 501))
            item.y = StringEqualsProxy.Q<string,string> (Http2ConnectionState.T<string> (value, 838, '͡'), "true", 958, 900);
          else if (Fwa.K<string,string> (name, "def", '˲', 689))
            item.J = value;
          else if (Fwa.K<string,string> (name, "type", '϶', 949))
            item.t = value;
          else if (Fwa.K<string,string> (name, "value", 'ʨ', 747))
          {
            item.cmy = CO.Ug (value, ",");

            for (int v = 0; v < item.cmy.R(); v ++) {
              string allowed = (string) item.cmy.e(v);
              item.cmy.E (SE.V<string> (allowed, 705, 753), v);
            }
          } else if (Fwa.K<string,string> (name, "key", '̮', 877))
            item.cmz = StringEqualsProxy.Q<string,string> (Http2ConnectionState.T<string> (value, 880, '͗'), "true", 458, 496);
          else if (Fwa.K<string,string> (name, "readonly", 'ˈ', 651))
            item.cna = StringEqualsProxy.Q<string,string> (Http2ConnectionState.T<string> (value, 1022, 'ϙ'), "true", 659, 681);
          else if (Fwa.K<string,string> (name, "normalized", 'Ū', 297))
            item.cnb = StringEqualsProxy.Q<string,string> (Http2ConnectionState.T<string> (value, 518, 'ȡ'), "true", 637, 583);
          else if (Fwa.K<string,string> (name, "isnullable", '̎', 845))
            item.f = StringEqualsProxy.Q<string,string> (Http2ConnectionState.T<string> (value, 235, 'Ì'), "true", 174, 148);
          else if (Fwa.K<string,string> (name, "prop", 'Ʀ', 485))
            item.l = value;
          else if (Ek.p (name, "columnsize"))
            item.k = value;
          else if (Ek.p (name, "decimaldigits") || Ek.p (name, "numericscale") || Ek.p (name, "scale"))
            item.n = value;
          else if (Fwa.K<string,string> (name, "other", 'ȁ', 578))
            item.F = value;
          else if (Fwa.K<string,string> (name, "alias", 'ſ', 316))
            item.X = value;
          else if (Fwa.K<string,string> (name, "reference", 'ˡ', 674))
            item.D = value;
          else if (Fwa.K<string,string> (name, "validate", 'Α', 978))
            item.v = StringEqualsProxy.Q<string,string> (Http2ConnectionState.T<string> (value, 70, 'a'), "true", 713, 755) ? 1 : 0;
        }

        // Each 'attr' section adds one data attribute; any attr section turns the operation into a
        // data table for the views.
        csu.l (item);
      } else
      if (StringEqualsProxy.Q<string,string> (j, "ns", 410, 416)) {
        // A namespace section may give its prefix with a name matched by Fwa.K against "pref" and
        // its URI with a name starting "name"; later entries overwrite earlier ones.
        CX ns = new CX();

        for (int s = 0; s < list.B.R(); s++) {
          vH entry = (vH) list.B.e(s);
          string name = Http2ConnectionState.T<string> (entry.K(), 868, '̓');
          string value = entry.C() as string;

          if (Fwa.K<string,string> (name, "pref", '\u0012', 81))
            ns.e = value;
          else if (name.StartsWith ("name"))
            ns.j = value;
        }

        // ns.y receives the prefix and URI before this class decides whether to keep the pair.
        ns.y (ns.e, ns.j);

        // Only namespaces with a prefix are kept; both lists are appended together to stay
        // aligned, even when the URI is null.
        if (ns.e != null) {
          csw.l (ns.e);
          csx.l (ns.j);
        }
      } else
      if (j.Equals ("output")) {
        // Output names and kinds are lowercased with ToLower and compared with plain string
        // methods; entries that match no test are ignored.
        CL item = new CL();

        for (int s = 0; s < list.B.R(); s++) {
          vH entry = (vH) list.B.e(s);
          string name = entry.K().ToLower();
          string kind = entry.f().ToLower();
          string value = entry.C() as string;

          if (kind.Equals ("other"))
            item.A.R (name, value);
          else if (name.StartsWith ("desc"))
            item.i = value;
          else if (name.Equals ("name"))
            item.H = value;
          else if (name.StartsWith ("type"))
            item.t = value;
          else if (name.Equals ("group"))
            item.P = value;
          else if (Ek.p (name, "columnsize"))
            item.k = value;
          else if (name.StartsWith ("other"))
            item.F = value;
          else if (name.StartsWith ("alias"))
            item.X = value;
        }

        a.l (item);
      }
    }


    public void lU (string c) {
    }


    public void R (int c, string j) {
    }


    public void Y (string c, string[] j) {
    }

    public void lW (string c) {
    }

    public void lp (string c) {
    }

    public void ln (string c) {
    }

    public void k (string c, string j) {
    }

    public void x (string c, string j, string m, bool n) {
    }

    public void t (string c, string j) {
    }

    /// <summary>
    /// Formats one attribute for the usage text: the padded name and description, then optional
    /// lines for allowed values and the default.
    /// </summary>
    private string FormatAttribute (CL attr) {
      string text = "";

      text = text + " " + PadLabel(attr.H) + attr.i + "\n";

      if (attr.cmy != null && attr.cmy.R() > 0) {
        // The indent before the allowed values is an empty padded label, which lines the extra
        // lines up under the description column.
        text = text + " " + PadLabel("") + " Allowed Values : ";

        for (int v = 0; v < attr.cmy.R(); v ++) {
          if (v != 0)
            text = text + ", ";
          text = text + (string) attr.cmy.e(v);
        }

        text = text + "\n";
      }

      // A null J means no default, so nothing is printed; an empty J still prints a Default line.
      if (attr.J != null) {
        text = text + " " + PadLabel("") + " Default : " + attr.J + "\n";
      }

      return text;
    }

    private string PadLabel (string label) {
      // Left-aligns the label in 20 characters, so "Name" becomes "Name" plus 16 spaces followed
      // by " : "; longer labels are not cut.
      return System.String.Format ("{0,-20}", label) + " : ";
    }

    /// <summary>
    /// Returns the default namespace prefix, which w sets; it stays empty until then.
    /// </summary>
    public string r () {
      return ctc;
    }

    public string L () {
      return I;
    }

    /// <summary>
    /// Returns the live input list, not a copy; the same goes for the list accessors below.
    /// </summary>
    public p i () {
      return b;
    }

    /// <summary>
    /// Returns the namespace URI list, aligned with v().
    /// </summary>
    public p Q () {
      return csx;
    }

    /// <summary>
    /// Returns the live output list.
    /// </summary>
    public p N () {
      return a;
    }

    /// <summary>
    /// Returns the namespace prefix list, aligned with Q().
    /// </summary>
    public p v () {
      return csw;
    }

    /// <summary>
    /// Joins the source of every input whose source is not the empty string, each with a leading
    /// space; inputs with sources "a" and "b" give " a b".
    /// </summary>
    public string C () {
      string text = "";

      for (int j = 0; j < b.R(); j ++) {
        string source = ((CL)i().c(j)).E;

        if (StringEqualsProxy.Q<string,string> (source, "", 422, 412) == false) {
          text = text + " " + source;
        }
      }

      return text;
    }

    /// <summary>
    /// Prepares a data-table call. It reads the request body and the path into per-attribute
    /// values, checks each data attribute, then runs CheckInputs for the inputs and sets channel
    /// metadata. Returns the element holding the values gathered for the data attributes.
    /// </summary>
    public IFeedElement K (IFeedElement c, nnH j) {
      IFeedElement data = (IFeedElement) j.bb();
      // Post data is parsed into the request's _postdata element, whose f is set before parsing.
      IFeedElement post = (IFeedElement) j.yk("_postdata");
      post.f (true);
      IFeedElement pathInfo = new IFeedElement ("pathinfo_item");

      // When CO.UT can parse the data path into pathInfo, the response is marked FormatAsEntry.
      if (CO.UT (data.xW ("odata:path", false), pathInfo))
        CO.P ("FormatAsEntry", j.cty);

      bool isJson = false;
      string postData = data.xW ("odata:postdata", false);

      // Body text is taken from odata:postdata, then atom:postdata, then json:postdata; only the
      // last sets isJson for the parse.
      if (postData == null)
        postData = data.xW ("atom:postdata", false);
      if (postData == null) {
        postData = data.xW ("json:postdata", false);
        isJson = postData != null;
      }

      // A parsed body also marks the response FormatAsEntry.
      if (postData != null) {
        CO.y (j, post, postData, isJson);
        CO.FA (post);
        CO.P ("FormatAsEntry", j.cty);
      }

      IFeedElement item = new IFeedElement ("info_item");
      p keyNames = new p();

      // Every data attribute must resolve to a known field; one that does not aborts the whole
      // call.
      for (int k = 0; k < csu.R(); k ++) {
        CL attr = (CL) csu.e(k);
        CM field = (CM) CO.bR (jO.G<string,string,string> (attr.H, " ", "", 783, '̐'));

        if (field == null)
          throw new ua ("mirorel:info_check",
            "Info could not be processed. An invalid attribute name '" + attr.H + "' was used.");

        // Key fields are collected so a single key can take its value from the path below.
        if (attr.cmz == true)
          keyNames.Add (field.L);

        if (field.f == false && field.P == false) {
          // Lookup order: body by alias (or by name when the alias fails CO.m's test), body by
          // field.L, body by field.a, then the request element by field.L and by field.a.
          string value = post.xW (CO.m (attr.X) ? attr.H : attr.X, false);

          if (value == null)
            value = post.xW (field.L, false);
          if (value == null)
            value = post.xW (field.a, false);

          // A path value for the field is copied into the data channel under odatapath: so later
          // steps can find it.
          if (pathInfo.S (field.L) != null)
            data.xq ("odatapath:" + field.L, pathInfo.S (field.L));

          // More than one request value for the field is an error, even when the body already
          // supplied one.
          int count = c.xt (field.L, true);
          if (count > 1) {
            throw new ua ("mirorel:info_check", "The data table " + DisplayName() + " expects a single value for the attribute '" + attr.H + "'. More than one value was provided.");
          }

          if (value == null)
            value = c.S (field.L);
          if (value == null)
            value = c.S (field.a);

          if (value != null) {
            if (attr.cmy != null && attr.cmy.R() > 0) {
              int v;
              string allowed = "";
              // v stops at the first allowed value that matches; v reaching the list length means
              // no match. By then 'allowed' holds the whole list, comma separated, for the
              // message.
              for (v = 0; v < attr.cmy.R(); v ++) {
                if (v != 0) allowed = allowed + ", ";
                allowed = allowed + (string) attr.cmy.e(v);

                if (StringEqualsProxy.Q<string,string> (value, (string) attr.cmy.e(v), 752, 714))
                  break;
              }

              if (v == attr.cmy.R()) {
                throw new ua ("mirorel:info_check", "The data table " + DisplayName()
                  + " expects one of the following as a value for the attribute '" + attr.H + "'. "
                  + "The eligible values are: " + allowed);
              }
            }

            // Markup screening runs when either the operation-wide or the per-attribute setting
            // enables it; a value that IsSafeInput rejects throws.
            if (IsValidating (validateSetting) || IsValidating (attr.v)) {
              if (IsSafeInput (value) == false) {
                throw nFR.J ("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { attr.H, DisplayName() });
              }
            }
          }

          // The field is stored under field.L even when no value was found, so the key is always
          // present.
          item.xq (field.L, value);

        } else if (field.f == true) {
          // Fields with f set take every request value stored under field.a; each one is checked
          // against the value list and the screening.
          p values = c.xU (field.a, true) as p;

          if (values != null) {
            for (int n = 0; n < values.R(); n ++) {
              string value = (string) values.c(n);

              if (attr.cmy != null && attr.cmy.R() > 0) {
                int v;
                string allowed = "";
                for (v = 0; v < attr.cmy.R(); v ++) {
                  if (v != 0) allowed = allowed + ", ";
                  allowed = allowed + (string) attr.cmy.e(v);

                  if (StringEqualsProxy.Q<string,string> (value, (string) attr.cmy.e(v), 895, 837))
                    break;
                }

                if (v == attr.cmy.R()) {
                  throw new ua ("mirorel:info_check", "The operation " + DisplayName()
                    + " expects one of the following as a value for the attribute '" + attr.H + "'. "
                    + "The eligible values are: " + allowed);
                }
              }

              if (IsValidating (validateSetting) || IsValidating (attr.v)) {
                if (IsSafeInput (value) == false)
                  throw nFR.J ("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { attr.H, DisplayName() });
              }
            }
          }

          // The whole list is stored under field.a; it may be null when the request has none.
          item.xq (field.a, values);
        } else
          throw new ua ("mirorel:info_check",
            "Info could not be processed. An invalid attribute name '" + attr.H + "' was used.");
      }

      // With exactly one key field that got no value, the path's _defaultVALUE becomes that key's
      // odatapath value; composite keys never use it.
      if (keyNames.R() == 1 &&
          item.S ((string) keyNames.e(0)) == null &&
          pathInfo.xW ("_defaultVALUE", false) != null)
      {
        data.xq ("odatapath:" + keyNames.e(0), pathInfo.xW ("_defaultVALUE", false));
      }

      // Inputs are checked with a null path, so inputs with a source get no value from a path
      // here.
      CheckInputs (j, item, c, null);

      data.xq ("_opname", DisplayName());

      // Channel title, description and link are set after all checks, so a failed check leaves
      // them unchanged.
      if (OperationTitle.Length > 0) {
        data.xo ("rss:title", OperationTitle);
      } else {
        data.xo ("rss:title", DisplayName());
      }

      data.xo ("rss:description", I);

      if (data.O ("rss:link") == 0) {
        if (csz.Length > 0) {
          data.xo ("rss:link", csz);
        }
        else {
          string link = CO.g() + "?@html";
          if (link.Length > 0) {
            data.xo ("rss:link", link);
          }
        }
      }

      return item;
    }

    /// <summary>
    /// Copies each declared input from source to target after checking it, and throws on any rule
    /// broken. A field with neither f nor P takes one value; a field with f takes a list. Otherwise
    /// every source attribute that xp matches to the input name is copied under its own name.
    /// </summary>
    private void CheckInputs (nnH request, IFeedElement target, IFeedElement source, string path) {
      for (int q = 0; q < b.R(); q ++) {
        CL input = (CL) b.e(q);
        // The input name is passed through jO.G before lookup; an input whose field cannot be
        // resolved aborts the call.
        string fieldName = jO.G<string,string,string> (input.H, " ", "", 320, 'ş');
        CM field = CO.bR (fieldName) as CM;

        if (field == null)
          throw nFR.J ("mirorel:info_check", "The inputs could not be processed. An invalid attribute name '{0}' was used.", new object[] { input.H });

        if (field.f == false && field.P == false) {
          bool found = false;
          string value = null;

          // Exactly one value counts as found; more than one is an error; none falls through to
          // the source path and then the default.
          int count = source.xt (field.a, true);
          if (count == 1) {
            found = true;
            value = source.S (field.a);

            if (input.cmy != null && input.cmy.R() > 0) {
              int v;
              string allowed = "";
              for (v = 0; v < input.cmy.R(); v ++) {
                if (v != 0) allowed = allowed + ", ";
                allowed = allowed + (string) input.cmy.e(v);

                if (StringEqualsProxy.Q<string,string> (value, (string) input.cmy.e(v), 1003, 977))
                  break;
              }

              if (v == input.cmy.R()) {
                throw nFR.J ("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", new object[] { DisplayName(), input.H, allowed });
              }
            }

            if (IsValidating (validateSetting) || IsValidating (input.v))
              if (IsSafeInput (value) == false)
                throw nFR.J ("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { input.H, DisplayName() });
          } else if (count > 1)
            throw nFR.J ("mirorel:info_check", "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", new object[] { DisplayName(), input.H });

          // Only with no request value, a usable source and a non-null path, iv(path).w(input.E)
          // may supply one; w passes its path, while K(IFeedElement, nnH) passes null.
          if (found == false && CO.m (input.E) == false) {
            string sourced = null;
            if (path != null) {
              sourced = new iv (path).w (input.E);
            }

            if (sourced != null) {
              value = sourced;
              found = true;
            }
          }

          // A default is used only when neither the request nor the path gave a value; it is not
          // checked against the value list or screened.
          if (found == false && input.J != null) {
            value = input.J;
            found = true;
          }

          // A required input fails only when no value came from the request, path or default.
          if (input.y == true && found == false) {
            throw nFR.J ("mirorel:info_check", "The attribute {0} is required by {1}.", new object[] { input.H, DisplayName() });
          }

          // Inputs with no value are left out of target entirely.
          if (found == true) {
            target.xq (field.a, value);
          }
        } else
          if (field.f == true) {
            p values = source.xU (field.a, true) as p;

            // A required list field needs at least one value; an empty or missing list fails.
            if (input.y == true && (values == null || values.R() == 0)) {
              throw nFR.J ("mirorel:info_check", "The attribute {0} is required by {1}.", new object[] { input.H, DisplayName() });
            }

            if (values != null) {
              for (int n = 0; n < values.R(); n ++) {
                string value = (string) values.c(n);

                if (input.cmy != null && input.cmy.R() > 0) {
                  int v;
                  string allowed = "";
                  for (v = 0; v < input.cmy.R(); v ++) {
                    if (v != 0) allowed = allowed + ", ";
                    allowed = allowed + (string) input.cmy.e(v);

                    if (StringEqualsProxy.Q<string,string> (value, (string) input.cmy.e(v), 337, 363))
                      break;
                  }

                  if (v == input.cmy.R()) {
                    throw nFR.J ("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { DisplayName(), input.H, allowed });
                  }
                }

                if (IsValidating (validateSetting) || IsValidating (input.v)) {
                  if (IsSafeInput (value) == false) {
                    throw nFR.J ("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { input.H, DisplayName() });
                  }
                }
              }
            }

            target.xq (field.a, values);
          } else {
            // For this kind the input name is matched against the source attribute names through
            // xp. Each match is checked and copied under its own name, and a required input needs
            // at least one match.
            p matches = (p) source.xp (input.H, true);

            if (input.y == true && matches.R() == 0) {
              throw nFR.J ("mirorel:info_check", "At least one attribute matching {0} is required to call the operation {1}.", new object[] { input.H, DisplayName() });
            }

            for (int n = 0; n < matches.R(); n ++) {
              string attrName = (string) matches.e(n);
              p values = (p) source.xU (attrName, true);

              if (values != null) {
                for (int r = 0; r < values.R(); r ++) {
                  string value = (string) values.c(r);

                  if (input.cmy != null && input.cmy.R() > 0) {
                    int v;
                    string allowed = "";
                    for (v = 0; v < input.cmy.R(); v ++) {
                      // In this branch the allowed values in the message are separated by newlines
                      // rather than commas.
                      allowed = allowed + (string) input.cmy.e(v) + "\n";

                      if (StringEqualsProxy.Q<string,string> (value, (string) input.cmy.e(v), 796, 806))
                        break;
                    }

                    if (v == input.cmy.R()) {
                      throw nFR.J ("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { DisplayName(), input.H, allowed });
                    }
                  }

                  if (IsValidating (validateSetting) || IsValidating (input.v)) {
                    if (IsSafeInput (value) == false) {
                      throw nFR.J ("mirorel:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { attrName, DisplayName() });
                    }
                  }
                }
              }

              target.xq (attrName, values);
            }
          }
      }
    }

    /// <summary>
    /// Prepares a normal call. It checks inputs using the request path for sourced values, sets
    /// channel title, description, link and treatas, and registers the namespaces. Returns the
    /// element with the checked input values.
    /// </summary>
    public IFeedElement w (IFeedElement c, nnH j) {
      IFeedElement namespaces = (IFeedElement) j.bm();
      IFeedElement data = (IFeedElement) j.bb();

      string path = j.cty.m;
      IFeedElement item = new IFeedElement ("info_item");
      CheckInputs (j, item, c, path);
      data.xq ("_opname", DisplayName());

      if (OperationTitle.Length > 0) {
        data.xo ("rss:title", OperationTitle);
      } else {
        data.xo ("rss:title", DisplayName());
      }

      data.xo ("rss:description", I);

      if (data.O ("rss:link") == 0) {
        if (csz.Length > 0) {
          data.xo ("rss:link", csz);
        } else {
          string link = CO.g() + "?@html";
          if (link.Length > 0) {
            data.xo ("rss:link", link);
          }
        }
      }

      if (data.O ("rss:treatas") == 0 && cte != null)
        data.xo ("rss:treatas", cte);

      // Namespaces are registered from last to first, so index 0 is handled last; it becomes the
      // default prefix and is stored in ctc.
      for (int k = csw.R() - 1; k >= 0 && k < csw.R(); k --) {
        string prefix = (string) csw.e(k);
        string uri = (string) csx.e(k);
        namespaces.xG (prefix, uri);

        if (k == 0) {
          namespaces.C (prefix);
          ctc = prefix;
        }
      }

      return item;
    }

    /// <summary>
    /// Writes the definition into c as the header attributes plus parallel lists, one list per
    /// property, each holding one entry per attribute; the element constructor reads these lists
    /// back through LoadAttributes.
    /// </summary>
    public void K (IFeedElement c) {
      c.xq ("info:operation", cta);
      c.xq ("info:operation@title", OperationTitle);
      c.xq ("info:operation@description", I);
      c.xq ("info:operation@methods", allowedMethods);

      // Without data attributes, namespaces, inputs and outputs are written; otherwise only the
      // data attributes.
      if (csu.R() == 0) {
        p prefixes = new p();
        p uris = new p();

        for (int n = 0; n < csw.R(); n ++) {
          prefixes.Add ((string) csw.e(n));
          uris.Add ((string) csx.e(n));
        }

        c.xq ("info:prefix", prefixes);
        c.xq ("info:prefix@ns", uris);

        p names = new p(),
          descriptions = new p(),
          defaults = new p(),
          sources = new p(),
          styles = new p(),
          groups = new p(),
          types = new p(),
          others = new p(),
          aliases = new p(),
          keys = new p(),
          valueLists = new p(),
          required = new p(),
          nullDefaults = new p();

        for (int n = 0; n < b.R(); n ++) {
          CL input = (CL) b.e(n);
          names.Add (input.H);
          descriptions.Add (input.i);

          // A missing default is written as an empty string with nulldefault "true", so it can be
          // told apart from an empty default.
          if (input.J == null) {
            defaults.Add ("");
            nullDefaults.Add ("true");
          } else {
            defaults.Add (input.J);
            nullDefaults.Add ("false");
          }

          sources.Add (input.E);
          styles.Add (input.g);
          groups.Add (input.P);
          types.Add (input.t);
          others.Add (input.F);
          aliases.Add (input.X);
          keys.Add (input.cmz ? "true" : "false");
          string valueList = "";

          // Allowed values are joined with commas and no spaces, so the list "a","b" becomes
          // "a,b".
          if (input.cmy != null && input.cmy.R() > 0) {
            for (int v = 0; v < input.cmy.R(); v ++) {
              if (v != 0)
                valueList = valueList + ",";

              valueList = valueList + (string) input.cmy.e(v);
            }
          }

          valueLists.Add (valueList);
          // Concatenating a bool gives "True" or "False"; LoadAttributes compares the required
          // entry with "true" after Http2ConnectionState.T.
          required.Add ("" + input.y);
        }

        c.xq ("info:input@name", names);
        c.xq ("info:input@description", descriptions);
        c.xq ("info:input@default", defaults);
        c.xq ("info:input@nulldefault", nullDefaults);
        c.xq ("info:input@source", sources);
        c.xq ("info:input@style", styles);
        c.xq ("info:input@group", groups);
        c.xq ("info:input@ds:type", types);
        c.xq ("info:input@other", others);
        c.xq ("info:input@alias", aliases);
        c.xq ("info:input@key", keys);
        c.xq ("info:input@required", required);

        p outputNames = new p(),
          outputTypes = new p(),
          outputDescriptions = new p(),
          outputOthers = new p(),
          outputAliases = new p();

        for (int n = 0; n < this.a.R(); n ++) {
          CL output = (CL) this.a.e(n);
          outputNames.Add (output.H);
          outputDescriptions.Add (output.i);
          outputTypes.Add (output.t);
          outputOthers.Add (output.F);
          outputAliases.Add (output.X);
        }

        c.xq ("info:output", outputNames);
        c.xq ("info:output@description", outputDescriptions);
        c.xq ("info:output@datatype", outputTypes);
        c.xq ("info:output@other", outputOthers);
        c.xq ("info:output@alias", outputAliases);
      } else {
        p names = new p(),
          descriptions = new p(),
          styles = new p(),
          types = new p(),
          others = new p(),
          aliases = new p(),
          keys = new p(),
          valueLists = new p(),
          readOnly = new p();

        for (int n = 0; n < csu.R(); n ++) {
          CL attr = (CL) csu.e(n);
          names.Add (attr.H);
          descriptions.Add (attr.i);
          styles.Add (attr.g);
          types.Add (attr.t);
          others.Add (attr.F);
          aliases.Add (attr.X);
          keys.Add (attr.cmz ? "true" : "false");
          readOnly.Add (attr.cna ? "true" : "false");
          string valueList = "";

          if (attr.cmy != null && attr.cmy.R() > 0) {
            for (int v = 0; v < attr.cmy.R(); v ++) {
              if (v != 0)
                valueList = valueList + ",";

              valueList = valueList + (string) attr.cmy.e(v);
            }
          }

          valueLists.Add (valueList);
        }

        c.xq ("info:attr@name", names);
        c.xq ("info:attr@description", descriptions);
        c.xq ("info:attr@style", styles);
        c.xq ("info:attr@xs:type", types);
        c.xq ("info:attr@other", others);
        c.xq ("info:attr@alias", aliases);
        c.xq ("info:attr@key", keys);
        c.xq ("info:attr@readonly", readOnly);
      }
    }

    /// <summary>
    /// Builds the info XML for the "infoxml" format: header attributes, then namespaces, inputs and
    /// outputs, or only the data attributes when there are any.
    /// </summary>
    public string WS () {
      string xml = "";
      xml = "<info xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" ";
      xml = xml + "xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ";
      xml = xml + "title=\"" + OperationTitle + "\"";
      xml = xml + " methods=\"" + allowedMethods + "\"";
      xml = xml + " description=\"" + this.L () + "\">\n";

      if (csu.R() == 0) {
        for (int j = 0; j < csw.R(); j ++) {
          string prefix = (string) csw.e(j), uri = (string) csx.e(j);
          xml = xml + "<ns prefix=\"" + prefix + "\" name=\"" + uri + "\"/>\n";
        }

        for (int j = 0; j < b.R(); j ++) {
          CL input = (CL) b.e(j);
          xml = xml + "<input name=\"" + input.H + "\" ";
          xml = xml + "description=\"" + CO.X(input.i) + "\" ";

          // Optional attributes are written only when CO.m reports false for their value;
          // description is always written.
          if (CO.m(input.J) == false) {
            xml = xml + "default=\"" + CO.X(input.J) + "\" ";
          }

          if (CO.m(input.E) == false) {
            xml = xml + "source=\"" + input.E + "\" ";
          }

          if (CO.m(input.g) == false) {
            xml = xml + "style=\"" + input.g + "\" ";
          }

          if (CO.m(input.P) == false) {
            xml = xml + "group=\"" + input.P + "\" ";
          }

          if (CO.m(input.t) == false) {
            xml = xml + "xs:type=\"" + input.t + "\" ";
          }

          if (CO.m(input.F) == false) {
            xml = xml + "other=\"" + input.F + "\" ";
          }

          if (CO.m(input.X) == false) {
            xml = xml + "alias=\"" + input.X + "\" ";
          }

          if (input.cmz == true) {
            xml = xml + "key=\"true\" ";
          }

          if (input.cmy != null && input.cmy.R() > 0) {
            xml = xml + "values=\"";

            for (int s = 0; s < input.cmy.R(); s ++) {
              if (s != 0)
                xml = xml + ",";

              xml = xml + (string) input.cmy.e(s);
            }

            xml = xml + "\" ";
          }

          // required is always written, as True or False from bool-to-string conversion.
          xml = xml + "required=\"" + input.y + "\" ";
          xml = xml + "/>\n";
        }

        for (int j = 0; j < this.a.R(); j ++) {
          CL output = (CL) this.a.e(j);
          xml = xml + "<output name=\"" + output.H + "\" ";

          if (CO.m(output.t) == false) {
            xml = xml + "xs:type=\"" + output.t + "\" ";
          }

          if (CO.m(output.F) == false) {
            xml = xml + "other=\"" + output.F + "\" ";
          }

          if (CO.m(output.X) == false) {
            xml = xml + "alias=\"" + output.X + "\" ";
          }

          xml = xml + "description=\"" + output.i + "\"/>\n";
        }
      } else {
        for (int j = 0; j < csu.R(); j ++) {
          CL attr = (CL) csu.e(j);

          xml = xml + "<attr name=\"" + CO.X(attr.H) + "\" ";
          xml = xml + "description=\"" + CO.X(attr.i) + "\" ";

          if (CO.m(attr.g) == false) {
            xml = xml + "style=\"" + attr.g + "\" ";
          }

          if (CO.m(attr.t) == false) {
            xml = xml + "xs:type=\"" + attr.t + "\" ";
          }

          if (CO.m(attr.k) == false) {
            xml = xml + "columnsize=\"" + attr.k + "\" ";
          }

          if (CO.m(attr.F) == false) {
            xml = xml + "other=\"" + attr.F + "\" ";
          }

          if (CO.m(attr.X) == false) {
            xml = xml + "alias=\"" + attr.X + "\" ";
          }

          if (attr.cmz == true) {
            xml = xml + "key=\"true\" ";
          }

          if (attr.cmy != null && attr.cmy.R() > 0) {
            xml = xml + "values=\"";

            for (int s = 0; s < attr.cmy.R(); s ++) {
              if (s != 0) xml = xml + ",";
              xml = xml + CO.X((string) attr.cmy.e(s));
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
    /// Builds the JSON description for the "info-j" format: name, description, methods, then attrs,
    /// inputs and outputs arrays; string values go through uv.K.
    /// </summary>
    public string WW () {
      string json = "{\"name\":\"" + uv.K(OperationTitle) + "\",";
      json = json + "\"description\":\"" + uv.K(this.L()) + "\",";
      json = json + "\"methods\":[";

      // Methods are split on commas by Su.O, and each becomes a JSON string, so "GET,POST" gives
      // ["GET","POST"].
      string[] methods = Su.O (allowedMethods, ",", true, false) as string[];

      for (int j = 0; j < methods.Length; j ++) {
        if (j > 0)
          json = json + ",";
        json = json + "\"" + uv.K(methods[j]) + "\"";
      }

      json = json + "],";
      json = json + "\"attrs\": [";

      for (int j = 0; j < csu.R(); j ++) {
        if (j > 0)
          json = json + ",";

        CL attr = (CL) csu.e (j);
        json = json + "{\"name\":\"" + uv.K(attr.H) + "\"";
        json = json + ",\"description\":\"" + uv.K(attr.i) + "\"";
        json = json + ",\"alias\":\"" + uv.K(attr.X) + "\"";
        // key is a JSON boolean, while required for inputs below is written as the quoted string
        // "true" or "false".
        json = json + ",\"key\":" + (attr.cmz ? "true" : "false");
        json = json + ",\"type\":\"" + uv.K(attr.t) + "\"";

        // The values array appears only when the attribute has allowed values.
        if (attr.cmy != null && attr.cmy.R() > 0) {
          json = json + ",\"values\": [";

          for (int q = 0; q < attr.cmy.R(); q ++) {
            if (q != 0)
              json = json + ",";

            json = json + "\"" + uv.K((string) attr.cmy.e(q)) + "\"";
          }

          json = json + "]";
        }

        json = json + "}";
      }

      json = json + "],";
      json = json + "\"inputs\": [";

      for (int j = 0; j < b.R(); j ++) {
        if (j > 0)
          json = json + ",";

        CL input = (CL) b.e (j);
        json = json + "{\"name\":\"" + uv.K(input.H) + "\"";
        json = json + ",\"description\":\"" + uv.K(input.i) + "\"";
        json = json + ",\"default\":\"" + uv.K(input.J) + "\"";
        json = json + ",\"source\":\"" + uv.K(input.E) + "\"";
        json = json + ",\"alias\":\"" + uv.K(input.X) + "\"";
        json = json + ",\"key\":" + (input.cmz ? "true" : "false");
        json = json + ",\"required\":\"" + (input.y ? "true" : "false") + "\"";
        json = json + ",\"type\":\"" + uv.K(input.t) + "\"";

        if (input.cmy != null && input.cmy.R() > 0) {
          json = json + ",\"values\": [";

          for (int r = 0; r < input.cmy.R(); r ++) {
            if (r != 0)
              json = json + ",";

            json = json + "\"" + uv.K((string) input.cmy.e(r)) + "\"";
          }

          json = json + "]";
        }

        json = json + "}";
      }

      json = json + "],";
      json = json + "\"outputs\": [";

      for (int j = 0; j < this.a.R(); j ++) {
        if (j > 0)
          json = json + ",";

        CL output = (CL) this.a.e(j);
        json = json + "{\"name\":\"" + uv.K(output.H) + "\"";
        json = json + ",\"description\":\"" + uv.K(output.i) + "\"";
        json = json + ",\"alias\":\"" + uv.K(output.X) + "\"";
        json = json + ",\"type\":\"" + uv.K(output.t) + "\"";
        json = json + "}";
      }

      json = json + "]";
      json = json + "}";

      return json;
    }

    /// <summary>
    /// Writes the definition back in the script form that l reads: an info element whose attributes
    /// are set only when present, then ns, input, attr and output elements.
    /// </summary>
    public string WY () {
      string xml = "<mirorel:info ";

      if (CO.m(OperationTitle) == false) {
        xml = xml + "title=\"" + OperationTitle + "\" ";
      }

      if (CO.m(I) == false) {
        xml = xml + "description=\"" + I + "\" ";
      }

      if (CO.m(this.p) == false) {
        xml = xml + "url=\"" + this.p + "\" ";
      }

      if (CO.m(styleName) == false) {
        xml = xml + "style=\"" + styleName + "\" ";
      }

      if (CO.m(csz) == false) {
        xml = xml + "link=\"" + csz + "\" ";
      }

      // strict is written only when true, and validate only when it is not -1, so defaults stay
      // implicit.
      if (A == true) {
        xml = xml + "strict=\"true\" ";
      }

      if (CO.m(cte) == false) {
        xml = xml + "treatas=\"" + cte + "\" ";
      }

      if (CO.m(ctb) == false) {
        xml = xml + "keywords=\"" + ctb + "\" ";
      }

      if (CO.m(ctg) == false) {
        xml = xml + "properties=\"" + ctg + "\" ";
      }

      if (CO.m(ConnectionSetting) == false) {
        xml = xml + "connection=\"" + ConnectionSetting + "\" ";
      }

      if (CO.m(UserRestriction) == false) {
        xml = xml + "restrictuser=\"" + UserRestriction + "\" ";
      }

      if (CO.m(RoleRestriction) == false) {
        xml = xml + "restrictrole=\"" + RoleRestriction + "\" ";
      }

      if (validateSetting != -1) {
        xml = xml + "validate=\"" + (validateSetting == 1 ? "true" : "false") + "\" ";
      }

      xml = xml + ">\n";

      // Namespaces use the pref and name attributes that the ns branch of l reads.
      for (int j = 0; j < csw.R(); j ++) {
        string prefix = (string) csw.e(j), uri = (string) csx.e(j);
        xml = xml + "<ns pref=\"" + prefix + "\" name=\"" + uri + "\"/>\n";
      }

      for (int j = 0; j < b.R(); j ++) {
        CL input = (CL) b.e(j);

        xml = xml + "<input name=\"" + input.H + "\" ";
        xml = xml + "description=\"" + CO.X(input.i) + "\" ";

        if (CO.m(input.J) == false) {
          xml = xml + "default=\"" + CO.X(input.J) + "\" ";
        }

        if (CO.m(input.E) == false) {
          xml = xml + "source=\"" + input.E + "\" ";
        }

        if (CO.m(input.g) == false) {
          xml = xml + "style=\"" + input.g + "\" ";
        }

        if (CO.m(input.P) == false) {
          xml = xml + "group=\"" + input.P + "\" ";
        }

        if (CO.m(input.t) == false) {
          xml = xml + "xs:type=\"" + input.t + "\" ";
        }

        if (CO.m(input.F) == false) {
          xml = xml + "other=\"" + input.F + "\" ";
        }

        if (CO.m(input.X) == false) {
          xml = xml + "alias=\"" + input.X + "\" ";
        }

        if (CO.m(input.l) == false) {
          xml = xml + "properties=\"" + input.l + "\" ";
        }

        if (input.cmz == true) {
          xml = xml + "key=\"true\" ";
        }

        // Per-input validate follows the same three-state rule as the operation-wide setting.
        if (input.v != -1) {
          xml = xml + "validate=\"" + (input.v == 1 ? "true" : "false") + "\" ";
        }

        if (input.cmy != null && input.cmy.R() > 0) {
          xml = xml + "values=\"";

          for (int s = 0; s < input.cmy.R(); s ++) {
            if (s != 0)
              xml = xml + ",";

            xml = xml + (string) input.cmy.e(s);
          }

          xml = xml + "\" ";
        }

        // required is always written, as True or False.
        xml = xml + "required=\"" + (input.y ? "True" : "False") + "\" ";
        xml = xml + "/>\n";
      }

      // Unlike the other views, all three groups are written here whether or not data attributes
      // exist.
      for (int j = 0; j < csu.R(); j ++) {
        CL attr = (CL) csu.e(j);

        xml = xml + "<attr name=\"" + CO.X(attr.H) + "\" ";
        xml = xml + "description=\"" + CO.X(attr.i) + "\" ";

        if (CO.m(attr.g) == false) {
          xml = xml + "style=\"" + attr.g + "\" ";
        }

        if (CO.m(attr.t) == false) {
          xml = xml + "xs:type=\"" + attr.t + "\" ";
        }

        if (CO.m(attr.F) == false) {
          xml = xml + "other=\"" + attr.F + "\" ";
        }

        if (CO.m(attr.X) == false) {
          xml = xml + "alias=\"" + attr.X + "\" ";
        }

        if (CO.m(attr.l) == false) {
          xml = xml + "properties=\"" + attr.l + "\" ";
        }

        if (CO.m(attr.k) == false) {
          xml = xml + "columnsize=\"" + attr.k + "\" ";
        }

        if (CO.m(attr.n) == false) {
          xml = xml + "scale=\"" + attr.n + "\" ";
        }

        if (CO.m(attr.D) == false) {
          xml = xml + "reference=\"" + attr.D + "\" ";
        }

        if (CO.m(attr.J) == false) {
          xml = xml + "default=\"" + CO.X(attr.J) + "\" ";
        }

        if (attr.cmz == true) {
          xml = xml + "key=\"true\" ";
        }

        if (attr.cna == true) {
          xml = xml + "readonly=\"true\" ";
        }

        if (attr.cmy != null && attr.cmy.R() > 0) {
          xml = xml + "values=\"";

          for (int s = 0; s < attr.cmy.R(); s ++) {
            if (s != 0) xml = xml + ",";
            xml = xml + CO.X((string) attr.cmy.e(s));
          }

          xml = xml + "\" ";
        }

        xml = xml + "required=\"" + (attr.y ? "True" : "False") + "\" ";
        xml = xml + "/>\n";
      }

      for (int j = 0; j < this.a.R(); j ++) {
        CL output = (CL) this.a.e(j);

        xml = xml + "<output name=\"" + output.H + "\" ";

        if (CO.m(output.t) == false) {
          xml = xml + "xs:type=\"" + output.t + "\" ";
        }

        if (CO.m(output.P) == false) {
          xml = xml + "group=\"" + output.P + "\" ";
        }

        if (CO.m(output.k) == false) {
          xml = xml + "columnsize=\"" + output.k + "\" ";
        }

        if (CO.m(output.F) == false) {
          xml = xml + "other=\"" + output.F + "\" ";
        }

        if (CO.m(output.X) == false) {
          xml = xml + "alias=\"" + output.X + "\" ";
        }

        xml = xml + "description=\"" + output.i + "\"/>\n";
      }

      xml = xml + "</mirorel:info>";
      return xml;
    }

    /// <summary>
    /// Parses "key=value" pairs separated by semicolons into a map. A part without '=' is skipped,
    /// and "a=" gives an empty value; "a=1;b" gives only a→1. Text that CO.m accepts gives null.
    /// </summary>
    private nn<string,string> ParseCompileOptions (string text) {
      nn<string,string> options;

      if (CO.m(text) == false) {
        options = new nn<string,string>();
        string[] parts = Ek.C (text, ";") as string[];
        foreach (string part in parts) {
          if (CO.m(part) == false) {
            string key = "";
            string value = "";
            int equals = StringIndexOfProxy.V<string> (part, '=', 'Ⱦ', 627);

            // The key is the text before the first '=', after SE.V, and is stored after
            // Http2ConnectionState.T so lookups in X match it.
            if (equals > -1) {
              key = SE.V<string> (Ek.M (part, 0, equals), 764, 716);

              // The value is read only when '=' is not the last character, so "a=" keeps the empty
              // value.
              if (equals + 1 < part.Length)
                value = SE.V<string> (Ek.n (part, equals + 1), 29, 45);

              options.t (Http2ConnectionState.T<string> (key, 81, 'v'), value);
            }
          }
        }
      } else options = null;
      return options;
    }

    /// <summary>
    /// Looks up a compile option by name, with the name passed through Http2ConnectionState.T as in
    /// ParseCompileOptions. Returns null when there are no options, the name fails CO.m's test, or
    /// the key is absent.
    /// </summary>
    public string X (string c) {
      string value = null;

      if (compileOptions != null && CO.m(c) == false &&
          OrdinalKeyList.b<object, System.Collections.Hashtable> (compileOptions, Http2ConnectionState.T<string> (c, 541, 'Ⱥ'), 237, 'é') == true) {
        value = compileOptions.e (Http2ConnectionState.T<string> (c, 1008, 'ϗ'));
      }

      return value;
    }

    /// <summary>
    /// Returns the compile option for c, or j when X finds none.
    /// </summary>
    public string y (string c,  string j) {
      string value = this.X (c);
      return value == null ? j : value;
    }

    /// <summary>
    /// Sets the output mode e that O compares against the static mode values.
    /// </summary>
    public void v (int c) {
      e = c;
    }

    /// <summary>
    /// Sets the name filter f used with CO.UP in O's default view.
    /// </summary>
    public void L (string c) {
      f = c;
    }

    public void NT (string c) {
      // A null or empty value keeps the methods already set.
      if (c != null && "".Equals (c) == false) {
        allowedMethods = c;
      }
    }

    public string WF () {
      return allowedMethods;
    }

    /// <summary>
    /// Screens a value for markup. It returns false when the value, after CO.N, is matched by FRH.f
    /// against "&lt;script" or "&lt;iframe"; anything else passes.
    /// </summary>
    private static bool IsSafeInput (string value) {
      // Both markers are 7 characters long, so null or shorter values pass without normalizing.
      if (value == null || value.Length < 7)
        return true;

      value = CO.N(value);

      if (FRH.f <string,string> (value, "<script", 225, '¾'))
        return false;

      if (FRH.f <string,string> (value, "<iframe", 388, 'Ǜ'))
        return false;

      return true;
    }

    /// <summary>
    /// Assigns the mode values compared with e in O and fills the notes that replace the
    /// description when cto is set.
    /// </summary>
    static nnS () {
      o                  = 0;
      W                   = 1;
      csr                = 1;
      h                   = 3;
      css                 = 2;

      usageNotes = new string[] {
"This service does not define any meta-information (see the keyword mirorel:info in MIRORELScript guide).",
"Please encourage the administrator of this service to describe the API of this service.",
"Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools.",
};
    }

  }

}

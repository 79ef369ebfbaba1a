/*
 * Produces the text of a mirorel:script resource definition for one table and returns it as
 * data.schema. After a referer check and the X-Frame-Options header, Exec fills parallel col.*#
 * lists, one position per column, either from the rows listTableColumns returns or from
 * comma-separated column:* inputs. It then redirects output into a private buffer and prints the
 * script header, one attr element per column through WriteColumnAttr, and one method block per
 * requested operation. It copies that buffer into data.schema before pushing data. The three
 * static delegates wrap the static column callbacks and are shared by every instance.
 */
namespace MelmeTro.src {
  /// <summary>
  /// Builds an mirorel:script resource definition for one table and returns it as the "schema" field of
  /// a single "data" item.
  /// </summary>
  internal sealed class generateResourceSchema_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    /// <summary>
    /// Wraps SetColumnFromMeta; because the field is static, it is created the first time the
    /// listAllColumn branch runs and reused on later requests.
    /// </summary>
    private static Asn1Codec.ContextAction columnMetaAction;

    /// <summary>
    /// Wraps SetColumnFromInput for the column-list branch, created on first use like
    /// columnMetaAction.
    /// </summary>
    private static Asn1Codec.ContextAction columnInputAction;

    /// <summary>
    /// Wraps WriteColumnAttr, which prints one attr element per enumerated column.
    /// </summary>
    private static Asn1Codec.ContextAction columnAttrAction;

    /// <summary>
    /// Declares table and connectionName as required. listAllColumn defaults to false, operation to
    /// all four methods and restrictUser to *, and column:* accepts any input with that prefix,
    /// which SetColumnFromInput reads as comma-separated lists.
    /// </summary>
    public generateResourceSchema_mirorel() : base((string)null, (string)null, (string)null, "*") {
      Asn1Codec.OperationInfo rsbinfo = new Asn1Codec.OperationInfo("generateResourceSchema.mirorel");
      rsbinfo.SetDefaultRequired(true);
      rsbinfo.LoadFromString("<mirorel:info title=\"Generate Resource Schema\" treatas=\"list\" >\n<input name=\"table\" description=\"\" required=\"True\" />\n<input name=\"connectionName\" description=\"\" required=\"True\" />\n<input name=\"listAllColumn\" description=\"\" default=\"false\" values=\"true,false\" required=\"False\" />\n<input name=\"operation\" description=\"\" default=\"GET,PUT,DELETE,POST\" required=\"False\" />\n<input name=\"description\" description=\"\" required=\"False\" />\n<input name=\"restrictUser\" description=\"\" default=\"*\" required=\"False\" />\n<input name=\"column:*\" description=\"\" required=\"False\" />\n<output name=\"schema\" description=\"\"/>\n</mirorel:info>");
      rsbinfo.SetMethods("");
      this.SetInfo(rsbinfo);
    }

    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
      Asn1Codec.WebContext request = Asn1Codec.ContextHolder.J();
      // The referer check runs only when a web context exists and ctx.output.V.E() returns at most
      // 1; otherwise generation continues without it. A null Host header is compared as an empty
      // string.
      if (request != null && ctx.output.V.E() <= 1) {
        Asn1Codec.HttpRequestWrapper httpRequest = request.GetRequest();
        if (httpRequest != null) {
          string referer = httpRequest.GetHeader("referer");
          string host = httpRequest.GetHeader("host");
          // A missing referer, or one whose authority is not the Host header, ends the
          // request with 403 before any output is written.
          if (Asn1Codec.Utilities2.IsEmpty(referer) || !Asn1Codec.Utilities2.RefererMatchesHost(referer, host == null ? "" : host)) {
            Asn1Codec.ResponseWriter forbidden = request.GetResponse();
            if (forbidden != null) {
              forbidden.SetStatusCode(403);
            }
            return;
          }
        }
      }
      // Fetched again after the check; the header is added under the same condition.
      Asn1Codec.WebContext response = Asn1Codec.ContextHolder.J();
      if (response != null && ctx.output.V.E() <= 1) {
        response.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      Asn1Codec.ContextState buf;
      string bufOut;
      Asn1Codec.OutputStream outerBuf = null;
      try {
        buf = new Asn1Codec.ContextState();
        // Swaps in a fresh buffer and reads it back with nothing printed into it, so col is set
        // from that buffer's content before the column callbacks add their col.*# values. The
        // finally block restores the caller's buffer even when a call throws.
        outerBuf = ctx.GetBuffer();
        ctx.SetBuffer(buf);
        bufOut = Asn1Codec.StringUtil.cH(buf.O());
        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement("col", (string)null, bufOut, (string)null, (string)null), ctx);
      }
      finally {
        ctx.SetBuffer(outerBuf);
      }
      // When listAllColumn is true, the columns come from the table's own metadata; otherwise the
      // caller must name them in column:name.
      if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[listAllColumn | iftrue]", (string)null), ctx)) {
        // The bracketed names are replaced with the connectionName and table inputs, and
        // SetColumnFromMeta runs once for each row the operation returns.
        string listOp = "listTableColumns.mirorel?ConnectionName=[connectionName]&Table=[table]";
        string metaItem = "_meta";
        string baseValue = GetScriptPath();
        string nameValue = GetScriptName();
        bool callFlag = false;
        if (columnMetaAction == null) {
          columnMetaAction = new Asn1Codec.ContextAction(SetColumnFromMeta);
        }
        Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(listOp, (string)null, (string)null, metaItem, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, baseValue, nameValue, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, callFlag, (Asn1Codec.ContextAction)null, columnMetaAction, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
      }
      else {
        // Splits column:name on commas and runs SetColumnFromInput once per name, with _value
        // holding the name and _index its position; for example, id,title gives two iterations.
        string separator = ",";
        string listExpression = "[column:name]";
        bool enumFlag = false;
        if (columnInputAction == null) {
          columnInputAction = new Asn1Codec.ContextAction(SetColumnFromInput);
        }
        Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword((string)null, (string)null, (string)null, separator, (string)null, (string)null, listExpression, (string)null, enumFlag, (Asn1Codec.ContextAction)null, columnInputAction, (Asn1Codec.ContextAction)null), ctx);
      }
      // Second capture: every print until the finally goes into buf and becomes the schema text
      // rather than page output.
      outerBuf = null;
      try {
        buf = new Asn1Codec.ContextState();
        outerBuf = ctx.GetBuffer();
        ctx.SetBuffer(buf);
        // When description is empty, the info element gets a generated description naming the
        // table; restrictUser falls back to its * default.
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">\r\n  \r\n  <mirorel:info title=\"[table]\" connection=\"[connectionName]\" restrictUser=\"[restrictUser]\" description=\"[description | equals('', 'Create, Update, Query, and Delete [table]', '[description]')]\">\r\n  \t<!-- カラム定義 -->", false, false), ctx);
        // Enumerates the col.name# values, calling WriteColumnAttr once per collected column.
        string attrName = "col.name#";
        bool attrFlag = false;
        if (columnAttrAction == null) {
          columnAttrAction = new Asn1Codec.ContextAction(WriteColumnAttr);
        }
        Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword((string)null, attrName, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, attrFlag, (Asn1Codec.ContextAction)null, columnAttrAction, (Asn1Codec.ContextAction)null), ctx);
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </mirorel:info>\r\n\r\n\t<!-- オペレーション定義 -->", false, false), ctx);
        // Each test is a wildcard substring match on the raw operation string. The default
        // GET,PUT,DELETE,POST emits all four blocks, while operation=GET emits only the GET block.
        // Blocks always appear in GET, POST, PUT, DELETE order, whatever the input order.
        if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "'[operation]' =~ '*GET*'", (string)null), ctx)) {
          Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  <mirorel:script method=\"GET\">\r\n    <mirorel:push op=\"apiSelect\" />\r\n  </mirorel:script>", false, false), ctx);
        }
        if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "'[operation]' =~ '*POST*'", (string)null), ctx)) {
          Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  <mirorel:script method=\"POST\">\r\n    <mirorel:push op=\"apiInsert\" />\r\n  </mirorel:script>", false, false), ctx);
        }
        if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "'[operation]' =~ '*PUT*'", (string)null), ctx)) {
          // A single PUT request in operation maps the resource's PUT, MERGE and PATCH methods to
          // apiUpdate.
          Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  <mirorel:script method=\"PUT,MERGE,PATCH\">\r\n    <mirorel:push op=\"apiUpdate\" />\r\n  </mirorel:script>", false, false), ctx);
        }
        if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "'[operation]' =~ '*DELETE*'", (string)null), ctx)) {
          Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  <mirorel:script method=\"DELETE\">\r\n    <mirorel:push op=\"apiDelete\" />\r\n  </mirorel:script>", false, false), ctx);
        }
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n</mirorel:script>", false, false), ctx);
        // Read inside the try, after the closing tag is printed, because the finally puts the
        // outer buffer back.
        bufOut = Asn1Codec.StringUtil.cH(buf.O());
        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "data.schema", bufOut, (string)null, (string)null), ctx);
      }
      finally {
        ctx.SetBuffer(outerBuf);
      }
      // Pushes data, carrying schema, as the one output item.
      Asn1Codec.PushElement.WriteItem(new Asn1Codec.PushElement("data", (string)null, (string)null, (string)null, (string)null, (Asn1Codec.ContextAction)null), ctx);
    }

    public Asn1Codec.KeywordBase GetRootKeyWord() => this;

    public void ExecMIROREL(Asn1Codec.RequestContext ctx) => Asn1Codec.KeywordBase.B(this, ctx);

    /// <summary>
    /// Copies one listTableColumns row into the col.*# lists. alias and description default to
    /// empty, while the other fields take the row's values as given, so the same position in each
    /// list describes one column.
    /// </summary>
    private static void SetColumnFromMeta(Asn1Codec.RequestContext ctx1) {
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.name#", "[columnname]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.internalcolumnname#", "[internalcolumnname]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.alias#", "[alias | def('')]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.iskey#", "[iskey]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.datatype#", "[datatype]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.columnsize#", "[columnsize]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.isnullable#", "[isnullable]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.isreadonly#", "[isreadonly]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.description#", "[description | def('')]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.search#", "[search]", (string)null, (string)null), ctx1);
    }

    /// <summary>
    /// Builds one column from the inputs: the name is the current column:name entry, and each other
    /// property is the entry at the same _index in its comma-separated column:* list. For example,
    /// column:name=id,title with column:type=int,string gives title the type string. A property
    /// list that is missing yields empty values.
    /// </summary>
    private static void SetColumnFromInput(Asn1Codec.RequestContext ctx1) {
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.name#", "[_value]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.internalcolumnname#", "[column:internalcolumnname | def('') | split(',',[_index])]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.alias#", "[column:alias | def('') | split(',',[_index])]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.columnsize#", "[column:size | def('') | split(',',[_index])]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.iskey#", "[column:key | def('') | split(',',[_index])]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.datatype#", "[column:type | def('') | split(',',[_index])]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.isnullable#", "[column:isnullable | def('') | split(',',[_index])]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.isreadonly#", "[column:isreadonly | def('') | split(',',[_index])]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.description#", "[column:description | def('') | split(',',[_index])]", (string)null, (string)null), ctx1);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "col.search#", "[column:search | def('') | split(',',[_index])]", (string)null, (string)null), ctx1);
    }

    /// <summary>
    /// Prints one attr element for the column at _index. other:internalcolumnname, other:search and
    /// alias are written only when their value is not empty, while key, type, columnsize,
    /// isNullable, readonly and desc are always written, even when empty.
    /// </summary>
    private static void WriteColumnAttr(Asn1Codec.RequestContext ctx1) {
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    <attr name=\"[_value]\"[col.internalcolumnname#[_index] | equals('', '', ' other:internalcolumnname=\"[col.internalcolumnname#[_index]]\"')][col.search#[_index] | equals('', '', ' other:search=\"[col.search#[_index]]\"')][col.alias#[_index] | equals('', '', ' alias=\"[col.alias#[_index]]\"')] key=\"[col.iskey#[_index]]\" type=\"[col.datatype#[_index]]\" columnsize=\"[col.columnsize#[_index]]\" isNullable=\"[col.isnullable#[_index]]\" readonly=\"[col.isreadonly#[_index]]\" desc=\"[col.description#[_index]]\" />", false, false), ctx1);
    }
  }
}

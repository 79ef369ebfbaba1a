/*
 * Streams a feed as a JSONP call. Iq finds the operation whose column list drives the output,
 * loads the column names and types, and opens the callback with a data array. lq then appends one
 * JSON array of escaped string values per item, in column order. Io closes the data array and adds
 * matching columnnames and columntypes arrays before the closing parenthesis. Escaping, buffering
 * and sending come from nnX, and each step pushes its text to the response through P, so the calls
 * must come as Iq, then lq for each item, then Io.
 */
namespace kwo170n
{
using System.Collections;
using System.Text;

internal sealed class nnM : nnX, iZ, iu
{
  public const string t = "application/javascript";
  /// <summary>
  /// Feed taken from the response on the first Iq call while still null; LoadColumns reads type
  /// attributes from its first child.
  /// </summary>
  public IFeedElement Q;
  /// <summary>
  /// Set when the operation's column list contains "*"; each row then adds any attribute names it
  /// has that are not yet columns.
  /// </summary>
  private bool includeAllColumns;
  /// <summary>
  /// W stays true until the first row is written, which suppresses the comma before that row; o
  /// maps a column name to the type name reported in columntypes.
  /// </summary>
  private Fdu.w columnState;

  public override void lq(nnH response, IFeedElement item)
  {
    if (!this.columnState.W)
      this.K.l(",");
    this.K.l("[");
    // Columns found here are appended to base.o, so later rows can carry more values than earlier
    // ones, and Io lists the final set of columns.
    if (this.includeAllColumns)
    {
      p names = (p) item.xp(null, false);
      for (int index = 0; index < names.R(); ++index)
      {
        if (!base.o.Contains(names.c(index)))
          base.o.Add(names.c(index));
      }
    }
    for (int index = 0; index < base.o.R(); ++index)
    {
      if (index > 0)
        this.K.l(",");
      this.K.l("\"");
      // Each value is looked up on the item by column name and escaped with the inherited a
      // method.
      this.K.l(this.a(item.S((string) base.o.c(index))));
      this.K.l("\"");
    }
    this.K.l("]");
    this.columnState.W = false;
    // Sending each row at once lets the data stream out as items arrive.
    this.P(response);
  }

  public override void Iq(nnH response)
  {
    if (this.Q == null)
      this.Q = response.X();
    // An operation object supplied on the request wins; otherwise the feed's _opname attribute
    // names one to look up in cty.Y. If neither applies, T keeps its value and LoadColumns may do
    // nothing.
    if (response.cty.cnr.x() > 0)
    {
      nEC operation = (nEC) response.cty.cnr.Q();
      if (operation != null)
        this.T = operation.P();
    }
    else
    {
      string operationName = this.Q.xW("_opname", false) as string;
      if (operationName != null)
        this.T = (nnS) response.cty.Y.K(operationName);
    }
    this.LoadColumns();
    // The callback name from the request is reduced to identifier characters before it opens the
    // call.
    this.K.l(CallbackName(response.cty.cnw));
    this.K.l("({\"data\":[");
  }

  public override void Io(nnH response)
  {
    this.K.l("],");
    this.K.l("\"columnnames\":[");
    for (int index = 0; index < base.o.R(); ++index)
    {
      if (index > 0)
        this.K.l(",");
      this.K.l("\"");
      this.K.l(this.a(base.o.c(index).ToString()));
      this.K.l("\"");
    }
    this.K.l("],\"columntypes\":[");
    for (int index = 0; index < base.o.R(); ++index)
    {
      if (index > 0)
        this.K.l(",");
      string type = "string";
      string column = (string) base.o.c(index);
      // Columns with no recorded type are reported as "string".
      if (this.columnState.o.ContainsKey(column))
        type = (string) this.columnState.o.K(column);
      this.K.l("\"");
      this.K.l(this.a(type));
      this.K.l("\"");
    }
    this.K.l("]})");
    this.P(response);
  }

  private static string CallbackName(string name)
  {
    // A null name gives null. Every character other than a letter, digit, '_', '$' or '.' is
    // dropped, e.g. "cb(1);" keeps c, b and 1 and gives "cb1".
    if (name == null)
      return null;
    StringBuilder builder = new StringBuilder(name.Length);
    foreach (char c in name)
    {
      if (char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.')
        builder.Append(c);
    }
    return builder.ToString();
  }

  public override void lG(nnH response, ua error)
  {
    // The base error object is wrapped in the same callback call as normal output.
    this.K.l(CallbackName(response.cty.cnw));
    this.K.l("(");
    base.lG(response, error);
    this.K.l(")");
    this.P(response);
  }

  private void LoadColumns()
  {
    if (this.T == null)
      return;
    ArrayList columns = new p();
    // A non-empty csu list takes priority over a; with neither, the empty list adds no columns.
    if (this.T.csu != null && this.T.csu.R() > 0)
      columns = this.T.csu;
    else if (this.T.a != null)
      columns = this.T.a;
    for (int index = 0; index < ((p) columns).R(); ++index)
    {
      CL column = (CL) ((p) columns).c(index);
      string name = (string) Http2ConnectionState.T<string>(column.H, 8, '/');
      // The "*" entry only switches on includeAllColumns and does not become a column itself.
      if (name == "*")
      {
        this.includeAllColumns = true;
      }
      else
      {
        base.o.Add(name);
        // A type is stored only when the column has a non-empty t value.
        if (column.t != null && column.t.Length > 0)
          this.columnState.o.R(name, column.t);
      }
    }
    // Type attributes come from the feed's first child only; with no children, or no attribute
    // matching "prov:*@type", the columns built above are kept as they are.
    if (((p) this.Q.Iz()).R() <= 0)
      return;
    IFeedElement first = (IFeedElement) ((p) this.Q.Iz()).e(0);
    p typeAttributes = (p) first.m("prov:*@type");
    if (typeAttributes.R() <= 0)
      return;
    RXH.a<ArrayList>(base.o, 470, 426);
    for (int index = 0; index < typeAttributes.R(); ++index)
    {
      string attribute = (string) typeAttributes.e(index);
      // The column name is taken from the attribute name starting at offset 5 for the rest of its
      // length.
      string column = (string) Ek.M(attribute, 5, attribute.Length - 5);
      base.o.Add(column);
      // A type already set from the operation's columns is not overwritten by the one read from
      // the item.
      if (!this.columnState.o.ContainsKey(column))
        this.columnState.o.R(column, first.S(attribute));
    }
  }

  public nnM()
  {
    this.columnState = new Fdu.w();
    this.Q = (IFeedElement) null;
    this.T = (nnS) null;
    this.includeAllColumns = false;
    base.o = new p();
    this.columnState.o = new nk();
    // No row has been written yet, so the first row gets no leading comma.
    this.columnState.W = true;
  }
}
}
